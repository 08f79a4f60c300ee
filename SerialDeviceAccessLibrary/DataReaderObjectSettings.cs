namespace SerialDeviceAccessLibrary
{
    //設定接收按鈕訊息
    public class DataReaderObjectSettings
    {
        //read 1 byte every time 
        public const uint ReadByteLength = 1;

        //Device storage parameters nums
        public const uint CurrentPatternsParametersNum = 25;

        //Device BTN Status 
        public const uint ReceivedBtnIndex = 23;


    }
}
