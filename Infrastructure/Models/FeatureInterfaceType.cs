/*
 * Error is -1, so Wmi is 0 and the default value.
 */
namespace Infrastructure.Models
{
    public enum FeatureInterfaceType
    {
        Error = -1,
        Wmi,
        Mmio,
        Arduino,
        Usb,
        OdmSdk,
        Selteza,
        Alexa
    }
}
