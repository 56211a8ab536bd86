/*
 * Checks the rules behind the jobs. It calls the app's service directly for settings, the session
 * temp file, size text, shortened names and icons. It drives the device for the file screens, the
 * save prompt, older-API permissions and theming. Some tests create hundreds of entries so that
 * folder loading takes long enough for the loading view and for Back to be tried while it is
 * shown.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Views;
using Android.Widget;
using Notepad.Activities.Home;
using Notepad.Activities.OpenFile;
using Notepad.Activities.Permission;
using Notepad.Activities.SaveFile;
using Notepad.Models;
using Xunit;

namespace Notepad.Tests
{
    // The rules the jobs rest on.
    public class RuleTests : DeviceTest
    {
        /// <summary>
        /// Joins the text of every TextView in the list in order, so a file row adds both its name
        /// and its size, as in "A.txt,0 B".
        /// </summary>
        static string Items(string list) => string.Join(",", Find<ViewGroup>(list).All().OfType<TextView>().Select(item => item.Text));

        /// <summary>
        /// Both the layout and the theme of the front activity must match.
        /// </summary>
        static bool Showing(int layout, int style) => Device.Top is Activity top && top.LayoutId == layout && top.ThemeId == style;

        static void SaveAs(string text)
        {
            Type("TxtMain", text);
            Menu("LiConfig");
            Until(() => Device.Top is SaveFile_Activity && Text("directory") == "Home/");
        }

        [Fact]
        public async Task ServiceWritesSettingsAndTempFileAndReadsThemBack()
        {
            FentefenService service = new FentefenService();
            // A freshly booted device has no settings, so the service reads null.
            Assert.Null(service.GetData());
            await service.SetData(new ApplicationDataModel { Theme = "light", AutoSave = true, AutoSaveTime = "7" });
            ApplicationDataModel data = service.GetData();
            Assert.Equal(("light", true, "7"), (data.Theme, data.AutoSave, data.AutoSaveTime));

            Assert.Null(await service.ReadTempFile());
            await service.WriteTempFile(new TempFileDataModel { _Text = "text", _SavePath = "/a.txt", Alignment = "right", Fontsize = 22 });
            TempFileDataModel temp = await service.ReadTempFile();
            Assert.Equal(("text", "/a.txt", "right", (short)22), (temp._Text, temp._SavePath, temp.Alignment, temp.Fontsize));
            // Reading the temp file deletes it, so a session is restored only once.
            Assert.False(File.Exists(TempFile));
        }

        [Fact]
        public async Task ServiceNamesSizesShortensNamesAndPicksIcons()
        {
            FentefenService service = new FentefenService();
            // Units switch only above 1024 of the smaller unit: 1024 bytes stays "1024 B", and
            // 2047 bytes becomes "1 KB" because the division rounds down.
            Assert.Equal("1024 B", await service.Size(1024));
            Assert.Equal("1 KB", await service.Size(2047));
            // 1 << 20 is 1048576 bytes, exactly 1024 KB, so it stays in KB. Adding 1 byte, as on
            // the next lines, moves to the larger unit.
            Assert.Equal("1024 KB", await service.Size(1L << 20));
            Assert.Equal("3 MB", await service.Size(3L << 20 | 1));
            Assert.Equal("5 GB", await service.Size(5L << 30 | 1));
            Assert.Equal("2 TB", await service.Size(2L << 40 | 1));

            // A 25-character name is kept whole.
            Assert.Equal("0123456789abcdefghijk.txt", await service.FileName("0123456789abcdefghijk.txt"));
            // A 30-character name keeps its first 15 and last 8 characters around " ... ".
            Assert.Equal("0123456789abcde ... mnop.txt", await service.FileName("0123456789abcdefghijklmnop.txt"));

            // Related extensions share an icon: .jpeg uses jpg, .htm uses html and .xml uses xaml.
            // Unknown extensions get the generic file icon.
            Assert.Equal(Resource.Drawable.jpg, service.FileIcon(".jpeg"));
            Assert.Equal(Resource.Drawable.html, service.FileIcon(".htm"));
            Assert.Equal(Resource.Drawable.xaml, service.FileIcon(".xml"));
            Assert.Equal(Resource.Drawable.file, service.FileIcon(".unknown"));
        }

        [Fact]
        public void SaveAsRefusesANameWithoutExtensionAndBackGoesUpThenHome()
        {
            // 300 nested folders slow the listing enough that the loading view can be seen.
            for (int i = 0; i < 300; i++)
                Directory.CreateDirectory(Storage($"Docs/Inner/{i}"));
            Start();
            SaveAs("text");
            Type("savefile_file_name", "noext");
            Tap("save_File");
            // A name without an extension is refused with a toast, and the save screen stays open.
            Until(() => Device.Toasts.Contains("The file needs extention") && Device.Top is SaveFile_Activity);
            Tap("Docs");
            Until(() => Text("directory") == "Home/Docs" && Items("dirList") == "Inner");
            Directory.CreateDirectory(Storage("Docs/New"));
            // Pull-to-refresh lists a folder created after the screen opened.
            Device.Pull("refreshArea");
            Until(() => Items("dirList") == "Inner,New");
            Tap("Inner");
            Until(() => Text("directory") == "Home/Docs/Inner" && Shown("loading_controller") && Items("dirList") != "");
            Device.Back();
            // Back during a load goes up one level, hides the loading view and shows the parent's
            // list again.
            Until(() => Text("directory") == "Home/Docs" && !Shown("loading_controller") && Items("dirList") == "Inner,New");
            Directory.Delete(Storage("Docs/Inner"), true);
            Tap("Inner");
            // A folder that no longer exists still becomes the shown path, with a toast.
            Until(() => Text("directory") == "Home/Docs/Inner" && Device.Toasts.Contains("This folder can't be opened"));
            Device.Back();
            Until(() => Text("directory") == "Home/Docs");
            Device.Back();
            Until(() => Text("directory") == "Home/");
            Device.Back();
            Until(() => Home("Untitled", "text"));
            // Leaving save-as without saving writes no file anywhere in storage.
            Assert.Empty(Directory.GetFiles(Storage(""), "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void SaveAsOverAnExistingNameClosesReplacesOrAutoRenames()
        {
            File.WriteAllText(Storage("a.txt"), "first");
            Start();
            SaveAs("second");
            Type("savefile_file_name", "a.txt");
            Tap("save_File");
            // Saving under an existing name shows the conflict panel instead of writing.
            Until(() => Shown("savefile_exist_file_controll"));
            Tap("exist_close_button");
            Until(() => !Shown("savefile_exist_file_controll"));
            Tap("save_File");
            // Replace overwrites the existing file and takes its name as the title.
            Tap("exist_replace_button");
            Until(() => Home("a.txt", "second") && File.ReadAllText(Storage("a.txt")) == "second");

            for (int i = 1; i <= 2; i++)
            {
                Menu("LiConfig");
                Until(() => Device.Top is SaveFile_Activity && Text("directory") == "Home/");
                Type("savefile_file_name", "a.txt");
                Tap("save_File");
                // Auto-rename adds the first free number: a1.txt, then a2.txt on the second pass.
                Tap("exist_autorename_button");
                Until(() => Home($"a{i}.txt", "second") && File.ReadAllText(Storage($"a{i}.txt")) == "second");
            }
        }

        [Fact]
        public void OpenListsFoldersBeforeFilesGoesBackUpAndRefreshes()
        {
            Directory.CreateDirectory(Storage("B/C"));
            for (int i = 0; i < 300; i++)
                File.WriteAllText(Storage($"B/C/{i}.txt"), "");
            File.WriteAllText(Storage("A.txt"), "");
            Start();
            Menu("LiFind");
            // Folders come before files: B, then A.txt with its size row.
            Until(() => Device.Top is OpenFile_Activity && Items("myList") == "B,A.txt,0 B");
            Tap("B");
            Until(() => Text("FilePath") == "Home/B" && Items("myList") == "C");
            File.WriteAllText(Storage("B/new.txt"), "12");
            Device.Pull("refresher");
            Until(() => Items("myList") == "C,new.txt,2 B");
            Tap("C");
            // 300 files keep the loading view up while the list fills.
            Until(() => Text("FilePath") == "Home/B/C" && Shown("loading") && Items("myList") != "");
            Device.Back();
            Until(() => Text("FilePath") == "Home/B" && !Shown("loading") && Items("myList") == "C,new.txt,2 B");
            Directory.Delete(Storage("B/C"), true);
            Tap("C");
            Until(() => Text("FilePath") == "Home/B/C" && Device.Toasts.Contains("This folder can't be opened"));
            Device.Back();
            Until(() => Text("FilePath") == "Home/B");
            Device.Back();
            Until(() => Text("FilePath") == "Home/");
            Device.Back();
            UntilOn<Home_Activity>();
        }

        [Fact]
        public void SavePromptYesSavesFirstAndNoGoesOnWithoutSaving()
        {
            File.WriteAllText(Storage("a.txt"), "old");
            Start();
            Open("a.txt");
            Type("TxtMain", "new");
            Menu("LiAbout");
            Tap("ReYesSave");
            // Yes saves to the open file before the new document starts.
            Until(() => Home("Untitled", "") && File.ReadAllText(Storage("a.txt")) == "new");

            Type("TxtMain", "unsaved");
            Menu("LiFind");
            // No skips saving and goes straight on to the Open screen.
            Tap("ReNoSave");
            UntilOn<OpenFile_Activity>();
            Tap("a.txt");
            Until(() => Home("a.txt", "new") && !Shown("Loading"));

            Type("TxtMain", "last");
            Menu("LiEditSave");
            Tap("ReYesSave");
            // Yes before exiting saves, then closes the app.
            Until(() => Device.Top == null && File.ReadAllText(Storage("a.txt")) == "last");
        }

        [Fact]
        public void PermissionBelowApi30AsksForReadAndWrite()
        {
            // Set before Start so the app sees API 29, which uses the runtime read/write dialog.
            Device.SdkInt = 29;
            Start(grant: false);
            Until(() => Shown("BorderBtnRequestPermission"));
            // Without permission, the Open item leads to the permission screen.
            Menu("LiFind");
            UntilOn<Permission_Activity>();
            Device.Back();
            Until(() => Home("Untitled", "") && Shown("BorderBtnRequestPermission"));
            Tap("BorderBtnRequestPermission");
            Tap("permission");
            Until(() => Device.OutsideScreen == "permission dialog: android.permission.READ_EXTERNAL_STORAGE, android.permission.WRITE_EXTERNAL_STORAGE");
            Device.Back();
            // Dismissing the dialog returns to the permission screen with its button enabled
            // again.
            Until(() => Device.Top is Permission_Activity && Find<Button>("permission").Enabled);
            Tap("permission");
            Device.Grant();
            Until(() => Home("Untitled", "") && !Shown("BorderBtnRequestPermission"));
        }

        [Fact]
        public void LightThemeGivesEveryScreenItsLightLayoutAndStyle()
        {
            WriteSettings(new ApplicationDataModel { Theme = "light" });
            Directory.CreateDirectory(Storage("notes"));
            File.WriteAllText(Storage("a.txt"), "a");
            Start(grant: false);
            // Each screen is checked for both its light layout and its style. The Permission and
            // OpenFile screens use AppTheme2 even under the light theme.
            Until(() => Showing(Resource.Layout.Home_LightLayout, Resource.Style.LightTheme));
            Tap("BorderBtnRequestPermission");
            Until(() => Showing(Resource.Layout.Permission, Resource.Style.AppTheme2));
            Device.Grant();
            Device.Back();
            UntilOn<Home_Activity>();
            Menu("LiFind");
            Until(() => Showing(Resource.Layout.OpenFile, Resource.Style.AppTheme2) && Find<View>("drl") != null && Find<View>("fll") != null);
            Device.Back();
            UntilOn<Home_Activity>();
            Menu("LiConfig");
            Until(() => Showing(Resource.Layout.layout_savefile, Resource.Style.LightTheme) && Find<View>("dirLayout") != null);
        }
    }
}
