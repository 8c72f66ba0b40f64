/*
 * Fixed sizes of the matrix unit (channels, inputs, EQ bands, Dante routing outputs) and the EQ
 * lookup tables the beans turn stored indexes into curve parameters with. The frequency and gain
 * tables are those of the FFT drawing library, so an index means the same value everywhere.
 */
using System;
using FFT;

namespace LanleVio.common
{
    public static class Final
    {
        public const int MAX_CH = 24;
        public const int MAX_IN_CH = 12;
        public const int EQ_MAX = 10;
        public const int MAX_DEV_OUTS = 8;

        /// <summary>
        /// Default FreqIndex per band: the eight peak bands an octave apart from 63 Hz to 8 kHz, then
        /// the high pass at the bottom (20 Hz) and the low pass at the top (20 kHz) of FreqTable.
        /// </summary>
        public static int[] inital_freq_ary = { 50, 80, 110, 140, 170, 200, 230, 260, 0, 300 };

        public static double[] FreqTable = FFTConstaint.FreqTable;
        public static double[] EqGain = FFTConstaint.EqGain;
    }

    public static class StrValueTables
    {
        /// <summary>
        /// Q per QIndex 0..92 (the Q spinners' range), in 1/12-octave steps around the default
        /// index 35, Q 1.41 (one octave): 0.19 .. 38.1.
        /// </summary>
        public static double[] QVFactorTable = BuildQTable();

        private static double[] BuildQTable()
        {
            double[] t = new double[93];
            for (int i = 0; i < t.Length; i++)
            {
                double q = Math.Sqrt(2) * Math.Pow(2, (i - 35) / 12.0);
                t[i] = Math.Round(q, q < 10 ? 2 : 1);
            }
            return t;
        }
    }
}
