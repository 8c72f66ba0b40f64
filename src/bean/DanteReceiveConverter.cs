/*
 * Turns raw device packets from the audio network into device records, reassembled data blocks and
 * page notifications. A single shared instance, built by getInstance, holds the other managers and
 * a dictionary of reassembly buffers. ConvertBytes reads a fixed header (sequence, application id,
 * device id, command) and copies the payload of multi-packet replies into per-device buffers sized
 * by the length constants. Once the last packet of a reply has arrived, it hands the whole buffer
 * to ReceiveConverter and posts messages to the pages that show the data. Scan replies go through
 * convertRefreshDevData, which builds or updates a Device and files it in DeviceManager's maps.
 * Much of the flow depends on shared state outside the class: Command flags, DanteConn resend
 * flags that are read and cleared here, and the current device chosen in DeviceManager.
 */
using CommLibrary.src.main;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

using LanleVio.bean;
using LanleVio.Util;
using LanleVio;
using System.Collections.ObjectModel;
using System.Diagnostics.Eventing.Reader;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Threading;
using System.Net;

namespace LanleVio.bean
{
    /// <summary>
    /// Singleton packet dispatcher. Because the constructor is private, getInstance is the only way
    /// to create it, and the static converter field then refers to that one object.
    /// </summary>
    public class DanteReceiveConverter
    {
        /// <summary>
        /// Buffer sizes for multi-packet replies. CopyPacketPart places packet n at offset n * 470,
        /// so each size fixes a packet count. The 697 route bytes fit in two packets (470 + 227),
        /// and the 1329 basic bytes and 1041 zone bytes each take three.
        /// </summary>
        public const int DANTE_ROUT_LENGTH = 697;
        public const int RM_BASIC_LENGTH = 1329;
        public const int RM_ZONE_LENGTH = 1041;
        public const int RC_LENGTH = 462;
        /// <summary>
        /// Size of the A8 scene buffer. Eight full packets cover 3760 bytes and a ninth carries the
        /// last 413, which matches the nine entries in bufferRecall_Pack_Success.
        /// </summary>
        public const int A8_SCENE_LENGTH = 4173;
        /// <summary>
        /// Preset-name buffer size: 516 bytes, sent as two packets of at most 470. It is also the
        /// size of the slot seeded under DEV_PREST_NAME.
        /// </summary>
        public const int  NAME_PRESET_LENGTH= 516;
        public const int  OLD_EXP_LENGHT= 4465;
        /// <summary>
        /// Size of the buffer allocated for command 102 (export) replies. The 4494 bytes need ten
        /// packets, the last carrying 264.
        /// </summary>
        public const int  EXP_LENGHT= 4494;
        /// <summary>
        /// Buffer size for RVC100D scene replies and for the slot seeded under RCT_SCENE. The 708
        /// bytes arrive as two packets, 470 then 238.
        /// </summary>
        public const int  RCT_LENGTH= 708;

        /// <summary>
        /// Delay in milliseconds passed to TaskExecute.DelayExecute before the main window is
        /// refreshed after an RVA or RVC1000 scene reply.
        /// </summary>
        public const int FIX_SCENE = 3000;
        public const int FIX_RCT_SCENE = 400;

        /// <summary>
        /// Fixed dictionary keys; RCT_SCENE and DEV_PREST_NAME are seeded by initDictionary.
        /// GetDifferKey returns either 0 or a multiple of 16 plus a suffix from 3 to 10, so its
        /// keys never equal 1 or 2.
        /// </summary>
        public const int A8_SCENE = 0;
        public const int RCT_SCENE = 1;
        public const int DEV_PREST_NAME = 2;


        /// <summary>
        /// Minimum firmware versions checked by GetVersionLock. They use the same form as
        /// Device.Version, where the hex digits of the version byte are read as a decimal number,
        /// so 55 is the value shown as v5.5.
        /// </summary>
        public const int A8_VERSION = 55;
        public const int RVA_VERSION = 29;
        public const int RVC100_VERSION = 57;
        public const int RPM_VERSION = 51;
        public const int RIO_VERSION = 20;



        /// <summary>
        /// Prefix placed before the device name in Device.ConnDeviceName.
        /// </summary>
        public const string preDevTitle = "Name : ";

        public int[] DATA_TAB = new int[157];

        /// <summary>
        /// The single instance. ConvertTcpBytes and ConvertBytes call back through this field, so
        /// getInstance must have set it before either of them runs.
        /// </summary>
        public static DanteReceiveConverter converter;

        /// <summary>
        /// Collaborating singletons, each fetched once in the constructor and then called by the
        /// handlers below.
        /// </summary>
        private ChannelManager chManager;

        private DeviceManager devManager;

        private ReceiveConverter dataConvert;

        private DanteConn danteConn;

        private TaskExecute execute;

        public byte[] bufferRecall = new byte[A8_SCENE_LENGTH];

        /// <summary>
        /// Receipt flags for the nine A8 scene packets, indexed by packet position. There is one
        /// array for every A8 sender, while the byte buffers are kept per sender and device in
        /// dicBuffer.
        /// </summary>
        public bool[] bufferRecall_Pack_Success = new bool[9];

        /// <summary>
        /// Reassembly buffers keyed by GetDifferKey. Each is created on the first packet of its
        /// kind and reused for later replies from the same sender, device and command. Nothing in
        /// this class clears their contents, so bytes a new transfer does not overwrite keep their
        /// earlier values.
        /// </summary>
        public Dictionary<int, byte[]> dicBuffer;

        /// <summary>
        /// While true, command 164 replies are ignored. A background task in the 0xE8/0x01 error
        /// branch sets it for ten seconds.
        /// </summary>
        private Boolean Is_Not_Recice_Data = false;

        /// <summary>
        /// Fetches the collaborating singletons first, then seeds the two fixed buffers.
        /// </summary>
        private DanteReceiveConverter()
        {
            dicBuffer = new Dictionary<int, byte[]>();
            dataConvert = ReceiveConverter.getInstance();
            chManager = ChannelManager.getInstance();
            devManager = DeviceManager.getInstance();
            danteConn = DanteConn.getInstance();
            execute = TaskExecute.getInstance();
            initDictionary();
        }

        /// <summary>
        /// Creates or replaces the two fixed-key buffers, so calling it again discards whatever
        /// they held.
        /// </summary>
        public void initDictionary()
        {
            dicBuffer[RCT_SCENE] = new byte[RCT_LENGTH];
            dicBuffer[DEV_PREST_NAME] = new byte[NAME_PRESET_LENGTH];
        }

        /// <summary>
        /// Creates the instance on the first call and returns the same one on every later call.
        /// </summary>
        public static DanteReceiveConverter getInstance()
        {
            if (converter == null)
            {
                converter = new DanteReceiveConverter();
            }
            return converter;
        }

        /// <summary>
        /// Handles packets that arrive over TCP. Bytes 9 and 10 form the command, high byte first.
        /// Only command 3 is passed on, to convertRefreshTcpDevData, and any other command is
        /// dropped.
        /// </summary>
        public void ConvertTcpBytes(DispatcherObject obj, String ip, byte[] datas)
        {
            int appId = 0;
            int devId = 0;
            int seq = datas[3] * 256 + datas[4];
            int cmd = datas[9] * 256 + datas[10];
            if (cmd == 3)
            {
                appId = datas[11] * 256 + datas[12];
                devId = datas[13] + datas[14];
                converter.convertRefreshTcpDevData(ip, datas);
            }
        }


        /// <summary>
        /// Records the TCP address of an A8 device. The key is built from bytes 33 to 38 in the
        /// same way convertRefreshDevData builds Device.StrMac, so the two strings can be matched.
        /// </summary>
        public void convertRefreshTcpDevData(string ip, byte[] datas)
        {
            // Only the low byte of the application id is compared here.
            int appId = datas[12];
            if (appId == DeviceManager.A8_ID)
            {
                string mac = "";
                // Each byte is appended as decimal text with no separator, e.g. bytes 0, 27, 5
                // give "0275".
                for (int i = 33, pos = 0; i < 39; i++, pos++)
                {
                    mac += datas[i];
                }
                devManager.AddMapTcpDante(mac, ip);
                ConsoleUtil.Log("enter convertRefreshTcpDevData======mac=" + mac + "===ip==" + ip);
            }
        }

        public void CutData(byte[] datas)
        {

        }

