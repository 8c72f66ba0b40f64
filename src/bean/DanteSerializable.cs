/*
 * Holds eight-slot arrays of channel names, device names, status and extra setting data; the
 * constructor allocates all four, with names starting null and numbers zero.
 */
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class DanteSerializable
    {
        public String[] chNames;
        public String[] devNames;
        public int[] status;
        public int[] thirdSetData;

        public DanteSerializable()
        {
            this.chNames = new String[8];
            this.devNames = new String[8];
            this.status = new int[8];
            this.thirdSetData = new int[8];
        }
    }
}
