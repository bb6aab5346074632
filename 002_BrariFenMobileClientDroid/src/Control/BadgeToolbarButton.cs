/*
 * A toolbar button that shows an icon, a text label and an optional count badge, built by
 * inflating the toolbar_button layout into itself. Setting Text, Value or IsValueHidden re-runs
 * one shared routine that picks between the plain text and the amount plus Currency, and sets the
 * label size. Count drives only the badge, and Icon drives only the image.
 */
namespace BrariFen.Mobile.Client.Droid.Control
{
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using System;

    /// <summary>
    /// Java-side registration name used by layouts and the Android runtime; it is ToolbarButton,
    /// not the C# class name.
    /// </summary>
    [Register("BrariFen.Mobile.Client.Droid.Control.ToolbarButton")]
    public class BadgeToolbarButton : LinearLayout
    {
        private ImageView _icon;
        private View _layout;
        private TextView _label;
        private TextView _badgeView;
        private string _text;
        /// <summary>
        /// Optional amount; when set and not hidden, the label shows it instead of _text.
        /// </summary>
        private decimal? _value;
        private bool _hideValue;
        private int _resid;
        private int _count;

        public BadgeToolbarButton(Context context)
            : base(context)
        {
            Init(null);
        }

        public BadgeToolbarButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init(attrs);
        }
        
        /// <summary>
        /// Both constructors run this, so the child views exist before any property setter touches
        /// them. The badge starts hidden until Count receives a positive value.
        /// </summary>
        private void Init(IAttributeSet attrs)
		{
            var inflater = LayoutInflater.From(Context);
            _layout = inflater.Inflate(Resource.Layout.toolbar_button, this);
            _label = _layout.FindViewById<TextView>(Resource.Id.label);
            _icon = _layout.FindViewById<ImageView>(Resource.Id.icon);
            _badgeView = _layout.FindViewById<TextView>(Resource.Id.badge);
            _badgeView.Visibility = ViewStates.Gone;
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                SetTextAndSize();
            }
        }

        /// <summary>
        /// The label text is formatted with two decimals in the current culture. For example, Value
        /// 12.5 with Currency "EUR" gives "12.50 EUR" at 9dip. 50000 gives "50000.00 EUR" at 8dip.
        /// 2000000 falls back to _text at 9dip. Currency is read here but setting it does not
        /// refresh the label.
        /// </summary>
        private void SetTextAndSize()
        {
            var maxChar = 9999;
            var maxCharWithCurrency = 999999;
            if (_value != null && !_hideValue)
            {
                var fullValue = _value.Value;
                var text = fullValue.ToString("F2");
                // Below 9999 the size is 9dip, from 9999 up to just below 999999 it is 8dip, and
                // exactly 999999 keeps whatever size was set before.
                if (_value < maxChar)
                {
                    _label.SetTextSize(ComplexUnitType.Dip, 9);
                }
                else if (_value < maxCharWithCurrency)
                {
                    fullValue = Math.Truncate(fullValue);
                    _label.SetTextSize(ComplexUnitType.Dip, 8);
                }

                if (_value > maxCharWithCurrency)
                {
                    _label.Text = _text;
                    _label.SetTextSize(ComplexUnitType.Dip, 9);
                }
                else
                    _label.Text = text + " " + Currency;
            }
            else
            {
                _label.Text = _text;
                _label.SetTextSize(ComplexUnitType.Dip, 9);
            }
        }

        public decimal? Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                SetTextAndSize();
            }
        }

        public string Currency { get; set; }

        public bool IsValueHidden
        {
            get
            {

                return _hideValue;
            }
            set
            {
                _hideValue = value;
                SetTextAndSize();
            }
        }

        public int Icon
        {
            get
            {
                return _resid;
            }
            set
            {
                _resid = value;
                _icon.SetImageResource(value);
            }
        }

        /// <summary>
        /// The getter never returns null, because a null or non-positive value is stored as 0.
        /// </summary>
        public int? Count
        {
            get
            {
                return _count;
            }
            set
            {
                // Only positive counts show the badge. For example, 3 shows "3", while 0, -1 or
                // null hide it with Gone.
                if (value != null && value > 0)
                {
                    _badgeView.Visibility = ViewStates.Visible;
                    _badgeView.Text = value.ToString();
                    _count = value.Value;
                }
                else
                {
                    _badgeView.Visibility = ViewStates.Gone;
                    _count = 0;
                }
            }
        }

        /// <summary>
        /// Hiding uses Gone rather than Invisible, so the button frees its space in the toolbar.
        /// </summary>
        public bool Visible
        {
            get
            {
                return Visibility == ViewStates.Visible;
            }
            set
            {
                if (value)
                    Visibility = ViewStates.Visible;
                else
                    Visibility = ViewStates.Gone;

                RefreshDrawableState();
            }
        }
    }
}
