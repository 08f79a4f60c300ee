/*
 * Holds the text commands sent to the device as string constants. Complete commands, such as the
 * channel turn-off, ID and status queries, reset and button toggles, already end in a newline. The
 * pattern-setting prefixes do not, so a value and then EndCMDSymbol have to be appended to each
 * one before it is sent.
 */
namespace SerialDeviceAccessLibrary
{
    public class DeviceControlCommand
    {
        //Turn off channel led
        public const string TurnOffChannelA = "AP0\n";
        /// <summary>
        /// Channels B to D use the same P0 form as channel A and differ only in the leading letter.
        /// </summary>
        public const string TurnOffChannelB = "BP0\n";
        public const string TurnOffChannelC = "CP0\n";
        public const string TurnOffChannelD = "DP0\n";

        //Get Controller ID Info
        public const string GetControllerIDInfoCMD = "ID?\n";

        //Reset All Pattern To Default
        public const string ResetAllPatternCMD = "RST\n";

        //Get Current LED Pattern Info
        public const string GetCurrentLEDPatternInfoCMD = "STA?\n";


        //Set Pattern-related CMD
        public const string SelectPresetPatternCMD = "P";
        public const string SetPaletteOneCMD = "C1:";
        public const string SetPaletteTwoCMD = "C2:";
        public const string SetPaletteThreeCMD = "C3:";
        public const string SetPaletteFourCMD = "C4:";
        public const string SetPaletteFiveCMD = "C5:";
        public const string SetPaletteSixCMD = "C6:";
        public const string SetPaletteSevenCMD = "C7:";
        public const string SetMaxBrightCMD = "V:";
        public const string SetRainBowCMD = "R:";
        public const string ModifiesPatternSpeedCMD = "D:";
        public const string EndCMDSymbol = "\n";

        //Set Button Status
        public const string DisableAll = "BTN:0\n";
        public const string EnableAll = "BTN:1\n";
    }
}
