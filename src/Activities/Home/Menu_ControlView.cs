/*
 * Runs a side menu that slides horizontally over a dimmed RelativeLayout overlay. The constructor
 * keeps the overlay, the menu panel found inside it, the main EditText and a callback. FENTEFEN
 * then parks the menu off screen and attaches touch handlers to the overlay and to every menu row.
 * Rows that act on the note pass a number from 1 to 6 to the callback and close the menu. The
 * other rows open an outside page or a store listing and leave the menu open. OpenMenu, CloseMenu
 * and the overlay's drag handler share IsMenuOpen, the animator and the overlay's visibility.
 */
using Android.Views;
using System;
using Android.Widget;
using System.Threading.Tasks;
using Android.Content;
using Android.Animation;
using Xamarin.Essentials;

namespace Notepad.Activities.Home
{
    public class Menu_ControlView
    {
        private RelativeLayout reMain;
        private RelativeLayout menu;
        private Context context;
        /// <summary>
        /// Set at the end of OpenMenu and cleared by CloseMenu. Dragging works only while it is
        /// true, and it gates the fade-in so that reopening an open menu does not dim the overlay
        /// again.
        /// </summary>
        private bool IsMenuOpen;
        /// <summary>
        /// Holds the menu X when a drag is released in the opening zone. CloseMenu resets it to the
        /// fully hidden -450.
        /// </summary>
        private float Xposition = -450;
        /// <summary>
        /// Overlay X of the last Down event. It is the drag origin and also tells a tap (an Up at
        /// the same X) from a drag.
        /// </summary>
        private float LastXPosition;
        private ObjectAnimator animator;
        private EditText TxtMain;
        /// <summary>
        /// Receives the number of the tapped row, 1 to 6, before the menu closes.
        /// </summary>
        private Action<int> action;
        public Menu_ControlView(RelativeLayout relative, Context _context, Action<int> menuClick, EditText editText)
        {
            context = _context;
            reMain = relative;
            menu = reMain.FindViewById<RelativeLayout>(Resource.Id.menu);
            IsMenuOpen = false;
            action = menuClick;
            TxtMain = editText;
            // FENTEFEN has no await at its own level, so every handler is attached before the
            // constructor returns.
            FENTEFEN();
        }
        private async Task FENTEFEN()
        {
            // Starts the overlay fully transparent so OpenMenu can fade it up from here.
            reMain.SetBackgroundColor(Android.Graphics.Color.Argb(0,0,0,0));
            // -450 is the closed position used throughout: the drag clamp, the close animation and
            // Xposition all share it.
            menu.SetX(-450);
            reMain.Touch += ReMain_Touch;
            // Every row follows the same pattern: Down darkens the row as pressed feedback, and Up
            // clears it and then acts.
            menu.FindViewById<LinearLayout>(Resource.Id.LiSave).Touch += async (o, e) => {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                        // The callback runs before the close animation starts, so the host handles
                        // the choice while the menu is still on screen.
                        action(1);
                        await CloseMenu();
                        break;
                }
            };
            menu.FindViewById<LinearLayout>(Resource.Id.LiEditSave).Touch += async (o, e) => {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                        action(2);
                        await CloseMenu();
                        break;
                }
            };
                menu.FindViewById<LinearLayout>(Resource.Id.LiFind).Touch +=async (o, e) => {
                    switch (e.Event.Action)
                    {
                        case MotionEventActions.Down:
                            (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                            break;
                        case MotionEventActions.Up:
                            (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                            action(3);
                            await CloseMenu();
                            break;
                    }
                };
                menu.FindViewById<LinearLayout>(Resource.Id.LiReplace).Touch += async (o, e) => {
                    switch(e.Event.Action)
                    {
                        case MotionEventActions.Down:
                            (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                            break;
                        case MotionEventActions.Up:
                            (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                            action(4);
                            await CloseMenu();
                            break;
                    }
                    
                };
            menu.FindViewById<LinearLayout>(Resource.Id.LiAbout).Touch += async (o, e) => {
                switch(e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                        action(5);
                        await CloseMenu();
                        break;
                }
                
            };
            menu.FindViewById<LinearLayout>(Resource.Id.LiConfig).Touch += async (o, e) => {
                switch(e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                        action(6);
                        await CloseMenu();
                        break;
                }
                
            };
            menu.FindViewById<LinearLayout>(Resource.Id.LiRate).Touch += async (o, e) => {
                switch(e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                        // Opens the store listing with an ActionView intent on a market details
                        // URI built from the package name. No callback runs and the menu stays
                        // open.
                        Intent intent = new Intent(Intent.ActionView);
                        intent.SetData(Android.Net.Uri.Parse("market://details?id=" + "com.fentefen.notepad"));
                        context.StartActivity(intent);
                        break;
                }
                
            };
            menu.FindViewById<LinearLayout>(Resource.Id.LiFentefen).Touch += async (o, e) => {
                switch(e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                        // Opens the page in the system-preferred browser with the title shown and
                        // a white toolbar. Unlike rows 1 to 6, there is no callback and no close.
                        await Xamarin.Essentials.Browser.OpenAsync("https://fentefen.example",
                            new BrowserLaunchOptions
                            {
                            LaunchMode = BrowserLaunchMode.SystemPreferred,
                                TitleMode = BrowserTitleMode.Show,
                                PreferredToolbarColor = System.Drawing.Color.White,
                            });
                        break;
                }
                
            };
            menu.FindViewById<LinearLayout>(Resource.Id.LiPrivacy).Touch += async (o, e) => {
                switch(e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                        await Xamarin.Essentials.Browser.OpenAsync("https://fentefen.example/en/android/notepad/privacy-policy",
                            new BrowserLaunchOptions
                            {
                                LaunchMode = BrowserLaunchMode.SystemPreferred,
                                TitleMode = BrowserTitleMode.Show,
                                PreferredToolbarColor = System.Drawing.Color.White,
                            });
                        break;
                }
                
            };
        }
        /// <summary>
        /// Lets an open menu follow a horizontal drag on the overlay, and on release decides
        /// whether to finish opening or closing it.
        /// </summary>
        private void ReMain_Touch(object sender, View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    LastXPosition = e.Event.GetX();
                    break;
                case MotionEventActions.Move:
                    if(IsMenuOpen)
                    {
                        // Gives the distance moved left since Down. For example, Down at 500 and
                        // Move at 300 give 200, which puts the menu at X -200. Moving right gives
                        // a negative value.
                        float position = LastXPosition - e.Event.GetX();
                        // Offsets beyond 450 in either direction are ignored, so the menu keeps
                        // its last X.
                        if(position >= -450 && position <= 450)
                        {
                            menu.SetX(-position);
                        }
                        
                        // The clamps keep the menu between -450 (hidden) and 0 (fully shown). For
                        // example, a rightward drag that set X to 80 is pulled back to 0.
                        if(menu.GetX() > 0)
                        {
                            menu.SetX(0);
                        }
                        if(menu.GetX() < -450)
                        {
                            menu.SetX(-450);
                        }
                    }
                    break;
                case MotionEventActions.Up:
                    // An Up at exactly the Down X on an open menu counts as a tap on the overlay
                    // and closes it.
                    if(LastXPosition == e.Event.GetX() && IsMenuOpen == true)
                    {
                        CloseMenu();
                    }
                    else if(menu.GetX() >= -200 && menu.GetX() < 0)
                    {
                        // A release within 200 of fully shown, such as X -150, is recorded and the
                        // menu finishes opening.
                        Xposition = menu.GetX();
                        OpenMenu();
                    }
                    else if(menu.GetX() > -450 && menu.GetX() < -200)
                    {
                        // A release further out, such as X -300, closes the menu. X of exactly 0
                        // or -450 matches no branch and nothing changes.
                        CloseMenu();
                    }
                    break;
            }
        }
        /// <summary>
        /// Makes the overlay visible, locks the editor and animates the menu's translationX to 0
        /// over 200 ms.
        /// </summary>
        public async Task OpenMenu()
        {
            reMain.Visibility = ViewStates.Visible;
            TxtMain.Enabled = false;
            animator = ObjectAnimator.OfFloat(menu, "translationX", new float[] {0});
            animator.SetDuration(200);
            animator.Start();
            // The fade runs only when the menu was closed. Alpha climbs 0, 2, ... 70 in 36 steps
            // with a 1 ms await between steps.
            if(IsMenuOpen == false)
            {
                for(int i = 0; i < 72; i+=2)
                {
                    reMain.SetBackgroundColor(Android.Graphics.Color.Argb(i, 0, 0, 0));
                    await Task.Delay(1);
                }
            }
            IsMenuOpen = true;
        }
        /// <summary>
        /// Returns true when the overlay was visible and has now been closed. Returns false when it
        /// was already hidden, so a second call changes nothing.
        /// </summary>
        public async Task<bool> CloseMenu()
        {
            if(reMain.Visibility == ViewStates.Visible)
            {
                // The overlay is disabled during the fade-out and re-enabled just before it is
                // hidden.
                reMain.Enabled = false;
                animator = ObjectAnimator.OfFloat(menu, "translationX", new float[] {-450});
                animator.SetDuration(200);
                animator.Start();
                // Fades alpha 72, 70, ... 2 in 36 steps while the slide animation runs. The state
                // below is reset only after the fade ends.
                for(int i = 72; i > 0; i -= 2)
                {
                    reMain.SetBackgroundColor(Android.Graphics.Color.Argb(i, 0, 0, 0));
                    await Task.Delay(1);
                }
                IsMenuOpen = false;
                Xposition = -450;
                reMain.Enabled = true;
                // Gone takes the overlay out of layout and touch handling until OpenMenu makes it
                // visible again.
                reMain.Visibility = ViewStates.Gone;
                TxtMain.Enabled = true;
                return true;
            }
            return false;
        }
    }
}
