// Stand-in for the Android device: the Xamarin.Essentials members the app calls.
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Device.AppDataFolder;
    }

    public enum BrowserLaunchMode { SystemPreferred }
    public enum BrowserTitleMode { Show }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color PreferredToolbarColor { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            // Options are ignored and nothing opens, unlike Xamarin.Essentials, which launches a
            // browser.
            Device.Open(Device.Top as Android.App.Activity, "browser " + uri);
            return Task.CompletedTask;
        }
    }
}
