/*
 * Sets up the Prism application: one named mutex keeps a second copy from starting, then the
 * container registers the shared services, resolves them, and builds the main window as the shell.
 * Prism calls RegisterTypes before CreateShell, so both singletons can already be resolved when
 * the shell is built. The module catalog loads one feature module at start-up. Every other module
 * is only listed by name and type, and is loaded when something asks for it by that name.
 */
using Infrastructure.Interfaces;

using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;

using System.Windows;

namespace NucSoftwareStudio
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Kept in a field so the named mutex stays referenced, and so stays owned, for as long as
        /// this instance runs. A later instance then finds the name already taken.
        /// </summary>
        private System.Threading.Mutex _appMutex;

        protected override Window CreateShell()
        {
            bool isFirstAppInstance;
            // The out flag is true only when this call created the mutex. If another process
            // already holds the name "NucSoftwareStudio", the flag is false and this instance is a
            // duplicate.
            _appMutex = new System.Threading.Mutex(true, "NucSoftwareStudio", out isFirstAppInstance);
            if (!isFirstAppInstance)
            {
                MessageBox.Show("This application is already running.");
                Application.Current.Shutdown();
                // Shutdown only takes effect once start-up has returned, so this instance ends
                // here, before it builds its shell and loads its modules.
                System.Environment.Exit(0);
            }

            // Force this here to initialize the resource manager
            Container.Resolve<ICustomResourceManager>();

            // The window is resolved through the container rather than created directly, so Prism
            // builds it. The returned window becomes the application shell.
            return Container.Resolve<Views.MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as singletons, so every resolution gets the same instance, including the
            // one created early in CreateShell.
            containerRegistry.RegisterSingleton<ICustomResourceManager, Models.CustomResourceManager>();
            containerRegistry.RegisterSingleton<Prism.Logging.ILoggerFacade, Infrastructure.Models.SeltezaDebugLogger>();
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            // WhenAvailable loads this module as soon as the catalog is initialised, with no
            // request needed.
            moduleCatalog.AddModule<FeatureMgr.FeatureMgrModule>(InitializationMode.WhenAvailable);

            var mobileLedMgrModule = typeof(MobileLedMgr.MobileLedMgrModule);
            // Only the name and the assembly-qualified type string are recorded. OnDemand means
            // the module is not loaded until a load request names it, and that name is the type's
            // short Name.
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = mobileLedMgrModule.Name,
                ModuleType = mobileLedMgrModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.OnDemand
            });

            var peripheralSettingsMgrModule = typeof(PeripheralSettingsMgr.PeripheralSettingsMgrModule);
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = peripheralSettingsMgrModule.Name,
                ModuleType = peripheralSettingsMgrModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.OnDemand
            });

            var systemPerformanceMgrModule = typeof(SystemPerformanceMgr.SystemPerformanceMgrModule);
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = systemPerformanceMgrModule.Name,
                ModuleType = systemPerformanceMgrModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.OnDemand
            });

            var updateMgrModule = typeof(UpdateMgr.UpdateMgrModule);
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = updateMgrModule.Name,
                ModuleType = updateMgrModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.OnDemand
            });

            var nucLedMgrModule = typeof(NucLedMgr.NucLedMgrModule);
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = nucLedMgrModule.Name,
                ModuleType = nucLedMgrModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.OnDemand
            });

            // The Infrastructure module is also listed on demand, so its initialisation runs only
            // when it is requested by name.
            var infrastructureModule = typeof(Infrastructure.InfrastructureModule);
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = infrastructureModule.Name,
                ModuleType = infrastructureModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.OnDemand
            });
        }
    }
}
