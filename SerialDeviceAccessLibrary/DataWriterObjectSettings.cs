namespace SerialDeviceAccessLibrary
{
    // 設定發送命令
    public class DataWriterObjectSettings
    {

        //1:Default LED 1 Pattern
        public const byte ChannelDefaultPatternIndex = 1;

        //maximum brightness of LED: 5
        public const byte ChannelDefaultBrightness = 5;

        //how often color change until change: 1
        public const byte ChannelDefaultSpeed = 1;

        //the degree to use rainbow : 1
        public const byte ChannelDefaultRainBow = 1;

        //the palette default values
        public const byte C1DefaultValue = 0;
        public const byte C2DefaultValue = 0;
        public const byte C3DefaultValue = 0;
        public const byte C4DefaultValue = 0;
        /// <summary>
        /// Only C5 and C6 start non-zero, so the three-palette patterns default to distinct values.
        /// </summary>
        public const byte C5DefaultValue = 96;
        public const byte C6DefaultValue = 160;
        public const byte C7DefaultValue = 0;

    }
}
