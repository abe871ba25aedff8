/*
 * Spans, from a single day to all time, that a period can be chosen from.
 */
namespace Nortabex
{
    internal enum AvailablePeriods
    {
        Day,
        Week,
        Month,
        Year,
        Alltime
    }
}
