/*
 * Holds ducking settings for eight sources: threshold, depth, action and bypass for each, plus a
 * 20-entry level row per source. The constructor allocates every array once, and Reset refills
 * them in place with the defaults, so references held to these arrays stay valid.
 */
using LanleVio.common;
using LanleVio.Util;
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class Ducker
    {
       public int[] thresValues;
        public int[] depthValues;
        public int[] actValues;
        public int[] bypassValues;
        /// <summary>
        /// 音源 MAX = 8
        /// </summary>
        public const int MAX = 8;
        /// <summary>
        /// Rows are allocated with 20 entries and Reset clears exactly 20, so both sizes must
        /// change together.
        /// </summary>
        public int[][] arrLevel = new int[MAX][];
        public Ducker()
        {
            thresValues = new int[MAX];
            depthValues = new int[MAX];
            actValues = new int[MAX];
            bypassValues = new int[MAX];
            for (int i = 0; i < MAX; i++)
            {
                arrLevel[i] = new int[20];
            }

            Reset();
        }

        public void Reset()
        {
            for (int i = 0; i < Ducker.MAX; i++)
            {
                thresValues[i] = 60;
                depthValues[i] = 20;
                actValues[i] = 16;
                bypassValues[i] = 0;
                for(int j = 0; j < 20; j++)
                {
                    arrLevel[i][j] = 0;
                }
            }
        }
    }
}
