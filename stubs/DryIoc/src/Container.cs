// Stand-in for the DryIoc container (the DryIoc package is not served by NuGet here): a small working
// container with only the members this code base calls, written from its callers. It also serves as an
// ASP.NET Core service provider (scopes, IServiceProviderIsService, ISupportRequiredService, keyed services).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace DryIoc
{
    public interface IReuse
    {
    }

    public static class Reuse
    {
        private sealed class Kind : IReuse
        {
            private readonly string _name;
            public Kind(string name) => _name = name;
            public override string ToString() => _name;
        }

        public static readonly IReuse Singleton = new Kind(nameof(Singleton));
        public static readonly IReuse Transient = new Kind(nameof(Transient));

        /// <summary>One instance per scope; resolved outside any scope it lives as long as the container.</summary>
        public static readonly IReuse Scoped = new Kind(nameof(Scoped));
    }

    public enum FactoryType
    {
        Service,
        Decorator
    }

    public enum IfAlreadyRegistered
    {
        AppendNotKeyed,
        Replace
    }

    public class Setup
    {
        private Setup(FactoryType factoryType) => FactoryType = factoryType;
        public FactoryType FactoryType { get; }
        public static readonly Setup Default = new Setup(FactoryType.Service);

        /// <summary>A decorator receives the service it decorates as the constructor parameter of the service type.</summary>
        public static readonly Setup Decorator = new Setup(FactoryType.Decorator);
    }

    public class Made
    {
        private Made(ConstructorInfo constructor) => Constructor = constructor;
        public ConstructorInfo Constructor { get; }

        /// <summary>The constructor may be non-public.</summary>
        public static Made Of(ConstructorInfo constructor) => new Made(constructor);
    }

    public abstract class Factory
    {
        protected Factory(IReuse reuse, Setup setup)
        {
            Reuse = reuse ?? DryIoc.Reuse.Transient;
            Setup = setup ?? Setup.Default;
        }

        public virtual Type ImplementationType => null;
        public IReuse Reuse { get; }
        public Setup Setup { get; }
        public FactoryType FactoryType => Setup.FactoryType;

        /// <summary>The implementation type that serves <paramref name="serviceType"/>; null if it cannot.</summary>
        internal virtual Type ImplementationFor(Type serviceType) => ImplementationType;

        internal abstract object Create(Container resolver, Type serviceType, object decorated);
    }

    public class ReflectionFactory : Factory
    {
        private readonly Type _implementationType;

        internal ReflectionFactory(Type implementationType, IReuse reuse, Made made, Setup setup) : base(reuse, setup)
        {
            _implementationType = implementationType;
            Made = made;
        }

        public Made Made { get; }
        public override Type ImplementationType => _implementationType;

        /// <summary>An open generic implementation type is closed with the generic arguments of the requested service.</summary>
        public static ReflectionFactory Of(Type implementationType, IReuse reuse = null, Made made = null) =>
            new ReflectionFactory(implementationType, reuse, made, null);

        internal override Type ImplementationFor(Type serviceType)
        {
            if (!_implementationType.IsGenericTypeDefinition)
            {
                return _implementationType;
            }
            try
            {
                return _implementationType.MakeGenericType(serviceType.GetGenericArguments());
            }
            catch (ArgumentException)
            {
                return null; // generic constraints not met
            }
        }

        internal override object Create(Container resolver, Type serviceType, object decorated)
        {
            var decoratedType = decorated == null ? null : serviceType;
            // With no constructor given through Made, the widest public constructor whose
            // parameters all resolve is used. DryIoc's default rules instead throw when the type
            // has more than one public constructor.
            var constructor = Made?.Constructor ?? resolver.PickConstructor(ImplementationFor(serviceType), decoratedType);
            var arguments = constructor.GetParameters().Select(p => resolver.Argument(p, decoratedType, decorated)).ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    internal sealed class InstanceFactory : Factory
    {
        private readonly object _instance;
        public InstanceFactory(object instance) : base(DryIoc.Reuse.Singleton, null) => _instance = instance;
        public override Type ImplementationType => _instance.GetType();
        internal override object Create(Container resolver, Type serviceType, object decorated) => _instance;
    }

    internal sealed class DelegateFactory : Factory
    {
        private readonly Func<IServiceProvider, object> _create;
        public DelegateFactory(Func<IServiceProvider, object> create, IReuse reuse) : base(reuse, null) => _create = create;
        internal override object Create(Container resolver, Type serviceType, object decorated) => _create(resolver);
    }

    /// <summary>Resolving IServiceProvider (or IContainer) gives the container, or the scope, itself.</summary>
    public interface IContainer : IDisposable, IServiceProvider
    {
        /// <summary>Appends: earlier registrations for the type stay; a single resolve takes the last one.</summary>
        void Register(Type serviceType, Factory factory);

        void RegisterInstance(Type serviceType, object instance, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed);

        void Unregister(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition);

        bool IsRegistered(Type serviceType, Func<Factory, bool> condition = null);

        /// <summary>Throws when the type is not registered.</summary>
        object Resolve(Type serviceType);

        IEnumerable<object> ResolveMany(Type serviceType);
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainer container) => (T)container.Resolve(typeof(T));

        public static IEnumerable<T> ResolveMany<T>(this IContainer container) => container.ResolveMany(typeof(T)).Cast<T>();

        public static void Register<TService, TImplementation>(this IContainer container, IReuse reuse = null, Made made = null, Setup setup = null)
            where TImplementation : TService =>
            container.Register(typeof(TService), new ReflectionFactory(typeof(TImplementation), reuse, made, setup));

        public static void Unregister<TService>(this IContainer container, object serviceKey = null,
            FactoryType factoryType = FactoryType.Service, Func<Factory, bool> condition = null) =>
            container.Unregister(typeof(TService), serviceKey, factoryType, condition);
    }

    /// <summary>
    /// The root container owns the registrations and the singletons; CreateScope gives a container that shares
    /// them and owns its scoped instances and the disposable transients it created, disposed with the scope.
    /// </summary>
    public sealed class Container : IContainer, IServiceScope, IServiceScopeFactory, ISupportRequiredService,
        IKeyedServiceProvider, IServiceProviderIsKeyedService, IAsyncDisposable
    {
        private readonly Container _root;
        private readonly Dictionary<(Type, object), List<Factory>> _factories;
        private readonly Dictionary<(Factory, Type), object> _instances = new Dictionary<(Factory, Type), object>();
        private readonly List<object> _disposables = new List<object>();

        public Container()
        {
            _root = this;
            _factories = new Dictionary<(Type, object), List<Factory>>();
        }

        private Container(Container root)
        {
            _root = root;
            _factories = root._factories;
        }

        private object Sync => _factories;

        public void Register(Type serviceType, Factory factory) => Register(serviceType, factory, null);

        internal void Register(Type serviceType, Factory factory, object serviceKey)
        {
            lock (Sync)
            {
                if (!_factories.TryGetValue((serviceType, serviceKey), out var list))
                {
                    _factories[(serviceType, serviceKey)] = list = new List<Factory>();
                }
                list.Add(factory);
            }
        }

        public void RegisterInstance(Type serviceType, object instance, IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed)
        {
            lock (Sync)
            {
                if (ifAlreadyRegistered == IfAlreadyRegistered.Replace)
                {
                    Unregister(serviceType, null, FactoryType.Service, null);
                }
                Register(serviceType, new InstanceFactory(instance), null);
            }
        }

        public void Unregister(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition)
        {
            lock (Sync)
            {
                if (_factories.TryGetValue((serviceType, serviceKey), out var list))
                {
                    list.RemoveAll(f => f.FactoryType == factoryType && (condition == null || condition(f)));
                }
            }
        }

        public bool IsRegistered(Type serviceType, Func<Factory, bool> condition = null) =>
            Factories(serviceType, null, FactoryType.Service).Any(f => condition == null || condition(f));

        public object Resolve(Type serviceType) => Resolve(serviceType, null, true);

        public IEnumerable<object> ResolveMany(Type serviceType) => ResolveAll(serviceType, null);

        public object GetService(Type serviceType) => Resolve(serviceType, null, false);

        public object GetRequiredService(Type serviceType) => Resolve(serviceType, null, true);

        public object GetKeyedService(Type serviceType, object serviceKey) => Resolve(serviceType, serviceKey, false);

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) => Resolve(serviceType, serviceKey, true);

        public bool IsService(Type serviceType) => IsKeyedService(serviceType, null);

        public bool IsKeyedService(Type serviceType, object serviceKey) =>
            (serviceKey == null && IsBuiltIn(serviceType)) || IsEnumerable(serviceType) ||
            Factories(serviceType, serviceKey, FactoryType.Service).Count > 0;

        public IServiceProvider ServiceProvider => this;

        public IServiceScope CreateScope() => new Container(_root);

        /// <summary>Disposes, in reverse order of creation, what this container or scope owns.</summary>
        public void Dispose()
        {
            // This only disposes and forgets what is owned, and resolving afterwards still works
            // here. DryIoc throws when a disposed container is asked to resolve.
            List<object> owned;
            lock (Sync)
            {
                owned = new List<object>(_disposables);
                _disposables.Clear();
                _instances.Clear();
            }
            owned.Reverse();
            foreach (var item in owned)
            {
                if (item is IDisposable disposable)
                {
                    disposable.Dispose();
                }
                else
                {
                    ((IAsyncDisposable)item).DisposeAsync().AsTask().GetAwaiter().GetResult();
                }
            }
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return default;
        }

        private static bool IsBuiltIn(Type type) =>
            type == typeof(IServiceProvider) || type == typeof(IContainer) || type == typeof(IServiceScopeFactory) ||
            type == typeof(IServiceProviderIsService) || type == typeof(IServiceProviderIsKeyedService) ||
            type == typeof(ISupportRequiredService) || type == typeof(IKeyedServiceProvider);

        private static bool IsEnumerable(Type type) =>
            type.IsConstructedGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>);

        /// <summary>Open generic registrations come first, so a single resolve prefers an exact registration.</summary>
        private List<Factory> Factories(Type serviceType, object serviceKey, FactoryType factoryType)
        {
            var result = new List<Factory>();
            lock (Sync)
            {
                if (serviceType.IsConstructedGenericType &&
                    _factories.TryGetValue((serviceType.GetGenericTypeDefinition(), serviceKey), out var open))
                {
                    result.AddRange(open.Where(f => f.FactoryType == factoryType && f.ImplementationFor(serviceType) != null));
                }
                if (_factories.TryGetValue((serviceType, serviceKey), out var exact))
                {
                    result.AddRange(exact.Where(f => f.FactoryType == factoryType));
                }
            }
            return result;
        }

        private object Resolve(Type serviceType, object serviceKey, bool required)
        {
            if (serviceKey == null && IsBuiltIn(serviceType))
            {
                return this;
            }
            var factories = Factories(serviceType, serviceKey, FactoryType.Service);
            if (factories.Count > 0)
            {
                // With several registrations the last one wins here. DryIoc under its default
                // rules throws when it finds more than one default registration for a single
                // resolve.
                return Get(factories[factories.Count - 1], serviceType, serviceKey);
            }
            if (IsEnumerable(serviceType))
            {
                var itemType = serviceType.GetGenericArguments()[0];
                var items = ResolveAll(itemType, serviceKey);
                var array = Array.CreateInstance(itemType, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (required)
            {
                throw new InvalidOperationException($"Unable to resolve {serviceType}{(serviceKey == null ? "" : $" (key {serviceKey})")}: it is not registered.");
            }
            return null;
        }

        private List<object> ResolveAll(Type serviceType, object serviceKey) =>
            Factories(serviceType, serviceKey, FactoryType.Service).Select(f => Get(f, serviceType, serviceKey)).ToList();

        private object Get(Factory factory, Type serviceType, object serviceKey)
        {
            var instance = Reused(factory, serviceType, null);
            foreach (var decorator in Factories(serviceType, serviceKey, FactoryType.Decorator))
            {
                instance = Reused(decorator, serviceType, instance);
            }
            return instance;
        }

        /// <summary>Singletons live in the root; scoped instances in this scope; transients are new each time.</summary>
        private object Reused(Factory factory, Type serviceType, object decorated)
        {
            if (factory.Reuse == Reuse.Transient)
            {
                // Disposable transients are tracked and disposed with this container or scope.
                // DryIoc by default throws when a disposable transient is registered, unless its
                // rules allow or track such transients.
                return Track(factory.Create(this, serviceType, decorated));
            }
            var owner = factory.Reuse == Reuse.Singleton ? _root : this;
            // Keyed by factory and implementation, so one factory registered under several interfaces gives one instance.
            var cacheKey = (factory, factory.ImplementationFor(serviceType) ?? serviceType);
            lock (Sync)
            {
                if (!owner._instances.TryGetValue(cacheKey, out var instance))
                {
                    instance = factory.Create(owner, serviceType, decorated);
                    owner._instances[cacheKey] = instance;
                    if (!(factory is InstanceFactory))
                    {
                        owner.Track(instance);
                    }
                }
                return instance;
            }
        }

        private object Track(object instance)
        {
            if (instance is IDisposable || instance is IAsyncDisposable)
            {
                lock (Sync)
                {
                    _disposables.Add(instance);
                }
            }
            return instance;
        }

        /// <summary>The public constructor with the most parameters that can all be resolved or have a default value.</summary>
        internal ConstructorInfo PickConstructor(Type type, Type decoratedType) =>
            type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p =>
                    p.HasDefaultValue || p.ParameterType == decoratedType || IsKeyedService(p.ParameterType, KeyOf(p))))
            ?? throw new InvalidOperationException($"No public constructor of {type} has parameters that can all be resolved.");

        internal object Argument(ParameterInfo parameter, Type decoratedType, object decorated)
        {
            if (decoratedType != null && parameter.ParameterType == decoratedType)
            {
                return decorated;
            }
            return Resolve(parameter.ParameterType, KeyOf(parameter), !parameter.HasDefaultValue)
                   ?? (parameter.HasDefaultValue ? parameter.DefaultValue : null);
        }

        private static object KeyOf(ParameterInfo parameter) => parameter.GetCustomAttribute<FromKeyedServicesAttribute>()?.Key;
    }
}
