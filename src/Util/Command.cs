/*
 * Builds the byte frames of a device command protocol, carrying settings such as gains, mutes, EQ
 * bands, delays, dynamics, matrix routing, presets, names, GPI and Dante routes. Most builders
 * create a Cmd with a length and a command type and take a zeroed frame from one of three helpers:
 * getDefData, which reads the ids from the shared device field, or getDefData2 and
 * getDefDanteData, which read them from a given device. They then write the payload from byte 11
 * onward and finish with CheckSum, which fills byte Length - 5 so that the whole frame XORs to
 * zero. Command is used as a singleton through getInstance, and FreshDevice must swap in the
 * target device before building any frame that relies on the device field. The static flags are
 * shared state, and several builders clear Is_Handle_Busy as a side effect. A few frames, such as
 * the scan and static-IP ones, are built by hand without the common header or the check byte.
 */
using LanleVio.bean;
using System;
using System.Collections.Generic;
using LimitEdit = Lib.Controls.LimitEdit;

namespace LanleVio.Util
{
    public class Command
    {
        /// <summary>
        /// The three start bytes 0x01, 0x20 and 0x03, which Cmd copies into bytes 0 to 2 of every
        /// frame built through getDefData, getDefData2 or getDefDanteData.
        /// </summary>
        public const int UTRAL_H0 = 0X01;
        public const int UTRAL_H1 = 0X20;
        public const int UTRAL_H2 = 0X03;

        /// <summary>
        /// Last byte of every frame, placed at index Length - 1. Its value 0x40 (64) is also used
        /// as a plain count: the 64 zone names in CMD_RM_BASIC and the zone-start value in
        /// CMD_RM_ZONE.
        /// </summary>
        public const int UTRAL_End = 0X40;

        /// <summary>
        /// High and low bytes written at Length - 4 and Length - 3 of each frame, just after the
        /// check byte.
        /// </summary>
        public const int UTRAL_LocalID_High = 0X0A;
        public const int UTRAL_LocalID_Low = 0XF4;

        public const int UTRAL_255 = 0XFFFF;

        /// <summary>
        /// Function codes that the builders pass as Cmd.CmdType; getDefData splits the type across
        /// bytes 9 and 10. Every code declared in this block fits in one byte, so byte 9 stays 0.
        /// Some codes are also used as plain numbers, e.g. F_COPY as the on marker in CMD_DEF_POWER
        /// and F_InputEQ as a byte position in CMD_LOAD_RcPage.
        /// </summary>
        public const int F_Ack = 0X52;
        public const int F_All_Info = 0x03;
        public const int F_Dante_Rout_Rec_Recall = 6;
        public const int F_Dante_Rout_Recall = 7;
        public const int F_InputEQ = 0x45;
        public const int F_OutputEQ = 0x46;
        public const int F_InputExpGATE = 0x43;
        public const int F_InputExpCOMP = 0x47;
        public const int F_OutputExpCOMP = 0x48;
        public const int F_InputDelay = 0x49;
        public const int F_OutputDelay = 0x4A;
        public const int F_DC48V = 0x56;
        public const int F_InputInvert = 0x7A;
        public const int F_OutputInvert = 0x7E;
        public const int F_Sensitive = 0x51;

        public const int F_In_EQ_Flat = 0x53;
        public const int F_Out_EQ_Flat = 0x54;

        public const int F_MUTE = 0x65;
        public const int F_DUCKER = 0x4b;
        public const int F_DUCKER_PRIORITY = 0x4c;
        public const int F_MATRIX = 0x4e;
        public const int F_CURRENT_SCEN = 0x60;
        public const int F_COPY = 0x55;
        public const int F_DEV_NAME = 0x58;
        public const int F_RD_CHANGE_NAME = 0x59;
        public const int F_CH_NAME = 0x5A;
        public const int F_SAVE_PRESET = 0x5B;
        public const int F_LOAD_PRESET = 0x5C;
        public const int F_PC_LOAD_PRESET = 0x5D;
        public const int F_RESTORE_DEF_SET = 0x5F;
        public const int F_DEL_PRESET = 0x62;

        public const int F_METER = 0X63;
        public const int F_RECEIVE_DEV_PRESET = 0X61;
        public const int F_EXP_TO_PC = 0X66;
        public const int F_IMP_TO_DEV = 0X69;
        public const int F_IMP_TO_DEV_REC = 0X6A;

        public const int F_SYS_RELAY = 0X6D;

        public const int F_FBC_SET = 0X6E;
        public const int F_FBC_STATUS = 0X6F;
        public const int F_FBC_DYN = 0X70;

        public const int F_IN_GAIN = 0X78;
        public const int F_OUT_GAIN = 0X7C;

        public const int F_ATO_MIXER = 0X86;

        public const int F_RESET_FACTORY = 0x87;

        public const int F_LOCK = 0X8A;

        public const int F_RECEIVE_LOCK = 0X89;

        public const int F_CHANGE_DAN_ROUT = 0X8D;

        public const int F_ATO_MIXER_OTHER = 0X57;

        public const int F_GET_DANTE_CHNAME = 0X94;

        public const int F_RM800_BASIC = 0X96;
        public const int F_RM800_ZONE_1 = 0X97;
        public const int F_RM800_ZONE_2 = 0X98;

        public const int F_RCT_LOAD = 0X9B;
        public const int F_CONFIG_ID = 0X9C;

        public const int F_GPI = 0X9D;

        public const int F_GPI_BROAD = 0XA0;

        public const int F_CUT_SUC = 0XA5;
        public const int F_CUT_ERROR = 0XA4;

        public const int F_DEF_SET_POWER = 0XA6;

        public const int F_VOL_PRIORITY = 0XA8;

        public const int F_STOP_METER = 0XA9;
        /// <summary>
        /// F_CLEAR_BUFF (0xAA) is also the byte that getDefData and getDefData2 place at Length -
        /// 2; getDefDanteData puts F_COPY there instead.
        /// </summary>
        public const int F_CLEAR_BUFF = 0XAA;

        public const int F_EMG_OUT = 0xAC;
        public const int F_EMG_BROAD = 0xAD;

        public const int F_SUB_LOCK = 0xb2;

        public const int F_ALL_DANTE_ROUT = 0xb4;

        public const int F_LINK = 0xb5;
        public const int F_DCA_SETTING = 0xb8;
        public const int F_DCA_GAIN = 0xb9;
        public const int F_DCA_MUTE = 0xba;

        public const int F_MUTE_ALL = 0xbb;

        public const int F_CLEAR_MATRIX = 0XBC;
        public const int F_RPM_NEW_PASS = 0XC0;
        public const int F_SINGLE_DSP_PRESET = 0XC1;
        public const int F_DAN_DEV_STATUS = 0XC2;

        public const int F_BUSY = 0XCA;

        /// <summary>
        /// Same value that sendStaticIp writes as a literal into byte 10.
        /// </summary>
        public const int MAC_TYPE = 0XBC;

        public const int AP_Matrix_A8 = 6;

        public const int FBC_INPUT = 21;

        public const int ONE = 1;
        public const int TWO = 2;
        public const int THREE = 3;
        public const int FOUR = 4;
        public const int FIVE = 5;
        public const int SIX = 6;
        public const int SEVEN = 7;
        public const int EIGHT = 8;
        public const int NINE = 9;
        public const int TEN = 10;

        // Message ids and sub-codes of SystemPage and M800RMPage: each equals the code its sender uses
        // for that meaning. ACK_SW_LOCK_STATUS is the Dante resend slot the lock reply clears.
        public const int CMD_WM_COPYDATA = CommonUtil.MAIN_TRANS;
        public const int M_CMD_RECV = CommonUtil.MAIN_TRANS;
        public const int M_SEND_DANTE_FAIL_CONN_CHANGE = CommonUtil.SUB_LOCK;
        public const int WM_LOADING = CommonUtil.COMM_LOAD;
        public const int F_COMM_LOADING = CommonUtil.COMM_LOAD;
        public const int WM_HANDLE_NAME = F_DEV_NAME;
        public const int WM_DISABLE_BUTTON = CommonUtil.COMM_RESET_DEF;
        public const int ACK_PROOF = F_GPI;
        public const int REC_ACK_WIFI_AP = F_SYS_RELAY;
        public const int REC_GPI_SETVALUE = F_CURRENT_SCEN;
        public const int REC_ACK_RTP_INIT = CommonUtil.COMM_DEMO_RESET;
        public const int REC_WM_INIT_GPI = F_All_Info;
        public const int REC_WM_DEFAULT_POWER = F_DEF_SET_POWER;
        public const int REC_ACK_RESTORE_DEFAULT = F_RESTORE_DEF_SET;
        public const int REC_ACK_RESET_FACTORY = F_RESET_FACTORY;
        public const int ACK_SW_LOCK_STATUS = 8;
        public const int F_RM800_RECALL = F_RM800_BASIC;
        public const int F_RM800_NEW_PASS = F_RPM_NEW_PASS;
        public const int F_UPDATE_SINGLE_NAME = CommonUtil.COMM_CHANGE_NAME;
        public const int F_SUB_UNLOCK = CommonUtil.COMM_SUB_UNLOCK;
        public const int F_NEW_PASSWORD = CommonUtil.COMM_SUB_NEW_PASS;
        public const int F_DEVICE_CONN_FRESH = CommonUtil.COMM_DETECT_ACK;
        public const int F_RECALL = CommonUtil.COMM_SUB_RECALL;
        public const int F_RECALL_ALL_COMM = CommonUtil.COMM_CUT_SUC;
        public const int F_RESET = CommonUtil.COMM_RESET_DEF;
        public const int F_RM800_USER_SAVE_DANTE_SEND = F_SAVE_PRESET;
        public const int F_UPDATE_DEV_POLL = CommonUtil.RESTORE_METER;
        public const int F_RM800_ZONE = F_RM800_ZONE_1;
        public const int F_RM800_USER_SAVE_BASIC = F_RM800_BASIC;
        public const int F_RM800_USER_SAVE_ZONE = F_RM800_ZONE_1;
        public const int F_RM800_USER_SAVE_ZONE_2 = F_RM800_ZONE_2;

        public bean.ChannelManager chManager;

        /// <summary>
        /// Device whose AppId and ids fill the header in getDefData and whose stored settings are
        /// read by builders without a device parameter, such as CMD_GPI, CMD_Fbc_Set, IN_DELAY and
        /// CMD_Sensitive. It starts as a new Device and is replaced through FreshDevice.
        /// </summary>
        public Device device;

        public DeviceManager devManager;

        public static Command command;

        public static Boolean Is_Route_Setting = false;
        public static Boolean Is_Read_Route_Setting = true;

        /// <summary>
        /// Cleared by the save, load, recall, restore, factory-reset, export, import and all-route
        /// builders while they build their frames; none of the builders here sets it back to true.
        /// </summary>
        public static Boolean Is_Handle_Busy = true;
        public static Boolean Is_Recall_All_Data = false;
        public static Boolean Is_Set_Factory_Default_Data = false;

        public static Boolean Is_Import = false;

        public static Boolean Is_Connecting = false;
        public static Boolean Is_Scaning = false;
        public static Boolean Is_Loading = false;

