// Stand-in for the Android device itself: the main thread, the screens (the app's activities and
// outside screens such as the store, the browser, system settings and permission dialogs), the
// device's settings and permissions, and a finger that taps, types and presses Back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Notepad.Tests")]

namespace Android
{
    // The main thread: one looper with its SynchronizationContext, so every await continues on it.
    class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public Looper()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (Action work in queue.GetConsumingEnumerable())
                {
                    if (queue.IsAddingCompleted)
                        break;
                    // An exception from queued work is recorded in Crashes and the loop goes on,
                    // unlike Android, where an uncaught exception on the main thread ends the
                    // app's process.
                    try { work(); }
                    catch (Exception e) { Device.Crashes.Add(e); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool OnThread => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            try { queue.Add(() => d(state)); }
            catch (InvalidOperationException) { } // the device was switched off
        }

        public void Quit()
        {
            queue.CompleteAdding();
            thread.Join(1000);
        }
    }

    public static class Device
    {
        // An outside screen: another app, a system screen or a permission dialog, over its owner.
        class Outside
        {
            public string What;
            public Activity Owner;
            public string[] Permissions;
            public int RequestCode;
        }

        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static Looper main;
        static Dictionary<string, Dictionary<string, int>> resources;
        static readonly List<object> screens = new List<object>();
        static readonly List<Activity> finishing = new List<Activity>();
        static int launching, toastsShown;

        public static Assembly App { get; private set; }
        public static string PackageName { get; private set; }
        public static string StorageRoot { get; private set; }
        public static string AppDataFolder { get; private set; }
        public static int SdkInt { get; set; }
        public static bool StorageManager { get; set; }
        public static HashSet<string> Granted { get; } = new HashSet<string>();
        public static List<string> Toasts { get; } = new List<string>();
        public static List<Exception> Crashes { get; } = new List<Exception>();
        public static object Top => screens.LastOrDefault();
        public static string OutsideScreen => (Top as Outside)?.What;

        // Switches the device on with the app installed: FOLDER holds the storage root and the app's data.
        public static void Boot(Assembly app, string folder)
        {
            main?.Quit();
            App = app;
            Type resource = app.GetTypes().First(type => type.Name == "Resource" && !type.IsNested);
            resources = new[] { "Drawable", "Id", "Layout", "Style" }.ToDictionary(kind => kind, kind =>
                resource.GetNestedType(kind).GetFields().ToDictionary(field => field.Name, field => (int)field.GetValue(null)));
            using (Stream manifest = app.GetManifestResourceStream("AndroidManifest.xml"))
                PackageName = (string)XDocument.Load(manifest).Root.Attribute("package");
            StorageRoot = Directory.CreateDirectory(Path.Combine(folder, "storage")).FullName;
            AppDataFolder = Directory.CreateDirectory(Path.Combine(folder, "appdata")).FullName;
            SdkInt = 33;
            StorageManager = false;
            Granted.Clear();
            Toasts.Clear();
            Crashes.Clear();
            screens.Clear();
            finishing.Clear();
            launching = toastsShown = 0;
            main = new Looper();
        }

        // The launcher icon, or text shared to the app from another one.
        public static void StartApp(string sharedText = null) => Run(() =>
        {
            Intent intent = new Intent(sharedText == null ? Intent.ActionMain : Intent.ActionSend);
            intent.Component = App.GetTypes().First(type => sharedText == null
                ? type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true
                : type.GetCustomAttributes<IntentFilterAttribute>().Any(filter => filter.Actions.Contains(Intent.ActionSend)));
            if (sharedText != null)
                intent.PutExtra(Intent.ExtraText, sharedText);
            Launch(intent);
            return 0;
        });

        internal static void StartActivity(Activity from, Intent intent)
        {
            if (intent.Component != null)
                Launch(intent);
            else
                Open(from, intent.Action + " " + intent.Data);
        }

        // An activity starts after a phone's start time, then the finished ones are destroyed.
        static async void Launch(Intent intent)
        {
            launching++;
            await Task.Delay(100);
            launching--;
            // The new activity gets just OnCreate and OnResume, with a null bundle. Android also
            // calls OnStart between them, and it pauses and stops the activity beneath, which gets
            // no call here.
            Activity activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            screens.Add(activity);
            activity.OnCreate(null);
            activity.OnResume();
            DestroyFinished();
        }

