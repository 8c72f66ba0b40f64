/*
 * Holds one emergency input: control, level, priority, input gain, eight output gains and a 16 by
 * 12 output selection table. Reset restores only the level and gains; ctrl, priority and
 * selections keep their values.
 */
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class Gpi
    {
        public int ctrl;
        public int inLevel;

        //优先级1：前插，2：后插
        public int priority;
        public int inGain;
        public int[] outGains = new int[8];

        /// <summary>
        ///  主机输出数，24；关联 A6： 12；
        /// </summary>
        public int[,] emgOutSel = new int[16, 12];

        public Gpi()
        {
            Reset();
        }

        public void Reset()
        {
            inLevel = 0;
            inGain = 160;
            for (int i = 0; i < outGains.Length; i++)
            {
                outGains[i] = 160;
            }
        }
    }
}
