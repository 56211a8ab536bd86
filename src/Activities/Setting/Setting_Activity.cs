/*
 * Settings screen that loads the stored settings, shows them, and writes them back on leaving.
 * OnCreate reads the settings model and picks the light or dark theme and layout. FENTEFEN then
 * wires the theme picker, the auto-save checkbox and the back button. Every change goes into the
 * shared AppData field, which OnBackPressed and ChangeTheme pass to FentefenService.SetData.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using Notepad.Activities.Home;
using Notepad.Models;
using System;

namespace Notepad.Activities.Setting
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class Setting_Activity : Activity
    {
        /// <summary>
        /// Settings loaded in OnCreate; edited in place by the handlers and saved as a whole.
        /// </summary>
        ApplicationDataModel AppData;

        /// <summary>
        /// Theme picker built in FENTEFEN; ChangeTheme stops its animations before restarting the
        /// screen.
        /// </summary>
        ThemeItems_Controlview mytheme;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            AppData = new FentefenService().GetData();
            // Only the exact string "light" selects the light style and layout; any other value
            // gets the dark ones.
            if (AppData.Theme == "light")
            {
                // The theme is set before the layout is inflated so the inflated views take its
                // styles.
                SetTheme(Resource.Style.AppThemeLight);
                SetContentView(Resource.Layout.Settings_Light);
            }
            else
            {
                SetTheme(Resource.Style.AppThemeDark);
                SetContentView(Resource.Layout.Settings_Dark);
            }
            base.OnCreate(savedInstanceState);
            // Called without await, so OnCreate returns while the handlers are attached.
            FENTEFEN();
        }

        private async Task FENTEFEN()
        {
            mytheme = new ThemeItems_Controlview(FindViewById<LinearLayout>(Resource.Id.Theme_item), AppData.Theme, ChangeTheme);

            if (AppData.AutoSave)
            {
                FindViewById<CheckBox>(Resource.Id.AutoSaveCheckBox).Checked = true;
                FindViewById<EditText>(Resource.Id.AutoSaveSec).Enabled = true;
            }
            else
            {
                FindViewById<CheckBox>(Resource.Id.AutoSaveCheckBox).Checked = false;
                FindViewById<EditText>(Resource.Id.AutoSaveSec).Enabled = false;
            }
            // The interval text is shown even when auto-save is off; the field is only disabled
            // then.
            FindViewById<EditText>(Resource.Id.AutoSaveSec).Text = AppData.AutoSaveTime;


            // Toggling keeps the field's enabled state and AppData.AutoSave in step; the interval
            // text itself is read only in OnBackPressed.
            FindViewById<CheckBox>(Resource.Id.AutoSaveCheckBox).CheckedChange += (o, e) =>
            {
                if ((o as CheckBox).Checked)
                {
                    FindViewById<EditText>(Resource.Id.AutoSaveSec).Enabled = true;
                    AppData.AutoSave = true;
                }
                else
                {
                    FindViewById<EditText>(Resource.Id.AutoSaveSec).Enabled = false;
                    AppData.AutoSave = false;
                }

            };
            // Down darkens the button as press feedback and Up clears it and leaves the screen.
            // Other actions, such as Move or Cancel, leave the colour as it is.
            FindViewById<RelativeLayout>(Resource.Id.BackBTN).Touch += (o, e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        {
                            (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                            break;
                        }
                    case MotionEventActions.Up:
                        {
                            (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                            OnBackPressed();
                            break;
                        }
                }
            };
        }

        public override void OnBackPressed()
        {
            // The typed interval is kept only while auto-save is on; with it off, edits to the
            // field are dropped.
            if(AppData.AutoSave)
            {
                AppData.AutoSaveTime = FindViewById<EditText>(Resource.Id.AutoSaveSec).Text;
            }
            // The save is started but not awaited, so navigation to Home_Activity goes ahead right
            // away.
            SaveNewData();
            StartActivity(typeof(Home_Activity));
            Finish();
        }

        private async void SaveNewData()
        {
            await new FentefenService().SetData(AppData);
        }

        /// <summary>
        /// Restarting this activity makes OnCreate run again and pick the layout for the new theme
        /// value.
        /// </summary>
        private void ChangeTheme(string theme)
        {
            AppData.Theme = theme;
            SaveNewData();

            mytheme.StopAnimations(false);

            StartActivity(typeof(Setting_Activity));
            Finish();
        }
    }
}
