/*
 * Holds the full configuration of one matrix unit: per-channel processing, routing, zone and panel
 * settings, and the sub-objects for presets, metering, ducking, crosspoints, feedback suppression,
 * automix and control groups. The constructor builds every array and writes factory defaults, so a
 * new instance is a complete default unit. The EQ helpers turn the stored table indexes into
 * display parameters through the FFT lookup tables, and the copy and reset helpers move settings
 * between channels or take them from another instance. Channels below 24 are paired as even/odd
 * partners, and lock values are packed with the mode above the low four bits.
 */
using System;
using System.Collections.Generic;
using Lib.Controls;
using LanleVio.common;
using LanleVio.Util;
using static LanleVio.common.Final;

namespace LanleVio.bean
{
    [Serializable]
    public class Device : BaseDevice
    {
        public CHEdit[] m_ChanelEdit;
        public int chPos;
        public int feqPos;
        public int duckPos;
        /// <summary>
        /// One 20-entry int row per channel, each entry set to 32 by the constructor; the readable
        /// channel names live separately in strChNames.
        /// </summary>
        public int[][] chNames;
        public string[] strChNames;
        
        public int relayCtrl_1;
        public int relayCtrl_2;
        public bool isFreshData;
        public byte[] SubMasks { get; set; } = new byte[4];
        public byte[] SendIpAddrs { get; set; } = new byte[4];
        public byte[] SendMac { get; set; } = new byte[6];
        public byte[] Gates { get; set; } = new byte[4];

        //RC-4W 客户2020-05-15
        public int MeterFlag = 1;
        public int[] CpSelection { get; set; } = new int[12];
        public int[] Rva200_Status { get; set; } = new int[36];

        public string password { get; set; } = "DZ88";
        public String norpwd { get; set; } = "0000";
        public string tempPassword { get; set; } = "DZ88";
        public bool finish = true;
        public byte[] expBuffer;
        public int expPos;
        public int impPos;
        public int impTempPos;
        public int zonePos;

        //RMA200 数据
        public int MaxZone { get; set; } = 12;
        public int[] RctVolIn { get; set; } = new int[12];
        public int[] RctNetIn { get; set; } = new int[16];
        public int[] RctVolOut { get; set; } = new int[12];
        public int[] RctRoutIn { get; set; } = new int[12];
        public int[] RctDcaEnable { get; set; } = new int[8];
        public int[] RctPageEnable { get; set; } = new int[4];
        /// <summary>
        /// Indexed as zone, then one of 60 rows, then one of 12 outputs; the constructor allocates
        /// all 64 × 60 × 12 entries and sets their defaults.
        /// </summary>
        public int[][][] Rm800Out { get; set; } = new int[64][][];
        public String[] RmZoneNames { get; set; } = new String[64];

        //路由器
        public int[] RoutTBDevSel { get; set; } = new int[Final.MAX_DEV_OUTS];
        public int[] RoutTBOutSel { get; set; } = new int[Final.MAX_DEV_OUTS];
        public int[] RoutStatus { get; set; } = new int[Final.MAX_DEV_OUTS];
        public int[] RmParams { get; set; } = new int[6];

        /// <summary>
        /// Each int key maps to a jagged int table. ResetRout and ResetRoutDictionary zero those
        /// tables in place and keep the keys, while ClearRoutDic removes the entries entirely.
        /// </summary>
        public Dictionary<int, int[][]> danteRoutDic = new Dictionary<int, int[][]>();
        public string[] routConnDevInfo = new string[Final.MAX_DEV_OUTS];
        public bool[] thirdRoutFlag = new bool[Final.MAX_DEV_OUTS];
        public int[] thirdSetData = new int[Final.MAX_DEV_OUTS];

        public String[] RctChNames { get; set; } = new string[24];
        public String[] RcChNames { get; set; } = new string[24];

        /// <summary>
        /// Default names for 12 inputs and 12 outputs: channel i below 12 takes STR_IN[i] and the
        /// rest take STR_OUT[i - 12], so more than 24 channels would index past STR_OUT.
        /// </summary>
        public String[] STR_IN = new String[] { "IN01", "IN02", "IN03", "IN04", "IN05", "IN06", "IN07", "IN08", "IN09", "IN10", "IN11", "IN12" };
        public String[] STR_OUT = new string[] { "OUT01", "OUT02", "OUT03", "OUT04", "OUT05", "OUT06", "OUT07", "OUT08", "OUT09", "OUT10", "OUT11", "OUT12" };

