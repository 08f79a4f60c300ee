/*
 * Stands in for the serial LED controller. No port is opened, and pattern commands only update an
 * in-memory record of four channels, A to D. That record is handed back through the
 * CurrentStatusChanged event. Callers get the one shared instance from
 * GetSerialDeviceAccessInstance, call SetLEDPattern, GetCurrentPatterns, EnableAll or DisableAll,
 * and listen to the event for the result. SetLEDPattern and ResetAllPattern share two mode flags
 * with the private enter and exit helpers: pattern 8 takes over all channels, and pattern 9 takes
 * over B to D. The three-colour patterns 5, 6 and 7 share one palette across channels.
 */
using SerialDeviceAccessLibrary;


using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.SerialCommunication;

namespace NucLedMgr.Arduino.Models
{
    
    public class SerialDeviceAccessMock
    {

        /*
        A container to store the current status of the LEDs per channel
        */
        private readonly Dictionary<byte, LedPattern> _LEDStatus;
        private readonly List<byte> _paletteStatus;
        /// <summary>
        /// Wait used by SendCommandDelayTime; it is readonly and set to 100 ms in the constructor.
        /// </summary>
        private readonly int _sendCommandDelayTime;
        /// <summary>
        /// True while pattern 8 is applied to every channel; set by EnterPattern8 and cleared by
        /// ExitPattern8 or ResetAllPattern.
        /// </summary>
        private bool _isPattern8;
        /// <summary>
        /// True while pattern 9 is applied to channels B, C and D; cleared by ExitPattern9 or
        /// ResetAllPattern.
        /// </summary>
        private bool _isPattern9;

        public SerialDeviceAccessMock()
        {
            _LEDStatus = new Dictionary<byte, LedPattern>();
            _paletteStatus = new List<byte>();

            _sendCommandDelayTime = 100;

            // _ledChannelType is filled by its field initializer, which runs before this body, so
            // the loop sees A to D. The same LedPattern object goes into both _currentPatterns and
            // _LEDStatus, so edits made through _currentPatterns show in the dictionary too.
            foreach (var i in _ledChannelType)
            {
                var ledPattern = new LedPattern(Convert.ToByte(i), 1, 0, 5, 1, 1);
                _currentPatterns.Add(ledPattern);
                _LEDStatus.Add(Convert.ToByte(i), ledPattern);
            }

            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x00);
            _paletteStatus.Add(0x60);
            _paletteStatus.Add(0xa0);
            _paletteStatus.Add(0x00);

            
            BtnStatusChanged?.Invoke(BntStatus.NotSetting);
            _isPattern8 = false;
            _isPattern9 = false;
        }

        // Serial port setup
        public void SetDeviceInfo(string vid, string pid)
        {
        }

        private readonly object _readCancelLock = new object();

        // create instance of ledPatternType
        private readonly LEDPatternType _ledPatternType = new LEDPatternType();

        // create instance of Errordict
        private readonly ErrorDict _errorDict = new ErrorDict();
        private readonly List<char> _ledChannelType = new List<char> {'A', 'B', 'C', 'D'};

        private readonly List<LedPattern> _currentPatterns = new List<LedPattern>();

        private BntStatus _buttonStatus = BntStatus.NotSetting;

        public bool ConnectToDevice()
        {
            return true;
        }

        public void DisconnectFromDevice()
        {
            // Nothing to do
        }

        public delegate void BtnStatusChangedHandler(BntStatus bntStatus);

        public delegate void CurrentStatusChangedHandler(LedStatus getStatus);

        public event BtnStatusChangedHandler BtnStatusChanged;

/// <summary>
/// This event serves to return the LED Patter Status per channel 
/// persisted by the container when queried.
/// </summary>
        public event CurrentStatusChangedHandler CurrentStatusChanged;


        private static readonly object _singletonCreationLock = new object();
        private static SerialDeviceAccessMock _serialDeviceAccess;

        /// <summary>
        /// One shared instance, built on the first read, as the real device access keeps.
        /// </summary>
        public static SerialDeviceAccessMock GetSerialDeviceAccessInstance
        {
            get
            {
                // The lock stops two threads that read this property for the first time from each
                // building an instance.
                lock (_singletonCreationLock)
                {
                    if (_serialDeviceAccess == null)
                        _serialDeviceAccess = new SerialDeviceAccessMock();
                }
                return _serialDeviceAccess;
            }
        }

