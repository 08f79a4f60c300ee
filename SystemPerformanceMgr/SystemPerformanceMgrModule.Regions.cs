namespace SystemPerformanceMgr
{
    using System.Collections.Generic;
    using Infrastructure.Models;
    using SystemPerformanceMgr.Views;

    public partial class SystemPerformanceMgrModule
    {
        #region Methods

        /// <summary>
        /// Places a view for each feature this module serves into the content region named after
        /// its priority level and index: the system monitor's button at priority 0 and its summary
        /// card otherwise, the performance summary card for the power and fan modes.
        /// </summary>
        private void LoadRegions(List<Feature> features)
        {
            foreach (Feature feature in features)
            {
                string regionName = NavigationConstants.CONTENT_REGION + feature.PriorityLevel + feature.Index;
                switch (feature.Type)
                {
                    case FeatureType.SystemMonitor:
                        if (feature.PriorityLevel == 0)
                        {
                            _regionMgr.RegisterViewWithRegion(regionName, typeof(SystemMonitorButtonView));
                        }
                        else
                        {
                            _regionMgr.RegisterViewWithRegion(regionName, typeof(SystemMonitorSummaryView));
                        }
                        break;
                    case FeatureType.CpuPowerMode:
                    case FeatureType.dGpuPowerMode:
                    case FeatureType.FanPowerMode:
                        _regionMgr.RegisterViewWithRegion(regionName, typeof(PerformanceSummaryView));
                        break;
                }
            }
        }

        #endregion Methods
    }
}
