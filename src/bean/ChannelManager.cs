/*
 * Keeps one shared set of device data, reached through getInstance. The constructor builds 24
 * channels, each with 10 EQ bands, and resets every channel to a flat EQ with setUser_EQFlat. The
 * paramOf methods turn a band's stored indices into display values through lookup tables.
 * CopyData2Channel copies one channel's processing settings onto another. ResetChannel replaces
 * the shared instance with a different one.
 */
using FFT;
using Lib.Controls;
using LanleVio.common;
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class ChannelManager
    {
        /// <summary>
        /// The shared instance: getInstance creates it on first use and ResetChannel can replace
        /// it. paramOfFBCEQ reads fbc through this field rather than through this.
        /// </summary>
        static ChannelManager chManager = null;

        public CHEdit[] m_ChanelEdit = null;
        public string[] STR_IN = null;
        public string[] STR_OUT = null;
        public int tempSubPos = 0;
        public int chPos = 0;
        public int fChpos = 0;
        public int fEQPos = 0;
        public int duckPos = 0;
        public int version = 66;
        public int IsLock = 0;
        public Ducker ducker = null;
        public Gpi[] Gpi = null;
        public Matrix matrix = null;
        public Preset preset = null;
        public Fbc fbc = null;
        public Device curDev = null;
        public int[] sigMeter = null;
        public int[] compMeter = null;
        public int[] gateMeter = null;
        public int[] autoMix = null;
        public int[][] chNames = null;
        public string[] strChNames = null;
        public string devName = "M-8080D";
        public string localIp = "127.0.0.1";
        public int autoMixTime = 0;
        public int autoMixPower = 1;
        public int relayCtrl_1 = 0;
        public int relayCtrl_2 = 0;
        public string tempPresetName;
        public bool isFreshData = false;
        public byte[] tempGPIDatas = new byte[38];
        public byte[] expBuffer = new byte[104325];
        public string loadMsg = "";
        public bool loadFlag = false;
        public int expPos = 0;
        public int impPos = 0;

        /// <summary>
        /// Only getInstance calls this constructor. Indices 0–11 are inputs and 12–23 are outputs.
        /// Each channel gets 10 EQ bands and a 20-entry name array filled with 32.
        /// </summary>
        private ChannelManager()
        {
            gateMeter = new int[12];
            compMeter = new int[24];
            sigMeter = new int[24];
            chNames = new int[24][];
            strChNames = new string[24];
            devName = "M-8080D";

            STR_IN = new string[]{"IN01" ,"IN02" ,"IN03" ,"IN04" ,"IN05" ,"IN06" ,"IN07" ,"IN08" ,
		                             "IN09" ,"IN10" ,"IN11" ,"IN12"};
            STR_OUT = new string[]{"OUT01" ,"OUT02" ,"OUT03" ,"OUT04" ,"OUT05" ,"OUT06",
                                    "OUT07" ,"OUT08" ,"OUT09" ,"OUT10" ,"OUT11" ,"OUT12"};

            m_ChanelEdit = new CHEdit[24];
            for (int i = 0; i < 24; i++)
            {
                m_ChanelEdit[i] = new CHEdit(10);
                chNames[i] = new int[20];
                // Outputs are offset by 12, so i = 15 takes STR_OUT[3], which is "OUT04".
                strChNames[i] = i < 12 ? STR_IN[i] : STR_OUT[i - 12];
                for (int j = 0; j < 20; j++)
                {
                    chNames[i][j] = 32;
                }
            }
            // This runs as a second loop because setUser_EQFlat reads m_ChanelEdit, which must be
            // fully filled first.
            for (int i = 0; i < 24; i++)
            {
                setUser_EQFlat(i);
            }
            autoMix = new int[20];

            ducker = new Ducker();
            matrix = new Matrix();
            preset = new Preset();
            fbc = new Fbc();
            Gpi = new Gpi[2];
            for (int i = 0; i < Gpi.Length; i++)
            {
                Gpi[i] = new Gpi();
            }

        }

        /// <summary>
        /// Returns the channel array, or null when it has not been set.
        /// </summary>
        public CHEdit[] GetChLists()
        {
            if (m_ChanelEdit != null)
                return m_ChanelEdit;

            return null;
        }

        /// <summary>
        /// The first call builds the instance. Later calls return that same object until
        /// ResetChannel assigns another.
        /// </summary>
        public static ChannelManager getInstance()
        {
            if (chManager == null)
                chManager = new ChannelManager();
            return chManager;
        }

        /// <summary>
        /// After this call, getInstance returns channelManager. Callers still holding the previous
        /// instance keep seeing the old data.
        /// </summary>
        public void ResetChannel(ChannelManager channelManager)
        {
            chManager = channelManager;
            chManager.m_ChanelEdit = channelManager.m_ChanelEdit;
            chManager.ducker = channelManager.ducker;
            chManager.matrix = channelManager.matrix;
            chManager.preset = channelManager.preset;
            chManager.fbc = channelManager.fbc;
            chManager.Gpi = channelManager.Gpi;
            for (int channel = 0; channel < 24; channel++)
            {
                chManager.m_ChanelEdit[channel].m_eqEdit = channelManager.m_ChanelEdit[channel].m_eqEdit;
            }
        }

        /// <summary>
        /// Looks up FreqIndex in FreqTable and GainIndex in EqGain. Q and filter type depend on
        /// which band eqindex is.
        /// </summary>
        public FFT.EQParam paramOfEQ(int eqindex, int chnum)
        {
            FFT.EQParam param = new FFT.EQParam();
            int freqindex = m_ChanelEdit[chnum].m_eqEdit[eqindex].FreqIndex;
            int gainindex = m_ChanelEdit[chnum].m_eqEdit[eqindex].GainIndex;
            int qindex = m_ChanelEdit[chnum].m_eqEdit[eqindex].QIndex;
            int typeindex = m_ChanelEdit[chnum].m_eqEdit[eqindex].TypeIndex;
            byte bypass = m_ChanelEdit[chnum].m_eqEdit[eqindex].ByPass;
            param.Freq = FFTConstaint.FreqTable[freqindex];
            param.Gain = FFTConstaint.EqGain[gainindex];
            // The last two bands, counted from CEQ_MAX, ignore QIndex and get a fixed Q of 0.05.
            if (eqindex >= FFTConstaint.CEQ_MAX - 2)
                param.QValue = 0.05;
            else
                param.QValue = StrValueTables.QVFactorTable[qindex];
            // For bands 0–7 the filter type is shifted by one, so TypeIndex 0 gives TypeFilter 1.
            // Higher bands treat TypeIndex as an XoverType and convert it with getFilterWithType.
            if (eqindex >= 0 && eqindex < 8)
            {
                param.TypeFilter = typeindex + 1;
            }
            else
            {
                FFTConstaint.XoverType eqType = (FFTConstaint.XoverType)typeindex;
                typeindex = FFTConstaint.getFilterWithType(eqType);
                param.TypeFilter = typeindex;
            }
            param.ByPass = bypass;
            return param;
        }
        /// <summary>
        /// Frequency is taken as stored. Gain is scaled by -0.001, so a stored 6000 gives -6.0. Q
        /// is 48 when fbc.mode is 0 and 96 otherwise. chManager must already exist, which means
        /// getInstance has been called.
        /// </summary>
        public Lib.Controls.EQParam paramOfFBCEQ(int eindex)
        {
            Fbc fbc = chManager.fbc;
            Lib.Controls.EQParam param = new Lib.Controls.EQParam();
            double freqindex = fbc.m_eqEdit[eindex].Freq;
            double gainindex = fbc.m_eqEdit[eindex].Gain;
            int qindex = fbc.m_eqEdit[eindex].QIndex;
            int typeindex = fbc.m_eqEdit[eindex].TypeIndex;
            byte bypass = fbc.m_eqEdit[eindex].ByPass;
            param.Freq = freqindex;
            param.Gain = gainindex * -0.001;
            param.QValue = fbc.mode == 0 ? 48 : 96;
            param.TypeFilter = typeindex + 1;
            param.ByPass = bypass;
            return param;
        }
        /// <summary>
        /// Same as paramOfEQ, but the gain index is fixed at 36, the value setUser_EQFlat writes.
        /// The band shows its frequency, Q and type at that gain regardless of its stored
        /// GainIndex.
        /// </summary>
        public FFT.EQParam paramOfFlatEQ(int eindex, int chnum)
        {
            FFT.EQParam param = new FFT.EQParam();
            int freqindex = m_ChanelEdit[chnum].m_eqEdit[eindex].FreqIndex;
            int gainindex = 36;
            int qindex = m_ChanelEdit[chnum].m_eqEdit[eindex].QIndex;
            int typeindex = m_ChanelEdit[chnum].m_eqEdit[eindex].TypeIndex;
            byte bypass = m_ChanelEdit[chnum].m_eqEdit[eindex].ByPass;
            param.Freq = FFTConstaint.FreqTable[freqindex];
            param.Gain = FFTConstaint.EqGain[gainindex];
            if (eindex >= FFTConstaint.CEQ_MAX - 2)
                param.QValue = 0.05;
            else
                param.QValue = StrValueTables.QVFactorTable[qindex];
            if (eindex >= 0 && eindex < 8)
            {
                param.TypeFilter = typeindex + 1;
            }
            else
            {
                FFTConstaint.XoverType eqType = (FFTConstaint.XoverType)typeindex;
                typeindex = FFTConstaint.getFilterWithType(eqType);
                param.TypeFilter = typeindex;
            }
            param.ByPass = bypass;
            return param;
        }
        /// <summary>
        /// Keeps the stored gain, unlike paramOfFlatEQ. Bands 4 and 5 get Q 0.05 and TypeFilter 0.
        /// Every other band uses the Q table and TypeIndex + 1, with no crossover conversion.
        /// </summary>
        public FFT.EQParam paramOfFlatEQ_bypass(int eindex, int chnum)
        {
            FFT.EQParam param = new FFT.EQParam();
            int freqindex = m_ChanelEdit[chnum].m_eqEdit[eindex].FreqIndex;
            int gainindex = m_ChanelEdit[chnum].m_eqEdit[eindex].GainIndex;
            byte bypass = m_ChanelEdit[chnum].m_eqEdit[eindex].ByPass;
            param.Freq = FFTConstaint.FreqTable[freqindex];
            param.Gain = FFTConstaint.EqGain[gainindex];
            param.ByPass = bypass;

            int qindex = m_ChanelEdit[chnum].m_eqEdit[eindex].QIndex;
            int typeindex = m_ChanelEdit[chnum].m_eqEdit[eindex].TypeIndex;
            switch (eindex) {
                case 4:
                case 5:
                    param.QValue = 0.05;
                    param.TypeFilter = 0;
                    break;
                default:
                    param.QValue = StrValueTables.QVFactorTable[qindex];
                    param.TypeFilter = typeindex + 1;
                    break;
            }

            return param;
        }

        /// <summary>
        /// Resets all 10 bands of one channel: type 0, frequency from Final.inital_freq_ary, gain
        /// index 36 and Q index 35. eqAll_bypas is cleared as well.
        /// </summary>
        public void setUser_EQFlat(int chindex)
        {
            for (byte j = 0; j < 10; j++)
            {
                // On inputs (chindex < 12), bands 5, 6 and 7 are set to bypassed. For example,
                // chindex 3 bypasses those bands, while chindex 14 leaves all bands active.
                if (chindex < 12 && j >= 5 && j < 8)
                {
                    m_ChanelEdit[chindex].m_eqEdit[j].ByPass = (byte)1;
                }
                else
                    m_ChanelEdit[chindex].m_eqEdit[j].ByPass = (byte)0;

                m_ChanelEdit[chindex].m_eqEdit[j].TypeIndex = 0;
                m_ChanelEdit[chindex].m_eqEdit[j].FreqIndex = Final.inital_freq_ary[j];
                m_ChanelEdit[chindex].m_eqEdit[j].GainIndex = 36;
                m_ChanelEdit[chindex].m_eqEdit[j].QIndex = 35;
            }
            m_ChanelEdit[chindex].eqAll_bypas = 0;
        }

        /// <summary>
        /// Writes field by field into the target's existing objects, so the two channels share no
        /// objects afterward. The gate copy moves five fields; the limiter copy also moves
        /// limit_gain.
        /// </summary>
        public void CopyData2Channel(int srcPos, int targetPos)
        {
            LimitEdit src = m_ChanelEdit[srcPos].gateExpData;
            LimitEdit target = m_ChanelEdit[targetPos].gateExpData;
            target.limit_threshold = src.limit_threshold;
            target.limit_ratio = src.limit_ratio;
            target.limit_attack = src.limit_attack;
            target.limit_release = src.limit_release;
            target.limit_bypas = src.limit_bypas;

            src = m_ChanelEdit[srcPos].dynLimitData;
            target = m_ChanelEdit[targetPos].dynLimitData;
            target.limit_threshold = src.limit_threshold;
            target.limit_ratio = src.limit_ratio;
            target.limit_attack = src.limit_attack;
            target.limit_release = src.limit_release;
            target.limit_bypas = src.limit_bypas;
            target.limit_gain = src.limit_gain;

            // The fixed count of 10 matches the bands each channel gets in the constructor.
            for (int i = 0; i < 10; i++)
            {
                FFT.EQParam paramS = m_ChanelEdit[srcPos].m_eqEdit[i];
                FFT.EQParam paramT = m_ChanelEdit[targetPos].m_eqEdit[i];
                paramT.FreqIndex = paramS.FreqIndex;
                paramT.QIndex = paramS.QIndex;
                paramT.GainIndex = paramS.GainIndex;
                paramT.TypeIndex = paramS.TypeIndex;
                paramT.ByPass = paramS.ByPass;
            }
            // These channel-level values are copied after the EQ bands. The order does not matter,
            // since each assignment is independent.
            m_ChanelEdit[targetPos].eqAll_bypas = m_ChanelEdit[srcPos].eqAll_bypas;
            m_ChanelEdit[targetPos].invert = m_ChanelEdit[srcPos].invert;
            m_ChanelEdit[targetPos].DC48VFlag = m_ChanelEdit[srcPos].DC48VFlag;
            m_ChanelEdit[targetPos].sensitivityindex = m_ChanelEdit[srcPos].sensitivityindex;
            m_ChanelEdit[targetPos].delayPower = m_ChanelEdit[srcPos].delayPower;
            m_ChanelEdit[targetPos].delayTime = m_ChanelEdit[srcPos].delayTime;
            m_ChanelEdit[targetPos].chMute = m_ChanelEdit[srcPos].chMute;
            m_ChanelEdit[targetPos].chGain = m_ChanelEdit[srcPos].chGain;
        }
    }
}
