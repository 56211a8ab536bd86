/*
 * Drives the two theme tiles on the settings screen. Touching a tile reports "dark" or "light" to
 * the callback. Three loops animate the tiles while the shared Animation flag stays true: the dark
 * image plays its eight frames forward and back, the light image cycles nine frames, and the tile
 * of the current theme bobs up and down. StopAnimations sets the flag; each loop checks it only at
 * the top of its cycle, so it stops after finishing the cycle in progress.
 */
using Android.Animation;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Notepad.Activities.Setting
{
    public class ThemeItems_Controlview
    {
        LinearLayout liMain, liDark, liLight;
        /// <summary>
        /// Read by all three loops; setting it false is the only way they end.
        /// </summary>
        bool Animation = true;
        /// <summary>
        /// Holds only the most recently started animator; each half of the bob replaces it.
        /// </summary>
        ObjectAnimator animator;
        Action<string> _changeTheme;

        public ThemeItems_Controlview(LinearLayout linear, string theme, Action<string> ChangeTheme)
        {
            liMain = linear;
            _changeTheme = ChangeTheme;
            // Not awaited: the returned task finishes only when every loop has ended, but the
            // handlers are wired before the first await, so they are attached before the
            // constructor returns.
            FENTEFEN(theme);
        }

        private async Task FENTEFEN(string theme)
        {
            liDark = liMain.FindViewById<LinearLayout>(Resource.Id.dark_theme_Item);
            liLight = liMain.FindViewById<LinearLayout>(Resource.Id.light_theme_Item);

            // Down tints the tile and Up clears the tint and reports the choice; other touch
            // actions are ignored.
            liDark.Touch += (object o, View.TouchEventArgs e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        _changeTheme("dark");
                        break;
                }
            };
            liLight.Touch += (object o, View.TouchEventArgs e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        (o as LinearLayout).SetBackgroundColor(Color.Argb(100, 0, 0, 0));
                        break;
                    case MotionEventActions.Up:
                        (o as LinearLayout).SetBackgroundColor(Color.Argb(0, 0, 0, 0));
                        _changeTheme("light");
                        break;
                }
            };


            // The three loops start together and interleave at their awaits; WhenAll ends only
            // after Animation turns false and each one exits.
            List<Task> tasks = new List<Task>();
            tasks.Add(DarkAnimation());
            tasks.Add(LightAnimation());
            // Any theme value other than "light" bobs the dark tile.
            if (theme == "light")
                tasks.Add(ThemeItemAnimation(liLight));
            else
                tasks.Add(ThemeItemAnimation(liDark));
            await Task.WhenAll(tasks);
        }
        async Task DarkAnimation()
        {
            // One pass shows frames 1 to 8 and then 8 to 1, at 100 ms each, so 16 steps take 1.6
            // s; frame 8, and frame 1 between passes, stay up for two steps at the turns.
            while (Animation)
            {
                for (int i = 1; i < 9; i++)
                {
                    // The image view is looked up again on every frame, not kept in a field.
                    var dark = liDark.FindViewById<ImageView>(Resource.Id.dark_theme_image);
                    switch (i)
                    {
                        case 1:
                            dark.SetImageResource(Resource.Drawable.dark1);
                            break;
                        case 2:
                            dark.SetImageResource(Resource.Drawable.dark2);
                            break;
                        case 3:
                            dark.SetImageResource(Resource.Drawable.dark3);
                            break;
                        case 4:
                            dark.SetImageResource(Resource.Drawable.dark4);
                            break;
                        case 5:
                            dark.SetImageResource(Resource.Drawable.dark5);
                            break;
                        case 6:
                            dark.SetImageResource(Resource.Drawable.dark6);
                            break;
                        case 7:
                            dark.SetImageResource(Resource.Drawable.dark7);
                            break;
                        // Only frame 8 reaches the default branch, since i runs from 1 to 8.
                        default:
                            dark.SetImageResource(Resource.Drawable.dark8);
                            break;
                    }
                    await Task.Delay(100);
                }
                for (int i = 8; i > 0; i--)
                {
                    var dark = liDark.FindViewById<ImageView>(Resource.Id.dark_theme_image);
                    switch (i)
                    {
                        case 1:
                            dark.SetImageResource(Resource.Drawable.dark1);
                            break;
                        case 2:
                            dark.SetImageResource(Resource.Drawable.dark2);
                            break;
                        case 3:
                            dark.SetImageResource(Resource.Drawable.dark3);
                            break;
                        case 4:
                            dark.SetImageResource(Resource.Drawable.dark4);
                            break;
                        case 5:
                            dark.SetImageResource(Resource.Drawable.dark5);
                            break;
                        case 6:
                            dark.SetImageResource(Resource.Drawable.dark6);
                            break;
                        case 7:
                            dark.SetImageResource(Resource.Drawable.dark7);
                            break;
                        default:
                            dark.SetImageResource(Resource.Drawable.dark8);
                            break;
                    }
                    await Task.Delay(100);
                }
            }
        }
        async Task LightAnimation()
        {
            // The frame index lives outside the loop, so the cycle goes on from where it stands
            // across passes.
            int i = 1;
            while (Animation)
            {
                var light = liLight.FindViewById<ImageView>(Resource.Id.light_theme_image);
                switch (i)
                {
                    case 1:
                        light.SetImageResource(Resource.Drawable.ill1);
                        break;
                    case 2:
                        light.SetImageResource(Resource.Drawable.ill2);
                        break;
                    case 3:
                        light.SetImageResource(Resource.Drawable.ill3);
                        break;
                    case 4:
                        light.SetImageResource(Resource.Drawable.ill4);
                        break;
                    case 5:
                        light.SetImageResource(Resource.Drawable.ill5);
                        break;
                    case 6:
                        light.SetImageResource(Resource.Drawable.ill6);
                        break;
                    case 7:
                        light.SetImageResource(Resource.Drawable.ill7);
                        break;
                    case 8:
                        light.SetImageResource(Resource.Drawable.ill8);
                        break;
                    default:
                        light.SetImageResource(Resource.Drawable.ill9);
                        break;
                }
                i++;
                // After frame 9, i becomes 10 and is reset to 1, so the cycle is 9 frames or 900
                // ms.
                if (i == 10)
                    i = 1;
                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Moves the tile 30 pixels down over 2 s, waits 2.2 s so it rests for 200 ms, then moves
        /// it back the same way; a full bob takes 4.4 s.
        /// </summary>
        async Task ThemeItemAnimation(LinearLayout linear)
        {
            while (Animation)
            {
                animator = ObjectAnimator.OfFloat(linear, "translationY", 30);
                animator.SetDuration(2000);
                animator.Start();
                await Task.Delay(2200);
                animator = ObjectAnimator.OfFloat(linear, "translationY", 0);
                animator.SetDuration(2000);
                animator.Start();
                await Task.Delay(2200);
            }
        }
        /// <summary>
        /// Passing true again does not restart loops that have already ended; only FENTEFEN starts
        /// them.
        /// </summary>
        public void StopAnimations(bool animation)
        {
            Animation = animation;
        }
    }
}
