/*
 * Urgency levels in rising order: Low is 0, High 1, Critical 2.
 */
namespace UpdateMgr.Enums
{
    public enum Urgency
    {
        Low,
        High,
        Critical
    }
}
