using System.Runtime.Serialization;
using System.Windows.Media;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace NucLedMgr.Models
{
    /// <summary>
    /// Data-contract model for a LED's CPU indicator setting. Only the three members below are
    /// serialized.
    /// </summary>
    [DataContract]
    public class CpuIndicator
    {
        #region Properties
        [DataMember]
        public LedType LedType { get; set; }

        [DataMember]
        public bool? GreenToRed { get; set; }

        [DataMember]
        public Color CustomColor { get; set; }
        #endregion

        #region Constructors
        public CpuIndicator(LedType ledType, bool? greenToRed)
        {
            LedType = ledType;
            GreenToRed = greenToRed;
        }
        #endregion
    }
}
