/*
 * Runs each of the notepad's user jobs from the launcher through taps, typing and Back, then
 * checks what ends up on screen and on storage. Most checks poll through Until because the app
 * updates views asynchronously. Tests that reboot the device reuse the same folder, so settings,
 * files and the session temp file survive, as they would across an app restart.
 */
using System.IO;
using Android;
using Android.Views;
using Android.Widget;
using Notepad.Activities.Home;
using Notepad.Activities.OpenFile;
using Notepad.Activities.Permission;
using Notepad.Activities.SaveFile;
using Notepad.Activities.Setting;
using Notepad.Models;
using Xunit;

namespace Notepad.Tests
{
    // One test a job of the notepad (../shared/DESIGN.md).
    public class JobTests : DeviceTest
    {
        /// <summary>
        /// Alignment is compared together with Top, matching the flags the toolbar sets, and size
        /// is compared as the exact float TextSize.
        /// </summary>
        static bool Editor(GravityFlags alignment, float size) =>
            Find<EditText>("TxtMain").Gravity == (GravityFlags.Top | alignment) && Find<EditText>("TxtMain").TextSize == size;

        [Fact]
        public void Job01_StartWritesDefaultSettingsThenKeepsTheUsers()
        {
            // Without permission, Home still opens on an empty Untitled document, showing the
            // request banner.
            Start(grant: false);
            Until(() => Home("Untitled", "") && Shown("BorderBtnRequestPermission"));
            ApplicationDataModel data = new FentefenService().GetData();
            // The first start writes the default settings: dark theme, auto-save off, 20 seconds.
            Assert.Equal(("dark", false, "20"), (data.Theme, data.AutoSave, data.AutoSaveTime));

            WriteSettings(new ApplicationDataModel { Theme = "light", AutoSaveTime = "9" });
            // Rebooting over the same folder checks that the user's settings are read back, not
            // replaced with defaults.
            Boot();
            Start();
            Until(() => Layout() == Resource.Layout.Home_LightLayout);
            Assert.Equal("9", new FentefenService().GetData().AutoSaveTime);
        }

        [Fact]
        public void Job02_EditingStarsTheTitleUntilTheTextIsBackToTheSavedOne()
        {
            File.WriteAllText(Storage("a.txt"), "saved");
            Start();
            Type("TxtMain", "typed");
            // Any difference from the saved text (empty for Untitled) adds the star, and returning
            // to the saved text removes it.
            Until(() => Home("Untitled*", "typed"));
            Type("TxtMain", "");
            Until(() => Home("Untitled", ""));
            Open("a.txt");
            Type("TxtMain", "changed");
            Until(() => Home("a.txt*", "changed"));
            Type("TxtMain", "saved");
            Until(() => Home("a.txt", "saved"));
        }

        [Fact]
        public void Job03_SideMenuOpensClosesAndOpensAgain()
        {
            Start();
            Tap("BtnMenu");
            // While the side menu is open, the editor is disabled.
            Until(() => Shown("menuMain") && !Find<EditText>("TxtMain").Enabled);
            Until(() => Device.Tap("menuMain") != null); // a tap outside the menu, once it is open
            Tap("BtnMenu");
            Until(() => Shown("menuMain"));
            // Back is the second way to close the menu, and it re-enables the editor.
            Device.Back();
            Until(() => !Shown("menuMain") && Find<EditText>("TxtMain").Enabled && Shown("BtnMenu"));
        }

        [Fact]
        public void Job04_NewAsksFirstAboutUnsavedText()
        {
            Start();
            Type("TxtMain", "draft");
            // In this app the LiAbout item starts a new document. With unsaved text it first shows
            // the save prompt.
            Menu("LiAbout");
            Until(() => Shown("SaveFileLayout"));
            // Closing the prompt cancels the new document and keeps the draft, still starred.
            Tap("ReCloseSave");
            Until(() => !Shown("SaveFileLayout") && Home("Untitled*", "draft"));
            Menu("LiAbout");
            Tap("ReNoSave");
            Until(() => Home("Untitled", ""));
        }

