/*
 * Sorts a duration into one of eleven 2-second labels. IntervalForTime compares the value against
 * ten ascending thresholds in turn and returns the label of the first threshold it falls below.
 */
namespace Brirolin.Shared.Analytics
{
    public sealed class TimeIntervals
    {
        public const string LessThanTwo = "<2s";
        public const string TwoToFour = "2s-4s";
        public const string FourToSix = "4s-6s";
        public const string SixToEight = "6s-8s";
        public const string EightToTen = "8s-10s";
        public const string TenToTwelve = "10s-12s";
        public const string TwelveToFourteen = "12s-14s";
        public const string FourteenToSixteen = "14s-16s";
        public const string SixteenToEighteen = "16s-18s";
        public const string EighteenToTwenty = "18s-20s";
        public const string GreaterThanTwenty = ">20s";

        /// <summary>
        /// Each threshold is 1000 times the seconds shown in its label (Two is 2000 for "2s"), so
        /// IntervalForTime expects milliseconds.
        /// </summary>
        public const long Two = 2000;
        public const long Four = 4000;
        public const long Six = 6000;
        public const long Eight = 8000;
        public const long Ten = 10000;
        public const long Twelve = 12000;
        public const long Fourteen = 14000;
        public const long Sixteen = 16000;
        public const long Eighteen = 18000;
        public const long Twenty = 20000;

        /// <summary>
        /// Every test is a strict less-than, so a boundary value goes to the upper bucket: 1999
        /// gives "&lt;2s", 2000 gives "2s-4s", and 20000 or more gives "&gt;20s". Negative values
        /// pass the first test and give "&lt;2s".
        /// </summary>
        public static string IntervalForTime(long time)
        {
            if (time < Two) { return LessThanTwo; }
            if (time < Four) { return TwoToFour; }
            if (time < Six) { return FourToSix; }
            if (time < Eight) { return SixToEight; }
            if (time < Ten) { return EightToTen; }
            if (time < Twelve) { return TenToTwelve; }
            if (time < Fourteen) { return TwelveToFourteen; }
            if (time < Sixteen) { return FourteenToSixteen; }
            if (time < Eighteen) { return SixteenToEighteen; }
            if (time < Twenty) { return EighteenToTwenty; }
            return GreaterThanTwenty;
        }
    }
}
