// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.Graphics (Color, Rect, Bitmap), .Drawables (blank drawables) and Android.Animation (animations end at once).
using System;
using System.Globalization;
using System.Linq;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { _argb = (a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255); }
        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;
        public int ToArgb() => _argb;
        public static implicit operator int(Color c) => c._argb;

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        // #RGB, #ARGB, #RRGGBB or #AARRGGBB.
        public static Color ParseColor(string colorString)
        {
            // Unlike Android's Color.ParseColor, which needs a leading # and also accepts color
            // names such as red, this stub trims spaces, takes hex with or without # and expands
            // three- or four-digit forms, so names throw here. For example, "#F00" becomes
            // "FF0000", then "FFFF0000", which is opaque red.
            var s = colorString?.Trim().TrimStart('#') ?? throw new ArgumentException("Unknown color");
            if (s.Length == 3 || s.Length == 4) s = string.Concat(s.Select(c => new string(c, 2)));
            if (s.Length == 6) s = "FF" + s;
            if (s.Length != 8 || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) throw new ArgumentException("Unknown color: " + colorString);
            return new Color(unchecked((int)v));
        }

        public bool Equals(Color other) => other._argb == _argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => _argb;
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;
        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
        public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int resourceId) { ResourceId = resourceId; }
        // The drawable/mipmap resource it was decoded from.
        public int ResourceId { get; }
        /// <summary>
        /// Width and Height are always 0 in this stub because no pixels are loaded; a real decoded
        /// bitmap reports its pixel size.
        /// </summary>
        public int Width => 0;
        public int Height => 0;
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// The Resources argument is ignored and a Bitmap holding only the id is always returned.
        /// Android decodes the image and returns null when decoding fails.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap(id);
    }

    public sealed class PorterDuff : Java.Lang.Object
    {
        PorterDuff() { }
        public sealed class Mode : Java.Lang.Object
        {
            readonly string _name;
            Mode(string name) { _name = name; }
            public static Mode SrcIn { get; } = new Mode("SRC_IN");
            public override string ToString() => _name;
        }
    }
}

namespace Android.Graphics.Drawables
{
    // Nothing is drawn: a drawable only keeps what it is told.
    public abstract class Drawable : Java.Lang.Object
    {
        public Color? ColorFilterColor { get; private set; }
        public PorterDuff.Mode ColorFilterMode { get; private set; }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilterColor = color; ColorFilterMode = mode; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    // A drawable resource (the id only).
    internal sealed class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
    }
}

namespace Android.Animation
{
    public enum LayoutTransitionType { ChangeAppearing = 0, ChangeDisappearing = 1, Appearing = 2, Disappearing = 3, Changing = 4 }

    // Kept on a ViewGroup; changes are applied at once.
    public class LayoutTransition : Java.Lang.Object
    {
        public long Duration { get; private set; } = 300;
        public bool AnimateParentHierarchy { get; private set; } = true;
        /// <summary>
        /// Enabling or disabling a transition type does nothing in this stub. On Android these
        /// calls choose which layout changes are animated.
        /// </summary>
        public void EnableTransitionType(LayoutTransitionType transitionType) { }
        public void DisableTransitionType(LayoutTransitionType transitionType) { }
        public void SetAnimateParentHierarchy(bool animateParentHierarchy) => AnimateParentHierarchy = animateParentHierarchy;
        public void SetDuration(long duration) => Duration = duration;
    }

    // Ends at once when started; an AnimationEnd handler added after the end is called at once.
    public abstract class Animator : Java.Lang.Object
    {
        EventHandler _end;
        bool _ended;
        public long Duration { get; private set; }
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd
        {
            add { _end += value; if (_ended) value?.Invoke(this, EventArgs.Empty); }
            remove { _end -= value; }
        }
        public virtual Animator SetDuration(long duration) { Duration = duration; return this; }
        public virtual void Start()
        {
            _ended = false;
            AnimationStart?.Invoke(this, EventArgs.Empty);
            RunToEnd();
            _ended = true;
            _end?.Invoke(this, EventArgs.Empty);
        }
        private protected virtual void RunToEnd() { }
    }

    // Started, it sets AnimatedValue to the last value and raises Update once.
    public class ValueAnimator : Animator
    {
        object[] _values = new object[0];
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { _values = values.Cast<object>().ToArray() };
        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _values = values.Cast<object>().ToArray() };
        public override ValueAnimator SetDuration(long duration) { base.SetDuration(duration); return this; }
        public Java.Lang.Object AnimatedValue { get; private set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        private protected override void RunToEnd()
        {
            AnimatedValue = Java.Lang.Object.Box(_values.LastOrDefault());
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public sealed class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }
}
