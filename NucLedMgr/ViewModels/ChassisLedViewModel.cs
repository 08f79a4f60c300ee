/*
 * Presents the chassis LED state held by an IPatternManager to a view. On, SelectedZone and
 * ArduinoZones read and write straight through to the manager, while five named zone properties
 * are looked up once from ArduinoZones in the constructor. The manager-backed setters raise no
 * change notification, so the view is refreshed by handlers subscribed on the event aggregator:
 * RefreshUiEvent re-announces the shared state and ZoneColorPatternChangeEvent re-announces one
 * named zone. The commands send zone selection through UpdateSelectedZone and pass reset and
 * refresh to the manager.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Infrastructure.Interfaces;
using NucLedMgr.Arduino.Interfaces;
using NucLedMgr.Arduino.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace NucLedMgr.ViewModels
{
    public class ChassisLedViewModel : BindableBase
    {
        private readonly IEventAggregator _events;
        private readonly IPatternManager _patternMgr;

        //lighting controls
        public bool On
        {
            get
            {
                return _patternMgr.On;
            }
            set
            {
                // Setting On raises no PropertyChanged here, so the view sees the new value only
                // when RefreshUi runs.
                _patternMgr.On = value;
            }
        }

        private string _selectedProfile;
        public string SelectedProfile
        {
            get { return _selectedProfile; }
            set { SetProperty(ref _selectedProfile, value, "SelectedProfile"); }
        }

        private ObservableCollection<string> _profiles;
        public ObservableCollection<string> Profiles
        {
            get { return _profiles; }
            set { SetProperty(ref _profiles, value, "Profiles"); }
        }

        //Zone update
        public ArduinoLedData SelectedZone
        {
            get
            {
                return _patternMgr.SelectedZone;
            }
            set
            {
                _patternMgr.SelectedZone = value;
            }
        }

        public ObservableCollection<ArduinoLedData> ArduinoZones
        {
            get
            {
                return _patternMgr.ArduinoZones;
            }
        }

        /// <summary>
        /// These keep the zone objects found at construction. A zone missing from ArduinoZones
        /// leaves its property null, and later changes to ArduinoZones do not re-point them.
        /// </summary>
        public ArduinoLedData PowerButton { get; set; }
        public ArduinoLedData FrontPanel { get; set; }
        public ArduinoLedData FrontConnectors { get; set; }
        public ArduinoLedData LeftSide { get; set; }
        public ArduinoLedData RightSide { get; set; }

        private DelegateCommand<ArduinoLedData> _selectedZoneChanged;
        public DelegateCommand<ArduinoLedData> SelectedZoneChanged
        {
            get { return _selectedZoneChanged; }
            set { SetProperty(ref _selectedZoneChanged, value, "SelectedZoneChanged"); }
        }

        private DelegateCommand _reset;
        public DelegateCommand Reset
        {
            get { return _reset; }
            set { SetProperty(ref _reset, value, "Reset"); }
        }

        private DelegateCommand _refresh;
        public DelegateCommand Refresh
        {
            get { return _refresh; }
            set { SetProperty(ref _refresh, value, "Refresh"); }
        }

        private DelegateCommand<MonsterCoveZone?> _zoneSelected;
        public DelegateCommand<MonsterCoveZone?> ZoneSelected
        {
            get { return _zoneSelected; }
            set { SetProperty(ref _zoneSelected, value, "ZoneSelected"); }
        }

        public ChassisLedViewModel(IEventAggregator events,
            IPatternManager patternMgr,
            IColorManager colorMgr)
        {
            _events = events;
            _events.GetEvent<RefreshUiEvent>().Subscribe(RefreshUi);
            _events.GetEvent<ZoneColorPatternChangeEvent>().Subscribe(UpdateUiPattern);

            // _patternMgr must be assigned before the lookups below, because ArduinoZones reads
            // through it.
            _patternMgr = patternMgr;
            _selectedZoneChanged = new DelegateCommand<ArduinoLedData>(UpdateSelectedZone);
            _zoneSelected = new DelegateCommand<MonsterCoveZone?>(NewZone);
            // Reset and Refresh are bound directly to the manager's methods, with no view-model
            // step in between.
            _reset = new DelegateCommand(_patternMgr.Reset);
            _refresh = new DelegateCommand(_patternMgr.Refresh);

            // PowerButton takes the zone whose Index is MonsterCoveZone.Error. FirstOrDefault
            // returns null when no zone has the requested index.
            PowerButton = ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.Error);
            FrontPanel = ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.Skull);
            FrontConnectors = ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.BottomFront);
            LeftSide = ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.BottomLeft);
            RightSide = ArduinoZones.FirstOrDefault(x => x.Index == MonsterCoveZone.BottomRight);

        }

        #region Update UI

        /// <summary>
        /// The Enabled argument is not read. Each call re-raises the listed properties so that
        /// bindings re-read them from the manager and the zone objects.
        /// </summary>
        void RefreshUi(bool Enabled)
        {
            RaisePropertyChanged("On");
            RaisePropertyChanged("ArduinoZones");
            RaisePropertyChanged("FrontPanel");
            RaisePropertyChanged("FrontConnectors");
            RaisePropertyChanged("LeftSide");
            RaisePropertyChanged("RightSide");
        }

        void UpdateUiPattern(MonsterCoveZone Zone)
        {
            // Only the four zones with a named property here raise a notification. Any other zone
            // value, such as Error, falls through and changes nothing.
            switch (Zone)
            {
                case MonsterCoveZone.Skull:
                    RaisePropertyChanged("FrontPanel");
                    break;
                case MonsterCoveZone.BottomRight:
                    RaisePropertyChanged("RightSide");
                    break;
                case MonsterCoveZone.BottomLeft:
                    RaisePropertyChanged("LeftSide");
                    break;
                case MonsterCoveZone.BottomFront:
                    RaisePropertyChanged("FrontConnectors");
                    break;
            }
        }

        /// <summary>
        /// Selects the zone of ArduinoZones whose Index is the given zone, whatever its position in
        /// the list; a null argument or a zone not in the list selects nothing.
        /// </summary>
        void NewZone(MonsterCoveZone? SelectedZone)
        {
            ArduinoLedData zone = ArduinoZones.FirstOrDefault(x => x.Index == SelectedZone);
            if (zone != null)
                UpdateSelectedZone(zone);
        }

        void UpdateSelectedZone(ArduinoLedData newSelection)
        {
            SelectedZone = newSelection;
            // The manager-backed setter raises no notification, so it is raised here after the
            // assignment. Both ZoneSelected (through NewZone) and SelectedZoneChanged end up here.
            RaisePropertyChanged("SelectedZone");
        }

        #endregion
    }
}
