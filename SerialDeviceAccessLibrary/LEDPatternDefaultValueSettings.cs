/*
 * Holds 255, the value LedPattern starts with for brightness, speed and rainbow.
 */
namespace SerialDeviceAccessLibrary
{
    public class LEDPatternDefaultValueSettings
    {
        //init parametersDefaultValue to 255
        public const byte ParametersDefaultValue = 255;
    }
}
