/*
 * Selects which bitmap ICustomResourceManager.GetCustomIcon should return.
 */
namespace Infrastructure.Enums
{
    public enum IconType
    {
        Error,
        LightBar,
        SystemMonitor,
        UserPresence,
        DisplayMode,
        UpdateManager,
        Performance
    }
}