        /// <summary>
        /// Has exactly the six entries of RmParams and is copied into it element by element at the
        /// end of the constructor.
        /// </summary>
        public int[] Def_RM_PARAMS = new int[]{32,32,24,0,39,0};

        //路由器
        public String[] RoutTempChName { get; set; }
        public String[] RoutTempDevName { get; set; }
        public String[] RoutChName { get; set; }
        public String[] RoutDevName { get; set; }
        public int[][] RoutChNameData { get; set; }
        public int[][] RoutDevNameData { get; set; }


        /// <summary>
        /// CHMax sets how many channel objects the constructor builds, and EQMax sets how many EQ
        /// bands each channel gets and how many setUser_EQFlat resets.
        /// </summary>
        public int CHMax = Final.MAX_CH;
        //eq数目
        public int EQMax = Final.EQ_MAX;

        public int PowOnOff { get; set; }
        public int MuteAll { get; set; }
        public int VolPriority { get; set; }
        public int CopyAllSel { get; set; }
        public int IpType;
        public int CopyPos { get; set; }
        public int ScreenSaver { get; set; }
        public int ScreenSaverTime { get; set; }
        public int eqDspPos;
        //RP-4
        public int lockMode { get; set; }
        public int selLockFlag { get; set; }
        public int lockFlag { get; set; }
        public int UserType { get; set; }
        public int tempLockFlag { get; set; }
        public int tempZonePos { get; set; }

        public bool Is_Busy = false;
        //rpMode
        public int rpmMode { get; set; }

        public Preset preset;
        public Meter meter;
        public Ducker ducker;
        public Matrix matrix;
        public Fbc fbc;
        public AutoMix autoMix;
        public DcaGroup dcaGroup;

        public Gpi[] Gpi;

        //rpp发送
        public int Ack { get; set; } = 0;
        //离线
        public bool hasShowOffline { get; set; } = false;
        public bool IsRecall { get; set; } = false;
        public bool IsLoad { get; set; } = false;
        public bool IsDetail { get; set; } = false;
        public bool EmgLoadFlag { get; set; } = false;
        public bool EmgSaveFlag { get; set; } = false;

        public bool[] impStatus = new bool[25];
        public byte[] tempGPIDatas = new byte[38];
        public bool isTcpFirst = true;

