/*
 * Settings the app stores: theme name, auto-save flag and auto-save interval.
 */
namespace Notepad.Models
{
    public class ApplicationDataModel
    {
        public string Theme { get; set; } = "dark";

        public bool AutoSave { get; set; }

        public string AutoSaveTime { get; set; } = "20";
    }
}
