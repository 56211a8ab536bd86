/*
 * Reads and writes two small binary files in the app data directory and formats file details for
 * display. GetData and SetData store the settings model as a header string followed by theme,
 * auto-save flag and interval, in one fixed order both must share. WriteTempFile and ReadTempFile
 * do the same for editor state, and the read deletes the file so it is used once. Size turns a
 * byte count into a whole-number unit string, FileName shortens long names, and FileIcon maps an
 * extension to a drawable resource id.
 */
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Notepad.Models;
using Android.Content;

namespace Notepad
{
    public class FentefenService
    {
        // Load App Data
        public ApplicationDataModel GetData()
        {
            // With no settings file yet, the method returns null rather than a model with
            // defaults.
            if (File.Exists(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen")))
            {
                ApplicationDataModel AppData = new ApplicationDataModel();

                MemoryStream ms = new MemoryStream(File.ReadAllBytes(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen")));
                BinaryReader br = new BinaryReader(ms);

                // Skips the header string written first by SetData; its content is not checked.
                br.ReadString();
                // Fields must be read in exactly the order SetData writes them, since BinaryReader
                // has no field names to go by.
                AppData.Theme = br.ReadString();
                AppData.AutoSave = br.ReadBoolean();
                AppData.AutoSaveTime = br.ReadString();

                br.Close();
                ms.Close();

                return AppData;
            }
            else
                return null;
        }

        // Save App Data
        public async Task SetData(ApplicationDataModel model)
        {
            // The old file is deleted before the new bytes are built and written.
            if (File.Exists(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen")))
            {
                File.Delete(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen"));
            }

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            // Each await yields, so a caller that does not await carries on before the file is
            // written.
            await Task.Delay(1);

            // Strings are written length-prefixed, which is what ReadString in GetData expects.
            bw.Write("FENTEFEN");
            bw.Write(model.Theme);
            bw.Write(model.AutoSave);
            bw.Write(model.AutoSaveTime);

            await Task.Delay(1);

            // The whole payload is written in one call from the memory buffer.
            File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen"), ms.ToArray());

            bw.Close();
            ms.Close();
        }

        public async Task WriteTempFile(TempFileDataModel temp)
        {
            // Any failure while building or writing the temp file is swallowed, so the caller gets
            // no signal that nothing was saved.
            try
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write("SLVZtmp");
                bw.Write(temp._Text);
                bw.Write(temp._SavePath);
                bw.Write(temp.Alignment);
                // Fontsize is a short and is written as two bytes, matching ReadInt16 in
                // ReadTempFile.
                bw.Write(temp.Fontsize);

                await Task.Delay(1);

                File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"), ms.ToArray());

                bw.Close();
                ms.Close();
            }
            catch { }
        }

        /// <summary>
        /// Returns null if the file is missing, unreadable or too short; every exception is caught
        /// below.
        /// </summary>
        public async Task<TempFileDataModel> ReadTempFile()
        {
            try
            {
                TempFileDataModel temp = new TempFileDataModel();

                MemoryStream ms = new MemoryStream(File.ReadAllBytes(Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")));
                BinaryReader br = new BinaryReader(ms);

                // Skips the header string written by WriteTempFile without checking it.
                br.ReadString();
                temp._Text = br.ReadString();
                temp._SavePath = br.ReadString();
                temp.Alignment = br.ReadString();
                temp.Fontsize = br.ReadInt16();

                await Task.Delay(1);

                br.Close();
                ms.Close();

                // Deleting after a successful read means the saved state is restored only once. If
                // the delete throws, null is returned even though reading succeeded.
                File.Delete(Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));

                return temp;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Has no await, so the returned task is already complete. Each step divides by 1024 with
        /// integer truncation. For example, 5,000,000 gives 4882, which is over 1024, then 4, so
        /// the result is "4 MB".
        /// </summary>
        public async Task<string> Size(long lenght)
        {
            // The test is strictly greater than, so exactly 1024 bytes stays "1024 B".
            if (lenght > 1024) // to KB
            {
                lenght = lenght / 1024;
                if (lenght > 1024) // to MB
                {
                    lenght = lenght / 1024;
                    if (lenght > 1024) // to GB
                    {
                        lenght = lenght / 1024;
                        if (lenght > 1024) //to TB
                        {
                            // Values past the GB level are divided once more and reported as whole
                            // TB.
                            return $"{lenght / 1024} TB";
                        }
                        else
                        {
                            return $"{lenght} GB";
                        }
                    }
                    else
                    {
                        return $"{lenght} MB";
                    }
                }
                else
                {
                    return $"{lenght} KB";
                }
            }
            else
            {
                return $"{lenght} B";
            }
        }

        /// <summary>
        /// Names longer than 25 characters keep their first 15 and last 8 characters around " ...
        /// ". For example, a 30-character name becomes 28 characters, and the tail keeps the
        /// extension visible.
        /// </summary>
        public async Task<string> FileName(string name)
        {
            if (name.Length > 25)
            {
                return name.Substring(0, 15) + " ... " + name.Substring(name.Length - 8, 8);
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and the dot is part of the key, so ".JPG" or "jpg"
        /// fall through to the generic icon.
        /// </summary>
        public int FileIcon(string extension)
        {
            // Tests run top to bottom and the first match wins.
            if (extension == ".jpg" || extension == ".jpeg")
            {
                return Resource.Drawable.jpg;
            }
            else if (extension == ".cs")
            {
                return Resource.Drawable.cs;
            }
            else if (extension == ".png")
            {
                return Resource.Drawable.png;
            }
            else if (extension == ".ai")
            {
                return Resource.Drawable.ai;
            }
            else if (extension == ".apk")
            {
                return Resource.Drawable.apk;
            }
            else if (extension == ".asp" || extension == ".aspx" || extension == ".axd" || extension == ".asx" || extension == ".asmx" || extension == ".ashx")
            {
                return Resource.Drawable.asp;
            }
            else if (extension == ".avi")
            {
                return Resource.Drawable.avi;
            }
            else if (extension == ".c")
            {
                return Resource.Drawable.c;
            }
            else if (extension == ".cmf")
            {
                return Resource.Drawable.cmf;
            }
            else if (extension == ".cpp")
            {
                return Resource.Drawable.cpp;
            }
            else if (extension == ".css")
            {
                return Resource.Drawable.css;
            }
            else if (extension == ".dart")
            {
                return Resource.Drawable.dart;
            }
            else if (extension == ".dll")
            {
                return Resource.Drawable.dll;
            }
            else if (extension == ".docx")
            {
                return Resource.Drawable.docx;
            }
            else if (extension == ".exe")
            {
                return Resource.Drawable.exe;
            }
            else if (extension == ".html" || extension == ".htm" || extension == ".xhtml" || extension == ".jhtml")
            {
                return Resource.Drawable.html;
            }
            else if (extension == ".java")
            {
                return Resource.Drawable.java;
            }
            else if (extension == ".js")
            {
                return Resource.Drawable.js;
            }
            else if (extension == ".kt")
            {
                return Resource.Drawable.kt;
            }
            else if (extension == ".mov")
            {
                return Resource.Drawable.mov;
            }
            else if (extension == ".mp3")
            {
                return Resource.Drawable.mp3;
            }
            else if (extension == ".mp4")
            {
                return Resource.Drawable.mp4;
            }
            else if (extension == ".pdf")
            {
                return Resource.Drawable.pdf;
            }
            else if (extension == ".php")
            {
                return Resource.Drawable.php;
            }
            else if (extension == ".pl")
            {
                return Resource.Drawable.pl;
            }
            else if (extension == ".pptx")
            {
                return Resource.Drawable.pptx;
            }
            else if (extension == ".psd")
            {
                return Resource.Drawable.psd;
            }
            else if (extension == ".py")
            {
                return Resource.Drawable.py;
            }
            else if (extension == ".rar")
            {
                return Resource.Drawable.rar;
            }
            else if (extension == ".raw")
            {
                return Resource.Drawable.raw;
            }
            else if (extension == ".rb")
            {
                return Resource.Drawable.rb;
            }
            else if (extension == ".fentefen")
            {
                return Resource.Drawable.fentefen;
            }
            else if (extension == ".txt")
            {
                return Resource.Drawable.txt;
            }
            else if (extension == ".vsdx")
            {
                return Resource.Drawable.vsdx;
            }
            else if (extension == ".wav")
            {
                return Resource.Drawable.wav;
            }
            else if (extension == ".xaml" || extension == ".xml")
            {
                // ".xml" is matched here, so it gets the xaml icon.
                return Resource.Drawable.xaml;
            }
            else if (extension == ".xd")
            {
                return Resource.Drawable.xd;
            }
            else if (extension == ".zip")
            {
                return Resource.Drawable.zip;
            }
            else if (extension == ".xlsx")
            {
                return Resource.Drawable.xlsx;
            }
            else if (extension == ".xml")
            {
                return Resource.Drawable.xml;
            }
            else
            {
                // Any extension not listed, including an empty one, gets the generic file icon.
                return Resource.Drawable.file;
            }
        }
    }
}
