/*
 * Represents a named display mode: a collection of per-monitor profiles, each with separate AC and
 * DC settings, that the UI can select, rename and copy and that Newtonsoft.Json can round-trip. A
 * profile is built from the live MonitorSetting list, from JSON, or as a copy of another profile.
 * UpdateMonitors later gives each matching monitor profile the live monitor's SetDisplaySetting.
 * ApplySettings then pushes either the AC or the DC half of every monitor's settings.
 */
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    public class DisplayModeProfile: BindableBase, IProfileName
    {
        #region Fields
        private readonly NameValidatorDelegate _nameValidator;

        private bool _selected;

        private DelegateCommand _selectItem;

        private string _name;

        private const string HIDE_GRID_BORDER = "0,0,0,0";
        private const string DISPLAY_GRID_BORDER = "1,1,1,1";
        #endregion

        #region Delegates

        public delegate bool NameValidatorDelegate(string Name);

        #endregion

        #region ViewModelFields
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        [JsonIgnore]
        public DelegateCommand SelectItem
        {
            get { return _selectItem; }
            set { SetProperty(ref _selectItem, value); }
        }

        [JsonIgnore]
        public string OldName { get; private set; }

        public string Name
        {
            get => _name;
            set
            {
                // A name the validator rejects is dropped without notice, leaving Name and OldName
                // unchanged. With no validator, as after JSON loading, any name is accepted.
                if (_nameValidator == null || _nameValidator(value))
                {
                    // OldName captures the name before the change, and it is updated even when the
                    // new value equals the current one.
                    OldName = Name;
                    SetProperty(ref _name, value);
                }
            }
        }

        public bool Default { get; set; }

        public ObservableCollection<MonitorDisplayModeProfile> Monitors { get; set; }

        public int NumMonitorColumns
        {
            // Gives two columns for two or more monitors and one otherwise. The setter discards
            // whatever it is given.
            get => Monitors.Count >= 2 ? 2 : 1;
            set { }
        }

        public string DetermineBorder
        {
            // A border of 1 on each side is shown only when the profile holds more than one
            // monitor.
            get => Monitors.Count > 1 ? DISPLAY_GRID_BORDER : HIDE_GRID_BORDER;
        }
        #endregion

        #region Constructor / destructors
        /// <summary>
        /// Builds a new profile with one MonitorDisplayModeProfile per live monitor, in the list's
        /// order.
        /// </summary>
        public DisplayModeProfile(List<MonitorSetting> monitors, NameValidatorDelegate nameValidator, string name="", bool defaultMode=false)
        {
            _nameValidator = nameValidator;
            _name = name;
            Default = defaultMode;

            _selectItem = new DelegateCommand(delegate { Selected = true; });

            Monitors = new ObservableCollection<MonitorDisplayModeProfile>();
            foreach (MonitorSetting setting in monitors)
            {
                Monitors.Add(new MonitorDisplayModeProfile(setting));
            }
        }


        /// <summary>
        /// Parameter constructor used by the json serializer
        /// </summary>
        [JsonConstructor]
        public DisplayModeProfile(bool selected, string name, bool Default, ObservableCollection<MonitorDisplayModeProfile> monitors)
        {
            // No name validator is set on this path, so deserialized profiles accept any later
            // rename. The monitors collection is used as given.
            _selected = selected;
            _name = name;
            this.Default = Default;
            this.Monitors = monitors;

            _selectItem = new DelegateCommand(delegate { Selected = true; });
        }

        /// <summary>
        /// Keeps the base profile's validator and builds a new MonitorDisplayModeProfile from each
        /// of its monitors. The copy is never Default and starts unselected.
        /// </summary>
        public DisplayModeProfile(DisplayModeProfile BaseProfile, string Name)
        {
            _nameValidator = BaseProfile._nameValidator;
            _name = Name;
            Default = false;

            _selectItem = new DelegateCommand(delegate { Selected = true; });

            Monitors = new ObservableCollection<MonitorDisplayModeProfile>();
            foreach (MonitorDisplayModeProfile setting in BaseProfile.Monitors)
            {
                Monitors.Add(new MonitorDisplayModeProfile(setting));
            }
        }
        #endregion

        #region Functions
        public void UpdateMonitors(List<MonitorSetting> monitors)
        {
            // An empty profile is filled from the live monitors. Each add goes through the
            // application dispatcher, so this can run off the UI thread while the collection is
            // bound to the UI.
            if(Monitors.Count == 0)
            {
                foreach (var m in monitors)
                {
                    Application.Current.Dispatcher.Invoke(delegate {
                        Monitors.Add(new MonitorDisplayModeProfile(m));
                    });
                }
            }
            else
            {
                foreach (var m in monitors)
                {
                    // Otherwise, profiles are matched to live monitors by name. A live monitor
                    // without a matching profile is skipped, and no profile is added or removed.
                    var monitorSetting = Monitors.FirstOrDefault(x => x.MonitorName == m.Name);
                    monitorSetting?.AcSettings.UpdateDisplayDelegate(m.SetDisplaySetting);
                    monitorSetting?.DcSettings.UpdateDisplayDelegate(m.SetDisplaySetting);
                }
            }
        }

        /// <summary>
        /// Passing true applies each monitor's AC settings and false its DC settings, in collection
        /// order.
        /// </summary>
        public void ApplySettings(bool Ac)
        {
            foreach (var monitor in Monitors)
            {
                if (Ac)
                {
                    monitor.AcSettings.ApplySettings();
                }
                else
                {
                    monitor.DcSettings.ApplySettings();
                }
            }
        }
        #endregion
    }
}