        /// <summary>
        /// Takes the shared ChannelManager and DeviceManager instances. devManager supplies the
        /// channel and DCA names for CMD_LOAD_RcPage and CMD_LOAD_RCTPage and the selected device
        /// for CMD_PC_PRESET_LOAD.
        /// </summary>
        private Command()
        {
            chManager = bean.ChannelManager.getInstance();

            devManager = DeviceManager.getInstance();

            device = new Device();
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on later calls.
        /// </summary>
        public static Command getInstance()
        {
            if (command == null)
            {
                command = new Command();
            }
            return command;
        }

        /// <summary>
        /// Swaps the device used by every builder that calls getDefData or reads the device field.
        /// If it is not called for a newly selected device, those headers keep the previous
        /// device's AppId and ids.
        /// </summary>
        public void FreshDevice(Device device)
        {
            this.device = device;
            ConsoleUtil.Log("current device id ===" + device.StrDevId);
        }

        /// <summary>
        /// Verifies a received frame. The XOR of every byte, the check byte at Length - 5 included,
        /// is zero exactly when the check byte equals the XOR of all the others, which is what
        /// CheckSum(ref byte[]) writes. An empty list gives 0 and so returns true.
        /// </summary>
        public static bool CheckSum(List<byte> data)
        {
            int checksum = 0;
            for (int i = 0; i < data.Count; i++)
            {
                checksum = checksum ^ data[i];
            }

            return checksum == 0;
        }

        /// <summary>
        /// Builds a 43-byte frame by hand (0x2B in byte 4, byte 3 stays 0). It holds the start
        /// bytes, 0xBC at byte 10, six MAC bytes at 12 to 17, 0x03 at 18, the IP type at 26, IP,
        /// mask and gateway at 27 to 38 and the end byte at 42. No check byte is computed.
        /// </summary>
        public byte[] sendStaticIp(Device bean)
        {
            int Manual = 0;
            Cmd cmd = new Cmd();
            byte[] cmds = new byte[43];
            cmds[0] = cmd.Start_Bit_0;
            cmds[1] = cmd.Start_Bit_1;
            cmds[2] = cmd.Start_Bit_2;

            //lLen、hLen
            cmds[4] = 0x2B;
            //MAC_TYPE
            cmds[10] = 0xBC;

            // The bound 12 + 18 - 12 evaluates to 18, so MacAddr[0] to [5] go to bytes 12 to 17
            // and MacAddr needs at least six entries.
            for (int i = 12, j = 0; i < (12 + 18 - 12); i++, j++)
            {
                cmds[i] = bean.MacAddr[j];
            }
            cmds[18] = 0x03;
            cmds[19] = 0;
            cmds[26] = (byte)(bean.IpType);
            ConsoleUtil.Log("IpType=============" + bean.IpType);
            // When IpType is 0, the value of Manual, the address, mask and gateway bytes are all
            // sent as zeros. Any other type copies four bytes each from SendIpAddrs, SubMasks and
            // Gates, which then need four entries.
            for (int i = 27, j = 0; i < 31; i++, j++)
            {
                cmds[i] = bean.IpType == Manual ? (byte)0 : bean.SendIpAddrs[j];
                ConsoleUtil.Log("发送的IP=====i======"+j+"======="+cmds[i] );
            }
            for (int i = 31, j = 0; i < 35; i++, j++)
            {
                cmds[i] = bean.IpType == Manual ? (byte)0 : bean.SubMasks[j];
                ConsoleUtil.Log("发送的Mask=====i======" + j + "======="+cmds[i] );
            }
            for (int i = 35, j = 0; i < 39; i++, j++)
            {
                cmds[i] = bean.IpType == Manual ? (byte)0 : bean.Gates[j];
                ConsoleUtil.Log("发送的Gates=====i======" + j + "=======" + cmds[i] );
            }
            cmds[cmds.Length - 1] = UTRAL_End;

            return cmds;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <returns></returns>
        public byte[] Scan_Static()
        {
            // Fixed 76-byte frame (0x4C) made only of constants. Nothing from the device field or
            // any argument reaches it, bytes not listed stay 0, and no check byte is computed.
            byte[] cmds = new byte[0x4C];//广播搜索命令长度==76个字节

            cmds[1] = 0x01;
            cmds[3] = 0x18;//低位
            cmds[5] = 0x0D;//功能码

            cmds[0x17] = 0x01;//广播之类的
            cmds[0x18] = 0x20;
            cmds[0x19] = 0x11;
            cmds[0x1A] = 0x1E;
            cmds[0x1B] = 0x11;
            cmds[0x1C] = 0x23;
            cmds[0x1D] = 0x1F;
            cmds[0x1E] = 0x1E;
            cmds[0x1F] = 0x19;
            cmds[0x20] = 0x13;


            cmds[0x24] = 0x01;
            cmds[0x30] = 0xFF;
            cmds[0x31] = 0xF0;
            cmds[0x33] = 0x14;
            cmds[0x37] = 0x20;
            cmds[0x39] = 0x21;
            cmds[0x3B] = 0x22;
            cmds[0x3D] = 0xA0;
            cmds[0x3F] = 0xA1;
            cmds[0x41] = 0xA2;
            cmds[0x43] = 0xA7;
            cmds[0x45] = 0xA8;
            cmds[0x47] = 0x25;
            cmds[0x48] = 0xFF;
            cmds[0x49] = 0xFF;
            cmds[0x4A] = 0x08;
            cmds[0x4B] = 0xD0;
            return cmds;
        }

        /// <summary>
        /// 19-byte acknowledge frame with no payload. The header comes from the device field, and
        /// the only computed byte is the check byte at 14.
        /// </summary>
        public byte[] CMD_ACK()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_Ack;
            byte[] cmds = getDefData(cmd);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Same empty 19-byte layout as CMD_ACK, but getDefData2 takes the ids from the given
        /// device rather than from the device field.
        /// </summary>
        public byte[] CMD_CLEAR_BUFF(Device device)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_CLEAR_BUFF;
            byte[] cmds = getDefData2(cmd, device);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 30-byte frame for the given device: eight status values at bytes 11 to 18, each cast to
        /// a byte, with the check byte at 25. status needs at least eight entries.
        /// </summary>
        public byte[] CMD_DANTE_DEV_STATUS(Device device, int[] status)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 30;
            cmd.CmdType = F_DAN_DEV_STATUS;
            int pos = 11;

            byte[] cmds = getDefData2(cmd, device);
            for (int i = 0; i < 8; i++)
            {
                cmds[pos++] = (byte)status[i];
                ConsoleUtil.Log("send status[i]==========" + i + "=======status====" + status[i]);
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 20-byte frame with four password bytes at 11 to 14 and the check byte at 15. A null pass
        /// leaves those four bytes zero; a non-null one needs at least four entries.
        /// </summary>
        public byte[] CMD_RPM_NEW_PASS(Device device, byte[] pass)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = F_RPM_NEW_PASS;
            int pos = 11;

            byte[] cmds = getDefData2(cmd, device);
            if (pass != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    cmds[pos++] = pass[i];
                }
            }

            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 18-byte frame: type at byte 11, flag at byte 12, check byte at 13.
        /// </summary>
        public byte[] CMD_SUB_LOCK(int type, int flag)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 18;
            cmd.CmdType = F_SUB_LOCK;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)type;
            cmds[12] = (byte)flag;
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_CLEAR_MATRIX(int flag)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 18;
            cmd.CmdType = F_CLEAR_MATRIX;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)flag;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Byte 11 is F_COPY (0x55) when onOff is 1 and 0 for any other value. Byte 12 is the
        /// preset slot sent 1-based, so defPrePos 2 goes out as 3.
        /// </summary>
        public byte[] CMD_DEF_POWER(int onOff, int defPrePos)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 18;
            cmd.CmdType = F_DEF_SET_POWER;
            byte[] cmds = getDefData(cmd);
            int pos = defPrePos + 1;
            cmds[11] = (byte)(onOff == 1 ? F_COPY : 0);
            cmds[12] = (byte)pos;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// getDefData first fills bytes 5 to 8 with the device field's AppId and ids; they are then
        /// overwritten with 0xFF, so this frame carries no device ids. The flag goes to byte 11,
        /// and CheckSum runs last, so the check byte covers the 0xFF bytes.
        /// </summary>
        public byte[] CMD_STOP_METER(int flag)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_STOP_METER;
            byte[] cmds = getDefData(cmd);
            cmds[5] = 0xFF;
            cmds[6] = 0xFF;
            cmds[7] = 0xFF;
            cmds[8] = 0xFF;
            cmds[11] = (byte)flag;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Command type 0x0110 is wider than one byte, so getDefData writes 0x01 to byte 9 and 0x10
        /// to byte 10.
        /// </summary>
        public byte[] CMD_TEST_ERROR()
        {
            int[] modiPos = new int[2];
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = 0x0110;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)modiPos[3];
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Priority in byte 11 of a 19-byte frame, check byte at 14.
        /// </summary>
        public byte[] CMD_VOL_PRIORITY(int priority)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_VOL_PRIORITY;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)priority;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Flag in byte 11 of an 18-byte frame, check byte at 13.
        /// </summary>
        public byte[] CMD_MUTE_ALL(int flag)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 18;
            cmd.CmdType = F_MUTE_ALL;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)flag;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Frame length 16 + 12 * 16 + 1 = 209. The GPI index goes to byte 11, then the 16 x 12
        /// emgOutSel grid is written row by row at bytes 12 to 203, leaving 204 for the check byte.
        /// getDefData2 receives the device field here, not a parameter.
        /// </summary>
        public byte[] CMD_EMG_OUT(int gpiPos, Gpi gpi)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 16 + 12 * 16 + 1;
            cmd.CmdType = F_EMG_OUT;
            byte[] cmds = getDefData2(cmd, device);
            cmds[11] = (byte)gpiPos;
            int pos = 12;
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    cmds[pos++] = (byte)gpi.emgOutSel[i, j];

                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 29-byte frame for the given device with only the GPI index at byte 11. Bytes 12 to 23
        /// stay zero and the check byte is at 24.
        /// </summary>
        public byte[] CMD_EMG_RECALL(Device device, int gpiPos)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 29;
            cmd.CmdType = F_EMG_BROAD;
            ConsoleUtil.Log("发送gpiPos=========" + gpiPos);
            byte[] cmds = getDefData2(cmd, device);
            cmds[11] = (byte)gpiPos;

            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Literal 19-byte acknowledge frame with fixed ids and a fixed byte at index 14, the
        /// position CheckSum would fill. CheckSum is not called, and nothing here depends on the
        /// device field.
        /// </summary>
        public byte[] TEST_CMD_ACK()
        {
            byte[] cmds = new byte[0X13];
            cmds[0] = 0x01;
            cmds[1] = 0X20;
            cmds[2] = 0X03;

            //lLen、hLen
            cmds[4] = 0x13;

            cmds[6] = 0x06;
            cmds[7] = 0x01;

            cmds[10] = 0x52;

            cmds[cmds.Length - 5] = 0x70;

            cmds[cmds.Length - 4] = 0x0A;

            cmds[cmds.Length - 3] = 0XF4;

            cmds[cmds.Length - 2] = 0xAA;

            cmds[cmds.Length - 1] = UTRAL_End;
            return cmds;
        }


        /// <summary>
        /// Builds a 24-byte query by hand. Bytes 5 to 8 are 0xFF in place of ids, the function code
        /// is in byte 10, and byte 3 stays 0 because 24 fits in byte 4. The payload at 14 to 17 is
        /// F_COPY, F_CLEAR_BUFF, F_COPY and logoType, byte 22 holds 0x28 instead of F_CLEAR_BUFF,
        /// and CheckSum fills byte 19.
        /// </summary>
        public byte[] DANTE_ALL_INFO(int logoType)
        {
            Cmd cmd = new Cmd();
            int mLen = 24;
            cmd.Length = mLen;
            cmd.CmdType = F_All_Info;
            byte[] cmds = new byte[mLen];
            cmds[0] = UTRAL_H0;
            cmds[1] = UTRAL_H1;
            cmds[2] = UTRAL_H2;

            //lLen、hLen
            cmds[4] = 0x18;

            cmds[5] = 0xFF;
            cmds[6] = 0xFF;
            cmds[7] = 0xFF;
            cmds[8] = 0xFF;
            cmds[10] = F_All_Info;

            // mLen - 10 is 14 in this 24-byte frame; the same relative offsets in DETECT_ALL_INFO
            // land on 12 to 15 of a 22-byte frame.
            cmds[mLen - 10] = F_COPY;
            cmds[mLen - 9] = F_CLEAR_BUFF;

            cmds[mLen - 8] = F_COPY;
            cmds[mLen - 7] = (byte)logoType;

            cmds[mLen - 4] = UTRAL_LocalID_High;

            cmds[mLen - 3] = UTRAL_LocalID_Low;

            cmds[mLen - 2] = 0x28;

            cmds[mLen - 1] = UTRAL_End;

            CheckSum(ref cmds);

            return cmds;
        }

        /// <summary>
        /// Same 19-byte acknowledge layout addressed to the given device, with its MeterFlag in
        /// byte 11 and the check byte at 14.
        /// </summary>
        public byte[] CMD_ACK(Device device)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_Ack;
            byte[] cmds = getDefData2(cmd, device);
            cmds[11] = (byte)device.MeterFlag;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 计算一共需要发送多少包数据
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public int GetCutDataSum(byte[] datas)
        {
            // Counts the 470-byte chunks needed, rounded up. 1000 bytes gives 1000 / 470 = 2 with
            // remainder 60, so 3 chunks; 940 bytes gives exactly 2; an empty array gives 0.
            int count = datas.Length / 470;
            if (datas.Length % 470 > 0) count++;
            return count;
        }

        /// <summary>
        /// 获得发送命令
        /// </summary>
        public byte[] GetCutSendData(Device device, int cmdType, byte[] datas, int index)
        {
            // Builds chunk number index (0-based) as a fixed 500-byte (0x1F4) frame. It holds the
            // total length in 11-12, this chunk's length in 13-14, the chunk count in 15, the
            // index in 16, the IP in 17-20 and up to 470 data bytes from 25, which end at 494 so
            // the check byte falls at 495. Callers run index from 0 to GetCutDataSum(datas) - 1.
            int max = GetCutDataSum(datas);
            // Size of the final chunk: for 1000 bytes, 1000 - 470 * 2 = 60. When the length is an
            // exact multiple of 470, it is 470.
            int lastLength = datas.Length - 470 * (max - 1);

            Command.Cmd cmd = new Cmd();
            cmd.CmdType = cmdType;
            cmd.Length = 0x1f4;

            byte[] cmds = getDefDanteData(cmd, device);
            // Total length big-endian: 1000 becomes 3 and 232.
            cmds[11] = (byte)(datas.Length / 256);
            cmds[12] = (byte)(datas.Length % 256);

            // Every chunk except the last declares 0x01D6, which is 470 bytes; the last declares
            // lastLength.
            if (index < max - 1)
            {
                cmds[13] = 0x01;
                cmds[14] = 0xD6;
            }
            else
            {
                cmds[13] = (byte)(lastLength / 256);
                cmds[14] = (byte)(lastLength % 256);
            }
            // Count and index are single bytes, so they keep their values only up to 255.
            cmds[15] = (byte)max;
            cmds[16] = (byte)index;

            // Each dot-separated part of device.Ip is parsed with Convert.ToInt32, which throws
            // FormatException on a non-numeric part. An address with fewer than four parts leaves
            // the missing octets 0, and Split returns at least one element.
            string[] ips = device.Ip.Split('.');
            for (int i = 17, j = 0; i < 17 + 4; i++, j++)
            {
                if (ips.Length > 0)
                {
                    if (j < ips.Length)
                    {
                        cmds[i] = (byte)Convert.ToInt32(ips[j]);
                    }
                    else
                    {
                        cmds[i] = 0;
                    }
                }
            }

            // The source offset 470 * index follows chunk order, so chunk 2 of 1000 bytes reads
            // from 940. The last chunk copies only lastLength bytes, and the rest of its 470-byte
            // area stays zero.
            if (index != max - 1)
            {
                Array.Copy(datas, 470 * index, cmds, 25, 470);
            }
            else
            {
                Array.Copy(datas, 470 * index, cmds, 25, lastLength);
            }

            // For import frames, chunk 0 is returned without CheckSum, so its byte 495 stays 0;
            // later chunks get a check byte. Import also clears Is_Handle_Busy. Every other
            // command type goes through CheckSum.
            if (cmdType == F_IMP_TO_DEV)
            {
                if (index > 0) CheckSum(ref cmds);
                Is_Handle_Busy = false;
            }
            else
            {
                CheckSum(ref cmds);
            }

            return cmds;
        }

        /// <summary>
        /// Starts from the device-field header, then overwrites bytes 6 to 8 with fixed values and
        /// puts a fixed 0xDC in byte 14, the check position of a 19-byte frame. CheckSum is not
        /// called, so that constant stays as it is.
        /// </summary>
        public byte[] CMD_ACK_2()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_Ack;
            byte[] cmds = getDefData(cmd);
            cmds[6] = UTRAL_LocalID_High;
            cmds[7] = 0x01;
            cmds[8] = 0XA0;
            cmds[14] = 0XDC;
            return cmds;
        }

        /// <summary>
        /// 导入文件给设备
        /// </summary>
        /// <param name="device"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public byte[] CMD_IMPORT_2_DEV(Device device, byte[] datas)
        {
            // Edits the caller's array in place and returns that same array. Bytes 7 and 8 get the
            // target device's ids and byte 10 gets the import code; byte 9 and all other bytes,
            // the check byte included, keep what datas already held. datas needs at least 11
            // bytes.
            Is_Handle_Busy = false;

            datas[7] = (byte)device.HDevId;
            datas[8] = (byte)device.LDevId;
            datas[10] = F_IMP_TO_DEV;
            return datas;
        }

        public byte[] CMD_Busy()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_BUSY;
            byte[] cmds = getDefData(cmd);
            // 0x01 in byte 11 of a 19-byte frame; the check byte is at 14.
            cmds[11] = 0x01;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 恢复出场设置
        /// </summary>
        /// <returns></returns>
        public byte[] CMD_Restore_Def_Set()
        {
            // Clears Is_Handle_Busy, then builds an empty 19-byte restore frame from the device
            // field.
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_RESTORE_DEF_SET;
            byte[] cmds = getDefData(cmd);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// DCA index and gain as single bytes at 11 and 12, check byte at 13.
        /// </summary>
        public byte[] CMD_DCA_GAIN(int dcaPos, int dcaGain)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 18;
            cmd.CmdType = F_DCA_GAIN;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)dcaPos;
            cmds[12] = (byte)dcaGain;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 43-byte frame that carries both GPIs in 12-byte blocks from byte 11 (ctrl, inLevel,
        /// inGain, eight output gains, priority), ending at 34; the check byte is at 38. Only the
        /// block whose index equals gpiPos takes its gains from gpiOutGain, which needs eight
        /// entries. The other block uses the stored outGains of the device field, and a gpiPos
        /// other than 0 or 1 sends both stored sets.
        /// </summary>
        public byte[] CMD_GPI(int gpiPos, int[] gpiOutGain)
        {
            int pos = 11;
            Cmd cmd = new Cmd();
            cmd.Length = 43;
            cmd.CmdType = F_GPI;
            byte[] cmds = getDefData(cmd);
            for (int i = 0; i < 2; i++)
            {
                Gpi gpi = device.Gpi[i];
                cmds[pos++] = (byte)gpi.ctrl;
                cmds[pos++] = (byte)gpi.inLevel;
                cmds[pos++] = (byte)gpi.inGain;
                for (int j = 0; j < 8; j++)
                {
                    if (i == gpiPos)
                    {
                        cmds[pos++] = (byte)gpiOutGain[j];
                    }
                    else
                    {
                        cmds[pos++] = (byte)gpi.outGains[j];
                    }
                }
                cmds[pos++] = (byte)gpi.priority;
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 24-byte frame: relay1 at 11, relay2 at 12, check byte at 19.
        /// </summary>
        public byte[] CMD_RELAY_CTRL(int relay1, int relay2)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 24;
            cmd.CmdType = F_SYS_RELAY;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)relay1;
            cmds[12] = (byte)relay2;
            ConsoleUtil.Log("relayCtrl1=============" + relay1 + "==============relayCtrl2=======" + relay2);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 417-byte routing frame. Byte 11 stays 0, then eight 49-byte blocks from byte 12 hold a
        /// status byte, a 16-byte channel name and a 32-byte device name (UTRAL_H1 is 0x20), ending
        /// at 403. The eight ThirdStatus bytes follow at 404 to 411, and the check byte is at 412.
        /// All four arrays need eight entries.
        /// </summary>
        public byte[] CMD_CHANGE_ALL_ROUT(Device device, int[] status, string[] devNames, string[] chNames, int[] ThirdStatus)
        {
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            int pos = 12;
            cmd.Length = 417;
            cmd.CmdType = F_ALL_DANTE_ROUT;
            byte[] cmds = getDefData2(cmd, device);
            for (int i = 0; i < 8; i++)
            {
                byte[] chName = null, deviceName = null;
                cmds[pos++] = (byte)status[i];
                ConsoleUtil.Log("status==========" + status[i] + "=====deviceName=====" + devNames[i]);
                // A null or empty name leaves the array null, so its field is skipped with pos +=
                // 16 and stays zero. Longer names are cut at 16 bytes and shorter ones are
                // zero-padded.
                if (!string.IsNullOrEmpty(chNames[i]))
                {
                    chName = CommonUtil.ConverStr2ByteArray(chNames[i]);
                }

                if (!string.IsNullOrEmpty(devNames[i]))
                {
                    deviceName = CommonUtil.ConverStr2ByteArray(devNames[i]);
                }

                if (chName != null)
                {
                    for (int j = 0; j < 16; j++)
                    {
                        if (j < chName.Length)
                        {
                            cmds[pos++] = chName[j];
                        }
                        else
                        {
                            cmds[pos++] = 0;
                        }
                    }
                }
                else
                {
                    pos += 16;
                }

                if (deviceName != null)
                {
                    // Device names follow the same rules over 32 bytes.
                    for (int k = 0; k < UTRAL_H1; k++)
                    {
                        if (k < deviceName.Length)
                        {
                            cmds[pos++] = deviceName[k];
                        }
                        else
                        {
                            cmds[pos++] = 0;
                        }
                    }
                }
                else
                {
                    pos += UTRAL_H1;
                }
            }

            for (int l = 0; l < 8; l++)
            {
                cmds[pos++] = (byte)ThirdStatus[l];
            }


            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Same per-route layout as the overload above, without the trailing ThirdStatus block; the
        /// length is 16 + 16 * 8 + 32 * 8 + 8 = 408.
        /// </summary>
        public byte[] CMD_CHANGE_ALL_ROUT(Device device, int[] status, string[] devNames, string[] chNames)
        {
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            int pos = 12;
            cmd.Length = 16 + 16 * 8 + 32 * 8 + 8;
            cmd.CmdType = F_ALL_DANTE_ROUT;
            byte[] cmds = getDefData2(cmd, device);

            for (int i = 0; i < 8; i++)
            {
                byte[] chName = null, deviceName = null;
                cmds[pos++] = (byte)status[i];
                ConsoleUtil.Log("status==========" + status[i] + "=====deviceName=====" + devNames[i]);
                if (!string.IsNullOrEmpty(chNames[i]))
                {
                    chName = CommonUtil.ConverStr2ByteArray(chNames[i]);
                }

                if (!string.IsNullOrEmpty(devNames[i]))
                {
                    deviceName = CommonUtil.ConverStr2ByteArray(devNames[i]);
                }

                if (chName != null)
                {
                    for (int j = 0; j < 16; j++)
                    {
                        if (j < chName.Length)
                        {
                            cmds[pos++] = chName[j];
                        }
                        else
                        {
                            cmds[pos++] = 0;
                        }
                    }
                }
                else
                {
                    pos += 16;
                }

                if (deviceName != null)
                {
                    for (int k = 0; k < UTRAL_H1; k++)
                    {
                        if (k < deviceName.Length)
                        {
                            cmds[pos++] = deviceName[k];
                        }
                        else
                        {
                            cmds[pos++] = 0;
                        }
                    }
                }
                else
                {
                    pos += UTRAL_H1;
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 65-byte single-route frame. The route number goes out 1-based at byte 11 (inRout 0
        /// becomes 1), the status at 12, a 16-byte channel name from 13 and a 32-byte device name
        /// from 29. A null or empty name fills its whole field with zeros, and longer names are
        /// cut.
        /// </summary>
        public byte[] CMD_CHANGE_DAN_ROUT(Device device, int inRout, int status, string chName, string devName)
        {
            byte[] chNameArrs = null, devNameArrs = null;
            int pos = 13;
            Cmd cmd = new Cmd();
            cmd.Length = 65;
            cmd.CmdType = F_CHANGE_DAN_ROUT;
            byte[] cmds = getDefData2(cmd, device);
            cmds[11] = (byte)(inRout + 1);
            cmds[12] = (byte)status;
            if (!string.IsNullOrEmpty(chName))
            {
                chNameArrs = CommonUtil.ConverStr2ByteArray(chName);
            }
            if (!string.IsNullOrEmpty(devName))
            {
                devNameArrs = CommonUtil.ConverStr2ByteArray(devName);
            }
            for (int i = 0; i < 16; i++)
            {
                if (chNameArrs == null)
                {
                    cmds[pos++] = 0;
                    continue;
                }

                if (i < chNameArrs.Length)
                {
                    cmds[pos++] = chNameArrs[i];
                }
                else
                {
                    cmds[pos++] = 0;
                }
            }
            for (int j = 0; j < UTRAL_H1; j++)
            {
                if (devNameArrs == null)
                {
                    cmds[pos++] = 0;
                    continue;
                }
                if (j < devNameArrs.Length)
                {
                    cmds[pos++] = devNameArrs[j];
                }
                else
                {
                    cmds[pos++] = 0;
                }
            }

            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 1329-byte frame. The header comes from the device field through getDefData, but the
        /// payload is read from the device argument. It holds TempDevName at 11 to 30, 64 zone
        /// names of 20 bytes at 31 to 1310, five RmParams at 1311 to 1315, MaxZone at 1316, the
        /// screen-saver byte at 1317, the lock flag at 1318, the password at 1319 to 1322 and
        /// RmParams[5] at 1323. The check byte is at 1324.
        /// </summary>
        public byte[] CMD_RM_BASIC(Device device, int modeSel)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 1329;
            cmd.CmdType = F_RM800_BASIC;
            byte[] cmds = getDefData(cmd);

            byte[] nameS = CommonUtil.ConverStr2ByteArray(device.TempDevName);
            for (int i = 11, j = 0; i < 11 + 20; i++, j++)
            {
                if (j < nameS.Length)
                {
                    cmds[i] = nameS[j];
                }
                else
                {
                    cmds[i] = 0;
                }
            }

            int arrPos = 31;
            // UTRAL_End (0x40) serves as the count here, so RmZoneNames needs at least 64 entries.
            for (int i = 0; i < UTRAL_End; i++)
            {
                byte[] RmZone = CommonUtil.ConverStr2ByteArray(device.RmZoneNames[i]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < RmZone.Length)
                    {
                        cmds[arrPos++] = RmZone[j];
                    }
                    else
                    {
                        cmds[arrPos++] = 0;
                    }
                }
            }
            for (int i = 1311, j = 0; i < (1311 + 5); i++, j++)
            {
                // RmParams[0] to [2] go out as stored, while [3] and [4] are sent plus one, so a
                // stored 0 becomes 1.
                cmds[i] = (j < 3) ? (byte)device.RmParams[j] : (byte)(device.RmParams[j] + 1);
            }
            cmds[1316] = (byte)device.MaxZone;

            // The high nibble is ScreenSaver and the low nibble is the code from getSendSaverTime:
            // ScreenSaver 1 with time index 1 gives 16 + 3 = 19 (0x13).
            int align = (((device.ScreenSaver << 4) + getSendSaverTime(device.ScreenSaverTime)));

            int align2 = device.GetSendSubLockFlag(modeSel, device.lockFlag);

            ConsoleUtil.Log("send devId====" + device.DeviceId + "=====rpm send lock mode==="
                + device.lockMode + "========send lockflag====" + align2 + "======screenSaver===" + align);

            cmds[1317] = (byte)align;
            cmds[1318] = (byte)align2;
            byte[] pwdBytes = CommonUtil.ConverStr2ByteArray(device.tempPassword);
            // The password field is exactly four bytes with no padding branch, so the array
            // converted from tempPassword needs at least four bytes.
            for (int i = 1319, j = 0; i < 1319 + 4; i++, j++)
            {
                cmds[i] = pwdBytes[j];
            }
            cmds[1323] = (byte)device.RmParams[5];

            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// type selects which half of the 64 zones is sent. F_RM800_ZONE_1 sends zones 0 to 31 with
        /// 0x20 (32) in byte 11; any other type sends zones 32 to 63 with 0x40 (64). Each zone
        /// takes 32 bytes, two for each of 16 main devices, so 1024 bytes fill 12 to 1035 and the
        /// check byte is at 1036.
        /// </summary>
        public byte[] CMD_RM_ZONE(Device device, int type)
        {
            int pos = 12;

            Cmd cmd = new Cmd();
            cmd.Length = 1041;
            cmd.CmdType = type;
            int zoneStart = type == F_RM800_ZONE_1 ? UTRAL_H1 : UTRAL_End;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)zoneStart;
            for (int i = 0; i < UTRAL_H1; i++)
            {
                int j = 0;
                int TruePos = type == F_RM800_ZONE_1 ? i : i + UTRAL_H1;
                for (int k = 0; k < UTRAL_H1; k++)
                {
                    // Even k writes the high byte (bits 8 to 11) of device j; odd k writes its low
                    // byte (bits 0 to 7) and then moves to the next device.
                    if (k % 2 == 0)
                    {
                        cmds[pos++] = (byte)GetEachZoneDeviceValue(device, 1, TruePos, j);

                    }
                    else
                    {
                        cmds[pos++] = (byte)GetEachZoneDeviceValue(device, 0, TruePos, j);
                        j++;
                    }
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Packs the 12 entries of Rm800Out[zonePos][mainDevPos] into a 12-bit number, entry i at
        /// bit i, and returns one byte of it. highFlag 1 adds all 12 entries and shifts right by 8,
        /// giving bits 8 to 11; any other flag adds entries 0 to 7 only. With entries 0 and 9 set,
        /// the low call returns 1 and the high call returns 512 &gt;&gt; 8 = 2. Entries other than
        /// 0 or 1 carry into neighbouring bits.
        /// </summary>
        public int GetEachZoneDeviceValue(Device device, int highFlag, int zonePos, int mainDevPos)
        {
            int result = 0;
            for (int i = 0; i < 12; i++)
            {
                if (highFlag == 1)
                {
                    result += device.Rm800Out[zonePos][mainDevPos][i] << i;
                }
                else
                {
                    if (i < 8)
                    {
                        result += (device.Rm800Out[zonePos][mainDevPos][i] << i);
                    }
                }

            }

            if (highFlag == 1) result = result >> 8;

            return result;
        }

        public byte[] CMD_LOAD_RcPage(Device device, int modeSel)
        {
            // 559-byte frame. It holds 36 Rva200_Status values at 11 to 46, TempDevName at 47 to
            // 66 (byte 67 stays 0), the screen-saver byte at 68, the lock flag at 69, the password
            // at 70 to 73 and 24 channel names of 20 bytes at 74 to 553. The check byte is at 554.
            // The header uses the device field, while the names come from devManager.strChNames.
            Cmd cmd = new Cmd();
            cmd.Length = 559;
            cmd.CmdType = F_PC_LOAD_PRESET;
            byte[] cmds = getDefData(cmd);

            int[] roomData = device.Rva200_Status;

            for (int i = 11, j = 0; i < 47; i++, j++)
            {
                cmds[i] = (byte)roomData[j];
            }

            byte[] nameS = CommonUtil.ConverStr2ByteArray(device.TempDevName);
            for (int i = 47, j = 0; i < 67; i++, j++)
            {
                if (j < nameS.Length)
                {
                    cmds[i] = nameS[j];
                }
                else
                {
                    cmds[i] = 0;
                }
            }
            ConsoleUtil.Log("send screensaver==" + device.ScreenSaver + "====<<4==" + (device.ScreenSaver << 4)
                + "=====screensaver time==" + getSendSaverTime(device.ScreenSaverTime));
            int align = (((device.ScreenSaver << 4) + getSendSaverTime(device.ScreenSaverTime)));

            int align2 = device.GetSendSubLockFlag(modeSel, device.lockFlag);
            cmds[68] = (byte)align;
            // F_InputEQ (0x45 = 69), F_OutputEQ (70) and F_OutputDelay (74) are used here as byte
            // positions, not as command codes.
            cmds[F_InputEQ] = (byte)align2;
            ConsoleUtil.Log("sendLock=============" + align2);
            byte[] pwdBytes = CommonUtil.ConverStr2ByteArray(device.tempPassword);
            for (int i = F_OutputEQ, j = 0; i < F_OutputDelay; i++, j++)
            {
                cmds[i] = pwdBytes[j];
            }


            int arrPos = F_OutputDelay;
            for (int i = 0; i < 24; i++)
            {
                byte[] RmZone = CommonUtil.ConverStr2ByteArray(devManager.strChNames[i]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < RmZone.Length)
                    {
                        cmds[arrPos++] = RmZone[j];
                    }
                    else
                    {
                        cmds[arrPos++] = 0;
                    }
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// Maps a time index to the low nibble of the screen-saver byte: 0 gives 1, 1 gives 3, and
        /// any other value, negatives included, gives 6.
        /// </summary>
        public int getSendSaverTime(int time)
        {
            if (time == 0) return 1;
            else if (time == 1) return 3;
            else return 6;
        }

        public byte[] CMD_LOAD_RCTPage(Device device, int modeSel)
        {
            // 708-byte frame. After 0xFF and 0x01 at bytes 11-12 come the lock flag at 13, the
            // password at 14 to 17, page enables at 18 to 21, the name at 22 to 41, 12 packed
            // route/volume bytes at 42 to 53, DCA enables at 54 to 61 and RctNetIn at 62 to 69.
            // Then come 20 output bytes at 70 to 89, channel names at 90 to 569, the screen-saver
            // byte at 571 and eight 16-byte DCA names at 572 to 699. The check byte is at 703.
            Cmd cmd = new Cmd();
            cmd.Length = 708;
            cmd.CmdType = F_RCT_LOAD;
            byte[] cmds = getDefData(cmd);
            cmds[11] = 0XFF;
            cmds[12] = 0X01;

            int align = (((device.ScreenSaver << 4) + getSendSaverTime(device.ScreenSaverTime)));

            int align2 = device.GetSendSubLockFlag(modeSel, device.lockFlag);
            ConsoleUtil.Log("Rct send lock==============" + align2);
            cmds[13] = (byte)align2;

            int pos = 14;

            byte[] pwdByte = CommonUtil.ConverStr2ByteArray(device.tempPassword);
            // As in the other panel frames, the converted tempPassword needs at least four bytes.
            for (int i = 0; i < 4; i++)
            {
                cmds[pos++] = pwdByte[i];
            }

            for (int i = 0; i < 4; i++)
            {
                cmds[pos++] = (byte)device.RctPageEnable[i];
            }

            byte[] nameS = CommonUtil.ConverStr2ByteArray(device.TempDevName);
            for (int i = 0; i < 20; i++)
            {
                if (i < nameS.Length)
                {
                    cmds[pos++] = nameS[i];
                }
                else
                {
                    cmds[pos++] = 0;
                }
            }

            for (int i = 0; i < 12; i++)
            {
                // The route goes in the high nibble and the volume in the low one, so route 2 with
                // volume 5 becomes 0x25. A volume above 15 carries into the route nibble.
                cmds[pos++] = (byte)((device.RctRoutIn[i] << 4) + device.RctVolIn[i]);
            }

            for (int i = 0; i < 8; i++)
            {
                cmds[pos++] = (byte)device.RctDcaEnable[i];
            }

            for (int i = 0; i < 8; i++)
            {
                cmds[pos++] = (byte)device.RctNetIn[i];
            }

            // The first 12 bytes are RctVolOut and the next eight are RctNetIn[8] to [15] (i - 4
            // for i from 12 to 19), so RctNetIn needs 16 entries.
            for (int i = 0; i < 20; i++)
            {
                if (i < 12)
                    cmds[pos++] = (byte)device.RctVolOut[i];
                else
                    cmds[pos++] = (byte)device.RctNetIn[i - 4];
            }

            for (int i = 0; i < 24; i++)
            {
                string name = devManager.strChNames[i];
                byte[] names = CommonUtil.ConverStr2ByteArray(name);
                for (int j = 0; j < 20; j++)
                {
                    if (j < names.Length)
                    {
                        cmds[pos++] = names[j];
                        ConsoleUtil.Log("sendChNames====ch i==="+i+"====j====="+names[j]);
                    }
                    else
                    {
                        cmds[pos++] = 0;
                    }
                }
            }

            // Byte 570 is skipped and stays 0.
            pos += 1;

            cmds[pos++] = (byte)align;

            for (int i = 0; i < 8; i++)
            {
                byte[] dev = CommonUtil.ConverStr2ByteArray(devManager.strDcaNames[i]);
                for (int j = 0; j < 16; j++)
                {
                    if (j < dev.Length)
                    {
                        cmds[pos++] = dev[j];
                    }
                    else
                    {
                        cmds[pos++] = 0;
                    }
                }
            }

            ConsoleUtil.Log("send Saver Data==" + align);
            ConsoleUtil.Log("send lock data==============="+device.tempLockFlag);
            CheckSum(ref cmds);

            return cmds;
        }

        public byte[] CMD_SAVE_PRESET(int pos, string name)
        {
            // Clears Is_Handle_Busy. The slot goes out 1-based at byte 11, and the name bytes from
            // 12 are padded with 0x20, an ASCII space, rather than zero.
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            cmd.Length = 36;
            cmd.CmdType = F_SAVE_PRESET;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)(pos + 1);
            byte[] nameArrs = CommonUtil.ConverStr2ByteArray(name);
            for (int i = 12, j = 0; i < 32; i++, j++)
            {
                if (j < nameArrs.Length)
                {
                    cmds[i] = nameArrs[j];
                }
                else
                {
                    cmds[i] = 0x20;
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_CHANGE_CH_NAME(int pos, byte[] names)
        {
            // Channels 0 to 11 go out as input number pos + 1 with group 0; 12 and above go out as
            // pos - 11 with group 1, so pos 14 becomes channel 3 in group 1. The name fills 13 to
            // 28, bytes past a short name stay zero, and the check byte is at 36.
            Cmd cmd = new Cmd();
            cmd.Length = 41;
            cmd.CmdType = F_CH_NAME;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)(pos < 12 ? pos + 1 : (pos - 12 + 1));
            cmds[12] = (byte)(pos < 12 ? 0 : 1);
            for (int i = 13, j = 0; i < 29; i++, j++)
            {
                if (j < names.Length)
                {
                    cmds[i] = names[j];
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_DCA_SET(int dcaPos, byte[] names, int[] status)
        {
            // 57-byte frame with the DCA index at 11 as given, then every status entry from byte
            // 12, then up to 16 name bytes right after them. With 24 statuses, the names land at
            // 36 to 51 and the check byte at 52; a different status count moves the names.
            Cmd cmd = new Cmd();
            cmd.Length = 16 + 16 + 24 + 1;
            cmd.CmdType = F_DCA_SETTING;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)dcaPos;
            int j = 12;
            for (int i = 0; i < status.Length; i++)
            {
                cmds[j++] = (byte)status[i];
            }
            for (int i = 0; i < 16; i++)
            {
                if (i < names.Length)
                {
                    cmds[j++] = names[i];
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_CHANGE_DEV_NAME(byte[] names)
        {
            // 16 name bytes at 11 to 26, padded with 0x20 (UTRAL_H1, an ASCII space); longer names
            // are cut. The check byte is at 34.
            Cmd cmd = new Cmd();
            cmd.Length = 39;
            cmd.CmdType = F_DEV_NAME;
            byte[] cmds = getDefData(cmd);
            for (int i = 11, j = 0; i < 27; i++, j++)
            {
                if (j < names.Length)
                {
                    cmds[i] = names[j];
                }
                else
                {
                    cmds[i] = UTRAL_H1;
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_CONFIG_ID(Device device)
        {
            // 28-byte frame with 0xFF in bytes 5 to 8 in place of ids. It holds the config id at
            // 11, a zero at 12, the IP at 13 to 16 and the MAC at 17 to 22, with the check byte at
            // 23.
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            cmd.CmdType = F_CONFIG_ID;
            byte[] cmds = getDefData2(cmd, device);

            cmds[5] = 0xFF;
            cmds[6] = 0xFF;
            cmds[7] = 0xFF;
            cmds[8] = 0xFF;

            // ConfigId is read as hexadecimal text, and Convert.ToInt32 with base 16 accepts the
            // added 0x prefix, so "1A" becomes 26 before the cast keeps its low byte. Non-hex text
            // throws FormatException.
            string configHex = "0x" + device.ConfigId;//十六进制
            int configInt = Convert.ToInt32(configHex, 16);//十进制
            cmds[11] = (byte)configInt;
            // This loop reads four parts without a length check, so Ip needs at least four
            // dot-separated numbers; MacAddr needs six bytes.
            string[] ips = device.Ip.Split('.');
            if (ips.Length > 0)
            {
                for (int i = 13, j = 0; i < 17; i++, j++)
                {
                    cmds[i] = (byte)Convert.ToInt32(ips[j]);
                }
            }
            for (int i = 17, j = 0; i < 23; i++, j++)
            {
                cmds[i] = device.MacAddr[j];
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_LOAD_PRESET(int pos)
        {
            // Clears Is_Handle_Busy and sends the slot 1-based at byte 11, so pos 0 goes out as 1.
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = F_LOAD_PRESET;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)(pos + 1);
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_RESET_FACTORY()
        {
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_RESET_FACTORY;
            byte[] cmds = getDefData(cmd);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 导出预置给PC
        /// </summary>
        /// <returns></returns>
        public byte[] CMD_EXP_TO_PC(int pos)
        {
            // Calls DanteConn.FreshAckLock(true) and clears Is_Handle_Busy before building. The
            // slot is written as given, not shifted by one as in the save, load and delete frames.
            Is_Handle_Busy = false;
            DanteConn.getInstance().FreshAckLock(true);
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = F_EXP_TO_PC;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)pos;
            CheckSum(ref cmds);

            return cmds;
        }

        public byte[] CMD_DELETE_PRESET(int pos)
        {
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = F_DEL_PRESET;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)(pos + 1);
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_RECALL()
        {
            // Clears Is_Handle_Busy and sends 0xFF in bytes 11 to 14 of a 19-byte frame with the
            // header from the device field. The overload below takes the header from its argument.
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_CURRENT_SCEN;
            byte[] cmds = getDefData(cmd);
            cmds[11] = 0xFF;
            cmds[12] = 0xFF;
            cmds[13] = 0xFF;
            cmds[14] = 0xFF;
            CheckSum(ref cmds);
            Console.WriteLine("Recalllllllllllllllllllllll");
            return cmds;
        }

        public byte[] CMD_RECALL(Device device)
        {
            Is_Handle_Busy = false;
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_CURRENT_SCEN;
            byte[] cmds = getDefData2(cmd, device);
            cmds[11] = 0xFF;
            cmds[12] = 0xFF;
            cmds[13] = 0xFF;
            cmds[14] = 0xFF;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 复制预置
        /// </summary>
        /// <param name="sourcePos"></param>
        /// <param name="type"></param>
        /// <param name="selections"></param>
        /// <returns></returns>
        public byte[] CMD_COPY(int sourcePos, int type, int[] selections)
        {
            // Source slot 1-based at 11, type at 12 and twelve selection values at 13 to 24;
            // selections needs twelve entries. The check byte is at 28.
            Cmd cmd = new Cmd();
            cmd.Length = 33;
            cmd.CmdType = F_COPY;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)(sourcePos + 1);
            cmds[12] = (byte)type;
            for (int i = 13, j = 0; i < 25; i++, j++)
            {
                cmds[i] = (byte)selections[j];
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 刷新界面所有数据
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public byte[] CMD_PC_PRESET_LOAD(Device device)
        {
            // When a device is selected (curDevPos 0 or more), chPos is copied from
            // devManager.curDevice into the argument; otherwise it is set to 0. This changes the
            // caller's device.
            if (devManager.curDevPos >= 0)
                device.chPos = devManager.curDevice.chPos;
            else device.chPos = 0;

            // Builds one 4173-byte frame holding the whole scene. Each section helper gets a fixed
            // start offset and its own advance is discarded, so these offsets alone keep the
            // sections apart. The sections start at name 11, DSP 31, matrix 2911, FBC 3455,
            // auto-mix 3580, relay 3610, device info 3628, ducker 3661, GPI 3781, link 3805 and
            // DCA 3829. The closing bytes are at 4165 and the check byte at 4168.
            Cmd cmd = new Cmd();
            cmd.Length = 4173;
            cmd.CmdType = F_PC_LOAD_PRESET;
            byte[] cmds = getDefData(cmd);
            int pos = 11;
            PCLoadCurrentPresetName(device, cmds, pos);
            pos = 31;
            PCLoadSceneDsp(device, cmds, pos);
            pos = 2911;
            PCLoadSceneMatrix(device, cmds, pos);
            pos = 3455;
            PCLoadFbcSet(device, cmds, pos);
            // Each step adds the previous section's size: FBC 5 + 24 + 48 + 48 = 125, auto-mix 30,
            // relay 2 plus 16 more, device info 33, ducker 120, GPI 24, link 24, DCA 8 * 42 = 336.
            pos = 3455 + 125;
            PCLoadSceneAutoMix(device, cmds, pos);
            pos = 3580 + 30;
            PCLoadSceneRelay(device, cmds, pos);
            pos = 3610 + 16 + 2;
            PCLoadSceneDevInfo(device, cmds, pos);
            pos = 3628 + 33;
            PCLoadSceneDucker(device, cmds, pos);
            pos = 3661 + 120;
            PCLoadSceneGPI(device, cmds, pos);

            //link
            pos = 3781 + 24;
            PcLoadSceneLink(device, cmds, pos);

            //dca
            pos = 3805 + 24;
            PcLoadSceneDca(device, cmds, pos);

            //end pos
            pos = 3829 + 8 * 42;
            PcLoadEndData(device, cmds, pos);

            CheckSum(ref cmds);

            return cmds;
        }

        public void PcLoadEndData(Device device, byte[] datas, int index)
        {
            // Three closing bytes. The first is F_COPY when PowOnOff is 1 and otherwise 0, as in
            // CMD_DEF_POWER; then come preset.cusPrePos as stored and MuteAll.
            datas[index++] = (byte)(device.PowOnOff == 1 ? F_COPY : 0);
            datas[index++] = (byte)device.preset.cusPrePos;
            datas[index++] = (byte)device.MuteAll;
        }

        public void PcLoadSceneDca(Device device, byte[] datas, int index)
        {
            // Eight 42-byte groups, each with 24 status bytes, gain, mute and a 16-byte name. A
            // short name only advances the index, leaving zeros; each dca.status row needs 24
            // entries.
            DcaGroup dca = device.dcaGroup;
            for (int i = 0; i < 8; i++)
            {
                ConsoleUtil.Log("reday send dca name==="+i+"======="+device.dcaGroup.names[i]);
                for (int j = 0; j < 24; j++)
                {
                    datas[index++] = (byte)dca.status[i][j];
                }
                int gain = dca.gain[i];
                int mute = dca.mute[i];
                datas[index++] = (byte)gain;
                ConsoleUtil.Log("group dca i===" + i + "===index====" + index + "====mute====" + mute);
                datas[index++] = (byte)mute;
                byte[] names = CommonUtil.ConverStr2ByteArray(device.dcaGroup.names[i]);
                for (int j = 0; j < 16; j++)
                {
                    if (j < names.Length)
                    {
                        datas[index++] = names[j];
                    }
                    else
                    {
                        index++;
                    }

                }
            }
        }

        public void PCLoadCurrentPresetName(Device device, byte[] datas, int index)
        {
            // Writes name bytes from index up to position 26, zero-padded; the bound 27 does not
            // move with index. With index 11 that is 16 bytes, and 27 to 30 stay 0.
            byte[] nameBytes = CommonUtil.ConverStr2ByteArray(device.CurPresetName);
            for (int i = index, j = 0; i < 27; i++, j++)
            {
                if (j < nameBytes.Length)
                {
                    datas[i] = nameBytes[j];
                }
                else
                {
                    datas[i] = 0;
                }
            }
        }

        public void PCLoadFbcSet(Device device, byte[] datas, int index)
        {
            // 125 bytes: five settings, then 24 filter states, 24 frequencies and 24 gains. A
            // filter with status 2 is sent as 2; any other status goes out as 0, and its frequency
            // and gain slots are skipped and stay zero.
            const int filterCount = 24;
            Fbc fbcTemp = device.fbc;
            datas[index++] = (byte)fbcTemp.stFliter;
            datas[index++] = (byte)fbcTemp.bypass;
            datas[index++] = (byte)fbcTemp.gain;
            datas[index++] = (byte)fbcTemp.mode;
            datas[index++] = (byte)fbcTemp.release;
            for (int i = 0; i < filterCount; i++)
            {
                int status = fbcTemp.filterStatus[i];
                ConsoleUtil.Log("status======" + status);
                datas[index++] = (status == 2) ? (byte)status : (byte)0;
            }
            for (int i = 0; i < filterCount; i++)
            {

                if (fbcTemp.filterStatus[i] == 2)
                {
                    double freq = fbcTemp.m_eqEdit[i].Freq;
                    ConsoleUtil.Log("freq======" + freq);
                    // The double is split into value / 256 and value % 256 before the byte cast
                    // truncates, so 1000.0 gives 3 (from 3.90625) and 232.
                    datas[index++] = (byte)(freq / 256);
                    datas[index++] = (byte)(freq % 256);
                }
                else index += 2;
            }
            for (int i = 0; i < filterCount; i++)
            {
                if (fbcTemp.filterStatus[i] == 2)
                {
                    double gain = fbcTemp.m_eqEdit[i].Gain;
                    ConsoleUtil.Log("gain======" + gain);
                    datas[index++] = (byte)(gain / 256);
                    datas[index++] = (byte)(gain % 256);
                }
                else index += 2;
            }

        }

        public void PCLoadSceneGPI(Device device, byte[] datas, int index)
        {
            // Both GPIs in the 12-byte block order of CMD_GPI, all taken from stored values.
            for (int i = 0; i < 2; i++)
            {
                Gpi[] gpis = device.Gpi;
                datas[index++] = (byte)gpis[i].ctrl;
                datas[index++] = (byte)gpis[i].inLevel;
                datas[index++] = (byte)gpis[i].inGain;
                for (int j = 0; j < 8; j++)
                {
                    datas[index++] = (byte)gpis[i].outGains[j];
                }
                datas[index++] = (byte)gpis[i].priority;
            }
        }

        public void PcLoadSceneLink(Device device, byte[] datas, int index)
        {
            // One link byte for each of channels 0 to 23.
            for (int i = 0; i < 24; i++)
            {
                datas[index++] = (byte)device.m_ChanelEdit[i].link;
            }
        }

        public void PCLoadSceneDucker(Device device, byte[] datas, int index)
        {
            // The first 80 bytes pack the eight 20-entry arrLevel rows two per byte, the even
            // entry in the high nibble, so 3 and 12 give 0x3C. Then come five bytes per ducker:
            // threshold, depth, action time split by 100 (250 gives 2 and 50), and bypass.
            Ducker ducker = device.ducker;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    datas[index++] = (byte)((ducker.arrLevel[i][2 * j] << 4) + ducker.arrLevel[i][2 * j + 1]);
                }
            }
            for (int i = 0; i < 8; i++)
            {
                datas[index++] = (byte)ducker.thresValues[i];
                datas[index++] = (byte)ducker.depthValues[i];
                datas[index++] = (byte)(ducker.actValues[i] / 100);
                datas[index++] = (byte)(ducker.actValues[i] % 100);
                datas[index++] = (byte)ducker.bypassValues[i];
            }

        }

        public void PCLoadSceneDevInfo(Device device, byte[] datas, int index)
        {
            // Writes the device name over 16 bytes padded with 0x20. It then jumps to the fixed
            // position 3648 for Version, skips three bytes and writes four bytes each of password
            // and norpwd at 3652 to 3659. The fixed 3648 ties this helper to the 3628 offset, and
            // both passwords need at least four converted bytes.
            byte[] devNames = CommonUtil.ConverStr2ByteArray(device.DeviceName);
            ConsoleUtil.Log("load devname==========="+device.DeviceName);
            for (int i = 0; i < 16; i++)
            {
                if (i < devNames.Length)
                {
                    datas[index++] = devNames[i];
                }
                else
                {
                    datas[index++] = UTRAL_H1;
                }
            }
            index = 3648;

            datas[index++] = (byte)device.Version;
            index += 3;

            byte[] pwdByte = CommonUtil.ConverStr2ByteArray(device.password);
            byte[] norPwdByte = CommonUtil.ConverStr2ByteArray(device.norpwd);
            for (int i = 0; i < 4; i++)
            {
                datas[index++] = pwdByte[i];
            }
            for (int i = 0; i < 4; i++)
            {
                datas[index++] = norPwdByte[i];
            }
        }

        public void PCLoadSceneRelay(Device device, byte[] datas, int index)
        {
            // Two relay bytes.
            datas[index++] = (byte)device.relayCtrl_1;
            datas[index++] = (byte)device.relayCtrl_2;
        }

        public void PCLoadSceneAutoMix(Device device, byte[] datas, int index)
        {
            // Skips two bytes, splits autoMixTime by 100 (250 gives 2 and 50), skips one byte and
            // writes autoMixPower. Then come 20 channel flags and four skipped bytes, 30 bytes in
            // all.
            index += 2;
            datas[index++] = (byte)(device.autoMix.autoMixTime / 100);
            datas[index++] = (byte)(device.autoMix.autoMixTime % 100);
            index++;
            datas[index++] = (byte)device.autoMix.autoMixPower;
            for (int i = 0; i < 24; i++)
            {
                if (i < 20)
                {
                    datas[index++] = (byte)device.autoMix.autoMix[i];
                }
                else
                {
                    index++;
                }
            }
        }

        public void PCLoadSceneMatrix(Device device, byte[] datas, int index)
        {
            // First 484 gain bytes for the 22 x 22 grid, row by row. Then each of 20 rows of
            // on/off flags is packed into a 20-bit number, flag j at bit j, and sent big-endian in
            // three bytes. A row with flags 0 and 19 set is 0x80001, sent as 0x08, 0x00, 0x01.
            Matrix mx = device.matrix;
            for (int i = 0; i < 22; i++)
            {
                for (int j = 0; j < 22; j++)
                {
                    datas[index++] = (byte)mx.Gain[i][j];
                }
            }
            for (int i = 0; i < 20; i++)
            {
                int result = 0;
                for (int j = 0; j < 20; j++)
                {
                    result += (mx.Status[i][j] << j);
                }
                datas[index++] = (byte)(result >> 16);
                datas[index++] = (byte)(result >> 8 & 255);
                datas[index++] = (byte)(result & 255);
            }
        }

        public void PCLoadSceneDsp(Device device, byte[] datas, int index)
        {
            // Writes the 24 channel blocks. Inputs 0 to 11 take 104 bytes each from offset 31,
            // ending at 1278; outputs restart at the fixed position 1471 and take 95 bytes each,
            // ending at 2610. Input blocks add seven gate bytes plus the sensitivity and 48 V
            // bytes that output blocks lack.
            for (int i = 0; i < 24; i++)
            {
                CHEdit curPage = device.m_ChanelEdit[i];
                if (i == 12) index = 1468 + 2 + 1;

                if (i < 12)
                {
                    datas[index++] = (byte)curPage.invert;
                    ConsoleUtil.Log("index======" + index);
                    datas[index++] = (byte)curPage.chGain;
                    ConsoleUtil.Log("====gain=========" + curPage.chGain);
                    LimitEdit gateEdit = curPage.gateExpData;
                    datas[index++] = (byte)gateEdit.limit_threshold;
                    datas[index++] = (byte)(gateEdit.limit_attack / 256);
                    datas[index++] = (byte)(gateEdit.limit_attack % 256);
                    datas[index++] = (byte)(gateEdit.limit_release / 256);
                    datas[index++] = (byte)(gateEdit.limit_release % 256);
                    datas[index++] = (byte)gateEdit.limit_ratio;
                    datas[index++] = (byte)gateEdit.limit_bypas;
                }
                else
                {
                    datas[index++] = (byte)curPage.invert;
                    datas[index++] = (byte)curPage.chGain;
                }

                datas[index++] = (byte)curPage.delayPower;
                datas[index++] = (byte)(curPage.delayTime / 256);
                datas[index++] = (byte)(curPage.delayTime % 256);
                datas[index++] = (byte)curPage.eqAll_bypas;

                // Bands 8 and 9 are written first, six bytes each with the sixth skipped. Type 0
                // stays 0 and any other type goes out as TypeIndex + 3. Frequency is split by 100,
                // so FreqIndex 1234 becomes 12 and 34.
                for (int j = 8; j < 10; j++)
                {
                    FFT.EQParam p = curPage.m_eqEdit[j];
                    int type = p.TypeIndex;
                    datas[index++] = (byte)(type > 0 ? type + 3 : 0);
                    datas[index++] = (byte)p.GainIndex;
                    datas[index++] = (byte)p.QIndex;
                    datas[index++] = (byte)(p.FreqIndex / 100);
                    datas[index++] = (byte)(p.FreqIndex % 100);
                    index++;
                }

                // Bands 0 to 7 send TypeIndex + 1, gain, Q, frequency and bypass. This
                // gain-Q-frequency order differs from EQ_DSP and EQ_DSP_PRESET, which send
                // frequency, Q, then gain.
                for (int j = 0; j < 8; j++)
                {
                    FFT.EQParam p = curPage.m_eqEdit[j];
                    int type = p.TypeIndex;
                    datas[index++] = (byte)(type + 1);
                    datas[index++] = (byte)p.GainIndex;
                    datas[index++] = (byte)p.QIndex;
                    datas[index++] = (byte)(p.FreqIndex / 100);
                    datas[index++] = (byte)(p.FreqIndex % 100);
                    datas[index++] = p.ByPass;
                }

                LimitEdit limiter = curPage.dynLimitData;
                datas[index++] = (byte)limiter.limit_threshold;
                datas[index++] = (byte)(limiter.limit_attack / 256);
                datas[index++] = (byte)(limiter.limit_attack % 256);
                datas[index++] = (byte)(limiter.limit_release / 256);
                datas[index++] = (byte)(limiter.limit_release % 256);
                datas[index++] = (byte)limiter.limit_ratio;
                datas[index++] = (byte)limiter.limit_gain;
                datas[index++] = (byte)limiter.limit_bypas;

                datas[index++] = (byte)curPage.chMute;

                if (i < 12)
                {
                    datas[index++] = (byte)curPage.sensitivityindex;
                    datas[index++] = (byte)curPage.DC48VFlag;
                }

                // Names come from device.strChNames here, padded with 0x20, while CMD_LOAD_RcPage
                // reads devManager.strChNames.
                byte[] nameS = CommonUtil.ConverStr2ByteArray(device.strChNames[i]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < nameS.Length)
                    {
                        datas[index++] = nameS[j];
                    }
                    else
                    {
                        datas[index++] = UTRAL_H1;
                    }
                }
            }
        }

        public byte[] CMD_MATRIX(int chPos, int[] gains, int[] status, int fbcOutGain)
        {
            // 59-byte frame for one matrix row. The channel goes out 1-based at 11 and 20 gains at
            // 12 to 31 (the bound UTRAL_H1 is 32), with byte 32 left 0. The FBC output gain goes
            // to 33 only for channels below 12, and 20 status values go to 34 to 53. The check
            // byte is at 54.
            Cmd cmd = new Cmd();
            cmd.Length = 59;
            cmd.CmdType = F_MATRIX;
            byte[] cmds = getDefData(cmd);
            int sendChPos = chPos + 1;
            cmds[11] = (byte)sendChPos;
            for (int i = 12, j = 0; i < UTRAL_H1; i++, j++)
            {
                cmds[i] = (byte)gains[j];
            }

            if (chPos < 12)
            {
                cmds[33] = (byte)fbcOutGain;
                ConsoleUtil.Log("send chPos========="+chPos + "==========fbcOutGain======"+fbcOutGain);
            }

            for (int i = 34, j = 0; i < 54; i++, j++)
            {
                cmds[i] = (byte)status[j];
                ConsoleUtil.Log("send chPos=========="+chPos+"===="+"j===="+j+"======="+"status===="+status[j]);
            }

            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_Fbc_Set(int gain)
        {
            // Bypass, mode and release come from the device field's fbc, and only gain comes from
            // the argument, so the other settings must already be stored there.
            Fbc fbc = device.fbc;
            Cmd cmd = new Cmd();
            cmd.Length = 23;
            cmd.CmdType = F_FBC_SET;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)fbc.bypass;
            cmds[12] = (byte)gain;
            cmds[13] = (byte)fbc.mode;
            cmds[14] = (byte)fbc.release;
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_Fbc_Dyn(int clrDyn, int clrAll)
        {
            // stFliter comes from the device field's fbc; the two clear flags come from the
            // arguments, at 12 and 13.
            Fbc fbc = device.fbc;
            Cmd cmd = new Cmd();
            cmd.Length = 22;
            cmd.CmdType = F_FBC_DYN;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)fbc.stFliter;
            cmds[12] = (byte)clrDyn;
            cmds[13] = (byte)clrAll;
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] DETECT_ALL_INFO(int logoType)
        {
            // 22-byte variant of DANTE_ALL_INFO built on getDefData. Bytes 5 to 8 are set to 0xFF,
            // and F_COPY, F_CLEAR_BUFF, F_COPY and logoType land at 12 to 15. The local-id and
            // F_CLEAR_BUFF writes repeat what getDefData placed, and no check byte is computed.
            Cmd cmd = new Cmd();
            int mLen = 22;
            cmd.Length = mLen;
            cmd.CmdType = F_All_Info;
            byte[] cmds = getDefData(cmd);

            cmds[5] = 0xFF;
            cmds[6] = 0xFF;
            cmds[7] = 0xFF;
            cmds[8] = 0xFF;

            cmds[mLen - 10] = F_COPY;
            cmds[mLen - 9] = F_CLEAR_BUFF;

            cmds[mLen - 8] = F_COPY;
            cmds[mLen - 7] = (byte)logoType;

            cmds[mLen - 4] = UTRAL_LocalID_High;

            cmds[mLen - 3] = UTRAL_LocalID_Low;

            cmds[mLen - 2] = F_CLEAR_BUFF;
            return cmds;
        }

        public byte[] CMD_AutoMixer(int[] tempData)
        {
            int pos = 11;
            int value1 = 0;
            int value2 = 0;

            Cmd cmd = new Cmd();
            // Twelve on/off values are packed in pairs into six bytes at 11 to 16 through
            // GetAutoMixByte; the check byte is at 26.
            cmd.Length = 31;
            cmd.CmdType = F_ATO_MIXER;
            byte[] cmds = getDefData(cmd);
            for (int i = 0; i < 12; i++)
            {
                if (i % 2 == 0)
                {
                    value1 = tempData[i];
                }
                else
                {
                    value2 = tempData[i];
                    cmds[pos++] = GetAutoMixByte(value1, value2);
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_Lock(int lockFlag, byte[] pwds, byte[] norPwds)
        {
            Cmd cmd = new Cmd();
            // 25-byte frame with pwds at 11 to 14, norPwds at 15 to 18 and lockFlag at 19; the
            // check byte is at 20. Both arrays need four entries.
            cmd.Length = 25;
            cmd.CmdType = F_LOCK;
            int pos = 11;
            byte[] cmds = getDefData(cmd);
            for (int i = 0; i < 4; i++)
            {
                cmds[pos++] = pwds[i];
            }
            for (int i = 0; i < 4; i++)
            {
                cmds[pos++] = norPwds[i];
            }
            cmds[pos++] = (byte)lockFlag;
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_GET_DANTE_CH_NAME()
        {
            Cmd cmd = new Cmd();
            // A 16-byte frame has no payload room: bytes 0 to 10 are header, 11 is the check byte
            // and 12 to 15 the trailer.
            cmd.Length = 16;
            cmd.CmdType = F_GET_DANTE_CHNAME;
            byte[] cmds = getDefData(cmd);
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_DANTE_ROUT_RECALL()
        {
            Cmd cmd = new Cmd();
            cmd.Length = 16;
            cmd.CmdType = F_Dante_Rout_Recall;
            byte[] cmds = getDefData(cmd);
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_AutoMixer_Other()
        {
            Cmd cmd = new Cmd();
            // Power goes to byte 11 and autoMixTime to byte 15 as one byte, not split by 100 as in
            // PCLoadSceneAutoMix. Bytes 12 to 14 stay 0.
            cmd.Length = 25;
            cmd.CmdType = F_ATO_MIXER_OTHER;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)device.autoMix.autoMixPower;
            cmds[15] = (byte)device.autoMix.autoMixTime;
            CheckSum(ref cmds);
            return cmds;
        }

        public byte GetAutoMixByte(int value1, int value2)
        {
            // Encodes a pair as two nibbles, value1 low and value2 high, so (1, 0) gives 0x01 and
            // (0, 1) gives 0x10. Any pair other than the three exact 0/1 cases, including values
            // above 1, gives 0x11.
            if (value1 == 0 && value2 == 0) return 0X00;
            else if (value1 == 1 && value2 == 0) return 0x01;
            else if (value1 == 0 && value2 == 1) return 0x10;
            else return 0x11;
        }

        public string GetAutoMHexStr(int value1, int value2)
        {
            // Text form of the GetAutoMixByte mapping with value2 as the first character, so (1,
            // 0) gives "01".
            if (value1 == 0 && value2 == 0) return "00";
            else if (value1 == 1 && value2 == 0) return "01";
            else if (value1 == 0 && value2 == 1) return "10";
            else return "11";
        }

        public byte[] CMD_Duck_Priority(int chPos, int[] levels)
        {
            // 27-byte frame with the channel at byte 11 as given, not 1-based. Then 20 levels go
            // into ten bytes at 12 to 21, each built as two hex digits with the even level first,
            // so levels 3 and 12 become "3C", or 0x3C. The check byte is at 22.
            string tempPriority = "";
            int pos = 12;

            Cmd cmd = new Cmd();
            cmd.Length = 27;
            cmd.CmdType = F_DUCKER_PRIORITY;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)chPos;
            for (int i = 0; i < 20; i++)
            {
                if (i % 2 == 0)
                {
                    tempPriority = getHexNum(levels[i]);
                }
                else
                {
                    tempPriority += getHexNum(levels[i]);
                    cmds[pos++] = byte.Parse(tempPriority, System.Globalization.NumberStyles.HexNumber);
                    tempPriority = "";
                }
            }
            CheckSum(ref cmds);

            return cmds;
        }

        public string getHexNum(int num)
        {
            // Values 0 to 9 give their digit, 10 to 14 give A to E, and any value above 14 gives
            // F.
            if (num < 10) return "" + num;
            else if (num == 10) return "A";
            else if (num == 11) return "B";
            else if (num == 12) return "C";
            else if (num == 13) return "D";
            else if (num == 14) return "E";
            else return "F";
        }

        /// <summary>
        /// 输入,输出通道延时
        /// </summary>
        public byte[] IN_DELAY(int chPos)
        {
            // Channels 0 to 11 use the input delay code and number pos + 1; 12 and up use the
            // output code with chPos - 11, so chPos 13 is output 2. The power flag goes to byte 12
            // and delayTime big-endian to 13-14, so 300 gives 1 and 44. All values come from the
            // device field.
            int pos = 0;
            int time = device.m_ChanelEdit[chPos].delayTime;
            Cmd cmd = new Cmd();
            cmd.Length = 23;
            cmd.CmdType = chPos < 12 ? F_InputDelay : F_OutputDelay;
            byte[] cmds = getDefData(cmd);
            if (chPos > 11) pos = chPos - 12;
            else pos = chPos;
            cmds[11] = (byte)(pos + 1);
            cmds[12] = (byte)device.m_ChanelEdit[chPos].delayPower;
            cmds[13] = (byte)(time / 256);
            cmds[14] = (byte)(time % 256);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 输入通道48V电源值
        /// </summary>
        public byte[] DC48V(Device device)
        {
            // The header comes from the device field, while the twelve input 48 V flags at 11 to
            // 22 come from the argument.
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = F_DC48V;
            byte[] cmds = getDefData(cmd);
            int pos = 11;

            for (int i = 0; i < 12; i++)
            {
                cmds[pos++] = (byte)device.m_ChanelEdit[i].DC48VFlag;
            }

            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] Cmd_Link(int chPos, int link)
        {
            // The group byte reuses F_IN_GAIN (0x78) for inputs and F_OUT_GAIN (0x7C) for outputs.
            // The channel goes out 0-based within its group, unlike the builders that add one.
            Cmd cmd = new Cmd();
            cmd.Length = 19;
            cmd.CmdType = F_LINK;
            byte[] cmds = getDefData(cmd);
            cmds[11] = chPos < 12 ? (byte)F_IN_GAIN : (byte)F_OUT_GAIN;
            cmds[12] = (byte)(chPos < 12 ? chPos : chPos - 12);
            cmds[13] = (byte)link;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 输入,输出通道反向
        /// </summary>
        public byte[] CMD_Invert(int chPos, int invert, Device device)
        {
            // Sends all 12 invert flags of the group containing chPos: the entry at chPos takes
            // the argument and the others come from the device. chPos 14 sets byte 13, the third
            // output, and the stored values of channels 12, 13 and 15 to 23 fill the rest.
            ConsoleUtil.Log("chPos===="+chPos+"=======invert===="+invert );
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            cmd.CmdType = chPos < 12 ? F_InputInvert : F_OutputInvert;
            byte[] cmds = getDefData(cmd);
            int pos = 11;
            for (int i = 0; i < 12; i++)
            {
                int j = 0;
                if (chPos < 12)
                {
                    j = i;
                    if (chPos == j)
                    {
                        ConsoleUtil.Log("send invert==="+invert+"====="+"pos===="+j);
                        cmds[pos++] = (byte)invert;
                    }
                    else
                    {
                        cmds[pos++] = (byte)device.m_ChanelEdit[j].invert;
                    }
                }
                else
                {
                    j = i + 12;
                    if (chPos == j)
                        cmds[pos++] = (byte)invert;
                    else
                    {
                        cmds[pos++] = (byte)device.m_ChanelEdit[j].invert;
                    }
                }
            }
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 输入,输出均衡器平坦
        /// </summary>
        public byte[] EQ_FLAT(int chPos)
        {
            // Group code chosen by chPos as in IN_DELAY, and the channel within the group goes out
            // 1-based at byte 11.
            int pos = 0;
            Cmd cmd = new Cmd();
            cmd.Length = 20;
            cmd.CmdType = chPos < 12 ? F_In_EQ_Flat : F_Out_EQ_Flat;
            byte[] cmds = getDefData(cmd);
            if (chPos > 11) pos = chPos - 12;
            else pos = chPos;
            cmds[11] = (byte)(pos + 1);
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_Mute(int[] muteData)
        {
            // Twelve bytes, one per input/output pair from GetMuteData; muteData needs 24 entries,
            // inputs first.
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = F_MUTE;
            byte[] cmds = getDefData(cmd);
            int pos = 11;
            for (int i = 0; i < 12; i++)
            {
                cmds[pos++] = (byte)GetMuteData(i, muteData);
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public byte[] CMD_DCA_Mute(int dcaPos, int mute)
        {
            // DCA index and mute at 11 and 12, check byte at 13.
            Cmd cmd = new Cmd();
            cmd.Length = 18;
            cmd.CmdType = F_DCA_MUTE;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)dcaPos;
            cmds[12] = (byte)mute;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 触发逻辑
        /// </summary>
        public byte[] CMD_Ducker(int pos, int[] tempData)
        {
            // Ducker index at 11 and the first four tempData values at 12, 13, 15 and 16, with
            // byte 14 left 0; the check byte is at 17.
            Cmd cmd = new Cmd();
            cmd.Length = 22;
            cmd.CmdType = F_DUCKER;
            byte[] cmds = getDefData(cmd);
            int dn = 0;
            cmds[11] = (byte)pos;
            cmds[12] = (byte)tempData[dn++];
            cmds[13] = (byte)tempData[dn++];
            cmds[15] = (byte)tempData[dn++];
            cmds[16] = (byte)tempData[dn++];
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 输入,输出通道增益
        /// </summary>
        public byte[] CMD_Gain(int type, int[] gainData)
        {
            // type 0 picks the input gain code and any other value the output code. Twelve gains
            // go to 11 to 22 and the check byte to 26.
            int zero = 0;
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = type == zero ? F_IN_GAIN : F_OUT_GAIN;
            byte[] cmds = getDefData(cmd);

            for (int i = 11, j = 0; j < 12; j++)
            {
                cmds[i++] = (byte)gainData[j];
            }
            CheckSum(ref cmds);
            return cmds;
        }

        public int GetMuteData(int i, int[] muteData)
        {
            // Pairs channel i with channel i + 12, the first in the high nibble and the second in
            // the low one. Only i muted gives 0x10, only i + 12 gives 0x01, and any pair but the
            // exact 0/1 cases gives 0x11. This nibble order is the reverse of GetAutoMixByte.
            int highValue = muteData[i];
            int lowValue = muteData[i + 12];
            if (highValue == 0 && lowValue == 0) return 0x00;
            else if (highValue == 0 && lowValue == 1) return 0x01;
            else if (highValue == 1 && lowValue == 0) return 0x10;
            else return 0x11;
        }

        /// <summary>
        /// 输入通道灵敏度
        /// </summary>
        public byte[] CMD_Sensitive()
        {
            // Twelve input sensitivity indices at 11 to 22, read from the device field.
            Cmd cmd = new Cmd();
            cmd.Length = 31;
            cmd.CmdType = F_Sensitive;
            byte[] cmds = getDefData(cmd);
            int pos = 11;

            for (int i = 0; i < 12; i++)
            {
                cmds[pos++] = (byte)device.m_ChanelEdit[i].sensitivityindex;
            }
            CheckSum(ref cmds);
            return cmds;
        }


        /// <summary>
        /// 输入通道噪声门,expressor
        /// </summary>
        public byte[] IN_GATE_EXP(Device device, int chPos)
        {
            // Inputs only: the channel goes out 1-based with no output branch. The order here is
            // bypass, threshold, ratio, then attack and release split by 256. PCLoadSceneDsp
            // writes the same gate as threshold, attack, release, ratio, bypass. The check byte is
            // at 22.
            LimitEdit gateEdit = device.m_ChanelEdit[chPos].gateExpData;
            Cmd cmd = new Cmd();
            cmd.Length = 27;
            cmd.CmdType = F_InputExpGATE;
            byte[] cmds = getDefData(cmd);
            cmds[11] = (byte)(chPos + 1);
            cmds[12] = gateEdit.limit_bypas;
            cmds[13] = gateEdit.limit_threshold;
            cmds[14] = gateEdit.limit_ratio;
            cmds[15] = (byte)(gateEdit.limit_attack / 256);
            cmds[16] = (byte)(gateEdit.limit_attack % 256);
            cmds[17] = (byte)(gateEdit.limit_release / 256);
            cmds[18] = (byte)(gateEdit.limit_release % 256);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 输入、输出通道限制器和压缩器
        /// </summary>
        public byte[] COM_DYN(Device device, int chPos)
        {
            // Limiter of the given channel: threshold, attack and release split by 256, ratio,
            // gain and bypass at 12 to 19. Code and channel numbering follow the input/output
            // split of IN_DELAY.
            int pos = 0;
            LimitEdit limiter = device.m_ChanelEdit[chPos].dynLimitData;
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            cmd.CmdType = chPos < 12 ? F_InputExpCOMP : F_OutputExpCOMP;
            byte[] cmds = getDefData(cmd);
            if (chPos > 11) pos = chPos - 12;
            else pos = chPos;
            cmds[11] = (byte)(pos + 1);
            cmds[12] = limiter.limit_threshold;
            cmds[13] = (byte)(limiter.limit_attack / 256);
            cmds[14] = (byte)(limiter.limit_attack % 256);
            cmds[15] = (byte)(limiter.limit_release / 256);
            cmds[16] = (byte)(limiter.limit_release % 256);
            cmds[17] = limiter.limit_ratio;
            cmds[18] = limiter.limit_gain;
            cmds[19] = limiter.limit_bypas;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 输入、输出通道限制器和压缩器
        /// </summary>
        public byte[] COM_DYN(LimitEdit limiter, int chPos)
        {
            // Same frame as the overload above, but the limiter comes from the argument, so values
            // not stored in any device can be sent.
            int pos = 0;
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            cmd.CmdType = chPos < 12 ? F_InputExpCOMP : F_OutputExpCOMP;
            byte[] cmds = getDefData(cmd);
            if (chPos > 11) pos = chPos - 12;
            else pos = chPos;
            cmds[11] = (byte)(pos + 1);
            cmds[12] = limiter.limit_threshold;
            cmds[13] = (byte)(limiter.limit_attack / 256);
            cmds[14] = (byte)(limiter.limit_attack % 256);
            cmds[15] = (byte)(limiter.limit_release / 256);
            cmds[16] = (byte)(limiter.limit_release % 256);
            cmds[17] = limiter.limit_ratio;
            cmds[18] = limiter.limit_gain;
            cmds[19] = limiter.limit_bypas;
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 单通道预置save
        /// </summary>
        public byte[] EQ_DSP_PRESET(int chPos, Device dev)
        {
            // Bands 8 and 9 go first, then 0 to 7, the same order PCLoadSceneDsp uses.
            int[] changeIndex = new int[] { 8, 9, 0, 1, 2, 3, 4, 5, 6, 7 };

            Cmd cmd = new Cmd();
            cmd.Length = 87;
            cmd.CmdType = F_SINGLE_DSP_PRESET;
            byte[] cmds = getDefData(cmd);
            // 87-byte frame. Byte 11 is chPos - 11, the output numbering, then ten 7-byte band
            // records fill 12 to 81, and the check byte is at 82. Band data is read from
            // dev.m_ChanelEdit[dev.chPos], so dev.chPos must already point at the matching
            // channel.
            cmds[11] = (byte)((chPos - 12 + 1));
            int pos = 12;
            for (int i = 0; i < 10; i++)
            {
                int j = changeIndex[i];
                FFT.EQParam ep = dev.m_ChanelEdit[dev.chPos].m_eqEdit[j];
                int offSet = 0;
                offSet = j >= 8 ? (ep.TypeIndex > 0 ? 3 + ep.TypeIndex : 0) : ep.TypeIndex + 1;
                ConsoleUtil.Log("i============="+i+"==========type==="+offSet);
                // Each record holds the type (encoded as in PCLoadSceneDsp), frequency split by
                // 100, Q, gain, bypass and the channel's all-bypass flag.
                if (j >= 8) cmds[pos++] = (byte)(ep.TypeIndex > 0 ? 3 + ep.TypeIndex : 0);
                else cmds[pos++] = (byte)(ep.TypeIndex + 1);
                cmds[pos++] = (byte)(ep.FreqIndex / 100);
                cmds[pos++] = (byte)(ep.FreqIndex % 100);
                cmds[pos++] = (byte)ep.QIndex;
                cmds[pos++] = (byte)ep.GainIndex;
                cmds[pos++] = ep.ByPass;
                cmds[pos++] = (byte)(dev.m_ChanelEdit[dev.chPos].eqAll_bypas);
                // CheckSum runs inside the loop. Each call zeroes and recomputes byte 82, so the
                // value left after the last band covers the whole frame.
                CheckSum(ref cmds);
                ConsoleUtil.Log("load send i========="+i+"======eq==freq==="+ep.FreqIndex+"----eq gain==="+ep.GainIndex);
            }

            return cmds;
        }

        /// <summary>
        /// 单个EQ的数据
        /// </summary>
        public byte[] EQ_DSP(FFT.EQParam eq, int chPos, int eqPos)
        {
            // One band of one channel. The group code and channel number follow IN_DELAY and the
            // band code comes from convertEQPos. Then come type, frequency split by 100, Q, gain
            // and bypass, plus the all-bypass flag of the device field's channel chPos.
            int pos = 0;
            Cmd cmd = new Cmd();
            cmd.Length = 28;
            cmd.CmdType = chPos < 12 ? F_InputEQ : F_OutputEQ;
            byte[] cmds = getDefData(cmd);
            if (chPos > 11) pos = chPos - 12;
            else pos = chPos;
            cmds[11] = (byte)(pos + 1);

            cmds[12] = convertEQPos(eqPos);
            if (eqPos < 8) cmds[13] = (byte)(eq.TypeIndex + 1);
            else cmds[13] = (byte)(eq.TypeIndex > 0 ? 3 + eq.TypeIndex : 0);
            cmds[14] = (byte)(eq.FreqIndex / 100);
            cmds[15] = (byte)(eq.FreqIndex % 100);
            cmds[16] = (byte)eq.QIndex;
            cmds[17] = (byte)eq.GainIndex;
            cmds[18] = eq.ByPass;
            cmds[19] = (byte)(device.m_ChanelEdit[chPos].eqAll_bypas);
            CheckSum(ref cmds);
            return cmds;
        }

        /// <summary>
        /// 转换eq存储格式
        /// </summary>
        /// <param name="eqPos"></param>
        /// <returns></returns>
        public byte convertEQPos(int eqPos)
        {
            // Band 8 goes out as 1, band 9 as 2, and bands 0 to 7 as 3 to 10, so eqPos 0 becomes
            // 3.
            if (eqPos == 8) return 0x01;
            else if (eqPos == 9) return 0x02;
            else return (byte)(eqPos + 3);
        }

        /// <summary>
        /// 获取通用命令
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private byte[] getDefData(Cmd cmd)
        {
            // Allocates a zeroed frame of cmd.Length bytes and writes the common header and
            // trailer. The header holds the start bytes, the length big-endian at 3-4, the device
            // field's AppId at 5-6 and ids at 7-8, and the type big-endian at 9-10. The trailer
            // holds the local id at Length - 4 and - 3, F_CLEAR_BUFF at Length - 2 and the end
            // byte last. The payload starts at 11 and Length - 5 is left for CheckSum, so Length
            // needs to be at least 16.
            byte[] cmds = new byte[cmd.Length];
            if (cmds != null)
            {
                cmds[0] = cmd.Start_Bit_0;
                cmds[1] = cmd.Start_Bit_1;
                cmds[2] = cmd.Start_Bit_2;
                // A length of 1329 becomes 5 and 49.
                cmds[3] = (byte)(cmd.Length / 0X100);
                cmds[4] = (byte)(cmd.Length % 0X100);

                cmds[5] = (byte)(device.AppId / 0X100);
                cmds[6] = (byte)(device.AppId % 0X100);
                cmds[7] = (byte)device.HDevId;
                cmds[8] = (byte)device.LDevId;
                cmds[9] = (byte)(cmd.CmdType / 0x100);
                cmds[10] = (byte)(cmd.CmdType % 0X100);
                cmds[cmd.Length - 4] = UTRAL_LocalID_High;
                cmds[cmd.Length - 3] = UTRAL_LocalID_Low;
                cmds[cmd.Length - 2] = F_CLEAR_BUFF;
                cmds[cmd.Length - 1] = UTRAL_End;
                return cmds;
            }
            return cmds;
        }

        private byte[] getDefData2(Cmd cmd, Device device)
        {
            // Same layout as getDefData, but the AppId and ids come from the device argument, so
            // frames can target a device other than the device field.
            byte[] cmds = new byte[cmd.Length];
            if (cmds != null)
            {
                cmds[0] = cmd.Start_Bit_0;
                cmds[1] = cmd.Start_Bit_1;
                cmds[2] = cmd.Start_Bit_2;
                cmds[3] = (byte)(cmd.Length / 0X100);
                cmds[4] = (byte)(cmd.Length % 0X100);

                cmds[5] = (byte)(device.AppId / 0X100);
                cmds[6] = (byte)(device.AppId % 0X100);
                cmds[7] = (byte)device.HDevId;
                cmds[8] = (byte)device.LDevId;
                cmds[9] = (byte)(cmd.CmdType / 0x100);
                cmds[10] = (byte)(cmd.CmdType % 0X100);
                cmds[cmd.Length - 4] = UTRAL_LocalID_High;
                cmds[cmd.Length - 3] = UTRAL_LocalID_Low;
                cmds[cmd.Length - 2] = F_CLEAR_BUFF;
                cmds[cmd.Length - 1] = UTRAL_End;
                return cmds;
            }
            return cmds;
        }

        private byte[] getDefDanteData(Cmd cmd, Device device)
        {
            // Same as getDefData2 except that Length - 2 holds F_COPY (0x55) instead of
            // F_CLEAR_BUFF; GetCutSendData uses it for its chunk frames.
            byte[] cmds = new byte[cmd.Length];
            if (cmds != null)
            {
                cmds[0] = cmd.Start_Bit_0;
                cmds[1] = cmd.Start_Bit_1;
                cmds[2] = cmd.Start_Bit_2;
                cmds[3] = (byte)(cmd.Length / 0X100);
                cmds[4] = (byte)(cmd.Length % 0X100);

                cmds[5] = (byte)(device.AppId / 0X100);
                cmds[6] = (byte)(device.AppId % 0X100);
                cmds[7] = (byte)device.HDevId;
                cmds[8] = (byte)device.LDevId;
                cmds[9] = (byte)(cmd.CmdType / 0x100);
                cmds[10] = (byte)(cmd.CmdType % 0X100);
                cmds[cmd.Length - 4] = UTRAL_LocalID_High;
                cmds[cmd.Length - 3] = UTRAL_LocalID_Low;
                cmds[cmd.Length - 2] = F_COPY;
                cmds[cmd.Length - 1] = UTRAL_End;
                return cmds;
            }
            return cmds;
        }

        /// <summary>
        /// 计算校验位(异或)
        /// </summary>
        /// <param name="data"></param>
        public static void CheckSum(ref byte[] data)
        {
            // Zeroes the slot at Length - 5 first so its old content does not enter the XOR, then
            // XORs every byte and stores the result there. Afterwards the whole frame XORs to 0,
            // which CheckSum(List<byte>) tests. If all other bytes XOR to 0x5A, the slot gets
            // 0x5A. The frame needs at least five bytes.
            int length = data.Length;
            data[length - 5] = 0;
            byte checksum = 0;
            for (int i = 0; i < length; i++)
            {
                checksum ^= data[i];
            }
            data[length - 5] = checksum;
        }

        /// <summary>
        /// 命令类
        /// </summary>
        private class Cmd
        {
            /// <summary>
            ///<para> 控制码|命令类型
            ///<para>cmd[0]（8bit）：Start_Bit_0 = 0x01.
            ///<para>cmd[1]（8bit）：Start_Bit_1 = 0x20.
            ///<para>cmd[2]（8bit）：Start_Bit_2 = 0x03.
            /// <summary>
            public byte Start_Bit_0
            {
                get;
                set;
            } = UTRAL_H0;

            public byte Start_Bit_1 { get; set; } = UTRAL_H1;

            public byte Start_Bit_2
            {
                get;
                set;
            } = UTRAL_H2;

            /// <summary>
            /// Frame size in bytes. The helpers allocate exactly this many bytes and write the size
            /// into bytes 3 and 4, so it must be set before any helper is called.
            /// </summary>
            public int Length
            {
                get;
                set;
            }

            public byte End_Bit
            {
                get;
                set;
            } = UTRAL_End;

            public int AppId_H
            {
                get;
                set;
            }

            public int AppId_L
            {
                get;
                set;
            } = LanleVio.Util.Command.AP_Matrix_A8;

            public int DeviceId_H
            {
                get;
                set;
            } = 1 << 8;
            public int DeviceId_L
            {
                get;
                set;
            }

            /// <summary>
            /// Split by the helpers into byte 9 (value / 256) and byte 10 (value % 256), so 0x0110
            /// gives 0x01 and 0x10.
            /// </summary>
            public int CmdType
            {
                get;
                set;
            }
        }
    }
}
