/*
 * Models one channel's LED pattern and a device status that holds the button state and a list of
 * patterns. Each LedPattern constructor fills only the fields its pattern kind uses. Palette
 * entries are appended in order, and brightness, speed and rainbow stay at 255 unless they are
 * given.
 */
using System.Collections.Generic;

namespace SerialDeviceAccessLibrary
{
    public class LedPattern
    {
        public byte channel;
        public byte patternIndex;
        /// <summary>
        /// Starts empty on each instance; constructors add one or three entries, and the others
        /// leave it empty.
        /// </summary>
        public List<byte> palette = new List<byte>();
        public byte maxBrightness = LEDPatternDefaultValueSettings.ParametersDefaultValue;
        public byte speed = LEDPatternDefaultValueSettings.ParametersDefaultValue;
        public byte rainBow = LEDPatternDefaultValueSettings.ParametersDefaultValue;

        public LedPattern()
        {

        }
        public LedPattern( byte channel, byte patternIndex)
        {
            this.channel = channel;
            this.patternIndex = patternIndex;
        }
        /// <summary>
        /// Takes rainBow before speed, so callers must pass them in that order.
        /// </summary>
        public LedPattern(byte channel, byte patternIndex, byte palette, byte maxBrightness, byte rainBow, byte speed)
        {
            this.channel = channel;
            this.patternIndex = patternIndex;
            this.palette.Add(palette);
            this.maxBrightness = maxBrightness;
            this.rainBow = rainBow;
            this.speed = speed;
        }
        /// <summary>
        /// Three-palette form; rainbow stays at 255.
        /// </summary>
        public LedPattern(byte channel, byte patternIndex, byte palette5, byte palette6, byte palette7, byte maxBrightness, byte speed)
        {
            this.channel = channel;
            this.patternIndex = patternIndex;
            this.palette.Add(palette5);
            this.palette.Add(palette6);
            this.palette.Add(palette7);
            this.maxBrightness = maxBrightness;
            this.speed = speed;
        }
        /// <summary>
        /// Sets brightness only: the palette stays empty, and speed and rainbow remain 255.
        /// </summary>
        public LedPattern(byte channel, byte patternIndex, byte maxBrightness)
        {
            this.channel = channel;
            this.patternIndex = patternIndex;
            this.maxBrightness = maxBrightness;
        }
        /// <summary>
        /// Same as the six-argument one-palette form, but speed stays at 255.
        /// </summary>
        public LedPattern(byte channel, byte patternIndex, byte palette, byte maxBrightness, byte rainBow)
        {
            this.channel = channel;
            this.patternIndex = patternIndex;
            this.palette.Add(palette);
            this.maxBrightness = maxBrightness;
            this.rainBow = rainBow;
        }

        public static LedPattern DefaultPattern(byte Channel)
        {

            // Builds pattern 1 with palette 0, brightness 5 and rainbow 1. Speed is the literal 5,
            // not ChannelDefaultSpeed, which is 1.
            return new LedPattern(Channel, DataWriterObjectSettings.ChannelDefaultPatternIndex, 
                DataWriterObjectSettings.C1DefaultValue, 
                DataWriterObjectSettings.ChannelDefaultBrightness, 
                DataWriterObjectSettings.ChannelDefaultRainBow, 
                5);
        }
    }
    public class LedStatus
    {
        public BntStatus ButtonStatus;

        public List<LedPattern> LedPatternList = new List<LedPattern>();
    }
}
