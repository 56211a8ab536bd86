/*
 * Browses the folders and files of external storage from inside the app, starting at the storage
 * root. CurrentPath is the shared state: DirectryClick appends a folder name to it and
 * OnBackPressed trims the last segment, and each change reloads the list through LoadListLight or
 * LoadListDark, picked by AppData.Theme. A load clears myList, reads and sorts the entries, then
 * adds directories before files with a short await between rows, and abandons itself once
 * LoadCount shows that a newer load has begun. Tapping a file returns its full path to
 * Home_Activity, and backing out at the root returns there without one.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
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

namespace Notepad.Activities.OpenFile
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class OpenFile_Activity : Activity
    {
        /// <summary>
        /// Loaded once in OnCreate; its Theme value is read again before every reload, so the light
        /// or dark row layouts match the screen's theme.
        /// </summary>
        ApplicationDataModel AppData;
        /// <summary>
        /// Absolute path of the folder currently listed; always starts with basePath, because it is
        /// only extended by folder names or trimmed by one segment.
        /// </summary>
        string CurrentPath;
        /// <summary>
        /// Set to the external storage root in FENTEFEN; OnBackPressed compares CurrentPath against
        /// it to decide whether back leaves the screen.
        /// </summary>
        string basePath = "";
        Loading_ControlView loading;
        LinearLayout myList;
        int LoadCount; // a load stops adding once a newer one has cleared the list
        protected override void OnCreate(Bundle savedInstanceState)
        {
            AppData = new FentefenService().GetData();
            // The string "light" picks the light theme and layout; any other value, including an
            // unexpected one, falls to the dark pair.
            if (AppData.Theme == "light")
            {
                // The theme is applied before SetContentView so that the inflated layout picks up
                // its styles.
                SetTheme(Resource.Style.AppTheme2);
                SetContentView(Resource.Layout.OpenFile);
            }
            else
            {
                SetTheme(Resource.Style.AppTheme);
                SetContentView(Resource.Layout.dark_OpenFile);
            }
            base.OnCreate(savedInstanceState);
            FENTEFEN();
        }

        async Task FENTEFEN()
        {
            // Both fields start at the same root, so the first load shows "Home/" and a first back
            // press leaves the screen.
            CurrentPath = basePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            FindViewById<TextView>(Resource.Id.FilePath).Text = "Home/";
            loading = new Loading_ControlView(FindViewById<LinearLayout>(Resource.Id.loading));
            myList = FindViewById<LinearLayout>(Resource.Id.myList);
            // The load method is async void and returns at its first await, so Refreshing is
            // cleared almost at once; the separate loading view stays up until the rows are added.
            FindViewById<SwipeRefreshLayout>(Resource.Id.refresher).Refresh += async (o, e) =>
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
            // This area acts as a back button: Down darkens it, Up clears the tint and runs the
            // same back logic as the hardware key.
            FindViewById<RelativeLayout>(Resource.Id.fentefen).Touch += (o, e) =>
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
            if (AppData.Theme == "light")
            {
                LoadListLight();
            }
            else
            {
                LoadListDark();
            }
        }
        public override void OnBackPressed()
        {
            // At the root, back leaves the browser: it opens Home_Activity without a "FilePath"
            // extra and closes this screen.
            if (CurrentPath == basePath)
            {
                myList.RemoveAllViews();
                StartActivity(new Intent(this, typeof(Home_Activity)));
                Finish();
            }
            else
            {
                // Rebuilds the path from every segment except the last. For "/sdcard/Docs/Notes"
                // the split gives "", "sdcard", "Docs", "Notes"; starting from "" the loop appends
                // "/sdcard" and "/Docs", which gives "/sdcard/Docs".
                string[] strSplit = CurrentPath.Split('/');
                CurrentPath = strSplit[0];
                for (int i = 1; i < strSplit.Count() - 1; i++)
                {
                    CurrentPath = CurrentPath + "/" + strSplit[i];
                }
                if (AppData.Theme == "light")
                {
                    LoadListLight();
                }
                else
                {
                    LoadListDark();
                }
            }
        }

        /// <summary>
        /// Fills myList with the light row layouts for CurrentPath. It is async void, so callers do
        /// not wait for it, and several loads can overlap.
        /// </summary>
        private async void LoadListLight()
        {
            // Without storage access nothing is cleared or loaded, so the list keeps whatever it
            // showed before.
            if (!IsPermissionGranted())
            {
                return;
            }
            myList.RemoveAllViews();
            // The token is captured after the clear, so a later load can clear the list and bump
            // the counter while this one is still adding rows.
            int load = ++LoadCount;
            loading.Show("Loading");
            // Awaiting a 10 ms background sleep returns control to the UI loop, so the loading
            // view can be drawn before the directory reads below block the thread.
            Task delay = new Task(() =>
            {
                Thread.Sleep(10);
            }); delay.Start(); await delay;
            if (CurrentPath == basePath)//back to basepath
            {
                FindViewById<TextView>(Resource.Id.FilePath).Text = "Home/";
            }
            else
            {
                // Shows the path relative to the root. With basePath "/sdcard" and CurrentPath
                // "/sdcard/Docs/Notes", Substring(8) gives "Docs/Notes", so the label reads
                // "Home/Docs/Notes".
                FindViewById<TextView>(Resource.Id.FilePath).Text = "Home/" + CurrentPath.Substring(basePath.Length + 1);
            }
            string[] files;
            string[] directories;
            try
            {
                // Any exception from either read, such as a folder that cannot be listed, hides
                // the loading view and shows a toast. CurrentPath keeps the folder that failed,
                // and the list stays empty.
                files = Directory.GetFiles(CurrentPath);
                directories = Directory.GetDirectories(CurrentPath);
            }
            catch
            {
                loading.Hide();
                Toast.MakeText(this, "This folder can't be opened", ToastLength.Short).Show();
                return;
            }
            // Sorting uses culture-aware invariant comparison of the full paths; within one folder
            // this orders the entries by name.
            Array.Sort(files, StringComparer.InvariantCulture);
            Array.Sort(directories, StringComparer.InvariantCulture);
            foreach (string fl in directories)
            {
                View view = LayoutInflater.From(this).Inflate(Resource.Layout.list_directory, null, false);
                // The folder's bare name is stored in TransitionName, and DirectryClick joins it
                // onto CurrentPath.
                view.FindViewById<TextView>(Resource.Id.item_name).Text = view.FindViewById<LinearLayout>(Resource.Id.drl).TransitionName = new DirectoryInfo(fl).Name;
                // On a freshly inflated row the removal has no effect; the pair leaves exactly one
                // Click handler attached.
                view.FindViewById<LinearLayout>(Resource.Id.drl).Click -= new EventHandler(DirectryClick);
                view.FindViewById<LinearLayout>(Resource.Id.drl).Click += new EventHandler(DirectryClick);
                // The check sits just before AddView, so a superseded load adds nothing more to a
                // list that a newer load has already cleared, and it leaves hiding the loading
                // view to that newer load.
                if (load != LoadCount)
                {
                    return;
                }
                myList.AddView(view);
                // Each row is followed by a short await, so rows appear one by one and other
                // events, such as a new load, can run between them.
                Task tsk = new Task(() =>
                {
                    Thread.Sleep(1);
                }); tsk.Start(); await tsk;
            }
            foreach (string fl in files)
            {
                View view = LayoutInflater.From(this).Inflate(Resource.Layout.list_file, null, false);
                // The display name and the size text come from FentefenService awaits, so the
                // newer-load check further down runs only after both have finished.
                view.FindViewById<TextView>(Resource.Id.item_name).Text = await new FentefenService().FileName(new FileInfo(fl).Name);
                view.FindViewById<TextView>(Resource.Id.item_details).Text = await new FentefenService().Size(new FileInfo(fl).Length);
                view.FindViewById<ImageView>(Resource.Id.item_image).SetImageResource(new FentefenService().FileIcon(new FileInfo(fl).Extension));
                // Unlike a folder row, a file row stores its full path, which FileClick passes
                // straight to Home_Activity.
                view.FindViewById<LinearLayout>(Resource.Id.fll).TransitionName = new FileInfo(fl).FullName;
                view.FindViewById<LinearLayout>(Resource.Id.fll).Click -= new EventHandler(FileClick);
                view.FindViewById<LinearLayout>(Resource.Id.fll).Click += new EventHandler(FileClick);
                if (load != LoadCount)
                {
                    return;
                }
                myList.AddView(view);
                Task tsk = new Task(() =>
                {
                    Thread.Sleep(1);
                }); tsk.Start(); await tsk;
            }
            // Reached only by a load that was not superseded.
            loading.Hide();
        }

        /// <summary>
        /// Dark-layout twin of LoadListLight, with the same steps, token check and error handling;
        /// it differs only in the row layouts it inflates.
        /// </summary>
        private async void LoadListDark()
        {
            if (!IsPermissionGranted())
            {
                return;
            }
            myList.RemoveAllViews();
            int load = ++LoadCount;
            loading.Show("Loading");
            Task delay = new Task(() =>
            {
                Thread.Sleep(10);
            }); delay.Start(); await delay;
            if (CurrentPath == basePath)//back to basepath
            {
                FindViewById<TextView>(Resource.Id.FilePath).Text = "Home/";
            }
            else
            {
                FindViewById<TextView>(Resource.Id.FilePath).Text = "Home/" + CurrentPath.Substring(basePath.Length + 1);
            }
            string[] files;
            string[] directories;
            try
            {
                files = Directory.GetFiles(CurrentPath);
                directories = Directory.GetDirectories(CurrentPath);
            }
            catch
            {
                loading.Hide();
                Toast.MakeText(this, "This folder can't be opened", ToastLength.Short).Show();
                return;
            }
            Array.Sort(directories, StringComparer.InvariantCulture);
            Array.Sort(files, StringComparer.InvariantCulture);
            foreach (string fl in directories)
            {
                View view = LayoutInflater.From(this).Inflate(Resource.Layout.dark_list_directory, null, false);
                view.FindViewById<TextView>(Resource.Id.item_name).Text = view.FindViewById<LinearLayout>(Resource.Id.drl).TransitionName = new DirectoryInfo(fl).Name;
                view.FindViewById<LinearLayout>(Resource.Id.drl).Click -= new EventHandler(DirectryClick);
                view.FindViewById<LinearLayout>(Resource.Id.drl).Click += new EventHandler(DirectryClick);
                if (load != LoadCount)
                {
                    return;
                }
                myList.AddView(view);
                Task tsk = new Task(() =>
                {
                    Thread.Sleep(1);
                }); tsk.Start(); await tsk;
            }
            foreach (string fl in files)
            {
                View view = LayoutInflater.From(this).Inflate(Resource.Layout.dark_list_file, null, false);
                view.FindViewById<TextView>(Resource.Id.item_name).Text = await new FentefenService().FileName(new FileInfo(fl).Name);
                view.FindViewById<TextView>(Resource.Id.item_details).Text = await new FentefenService().Size(new FileInfo(fl).Length);
                view.FindViewById<ImageView>(Resource.Id.item_image).SetImageResource(new FentefenService().FileIcon(new FileInfo(fl).Extension));
                view.FindViewById<LinearLayout>(Resource.Id.fll).TransitionName = new FileInfo(fl).FullName;
                view.FindViewById<LinearLayout>(Resource.Id.fll).Click -= new EventHandler(FileClick);
                view.FindViewById<LinearLayout>(Resource.Id.fll).Click += new EventHandler(FileClick);
                if (load != LoadCount)
                {
                    return;
                }
                myList.AddView(view);
                Task tsk = new Task(() =>
                {
                    Thread.Sleep(1);
                }); tsk.Start(); await tsk;
            }
            loading.Hide();
        }

        /// <summary>
        /// On Android R and later, the result is the all-files-access state. Below R, it is false
        /// only when the read, write and manage checks all compare equal to the value
        /// PackageManager.CheckPermission returns; every other combination falls through to true.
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

        /// <summary>
        /// Tints the tapped row for about 20 ms as feedback before opening the folder.
        /// </summary>
        private async void DirectryClick(object sender, System.EventArgs e)
        {
            //Animation
            (sender as LinearLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
            Task delay = new Task(() =>
            {
                Thread.Sleep(20);
            }); delay.Start(); await delay;
            (sender as LinearLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
            //Animation
            CurrentPath = CurrentPath + "/" + (sender as LinearLayout).TransitionName;
            // CurrentPath has just been extended by "/" plus the row's folder name, so the reload
            // lists that subfolder and the label gains one more segment.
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
        /// Hands the chosen file back: after the tap tint, the list is cleared and Home_Activity
        /// starts with the row's full path.
        /// </summary>
        private async void FileClick(object sender, System.EventArgs e)
        {
            //Animation
            (sender as LinearLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
            Task delay = new Task(() =>
            {
                Thread.Sleep(20);
            }); delay.Start(); await delay;
            (sender as LinearLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
            //Animation
            myList.RemoveAllViews();
            Intent home = new Intent(this, typeof(Home_Activity));
            // The full path stored in the row's TransitionName is sent under the "FilePath" key.
            home.PutExtra("FilePath", (sender as LinearLayout).TransitionName);
            StartActivity(home);
            Finish();
        }
    }
}
