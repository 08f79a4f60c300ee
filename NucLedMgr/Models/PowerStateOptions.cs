/*
 * Names the power-state choices; none is 0, so it is the default value.
 */
namespace NucLedMgr.Models
{
    public enum PowerStateOptions { none, s0, s3, readyMode, s5 }
}
