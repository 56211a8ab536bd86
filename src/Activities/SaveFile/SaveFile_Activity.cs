/*
 * Lets the user browse folders under external storage, choose a file name and write the text of a
 * stored temporary document there. OnCreate picks the theme and layout from the app data, and
 * FENTEFEN then reads the temp file, fills the name box, wires the buttons and lists the first
 * folder. CurrentPath starts at basePath; folder taps append a segment and Back removes one, and
 * each move reloads the list. SaveFile writes directly when the name is free; otherwise the
 * existing-file overlay calls ReplaceFile or AutoRename. A successful save writes a new temp
 * record pointing at the saved file and returns to Home_Activity.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.SwipeRefreshLayout.Widget;
using Notepad.Activities.Home;
using Notepad.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Notepad.Activities.SaveFile
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SaveFile_Activity : Activity
    {
        //data
        ApplicationDataModel AppData;
        ExistringFile_ControllView existringFile;
        string CurrentPath;
        Loading_ControlView loading;
        LinearLayout myList;
        TempFileDataModel file;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The stored Theme string decides both the style and which layout is inflated; any
            // value other than "light" gets the dark pair.
            AppData = new FentefenService().GetData();
            if (AppData.Theme == "light")
            {
                // The theme is set before SetContentView so that the inflated views pick up its
                // attributes.
                this.SetTheme(Resource.Style.LightTheme);
                SetContentView(Resource.Layout.layout_savefile);
            }
            else
            {
                this.SetTheme(Resource.Style.DarkTheme);
                SetContentView(Resource.Layout.layout_savefile_dark);
            }

            base.OnCreate(savedInstanceState);
            // Not awaited: OnCreate returns at the first await in FENTEFEN, and the rest runs
            // later on the UI thread.
            FENTEFEN();
        }
        async Task FENTEFEN()
        {
            loading = new Loading_ControlView(FindViewById<LinearLayout>(Resource.Id.loading_controller));
            // Without a temp file there is nothing to save, so the user is sent home; Finish does
            // not stop this method, so the setup below still runs.
            if (File.Exists(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "temp.slvztemp")))
            {
                loading.Show("Loading");
                // The short delay yields to the UI loop so the loading overlay can be drawn before
                // the read starts.
                await Task.Delay(10);
                file = await new FentefenService().ReadTempFile();
                // An empty _SavePath marks a document that was never saved. Otherwise the name box
                // gets the last path segment, e.g. "/storage/emulated/0/Notes/a.txt" gives
                // "a.txt".
                if (file._SavePath.Length > 0)
                {
                    FindViewById<EditText>(Resource.Id.savefile_file_name).Text = new FileInfo(file._SavePath).Name ?? "";
                }
                else
                {
                    FindViewById<EditText>(Resource.Id.savefile_file_name).Text = "Untitled.txt";
                }
                await Task.Delay(10);
                loading.Hide();
            }
            else
            {
                this.StartActivity(new Intent(this, typeof(Home_Activity)));
                Finish();
            }
            // basePath holds the storage root, and the folder label and the Back button compare
            // against it, so both fields start from the same value.
            CurrentPath = basePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            // The overlay gets the two save variants as callbacks; it calls them only after
            // SaveFile finds the target taken.
            existringFile = new ExistringFile_ControllView(FindViewById<LinearLayout>(Resource.Id.savefile_exist_file_controll), ReplaceFile, AutoRename);
            myList = FindViewById<LinearLayout>(Resource.Id.dirList);

            // Down tints the button and Up clears the tint and saves; other touch actions are
            // ignored.
            FindViewById<RelativeLayout>(Resource.Id.save_File).Touch += (object o, View.TouchEventArgs e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                        break;

                    case MotionEventActions.Up:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        SaveFile();
                        break;
                }
            };
            FindViewById<RelativeLayout>(Resource.Id.back_btn).Touch += (object o, View.TouchEventArgs e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                        break;

                    case MotionEventActions.Up:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        this.OnBackPressed();
                        break;
                }
            };

            // The load methods are async void, so Refreshing is cleared as soon as a load reaches
            // its first await, while rows are still being added.
            FindViewById<SwipeRefreshLayout>(Resource.Id.refreshArea).Refresh += async (object o, EventArgs e) =>
            {
                if (AppData.Theme == "light")
                {
                    LoadListLight();
                }
                else
                {
                    LoadListDark();
                }
                (o as SwipeRefreshLayout).Refreshing = false;
            };
            if (AppData.Theme == "light")
            {
                LoadListLight();
            }
            else
            {
                LoadListDark();
            }
        }
        /// <summary>
        /// Root of external storage; folder paths are shown relative to it and Back stops climbing
        /// there.
        /// </summary>
        string basePath = "";
        /// <summary>
        /// Each load takes a new number; a load that sees a higher number stops.
        /// </summary>
        int LoadCount; // a load stops adding once a newer one has cleared the list
        /// <summary>
        /// Fills the list with the subfolders of CurrentPath, using the light row layout. Without
        /// storage permission it returns and leaves the list as it was. Otherwise it clears the
        /// list, takes a load number, updates the path label, then adds one row per sorted
        /// subfolder with a 1 ms pause between rows.
        /// </summary>
        private async void LoadListLight()
        {

            if (!IsPermissionGranted())
                return;
            myList.RemoveAllViews();
            int load = ++LoadCount;
            loading.Show("Loading");
            // Sleeping on a pool thread and awaiting it hands control back to the UI thread so the
            // loading overlay can appear.
            var t = new Task(() => Thread.Sleep(10));
            t.Start();
            await t;
            if (CurrentPath == basePath)
                FindViewById<TextView>(Resource.Id.directory).Text = @"Home/";

            else
                FindViewById<TextView>(Resource.Id.directory).Text = @"Home/" + CurrentPath.Substring(basePath.Length + 1);
            string[] dirs;
            try
            {
                // A folder that cannot be listed ends the load with a toast, leaving the list
                // empty and CurrentPath on that folder.
                dirs = Directory.GetDirectories(CurrentPath);
            }
            catch
            {
                loading.Hide();
                Toast.MakeText(this, "This folder can't be opened", ToastLength.Long).Show();
                return;
            }
            // Invariant-culture ordering keeps the folder order the same whatever language the
            // device uses.
            Array.Sort<string>(dirs, StringComparer.InvariantCulture);
            foreach (var directory in dirs)
            {
                View child = LayoutInflater.From(this).Inflate(Resource.Layout.item_directory, null, false);
                // The folder name is kept in TransitionName as well, so DirectryClick can read it
                // back from the tapped view.
                child.FindViewById<TextView>(Resource.Id.dirName).Text = child.FindViewById<LinearLayout>(Resource.Id.dirLayout).TransitionName = new DirectoryInfo(directory).Name;
                child.FindViewById<LinearLayout>(Resource.Id.dirLayout).Click -= DirectryClick;
                child.FindViewById<LinearLayout>(Resource.Id.dirLayout).Click += DirectryClick;
                // Example: load 3 is adding rows when a tap starts load 4, which clears the list;
                // load 3 then sees 3 != 4 and returns without adding to the new list. Its loading
                // overlay is left for load 4 to hide.
                if (load != LoadCount)
                    return;
                myList.AddView(child);
                // The 1 ms pause between rows lets the UI draw and take touches during a long
                // listing.
                var tt = new Task(() => Thread.Sleep(1));
                tt.Start();

                await tt;
            }
            loading.Hide();
        }
        /// <summary>
        /// Same steps as LoadListLight except for the item_directory_dark row layout, so any change
        /// to one must be made in the other too.
        /// </summary>
        private async void LoadListDark()
        {

            if (!IsPermissionGranted())
                return;
            myList.RemoveAllViews();
            int load = ++LoadCount;
            loading.Show("Loading");
            var t = new Task(() => Thread.Sleep(10));
            t.Start();
            await t;
            if (CurrentPath == basePath)
                FindViewById<TextView>(Resource.Id.directory).Text = @"Home/";

            else
                FindViewById<TextView>(Resource.Id.directory).Text = @"Home/" + CurrentPath.Substring(basePath.Length + 1);
            string[] dirs;
            try
            {
                dirs = Directory.GetDirectories(CurrentPath);
            }
            catch
            {
                loading.Hide();
                Toast.MakeText(this, "This folder can't be opened", ToastLength.Long).Show();
                return;
            }
            Array.Sort<string>(dirs, StringComparer.InvariantCulture);
            foreach (var directory in dirs)
            {
                View child = LayoutInflater.From(this).Inflate(Resource.Layout.item_directory_dark, null, false);
                child.FindViewById<TextView>(Resource.Id.dirName).Text = child.FindViewById<LinearLayout>(Resource.Id.dirLayout).TransitionName = new DirectoryInfo(directory).Name;
                child.FindViewById<LinearLayout>(Resource.Id.dirLayout).Click -= DirectryClick;
                child.FindViewById<LinearLayout>(Resource.Id.dirLayout).Click += DirectryClick;
                if (load != LoadCount)
                    return;
                myList.AddView(child);
                var tt = new Task(() => Thread.Sleep(1));
                tt.Start();

                await tt;
            }
            loading.Hide();
        }

        /// <summary>
        /// At the storage root, Back saves the unchanged temp record and returns home. Deeper down,
        /// it drops the last path segment and reloads. Example: "/storage/emulated/0/Docs" splits
        /// into "", "storage", "emulated", "0", "Docs"; rebuilding from path[0] up to the
        /// second-to-last part gives "/storage/emulated/0".
        /// </summary>
        public override void OnBackPressed()
        {
            if (CurrentPath == basePath)
            {

                new FentefenService().WriteTempFile(file);
                myList.RemoveAllViews();
                StartActivity(new Intent(this, typeof(Home_Activity)));
                Finish();
                return;
            }
            else
            {
                string[] path = CurrentPath.Split('/');
                CurrentPath = path[0];
                for (int i = 1; i < path.Count() - 1; i++)
                {
                    CurrentPath = CurrentPath + '/' + path[i];
                }
            }
            if (AppData.Theme == "light")
                LoadListLight();
            else
                LoadListDark();
        }

        /// <summary>
        /// Tints the tapped row for 20 ms, adds the folder name kept in TransitionName to
        /// CurrentPath, and reloads the list for the new folder.
        /// </summary>
        private async void DirectryClick(object sender, EventArgs e)
        {
            (sender as LinearLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
            var t = new Task(() => Thread.Sleep(20));
            t.Start();
            await t;
            (sender as LinearLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
            // This relies on CurrentPath having no trailing slash, which Back and the root value
            // keep.
            CurrentPath += '/' + (sender as LinearLayout).TransitionName;
            if (AppData.Theme == "light")
                LoadListLight();
            else
                LoadListDark();
        }

        /// <summary>
        /// The name must contain a dot, e.g. "notes.txt" splits into two parts and passes, while
        /// "notes" gives one part and is refused. An existing target opens the overlay instead of
        /// writing; otherwise the text is written and the activity goes home.
        /// </summary>
        private async void SaveFile()
        {
            string[] type = FindViewById<EditText>(Resource.Id.savefile_file_name).Text.Split('.');
            if (type.Count() < 2)
            {
                Toast.MakeText(this, "The file needs extention", ToastLength.Long).Show();
                return;
            }
            InputMethodManager inputManager = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            // The keyboard is hidden before the remaining checks, so a toast about a missing name
            // is not covered by it.
            inputManager.HideSoftInputFromWindow(FindViewById<EditText>(Resource.Id.savefile_file_name).WindowToken, HideSoftInputFlags.None);
            string filename = FindViewById<EditText>(Resource.Id.savefile_file_name).Text;
            if (filename.Length < 1)
            {
                Toast.MakeText(this, "Please enter file name", ToastLength.Long).Show();
                return;
            }
            // An existing file is left as it is; the overlay lets the user choose replace or
            // auto-rename.
            if (File.Exists(CurrentPath + '/' + filename))
            {
                existringFile.Show();
                return;
            }
            loading.Show("Saving...");
            using (StreamWriter writer = new StreamWriter(CurrentPath + '/' + filename))
            {
                await writer.WriteAsync(file._Text);
                writer.Close();
            }
            // The new record keeps alignment, font size and text, and points _SavePath at the
            // written file; the next time this screen opens, FENTEFEN fills the name box from it.
            await new FentefenService().WriteTempFile(new TempFileDataModel
            {
                Alignment = file.Alignment,
                Fontsize = file.Fontsize,
                _SavePath = CurrentPath + '/' + filename,
                _Text = file._Text,
            });
            loading.Hide();
            Toast.MakeText(this, "File saved", ToastLength.Long).Show();
            myList.RemoveAllViews();
            StartActivity(new Intent(this, typeof(Home_Activity)));
            Finish();
        }
        /// <summary>
        /// Runs from the overlay's replace button: it deletes the file named in the name box,
        /// writes the document text under that name, updates the temp record and goes home. The
        /// name is read from the box again at each step, not stored.
        /// </summary>
        private async void ReplaceFile()
        {
            loading.Show("Replacing...");
            if (File.Exists(CurrentPath + '/' + FindViewById<EditText>(Resource.Id.savefile_file_name).Text))
                File.Delete(CurrentPath + '/' + FindViewById<EditText>(Resource.Id.savefile_file_name).Text);
            loading.Show("Saving...");
            using (StreamWriter writer = new StreamWriter(CurrentPath + '/' + FindViewById<EditText>(Resource.Id.savefile_file_name).Text))
            {
                await writer.WriteAsync(this.file._Text);
                writer.Close();
            }
            await new FentefenService().WriteTempFile(new TempFileDataModel
            {
                Alignment = file.Alignment,
                Fontsize = file.Fontsize,
                _SavePath = CurrentPath + '/' + FindViewById<EditText>(Resource.Id.savefile_file_name).Text,
                _Text = file._Text
            });
            loading.Hide();
            Toast.MakeText(this, "File saved", ToastLength.Long).Show();
            myList.RemoveAllViews();
            StartActivity(new Intent(this, typeof(Home_Activity)));
            Finish();
        }
        /// <summary>
        /// Runs from the overlay's rename button: it drops the last extension and tries
        /// base+number+extension from 1 upward until the name is free. Example: "notes.txt" with
        /// "notes1.txt" present writes "notes2.txt". The first attempt already adds "1", so
        /// "notes.txt" itself is never reused.
        /// </summary>
        private async void AutoRename()
        {
            int i = 1;
            string[] type = FindViewById<EditText>(Resource.Id.savefile_file_name).Text.Split('.');
            loading.Show("Saving...");
            // It strips the last part plus its dot, so "a.b.txt" gives base "a.b" and candidates
            // "a.b1.txt", "a.b2.txt" and so on.
            string filename = FindViewById<EditText>(Resource.Id.savefile_file_name).Text.Substring(0, FindViewById<EditText>(Resource.Id.savefile_file_name).Text.Length - type[type.Count() - 1].Length - 1);
            while (true)
            {
                if (!File.Exists(CurrentPath + string.Format("/{0}{1}.{2}", filename, i, type[type.Count() - 1])))
                {
                    using (StreamWriter writer = new StreamWriter(CurrentPath + string.Format("/{0}{1}.{2}", filename, i, type[type.Count() - 1])))
                    {
                        await writer.WriteAsync(this.file._Text);
                        writer.Close();
                    }
                    await new FentefenService().WriteTempFile(new TempFileDataModel
                    {
                        Alignment = file.Alignment,
                        Fontsize = file.Fontsize,
                        _SavePath = CurrentPath + string.Format("/{0}{1}.{2}", filename, i, type[type.Count() - 1]),
                        _Text = file._Text
                    });
                    break;
                }
                else
                    i++;
            }
            loading.Hide();
            Toast.MakeText(this, "File saved", ToastLength.Long).Show();
            myList.RemoveAllViews();
            StartActivity(new Intent(this, typeof(Home_Activity)));
            Finish();
        }

        private bool IsPermissionGranted()
        {
            // On Android 11 (R) and later, folder listing depends only on the all-files access
            // setting.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                if (!Android.OS.Environment.IsExternalStorageManager)
                    return false;
                else return true;
            }
            else
            {
                if (ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.ReadExternalStorage) == PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                    if (ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.WriteExternalStorage) == PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName))
                        return ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.ManageExternalStorage) != PackageManager.CheckPermission(Android.Content.PM.Permission.Granted.ToString(), PackageName);
                return true;
            }

        }

    }
}
