// Stands in for the outside FFT library's EQParam: one equalizer band as the program stores it
// (indexes into the tables) and as it hands it to the curve view (values in Hz / dB / Q).
using System;

namespace FFT
{
    [Serializable]
    public class EQParam
    {
        public double Freq;
        public double Gain;
        public double QValue;
        public int TypeFilter;
        public byte ByPass;
        public int FreqIndex;
        public int GainIndex;
        public int QIndex;
        public int TypeIndex;

        public void copyFromEq(EQParam o)
        {
            Freq = o.Freq;
            Gain = o.Gain;
            QValue = o.QValue;
            TypeFilter = o.TypeFilter;
            ByPass = o.ByPass;
            FreqIndex = o.FreqIndex;
            GainIndex = o.GainIndex;
            QIndex = o.QIndex;
            TypeIndex = o.TypeIndex;
        }
    }
}
