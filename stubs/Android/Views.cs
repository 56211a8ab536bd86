// Stand-in for the Android device: the views, widgets, colours, animators and keyboard of
// Mono.Android and AndroidX that the app calls. Views keep what the app sets and raise its events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color Argb(int alpha, int red, int green, int blue) =>
            new Color { A = (byte)alpha, R = (byte)red, G = (byte)green, B = (byte)blue };
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, Left = 3, Right = 5, Top = 48 }

    public class MotionEvent
    {
        readonly float x, y;
        internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
        public float GetY() => y;
    }

    public class View
    {
        internal ViewGroup Parent;
        internal Color Background;
        internal int BackgroundResource;
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public float Alpha { get; set; } = 1;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public string TransitionName { get; set; }
        /// <summary>
        /// Always null here, unlike Android, which gives the window's token while the view is
        /// attached.
        /// </summary>
        public IBinder WindowToken => null;
        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackgroundColor(Color color) { Background = color; BackgroundResource = 0; }
        public void SetBackgroundResource(int resid) => BackgroundResource = resid;
        /// <summary>
        /// Only the translation is read or set, unlike Android, where GetX adds the view's left
        /// edge and SetX subtracts it.
        /// </summary>
        public float GetX() => TranslationX;
        public float GetY() => TranslationY;
        public void SetX(float x) => TranslationX = x;
        public void SetY(float y) => TranslationY = y;
        /// <summary>
        /// Focus does not move; the call only answers true.
        /// </summary>
        public bool RequestFocus() => true;
        public T FindViewById<T>(int id) where T : View => (T)All().FirstOrDefault(view => view.Id == id);

        internal virtual IEnumerable<View> All() => new[] { this };
        internal bool Handles => Touch != null || Click != null || this is Android.Widget.CheckBox;
        internal bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

        // A finger's tap: Touch Down then Up where the view has Touch handlers, else a click.
        internal virtual void Tap()
        {
            if (Touch != null)
            {
                Touch(this, new TouchEventArgs(new MotionEvent(MotionEventActions.Down, 0, 0)));
                Touch?.Invoke(this, new TouchEventArgs(new MotionEvent(MotionEventActions.Up, 0, 0)));
            }
            else
                Click?.Invoke(this, EventArgs.Empty);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(MotionEvent e) { Event = e; }
            public MotionEvent Event { get; }
            public bool Handled { get; set; } = true;
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();
        public void AddView(View child) { child.Parent = this; Children.Add(child); }
        /// <summary>
        /// Removed children keep their Parent here, unlike Android, which detaches them.
        /// </summary>
        public void RemoveAllViews() => Children.Clear();
        internal override IEnumerable<View> All() => base.All().Concat(Children.ToList().SelectMany(child => child.All()));
    }

    public class LayoutInflater
    {
        public static LayoutInflater From(Context context) => new LayoutInflater();

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Device.Inflate(resource);
            if (attachToRoot)
                root.AddView(view);
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager
    {
        /// <summary>
        /// Nothing is hidden; the call only answers true.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Animation
{
    public class ObjectAnimator
    {
        readonly Android.Views.View target;
        readonly string property;
        readonly float[] values;

        ObjectAnimator(object target, string propertyName, float[] values)
        {
            this.target = (Android.Views.View)target;
            property = propertyName;
            this.values = values;
        }

        public static ObjectAnimator OfFloat(object target, string propertyName, params float[] values) => new ObjectAnimator(target, propertyName, values);
        /// <summary>
        /// The duration is ignored. Start jumps to the last value, and only for translationX and
        /// translationY, whereas Android animates over time and any named property such as alpha.
        /// </summary>
        public ObjectAnimator SetDuration(long duration) => this;

        // The animation runs at once to its end value.
        public void Start()
        {
            if (property == "translationX")
                target.TranslationX = values[values.Length - 1];
            else if (property == "translationY")
                target.TranslationY = values[values.Length - 1];
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup { }
    public class RelativeLayout : ViewGroup { }
    public class ScrollView : ViewGroup { }
    public class ProgressBar : View { }

    public class TextView : View
    {
        string text = "";
        public event EventHandler TextChanged;
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class EditText : TextView { }
    public class Button : TextView { }

    public class CheckBox : Button
    {
        bool isChecked;
        public event EventHandler CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override void Tap() => Checked = !Checked;
    }

    public class ImageView : View
    {
        internal int Image;
        public void SetImageResource(int resId) => Image = resId;
    }

    public enum ToastLength { Short, Long }

    public class Toast
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Device.Toasts.Add(text);
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : Android.Views.ViewGroup
    {
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;

        internal void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
