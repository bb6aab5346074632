/*
 * An image view meant for layouts, adding an IsVisible flag and an Icon resource id that each
 * apply themselves to the view as soon as they are set.
 */
using System;
using Android.Content;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using Android.Util;
using Android.Views;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.Image")]
    public class Image : AppCompatImageView
    {
        private bool _isVisible = true;
        private int _icon = -1;

        public Image(Context context) : base(context)
        {
        }

        /// <summary>
        /// Registered under the Java constructor signature used when the view is inflated from XML.
        /// KeepAlive keeps context and attrs reachable until the base constructor has returned.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
        public Image(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            GC.KeepAlive(context);
            GC.KeepAlive(attrs);
        }

        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
        public Image(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            GC.KeepAlive(context);
            GC.KeepAlive(attrs);
        }

        /// <summary>
        /// Used by the runtime to wrap an existing Java instance.
        /// </summary>
        protected Image(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// False makes the view Invisible, so it keeps its space in the layout. The getter returns
        /// the last value set here, not the view's current Visibility.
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

        /// <summary>
        /// Holds -1 until set. Each set loads that drawable resource into the view at once.
        /// </summary>
        public int Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                this.SetImageResource(value);
            }
        }
    }
}
