/*
 * Contract for named profiles: list the names, select one by name (reporting success), add one,
 * load saved ones and expose the current selection.
 */
using FeatureMgr.Models;
using System.Collections.Generic;

namespace FeatureMgr.Interfaces
{
    public interface IProfileManager
    {
        ProfileFeatureList SelectedProfile { get; }
        List<string> GetProfileNames();
        bool SelectProfileByName(string ProfileName);
        void AddNewProfile(string ProfileName);
        void LoadSavedProfiles();
    }
}