        /// <summary>
        /// Builds or refreshes a Device from a scan reply and files it in DeviceManager. It reuses
        /// the record GetMainDevFromID finds for this application id, summed device id and address,
        /// and otherwise starts a new Device. Id, version, name and, for A8 units, address fields
        /// are decoded from fixed byte positions. The collections are updated inside the delegate
        /// given to CommonUtil.Echo together with the caller's dispatcher object.
        /// </summary>
        public void convertRefreshDevData(DispatcherObject obj, String ip, byte[] datas)
        {
            int appId = datas[12];
            int devId = 0;
            // Each id byte becomes upper-case hex, with zero written as "00" rather than "0".
            // Non-zero bytes below 16 give a single digit.
            string strDevId = datas[13] == 0 ? "00" : Convert.ToString(datas[13], 16).ToUpper();

            string strRdDevId = datas[14] == 0 ? "00" : Convert.ToString(datas[14], 16).ToUpper();
            // devId is the sum of the two id bytes, e.g. 0x12 and 0x00 give 18. This summed value
            // is used for lookups and stored in DeviceId.
            devId = datas[13] + datas[14];

            Device device = devManager.GetMainDevFromID(appId, devId, ip);
            if (device == null)
                device = new Device();

            device.StrDevId = strDevId + strRdDevId;

            // Pads a short id once with a leading zero. Bytes 0x05, 0x00 give "500" and then
            // "0500". Bytes 0x05, 0x03 give "53" and then "053", because only one zero is
            // inserted.
            if (device.StrDevId.Length < 4)
                device.StrDevId = device.StrDevId.Insert(0, "0");
            device.RdDevId = strRdDevId;
            device.HDevId = datas[13];
            try
            {
                // The hex text of byte 13 is parsed as a decimal number, so 0x12 yields 12. A byte
                // whose hex form contains a letter, such as 0x1A, throws, and the catch leaves
                // ConfigId as it was.
                device.ConfigId = Convert.ToInt32(Convert.ToString(datas[13], 16));
            }
            catch (Exception e)
            {
                e.StackTrace.ToString();
            }
            ConsoleUtil.Log("devID========" + device.StrDevId + "======configId===" + device.ConfigId);

            device.LDevId = datas[14];
            device.Ip = ip;

            device.DanteIp = ip;
            device.AppId = appId;
            device.DeviceId = devId;
            //默认都是置为在线
            device.Online = 1;
            device.Status = "Online";
            // Only devices whose second id byte is zero get this Detail text; all others keep
            // their previous Detail.
            if (datas[14] == 0)
                device.Detail = "Main Matrix System";
            string Mac = "";
            try
            {
                // Version follows the same hex-read-as-decimal rule: byte 0x55 gives 55 and
                // StrVersion "v5.5", while a single-digit result such as 5 gives "v5.". If parsing
                // throws, the rest of this try block is skipped, including the name.
                device.Version = Convert.ToInt32(Convert.ToString(datas[31], 16));
                string verTmp = device.Version + "";
                device.StrVersion = "v" + verTmp.Insert(1, ".");
                ConsoleUtil.Log("appid---" + appId + "----version----" + device.Version + "----" + device.StrVersion);
                byte[] buffer = new byte[16];
                // Copies the 16 name bytes at positions 15 to 30 and replaces zeros with spaces
                // (32), so that Trim strips the padding.
                for (int i = 15, pos = 0; i < 31; i++, pos++)
                {
                    buffer[pos] = datas[i] == 0 ? (byte)32 : datas[i];
                }
                // ConnDeviceName gets the preDevTitle prefix, while DeviceName holds the bare
                // trimmed text.
                device.ConnDeviceName = preDevTitle + CommonUtil.ConverASCIIByte2String(buffer).Trim();
                device.DeviceName = CommonUtil.ConverASCIIByte2String(buffer).Trim();
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("--deviceinfo version exception----" + e.StackTrace.ToString());
            }

            if (appId == DeviceManager.A8_ID)
            {
                device.StrMac = "";
                // Builds two forms of the same six bytes. StrMac is concatenated decimal text,
                // matching the key used by convertRefreshTcpDevData. Mac is dash-separated
                // upper-case hex, in which zero becomes "00" but other bytes below 16 give one
                // digit, so 0x0A appears as "A".
                for (int i = 33, pos = 0; i < 39; i++, pos++)
                {
                    device.StrMac += datas[i];
                    if (i != 38)
                    {
                        if (datas[i] == 0)
                            Mac += "00-";
                        else
                            Mac += string.Format("{0:X}", datas[i]) + "-";
                    }
                    else
                    {
                        if (datas[i] == 0)
                            Mac += "00";
                        else
                            Mac += string.Format("{0:X}", datas[i]);
                    }
                }
                // MacAddr and LanMac come from CommonUtil lookups on the address, not from the
                // packet bytes. IPAddress.Parse throws if ip is not a valid address.
                device.MacAddr = CommonUtil.getMacByIPAddress(IPAddress.Parse(ip));
                device.StrMacIp = ip + " : " + Mac;
                device.LanMac = CommonUtil.GetRemoteMac(ip);
                device.DefConfigIp = "DANTE IP : " + ip;
                device.DefConfigMac = "MAC : " + device.LanMac;
                ConsoleUtil.Log("StrMac========" + device.StrMac);
                ConsoleUtil.Log("LanMac========" + device.LanMac);
            }

            // The collection updates run inside this delegate, after every field above has already
            // been set on the device.
            CommonUtil.Echo(obj, () =>
            {
                // Application id 34 is filed in extendDevMap and every other id in devMap, each
                // map holding a device list per address. The first device at an address starts a
                // new list; later ones go through AddDev on the existing list.
                Dictionary<string, ObservableCollection<Device>> devMapTemp = appId == 34 ? devManager.extendDevMap : devManager.devMap;
                if (!devMapTemp.ContainsKey(ip))
                {
                    ObservableCollection<Device> tmpList = new ObservableCollection<Device>();
                    tmpList.Add(device);
                    devMapTemp.Add(ip, tmpList);
                }
                else
                {

                    ObservableCollection<Device> tmpList = devMapTemp[ip];
                    devManager.AddDev(ref tmpList, device);
                }

                // A8 devices are also added to the main-device list.
                if (appId == DeviceManager.A8_ID)
                {
                    devManager.AddDev(ref devManager.listMainDev, device);
                }
            });
        }

        /// <summary>
        /// Sets VerLock when a device's firmware version is below the minimum for its application
        /// id; RVA_200 and RVC1000 share RVA_VERSION. Devices of any other application id keep
        /// their existing VerLock. Example: an A8 with Version 54 gets VerLock true, and one with
        /// 55 gets false.
        /// </summary>
        public void GetVersionLock(ref Device dev)
        {
            if (dev.AppId == DeviceManager.A8_ID)
            {
                dev.VerLock = dev.Version < A8_VERSION;
            }
            else if (dev.AppId == DeviceManager.RVA_200_ID || dev.AppId == DeviceManager.RVC1000_ID)
            {
                dev.VerLock = dev.Version < RVA_VERSION;
            }
            else if (dev.AppId == DeviceManager.RIO_200_ID)
            {
                dev.VerLock = dev.Version < RIO_VERSION;
            }
            else if (dev.AppId == DeviceManager.RPM200_ID)
            {
                dev.VerLock = dev.Version < RPM_VERSION;
            }
            else if (dev.AppId == DeviceManager.RVC100D_ID)
            {
                dev.VerLock = dev.Version < RVC100_VERSION;
            }
        }







        /// <summary>
        /// Main entry for received packets. It first reassembles multi-packet replies (sequence 500
        /// and above) into dicBuffer, then handles the packet by command. Ack bookkeeping, scan
        /// replies, route recall, busy state, config id and GPI are handled for any sender. The
        /// remaining commands are handled only when the packet comes from the current device's
        /// address. Handlers that read reassembled data act only when pos + 1 equals seq_length,
        /// that is, on the last packet.
        /// </summary>
        public void ConvertBytes(DispatcherObject obj, String ip, byte[] datas)
        {
            // Every packet, whatever its command, first posts AS_SHOW_TEMP_MSG to the main window.
            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_SHOW_TEMP_MSG);

            int appId = 0;
            int devId = 0;
            int seq = 0;
            int dataLength = 0;
            int cur_position = 0;
            int pos = 0;
            int seq_length = 0;
            int ipNum = 0;
            int differKey = 0;
            string device_ip = "";


