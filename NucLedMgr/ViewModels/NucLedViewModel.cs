/*
 * A WPF view model that binds the LED view to an ISettingsManager: nearly every property reads or
 * writes the manager's state, and the view model mainly turns changes into property-change
 * notifications. The constructor builds the commands, picks the logo, then on a background task
 * sorts the current LEDs, selects the first and subscribes to the LED and profile events. Those
 * events, together with the On switch, raise notifications for the per-LED properties through
 * RefreshUI or UpdateUiPattern. A profile editor flow runs in steps: opening resets the editor
 * fields, adding copies a base profile under a new name, deleting removes the profiles marked
 * Selected, and closing rewrites every profile file from the in-memory list.
 */
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using NucLedMgr.Interfaces;
using NucLedMgr.Models;
using NucLedMgr.WMI.Models;
using NucLedMgr.WMI.Models.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NucLedMgr.ViewModels
{
    /// <summary>
    /// Properties backed by fields use Prism's SetProperty, which raises PropertyChanged only when
    /// the value actually changes; properties that read through to the settings manager raise their
    /// notifications by hand.
    /// </summary>
    internal class NucLedViewModel : BindableBase
    {
        private readonly IEventAggregator _events;
        private readonly ISettingsManager _settingsMgr;
        private readonly IColorManager _colorMgr;
        /// <summary>
        /// Whether the profile editor window is shown; set by the open and close commands.
        /// </summary>
        private bool _open;
        /// <summary>
        /// Profile whose contents AddProfiles copies; the constructor's background task sets it to
        /// the profile that is current at startup.
        /// </summary>
        private LedProfile _newProfileBase;
        /// <summary>
        /// True while at least one profile in Profiles has Selected set to true; Update recomputes
        /// it and the editor commands reset it to false.
        /// </summary>
        private bool _profilesSelected;
        /// <summary>
        /// Raised while AddProfiles works in the background and cleared on the UI thread when it
        /// finishes.
        /// </summary>
        private bool _smallLoadScreen;
        private string _newProfileName;
        private DelegateCommand<Led> _selectedLedChanged;
        private DelegateCommand _openEditor;
        private DelegateCommand _closeEditor;
        private DelegateCommand _addProfile;
        private DelegateCommand _selectItem;
        private DelegateCommand _updateSelection;
        private DelegateCommand _deleteSelectedProfiles;
        private DelegateCommand _reset;
        private DelegateCommand<LedType?> _LedSelected;
        /// <summary>
        /// Starts true; within this class it changes only through the Initialization setter.
        /// </summary>
        private bool _initialization = true;

        public bool Open
        {
            get
            {
                return _open;
            }

            set
            {
                SetProperty(ref _open, value);
            }
        }

        /// <summary>
        /// Inverse of the manager's Disabled flag; the getter always reflects the manager, so this
        /// property holds no state of its own.
        /// </summary>
        public bool On
        {
            get
            {
                return !_settingsMgr.Disabled;
            }

            set
            {
                // The flag is stored before ApplyPrevious or DisableAll is called.
                _settingsMgr.Disabled = !value;
                if (value)
                {
                    _settingsMgr.ApplyPrevious();
                }
                else
                {
                    _settingsMgr.DisableAll();
                }

                // Every LED property is re-notified because the LED values change when all LEDs
                // are re-applied or disabled.
                RaisePropertyChanged(nameof(On));
                RaisePropertyChanged(nameof(Leds));
                RefreshUI();
            }
        }

        public bool Initialization
        {
            get
            {
                return _initialization;
            }

            set
            {
                SetProperty(ref _initialization, value);
            }
        }

        public LedProfile NewProfileBase
        {
            get
            {
                return _newProfileBase;
            }

            set
            {
                SetProperty(ref _newProfileBase, value);
            }
        }

        /// <summary>
        /// The getter exposes the manager's CurrentSettings collection directly.
        /// </summary>
        public ObservableCollection<Led> Leds
        {
            get
            {
                return _settingsMgr.CurrentSettings;
            }

            set
            {
                // The setter stores the new collection and also rewrites the current profile's
                // Leds list with the same items, so the profile and the displayed collection list
                // the LEDs in the same order.
                _settingsMgr.CurrentSettings = value;
                _settingsMgr.CurrentProfile.Leds.Clear();
                _settingsMgr.CurrentProfile.Leds.AddRange(value);
                RaisePropertyChanged(nameof(Leds));
            }
        }

        /// <summary>
        /// The setter raises no notification; UpdateSelectedLed and RefreshUI raise SelectedLed
        /// themselves after it changes.
        /// </summary>
        public Led SelectedLed
        {
            get
            {
                return _settingsMgr.SelectedSetting;
            }

            set
            {
                _settingsMgr.SelectedSetting = value;
                return;
            }
        }

        public ObservableCollection<LedProfile> Profiles
        {
            get
            {
                return _settingsMgr.Profiles;
            }
        }

        public LedProfile SelectedProfile
        {
            get
            {
                return _settingsMgr.CurrentProfile;
            }

            set
            {
                // Leds is notified as well, so bindings reread the manager's CurrentSettings after
                // the profile switch.
                _settingsMgr.CurrentProfile = value;
                RaisePropertyChanged(nameof(SelectedProfile));
                RaisePropertyChanged(nameof(Leds));
            }
        }

        public bool ProfilesSelected
        {
            get
            {
                return _profilesSelected;
            }

            set
            {
                SetProperty(ref _profilesSelected, value);
            }
        }

        public bool SmallLoadScreen
        {
            get
            {
                return _smallLoadScreen;
            }

            set
            {
                SetProperty(ref _smallLoadScreen, value);
            }
        }

        public NucType NucType
        {
            get
            {
                return _settingsMgr.NucType;
            }
        }

        /// <summary>
        /// Read-through view of the manager's LED for this zone; the setter discards any value
        /// written through a binding, and the same holds for Front1, Front2, Front3, Skull, Eyes
        /// and Hdd below.
        /// </summary>
        public Led PowerButton
        {
            get
            {
                return _settingsMgr.PowerButton;
            }

            set
            {
                return;
            }
        }

        public Led Front1
        {
            get
            {
                return _settingsMgr.Front1;
            }

            set
            {
                return;
            }
        }

        public Led Front2
        {
            get
            {
                return _settingsMgr.Front2;
            }

            set
            {
                return;
            }
        }

        public Led Front3
        {
            get
            {
                return _settingsMgr.Front3;
            }

            set
            {
                return;
            }
        }

        public Led Skull
        {
            get
            {
                return _settingsMgr.Skull;
            }

            set
            {
                return;
            }
        }

        public Led Eyes
        {
            get
            {
                return _settingsMgr.Eyes;
            }

            set
            {
                return;
            }
        }

        public Led Hdd
        {
            get
            {
                return _settingsMgr.Hdd;
            }

            set
            {
                return;
            }
        }

        public string NewProfileName
        {
            get
            {
                return _newProfileName;
            }

            set
            {
                SetProperty(ref _newProfileName, value);
            }
        }

        /// <summary>
        /// Auto-property with no notification of its own; LoadingScreenVisible and RefreshUI raise
        /// LedsAvailable after it is changed.
        /// </summary>
        public bool LedsAvailable { get; set; } = false;
        /// <summary>
        /// Set once in the constructor from the resource manager's logo kind.
        /// </summary>
        public bool ShowIntelLogo { get; private set; }
        public BitmapSource AppLogo { get; private set; }

        public DelegateCommand<Led> SelectedLedChanged
        {
            get
            {
                return _selectedLedChanged;
            }

            set
            {
                SetProperty(ref _selectedLedChanged, value);
            }
        }

        public DelegateCommand OpenEditor
        {
            get
            {
                return _openEditor;
            }

            set
            {
                SetProperty(ref _openEditor, value);
            }
        }

        public DelegateCommand CloseEditor
        {
            get
            {
                return _closeEditor;
            }

            set
            {
                SetProperty(ref _closeEditor, value);
            }
        }

        public DelegateCommand AddProfile
        {
            get
            {
                return _addProfile;
            }

            set
            {
                SetProperty(ref _addProfile, value);
            }
        }

        public DelegateCommand SelectItem
        {
            get
            {
                return _selectItem;
            }

            set
            {
                SetProperty(ref _selectItem, value);
            }
        }

        public DelegateCommand UpdateSelection
        {
            get
            {
                return _updateSelection;
            }

            set
            {
                SetProperty(ref _updateSelection, value);
            }
        }

        public DelegateCommand DeleteSelectedProfiles
        {
            get
            {
                return _deleteSelectedProfiles;
            }

            set
            {
                SetProperty(ref _deleteSelectedProfiles, value);
            }
        }

        public DelegateCommand Reset
        {
            get
            {
                return _reset;
            }

            set
            {
                SetProperty(ref _reset, value);
            }
        }

        public DelegateCommand<LedType?> LedSelected
        {
            get
            {
                return _LedSelected;
            }

            set
            {
                SetProperty(ref _LedSelected, value);
            }
        }

        public ICommand WindowClosing { get; private set; }

        /// <summary>
        /// Commands are created here, and their properties never replace them elsewhere in this
        /// class.
        /// </summary>
        public NucLedViewModel(IEventAggregator events, ISettingsManager settingsMgr, IColorManager colorMgr, ICustomResourceManager resourceManager)
        {
            _events = events;
            _settingsMgr = settingsMgr;
            _colorMgr = colorMgr;
            _openEditor = new DelegateCommand(OpenedProfileEditorWindow);
            _closeEditor = new DelegateCommand(ClosedProfileEditorWindow);
            _open = false;
            _smallLoadScreen = false;

            // With no app logo the Intel logo is shown; a logo is stored only when its kind is
            // Custom, so other kinds leave AppLogo null.
            var pair = resourceManager.AppLogo();
            if (pair.Key == AppLogoType.None)
            {
                ShowIntelLogo = true;
            }
            else
            {
                ShowIntelLogo = false;
                if (pair.Key == AppLogoType.Custom)
                {
                    AppLogo = pair.Value;
                }
            }

            _addProfile = new DelegateCommand(AddProfiles);
            _updateSelection = new DelegateCommand(Update);
            _deleteSelectedProfiles = new DelegateCommand(DeleteProfiles);
            _selectItem = new DelegateCommand(ItemSelected);
            _selectedLedChanged = new DelegateCommand<Led>(UpdateSelectedLed);
            _LedSelected = new DelegateCommand<LedType?>(NewZone);
            // ThreadOption.UIThread makes Prism deliver LedsLoadedEvent on the dispatcher thread,
            // so LoadingScreenVisible can touch bound state directly.
            _events.GetEvent<LedsLoadedEvent>().Subscribe(LoadingScreenVisible, ThreadOption.UIThread);
            _reset = new DelegateCommand(ResetToDefaults);
            // The remaining setup runs off the UI thread; the other four events are subscribed
            // only when this task reaches them, so a Prism event published before that has no
            // subscriber here.
            Task.Run(() =>
            {
                NewProfileBase = SelectedProfile;
                // Assigning through the Leds setter replaces CurrentSettings with a copy ordered
                // by LedType and rewrites the current profile's Leds list in that order.
                Leds = new ObservableCollection<Led>(Leds.OrderBy(Led => Led.LedType));
                // Leds must hold at least one LED here, because First has no element to return
                // otherwise.
                SelectedLed = Leds.First();
                events.GetEvent<AllLedsEnabledEvent>().Subscribe(EnableEvent);
                events.GetEvent<LedColorBehaviorChangeEvent>().Subscribe(UpdateUiPattern);
                events.GetEvent<LedsDisabledEvent>().Subscribe(ToggleOnButton);
                events.GetEvent<ProfileChangedEvent>().Subscribe(ChangeProfile);
                // LedsAvailable becomes true only after the sort, selection and subscriptions are
                // done; RefreshUI then announces it with every LED property.
                LedsAvailable = true;
                RefreshUI();
            });
        }

        /// <summary>
        /// The payload from LedsLoadedEvent sets LedsAvailable directly, so a false payload hides
        /// the LEDs again.
        /// </summary>
        private void LoadingScreenVisible(bool b)
        {
            LedsAvailable = b;
            RaisePropertyChanged(nameof(LedsAvailable));
            RefreshUI();
        }

        /// <summary>
        /// The manager resets its settings; only Leds is re-notified here.
        /// </summary>
        private void ResetToDefaults()
        {
            _settingsMgr.Reset();
            RaisePropertyChanged(nameof(Leds));
        }

        /// <summary>
        /// The per-LED properties, LedsAvailable, SelectedLed and Leds read the manager or an
        /// auto-property without their own notifications, so this raises all of them together.
        /// </summary>
        private void RefreshUI()
        {
            RaisePropertyChanged(nameof(PowerButton));
            RaisePropertyChanged(nameof(Skull));
            RaisePropertyChanged(nameof(Eyes));
            RaisePropertyChanged(nameof(Front1));
            RaisePropertyChanged(nameof(Front2));
            RaisePropertyChanged(nameof(Front3));
            RaisePropertyChanged(nameof(Hdd));
            RaisePropertyChanged(nameof(LedsAvailable));
            RaisePropertyChanged(nameof(SelectedLed));
            RaisePropertyChanged(nameof(Leds));
        }

        /// <summary>
        /// Payload from LedsDisabledEvent goes through the On setter, so besides updating the
        /// switch it also calls ApplyPrevious or DisableAll on the manager.
        /// </summary>
        private void ToggleOnButton(bool on)
        {
            On = on;
        }

        /// <summary>
        /// Only the property for the changed LED's zone is re-notified; a LedType not listed, such
        /// as one with no case here, raises nothing for a zone property.
        /// </summary>
        private void UpdateUiPattern(Led led)
        {
            switch (led.LedType)
            {
                case LedType.PowerButton:
                    RaisePropertyChanged(nameof(PowerButton));
                    break;
                case LedType.Hdd:
                    RaisePropertyChanged(nameof(Hdd));
                    break;
                case LedType.Front1:
                    RaisePropertyChanged(nameof(Front1));
                    break;
                case LedType.Front2:
                    RaisePropertyChanged(nameof(Front2));
                    break;
                case LedType.Front3:
                    RaisePropertyChanged(nameof(Front3));
                    break;
                case LedType.Skull:
                    RaisePropertyChanged(nameof(Skull));
                    break;
                case LedType.Eyes:
                    RaisePropertyChanged(nameof(Eyes));
                    break;
            }

            // The current profile is saved with the same true flag the close handler uses for the
            // current profile; the returned task is not waited on.
            _settingsMgr.SaveProfile(_settingsMgr.CurrentProfile, true);
            RaisePropertyChanged(nameof(SelectedLed));
        }

        /// <summary>
        /// Routed through SelectedProfile so that Leds is re-notified along with the profile.
        /// </summary>
        private void ChangeProfile(LedProfile newProf)
        {
            SelectedProfile = newProf;
        }

        private void OpenedProfileEditorWindow()
        {
            // The selection flag and the name box are cleared before the editor is shown, so a
            // stale name from a previous session is not reused.
            ProfilesSelected = false;
            NewProfileName = "";
            Open = true;
        }

        private void ClosedProfileEditorWindow()
        {
            ProfilesSelected = false;
            NewProfileName = "";
            Open = false;

            // The profile files are rebuilt in the background: the list and the current profile
            // are captured first because Profiles is emptied below; all files are deleted and
            // waited on; the collection is cleared; then each captured profile is saved in turn,
            // with true only for the one that was current. For example, with A, B and C where B is
            // current, A and C are saved with false, B with true, and CurrentProfile is set back
            // to B.
            Task.Run(() =>
            {
                var ListOfProfiles = Profiles.ToList();
                var prof = SelectedProfile;
                _settingsMgr.RemoveAllProfileFiles().Wait();
                // Profiles is bound to the view, and WPF only lets an ObservableCollection bound
                // to the view be changed on the dispatcher thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _settingsMgr.Profiles.Clear();
                });
                foreach (var profile in ListOfProfiles)
                {
                    if (profile == prof)
                    {
                        _settingsMgr.SaveProfile(profile, true).Wait();
                    }
                    else
                    {
                        _settingsMgr.SaveProfile(profile, false).Wait();
                    }
                }

                // Restored after the saves because the current profile is reassigned only once the
                // resaved profiles are back in place.
                _settingsMgr.CurrentProfile = prof;
                RaisePropertyChanged(nameof(SelectedProfile));
                RaisePropertyChanged(nameof(Profiles));
                RefreshUI();
            });
        }

        /// <summary>
        /// A new profile is made from NewProfileBase's JSON under NewProfileName, looked up by that
        /// name, made current and saved with true; the small load screen stays visible until the
        /// LEDs are re-sorted.
        /// </summary>
        private void AddProfiles()
        {
            SmallLoadScreen = true;

            Task.Run(() =>
            {
                _settingsMgr.ProcessJsonFile(NewProfileBase.Name, NewProfileName);
                _settingsMgr.CurrentProfile = _settingsMgr.GetProfileByName(NewProfileName);
                _settingsMgr.SaveProfile(_settingsMgr.CurrentProfile, true);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The new profile's LEDs are re-sorted by LedType through the Leds setter on
                    // the dispatcher, because this replaces the collection bound to the view.
                    Leds = new ObservableCollection<Led>(Leds.OrderBy(Led => Led.LedType));
                    SmallLoadScreen = false;
                });
                RaisePropertyChanged(nameof(SelectedProfile));
            });
        }

        private void ItemSelected()
        {
        }

        /// <summary>
        /// Maps a zone type from the view to the matching LED and selects it; a null argument does
        /// nothing, and Hdd has an empty case, so choosing it leaves the selection unchanged.
        /// </summary>
        private void NewZone(LedType? SelectedLed)
        {
            if (!SelectedLed.HasValue)
            {
                return;
            }

            if (SelectedLed.HasValue)
            {
                switch (SelectedLed)
                {
                    case LedType.Hdd:
                        break;
                    case LedType.PowerButton:
                        if (PowerButton != null)
                        {
                            // IndexOf followed by ElementAt resolves to the element of Leds that
                            // equals the PowerButton LED; the other zones below follow the same
                            // pattern, each guarded by a null check on its property.
                            UpdateSelectedLed(Leds.ElementAt<Led>(Leds.IndexOf(PowerButton)));
                        }
                        break;
                    case LedType.Front1:
                        if (Front1 != null)
                        {
                            UpdateSelectedLed(Leds.ElementAt<Led>(Leds.IndexOf(Front1)));
                        }
                        break;
                    case LedType.Front2:
                        if (Front2 != null)
                        {
                            UpdateSelectedLed(Leds.ElementAt<Led>(Leds.IndexOf(Front2)));
                        }
                        break;
                    case LedType.Front3:
                        if (Front3 != null)
                        {
                            UpdateSelectedLed(Leds.ElementAt<Led>(Leds.IndexOf(Front3)));
                        }
                        break;
                    case LedType.Skull:
                        if (Skull != null)
                        {
                            UpdateSelectedLed(Leds.ElementAt<Led>(Leds.IndexOf(Skull)));
                        }
                        break;
                    case LedType.Eyes:
                        if (Eyes != null)
                        {
                            UpdateSelectedLed(Leds.ElementAt<Led>(Leds.IndexOf(Eyes)));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Payload from AllLedsEnabledEvent goes through the On setter, which applies or disables
        /// the LEDs on the manager.
        /// </summary>
        private void EnableEvent(bool enabled)
        {
            On = enabled;
            RaisePropertyChanged(nameof(On));
        }

        /// <summary>
        /// Raises SelectedLed explicitly because the SelectedLed setter does not.
        /// </summary>
        private void UpdateSelectedLed(Led newSelection)
        {
            SelectedLed = newSelection;
            RaisePropertyChanged(nameof(SelectedLed));
        }

        /// <summary>
        /// Stops at the first profile whose Selected is true; if none is, including when Profiles
        /// is empty, the flag becomes false.
        /// </summary>
        private void Update()
        {
            foreach (var prof in Profiles)
            {
                if (prof.Selected == true)
                {
                    ProfilesSelected = true;
                    return;
                }
            }
            ProfilesSelected = false;
        }

        /// <summary>
        /// In the background, collects the names of the profiles whose Selected is true and passes
        /// the whole list to the manager in one call; with nothing selected the list passed is
        /// empty. SelectedProfile is then re-notified.
        /// </summary>
        private void DeleteProfiles()
        {
            Task.Run(() =>
            {
                var profileNames = new List<string>();
                foreach (var profile in Profiles)
                {
                    if (profile.Selected == true)
                    {
                        profileNames.Add(profile.Name);
                    }
                }
                _settingsMgr.RemoveProfiles(profileNames);
                RaisePropertyChanged(nameof(SelectedProfile));
            });
        }
    }
}
