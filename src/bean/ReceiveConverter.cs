/*
 * Decodes packets received from the devices into the in-memory Device model by reading fields at
 * fixed byte offsets, most payloads starting at byte 11 and several handlers taking a command
 * number from bytes 9-10. One shared instance from getInstance writes channel EQ, dynamics, delay,
 * matrix, DCA, FBC, ducker, GPI, name, lock and password state either into its device field (set
 * at construction and by FreshDevice) or into a device looked up in DeviceManager by app id,
 * device id, ip or all-save list. Discovery packets build the per-ip device lists in devMap and
 * extendDevMap, and the detail converters derive connection text for those lists from RdDevId.
 * Online state comes from a cycle: convertSendAckCountData raises each Ack, convertRecAckCountData
 * resets it, and convertAckData fills tempListDev for IdentyOnlineStatus to compare against
 * devMap. Scene recall slices one large packet into fixed blocks and hands them in order to the
 * FreshRecall methods.
 */
using FFT;
using Lib.Controls;
using EQParam = FFT.EQParam;
using LanleVio.bean;
using LanleVio.page;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LanleVio.bean
{
    /// <summary>
    /// Converters that take only a packet write into the device field. Converters given an app id,
    /// device id or ip mostly look their target up in DeviceManager and leave that field alone.
    /// </summary>
    public class ReceiveConverter {

        /// <summary>
        /// Minimum versions used by GetVersionLock, which sets VerLock when a device's Version is
        /// below the value for its app id. Version is a byte's hex text read as decimal, so 55
        /// corresponds to a version byte of 0x55.
        /// </summary>
        public const int A8_VERSION = 55;
        /// <summary>
        /// Shared by the RVA_200 and RVC1000 app ids in GetVersionLock.
        /// </summary>
        public const int RVA_VERSION = 29;
        public const int RVC100_VERSION = 57;
        public const int RPM_VERSION = 51;
        /// <summary>
        /// Besides being a version threshold, the value 20 is used across the converters as a field
        /// width or count: 20-byte names, a 20×20 matrix clear, 22×22 matrix gains (RIO_VERSION +
        /// 2) and 20 auto mixer flags. Changing it changes all of those packet layouts.
        /// </summary>
        public const int RIO_VERSION = 20;

        /// <summary>
        /// Mode values of byte 11 in convertFbcStatsData; the status mode is compared there as the
        /// literal 0.
        /// </summary>
        public const int FBC_Filter_Status = 0;
        public const int FBC_Filter_Freq = 1;
        public const int FBC_Filter_Gain = 2;
        /// <summary>
        /// Size in bytes of one export block. convertExport2PcData copies this many bytes into
        /// device.expBuffer at slot × EXP_LENGHT, so position 2 lands at offset 4494 and position 0
        /// at Preset_Count × 4494.
        /// </summary>
        public int EXP_LENGHT = 4494;

        public string STR_A8 = "M-8080D";
        /// <summary>
        /// Prefix for ConnDeviceName, so a device named Hall is shown as "Name : Hall".
        /// </summary>
        public const string preDevTitle = "Name : ";

        /// <summary>
        /// Backing field for getInstance; null until the first call, then the one instance every
        /// caller shares.
        /// </summary>
        public static ReceiveConverter converter;
        /// <summary>
        /// ZERO and LESS are the two values IdentyOnlineStatus keeps in constFlag: ZERO after a
        /// pass in which no sub device answered, LESS after one in which some did. When the value
        /// flips, devManager.ackCount is reset so the six-pass wait starts over.
        /// </summary>
        public int ZERO = 0;
        public int LESS = 1;
        /// <summary>
        /// Starts at ZERO; being static it carries the state from one IdentyOnlineStatus pass to
        /// the next.
        /// </summary>
        public static int constFlag  = 0;

        /// <summary>
        /// Default channel names: ResetAllChDcaNames gives channels 0-11 the STR_IN entries and
        /// channels 12-23 the STR_OUT entries, so each array must keep twelve names.
        /// </summary>
        public string[] STR_IN = { "IN01", "IN02", "IN03", "IN04", "IN05", "IN06", "IN07", "IN08", "IN09", "IN10", "IN11", "IN12" };
        public string[] STR_OUT = { "OUT01", "OUT02", "OUT03", "OUT04", "OUT05", "OUT06", "OUT07", "OUT08", "OUT09", "OUT10", "OUT11", "OUT12" };
        /// <summary>
        /// converDanteRoutRecallData looks up each received channel name here; the matching
        /// position (for example "D-OUT03" gives 2) becomes the column set in the routing table.
        /// </summary>
        public string[] Net_Out_Tab = { "D-OUT01", "D-OUT02", "D-OUT03", "D-OUT04", "D-OUT05", "D-OUT06", "D-OUT07", "D-OUT08" };
        ChannelManager chManager;
        private DeviceManager devManager;
        /// <summary>
        /// convertConfigIDData passes the refreshed current device to this Command instance after
        /// ids change.
        /// </summary>
        private Command command;
        /// <summary>
        /// Target of every converter that works on the current device without a lookup; taken from
        /// the main device at curDevPos when the instance is built and changed only by FreshDevice.
        /// </summary>
        private Device device;

        /// <summary>
        /// Takes the manager singletons once; the device chosen is whatever main device sits at
        /// curDevPos when getInstance is first called.
        /// </summary>
        public ReceiveConverter() {
            chManager = ChannelManager.getInstance();
            devManager = DeviceManager.getInstance();
            command = Command.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        /// <summary>
        /// Repoints every converter that uses the device field. Unless this is called when the
        /// selected main device changes, packets keep being written into the previously selected
        /// device.
        /// </summary>
        public void FreshDevice(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// The first call builds the instance and later calls return the same object, so its device
        /// field is shared by every caller.
        /// </summary>
        public static ReceiveConverter getInstance()
        {
            if (converter == null)
            {
                converter = new ReceiveConverter();
            }
            return converter;
        }

        /// <summary>
        /// 转换eq数据
        /// </summary>
        /// <param name="datas"></param>
        public int convertEQData(byte[] datas) {
            
            int chPos = 0;
            // Bytes 9 and 10 form the command as a big-endian number. Command 69 maps the 1-based
            // channel in byte 11 onto 0-11 (byte 1 gives 0); any other command maps onto 12 and up
            // (byte 1 gives 12).
            int cmd = datas[9] * 0x100 + datas[10];
            if (cmd == 69) chPos = datas[11] - 1; else chPos = datas[11] + 11;

            // On an out-of-range channel or a packet under 20 bytes nothing is stored and the
            // computed position is still returned, possibly negative; byte 19 is the last byte
            // read below.
            if (chPos < 0 || chPos >= device.m_ChanelEdit.Length || datas.Length < 20) return chPos;

            // convertEQPos turns the band byte into an index: 1 gives 8, 2 gives 9, anything else
            // loses 3 (3 gives 0, 10 gives 7). A negative result, as from byte 0, is clamped to
            // band 0, and feqPos keeps the band last received.
            int eqPos = convertEQPos(datas[12]);
            if (eqPos < 0) eqPos = 0;
            device.feqPos = eqPos;
            EQParam eq = device.m_ChanelEdit[chPos].m_eqEdit[eqPos];

            // Bands 0-7 carry type, Q and gain; bands 8 and 9 carry only type and frequency, so
            // their Q and gain stay as they were.
            if (eqPos < 8) {
                // The type byte is 1-based for these bands: byte 3 becomes 2, and byte 0 is
                // clamped to 0.
                int eqType = (int)datas[13] - 1;
                eq.TypeIndex = eqType<0?0:eqType;
                eq.QIndex = (int)datas[16];
                eq.GainIndex = (int)datas[17];
            }
            else {
                // For bands 8 and 9 the type byte is offset by 3: byte 5 becomes 2, while 0 and
                // any result below zero become 0.
                int eqType = datas[13] > 0 ? (int)datas[13] - 3 : 0;
                eq.TypeIndex = eqType<0?0:eqType;
            }

            // The frequency index is byte 14 times 100 plus byte 15 modulo 100, so bytes 2 and 45
            // give 245.
            eq.FreqIndex = (int)datas[14] * 100 + (int)datas[15] % 100;

            // For the first twelve channels bands 5-7 are always stored as bypassed whatever byte
            // 18 says; FreshRecallSceneDsp applies the same rule on scene recall.
            if (chPos < 12 && (eqPos >= 5 && eqPos < 8))
                eq.ByPass = 1;
            else
                eq.ByPass = datas[18];

            // Byte 19 is the channel-wide EQ bypass, stored even when the band's own bypass was
            // forced.
            device.m_ChanelEdit[chPos].eqAll_bypas = datas[19];

            ConsoleUtil.Log("收到eq data i=========" + eqPos + "======eq==freq==="+eq.FreqIndex +"----eq gain==="+ eq.GainIndex + "===eq type==="+ eq.TypeIndex + "====eq.qfactor===" +eq.QIndex);

            return chPos;
        }


        /// <summary>
        /// 判断更新界面
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public bool isCanUpdate(byte[] datas) {
            // Uses the same command and channel mapping as convertEQData and returns true only
            // when that channel equals device.chPos; with command 69 and byte 11 equal to 3 it
            // compares chPos with 2.
            int chPos = 0;
            int cmd = datas[9] * 0x100 + datas[10];
            if (cmd == 69) chPos = datas[11] - 1; else chPos = datas[11] + 11;
            if (device.chPos != chPos) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 转换gain
        /// </summary>
        /// <param name="datas"></param>
        public void convertGainData(byte[] datas) {

            // Twelve gain bytes start at byte 11; command 120 writes them to channels 0-11 and any
            // other command to 12-23. There is no length check, so the packet must hold at least
            // 23 bytes.
            int j = 11;
            int cmd = datas[9] * 0x100 + datas[10];

            for (int i = 0; i < 12; i++) {
                int chPos = cmd == 120 ? i : i + 12;
                device.m_ChanelEdit[chPos].chGain = datas[j++];
                Console.WriteLine(string.Format("GAIN {0} {1}", (i + 1).ToString(),device.m_ChanelEdit[chPos].chGain));
            }
        }

        /// <summary>
        /// 转换meter值
        /// </summary>
        /// <param name="datas"></param>
        public void convertMeterData(byte[] datas) {

            // Layout: 24 signal meters at 11-34, compressor meters for channels 0-11 at 35-46, 12
            // gate meters at 47-58 and compressor meters for channels 12-23 at 59-70.
            if (datas.Length > 30) {

                Meter meter = device.meter;
                for (int i = 11, j = 0; i < 35; i++, j++) {
                    meter.sigMeter[j] = datas[i];
                }


                for (int i = 35, j = 0; i < 47; i++, j++) {
                    // Compressor meter values above 16 are capped, so a byte of 20 is stored as
                    // 16.
                    meter.compMeter[j] = datas[i] > 16?16:datas[i];
                }

                for (int i = 47, j = 0; i < 59; i++, j++) {
                    meter.gateMeter[j] = datas[i];
                }

                for (int i = 59,j=12; i < 71; i++,j++) {
                    meter.compMeter[j] = datas[i] > 16? 16:datas[i];
                }
            }
        }

        /// <summary>
        /// 转换FBC meter值
        /// </summary>
        /// <param name="datas"></param>
        public void convertFbcStatsData(byte[] datas) {

            // Byte 11 chooses what follows: 0 gives 24 filter status bytes, FBC_Filter_Freq 24
            // frequencies and FBC_Filter_Gain 24 gains; any other mode fills nothing. ledStep
            // comes from the byte after the chosen block: byte 36 for mode 0, byte 60 for modes 1
            // and 2, byte 12 otherwise.
            Fbc fbc = device.fbc;
            int total = 24;
            int index = 11;
            int fbcOpenModeFlag = datas[index++];
            if (fbcOpenModeFlag == 0) {
                for (int i = 0; i < total; i++) {
                    fbc.filterStatus[i] = datas[index++];
                }
            }
            else if (fbcOpenModeFlag == FBC_Filter_Freq) {
                for (int i = 0; i < total; i++) {
                    // C# evaluates the two datas[index++] operands left to right, so the first
                    // byte is the low byte: 0xE8 then 0x03 gives 1000. FreshRecallFbcData reads
                    // the same values high byte first.
                    fbc.m_eqEdit[i].Freq = (double)(datas[index++] + datas[index++] * 256);
                }
            }
            else if (fbcOpenModeFlag == FBC_Filter_Gain) {
                for (int i = 0; i < total; i++) {
                    fbc.m_eqEdit[i].Gain = (double)(datas[index++] + datas[index++] * 256);
                }
            }
            fbc.ledStep = datas[index++];
        }


        /// <summary>
        /// Empties the Dante routing table of every main device; converDanteRoutRecallData only
        /// adds or overwrites entries, so tables from earlier packets stay until this runs.
        /// </summary>
        public void ResetConfigIdRouting()
        {
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                Device dev = devManager.listMainDev[i];
                dev.danteRoutDic.Clear();
            }
        }

        public void convertConfigIDData(DispatcherObject obj, string ip, byte[] datas) {

            // Ids become upper-case hex without padding except that zero becomes "00", so 0x05
            // gives "5" and 0x1A gives "1A".
            string strDevId = datas[11] == 0 ? "00" : Convert.ToString(datas[11], 16).ToUpper();
            string strLowID = datas[12] == 0 ? "00" : Convert.ToString(datas[12], 16).ToUpper();
            int hDevId = datas[11];
            int lDevId = datas[12];
            // DeviceId is the sum of the high and low id bytes, the same rule convertAckData and
            // the discovery converters use, so lookups by DeviceId agree.
            int devNum = datas[11] + datas[12];

            byte[] lockArr = new byte[6];
            string macStr = "";
            // macStr joins the decimal values of bytes 17-22 with no separators; convertMatrixDev
            // builds StrMac the same way from its packet, which is what lets the comparison below
            // find the device.
            for (int i = 17, j = 0; i < 23; i++, j++) {
                lockArr[j] = datas[i];
                macStr += datas[i];
            }

            Device device = null;
            // Every main device whose StrMac equals macStr is updated; the local variable hides
            // the device field, so the target of the other converters is not changed here.
            for (int i = 0; i < devManager.listMainDev.Count; i++) {
                device = devManager.listMainDev[i];
                if (macStr.Equals(device.StrMac)) {
                    ConsoleUtil.Log("ip====" + ip + "====mac=====" + macStr);
                    device.finish = true;
                    device.HDevId = hDevId;
                    // ConfigId takes the hex text of byte 11 and reads it as a decimal number, so
                    // 0x12 becomes 12.
                    device.ConfigId = Convert.ToInt32(Convert.ToString(datas[11], 16));
                    device.DeviceId = devNum;
                    device.StrDevId = strDevId + strLowID;
                    // Only one leading zero is added: "5" + "00" becomes "0500", while "5" + "1"
                    // becomes "051".
                    device.StrDevId = device.StrDevId.Length < 4 ? ("0" + device.StrDevId) : device.StrDevId;
                    if (devManager.devMap.ContainsKey(ip)) {

                        var devList = devManager.devMap[ip];
                        for (int j = 0; j < devList.Count; j++) {
                            Device subDev = devList[j];
                            // Entries under the same ip that carry the A8 app id are left as they
                            // are; every other entry keeps its own low id and gets the new high
                            // id, and its StrDevId and DeviceId are rebuilt with the same rules as
                            // the main device.
                            if (subDev.AppId == DeviceManager.A8_ID) {
                                subDev = device;
                                ConsoleUtil.Log(subDev.GetHashCode() + "");
                            }
                            else {
                                subDev.HDevId = hDevId;
                               
                                strLowID = subDev.LDevId == 0 ? "00" : Convert.ToString(subDev.LDevId, 16).ToUpper();
                                subDev.StrDevId = strDevId+ strLowID;
                                subDev.StrDevId = subDev.StrDevId.Length < 4 ? ("0" + subDev.StrDevId) : subDev.StrDevId;
                                subDev.DeviceId = hDevId + subDev.LDevId;
                            }

                        }
                    }
                }
            }
            // After ids change, curDevice is taken again from listMainDev and given to Command so
            // later commands use the refreshed device.
            if (devManager.curDevPos != -1)
            {
                devManager.curDevice = devManager.listMainDev[devManager.curDevPos];
                command.FreshDevice(devManager.curDevice);
            }
            ConsoleUtil.Log("strMac =============" + macStr);
        }


        public void convertClearMatrix(byte[] datas) {
            // Mode 0 clears the top-left 12×12 part of the matrix and any other mode a 20×20 area;
            // status becomes 0 and gain 160, the same gain ResetDemoDefault gives the DCA groups.
            int mode = datas[11];
            int chNum = mode == 0 ? 12 : RIO_VERSION;
            Matrix matrix = device.matrix;
            for (int i = 0; i < chNum; i++) {
                for (int j = 0; j < chNum; j++) {
                    matrix.Status[i][j] = 0;
                    matrix.Gain[i][j] = 160;
                }
            }
        }

        /// <summary>
        /// 转换矩阵数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertMatrixData(byte[] datas) {

            Matrix matrix = device.matrix;
            Fbc fbc = device.fbc;
            // Byte 11 is a 1-based row; bytes 12-31 fill its first 20 gain columns.
            int chPos = datas[11] - 1;
            for (int i = 12, j = 0; i < 32; i++, j++) {
                matrix.Gain[chPos][j] = datas[i];
                // Row 21 doubles as the FBC input selection: its columns 0-11 set fbc.selections
                // 0-11 to 1 when nonzero and 0 otherwise. FreshRecallSceneMatrix uses the same
                // rule.
                if (chPos == 21) {
                    if (i < 24) {
                        ConsoleUtil.Log("matrix receive chPos==============="+chPos+"====i======"+i+ "====fbc input select ===="+ datas[i]);
                        fbc.selections[i - 12] =  datas[i] == 0 ? 0 : 1;
                    }
                }
            }


            ConsoleUtil.Log("matrix receive chPos==============="+chPos+"====data[33]======"+ datas[33]);
            // Byte 33 is column 21 of rows 0-11 and also sets fbc.selections 12-23, so row 2 with
            // a nonzero byte sets selection 14. Byte 32 is not read.
            if (chPos < 12)
            {
                matrix.Gain[chPos][21] = datas[33];
                fbc.selections[chPos + 12] = datas[33] == 0 ? 0 : 1;
            }


            int totalByteChannel = 20;
            // Twenty status bytes at 34-53 fill the row's connection flags.
            for (int i = 34, j = 0; i < 34+totalByteChannel; i++, j++)
            {
                matrix.Status[chPos][j] = datas[i];
            }
        }


        /// <summary>
        /// 转换meter开关
        /// </summary>
        /// <param name="datas"></param>
        public void convertSwitchMeter(int appId, int devId, string ip, byte[] datas) {
            // The target is looked up by app id, device id and ip; an unknown device leaves
            // everything unchanged.
            int meterFlag = datas[11];
            Device device = devManager.GetMainDevFromID(appId, devId, ip);
            if (device != null) {
                device.MeterFlag = meterFlag;
            }
        }

        /// <summary>
        /// 转换锁的flag
        /// </summary>
        /// <param name="datas"></param>
        public void convertLockData(byte[] datas) {
            // Layout: password at 11-14, norpwd at 15-18 and lockFlag at 19, all stored on the
            // device field.
            int index = 11;

            byte[] pwdArr = new byte[4];
            byte[] norArr = new byte[4];
            for (int i = 0; i < 4; i++) {
                pwdArr[i] = datas[index++];
            }

            for (int i = 0; i < 4; i++) {
                norArr[i] = datas[index++];
            }
            device.password = CommonUtil.ConverASCIIByte2String(pwdArr);
            device.norpwd = CommonUtil.ConverASCIIByte2String(norArr);
            device.lockFlag = datas[index++];
            ConsoleUtil.Log("----lockflag==="+ device.lockFlag);
        }


        /// <summary>
        /// 转换volumePriority
        /// </summary>
        /// <param name="datas"></param>
        public void convertVolumePriority(byte[] datas)
        {
            int slider = datas[11];
            device.VolPriority = slider;

        }


        /// <summary>
        /// 转换dca推子数据
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public int convertDcaGain(byte[] datas) {

            // Byte 11 is the DCA slot and byte 12 its gain. dcaSlidePos is set even when the slot
            // lies outside the gain array, but the gain is stored only for a valid slot; the slot
            // is returned either way.
            int slider = datas[11];
            int gain = datas[12];

            device.dcaGroup.dcaSlidePos = slider;
            if (slider < device.dcaGroup.gain.Length)
            {
                device.dcaGroup.gain[slider] = gain;
            }
            return slider;
        }

        /// <summary>
        /// 转换dca mute
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public int convertDcaMute(byte[] datas) {
            // An out-of-range slot is ignored but still returned to the caller.
            int dcaPos = datas[11];
            int dcaMute = datas[12];

            if (dcaPos < device.dcaGroup.mute.Length)
            {
                device.dcaGroup.mute[dcaPos] = dcaMute;
            }

            ConsoleUtil.Log("dcaPos=========="+ dcaPos+"==========dcaMute==="+ dcaMute);

            return dcaPos;

        }
        public void convertMuteAll(byte[] datas)
        {
            device.MuteAll = datas[11];
        }

        public int convertDefPowerPreset(byte[] datas) {

            Preset preset = device.preset;

            int value = datas[11];
            // Byte 11 equal to 0x55 sets PowOnOff to 1; any other value gives 0.
            device.PowOnOff = value == 0x55 ? 1 : 0;
            int curPresetPos = datas[12];
            ConsoleUtil.Log("receive defCurPos============"+curPresetPos);
            // Byte 12 is 1-based with 0 meaning none: 0 gives -1 and 3 gives 2.
            preset.cusPrePos = curPresetPos == 0 ? -1 : curPresetPos - 1;

            return preset.cusPrePos;
        }


        /// <summary>
        /// 转换preset name
        /// </summary>
        /// <param name="datas"></param>
        public void convertDevPresetNameData(DispatcherObject obj, int appID, int devID, byte[] datas)
        {
            // The device field is used unless an all-save is running, in which case the device is
            // found among the all-save lists and the packet is dropped when none matches.
            Device device = this.device;
            if (devManager.isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appID, devID);
                if (device == null) return;
            }
            ConsoleUtil.Log(device.GetHashCode() + "");
            Preset preset = device.preset;

            // Twenty-four names of 20 bytes each start at 31, so name i begins at 31 + 20·i; only
            // the first 16 bytes are kept and the other 4 skipped to stay aligned. Zero bytes
            // become spaces before trimming.
            int index = 31;
            for (int i = 0; i < 24; i++)
            {
                byte[] newArr = new byte[16];
                for (int j = 0; j < RIO_VERSION; j++)
                {
                    if (j < 16)
                    {
                        byte value = datas[index++];
                        newArr[j] = value == 0 ? (byte)32 : value;
                    }
                    else index++;

                }
                ConsoleUtil.Log("preset name========="+ i+ "============="+ CommonUtil.ConverASCIIByte2String(newArr));
                string presetname = CommonUtil.ConverASCIIByte2String(newArr).Trim();
                // devPreNames carries the fixed prefix for slot i from PRE_FIX_TAB, while
                // sendDevPreNames keeps the bare trimmed name.
                preset.devPreNames[i] = preset.PRE_FIX_TAB[i] + presetname;
                preset.sendDevPreNames[i] = presetname;
            }
        }


        /// <summary>
        /// 转换dante名字
        /// </summary>
        /// <param name="datas"></param>
        public void converDanteChannelNameData(byte[] datas) {

            // Sixteen 16-byte names starting at 11 are decoded for the log only; nothing is
            // stored.
            int index = 11;
            for (int i = 0; i < 16; i++) {
                byte[] newArr = new byte[16];
                for (int j = 0; j < 16; j++) {
                    byte value = datas[index++];
                    newArr[j] = value == 0 ? (byte)32 : value;
                }
                ConsoleUtil.Log("name========="+ CommonUtil.ConverASCIIByte2String(newArr).Trim());
            }
        }

        /// <summary>
        /// 转换dante连接信息
        /// </summary>
        /// <param name="datas"></param>
        public void convertDanteRoutSingleData(int appId, int devId, string ip, byte[] datas) {

            Device device = devManager.GetMainDevFromID(appId, devId, ip);
            if (device != null) {
                string name = "";
                string devName = "";
                // Layout: byte 11 is a 1-based route slot, byte 12 the status, 13-28 a channel
                // name and 29-60 a 32-byte device name, zero bytes becoming spaces.
                int index = datas[11] - 1;
                int status = datas[12];
                int junk = 13;

                byte[] chNameArr = new byte[16];
                byte[] devNameArr = new byte[32];

                for (int i = 0; i < 16; i++) {
                    byte value = datas[junk++];
                    chNameArr[i] = value == 0 ? (byte)32 : value;
                }
                name = CommonUtil.ConverASCIIByte2String(chNameArr).Trim();


                for (int i = 0; i < 32; i++) {
                    byte value = datas[junk++];
                    devNameArr[i] = value == 0 ? (byte)32 : value;
                }

                // A status of 0 or an empty device name shows as "----------"; otherwise the slot
                // holds channel and device joined by "@@", the device name cut to its first 20
                // characters and trimmed again.
                if (status == 0) {
                    device.routConnDevInfo[index] = "----------";
                }
                else {
                    devName = CommonUtil.ConverASCIIByte2String(devNameArr).Trim();
                    if (devName.Length >= RIO_VERSION) {
                        devName = devName.Substring(0, RIO_VERSION).Trim();
                    }

                    if (!string.IsNullOrEmpty(devName)) {
                        device.routConnDevInfo[index] = name + "@@" + devName;
                    }
                    else {
                        device.routConnDevInfo[index] = "----------";
                    }
                }

                ConsoleUtil.Log("routPos============"+ index+"=====status======"+ status);
            }
        }


        /// <summary>
        /// 转换dante所有连接数据
        /// </summary>
        /// <param name="datas"></param>
        public void converDanteRoutRecallData(byte[] datas) {
            // The packet opens with a 32-byte name at 11-42 whose third dash-separated part is the
            // id of the device whose routes follow; GetDeviceFromID finds it among the main
            // devices by StrDevId, and nothing is stored when none matches.
            int index = 11;
            byte[] navArr = new byte[32];
            string navName = "";
            int navID = 0;
            Device navDev = null;
            for (int i = 0; i < 32; i++) {
                byte value = datas[index++];
                navArr[i] = value == 0 ? (byte)32 : value;
            }
            navName = CommonUtil.ConverASCIIByte2String(navArr).Trim();
            navID = GetSplitDevID(navName);

            ConsoleUtil.Log("navName========="+navName+"====navID==="+ navID);
            navDev = GetDeviceFromID(navID);
            if (navDev != null) {

                navDev.ResetRout();

                ConsoleUtil.Log("navDev !=null============" + navDev.StrDevId);

                // From byte 44, eight 16-byte output names and eight 16-byte input names are read
                // for the log only, which leaves index at 300.
                index = 44;

                for (int i = 0; i < 8; i++) {
                    byte[] tempArr = new byte[16];
                    for (int j = 0; j < 16; j++) {
                        byte value = datas[index++];
                        tempArr[j] = value == 0 ? (byte)32 : value;
                    }
                    ConsoleUtil.Log("outname========="+ CommonUtil.ConverASCIIByte2String(tempArr).Trim());

                }

                for (int i = 0; i < 8; i++) {
                    byte[] tempArr = new byte[16];
                    for (int j = 0; j < 16; j++) {
                        byte value = datas[index++];
                        tempArr[j] = value == 0 ? (byte)32 : value;
                    }
                    ConsoleUtil.Log("inname========="+ CommonUtil.ConverASCIIByte2String(tempArr).Trim());
                }
                ConsoleUtil.Log("inname end index======" + index);
                string[] tempName = new string[8];
                int[] chIndex = new int[8];

                // Eight 16-byte receive channel names follow at 300-427. Raw bytes go to
                // RoutChNameData and trimmed text to RoutChName and RoutTempChName. A name found
                // in Net_Out_Tab gives its position as the column, an empty name gives -1, and a
                // non-empty name not in the table keeps the default 0.
                for (int i = 0; i < 8; i++)
                {
                    tempName[i] = "";
                    byte[] tempArr = new byte[16];
                    for (int j = 0; j < 16; j++)
                    {
                        byte value = datas[index++];
                        navDev.RoutChNameData[i][j] = value;
                        tempArr[j] = value == 0 ? (byte)32 : value;
                    }
                    tempName[i] = CommonUtil.ConverASCIIByte2String(tempArr).Trim();

                    navDev.RoutChName[i] = tempName[i];
                    navDev.RoutTempChName[i] = tempName[i];

                    if (!string.IsNullOrEmpty(tempName[i]))
                    {
                        for (int j = 0; j < Net_Out_Tab.Length; j++)
                        {
                            if (tempName[i].Equals(Net_Out_Tab[j]))
                            {
                                chIndex[i] = j;
                                break;
                            }
                        }
                    }
                    else
                    {
                        chIndex[i] = -1;
                    }

                    ConsoleUtil.Log("rxChNames[" + i + "]=========" + CommonUtil.ConverASCIIByte2String(tempArr).Trim());
                }


                string[] outName = new string[8];
                int[] outIndex = new int[8];

                // Eight 32-byte source device names occupy 428-683, so the eight third-party flags
                // sit right after them at 684-691; they are read first because the name loop
                // consults them.
                int flagIndex = index + 256;

                for (int i = 0; i < 8; i++) {
                    navDev.thirdSetData[i] = datas[flagIndex];
                    ConsoleUtil.Log("third[i]========" + i + "====status====" + navDev.thirdSetData[i]);
                    flagIndex++;
                }

                // Each source name is cut to 20 characters. An empty name gets outIndex 0 and is
                // flagged third-party only when its flag byte is 1. A name starting with
                // devManager.danteName has its id parsed and, when a main device has that id, row
                // i of its table is set; any other non-empty name is flagged third-party.
                for (int i = 0; i < 8; i++)
                {
                    outName[i] = "";
                    for (int j = 0; j < 32; j++)
                    {
                        byte value = datas[index++];
                        navDev.RoutDevNameData[i][j] = value;
                        // navArr is reused as the 32-byte buffer for each name; all 32 bytes are
                        // overwritten every time, so no earlier text carries over.
                        navArr[j] = value == 0 ? (byte)32 : value;
                    }
                    outName[i] = CommonUtil.ConverASCIIByte2String(navArr).Trim();

                    if (outName[i].Length >= RIO_VERSION)
                    {
                        outName[i] = outName[i].Substring(0, RIO_VERSION).Trim();
                    }
                    navDev.RoutDevName[i] = outName[i];
                    navDev.RoutTempDevName[i] = outName[i];
                    if (string.IsNullOrEmpty(outName[i]))
                    {
                        outIndex[i] = 0;

                        if ( navDev.thirdSetData[i] == 1)
                        {
                            navDev.thirdRoutFlag[i] = true;
                        }
                    }
                    else
                    {
                        // The length test makes sure Substring has enough characters; a name
                        // shorter than danteName counts as third-party.
                        if (outName[i].Length > (devManager.danteName.Length - 1))
                        {
                            string strFlag = outName[i].Substring(0, devManager.danteName.Length);

                            if (strFlag.Equals(devManager.danteName))
                            {
                                outIndex[i] = GetSplitDevID(outName[i]);

                                // An id of 0 means GetSplitDevID found nothing usable, so the
                                // route is skipped without being flagged.
                                if (outIndex[i] != 0)
                                {
                                    var outDev = GetDeviceFromID(outIndex[i]);

                                    if (outDev != null)
                                    {
                                        // The routing table is keyed by the source device's
                                        // DeviceId; row i gets a single 1 in column chIndex[i], so
                                        // chIndex 2 gives 0,0,1,0,0,0,0,0.
                                        if (navDev.danteRoutDic.ContainsKey(outDev.DeviceId))
                                        {
                                            var tempDatas = navDev.danteRoutDic[outDev.DeviceId];
                                            for (int j = 0; j < 8; j++)
                                            {
                                                if (chIndex[i] == j)
                                                {
                                                    tempDatas[i][j] = 1;
                                                }
                                                else
                                                {
                                                    tempDatas[i][j] = 0;
                                                }
                                                ConsoleUtil.Log("i========" + i + "==============j====" + j + "=========routDatas[i][j]===" + tempDatas[i][j]);
                                            }
                                        }
                                        else
                                        {
                                            // a table of its own for each source device
                                            int[][] tempDevDatas = new int[8][];
                                            for (int k = 0; k < 8; k++) tempDevDatas[k] = new int[8];
                                            // A new table starts all zero with only the received
                                            // cell set.
                                            tempDevDatas[i][chIndex[i]] = 1;
                                            navDev.danteRoutDic.Add(outDev.DeviceId, tempDevDatas);
                                            ConsoleUtil.Log("not navDev.danteRoutDic.ContainsKey(outDev.DeviceId)");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                navDev.thirdRoutFlag[i] = true;
                            }
                        }
                        else
                        {
                            navDev.thirdRoutFlag[i] = true;
                        }
                    }
                    ConsoleUtil.Log("rxDevname=========" + CommonUtil.ConverASCIIByte2String(navArr).Trim());
                }

            }
            else
            {
                ConsoleUtil.Log("navDev===null==");
            }
        }


        /// <summary>
        /// 获取ID
        /// </summary>
        /// <param name="devName"></param>
        /// <returns></returns>
        public int GetSplitDevID(string devName)
        {
            // The id is the third dash-separated part: its first four characters, trimmed, when it
            // has at least four, else its first three. "AA-BB-0512 X" gives 512. Fewer than three
            // parts gives 0, and any parse or substring failure is logged and also gives 0, which
            // callers treat as no id.
            string[] spliteArr = devName.Split('-');
            int devId = 0;
            try
            {
                if (spliteArr.Length > 2)
                {
                    string strDevId = spliteArr[2];
                    if (strDevId.Length >= 4)
                    {
                        strDevId = strDevId.Substring(0, 4);
                        strDevId = strDevId.Trim();
                    }
                    else
                    {
                        strDevId = strDevId.Substring(0, 3);
                    }
                    devId = Convert.ToInt32(strDevId);
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log(e.StackTrace.ToString());
            }
            return devId;
        }

        /// <summary>
        /// 从ID获取机器dev
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Device GetDeviceFromID(int id)
        {
            // The id is formatted as four decimal digits with leading zeros (512 gives "0512") and
            // compared with StrDevId; the first matching main device is returned, or null.
            string strDevId = id.ToString("D4");
            for (int i = 0; i < devManager.listMainDev.Count(); i++)
            {
                Device device = devManager.listMainDev[i];
                if (device.StrDevId.Equals(strDevId)) return device;
            }
            return null;
        }

        /// <summary>
        /// 从ID获取机器dev
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Device GetRoutDeviceFromID(int id)
        {
            // Same match as GetDeviceFromID, searched in routDevList instead of the main device
            // list.
            string strDevId = id.ToString("D4");
            for (int i = 0; i < devManager.routDevList.Count(); i++)
            {
                Device device = devManager.routDevList[i];
                if (device.StrDevId.Equals(strDevId)) return device;
            }
            return null;
        }


        /// <summary>
        /// 转换设备名字
        /// </summary>
        /// <param name="datas"></param>
        public void convertChannelNameData(byte[] datas)
        {
            int chInType = datas[12];
            // Byte 12 equal to 0 maps the 1-based channel in byte 11 onto 0-11, any other value
            // onto 12-23; a position below zero becomes 0.
            int chPos = chInType == 0x00 ? datas[11] - 1 : (int)datas[11] - 1 + 12;
            if (chPos < 0) chPos = 0;
            byte[] sour = new byte[16];
            // The buffer starts as spaces so that bytes after an early zero stay blank and are
            // trimmed away.
            for (int i = 0; i < sour.Length; i++)
            {
                sour[i] = (byte)32;
            }
            for (int i = 13,j = 0; i < 13+16; i++,j++)
            {
                if (datas[i] == 0)
                {
                    break;
                }
                // Reading stops at the first zero within bytes 13-28; bytes that
                // CommonUtil.IsNotInAscllRange rejects become spaces.
                byte temp = CommonUtil.IsNotInAscllRange(datas[i]) ? (byte)32 : datas[i];
                sour[j] = temp;
            }
            devManager.strChNames[chPos] = CommonUtil.ConverASCIIByte2String(sour).Trim();
        }



        /// <summary>
        /// 转换device名字
        /// </summary>
        /// <param name="datas"></param>
        public void convertDevNameData(byte[] datas)
        {
            // Bytes 11-26 hold the name. It is written to the device field and then copied
            // separately to devManager.curDevice together with the prefixed ConnDeviceName.
            byte[] ipByte = new byte[16];
            for (int i = 11, j = 0; i < 27; i++, j++)
            {
                ipByte[j] = datas[i];
            }
            device.DeviceName = CommonUtil.ConverASCIIByte2String(ipByte).Trim();
            device.TempDevName = device.DeviceName;

            devManager.curDevice.DeviceName = device.DeviceName;
            devManager.curDevice.ConnDeviceName = preDevTitle + device.DeviceName;
        }


        /// <summary>
        /// 转换所有dca设置
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int convertDcaSetting(byte[] data) {

            DcaGroup dcaGroup = device.dcaGroup;

            // Byte 11 selects the DCA group; 24 status bytes at 12-35 and a 16-byte name at 36-51
            // follow, and the group index is returned.
            int pos = data[11];

            int SETTING = 12;

            for (int i = 0; i < 24; i++) {
                dcaGroup.status[pos][i] = data[SETTING++];
            }

            byte[] newArr = new byte[16];
            for (int j = 0; j < 16; j++) {
                byte value = data[SETTING++];
                newArr[j] = value == 0 ? (byte)32 : value;
            }
            devManager.strDcaNames[pos] = CommonUtil.ConverASCIIByte2String(newArr).Trim();

            return pos;
        }


        /// <summary>
        /// 转换基本参数信息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="appID"></param>
        /// <param name="datas"></param>
        public void convertRMBasicData(DispatcherObject obj, int appID, int devID, byte[] datas) {
            Device device = null;
            // The target comes from the all-save lists while an all-save runs, otherwise from app
            // and device id; a missing device drops the packet.
            if (devManager.isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appID, devID);
            }
            else
            {
                device = devManager.GetDevFromAppID(appID, devID);
            }
            if (device != null)
            {

                // Layout: name at 11-30, then 64 zone names of 20 bytes from 31 ending at 1310,
                // with the settings packed from 1311.
                byte[] temp = new byte[RIO_VERSION];
                for (int i = 11, j = 0; i < 11+ RIO_VERSION; i++, j++)
                {
                    if (datas[i] == 0) temp[j] = 0x20;
                    else temp[j] = datas[i];
                }

                int index = 11 + RIO_VERSION;

                byte[][] zoneNames = new byte[64][];

                for (int i = 0; i < 64; i++)
                {
                    zoneNames[i] = new byte[RIO_VERSION];
                    for (int j = 0; j < RIO_VERSION; j++)
                    {
                        byte value = datas[index++];
                        if (value == 0) zoneNames[i][j] = (byte)32;
                        else zoneNames[i][j] = value;
                    }
                }


                // Bytes 1311-1315 fill RmParams 0-4; the first three are stored as received and
                // the last two reduced by one, so a byte of 2 becomes 1.
                for (int i = 1311, j = 0; i < 1311 + 5; i++, j++)
                {
                    device.RmParams[j] = j < 3 ? datas[i] : datas[i] - 1;
                }
                device.MaxZone = datas[1316];

                // Byte 1317 packs the screen saver: bit 0x10 turns it on and the low three bits go
                // through GetRecScreenTimeValue.
                device.ScreenSaver = ((datas[1317] & 0x10) == 0x10) ? 1 : 0;
                device.ScreenSaverTime = GetRecScreenTimeValue(datas[1317] & 0x07);


                // Byte 1318 packs the lock: the high nibble is the mode and the low nibble the
                // flag, so 0x21 gives mode 2 and flag 1.
                device.lockMode = (datas[1318] >> 4);
                device.lockFlag = (datas[1318] & 0x0F);
                device.tempLockFlag = device.lockFlag;

                ConsoleUtil.Log("rpm receive lockflag==========="+ device.lockFlag + "========src data lock========"+ datas[1318] + "=====rec saver src data==="+ datas[1317]);

                byte[] passArr = new byte[4];
                for (int i = 1319, j = 0; i < 1319+4; i++, j++)
                {
                    // Zero password bytes are replaced by the character '0' (0x30) so the text
                    // always has four characters.
                    passArr[j] = datas[i] == 0 ? (byte)0x30 : datas[i];
                }
                device.RmParams[5] = datas[1323];
                device.password = CommonUtil.ConverASCIIByte2String(passArr);
                // The password is also copied to the main device at curDevPos.
                devManager.GetMainDev(devManager.curDevPos).password = device.password;

                device.tempPassword = device.password;

                device.DeviceName = CommonUtil.ConverASCIIByte2String(temp).Trim();
                device.TempDevName = device.DeviceName;
                device.ConnDeviceName = preDevTitle + device.DeviceName;

                //init name

                for (int i = 0; i < 64; i++)
                {
                    device.RmZoneNames[i] = CommonUtil.ConverASCIIByte2String(zoneNames[i]).Trim();
                }
            }
        }


        /// <summary>
        /// 转换ZONE
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="appID"></param>
        /// <param name="datas"></param>
        public void convertRMZoneData(int cmd,DispatcherObject obj, int appID,int devID, byte[] datas) {

            Device device = null;
            if (devManager.isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appID,devID);
            }
            else
            {
                device = devManager.GetDevFromAppID(appID, devID);
            }
            if (device != null) {

                int index = 12;

                // Command 151 fills rows 0-31 of Rm800Out and any other command rows 32-63.
                int junk = cmd == 151 ? 0 : 32;
                for (int i = 0; i < 32; i++) {
                    int high = 0;
                    int power = 0;
                    // Each row takes 32 bytes as sixteen big-endian pairs: the even byte is
                    // shifted up by GetHighZoneValue, the odd byte added, and GetEachZoneStatus
                    // spreads the result over column power. Bytes 0x08 and 0x03 give 0x0803,
                    // setting flags 0, 1 and 11.
                    for (int j = 0; j < 32; j++)
                    {
                        if (j % 2 == 0) {
                            high = GetHighZoneValue(datas[index++]);
                        }
                        else {
                            high += datas[index++];
                            GetEachZoneStatus(device.Rm800Out[i + junk][power++], high);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes bit k of value as 0 or 1 into status[k] for k from 0 to 11; the array needs at
        /// least twelve entries and bits above 11 are ignored.
        /// </summary>
        public void GetEachZoneStatus(int[] status, int value) {
            status[0] = ((value & 0x01) == 0x01) ? 1 : 0;
            status[1] = ((value & 0x02) == 0x02) ? 1 : 0;
            status[2] = ((value & 0x04) == 0x04) ? 1 : 0;
            status[3] = ((value & 0x08) == 0x08) ? 1 : 0;
            status[4] = ((value & 0x10) == 0x10) ? 1 : 0;
            status[5] = ((value & 0x20) == 0x20) ? 1 : 0;
            status[6] = ((value & 0x40) == 0x40) ? 1 : 0;
            status[7] = ((value & 0x80) == 0x80) ? 1 : 0;
            status[8] = ((value & 0x100) == 0x100) ? 1 : 0;
            status[9] = ((value & 0x200) == 0x200) ? 1 : 0;
            status[10] = ((value & 0x400) == 0x400) ? 1 : 0;
            status[11] = ((value & 0x800) == 0x800) ? 1 : 0;
        }
        /// <summary>
        /// Moves a byte into the high half of a 16-bit value: 0x08 gives 0x0800.
        /// </summary>
        public int GetHighZoneValue(int value) {
            return (value << 8);
        }



        /// <summary>
        /// 转换rc page recall data
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="datas"></param>
        public void convertRcPageRecallData(DispatcherObject obj, int appID, int devID, byte[] datas) {
            ConsoleUtil.Log("-convertRcPageRecallData length--" + datas.Length);

            Device device = null;
            if (devManager.isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appID, devID);
            }
            else
            {
                device = devManager.GetDevFromAppID(appID, devID);
            }
            if (device != null) {
                // Layout: 36 status bytes at 11-46 replace Rva200_Status with a new array, the
                // name takes 47-66, byte 68 the screen saver, byte 69 the lock and 70-73 the
                // password; byte 67 is not read.
                int[] recallDatas = new int[36];
                for (int i = 11, j = 0; i < 11 + recallDatas.Length; i++, j++) {
                    recallDatas[j] = datas[i];
                }
                device.Rva200_Status = recallDatas;

                byte[] temp = new byte[RIO_VERSION];
                for (int i = 47, j = 0; i < 47 + RIO_VERSION; i++, j++)
                {
                    if (datas[i] == 0) temp[j] = 0x20;
                    else temp[j] = datas[i];
                }

                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(temp).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(temp).Trim();
                device.TempDevName = device.DeviceName;

                device.ScreenSaver = ((datas[68] & 0x10) == 0x10) ? 1 : 0;
                device.ScreenSaverTime = GetRecScreenTimeValue(datas[68] & 0x07);

                device.lockMode = (datas[69] >> 4);
                device.lockFlag = (datas[69] & 0x0F);
                ConsoleUtil.Log("recall rc srcLock======"+ datas[69]+ "=====device.lockMode========="+device.lockMode+"=====device.lockFlag====="+ device.lockFlag);
                device.tempLockFlag = device.lockFlag;


                byte[] passArr = new byte[4];

                for (int i = 70, j = 0; i < 70 + 4; i++, j++) {
                    passArr[j] = datas[i] == 0 ? (byte)0x30 : datas[i];
                }
                device.password = CommonUtil.ConverASCIIByte2String(passArr);
                devManager.GetMainDev(devManager.curDevPos).password = device.password;

                device.tempPassword = device.password;
            }
        }
        /// <summary>
        /// Maps a three-bit code: 1 gives 0, 3 gives 1, and every other value, 0 included, gives 2.
        /// </summary>
        public int GetRecScreenTimeValue(int value) {
            if (value == 0x01) return 0;
            else if (value == 0x03) return 1;
            else return 2;
        }


        /// <summary>
        /// 识别是否在线
        /// </summary>
        public void IdentyOnlineStatus() {
            // Compares the ack list filled by convertAckData with the devMap list of the current
            // main device's ip. The entry at index 0 of that list is never changed, so list.Count
            // - 1 is the number of entries compared.
            Device device = devManager.GetMainDev(devManager.curDevPos);
            if (device != null)
            {
                device.Ack = 0;
                if (devManager.devMap.ContainsKey(device.Ip))
                {
                    ObservableCollection<Device> list = devManager.devMap[device.Ip];
                    int tempCount = devManager.tempListDev.Count;

                    //All are offline
                    if (tempCount == 0)
                    {
                        // Entering the none-answered state resets the counter; on the sixth
                        // consecutive pass in this state every entry but the first is set offline
                        // and counting starts over.
                        if (constFlag != ZERO)
                        {
                            constFlag = ZERO;
                            devManager.ackCount = 0;
                        }

                        devManager.ackCount++;
                        if (devManager.ackCount > 5)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                Device subDev = list[i];
                                if (i == 0)
                                {

                                }
                                else
                                {
                                    subDev.Online = 0;
                                    subDev.Status = "Offline";
                                }
                            }
                            devManager.ackCount = 0;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Leaving the none-answered state resets the counter, and an ack list
                        // longer than the compared entries just resets it and stops.
                        if (constFlag == ZERO) {
                            constFlag = LESS;
                            devManager.ackCount = 0;
                        }
                        if (tempCount > list.Count - 1)
                        {
                            devManager.ackCount = 0;
                            return;
                        }

                        //All are online
                        if (tempCount == list.Count - 1)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                Device subDev = list[i];
                                if (i == 0)
                                {
                                }
                                else
                                {
                                    subDev.Online = 1;
                                    subDev.Status = "Online";
                                }
                            }
                            devManager.ackCount = 0;
                            return;
                        }

                        // With fewer acks than entries nothing changes until the sixth consecutive
                        // pass; then each entry goes online when its DeviceId is in the ack list
                        // and offline when the search reaches the end without a match.
                        devManager.ackCount++;
                        if (devManager.ackCount > 5)
                        {
                            ConsoleUtil.Log("enter tempcount queshao----");
                            for (int i = 0; i < list.Count; i++)
                            {
                                if (i == 0)
                                {

                                }
                                else
                                {
                                    Device subDev = list[i];
                                    for (int j = 0; j < devManager.tempListDev.Count; j++)
                                    {
                                        Device tempDev = devManager.tempListDev[j];
                                        if (subDev.DeviceId == tempDev.DeviceId)
                                        {
                                            subDev.Online = 1;
                                            subDev.Status = "Online";
                                            break;
                                        }
                                        else if (j == devManager.tempListDev.Count - 1)
                                        {
                                            subDev.Online = 0;
                                            subDev.Status = "Offline";
                                            ConsoleUtil.Log("devID==offline==" + subDev.StrDevId);
                                        }

                                    }
                                }
                            }
                            devManager.ackCount = 0;
                        }
                    }



                }
            }
        }


        /// <summary>
        /// 发送ack计数
        /// </summary>
        public void convertSendAckCountData() {
            // Every entry under the current main device's ip has Ack raised by one and stays
            // Online while Ack is below 4. convertRecAckCountData resets Ack when a packet from
            // that device arrives, so without one the entry reads Online for Ack 1, 2 and 3 and
            // Offline from 4.
            if (devManager.curDevPos >= 0) {
                Device device = devManager.listMainDev[devManager.curDevPos];
                if (device != null) {
                    var devList = devManager.devMap[device.Ip];
                    if (devList != null && devList.Count > 0) {
                        for (int i = 0; i < devList.Count; i++) {
                            Device tempDevice = devList[i];
                            tempDevice.Ack++;
                            if (tempDevice.Ack < 4) {
                                tempDevice.Online = 1;
                                tempDevice.Status = "Online";
                            }
                            else {
                                tempDevice.Online = 0;
                                tempDevice.Status = "Offline";
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 转换dante线路状态
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="devId"></param>
        /// <param name="ip"></param>
        /// <param name="datas"></param>
        public void convertDanteDevStatus(int appId, int devId, string ip, byte[] datas) {
            Device device = devManager.GetMainDevFromID(appId, devId, ip);
            if (device == null) return;
            // Eight bytes from 11 replace the device's third-party route flags, the same flags
            // converDanteRoutRecallData reads at the end of its packet.
            int index = 11;
            for (int i = 0; i < 8; i++) {
                device.thirdSetData[i] = datas[index++];
                ConsoleUtil.Log("third[i]========" + i + "====status====" +device.thirdSetData[i]);
            }
        }

        /// <summary>
        /// 默认所有metter都没信号
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="devId"></param>
        /// <param name="ip"></param>
        public void convertMeterDefault(int appId, int devId, string ip) {
            Device device = devManager.GetMainDevFromID(appId, devId, ip);
            // Clears 24 signal and compressor meters and the first 12 gate meters, the same counts
            // convertMeterData fills.
            for (int i = 0; i < 24; i++) {
                device.meter.sigMeter[i] = 0;
                device.meter.compMeter[i] = 0;

                if (i < 12) device.meter.gateMeter[i] = 0;
            }
        }



        /// <summary>
        /// 转换ack通讯数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertAckData(byte[] datas)
        {
            // The ack list is rebuilt from scratch each time, so IdentyOnlineStatus sees only
            // devices named in the latest packet.
            devManager.tempListDev.Clear();
            // Bytes 14-15 give the record count big-endian; each record is three bytes (app id,
            // high id, low id) from 16, so the second record sits at 19-21.
            int connectCount = datas[14] * 0x100 + datas[15];
            int len = datas.Length;
            for (int i = 0; i < connectCount; i++)
            {
                int appIDIndex = 16;
                int devIDIndex = 17;
                int lowIDIndex = 18;
                appIDIndex += i * 3;
                devIDIndex += i * 3;
                lowIDIndex += i * 3;

                Device device = new Device();
                int appID = datas[appIDIndex];
                int hightID = datas[devIDIndex];
                int lowID = datas[lowIDIndex];
                device.AppId = appID;
                // DeviceId is high plus low, the same sum used when sub devices are discovered,
                // which IdentyOnlineStatus relies on to match them.
                device.DeviceId = hightID + lowID;

                string strHightID = hightID == 0 ? "00" : Convert.ToString(hightID, 16).ToUpper();
                string strLowID = lowID == 0 ? "00" : Convert.ToString(lowID, 16).ToUpper();
                devManager.tempListDev.Add(device);
            }

            // The broadcast priority is the eighth byte from the end of the packet whatever the
            // record count; 0 clears the emergency outputs.
            devManager.broadPriority = datas[len - 8];
            if (devManager.broadPriority == 0)
            {
                devManager.ClearEmgOutput();
            }
        }

        /// <summary>
        /// 接收到其他机器发送来指令之后设置连接状态
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="appID"></param>
        /// <param name="devID"></param>
        public void convertRecAckCountData(string ip,int appID,int devID)
        {
            // Resets Ack of the first entry under that ip with matching app and device id, which
            // keeps convertSendAckCountData showing it Online; an unknown ip or device changes
            // nothing.
            if (devManager.devMap.ContainsKey(ip))
            {
                ObservableCollection<Device> list = devManager.devMap[ip];
                if (list != null && list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        Device subDev = list[i];
                        if (subDev.AppId == appID && subDev.DeviceId == devID)
                        {
                            subDev.Ack = 0;
                            break;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 转换rio page
        /// </summary>
        /// <param name="datas"></param>
        public void convertRIOPageRecallData(DispatcherObject obj,int appID,int devID, byte[] datas) {
            Device device = null;
            int index = 11;
            // Layout: name at 11-26, five bytes skipped (27-31), lockFlag at 32 and a 4-byte
            // password at 33-36 taken without replacing zeros. The device is always looked up by
            // app and device id, even during an all-save.
            device = devManager.GetDevFromAppID(appID, devID);
            if (device != null) {
                byte[] nameArr = new byte[16];
                Array.Copy(datas, index, nameArr, 0, 16);
                device.DeviceName = CommonUtil.ConverASCIIByte2String(nameArr).Trim();
                index += 16;
                index += 4;
                index++;
                device.lockFlag = datas[index++];
                device.tempLockFlag = device.lockFlag;
                byte[] lockArr = new byte[4];
                Array.Copy(datas, index, lockArr, 0, 4);
                index += 4;
                device.password = CommonUtil.ConverASCIIByte2String(lockArr);
                devManager.GetMainDev(devManager.curDevPos).password = device.password;
            }
        }



        /// <summary>
        /// 转换RC recall
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="appID"></param>
        /// <param name="datas"></param>
        public void convertRctPageRecallData(DispatcherObject obj, int appID, int devID, byte[] datas) {

            Device device = null;
            if (devManager.isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appID, devID);
            }
            else {
                device = devManager.GetDevFromAppID(appID, devID);
            }

            if (device != null) {

                // Byte 13 packs the lock, high nibble mode and low nibble flag; bytes 14-17 hold
                // the password with zeros turned into '0'.
                device.lockMode = (datas[13] >> 4);
                device.lockFlag = (datas[13] & 0x0F);

                device.tempLockFlag = device.lockFlag;
                int index;

                byte[] passwordArr = new byte[4];

                index = 14;
                for (int i = 0; i < 4; i++)
                {
                    int value = datas[index++];
                    passwordArr[i] = (value == 0) ? (byte)0x30 : (byte)value;
                }

                device.password = CommonUtil.ConverASCIIByte2String(passwordArr);

                devManager.GetMainDev(devManager.curDevPos).password = device.password;
                device.tempPassword = device.password;


                //page
                for (int i = 0; i < 4; i++) {
                    // Then, in order: 4 page enable bytes at 18-21, the name at 22-41, 12 input
                    // bytes at 42-53, 8 network inputs at 54-61, 20 output bytes at 62-81, 24
                    // channel names of 20 bytes at 82-561, one skipped byte, the screen saver at
                    // 563, 8 DCA enables at 564-571 and 8 DCA names of 16 bytes at 572-699.
                    device.RctPageEnable[i] = datas[index++];
                }

                byte[] temp = new byte[RIO_VERSION];
                for (int i = 0; i < RIO_VERSION; i++) {
                    int value = datas[index++];
                    if (value == 0) temp[i] = 0x20;
                    else temp[i] = (byte)value;
                }

                for (int i = 0; i < 12; i++) {
                    int value = datas[index++];
                    // Each input byte packs two flags: 0x10 routing only, 0x01 volume only, 0x11
                    // both; any other value clears both.
                    if (value == 0x10) {
                        device.RctRoutIn[i] = 1;
                        device.RctVolIn[i] = 0;
                    } else if (value == 0x11) {
                        device.RctRoutIn[i] = 1;
                        device.RctVolIn[i] = 1;
                    } else if (value == 0x01) {
                        device.RctRoutIn[i] = 0;
                        device.RctVolIn[i] = 1;
                    } else {
                        device.RctRoutIn[i] = 0;
                        device.RctVolIn[i] = 0;
                    }
                }

                for (int i = 0; i < 8; i++) {
                    device.RctNetIn[i] = datas[index++];
                }

                for (int i = 0; i < RIO_VERSION; i++) {
                    int value = datas[index++];
                    // The first twelve bytes go to RctVolOut and the last eight to RctNetIn 8-15
                    // (i - 4 for i from 12 to 19), after the eight network inputs read just
                    // before.
                    if (i < 12) device.RctVolOut[i] = value;
                    else device.RctNetIn[i - 4] = value;
                }

                //receive ch name
                for (int i = 0; i < 24; i++) {
                    ConsoleUtil.Log("receive rct chName==="+i+ "-------------"+devManager.strChNames[i]);
                    byte[] nameArr = new byte[RIO_VERSION];
                    for (int j = 0; j < RIO_VERSION; j++) {
                        byte value = datas[index++];
                        ConsoleUtil.Log("receive rct chName===" + i + "------j====-------" + value);
                        // Bytes rejected by IsNotInAscllRange become spaces; these names overwrite
                        // the shared devManager.strChNames 0-23.
                        if (CommonUtil.IsNotInAscllRange(value)) nameArr[j] = 32;
                        else nameArr[j] = value;
                    }
                    devManager.strChNames[i] = CommonUtil.ConverASCIIByte2String(nameArr).Trim();
                }

                ConsoleUtil.Log("ScreenSaver index=========="+ index);
                // The byte between the channel names and the screen saver byte is skipped.
                index++;
                int srcScreenLockValue = datas[index++];
                device.ScreenSaver = ((srcScreenLockValue & 0x10)== 0x10)?1:0;
                device.ScreenSaverTime = GetRecScreenTimeValue(srcScreenLockValue & 0x07);
                ConsoleUtil.Log("screen saver==="+ device.ScreenSaver+ "====screen saver time==="+ device.ScreenSaverTime);

                // The name collected earlier is applied only now, after the rest of the packet has
                // been read.
                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(temp).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(temp).Trim();
                device.TempDevName = device.DeviceName;


                ConsoleUtil.Log("RCT--lockFlag==============="+ device.lockFlag + "===rct mode==="+ device.lockMode + "=====src lockFlag===="+datas[13]);
                ConsoleUtil.Log("RCT--name==============="+ device.DeviceName);

                ConsoleUtil.Log("Recall Rct Rct Dca Enable index==========" + index);
                for (int i = 0; i < 8; i++)
                {
                    ConsoleUtil.Log("Recall Rct Rct Dca Enable index==========" +index +"===i==="+device.RctDcaEnable[i]);
                    device.RctDcaEnable[i] = datas[index++];
                }

                for (int i = 0; i < 8; i++)
                {
                    byte[] nameArr = new byte[16];
                    for (int j = 0; j < 16; j++)
                    {
                        int value = datas[index++];
                        if (value == 0) nameArr[j] = 32;
                        else nameArr[j] = (byte)value;
                    }
                    devManager.strDcaNames[i] = CommonUtil.ConverASCIIByte2String(nameArr).Trim();
                    ConsoleUtil.Log("Recall Rct Rct Name ==========" + i + "===i===" + devManager.strDcaNames[i]);
                }

            }
        }

        /// <summary>
        /// 转换子机发送过来的名字
        /// </summary>
        /// <param name="datas"></param>
        public void convertSubDevNameData(DispatcherObject obj, int appId, int devId, byte[] datas) {
            Device device = null;
            // The device comes from the all-save lists during an all-save, otherwise by app and
            // device id; a missing one drops the packet.
            if (devManager.isSaveAll)
            {
                device = devManager.GetDevFromAllSave(appId, devId);
            }
            else {
                device = devManager.GetDevFromAppID(appId, devId);
            }
            if (device == null) return;

            byte[] names = new byte[16];
            // The name is taken from bytes 15-30. The updates run through CommonUtil.Echo with the
            // caller's dispatcher object, then the device is saved into the device map and a
            // message is sent for IO822Page with the device id.
            for (int i = 15, j = 0; i < 15 + 16; i++, j++) {
                names[j] = datas[i];
            }
            CommonUtil.Echo(obj, () => {

                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(names).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(names).Trim();
                device.TempDevName = device.DeviceName;
                devManager.SaveDev2DevMap(appId, device);
                CommonUtil.sendMsgWithoutData("IO822Page", 500, 3, devId);
            });
        }

        /// <summary>
        /// 转换dante设置 推子
        /// </summary>
        /// <param name="datas"></param>
        public void convertRdDevNameData(DispatcherObject obj, int appId, int devId, byte[] datas) {
            Device device = null;
            // Same steps as convertSubDevNameData, except the name sits at bytes 11-26 and the
            // device is always looked up by app and device id.
            device = devManager.GetDevFromAppID(appId, devId);
            if (device == null) return;
            byte[] names = new byte[16];
            for (int i = 11, j = 0; i < 11 + 16; i++, j++) {
                names[j] = datas[i];
            }
            CommonUtil.Echo(obj, () => {
                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(names).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(names).Trim();
                device.TempDevName = device.DeviceName;
                devManager.SaveDev2DevMap(appId, device);

                CommonUtil.sendMsgWithoutData("IO822Page", 500, 3, devId);
            });
        }


        /// <summary>
        /// 转换rc page name
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="appId"></param>
        /// <param name="devId"></param>
        public void convertRcPageNameData(DispatcherObject obj, int appId, int devId) {
            // Nothing is read from a packet: the name comes from devManager.tempName and is
            // applied through CommonUtil.Echo.
            Device device = devManager.GetDevFromAppID(appId, devId);
            if (device == null) return;
            CommonUtil.Echo(obj, () => {
                device.DeviceName = devManager.tempName;
            });
        }


        public void convertRpmNewPass(byte[] data,int devId)
        {
            // The device is always looked up with the RPM200 app id; bytes 11-14 become both the
            // password and its temporary copy.
            Device device = devManager.GetDevFromAppID(DeviceManager.RPM200_ID, devId);
            if (device == null) return;
            int index = 11;
            byte[] norArr = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                norArr[i] = data[index++];
            }
            device.password = CommonUtil.ConverASCIIByte2String(norArr);
            device.tempPassword = device.password;
        }


        public int convertSubLock(byte[] datas,int appId,int devId)
        {
            Device device = devManager.GetDevFromAppID(appId, devId);
            // Byte 11 is returned even when the device is unknown. It packs the lock, so 0x31
            // gives mode 3 and flag 1, and the flag is also copied to tempLockFlag.
            int info = datas[11];
            if (device == null) return info;
            device.lockMode = (info >> 4);
            device.lockFlag = (info & 0x0F);
            device.tempLockFlag = (info & 0x0F);
            ConsoleUtil.Log("=convert sub lock devid======="+device.DeviceId+"======receive src data Lock============"+info+"=======device lockFlag==="+device.lockFlag);
            return info;
        }



        /// <summary>
        /// 转换FBC推子
        /// </summary>
        /// <param name="datas"></param>
        public void convertFbcSetData(byte[] datas) {
            Fbc fbc = device.fbc;
            // Bytes 11-14 carry bypass, gain, mode and release in that order.
            fbc.bypass = datas[11];
            fbc.gain = datas[12];
            fbc.mode = datas[13];
            fbc.release = datas[14];
        }


        /// <summary>
        /// 转换FBC动态过滤开关
        /// </summary>
        /// <param name="datas"></param>
        public void convertFbcDynData(byte[] datas) {
            Fbc fbc = device.fbc;
            fbc.stFliter = datas[11];
            // With the dynamic filter switch at 0 the gain is set to 53; any other value keeps the
            // stored gain.
            fbc.gain = fbc.stFliter == 0 ? 53 : fbc.gain;
        }


        /// <summary>
        /// 转换导出到PC设备的值
        /// </summary>
        /// <param name="datas"></param>
        public void convertExport2PcData(byte[] datas) {
            int expPos = datas[11];
            // Byte 11 picks the slot: 0 means slot Preset_Count, after the numbered ones, and n
            // means slot n - 1, so position 2 lands at offset 4494.
            int offset = (expPos == 0 ? SaveLoadCopyPage.Preset_Count : expPos - 1) * EXP_LENGHT;
            // Packets shorter than one block, or slots that would run past expBuffer, are dropped
            // before any state changes.
            if (datas.Length < EXP_LENGHT || offset < 0 || offset + EXP_LENGHT > device.expBuffer.Length) return;
            device.expPos = expPos;
            devManager.expStatus[expPos] = true;

            ConsoleUtil.Log("receive expPos========" + expPos);
            if (expPos == 0) {

                // Copying starts at packet index 0, so the stored block is the first EXP_LENGHT
                // bytes of the packet, header included; expStatus marks the position as received.
                List<byte> temp = datas.ToList<byte>();

                temp.CopyTo(0, device.expBuffer, SaveLoadCopyPage.Preset_Count * EXP_LENGHT, EXP_LENGHT);

            }
            else {

                int pos = expPos - 1;
                List<byte> temp = datas.ToList<byte>();

                temp.CopyTo(0, device.expBuffer, pos * EXP_LENGHT, EXP_LENGHT);
            }
        }

        /// <summary>
        /// 转换导入到设备的值
        /// </summary>
        /// <param name="datas"></param>
        public void convertImport2DevData(byte[] datas) {

            int impPos = datas[11];
            // Records the next position and marks it in impStatus; byte 11 must lie within the
            // impStatus array.
            device.impPos = impPos;
            device.impStatus[impPos] = true;
            ConsoleUtil.Log("need to send next pos =========" + impPos);
        }

        /// <summary>
        /// 转换所有savePreset
        /// </summary>
        /// <param name="devID"></param>
        public void convertAllSavePreset(int devID)
        {
            // Every device with that DeviceId in any all-save list is marked, duplicates included:
            // IsRecall while saving all, IsLoad while loading all.
            for (int i = 0; i < devManager.allPreLists.Count; i++)
            {
                for (int j = 0; j < devManager.allPreLists[i].DevList.Count; j++)
                {
                    Device device = devManager.allPreLists[i].DevList[j];
                    if (devID == device.DeviceId)
                    {
                        if (devManager.isSaveAll) device.IsRecall = true;
                        if (devManager.isLoadALL) device.IsLoad = true;
                    }
                }
            }
        }

        /// <summary>
        /// 获取所有save的dev
        /// </summary>
        /// <param name="appID"></param>
        /// <param name="devID"></param>
        /// <returns></returns>
        public Device GetAllSavePresetDevice(int appID, int devID) {
            // The loops do not stop at a match, so the last device with that app and device id is
            // returned, or null when none matches.
            Device device = null;
            for (int i = 0; i < devManager.allPreLists.Count; i++) {
                for (int j = 0; j < devManager.allPreLists[i].DevList.Count; j++) {
                    Device dev = devManager.allPreLists[i].DevList[j];
                    if (appID == dev.AppId && devID == dev.DeviceId) {
                        device = dev;
                    }
                }
            }
            return device;
        }



        /// <summary>
        /// 转换ALL save导出
        /// </summary>
        /// <param name="datas"></param>
        public void convertCurrentSceneData(int devID, byte[] datas) {
            Device device = null;

            // Finds the main device by DeviceId and slices the scene at fixed offsets: preset name
            // 11, channels 0-11 at 31, channels 12-23 at 1471, matrix 2911, FBC 3455, auto mixer
            // 3580, relay 3610, device info 3628, ducker 3661, GPI 3781, links 3805, DCA 3829 and
            // system 4165.
            for (int i = 0; i < devManager.listMainDev.Count; i++) {
                Device dev = devManager.listMainDev[i];
                if (devID.Equals(dev.DeviceId)) {
                    device = dev;
                    break;
                }
            }
            if (device != null) {
                
                //preset name
                int index = 11;
                FreshRecallScenePresetName(device, datas, index);

                //no.1-24 input and output recall data
                index = 31;
                FreshRecallSceneDsp(device, datas, index, 0, 12);

                //no.25-36 output exten recall data
                index = 31 + 12 * 12 * 10;
                FreshRecallSceneDsp(device, datas, index, 12, 24);

                //matrix
                index = 31 + 12 * 12 * 10 * 2;
                // The matrix block is 484 gain bytes (22×22) plus 60 status bytes (20 rows of 3).
                FreshRecallSceneMatrix(device, datas, index);

                //fbc
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3;
                FreshRecallFbcData(device, datas, index);

                //Auto mixer
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125;
                FreshRecallSceneAutoMix(device, datas, index);

                //Recall relay
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125 + 30;
                FreshRecallSceneRelay(device, datas, index);

                //Recall dev info
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125 + 30 + 18;
                FreshDevInfo(device, datas, index);



                //Recall duck
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125 + 30 + 18 + 33;
                FreshRecallSceneDucker(device, datas, index);
                //gpi
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125 + 30 + 18 + 33 + 120;
                FreshRecallGPI(device, datas, index);
                //linkdata
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125 + 30 + 18 + 33 + 120 + 24;
                FreshRecallLink(device, datas, index);
                //dca
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125 + 30 + 18 + 33 + 120 + 24 + 24;

                FreshRecallDca(device, datas, index);

                //system data and end procedure
                index = 31 + 12 * 12 * 10 * 2 + 484 + 20 * 3 + 125 + 30 + 18 + 33 + 120 + 24 + 24 + 336;

                // This step comes last because it derives MuteAll from the chMute values written
                // by the two DSP steps.
                FreshRecallSysEnd(device, datas, index);
            }
        }

        public void FreshRecallDca(Device device,byte[] datas,int index) {

            // Each of the 8 groups takes 42 bytes: 24 status bytes, gain, mute and a 16-byte name,
            // 336 bytes in all. Names go to the shared devManager.strDcaNames.
            DcaGroup Preset_Counct_Dca_Group = device.dcaGroup;

            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 24; j++)
                {
                    Preset_Counct_Dca_Group.status[i][j] = datas[index++];
                }
                int gain = datas[index++];
                int mute = datas[index++];
                Preset_Counct_Dca_Group.gain[i] = gain;
                Preset_Counct_Dca_Group.mute[i] = mute;
                ConsoleUtil.Log("recall dcaMute=========i===="+i+"========mute===="+ Preset_Counct_Dca_Group.mute[i]);
                byte[] dcaNameArr = new byte[16];
                for (int j = 0; j < 16; j++)
                {
                    byte value = datas[index++];
                    dcaNameArr[j] = value == 0 ? (byte)32 : value;
                }
                string dcaName = CommonUtil.ConverASCIIByte2String(dcaNameArr).Trim();
                ConsoleUtil.Log("dca name i ====" + i+"======"+ dcaName);
                devManager.strDcaNames[i] = dcaName;
            }
        }

        public void FreshRecallSysEnd(Device device,byte[] datas,int index) {

            Preset preset = device.preset;

            // 0x55 turns PowOnOff on and anything else off; the next byte is the 1-based custom
            // preset, 0 giving -1.
            int pow = datas[index++];
            device.PowOnOff = pow == 0x55 ? 1 : 0;
            Console.WriteLine("device.PowOnOff  {0}" , device.PowOnOff.ToString());
            int cusPrePos = datas[index++] - 1;
            preset.cusPrePos = cusPrePos;


            int[] mute = new int[24];
            for (int i = 0; i < 24; i++) {
                int value = device.m_ChanelEdit[i].chMute;
                mute[i] = value;
            }

            // MuteAll is 0 as soon as one of the 24 channels is unmuted and 1 only when all are
            // muted.
            for (int i = 0; i < 24; i++) {
                if (mute[i] == 0) {
                    device.MuteAll = 0;
                    break;
                }
                else if (i == 23) {
                    device.MuteAll = 1;
                } else continue;
            }

            ConsoleUtil.Log("PowOnOff===="+device.PowOnOff+"====cusPrepos===="+preset.cusPrePos+"======Mute All==="+device.MuteAll);
        }

        public void FreshRecallLink(Device device,byte[] datas,int index) {
            // Twenty-four link bytes, one per channel.
            for (int i = 0; i < 24; i++) {
                device.m_ChanelEdit[i].link = datas[index++];
                ConsoleUtil.Log("i===="+i+"===========link==="+ device.m_ChanelEdit[i].link);
            }
        }
        public void FreshRecallFbcData(Device device,byte[] datas,int index) {

            int total = 24;
            Fbc fbc = device.fbc;
            // The 125-byte block: 5 setting bytes, 24 filter status bytes, then 24 frequencies and
            // 24 gains as big-endian pairs, so 0x03 then 0xE8 gives 1000.
            fbc.stFliter = datas[index++];
            fbc.bypass = datas[index++];
            fbc.gain = datas[index++];
            fbc.mode = datas[index++];
            fbc.release = datas[index++];
            

            for (int i = 0; i < total; i++) {
                fbc.filterStatus[i] = datas[index++];
            }
            for (int i = 0; i < total; i++) {
                fbc.m_eqEdit[i].Freq = (double)(datas[index++] * 256 + datas[index++]);
            }
            for (int i = 0; i < total; i++) {
                fbc.m_eqEdit[i].Gain = (double)(datas[index++] * 256 + datas[index++]);
            }
        }
        public void FreshDevInfo(Device device,byte[] datas,int index) {
            // The 33-byte block: 16-byte name, 4 skipped bytes, a version byte, 3 skipped bytes,
            // two 4-byte passwords and the lock flag.
            byte[] deviceName = new byte[16];
            for (int i = 0; i < 16; i++) {
                byte value = datas[index++];
                deviceName[i] = value == 0 ? (byte)32 : value;
            }
            device.DeviceName = CommonUtil.ConverASCIIByte2String(deviceName).Trim();
            ConsoleUtil.Log("RECALL返回的机器名为====="+device.DeviceName);

            index += 4;
            // The version byte's hex text is read as decimal, so 0x12 gives 12.
            device.Version = Convert.ToInt32(Convert.ToString(datas[index++], 16));
            index += 3;

            byte[] norLock = new byte[4];
            byte[] suLock = new byte[4];
            ConsoleUtil.Log("lock pass index===" + index);
            for (int i = 0; i < 4; i++) {
                norLock[i] = datas[index++];
            }

            for (int i = 0; i < 4; i++) {
                suLock[i] = datas[index++];
            }

            device.password = CommonUtil.ConverASCIIByte2String(norLock);
            device.norpwd = CommonUtil.ConverASCIIByte2String(suLock);

            ConsoleUtil.Log("----------lock index========" + index);
            device.lockFlag = datas[index++];
            // A lock flag above 10 is replaced by 0.
            if (device.lockFlag > 10) device.lockFlag = 0;
            ConsoleUtil.Log("lockflag====" + device.lockFlag);
        }



        /// <summary>
        /// recall GPI
        /// </summary>
        public void FreshRecallGPI(Device device,byte[] datas,int index) {

            // Each of the two GPIs takes 12 bytes: control, input level, input gain, 8 output
            // gains and priority, 24 bytes in all.
            for (int i = 0; i < 2; i++) {
                Gpi[] gpis = device.Gpi;
                gpis[i].ctrl = datas[index++];
                gpis[i].inLevel = datas[index++];
                gpis[i].inGain = datas[index++];

                for (int j = 0; j < 8; j++) {
                    gpis[i].outGains[j] = datas[index++];
                    ConsoleUtil.Log("recall========gpi(i)=="+i+"========gain=="+j+"==="+gpis[i].outGains[j]);
                }
                gpis[i].priority = datas[index++];

            }
            ConsoleUtil.Log("gpi======index========"+ index);
        }

        public void FreshRecallSceneDucker(Device device,byte[] datas,int index) {
            Ducker ducker = device.ducker;
            // Each of the 80 level bytes splits into two nibbles, high first: 0x3A gives 3 and 10,
            // so each row fills 20 levels. convertDuckerPriorityData splits its bytes the same
            // way.
            for (int i = 0; i < 8; i++) {
                for (int j = 0; j < 10; j++) {
                    ducker.arrLevel[i][2 * j] = (byte)((int)datas[index] >> 4);
                    ducker.arrLevel[i][2 * j + 1] = (byte)((int)datas[index] - ((int)datas[index] >> 4) * 16);
                    index++;
                }
            }

            // Then 5 bytes per ducker: threshold, depth, a two-byte action value computed as first
            // × 100 + second (2 and 50 give 250) and bypass.
            for (int i = 0; i < 8; i++) {
                ducker.thresValues[i] = datas[index++];
                ducker.depthValues[i] = datas[index++];
                ducker.actValues[i] = datas[index++] * 100 + datas[index++];
                ducker.bypassValues[i] = datas[index++];

                if (i == 0) {
                    ConsoleUtil.Log("thres===="+ ducker.thresValues[i]+"===depth=="+ ducker.depthValues[i]+"===actValue=="+ ducker.actValues[i]);
                }
            }
        }

        public void FreshRecallSceneRelay(Device device,byte[] datas,int index) {
            // Only the first two bytes of the 18-byte relay block are read.
            int relay1 = datas[index++];
            int relay2 = datas[index++];
            device.relayCtrl_1 = relay1;
            device.relayCtrl_2 = relay2;
            ConsoleUtil.Log("recall relay1========"+ device.relayCtrl_1);
            ConsoleUtil.Log("recall relay2========"+ device.relayCtrl_2);
        }

        public void FreshRecallSceneAutoMix(Device device,byte[] datas,int index) {
            // Two bytes are skipped, time is first × 100 + second, one byte is skipped, then
            // power; of the 24 channel flags only the first 20 are stored and the other four
            // skipped to keep alignment.
            index += 2;
            device.autoMix.autoMixTime = (datas[index++] * 100) + (datas[index++]);
            index++;
            device.autoMix.autoMixPower = datas[index++];
            for (int i = 0; i < 24; i++) {
                if (i < RIO_VERSION)
                    device.autoMix.autoMix[i] = datas[index++];
                else index++;
            }
        }


        public void FreshRecallSceneMatrix(Device device,byte[] datas,int index) {
            Fbc fbc = device.fbc;
            Matrix matrix = device.matrix;
            // Gains are a 22×22 block; row 21 and column 21 also feed fbc.selections exactly as
            // convertMatrixData does.
            for (int i = 0; i < RIO_VERSION+2; i++) {
                for (int j = 0; j < RIO_VERSION + 2; j++) {
                    matrix.Gain[i][j] = datas[index++];
                    if (i == 21) {
                        if (j < 12) fbc.selections[j] = matrix.Gain[i][j] == 0 ? 0 : 1;
                    }
                    if (i < 12)
                    {
                        if (j == 21)
                        {
                            fbc.selections[i + 12] = matrix.Gain[i][j] == 0 ? 0 : 1;
                        }
                    }
                }
            }

            // Status is 20 rows of three bytes forming a big-endian 24-bit mask; bit j becomes
            // Status[i][j] for columns 0-19, so 0x00 0x00 0x05 sets columns 0 and 2.
            for (int i = 0; i < RIO_VERSION; i++) {
                int value = 0;
                for (int j = 2; j >= 0; j--) {
                    value += (int)datas[index++] << (j * 8);

                }
                for (int j = 0; j < RIO_VERSION; j++)
                {
                    matrix.Status[i][j] = (byte)(((value) & (0x01 << j)) >> j);

                }
            }
        }

        public void FreshRecallScenePresetName(Device device,byte[] datas,int index) {
            byte[] newArr = new byte[16];
            // The upper bound is the absolute position 27, so called with 11 it reads the 16 name
            // bytes 11-26.
            for (int i = index, j = 0; i < 27; i++, j++) {
                newArr[j] = datas[i] == 0 ? (byte)32 : datas[i];
            }

            device.CurPresetName = CommonUtil.ConverASCIIByte2String(newArr).Trim();
            ConsoleUtil.Log("curpresetName=============" + device.CurPresetName);
        }

        public void FreshRecallSceneDsp(Device device,byte[] datas,int index,int startCh,int endCh) {
            // Per channel the first twelve take 104 bytes (invert, gain, a 7-byte gate block,
            // delay, EQ, an 8-byte limiter, mute, sensitivity, 48 V flag and a 20-byte name) and
            // the others 95, lacking the gate block and the two extra bytes. Every field is read
            // or skipped in order, so adding one shifts all later fields.
            for (int i = startCh; i < endCh; i++)
            {
                CHEdit ch = device.m_ChanelEdit[i];
                if (i < 12)
                {
                    ch.invert = datas[index++];
                    ch.chGain = datas[index++];

                    LimitEdit limitEdit = ch.gateExpData;

                    limitEdit.limit_threshold = datas[index++];
                    limitEdit.limit_attack = datas[index++] * 256 + datas[index++];
                    limitEdit.limit_release = datas[index++] * 256 + datas[index++];
                    limitEdit.limit_ratio = datas[index++];
                    limitEdit.limit_bypas = datas[index++];
                }
                else
                {
                    ch.invert = datas[index++];
                    ch.chGain = datas[index++];
                }

                ch.delayPower = datas[index++];
                ch.delayTime = datas[index++] * 256 + datas[index++];
                ch.eqAll_bypas = datas[index++];

                // Bands 8 and 9 take 6 bytes each: type, 2 skipped bytes, a two-byte frequency and
                // 1 skipped byte. A type of 4 or more is reduced by 3 (5 gives 2); the frequency
                // is first × 100 + second, capped at 300.
                for (int j = 8; j < 10; j++)
                {
                    EQParam param = ch.m_eqEdit[j];
                    int value = datas[index++];
                    if (value >= 4) value -= 3;
                    param.TypeIndex = value;
                    index += 2;
                    param.FreqIndex = (int)datas[index++] * 100 + (int)datas[index++];
                    if (param.FreqIndex > 300)
                        param.FreqIndex = 300;
                    index++;
                    
                }

                // Bands 0-7 take 6 bytes each: type reduced by one when positive, gain, Q,
                // frequency capped at 300 and bypass.
                for (int j = 0; j < 8; j++)
                {
                    EQParam param = ch.m_eqEdit[j];
                    int eqType = datas[index++];
                    if (eqType > 0) eqType--;
                    param.TypeIndex = eqType;
                    param.GainIndex = (int)datas[index++];
                    param.QIndex = (int)datas[index++];
                    param.FreqIndex = (int)datas[index++] * 100 + (int)datas[index++];
                    if (param.FreqIndex > 300)
                        param.FreqIndex = 300;

                    // Bands 5-7 of the first twelve channels are forced to bypass, but their byte
                    // is still consumed to keep the offsets aligned.
                    if (i < 12 && j > 4)
                    {
                        param.ByPass = 1;
                        index++;
                    }
                    else
                        param.ByPass = datas[index++];

                }
                var limitInfo = ch.dynLimitData;
                limitInfo.limit_threshold = datas[index++];
                limitInfo.limit_attack = datas[index++] * 256 + datas[index++];
                limitInfo.limit_release = datas[index++] * 256 + datas[index++];
                limitInfo.limit_ratio = datas[index++];
                limitInfo.limit_gain = datas[index++];
                limitInfo.limit_bypas = datas[index++];
                ch.chMute = datas[index++];
                if (i < 12)
                {
                    ch.sensitivityindex = datas[index++];
                    ch.DC48VFlag = datas[index++];
                }

                byte[] str = new byte[16];
                // Names occupy 20 bytes; only the first 16 are kept, with rejected bytes turned
                // into spaces.
                for (int j = 0; j < RIO_VERSION; j++)
                {
                    if (j < 16)
                    {
                        str[j] = datas[index++];
                        str[j] = CommonUtil.IsNotInAscllRange(str[j]) ? (byte)32 : str[j];
                    }
                    else
                    {
                        index++;
                    }
                }

                devManager.strChNames[i] = CommonUtil.ConverASCIIByte2String(str).Trim();
                ConsoleUtil.Log("i====" + CommonUtil.ConverASCIIByte2String(str).Trim());
            }
        }

        /// <summary>
        /// 转换系统relay指令
        /// </summary>
        /// <param name="datas"></param>
        public void convertSysRelayData(byte[] datas) {

            int datas_1 = datas[11];
            int datas_2 = datas[12];

            device.relayCtrl_1 = datas_1;
            device.relayCtrl_2 = datas_2;
            ConsoleUtil.Log("SysRelay1==="+ datas[11]+ "=====SysRelay2==="+ datas[12]);
        }



        /// <summary>
        /// EA指令集
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="datas"></param>
        public void convertEmergencyOutData(int appId, int devId, string ip, byte[] datas) {
            Device device = devManager.GetMainDevFromID(appId, devId, ip);

            int index = 11;
            int gpiPos = datas[index++];
            // Byte 11 picks the GPI; GPI 0 writes its 192 grid bytes into expBuffer from 102825
            // and any other index from 103017.
            int count = gpiPos == 0 ? 51465 + 51360 : 51465 + 51360 + 16 * 12;

            ConsoleUtil.Log("recall gpiPos========"+ gpiPos);
            if (device != null) {
                // Nothing is stored when the GPI index is out of range, the packet lacks the 192
                // bytes after byte 11, or the buffer region would overflow.
                if (gpiPos >= device.Gpi.Length || datas.Length < index + 16 * 12 || count + 16 * 12 > device.expBuffer.Length) return;
                Gpi gpi = device.Gpi[gpiPos];
                // The 16×12 grid is read row by row into emgOutSel and mirrored byte for byte into
                // expBuffer.
                for (int i = 0; i < 16; i++) {
                    for (int j = 0; j < 12; j++) {
                        int value = datas[index++];
                        gpi.emgOutSel[i, j] = value;
                        copyToBuffer(device, gpiPos, ref count, value);
                    }
                }
            }


        }

        /// <summary>
        /// Writes one byte at count and advances the caller's counter through ref; gpiPos plays no
        /// part.
        /// </summary>
        public void copyToBuffer(Device device,int gpiPos,ref int count,int value) {
            device.expBuffer[count++] = (byte)value;
        }

        /// <summary>
        /// 转换GPI数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertGPIData(int devId, byte[] datas) {
            // Two GPIs of 12 bytes each start at 11, the same layout as FreshRecallGPI, followed
            // by the broadcast priority at 35; the device is looked up by device id only.
            int index = 11;

            Device device = devManager.GetMainDevFromDevID(devId);

            if (device != null) {
                for (int i = 0; i < 2; i++) {
                    Gpi gpi = device.Gpi[i];
                    gpi.ctrl = datas[index++];
                    gpi.inLevel = datas[index++];
                    gpi.inGain = datas[index++];

                    for (int j = 0; j < 8; j++) {
                        gpi.outGains[j] = datas[index++];
                    }
                    gpi.priority = datas[index++];

                    ConsoleUtil.Log("ctrl========="+ gpi.ctrl);
                }

                devManager.broadPriority = datas[index++];
            }
        }

        /// <summary>
        /// 判断发送数据
        /// </summary>
        /// <param name="receive"></param>
        /// <param name="temp"></param>
        /// <returns></returns>
        public bool isShouldFreshData(byte[] receive, byte[] temp)
        {
            // Returns false only when every byte of temp equals the byte at the same position in
            // receive; an empty temp returns true, and receive must be at least as long as temp.
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] != receive[i])
                {
                    break;
                }
                if (i == temp.Length - 1)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 转换automixer其他数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertAutoMixerOtherData(byte[] datas) {
            // Power comes from byte 11 and time from the single byte 15, whereas scene recall
            // builds time from two bytes.
            device.autoMix.autoMixPower = datas[11];
            device.autoMix.autoMixTime = datas[15];
        }

        /// <summary>
        /// 转换automixer
        /// </summary>
        /// <param name="datas"></param>
        public void convertAutoMixerData(byte[] datas) {
            int index = 11;
            int value1 = 0;
            int value2 = 0;
            int chPos = 0;
            // Six bytes each carry two channel flags: 0x00 neither, 0x01 the first, 0x10 the
            // second, any other value both; channels fill in pairs 0-1, 2-3 up to 10-11.
            for (int i = 0; i < 6; i++) {
                int value = datas[index++];
                if (value == 0x00) {
                    value1 = 0;
                    value2 = 0;
                }
                else if (value == 0x01) {
                    value1 = 1;
                    value2 = 0;
                }
                else if (value == 0x10) {
                    value1 = 0;
                    value2 = 1;
                }
                else {
                    value1 = 1;
                    value2 = 1;
                }
                device.autoMix.autoMix[chPos++] = value1;
                device.autoMix.autoMix[chPos++] = value2;
                ConsoleUtil.Log("i============"+ i+"=====value1==="+ value1+"===value2===="+ value2);
            }
        }


        /// <summary>
        /// 转换gate compress数据
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public int convertGateData(byte[] datas) {

            // Byte 11 is a 1-based channel; an out-of-range channel or a packet under 19 bytes is
            // returned without storing anything.
            int chPos = (int)datas[11] - 1;
            if (chPos < 0 || chPos >= device.m_ChanelEdit.Length || datas.Length < 19) return chPos;
            int linkChPos = device.GetLinkPos(chPos);
            LimitEdit info = device.m_ChanelEdit[chPos].gateExpData;
            LimitEdit otherInfo = device.m_ChanelEdit[linkChPos].gateExpData;
            info.limit_bypas = (byte)datas[12];
            info.limit_threshold = (byte)datas[13];
            info.limit_ratio = (byte)datas[14];
            // Attack and release are big-endian pairs, so 0x01 then 0x2C gives 300.
            info.limit_attack = (int)datas[15] * 0x100 + (int)datas[16] % 0x100;
            info.limit_release = (int)datas[17] * 0x100 + (int)datas[18] % 0x100;

            // When either this channel or its link partner has link set to 1, the partner's gate
            // gets the same five values.
            if (device.m_ChanelEdit[chPos].link == 1 || device.m_ChanelEdit[linkChPos].link == 1) {
                otherInfo.limit_bypas = info.limit_bypas;
                otherInfo.limit_threshold = info.limit_threshold;
                otherInfo.limit_ratio = info.limit_ratio;
                otherInfo.limit_attack = info.limit_attack;
                otherInfo.limit_release = info.limit_release;
            }

            return chPos;
        }

        /// <summary>
        /// 转换comp数据
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public int convertCompData(byte[] datas) {
            int chPos = 0;
            // Command 71 maps byte 11 onto channels 0-11 (1-based), any other command onto 12-23;
            // a packet under 20 bytes or a bad channel stores nothing.
            int cmd = datas[9] * 0x100 + datas[10];
            if (cmd == 71) chPos = datas[11] - 1; else chPos = datas[11] + 11;
            if (chPos < 0 || chPos >= device.m_ChanelEdit.Length || datas.Length < 20) return chPos;
            LimitEdit c = device.m_ChanelEdit[chPos].dynLimitData;
            c.limit_threshold = (byte)datas[12];
            c.limit_attack = (int)datas[13] * 0x100 + (int)datas[14] % 0x100;
            c.limit_release = (int)datas[15] * 0x100 + (int)datas[16] % 0x100;
            c.limit_ratio = (byte)datas[17];
            c.limit_gain = (byte)datas[18];
            c.limit_bypas = (byte)datas[19];
            return chPos;
        }

        /// <summary>
        /// 转换Delay数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertDelayData(byte[] datas) {
            int chPos = 0;
            int cmd = datas[9] * 0x100 + datas[10];
            // Command 73 selects channels 0-11 and any other 12-23; the delay time is bytes 13-14
            // big-endian.
            if (cmd == 73) chPos = datas[11]- 1; else chPos = datas[11] + 11;
            if (chPos < 0 || chPos >= device.m_ChanelEdit.Length || datas.Length < 15) return;
            CHEdit ch = device.m_ChanelEdit[chPos];
            ch.delayPower = (int)datas[12];
            ch.delayTime = (int)datas[13] * 0x100 + (int)datas[14];
        }

        /// <summary>
        /// 转换48VData
        /// </summary>
        /// <param name="datas"></param>
        public void convert48VData(byte[] datas) {
            int j = 11;
            // Twelve bytes from 11, one per channel 0-11.
            for (int i = 0; i < 12; i++) {
                device.m_ChanelEdit[i].DC48VFlag = datas[j++];
            }
        }


        /// <summary>
        /// 转换刷新出来的设备列表值
        /// </summary>
        /// <param name="datas"></param>
        public void convertRefreshDevData(DispatcherObject obj, string ip, byte[] datas) {

            // The whole update runs through CommonUtil.Echo. The A8 app id updates the main device
            // at curDevPos in place; any other app id builds a new Device.
            CommonUtil.Echo(obj, () => {

                Device device;

                int devId = 0;
                int appId = (int)datas[12];
                if (appId == DeviceManager.A8_ID) device = devManager.GetMainDev(devManager.curDevPos); else device = new Device();
                string strHightID = datas[13] == 0 ? "00" : Convert.ToString(datas[13], 16).ToUpper();
                string strLowID1 = (int)(datas[14]) == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();

                // StrDevId is the hex of byte 13 followed by the hex of byte 14, each "00" when
                // zero, given one leading zero when shorter than four (0x05 and 0x10 give "0510");
                // DeviceId is their sum.
                devId = datas[13] + datas[14];
                string strLowID = (int)(datas[14]) == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();

                device.StrDevId = strHightID + strLowID1;
                if (device.StrDevId.Length < 4) device.StrDevId = device.StrDevId.Insert(0, "0");

                device.RdDevId = strLowID;
                device.HDevId = datas[13];
                device.LDevId = datas[14];
                device.ConfigId = Convert.ToInt32(Convert.ToString(datas[13], 16));
                device.Ip = ip;
                device.AppId = appId;
                device.DeviceId = devId;
                device.Online = 1;
                device.Status = "Online";
                if (datas[14] == 0) device.Detail = "Main Matrix System";

                byte[] ipByte = new byte[16];
                for (int i = 15, j = 0; i < 31; i++, j++) {
                    ipByte[j] = datas[i] == 0 ? (byte)32 : datas[i];
                }
                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(ipByte).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(ipByte).Trim();
                device.TempDevName = device.DeviceName;

                ConsoleUtil.Log("devname========" + device.DeviceName);
                try
                {
                    // Byte 31's hex text is read as decimal and shown with a dot after the first
                    // digit, so 0x23 gives 23 and "v2.3"; a failure is only logged.
                    device.Version = Convert.ToInt32(Convert.ToString(datas[31], 16));
                    string ver = device.Version + "";
                    device.StrVersion = "v" + ver.Insert(1, ".");
                    ConsoleUtil.Log("appid---"+appId+"----version----" + device.Version+"----"+device.StrVersion);
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("--deviceinfo version exception----" + e.StackTrace.ToString());
                }



                // App id 34 goes into extendDevMap and all others into devMap, keyed by ip; a new
                // ip gets a fresh list, an existing one goes through AddDev.
                Dictionary<string, ObservableCollection<Device>> map = appId == 34 ?devManager.extendDevMap : devManager.devMap;
                if (!map.ContainsKey(ip))
                {
                    ObservableCollection<Device> devList = new ObservableCollection<Device>();
                    devList.Add(device);
                    map.Add(ip, devList);
                }
                else
                {
                    ObservableCollection<Device> tempList = map[ip];
                    devManager.AddDev(ref tempList, device);
                }
            });
        }

        public void GetVersionLock(ref Device dev)
        {
            // VerLock is true when Version is below the threshold for the app id, so an A8 at 54
            // is locked and at 55 not; app ids not listed leave VerLock unchanged.
            if (dev.AppId == DeviceManager.A8_ID)
            {
                dev.VerLock = (dev.Version >= A8_VERSION ? 0 : 1) == 1;
            }
            else if (dev.AppId == DeviceManager.RVA_200_ID || dev.AppId == DeviceManager.RVC1000_ID)
            {
                dev.VerLock = (dev.Version >= RVA_VERSION ? 0 : 1) == 1;
            }
            else if (dev.AppId == DeviceManager.RIO_200_ID) {
                dev.VerLock = (dev.Version >= RIO_VERSION ? 0 : 1) == 1;
            }
            else if(dev.AppId == DeviceManager.RPM200_ID)
            {
                dev.VerLock = (dev.Version >= RPM_VERSION ? 0 : 1) == 1;
            }
            else if (dev.AppId == DeviceManager.RVC100D_ID) {
                dev.VerLock = (dev.Version >= RVC100_VERSION ? 0 : 1) == 1;
            }
        }


        /// <summary>
        /// 转换接收到的device设备
        /// </summary>
        /// <param name="datas"></param>
        public void convertMatrixDev(DispatcherObject obj, string ip, byte[] datas) {
            try
            {
                CommonUtil.Echo(obj, () => {

                    // Always builds a new Device; IpType is copied from the UDP network info
                    // stored for the ip when there is one. Ids, name and version follow the same
                    // rules as convertRefreshDevData.
                    Device device = devManager.GetMapUdpNetInfo(ip);
                    int devId = 0;
                    int appId = (int)datas[12];
                    string strHightID = datas[13] == 0 ? "00" : Convert.ToString(datas[13], 16).ToUpper();
                    string strLowID1 = (int)(datas[14]) == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();

                    devId = datas[13] + datas[14];
                    string strLowID = (int)(datas[14]) == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();

                    Device dev = new Device();
                    if (device != null)
                    {
                        dev.IpType = device.IpType;
                    }
                    dev.StrDevId = strHightID + strLowID1;
                    if (dev.StrDevId.Length < 4) dev.StrDevId = dev.StrDevId.Insert(0, "0");

                    dev.RdDevId = strLowID;
                    dev.HDevId = datas[13];
                    dev.LDevId = datas[14];
                    dev.ConfigId = Convert.ToInt32(Convert.ToString(datas[13], 16));
                    dev.Ip = ip;
                    dev.AppId = appId;
                    dev.DeviceId = devId;
                    dev.Online = 1;
                    dev.Status = "Online";
                    if (datas[14] == 0) dev.Detail = "Main Matrix System";

                    byte[] ipByte = new byte[16];
                    for (int i = 15, j = 0; i < 31; i++, j++)
                    {
                        ipByte[j] = datas[i] == 0 ? (byte)32 : datas[i];
                    }
                    dev.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(ipByte).Trim();
                    dev.DeviceName = CommonUtil.ConverASCIIByte2String(ipByte).Trim();
                    dev.TempDevName = dev.DeviceName;

                    string strSubMac = "";
                    try
                    {
                        dev.Version = Convert.ToInt32(Convert.ToString(datas[31], 16));
                        string ver = dev.Version + "";
                        dev.StrVersion = "v" + ver.Insert(1, ".");
                        GetVersionLock(ref dev);
                        ConsoleUtil.Log("appid---"+appId+"----version----" + dev.Version+"----"+dev.StrVersion);

                    }
                    catch (Exception e)
                    {
                        ConsoleUtil.Log("--deviceinfo version exception----" + e.StackTrace.ToString());
                    }

                    if (appId == DeviceManager.A8_ID)
                    {
                        // For an A8, bytes 33-38 build two MAC forms: StrMac as plain decimal
                        // digits, the form convertConfigIDData compares, and strSubMac as unpadded
                        // upper-case hex joined by dashes, zero shown as "00" and 0x0A as "A".
                        for (int i = 33,j = 0; i < 39; i++, j++)
                        {
                            ConsoleUtil.Log("MAC======" + datas[i]);
                            dev.StrMac += datas[i];
                            if (i != 38)
                            {

                                if (datas[i] == 0)
                                    strSubMac += "00-";
                                else
                                    strSubMac += String.Format("{0:X}", (int)datas[i]) + "-";
                            }
                            else
                            {
                                if (datas[i] == 0)
                                    strSubMac += "00";
                                else
                                    strSubMac += String.Format("{0:X}", (int)datas[i]);
                            }

                        }

                        dev.MacAddr = CommonUtil.getMacByIPAddress(IPAddress.Parse(ip));
                        dev.StrMacIp = ip + " : " + strSubMac;

                        dev.LanMac = CommonUtil.GetRemoteMac(ip);
                        dev.DefConfigIp = "NATIVE IP : " + ip;
                        dev.DefConfigMac = "MAC : " + dev.LanMac;
                        ConsoleUtil.Log("LanMac====" + dev.LanMac + "====StrMac========" + dev.StrMac);


                        // The assignment repeats once per entry in mapTcpDante with the same
                        // argument, so DanteIp is set only when that map is not empty.
                        for (int i = 0; i < devManager.mapTcpDante.Count; i++)
                        {
                            dev.DanteIp = devManager.GetMapTcpDante(dev.StrMac);
                        }
                    }


                    Dictionary<string, ObservableCollection<Device>> map = (appId == 34) ? devManager.extendDevMap : devManager.devMap;
                    if (!map.ContainsKey(ip))
                    {

                        ObservableCollection<Device> devList = new ObservableCollection<Device>();
                        devManager.AddDev(ref devList, dev);
                        map.Add(ip, devList);
                    }
                    else
                    {
                        ObservableCollection<Device> tempList = map[ip];
                        devManager.AddDev(ref tempList, dev);
                    }


                    // A8 devices are also added to listMainDev, which the configuration and detail
                    // converters iterate.
                    if (appId == DeviceManager.A8_ID)
                    {
                        devManager.AddDev(ref devManager.listMainDev, dev);
                    }
                });
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("--deviceinfo ex exception----" + e.StackTrace.ToString());
            }

        }

        public void FreshAllDevOnlineStatus(int flag)
        {
            // Applies flag to Online for every entry under the current main device's ip.
            if (devManager.curDevPos >= 0)
            {
                ConsoleUtil.Log("devManager.curDevPos=============" + devManager.curDevPos);
                Device device = devManager.listMainDev[devManager.curDevPos];
                string ip = device.Ip;
                if (devManager.devMap.ContainsKey(ip))
                {
                    ObservableCollection<Device> tempList = devManager.devMap[ip];
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        Device tempDev = tempList[i];

                        ConsoleUtil.Log("subDev=============" + tempDev.AppId + "====devName===" + tempDev.DeviceName);
                        tempDev.Online = flag;
                        tempDev.Status = "Offline";
                    }
                }
            }
        }

        /// <summary>
        /// 需要刷新设备详细信息
        /// </summary>
        public void ConvertRefreshDeviceDetailInfo()
        {
            if (devManager.curDevPos >= 0)
            {
                Device device = devManager.listMainDev[devManager.curDevPos];
                string ip = device.Ip;
                // When the current main device has extension entries, each sub entry keeps the
                // first detail an extension assigns: an "F1" extension claims RdDevId 90, A0, B0
                // and 50, an "F2" extension C0, D0, E0 and 60, and other ids go through
                // checkConnectOther. IsDetail stops later extensions from overwriting.
                if (devManager.extendDevMap.ContainsKey(ip))
                {
                    ObservableCollection<Device> extendList = devManager.extendDevMap[ip];
                    ObservableCollection<Device> subList = devManager.devMap[ip];
                    for (int i = 0; i < extendList.Count; i++)
                    {
                        Device extendDev = extendList[i];
                        for (int j = 0; j < subList.Count; j++)
                        {
                            Device subDev = subList[j];
                            if (extendDev.RdDevId.Equals("F1"))
                            {
                                if (!subDev.IsDetail)
                                {
                                    if (subDev.RdDevId.Equals("90") || subDev.RdDevId.Equals("A0") || subDev.RdDevId.Equals("B0") || subDev.RdDevId.Equals("50"))
                                    {
                                        subDev.Detail = "Connect to RD-9/10 port in Extension Module";
                                        subDev.IsDetail = true;
                                    }
                                    else
                                    {
                                        string tempDetail = checkConnectOther(subDev, true);
                                        if (!string.IsNullOrEmpty(tempDetail))
                                        {
                                            subDev.Detail = tempDetail;
                                            subDev.IsDetail = true;
                                        }
                                    }
                                }

                            }
                            else if (extendDev.RdDevId.Equals("F2"))
                            {
                                if (!subDev.IsDetail)
                                {
                                    if (subDev.RdDevId.Equals("C0") || subDev.RdDevId.Equals("D0") || subDev.RdDevId.Equals("E0") || subDev.RdDevId.Equals("60"))
                                    {
                                        subDev.Detail = "Connect to RD-11/12 port in Extension Module";
                                        subDev.IsDetail = true;
                                    }
                                    else
                                    {
                                        string tempDetail = checkConnectOther(subDev, true);
                                        if (!string.IsNullOrEmpty(tempDetail))
                                        {
                                            subDev.Detail = tempDetail;
                                            subDev.IsDetail = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //刷新为空的设备信息
                    for (int i = 0; i < subList.Count; i++)
                    {
                        // Entries still without detail get the main-system text: 50 and 60 have
                        // their own port text and others use checkConnectOther without the
                        // extension wording.
                        Device device1 = subList[i];
                        if (string.IsNullOrEmpty(device1.Detail))
                        {
                            if (device1.RdDevId.Equals("50"))
                            {
                                device1.Detail = "Connect to RD-9/10 port in Main System";
                            }
                            else if (device1.RdDevId.Equals("60"))
                            {
                                device1.Detail = "Connect to RD-11/12 port in Main System";
                            }
                            else
                            {
                                device1.Detail = checkConnectOther(device1, false);
                            }
                        }
                    }
                }
                else
                {
                    // Without extension entries every sub entry's detail is recomputed, and
                    // entries with a null RdDevId are skipped.
                    ObservableCollection<Device> tempList = null;
                    if (devManager.devMap.ContainsKey(ip))
                    {
                        tempList = devManager.devMap[ip];
                    }
                    if (tempList != null)
                    {
                        for (int i = 0; i < tempList.Count; i++)
                        {
                            Device tempDev = tempList[i];
                            if(tempDev.RdDevId == null)
                            {
                                continue;
                            }
                            else if (tempDev.RdDevId.Equals("50"))
                            {
                                tempDev.Detail = "Connect to RD-9/10 port in Main System";
                            }
                            else if (tempDev.RdDevId.Equals("60"))
                            {
                                tempDev.Detail = "Connect to RD-11/12 port in Main System";
                            }
                            else
                            {
                                tempDev.Detail = checkConnectOther(tempDev, false);
                            }
                        }
                    }
                }
            }
        }

        public string checkConnectOther(Device dev, bool isExtend)
        {
            string rdDevId = dev.RdDevId;
            // Matches ids made of A, B, C, D, E, 5, 6 or 9 followed by a digit from 1 to 9, so
            // "A3" and "51" give the link text while "A0" does not; failing that, an A8 device
            // gets the main matrix text and anything else an empty string.
            for (int i = 1; i < 10; i++)
            {
                string idA = "A" + i;
                string idB = "B" + i;
                string idC = "C" + i;
                string idD = "D" + i;
                string idE = "E" + i;
                string id5 = "5" + i;
                string id6 = "6" + i;
                string id9 = "9" + i;

                if (rdDevId.Equals(idA) || rdDevId.Equals(idB) || rdDevId.Equals(idC) || rdDevId.Equals(idD) || rdDevId.Equals(idE) || rdDevId.Equals(id5) || rdDevId.Equals(id6) || rdDevId.Equals(id9))
                {
                    return "Link Sub device port " + (isExtend ? "in Extension Module" : "in Main System");
                }
            }
            if (dev.AppId == DeviceManager.A8_ID) return "Main Matrix System";
            return "";
        }

        public void ConvertDeviceDetailInfo()
        {
            // Same rules as ConvertRefreshDeviceDetailInfo, applied to every main device instead
            // of only the current one.
            if (devManager.listMainDev.Count > 0)
            {
                for (int i = 0; i < devManager.listMainDev.Count; i++)
                {
                    Device device = devManager.listMainDev[i];
                    string ip = device.Ip;
                    if (devManager.extendDevMap.ContainsKey(ip))
                    {
                        ObservableCollection<Device> extendList = devManager.extendDevMap[ip];
                        ObservableCollection<Device> subList = devManager.devMap[ip];
                        ConsoleUtil.Log("extendList.Count====="+extendList.Count());
                        for (int j = 0; j < extendList.Count; j++)
                        {
                            Device extendDev = extendList[j];

                            ConsoleUtil.Log("extendDev.rdDeviID====="+extendDev.RdDevId);
                            for (int k = 0; k < subList.Count; k++)
                            {
                                Device subDev = subList[k];
                                if (extendDev.RdDevId.Equals("F1"))
                                {
                                    if (!subDev.IsDetail)
                                    {
                                        if (subDev.RdDevId.Equals("90") || subDev.RdDevId.Equals("A0") || subDev.RdDevId.Equals("B0") || subDev.RdDevId.Equals("50"))
                                        {
                                            subDev.Detail = "Connect to RD-9/10 port in Extension Module";
                                            subDev.IsDetail = true;
                                        }
                                        else
                                        {
                                            string tempDetail = checkConnectOther(subDev, true);
                                            if (!string.IsNullOrEmpty(tempDetail))
                                            {
                                                subDev.Detail = tempDetail;
                                                subDev.IsDetail = true;
                                            }
                                        }
                                    }

                                }
                                else if (extendDev.RdDevId.Equals("F2"))
                                {
                                    if (!subDev.IsDetail)
                                    {
                                        if (subDev.RdDevId.Equals("C0") || subDev.RdDevId.Equals("D0") || subDev.RdDevId.Equals("E0") || subDev.RdDevId.Equals("60"))
                                        {
                                            subDev.Detail = "Connect to RD-11/12 port in Extension Module";
                                            subDev.IsDetail = true;
                                        }
                                        else
                                        {
                                            string tempDetail = checkConnectOther(subDev, true);
                                            if (!string.IsNullOrEmpty(tempDetail))
                                            {
                                                subDev.Detail = tempDetail;
                                                subDev.IsDetail = true;
                                            }
                                        }
                                    }
                                }
                                ConsoleUtil.Log("subdevid======" + subDev.StrDevId + "===rddevid===" + subDev.RdDevId + "---subdevdetial===" + subDev.Detail);
                            }
                        }

                        for(int i1 = 0; i1 < subList.Count; i1++)
                        {
                            Device subDev = subList[i1];
                            if (string.IsNullOrEmpty(subDev.Detail))
                            {
                                ConsoleUtil.Log("enter only one tuozhang subdev===="+subDev.StrDevId+"====rdid=="+subDev.RdDevId);
                                if (subDev.RdDevId.Equals("50"))
                                {
                                    subDev.Detail = "Connect to RD-9/10 port in Main System";
                                }
                                else if (subDev.RdDevId.Equals("60"))
                                {
                                    subDev.Detail = "Connect to RD-11/12 port in Main System";
                                }
                                else
                                {
                                    subDev.Detail = checkConnectOther(subDev, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        ConsoleUtil.Log("enter no extend device...");
                        ObservableCollection<Device> tempList = null;
                        if (devManager.devMap.ContainsKey(ip))
                        {
                            tempList = devManager.devMap[ip];
                        }
                        if (tempList != null)
                        {
                            for (int j = 0; j < tempList.Count; j++)
                            {
                                Device tempDev = tempList[j];
                                if (tempDev.RdDevId.Equals("50"))
                                {
                                    tempDev.Detail = "Connect to RD-9/10 port in Main System";
                                }
                                else if (tempDev.RdDevId.Equals("60"))
                                {
                                    tempDev.Detail = "Connect to RD-11/12 port in Main System";
                                }
                                else
                                {
                                    tempDev.Detail = checkConnectOther(tempDev, false);
                                }
                            }
                        }
                    }
                }
            }
        }

        public BitmapImage GetDeviceImg(int appId)
        {
            // Unknown app ids fall back to the A8 image.
            if (appId == DeviceManager.A8_ID) return CommonUtil.getImageFromStream(DeviceManager.A8_IMG);
            else if (appId == DeviceManager.RVA_200_ID) return CommonUtil.getImageFromStream(DeviceManager.RVA_200_IMG);
            else if(appId == DeviceManager.RPM200_ID)
            {
                return CommonUtil.getImageFromStream(DeviceManager.RPM_200_IMG);
            }
            else if (appId == DeviceManager.RVC1000_ID) return CommonUtil.getImageFromStream(DeviceManager.RVC1000_IMG);
            else if (appId == DeviceManager.RIO_200_ID) return CommonUtil.getImageFromStream(DeviceManager.RIO200_IMG);
            else if(appId == DeviceManager.RVC100D_ID)
            {
                return CommonUtil.getImageFromStream(DeviceManager.RVC100D_IMG);
            }
            else return CommonUtil.getImageFromStream(DeviceManager.A8_IMG);
        }


        /// <summary>
        /// 转换灵敏度指令
        /// </summary>
        /// <param name="datas"></param>
        public void convertSensitiveData(byte[] datas) {
            int i = 11;
            // Twelve sensitivity bytes from 11 for channels 0-11.
            for (int j = 0; j < 12; j++) {
                device.m_ChanelEdit[j].sensitivityindex = datas[i++];
            }
        }


        /// <summary>
        /// 转换ducker数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertDuckerData(byte[] datas) {
            Ducker ducker = device.ducker;
            // Byte 11 selects the ducker and is stored as duckPos; threshold, depth, action and
            // bypass come from bytes 12, 13, 15 and 16, and byte 14 is not read.
            int chPos = datas[11];
            device.duckPos = chPos;
            ducker.thresValues[chPos] = (int)datas[12];
            ducker.depthValues[chPos] = (int)datas[13];
            ducker.actValues[chPos] = (int)datas[15];
            ducker.bypassValues[chPos] = (int)datas[16];
        }

        /// <summary>
        /// 转换广播数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertGpiBroadData(byte[] datas) {
            Device dev = devManager.GetMainDev(devManager.curDevPos);
            int bro = datas[11];
            int hDevId = datas[14];
            int lDevId = datas[15];


            // Byte 11 is the broadcast priority, bytes 14 and 15 the high and low id, and byte 51
            // an emergency flag kept only when it is exactly 1, otherwise stored as 0.
            devManager.rpmOrGpiEmgFlag = datas[51];
            if (devManager.rpmOrGpiEmgFlag != 0x01)
            {
                devManager.rpmOrGpiEmgFlag = 0;
            }

            devManager.devId = (int)(datas[14] + datas[15]);

            devManager.broadPriority = bro;
            // Priority 0 ends the broadcast and clears the emergency outputs. Otherwise ids of
            // 0xFF leave the rest untouched, and a nonzero low id sets isRpmBroad and is stored.
            if (bro == 0) {
                devManager.isRpmBroad = false;
                devManager.ClearEmgOutput();
            }
            else {

                if (hDevId == 0xff || lDevId == 0xff) { }
                else
                {
                    devManager.hDevId = hDevId;
                    if (lDevId > 0)
                    {
                        devManager.isRpmBroad = true;
                        devManager.lDevId = lDevId;
                    }
                    else
                    {
                        devManager.isRpmBroad = false;
                    }


                    int index = 52;
                    int[] arr1 = null;
                    int[] arr2 = null;

                    int value1 = 0;
                    int value2 = 0;
                    // Sixty bytes from 52 form 30 pairs numbered from 1; only the pair whose
                    // number equals the main device's HDevId is used. For HDevId 3 that is bytes
                    // 56 and 57: outputs 0-7 take the bits of the second byte and outputs from 8
                    // the bits of the first, as CommonUtil.GetBitOf1 returns them.
                    for (int i = 0; i < 60; i++)
                    {
                        int qNum = i / 2 + 1;
                        if (i % 2 == 0)
                        {
                            value1 = datas[index++];
                            arr1 = CommonUtil.GetBitOf1(value1);
                        }
                        else
                        {
                            value2 = datas[index++];
                            arr2 = CommonUtil.GetBitOf1(value2);

                            if (qNum == dev.HDevId)
                            {
                                for (int j = 0; j < devManager.rpmPriOutput.Length; j++)
                                {
                                    if (j < 8)
                                    {
                                        devManager.rpmPriOutput[j] = arr2[j];
                                    }
                                    else
                                    {
                                        devManager.rpmPriOutput[j] = arr1[j - 8];
                                    }
                                    ConsoleUtil.Log("devManager.rpmPriOutput===[j]=====" + j + "======" + devManager.rpmPriOutput[j]);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        public int convertLinkData(byte[] datas) {
            int chPos;
            // Byte 11 equal to 0x78 takes byte 12 as a 0-based channel; any other value adds 12.
            // Only the upper bound is checked before storing the link, which freshOtherLink then
            // applies to the other channel.
            int chInType = datas[11];
            if (chInType == 0x78)
            {
                chPos = datas[12];
            }
            else
            {
                chPos = (int)datas[12] + 12;
            }

            int link = (int)datas[13];
            if (chPos >= device.m_ChanelEdit.Length) return chPos;
            device.m_ChanelEdit[chPos].link = link;
           device.freshOtherLink(chPos, link);

            return chPos;
        }


        /// <summary>
        /// 转换ducker优先级数据数据
        /// </summary>
        /// <param name="datas"></param>
        public int convertDuckerPriorityData(byte[] datas) {
            string valueStr = "";
            Ducker ducker = device.ducker;

            // Byte 11 selects the ducker row; 10 bytes from 12 each become two hex digits, the
            // high one at position i - 1 and the low at i, so 0x3A gives 3 and 10, and 0x05 is
            // padded to "05" giving 0 and 5.
            int pos = datas[11];
            int index = 12;
            device.duckPos = pos;
            for (int i = 0; i < RIO_VERSION; i++) {
                if (i % 2 == 0) {
                    valueStr = Convert.ToString((int)datas[index++], 16);
                    if (valueStr.Length == 1) {
                        valueStr = '0' + valueStr;
                    }
                }
                else {
                    if (valueStr.Length == 2) {
                        ducker.arrLevel[pos][i - 1] = GetSplitHexNum(valueStr.Substring(0, 1));
                        ducker.arrLevel[pos][i] = GetSplitHexNum(valueStr.Substring(1, 1));
                        ConsoleUtil.Log("pos===="+pos+"=====i-1==="+(i-1)+"====value=="+ ducker.arrLevel[pos][i - 1]+"====i==="+i+"====value===="+ ducker.arrLevel[pos][i]);
                    }
                    valueStr = "";
                }
            }

            return pos;
        }

        /// <summary>
        /// Converts one hex digit, letters in either case: "a" gives 10 and "7" gives 7.
        /// </summary>
        public int GetSplitHexNum(string num) {
            if (num.Equals("F", StringComparison.InvariantCultureIgnoreCase)) return 15;
            else if (num.Equals("E", StringComparison.InvariantCultureIgnoreCase)) return 14;
            else if (num.Equals("D", StringComparison.InvariantCultureIgnoreCase)) return 13;
            else if (num.Equals("C", StringComparison.InvariantCultureIgnoreCase)) return 12;
            else if (num.Equals("B", StringComparison.InvariantCultureIgnoreCase)) return 11;
            else if (num.Equals("A", StringComparison.InvariantCultureIgnoreCase)) return 10;
            else {
                return Convert.ToInt16(num);
            }
        }

        /// <summary>
        /// 转换静音数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertMuteData(byte[] datas) {
            // Each of twelve bytes covers channels i and i + 12: 0x10 mutes channel i, 0x01 mutes
            // i + 12, 0x00 neither and any other value both. MuteAll is then recomputed as in
            // FreshRecallSysEnd.
            int j = 11;
            for (int i = 0; i < 12; i++) {
                int value = datas[j++];
                if (value == 0) {
                    device.m_ChanelEdit[i].chMute = 0;
                    device.m_ChanelEdit[i + 12].chMute = 0;
                }
                else if (value == 0x01) {
                    device.m_ChanelEdit[i].chMute = 0;
                    device.m_ChanelEdit[i + 12].chMute = 1;
                }
                else if (value == 0x10) {
                    device.m_ChanelEdit[i].chMute = 1;
                    device.m_ChanelEdit[i + 12].chMute = 0;
                }
                else {
                    device.m_ChanelEdit[i].chMute = 1;
                    device.m_ChanelEdit[i + 12].chMute = 1;
                }
            }
            int[] mute = new int[24];
            for (int i = 0; i < 24; i++) {
                var tempValue = device.m_ChanelEdit[i].chMute;
                mute[i] = tempValue;
            }

            for (int i = 0; i < 24; i++) {
                if (mute[i] == 0) {
                    device.MuteAll = 0;
                    break;
                }
                else if (i == 23) {
                    device.MuteAll = 1;
                }
                else continue;
            }
        }

        /// <summary>
        /// 转换负向数据
        /// </summary>
        /// <param name="datas"></param>
        public void convertInvertData(byte[] datas) {
            int chPos = 0;
            // Command 122 writes the twelve invert bytes to channels 0-11 and any other command to
            // 12-23.
            int cmd = datas[9] * 0x100 + datas[10];
            int j = 11;
            for (int i = 0; i < 12; i++) {
                if (cmd == 122) chPos = i; else chPos = i + 12;
                device.m_ChanelEdit[chPos].invert = datas[j++];
            }
        }

        /// <summary>
        /// 1 gives 8 and 2 gives 9; any other value loses 3, so 3-10 give 0-7 and values below 3 go
        /// negative.
        /// </summary>
        public int convertEQPos(int eqPos) {
            if (eqPos == 0x01) return 8;
            else if (eqPos == 0x02) return 9;
            else return eqPos - 3;
        }

        public void ResetDemoDefault(Device device,bool Is_Change_PresetName=true) {
            // Names are reset in the shared devManager arrays, not per device. Every channel gets
            // flat EQ, gate and limiter cleared then given attack 8 and release 11 (gate ratio 9),
            // 48 V on, gain 160 and no link; DCA gains become 160 and mutes 0; matrix, ducker,
            // FBC, auto mixer and GPIs reset; relays off.
            ResetAllChDcaNames();
            if(Is_Change_PresetName)device.CurPresetName = "---------------";
            device.DeviceName = devManager.devName;
            device.password = devManager.superPwd;
            device.MuteAll = 0;

            for (int i = 0; i < device.m_ChanelEdit.Length; i++) {
                device.setUser_EQFlat(i);
                LimitEdit gate = device.m_ChanelEdit[i].gateExpData;
                LimitEdit dyn = device.m_ChanelEdit[i].dynLimitData;

                gate.clearData();
                gate.limit_attack = 8;
                gate.limit_release = 11;
                gate.limit_ratio = 9;

                dyn.clearData();
                dyn.limit_attack = 8;
                dyn.limit_release = 11;

                device.m_ChanelEdit[i].DC48VFlag = 1;
                device.m_ChanelEdit[i].invert = 0;
                device.m_ChanelEdit[i].sensitivityindex = 0;
                device.m_ChanelEdit[i].delayPower = 0;
                device.m_ChanelEdit[i].delayTime = 0;
                device.m_ChanelEdit[i].chMute = 0;
                device.m_ChanelEdit[i].chGain = 160;
                device.m_ChanelEdit[i].link = 0;
                device.ResetChNames(i);
            }

            for (int i = 0; i < device.dcaGroup.gain.Length; i++) {
                device.dcaGroup.gain[i] = 160;
            }

            for (int i = 0; i < device.dcaGroup.mute.Length; i++) {
                device.dcaGroup.mute[i] = 0;
            }

            device.matrix.Reset();
            device.ducker.Reset();
            device.fbc.Reset();
            device.autoMix.Reset();
            for (int i = 0; i < device.Gpi.Length; i++) {
                device.Gpi[i].Reset();
            }
            device.relayCtrl_1 = 0;
            device.relayCtrl_2 = 0;
        }

        public void ResetAllChDcaNames() {

            // Entries 0-11 get STR_IN and the rest STR_OUT[i - 12], so strChNames can hold at most
            // 24 names; DCA names come from devManager.STR_DCA.
            for (int i = 0; i < devManager.strChNames.Length; i++) {
                devManager.strChNames[i] = i < 12 ? STR_IN[i] : STR_OUT[i - 12];
            }

            for (int i = 0; i < devManager.strDcaNames.Length; i++) {
                devManager.strDcaNames[i] = devManager.STR_DCA[i];
            }
        }


        public void SaveAllDemoDevice(ref List<Device> devList)
        {
            // Appends every device of every devMap list, main entries included, in the
            // dictionary's enumeration order; devList is not cleared first.
            foreach (var kv in devManager.devMap)
            {
                ObservableCollection<Device> tempDevList = kv.Value;
                for (int i = 0; i < tempDevList.Count; i++)
                {
                    devList.Add(tempDevList[i]);
                    ConsoleUtil.Log("保存的APPID==" + tempDevList[i].AppId + "---deviceID==" + tempDevList[i].DeviceId);
                }
            }
        }

        public void LoadAllDemoDevice(List<Device> devList)
        {
            // First pass: each A8 device whose ip has no devMap entry is added to listMainDev and
            // ipLists and given an empty list.
            for (int i = 0; i < devList.Count(); i++)
            {
                Device device = devList[i];

                if (device.AppId == DeviceManager.A8_ID)
                {
                    if (!devManager.devMap.ContainsKey(device.Ip))
                    {
                        devManager.listMainDev.Add(device);
                        devManager.ipLists.Add(device.Ip);
                        ObservableCollection<Device> devList1 = new ObservableCollection<Device>();
                        devManager.devMap.Add(device.Ip, devList1);
                    }
                }
            }

            // Second pass adds every device, A8 included, to its ip's list, so each ip in devList
            // must already be in devMap, either from before or from an A8 device in the first
            // pass.
            for (int i = 0;i < devList.Count; i++)
            {
                Device mainDev = devList[i];
                ObservableCollection<Device> tempDevList = devManager.devMap[mainDev.Ip];
                tempDevList.Add(mainDev);
            }


            foreach (var kvp in devManager.devMap)
            {
                Console.WriteLine(kvp.Key + kvp.Value);
                ObservableCollection<Device> devList1 = kvp.Value;
                for (int i = 0; i < devList1.Count; i++)
                {
                    ConsoleUtil.Log("device appid==="+devList1[i].AppId+"----"+ devList1[i].DeviceId);
                }
            }
        }

    }
}
