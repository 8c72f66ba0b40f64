/*
 * Holds level readings: 24 signal and 24 compressor values plus 12 gate values, all starting at
 * zero.
 */
using System;
using Lib.Controls;

namespace LanleVio.bean
{
    [Serializable]
    public class Meter
    {
        public int[] sigMeter;
        public int[] compMeter;
        public int[] gateMeter;
        public Meter()
        {
            gateMeter = new int[12];
            compMeter = new int[24];
            sigMeter = new int[24];
        }
    }
}
