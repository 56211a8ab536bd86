/*
 * Shows and hides a save prompt panel with close, yes and no buttons over a dimmed background. Yes
 * and No run the matching callback given to the constructor and then hide the panel. Close only
 * hides it. Show and Hide just switch visibility.
 */
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;

namespace Notepad.Activities.Home
{
    public class SaveFile_ControlView
    {
        private Action YesAction;
        private Action NoAction;
        private LinearLayout liMain;
        public SaveFile_ControlView(LinearLayout linear, Action _YesAction, Action _NoAction)
        {
            liMain = linear;
            YesAction = _YesAction;
            NoAction = _NoAction;
            FENTEFEN();
        }
        private async Task FENTEFEN()
        {
            // Sets a semi-transparent black behind the prompt once, at setup.
            liMain.SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
            // With a Touch subscriber, Xamarin.Android reports each touch as handled by default,
            // so touches on the dim area stop at this panel.
            liMain.Touch += LiMain_Touch;
            liMain.FindViewById<RelativeLayout>(Resource.Id.ReCloseSave).Click += async (o, e) => {
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                await Task.Delay(20);
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                Hide();
            };
            liMain.FindViewById<RelativeLayout>(Resource.Id.ReYesSave).Click += async (o, e) => {
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                await Task.Delay(20);
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                // The callback runs first, and the panel hides after it returns.
                YesAction();
                Hide();
            };
            liMain.FindViewById<RelativeLayout>(Resource.Id.ReNoSave).Click += async (o, e) => {
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(100, 0, 0, 0));
                await Task.Delay(20);
                (o as RelativeLayout).SetBackgroundColor(Android.Graphics.Color.Argb(0, 0, 0, 0));
                NoAction();
                Hide();
            };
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
            // Gone takes the panel out of layout. No callback runs on this path.
            liMain.Visibility = ViewStates.Gone;
        }
    }
}
