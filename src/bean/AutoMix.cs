/*
 * Stores auto-mix settings: a time value, a power value that starts at 1, and twenty integer
 * slots, with Reset restoring these starting values.
 */
using System;
using FFT;

namespace LanleVio.bean
{
    [Serializable]
    public class AutoMix
    {
        public AutoMix()
        {
            this.autoMix = new int[20];
        }

        public int autoMixTime;
        public int[] autoMix;
        public int autoMixPower = 1;

        /// <summary>
        /// Restores the state of a freshly built instance: power 1, time 0 and every slot 0. The
        /// existing array is cleared in place, so its length stays the same.
        /// </summary>
        public void Reset()
        {
            autoMixPower = 1;
            this.autoMixTime = 0;
            for (int i = 0; i < autoMix.Length; i++)
            {
                this.autoMix[i] = 0;
            }
        }

    }


}
