// Stands in for the outside FFT library's FFTConstaint: the equalizer's frequency and gain tables,
// the band count and the filter codes of the two pass bands.
using System;

namespace FFT
{
    public static class FFTConstaint
    {
        public const int CEQ_MAX = 10;

        // Kind of the high/low pass bands (the last two); its int value is the band's TypeIndex.
        public enum XoverType { Off, Slope12, Slope24, Slope36, Slope48 }

        // Filter codes as on the wire: 0 flat, 1 peak, 2 low shelf, 3 high shelf, 3 + TypeIndex pass.
        internal const int FILTER_FLAT = 0, FILTER_PEAK = 1, FILTER_LOW_SHELF = 2, FILTER_HIGH_SHELF = 3;

        // 20 Hz .. 20 kHz in 1/30 octave steps: indexes 0..300 (the program clamps FreqIndex to 300).
        public static double[] FreqTable = BuildFreqTable();

        // -18 .. +18 dB in 0.5 dB steps: index 36 is 0 dB (the flat gain the program writes).
        public static double[] EqGain = BuildGainTable();

        public static int getFilterWithType(XoverType t)
        {
            return t == XoverType.Off ? FILTER_FLAT : FILTER_HIGH_SHELF + (int)t;
        }

        private static double[] BuildFreqTable()
        {
            double[] t = new double[301];
            for (int i = 0; i < t.Length; i++)
            {
                double f = 20 * Math.Pow(1000, i / 300.0);
                t[i] = Math.Round(f, f < 100 ? 1 : 0);
            }
            return t;
        }

        private static double[] BuildGainTable()
        {
            double[] t = new double[73];
            for (int i = 0; i < t.Length; i++)
                t[i] = (i - 36) * 0.5;
            return t;
        }
    }
}
