// Stands in for the outside FFT library's XChannelFFTDataGenerator: keeps the band parameters of
// one channel, hands them to an FFTDrawer and computes the magnitude response the drawer plots.
using System;

namespace FFT
{
    public class XChannelFFTDataGenerator
    {
        internal readonly EQParam[] bands;
        internal readonly double[] freqTable;
        internal readonly double[] gainTable;
        internal readonly double[] sampleFreqs;

        // n is the number of points of the plotted curve, log-spaced over the frequency table.
        public XChannelFFTDataGenerator(int bandCount, double[] freq, double[] gain, int n)
        {
            bands = new EQParam[bandCount];
            for (int i = 0; i < bandCount; i++)
                bands[i] = new EQParam();
            freqTable = freq;
            gainTable = gain;
            sampleFreqs = new double[n];
            double lo = Math.Log(freq[0]), hi = Math.Log(freq[freq.Length - 1]);
            for (int i = 0; i < n; i++)
                sampleFreqs[i] = Math.Exp(lo + (hi - lo) * i / (n - 1));
        }

        public void setEQParam(EQParam p, int band, FFTDrawer d)
        {
            bands[band].copyFromEq(p);
            d.InvalidateVisual();
        }

        public void setOneFFTAdapter(FFTDrawer d, int band)
        {
            d.adapter = this;
            d.oneBand = band;
        }

        public void setFFTAdapter(FFTDrawer d)
        {
            d.adapter = this;
            d.oneBand = -1;
        }

        // Response in dB of one band at frequency f (analog prototypes of the usual biquads).
        internal double BandDb(int band, double f)
        {
            EQParam p = bands[band];
            if (p.ByPass != 0 || p.TypeFilter == FFTConstaint.FILTER_FLAT || p.Freq <= 0)
                return 0;
            double x = f / p.Freq, x2 = x * x;
            double a = Math.Pow(10, p.Gain / 40);
            switch (p.TypeFilter)
            {
                case FFTConstaint.FILTER_PEAK:
                    {
                        double q = p.QValue > 0 ? p.QValue : Math.Sqrt(0.5);
                        double num = Sq(1 - x2) + Sq(x * a / q), den = Sq(1 - x2) + Sq(x / (a * q));
                        return 10 * Math.Log10(num / den);
                    }
                case FFTConstaint.FILTER_LOW_SHELF:
                case FFTConstaint.FILTER_HIGH_SHELF:
                    {
                        double s = Sq(Math.Sqrt(a) * x / Math.Sqrt(0.5));
                        double low = Sq(a - x2) + s, high = Sq(1 - a * x2) + s;
                        double r = p.TypeFilter == FFTConstaint.FILTER_LOW_SHELF ? low / high : high / low;
                        return 10 * Math.Log10(a * a * r);
                    }
                default:
                    {
                        // Pass band: the last band is the low pass, the others the high pass.
                        int order = 2 * (p.TypeFilter - FFTConstaint.FILTER_HIGH_SHELF);
                        double ratio = band == bands.Length - 1 ? x : 1 / x;
                        return -10 * Math.Log10(1 + Math.Pow(ratio, 2 * order));
                    }
            }
        }

        internal double SumDb(double f, bool showLess)
        {
            double db = 0;
            for (int i = 0; i < bands.Length; i++)
                if (!FFTDrawer.IsHidden(i, showLess))
                    db += BandDb(i, f);
            return db;
        }

        private static double Sq(double v)
        {
            return v * v;
        }
    }
}
