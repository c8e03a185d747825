// Stand-in for MvvmCross 6 (not served here): Mvx, the IoC container and CreatableTypes' registration helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// Mvx holds one shared container, which maps each registered type to a factory under a lock.
    /// Registering a type again replaces its factory. Singletons are wrapped in Lazy, so the object
    /// is made on the first resolve and then reused.
    /// </summary>
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();

        public static TService Resolve<TService>() where TService : class => IoCProvider.Resolve<TService>();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve(Type type);
        bool CanResolve<T>() where T : class;
        object Resolve(Type type);
        T Resolve<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType(Type from, Type to);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type type, Func<object> theConstructor);
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    }

    public interface IMvxIocOptions
    {
        MvxPropertyInjectorOptions PropertyInjectorOptions { get; }
    }

    public class MvxIocOptions : IMvxIocOptions
    {
        public MvxPropertyInjectorOptions PropertyInjectorOptions { get; set; } = new MvxPropertyInjectorOptions();
    }

    /// <summary>Named by the app's linker list; this container fills no properties.</summary>
    public class MvxPropertyInjector
    {
    }

    /// <summary>The option Setup asks for; nothing in the app is marked for injection, so no property is filled.</summary>
    public class MvxPropertyInjectorOptions
    {
        public static MvxPropertyInjectorOptions MvxInject => new MvxPropertyInjectorOptions();
    }

    /// <summary>
    /// The container: a type maps to a factory, which is either a new object each time or one object made once.
    /// Constructors are chosen by the most parameters that the container can all resolve.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public IMvxIocOptions Options { get; set; } = new MvxIocOptions();

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _factories.ContainsKey(type);
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> factory;
            lock (_lock)
                _factories.TryGetValue(type, out factory);
            if (factory != null)
                return factory();
            // An unregistered concrete class is built from its constructors instead of failing,
            // unlike MvvmCross, whose Resolve throws for a type that was never registered.
            if (type.IsClass && !type.IsAbstract)
                return IoCConstruct(type);
            throw new InvalidOperationException($"Failed to resolve type {type.FullName}");
        }

        public object IoCConstruct(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                    continue;
                var arguments = parameters.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray();
                return constructor.Invoke(arguments);
            }
            throw new InvalidOperationException($"Failed to construct {type.FullName}: no constructor whose parameters resolve");
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType(Type from, Type to) => Set(from, () => IoCConstruct(to));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class => Set(typeof(TInterface), () => theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class =>
            RegisterSingleton(typeof(TInterface), theConstructor);

        public void RegisterSingleton(Type type, Func<object> theConstructor)
        {
            var instance = new Lazy<object>(theConstructor);
            Set(type, () => instance.Value);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface =>
            RegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        private void Set(Type type, Func<object> factory)
        {
            lock (_lock)
                _factories[type] = factory;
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

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith) =>
            types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsTypes(this IEnumerable<Type> types) =>
            types.Select(t => new ServiceTypeAndImplementationTypePair(new List<Type> { t }, t));

        /// <summary>One object is made the first time any of its service types is resolved, and shared by all of them.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var instance = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(pair.ImplementationType));
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.IoCProvider.RegisterSingleton(serviceType, () => instance.Value);
            }
        }
    }
}
