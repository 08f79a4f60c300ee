using System;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    /// <summary>
    /// The slider bounds for brightness and contrast (the 0..100 that MonitorSetting sends), and the
    /// gamma weights of one device context, through DisplayControl.
    /// </summary>
    internal static class GammaRampControl
    {
        public const double MIN_BRIGHTNESS = 0;
        public const double MAX_BRIGHTNESS = 100;
        public const double MIN_CONTRAST = 0;
        public const double MAX_CONTRAST = 100;

        public static bool SetGammaSetting(double red, double green, double blue, IntPtr hdc)
        {
            return DisplayControl.CalculateRamp(red, green, blue, hdc);
        }

        public static DisplaySetting.RGB GetGammaSetting(IntPtr hdc)
        {
            return DisplayControl.GetGammaSetting(hdc);
        }
    }
}
