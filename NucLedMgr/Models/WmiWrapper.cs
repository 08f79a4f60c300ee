/*
 * Static helpers that query and set LED settings through a WMI call delegate. Every request is a
 * four-byte argument sent to one of five named methods. Every reply is read as a status byte
 * followed by data, and only NO_ERROR counts as success. The low-level methods take the delegate
 * as a parameter; the high-level ones bind it to WMIFunctions.WMICall, cast LED and indicator
 * enums to bytes, and turn bitmask replies into lists of enum values. Failures surface as false,
 * null, an empty array or list, or an Error enum value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Infrastructure.Models;

namespace NucLedMgr.Models
{
    public static class WmiWrapper
    {
        /// <summary>
        /// Method names passed as the delegate's first argument; QueryLed and NewGetLedStatus each
        /// serve several sub-functions, chosen by the first argument byte.
        /// </summary>
        private const string QUERY_LED_FUNCTION_NAME = "QueryLed";
        private const string GET_LED_STATUS_FUNCTION_NAME = "NewGetLedStatus";
        private const string SET_LED_INDICATOR_FUNCTION_NAME = "SetIndicatorOptionLedType";
        private const string SET_LED_INDICATOR_CONTROL_ITEMS_FUNCTION_NAME = "SetValueIndicatorOptionLedType";
        private const string SAVE_BIOS_DEFAULTS_FUNCTION_NAME = "AppNotify";

        // From LED_Mgt_Constants.h "Response byte (irrespective of function)
        public static byte NO_ERROR = 0x00;                 //	Success
        /// <summary>
        /// None of these codes besides NO_ERROR is checked here; any other status simply becomes a
        /// failure result.
        /// </summary>
        public static byte FUNCTION_NOT_SUPPORTED = 0xe1;	//	Function is not supported by current CPU configuration.
        public static byte UNDEFINED_DEVICE = 0xe2;	        //	Undefined Device
        public static byte EC_NO_RESPONSE = 0xe3;	        //	EC no Response
        public static byte INVALID_PARAMETER = 0xe4;	    //	Input Parameter is invalid
        public static byte UNEXPECTED_ERROR = 0xef;	        //	Occur unexpected error	

        public static bool SetIndicatorOption(byte Led, byte Indicator, WMIFunctions.WMICallDelegate WMI)
        {
            // Led and indicator fill the first two bytes; the last two stay zero.
            byte[] arg = { Led, Indicator, 0, 0 };
            byte[] responseData = WMI(SET_LED_INDICATOR_FUNCTION_NAME, arg, null);

            // An empty reply counts as failure rather than throwing.
            if (responseData.Length >= 1 && responseData[0] == NO_ERROR)
            {
                return true;
            }
            return false;
        }

        public static bool SetIndicatorControlOption(byte Led, byte Indicator, byte Index, byte Value, WMIFunctions.WMICallDelegate WMI)
        {
            // Same layout as SetIndicatorOption, with the control-item index and its new value in
            // the last two bytes.
            byte[] arg = { Led, Indicator, Index, Value};
            byte[] responseData = WMI(SET_LED_INDICATOR_CONTROL_ITEMS_FUNCTION_NAME, arg, null);

            if (responseData.Length >= 1 && responseData[0] == NO_ERROR)
            {
                return true;
            }
            return false;
        }

        public static byte[] GetLEDTypes(WMIFunctions.WMICallDelegate WMI)
        {
            // Sub-function 0 of QueryLed names no LED and asks which LED types exist.
            byte SubFunctionID = 0x00;
            byte[] arg = {SubFunctionID, 0x00, 0x00, 0x00 };

            byte[] responseData = WMI(QUERY_LED_FUNCTION_NAME, arg, null);

            // A successful reply is a status byte and three bitmask bytes; bytes past the fourth
            // are ignored, and the result is either those three bytes or an empty array.
            if (responseData != null && responseData.Length >= 4 && responseData[0] == NO_ERROR)
            {
                byte[] LedTypes = new byte[3];
                Array.Copy(responseData, 1, LedTypes, 0, 3);
                return LedTypes;
            }
            // Return an empty list
            return new byte[0];
        }

        public static byte? QueryLEDColorType(byte Led, WMIFunctions.WMICallDelegate WMI)
        {
            byte SubFunctionID = 0x01;
            byte[] arg = { SubFunctionID, Led, 0x00, 0x00 };

            byte[] responseData = WMI(QUERY_LED_FUNCTION_NAME, arg, null);

            // The colour type is the single byte after the status.
            if (responseData.Length >= 2 && responseData[0] == NO_ERROR)
            {
                return responseData[1];
            }
            return null;
        }

        public static byte[] QuerySupportedIndicators(byte Led, WMIFunctions.WMICallDelegate WMI)
        {
            // Sub-function 2 returns a bitmask of indicator types for one LED, laid out like the
            // LED-type reply.
            byte SubFunctionID = 0x02;
            byte[] arg = { SubFunctionID, Led, 0x00, 0x00 };

            byte[] responseData = WMI(QUERY_LED_FUNCTION_NAME, arg, null);

            if (responseData != null && responseData.Length >= 4 && responseData[0] == NO_ERROR)
            {
                byte[] IndicatorTypes = new byte[3];
                Array.Copy(responseData, 1, IndicatorTypes, 0, 3);
                return IndicatorTypes;
            }
            // Return an empty list
            return new byte[0];
        }

        public static byte[] QuerySupportedIndicatorControlItems(byte Led, byte Indicator, WMIFunctions.WMICallDelegate WMI)
        {
            // Sub-function 3 narrows the query to one LED and indicator and returns its
            // control-item bitmask.
            byte SubFunctionID = 0x03;
            byte[] arg = { SubFunctionID, Led, Indicator, 0x00 };

            byte[] responseData = WMI(QUERY_LED_FUNCTION_NAME, arg, null);

            if (responseData != null && responseData.Length >= 4 && responseData[0] == NO_ERROR)
            {
                byte[] ControlItems = new byte[3];
                Array.Copy(responseData, 1, ControlItems, 0, 3);
                return ControlItems;
            }
            // Return an empty list
            return new byte[0];
        }

        public static byte? GetIndicatorOption(byte Led, WMIFunctions.WMICallDelegate WMI)
        {
            // NewGetLedStatus sub-function 0 reads the indicator currently chosen for an LED.
            byte SubFunctionID = 0x00;
            byte[] arg = { SubFunctionID, Led, 0x00, 0x00 };

            byte[] responseData = WMI(GET_LED_STATUS_FUNCTION_NAME, arg, null);

            if (responseData.Length >= 2 && responseData[0] == NO_ERROR)
            {
                return responseData[1];
            }
            return null;
        }

        public static byte? GetIndicatorControlItem(byte Led, byte Indicator, byte Index, WMIFunctions.WMICallDelegate WMI)
        {
            // Sub-function 1 reads one control item, addressed by LED, indicator and index.
            byte SubFunctionID = 0x01;
            byte[] arg = { SubFunctionID, Led, Indicator, Index };

            byte[] responseData = WMI(GET_LED_STATUS_FUNCTION_NAME, arg, null);

            if (responseData.Length >= 2 && responseData[0] == NO_ERROR)
            {
                return responseData[1];
            }
            return null;
        }

        public static byte? SaveBIOSDefaults(WMIFunctions.WMICallDelegate WMI)
        {
            // AppNotify sub-function 1; on success, the byte after the status is returned as it
            // is.
            byte SubFunctionID = 0x01;
            byte[] arg = { SubFunctionID, 0x00, 0x00, 0x00 };
            byte[] responseData = WMI(SAVE_BIOS_DEFAULTS_FUNCTION_NAME, arg, null);

            if (responseData.Length >= 2 && responseData[0] == NO_ERROR)
            {
                return responseData[1];
            }
            return null;
        }

        public static List<LedType> GetSupportedLeds() 
        {
            List<LedType> supportedLEDs = new List<LedType>();
            // BitArray numbers bits from the least significant bit of each byte, so reply bytes
            // {0x05, 0x00, 0x00} set bits 0 and 2 and yield LedType values 0 and 2. A failed query
            // gives a zero-length BitArray and an empty list.
            BitArray LedTypes = new BitArray(GetLEDTypes(Infrastructure.Models.WMIFunctions.WMICall));

            for (int i = 0; i < LedTypes.Count; i++)
            {
                if (LedTypes[i] == true)
                {
                    supportedLEDs.Add((LedType)i);
                }
            }

            return supportedLEDs;
        }

        public static List<IndicatorType> GetSupportedIndicators(LedType led)
        {
            List<IndicatorType> supportedIndicators = new List<IndicatorType>();
            // Same bitmask decoding as GetSupportedLeds, applied to the LED's indicator reply; bit
            // i becomes IndicatorType i.
            BitArray IndicatorTypes = new BitArray(QuerySupportedIndicators((byte)led, Infrastructure.Models.WMIFunctions.WMICall));

            for (int i = 0; i < IndicatorTypes.Count; i++)
            {
                if (IndicatorTypes[i] == true)
                {
                    supportedIndicators.Add((IndicatorType)i);
                }
            }

            return supportedIndicators;
        }

        public static BitArray GetSupportedControlItems(LedType led, IndicatorType indicator)
        {
            // Returns the raw bitmask, 24 bits on success or 0 on failure, which the indicator
            // constructors test by index.
            return new BitArray(QuerySupportedIndicatorControlItems((byte)led, (byte)indicator, Infrastructure.Models.WMIFunctions.WMICall));
        }

        public static ColorType GetColorType(LedType led)
        {
            byte? ledVal = QueryLEDColorType((byte)led, Infrastructure.Models.WMIFunctions.WMICall);
            if (ledVal != null)
            {
                // Any reply byte is cast directly; only a failed query maps to ColorType.Error.
                return (ColorType)ledVal;
            }
            return ColorType.Error;
        }

        public static IndicatorType GetIndicator(LedType Led)
        {
            byte? value = GetIndicatorOption((byte)Led, Infrastructure.Models.WMIFunctions.WMICall);
            if (value != null)
            {
                // As with GetColorType, only a failed query maps to Error.
                return (IndicatorType)value;
            }
            return IndicatorType.Error;
        }

        public static byte? GetControlItemValue(LedType Led, IndicatorType Indicator, byte Index)
        {
            // Null means the query failed.
            return GetIndicatorControlItem((byte)Led, (byte)Indicator, Index, Infrastructure.Models.WMIFunctions.WMICall);
        }

        public static bool SetIndicator(LedType Led, IndicatorType Indicator)
        {
            return SetIndicatorOption((byte)Led, (byte)Indicator, Infrastructure.Models.WMIFunctions.WMICall);
        }

        public static bool SetControlItem(LedType Led, IndicatorType Indicator, byte Index, byte Value)
        {
            return SetIndicatorControlOption((byte)Led, (byte)Indicator, Index, Value, Infrastructure.Models.WMIFunctions.WMICall);
        }
        public static void SaveBIOSDefaults()
        {
            // The returned byte, or null on failure, is discarded.
            SaveBIOSDefaults(Infrastructure.Models.WMIFunctions.WMICall);
        }
    }
}