        public Device()
        {
            meter = new Meter();
            ducker = new Ducker();
            fbc = new Fbc();
            matrix = new Matrix();
            autoMix = new AutoMix();
            preset = new Preset();
            dcaGroup = new DcaGroup();

            chNames = new int[Final.MAX_CH][];
            strChNames = new string[Final.MAX_CH];

            RoutTempChName = new string[Final.MAX_DEV_OUTS];
            RoutTempDevName = new string[Final.MAX_DEV_OUTS];
            RoutChName = new string[Final.MAX_DEV_OUTS];
            RoutDevName = new string[Final.MAX_DEV_OUTS];
            RoutChNameData = new int[Final.MAX_DEV_OUTS][];
            RoutDevNameData = new int[Final.MAX_DEV_OUTS][];
            // Routing names start as empty strings rather than null. Each name data row holds
            // MAX_DEV_OUTS * 4 ints.
            for (int i = 0; i < RoutTempChName.Length; i++)
            {
                RoutTempChName[i] = "";
                RoutTempDevName[i] = "";
                RoutChName[i] = "";
                RoutDevName[i] = "";
                RoutChNameData[i] = new int[Final.MAX_DEV_OUTS * 4];
                RoutDevNameData[i] = new int[Final.MAX_DEV_OUTS * 4];
            }

            m_ChanelEdit = new CHEdit[CHMax];


            Gpi = new Gpi[2];
            for(int i=0;i< Gpi.Length;i++)
            {
                Gpi[i] = new Gpi();
            }
            expBuffer = new byte[112350];

            // Every channel object must exist before setUser_EQFlat runs, because it writes into
            // m_ChanelEdit[i].m_eqEdit.
            for (int i = 0; i < CHMax; i++)
            {
                m_ChanelEdit[i] = new CHEdit(EQMax);
                chNames[i] = new int[20];
                // For example, i = 3 gives "IN04" and i = 15 gives STR_OUT[3], "OUT04".
                strChNames[i] = i < 12 ? STR_IN[i] : STR_OUT[i-12];
                for (int j = 0; j < 20; j++)
                {
                    chNames[i][j] = 32;
                }
            }
            for(int i=0; i<CHMax; i++)
            {
                setUser_EQFlat(i);
            }

            for(int j=0; j<RctChNames.Length;j++)
            {
                // RCT_CH_NAMES comes through the static import of Final and must have at least 24
                // entries, one for each slot of RctChNames and RcChNames.
                RctChNames[j] = RCT_CH_NAMES[j];
                RcChNames[j] = RCT_CH_NAMES[j];
            }

            for (int i = 0; i < 64; i++)
            {
                Rm800Out[i] = new int[60][];
                
                for (int j = 0; j < 60; j++)
                {
                    Rm800Out[i][j] = new int[12];
                    for (int k = 0; k < 12; k++)
                    {
                        //默认对角线的为开
                        if(i<12 && (k == i))
                        {
                            Rm800Out[i][j][k] = 1;
                        }
                        else
                        {
                            Rm800Out[i][j][k] = 0;
                        }
                        
                    }
                }
                // Below index 9 a leading zero is added, so i = 8 gives "Zone09" and i = 9 gives
                // "Zone10".
                if (i < 9)
                {
                    RmZoneNames[i] = "Zone0" + (i + 1);
                }
                else
                {
                    RmZoneNames[i] = "Zone" + (i + 1);
                }
            }
            for (int i = 0; i < Rva200_Status.Length; i++)
            {
                Rva200_Status[i] = 1;
            }

            // The loop runs over the 16 entries of RctNetIn and guards each shorter array with its
            // own length: 4 page flags, 12 volume and route flags, and 8 group flags. As a result
            // every flag array starts at 1.
            for (int k = 0; k < RctNetIn.Length; k++)
            {
                if (k < 4)
                    RctPageEnable[k] = 1;

                //Rj-4w新增
                if (k < 12)
                {
                    RctVolIn[k] = 1;
                    RctVolOut[k] = 1;
                    RctRoutIn[k] = 1;
                }

                if (k < 8)
                {
                    RctDcaEnable[k] = 1;
                }
                RctNetIn[k] = 1;
            }

            for(int i=0; i<routConnDevInfo.Length;i++)
            {
                // Each connection info starts as a dash placeholder; ResetRoutStrInfoDefault later
                // overwrites these with empty strings.
                routConnDevInfo[i] = "----------";
            }

            for(int i=0;i< RmParams.Length;i++)
            {
                RmParams[i] = Def_RM_PARAMS[i];
            }
        }

        /// <summary>
        /// Uses the same naming rule as the constructor, but only strChNames changes; the channel's
        /// numeric chNames row keeps its data.
        /// </summary>
        public void ResetChNames(int i)
        {
            strChNames[i] = i < 12 ? STR_IN[i] : STR_OUT[i - 12];
        }

        public void ResetRoutStrInfoDefault()
        {
            for (int i = 0; i < routConnDevInfo.Length; i++)
            {
                routConnDevInfo[i] = "";
            }
        }

        public void ClearRoutDic()
        {
            danteRoutDic.Clear();
        }

