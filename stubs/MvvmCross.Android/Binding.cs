// MvvmCross replacement, Android side (MvvmCross is not served here): bindings between views and
// view models: MvxBind attributes in layouts ("Target Source[, Converter=Name[, ConverterParameter=x]]; ..."),
// fluent binding sets, target bindings, converter and target-factory registries, weak subscriptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }

    /// <summary>One link from a source path on the data context to a target on a view.</summary>
    public class MvxBinding : IDisposable
    {
        readonly string _path;
        readonly IMvxValueConverter _converter;
        readonly object _converterParameter;
        readonly IMvxTargetBinding _target;
        readonly MvxBindingMode _mode;
        INotifyPropertyChanged _observed;
        object _source;
        bool _updatingTarget;

        public MvxBinding(object source, string path, IMvxTargetBinding target, IMvxValueConverter converter, object converterParameter, MvxBindingMode mode)
        {
            _path = path == "." ? "" : path ?? "";
            _target = target;
            _converter = converter;
            _converterParameter = converterParameter;
            _mode = mode == MvxBindingMode.Default ? target.DefaultMode : mode;
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                target.ValueChanged += OnTargetChanged;
                target.SubscribeToEvents();
            }
            DataContext = source;
        }

        public IMvxTargetBinding TargetBinding => _target;

        public object DataContext
        {
            get => _source;
            set
            {
                if (_observed != null)
                    _observed.PropertyChanged -= OnSourceChanged;
                _source = value;
                _observed = null;
                var owner = Owner();
                // Only the object holding the last property of the path is watched. If an earlier
                // property on the path changes, the binding keeps the old owner and does not
                // follow it. MvvmCross watches every step of the chain and rebinds when one of
                // them changes.
                if (owner is INotifyPropertyChanged notifying && _mode != MvxBindingMode.OneTime)
                {
                    _observed = notifying;
                    _observed.PropertyChanged += OnSourceChanged;
                }
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTarget();
            }
        }

        string LastName => _path.Split('.').Last();

        /// <summary>The object that holds the last property of the path.</summary>
        object Owner()
        {
            var parts = _path.Split('.');
            object current = _source;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
                current = current.GetType().GetProperty(parts[i])?.GetValue(current);
            return current;
        }

        object ReadSource()
        {
            if (_path.Length == 0)
                return _source;
            var owner = Owner();
            return owner?.GetType().GetProperty(LastName)?.GetValue(owner);
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == LastName)
                UpdateTarget();
        }

        /// <summary>A binding that fails is logged and left, as MvvmCross does.</summary>
        public void UpdateTarget()
        {
            if (_target.Target == null)
                return;
            _updatingTarget = true;
            try
            {
                var value = ReadSource();
                if (_converter != null)
                    value = _converter.Convert(value, _target.TargetType, _converterParameter, CultureInfo.CurrentUICulture);
                _target.SetValue(value);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"mvx Warn: binding {_path} on {_target.Target?.GetType().Name} failed: {(ex.InnerException ?? ex).Message}");
            }
            finally { _updatingTarget = false; }
        }

        void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (_updatingTarget)
                return;
            var owner = Owner();
            var property = owner?.GetType().GetProperty(LastName);
            if (property == null || !property.CanWrite)
                return;
            var value = _converter != null ? _converter.ConvertBack(e.Value, property.PropertyType, _converterParameter, CultureInfo.CurrentUICulture) : e.Value;
            property.SetValue(owner, MvxTargetBinding.ChangeType(value, property.PropertyType));
        }

        public void Dispose()
        {
            if (_observed != null)
                _observed.PropertyChanged -= OnSourceChanged;
            _target.ValueChanged -= OnTargetChanged;
            _target.Dispose();
        }
    }

    /// <summary>Reads MvxBind texts and makes their bindings.</summary>
    public static class MvxBindingBuilder
    {
        public static IEnumerable<MvxBinding> Create(object view, string bindText, object dataContext)
        {
            foreach (var part in bindText.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var pieces = part.Split(',').Select(p => p.Trim()).ToList();
                var head = pieces[0].Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                string converterName = null, parameter = null, mode = null, commandParameter = null;
                foreach (var option in pieces.Skip(1))
                {
                    var kv = option.Split(new[] { '=' }, 2);
                    var value = kv.Length > 1 ? kv[1].Trim().Trim('\'', '"') : null;
                    switch (kv[0].Trim())
                    {
                        case "Converter": converterName = value; break;
                        case "ConverterParameter": parameter = value; break;
                        case "Mode": mode = value; break;
                        case "CommandParameter": commandParameter = value; break;
                    }
                }
                var binding = Create(view, head[0], head.Length > 1 ? head[1] : "", dataContext, converterName, parameter,
                    mode == null ? MvxBindingMode.Default : (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), mode));
                if (binding.TargetBinding is MvxEventCommandTargetBinding command)
                    command.CommandParameter = commandParameter;
                yield return binding;
            }
        }

        public static MvxBinding Create(object view, string targetName, string path, object dataContext, string converterName, object parameter, MvxBindingMode mode)
        {
            IMvxValueConverter converter = null;
            // An unknown converter name throws here and stops the whole MvxBind text. MvvmCross
            // only logs a warning that it could not find the named converter.
            if (converterName != null && !Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>().TryFind(converterName, out converter))
                throw new InvalidOperationException($"No converter named {converterName}");
            return new MvxBinding(dataContext, path, MvxTargetBindingFactoryRegistry.CreateBinding(view, targetName), converter, parameter, mode);
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) { Value = value; }
        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        object Target { get; }
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        readonly WeakReference _target;

        protected MvxTargetBinding(object target) { _target = new WeakReference(target); }

        public object Target => _target.Target;
        public virtual Type TargetType => typeof(object);
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public void SetValue(object value)
        {
            var target = Target;
            if (target != null)
                SetValueImpl(target, ChangeType(value, TargetType));
        }

        protected abstract void SetValueImpl(object target, object value);
        public virtual void SubscribeToEvents() { }
        protected void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool isDisposing) { }

        public static object ChangeType(object value, Type type)
        {
            if (value == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value == null && type.IsValueType ? Activator.CreateInstance(type) : value;
            if (type == typeof(string))
                return value.ToString();
            try { return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.CurrentUICulture); }
            catch (Exception) { return value; }
        }
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target) : base(target) { }
        public override Type TargetType => typeof(TValue);
        protected override void SetValueImpl(object target, object value) => SetValue((TTarget)target, value is TValue typed ? typed : default);
        protected abstract void SetValue(TTarget target, TValue value);
    }

    /// <summary>Sets a property found by reflection; a view's change events make it two-way.</summary>
    public class MvxPropertyInfoTargetBinding : MvxTargetBinding
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo) : base(target)
        {
            TargetPropertyInfo = targetPropertyInfo;
        }

        public PropertyInfo TargetPropertyInfo { get; }
        public override Type TargetType => TargetPropertyInfo.PropertyType;
        protected override void SetValueImpl(object target, object value) => TargetPropertyInfo.SetValue(target, value);
    }

    public class MvxPropertyInfoTargetBinding<TView> : MvxPropertyInfoTargetBinding where TView : class
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo) : base(target, targetPropertyInfo) { }
        protected TView View => Target as TView;
    }

    /// <summary>Runs a command when the view's event fires (Click, LongClick, ...).</summary>
    public class MvxEventCommandTargetBinding : MvxTargetBinding
    {
        readonly EventInfo _event;
        readonly Delegate _handler;
        ICommand _command;

        public MvxEventCommandTargetBinding(object target, EventInfo eventInfo) : base(target)
        {
            _event = eventInfo;
            var invoke = typeof(MvxEventCommandTargetBinding).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            _handler = Expression.Lambda(eventInfo.EventHandlerType, Expression.Call(Expression.Constant(this), invoke), parameters).Compile();
            eventInfo.AddEventHandler(target, _handler);
        }

        public override Type TargetType => typeof(ICommand);

        public object CommandParameter { get; set; }

        /// <summary>
        /// Execute runs only when CanExecute allows it at the moment the event fires. The view's
        /// enabled state is never tied to CanExecute or CanExecuteChanged, unlike the click binding
        /// in MvvmCross, which refreshes the view's Enabled from the command.
        /// </summary>
        void OnEvent()
        {
            if (_command != null && _command.CanExecute(CommandParameter))
                _command.Execute(CommandParameter);
        }

        protected override void SetValueImpl(object target, object value) => _command = value as ICommand;

        protected override void Dispose(bool isDisposing)
        {
            if (Target != null)
                _event.RemoveEventHandler(Target, _handler);
        }
    }

    /// <summary>Text of an editable view, two-way.</summary>
    public class MvxTextTargetBinding : MvxPropertyInfoTargetBinding<TextView>
    {
        public MvxTextTargetBinding(TextView target) : base(target, typeof(TextView).GetProperty(nameof(TextView.Text))) { }
        public override MvxBindingMode DefaultMode => Target is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var view = (TextView)target;
            if (view.Text != (string)value)
                view.Text = (string)value;
        }

        public override void SubscribeToEvents()
        {
            if (View != null)
                View.AfterTextChanged += OnAfterTextChanged;
        }

        void OnAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e) => FireValueChanged(View?.Text);

        protected override void Dispose(bool isDisposing)
        {
            if (View != null)
                View.AfterTextChanged -= OnAfterTextChanged;
        }
    }

    /// <summary>Checked state of a compound button, two-way.</summary>
    public class MvxCheckedTargetBinding : MvxPropertyInfoTargetBinding<CompoundButton>
    {
        public MvxCheckedTargetBinding(CompoundButton target) : base(target, typeof(CompoundButton).GetProperty(nameof(CompoundButton.Checked))) { }
        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;
        public override void SubscribeToEvents() { if (View != null) View.CheckedChange += OnChecked; }
        void OnChecked(object sender, CompoundButton.CheckedChangeEventArgs e) => FireValueChanged(e.IsChecked);
        protected override void Dispose(bool isDisposing) { if (View != null) View.CheckedChange -= OnChecked; }
    }

    /// <summary>Visible/Hidden bindings of any view from a bool.</summary>
    public class MvxVisibleTargetBinding : MvxTargetBinding
    {
        readonly bool _inverted;
        public MvxVisibleTargetBinding(View target, bool inverted) : base(target) { _inverted = inverted; }
        public override Type TargetType => typeof(bool);
        protected override void SetValueImpl(object target, object value)
            => ((View)target).Visibility = ((bool)value) != _inverted ? ViewStates.Visible : ViewStates.Gone;
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxTargetBinding<TTarget, TValue> where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target) { }
        protected sealed override void SetValue(TTarget target, TValue value) => SetValueImpl(target, value);
        protected abstract void SetValueImpl(TTarget target, TValue value);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactory
    {
        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(IMvxTargetBindingFactory factory);
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxTargetBindingFactory where TTarget : class
    {
        readonly string _targetName;
        readonly Func<TTarget, IMvxTargetBinding> _create;

        public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> create)
        {
            _targetName = targetName;
            _create = create;
        }

        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = target is TTarget typed && targetName == _targetName ? _create(typed) : null;
            return binding != null;
        }
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        readonly List<IMvxTargetBindingFactory> _factories = new List<IMvxTargetBindingFactory>();

        public void RegisterFactory(IMvxTargetBindingFactory factory) => _factories.Add(factory);

        public static IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxTargetBindingFactoryRegistry>(out var registry) && registry is MvxTargetBindingFactoryRegistry own)
                foreach (var factory in own._factories)
                    if (factory.TryCreateBinding(target, targetName, out var custom))
                        return custom;
            switch (targetName)
            {
                case "Text" when target is TextView text: return new MvxTextTargetBinding(text);
                case "Checked" when target is CompoundButton button: return new MvxCheckedTargetBinding(button);
            }
            var type = target.GetType();
            var property = type.GetProperty(targetName);
            if (property != null && property.CanWrite)
                return new MvxPropertyInfoTargetBinding(target, property);
            if (target is View view && (targetName == "Visible" || targetName == "Hidden"))
                return new MvxVisibleTargetBinding(view, targetName == "Hidden");
            var eventInfo = type.GetEvent(targetName);
            if (eventInfo != null)
                return new MvxEventCommandTargetBinding(target, eventInfo);
            // A target with no matching factory, special case, writable property or event throws.
            // MvvmCross logs a warning that it failed to create the target binding and carries on
            // with the other bindings.
            throw new InvalidOperationException($"{type.Name} has no bindable {targetName}");
        }
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
        void AddOrOverwriteFrom(Assembly assembly);
        bool TryFind(string name, out IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterRegistry
    {
        readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter) => _converters[name] = converter;

        /// <summary>Adds each converter class of the assembly under its name less "ValueConverter"/"Converter" (and "Mvx").</summary>
        public void AddOrOverwriteFrom(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var name = type.Name.EndsWith("ValueConverter") ? type.Name.Substring(0, type.Name.Length - 14)
                    : type.Name.EndsWith("Converter") ? type.Name.Substring(0, type.Name.Length - 9) : type.Name;
                var converter = (IMvxValueConverter)Activator.CreateInstance(type);
                AddOrOverwrite(name, converter);
                if (name.StartsWith("Mvx"))
                    AddOrOverwrite(name.Substring(3), converter);
            }
        }

        public bool TryFind(string name, out IMvxValueConverter converter) => _converters.TryGetValue(name, out converter);
    }
}

