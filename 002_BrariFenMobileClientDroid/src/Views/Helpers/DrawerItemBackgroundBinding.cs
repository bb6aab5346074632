/*
 * Custom MvvmCross target binding that takes a bound bool and responds by setting a drawable
 * background on the wrapped LinearLayout.
 */
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public class DrawerItemBackgroundBinding : MvxAndroidTargetBinding<LinearLayout, bool>
    {
        public const string BindingPropertyName = "ItemBackground";

        private readonly LinearLayout _layout;

        public DrawerItemBackgroundBinding(LinearLayout target)
           : base(target)
        {
            // The target is kept here as well as by the base, and SetValueImpl writes to this
            // stored copy rather than to its target argument.
            _layout = target;
        }

        protected override void SetValueImpl(LinearLayout target, bool value)
        {
            _layout.SetBackgroundResource(value ? Resource.Drawable.blue_base : Resource.Drawable.blue_base);
        }
    }
}
