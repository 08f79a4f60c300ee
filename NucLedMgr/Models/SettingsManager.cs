/*
 * Keeps the LED settings model that the UI binds to: it builds or loads named LED profiles stored
 * as JSON files in a profiles folder, picks a current profile, and writes each LED's indicator and
 * control items to the hardware through WmiWrapper. The constructor detects the NucType with a WMI
 * query and publishes the serializer's known types. It then either builds a Default profile from
 * the LEDs WMI reports or loads the newest saved file, and finally maps CurrentSettings onto the
 * seven named LED properties. Assigning CurrentProfile binds each LED's interfaces, publishes
 * events, rewrites the hardware and selects the first LED. Reset, DisableAll and ApplyPrevious do
 * their hardware writes on background tasks, marshal color and collection updates to the UI
 * dispatcher and save the current profile at the end; they share the _processingChanges flag, and
 * a call made while it is set returns at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Mvvm;
using Prism.Events;
using NucLedMgr.Interfaces;
using Infrastructure.Models;
using Infrastructure.Interfaces;
using Infrastructure.Events;
using Prism.Logging;
using NucLedMgr.WMI.Models.Events;
using System.ServiceModel;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Newtonsoft.Json.Serialization;
using System.Windows;
using NucLedMgr.Models.Indicators;
using NucLedMgr.WMI.Models;
using System.IO;
using System.Management;
using System.Windows.Media;
using NucLedMgr.Models;

namespace NucLedMgr.Models
{
    /// <summary>
    /// Derives from Prism's BindableBase, so every setter that goes through SetProperty raises
    /// PropertyChanged only when the stored value actually changes.
    /// </summary>
    public class SettingsManager : BindableBase, ISettingsManager
    {
        #region Private Properties

        /// <summary>
        /// Used to publish profile, LED, error and loading events, and to subscribe to
        /// ApplyFeatureSettingsEvent in the constructor.
        /// </summary>
        private readonly IEventAggregator _events;
        /// <summary>
        /// Passed into every Led, both when GetSupportedLeds constructs one and when a loaded
        /// profile's LEDs get SetInterfaces.
        /// </summary>
        private readonly IColorManager _colorMgr;
        /// <summary>
        /// Receives the exceptions caught while building, loading or saving profiles, always logged
        /// as Category.Exception with Priority.High.
        /// </summary>
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// Set only by OpenCpuService, together with _cpuData; both stay null until that method
        /// runs.
        /// </summary>
        ServiceHost _serviceHost;
        CpuService _cpuData;
        /// <summary>
        /// Handed to each Led alongside the event aggregator and color manager, through the Led
        /// constructor or SetInterfaces.
        /// </summary>
        private readonly CpuServiceClient _client;

        /// <summary>
        /// Appended to a profile name to form its file name, so a profile named "Work" is stored as
        /// Work.json in the profiles folder.
        /// </summary>
        private const string JSON_FILE_EXTENSION = ".json";
        /// <summary>
        /// Shared guard for Reset, DisableAll and ApplyPrevious: each returns immediately while it
        /// is true, sets it while working and clears it when its background work ends.
        /// </summary>
        private bool _processingChanges { get; set; }

        #endregion

        #region Public Properties
        /// <summary>
        /// The PowerButton LED from the UI
        /// </summary>
        public Led PowerButton
        {
            get { return _powerbutton; }
            // Assignments from bindings are ignored; the value only changes when PopulateLeds
            // refills the backing field from CurrentSettings, followed by a named
            // RaisePropertyChanged.
            set { }
        }
        /// <summary>
        /// Holds the first LED of type PowerButton in CurrentSettings, or null when that collection
        /// has none.
        /// </summary>
        private Led _powerbutton;

        /// <summary>
        /// Front led1 from the UI
        /// </summary>
        public Led Front1
        {
            get { return _front1; }
            set { }
        }
        /// <summary>
        /// Filled by PopulateLeds; null when CurrentSettings holds no Front1 LED.
        /// </summary>
        private Led _front1;

        /// <summary>
        /// The Front2 led from the UI
        /// </summary>
        public Led Front2
        {
            get { return _front2; }
            set { }
        }
        /// <summary>
        /// Filled by PopulateLeds; null when CurrentSettings holds no Front2 LED.
        /// </summary>
        private Led _front2;

        /// <summary>
        /// The Front3 led from the UI
        /// </summary>
        public Led Front3
        {
            get { return _front3; }
            set { }
        }
        /// <summary>
        /// Filled by PopulateLeds; null when CurrentSettings holds no Front3 LED.
        /// </summary>
        private Led _front3;

        /// <summary>
        /// The Skull Led from the UI
        /// </summary>
        public Led Skull
        {
            get { return _skull; }
            set { }
        }
        /// <summary>
        /// Filled by PopulateLeds; null when CurrentSettings holds no Skull LED.
        /// </summary>
        private Led _skull;

        /// <summary>
        /// The Eyes Led from the UI
        /// </summary>
        public Led Eyes
        {
            get { return _eyes; }
            set { }
        }
        /// <summary>
        /// Filled by PopulateLeds; null when CurrentSettings holds no Eyes LED.
        /// </summary>
        private Led _eyes;

        /// <summary>
        /// The Hdd Led from the UI
        /// </summary>
        public Led Hdd
        {
            get { return _hdd; }
            set { }
        }
        /// <summary>
        /// Filled by PopulateLeds; null when CurrentSettings holds no Hdd LED.
        /// </summary>
        private Led _hdd;

        /// <summary>
        /// The LED whose indicators the UI is editing; selecting one replaces Indicators with that
        /// LED's supported indicators.
        /// </summary>
        public Led SelectedSetting
        {
            get { return _selectedSetting; }
            set
            {
                SetProperty(ref _selectedSetting, value);
                // Precondition: the assigned value must not be null, because its
                // SupportedIndicators is read right after it is stored; a LED whose
                // SupportedIndicators is null keeps the previous Indicators collection.
                if (SelectedSetting.SupportedIndicators != null)
                {
                    // Indicators are sorted by type for display.
                    Indicators = new ObservableCollection<IIndicator>(SelectedSetting.SupportedIndicators.OrderBy(Indicator => Indicator.IndicatorType));
                    // Runs only for a LED that has SupportedIndicators, and only after Indicators
                    // has been rebuilt from them.
                    _selectedSetting.GetIndicatorFromCollection();
                }
            }
        }
        private Led _selectedSetting;

        bool _ledsLoaded;
        /// <summary>
        /// Every assignment publishes LedsLoadedEvent with the new value, even when SetProperty
        /// finds the value unchanged and raises no notification.
        /// </summary>
        public bool LedsLoaded
        {
            get { return _ledsLoaded; }
            set
            {
                SetProperty(ref _ledsLoaded, value);
                _events.GetEvent<LedsLoadedEvent>().Publish(value);
            }
        }

        /// <summary>
        /// Bindable so the UI can follow it; the constructor writes the backing field directly from
        /// GetNucType, and later code sets NucType.Error through this property when a profile holds
        /// no LEDs.
        /// </summary>
        public NucType NucType
        {
            get { return _nucType; }
            set { SetProperty(ref _nucType, value); }
        }
        private NucType _nucType;

        /// <summary>
        /// Assignment stores the collection, then swaps the backing field for a copy ordered by
        /// LedType and refreshes the seven named LED fields, so the getter returns the ordered copy
        /// rather than the instance that was assigned.
        /// </summary>
        public ObservableCollection<Led> CurrentSettings
        {
            get { return _currentSettings; }
            set
            {
                SetProperty(ref _currentSettings, value);
                // The copy holds the same Led objects as the assigned collection; only their order
                // changes, following the LedType enum values.
                _currentSettings = new ObservableCollection<Led>(_currentSettings.OrderBy(Led => Led.LedType));

                // Keeps PowerButton, Front1 and the other named LED fields pointing into the newly
                // assigned collection.
                PopulateLeds();
            }
        }
        private ObservableCollection<Led> _currentSettings;

        /// <summary>
        /// Switching profiles is the main path that pushes a profile to the hardware, through the
        /// SetLeds call below.
        /// </summary>
        public LedProfile CurrentProfile
        {
            get { return _currentProfile; }
            set
            {
                // Assigning the instance that is already current does nothing, so re-selecting it
                // neither republishes events nor rewrites the hardware.
                if (_currentProfile != value)
                {
                    SetProperty(ref _currentProfile, value);
                    // A null assignment falls back to the profile named "Default", or else to
                    // Profiles[0], which requires at least one loaded profile. The fallback is
                    // only stored: the blocks below test value, which is still null, so no event,
                    // hardware write or selection follows.
                    if (value == null)
                    {
                        if (GetProfileByName("Default") != null)
                        {
                            SetProperty(ref _currentProfile, GetProfileByName("Default"));
                        }
                        else
                        {
                            SetProperty(ref _currentProfile, Profiles[0]);
                        }

                    }
                    if (value != null)
                    {
                        // The flag makes each profile instance receive the event aggregator, color
                        // manager and client only the first time it becomes current, not on every
                        // later switch back to it.
                        if (!value.InterfacesSet)
                        {
                            foreach (var objL in value.Leds)
                            {
                                objL.SetInterfaces(_events, _colorMgr, _client);
                            }
                            value.InterfacesSet = true;
                        }
                    }
                    if (value != null)
                    {
                        // Published before CurrentSettings is replaced, so subscribers receive the
                        // new profile while the LED collections still hold the previous profile's
                        // LEDs.
                        _events.GetEvent<ProfileChangedEvent>().Publish(_currentProfile);
                        // A new collection around the profile's own Led objects; the setter orders
                        // it by LedType and refreshes the named fields, and edits made to these
                        // LEDs are edits to the profile.
                        CurrentSettings = new ObservableCollection<Led>(_currentProfile.Leds);
                        // Raised by name because PopulateLeds writes the backing fields directly
                        // instead of using SetProperty.
                        RaisePropertyChanged("PowerButton");
                        RaisePropertyChanged("Hdd");
                        RaisePropertyChanged("Front1");
                        RaisePropertyChanged("Front2");
                        RaisePropertyChanged("Front3");
                        RaisePropertyChanged("Skull");
                        RaisePropertyChanged("Eyes");

                        // Writes every LED's selected indicator and control items to the hardware
                        // and clears Disabled as soon as one LED shows an indicator other than
                        // Disable.
                        SetLeds();

                        // Select the power button by default
                        if (CurrentSettings.Count > 0)
                        {
                            SelectedSetting = CurrentSettings[0];
                        }
                    }
                }
            }
        }
        private LedProfile _currentProfile;

        /// <summary>
        /// Indicates if the LEDs are disabled.
        /// </summary>
        public bool Disabled
        {
            // Starts true; the constructor, GetSupportedLeds, DisableAll and ApplyPrevious write
            // the field directly, so only setter calls such as the one in SetLeds publish an
            // event.
            get { return _disabled; }
            set
            {
                if (_disabled != value)
                {
                    SetProperty(ref _disabled, value);
                    // The event carries the inverse of Disabled, that is true when the LEDs are
                    // enabled.
                    _events.GetEvent<LedsDisabledEvent>().Publish(!value);
                }
            }
        }
        private bool _disabled = true;

        /// <summary>
        /// Snapshot of cloned LEDs taken by DisableAll and restored by ApplyPrevious; while it is
        /// empty ApplyPrevious performs a full Reset instead.
        /// </summary>
        public ObservableCollection<Led> PreviousSettings
        {
            get { return _previousSettings; }
            set
            {
                SetProperty(ref _previousSettings, value);
            }
        }
        private ObservableCollection<Led> _previousSettings;

        /// <summary>
        /// Filled as JSON files are loaded and as SaveProfile meets new names, shrunk by
        /// RemoveProfiles; additions and removals are made on the UI dispatcher.
        /// </summary>
        public ObservableCollection<LedProfile> Profiles { get; }

        /// <summary>
        /// Replaced from the selected LED's SupportedIndicators, ordered by IndicatorType, whenever
        /// such a LED is selected.
        /// </summary>
        public ObservableCollection<IIndicator> Indicators
        {
            get { return _indicators; }
            set { SetProperty(ref _indicators, value); }
        }
        private ObservableCollection<IIndicator> _indicators;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructs the Led settings manager
        /// </summary>
        /// <param name="events">Prism events</param>
        /// <param name="colorMgr">The color manager</param>
        public SettingsManager(IEventAggregator events, IColorManager colorMgr, ILoggerFacade logger)
        {
            // The dependencies are stored before anything else, because the profile loading
            // further down passes them to every Led it creates or binds.
            _events = events;
            _colorMgr = colorMgr;
            _logger = logger;

            Profiles = new ObservableCollection<LedProfile>();
            // Assigned through the setter, so PopulateLeds runs on an empty list and all seven
            // named LEDs start as null.
            CurrentSettings = new ObservableCollection<Led>();
            PreviousSettings = new ObservableCollection<Led>();

            // Find the type of NUC installed on the system
            _nucType = GetNucType();

            // Publish all the types used by our profile deserializer
            foreach (Type objType in types)
            {
                // Each entry of the types list is published once, in list order, through
                // FeatureProfileTypeEvent.
                events.GetEvent<FeatureProfileTypeEvent>().Publish(objType);
            }

            // Make sure the profile folder exists
            Directory.CreateDirectory(_profilesDirectory);

            #region Profile Loading and Processing
            // If the folder is empty, create the first profile based on the existing colors and indicators reported by WMI
            if (IsDirectoryEmpty(_profilesDirectory))
            {
                // Builds and saves a Default profile from the LEDs that WMI reports, which also
                // sets _currentProfile and fills CurrentSettings.
                CreateFirstProfile();
            }
            else // Otherwise, get the LedProfiles and set one as the current profile.
            {
                // Loads the newest file synchronously and the other files on a background task, so
                // Profiles can still be growing after the constructor returns.
                GetSavedProfiles();
                if (_currentProfile == null && Profiles.Count > 0)
                {
                    // Covers a newest file whose stored profile Name differs from its file name:
                    // the lookup by file name finds nothing, and the first loaded profile becomes
                    // current instead.
                    _currentProfile = Profiles[0];
                }
                else if (_currentProfile == null && Profiles.Count <= 0)
                {
                    // With no profile loaded, a first profile is built from the LEDs' current
                    // settings, as for an empty folder.
                    try
                    {
                        CreateFirstProfile();
                    }
                    catch (Exception objException)
                    {
                        _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(objException), Category.Exception, Priority.High);
                    }

                }

                // The backing field is written directly, so the setter's ordering and PopulateLeds
                // do not run here; PopulateLeds is called once at the end of the constructor.
                _currentSettings = new ObservableCollection<Led>(_currentProfile.Leds);

                // Select the power button by default
                if (_currentSettings.Count > 0)
                {
                    // Selecting the first LED also fills Indicators for the UI.
                    SelectedSetting = _currentSettings.First();
                    // Disabled is derived here: it stays true only when every LED's selected
                    // indicator is Disable. For example, three LEDs of which one shows HddActivity
                    // leave _disabled false.
                    _disabled = true;
                    foreach (Led objLed in _currentSettings)
                    {
                        if (objLed.SelectedIndicator.IndicatorType != IndicatorType.Disable)
                        {
                            _disabled = false;
                        }
                    }
                }
                else
                {
                    // A profile with no LEDs is treated as an error: NucType becomes Error and
                    // LedErrorEvent is published with that value.
                    NucType = NucType.Error;
                    _events.GetEvent<LedErrorEvent>().Publish(NucType);
                }

            }

            // Publishes the current profile once for saving, then subscribes ApplySettings so that
            // later ApplyFeatureSettingsEvent messages can switch the current profile by name.
            events.GetEvent<SaveFeatureSettingsEvent>().Publish(CurrentProfile);
            events.GetEvent<ApplyFeatureSettingsEvent>().Subscribe(ApplySettings);

            #endregion

            // Update the UI for each led.
            foreach (var objL in _currentSettings)
            {
                // Each LED in the current settings is announced once, so listeners can show its
                // initial color and behavior.
                _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(objL);
            }

            // Setup the helpers and get the settings for the LEDs
            PopulateLeds();
            // Set after PopulateLeds, so LedsLoadedEvent subscribers already find the named LED
            // properties filled.
            LedsLoaded = true;
            _processingChanges = false;
            // An extra notification by name, on top of the one SetProperty raised when LedsLoaded
            // went from false to true.
            RaisePropertyChanged("LedsLoaded");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Check to see if a directory is empty
        /// </summary>
        /// <param name="path">The path to the directory</param>
        /// <returns>Bool that indicates if the directory is empty or not</returns>
        private bool IsDirectoryEmpty(string path)
        {
            // Files and subfolders both count as entries, so a folder holding only a subfolder is
            // not empty and CreateFirstProfile is skipped.
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// Creates the initial profile fro the directory based on the current settings
        /// </summary>
        private void CreateFirstProfile()
        {
            // Appends a Led to CurrentSettings for each type WMI reports that has a selected
            // indicator.
            GetSupportedLeds();
            // The profile gets its own list, but it holds the same Led objects as CurrentSettings.
            List<Led> LedList = new List<Led>(CurrentSettings);
            // Stored in the backing field, so the CurrentProfile setter's events, hardware writes
            // and interface binding do not run for the first profile.
            _currentProfile = new LedProfile("Default", LedList);
            if (_currentSettings.Count > 0)
            {
                SelectedSetting = _currentSettings.First();
            }
            else
            {
                NucType = NucType.Error;
                _events.GetEvent<LedErrorEvent>().Publish(NucType);
            }
            
            // Writes Default.json on a background task that is not awaited; with
            // setAsCurrentProfile true and both names "Default", CurrentProfile is not reassigned.
            SaveProfile(CurrentProfile, true);
        }

        /// <summary>
        /// Sets the indicators for each led
        /// </summary>
        private void SetLeds()
        {
            // Called from the CurrentProfile setter and from the DisableAll and ApplyPrevious
            // tasks, so it can run off the UI thread; that is why Disabled is changed through the
            // dispatcher below.
            foreach (Led objLED in _currentSettings)
            {
                LedType eLedType = objLED.LedType;
                IndicatorType eIndicatorType = objLED.SelectedIndicator.IndicatorType;

                // Disabled is read on each pass, so only the first LED with an indicator other
                // than Disable triggers the dispatcher call, and the setter publishes
                // LedsDisabledEvent.
                if (Disabled && eIndicatorType != IndicatorType.Disable)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Disabled = false;
                    });
                }

                IIndicator objIndic = objLED.SelectedIndicator;

                // The indicator is written before its control items, and each control item is then
                // written with its own index and value.
                WmiWrapper.SetIndicator(eLedType, eIndicatorType);
                foreach (ControlItem objControlItem in objLED.ControlItems)
                {
                    WmiWrapper.SetControlItem(eLedType, eIndicatorType, objControlItem.Index, objControlItem.Value);
                }
                
                // Reset to the first LED on every pass, which also rebuilds Indicators each time.
                SelectedSetting = _currentSettings.First();
                // Update the UI for each led.
                _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(objLED);
            }
        }

        /// <summary>
        /// Populates the leds from the normal current setting list.
        /// </summary>
        private void PopulateLeds()
        {
            // FirstOrDefault means a LED type absent from CurrentSettings leaves its field null,
            // and with two LEDs of one type the first in the collection is used.
            _powerbutton = CurrentSettings.FirstOrDefault(x => x.LedType == LedType.PowerButton);
            _front1 = CurrentSettings.FirstOrDefault(x => x.LedType == LedType.Front1);
            _front2 = CurrentSettings.FirstOrDefault(x => x.LedType == LedType.Front2);
            _front3 = CurrentSettings.FirstOrDefault(x => x.LedType == LedType.Front3);
            _skull = CurrentSettings.FirstOrDefault(x => x.LedType == LedType.Skull);
            _eyes = CurrentSettings.FirstOrDefault(x => x.LedType == LedType.Eyes);
            _hdd = CurrentSettings.FirstOrDefault(x => x.LedType == LedType.Hdd);
        }

        /// <summary>
        /// Registers Read and Write events with the CPU Data service
        /// </summary>
        private void OpenCpuService()
        {
            // The ServiceHost constructor that takes an object hosts that one CpuService instance
            // for all calls.
            _cpuData = new CpuService(_events, _logger);
            // The endpoint is reachable only through a local named pipe. The full address is the
            // base URI plus "SeltezaCpuService".
            _serviceHost = new ServiceHost(_cpuData, new Uri("net.pipe://localhost/CpuService"));
            // The endpoint uses the named pipe binding, with the relative address placed under the
            // base URI given to the host.
            _serviceHost.AddServiceEndpoint(typeof(ICpuService), new NetNamedPipeBinding(), "SeltezaCpuService");
            // Opening starts listening; the host stays referenced in _serviceHost.
            _serviceHost.Open();
        }

        private void ApplySettings(FeatureSettings settings)
        {
            // Both the Type string and the exact runtime class must match, so settings for another
            // feature, or a subclass of LedProfile, are ignored.
            if (settings.Type == LedProfile.FEATURE_TYPE)
            {
                if (settings.GetType() == typeof(LedProfile))
                {
                    // The saved profile of that name becomes current; an unknown name leaves the
                    // current profile in place.
                    CurrentProfile = GetProfileByName(((LedProfile)settings).Name) ?? CurrentProfile;
                }
            }
        }

        /// <summary>
        /// Saves the selected profile into a json file.
        /// </summary>
        /// <param name="profile">The profile to be applied as the ILedProfile.</param>
        /// <param name="setAsCurrentProfile">Bool that indicates if the profile should be set as
        /// the current profile or not.</param>
        public Task SaveProfile(LedProfile profile, bool setAsCurrentProfile)
        {
            // Returns the task so callers may await the save; the file is named after
            // profile.Name, e.g. "Work" becomes Work.json in the profiles folder.
            return Task.Run(() =>
            {
                try
                {
                    SeltezaJsonSerializer.SerializeWithBinding<LedProfile>(profile, Path.Combine(_profilesDirectory, profile.Name + JSON_FILE_EXTENSION), types);

                }
                catch (Exception ex)
                {
                    // A failed write is logged and the task ends without touching Profiles or
                    // CurrentProfile.
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The name lookup ignores case, so saving a profile whose name matches a
                    // listed one leaves Profiles unchanged, while a new name adds this instance on
                    // the dispatcher.
                    if (!Profiles.Contains(GetProfileByName(profile.Name)))
                    {
                        Profiles.Add(profile);
                        PopulateLeds();
                    }
                });
                // Runs on the pool thread and compares names by exact case, while GetProfileByName
                // ignores case. Saving "default" while "Default" is current finds the names
                // unequal, but the lookup returns the current instance, so the setter does
                // nothing.
                if (setAsCurrentProfile && CurrentProfile != null)
                {
                    if (!profile.Name.Equals(CurrentProfile.Name))
                    {
                        CurrentProfile = GetProfileByName(profile.Name);
                    }
                }
            });
        }
        
        /// <summary>
        /// Figure out what LEDs are supported by the platform.
        /// </summary>
        /// <remarks>
        /// This will be done through WMI and the Led constructor.
        /// </remarks>
        private void GetSupportedLeds()
        {
            // Each LED type reported by WmiWrapper becomes a new Led; one whose SelectedIndicator
            // is null is left out of CurrentSettings.
            foreach (LedType objLedType in WmiWrapper.GetSupportedLeds())
            {
                Led tmpLed = new Led(objLedType, _colorMgr, _events, _client);
                if (tmpLed.SelectedIndicator != null)
                {
                    CurrentSettings.Add(tmpLed);
                    if (tmpLed.SelectedIndicator.IndicatorType != IndicatorType.Disable)
                    {
                        // Written to the field, so no LedsDisabledEvent is published; this method
                        // only moves _disabled from true to false and never back.
                        _disabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the state files and creates profiles from them
        /// </summary>
        private void GetSavedProfiles()
        {
            // Full paths of every file in the profiles folder; the newest is removed from this
            // list below.
            List<string> Profiles = Directory.GetFiles(_profilesDirectory).ToList<string>();
            
            // Get the last saved profile first
            var directory = new DirectoryInfo(_profilesDirectory);
            // Precondition: the folder holds at least one file, because First() is taken from its
            // files ordered by LastWriteTime, newest first.
            string actualFile = _profilesDirectory + directory.GetFiles().OrderByDescending(f => f.LastWriteTime).First();

            // The file name without its .json extension is the name the current profile is looked
            // up by.
            string profileName = Path.GetFileNameWithoutExtension(actualFile);

            ProcessJsonFile(actualFile);
            // Removed so the background pass below does not read the newest file a second time.
            Profiles.Remove(actualFile);

            _currentProfile = GetProfileByName(profileName);
            // A newest file that failed to load leaves _currentProfile null for the constructor's
            // fallbacks.
            if (_currentProfile != null)
            {
                foreach (var objL in _currentProfile.Leds)
                {
                    // The constructor uses this profile without going through the CurrentProfile
                    // setter, so its LEDs are bound to the aggregator, color manager and client
                    // here.
                    objL.SetInterfaces(_events, _colorMgr, _client);
                }
            }
            
            // After the current is done, now deal with everything else.
            Task.Run(() =>
            {
                // The remaining files load on a pool thread that is not awaited; each profile is
                // added to Profiles through the dispatcher inside ProcessJsonFile.
                foreach (string file in Profiles)
                {
                    ProcessJsonFile(file);
                }
            });
        }

        /// <summary>
        /// Processes a profile from the folder where they are saved, as a json file
        /// </summary>
        /// <param name="fileName">The name of the file where it is saved</param>
        /// <param name="newName">New name for the profile; when given, fileName is a profile name inside the profiles folder</param>
        public void ProcessJsonFile(string fileName, string newName = null)
        {
            // Without newName the argument is a full path and the profile takes its file name.
            // With newName it is a bare profile name: ("Old", "New") reads Old.json from the
            // profiles folder and lists the result as "New".
            string profileName = Path.GetFileNameWithoutExtension(fileName);
            if (newName != null)
            {
                fileName = _profilesDirectory + fileName + JSON_FILE_EXTENSION;
                profileName = newName;
            }

            try
            {
                // A profile already listed under that name, ignoring case, is not read again, so
                // duplicates are skipped without a message.
                if (GetProfileByName(profileName) == null)
                {
                    // The same types list used for saving is passed when reading, and a null
                    // result adds nothing.
                    LedProfile temp = SeltezaJsonSerializer.DeserializeWithBinding<LedProfile>(fileName, types, null);
                    if (temp != null)
                    {
                        // The rename and the add both happen on the dispatcher thread, so the
                        // profile enters Profiles with its final name.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (newName != null)
                            {
                                temp.Name = newName;
                            }
                            Profiles.Add(temp);
                        });

                    }
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be read or parsed is logged and skipped, and loading of the
                // other files goes on.
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }

        }

        /// <summary>
        /// Method that gets the profile by the name one the list
        /// </summary>
        /// <param name="Name">The name of the profile</param>
        /// <returns>The LedProfile</returns>
        public LedProfile GetProfileByName(string Name)
        {
            // An empty list returns null; a null Name also yields null, since string.Equals with a
            // null argument is false.
            if (Profiles == null || Profiles.Count == 0) return null;

            // Case-insensitive first match, so "default" finds the profile named "Default".
            return Profiles.FirstOrDefault(f => f.Name.Equals(Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Removes a list of profiles
        /// </summary>
        /// <param name="names">The names of the list of profiles</param>
        public void RemoveProfiles(List<string> names)
        {
            // A name is removed only while more than one profile remains, so this method never
            // removes the last profile. Removing ["A", "B"] from [A, B] deletes A, then finds a
            // count of 1 and keeps B.
            Task removal = Task.Run(() =>
            {
                foreach (string name in names)
                {
                    LedProfile profile = GetProfileByName(name);
                    if (profile != null && Profiles.Count > 1)
                    {
                        // Compared by exact case, while the lookup just above ignores case.
                        if (profile.Name.Equals(CurrentProfile.Name))
                        {
                            // Removing the current profile first switches to "Default", or to the
                            // first other profile when there is no "Default" or it is the one
                            // being removed.
                            LedProfile fallback = GetProfileByName("Default");
                            if (fallback == null || fallback == profile)
                            {
                                // At least one other profile exists here because Count is greater
                                // than 1, so First with this predicate finds one.
                                fallback = Profiles.First(p => p != profile);
                            }
                            // The switch happens before the removal, so the profile being deleted
                            // is no longer current when it leaves Profiles.
                            CurrentProfile = fallback;
                        }
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Profiles.Remove(profile);
                        });
                        // The path is built from the stored profile name, e.g. profile "Work" maps
                        // to Work.json in the profiles folder.
                        File.Delete(_profilesDirectory + profile.Name + JSON_FILE_EXTENSION);
                    }
                }
            });

            // This second task runs after the first. It deletes files by name only while the
            // profile can still be found in the list.
            removal.ContinueWith(t =>
            {
                foreach (string name in names)
                {
                    LedProfile profile = GetProfileByName(name);
                    // Names the first task removed are no longer found, so for those this pass
                    // does nothing.
                    if (profile != null && Profiles.Count > 1)
                    {
                        File.Delete(_profilesDirectory + profile.Name + JSON_FILE_EXTENSION);
                    };
                }
            });
        }

        /// <summary>
        /// Removes all the the profiles
        /// </summary>
        public Task RemoveAllProfileFiles()
        {
            // Deletes every file directly inside the profiles folder, whatever its extension, and
            // leaves subfolders, Profiles and CurrentProfile as they are.
            return Task.Run(() => {
                List<string> Profiles = Directory.GetFiles(_profilesDirectory).ToList<string>();
                foreach (var objF in Profiles)
                {
                    File.Delete(objF);
                }
            });
        }


        /// <summary>
        /// Gets the type of NUC that is present in the system.
        /// </summary>
        /// <returns>A NUC type.</returns>
        private NucType GetNucType()
        {
            // Stays null when the query returns no objects, which maps to NucType.Error below.
            string computerModel = null;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM MS_SystemInformation"))
                {
                    // With several result objects, the model string of the last one is the one
                    // used.
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        computerModel = queryObj["SystemProductName"].ToString();
                        // An empty product name falls back to the BIOSVersion value; a null
                        // property value throws on ToString and is caught below, giving Error.
                        if (string.IsNullOrEmpty(computerModel))
                        {
                            computerModel = queryObj["BIOSVersion"].ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the WMI query makes the platform read as Error.
                return NucType.Error;
            }
     
            
            if (computerModel != null)
            {
                // The substrings are tested in this order and the first match wins: a model
                // containing both "PH" and "PN" maps to Phantom, and one containing "HVK" maps to
                // Hades whatever else it contains.
                if (computerModel.Contains("HVK"))
                {
                    return NucType.Hades;
                }
                else if (computerModel.Contains("PH"))
                {
                    return NucType.Phantom;
                }
                else if (computerModel.Contains("PN"))
                {
                    return NucType.Panther;
                }
                else if (computerModel.Contains("FR"))
                {
                    return NucType.Frost;
                }
                else
                {
                    // Any model matching none of the substrings reads as Error.
                    return NucType.Error;
                }
            }
            else
            {
                return NucType.Error;
            }
        }

        public void Reset()
        {
            // Ignored while Reset, DisableAll or ApplyPrevious holds the shared flag.
            if (_processingChanges) return;
            _processingChanges = true;
            
            // The hardware writes run on a pool thread; the color reads and notifications are
            // marshalled back to the dispatcher below.
            Task.Run(() =>
            {
                // Setup reference that were on the original defaults.
                foreach (Led objL in _currentSettings)
                {
                    // Each LED type receives a fixed indicator and fixed control values written by
                    // index; LED types not listed in the switch are left unchanged.
                    switch (objL.LedType)
                    {
                        case LedType.PowerButton:
                        case LedType.Skull:
                            WmiWrapper.SetIndicator(objL.LedType, IndicatorType.PowerState);
                            // PowerState control items come in groups of six: indexes 0 to 5 for
                            // S0, 6 to 11 for S3, 12 to 17 for ready mode and 18 to 23 for S5.
                            // Only the groups whose Supported flag is true are written.
                            if (objL.S0Supported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 0, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 1, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 2, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 3, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 4, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 5, 255);
                            }
                            if (objL.S3Supported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 6, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 7, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 8, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 9, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 10, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 11, 255);
                            }
                            if (objL.ReadyModeSupported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 12, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 13, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 14, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 15, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 16, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 17, 255);
                            }
                            if(objL.S5Supported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 18, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 19, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 20, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 21, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 22, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 23, 255);
                            }
                            
                            // Every case ends with these three Led calls, made after all hardware
                            // writes for that LED.
                            objL.GetSelectedIndicator();
                            objL.SetGradient();
                            objL.SetBehaviorAndFrequency();
                            break;
                        case LedType.Eyes:
                            WmiWrapper.SetIndicator(objL.LedType, IndicatorType.PowerState);
                            // Same index groups as PowerButton and Skull; in each group the values
                            // at the fourth and sixth positions (indexes 3 and 5, 9 and 11, and so
                            // on) are swapped.
                            if (objL.S0Supported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 0, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 1, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 2, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 3, 255);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 4, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 5, 0);
                            }
                            if (objL.S3Supported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 6, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 7, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 8, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 9, 255);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 10, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 11, 0);
                            }
                            if (objL.ReadyModeSupported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 12, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 13, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 14, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 15, 255);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 16, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 17, 0);
                            }
                            if (objL.S5Supported)
                            {
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 18, 50);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 19, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 20, 1);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 21, 255);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 22, 0);
                                WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerState, 23, 0);
                            }
                            objL.GetSelectedIndicator();
                            objL.SetGradient();
                            objL.SetBehaviorAndFrequency();
                            break;
                        case LedType.Hdd:
                        case LedType.Front1:
                            // Hdd and Front1 receive the same five HddActivity values, at indexes
                            // 0 to 4.
                            WmiWrapper.SetIndicator(objL.LedType, IndicatorType.HddActivity);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.HddActivity, 0, 50);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.HddActivity, 1, 255);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.HddActivity, 2, 0);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.HddActivity, 3, 0);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.HddActivity, 4, 0);
                            objL.GetSelectedIndicator();
                            objL.SetGradient();
                            objL.SetBehaviorAndFrequency();
                            break;
                        case LedType.Front2:
                            // Front2 is reset to the Ethernet indicator with five control items,
                            // indexes 0 to 4.
                            WmiWrapper.SetIndicator(objL.LedType, IndicatorType.Ethernet);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.Ethernet, 0, 2);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.Ethernet, 1, 50);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.Ethernet, 2, 0);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.Ethernet, 3, 128);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.Ethernet, 4, 0);
                            objL.GetSelectedIndicator();
                            objL.SetGradient();
                            objL.SetBehaviorAndFrequency();
                            break;
                        case LedType.Front3:
                            // Front3 is reset to the PowerLimit indicator with five control items,
                            // indexes 0 to 4.
                            WmiWrapper.SetIndicator(objL.LedType, IndicatorType.PowerLimit);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerLimit, 0, 0);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerLimit, 1, 50);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerLimit, 2, 75);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerLimit, 3, 0);
                            WmiWrapper.SetControlItem(objL.LedType, IndicatorType.PowerLimit, 4, 130);
                            objL.GetSelectedIndicator();
                            objL.SetGradient();
                            objL.SetBehaviorAndFrequency();
                            break;
                        default:
                            break;
                    }
                }
                // Runs once every LED has been written: colors are read back, the named fields
                // refreshed and the profile saved, all on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (Led objL in _currentSettings)
                    {
                        objL.GetSelectedColors();
                    }
                    PopulateLeds();
                    _selectedSetting.GetIndicatorFromCollection();
                    // The save is not awaited, and because the names are equal it does not switch
                    // CurrentProfile.
                    SaveProfile(_currentProfile, true);
                    RaisePropertyChanged("PowerButton");
                    RaisePropertyChanged("Hdd");
                    RaisePropertyChanged("Front1");
                    RaisePropertyChanged("Front2");
                    RaisePropertyChanged("Front3");
                    RaisePropertyChanged("Skull");
                    RaisePropertyChanged("Eyes");
                });
                // Dispatcher.Invoke is synchronous, so the recheck sees the colors just read back.
                ResetRecheck();
                // Cleared only after the recheck, so the flag stays set through any second round
                // of writes.
                _processingChanges = false;
            });
        }

        /// <summary>
        /// Writes the same defaults as Reset() for a single LED and also reads its colors back, but
        /// it neither saves nor raises notifications; ResetRecheck does both afterwards.
        /// </summary>
        private void Reset(Led setting)
        {
            switch (setting.LedType)
            {
                case LedType.PowerButton:
                case LedType.Skull:
                    WmiWrapper.SetIndicator(setting.LedType, IndicatorType.PowerState);
                    if (setting.S0Supported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 0, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 1, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 2, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 3, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 4, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 5, 255);
                    }
                    if (setting.S3Supported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 6, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 7, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 8, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 9, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 10, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 11, 255);
                    }
                    if (setting.ReadyModeSupported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 12, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 13, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 14, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 15, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 16, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 17, 255);
                    }
                    if (setting.S5Supported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 18, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 19, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 20, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 21, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 22, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 23, 255);
                    }
                    setting.GetSelectedIndicator();
                    setting.SetGradient();
                    setting.SetBehaviorAndFrequency();
                    setting.GetSelectedColors();
                    break;
                case LedType.Eyes:
                    WmiWrapper.SetIndicator(setting.LedType, IndicatorType.PowerState);
                    if (setting.S0Supported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 0, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 1, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 2, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 3, 255);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 4, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 5, 0);
                    }
                    if (setting.S3Supported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 6, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 7, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 8, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 9, 255);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 10, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 11, 0);
                    }
                    if (setting.ReadyModeSupported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 12, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 13, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 14, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 15, 255);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 16, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 17, 0);
                    }
                    if (setting.S5Supported)
                    {
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 18, 50);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 19, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 20, 1);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 21, 255);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 22, 0);
                        WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerState, 23, 0);
                    }
                    setting.GetSelectedIndicator();
                    setting.SetGradient();
                    setting.SetBehaviorAndFrequency();
                    setting.GetSelectedColors();
                    break;
                case LedType.Hdd:
                case LedType.Front1:
                    WmiWrapper.SetIndicator(setting.LedType, IndicatorType.HddActivity);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.HddActivity, 0, 50);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.HddActivity, 1, 255);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.HddActivity, 2, 0);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.HddActivity, 3, 0);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.HddActivity, 4, 0);
                    setting.GetSelectedIndicator();
                    setting.SetGradient();
                    setting.SetBehaviorAndFrequency();
                    setting.GetSelectedColors();
                    break;
                case LedType.Front2:
                    WmiWrapper.SetIndicator(setting.LedType, IndicatorType.Ethernet);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.Ethernet, 0, 2);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.Ethernet, 1, 50);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.Ethernet, 2, 0);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.Ethernet, 3, 128);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.Ethernet, 4, 0);
                    setting.GetSelectedIndicator();
                    setting.SetGradient();
                    setting.SetBehaviorAndFrequency();
                    setting.GetSelectedColors();
                    break;
                case LedType.Front3:
                    WmiWrapper.SetIndicator(setting.LedType, IndicatorType.PowerLimit);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerLimit, 0, 0);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerLimit, 1, 50);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerLimit, 2, 75);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerLimit, 3, 0);
                    WmiWrapper.SetControlItem(setting.LedType, IndicatorType.PowerLimit, 4, 130);
                    setting.GetSelectedIndicator();
                    setting.SetGradient();
                    setting.SetBehaviorAndFrequency();
                    setting.GetSelectedColors();
                    break;
                default:
                    break;
            }
        }

        private void ResetRecheck()
        {
            // Counts LEDs whose color after the reset differs from the one expected for their
            // type, and writes each such LED's defaults once more.
            int changes = 0;
            foreach (Led objL in _currentSettings)
            {
                switch (objL.LedType)
                {
                    case LedType.PowerButton:
                    case LedType.Skull:
                        // Expected colors are grouped by type: PowerButton and Skull share one,
                        // Hdd, Eyes and Front1 a second, and Front2 and Front3 a third.
                        if (objL.SelectedColor != Color.FromRgb(0, 0, 255))
                        {
                            changes++;
                            // Called at most once per LED in this pass; the color is not checked
                            // again afterwards.
                            Reset(objL);
                        }
                        break;
                    case LedType.Hdd:
                    case LedType.Eyes:
                    case LedType.Front1:
                        if (objL.SelectedColor != Color.FromRgb(255, 0, 0))
                        {
                            changes++;
                            Reset(objL);
                        }
                        break;
                    case LedType.Front2:
                    case LedType.Front3:
                        if (objL.SelectedColor != Color.FromRgb(0, 128, 0))
                        {
                            changes++;
                            Reset(objL);
                        }
                        break;
                }
            }
            // When every LED already shows its expected color, nothing is read back, saved or
            // raised.
            if (changes > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (Led objL in _currentSettings)
                    {
                        objL.GetSelectedColors();
                    }
                    PopulateLeds();
                    _selectedSetting.GetIndicatorFromCollection();
                    SaveProfile(_currentProfile, true);
                    RaisePropertyChanged("PowerButton");
                    RaisePropertyChanged("Hdd");
                    RaisePropertyChanged("Front1");
                    RaisePropertyChanged("Front2");
                    RaisePropertyChanged("Front3");
                    RaisePropertyChanged("Skull");
                    RaisePropertyChanged("Eyes");
                });
            }
        }

        public void DisableAll()
        {
            // Ignored while Reset, DisableAll or ApplyPrevious holds the shared flag.
            if (_processingChanges) return;
            _processingChanges = true;
            // Set on the field before the task starts, so no LedsDisabledEvent is published here.
            _disabled = true;
            Task.Run(() =>
            {
                // Save the previous settings to be used for on OSD disable
                List<Led> temp = _currentSettings.Select(objEntity => (Led)objEntity.Clone()).ToList<Led>();
                // Grab a copy of the settings before they are overwritten to be shown in the OSD.
                PreviousSettings = new ObservableCollection<Led>(temp);
                // The lambda captures the loop variable, but Dispatcher.Invoke is synchronous, so
                // each callback runs before the index advances and sees its own LED.
                for (int objEntityCounter = 0; objEntityCounter < _currentSettings.Count; objEntityCounter++)
                {
                    // The indicator is set to Disable in hardware first, then the Led object reads
                    // its selected indicator back.
                    WmiWrapper.SetIndicator(_currentSettings[objEntityCounter].LedType, IndicatorType.Disable);
                    _currentSettings[objEntityCounter].GetSelectedIndicator();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _currentSettings[objEntityCounter].GetSelectedColors();
                        _currentSettings[objEntityCounter].RefreshUi();
                        // Update the UI for each led.
                        _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(_currentSettings[objEntityCounter]);
                    });
                }
                // Raised from the pool thread once every LED has been handled.
                RaisePropertyChanged("PowerButton");
                RaisePropertyChanged("Hdd");
                RaisePropertyChanged("Front1");
                RaisePropertyChanged("Front2");
                RaisePropertyChanged("Front3");
                RaisePropertyChanged("Skull");
                RaisePropertyChanged("Eyes");
                // SetLeds then writes every LED's selected indicator and control items to the
                // hardware once more.
                SetLeds();
                PopulateLeds();
                // The save is not awaited; the flag is cleared right after it starts.
                SaveProfile(_currentProfile, true);
                _processingChanges = false;
            });
        }

        public void ApplyPrevious()
        {
            if (_processingChanges) return;
            _processingChanges = true;
            // With no snapshot from DisableAll, a full Reset is performed instead.
            if (PreviousSettings.Count > 0)
            {
                Task.Run(() =>
                {
                    // The profile's LED list is refilled in place with the snapshot objects, so
                    // the restored LEDs are what the save below writes.
                    CurrentProfile.Leds.Clear();
                    CurrentProfile.Leds.AddRange(PreviousSettings);
                    // Assigned through the setter, so the LEDs are ordered by LedType and the
                    // named fields refreshed.
                    CurrentSettings = new ObservableCollection<Led>(PreviousSettings);
                    // SetLeds runs on its own task while PopulateLeds runs here; Wait blocks until
                    // the hardware writes finish, before each LED reads its state back.
                    Task wmiSetters = new Task(SetLeds);
                    wmiSetters.Start();
                    PopulateLeds();
                    wmiSetters.Wait();
                    // As in DisableAll, Invoke is synchronous, so the captured index is still this
                    // pass's value inside the callback.
                    for (int objEntityCounter = 0; objEntityCounter < _currentSettings.Count; objEntityCounter++)
                    {
                        _currentSettings[objEntityCounter].GetSelectedIndicator();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _currentSettings[objEntityCounter].GetSelectedColors();
                            _currentSettings[objEntityCounter].RefreshUi();
                            // Update the UI for each led.
                            _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(_currentSettings[objEntityCounter]);
                        });
                    }
                    RaisePropertyChanged("PowerButton");
                    RaisePropertyChanged("Hdd");
                    RaisePropertyChanged("Front1");
                    RaisePropertyChanged("Front2");
                    RaisePropertyChanged("Front3");
                    RaisePropertyChanged("Skull");
                    RaisePropertyChanged("Eyes");
                    SaveProfile(_currentProfile, true);
                    // Written to the field, so no LedsDisabledEvent is published here; SetLeds may
                    // already have cleared Disabled through its setter.
                    _disabled = false;
                    _processingChanges = false;
                });
            }
            else
            {
                // The flag is cleared first, because Reset returns at once while it is set.
                _processingChanges = false;
                Reset();
            }
        }
        
        #endregion

        #region Private Constants

        /// <summary>
        /// Static and shared by every instance; it ends with a backslash, so concatenation such as
        /// _profilesDirectory + "Work.json" gives a path inside the folder.
        /// </summary>
        private static readonly string _profilesDirectory = Path.Combine(ApplicationConstants.GetProfileFolderPath(), "LedProfiles\\");

        /// <summary>
        /// The type list handed to the JSON serializer for both saving and loading, and published
        /// entry by entry in the constructor.
        /// </summary>
        private readonly List<Type> types = new List<Type>()
            {
                typeof(EthernetIndicator_Multi),
                typeof(HDDIndicator_Multi),
                typeof(HDDIndicator_Single),
                typeof(PowerLimitIndicator_Multi),
                typeof(PowerStateIndicator_Multi),
                typeof(PowerStateIndicator_Single),
                typeof(PowerState_Multi),
                typeof(PowerState_Single),
                typeof(SoftwareIndicator_Multi),
                typeof(WifiIndicator_Multi),
                typeof(DisableIndicator),
                typeof(RGBColor),
                typeof(SingleColor),
                typeof(DualColor_Amber),
                typeof(DualColor_White),
                typeof(LedProfile),
                typeof(Led),
                typeof(ControlItem),
                typeof(WmiColorPickerData)
            };

        #endregion
    }
}
