/*
 * Scales a colour's hue from 0–360 degrees onto a byte; pure red gives 0, pure blue (hue 240)
 * gives 240 / 360 * 255 = 170.
 */
using System;
using System.Drawing;

namespace NucLedMgr.Arduino.Models
{
    public class RgbToColorPaletteConverter
    {
        public static byte RgbToHue(byte R, byte G, byte B)
        {
            var hue = (Color.FromArgb(R, G, B).GetHue() / 360 * 255);
            return (byte)Math.Min(255, Math.Round(hue));
        }
    }
}
