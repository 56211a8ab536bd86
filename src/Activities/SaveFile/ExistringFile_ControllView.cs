/*
 * Runs an overlay that asks what to do when the chosen save target already exists. The constructor
 * stores the layout and the replace and rename callbacks from the caller, then wires the overlay's
 * three buttons. Show and Hide only switch the overlay's visibility. Each button tints itself for
 * 20 ms, clears the tint, runs its callback (close has none), and then hides the overlay.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;

namespace Notepad.Activities.SaveFile
{
    public class ExistringFile_ControllView
    {
        LinearLayout liMain;
        Action replace, rename;

        public ExistringFile_ControllView(LinearLayout linear, Action ReplaceAction, Action RenameAction)
        {
            this.replace = ReplaceAction;
            this.rename = RenameAction;
            liMain = linear;
            // FENTEFEN contains no await of its own, so it runs to the end here and every button
            // has its handler before the constructor returns, even though the task is dropped.
            FENTEFEN();
        }
        private async Task FENTEFEN()
        {
            // A translucent black backdrop (alpha 110 of 255) dims the screen behind the overlay's
            // buttons.
            liMain.SetBackgroundColor(Color.Argb(110, 0, 0, 0));

            liMain.FindViewById<RelativeLayout>(Resource.Id.exist_close_button).Click += async (object o, EventArgs e) =>
            {
                (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                // The short delay lets the pressed tint be drawn before it is cleared.
                await Task.Delay(20);
                (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                Hide();
            };
            liMain.FindViewById<RelativeLayout>(Resource.Id.exist_autorename_button).Click += async (object o, EventArgs e) =>
            {
                (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                await Task.Delay(20);
                (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                // The callback runs first, and the overlay is hidden only after it returns, or
                // after its first await if the callback is async.
                rename();
                Hide();
            };
            liMain.FindViewById<RelativeLayout>(Resource.Id.exist_replace_button).Click += async (object o, EventArgs e) =>
            {
                (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                await Task.Delay(20);
                (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                replace();
                Hide();
            };

            liMain.Touch += LiMain_Touch;
        }
        private void LiMain_Touch(object sender, View.TouchEventArgs e)
        {
        }
        public void Show()
        {
            liMain.Visibility = ViewStates.Visible;
        }
        public void Hide()
        {
            // Gone rather than Invisible takes the overlay out of layout, so it no longer covers
            // or takes touches from the screen beneath.
            liMain.Visibility = ViewStates.Gone;
        }

    }
}
