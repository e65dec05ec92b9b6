/*
 * Battery states stored as ints: Unknown is 0, charge levels rise from Critical 1 to Full 4, and
 * Charging is 5.
 */
namespace Brirorex.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public enum BatteryStatus : int
    {
        Unknown = 0,
        Critical = 1,
        Low = 2,
        Medium = 3,
        Full = 4,
        Charging = 5
    }
}
