/*
 * Entry activity for both the launcher icon and plain text shared from another app. It makes sure
 * stored app data exists, saving a new ApplicationDataModel when GetData gives null. It then opens
 * Home_Activity and closes itself.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Notepad.Activities.Home;
using Notepad.Models;
using System.Threading.Tasks;

namespace Notepad.Activities
{
    [Activity(Label = "Notepad", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "text/plain")]
    public class Launcher_Activity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FENTEFEN();
        }
        private async Task FENTEFEN()
        {
            if (new FentefenService().GetData() == null)
            {
                await new FentefenService().SetData(new ApplicationDataModel());
            }
            Intent home = new Intent(this, typeof(Home_Activity));
            // Started from the icon, the intent has no ExtraText, so "Data" is null for
            // Home_Activity.
            home.PutExtra("Data", Intent.GetStringExtra(Intent.ExtraText));
            StartActivity(home);
            Finish();
        }
    }
}
