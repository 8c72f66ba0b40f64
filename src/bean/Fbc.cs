/*
 * Holds feedback suppression settings: mode, release, gain, bypass and filter switches, plus 24
 * filter slots with per-slot status and selection, and 12 output flags. Reset restores the scalar
 * defaults and clears the status arrays in place; filter parameters and ledStep keep their values.
 */
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class Fbc
    {
        public int mode;
        public int release;
        public int gain = 53;
        public int bypass;
        public int stFliter;
        public int ledStep;
        public FFT.EQParam[] m_eqEdit;
        public int[] selections;
        public int[] outStatus;
        public int[] filterStatus;
        /// <summary>
        /// MAX sizes the arrays at construction. outStatus is only half as long, which is why Reset
        /// guards its index.
        /// </summary>
        public int MAX = 24;

        public Fbc()
        {
            m_eqEdit = new FFT.EQParam[MAX];
            filterStatus = new int[MAX];
            selections = new int[MAX];
            outStatus = new int[MAX / 2];
            for (int i = 0; i < m_eqEdit.Length; i++)
            {
                m_eqEdit[i] = new FFT.EQParam();
            }
        }

        public void Reset()
        {
            mode = 0;
            release = 0;
            gain = 53;
            bypass = 0;
            stFliter = 0;
            for (int i = 0; i < MAX; i++)
            {
                filterStatus[i] = 0;
                selections[i] = 0;
                if(i<(MAX/2))outStatus[i] = 0;
            }
        }
    }
}
