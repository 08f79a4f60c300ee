/*
 * Button states as bytes; NotSetting marks a button field that is neither 0 nor 1.
 */
namespace SerialDeviceAccessLibrary
{
    public enum BntStatus : byte
    {
        On = 0x01,
        Off = 0x00,
        NotSetting = 0xFF
    }
}
