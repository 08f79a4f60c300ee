/*
 * Describes the preset patterns. A dictionary maps each pattern digit to the parameters that
 * pattern takes, and index bounds split the patterns into groups.
 */
using System.Collections.Generic;

namespace SerialDeviceAccessLibrary
{
    public class LEDPatternType
    {
        public Dictionary<char, string> LEDPatternTypeDictionary { get; }
        public uint LedPatternTypeZeroIndex { get; }
        public uint LedPatternTypeOneMaxIndex { get; }
        public uint LedPatternTypeTwoMaxIndex { get; }
        public uint LedPatternTypeThreeMaxIndex { get; }
        public uint LedPatternTypeOnePaletteNums { get; }
        public uint LedPatternTypeTwoPaletteNums { get; }

        public LEDPatternType()
        {
            // Keys are characters, so pattern 5 is looked up as '5', not as the byte 5.
            LEDPatternTypeDictionary = new Dictionary<char, string>()
            {{'0',"None"},
             {'1', "C1 , Vx , Rtr5B , Dx" },
             {'2',"C1 , Vx , RB , Dx" },
             {'3',"C1 , Vx , RB , Dx" },
             {'4',"C1 , Vx , RB , Dx" },
             {'5',"C2 , C3 , C4 , Vx , Dx" },
             {'6',"C2 , C3 , C4 , Vx , Dx" },
             {'7', "C2 , C3 , C4 , Vx , Dx" },
             {'8', "V1" },
             {'9', "C1 , V1 , RB" }
                };

            // Patterns 1–4 form the first group, with one palette value (C1). Patterns 5–7 form
            // the second, with three values (C2–C4). Patterns 8–9 form the third, and 0 means
            // none.
            LedPatternTypeZeroIndex = 0;
            LedPatternTypeOneMaxIndex = 4;
            LedPatternTypeTwoMaxIndex = 7;
            LedPatternTypeThreeMaxIndex = 9;
            LedPatternTypeOnePaletteNums = 1;
            LedPatternTypeTwoPaletteNums = 3;
        }

    }


}
