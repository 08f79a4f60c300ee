// Stand-in for Prism.Modularity: a catalog of modules and a manager that loads each module once,
// synchronously, registering its types and then initializing it.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public enum InitializationMode { WhenAvailable, OnDemand }

    public class ModuleInfo
    {
        public string ModuleName { get; set; }

        /// <summary>Assembly-qualified name of the module class.</summary>
        public string ModuleType { get; set; }

        public InitializationMode InitializationMode { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        IModuleCatalog AddModule(ModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> _modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => _modules;

        public IModuleCatalog AddModule(ModuleInfo moduleInfo)
        {
            _modules.Add(moduleInfo);
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog, InitializationMode mode) where T : IModule
        {
            return catalog.AddModule(new ModuleInfo
            {
                ModuleName = typeof(T).Name,
                ModuleType = typeof(T).AssemblyQualifiedName,
                InitializationMode = mode
            });
        }
    }

    public interface IModuleManager
    {
        /// <summary>Loads the named module unless it is loaded already; returns when it is initialized.</summary>
        void LoadModule(string moduleName);
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _catalog;
        private readonly IContainerExtension _container;
        private readonly HashSet<string> _loaded = new HashSet<string>();

        public ModuleManager(IModuleCatalog catalog, IContainerExtension container)
        {
            _catalog = catalog;
            _container = container;
        }

        /// <summary>Loads the modules marked WhenAvailable.</summary>
        public void Run()
        {
            foreach (ModuleInfo info in _catalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable).ToList())
            {
                LoadModule(info.ModuleName);
            }
        }

        public void LoadModule(string moduleName)
        {
            // An unknown name throws InvalidOperationException here, where Prism throws
            // ModuleNotFoundException; duplicate names are not rejected, so the first listed entry
            // wins.
            ModuleInfo info = _catalog.Modules.FirstOrDefault(m => m.ModuleName == moduleName)
                ?? throw new InvalidOperationException("Module '" + moduleName + "' is not in the module catalog.");
            if (!_loaded.Add(moduleName))
            {
                return;
            }
            // The module is resolved and initialized at once, with no dependency ordering and none
            // of the LoadModuleCompleted event that Prism's manager raises.
            var module = (IModule)_container.Resolve(Type.GetType(info.ModuleType, true));
            module.RegisterTypes(_container);
            module.OnInitialized(_container);
        }
    }
}