        public LEDPatternType GetSupportedPatterns()
        {
            return _ledPatternType;
        }

        public string TranslateErrorToString(byte errorNum)
        {
            return _errorDict.MsgErrorDict[errorNum];
        }

        /// <summary>
        /// Puts channels B to D on pattern 9 with rainbow on and speed 255, and channel A on
        /// pattern 1 with rainbow off. Returns false and changes nothing when the mode is already
        /// active.
        /// </summary>
        private bool EnterPattern9()
        {
            if (!_isPattern9)
            {
                foreach (var item in _currentPatterns)
                    if (item.channel == 'A')
                    {
                        item.patternIndex = 1;
                        item.rainBow = 0;
                        item.speed = 5;
                        item.maxBrightness = 5;
                        item.palette = new List<byte>{0x00};
                    }
                    else
                    {
                        item.patternIndex = 9;
                        item.rainBow = 1;
                        item.speed = 255;
                        item.maxBrightness = 5;
                        item.palette = new List<byte>{0x00};
                    }

                _isPattern9 = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaves pattern 9 by putting every channel, A included, back to pattern 1, speed 5,
        /// brightness 5, rainbow off and palette {0x00}. Returns false when the mode was not
        /// active.
        /// </summary>
        private bool ExitPattern9()
        {
            if (_isPattern9)
            {
                foreach (var item in _currentPatterns)
                {
                    item.patternIndex = 1;
                    item.rainBow = 0;
                    item.speed = 5;
                    item.maxBrightness = 5;
                    item.palette = new List<byte>{0x00 };
                }

                _isPattern9 = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works like EnterPattern9, but puts all four channels on pattern 8.
        /// </summary>
        private bool EnterPattern8()
        {
            if (!_isPattern8)
            {
                foreach (var item in _currentPatterns)
                {
                    item.patternIndex = 8;
                    item.rainBow = 1;
                    item.speed = 255;
                    item.maxBrightness = 5;
                    item.palette = new List<byte>{0x00 };
                }

                _isPattern8 = true;
                return true;
            }

            return false;
        }

        private bool ExitPattern8()
        {
            if (_isPattern8)
            {
                foreach (var item in _currentPatterns)
                {
                    item.patternIndex = 1;
                    item.rainBow = 0;
                    item.speed = 5;
                    item.maxBrightness = 5;
                    item.palette = new List<byte>{0x00 };
                }

                _isPattern8 = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies each requested pattern in order to the channel it names. It then raises
        /// CurrentStatusChanged once with all four channels and the button state, even when the
        /// list is empty.
        /// </summary>
        public void SetLEDPattern(List<LedPattern> patternList)
        {
            foreach (var ledPattern in patternList)
            {
                // A non-9 entry for B, C or D ends pattern 9 mode, but an entry for A does not.
                // Exiting resets every channel first, and the copy loop below then overwrites only
                // the named channel.
                if (_isPattern9 && ledPattern.channel != 'A' && ledPattern.patternIndex != 9) ExitPattern9();
                // Any entry other than 8 ends pattern 8 mode, whatever its channel.
                if (_isPattern8 && ledPattern.patternIndex != 8) ExitPattern8();

                // Patterns 8 and 9 span several channels, so the entry's own settings are ignored
                // and the loop stops. Later entries are not applied, though the status event still
                // fires. Example: [A:8, B:3] leaves all channels on 8 and B's request unapplied.
                if (ledPattern.patternIndex == 8)

                {
                    EnterPattern8();
                    break;
                }

                if (ledPattern.patternIndex == 9)

                {
                    EnterPattern9();
                    break;
                }
                
                if (ThreeColorPattern(ledPattern.patternIndex))
                {
                    // When some channel already runs the same three-colour pattern, the incoming
                    // palette replaces the palette of every channel on pattern 5, 6 or 7. Example:
                    // with A on 5 with palette P, a request B:5 with palette Q gives A palette Q,
                    // and B gets Q below.
                    var tmpPattern = _currentPatterns
                        .FirstOrDefault(x => x.patternIndex == ledPattern.patternIndex);
                    if (tmpPattern != null)
                        if (ledPattern.patternIndex != tmpPattern.patternIndex)
                        {
                            var currentPalette = CurrentThreeColorPalette();
                            if (currentPalette != null) ledPattern.palette = currentPalette;
                        }
                        else
                        {
                            foreach (var pattern in _currentPatterns)
                                if (ThreeColorPattern(pattern.patternIndex))
                                    pattern.palette = ledPattern.palette;
                        }
                }


                // Copies every setting of the request onto the stored channel with the same
                // letter. A letter outside A to D matches nothing and is dropped.
                foreach (var pattern in _currentPatterns)
                    if (pattern.channel == ledPattern.channel)
                    {
                        pattern.patternIndex = ledPattern.patternIndex;
                        pattern.rainBow = ledPattern.rainBow;
                        pattern.speed = ledPattern.speed;
                        pattern.maxBrightness = ledPattern.maxBrightness;
                        pattern.palette = ledPattern.palette;
                    }
            }

            var setChange = new LedStatus
            {
                LedPatternList = _currentPatterns,
                ButtonStatus = _buttonStatus
            };
            CurrentStatusChanged?.Invoke(setChange);
        }

        private bool ThreeColorPattern(byte PatternIndex)
        {
            if (PatternIndex == 0x05 || PatternIndex == 0x06 || PatternIndex == 0x07)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the palette of the first channel, in A to D order, that is on a three-colour
        /// pattern, or null when none is.
        /// </summary>
        private List<byte> CurrentThreeColorPalette()
        {
            List<byte> list = null;
            foreach (var pattern in _currentPatterns)
                if (ThreeColorPattern(pattern.patternIndex))
                {
                    list = pattern.palette;
                    break;
                }

            return list;
        }

        /// <summary>
        /// Reports rather than returns: the channels and button state arrive only through
        /// CurrentStatusChanged, so nothing is seen without a handler attached.
        /// </summary>
        public void GetCurrentPatterns()
        {
            var setChange = new LedStatus
            {
                LedPatternList = _currentPatterns,
                ButtonStatus = _buttonStatus
            };
            CurrentStatusChanged?.Invoke(setChange);
        }

        public string GetControllerIdentifier()
        {
            return "TestId";
        }

        /// <summary>
        /// Puts every channel on pattern 1 and clears both mode flags without raising
        /// CurrentStatusChanged. Listeners see the change only on the next call that raises the
        /// event. Unlike the exit helpers, it sets rainbow to 1.
        /// </summary>
        public bool ResetAllPattern()
        {
            // Set the current pattern to OFF
            foreach (var item in _currentPatterns)
            {
                item.patternIndex = 1;
                item.rainBow = 1;
                item.speed = 5;
                item.maxBrightness = 5;
                item.palette = new List<byte>{0x00};
            }

            _isPattern8 = false;
            _isPattern9 = false;


            return true;
        }

        public bool DisableAll()
        {
            // Off is disabled and On is enabled here; the NotSetting set in the constructor is
            // neither.
            _buttonStatus = BntStatus.Off;
            // DisableAll and EnableAll change only the button state; the channel patterns are
            // reported as they stand.
            var setChange = new LedStatus
            {
                LedPatternList = _currentPatterns,
                ButtonStatus = _buttonStatus
            };
            CurrentStatusChanged?.Invoke(setChange);
            return true;
        }

        public bool EnableAll()
        {
            _buttonStatus = BntStatus.On;
            var setChange = new LedStatus
            {
                LedPatternList = _currentPatterns,
                ButtonStatus = _buttonStatus
            };
            CurrentStatusChanged?.Invoke(setChange);
            return true;
        }
        
        public void SetSendCommandDelayTime(int delaytime = 100)
        {
            
        }

        public void ConfigureConnectedDevice(uint baudRate = 9600, SerialParity parity = SerialParity.None,
            SerialStopBitCount serialStopBitCount = SerialStopBitCount.One,
            SerialHandshake serialHandshake = SerialHandshake.None, ushort dataBits = 8)
        {
        }

        /// <summary>
        /// Awaits _sendCommandDelayTime, which stays at the constructor's 100 ms.
        /// </summary>
        public async Task SendCommandDelayTime()
        {
            await Task.Delay(_sendCommandDelayTime);
        }
    }
}
