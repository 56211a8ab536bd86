using System;
using System.IO;
using Android;
using Android.App;
using Android.Views;
using Android.Widget;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Notepad.Tests
{
    // Each test drives the app on a fresh stand-in device, from its launcher, as a user would.
    public abstract class DeviceTest : IDisposable
    {
        /// <summary>
        /// Guid "N" format is 32 hex digits with no dashes, giving every test instance a separate
        /// storage and app-data root.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "notepad-tests", Guid.NewGuid().ToString("N"));

        protected DeviceTest() => Boot();

        /// <summary>
        /// Kept callable so a test can reboot into the same folder and imitate restarting the phone
        /// with its files intact.
        /// </summary>
        protected void Boot() => Device.Boot(typeof(FentefenService).Assembly, folder);

        protected static string Storage(string path) => Path.Combine(Device.StorageRoot, path);

        protected static string TempFile => Path.Combine(Device.AppDataFolder, "temp.slvztemp");

        /// <summary>
        /// Blocks on the async write so the settings exist on disk before the app is started.
        /// </summary>
        protected static void WriteSettings(Models.ApplicationDataModel data) => new FentefenService().SetData(data).Wait();

        protected static void Start(bool grant = true, string shared = null)
        {
            // Granting before launch lets Home open without the storage-permission banner.
            if (grant)
                Device.Grant();
            Device.StartApp(shared);
            Until(() => Device.Top is Activities.Home.Home_Activity);
        }

        protected static void Until(Func<bool> condition) =>
            Assert.True(Device.WaitFor(condition), "timed out on this screen:\n" + Device.Screen());

        protected static void UntilOn<T>() => Until(() => Device.Top is T);

        protected static T Find<T>(string id) where T : View => Device.Find<T>(id);

        protected static string Text(string id) => Device.Run(() => Find<TextView>(id).Text);

        protected static bool Shown(string id) => Find<View>(id).Visibility == ViewStates.Visible;

        protected static int Layout() => (Device.Top as Activity).LayoutId;

        protected static bool Home(string title, string text) =>
            Device.Top is Activities.Home.Home_Activity && Find<TextView>("TxtTitle").Text == title && Find<EditText>("TxtMain").Text == text;

        /// <summary>
        /// Retries until the device reports no error, so tapping a view that is not yet on screen
        /// waits for it instead of failing at once.
        /// </summary>
        protected static void Tap(string idOrText) => Until(() => Device.Tap(idOrText) == null);

        protected static void Type(string id, string text) => Until(() => Device.Type(id, text) == null);

        protected static void Menu(string item)
        {
            Tap("BtnMenu");
            Tap(item);
        }

        // Opens a file of the storage root with the menu's Open.
        protected static void Open(string name)
        {
            Menu("LiFind");
            UntilOn<Activities.OpenFile.OpenFile_Activity>();
            Tap(name);
            // Done only when the title is the file name, the editor holds exactly the file's
            // current contents and the loading overlay is gone.
            Until(() => Home(name, File.ReadAllText(Storage(name))) && !Shown("Loading"));
        }

        public void Dispose()
        {
            // Any crash recorded on the device fails the test. A folder that cannot be deleted is
            // left behind silently.
            Assert.Empty(Device.Run(() => Device.Crashes.ToArray()));
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