        internal static void Finish(Activity activity)
        {
            if (!screens.Contains(activity))
                return;
            screens.RemoveAll(screen => screen == activity || (screen as Outside)?.Owner == activity);
            finishing.Add(activity);
            main.Post(_ =>
            {
                if (launching > 0)
                    return;
                (Top as Activity)?.OnResume();
                DestroyFinished();
            }, null);
        }

        static void DestroyFinished()
        {
            List<Activity> done = finishing.ToList();
            finishing.Clear();
            done.ForEach(activity => activity.OnDestroy());
        }

        internal static void Open(Activity owner, string what, string[] permissions = null, int requestCode = 0) =>
            screens.Add(new Outside { What = what, Owner = owner, Permissions = permissions, RequestCode = requestCode });

        // A dialog asks for what is not granted yet; what is granted is answered at once, as Android does.
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (permissions.Any(permission => Check(permission) == Permission.Denied))
                Open(activity, "permission dialog: " + string.Join(", ", permissions), permissions, requestCode);
            else
                main.Post(_ =>
                {
                    if (screens.Contains(activity))
                        activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(Check).ToArray());
                }, null);
        }

        internal static Permission Check(string permission) => Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        public static void Back() => Run(() =>
        {
            if (Top is Outside outside)
                CloseOutside(outside);
            else
                (Top as Activity)?.OnBackPressed();
            return 0;
        });

        // The user allows storage access, as the system's screen (API 30 and up) or dialog would.
        public static void Grant() => Run(() =>
        {
            StorageManager = SdkInt >= 30;
            Granted.Add(Manifest.Permission.ReadExternalStorage);
            Granted.Add(Manifest.Permission.WriteExternalStorage);
            if (Top is Outside outside && outside.Permissions != null)
                CloseOutside(outside);
            return 0;
        });

        static void CloseOutside(Outside outside)
        {
            screens.Remove(outside);
            if (outside.Permissions != null)
                outside.Owner.OnRequestPermissionsResult(outside.RequestCode, outside.Permissions, outside.Permissions.Select(Check).ToArray());
            (Top as Activity)?.OnResume();
        }

        static Dictionary<string, int> Ids(string kind) => resources[kind];

        static string Name(string kind, int id) => Ids(kind).FirstOrDefault(pair => pair.Value == id).Key;

        // Makes the views of one of the app's layouts, as LayoutInflater does.
        internal static View Inflate(int layout)
        {
            Dictionary<string, int> ids = Ids("Id");
            using (Stream stream = App.GetManifestResourceStream("layout/" + Name("Layout", layout) + ".xml"))
                return Make(XDocument.Load(stream).Root, ids);
        }

        static View Make(XElement element, Dictionary<string, int> ids)
        {
            string name = element.Name.LocalName.Split('.').Last();
            // A tag is matched by its last dotted part to a view type of this assembly. For a tag
            // with no such type, First throws InvalidOperationException, where Android's
            // LayoutInflater throws InflateException.
            View view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(type => type.Name == name && typeof(View).IsAssignableFrom(type)));
            string id = (string)element.Attribute(android + "id");
            foreach (string size in new[] { "layout_width", "layout_height" })
                if (element.Attribute(android + size) == null)
                    throw new InvalidOperationException($"{element.Name.LocalName} {id}: You must supply a {size} attribute.");
            if (id != null)
                view.Id = ids[id.Substring(id.IndexOf('/') + 1)];
            // android:text is taken as written, so a @string/ reference shows as that raw text,
            // unlike Android, which resolves it. Attributes other than id, the two sizes, text and
            // visibility, such as android:enabled, are not read at all.
            if (view is TextView text)
                text.Text = (string)element.Attribute(android + "text");
            string visibility = (string)element.Attribute(android + "visibility");
            view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            foreach (XElement child in element.Elements())
                ((ViewGroup)view).AddView(Make(child, ids));
            return view;
        }

        // The top activity's first view of that id, shown or not.
        public static T Find<T>(string id) where T : View =>
            Ids("Id").TryGetValue(id, out int number) ? (Top as Activity)?.FindViewById<T>(number) : null;

        static IEnumerable<View> Shown() => (Top as Activity)?.Content?.All().Where(view => view.Shown) ?? Enumerable.Empty<View>();

        // The shown view of that id, or the topmost shown view with that text and its nearest ancestor that handles a tap.
        static View Target(string idOrText)
        {
            if (Ids("Id").TryGetValue(idOrText, out int id))
                return Shown().FirstOrDefault(view => view.Id == id);
            View view = Shown().Reverse().FirstOrDefault(shown => (shown as TextView)?.Text == idOrText);
            while (view != null && !view.Handles)
                view = view.Parent;
            return view;
        }

        public static string Tap(string idOrText) => Run(() =>
        {
            View view = Target(idOrText);
            if (view == null || !view.Enabled)
                return (view == null ? "nothing to tap: " : "disabled: ") + idOrText;
            view.Tap();
            return null;
        });

        public static string Type(string id, string text) => Run(() =>
        {
            EditText edit = Target(id) as EditText;
            if (edit == null || !edit.Enabled)
                return (edit == null ? "no text field: " : "disabled: ") + id;
            edit.Text = text;
            return null;
        });

        public static string Pull(string id) => Run(() =>
        {
            SwipeRefreshLayout area = Target(id) as SwipeRefreshLayout;
            area?.Pull();
            return area == null ? "nothing to pull: " + id : null;
        });

        // Runs on the main thread and returns what it gave, or throws what it threw.
        public static T Run<T>(Func<T> work)
        {
            if (main.OnThread)
                return work();
            T result = default;
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                main.Post(_ =>
                {
                    try { result = work(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                }, null);
                if (!done.Wait(10000))
                    throw new TimeoutException("the main thread is busy");
            }
            error?.Throw();
            return result;
        }

        // Lets the main thread run until the condition holds on it; false when the time ran out.
        public static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (Run(() => { try { return condition(); } catch (Exception) { return false; } }))
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        // Lets the main thread run a moment, and longer while an activity is starting.
        public static void Settle()
        {
            Thread.Sleep(300);
            for (int i = 0; i < 100 && Run(() => launching) > 0; i++)
                Thread.Sleep(50);
            Thread.Sleep(300);
        }

        // What the screen shows: the top activity, its layout and style, its shown views, new toasts, an outside screen.
        public static string Screen() => Run(() =>
        {
            StringBuilder text = new StringBuilder();
            Activity activity = screens.OfType<Activity>().LastOrDefault();
            if (activity == null)
                text.AppendLine(launching > 0 ? "(starting)" : "(app closed)");
            else
            {
                text.AppendLine($"== {activity.GetType().Name}  layout {Name("Layout", activity.LayoutId)}  style {Name("Style", activity.ThemeId)}");
                foreach (View view in Shown().Where(view => view.Id != 0 || view is TextView))
                    text.AppendLine(Describe(view));
            }
            foreach (string toast in Toasts.Skip(toastsShown))
                text.AppendLine("toast: " + toast);
            toastsShown = Toasts.Count;
            foreach (Outside outside in screens.OfType<Outside>())
                text.AppendLine("outside: " + outside.What);
            foreach (Exception crash in Crashes)
                text.AppendLine("crash: " + crash);
            return text.ToString();
        });

        static string Describe(View view)
        {
            int depth = 0;
            for (View parent = view.Parent; parent != null; parent = parent.Parent)
                depth++;
            StringBuilder line = new StringBuilder(new string(' ', depth * 2));
            line.Append(view.Id != 0 ? Name("Id", view.Id) : "-").Append(' ').Append(view.GetType().Name);
            if (view is TextView text)
                line.Append(" \"").Append(text.Text).Append('"');
            if (view is TextView { Gravity: not 0 } edit)
                line.Append($" gravity={edit.Gravity} size={edit.TextSize}");
            if (view is CheckBox box)
                line.Append(box.Checked ? " checked" : " unchecked");
            if (view is ImageView { Image: not 0 } image)
                line.Append(" image=").Append(Name("Drawable", image.Image));
            if (!view.Enabled)
                line.Append(" disabled");
            return line.ToString();
        }
    }
}
