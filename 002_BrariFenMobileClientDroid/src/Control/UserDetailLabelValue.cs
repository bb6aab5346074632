/*
 * Shows one label and one decimal value as a compound view. It holds a large and a small
 * label/value pair taken from an inflated layout. Label and Value write to both pairs, and
 * Important picks which pair is shown, so switching size later keeps the current texts. Visible
 * shows or collapses the whole control.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.UserDetailLabelValue")]
    public class UserDetailLabelValue : LinearLayout
    {
        private View _layout;
        private TextView _labelLg;
        private TextView _valueLg;
        private TextView _labelSm;
        private TextView _valueSm;

        private string _label;
        private decimal _value;
        private bool _important;

        public UserDetailLabelValue(Context context) : base(context)
        {
            // Both constructors inflate the child views, so the properties below can be set as
            // soon as construction ends.
            Init(null);
        }

        public UserDetailLabelValue(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        private void Init(IAttributeSet attrs)
        {
            LayoutInflater inflater = LayoutInflater.From(this.Context);
            // When a root is given and attached, Inflate returns that root, so _layout is this
            // control itself and Visible acts on the whole control.
            _layout = inflater.Inflate(Resource.Layout.userdetaillabelvalue, this);

            _labelLg = _layout.FindViewById<TextView>(Resource.Id.label_lg);
            _valueLg = _layout.FindViewById<TextView>(Resource.Id.value_lg);
            _labelSm = _layout.FindViewById<TextView>(Resource.Id.label_sm);
            _valueSm = _layout.FindViewById<TextView>(Resource.Id.value_sm);
        }

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                // Null is stored as an empty string, so after any set the getter never returns
                // null. Before the first set, it returns null.
                _label = value ?? string.Empty;
                _labelLg.Text = _label;
                _labelSm.Text = _label;
            }
        }
        public decimal Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // Formats with two decimal places and the current culture's separator. For
                // example, 3.456 gives 3.46, or 3,46 where the separator is a comma.
                _valueLg.Text = value.ToString("0.00");
                _valueSm.Text = value.ToString("0.00");
            }
        }
        public bool Important
        {
            get
            {
                return _important;
            }
            set
            {
                _important = value;
                // True shows the large pair and removes the small one from the layout with Gone;
                // false does the reverse.
                if (value)
                {
                    _labelLg.Visibility = ViewStates.Visible;
                    _valueLg.Visibility = ViewStates.Visible;
                    _labelSm.Visibility = ViewStates.Gone;
                    _valueSm.Visibility = ViewStates.Gone;
                } else
                {
                    _labelLg.Visibility = ViewStates.Gone;
                    _valueLg.Visibility = ViewStates.Gone;
                    _labelSm.Visibility = ViewStates.Visible;
                    _valueSm.Visibility = ViewStates.Visible;
                }
            }
        }

        public bool Visible
        {
            get
            {
                return _layout.Visibility == ViewStates.Visible;
            }
            set
            {
                // False uses Gone, so the control takes no space, unlike IsVisible on Image and
                // Text, which keeps the space.
                if (value)
                {
                    _layout.Visibility = ViewStates.Visible;
                } else
                {
                    _layout.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
