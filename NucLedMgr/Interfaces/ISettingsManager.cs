/*
 * Declares the settings store for the machine's LEDs: the current per-LED settings and the
 * selected one, and named profiles that can be saved, removed and looked up by name. It also
 * exposes one accessor per physical LED and the model type. Further operations cover resetting,
 * disabling, reapplying earlier settings and importing a JSON file.
 */
using NucLedMgr.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace NucLedMgr.Interfaces
{
    public interface ISettingsManager
    {
        Led SelectedSetting { get; set; }
        ObservableCollection<Led> CurrentSettings { get; set; }
        LedProfile CurrentProfile { get; set; }
        ObservableCollection<LedProfile> Profiles { get; }
        bool LedsLoaded { get; }
        Task SaveProfile(LedProfile profile, bool setAsCurrentProfile);
        void RemoveProfiles(List<string> names);
        Task RemoveAllProfileFiles();
        LedProfile GetProfileByName(string name);
        NucType NucType { get; }
        Led PowerButton { get; }
        Led Front1 { get; }
        Led Front2 { get; }
        Led Front3 { get; }
        Led Skull { get; }
        Led Eyes { get; }
        Led Hdd { get; }
        void Reset();
        bool Disabled { get; set; }
        void DisableAll();
        void ApplyPrevious();
        void ProcessJsonFile(string fileName, string newName = null);
    }
}
