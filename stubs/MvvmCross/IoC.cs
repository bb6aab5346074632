// MvvmCross replacement (MvvmCross is not served here): the IoC container with constructor
// injection, lazy singletons and registration callbacks, and the CreatableTypes helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        static IMvxIoCProvider _provider;
        /// <summary>
        /// Here the container is made on first read, and ResetIoC replaces it, while in MvvmCross
        /// this property gives null until setup has created the provider.
        /// </summary>
        public static IMvxIoCProvider IoCProvider => _provider ?? (_provider = new MvxIoCContainer());

        /// <summary>Starts over with an empty container (a new app process).</summary>
        public static void ResetIoC() => _provider = new MvxIoCContainer();
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType(Type tFrom, Type tTo);
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void LazyConstructAndRegisterSingleton(Type tInterface, Type tType);
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void CallbackWhenRegistered<T>(Action action);
        void CallbackWhenRegistered(Type type, Action action);
    }

    public class MvxIoCContainer : IMvxIoCProvider
    {
        readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        readonly Dictionary<Type, List<Action>> _callbacks = new Dictionary<Type, List<Action>>();
        readonly object _lock = new object();

        void Set(Type type, Func<object> resolver)
        {
            List<Action> callbacks;
            lock (_lock)
            {
                _resolvers[type] = resolver;
                if (_callbacks.TryGetValue(type, out callbacks))
                    _callbacks.Remove(type);
            }
            callbacks?.ForEach(c => c());
        }

        static Func<object> Lazy(Func<object> create)
        {
            var gate = new object();
            object instance = null;
            return () => { lock (gate) return instance ?? (instance = create()); };
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom => RegisterType(typeof(TFrom), typeof(TTo));
        public void RegisterType(Type tFrom, Type tTo) => Set(tFrom, () => IoCConstruct(tTo));
        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => Set(typeof(TInterface), () => constructor());
        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class => Set(typeof(TInterface), () => theObject);
        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class => Set(typeof(TInterface), Lazy(() => theConstructor()));
        public void RegisterSingleton(Type tInterface, object theObject) => Set(tInterface, theObject is LazyObject lazy ? lazy.Create : () => theObject);
        public void LazyConstructAndRegisterSingleton(Type tInterface, Type tType) => Set(tInterface, Lazy(() => IoCConstruct(tType)));

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));
        public bool CanResolve(Type type) { lock (_lock) return _resolvers.ContainsKey(type); }
        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_lock) _resolvers.TryGetValue(type, out resolver);
            if (resolver == null)
                throw new InvalidOperationException($"Failed to resolve type {type.FullName}");
            return resolver();
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            resolved = CanResolve<T>() ? Resolve<T>() : null;
            return resolved != null;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>Builds the type through its public constructor with the most parameters it can fill.</summary>
        public object IoCConstruct(Type type)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                if (parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                    return ctor.Invoke(parameters.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray());
            }
            var missing = type.GetConstructors().SelectMany(c => c.GetParameters()).Where(p => !CanResolve(p.ParameterType)).Select(p => p.ParameterType.Name);
            throw new InvalidOperationException($"Failed to construct {type.FullName}: missing {string.Join(", ", missing.Distinct())}");
        }

        public void CallbackWhenRegistered<T>(Action action) => CallbackWhenRegistered(typeof(T), action);

        public void CallbackWhenRegistered(Type type, Action action)
        {
            lock (_lock)
            {
                if (!_resolvers.ContainsKey(type))
                {
                    if (!_callbacks.TryGetValue(type, out var list))
                        _callbacks[type] = list = new List<Action>();
                    list.Add(action);
                    return;
                }
            }
            action();
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }
        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly) =>
            assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any());

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith) => types.Where(t => t.Name.EndsWith(endingWith));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                if (!pair.ServiceTypes.Any())
                    continue;
                // One instance is shared by all the interfaces of the type.
                object instance = null;
                var gate = new object();
                Func<object> create = () => { lock (gate) return instance ?? (instance = Mvx.IoCProvider.IoCConstruct(pair.ImplementationType)); };
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.IoCProvider.RegisterSingleton(serviceType, new LazyObject(create));
            }
        }
    }

    /// <summary>Marks a singleton that is built on its first resolve.</summary>
    internal sealed class LazyObject
    {
        public LazyObject(Func<object> create) { Create = create; }
        public Func<object> Create { get; }
    }

    /// <summary>
    /// This class has no members in this stub, while the MvvmCross injector fills the properties of
    /// the objects it builds; nothing here injects properties.
    /// </summary>
    public class MvxPropertyInjector
    {
    }
}
