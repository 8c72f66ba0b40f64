/*
 * Holds eight control groups, each with a name, a gain, a mute flag and a 24-entry status row; the
 * constructor sizes every array from max and fills in default names and gains.
 */
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class DcaGroup
    {
        public int[][] status;
        public int max = 8;
        public int[] gain;
        public int[] mute;
        public string[] names;
        public string[] defArr = new string[]{"GROUP 01","GROUP 02","GROUP 03","GROUP 04","GROUP 05",
        "GROUP 06","GROUP 07","GROUP 08"};

        public int dcaPos;
        public int dcaSlidePos;

        public DcaGroup()
        {
            // Everything is sized from max, but defArr has only eight names, so raising max past 8
            // would make the name loop index past defArr.
            status = new int[max][];
            names = new string[max];
            gain = new int[max];
            mute = new int[max];

            for(int i=0;i<status.Length;i++)
            {
                status[i] = new int[24];
            }

            for(int i=0;i<max;i++)
            {
                names[i] = defArr[i];
                gain[i] = 160;
            }


        }

        /// <summary>
        /// Restores only names and gains; mute, status, dcaPos and dcaSlidePos keep their current
        /// values.
        /// </summary>
        public void ResetDca()
        {
            for (int i = 0; i < max; i++)
            {
                names[i] = defArr[i];
                gain[i] = 160;
            }
        }
    }
}
