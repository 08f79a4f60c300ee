/*
 * Backs the profiles view and starts feature discovery when it is built. The constructor
 * subscribes to the region and unsupported-platform events before calling LoadFeatures. Prism
 * events published on the publisher thread reach subscribers during the Publish call, so the
 * results arrive before the constructor returns. The region names are then kept in three lists:
 * button, primary and secondary.
 */
using System;
using System.Collections.Generic;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Infrastructure.Events;
using FeatureMgr.Events;
using FeatureMgr.Interfaces;

namespace FeatureMgr.ViewModels
{
    public class ProfilesViewModel : BindableBase, INavigationAware
    {
        private readonly IEventAggregator _events;
        private readonly IFeatureManager _featureMgr;

        private bool _supported;
        public bool Supported
        {
            get { return _supported; }
            set { SetProperty(ref _supported, value); }
        }

        private List<string> _primaryContentRegions = new List<string>();
        public List<string> PrimaryContentRegions
        {
            get { return _primaryContentRegions; }
            set { SetProperty(ref _primaryContentRegions, value); }
        }

        private List<string> _secondaryContentRegions = new List<string>();
        public List<string> SecondaryContentRegions
        {
            get { return _secondaryContentRegions; }
            set { SetProperty(ref _secondaryContentRegions, value); }
        }

        private List<string> _buttonContentRegions = new List<string>();
        public List<string> ButtonContentRegions
        {
            get { return _buttonContentRegions; }
            set { SetProperty(ref _buttonContentRegions, value); }
        }

        private int _selectedProfile = -1;
        public int SelectedProfile
        {
            get { return _selectedProfile; }
            set { SetProperty(ref _selectedProfile, value); }
        }        

        public ProfilesViewModel(IEventAggregator events, IFeatureManager featureMgr)
        {
            _events = events;
            _events.GetEvent<ContentRegionsEvent>().Subscribe(LoadRegions);
            _events.GetEvent<UnsupportedPlatformEvent>().Subscribe(() => { Supported = false; });

            // Set after subscribing but before LoadFeatures, so an unsupported platform can still
            // turn it false. Writing the backing field raises no change notification during
            // construction.
            _supported = true;
            _featureMgr = featureMgr;
            _featureMgr.LoadFeatures();
        }

        /// <summary>
        /// Maps tuple key 0 to the button list, 1 to the primary list and 2 to the secondary list.
        /// Other keys are ignored, and a missing key leaves that list as it was.
        /// </summary>
        private void LoadRegions(List<Tuple<int, List<string>>> regions)
        {
            foreach (var region in regions)
            {
                switch (region.Item1)
                {
                    case 0:
                        _buttonContentRegions = region.Item2;
                        break;

                    case 1:
                        _primaryContentRegions = region.Item2;
                        break;

                    case 2:
                        _secondaryContentRegions = region.Item2;
                        break;
                }
            }            
        }
        #region INavigationAware implementation
        /// <summary>
        /// Publishes NavigateToProfilesView on every arrival, including a return from the detail
        /// view.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _events.GetEvent<NavigateToProfilesView>().Publish();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        #endregion
    }
}
