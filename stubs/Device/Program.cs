// The console device, a stand-in for an Android phone: starts the notepad from its launcher, then
// reads one command a line from standard input and prints the screen after each.
// Usage: dotnet run --project stubs/Device [-- FOLDER [SDK]]   (FOLDER holds the storage and app data)
using System;
using System.IO;
using System.Threading;
using Android;

string folder = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "device");
Device.Boot(typeof(Notepad.FentefenService).Assembly, folder);
if (args.Length > 1)
    Device.SdkInt = int.Parse(args[1]);
Device.StartApp();
Device.Settle();
Console.Write(Device.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    string rest = words.Length > 1 ? words[1] : "";
    string error = null;
    switch (words[0])
    {
        case "tap": error = Device.Tap(rest); break;
        case "type": error = Device.Type(rest.Split(' ', 2)[0], rest.Contains(' ') ? rest.Split(' ', 2)[1] : ""); break;
        case "pull": error = Device.Pull(rest); break;
        case "back": Device.Back(); break;
        case "grant": Device.Grant(); break;
        case "share": Device.StartApp(rest); break;
        case "wait": Thread.Sleep(int.Parse(rest)); break;
        case "quit": return;
        case "": continue;
        default: error = "commands: tap ID-or-text, type ID text, pull ID, back, grant, share text, wait MS, quit"; break;
    }
    Console.WriteLine("> " + line.Trim() + (error == null ? "" : "   (" + error + ")"));
    Device.Settle();
    Console.Write(Device.Screen());
}
