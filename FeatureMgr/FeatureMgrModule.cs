using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using FeatureMgr.Interfaces;
using FeatureMgr.Models;
using FeatureMgr.Views;

namespace FeatureMgr
{
    public partial class FeatureMgrModule: IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Created before any other module loads, so it hears the settings types and saves they publish.
            IProfileManager profileManager = containerProvider.Resolve<IProfileManager>();

            // The infrastructure module is loaded before the first navigation so the base settings
            // type it publishes is known to the profile reader before any saved profile is read.
            containerProvider.Resolve<IModuleManager>().LoadModule("InfrastructureModule");

            // If we want to populate an initial view into a region, we need to call IRegionManager.RequestNavigate when the module is being initialized.
            containerProvider.Resolve<IRegionManager>().Regions["MainContentRegion"].RequestNavigate("ProfilesView");

            // The profiles view has loaded the feature modules, so their settings types are known now.
            profileManager.LoadSavedProfiles();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IWmiClient, WmiClient>();
            containerRegistry.RegisterSingleton<IFeatureManager, FeatureManager>();
            containerRegistry.RegisterSingleton<IUserSettingsManager, UserSettingsManager>();
            containerRegistry.RegisterSingleton<IProfileManager, ProfileManager>();
            containerRegistry.RegisterForNavigation<ProfilesView>();
            containerRegistry.RegisterForNavigation<DetailView>();
        }
    }
}
