// MvvmCross replacement, Android side (MvvmCross is not served here): binding contexts, binding
// inflation of layouts and fluent binding sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        void RegisterBinding(object target, MvxBinding binding);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext, IDisposable
    {
        readonly List<MvxBinding> _bindings = new List<MvxBinding>();
        object _dataContext;

        public MvxBindingContext(object dataContext = null) { _dataContext = dataContext; }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings.ToList())
                    binding.DataContext = value;
            }
        }

        /// <summary>
        /// The target argument is dropped here and only the binding is kept. MvvmCross keeps each
        /// binding with its target so that ClearBindings(target) can end one view's bindings. This
        /// stub has no such method, and ClearAllBindings ends them all.
        /// </summary>
        public void RegisterBinding(object target, MvxBinding binding) => _bindings.Add(binding);

        public void ClearAllBindings()
        {
            _bindings.ForEach(b => b.Dispose());
            _bindings.Clear();
        }

        public void Dispose() => ClearAllBindings();
    }

    public class MvxTaskBasedBindingContext : MvxBindingContext
    {
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget owner)
            where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(owner);
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget _owner;
        readonly List<IMvxFluentBindingDescription> _descriptions = new List<IMvxFluentBindingDescription>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) { _owner = owner; }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            _descriptions.Add(description);
            return description;
        }

        public void Apply()
        {
            var context = _owner.BindingContext;
            foreach (var description in _descriptions)
                context.RegisterBinding(description.Target, description.Create(context.DataContext));
        }
    }

    public interface IMvxFluentBindingDescription
    {
        object Target { get; }
        MvxBinding Create(object dataContext);
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBindingDescription where TTarget : class
    {
        string _targetName, _path, _converterName;
        object _converterParameter;
        MvxBindingMode _mode = MvxBindingMode.Default;

        public MvxFluentBindingDescription(TTarget target) { Target = target; }

        public object Target { get; }

        static string PathOf(LambdaExpression expression)
        {
            var names = new List<string>();
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
                names.Insert(0, member.Member.Name);
            return string.Join(".", names);
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName) { _targetName = targetPropertyName; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty) => For(PathOf(targetProperty));
        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath) { _path = sourcePropertyPath; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) => To(PathOf(sourceProperty));
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() { _mode = MvxBindingMode.OneWay; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() { _mode = MvxBindingMode.TwoWay; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() { _mode = MvxBindingMode.OneTime; return this; }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            _converterName = converterName;
            _converterParameter = converterParameter;
            return this;
        }

        public MvxBinding Create(object dataContext) => MvxBindingBuilder.Create(Target, _targetName, _path, dataContext, _converterName, _converterParameter, _mode);
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    using MvvmCross.Binding.BindingContext;

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        Context Context { get; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    /// <summary>Inflates layouts and binds their views' MvxBind attributes to the data context.</summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        public const string ResAuto = "http://schemas.android.com/apk/res-auto";

        public MvxAndroidBindingContext(Context context, object source = null) : base(source)
        {
            Context = context;
        }

        public Context Context { get; }

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var created = new List<KeyValuePair<View, IAttributeSet>>();
            Action<View, IAttributeSet> collect = (view, attributes) => created.Add(new KeyValuePair<View, IAttributeSet>(view, attributes));
            LayoutInflater.ViewCreated += collect;
            View root;
            try
            {
                root = LayoutInflater.From(Context).Inflate(resourceId, viewGroup, attachToRoot);
            }
            finally
            {
                LayoutInflater.ViewCreated -= collect;
            }
            foreach (var pair in created)
            {
                var bind = pair.Value?.GetAttributeValue(ResAuto, "MvxBind");
                if (string.IsNullOrWhiteSpace(bind))
                    continue;
                foreach (var binding in MvvmCross.Binding.MvxBindingBuilder.Create(pair.Key, bind, DataContext))
                    RegisterBinding(pair.Key, binding);
            }
            return root;
        }
    }
}
