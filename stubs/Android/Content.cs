// Stand-in for the Android device: the Mono.Android and AndroidX types of contexts, intents,
// permissions, system settings and files that the app calls, answered from the device's state.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Views.InputMethods;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ManageExternalStorage = "android.permission.MANAGE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string InputMethodService = "input_method";
        public Context ApplicationContext => Application.Context;
        public string PackageName => Device.PackageName;
        public PackageManager PackageManager { get; } = new PackageManager();
        /// <summary>
        /// Only "input_method" yields a service here; any other name gives null, whereas Android
        /// returns the matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == InputMethodService ? new InputMethodManager() : null;
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartActivity(Intent intent) => Device.StartActivity(this as Activity, intent);
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraText = "android.intent.extra.TEXT";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        internal Type Component;
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out string value) ? value : null;
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        /// <summary>
        /// Ignores the category and returns the same intent, unlike Android, which records it on
        /// the intent.
        /// </summary>
        public Intent AddCategory(string category) => this;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageManager
    {
        /// <summary>
        /// Ignores the package name and answers from the device's state for that permission alone.
        /// </summary>
        public Permission CheckPermission(string permName, string packageName) => Device.Check(permName);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission) => Android.Device.Check(permission);
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string uriString) { text = uriString; }
        /// <summary>
        /// Only stores the text without parsing it, unlike Android's Uri.Parse, which splits out
        /// scheme and parts.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle { }
    public interface IBinder { }
    public enum BuildVersionCodes { R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Device.SdkInt;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Device.StorageRoot);
        public static bool IsExternalStorageManager => Device.StorageManager;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageAppAllFilesAccessPermission = "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION";
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Empty body.
        /// </summary>
        public static void UpdateIdValues() { }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
    }
}
