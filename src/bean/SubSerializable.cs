/*
 * Serializable settings for a device: its name, zone count, screen saver and lock values,
 * per-channel arrays and name lists, and a zone output table. The constructor builds the whole
 * zone table and gives every zone an empty name before any data is loaded.
 */
using System;

namespace LanleVio.bean
{
    [Serializable()]
    public class SubSerializable
    {
        public string DeviceName { get; set; }
        public int MaxZone { get; set; }
        public int[] Rva200_Status { get; set; }
        public int ScreenSaver { get; set; }
        public int ScreenSaverTime { get; set; }

        public int lockMode { get; set; }
        public int lockFlag { get; set; }

        /// <summary>
        /// These arrays start null, so their length is set by whatever assigns them.
        /// </summary>
        public int[] RctVolIn { get; set; }
        public int[] RctNetIn { get; set; }
        public int[] RctRoutIn { get; set; }
        public int[] RctVolOut { get; set; }
        public int[] RctPageEnable { get; set; }
        public int[] RctDcaEnable { get; set; }

        public String[] RctChNames { get; set; }
        public String[] RctDcaNames { get; set; }
        /// <summary>
        /// This is a public field, not a property, sized 24 up front.
        /// </summary>
        public string[] RcChNames = new string[24];
        /// <summary>
        /// The table is 64 by 16 by 12; only the outer level exists here, and the constructor
        /// creates the inner two.
        /// </summary>
        public int[][][] Rm800Out { get; set; } = new int[64][][];
        public String[] RmZoneNames { get; set; } = new string[64];
        public int[] RmParams { get; set; } = new int[5];

        public SubSerializable()
        {
            for (int a = 0; a < 64; a++)
            {
                Rm800Out[a] = new int[16][];
                for (int b = 0; b < 16; b++)
                {
                    Rm800Out[a][b] = new int[12];
                }
                // Zone names begin as empty strings, so none of the 64 are null.
                RmZoneNames[a] = "";
            }
        }
    }
}
