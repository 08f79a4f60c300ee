namespace PeripheralSettingsMgr.Models
{
    /// <summary>
    /// Specifies the type of sleep/wake.
    /// </summary>
    /// <remarks> 0:None, 1:Sleep, 2:Wake </remarks>
    public enum SleepWakeType
    {
        /// <summary>
        /// No explicit values are given, so order sets them: None 0, Sleep 1, Wake 2; reordering
        /// changes stored numbers.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None,
        [System.ComponentModel.Description("Sleep")]
        Sleep,
        [System.ComponentModel.Description ("Wake")]
        Wake
    }
}
