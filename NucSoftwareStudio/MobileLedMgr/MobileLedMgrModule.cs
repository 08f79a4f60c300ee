using Prism.Ioc;
using Prism.Modularity;

namespace MobileLedMgr
{
    /// <summary>
    /// Module of the keyboard LED and key features. FeatureManager removes those features as not
    /// yet supported, so this module registers and places nothing.
    /// </summary>
    public class MobileLedMgrModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
