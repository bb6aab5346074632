/*
 * A text view meant for layouts, adding an IsVisible flag that sets the view's visibility whenever
 * it changes.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Views;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.Text")]
    public class Text : TextView
    {
        private bool _isVisible = true;

        public Text(Context context) : base(context)
        {
        }

        /// <summary>
        /// Registered under the Java constructor signature used when the view is inflated from XML.
        /// KeepAlive keeps context and attrs reachable until the base constructor has returned.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
        public Text(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            GC.KeepAlive(context);
            GC.KeepAlive(attrs);
        }

        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
        public Text(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            GC.KeepAlive(context);
            GC.KeepAlive(attrs);
        }

        /// <summary>
        /// Available only from API level 21, matching the Java constructor that also takes a
        /// default style resource.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "", ApiSince = 21)]
        public Text(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            GC.KeepAlive(context);
            GC.KeepAlive(attrs);
        }

        /// <summary>
        /// Used by the runtime to wrap an existing Java instance.
        /// </summary>
        protected Text(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// False makes the view Invisible, so it keeps its space. The getter returns the last value
        /// set here, not the view's current Visibility.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                if (value)
                {
                    this.Visibility = ViewStates.Visible;
                }
                else
                {
                    this.Visibility = ViewStates.Invisible;
                }
            }
        }
    }
}
