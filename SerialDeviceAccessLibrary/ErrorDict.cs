/*
 * Maps one-byte error codes to readable messages: 0 means no error, and 1 to 6 name the channel,
 * pattern, brightness, palette count, rainbow and speed faults.
 */
using System.Collections.Generic;

namespace SerialDeviceAccessLibrary
{
    public class ErrorDict
    {
        public Dictionary<byte, string> MsgErrorDict { get; }
        public ErrorDict()
        {
            MsgErrorDict = new Dictionary<byte, string>() {
                {0, "no error"},
                {1, "channel error"},
                {2, "pattern index error"},
                {3, "maxBrightness error"},
                {4, "pattle count error"},
                {5, "rainbow error"},
                {6, "speed error"}
                                            };
        }
    }
}
