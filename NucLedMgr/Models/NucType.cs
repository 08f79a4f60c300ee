/*
 * Names the supported machine models; Error is -1 and Hades is 0.
 */
namespace NucLedMgr.Models
{
    public enum NucType { Error = -1, Hades, Phantom, Panther, Frost }
}
