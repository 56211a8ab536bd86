/*
 * Connects the editor toolbar's touch areas to the main EditText and tracks the chosen alignment
 * and font size so they can be saved with the session. The constructor hooks up every button first
 * and then resets to left alignment and size 18. The longer constructor then applies saved values
 * over those defaults. Each button darkens while pressed and runs its action when the finger
 * lifts. GetData reads the two values back as a TempFileDataModel.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Notepad.Models;
using System;
using System.Threading.Tasks;

namespace Notepad.Activities.Home
{
    public class Toolbar_ControlView
    {
        /// <summary>
        /// Size the toolbar returns to on Reset and on a fresh start.
        /// </summary>
        private const short DefaultFontsize = 18;
        /// <summary>
        /// Floor for the shrink button; there is no matching upper limit for the grow button.
        /// </summary>
        private const short MinFontsize = 8;
        private LinearLayout liMain;
        private EditText TxtMain;
        private Action showReplace;
        /// <summary>
        /// Holds the raw string passed to SetAlignment, even when that string fell through to left
        /// gravity, and GetData returns it unchanged.
        /// </summary>
        private string Alignment;
        private short Fontsize;
        public Toolbar_ControlView(LinearLayout borderRibbon, EditText editText, Action _showReplace)
        {
            liMain = borderRibbon;
            TxtMain = editText;
            showReplace = _showReplace;
            // Runs before Reset. It has no await, so all six handlers are attached by the time
            // this call returns.
            FENTEFEN();
            Reset();
        }
        public Toolbar_ControlView(LinearLayout borderRibbon, EditText editText, Action _showReplace, string alignment, int fontsize)
            : this(borderRibbon, editText, _showReplace)
        {
            // The chained constructor has already called Reset, so these calls overwrite its
            // left/18 defaults with the stored session values.
            SetAlignment(alignment);
            SetFontsize(fontsize);
        }
        private async Task FENTEFEN()
        {
            AddButton(Resource.Id.BtnAlignLeft, () => SetAlignment("left"));
            AddButton(Resource.Id.BtnAlignCenter, () => SetAlignment("center"));
            AddButton(Resource.Id.BtnAlignRight, () => SetAlignment("right"));
            // Each tap adds 2 to the stored size with no cap, so 18 becomes 20, then 22.
            AddButton(Resource.Id.BtnTextBigger, () => SetFontsize(Fontsize + 2));
            // Shrinks by 2 but clamps at MinFontsize. From 18, five taps reach 8 (16, 14, 12, 10,
            // 8), and a sixth computes Max(6, 8) = 8.
            AddButton(Resource.Id.BtnTextSmaller, () => SetFontsize(Math.Max(Fontsize - 2, MinFontsize)));
            AddButton(Resource.Id.BtnReplace, showReplace);
        }
        private void AddButton(int id, Action action)
        {
            // Looks the view up inside the ribbon layout passed to the constructor, so every id
            // used here must exist in that layout.
            liMain.FindViewById<RelativeLayout>(id).Touch += (o, e) =>
            {
                switch (e.Event.Action)
                {
                    // Press feedback: a translucent black overlay with alpha 100 of 255.
                    case MotionEventActions.Down:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                        break;
                    // The action runs only on Up, after the overlay is cleared. Moves and other
                    // touch events do nothing.
                    case MotionEventActions.Up:
                        (o as RelativeLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        action();
                        break;
                }
            };
        }
        /// <summary>
        /// Only "center" and "right" are recognised; any other value, null included, gives left.
        /// Top gravity is always kept so the text starts at the top of the editor.
        /// </summary>
        private void SetAlignment(string alignment)
        {
            Alignment = alignment;
            if (alignment == "center")
                TxtMain.Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal;
            else if (alignment == "right")
                TxtMain.Gravity = GravityFlags.Top | GravityFlags.Right;
            else
                TxtMain.Gravity = GravityFlags.Top | GravityFlags.Left;
        }
        private void SetFontsize(int fontsize)
        {
            // The value is narrowed to short for the model, while the EditText gets the full int.
            Fontsize = (short)fontsize;
            TxtMain.TextSize = fontsize;
        }
        /// <summary>
        /// Returns a fresh snapshot each call. Only alignment and size are filled; the text and
        /// path fields are left for the caller.
        /// </summary>
        public TempFileDataModel GetData()
        {
            return new TempFileDataModel() { Alignment = Alignment, Fontsize = Fontsize };
        }
        public void Reset()
        {
            SetAlignment("left");
            SetFontsize(DefaultFontsize);
        }
    }
}
