using System.Management;

namespace SerialDeviceAccessLibrary
{
    /// <summary>
    /// USB vendor and product IDs, kept as four-digit hex text with no prefix.
    /// </summary>
    public class DeviceInfo
    {
        //from windows device manage get 
        public const string vidID = "067B";
        public const string pidID = "2323";
       
    }
}