namespace MvvmCross.WeakSubscription
{
    /// <summary>A handler attached to an event until the subscription is disposed.</summary>
    public class MvxNotifyPropertyChangedEventSubscription : IDisposable
    {
        readonly Action _detach;
        public MvxNotifyPropertyChangedEventSubscription(Action detach) { _detach = detach; }
        public void Dispose() => _detach();
    }

    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            // The source keeps a strong reference to this handler, and so to the subscriber, until
            // the returned subscription is disposed. MvvmCross's WeakSubscribe keeps only a weak
            // reference, so a subscriber that is collected stops receiving events without being
            // disposed.
            PropertyChangedEventHandler handler = (s, e) => eventHandler(s, e);
            source.PropertyChanged += handler;
            return new MvxNotifyPropertyChangedEventSubscription(() => source.PropertyChanged -= handler);
        }
    }
}

namespace MvvmCross.ViewModels
{
    using MvvmCross.WeakSubscription;

    public static class MvxInteractionSubscriptionExtensions
    {
        public static IDisposable WeakSubscribe(this IMvxInteraction source, EventHandler eventHandler)
        {
            // The handler is attached strongly and stays until Dispose, unlike MvvmCross, whose
            // interaction WeakSubscribe holds the subscriber weakly.
            source.Requested += eventHandler;
            return new MvxNotifyPropertyChangedEventSubscription(() => source.Requested -= eventHandler);
        }

        public static IDisposable WeakSubscribe<T>(this IMvxInteraction<T> source, EventHandler<MvvmCross.Base.MvxValueEventArgs<T>> eventHandler)
        {
            source.Requested += eventHandler;
            return new MvxNotifyPropertyChangedEventSubscription(() => source.Requested -= eventHandler);
        }
    }
}
