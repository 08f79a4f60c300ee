using System.ComponentModel;

namespace PeripheralSettingsMgr.Models
{
    /// <summary>
    /// Specifies the type of repeat.
    /// </summary>
    /// <remarks> 0:None, 1:Daily, 2:Weekly, 3:Monthly, 4:Yearly </remarks>
    public enum RepeatType
    {
        /// <summary>
        /// Numeric values are fixed explicitly, so stored or serialized numbers stay stable; None
        /// (0) is the default.
        /// </summary>
        [Description ("None")]
        None = 0,
        [Description("Daily")]
        Daily = 1,
        [Description("Weekly")]
        Weekly = 2,
        [Description("Monthly")]
        Monthly = 3,
        [Description("Yearly")]
        Yearly = 4
    }
}
