/*
 * Drives an LED controller on a serial port found through WMI by vendor and product ID, sending
 * newline-terminated text commands and keeping per-channel pattern and seven-palette caches so
 * that only changed values are sent. SetLEDPattern hands each list to a background write thread,
 * which validates the entries in order, exits or enters pattern 8 or 9 as needed, translates them
 * into commands and writes them with a delay after each; one newer list can wait in a pending
 * buffer. Replies arrive through the SerialPort DataReceived handler: a 7-byte button message
 * raises BtnStatusChanged, and a reply to STA? refreshes the caches and raises
 * CurrentStatusChanged. All state is static; the caches exist only after
 * GetSerialDeviceAccessInstance has built the instance, and ConnectToDevice must run before the
 * device commands.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;

namespace SerialDeviceAccessLibrary
{
    /// <summary>
    /// Device state lives in static fields, so the singleton instance and the static API all read
    /// and change the same values.
    /// </summary>
    public sealed class SerialDeviceAccess
    {
        // 當前實例
        private static SerialDeviceAccess _serialDeviceAccess = null;
        /// <summary>
        /// Guards the inner null check in GetSerialDeviceAccessInstance so that only one instance
        /// is constructed.
        /// </summary>
        private static readonly object _singletonCreationLock = new object();

        // 相關資訊與設定
        private static readonly LEDPatternType _ledPatternType = new LEDPatternType();
        /// <summary>
        /// Channel letters whose bytes, 0x41 to 0x44, are the keys of _LEDStatus and the range
        /// CheckPatternParameters accepts; their order also matches the first four pattern-index
        /// fields read from a status reply.
        /// </summary>
        private static readonly List<char> _ledChannelType = new List<char> { 'A', 'B', 'C', 'D' };
        /// <summary>
        /// Compared case-sensitively by GetSerialPortName with the four characters after "VID_" and
        /// "PID_" in a Plug and Play device id.
        /// </summary>
        private static string _vid = "067B";     //VID (Vendor ID)
        private static string _pid = "2323";     //PID (Product ID)
        private static SerialPort _serialPort;
        /// <summary>
        /// Read by every SendCommandDelayTime call, including the wait at the start of
        /// DataReceivedHandler and before GetControllerIdentifier reads its reply.
        /// </summary>
        private static int _sendCommandDelayTime;  // 預設值 100 毫秒

        // 紀錄當前燈的狀態、色盤狀態、是否有進入到pattern8、是否有進入到pattern9
        private static Dictionary<byte, LedPattern> _LEDStatus;
        /// <summary>
        /// Last known values of palettes C1 to C7 at indexes 0 to 6; a C command is sent only when
        /// a value differs, and every parsed status reply overwrites all seven.
        /// </summary>
        private static List<byte> _paletteStatus;
        private static bool _isPattern8;
        private static bool _isPattern9;

        private readonly object _readCancelLock = new object();
        private readonly object _writeCancelLock = new object();
        private readonly ErrorDict _errorDict = new ErrorDict();
        /// <summary>
        /// Entry point for each new write thread; a Thread object can run only once, so
        /// SetLEDPattern builds a fresh one from this delegate when needed.
        /// </summary>
        private static readonly ThreadStart _setDevice = new ThreadStart(SetTheDevice);
        private static Thread _writeThread;

        /// <summary>
        /// The list the write thread is iterating; null when no thread is sending.
        /// </summary>
        private static List<LedPattern> patternListSendingBuffer = null;
        /// <summary>
        /// Newest list that arrived during a send; a later SetLEDPattern call replaces it, so only
        /// the last list queued during a send goes out.
        /// </summary>
        private static List<LedPattern> patternListPendingBuffer = null;
        /// <summary>
        /// False from a SetLEDPattern call until the write thread finds nothing pending;
        /// GetCurrentPatterns polls it.
        /// </summary>
        private static bool _isSendFinished = true;
        private static readonly object _bufferLock = new object();

        public string returnMessage;


        // 這包event會傳到app，通知app按鈕狀態有改變
        public delegate void BtnStatusChangedHandler(BntStatus bntStatus);
        // 當controller狀態改變會傳到app
        public delegate void CurrentStatusChangedHandler(LedStatus getStatus);
        /// <summary>
        /// Raised on the SerialPort event thread, not the caller's, when a BTN:0 or BTN:1 message
        /// arrives.
        /// </summary>
        public static event BtnStatusChangedHandler BtnStatusChanged;
        /// <summary>
        /// Raised on the SerialPort event thread after a status reply has been parsed and the
        /// caches updated.
        /// </summary>
        public static event CurrentStatusChangedHandler CurrentStatusChanged;

        // 於APP端連線到device
        public static bool ConnectToDevice()
        {
            // When a port object already exists, it is kept and opened if it is not open yet, for
            // example after an earlier open failed.
            bool result = false;
            if (IsDeviceConnected == true)
            {
                return _serialPort.IsOpen || OpenDevice();
            }
            else if (InitializeDevice() && OpenDevice() == true)
            {
                // Reached only when a port matching the VID and PID was found, configured, given
                // the DataReceived handler and opened; with no matching port the result stays
                // false.
                result = true;
            }
            return result;
        }

        // 於APP端斷線device
        public static void DisconnectFromDevice()
        {
            // Does nothing when no port object exists; CloseDevice then clears the port, so the
            // next ConnectToDevice searches for the port again.
            if (IsDeviceConnected == true)
            {
                ReadEventClose();
                CloseDevice();
            }
        }

        // 顯示目前controller支援的pattern
        public LEDPatternType GetSupportedPatterns()
        {
            return _ledPatternType;
        }

        // 傳入ErrorCode，獲取當前error原因
        public string TranslateErrorToString(byte errorNum)
        {
            // The check methods produce 0x01 for channel, 0x02 for pattern index, 0x03 for
            // brightness, 0x04 for palette, 0x05 for rainbow and 0x06 for speed.
            return _errorDict.MsgErrorDict[errorNum];
        }

        // 傳入想改動的ledpattern，於APP端傳入patternList(List)進入SetLEDPattern內部做設定，如果不能設定的，內部會回傳Error加上原因
        public static void SetLEDPattern(List<LedPattern> patternList)
        {
            // The flag and the buffers are set under _bufferLock, where the write thread swaps
            // them, so GetCurrentPatterns waits even for a request that is only queued, and a list
            // goes either to a thread that will still swap it in or to a fresh thread.
            lock (_bufferLock)
            {
                _isSendFinished = false;
                if (patternListSendingBuffer != null)
                {
                    // A newer list replaces any list still pending, so only the most recent
                    // request queued during a send is sent.
                    patternListPendingBuffer = patternList;
                }
                else
                {
                    patternListSendingBuffer = patternList;
                    // A thread that found no pending list has left its loop; it is let end, so
                    // that a fresh one is made below.
                    _writeThread?.Join();
                }
            }

            // No thread has been created yet on the first call.
            if (_writeThread == null)
            {
                _writeThread = new Thread(_setDevice);
            }

            // A Thread cannot be started twice, so one that has finished is replaced by a new one.
            if (_writeThread.ThreadState == ThreadState.Stopped)
            {
                _writeThread.Abort();
                _writeThread = new Thread(_setDevice);
            }

            // A thread that is still running is left alone; it takes the pending list when it
            // swaps buffers.
            if (_writeThread.ThreadState == ThreadState.Unstarted)
            {
                _writeThread.Start();
            }
        }

        // 刷新當前燈狀態並取得
        public static void GetCurrentPatterns()
        {
            // 若thread正在執行，則先將thread執行完
            // 增加timeout防止卡死
            uint timeout = 100;
            // timeout = 0        --> has timeout, write not complete.
            // timeout = 1~99     --> pass, write complete.
            if (_writeThread != null)
            {
                // Waits at most 100 × 10 ms, about one second, for the write thread; on timeout
                // the status query is sent anyway.
                while (_isSendFinished == false)
                {
                    timeout--;
                    Thread.Sleep(10);
                    if (timeout == 0)
                        break;
                }
            }

            if (IsDeviceConnected == true)
            {
                // The reply is not read here; DataReceivedHandler receives it, parses it and
                // raises CurrentStatusChanged.
                DeviceWrite(ConvertStringtoUTF8ByteArray("STA?" + '\n'));
            }
            else
            {
                throw new Exception("[Error] please connect device first.");
            }
            SendCommandDelayTime();
        }

        // 進行當前controller ID的確認
        public static string GetControllerIdentifier()
        {
            // The handler is detached so that the reply stays in the port buffer for DeviceRead
            // below instead of being consumed by DataReceivedHandler; it is attached again before
            // returning.
            ReadEventClose();

            if (IsDeviceConnected == true)
            {
                // The device is given the command delay to answer before the reply is read.
                DeviceWrite(ConvertStringtoUTF8ByteArray("ID?" + '\n'));
                SendCommandDelayTime();
            }
            else
            {
                throw new Exception("[Error] please connect device first.");
            }

            // DeviceRead takes whatever bytes are pending without waiting, so a reply slower than
            // the command delay comes back empty or partial.
            string str = ConvertUTF8ByteArrayToString(DeviceRead());
            ReadEventOpen();
            return str;
        }

        // Reset all pattern.
        public bool ResetAllPattern()
        {
            if (IsDeviceConnected == true)
            {
                DeviceWrite(ConvertStringtoUTF8ByteArray("RST" + '\n'));
                SendCommandDelayTime();
                // Flags and caches are reset locally without a status query; they match the device
                // only if RST restores the values seeded below.
                _isPattern8 = false;
                _isPattern9 = false;
                // The device is back at its default patterns and palettes, so the cache is seeded
                // again as the constructor seeds it.
                foreach (char c in _ledChannelType)
                {
                    _LEDStatus[Convert.ToByte(c)] = new LedPattern(Convert.ToByte(c), 0x01, 0x00, 0x05, 0x01, 0x01);
                }
                _paletteStatus = new List<byte> { 0x00, 0x00, 0x00, 0x00, 0x60, 0xA0, 0x00 };
            }
            // Returns true even when no device is connected and nothing was sent.
            return true;
        }

        // 取得當前介面index
        public static byte GetNowLEDPatternIndex()
        {
            // Pattern 8 is checked first, so it wins if both flags are set; 0x00 means neither
            // mode is active.
            if (_isPattern8 == true)
            {
                return 0x08;
            }
            else if (_isPattern9 == true)
            {
                return 0x09;
            }
            else
            {
                return 0x00;
            }
        }

        // 將controller 100%OFF，關閉自動播放以及加上button disable
        public static bool DisableAll()
        {
            // With no port object nothing is sent, and true is still returned.
            if (IsDeviceConnected == true)
            {
                // deal with pattern 8 and pattern 9.
                if (_isPattern8 == true)
                {
                    // The exit helpers already wait the command delay, so each exit is followed by
                    // two delays before BTN:0 is written.
                    ExitPattern8();
                    SendCommandDelayTime();
                }
                else if (_isPattern9 == true)
                {
                    ExitPattern9();
                    SendCommandDelayTime();
                }

                // Disable All.
                DeviceWrite(ConvertStringtoUTF8ByteArray("BTN:0" + '\n'));
                SendCommandDelayTime();
            }
            return true;
        }

        // 啟用auto play以及加上button enable
        public static bool EnableAll()
        {
            if (IsDeviceConnected == true)
            {
                DeviceWrite(ConvertStringtoUTF8ByteArray("BTN:1" + '\n'));
                SendCommandDelayTime();
            }
            return true;
        }

        // 設定controller的vid與pid
        public static void SetDeviceInfo(string vid, string pid)
        {
            // Ignored while a port object exists; disconnect first, and the next ConnectToDevice
            // searches with the new IDs.
            if (IsDeviceConnected == false)
            {
                _vid = vid;
                _pid = pid;
            }
        }

        // APP端設定指令送出後等待的時間
        public static void SetSendCommandDelayTime(int delaytime = 100)
        {
            // Also sets the wait at the start of DataReceivedHandler and before
            // GetControllerIdentifier reads its reply.
            _sendCommandDelayTime = delaytime;
        }

        // 傳出指令後等待幾毫秒
        public static void SendCommandDelayTime()
        {
            // Blocks the calling thread, which may be the write thread, the caller of a public
            // command or the serial event thread.
            Thread.Sleep(_sendCommandDelayTime);
        }


        // enter pattern 9.
        private static bool EnterPattern9()
        {
            // Sends A, P, 9 and a newline, the same form as a pattern command, setting channel A
            // to pattern 9; nothing is sent when the flag is already set.
            if (_isPattern9 != true)
            {
                byte[] messageEnd = ConvertStringtoUTF8ByteArray("\n");
                uint sendResult = DeviceWrite(CombineByteArray(ConvertStringtoUTF8ByteArray("A"),
                                                               ConvertStringtoUTF8ByteArray("P"),
                                                               ConvertStringtoUTF8ByteArray("9"),
                                                               messageEnd));
                SendCommandDelayTime();
                // DeviceWrite returns the message length, so this fails only for an empty message;
                // a failed serial write throws from DeviceWrite instead.
                if (sendResult <= 0)
                {
                    throw new Exception("[Error] write data to device.");
                }
                // Only the flag changes here; _LEDStatus keeps its entry for channel A.
                _isPattern9 = true;
                return true;
            }
            return false;
        }

        // exit pattern 9.
        private static bool ExitPattern9()
        {
            // Sends B, P, 1 and a newline, which in the pattern-command form sets channel B to
            // pattern 1, and clears the flag without touching _LEDStatus.
            if (_isPattern9 == true)
            {
                byte[] messageEnd = ConvertStringtoUTF8ByteArray("\n");
                uint sendResult = DeviceWrite(CombineByteArray(ConvertStringtoUTF8ByteArray("B"),
                                                               ConvertStringtoUTF8ByteArray("P"),
                                                               ConvertStringtoUTF8ByteArray("1"),
                                                               messageEnd));
                SendCommandDelayTime();
                if (sendResult <= 0)
                {
                    throw new Exception("[Error] write data to device.");
                }
                _isPattern9 = false;
                return true;
            }
            return false;
        }

        // exit pattern 8.
        private static bool ExitPattern8()
        {
            // Sends A, P, 1 and a newline, setting channel A to pattern 1 in the pattern-command
            // form, and clears the flag without touching _LEDStatus.
            if (_isPattern8 == true)
            {
                byte[] messageEnd = ConvertStringtoUTF8ByteArray("\n");
                uint sendResult = DeviceWrite(CombineByteArray(ConvertStringtoUTF8ByteArray("A"),
                                                               ConvertStringtoUTF8ByteArray("P"),
                                                               ConvertStringtoUTF8ByteArray("1"),
                                                               messageEnd));
                SendCommandDelayTime();
                if (sendResult <= 0)
                {
                    throw new Exception("[Error] write data to device.");
                }
                _isPattern8 = false;
                return true;
            }
            return false;
        }

        // 設定device pattern
        private static void SetTheDevice()
        {
            // Runs on the write thread; each pass sends one list, and the loop repeats while
            // SetLEDPattern has queued another.
            while (patternListSendingBuffer != null)
            {
                // Collects each entry's error codes in list order, with an empty list for an entry
                // that passed.
                List<List<byte>> RecordError = new List<List<byte>>();
                try
                {
                    foreach (LedPattern ledPattern in patternListSendingBuffer)
                    {
                        List<byte[]> outRange = new List<byte[]>();
                        List<byte> parameterError = new List<byte>();

                        // deal with pattern 9.
                        if ((_isPattern9 == true) && (ledPattern.channel != 0x41) && (ledPattern.patternIndex != 9))
                        {
                            ExitPattern9();
                            SendCommandDelayTime();
                        }

                        // deal with pattern 8.
                        if (_isPattern8 == true)
                        {
                            // Any index but 8 leaves pattern 8 first; a further pattern 8 entry is
                            // checked with the pattern 8 rules as well.
                            if (ledPattern.patternIndex != 8)
                            {
                                ExitPattern8();
                                SendCommandDelayTime();
                            }
                            else
                            {
                                // The general check just below adds its errors to these.
                                parameterError = CheckPatternEightParameters(ledPattern);
                            }
                        }

                        // check parameters
                        parameterError.AddRange(CheckPatternParameters(ledPattern));
                        // An entry with any error code sends nothing and leaves both caches
                        // unchanged, though an exit from pattern 8 or 9 may already have been
                        // sent; the loop goes on with the next entry.
                        if (parameterError.Count == 0)
                        {
                            // Check if need enter pattern 9.
                            if (ledPattern.patternIndex == 9)
                            {
                                // EnterPattern9 writes directly and throws on failure, which ends
                                // this pass like a failed command.
                                EnterPattern9();
                            }

                            // Translate commands.
                            outRange = TranslateLedPatternToMsg(ledPattern);
                        }

                        // Send commands.
                        foreach (byte[] l in outRange)
                        {
                            // Commands go out one at a time with the delay after each; the caches
                            // were updated when the commands were built, so a write that throws
                            // leaves them holding the new values.
                            if (DeviceWrite(l) <= 0)
                            {
                                throw new Exception("[Error] write data to device.");
                            }
                            SendCommandDelayTime();
                        }
                        // An exception from DeviceWrite skips the rest of this list (see the catch
                        // below).
                        RecordError.Add(parameterError);

                        // pattern 8 只接受單一pattern
                        if (ledPattern.patternIndex == 8)
                        {
                            // The remaining entries of this list are dropped, not deferred to a
                            // later pass.
                            break;
                        }

                    }
                }
                catch (Exception)
                {
                    // A write that fails, such as a timeout or a port that is gone, ends this pass. The
                    // buffers are still swapped or released below, so the thread ends normally.
                }
                // Under the lock SetLEDPattern uses, a pending list becomes the sending list and
                // the loop runs again; otherwise the thread clears the sending list, marks the
                // send finished and exits, so the next SetLEDPattern starts a new thread.
                lock (_bufferLock)
                {
                    if (patternListPendingBuffer != null)
                    {
                        patternListSendingBuffer = patternListPendingBuffer;
                        patternListPendingBuffer = null;
                        _isSendFinished = false;
                    }
                    else
                    {
                        patternListSendingBuffer = null;
                        _isSendFinished = true;
                        return;
                    }
                }
            }
        }

        // 將string轉換為UTF8
        private static byte[] ConvertStringtoUTF8ByteArray(string rawData)
        {
            return Encoding.UTF8.GetBytes(rawData);
        }

        // 將UTF8轉換為string
        private static string ConvertUTF8ByteArrayToString(byte[] rawData)
        {
            return Encoding.UTF8.GetString(rawData);
        }

        // 將ledpattern格式轉換為character list
        private static List<byte[]> TranslateLedPatternToMsg(LedPattern ledPattern)
        {
            // Returns only the commands whose values differ from the caches, in the order pattern,
            // palette, brightness, rainbow, speed, and updates both caches to the new values
            // before anything is written.
            List<byte[]> sysAckList = new List<byte[]>();
            // Pattern 8 is always sent and stored under channel A, so the channel is forced before
            // the command prefix and the cache key are taken from it.
            if (ledPattern.patternIndex == 8)
            {
                ledPattern.channel = 0x41;
            }
            // A channel byte of 0x42 becomes "B", so channel[0] is again 0x42 and serves as both
            // the command prefix and the cache key.
            byte[] channel = ConvertStringtoUTF8ByteArray(Convert.ToChar(ledPattern.channel).ToString());
            LedPattern nowPatternParameters = _LEDStatus[channel[0]];
            byte[] patternIndex = ConvertStringtoUTF8ByteArray(ledPattern.patternIndex.ToString());

            // 有設定到pattern
            byte[] messageEnd = ConvertStringtoUTF8ByteArray("\n");

            // pattern 8.
            if (ledPattern.patternIndex == 8)
            {
                // Pattern 8 yields at most the P and V commands; palette, rainbow and speed are
                // not sent for it, and the flag is set before any write.
                _isPattern8 = true;
                if (ledPattern.patternIndex != nowPatternParameters.patternIndex)
                {
                    byte[] commandPorP = ConvertStringtoUTF8ByteArray("P");
                    byte[] thirdResult = CombineByteArray(channel, commandPorP, patternIndex, messageEnd);
                    sysAckList.Add(thirdResult);
                }
                if (ledPattern.maxBrightness != nowPatternParameters.maxBrightness)
                {
                    byte[] thirdResult = CombineByteArray(channel,
                                                          ConvertStringtoUTF8ByteArray("V:"),
                                                          ConvertStringtoUTF8ByteArray(ledPattern.maxBrightness.ToString()),
                                                          messageEnd);
                    sysAckList.Add(thirdResult);
                }
                // Save the parameters of led pattern in dictionary.
                _LEDStatus[channel[0]] = ledPattern;
                return sysAckList;
            }
            // Any other index clears the pattern 8 flag here, while the commands are still being
            // built.
            _isPattern8 = false;

            // pattern command.
            if (ledPattern.patternIndex != nowPatternParameters.patternIndex)
            {
                byte[] commandPorP = ConvertStringtoUTF8ByteArray("P");
                byte[] thirdResult = CombineByteArray(channel, commandPorP, patternIndex, messageEnd);
                sysAckList.Add(thirdResult);
            }

            // palette command.
            int paletteTypeNumberElement = ledPattern.palette.Count();
            // The palette count picks the set: a one-palette count updates C1 to C4 according to
            // the channel, a two-palette-type count updates C5 to C7, and any other count sends no
            // palette command.
            if (paletteTypeNumberElement == _ledPatternType.LedPatternTypeOnePaletteNums)
            {
                // Palette commands carry no channel prefix; the number picks the slot, e.g.
                // channel B with palette 0x20 against a cached 0x00 sends "C2:32\n" and stores
                // 0x20 at index 1.
                if (ledPattern.channel == 0x41)
                {
                    if (ledPattern.palette[0] != _paletteStatus[0])
                    {
                        _paletteStatus[0] = ledPattern.palette[0];
                        byte[] thirdResult = CombineByteArray(ConvertStringtoUTF8ByteArray("C1:"),
                                                              ConvertStringtoUTF8ByteArray(ledPattern.palette[0].ToString()),
                                                              messageEnd);
                        sysAckList.Add(thirdResult);
                    }
                }
                else if (ledPattern.channel == 0x42)
                {
                    if (ledPattern.palette[0] != _paletteStatus[1])
                    {
                        _paletteStatus[1] = ledPattern.palette[0];
                        byte[] thirdResult = CombineByteArray(ConvertStringtoUTF8ByteArray("C2:"),
                                                              ConvertStringtoUTF8ByteArray(ledPattern.palette[0].ToString()),
                                                              messageEnd);
                        sysAckList.Add(thirdResult);
                    }
                }
                else if (ledPattern.channel == 0x43)
                {
                    if (ledPattern.palette[0] != _paletteStatus[2])
                    {
                        _paletteStatus[2] = ledPattern.palette[0];
                        byte[] thirdResult = CombineByteArray(ConvertStringtoUTF8ByteArray("C3:"),
                                                              ConvertStringtoUTF8ByteArray(ledPattern.palette[0].ToString()),
                                                              messageEnd);
                        sysAckList.Add(thirdResult);
                    }
                }
                else if (ledPattern.channel == 0x44)
                {
                    if (ledPattern.palette[0] != _paletteStatus[3])
                    {
                        _paletteStatus[3] = ledPattern.palette[0];
                        byte[] thirdResult = CombineByteArray(ConvertStringtoUTF8ByteArray("C4:"),
                                                              ConvertStringtoUTF8ByteArray(ledPattern.palette[0].ToString()),
                                                              messageEnd);
                        sysAckList.Add(thirdResult);
                    }
                }
            }
            else if (paletteTypeNumberElement == _ledPatternType.LedPatternTypeTwoPaletteNums)
            {
                // Slots 4 to 6 are not per channel, so a pattern of this kind on any channel reads
                // and writes the same three cache entries.
                if (ledPattern.palette[0] != _paletteStatus[4])
                {
                    _paletteStatus[4] = ledPattern.palette[0];
                    byte[] thirdResult = CombineByteArray(ConvertStringtoUTF8ByteArray("C5:"),
                                                          ConvertStringtoUTF8ByteArray(ledPattern.palette[0].ToString()),
                                                          messageEnd);
                    sysAckList.Add(thirdResult);
                }

                if (ledPattern.palette[1] != _paletteStatus[5])
                {
                    _paletteStatus[5] = ledPattern.palette[1];
                    byte[] thirdResult = CombineByteArray(ConvertStringtoUTF8ByteArray("C6:"),
                                                          ConvertStringtoUTF8ByteArray(ledPattern.palette[1].ToString()),
                                                          messageEnd);
                    sysAckList.Add(thirdResult);
                }
                if (ledPattern.palette[2] != _paletteStatus[6])
                {
                    _paletteStatus[6] = ledPattern.palette[2];
                    byte[] thirdResult = CombineByteArray(ConvertStringtoUTF8ByteArray("C7:"),
                                                          ConvertStringtoUTF8ByteArray(ledPattern.palette[2].ToString()),
                                                          messageEnd);
                    sysAckList.Add(thirdResult);
                }
            }

            // Maxbrightness command.
            // 255 as mean it is uninstall.
            if ((ledPattern.maxBrightness != LEDPatternDefaultValueSettings.ParametersDefaultValue) &&
                (ledPattern.maxBrightness != nowPatternParameters.maxBrightness))
            {
                // Example: brightness 3 on channel A against a cached 5 gives "AV:3\n"; a value of
                // 255 never produces a command.
                byte[] fourthResult = CombineByteArray(channel,
                                                       ConvertStringtoUTF8ByteArray("V:"),
                                                       ConvertStringtoUTF8ByteArray(ledPattern.maxBrightness.ToString()),
                                                       messageEnd);
                sysAckList.Add(fourthResult);
            }

            // Rainbow command
            // 255 as mean it is uninstall.
            if ((ledPattern.rainBow != LEDPatternDefaultValueSettings.ParametersDefaultValue) &&
                (ledPattern.rainBow != nowPatternParameters.rainBow))
            {
                // R carries the rainbow value, which CheckPatternParameters limits to 0, 1 or 255,
                // e.g. "CR:1\n" for channel C.
                byte[] fourthResult = CombineByteArray(channel,
                                                       ConvertStringtoUTF8ByteArray("R:"),
                                                       ConvertStringtoUTF8ByteArray(ledPattern.rainBow.ToString()),
                                                       messageEnd);
                sysAckList.Add(fourthResult);
            }

            // Speed command
            // 255 as mean it is uninstall.
            if ((ledPattern.speed != LEDPatternDefaultValueSettings.ParametersDefaultValue) &&
                (ledPattern.speed != nowPatternParameters.speed))
            {
                // D carries the speed, e.g. speed 2 on channel D gives "DD:2\n".
                byte[] fourthResult = CombineByteArray(channel,
                                                       ConvertStringtoUTF8ByteArray("D:"),
                                                       ConvertStringtoUTF8ByteArray(ledPattern.speed.ToString()),
                                                       messageEnd);
                sysAckList.Add(fourthResult);
            }
            // Save the parameters of led pattern in dictionary.
            _LEDStatus[channel[0]] = ledPattern;
            // The whole incoming pattern replaces the cache entry, including fields left at 255,
            // so a later real value for such a field is compared against 255 and sent.
            return sysAckList;
        }

        // 檢查ledpattern有沒有正確，parameter的設定是否有不在該pattern範圍內
        private static List<byte> CheckPatternParameters(LedPattern ledPattern)
        {
            // Each failing rule adds one code, so one pattern can yield several; an empty list
            // lets SetTheDevice translate and send the entry.
            List<byte> outParameterRecord = new List<byte>();

            // Only A to D, bytes 0x41 to 0x44, are valid channels.
            if (ledPattern.channel < 0x41 || ledPattern.channel > 0x44)
            {
                outParameterRecord.Add(0x01);
            }
            if (ledPattern.patternIndex < 0 || ledPattern.patternIndex > 0x09)
            {
                outParameterRecord.Add(0x02);
            }
            // 255 skips the check and leaves the field unchanged on the device; any other value
            // must be 0 to 5.
            if (ledPattern.maxBrightness != LEDPatternDefaultValueSettings.ParametersDefaultValue)
            {
                if (ledPattern.maxBrightness < 0 || ledPattern.maxBrightness > 0x05)
                {
                    outParameterRecord.Add(0x03);
                }
            }
            // Rainbow accepts only 0, 1 or 255.
            if (ledPattern.rainBow != LEDPatternDefaultValueSettings.ParametersDefaultValue && ledPattern.rainBow != 1 && ledPattern.rainBow != 0)
            {
                outParameterRecord.Add(0x05);
            }
            if (ledPattern.speed != LEDPatternDefaultValueSettings.ParametersDefaultValue)
            {
                if (ledPattern.speed < 0 || ledPattern.speed > 0x05)
                {
                    outParameterRecord.Add(0x06);
                }
            }
            return outParameterRecord;
        }

        // 依照patternindex是否要檢查pattern9
        private List<byte> CheckPatternNineParameters(LedPattern ledPattern)
        {
            // Rules for pattern 9: channel must be A, index 0 to 7, and speed must be left at 255;
            // brightness and rainbow are checked only for channel A.
            List<byte> outParameterRecord = new List<byte>();
            if (ledPattern.channel != 0x41)
            {
                outParameterRecord.Add(0x01);
            }
            if (ledPattern.patternIndex < 0 || ledPattern.patternIndex > 0x07)
            {
                outParameterRecord.Add(0x02);
            }
            if (ledPattern.channel == 0x41)
            {
                if (ledPattern.maxBrightness != LEDPatternDefaultValueSettings.ParametersDefaultValue)
                {
                    if (ledPattern.maxBrightness < 0 || ledPattern.maxBrightness > 0x05)
                    {
                        outParameterRecord.Add(0x03);
                    }
                }
                if (ledPattern.rainBow != LEDPatternDefaultValueSettings.ParametersDefaultValue && ledPattern.rainBow != 1 && ledPattern.rainBow != 0)
                {
                    outParameterRecord.Add(0x05);
                }
                if (ledPattern.speed != LEDPatternDefaultValueSettings.ParametersDefaultValue)
                {
                    outParameterRecord.Add(0x06);
                }
            }
            return outParameterRecord;
        }

        // 依照pattern8檢查是否不能有H/R/D(speed)的設定
        private static List<byte> CheckPatternEightParameters(LedPattern ledPattern)
        {
            // Rules while pattern 8 is active: index 1 to 8, and for index 8 no palette, rainbow
            // or speed, with brightness 0 to 5 or 255.
            List<byte> outParameterRecord = new List<byte>();
            if ((ledPattern.patternIndex < 0x01) || (ledPattern.patternIndex > 0x08))
            {
                outParameterRecord.Add(0x02);
            }
            if (ledPattern.patternIndex == 8)
            {
                if (ledPattern.maxBrightness != LEDPatternDefaultValueSettings.ParametersDefaultValue)
                {
                    if ((ledPattern.maxBrightness < 0x00) || (ledPattern.maxBrightness > 0x05))
                    {
                        outParameterRecord.Add(0x03);
                    }
                }
                if (ledPattern.palette.Count != 0)
                {
                    outParameterRecord.Add(0x04);
                }
                if (ledPattern.rainBow != LEDPatternDefaultValueSettings.ParametersDefaultValue)
                {
                    outParameterRecord.Add(0x05);
                }
                if (ledPattern.speed != LEDPatternDefaultValueSettings.ParametersDefaultValue)
                {
                    outParameterRecord.Add(0x06);
                }
            }
            return outParameterRecord;
        }

        // 將device傳出的訊息轉換為ledpattern
        private static LedStatus TranslateMsgToLedPattern(byte[] messageList, uint receiveMessageLength)
        {
            // Parses the last full status reply in the buffer, refreshes _paletteStatus,
            // _LEDStatus and the mode flags from it, and returns the channel patterns with the
            // button state; a malformed reply throws.
            LedStatus ledPatterns = new LedStatus();

            List<LedPattern> ledpatternList = new List<LedPattern>();
            string[] strBuffer = ConvertUTF8ByteArrayToString(messageList).Split(new[] { ',', '\n' });
            LedPattern templedPattern;
            string[] data = new string[receiveMessageLength];

            // The field count must equal receiveMessageLength*i-(i-1) for some i from 1 to 19, or
            // this throws; e.g. for a length of 10, counts 10, 19 and 28 pass and 15 throws.
            for (int i = 1; i < 20; i++) // 用來確認是否接收到正確command格式
            {
                if (strBuffer.Length == (receiveMessageLength * i) - (i - 1))
                {
                    break;
                }
                if (i == 19)
                {
                    throw new Exception("[Error]wrong return message");
                }
            }
            // The last receiveMessageLength fields are used, so with 19 fields and a length of 10,
            // data gets fields 9 to 18 and any earlier reply is ignored.
            int lastReplyStart = strBuffer.Length - (int)receiveMessageLength;
            // data[i] = strBuffer[1]~strBuffer[24]
            for (int i = 0; i < receiveMessageLength; i++)
            {
                data[i] = strBuffer[lastReplyStart + i];
            }
            // Convert.ToByte throws on a field that is not a number from 0 to 255, which rejects
            // the reply; all palettes are parsed before any cache changes.
            byte palette1 = Convert.ToByte(data[ReceiveMessageOffsetSettings.C1PaletteOffset]);
            byte palette2 = Convert.ToByte(data[ReceiveMessageOffsetSettings.C2PaletteOffset]);
            byte palette3 = Convert.ToByte(data[ReceiveMessageOffsetSettings.C3PaletteOffset]);
            byte palette4 = Convert.ToByte(data[ReceiveMessageOffsetSettings.C4PaletteOffset]);
            byte palette5 = Convert.ToByte(data[ReceiveMessageOffsetSettings.C5PaletteOffset]);
            byte palette6 = Convert.ToByte(data[ReceiveMessageOffsetSettings.C6PaletteOffset]);
            byte palette7 = Convert.ToByte(data[ReceiveMessageOffsetSettings.C7PaletteOffset]);

            // Update the palette status.
            _paletteStatus[0] = palette1;
            _paletteStatus[1] = palette2;
            _paletteStatus[2] = palette3;
            _paletteStatus[3] = palette4;
            _paletteStatus[4] = palette5;
            _paletteStatus[5] = palette6;
            _paletteStatus[6] = palette7;

            // Build and update led pattern.
            uint count = 0;
            // Channel c at position count reads its index from data[count] and each other field
            // count places past that field's offset.
            foreach (char c in _ledChannelType)
            {
                // data前面四個為patternindex data[0..3]--
                byte patternIndex = Convert.ToByte(data[count]);
                byte brightness = Convert.ToByte(data[count + ReceiveMessageOffsetSettings.MaxBrightnessOffset]);
                byte speed = Convert.ToByte(data[count + ReceiveMessageOffsetSettings.PatternSpeedOffset]);
                byte rainbow = Convert.ToByte(data[count + ReceiveMessageOffsetSettings.RainBowOffset]);
                byte palette1NeedChange = Convert.ToByte(data[count + ReceiveMessageOffsetSettings.C1PaletteOffset]);
                // The index range picks what is kept: index zero keeps only channel and index, up
                // to OneMax the channel's own palette with brightness, rainbow and speed, up to
                // TwoMax the shared C5 to C7 with brightness and speed, below ThreeMax only
                // brightness, and anything else C1 with brightness and rainbow.
                if (patternIndex == _ledPatternType.LedPatternTypeZeroIndex)
                {
                    templedPattern = new LedPattern(Convert.ToByte(c), patternIndex);
                }
                else if ((patternIndex > _ledPatternType.LedPatternTypeZeroIndex) &&
                         (patternIndex <= _ledPatternType.LedPatternTypeOneMaxIndex))
                {
                    templedPattern = new LedPattern(Convert.ToByte(c), patternIndex, palette1NeedChange,
                                                    brightness, rainbow, speed);
                }
                else if (patternIndex > _ledPatternType.LedPatternTypeOneMaxIndex &&
                         patternIndex <= _ledPatternType.LedPatternTypeTwoMaxIndex)
                {
                    templedPattern = new LedPattern(Convert.ToByte(c), patternIndex, palette5, palette6, palette7,
                                                    brightness, speed);
                }
                else if (patternIndex > _ledPatternType.LedPatternTypeTwoMaxIndex &&
                         patternIndex < _ledPatternType.LedPatternTypeThreeMaxIndex)
                {
                    templedPattern = new LedPattern(Convert.ToByte(c), patternIndex, brightness);
                }
                else
                {
                    templedPattern = new LedPattern(Convert.ToByte(c), patternIndex, palette1, brightness,
                                                    rainbow);
                }
                ledpatternList.Add(templedPattern);
                _LEDStatus[Convert.ToByte(c)] = templedPattern;
                count++;
                // These flags are only set here, never cleared, so a reply without pattern 8 or 9
                // keeps an earlier flag.
                if (patternIndex == 8)
                {
                    _isPattern8 = true;
                }
                if (patternIndex == 9)
                {
                    _isPattern9 = true;
                }
            }
            ledPatterns.LedPatternList = ledpatternList;
            BntStatus buttonStatus;
            // Split removes only the newline, so a field ending a line keeps its carriage return
            // and is compared as "1\r" or "0\r"; anything else gives NotSetting.
            if (data[DataReaderObjectSettings.ReceivedBtnIndex] == "1\r")
            {
                buttonStatus = BntStatus.On;
            }
            else if (data[DataReaderObjectSettings.ReceivedBtnIndex] == "0\r")
            {
                buttonStatus = BntStatus.Off;
            }
            else
            {
                buttonStatus = BntStatus.NotSetting;
            }
            ledPatterns.ButtonStatus = buttonStatus;
            return ledPatterns;
        }

        // 合併多組byte
        private static byte[] CombineByteArray(params byte[][] bytesArrayList)
        {
            // Allocates once for the total length and copies the parts in order, e.g. "C1:", "32"
            // and "\n" become "C1:32\n".
            byte[] buffer = new byte[bytesArrayList.Sum(a => a.Length)];
            int offset = 0;

            foreach (var bytes in bytesArrayList)
            {
                Buffer.BlockCopy(bytes, 0, buffer, offset, bytes.Length);
                offset += bytes.Length;
            }
            return buffer;
        }

        // 取得controller的實例
        public static SerialDeviceAccess GetSerialDeviceAccessInstance
        {
            // Double-checked creation: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both passed the outer test from constructing
            // twice.
            get
            {
                if (_serialDeviceAccess == null)
                {
                    lock (_singletonCreationLock)
                    {
                        if (_serialDeviceAccess == null)
                        {
                            _serialDeviceAccess = new SerialDeviceAccess();
                        }
                    }
                }
                return _serialDeviceAccess;
            }
        }

        /// <summary>
        /// The static caches are created only here, so the instance getter must run before any
        /// static call that reads _LEDStatus or _paletteStatus.
        /// </summary>
        private SerialDeviceAccess()
        {
            _serialPort = null;
            _LEDStatus = new Dictionary<byte, LedPattern>();
            // Indexes 0 to 6 stand for palettes C1 to C7, in the order TranslateLedPatternToMsg
            // and status replies use.
            _paletteStatus = new List<byte>();
            _sendCommandDelayTime = 100;

            // Set the default status.
            // default parameters
            foreach (char c in _ledChannelType)
            {
                // Each channel starts on pattern 1; ResetAllPattern restores the same values.
                _LEDStatus.Add(Convert.ToByte(c),
                               new LedPattern(Convert.ToByte(c), 0x01, 0x00, 0x05, 0x01, 0x01));
            }

            // keep seven palette current color parameter value
            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x60);
            _paletteStatus.Add(0xA0);
            _paletteStatus.Add(0x00);

            _isPattern8 = false;
            _isPattern9 = false;
        }

        #region device read & write api.

        private static void ReadEventOpen()
        {
            // Each call adds another subscription, so calls must stay paired with ReadEventClose
            // or the handler runs more than once per event.
            _serialPort.DataReceived += DataReceivedHandler;
        }
        private static void ReadEventClose()
        {
            _serialPort.DataReceived -= DataReceivedHandler;
        }

        // 當controller傳訊息到app
        private static void DataReceivedHandler(
            object sender,
            SerialDataReceivedEventArgs e)
        {
            // 等待device傳出完整的值，避免沒收到完整資訊(在device暫停讀寫操作)
            SendCommandDelayTime();

            // Exactly 7 pending bytes are taken as a button message, since "BTN:1\r\n" is 7
            // characters; any other count is handled as a status reply.
            int bytesToRead = _serialPort.BytesToRead;
            if (bytesToRead == 7)
            {
                // 按鈕狀態改變
                string buttonMessage = _serialPort.ReadExisting();
                if (buttonMessage == "BTN:1\r\n")
                {
                    BtnStatusChanged(BntStatus.On);
                }
                if (buttonMessage == "BTN:0\r\n")
                {
                    BtnStatusChanged(BntStatus.Off);
                    return;
                }
            }
            else
            {
                // 等待接收的資料量不再變化
                int bytesToReadAfter = _serialPort.BytesToRead;
                // Polls every 10 ms until the pending count stops changing between two reads, so a
                // reply still arriving is read in one piece as long as its gaps are shorter than
                // the poll.
                while (bytesToRead != bytesToReadAfter)
                {
                    bytesToRead = _serialPort.BytesToRead;
                    Thread.Sleep(10);
                    bytesToReadAfter = _serialPort.BytesToRead;
                }

                // A short, partial or malformed reply throws here and is dropped in the catch, as
                // nothing on this serial event thread would catch it.
                try
                {
                    // stream decode
                    byte[] messageList = DeviceRead();
                    if (messageList.Length <= 1)
                    {
                        throw new Exception("[Error] receive fail.");
                    }
                    // 讀device當前各個氛圍燈狀態為多少
                    LedStatus getStatus = TranslateMsgToLedPattern(messageList, DataReaderObjectSettings.CurrentPatternsParametersNum);
                    CurrentStatusChanged(getStatus);
                }
                catch (Exception)
                {
                }
            }
        }

        // 讀取device傳出的資訊
        private static byte[] DeviceRead()
        {
            // Takes all pending text in one read and returns it UTF-8 encoded; with nothing
            // pending it returns an empty array rather than waiting.
            if (_serialPort.BytesToRead >= 1)
            {
                string inputMessage = _serialPort.ReadExisting();
                return Encoding.UTF8.GetBytes(inputMessage);
            }
            return new byte[] { };
        }

        // 寫入指令與參數到device
        private static uint DeviceWrite(byte[] message)
        {
            // SerialPort.Write blocks and throws a TimeoutException after the 500 ms WriteTimeout;
            // the return value is always the message length.
            _serialPort.Write(message, 0, message.Length);
            return (uint)message.Length;
        }

        #endregion  // device read & write api.

        private static bool IsDeviceConnected
        {
            get
            {
                // True once a port object exists, whether or not it is open.
                return (_serialPort != null);
            }
        }

        // 連接到DEVICE
        private static bool InitializeDevice()
        {
            // Finds the port by VID and PID, creates and configures it and attaches the handler,
            // but leaves opening to OpenDevice.
            string serialPortName = GetSerialPortName();
            if (serialPortName != null)
            {
                _serialPort = new SerialPort();
                SerialPortSetting(serialPortName);
                ReadEventOpen();
                return true;
            }
            return false;
        }

        private static void SerialPortSetting(string SerialPortName)
        {
            _serialPort.PortName = SerialPortName;
            // 9600 baud, 8 data bits, no parity, one stop bit and no flow control; reads and
            // writes time out after 500 ms.
            _serialPort.BaudRate = 9600;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.Handshake = Handshake.None;
            _serialPort.ReadTimeout = 500;
            _serialPort.WriteTimeout = 500;
        }

        // 讀取device連線的port
        private static string GetSerialPortName()
        {
            // Scans every Plug and Play entity through WMI; only entries whose caption contains
            // "(COM" and whose device id holds both "VID_" and "PID_" are considered.
            ManagementObjectSearcher finder = new ManagementObjectSearcher("SELECT * FROM WIN32_PnPEntity");
            ManagementObjectCollection collection = finder.Get();
            foreach (ManagementObject manageObject in collection)
            {
                if ((manageObject["Caption"] != null) &&
                    manageObject["Caption"].ToString().Contains("(COM"))
                {
                    string deviceName = manageObject["Caption"].ToString();

                    // 解析PNP訊息
                    string WSID_deviceID = manageObject["deviceid"].ToString();
                    int iLocation = WSID_deviceID.IndexOf("VID_");
                    int iLocationPID = WSID_deviceID.IndexOf("PID_");
                    if (iLocation != -1 && iLocationPID != -1)
                    {
                        // Takes the four characters after each marker, e.g. a device id containing
                        // "VID_067B&PID_2323" gives 067B and 2323.
                        string WSVID = WSID_deviceID.Substring(iLocation + 4).Substring(0, 4);
                        string WSPID = WSID_deviceID.Substring(iLocationPID + 4).Substring(0, 4);
                        if ((WSVID == _vid) && (WSPID == _pid))
                        {
                            // The port name is cut from the caption between "(" and ")", e.g. a
                            // caption ending "(COM3)" gives "com3"; the first match is returned,
                            // and null when none matches.
                            int iPPOBegin = deviceName.IndexOf("(COM");
                            int iPPOEnd = deviceName.IndexOf(")", iPPOBegin);
                            return deviceName.Substring(iPPOBegin + 1,
                                                        iPPOEnd - iPPOBegin - 1).Replace("COM", "com");
                        }
                    }
                }
            }
            return null;
        }

        // 開啟裝置
        private static bool OpenDevice()
        {
            if (_serialPort != null)
            {
                // SerialPort.Open throws when the port is in use or missing, and that exception
                // propagates out of ConnectToDevice.
                _serialPort.Open();
                return true;
            }
            return false;
        }

        // 關閉裝置
        private static void CloseDevice()
        {
            if (_serialPort != null)
            {
                // Clearing the reference makes IsDeviceConnected false.
                _serialPort.Close();
                _serialPort = null;
            }
        }
    }
}
