/*
 * Shows and hides a loading overlay held in a given LinearLayout. Show makes it visible, sets its
 * text and starts a fade of the background from transparent to a dark tint, without waiting for
 * the fade to finish. Hide collapses it at once.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.OS;

namespace Notepad.Activities
{
    public class Loading_ControlView
    {
        LinearLayout liMain;
        public Loading_ControlView(LinearLayout linear)
        {
            liMain = linear;
        }
        public void Show(string text = "Loading")
        {
            liMain.Visibility = ViewStates.Visible;
            ShowIt(text);
        }
        private async Task ShowIt(string text)
        {
            liMain.SetBackgroundColor(Color.Argb(0, 0, 0, 0));
            liMain.FindViewById<TextView>(Resource.Id.Loading_Text).Text = text;
            // Alpha runs 0, 2, … 108 in 55 steps, each with at least a 1 ms delay.
            for (int i = 0; i < 110; i+=2)
            {
                liMain.SetBackgroundColor(Color.Argb(i, 0, 0, 0));
                await Task.Delay(1);
            }
        }
        public void Hide()
        {
            liMain.Visibility = ViewStates.Gone;
        }
    }
}
