/*
 * Contract for a component whose single method loads the features.
 */
namespace FeatureMgr.Interfaces
{
    public interface IFeatureManager
    {
        void LoadFeatures();
    }
}
