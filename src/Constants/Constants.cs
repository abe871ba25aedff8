/*
 * Holds app-wide shared values: base interval lengths, morning and night times of day, the brand
 * colors with their pale background variants, per-currency amounts, a trash amount and a set of
 * diaper-change milestone counts.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Nortabex
{
    
    public static class Constants
    {
        public const double BaseDayInterval = 9000, BasePottyInterval = 2400, BaseNightInterval = 21600;
        /// <summary>
        /// Morning is 06:00 and Night is 20:00, as time-of-day offsets.
        /// </summary>
        public static readonly TimeSpan
            Morning = new TimeSpan(6,0,0),
        Night = new TimeSpan(20, 0, 0);

        public static Color TurquoiseNortabex = Color.FromRgb(0, 156, 179);

        public static Color GrayNortabex = Color.FromRgb(73, 73, 73);

        //colors: Rgb: 71, 178, 125
        public static Color GreenNortabex = Color.FromRgb(71, 178, 125);

        //colors: Rgb: 255, 206, 0
        public static Color YellowNortabex = Color.FromRgb(255, 206, 0);

        //colors: Rgb: 236, 95, 97
        public static Color RedNortabex = Color.FromRgb(236, 95, 97);

        public static double TrashProduced = 0.04;
        /// <summary>
        /// Item1 holds the amount and Item2 the currency symbol.
        /// </summary>
        public static Tuple<double, string> MoneySparedCS = new Tuple<double, string>(5, "Kč");
        public static Tuple<double, string> MoneySparedInternational = new Tuple<double, string>(0.3, "€");

        /// <summary>
        /// Being a set, a count can be checked for membership directly.
        /// </summary>
        public static HashSet<int> diaperChangeMilestones = new HashSet<int> { 100, 500, 1000, 2000, 3000, 4000, 5000 };
        /// <summary>
        /// Channels are given as 0 to 1 fractions, so 156/255 and 179/255 rebuild the
        /// TurquoiseNortabex hue at 0.08 alpha.
        /// </summary>
        public static Color BackgroundTurquoiseNortabex = Color.FromRgba(0d, 156d / 255, 179d / 255, 0.08);
        public static Color BackgroundGreenNortabex = Color.FromRgb(167, 212, 193);
        public static Color BackgroundYellowNortabex = Color.FromRgb(245, 226, 153);
        public static Color BackgroundRedNortabex = Color.FromRgb(249, 201, 203);
        public static Color BackgroundGreyNortabex = Color.FromHex("#f6f7f8");
    }

}
