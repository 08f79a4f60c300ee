/*
 * Names each physical LED position; Error is -1 and PowerButton is 0.
 */
namespace NucLedMgr.Models
{
    public enum LedType { Error = -1, PowerButton, Hdd, Skull, Eyes, Front1, Front2, Front3 }
}