        [Fact]
        public void Job05_SaveRewritesTheFileOrAsksWhereWhenUntitled()
        {
            File.WriteAllText(Storage("a.txt"), "old");
            Start();
            Open("a.txt");
            Type("TxtMain", "new text");
            // BtnSearch is the save button. A document with a path is rewritten in place and the
            // star clears.
            Tap("BtnSearch");
            Until(() => Home("a.txt", "new text") && File.ReadAllText(Storage("a.txt")) == "new text");
            Menu("LiAbout");
            Until(() => Home("Untitled", ""));
            Type("TxtMain", "x");
            Tap("BtnSearch");
            // An Untitled document has no path, so saving goes to the save-as screen.
            UntilOn<SaveFile_Activity>();
        }

        [Fact]
        public void Job06_SaveAsWritesIntoTheChosenFolder()
        {
            Directory.CreateDirectory(Storage("Docs"));
            Start();
            Type("TxtMain", "my notes");
            Menu("LiConfig");
            // Save-as starts at the storage root, shown as "Home/", and proposes "Untitled.txt".
            Until(() => Device.Top is SaveFile_Activity && Text("directory") == "Home/" && Text("savefile_file_name") == "Untitled.txt");
            Tap("Docs");
            // Inside a subfolder the path shows no trailing slash, unlike the root.
            Until(() => Text("directory") == "Home/Docs");
            Type("savefile_file_name", "note.txt");
            Tap("save_File");
            Until(() => Home("note.txt", "my notes"));
            // The document takes the new name as its title, and the file lands in the chosen
            // folder.
            Assert.Equal("my notes", File.ReadAllText(Storage("Docs/note.txt")));
        }

        [Fact]
        public void Job07_OpenListsFilesWithSizeAndIconAndOpensOne()
        {
            Directory.CreateDirectory(Storage("Docs"));
            File.WriteAllText(Storage("Docs/read me.txt"), "content");
            Start();
            Menu("LiFind");
            UntilOn<OpenFile_Activity>();
            Tap("Docs");
            // The row shows the byte count: "content" is 7 ASCII characters, so "7 B", with the
            // txt icon.
            Until(() => Text("FilePath") == "Home/Docs" && Text("item_details") == "7 B" && Find<ImageView>("item_image").Image == Resource.Drawable.txt);
            Tap("read me.txt");
            Until(() => Home("read me.txt", "content"));
        }

        [Fact]
        public void Job08_FindAndReplaceReplacesEveryMatchAndCloses()
        {
            Start();
            Type("TxtMain", "one two one");
            Tap("BtnReplace");
            Until(() => Shown("replaceMain") && !Find<EditText>("TxtMain").Enabled);
            Type("edFind", "one");
            Type("edReplace", "1");
            Tap("ReReplace");
            // Every occurrence is replaced in one step: "one two one" becomes "1 two 1", and the
            // panel closes.
            Until(() => !Shown("replaceMain") && Home("Untitled*", "1 two 1"));
            Tap("BtnReplace");
            Type("edFind", "");
            // An empty search string leaves the text untouched but still closes the panel.
            Tap("ReReplace");
            Until(() => !Shown("replaceMain") && Home("Untitled*", "1 two 1"));
            Tap("BtnReplace");
            Until(() => !Find<EditText>("TxtMain").Enabled);
            // Tapping the panel's outer area also dismisses it.
            Tap("replaceMain");
            Until(() => !Shown("replaceMain"));
        }

