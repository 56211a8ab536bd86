/*
 * Runs a find-and-replace panel that slides down from the top over a dimmed overlay. The
 * constructor keeps the overlay and the main EditText. FENTEFEN wires the replace button, looks up
 * the sliding panel and attaches the overlay's drag handler. Show and Hide animate the panel's
 * translationY between -380 and 0 and fade the overlay, sharing IsOpen and Yposition with the drag
 * handler. Show locks the main editor, and Hide unlocks it and gives it focus.
 */
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Android.Views.InputMethods;
using Android.Animation;
using Android.App;
using Android.Content;

namespace Notepad.Activities.Home
{
    public class Replace_ControlView
    {
        private RelativeLayout reMain;
        private EditText myEditText;
        private LinearLayout linear;
        private ObjectAnimator animator;
        /// <summary>
        /// The Y the panel starts from when shown. It is -380 (hidden) by default, or wherever a
        /// drag was released.
        /// </summary>
        private float Yposition = -380;
        private float LastYPosition;
        private bool IsOpen;
        public Replace_ControlView(RelativeLayout relative, EditText editText)
        {
            reMain = relative;
            myEditText = editText;
            FENTEFEN();
        }
        private async Task FENTEFEN()
        {
            // Flashes the button, swaps its label for a progress bar and disables it, hides the
            // keyboard for both fields and replaces the text. It then restores the button and
            // closes the panel.
            reMain.FindViewById<RelativeLayout>(Resource.Id.ReReplace).Click += async (o, e) => {
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                await Task.Delay(20);
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                reMain.FindViewById<TextView>(Resource.Id.reReRe).Visibility = ViewStates.Gone;
                reMain.FindViewById<ProgressBar>(Resource.Id.progressbarReRe).Visibility = ViewStates.Visible;
                (o as RelativeLayout).Enabled = false;
                // Yields briefly so the progress bar can show before the replace runs.
                await Task.Delay(10);
                InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(reMain.FindViewById<EditText>(Resource.Id.edFind).WindowToken, 0);
                imm.HideSoftInputFromWindow(reMain.FindViewById<EditText>(Resource.Id.edReplace).WindowToken, 0);
                string findText = reMain.FindViewById<EditText>(Resource.Id.edFind).Text;
                // string.Replace throws on an empty search string, so an empty find field leaves
                // the text unchanged. Otherwise every case-sensitive ordinal match is replaced;
                // for example, find "a" with "b" turns "aAa" into "bAb".
                if (!string.IsNullOrEmpty(findText))
                {
                    myEditText.Text = myEditText.Text.Replace(findText, reMain.FindViewById<EditText>(Resource.Id.edReplace).Text);
                }
                reMain.FindViewById<TextView>(Resource.Id.reReRe).Visibility = ViewStates.Visible;
                reMain.FindViewById<ProgressBar>(Resource.Id.progressbarReRe).Visibility = ViewStates.Gone;
                (o as RelativeLayout).Enabled = true;
                Hide();
            };
            // This is the panel that ShowView, Hide and the drag code move.
            linear = reMain.FindViewById<LinearLayout>(Resource.Id.LiReplace);
            reMain.Touch += ReMain_Touch;
            IsOpen = false;
        }
        private void ReMain_Touch(object sender, View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    LastYPosition = e.Event.GetY();
                    break;
                case MotionEventActions.Move:
                    if (IsOpen)
                    {
                        // Gives the upward distance since Down. For example, Down at 400 and Move
                        // at 250 give 150, and the panel goes to Y -150.
                        float position = LastYPosition - e.Event.GetY();
                        if (position >= -380 && position <= 380)
                        {
                            linear.SetY(-position);
                        }

                        if (linear.GetY() > 0)
                        {
                            linear.SetY(0);
                        }
                        if (linear.GetY() < -380)
                        {
                            linear.SetY(-380);
                        }
                    }
                    break;
                case MotionEventActions.Up:
                    // A tap with no vertical movement closes the panel. A release in [-180, 0)
                    // reopens it from that Y, and a release in (-380, -180) closes it.
                    if (LastYPosition == e.Event.GetY() && IsOpen)
                    {
                        Hide();
                    }
                    else if (linear.GetY() >= -180 && linear.GetY() < 0)
                    {
                        Yposition = linear.GetY();
                        Show();
                    }
                    else if (linear.GetY() > -380 && linear.GetY() < -180)
                    {
                        Hide();
                    }
                    break;
            }
        }
        public void Show()
        {
            ShowView();
        }
        private async Task ShowView()
        {
            reMain.Visibility = ViewStates.Visible;
            // Starts from Yposition, so a panel released mid-drag animates on from there instead
            // of jumping back to -380.
            linear.SetY(Yposition);
            animator = ObjectAnimator.OfFloat(linear, "translationY", new float[] { 0 });
            animator.SetDuration(400);
            animator.Start();
            if (IsOpen == false)
            {
                // Fades to alpha 100 in 51 steps, only when the panel was not already open. Hide
                // fades down from 72.
                for (int i = 0; i <= 100; i += 2)
                {
                    reMain.SetBackgroundColor(Android.Graphics.Color.Argb(i, 0, 0, 0));
                    await Task.Delay(1);
                }
            }
            // The editor is locked only after the fade finishes.
            myEditText.Enabled = false;
            IsOpen = true;

        }
        public async Task<bool> Hide()
        {
            // Returns false without changing anything when the overlay is already hidden.
            if (reMain.Visibility == ViewStates.Visible)
            {
                reMain.Enabled = false;
                InputMethodManager imm = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(reMain.FindViewById<EditText>(Resource.Id.edFind).WindowToken, 0);
                imm.HideSoftInputFromWindow(reMain.FindViewById<EditText>(Resource.Id.edReplace).WindowToken, 0);
                animator = ObjectAnimator.OfFloat(linear, "translationY", new float[] { -380 });
                animator.SetDuration(400);
                animator.Start();
                for (int i = 72; i > 0; i -= 2)
                {
                    reMain.SetBackgroundColor(Android.Graphics.Color.Argb(i, 0, 0, 0));
                    await Task.Delay(1);
                }
                IsOpen = false;
                Yposition = -380;
                reMain.Enabled = true;
                reMain.Visibility = ViewStates.Gone;
                myEditText.Enabled = true;
                // Focus returns to the main editor once it is enabled again.
                myEditText.RequestFocus();
                return true;
            }
            return false;
        }
    }
}
