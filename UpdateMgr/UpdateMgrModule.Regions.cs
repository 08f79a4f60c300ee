using Infrastructure.Models;
using System.Collections.Generic;
using UpdateMgr.Views;

namespace UpdateMgr
{
    public partial class UpdateMgrModule
    {
        /// <summary>
        /// Places a view for each Updates feature into the content region named after its priority
        /// level and index: the button at priority 0, the summary card otherwise.
        /// </summary>
        private void LoadRegions(List<Feature> features)
        {
            foreach (Feature feature in features)
            {
                if (feature.Type != FeatureType.Updates)
                {
                    continue;
                }
                string regionName = NavigationConstants.CONTENT_REGION + feature.PriorityLevel + feature.Index;
                if (feature.PriorityLevel == 0)
                {
                    _regionMgr.RegisterViewWithRegion(regionName, typeof(UpdateMgrButtonView));
                }
                else
                {
                    _regionMgr.RegisterViewWithRegion(regionName, typeof(UpdateMgrSummaryView));
                }
            }
        }
    }
}
