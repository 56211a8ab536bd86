/*
 * Runs the notepad's main editing screen: it picks a theme from the stored app data, builds the
 * menu, toolbar, loading, save-prompt and replace panels, and then fills the editor from one of
 * three sources. Those sources are text passed in the intent, a file path passed in the intent, or
 * the session kept in "temp.slvztemp" in the app data directory. SavePath and LastText are shared
 * by every handler: SavePath ties the editor to a file on disk, and LastText is the baseline that
 * decides whether the title shows an unsaved "*". Menu actions that would discard unsaved text
 * record their intent in status and show the save prompt, whose SaveFile or DontSaveFile callback
 * then finishes that action. A background loop rewrites the file at a fixed interval until
 * OnDestroy clears the auto-save flag.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Notepad.Activities.Home;
using Notepad.Activities.OpenFile;
using Notepad.Activities.Permission;
using Notepad.Activities.SaveFile;
using Notepad.Activities.Setting;
using Notepad.Models;
using Xamarin.Essentials;

namespace Notepad.Activities.Home
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class Home_Activity : AppCompatActivity
    {

        /// <summary>
        /// Loaded once in OnCreate; its Theme picks the layout, and its AutoSave and AutoSaveTime
        /// drive the AutoSave loop.
        /// </summary>
        ApplicationDataModel AppData;
        EditText TxtMain;
        /// <summary>
        /// Empty means the text is not tied to a file, so titles read "Untitled" and saving goes
        /// through SaveFile_Activity instead of writing in place.
        /// </summary>
        string SavePath = "";
        /// <summary>
        /// Text last read from or written to disk; the editor counts as changed only when its text
        /// differs from this.
        /// </summary>
        string LastText = "";
        Menu_ControlView menu;
        Toolbar_ControlView toolbar;
        Loading_ControlView loading;
        SaveFile_ControlView savefileDialog;
        Replace_ControlView replace;
        /// <summary>
        /// Pending action waiting on the save prompt: 1 clears the editor for a new file, 2 goes to
        /// the open-file screen, 3 closes the screen; 0 means nothing is pending.
        /// </summary>
        int status;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme and layout are applied before base.OnCreate so the chosen style is in
            // place when the activity is created.
            AppData = new FentefenService().GetData();
            if (AppData.Theme == "light")
            {
                SetTheme(Resource.Style.LightTheme);
                SetContentView(Resource.Layout.Home_LightLayout);
            }
            else
            {
                SetTheme(Resource.Style.DarkTheme);
                SetContentView(Resource.Layout.Home_Layout);
            }
            base.OnCreate(savedInstanceState);
            FENTEFEN();
        }
        /// <summary>
        /// Wires all views and handlers, loads the initial text, then awaits AutoSave, so this task
        /// stays alive for as long as the auto-save loop runs.
        /// </summary>
        private async Task FENTEFEN()
        {
            TxtMain = FindViewById<EditText>(Resource.Id.TxtMain);
            // MenuClick is handed to the menu, so the menu reports the chosen item by its numeric
            // id.
            menu = new Menu_ControlView(FindViewById<RelativeLayout>(Resource.Id.menuMain), this, MenuClick, TxtMain);
            loading = new Loading_ControlView(FindViewById<LinearLayout>(Resource.Id.Loading));
            savefileDialog = new SaveFile_ControlView(
                FindViewById<LinearLayout>(Resource.Id.SaveFileLayout),
                new Action(SaveFile),
                new Action(DontSaveFile));
            // Pressing down dims the button and shows the round press drawable; releasing restores
            // it, hides the keyboard so the menu is not covered, and opens the menu.
            FindViewById<RelativeLayout>(Resource.Id.BtnMenu).Touch += async (o, e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as RelativeLayout).Alpha = 0.2f;
                        (o as RelativeLayout).SetBackgroundResource(Resource.Drawable.RoundAnimaation);
                        break;
                    case MotionEventActions.Up:
                        (o as RelativeLayout).Alpha = 1f;
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        HideKeyBoard();
                        await menu.OpenMenu();
                        break;
                }
            };
            // Same press feedback as the menu button, but releasing runs menu action 4, the save
            // path.
            FindViewById<RelativeLayout>(Resource.Id.BtnSearch).Touch += (o, e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as RelativeLayout).Alpha = 0.2f;
                        (o as RelativeLayout).SetBackgroundResource(Resource.Drawable.RoundAnimaation);
                        break;
                    case MotionEventActions.Up:
                        (o as RelativeLayout).Alpha = 1f;
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        MenuClick(4);
                        break;
                }
            };
            replace = new Replace_ControlView(FindViewById<RelativeLayout>(Resource.Id.replaceMain), FindViewById<EditText>(Resource.Id.TxtMain));
            // Without storage access a prompt button is shown; tapping it flashes a dark
            // background for 20 ms as feedback, then replaces this screen with the permission
            // screen.
            if (IsPermissionGranted() == false)
            {
                FindViewById<LinearLayout>(Resource.Id.BorderBtnRequestPermission).Visibility = ViewStates.Visible;
                FindViewById<LinearLayout>(Resource.Id.BorderBtnRequestPermission).Click += async (o, e) =>
                {
                    (o as LinearLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                    await Task.Delay(20);
                    (o as LinearLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                    StartActivity(new Intent(this, typeof(Permission_Activity)));
                    Finish();
                };
            }
            FindViewById<EditText>(Resource.Id.TxtMain).RequestFocus();
            FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Untitled";
            // Text passed as "Data" takes priority over a file path and the stored session.
            if (string.IsNullOrEmpty(Intent.GetStringExtra("Data")) == false)
            {
                // Text passed in is not on disk yet, so it starts marked unsaved, and the stored
                // session file is deleted so it cannot be restored over this text later.
                FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Untitled*";
                LastText = "";
                if (File.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")))
                {
                    File.Delete(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));
                }
                TxtMain.Text = Intent.GetStringExtra("Data");
                toolbar = new Toolbar_ControlView(FindViewById<LinearLayout>(Resource.Id.borderRibbon), TxtMain, new Action(replace.Show));
            }
            else
            {
                // Reading a file needs storage access; without it a toast is shown and the editor
                // stays empty, but the toolbar is still created.
                if (Intent.GetStringExtra("FilePath") != null)
                {
                    if (IsPermissionGranted() == true)
                    {
                        loading.Show("Opening file");
                        // The short await yields to the UI thread so the loading overlay can be
                        // drawn before the file is read.
                        await Task.Delay(10);
                        try
                        {
                            // SavePath is assigned before the read. Any exception from the read or
                            // the title lookup is swallowed by the empty catch, and the loading
                            // overlay is hidden either way.
                            SavePath = Intent.GetStringExtra("FilePath");
                            using (StreamReader reader = new StreamReader(SavePath))
                            {
                                // Setting LastText to the same text keeps a freshly opened file
                                // from counting as changed.
                                LastText = TxtMain.Text = await reader.ReadToEndAsync();
                                reader.Close();
                            }
                            if (SavePath.Length > 0)
                            {
                                FindViewById<TextView>(Resource.Id.TxtTitle).Text = await (new FentefenService().FileName(new FileInfo(SavePath).Name)) ?? "";
                            }
                        }
                        catch
                        {
                        }
                        await Task.Delay(10);
                        loading.Hide();
                        toolbar = new Toolbar_ControlView(FindViewById<LinearLayout>(Resource.Id.borderRibbon), TxtMain, new Action(replace.Show));
                    }
                    else
                    {
                        Toast.MakeText(this, "Application needs storage permission to open this file", ToastLength.Short).Show();
                        toolbar = new Toolbar_ControlView(FindViewById<LinearLayout>(Resource.Id.borderRibbon), TxtMain, new Action(replace.Show));
                    }
                }
                else
                {
                    // With no intent data, the session saved by SaveTemp is restored, including
                    // the toolbar's alignment and font size.
                    if (File.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")))
                    {
                        loading.Show("Opening last file");
                        await Task.Delay(10);
                        TempFileDataModel tempfile = await new FentefenService().ReadTempFile();
                        SavePath = tempfile._SavePath;
                        FindViewById<EditText>(Resource.Id.TxtMain).Text = tempfile._Text;
                        // A restored session that belongs to a file compares the file on disk with
                        // the restored text: if they differ the title gets "*". If the file is
                        // gone, LastText stays "" and no "*" is added here.
                        if (SavePath.Length > 0)
                        {
                            FindViewById<TextView>(Resource.Id.TxtTitle).Text = await (new FentefenService().FileName(new FileInfo(SavePath).Name)) ?? "";
                            if (File.Exists(SavePath))
                            {
                                using (StreamReader reader = new StreamReader(SavePath))
                                {
                                    LastText = await reader.ReadToEndAsync();
                                    reader.Close();
                                }
                                if (LastText != tempfile._Text)
                                {
                                    FindViewById<TextView>(Resource.Id.TxtTitle).Text = await (new FentefenService().FileName(new FileInfo(SavePath).Name)) + "*";
                                }
                            }
                        }
                        // Only this branch passes stored alignment and font size to the toolbar;
                        // every other branch builds it with its defaults.
                        toolbar = new Toolbar_ControlView(FindViewById<LinearLayout>(Resource.Id.borderRibbon), TxtMain, new Action(replace.Show), tempfile.Alignment, tempfile.Fontsize);
                        await Task.Delay(10);
                        loading.Hide();
                    }
                    else
                    {
                        toolbar = new Toolbar_ControlView(FindViewById<LinearLayout>(Resource.Id.borderRibbon), TxtMain, new Action(replace.Show));
                    }
                }
            }
            // The handler is attached only after the initial text is loaded, so those assignments
            // don't recompute the title; each branch above sets it explicitly. Example: LastText
            // "abc" and the user types "abcd", so the title becomes the file name plus "*";
            // deleting the "d" matches LastText again and drops the "*".
            TxtMain.TextChanged += async (o, e) =>
            {
                if (LastText != TxtMain.Text)
                {
                    if (SavePath.Length > 0)
                    {
                        FindViewById<TextView>(Resource.Id.TxtTitle).Text = await (new FentefenService().FileName(new FileInfo(SavePath).Name)) + "*";
                    }
                    else
                    {
                        FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Untitled*";
                    }
                }
                else if (SavePath.Length > 0)
                {
                    FindViewById<TextView>(Resource.Id.TxtTitle).Text = await (new FentefenService().FileName(new FileInfo(SavePath).Name)) ?? "";
                }
                else
                {
                    FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Untitled";
                }
            };
            // Awaited last so that all wiring and loading finish before the first auto-save pass.
            await AutoSave();
        }
        protected override void OnDestroy()
        {
            // An empty editor leaves any existing session file untouched instead of overwriting
            // it.
            if (TxtMain.Text.Length > 0)
            {
                SaveTemp();
            }
            AppData.AutoSave = false; // ends this screen's auto-save loop
            base.OnDestroy();
        }
        /// <summary>
        /// Stores the text, SavePath and the toolbar's current alignment and font size in the
        /// session file that OnCreate restores. It is async void, so callers continue without
        /// waiting for the write.
        /// </summary>
        private async void SaveTemp()
        {
            await new FentefenService().WriteTempFile(new TempFileDataModel()
            {
                _Text = TxtMain.Text,
                Alignment = toolbar.GetData().Alignment,
                Fontsize = toolbar.GetData().Fontsize,
                _SavePath = SavePath
            });
        }
        private void HideKeyBoard()
        {
            // The keyboard is hidden through the input method service using the editor's window
            // token.
            InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.HideSoftInputFromWindow(FindViewById<EditText>(Resource.Id.TxtMain).WindowToken, HideSoftInputFlags.None);
        }
        /// <summary>
        /// Handles menu ids: 1 settings, 2 close, 3 open file, 4 save, 5 new file, 6 save through
        /// SaveFile_Activity. Ids 2, 3 and 5 first check for unsaved text.
        /// </summary>
        private async void MenuClick(int id)
        {
            if (id == 1)
            {
                StartActivity(new Intent(this, typeof(Setting_Activity)));
                Finish();
            }
            if (id == 2)
            {
                // The prompt appears only when the editor is non-empty and differs from LastText;
                // empty text never prompts.
                if ((TxtMain.Text.Length > 0 && TxtMain.Text != LastText) ||
                   (TxtMain.Text.Length > 0 && TxtMain.Text != LastText && SavePath == ""))
                {
                    status = 3;
                    savefileDialog.Show();
                }
                else
                {
                    Finish();
                }
            }
            if (id == 3)
            {
                if ((TxtMain.Text.Length > 0 && TxtMain.Text != LastText) ||
                   (TxtMain.Text.Length > 0 && TxtMain.Text != LastText && SavePath == ""))
                {
                    // status tells the prompt's callbacks which action to finish after the user
                    // chooses save or discard.
                    status = 2;
                    savefileDialog.Show();
                }
                else
                {
                    if (IsPermissionGranted() == true)
                    {
                        // Both open and permission screens replace this one; Finish triggers
                        // OnDestroy, which stores the session.
                        StartActivity(new Intent(this, typeof(OpenFile_Activity)));
                        Finish();
                    }
                    else
                    {
                        StartActivity(new Intent(this, typeof(Permission_Activity)));
                        Finish();
                    }
                }
            }
            if (id == 4)
            {
                if (IsPermissionGranted() == true)
                {
                    SaveFile();
                }
                else
                {
                    StartActivity(new Intent(this, typeof(Permission_Activity)));
                    Finish();
                }
            }
            if (id == 5)
            {
                if ((TxtMain.Text.Length > 0 && TxtMain.Text != LastText) ||
                   (TxtMain.Text.Length > 0 && TxtMain.Text != LastText && SavePath == ""))
                {
                    status = 1;
                    savefileDialog.Show();
                }
                else
                {
                    // Nothing unsaved, so the editor is reset to a blank untitled document and the
                    // session file is removed so it cannot be restored on the next start.
                    FindViewById<EditText>(Resource.Id.TxtMain).Text = "";
                    FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Untitled";
                    SavePath = "";
                    LastText = "";
                    if (File.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")))
                    {
                        File.Delete(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));
                    }
                    status = 0;
                    // The toolbar is reset together with the text so a new document does not keep
                    // the old formatting.
                    toolbar.Reset();
                }
            }
            if (id == 6)
            {
                if (IsPermissionGranted() == true)
                {
                    // The session is written before switching screens so the current text and
                    // formatting are kept in the session file.
                    SaveTemp();
                    StartActivity(new Intent(this, typeof(SaveFile_Activity)));
                    Finish();
                }
                else
                {
                    StartActivity(new Intent(this, typeof(Permission_Activity)));
                    Finish();
                }
            }
        }
        /// <summary>
        /// Used both by the save action and by the prompt's save button. With a SavePath it
        /// overwrites the file and then completes any pending status action; without one it hands
        /// off to SaveFile_Activity.
        /// </summary>
        private async void SaveFile()
        {
            if (SavePath.Length > 0)
            {
                FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Saving . . .";
                // Runs a 10 ms sleep on a pool thread and awaits it, giving the "Saving . . ."
                // title a chance to appear before the write.
                Task delayTask = new Task(() => { System.Threading.Thread.Sleep(10); });
                delayTask.Start();
                await delayTask;
                // The file is removed and then recreated with the full editor text.
                if (File.Exists(SavePath))
                {
                    File.Delete(SavePath);
                }
                using (StreamWriter writer = new StreamWriter(SavePath))
                {
                    await writer.WriteAsync(TxtMain.Text);
                    writer.Close();
                }
                // Updating LastText after the write makes the title lose its "*".
                LastText = TxtMain.Text;
                FindViewById<TextView>(Resource.Id.TxtTitle).Text = await (new FentefenService().FileName(new FileInfo(SavePath).Name)) ?? "";
                // status 1 repeats the new-file reset from MenuClick; that reset also sets status
                // back to 0.
                if (status == 1)
                {
                    FindViewById<EditText>(Resource.Id.TxtMain).Text = "";
                    FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Untitled";
                    SavePath = "";
                    LastText = "";
                    if (File.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")))
                    {
                        File.Delete(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));
                    }
                    status = 0;
                    toolbar.Reset();
                }
                else if (status == 2)
                {
                    // status 2 stores the session before leaving for the open-file or permission
                    // screen.
                    SaveTemp();
                    if (IsPermissionGranted() == true)
                    {
                        StartActivity(new Intent(this, typeof(OpenFile_Activity)));
                        Finish();
                    }
                    else
                    {
                        StartActivity(new Intent(this, typeof(Permission_Activity)));
                        Finish();
                    }
                }
                else if (status == 3)
                {
                    // status 3 deletes the session file because the text was just saved to disk,
                    // then closes the screen.
                    if (File.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")))
                    {
                        File.Delete(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));
                    }
                    Finish();
                }
            }
            else
            {
                // An untitled document cannot be written in place, so the session is stored and
                // SaveFile_Activity takes over.
                SaveTemp();
                StartActivity(new Intent(this, typeof(SaveFile_Activity)));
                Finish();
            }
        }
        /// <summary>
        /// Prompt's discard button: carries out the pending status action without writing the
        /// editor text to its file.
        /// </summary>
        private void DontSaveFile()
        {
            // Same reset as the new-file path in MenuClick, applied without saving first.
            if (status == 1)
            {
                FindViewById<EditText>(Resource.Id.TxtMain).Text = "";
                FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Untitled";
                SavePath = "";
                LastText = "";
                if (File.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")))
                {
                    File.Delete(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));
                }
                status = 0;
                toolbar.Reset();
            }
            else if (status == 2)
            {
                // No SaveTemp here, unlike the save path, but Finish still triggers OnDestroy's
                // session save.
                if (IsPermissionGranted() == true)
                {
                    StartActivity(new Intent(this, typeof(OpenFile_Activity)));
                    Finish();
                }
                else
                {
                    StartActivity(new Intent(this, typeof(Permission_Activity)));
                    Finish();
                }
            }
            else if (status == 3)
            {
                // Clearing SavePath as well leaves nothing pointing at the file for the session.
                SavePath = "";
                TxtMain.Text = ""; // dropped, so OnDestroy keeps no session of it
                if (File.Exists(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")))
                {
                    File.Delete(System.IO.Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));
                }
                Finish();
            }
        }
        /// <summary>
        /// Loops while AppData.AutoSave is true. Each pass rewrites the file only when SavePath is
        /// set, storage access is granted and the file already exists, then sleeps AutoSaveTime
        /// seconds. Example: AutoSaveTime "5" gives Task.Delay(5000).
        /// </summary>
        private async Task AutoSave()
        {
            while (AppData.AutoSave == true)
            {
                if (SavePath.Length > 0 && IsPermissionGranted() == true)
                {
                    try
                    {
                        if (File.Exists(SavePath))
                        {
                            File.Delete(SavePath);
                            // The title is set to "Saving . . ." after the delete, and the 10 ms
                            // await lets it show before the write.
                            FindViewById<TextView>(Resource.Id.TxtTitle).Text = "Saving . . .";
                            await Task.Delay(10);
                            using (StreamWriter writer = new StreamWriter(SavePath))
                            {
                                writer.Write(TxtMain.Text);
                                writer.Close();
                            }
                            LastText = TxtMain.Text;
                            // Here the title is the plain FileInfo name, not the
                            // FentefenService().FileName result used elsewhere.
                            FindViewById<TextView>(Resource.Id.TxtTitle).Text = new FileInfo(SavePath).Name ?? "";
                        }
                    }
                    catch
                    {
                        // Any exception in the pass, including delete or write failures, only
                        // shows a toast, and the loop keeps running.
                        Toast.MakeText(this, "Auto-save failed", ToastLength.Short).Show();
                    }
                }
                await Task.Delay(int.Parse(AppData.AutoSaveTime) * 1000);
            }
        }
        /// <summary>
        /// Back first closes the menu, then the replace panel. The default back handling runs only
        /// when both CloseMenu and Hide report false.
        /// </summary>
        public override async void OnBackPressed()
        {
            if(await menu.CloseMenu() == false)
            {
                if(await replace.Hide() == false)
                {
                    base.OnBackPressed();
                }
            }
        }
        /// <summary>
        /// On Android 11 (R) and later the result is all-files access from
        /// IsExternalStorageManager. Earlier versions compare each CheckSelfPermission result with
        /// PackageManager.CheckPermission as written, and return true whenever either of the first
        /// two comparisons is unequal.
        /// </summary>
        private bool IsPermissionGranted()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                return Android.OS.Environment.IsExternalStorageManager;
            }
            else
            {
                if (ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.ReadExternalStorage) == PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                {
                    if (ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.WriteExternalStorage) == PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                    {
                        return !(ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.ManageExternalStorage) == PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName));
                    }
                }
                return true;
            }
        }
    }
}
