/*
 * Names the color models an LED supports; Error is -1 and DualAmber is 0.
 */
namespace NucLedMgr.Models
{
    public enum ColorType { Error = -1, DualAmber, DualWhite, RGB, SingleColor }
}
