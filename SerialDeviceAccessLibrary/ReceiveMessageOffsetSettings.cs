using System;

namespace SerialDeviceAccessLibrary
{
    // 設定接收命令頭
    public class ReceiveMessageOffsetSettings
    {
        //Channel Led Pattern Idnex Receive Message Offset Value
        public const uint ChannelPatternIndexOffset = 0;

        //Channel Led Palette Receive Message Offset Value 
        //Help connect Receive Message To Led Pattern Object
        public const uint C1PaletteOffset = 4;
        /// <summary>
        /// Palette offsets are consecutive, so slot Cn is read at C1PaletteOffset + n - 1, e.g. C7
        /// at 10.
        /// </summary>
        public const uint C2PaletteOffset = 5;
        public const uint C3PaletteOffset = 6;
        public const uint C4PaletteOffset = 7;
        public const uint C5PaletteOffset = 8;
        public const uint C6PaletteOffset = 9;
        public const uint C7PaletteOffset = 10;

        //Max Brightness Receive Message Offset Value
        //Help connect Receive Message To Led Pattern Object
        public const uint MaxBrightnessOffset = 11;

        //the frequency that change LED color value
        //Help connect Receive Message To Led Pattern Object
        public const uint PatternSpeedOffset = 15;

        //the effect of gradual change in LED flashing value
        //Help connect Receive Message To Led Pattern Object
        public const uint RainBowOffset = 19;
    }
}
