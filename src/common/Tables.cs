/*
 * Value tables of the pages. A stored index picks the display string (str* / Str* tables) and, for
 * typed input, CommonUtil.search / searchOpp finds the index of the nearest value in the matching
 * numeric table, so each string table and its numeric table have the same length and order.
 */
using System;
using FFT;
using LanleVio.common;
using LanleVio.Util;

namespace LanleVio
{
    public static class Tables
    {
        public const int NAME_TYPE_DEV = SubNameWindow.DEV;
        public const int NAME_TYPE_ZONE = SubNameWindow.ZONE;
        /// <summary>Colour code of the selected RM output buttons (BrushUtil.FreshBtnColor).</summary>
        public const int OutPutBtnId = BrushUtil.GREEN;

        // EQ: the same tables as the FFT drawing; 301 frequencies, 73 gains (index 36 = 0 dB), 93 Qs.
        public static double[] FreqTable = FFTConstaint.FreqTable;
        public static double[] EqGain = FFTConstaint.EqGain;
        public static double[] QVFactorTable = StrValueTables.QVFactorTable;
        public static string[] strFreqTable = Format(FreqTable, f => f < 100 ? f.ToString("0.0")
            : f < 1000 ? f.ToString("0") : (f / 1000).ToString(f < 10000 ? "0.00" : "0.0") + "k");
        public static string[] strGainTable = Format(EqGain, g => g.ToString("0.0") + "dB");
        public static string[] strQFactorTable = Format(QVFactorTable, q => q.ToString(q < 10 ? "0.00" : "0.0"));
        // Types of the peak bands (TypeIndex 0..2; 1 and 2 are the shelves DspPage shows as LSF/HSF).
        public static string[] FILTERS = { "PEQ", "LSF", "HSF" };

        // Dynamics: attack (default index 8 = 10 ms) and release (default index 11 = 200 ms) in ms.
        public static double[] NoiseAttackTimeIndex = { 1, 2, 3, 4, 5, 6, 7, 8, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100, 150, 200 };
        public static double[] strNoiseReleseTableIndex = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 150, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1500, 2000, 3000, 4000, 5000 };
        public static string[] StrAttackTable = Format(NoiseAttackTimeIndex, v => v + "ms");
        public static string[] StrReleaseTable = Format(strNoiseReleseTableIndex, v => v + "ms");
        // Ratio x:1 per index; the last one, 11, is "Limit" (DspPage searches 11 for it).
        public static double[] strNoiseRatioTableStrIndex = CNoiseGateAjustControl.strNoiseRatioTableStrIndex;
        public static string[] StrCRatioTable = Format(strNoiseRatioTableStrIndex,
            r => r >= 11 ? "Limit" : r.ToString(r < 10 ? "0.0" : "0") + ":1");
        public static string[] StrGRatioTable = StrCRatioTable;
        // Compressor make-up gain per limit_gain (dynGSlider 0..190): 0 .. 19 dB in 0.1 dB steps.
        public static string[] StrCompGainTable = Range(191, i => (i * 0.1).ToString("0.0") + "dB");

        // Input sensitivity of the mic inputs, highest first (searched with searchOpp).
        public static int[] SensitivityInt = { 0, -10, -20, -30, -40, -50 };
        public static string[] Sensitivity = Range(SensitivityInt.Length, i => SensitivityInt[i] + "dBu");

        /// <summary>
        /// Gain the FBC slider and text show: the channel gain scale of the program, 0.5 dB steps
        /// from -80 dB (index 0) to +15 dB (index 190).
        /// </summary>
        public static decimal[] ChFGainTable = Range(191, i => i * 0.5m - 80);

        // Channel pairs: Single_Map gives the first channel of pair i, Comm_Map the pair of a channel.
        public static int[] Single_Map = Range(Final.MAX_CH / 2, i => i * 2);
        public static int[] Comm_Map = Range(Final.MAX_CH, i => i / 2);
        public static string[] LINK_TEXT = Range(Final.MAX_CH, i => ChName(i & ~1) + " + " + ChName(i | 1));

        // Auto-mixer / ducker active time per slider value 0..190, in 10 ms steps.
        public static string[] Duck_AcTime_Tables = Range(191, i => i * 10 + "ms");

        // GPI control (SelectedIndex = Gpi.ctrl; the unit adds 16 while active) and the hint per GainPage.GetGpiType.
        public static string[] GPI_CTRL = { "Disable", "Input Priority", "All Mute", "Emergency" };
        public static string[] GPI_TYPE_HINTS = { "", "GPI1 Input Priority", "GPI1 Emergency Priority", "GPI1 All Mute",
            "GPI2 Input Priority", "GPI2 Emergency Priority", "GPI2 All Mute" };
        public static string[] SYS_INPUT = Range(Final.MAX_IN_CH, i => ChName(i));
        public static string[] SYS_RELAY = { "Disable", "GPI1", "GPI2", "Emergency", "All Mute" };

        // Dante transmitter outputs: shown names and the channel labels sent in a subscription.
        public static string[] STR_DANTE_OUT = Range(Final.MAX_DEV_OUTS, i => "NET-OUT" + (i + 1).ToString("00"));
        public static string[] STR_DANTE_OUT_SEND = Range(Final.MAX_DEV_OUTS, i => "D-OUT" + (i + 1).ToString("00"));

        // Wall panel lock: mode 0 = auto; screen time index 0..2 (sent as 1, 3, 6 minutes).
        public static string[] LockMode = { "Auto", "Manual" };
        public static int[] LOCK_TIME_MAX = { 0, 1, 2 };
        public static string[] LockTime = { "1min", "3min", "6min" };

        private static string ChName(int ch)
        {
            return (ch < Final.MAX_IN_CH ? "IN" : "OUT") + (ch % Final.MAX_IN_CH + 1).ToString("00");
        }

        private static T[] Range<T>(int n, Func<int, T> f)
        {
            T[] t = new T[n];
            for (int i = 0; i < n; i++)
                t[i] = f(i);
            return t;
        }

        private static string[] Format(double[] values, Func<double, string> f)
        {
            return Range(values.Length, i => f(values[i]));
        }
    }

    public static class CFinal
    {
        public static string[] strChFGainTable = Array.ConvertAll(Tables.ChFGainTable, g => (double)g + "dB");
        // High/low pass kinds of bands 8 and 9, in the order of FFTConstaint.XoverType.
        public static string[] strHL_FILTER = { "OFF", "12dB", "24dB", "36dB", "48dB" };
    }

    public static class CUlitity
    {
        public static int limitValue(int value, int max, int min)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static double fRound(double value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }
    }

    public static class CNoiseGateAjustControl
    {
        public static double[] strNoiseRatioTableStrIndex = { 1, 1.2, 1.4, 1.6, 1.8, 2, 2.5, 3, 3.5, 4, 5, 6, 7, 8, 9, 10, 11 };
    }

    public static class CDelayControl
    {
        /// <summary>Delay in ms to the stored sample count at 48 kHz (DspPage shows count / 48).</summary>
        public static int decodeDelayvalue(double ms)
        {
            return (int)Math.Round(ms * 48, MidpointRounding.AwayFromZero);
        }
    }
}
