/*
 * Contract for reading and writing the stored user feature list and the name of the selected
 * profile.
 */
using System.Collections.Generic;
using Infrastructure.Models;

namespace FeatureMgr.Interfaces
{
    public interface IUserSettingsManager
    {
        List<Feature> GetUserFeatures();
        string GetSelectedProfileName();
        void SetUserFeatures(List<Feature> features);
        void SetSelectedProfileName(string selectedProfile);
    }
}
