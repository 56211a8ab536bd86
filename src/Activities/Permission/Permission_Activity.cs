/*
 * Shows a storage-access request screen and forwards to Home_Activity once IsPermissionGranted is
 * true, which is checked at start-up, on each press of the permission button and on every
 * OnResume. On Android R and later, the button opens the system all-files-access settings page; on
 * earlier versions, it makes a runtime request for read and write access, and asks again when the
 * first result is not a grant. A logo animation runs for the life of the screen and stops once
 * OnDestroy clears AnimationLoop. Back, and the touch area at the top, both go to Home_Activity.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Notepad.Activities.Home;
using Notepad.Models;
using System;
using System.Threading.Tasks;

namespace Notepad.Activities.Permission
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class Permission_Activity : Activity
    {
        ApplicationDataModel AppData;
        /// <summary>
        /// Read by Animation once per cycle; cleared only in OnDestroy.
        /// </summary>
        bool AnimationLoop = true;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            AppData = new FentefenService().GetData();
            // The string "light" selects the light theme and layout; any other value falls to the
            // dark pair.
            if (AppData.Theme == "light")
            {
                SetTheme(Resource.Style.AppTheme2);
                SetContentView(Resource.Layout.Permission);
            }
            else
            {
                SetTheme(Resource.Style.AppTheme);
                SetContentView(Resource.Layout.dark_permission);
            }
            base.OnCreate(savedInstanceState);
            FENTEFEN();
        }

        async Task FENTEFEN()
        {
            // Execution continues past Finish, so the handlers below are still attached and the
            // animation still starts; the animation ends once OnDestroy clears AnimationLoop.
            if (IsPermissionGranted())
            {
                StartActivity(new Intent(this, typeof(Home_Activity)));
                Finish();
            }

            // A press either moves on, when access is already present, or asks for it. The button
            // is then disabled so that it cannot stack further requests while the system screen is
            // open.
            FindViewById<Button>(Resource.Id.permission).Click += (o, e) =>
            {
                if (IsPermissionGranted())
                {
                    StartActivity(new Intent(this, typeof(Home_Activity)));
                    Finish();
                }
                else
                {
                    takePermission();
                    (o as Button).Enabled = false;
                }
            };

            // Acts as a back button: Down tints the area, and Up clears the tint and goes to
            // Home_Activity.
            FindViewById<RelativeLayout>(Resource.Id.fentefen).Touch += async (o, e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        OnBackPressed();
                        break;
                }
            };

            // Runs until OnDestroy, so FENTEFEN's task does not complete while the screen is
            // alive.
            await Animation();
        }

        protected override void OnResume()
        {
            // This check picks up the outcome of the settings screen, because the activity resumes
            // when the user returns from it. Without a grant, the button is enabled again for
            // another try.
            if (IsPermissionGranted())
            {
                StartActivity(new Intent(this, typeof(Home_Activity)));
                Finish();
            }
            else
            {
                FindViewById<Button>(Resource.Id.permission).Enabled = true;
            }
            base.OnResume();
        }
        protected override void OnDestroy()
        {
            AnimationLoop = false;
            base.OnDestroy();
        }
        /// <summary>
        /// Back always opens Home_Activity, whether or not access has been granted.
        /// </summary>
        public override void OnBackPressed()
        {
            StartActivity(new Intent(this, typeof(Home_Activity)));
            Finish();
        }

        /// <summary>
        /// Same logic as the check in the file browser. From R onward, it is the all-files-access
        /// state. Below R, it returns false only when the read, write and manage checks all compare
        /// equal to the value from PackageManager.CheckPermission, and true in every other case.
        /// </summary>
        private bool IsPermissionGranted()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                if (Android.OS.Environment.IsExternalStorageManager)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (ContextCompat.CheckSelfPermission(ApplicationContext, Manifest.Permission.ReadExternalStorage) == PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                {
                    if (ContextCompat.CheckSelfPermission(ApplicationContext, Manifest.Permission.WriteExternalStorage) == PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                    {
                        if (ContextCompat.CheckSelfPermission(ApplicationContext, Manifest.Permission.ManageExternalStorage) != PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only the first result is examined, and every request code is handled alike. An empty
            // result array, such as one from a cancelled request, triggers nothing.
            if (grantResults.Length > 0)
            {
                // Any first result that differs from the value PackageManager.CheckPermission
                // returns leads to a new request, so a refusal reopens the prompt.
                if (grantResults[0] != PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                {
                    takePermission();
                }
            }
        }
        private void takePermission()
        {
            // R and later use the settings page for all-files access. Earlier versions use the
            // runtime prompt for the two permissions in the permission field.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                try
                {
                    Intent intent = new Intent(Settings.ActionManageAppAllFilesAccessPermission);
                    intent.AddCategory(Intent.CategoryDefault);
                    // The "package:" URI points the settings page at this app's own entry.
                    intent.SetData(Android.Net.Uri.Parse(String.Format("package:{0}", PackageName)));
                    StartActivityForResult(intent, 100);
                }
                catch
                {
                    // If starting the package-specific page throws, the general all-files-access
                    // settings page is opened instead, without a package URI.
                    Intent intent = new Intent(Settings.ActionManageAppAllFilesAccessPermission);
                    intent.SetAction(Settings.ActionManageAppAllFilesAccessPermission);
                    StartActivityForResult(intent, 100);
                }
            }
            else
            {
                // Request code 30 is sent with the request, but OnRequestPermissionsResult does
                // not check it.
                ActivityCompat.RequestPermissions(this, permission, 30);
            }
        }
        /// <summary>
        /// Lists only read and write access; below R, these two are what the runtime prompt asks
        /// for.
        /// </summary>
        static string[] permission = new string[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };

        /// <summary>
        /// Plays 90 logo frames at 12 ms each, about 1.08 s per pass, then pauses 2.5 s.
        /// AnimationLoop is checked only at the top of each pass, so a pass and pause already under
        /// way run to their end before the loop exits.
        /// </summary>
        async Task Animation()
        {
            while (AnimationLoop)
            {
                for (int i = 1; i < 91; i++)
                {
                    // Frame numbers 1 to 89 map to the matching drawables. The default arm covers
                    // 90, the last value the loop reaches.
                    FindViewById<ImageView>(Resource.Id.logo).SetImageResource(i switch
                    {
                        1 => Resource.Drawable.fentefen1,
                        2 => Resource.Drawable.fentefen2,
                        3 => Resource.Drawable.fentefen3,
                        4 => Resource.Drawable.fentefen4,
                        5 => Resource.Drawable.fentefen5,
                        6 => Resource.Drawable.fentefen6,
                        7 => Resource.Drawable.fentefen7,
                        8 => Resource.Drawable.fentefen8,
                        9 => Resource.Drawable.fentefen9,
                        10 => Resource.Drawable.fentefen10,
                        11 => Resource.Drawable.fentefen11,
                        12 => Resource.Drawable.fentefen12,
                        13 => Resource.Drawable.fentefen13,
                        14 => Resource.Drawable.fentefen14,
                        15 => Resource.Drawable.fentefen15,
                        16 => Resource.Drawable.fentefen16,
                        17 => Resource.Drawable.fentefen17,
                        18 => Resource.Drawable.fentefen18,
                        19 => Resource.Drawable.fentefen19,
                        20 => Resource.Drawable.fentefen20,
                        21 => Resource.Drawable.fentefen21,
                        22 => Resource.Drawable.fentefen22,
                        23 => Resource.Drawable.fentefen23,
                        24 => Resource.Drawable.fentefen24,
                        25 => Resource.Drawable.fentefen25,
                        26 => Resource.Drawable.fentefen26,
                        27 => Resource.Drawable.fentefen27,
                        28 => Resource.Drawable.fentefen28,
                        29 => Resource.Drawable.fentefen29,
                        30 => Resource.Drawable.fentefen30,
                        31 => Resource.Drawable.fentefen31,
                        32 => Resource.Drawable.fentefen32,
                        33 => Resource.Drawable.fentefen33,
                        34 => Resource.Drawable.fentefen34,
                        35 => Resource.Drawable.fentefen35,
                        36 => Resource.Drawable.fentefen36,
                        37 => Resource.Drawable.fentefen37,
                        38 => Resource.Drawable.fentefen38,
                        39 => Resource.Drawable.fentefen39,
                        40 => Resource.Drawable.fentefen40,
                        41 => Resource.Drawable.fentefen41,
                        42 => Resource.Drawable.fentefen42,
                        43 => Resource.Drawable.fentefen43,
                        44 => Resource.Drawable.fentefen44,
                        45 => Resource.Drawable.fentefen45,
                        46 => Resource.Drawable.fentefen46,
                        47 => Resource.Drawable.fentefen47,
                        48 => Resource.Drawable.fentefen48,
                        49 => Resource.Drawable.fentefen49,
                        50 => Resource.Drawable.fentefen50,
                        51 => Resource.Drawable.fentefen51,
                        52 => Resource.Drawable.fentefen52,
                        53 => Resource.Drawable.fentefen53,
                        54 => Resource.Drawable.fentefen54,
                        55 => Resource.Drawable.fentefen55,
                        56 => Resource.Drawable.fentefen56,
                        57 => Resource.Drawable.fentefen57,
                        58 => Resource.Drawable.fentefen58,
                        59 => Resource.Drawable.fentefen59,
                        60 => Resource.Drawable.fentefen60,
                        61 => Resource.Drawable.fentefen61,
                        62 => Resource.Drawable.fentefen62,
                        63 => Resource.Drawable.fentefen63,
                        64 => Resource.Drawable.fentefen64,
                        65 => Resource.Drawable.fentefen65,
                        66 => Resource.Drawable.fentefen66,
                        67 => Resource.Drawable.fentefen67,
                        68 => Resource.Drawable.fentefen68,
                        69 => Resource.Drawable.fentefen69,
                        70 => Resource.Drawable.fentefen70,
                        71 => Resource.Drawable.fentefen71,
                        72 => Resource.Drawable.fentefen72,
                        73 => Resource.Drawable.fentefen73,
                        74 => Resource.Drawable.fentefen74,
                        75 => Resource.Drawable.fentefen75,
                        76 => Resource.Drawable.fentefen76,
                        77 => Resource.Drawable.fentefen77,
                        78 => Resource.Drawable.fentefen78,
                        79 => Resource.Drawable.fentefen79,
                        80 => Resource.Drawable.fentefen80,
                        81 => Resource.Drawable.fentefen81,
                        82 => Resource.Drawable.fentefen82,
                        83 => Resource.Drawable.fentefen83,
                        84 => Resource.Drawable.fentefen84,
                        85 => Resource.Drawable.fentefen85,
                        86 => Resource.Drawable.fentefen86,
                        87 => Resource.Drawable.fentefen87,
                        88 => Resource.Drawable.fentefen88,
                        89 => Resource.Drawable.fentefen89,
                        _ => Resource.Drawable.fentefen90,
                    });
                    // Each Task.Delay await frees the UI thread between frames, so touches and
                    // lifecycle events still run while the animation plays.
                    await Task.Delay(12);
                }
                await Task.Delay(2500);
            }
        }
    }
}
