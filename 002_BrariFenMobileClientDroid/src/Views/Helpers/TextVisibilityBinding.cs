/*
 * Binds a boolean source value to the IsVisible property of a Text control, one-way by default;
 * _subscribed records whether SubscribeToEvents found a view and is cleared on disposal.
 */
using BrariFen.Mobile.Client.Droid.Control;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using System;
using System.Reflection;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public class TextVisibilityBinding : MvxPropertyInfoTargetBinding<Text>
    {
        private bool _subscribed;

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        public TextVisibilityBinding(object target, PropertyInfo targetPropertyInfo) : base(target, targetPropertyInfo)
        {
        }
        protected override void SetValueImpl(object target, object value)
        {
            var view = target as Text;
            if (view == null)
                return;
            // The value is unboxed directly, so it must be a bool; a null or any other type throws
            // here rather than being treated as false.
            view.IsVisible = (bool)value;
        }

        public override void SubscribeToEvents()
        {
            var target = View;
            if (target == null)
                return;
            _subscribed = true;
        }


        /// <summary>
        /// Reports the control's current IsVisible back to the binding through FireValueChanged,
        /// returning early if the view is gone.
        /// </summary>
        private void HandleIsVisibleChanged(object sender, EventArgs e)
        {
            var textView = View;
            if (textView == null)
                return;
            FireValueChanged(textView.IsVisible);
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            if (isDisposing)
            {
                if (View != null && _subscribed)
                {
                    _subscribed = false;
                }
            }
        }
    }
}
