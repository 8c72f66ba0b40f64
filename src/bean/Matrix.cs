/*
 * Holds a 22 by 22 crosspoint table of on/off states and gains. Reset sets every gain to 160 and
 * turns on the diagonal of the first 12 rows; all other rows start off.
 */
using LanleVio.common;
using LanleVio.Util;
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class Matrix
    {
      public  int[][] Status = new int[22][];
        public  int[][] Gain = new int[22][];

        public Matrix()
        {
            Reset();
        }

        /// <summary>
        /// Each call allocates new rows, so code still holding an old row keeps the old values
        /// after Reset.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < Status.Length; i++)
            {
                Status[i] = new int[22];
                Gain[i] = new int[22];

                for (int j = 0; j < 22; j++)
                {
                    Gain[i][j] = 160;
                }
            }
            for(int i=0;i< Status.Length; i++)
            {
                for(int j = 0; j < Status.Length; j++)
                {
                    if (i < 12)
                    {
                        if (i == j)
                        {
                            Status[i][j] = 1;
                        }
                    }   
                    else
                    {
                        Status[i][j] = 0;
                    }
                        
                }
            }
        }
    }
}
