/*
 * Editor state saved to and restored from a temporary file; text fields default to empty.
 */
namespace Notepad.Models
{
    public class TempFileDataModel
    {
        public string _Text { get; set; } = "";
        public string _SavePath { get; set; } = "";
        public string Alignment { get; set; } = "";
        public short Fontsize { get; set; } = 8;
    }
}
