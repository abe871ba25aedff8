/*
 * Kinds of timer: day and night are queried together, while potty timers are fetched and worded
 * separately.
 */
namespace Nortabex.Model.Enums
{
    public enum TypeOfTimer
    {
        day,
        night,
        potty
    }
}
