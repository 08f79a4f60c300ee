// Stand-in for Prism.Unity's PrismApplication: builds the Unity-backed container, lets the
// application register its types and modules, shows the shell, then loads the WhenAvailable modules.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        private UnityContainerExtension _containerExtension;

        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _containerExtension = new UnityContainerExtension();
            ViewModelLocationProvider.SetDefaultViewModelFactory(_containerExtension.Resolve);

            _containerExtension.RegisterInstance<IContainerExtension>(_containerExtension);
            _containerExtension.RegisterInstance<IContainerRegistry>(_containerExtension);
            _containerExtension.RegisterInstance<IContainerProvider>(_containerExtension);
            // Built here, on the UI thread, so UIThread subscriptions post to it.
            _containerExtension.RegisterInstance<IEventAggregator>(new EventAggregator());
            var regionManager = new RegionManager(_containerExtension);
            _containerExtension.RegisterInstance<IRegionManager>(regionManager);
            var moduleCatalog = new ModuleCatalog();
            _containerExtension.RegisterInstance<IModuleCatalog>(moduleCatalog);
            var moduleManager = new ModuleManager(moduleCatalog, _containerExtension);
            _containerExtension.RegisterInstance<IModuleManager>(moduleManager);

            RegisterTypes(_containerExtension);
            ConfigureModuleCatalog(moduleCatalog);

            // Here the shell is shown before the WhenAvailable modules load; Prism initializes
            // modules first and shows MainWindow afterwards, from an overridable OnInitialized
            // that this stub lacks.
            Window shell = CreateShell();
            if (shell != null)
            {
                MainWindow = shell;
                shell.Show();
            }
            moduleManager.Run();
        }

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }
    }
}