        [Fact]
        public void Job09_ToolbarAlignsAndSizesTheEditorAndNewResetsIt()
        {
            Start();
            Type("TxtMain", "text");
            Tap("BtnAlignRight");
            Tap("BtnTextBigger");
            // One grow tap on the default 18 gives 20.
            Until(() => Editor(GravityFlags.Right, 20));
            Tap("BtnAlignCenter");
            Tap("BtnTextSmaller");
            Tap("BtnTextSmaller");
            // Two shrink taps: 20 → 18 → 16.
            Until(() => Editor(GravityFlags.CenterHorizontal, 16));
            Menu("LiSave");
            UntilOn<Setting_Activity>();
            Device.Back();
            // Visiting Settings and coming back keeps both toolbar values.
            Until(() => Home("Untitled", "text") && Editor(GravityFlags.CenterHorizontal, 16));
            Menu("LiAbout");
            Tap("ReNoSave");
            // A new document resets the toolbar to left alignment and 18.
            Until(() => Home("Untitled", "") && Editor(GravityFlags.Left, 18));
            for (int i = 0; i < 6; i++)
                Tap("BtnTextSmaller");
            // Six shrink taps from 18: 16, 14, 12, 10, 8, then 8 again because of the floor.
            Until(() => Editor(GravityFlags.Left, 8));
        }

        [Fact]
        public void Job10_SettingsChangeThemeAndAutoSaveAndBackSavesThem()
        {
            Start();
            Menu("LiSave");
            // The delay field stays disabled until the auto-save box is checked.
            Until(() => Device.Top is Setting_Activity && Layout() == Resource.Layout.Settings_Dark && !Find<EditText>("AutoSaveSec").Enabled);
            Tap("light_theme_Item");
            // Picking the light theme reloads Settings with its light layout straight away.
            Until(() => Device.Top is Setting_Activity && Layout() == Resource.Layout.Settings_Light);
            Tap("AutoSaveCheckBox");
            Type("AutoSaveSec", "5");
            Device.Back();
            // Settings are written when leaving with Back, and Home then comes up in light layout.
            Until(() => Device.Top is Home_Activity && Layout() == Resource.Layout.Home_LightLayout);
            ApplicationDataModel data = new FentefenService().GetData();
            Assert.Equal(("light", true, "5"), (data.Theme, data.AutoSave, data.AutoSaveTime));

            Menu("LiSave");
            Until(() => Device.Top is Setting_Activity && Find<CheckBox>("AutoSaveCheckBox").Checked);
            Tap("AutoSaveCheckBox");
            Device.Back();
            UntilOn<Home_Activity>();
            // Unchecking the box and leaving again stores AutoSave as false.
            Until(() => new FentefenService().GetData().AutoSave == false);
        }

        [Fact]
        public void Job11_AutoSaveRewritesTheOpenFile()
        {
            File.WriteAllText(Storage("a.txt"), "old");
            // A one-second auto-save delay lets the test watch a save happen.
            WriteSettings(new ApplicationDataModel { AutoSave = true, AutoSaveTime = "1" });
            Start();
            Open("a.txt");
            Type("TxtMain", "typed");
            Until(() => Home("a.txt*", "typed"));
            // Auto-save writes the typed text to the open file and clears the star.
            Until(() => File.ReadAllText(Storage("a.txt")) == "typed" && Home("a.txt", "typed"));
            Menu("LiSave");
            UntilOn<Setting_Activity>();
            File.WriteAllText(Storage("a.txt"), "outside");
            // No auto-save runs while Settings is in front: a file changed from outside stays
            // changed for 2.5 seconds.
            Assert.False(Device.WaitFor(() => File.ReadAllText(Storage("a.txt")) == "typed", 2500));
            Device.Back();
            // Back on Home, auto-save resumes and shows "Saving . . ." in the title. The test then
            // expects this save to fail and raise a toast.
            Until(() => Text("TxtTitle") == "Saving . . ." && Directory.CreateDirectory(Storage("a.txt")).Exists);
            Until(() => Device.Toasts.Contains("Auto-save failed"));
        }