            // Header layout used below: bytes 3-4 hold the sequence, 5-6 the application id, 7 and
            // 8 are summed for the device id, and 9-10 hold the command. Byte pairs are read high
            // byte first.
            seq = datas[3] * 256 + datas[4];
            int cmd = datas[9] * 256 + datas[10];
            // ipNum is the last octet of the sender address, or -1 when the address is not four
            // dotted parts. It feeds GetDifferKey so buffers from different senders stay apart.
            ipNum = GetIpConvertLastNum(ip);
            // Captured once. Later comparisons with the current device use this value, even if
            // curDevice changes while the packet is being processed.
            device_ip = devManager.curDevice.Ip;//设备当前的IP
            // Below 500 no reassembly is done, so pos and seq_length stay 0 and the (pos + 1) ==
            // seq_length checks further down are never true for these packets.
            if (seq < 500)//小序号不走分包逻辑
            {
                if (cmd == 163 || cmd == 161) return;//小序号广播及IP请求数据不予解析
            }
            else
            {
                // Segment header: bytes 11-12 hold a total length, 13-14 this packet's payload
                // length, 15 the packet count and 16 this packet's index. The payload itself
                // starts at byte 25.
                appId = datas[5] * 256 + datas[6];
                devId = datas[7] + datas[8];
                dataLength = datas[11] * 256 + datas[12];
                cur_position = datas[13] * 256 + datas[14];
                seq_length = datas[15];
                pos = datas[16];
                byte[] buf = null;

                // Each branch maps an application id and command to its own buffer key and size,
                // creates the buffer on the first packet, and copies this packet's payload into
                // it. If CopyPacketPart rejects the bounds, the whole packet is dropped and no
                // handler below runs.
                if (appId == DeviceManager.A8_ID && cmd == 96)//A8场景文件
                {
                    // Positions 9 and up have no receipt flag, so such packets are dropped before
                    // any buffer is touched.
                    if (pos >= bufferRecall_Pack_Success.Length) return;
                    differKey = GetDifferKey(appId, ipNum, devId, 96);
                    if (pos == 0)//每次收到数据包0后，重新复位分包接收状态
                    {
                        for (int j = 0; j < bufferRecall_Pack_Success.Length; j++)
                        {
                            bufferRecall_Pack_Success[j] = false;
                        }
                    }
                    // If the buffer already exists, only this packet's flag is set. A new buffer
                    // whose first packet has a position other than 0 also clears all flags,
                    // because earlier flags cannot belong to it.
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                        bufferRecall_Pack_Success[pos] = true;
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[A8_SCENE_LENGTH];
                        buf = dicBuffer[differKey];
                        if (pos != 0)
                        {
                            for (int j = 0; j < bufferRecall_Pack_Success.Length; j++)
                            {
                                bufferRecall_Pack_Success[j] = false;
                            }
                        }
                        bufferRecall_Pack_Success[pos] = true;
                    }
                    if (buf != null && buf.Length > 0)
                    {
                        ConsoleUtil.Log("new data length===" + buf.Length + "===curPos===" + pos + "===dataLength====" + datas.Length);
                        // Example: pos 8 with a 413-byte payload is written at offset 3760 and
                        // fills the 4173-byte buffer exactly.
                        if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                    }
                }
                else if (appId == DeviceManager.A8_ID && cmd == 97)//预设名称
                {
                    differKey = GetDifferKey(appId, ipNum, devId, 97);
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[NAME_PRESET_LENGTH];
                        buf = dicBuffer[differKey];
                    }
                    if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                }
                else if (appId == DeviceManager.A8_ID && cmd == 6)//Dante Route Recall
                {
                    // Route packets are accepted only from the main device at curDevPos, and only
                    // when its HDevId equals the summed device id. All others are dropped before
                    // any buffer is touched.
                    Device cur = devManager.GetMainDev(devManager.curDevPos);
                    if (cur.AppId != appId || cur.HDevId != devId) return;
                    differKey = GetDifferKey(appId, ipNum, devId, 6);
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[DANTE_ROUT_LENGTH];
                        buf = dicBuffer[differKey];
                    }
                    if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                }
                else if (appId == DeviceManager.A8_ID && cmd == 102)//exp to pc
                {
                    differKey = GetDifferKey(appId, ipNum, devId, 102);
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[EXP_LENGHT];
                        buf = dicBuffer[differKey];
                    }
                    if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                }
                else if (appId == DeviceManager.RPM200_ID && cmd == 150)//F_RM800_BASIC
                {
                    differKey = GetDifferKey(appId, ipNum, devId, 150);
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[RM_BASIC_LENGTH];
                        buf = dicBuffer[differKey];
                    }
                    if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                }
                else if (appId == DeviceManager.RPM200_ID && cmd == 151)//F_RM800_ZONE_1
                {
                    differKey = GetDifferKey(appId, ipNum, devId, 151);
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[RM_ZONE_LENGTH];
                        buf = dicBuffer[differKey];
                    }
                    if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                }
                else if (appId == DeviceManager.RPM200_ID && cmd == 152)//F_RM800_ZONE_2
                {
                    differKey = GetDifferKey(appId, ipNum, devId, 152);
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[RM_ZONE_LENGTH];
                        buf = dicBuffer[differKey];
                    }
                    if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                }
                else if (appId == DeviceManager.RVC100D_ID && cmd == 96)//F_CURRENT_SCEM
                {
                    differKey = GetDifferKey(appId, ipNum, devId, 96);
                    if (dicBuffer.ContainsKey(differKey))
                    {
                        buf = dicBuffer[differKey];
                    }
                    else
                    {
                        dicBuffer[differKey] = new byte[RCT_LENGTH];
                        buf = dicBuffer[differKey];
                    }
                    if (!CopyPacketPart(datas, buf, pos, cur_position)) return;
                }

            }
            // Broadcast and address-request replies are dropped here for every sequence range.
            if (cmd == 163 || cmd == 161) return;
            // The three checks below only log the packet bytes and change no state.
            if (cmd != 82)
            {
                if (devManager.curDevice.Ip == ip)
                {
                    CommonUtil.printAryByte("ip===" + ip + "======接收到完整===", datas);
                }
            }

            if (cmd == 82)
            {
                CommonUtil.printAryByte("接收到ACK返回..........===", datas);
            }

            if (cmd == 164 || cmd == 165)
            {
                CommonUtil.printAryByte("ip===" + ip + "======接收到完整分包数据===", datas);
            }
            // Any reply other than a scan reply clears the Ack counter of the current main device
            // when byte 7 matches its HDevId and the address matches. Only byte 7 is compared
            // here, not the summed id.
            if (cmd != 3)
            {
                appId = datas[5] * 256 + datas[6];
                devId = datas[7] + datas[8];

                Device cur = devManager.GetMainDev(devManager.curDevPos);
                if (datas[7] == cur.HDevId && ip == cur.Ip)
                {
                    cur.Ack = 0;
                }
            }

            if (cmd == 3)//扫描返回数据处理
            {
                // Outside an active scan, A8 scan replies are dropped unless the device is already
                // known, so no new A8 device is added then.
                if (!Command.Is_Scaning)
                {
                    appId = datas[11] * 256 + datas[12];
                    devId = datas[13] + datas[14];
                    if (appId == DeviceManager.A8_ID)
                    {
                        Device tmp = devManager.GetMainDevFromID(appId, devId, ip);
                        if (tmp == null) return;
                    }
                }
                // Replies of 18 bytes or fewer carry no device data and stop after the check
                // above. cmdType, the byte seven places from the end, is only logged.
                if (datas.Length > 18)
                {
                    appId = datas[11] * 256 + datas[12];
                    devId = datas[13] + datas[14];
                    int cmdType = datas[datas.Count() - 7];
                    ConsoleUtil.Log("接受到Device信息返回-cmd===" + cmd + "------logo ===" + cmdType + "=======appId==" + appId);

                    converter.convertRefreshDevData(obj, ip, datas);
                    CommonUtil.sendMsgWithoutData(PageType.SYSTEM_PAGE, 500, MsgWhut.CR_MAIN_DEV_CHANGE_NAME);
                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhut.CR_MAIN_DEV_CHANGE_NAME);
                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhut.CR_MAIN_DEV_CHANGE_NAME);
                }
            }
            if (cmd == 6)//Dante Route信息发送
            {
                // Route replies are handled only while Command.Is_Read_Route_Setting is set, and
                // only once the last packet from the current device's address has arrived. Any
                // exception in this block is swallowed.
                if (!Command.Is_Read_Route_Setting) return;
                try
                {
                    if ((pos + 1) == seq_length)
                    {
                        if (ip.Equals(device_ip))
                        {
                            // isDanRecall is set before conversion. The buffer read here is the
                            // one the route branch of the reassembly step filled, under the same
                            // key.
                            devManager.isDanRecall = true;
                            differKey = GetDifferKey(appId, ipNum, devId, 6);
                            byte[] routingBuffer = this.dicBuffer[differKey];
                            CommonUtil.printAryByte("接收到F_Dante_Rout_Rec_Recall返回===", routingBuffer);
                            dataConvert.converDanteRoutRecallData(routingBuffer);

                            CommonUtil.sendMsgWithoutData(PageType.DANTE_ROUT_PAGE, 500, MsgWhat.AS_DANTE_ROUT_AUTO_MAP_SERACH);
                            CommonUtil.sendMsgWithoutData(PageType.MATRIX_PAGE, 500, MsgWhat.AS_DANTE_ROUT_AUTO_MAP_SERACH);

                            // A pending route-setting operation ends here, and a background task
                            // refreshes the main window after an eight-second wait.
                            if (Command.Is_Route_Setting)
                            {
                                Command.Is_Route_Setting = false;
                                Task.Factory.StartNew(() =>
                                {
                                    Thread.Sleep(8000);
                                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                                });
                            }
                            // If resend flag 11 is set, it is cleared and AS_LOAD_ERROE_RESOLVE is
                            // sent at once. Eight seconds later, Is_Handle_Busy is set and the
                            // main window is refreshed.
                            if (danteConn.getResendFlag(11))
                            {
                                danteConn.changeBool(11, false);
                                Task.Factory.StartNew(() =>
                                {
                                    Thread.Sleep(8000);
                                    Command.Is_Handle_Busy = true;
                                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                                });

                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_LOAD_ERROE_RESOLVE, 1);
                            }
                        }
                    }


                }
                catch (Exception e)
                {
                }
            }
            // Busy notices (command 202) are taken only while Command.Is_Handle_Busy is set. They
            // are ignored during import, full recall, route setting, connecting, loading or
            // factory-default operations.
            if (cmd == 202 && Command.Is_Handle_Busy)//busy返回
            {
                if (Command.Is_Import || Command.Is_Recall_All_Data || Command.Is_Route_Setting || Command.Is_Connecting || Command.Is_Loading || Command.Is_Set_Factory_Default_Data) return;
                appId = datas[5] * 256 + datas[6];
                devId = datas[7] + datas[8];
                // Byte 11 equal to 1 means busy; any other value is treated as not busy.
                Boolean isBusy = datas[11] == 1;

                Device cur = devManager.GetMainDev(devManager.curDevPos);

                // Only the current main device's busy state is tracked. The device id compared is
                // the sum of bytes 7 and 8.
                if (cur.AppId == appId && cur.HDevId == devId)
                {
                    cur.Is_Busy = isBusy;

                    // On busy, ack handling is locked and loadMsg is set to "Device Busy". A
                    // background task polls every millisecond for up to 60 seconds. If a not-busy
                    // notice clears loadMsg first, the task returns, since the not-busy branch has
                    // already unlocked. Otherwise the task unlocks and refreshes the main window
                    // when the time runs out.
                    if (isBusy)
                    {
                        danteConn.FreshAckLock(true);

                        chManager.loadMsg = "Device Busy";
                        CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO, 1);
                        Task.Factory.StartNew(() =>
                        {
                            var waitWatch = System.Diagnostics.Stopwatch.StartNew();
                            while (waitWatch.ElapsedMilliseconds < 60000)
                            {
                                Thread.Sleep(1);
                                if (chManager.loadMsg == "")
                                    return;
                            }
                            danteConn.FreshAckLock(false);

                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);

                        });
                    }
                    else
                    {
                        ConsoleUtil.Log("busy 结束");
                        chManager.loadMsg = "";

                        danteConn.FreshAckLock(false);

                        CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                    }
                }
            }
            if (cmd == 156)//ConfigId 设置返回
            {
                // devId here is the summed id from the header, printed in hex for the log.
                CommonUtil.printAryByte("接收到Config ID返回===" + Convert.ToString(devId, 16) + "===========", datas);
                dataConvert.convertConfigIDData(obj, ip, datas);
                //修复Route 错乱问题
                dataConvert.ResetConfigIdRouting();

                CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.FRESH_CONFIGID_RESULT);
                CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.FRESH_CONFIGID_RESULT);
                CommonUtil.sendMsgWithoutData(PageType.DANTE_ROUT_PAGE, 500, MsgWhat.FRESH_CONFIGID_RESULT);
                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_IMPORT_ERROR_RESOLVE);
            }
            // Command 160 is handled for any sender. Because of the else-if, every later handler
            // runs only for packets from the address captured in device_ip.
            if (cmd == 160)//GPI SET broad 返回
            {
                CommonUtil.printAryByte("接收到F_GPI_BROAD返回===", datas);
                dataConvert.convertGpiBroadData(datas);
                CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhat.FRESH_GPI_BOARD, devId);
            }
            else if (ip.Equals(device_ip))
            {
                if (cmd == 95 || cmd == 135)//load fatcory default setting返回
                {
                    // Marks the current device as reset to factory defaults. The flag set here
                    // makes the next A8 scene reply take the short path below.
                    devManager.curDevice.CurPresetName = "Default";
                    Command.Is_Set_Factory_Default_Data = true;
                    danteConn.changeBool(18, false);
                }
                if (cmd == 96 && appId == DeviceManager.A8_ID)//A8场景数据返回
                {
                    // While the factory-default flag is set, each A8 scene packet schedules a
                    // ten-second delayed reload and returns without recall processing. The flag is
                    // cleared only inside that delayed task, so every packet arriving in the
                    // meantime schedules another one.
                    if (Command.Is_Set_Factory_Default_Data)
                    {
                        CommonUtil.InvokeDelayTask(() =>
                        {
                            CommonUtil.sendMsgWithoutData(PageType.SYSTEM_PAGE, 500, MsgWhat.RELOAD_FACTROY_DEFAULT);
                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                            Command.Is_Set_Factory_Default_Data = false;
                        }, 10000);
                        return;
                    }
                    // Marks that a full recall is in progress, for the rest of the application to
                    // see.
                    Command.Is_Recall_All_Data = true;

                    // Starts at most one watchdog per recall: only when resend flag 0 is clear,
                    // this is not the last packet, no save-all or load-all is running, and flag 18
                    // is clear. Setting flag 0 stops later packets from starting another. The task
                    // polls every 10 ms for 2000 rounds, about 20 seconds; if flag 0 is still set,
                    // it asks the main window to reload via RELOAD_DTCMD. The completion path
                    // below clears flag 0, which ends the watchdog.
                    if (!danteConn.getResendFlag(0) && (pos != (seq_length - 1)) && !devManager.isSaveAll && !devManager.isLoadALL && !danteConn.getResendFlag(18))
                    {
                        if (chManager.loadMsg == "")
                        {
                            chManager.loadMsg = "Recalling data from device...";
                        }
                        CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO, 1);
                        danteConn.changeBool(0, true);
                        Task.Factory.StartNew(() =>
                        {
                            for (int i = 0; i < 2000; i++)
                            {
                                Thread.Sleep(10);
                                if (!danteConn.getResendFlag(0)) return;
                            }
                            if (danteConn.getResendFlag(0))
                            {
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.RELOAD_DTCMD);
                            }
                        });
                    }

                    // Completion of an A8 scene. Outside save-all and load-all, any missing packet
                    // flag stops processing. A resend is then requested only while curResend is
                    // below maxResend and flag 18 is clear.
                    if ((pos + 1) == seq_length)
                    {
                        if (!devManager.isSaveAll && !devManager.isLoadALL)
                        {
                            for (int i = 0; i < bufferRecall_Pack_Success.Length; i++)
                            {
                                if (!bufferRecall_Pack_Success[i])
                                {
                                    Console.WriteLine("Lost pack 丢包");
                                    if (danteConn.curResend < danteConn.maxResend && !danteConn.getResendFlag(18))
                                    {
                                        CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.RELOAD_DTCMD);
                                    }
                                    return;
                                }
                            }
                        }
                        // Converts the saved presets, then the reassembled scene for this device,
                        // and tells every recall page. The buffer key must match the one used in
                        // the reassembly step.
                        differKey = GetDifferKey(appId, ipNum, devId, 96);
                        CommonUtil.printAryByte("接收到完整recall返回===", datas);
                        dataConvert.convertAllSavePreset(devId);
                        dataConvert.convertCurrentSceneData(devId, dicBuffer[differKey]);
                        SendMsg2AllPageForRecall();//recall的消息发送到到指定界面处理
                        // During save-all or load-all, the save window is told at once, and again
                        // after five seconds to advance its progress.
                        if (devManager.isSaveAll || devManager.isLoadALL)
                        {
                            CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_RECALL);
                            CommonUtil.InvokeDelayTask(() =>
                            {
                                CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_IMPORT_PROGRESS_CURRPOS);
                            }, 5000);
                        }

                        // A negative curDevPos means no main device is selected, so no refresh is
                        // attempted.
                        if (devManager.curDevPos >= 0)
                        {
                            dataConvert.FreshDevice(devManager.GetMainDev(devManager.curDevPos));
                        }
                        // Each pending resend flag that this recall answers is cleared and its
                        // follow-up sent. Clearing flag 0 ends the watchdog, and 2.5 seconds later
                        // Command.Is_Loading is cleared.
                        if (danteConn.getResendFlag(0))
                        {
                            danteConn.changeBool(0, false);
                            CommonUtil.InvokeDelayTask(() =>
                            {
                                Command.Is_Loading = false;
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                            }, 2500);
                        }

                        // The flag index here is the value of RIO_VERSION, 20. Its follow-up
                        // messages go out after six seconds.
                        if (danteConn.getResendFlag(RIO_VERSION))
                        {
                            danteConn.changeBool(RIO_VERSION, false);


                            CommonUtil.InvokeDelayTask(() =>
                            {
                                ConsoleUtil.Log("进入InvokeDelayTask===============PC LOAD SUCCESS");
                                CommonUtil.sendMsgWithoutData(PageType.SAVELOADCOPY_PAGE, 500, MsgWhat.AS_IMPORT_STATUS, 1);
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_ERROR_CODE, RIO_VERSION);
                                CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhat.AS_ERROR_CODE, RIO_VERSION);
                            }, 6000);
                        }

                        if (danteConn.getResendFlag(4))
                        {
                            ConsoleUtil.Log("BaseConn.Dev_Load..........");
                            danteConn.changeBool(4, false);
                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_LOAD_ERROE_RESOLVE, 1);
                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_ERROR_CODE, 4);
                        }

                        if (danteConn.getResendFlag(7))
                        {
                            danteConn.changeBool(7, false);

                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_ERROR_CODE, 7);
                        }
                        // Flag 18 is cleared, and the ack lock is released 2.5 seconds later.
                        if (danteConn.getResendFlag(18))
                        {
                            danteConn.changeBool(18, false);
                            CommonUtil.InvokeDelayTask(() =>
                            {
                                danteConn.FreshAckLock(false);
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                            }, 2500);
                        }
                    }
                }
                // RVA and RVC1000 scene replies are not reassembled: the raw packet is converted
                // as received. During save-all, only devices returned by GetAllSavePresetDevice
                // are processed and marked IsRecall; the rest are skipped.
                if ((appId == DeviceManager.RVC1000_ID || appId == DeviceManager.RVA_200_ID) && cmd == 96)//rva/rvc01000 F_CURRENT_SCENE
                {
                    if (devManager.isSaveAll)
                    {
                        Device tmpDev = dataConvert.GetAllSavePresetDevice(appId, devId);
                        if (tmpDev != null)
                        {
                            tmpDev.IsRecall = true;
                            CommonUtil.printAryByte("接收到Sub F_CURRENT_SCEN 返回===", datas);
                            dataConvert.convertRcPageRecallData(obj, appId, devId, datas);
                            CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_RECALL);
                        }
                    }
                    else
                    {
                        CommonUtil.printAryByte("接收到Sub F_CURRENT_SCEN 返回===", datas);
                        dataConvert.convertRcPageRecallData(obj, appId, devId, datas);
                        CommonUtil.sendMsgWithoutData(PageType.RC_PAGE, 500, MsgWhat.AS_RECALL);
                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                        if (danteConn.getResendFlag(2))
                        {

                            danteConn.changeBool(2, false);
                            // The main-window refresh runs after FIX_SCENE milliseconds, through
                            // TaskExecute.
                            execute.DelayExecute(FIX_SCENE, () => CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO));

                        }
                    }
                }

                // RIO scene replies are also converted straight from the packet, without
                // reassembly.
                if (appId == DeviceManager.RIO_200_ID && cmd == 96)//M822IO F_CURRENT_SCENE
                {
                    dataConvert.convertRIOPageRecallData(obj, appId, devId, datas);
                    CommonUtil.sendMsgWithoutData(PageType.IO822_PAGE, 500, MsgWhat.AS_TCP_BUFFER_RECALL_SEND, devId);
                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);

                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                }

                // The RPM200 handlers run on the last packet of commands 150, 151 and 152 and read
                // the matching reassembled buffer. Each one completes one of three sections.
                if (appId == DeviceManager.RPM200_ID && cmd == 150)//F_RM800_BASIC
                {
                    if ((pos + 1) == seq_length)
                    {
                        differKey = GetDifferKey(appId, ipNum, devId, 150);
                        dataConvert.convertRMBasicData(obj, appId, devId, dicBuffer[differKey]);
                        CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, 500, MsgWhut.CR_F_RM800_BASIC, devId);
                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhut.CR_F_RM800_BASIC);
                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhut.CR_F_RM800_BASIC);
                        if (danteConn.getResendFlag(16))
                        {
                            danteConn.changeBool(16, false);
                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                        }

                    }
                }
                if (appId == DeviceManager.RPM200_ID && cmd == 151)//F_RM800_ZONE_1
                {
                    if ((pos + 1) == seq_length)
                    {
                        differKey = GetDifferKey(appId, ipNum, devId, 151);
                        CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_1 返回===", dicBuffer[differKey]);



                        dataConvert.convertRMZoneData(cmd, obj, appId, devId, dicBuffer[differKey]);
                        CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, 500, MsgWhut.CR_F_RM800_ZONE_1);

                    }
                }
                if (appId == DeviceManager.RPM200_ID && cmd == 152)//F_RM800_ZONE_2
                {
                    if ((pos + 1) == seq_length)
                    {
                        differKey = GetDifferKey(appId, ipNum, devId, 152);
                        CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_2 返回===", dicBuffer[differKey]);
                        // On the final zone section, save-all refreshes the save list; otherwise
                        // the main window gets AS_LOAD_ERROE_RESOLVE.
                        if (devManager.isSaveAll)
                        {
                            ConsoleUtil.Log("enter rm isSaveAll");
                            dataConvert.convertAllSavePreset(devId);
                            CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_RECALL);
                        }
                        else
                        {
                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_LOAD_ERROE_RESOLVE, 1);
                        }
                        // Resend flag 17 marks a load-all step for this device. The load device is
                        // flagged as loaded and reset in the save/load list, and the save window
                        // advances its progress.
                        if (danteConn.getResendFlag(17))
                        {
                            ConsoleUtil.Log("enter rm BaseConn.Rpm_Load");
                            if (devManager.loadDev != null)
                            {
                                devManager.loadDev.IsLoad = true;
                                devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                                ConsoleUtil.Log("devid Rpm loading=============" + devManager.loadDev.StrDevId);
                            }
                            danteConn.changeBool(17, false);
                            CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_RECALL);
                            CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_IMPORT_PROGRESS_CURRPOS);
                        }
                        else
                        {
                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_LOAD_ERROE_RESOLVE, 1);
                        }

                        dataConvert.convertRMZoneData(cmd, obj, appId, devId, dicBuffer[differKey]);
                        CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, 500, MsgWhut.CR_F_RM800_ZONE_2);

                        if (danteConn.getResendFlag(3))
                        {
                            ConsoleUtil.Log("enter rm recall");
                            danteConn.changeBool(3, false);
                            CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, 500, MsgWhut.AS_ERROR_CODE, MsgWhut.CR_F_RM800_ZONE_2);
                        }

                    }
                    // The device info pages are refreshed on every zone 2 packet, not only on the
                    // last one.
                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                }
                // RVC100D scene replies use the reassembled RCT_LENGTH buffer. Conversion runs
                // only on the last packet, where flags 1 and 19 are also cleared.
                if (appId == DeviceManager.RVC100D_ID && cmd == 96)//F_CURRENT_SCENE
                {
                    if ((pos + 1) == seq_length)
                    {
                        ConsoleUtil.Log("接收到rvc100D-----recall");
                        differKey = GetDifferKey(appId, ipNum, devId, 96);

                        dataConvert.convertRctPageRecallData(obj, appId, devId, dicBuffer[differKey]);

                        dataConvert.convertAllSavePreset(devId);

                        CommonUtil.sendMsgWithoutData(PageType.RCT_PAGE, 500, MsgWhut.CR_F_CURRENT_SCENE_RVC10, devId);
                        CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhut.CR_F_CURRENT_SCENE_RVC10);
                        if (danteConn.getResendFlag(1))
                        {
                            danteConn.changeBool(1, false);
                            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                        }
                        if (danteConn.getResendFlag(19))
                        {
                            danteConn.changeBool(19, false);
                            CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhut.AS_IMPORT_PROGRESS_CURRPOS);
                        }

                    }
                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                }

                // Matrix-series devices need an entry in DeviceManager for this address,
                // application id and summed device id; without one the packet is dropped.
                // FreshDevice runs before the command switch.
                if (CommonUtil.IsBelongMatrixSeries(appId))
                {
                    Device cur = devManager.GetMainDev(ip, appId, devId);
                    if (cur == null)
                    {
                        ConsoleUtil.Log("IsBelongMatrixSeries device===null");
                        return;
                    }
                    dataConvert.FreshDevice(cur);
                    switch (cmd)
                    {
                        // Each case converts the packet through ReceiveConverter and posts a
                        // refresh to the pages that show that data. Some conversions return a
                        // channel or group index, which is passed on as the message argument.
                        case 194://dante 状态返回
                            CommonUtil.printAryByte("接收到F_DAN_DEV_STATUS返回..........===", datas);
                            dataConvert.convertDanteDevStatus(appId, devId, ip, datas);
                            break;
                        case 82://ACK返回
                            // Sub-command from bytes 11-12, high byte first, read via GetSubCMD.
                            int resSubCmd = GetSubCMD(datas);
                            if (resSubCmd == 193)
                            {
                                if (danteConn.getResendFlag(32))
                                {
                                    CommonUtil.printAryByte("接收到F_SINGLE_DSP_PRESET返回..........===", datas);
                                    danteConn.changeBool(32, false);
                                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                                }
                            }
                            if (resSubCmd == 83 || resSubCmd == 84)
                            {
                                CommonUtil.printAryByte("接收到EQ Flat返回===", datas);
                                CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, 507);
                            }
                            //down管路不再更新meter值
                            if (!devManager.mainVerLock)
                            {
                                // meterCount counts acks since the last meter reply, which resets
                                // it to 0. On the third ack without a meter reply (the count goes
                                // 1, 2, 3, and 3 > 2), the meters are set to default values and
                                // the count restarts.
                                devManager.meterCount++;
                                if (devManager.meterCount > 2)
                                {
                                    devManager.meterCount = 0;
                                    ConsoleUtil.Log("进入刷新...meter数据为0");
                                    dataConvert.convertMeterDefault(appId, devId, ip);
                                    CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.CR_METER_DATA);
                                    CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_METER_DATA);
                                }

                                // Ack data and online state are then updated. The ack is forwarded
                                // to the device info page, the gain page and, if a sub device is
                                // selected, to its page.
                                dataConvert.convertAckData(datas);
                                dataConvert.IdentyOnlineStatus();
                                CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.FRESH_ACK);
                                CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhat.CR_ACK_DATA, devId);
                                if (devManager.curSubDevice != null)
                                    CommonUtil.sendMsgWithoutData(CommonUtil.GetSubMsgPageAckStatus(devManager.curSubDevice), 500, MsgWhat.FRESH_ACK);
                            }
                            break;
                        case 69:
                        case 70://EQ返回
                            CommonUtil.printAryByte("接收到EQ返回===", datas);
                            int resEq = dataConvert.convertEQData(datas);
                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_EQ_DATA, resEq);
                            break;
                        case 67://Gate返回
                            CommonUtil.printAryByte("接收到IN_GATE返回===", datas);
                            int resGate = dataConvert.convertGateData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_GATE_DATA, resGate);
                            break;
                        case 71:
                        case 72://Comp返回
                            CommonUtil.printAryByte("接收到COMP返回===", datas);
                            int resComp = dataConvert.convertCompData(datas);
                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_COMP_DATA, resComp);
                            break;
                        case 86://48返回
                            CommonUtil.printAryByte("接收到48v返回===", datas);
                            dataConvert.convert48VData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_48V_DATA);
                            break;
                        case 122://Inverse返回
                        case 126://Inverse返回
                            CommonUtil.printAryByte("接收到Invert返回===", datas);
                            dataConvert.convertInvertData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_INVERT_DATA);
                            break;
                        case 81://sensetive 返回
                            CommonUtil.printAryByte("接收到Sensitive返回===", datas);
                            dataConvert.convertSensitiveData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_SENSETIVE_DATA);
                            break;
                        case 73:
                        case 74://Delay返回
                            CommonUtil.printAryByte("接收到Delay返回===", datas);
                            dataConvert.convertDelayData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhut.CR_DELAY_DATA);
                            break;
                        case 101://static mute返回
                            CommonUtil.printAryByte("接收到Mute返回===", datas);
                            dataConvert.convertMuteData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.CR_STATICMUTE_DATA);
                            break;
                        case 120://static mute返回
                        case 124://static mute返回
                            CommonUtil.printAryByte("接收到GAIN返回===", datas);
                            dataConvert.convertGainData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.FRESH_STATIC_GAIN);
                            break;
                        case 76://Ducker PRiority
                            CommonUtil.printAryByte("接收到Ducker Priority返回===", datas);
                            int resPriority = dataConvert.convertDuckerPriorityData(datas);
                            CommonUtil.sendMsgWithoutData(PageType.DUCKER_PAGE, 500, MsgWhut.CR_DUCKER_PRIORITY, resPriority);
                            break;
                        case 75://Ducker返回
                            CommonUtil.printAryByte("接收到Ducker返回===", datas);
                            dataConvert.convertDuckerData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DUCKER_PAGE, 500, MsgWhut.CR_DUCKER_DATA);
                            break;
                        case 134://Automixer返回
                            CommonUtil.printAryByte("接收到AutoMixer返回===", datas);
                            dataConvert.convertAutoMixerData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.AUTOMIXER_PAGE, 500, MsgWhut.FRESH_AUTO_MIXER);

                            break;
                        case 87:
                            CommonUtil.printAryByte("接收到AutoMixerOther返回===", datas);
                            dataConvert.convertAutoMixerOtherData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.AUTOMIXER_PAGE, 500, MsgWhut.FRESH_AUTO_MIXER_OTHER);

                            break;
                        case 181://Link 数据返回
                            CommonUtil.printAryByte("接收到Link返回===", datas);
                            int linkRes = dataConvert.convertLinkData(datas);
                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.CR_LINK_DATA, linkRes);

                            break;
                        case 188://matrix clear返回
                            CommonUtil.printAryByte("接收到Matrix Clear返回===", datas);
                            dataConvert.convertClearMatrix(datas);

                            CommonUtil.sendMsgWithoutData(PageType.MATRIX_PAGE, 500, MsgWhut.FRESH_CLEAR_MATRIX);
                            break;
                        case 157://system gpi返回
                            CommonUtil.printAryByte("接收到System GPI返回===", datas);
                            dataConvert.convertGPIData(devId, datas);

                            if (danteConn.getResendFlag(24))
                            {
                                danteConn.changeBool(24, false);
                                //修复gpi没有及时刷新界面问题
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                            }
                            CommonUtil.sendMsgWithoutData(PageType.SYSTEM_PAGE, 500, MsgWhut.CR_SYS_GPI);
                            break;
                        case 172://emergency 返回
                            CommonUtil.printAryByte("接收到Emergency out返回===", datas);
                            dataConvert.convertEmergencyOutData(appId, devId, ip, datas);

                            if (danteConn.getResendFlag(23))
                            {
                                danteConn.changeBool(23, false);
                                CommonUtil.sendMsgWithoutData(PageType.EMERGENCY_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_LOAD_ERROE_RESOLVE, 1);
                            }
                            if (danteConn.getResendFlag(22))
                            {
                                danteConn.changeBool(22, false);
                                CommonUtil.sendMsgWithoutData(PageType.EMERGENCY_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_LOAD_ERROE_RESOLVE, 1);
                            }
                            CommonUtil.sendMsgWithoutData(PageType.EMERGENCY_WINDOW, 500, MsgWhut.RELOAD_EMERGENCY_RESULT, devManager.emgFlag);
                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.CR_EMERGENCY_OUT, devId);

                            break;
                        case 109://system Relay返回
                            CommonUtil.printAryByte("接收到System Relay返回===", datas);
                            dataConvert.convertSysRelayData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.SYSTEM_PAGE, 500, MsgWhut.CR_SYS_RELAY);
                            break;
                        case 90://channel name返回
                            // The channel index depends on the name slot. Slot 0 gives the channel
                            // byte minus one, and any other slot adds 12, so byte 3 in slot 1
                            // gives 14.
                            int namePos = datas[12];
                            int chPos = namePos == 0 ? datas[11] - 1 : datas[11] - 1 + 12;
                            dataConvert.convertChannelNameData(datas);
                            ConsoleUtil.Log("Chpos==========" + chPos);
                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhat.REFRESH_CHANNELNAME, chPos);
                            CommonUtil.sendMsgWithoutData(PageType.MATRIX_PAGE, 500, MsgWhat.REFRESH_CHANNELNAME, chPos);
                            CommonUtil.sendMsgWithoutData(PageType.RC_PAGE, 500, MsgWhat.REFRESH_CHANNELNAME, chPos);
                            CommonUtil.sendMsgWithoutData(PageType.DUCKER_PAGE, 500, MsgWhat.REFRESH_CHANNELNAME, chPos);
                            break;
                        case 88://DEVICE name返回
                            CommonUtil.printAryByte("接收到Change_Device_Name返回===", datas);
                            dataConvert.convertDevNameData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.SYSTEM_PAGE, 500, MsgWhut.CR_MAIN_DEV_CHANGE_NAME);
                            CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhut.CR_MAIN_DEV_CHANGE_NAME);
                            CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhut.CR_MAIN_DEV_CHANGE_NAME);
                            CommonUtil.sendMsgWithoutData(PageType.DANTE_ROUT_PAGE, 500, MsgWhut.CR_MAIN_DEV_CHANGE_NAME);
                            break;
                        case 78://matrix返回
                            CommonUtil.printAryByte("接收到Matrix返回===", datas);
                            dataConvert.convertMatrixData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.MATRIX_PAGE, 500, MsgWhut.F_LANG_FROM_PC_MATRIX_DEMUX_STATIC);
                            CommonUtil.sendMsgWithoutData(PageType.FBC_PAGE, 500, MsgWhut.F_LANG_FROM_PC_MATRIX_DEMUX_STATIC);
                            break;
                        case 110://fbc setting返回
                            CommonUtil.printAryByte("接收到F_FBC_SET返回===", datas);
                            dataConvert.convertFbcSetData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.FBC_PAGE, 500, MsgWhat.F_FBC_SET);
                            break;
                        case 112://fbc dynamic返回
                            CommonUtil.printAryByte("接收到F_FBC_DYN返回===", datas);
                            dataConvert.convertFbcDynData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.FBC_PAGE, 500, MsgWhat.F_FBC_DYN);
                            break;
                        case 148://dante 通道名称返回
                            CommonUtil.printAryByte("接收到F_GET_DANTE_CHNAME返回===", datas);
                            dataConvert.converDanteChannelNameData(datas);

                            break;
                        case 166://power默认setting返回
                            CommonUtil.printAryByte("接收到F_DEF_SET_POWER返回===", datas);
                            int res = dataConvert.convertDefPowerPreset(datas);
                            CommonUtil.sendMsgWithoutData(PageType.SAVELOADCOPY_PAGE, 500, MsgWhat.F_DEF_SET_POWER, res);
                            break;
                        // A meter reply resets meterCount, so acks fall back to default meters
                        // only after meter replies stop coming.
                        case 99://meter返回
                            devManager.meterCount = 0;
                            dataConvert.convertMeterData(datas);
                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhat.CR_METER_DATA);
                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhat.CR_METER_DATA);
                            break;
                        case 141://切换后返回Rout数据
                            CommonUtil.printAryByte("接收到Change Rout Data返回===", datas);
                            dataConvert.convertDanteRoutSingleData(appId, devId, ip, datas);
                            CommonUtil.sendMsgWithoutData(PageType.DANTE_ROUT_PAGE, 500, MsgWhut.CR_DANTE_ROUT_DATA);
                            break;
                        case 111://fbc status返回
                            CommonUtil.printAryByte("接收到FBC STATUS返回===", datas);
                            dataConvert.convertFbcStatsData(datas);
                            CommonUtil.sendMsgWithoutData(PageType.FBC_PAGE, 500, MsgWhut.CR_FBC_STATUS_DATA);
                            break;
                        case 168://volOrPriority返回
                            CommonUtil.printAryByte("接收到F_VOL_PRIORITY返回===", datas);
                            dataConvert.convertVolumePriority(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhat.CR_VOLORPRIORITY_DATA);
                            break;
                        case 169://switchMeter返回
                            dataConvert.convertSwitchMeter(appId, devId, ip, datas);
                            break;
                        case 184://DCA数据返回
                            CommonUtil.printAryByte("接收到Dca Setting返回===", datas);
                            // Resend flag 27 is cleared, and a background task refreshes the main
                            // window five seconds later.
                            if (danteConn.getResendFlag(27))
                            {
                                danteConn.changeBool(27, false);
                                Task.Factory.StartNew(() =>
                                {
                                    Thread.Sleep(5000);
                                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                                });
                            }
                            int dcaRes = dataConvert.convertDcaSetting(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DCAGROUP_PAGE, 500, MsgWhut.CR_DCA_SETTING, dcaRes);
                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.CR_DCA_SETTING, dcaRes);
                            break;
                        case 185://DCA GAIN数据返回
                            CommonUtil.printAryByte("接收到DCA_GAIN返回===", datas);
                            dcaRes = dataConvert.convertDcaGain(datas);

                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.CR_DCA_GAIN, dcaRes);
                            CommonUtil.sendMsgWithoutData(PageType.DCAGROUP_PAGE, 500, MsgWhut.CR_DCA_GAIN, dcaRes);
                            break;
                        case 186://DCA MUTE数据返回
                            CommonUtil.printAryByte("接收到DCA_MUTE返回===", datas);
                            dcaRes = dataConvert.convertDcaMute(datas);

                            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhut.CR_DCA_MUTE, dcaRes);
                            CommonUtil.sendMsgWithoutData(PageType.DCAGROUP_PAGE, 500, MsgWhut.CR_DCA_MUTE, dcaRes);
                            break;

                        case 137://lock 返回
                            CommonUtil.printAryByte("接收到Lock返回===", datas);
                            dataConvert.convertLockData(datas);

                            CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhut.CR_LOCK_DATA);
                            //修复lock没有及时刷新界面问题
                            if (danteConn.getResendFlag(8))
                            {
                                danteConn.changeBool(8, false);
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                            }
                            if (danteConn.getResendFlag(9))
                            {
                                danteConn.changeBool(9, false);
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                            }
                            if (danteConn.getResendFlag(12))
                            {
                                // lock 修复
                                danteConn.changeBool(12, false);
                                CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_ERROR_CODE, 12);
                            }

                            break;
                        case 97:
                            // Preset names are converted from the reassembled buffer on the last
                            // packet only, which also sets Is_Handle_Busy. The preset-name result
                            // is posted for every packet.
                            if ((pos + 1) == seq_length)
                            {
                                Command.Is_Handle_Busy = true;
                                differKey = GetDifferKey(appId, ipNum, devId, 97);
                                CommonUtil.printAryByte("接收到Device_Save_Preset_Name返回===", dicBuffer[differKey]);
                                dataConvert.convertDevPresetNameData(obj, appId, devId, dicBuffer[differKey]);

                                if (danteConn.getResendFlag(5))
                                {
                                    danteConn.changeBool(5, false);
                                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_ERROR_CODE, 5);
                                }
                                if (danteConn.getResendFlag(6))
                                {
                                    danteConn.changeBool(6, false);
                                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_ERROR_CODE, 6);
                                }
                            }
                            CommonUtil.sendMsgWithoutData(PageType.SAVELOADCOPY_PAGE, 500, MsgWhut.CR_F_GET_PRESET_NAME_RESULT);
                            break;
                        case 102:
                            // Export data is converted once the last packet has filled the command
                            // 102 buffer.
                            if ((pos + 1) == seq_length)
                            {
                                differKey = GetDifferKey(appId, ipNum, devId, 102);
                                int saveType = datas[11];
                                CommonUtil.printAryByte("接收到F_EXP_TO_PC返回===", dicBuffer[differKey]);
                                dataConvert.convertExport2PcData(dicBuffer[differKey]);
                                CommonUtil.sendMsgWithoutData(PageType.SAVELOADCOPY_PAGE, 500, MsgWhut.CR_EXP_TO_PC_RESULT);
                            }
                            break;
                        case 106:
                            CommonUtil.printAryByte("接收到F_IMP_TO_DEV_REC返回===", datas);
                            if (cur.impPos == datas[11])//防止接收到重复的回复
                            {
                                return;
                            }
                            dataConvert.convertImport2DevData(datas);
                            CommonUtil.sendMsgWithoutData(PageType.SAVELOADCOPY_PAGE, 500, MsgWhut.CR_IMP_TO_DEV_RESULT);
                            break;
                        case 164://分包数据接收
                            // Segment-error replies are ignored while the ten-second pause set
                            // below is active. Byte 11 gives the error type and byte 15 the
                            // command concerned.
                            if (Is_Not_Recice_Data) return;

                            int errorType = datas[11];
                            if (errorType == 0x10)
                            {
                                // For type 0x10, the send position restarts at byte 17 plus an
                                // offset per command: 150 adds 0, 151 adds 3 and 152 adds 6, so a
                                // reported position 1 for 152 restarts at 7. Commands 93 and 155
                                // use byte 17 directly, and 155 restarts after 1000 ms.
                                if (datas[15] == 151)
                                {
                                    danteConn.curSendPos = 3;
                                    danteConn.curSendPos += datas[17];
                                    danteConn.ReStartCMD(500);
                                    ConsoleUtil.Log("send pos = " + danteConn.curSendPos);
                                }
                                else if (datas[15] == 152)
                                {
                                    danteConn.curSendPos = 6;
                                    danteConn.curSendPos += datas[17];
                                    danteConn.ReStartCMD(500);
                                }
                                else if (datas[15] == 150)
                                {
                                    danteConn.curSendPos = 0 + datas[17];
                                    danteConn.ReStartCMD(500);

                                }
                                else if (datas[15] == 93)
                                {
                                    danteConn.curSendPos = datas[17];
                                    ConsoleUtil.Log("接收到F_PC_Load_Preset-------current send pos =" + datas[17]);
                                    danteConn.ReStartCMD(500);

                                }
                                else if (datas[15] == 155)
                                {
                                    danteConn.curSendPos = datas[17];
                                    ConsoleUtil.Log("接收到current send pos =" + datas[17]);
                                    danteConn.ReStartCMD(1000);
                                }
                                else if (datas[15] == 105)
                                {
                                    // For command 105, the resend counter is reset and the step at
                                    // the new position is sent through notifyExCmd instead of a
                                    // restart.
                                    if (danteConn.getResendFlag(31))
                                    {
                                        danteConn.changeBool(31, false);
                                    }
                                    danteConn.curSendPos = datas[17];
                                    devManager.resendTotal = 0;
                                    ConsoleUtil.Log("接收到current send pos =" + datas[17]);
                                    danteConn.notifyExCmd(danteConn.curSendPos);
                                }
                            }
                            else if (errorType == 0x40)
                            {
                                // Type 0x40 uses the same positions and offsets but restarts
                                // through ReStartLongCMD.
                                if (datas[15] == 105)
                                {
                                    danteConn.curSendPos = datas[17];
                                    devManager.resendTotal = 0;
                                    ConsoleUtil.Log("errorType == 0x40 ===接收到current send pos =" + datas[17]);
                                    danteConn.ReStartLongCMD(500);
                                }
                                if (datas[15] == 151 || datas[15] == 152 || datas[15] == 150)
                                {
                                    int offset = 0;
                                    if (datas[15] == 150)
                                        offset = 0;
                                    if (datas[15] == 151)
                                        offset = 3;
                                    if (datas[15] == 152)
                                        offset = 6;

                                    danteConn.curSendPos = datas[17] + offset;
                                    danteConn.ReStartLongCMD(500);
                                }
                            }
                            else if (errorType == 0xE8 || errorType == 0x01)
                            {
                                // For these error types, the command is read from byte 14, not
                                // byte 15. Command 105 clears the queue and reports an import
                                // error.
                                if (Is_Not_Recice_Data) return;
                                if (datas[14] == 105)
                                {
                                    ConsoleUtil.Log("接受到错误E8反馈.." + datas[17]);
                                    danteConn.ClearAll();
                                    CommonUtil.sendMsgWithoutData(PageType.SAVELOADCOPY_PAGE, 500, MsgWhut.CR_IMP_ERROR_RESULT);
                                }
                                if (datas[14] == 151 || datas[14] == 152 || datas[14] == 150)
                                {
                                    // For 150, 151 and 152, a background task clears the queue,
                                    // blocks further segment replies for ten seconds, clears the
                                    // queue again and reports busy to the RM page. The block takes
                                    // effect only once the task starts running.
                                    Task.Factory.StartNew(() =>
                                    {
                                        Is_Not_Recice_Data = true;
                                        danteConn.ClearAll();
                                        Thread.Sleep(10000);
                                        Is_Not_Recice_Data = false;
                                        danteConn.ClearAll();
                                        CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, 500, MsgWhut.CR_BUSY);
                                    });

                                }


                            }
                            break;
                        case 165://F_Cut_Success
                            // Cut-success replies: byte 11 is the command and byte 12 a step. For
                            // the RPM sections, step 2 of 150 starts 151 at send position 3, step
                            // 2 of 151 starts 152 at position 6, and step 2 of 152 clears the
                            // queue. If flag 16 is set, the chain ends after the first section.
                            if (datas[11] == 105 && datas[12] == 9)
                            {
                                // Import completion (105, step 9) clears the device's Ack and the
                                // resend counter, then empties the queue.
                                cur.Ack = 0;
                                ConsoleUtil.Log("receive Fcut_Success==F_IMP_TO_DEV===========device.impPos======" + cur.impPos);
                                devManager.resendTotal = 0;
                                danteConn.ClearAll();
                            }
                            else if (datas[11] == 93)
                            {
                                if (datas[12] == 8)
                                {
                                    danteConn.ClearAll();
                                }
                            }
                            else if (datas[11] == 155 && datas[12] == 1)
                            {
                                // Command 155, step 1, clears the queue and reports code 155 to
                                // the RCT page.
                                danteConn.ClearAll();
                                CommonUtil.sendMsgWithoutData(PageType.RCT_PAGE, 500, MsgWhut.AS_ERROR_CODE, 155);
                            }
                            else if (datas[11] == 150 && datas[12] == 2)
                            {
                                if (danteConn.getResendFlag(16))
                                {
                                    danteConn.ClearAll();
                                    ConsoleUtil.Log("Baseconn lock===true");
                                }
                                else
                                {
                                    // Moves on to section 151 at send position 3 after a 4000 ms
                                    // restart, passing along whether load-all is running.
                                    danteConn.curSendPos = 3;
                                    danteConn.ResetCmdType(151);
                                    danteConn.ReStartCMD(4000, devManager.isLoadALL);
                                }
                            }
                            else if (datas[11] == 151 && datas[12] == 2)
                            {
                                //rc_scene_1 包含2个小包
                                danteConn.curSendPos = 6;
                                danteConn.ResetCmdType(152);
                                danteConn.ReStartCMD(4000, devManager.isLoadALL);
                            }
                            else if (datas[11] == 152 && datas[12] == 2)
                            {
                                ConsoleUtil.Log("接受到F_CUT_SUC...F_RM800_ZONE_2");
                                danteConn.ClearAll();
                                CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, 500, MsgWhut.AS_ERROR_CODE, MsgWhut.F_RM800_ZONE_2);//修复loadpreset index 第二场景预设变更问题
                            }
                            break;
                    }

                }
                else
                {
                    // For non-matrix devices, only commands 82, 3, 89, 178, 185, 186 and 192 are
                    // handled, each for specific application ids.
                    switch (cmd)
                    {
                        case 82:
                            // Here the sub-command is byte 12 alone, unlike GetSubCMD in the
                            // matrix branch.
                            int devSubCmd = datas[12];
                            if (appId == DeviceManager.RIO_200_ID)
                            {
                                CommonUtil.printAryByte("接收到m822IO-ACK返回===", datas);
                            }
                            if (appId == DeviceManager.RVC1000_ID)
                            {
                                CommonUtil.printAryByte("接收到m800RC-ACK返回===", datas);
                                if (devSubCmd == 93)//load F_PC_LOAD_PRESET_1 工作在线状态存预设 返回
                                {
                                    // Resend flag 14 ends a single preset load: the queue is
                                    // cleared and the RC page is told. Flag 13 marks a load-all
                                    // step and is handled as in the RPM zone path.
                                    if (danteConn.getResendFlag(14))
                                    {
                                        danteConn.changeBool(14, false);
                                        danteConn.ClearAll();
                                        ConsoleUtil.Log("end the success ClearAll");
                                        CommonUtil.sendMsgWithoutData(PageType.RC_PAGE, 500, MsgWhat.AS_ERROR_CODE, 14);
                                    }
                                    if (danteConn.getResendFlag(13))
                                    {
                                        if (devManager.loadDev != null)
                                        {
                                            devManager.loadDev.IsLoad = true;
                                            devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                                        }
                                        danteConn.changeBool(13, false);
                                        CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_RECALL);
                                        CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_IMPORT_PROGRESS_CURRPOS);
                                    }

                                    if (devManager.isLoadALL)
                                    {
                                        ConsoleUtil.Log("接收到m800RC Load All Load success 返回");
                                        FreshAllLoadDevName(appId, devId);
                                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhut.CR_LOAD_ALL_DEV_INFO);
                                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhut.CR_LOAD_ALL_DEV_INFO);

                                    }


                                }


                            }
                            // RVA_200 acks take the same steps as the RVC1000 acks above.
                            if (appId == DeviceManager.RVA_200_ID)
                            {
                                CommonUtil.printAryByte("接收到m802RC-ACK返回===", datas);
                                if (devSubCmd == 93)//load F_PC_LOAD_PRESET_1 工作在线状态存预设 返回
                                {
                                    if (danteConn.getResendFlag(14))
                                    {
                                        danteConn.changeBool(14, false);
                                        danteConn.ClearAll();
                                        ConsoleUtil.Log("end the success ClearAll");
                                        CommonUtil.sendMsgWithoutData(PageType.RC_PAGE, 500, MsgWhat.AS_ERROR_CODE, 14);
                                    }
                                    if (danteConn.getResendFlag(13))
                                    {
                                        if (devManager.loadDev != null)
                                        {
                                            devManager.loadDev.IsLoad = true;
                                            devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                                        }
                                        danteConn.changeBool(13, false);
                                        CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_RECALL);
                                        CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_IMPORT_PROGRESS_CURRPOS);
                                    }
                                    if (devManager.isLoadALL)
                                    {
                                        ConsoleUtil.Log("接收到m802RC Load All Load success 返回");
                                        FreshAllLoadDevName(appId, devId);
                                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhut.CR_LOAD_ALL_DEV_INFO);
                                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhut.CR_LOAD_ALL_DEV_INFO);
                                    }

                                }

                            }
                            if (appId == DeviceManager.RVC100D_ID)
                            {
                                // RVC100D acks are acted on only for sub-command 155. Flag 10 is
                                // simply cleared, while flag 15 marks a load-all step.
                                if (devSubCmd == 155)
                                {
                                    CommonUtil.printAryByte("接收到RVC100D_ID-ACK返回===", datas);
                                    if (danteConn.getResendFlag(10))
                                    {
                                        danteConn.changeBool(10, false);
                                    }
                                    if (danteConn.getResendFlag(15))
                                    {
                                        if (devManager.loadDev != null)
                                        {
                                            devManager.loadDev.IsLoad = true;
                                            devManager.ResetAllSaveLoadDevice(devManager.loadDev);
                                            ConsoleUtil.Log("devid RCT loading=============" + devManager.loadDev.StrDevId);

                                        }

                                        danteConn.changeBool(15, false);
                                        CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_RECALL);
                                        CommonUtil.sendMsgWithoutData(PageType.ALL_SAVE_WINDOW, 500, MsgWhat.AS_IMPORT_PROGRESS_CURRPOS);

                                    }
                                    if (devManager.isLoadALL)
                                    {
                                        ConsoleUtil.Log("接收到接收到RVC100D_ID Load All Load success 返回");
                                        FreshAllLoadDevName(appId, devId);
                                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhut.CR_LOAD_ALL_DEV_INFO);
                                        CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhut.CR_LOAD_ALL_DEV_INFO);

                                    }


                                }
                            }
                            else
                                if (appId == DeviceManager.RPM200_ID)
                            {
                                CommonUtil.printAryByte("接收到RPM200_ID-ACK返回===", datas);
                            }
                            // Every non-matrix ack is counted, whatever its application id.
                            dataConvert.convertRecAckCountData(ip, appId, devId);
                            break;
                        case 3:
                            // Sub-device info replies are taken only when the selected sub device
                            // has the same application id. Only RIO devices have their names
                            // converted.
                            if (devManager.curSubDevice != null)
                            {
                                if (devManager.curSubDevice.AppId == appId)//如果当前子设备有数据回复，则进行当前子设备命令序符管理取消
                                {
                                    CommonUtil.printAryByte("接收到Sub All info 返回===", datas);
                                    if (appId == DeviceManager.RIO_200_ID)
                                    {
                                        dataConvert.convertSubDevNameData(obj, appId, devId, datas);
                                    }
                                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.CR_DEVICE_INFO);

                                }
                            }
                            break;
                        case 89:
                            if (devManager.curSubDevice != null)
                            {
                                if (devManager.curSubDevice.AppId == appId)//如果当前子设备有数据回复，则进行当前子设备命令序符管理取消
                                {
                                    CommonUtil.printAryByte("接收到F_RD_CHANGE_NAME 返回===", datas);
                                    if (appId == DeviceManager.RIO_200_ID)
                                    {
                                        dataConvert.convertRdDevNameData(obj, appId, devId, datas);
                                    }
                                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.CR_DEVICE_INFO);
                                    CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.CR_DEVICE_INFO);

                                }
                            }
                            break;
                        case 178://read子设备lock 信息返回  
                            CommonUtil.printAryByte("接收到F_SUB_LOCK返回===", datas);
                            // Sub-lock replies need a known device. Each device family clears its
                            // own resend flag (25, 16 or 26) and posts the lock result to its
                            // page.
                            Device tmpDev = devManager.GetDevFromAppID(appId, devId);
                            if (tmpDev == null)
                                return;

                            if (appId == DeviceManager.RVA_200_ID || appId == DeviceManager.RVC1000_ID)
                            {
                                danteConn.changeBool(25, false);
                                int result = dataConvert.convertSubLock(datas, appId, devId);
                                CommonUtil.sendMsgWithoutData(PageType.RC_PAGE, MsgWhat.AS_PAGE_LOCK, devId, result);
                            }
                            else if (appId == DeviceManager.RPM200_ID)
                            {
                                danteConn.changeBool(16, false);
                                int result = dataConvert.convertSubLock(datas, appId, devId);
                                CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, MsgWhat.AS_PAGE_LOCK, devId, result);
                            }
                            else if (appId == DeviceManager.RVC100D_ID)
                            {
                                danteConn.changeBool(26, false);
                                int result = dataConvert.convertSubLock(datas, appId, devId);
                                CommonUtil.sendMsgWithoutData(PageType.RCT_PAGE, MsgWhat.AS_PAGE_LOCK, devId, result);
                            }
                            break;
                        case 185://DCA GAIN数据返回
                            if (appId == DeviceManager.RVC100D_ID)
                            {
                                CommonUtil.printAryByte("接收到DCA_GAIN返回===", datas);
                                int dcaRes = dataConvert.convertDcaGain(datas);
                                CommonUtil.sendMsgWithoutData(PageType.DCAGROUP_PAGE, 500, MsgWhut.CR_DCA_GAIN, dcaRes);
                            }
                            break;
                        case 186://DCA MUTE数据返回
                            if (appId == DeviceManager.RVC100D_ID)
                            {
                                CommonUtil.printAryByte("接收到DCA_MUTE返回===", datas);
                                int dcaRes = dataConvert.convertDcaMute(datas);
                                CommonUtil.sendMsgWithoutData(PageType.DCAGROUP_PAGE, 500, MsgWhut.CR_DCA_MUTE, dcaRes);
                            }
                            break;
                        case 192:
                            // Only RPM200 is handled for command 192; resend flag 30 is cleared
                            // along with a main-window refresh.
                            if (appId == DeviceManager.RPM200_ID)
                            {
                                dataConvert.convertRpmNewPass(datas, devId);
                                CommonUtil.printAryByte("接收到Danate F_RPM_NEW_PASS返回===", datas);
                                if (danteConn.getResendFlag(30))
                                {
                                    danteConn.changeBool(30, false);
                                    CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_REFRESH_INFO);
                                }
                                CommonUtil.sendMsgWithoutData(PageType.M8000_RM_PAGE, 500, MsgWhut.CR_DEVICE_INFO);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the name of the first device in loadListDev with the same application id and
        /// DeviceId onto the matching device from GetLoadAllDevFromMap. If either lookup finds
        /// nothing, nothing changes.
        /// </summary>
        public void FreshAllLoadDevName(int appID, int devID)
        {
            Device dev = null;
            Device tar = null;
            for (int i = 0; i < devManager.loadListDev.Count; i++)
            {
                Device tmp = devManager.loadListDev[i];
                if (appID == tmp.AppId && devID == tmp.DeviceId)
                {
                    dev = tmp;
                    break;
                }
            }
            tar = devManager.GetLoadAllDevFromMap(appID, devID);
            ConsoleUtil.Log("loaddev Name ===" + dev?.DeviceName + "==Target Name======" + tar?.DeviceName);
            if (tar != null && dev != null)
                tar.DeviceName = dev.DeviceName;
        }

        /// <summary>
        /// 转换设备Ip的最后一位 由192.168.44.2 转换为2
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public int GetIpConvertLastNum(string ipAddress)
        {
            // Returns -1 for any text that does not split into exactly four parts, such as an IPv6
            // address. A non-numeric last part makes Convert.ToInt32 throw.
            int logo = -1;
            string[] ipdzs = ipAddress.Split('.');
            if (ipdzs.Length == 4)
            {
                var resLastNum = ipdzs[3];
                logo = Convert.ToInt32(resLastNum);
            }
            return logo;
        }
        /// <summary>
        /// 区分A8-96、M800RM-150，& M800-151 & M800-152 & RVC100_96, A800EM-96 & A800_6 & IO_SETTING_96 &F_RM800_BASIC_150&F_RM800_ZONE_1_151& F_RM800_ZONE_2_152
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="ipNum"></param>
        /// <param name="devId"></param>
        /// <param name="cmdType"></param>
        /// <returns></returns>
        public int GetDifferKey(int appId, int ipNum, int devId, int cmdType)
        {
            int differKey = ((ipNum + 1) * 512 + devId) * 16;
            if (appId == DeviceManager.A8_ID && cmdType == 96)
                return differKey + 3;
            else if (appId == DeviceManager.RVC100D_ID && cmdType == 96)
                return differKey + 4;
            else if (appId == DeviceManager.A8_ID && cmdType == 6)
                return differKey + 5;
            else if (appId == DeviceManager.RPM200_ID && cmdType == 150)
                return differKey + 6;
            else if (appId == DeviceManager.RPM200_ID && cmdType == 151)
                return differKey + 7;
            else if (appId == DeviceManager.RPM200_ID && cmdType == 152)
                return differKey + 8;
            else if (appId == DeviceManager.A8_ID && cmdType == 102)
                return differKey + 9;
            else if (appId == DeviceManager.A8_ID && cmdType == 97)
                return differKey + 10;
            else
            {
                // Pairs not listed above all share key 0. Neither the reassembly step nor the
                // completion handlers ask for such a pair.
                return 0;
            }
        }

        /// <summary>
        /// Reads bytes 11 and 12 high byte first, e.g. 0x00 0xC1 gives 193.
        /// </summary>
        public int GetSubCMD(byte[] datas)
        {
            int subCmd = datas[11] * 256 + datas[12];
            return subCmd;
        }

        /// <summary>
        /// Copies length payload bytes from offset 25 of the packet to offset pos * 470 in buf. It
        /// refuses a negative length, a packet shorter than 25 + length, or a slice that would run
        /// past the end of the buffer. For example, pos 1 with 470 bytes into the 697-byte route
        /// buffer fails, while 227 bytes succeed.
        /// </summary>
        private static bool CopyPacketPart(byte[] datas, byte[] buf, int pos, int length)
        {
            int offset = pos * 470;
            if (length < 0 || datas.Length - 25 < length || offset > buf.Length - length)
                return false;
            Array.Copy(datas, 25, buf, offset, length);
            return true;
        }

        /// <summary>
        /// Posts AS_RECALL to the ten pages that show recalled scene data.
        /// </summary>
        public void SendMsg2AllPageForRecall()
        {
            CommonUtil.sendMsgWithoutData(PageType.MAIN_WINDOW, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.DEVICE_CONFIG_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.DEVICE_INFO_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.DSP_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.MATRIX_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.GAIN_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.DUCKER_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.SYSTEM_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.AUTOMIXER_PAGE, 500, MsgWhat.AS_RECALL);
            CommonUtil.sendMsgWithoutData(PageType.FBC_PAGE, 500, MsgWhat.AS_RECALL);
        }

        /// <summary>
        /// Any application id not listed here gets the A8 image.
        /// </summary>
        public BitmapImage GetDeviceImg(int appId)
        {
            if (appId == DeviceManager.A8_ID)
                return CommonUtil.getImageFromStream(DeviceManager.A8_IMG);
            else if (appId == DeviceManager.RVA_200_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RVA_200_IMG);
            else if (appId == DeviceManager.RPM200_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RPM_200_IMG);
            else if (appId == DeviceManager.RVC1000_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RVC1000_IMG);
            else if (appId == DeviceManager.RIO_200_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RIO200_IMG);
            else if (appId == DeviceManager.RVC100D_ID)
                return CommonUtil.getImageFromStream(DeviceManager.RVC100D_IMG);
            else
                return CommonUtil.getImageFromStream(DeviceManager.A8_IMG);
        }

    }
}
