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
            if (File.Exists(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen")))
            {
                ApplicationDataModel AppData = new ApplicationDataModel();

                MemoryStream ms = new MemoryStream(File.ReadAllBytes(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen")));
                BinaryReader br = new BinaryReader(ms);

                br.ReadString();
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
            if (File.Exists(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen")))
            {
                File.Delete(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen"));
            }

            ApplicationDataModel oModel = new ApplicationDataModel();

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            await Task.Delay(1);

            bw.Write("FENTEFEN");
            bw.Write(model.Theme);
            bw.Write(model.AutoSave);
            bw.Write(model.AutoSaveTime);

            await Task.Delay(1);

            File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "AppData.fentefen"), ms.ToArray());

            bw.Close();
            ms.Close();
        }

        public async Task WriteTempFile(TempFileDataModel temp)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write("SLVZtmp");
                bw.Write(temp._Text);
                bw.Write(temp._SavePath);
                bw.Write(temp.Alignment);
                bw.Write(temp.Fontsize);

                await Task.Delay(1);

                File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"), ms.ToArray());

                bw.Close();
                ms.Close();
            }
            catch { }
        }

        public async Task<TempFileDataModel> ReadTempFile()
        {
            try
            {
                TempFileDataModel temp = new TempFileDataModel();

                MemoryStream ms = new MemoryStream(File.ReadAllBytes(Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp")));
                BinaryReader br = new BinaryReader(ms);

                br.ReadString();
                temp._Text = br.ReadString();
                temp._SavePath = br.ReadString();
                temp.Alignment = br.ReadString();
                temp.Fontsize = br.ReadInt16();

                await Task.Delay(1);

                br.Close();
                ms.Close();

                File.Delete(Path.Combine(FileSystem.AppDataDirectory, "temp.slvztemp"));

                return temp;
            }
            catch
            {
                return null;
            }
        }

        public async Task<string> Size(long lenght)
        {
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

        public int FileIcon(string extention)
        {
            string Extension = extention;
            if (Extension == ".jpg" || Extension == ".jpeg")
            {
                return Resource.Drawable.jpg;
            }
            else if (Extension == ".cs")
            {
                return Resource.Drawable.cs;
            }
            else if (Extension == ".png")
            {
                return Resource.Drawable.png;
            }
            else if (Extension == ".ai")
            {
                return Resource.Drawable.ai;
            }
            else if (Extension == ".apk")
            {
                return Resource.Drawable.apk;
            }
            else if (Extension == ".asp" || Extension == ".aspx" || Extension == ".axd" || Extension == ".asx" || Extension == ".asmx" || Extension == ".ashx")
            {
                return Resource.Drawable.asp;
            }
            else if (Extension == ".avi")
            {
                return Resource.Drawable.avi;
            }
            else if (Extension == ".c")
            {
                return Resource.Drawable.c;
            }
            else if (Extension == ".cmf")
            {
                return Resource.Drawable.cmf;
            }
            else if (Extension == ".cpp")
            {
                return Resource.Drawable.cpp;
            }
            else if (Extension == ".css")
            {
                return Resource.Drawable.css;
            }
            else if (Extension == ".dart")
            {
                return Resource.Drawable.dart;
            }
            else if (Extension == ".dll")
            {
                return Resource.Drawable.dll;
            }
            else if (Extension == ".docx")
            {
                return Resource.Drawable.docx;
            }
            else if (Extension == ".exe")
            {
                return Resource.Drawable.exe;
            }
            else if (Extension == ".html" || Extension == ".htm" || Extension == ".xhtml" || Extension == ".jhtml")
            {
                return Resource.Drawable.html;
            }
            else if (Extension == ".java")
            {
                return Resource.Drawable.java;
            }
            else if (Extension == ".js")
            {
                return Resource.Drawable.js;
            }
            else if (Extension == ".kt")
            {
                return Resource.Drawable.kt;
            }
            else if (Extension == ".mov")
            {
                return Resource.Drawable.mov;
            }
            else if (Extension == ".mp3")
            {
                return Resource.Drawable.mp3;
            }
            else if (Extension == ".mp4")
            {
                return Resource.Drawable.mp4;
            }
            else if (Extension == ".pdf")
            {
                return Resource.Drawable.pdf;
            }
            else if (Extension == ".php")
            {
                return Resource.Drawable.php;
            }
            else if (Extension == ".pl")
            {
                return Resource.Drawable.pl;
            }
            else if (Extension == ".pptx")
            {
                return Resource.Drawable.pptx;
            }
            else if (Extension == ".psd")
            {
                return Resource.Drawable.psd;
            }
            else if (Extension == ".py")
            {
                return Resource.Drawable.py;
            }
            else if (Extension == ".rar")
            {
                return Resource.Drawable.rar;
            }
            else if (Extension == ".raw")
            {
                return Resource.Drawable.raw;
            }
            else if (Extension == ".rb")
            {
                return Resource.Drawable.rb;
            }
            else if (Extension == ".fentefen")
            {
                return Resource.Drawable.fentefen;
            }
            else if (Extension == ".txt")
            {
                return Resource.Drawable.txt;
            }
            else if (Extension == ".vsdx")
            {
                return Resource.Drawable.vsdx;
            }
            else if (Extension == ".wav")
            {
                return Resource.Drawable.wav;
            }
            else if (Extension == ".xaml" || Extension == ".xml")
            {
                return Resource.Drawable.xaml;
            }
            else if (Extension == ".xd")
            {
                return Resource.Drawable.xd;
            }
            else if (Extension == ".zip")
            {
                return Resource.Drawable.zip;
            }
            else if (Extension == ".xlsx")
            {
                return Resource.Drawable.xlsx;
            }
            else if (Extension == ".xml")
            {
                return Resource.Drawable.xml;
            }
            else
            {
                return Resource.Drawable.file;
            }
        }
    }
}