        [Fact]
        public void Job12_LeavingHomeKeepsTheSessionForTheNextHome()
        {
            File.WriteAllText(Storage("a.txt"), "saved");
            Start();
            Open("a.txt");
            Type("TxtMain", "edited");
            Tap("BtnAlignRight");
            Tap("BtnTextBigger");
            Menu("LiSave");
            UntilOn<Setting_Activity>();
            Device.Back();
            // The unsaved edit, its star and the toolbar values all come back after Home is
            // recreated.
            Until(() => Home("a.txt*", "edited") && Editor(GravityFlags.Right, 20));
            // This recreated Home restores the session, so its loading overlay reads "Opening last
            // file".
            Assert.Equal("Opening last file", Text("Loading_Text"));
            // Restoring the session does not write to the file.
            Assert.Equal("saved", File.ReadAllText(Storage("a.txt")));
        }

        [Fact]
        public void Job13_StoragePermissionFromTheBannerThroughTheSystemScreen()
        {
            Start(grant: false);
            Until(() => Shown("BorderBtnRequestPermission"));
            Tap("BorderBtnRequestPermission");
            UntilOn<Permission_Activity>();
            Tap("permission");
            // From API 30 on, the permission screen sends the user to the system all-files-access
            // settings for this package.
            Until(() => Device.OutsideScreen == "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION package:com.fentefen.notepad");
            Device.Grant();
            Device.Back();
            // After the grant, going back removes the banner.
            Until(() => Home("Untitled", "") && !Shown("BorderBtnRequestPermission"));
        }

        [Fact]
        public void Job14_ExitClosesTheAppAskingFirstAboutUnsavedText()
        {
            Start();
            Type("TxtMain", "unsaved");
            // The LiEditSave item exits the app. Like New, it asks first when there is unsaved
            // text.
            Menu("LiEditSave");
            Until(() => Shown("SaveFileLayout"));
            Tap("ReCloseSave");
            Until(() => !Shown("SaveFileLayout"));
            Menu("LiEditSave");
            Tap("ReNoSave");
            // Choosing not to save closes the app: no activity is left in front.
            Until(() => Device.Top == null);
            Device.Settle();
            // Exiting this way leaves no session temp file.
            Assert.False(File.Exists(TempFile));
        }

        [Fact]
        public void Job15_SharedTextOpensAsAnUnsavedDocument()
        {
            Start(shared: "shared words");
            // Text shared into the app opens as a starred, unsaved Untitled document.
            Until(() => Home("Untitled*", "shared words"));
        }

        [Fact]
        public void Job16_BackClosesMenuThenReplaceThenLeavesKeepingTheSession()
        {
            Start();
            Type("TxtMain", "keep me");
            Tap("BtnMenu");
            Until(() => Shown("menuMain"));
            // Back closes the open menu first without leaving Home.
            Device.Back();
            Until(() => !Shown("menuMain"));
            Tap("BtnReplace");
            Until(() => Shown("replaceMain"));
            // With the replace panel open, Back closes the panel and Home stays.
            Device.Back();
            Until(() => !Shown("replaceMain") && Device.Top is Home_Activity);
            Device.Back();
            // A third Back leaves the app and writes the session to the temp file.
            Until(() => Device.Top == null && File.Exists(TempFile));
            Boot();
            Start();
            // The next launch restores the text from that temp file, without a star in the title.
            Until(() => Home("Untitled", "keep me"));
        }

        [Fact]
        public void Job17_LinksOpenTheStorePageAndTheBrowser()
        {
            Start();
            Menu("LiRate");
            // Rating opens a VIEW intent aimed at the app's store page.
            Until(() => Device.OutsideScreen == "android.intent.action.VIEW market://details?id=com.fentefen.notepad");
            Device.Back();
            // Back returns from that outside screen.
            Until(() => Device.OutsideScreen == null);
            Menu("LiFentefen");
            // The other two menu links open pages in the browser.
            Until(() => Device.OutsideScreen == "browser https://fentefen.example");
            Device.Back();
            Menu("LiPrivacy");
            Until(() => Device.OutsideScreen == "browser https://fentefen.example/en/android/notepad/privacy-policy");
        }
    }
}
