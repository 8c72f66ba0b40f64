/*
 * Holds 24 preset slots in three name lists: device names and PC names, both prefixed with a
 * two-digit slot number, and plain names sent to the unit. The constructor fills every slot with
 * the empty marker, and the position fields track the selected slot.
 */
using System;
using System.Collections.Generic;

namespace LanleVio.bean
{
    [Serializable]
    /// <summary>
    /// 预设
    /// </summary>
    public class Preset
    {
        public const String EMP = "Empty";

        public String[] PRE_FIX_TAB;
        ///# 预设名称列表--设备上的
        public List<String> devPreNames;
        /// <summary>
        /// PC端预设名字
        /// </summary>
        public List<String> pcPreNames;
        /// <summary>
        /// 发送到设备上的名字
        /// </summary>
        public List<String> sendDevPreNames;
        /// <summary>
        /// 设备预设位置
        /// </summary>
        public int devPrePos;
        /// <summary>
        /// PC预设位置
        /// </summary>
        public int pcPrePos;
        public int MAX = 24;

        public string tempName = "";

        /// <summary>
        /// Starts at -1, which lies outside the slot range 0 to 23.
        /// </summary>
        public int cusPrePos = -1;

        public Preset()
        {
            devPreNames = new List<String>();
            pcPreNames = new List<String>();
            sendDevPreNames = new List<string>();
            PRE_FIX_TAB = new string[MAX];
            // Below index 9 a leading zero is added, so slot 0 gets "01. Empty" and slot 9 gets
            // "10. Empty". The send list gets the marker alone.
            for (int i = 0; i < MAX; i++)
            {
                if (i < 9)
                {
                    PRE_FIX_TAB[i] = "0"+(i+1)+". " ;
                }
                else
                {
                    PRE_FIX_TAB[i] = (i+1)+". ";
                }
                    
                devPreNames.Add(PRE_FIX_TAB[i]+EMP);
                pcPreNames.Add(PRE_FIX_TAB[i] + EMP);
                sendDevPreNames.Add(EMP);
            }
        }
    }
}
