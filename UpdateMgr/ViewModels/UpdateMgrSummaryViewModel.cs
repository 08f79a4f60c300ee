/*
 * Summary card model that shows how many updates were installed in the current month. The
 * constructor blocks on the client's historical list and counts it once. Nothing in this class
 * recomputes the count, so CheckForUpdates replaces Updates but leaves NumOfUpdatesThisMonth
 * unchanged.
 */
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Infrastructure.ViewModels;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using UpdateMgr.Data;
using UpdateMgr.Interfaces;
using UpdateMgr.Models;

namespace UpdateMgr.ViewModels
{
    public class UpdateMgrSummaryViewModel : NavBaseSummaryViewModel
    {
        private const string CARD_TITLE_STRING = "UpdateManagerTitleString";
        private const string DETAIL_CARD_NAME = "UpdateMgrCardView";
        private const IconType CARD_ICON_TYPE = IconType.UpdateManager;

        private readonly IRegionManager _regionMgr;
        private readonly IEventAggregator _events;
        private readonly IUpdateManagerClient _client;
        private List<Update> _updates;
        private UpdateSettings _settings;
        private int _numOfUpdatesThisMonth;

        public List<Update> Updates { get { return _updates; } set { SetProperty(ref _updates, value); } }

        public UpdateSettings Settings { get { return _settings; } set { SetProperty(ref _settings, value); } }

        public int NumOfUpdatesThisMonth { get { return _numOfUpdatesThisMonth; } set { SetProperty(ref _numOfUpdatesThisMonth, value); } }

        /// <summary>
        /// Derived text with no setter or notification of its own; a count of 3 gives "3 Updates".
        /// </summary>
        public string NumOfUpdatesThisMonthString { get { return NumOfUpdatesThisMonth.ToString() + " Updates"; } }

        public UpdateMgrSummaryViewModel(IRegionManager regionMgr, IEventAggregator events, IUpdateManagerClient client, ICustomResourceManager resourceManager) : base(regionMgr, resourceManager, CARD_TITLE_STRING, DETAIL_CARD_NAME, CARD_ICON_TYPE)
        {
            _regionMgr = regionMgr;
            _events = events;
            _client = client;
            // Result waits for the task on the constructing thread; with the client shown, the
            // history holds three updates installed now, so the count starts at 3.
            _updates = _client.GetHistoricalListOfUpdates().Result;
            _numOfUpdatesThisMonth = GetUpdatesInMonth();
        }

        public void CheckForUpdates()
        {
            Updates = _client.CheckForUpdates().Result;
            RaisePropertyChanged("Updates");
        }

        public int GetUpdatesInMonth()
        {
            // Year and month must both match now, so an update from the same month of another year
            // is excluded; freshly checked updates keep the default InstalledDateTime and never
            // count.
            return Updates
                .Where(x => x.InstalledDateTime.Year == DateTime.Now.Year)
                .Where(x => x.InstalledDateTime.Month == DateTime.Now.Month)
                .Count();
        }
    }
}
