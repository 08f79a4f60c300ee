/*
 * Numbers four lighting zones from 0, with Error set to -1 outside them.
 */
namespace NucLedMgr.Arduino.Models
{
    public enum MonsterCoveZone
    {
        Error = -1,
        Skull = 0,
        BottomLeft = 1,
        BottomRight = 2,
        BottomFront = 3
    }
}
