/*
 * Detail view model for the update screen: it loads the available updates and records the check
 * time when constructed, then lets commands refresh, skip or download them. Each action replaces
 * the Updates list and raises change notifications again for both the plain and the derived
 * properties it touches, because the derived string properties have no setters. Every client call
 * blocks on Result, so the work finishes before the command handler returns.
 */
using Infrastructure.Enums;
using Infrastructure.Events;
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UpdateMgr.Data;
using UpdateMgr.Interfaces;
using UpdateMgr.Models;

namespace UpdateMgr.ViewModels
{
    public class UpdateMgrViewModel : BaseDetailViewModel
    { 
        private const IconType ICON_TYPE = IconType.UpdateManager;

        private const string MAIN_CONTENT_REGION = "MainContentRegion";
        private const string PROFILES_VIEW = "ProfilesView";

        private readonly IRegionManager _regionMgr;
        private readonly IEventAggregator _events;
        private readonly IUpdateManagerClient _client;
        private List<Update> _updates;
        private UpdateSettings _settings;
        private DateTime _lastUpdateCheck;
        private DateTime _latestUpdatedDate;

        private DelegateCommand _returnToMainView;
        private readonly DelegateCommand _checkUpdates;

        public List<Update> Updates { get { return _updates; } set { SetProperty(ref _updates, value); } }

        public UpdateSettings Settings { get { return _settings; } set { SetProperty(ref _settings, value); } }

        public DateTime LastUpdateCheck { get { return _lastUpdateCheck; } set { SetProperty(ref _lastUpdateCheck, value); } }

        /// <summary>
        /// ToLongDateString shows the date only, in the current culture's long format.
        /// </summary>
        public string LastUpdateCheckString { get { return "Last Check for Updates: " + LastUpdateCheck.ToLongDateString(); } }

        public DateTime LatestUpdatedDate { get { return _latestUpdatedDate; } set { SetProperty(ref _latestUpdatedDate, value); } }

        /// <summary>
        /// Shows only the time part of LatestUpdatedDate.
        /// </summary>
        public string LatestUpdatedDateString { get { return LatestUpdatedDate.ToLongTimeString(); } }

        public DelegateCommand ReturnToMainView { get { return _returnToMainView; } set { SetProperty(ref _returnToMainView, value); } }

        public DelegateCommand CheckUpdates { get; set; }

        public ICommand CheckForUpdatesButtonClick { get; private set; }

        public ICommand SkipUpdateButtonClick { get; private set; }

        public ICommand DownloadUpdatesButtonClick { get; private set; }

        public UpdateMgrViewModel(IRegionManager regionMgr, IEventAggregator events, IUpdateManagerClient client, ICustomResourceManager resourceManager) : base(resourceManager, ICON_TYPE)
        {
            _regionMgr = regionMgr;
            _events = events;
            _client = client;
            _returnToMainView = new DelegateCommand(NavBack);
            // The fields are set directly here, so no change notifications are raised during
            // construction.
            _updates = _client.CheckForUpdates().Result;
            _lastUpdateCheck = DateTime.Now;

            CheckForUpdatesButtonClick = new DelegateCommand(CheckForUpdates);
            SkipUpdateButtonClick = new DelegateCommand<Update>(SkipUpdate);
            DownloadUpdatesButtonClick = new DelegateCommand(DownloadUpdates);
        }

        private void NavBack()
        {
            // Going back moves the main region to ProfilesView and leaves the detail region as it
            // is.
            _regionMgr.Regions[MAIN_CONTENT_REGION].RequestNavigate(PROFILES_VIEW);
        }

        public void CheckForUpdates()
        {
            Updates = _client.CheckForUpdates().Result;
            LastUpdateCheck = DateTime.Now;
            // Raised again after SetProperty, which notifies only on a change of value;
            // LastUpdateCheckString has no setter, so it needs its own call.
            RaisePropertyChanged("Updates");
            RaisePropertyChanged("LastUpdateCheck");
            RaisePropertyChanged("LastUpdateCheckString");
        }

        private DateTime GetLatestUpdatedDate()
        {
            // Sorts by newest InstalledDateTime first; an empty list gives default(DateTime).
            // Right after a check every item carries the default stamp, so the result is
            // DateTime.MinValue.
            return Updates
                .OrderByDescending(x => x.InstalledDateTime)
                .Select(x => x.InstalledDateTime).FirstOrDefault();
        }

        public void SetLatestUpdatedDate()
        {
            LatestUpdatedDate = GetLatestUpdatedDate();
            RaisePropertyChanged("LatestUpdatedDate");
            RaisePropertyChanged("LatestUpdatedDateString");
        }

        /// <summary>
        /// Removes by reference, since Update overloads no equality; every occurrence of data is
        /// removed, and a null or absent item leaves the contents as they were.
        /// </summary>
        public void SkipUpdate(Update data)
        {
            // A new list without the item: a list the screen already shows is not read again.
            Updates = Updates.Where(x => x != data).ToList();
            // Recomputed after removal, because the skipped item may have held the newest stamp.
            SetLatestUpdatedDate();
            RaisePropertyChanged("Updates");
        }

        public void DownloadUpdates()
        {
            // The client marks each current item "Downloading - 50%" in place and returns a new
            // list of the same objects, which then replaces Updates.
            Updates = _client.DownloadUpdates(Updates).Result;
            SetLatestUpdatedDate();
            RaisePropertyChanged("Updates");
        }
    }
}
