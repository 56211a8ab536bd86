// Stand-in for the Android device: the activity types of Mono.Android and AndroidX that the app
// derives from and calls; the device runs them (see Device.cs).
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        internal int LayoutId, ThemeId;
        internal View Content;
        public Intent Intent { get; set; }
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public void SetTheme(int resid) => ThemeId = resid;
        public void SetContentView(int layoutResID)
        {
            LayoutId = layoutResID;
            Content = Device.Inflate(layoutResID);
        }
        public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);
        /// <summary>
        /// The request code is dropped and the intent is just started, so no result ever comes
        /// back, unlike Android, which reports the result to OnActivityResult with that code.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);
        public void Finish() => Device.Finish(this);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            Android.Device.RequestPermissions(activity, permissions, requestCode);
    }
}