        /// <summary>
        /// First clears the flag and status of every output, then zeroes every table in the routing
        /// dictionary. Only array elements are written and the dictionary itself is not changed, so
        /// iterating Keys while writing them does not throw.
        /// </summary>
        public void ResetRout()
        {
            for(int i=0;i< MAX_DEV_OUTS; i++)
            {
                thirdRoutFlag[i] = false;
                RoutStatus[i] = 0;
            }
            foreach(int i in danteRoutDic.Keys)
            {
                int[][] vals = danteRoutDic[i];
                for(int k=0;k< vals.Length;k++)
                {
                    for(int j=0;j< vals[k].Length;j++)
                    {
                        vals[k][j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the dictionary tables exactly as ResetRout does, but leaves thirdRoutFlag and
        /// RoutStatus untouched.
        /// </summary>
        public void ResetRoutDictionary()
        {
            foreach (int i in danteRoutDic.Keys)
            {
                int[][] vals = danteRoutDic[i];
                for (int k = 0; k < vals.Length; k++)
                {
                    for (int j = 0; j < vals[k].Length; j++)
                    {
                        vals[k][j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Input channels (below MAX_IN_CH) start with bands 5 to 7 bypassed, and every other band
        /// is active. Each band gets type index 0, its default frequency index from
        /// inital_freq_ary, gain index 36 and Q index 35. The loop counter is a byte, so EQMax must
        /// stay under 256.
        /// </summary>
        public void setUser_EQFlat(int chindex)
        {
            for (byte i = 0; i < EQMax; i++)
            {
                if ((chindex < MAX_IN_CH) && (i >= 5 && i < 8))
                {
                    m_ChanelEdit[chindex].m_eqEdit[i].ByPass = 1;
                }
                else
                    m_ChanelEdit[chindex].m_eqEdit[i].ByPass = 0;

                m_ChanelEdit[chindex].m_eqEdit[i].TypeIndex = 0;
                m_ChanelEdit[chindex].m_eqEdit[i].FreqIndex = Final.inital_freq_ary[i];
                m_ChanelEdit[chindex].m_eqEdit[i].GainIndex = 36;
                m_ChanelEdit[chindex].m_eqEdit[i].QIndex = 35;
            }
        }

        /// <summary>
        /// Reads one band's stored indexes and looks each one up: frequency in FreqTable, gain in
        /// EqGain and Q in QVFactorTable. Bands from CEQ_MAX - 2 onward get a fixed Q of 0.05.
        /// Bands 0 to 7 raise the type index by one, while higher bands cast it to XoverType and
        /// map it through getFilterWithType. Every index must lie inside its table.
        /// </summary>
        public FFT.EQParam paramOfEQ(int eqindex, int chnum)
        {
            FFT.EQParam eq = new FFT.EQParam();
            int freq = m_ChanelEdit[chnum].m_eqEdit[eqindex].FreqIndex;
            int gain = m_ChanelEdit[chnum].m_eqEdit[eqindex].GainIndex;
            int qValueIndx = m_ChanelEdit[chnum].m_eqEdit[eqindex].QIndex;
            int tfilter = m_ChanelEdit[chnum].m_eqEdit[eqindex].TypeIndex;
            byte bypass = m_ChanelEdit[chnum].m_eqEdit[eqindex].ByPass;
            eq.Freq = FFT.FFTConstaint.FreqTable[freq];
            eq.Gain = FFT.FFTConstaint.EqGain[gain];
            if (eqindex < FFT.FFTConstaint.CEQ_MAX - 2)
            {
                // A negative QIndex skips the lookup, and QValue keeps the value the new EQParam
                // started with.
                if (qValueIndx >= 0)
                {
                    eq.QValue = StrValueTables.QVFactorTable[qValueIndx];
                }
            }
            else
                eq.QValue = 0.05;
            ///用户最后2个是HPF，LPF
            if (eqindex >= 0 && eqindex < 8)
            {
                eq.TypeFilter = tfilter + 1;
            }
            else
            {
                FFT.FFTConstaint.XoverType x = (FFT.FFTConstaint.XoverType)tfilter;
                tfilter = FFT.FFTConstaint.getFilterWithType(x);
                eq.TypeFilter = tfilter;
            }

            eq.ByPass = bypass;

            return eq;
        }

        /// <summary>
        /// Does the same conversion as the channel overload, but reads from the given EQParam and
        /// writes only to a new object, so eq is left unchanged. Here a negative QIndex falls back
        /// to Q 0.05.
        /// </summary>
        public FFT.EQParam paramOfEQ(int eqindex, FFT.EQParam eq)
        {
            FFT.EQParam eqParam = new FFT.EQParam();
            int freq = eq.FreqIndex;
            int gain = eq.GainIndex;
            int qValueIndx = eq.QIndex;
            int tfilter = eq.TypeIndex;
            byte bypass = eq.ByPass;
            eqParam.Freq = FFT.FFTConstaint.FreqTable[freq];
            eqParam.Gain = FFT.FFTConstaint.EqGain[gain];
            if (eqindex < FFT.FFTConstaint.CEQ_MAX - 2)
            {
                if (qValueIndx < 0)
                {
                    eqParam.QValue = 0.05;
                }
                else
                {
                    eqParam.QValue = StrValueTables.QVFactorTable[qValueIndx];
                }
            }
            else
                eqParam.QValue = 0.05;

            if (eqindex >= 0 && eqindex < 8)
            {
                eqParam.TypeFilter = tfilter + 1;
            }
            else
            {
                FFT.FFTConstaint.XoverType x = (FFT.FFTConstaint.XoverType)tfilter;
                tfilter = FFT.FFTConstaint.getFilterWithType(x);
                eqParam.TypeFilter = tfilter;
            }

            eqParam.ByPass = bypass;

            return eqParam;
        }

        /// <summary>
        /// Uses the same mapping, but the gain index is forced to 36, the same index setUser_EQFlat
        /// writes; frequency, Q, type and bypass still come from the band. QIndex is looked up with
        /// no negative check.
        /// </summary>
        public FFT.EQParam paramOfFlatEQ(int eindex, FFT.EQParam eq)
        {
            FFT.EQParam eqParam = new FFT.EQParam();
            int freq = eq.FreqIndex;
            int gain = 36;
            int qValueIndx = eq.QIndex;
            int tfilter = eq.TypeIndex;
            byte bypass = eq.ByPass;
            eqParam.Freq = FFT.FFTConstaint.FreqTable[freq];
            eqParam.Gain = FFT.FFTConstaint.EqGain[gain];
            if (eindex < FFT.FFTConstaint.CEQ_MAX - 2)
            {
                eqParam.QValue = StrValueTables.QVFactorTable[qValueIndx];
            }
            else
                eqParam.QValue = 0.05;

            if (eindex >= 0 && eindex < 8)
            {
                eqParam.TypeFilter = tfilter + 1;
            }
            else
            {
                FFT.FFTConstaint.XoverType x = (FFT.FFTConstaint.XoverType)tfilter;
                tfilter = FFT.FFTConstaint.getFilterWithType(x);
                eqParam.TypeFilter = tfilter;
            }

            eqParam.ByPass = bypass;
            return eqParam;
        }

        /// <summary>
        /// Channel-indexed form of the flat curve: it reads the band from m_ChanelEdit[chnum] and
        /// forces the gain index to 36 in the same way.
        /// </summary>
        public FFT.EQParam paramOfFlatEQ(int eindex, int chnum)
        {
            FFT.EQParam eq = new FFT.EQParam();
            int freq = m_ChanelEdit[chnum].m_eqEdit[eindex].FreqIndex;
            int gain = 36;
            int qValueIndx = m_ChanelEdit[chnum].m_eqEdit[eindex].QIndex;
            int tfilter = m_ChanelEdit[chnum].m_eqEdit[eindex].TypeIndex;
            byte bypass = m_ChanelEdit[chnum].m_eqEdit[eindex].ByPass;
            eq.Freq = FFT.FFTConstaint.FreqTable[freq];
            eq.Gain = FFT.FFTConstaint.EqGain[gain];
            if (eindex < FFT.FFTConstaint.CEQ_MAX - 2)
            {
                eq.QValue = StrValueTables.QVFactorTable[qValueIndx];
            }
            else
                eq.QValue = 0.05;

            if (eindex >= 0 && eindex < 8)
            {
                eq.TypeFilter = tfilter + 1;
            }
            else
            {
                FFT.FFTConstaint.XoverType x = (FFT.FFTConstaint.XoverType)tfilter;
                tfilter = FFT.FFTConstaint.getFilterWithType(x);
                eq.TypeFilter = tfilter;
            }

            eq.ByPass = bypass;
            return eq;
        }

        /// <summary>
        /// Builds a control-library EQParam from feedback filter eindex. Frequency passes straight
        /// through and the stored gain is scaled by -0.001, so a stored 6000 gives -6. Q is fixed
        /// by fbc.mode, 48 for mode 0 and 96 otherwise, and the type index is raised by one.
        /// </summary>
        public Lib.Controls.EQParam paramOfFBCEQ(int eindex)
        {
            Lib.Controls.EQParam eq = new Lib.Controls.EQParam();
            double freq = this.fbc.m_eqEdit[eindex].Freq;
            double gain = this.fbc.m_eqEdit[eindex].Gain;
            int tfilter = fbc.m_eqEdit[eindex].TypeIndex;
            byte bypass = fbc.m_eqEdit[eindex].ByPass;

            eq.Freq = freq;
            //不知其原因，需要除-1000
            eq.Gain = gain * -0.001;
            eq.QValue = fbc.mode == 0 ? 48 : 96;
            eq.TypeFilter = tfilter + 1;
            eq.ByPass = bypass;

            return eq;
        }

        /// <summary>
        /// Copies values field by field, so the target keeps its own objects and later edits to the
        /// source do not reach it. It copies the gate (without gain), the limiter (with gain), the
        /// first 10 EQ bands, and the channel switches, delay, mute and gain; link and any other
        /// fields are left alone. Both positions must be valid, and each channel needs at least 10
        /// bands.
        /// </summary>
        public void CopyData2Channel(int srcPos,int targetPos)
        {
            LimitEdit srcGateData = m_ChanelEdit[srcPos].gateExpData;
            LimitEdit targetGateData = m_ChanelEdit[targetPos].gateExpData;
            targetGateData.limit_threshold = srcGateData.limit_threshold;
            targetGateData.limit_ratio = srcGateData.limit_ratio;
            targetGateData.limit_attack = srcGateData.limit_attack;
            targetGateData.limit_release = srcGateData.limit_release;
            targetGateData.limit_bypas = srcGateData.limit_bypas;

            LimitEdit srcDynLimData = m_ChanelEdit[srcPos].dynLimitData;
            LimitEdit targetDynLimData = m_ChanelEdit[targetPos].dynLimitData;
            targetDynLimData.limit_threshold = srcDynLimData.limit_threshold;
            targetDynLimData.limit_ratio = srcDynLimData.limit_ratio;
            targetDynLimData.limit_attack = srcDynLimData.limit_attack;
            targetDynLimData.limit_release = srcDynLimData.limit_release;
            targetDynLimData.limit_bypas = srcDynLimData.limit_bypas;
            targetDynLimData.limit_gain = srcDynLimData.limit_gain;

            for(int i=0;i< 10; i++)
            {
                FFT.EQParam srcEqParam = m_ChanelEdit[srcPos].m_eqEdit[i];
                FFT.EQParam targetEqParam = m_ChanelEdit[targetPos].m_eqEdit[i];
                targetEqParam.FreqIndex = srcEqParam.FreqIndex;
                targetEqParam.QIndex = srcEqParam.QIndex;
                targetEqParam.GainIndex = srcEqParam.GainIndex;
                targetEqParam.TypeIndex = srcEqParam.TypeIndex;
                targetEqParam.ByPass = srcEqParam.ByPass;
            }
            m_ChanelEdit[targetPos].eqAll_bypas = m_ChanelEdit[srcPos].eqAll_bypas;
            m_ChanelEdit[targetPos].invert = m_ChanelEdit[srcPos].invert;
            m_ChanelEdit[targetPos].DC48VFlag = m_ChanelEdit[srcPos].DC48VFlag;
            m_ChanelEdit[targetPos].sensitivityindex = m_ChanelEdit[srcPos].sensitivityindex;
            m_ChanelEdit[targetPos].delayPower = m_ChanelEdit[srcPos].delayPower;
            m_ChanelEdit[targetPos].delayTime = m_ChanelEdit[srcPos].delayTime;
            m_ChanelEdit[targetPos].chMute = m_ChanelEdit[srcPos].chMute;
            m_ChanelEdit[targetPos].chGain = m_ChanelEdit[srcPos].chGain;
        }

        /// <summary>
        /// Stores the caller's array itself, so changes made through either reference are seen by
        /// both.
        /// </summary>
        public void copyDeviceName(String[] names)
        {
            strChNames = names;
        }

        /// <summary>
        /// Stores the caller's array as the group names, so the names are shared with the caller in
        /// the same way.
        /// </summary>
        public void copyDcaName(String[] names)
        {
            dcaGroup.names = names;

        }

        /// <summary>
        /// Points this instance's channel array and sub-objects at those of device instead of
        /// copying them, so afterwards both instances share the same objects. The routing, zone and
        /// network data of this instance stay as they were. TempDevName is also set from
        /// device.DeviceName.
        /// </summary>
        public void ResetChannel(Device device)
        {
            m_ChanelEdit = device.m_ChanelEdit;
            ducker = device.ducker;
            matrix = device.matrix;
            preset = device.preset;
            autoMix = device.autoMix;
            dcaGroup = device.dcaGroup;
            // Logs each group name taken from the source instance.
            for (int i = 0; i < device.dcaGroup.names.Length; i++)
            {
                ConsoleUtil.Log("device group name i====" + i + "==========name==="+ device.dcaGroup.names[i]);
            }
            fbc = device.fbc;
            Gpi = device.Gpi;
            relayCtrl_1 = device.relayCtrl_1;
            relayCtrl_2 = device.relayCtrl_2;
            strChNames = device.strChNames;
            DeviceName = device.DeviceName;
            TempDevName = device.DeviceName;
            for (int i = 0; i < Final.MAX_CH; i++)
            {
                m_ChanelEdit[i].m_eqEdit = device.m_ChanelEdit[i].m_eqEdit;
                fbc.m_eqEdit[i] = device.fbc.m_eqEdit[i];
            }

            VolPriority = device.VolPriority;
        }

        public void ClearImpStatus()
        {
            for (int i = 0; i < impStatus.Length; i++)
            {
                impStatus[i] = false;
            }
        }

        public void ResetTempGpiDatas()
        {
            for (int i = 0; i < tempGPIDatas.Length; i++)
            {
                tempGPIDatas[i] = 0;
            }
        }

        /// <summary>
        /// For channels below 24 the partner is the other member of the even/odd pair (4 and 5, for
        /// example). The partner gets the link value and is then passed to CopyChData with channel
        /// chPos as the source. A chPos of 24 or more does nothing.
        /// </summary>
        public void freshOtherLink(int chPos,int link)
        {
            if (chPos < 24)
            {
                int j = chPos % 2 == 0 ? chPos + 1 : chPos - 1;
                m_ChanelEdit[j].link = link;
                m_ChanelEdit[j].CopyChData(m_ChanelEdit[chPos]);
            }
        }

        /// <summary>
        /// Puts lockMode above the low four bits and lockFlag in them, so mode 1 with flag 1 gives
        /// 17. A flag must stay below 16, or it spills into the mode bits.
        /// </summary>
        public int GetSendSubLockFlag()
        {
            return (lockMode<<4) + lockFlag;
        }

        public int GetSendSubLockFlag(int flag)
        {
            return (lockMode << 4) + flag;
        }
        public int GetSendSubLockFlag(int mode, int flag)
        {
            return (mode << 4) + flag;
        }

        /// <summary>
        /// Reverses the packing by shifting right four bits, so 17 gives mode 1; the flag bits are
        /// dropped, not returned.
        /// </summary>
        public int GetReceiveLockMode(int data)
        {
            return data >> 4;
        }

        public CHEdit GetLinkCh(int chPos)
        {
            int linkpos = GetLinkPos(chPos);
            CHEdit otheredit = m_ChanelEdit[linkpos];

            return otheredit;
        }
        /// <summary>
        /// An even channel's partner is the next odd one and an odd channel's is the previous even
        /// one, so 6 gives 7 and 7 gives 6. For chPos 24 or above linkpos stays 0, so GetLinkCh
        /// then returns channel 0.
        /// </summary>
        public int GetLinkPos(int chPos)
        {
            int linkpos = 0;
            if (chPos < 24)
            {
                //此出左右声道是偶数和奇数，奇数为右声道，偶数为左声道
                linkpos = chPos % 2 == 0 ? chPos + 1 : chPos - 1;
            }
            return linkpos;
        }

        /// <summary>
        /// 是否是自锁模式，RP-4
        /// </summary>
        /// <returns></returns>
        public bool isAutoMode()
        {
            return lockMode == 0;
        }

        /// <summary>
        /// 是否是锁定状态，RP-4
        /// </summary>
        /// <returns></returns>
        public bool isLock()
        {
            return lockFlag == 1;
        }

        /// <summary>
        /// Ducker slots follow the inputs in channel numbering: slot pos becomes channel pos +
        /// MAX_IN_CH, and GetDuckPosFromOutPos subtracts it again. A negative result there means
        /// the channel is an input.
        /// </summary>
        public int GetOutPosFromDuck(int pos)
        {
            return pos + Final.MAX_IN_CH;
        }

        public int GetDuckPosFromOutPos(int outPos)
        {
            return outPos - Final.MAX_IN_CH;
        }
    }
}
