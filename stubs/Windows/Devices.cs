// Stand-in for the UWP Windows.Devices.SerialCommunication API: the three line-setting enums that
// the serial device mock's ConfigureConnectedDevice names in its signature.
namespace Windows.Devices.SerialCommunication
{
    public enum SerialParity { None, Odd, Even, Mark, Space }

    public enum SerialStopBitCount { One, OnePointFive, Two }

    public enum SerialHandshake { None, RequestToSend, XOnXOff, RequestToSendXOnXOff }
}
