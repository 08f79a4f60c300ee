// Stand-in for Prism.Ioc with Prism.Unity's container extension: registration and resolution go
// through the Unity container, which stays usable after start-up.
using System;
using System.Linq;
using Prism.Mvvm;
using Unity;
using Unity.Lifetime;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);

        void RegisterSingleton(Type from, Type to);

        void Register(Type from, Type to, string name);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
        /// <summary>The type registered under a name (a navigation target), or null.</summary>
        Type GetRegistrationType(string name);
    }

    public static class ContainerRegistryExtensions
    {
        public static void RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static void RegisterInstance<T>(this IContainerRegistry registry, T instance)
        {
            registry.RegisterInstance(typeof(T), instance);
        }

        /// <summary>Makes the view a navigation target under the name (its type name by default).</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        {
            registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }

        /// <summary>As above, and pairs the view with a view model whose name does not follow the convention.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            registry.RegisterForNavigation<TView>(name);
        }

        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }

    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public void RegisterInstance(Type type, object instance) => _container.RegisterInstance(type, instance);

        public void RegisterSingleton(Type from, Type to) => _container.RegisterType(from, to, new ContainerControlledLifetimeManager());

        public void Register(Type from, Type to, string name) => _container.RegisterType(from, to, name);

        public object Resolve(Type type) => _container.Resolve(type);

        public Type GetRegistrationType(string name)
        {
            return _container.Registrations.FirstOrDefault(r => r.RegisteredType == typeof(object) && r.Name == name)?.MappedToType;
        }
    }
}
