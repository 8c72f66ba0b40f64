/*
 * Holds shared constants and static helpers: string page identifiers, integer command codes passed
 * between windows, and small utilities for threading, text encoding, searching sorted tables,
 * clamping, bit extraction and MAC lookup. The command codes travel through sendMsgWithoutData,
 * which looks up a window by a class string and hands it a message number plus two integers
 * through MessageHelper. Connect uses it with MAIN_TRANS as the message number and codes such as
 * CONN_BREAK in the high field. Apart from the lazily created singleton, the helpers keep no
 * state.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommLibrary;
using LanleVio.Config;
using LanleVio.bean;

namespace LanleVio.Util
{
    public class CommonUtil
    {
        /// <summary>
        /// 這個禁止修改
        /// </summary>
        private static CommonUtil comUtil;
        /// <summary>
        /// 每個模組的標識符
        /// </summary>
        public const string DSP_PAGE = "DspPage";
        public const string GAIN_PAGE = "GainPage";
        public const string DUCK_PAGE = "DuckerPage";
        public const string ATO_MIXER_PAGE = "AutoMixerPage";
        public const string SYSTEM_PAGE = "SystemPage";
        public const string MATRIX_PAGE = "MatrixPage";
        /// <summary>
        /// Same text as the "MainWindow" class string that Connect passes to sendMsgWithoutData, so
        /// it names the window that receives connection and resend notices.
        /// </summary>
        public const string MAIN_WINDOW = "MainWindow";
        public const string CONFIG_ID_WINDOW = "ConfigIDWindow";
        public const string DEV_CONFIG_PAGE = "DeviceConfigPage";
        public const string DEV_INFO_PAGE = "DeviceInfoPage";
        public const string FBC_PAGE = "FbcPage";
        public const string DCA_PAGE = "DcaGroupPage";
        public const string SAVE_LOAD_PRESET_PAGE = "SaveLoadCopyPage";
        /// <summary>
        /// This identifier and the RC, RCT and RM ones below are what GetSubMsgPageAckStatus
        /// returns for a device's AppId, with DSP_PAGE as the fallback.
        /// </summary>
        public const string IO822_PAGE = "IO822Page";
        public const string RC_PAGE = "RcPage";
        public const string RCT_PAGE = "RctPage";
        public const string RM_PAGE = "M800RMPage";
        public const string DANTE_ROUT_PAGE = "DanteRoutPage";
        public const string ALL_SAVE_PAGE = "AllSaveWindow";
        public const string EMG_OUT_PAGE = "EmergencyWindow";
        /// <summary>
        /// 主界面的命令
        /// </summary>
        public const int MAIN_TRANS = 500;
        /// <summary>
        /// MAIN_TRANS above is the message number Connect passes to sendMsgWithoutData. The event
        /// itself, such as CONN_BREAK, COMM_ONLINE_STATUS or COMM_RESEND_ERROR, travels in the hCMD
        /// argument.
        /// </summary>
        public const int GAIN_PAGE_TRANS = 501;
        public const int SL_COPY_TRANS = 502;
        /// <summary>
        /// 模组之间相互的通信
        /// </summary>
        public const int COMM_EQ = 503;
        public const int COMM_COMP = 504;
        public const int COMM_DELAY = 505;
        public const int COMM_INVERT = 506;
        public const int COMM_EQ_FLAT = 507;
        public const int COMM_GAIN = 508;
        public const int COMM_COPY = 509;
        public const int COMM_SUB = 510;
        public const int COMM_ONLINE_FRESH = 511;
        /// <summary>
        /// 父页面的命令传入
        /// </summary>
        public const int COMM_SCAN_DEV = 580;
        public const int COMM_CHANGE_NAME = 581;
        public const int COMM_REC_CMD = 582;
        public const int COMM_SWITCH_MODE = 583;
        public const int COMM_PRESET_CHANGE = 584;
        public const int COMM_RESET_DEF = 585;
        public const int COMM_CHANGE_PAGE = 586;
        public const int COMM_SORT_DEV = 587;
        public const int COMM_DEMO_RESET = 588;
        public const int COMM_DANTE_CLOSE = 589;
        public const int COMM_CUT_SUC = 590;
        public const int COMM_CUT_ERROR = 591;
        /// <summary>
        /// Connect.CheckResend posts this with the command type as the low field when its retries
        /// are used up and the command's flag is still set.
        /// </summary>
        public const int COMM_RESEND_ERROR = 592;
        public const int COMM_NOT_RESEND_SUCCESS = 593;
        public const int ALL_SAVE_LOAD_SHOW = 594;
        public const int ALL_SAVE_LOAD_RELEASE = 595;
        public const int SHOW_MAIN_FRESH_BTN = 596;
        public const int SHOW_PAGE_VOLUME = 597;
        public const int RESEND_IMPORT = 598;
        public const int IDENTY_IMPORT = 599;
        public const int RESEND_METER = 602;
        /// <summary>
        /// Posted by Connect.ReceiveTcp once conn has been set false, either because the peer
        /// closed the stream or because a receive threw.
        /// </summary>
        public const int CONN_BREAK = 603;
        public const int CHANGE_METER_ON_OFF = 604;
        public const int ALL_LOAD_SUCCESS = 605;
        public const int EMG_SAVE_LOAD_STATUS = 606;
        public const int EMG_SINGLE_SAVE_SHOW = 607;
        public const int EMG_SINGLE_SAVE_CLOSE = 608;
        public const int RESTORE_METER = 609;
        public const int CLEAR_RECONNECT = 610;
        public const int RESET_CONNECT = 611;
        public const int ENABLE_CONFIG_ID = 612;
        public const int SUB_LOCK = 613;
        public const int DCA_OR_GAIN = 614;
        /// <summary>
        /// 左键点击
        /// </summary>
        public const int COMM_LEFT_MOUSE_DOWN = 800;
        /// <summary>
        /// 601 is out of sequence here; it fills the gap between IDENTY_IMPORT (599) and
        /// RESEND_METER (602).
        /// </summary>
        public const int RC_NAME = 601;
        /// <summary>
        /// 切换子模块的Demo 界面
        /// </summary>
        public const int CHANGE_DEMO_SUB_DEV = 615;
        #region ===========================頁面TAG===========================
        /// <summary>
        /// load文件
        /// </summary>
        public const int COMM_LOAD = 100;
        /// <summary>
        /// 这个是连接tcp的
        /// </summary>
        public const int COMM_CONN = 190;
        /// <summary>
        /// sub recall preset
        /// </summary>
        public const int COMM_SUB_RECALL = 102;
        /// <summary>
        /// sub new pass word
        /// </summary>
        public const int COMM_SUB_NEW_PASS = 103;
        /// <summary>
        /// sub unlock
        /// </summary>
        public const int COMM_SUB_UNLOCK = 104;
        /// <summary>
        /// dev page refresh
        /// </summary>
        public const int COMM_DEV_REFRESH = 105;
        /// <summary>
        /// send ack detect
        /// </summary>
        public const int COMM_DETECT_ACK = 106;
        /// <summary>
        /// send ack detect
        /// </summary>
        public const int COMM_ONLINE_STATUS = 106;
        /// <summary>
        /// grid change
        /// </summary>
        public const int COMM_GRID_CHANGE = 107;
        /// <summary>
        /// dev page demo status
        /// </summary>
        public const int COMM_DEMO_CHANGE = 108;
        /// <summary>
        /// dev page demo status
        /// </summary>
        public const int COMM_DEMO_DCA_NAME = 109;
        #endregion
        /// <summary>
        /// 保存到Flash的打开
        /// </summary>
        public const int EXPORT = 2;
        /// <summary>
        /// 重新保存
        /// </summary>
        public const int COMM_RESAVE = 110;


        /// <summary>
        /// Private, so instances come only from getInstance.
        /// </summary>
        private CommonUtil()
        {
        }


        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static CommonUtil getInstance()
        {
            if (comUtil == null)
            {
                comUtil = new CommonUtil();
            }
            return comUtil;
        }


        /// <summary>
        /// Appends fileName to the relative path /Resources/DevImgs/, so fileName must include its
        /// extension and any subfolder. The BitmapImage is built from that URI rather than from an
        /// opened stream.
        /// </summary>
        public static BitmapImage getImageFromStream(string fileName)
        {
            BitmapImage myGifImage = new BitmapImage(new Uri("/Resources/DevImgs/" + fileName, UriKind.Relative));
            return myGifImage;
        }

        /// <summary>
        /// Queues action on the dispatcher that owns obj and returns at once. The action runs later
        /// on that object's thread, which lets worker threads update UI elements.
        /// </summary>
        public static void Echo(DispatcherObject obj, Action action)
        {
            // Same queueing as InvokeAsync (Normal priority); this overload is also the one Mono's dispatcher has.
            obj.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
        /// <summary>
        /// 延迟执行任务
        /// </summary>
        public static void InvokeDelayTask(Action action, int time)
        {
            // Runs on a thread-pool task. It blocks that pool thread for time milliseconds and
            // then calls action on the same thread, not on the UI thread. An exception from action
            // is only logged by its stack trace and is not rethrown.
            Task.Factory.StartNew(delegate
            {
                try
                {
                    System.Threading.Thread.Sleep(time);
                    action();
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                }
            });
        }
        /// <summary>
        /// 判断是否是DSPD200D
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static bool IsBelongMatrixSeries(int appid)
        {
            // True only for AppId 6; every other value, including 0 and negatives, gives false.
            bool result = false;
            if (appid == 6)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 打印输入出数据
        /// </summary>
        /// <param name="mdata"></param>
        public static void printAryByte(string prestr, byte[] mdata)
        {
            // BitConverter.ToString writes hyphen-separated hex pairs, so prestr "TX" with bytes
            // {0x01, 0xAB} logs "TX data length 2  01-AB". A null array throws at Length.
            string res = string.Format("{0} data length {1}", prestr, mdata.Length);
            res = res + "  " + BitConverter.ToString(mdata);
            ConsoleUtil.Log(res);
        }

        /// <summary>
        /// 转换byte数组成String
        /// </summary>
        /// <param name="byteNames"></param>
        /// <returns></returns>
        public static string ConvertByte2String(byte[] byteNames)
        {
            // Decodes as UTF-8, unlike ConverASCIIByte2String below. Zero padding in a fixed-size
            // name buffer stays in the result as '\0' characters.
            return System.Text.Encoding.UTF8.GetString(byteNames);
        }
        /// <summary>
        /// 字符串转ASCII
        /// </summary>
        /// <param name="str"></param>
        public static byte[] ConverStr2ByteArray(string str)
        {
            // ASCII encoding gives one byte per character and replaces anything above 127 with
            // '?', so the byte count equals str.Length.
            return System.Text.Encoding.ASCII.GetBytes(str);
        }
        /// <summary>
        /// 转换ASCII to String
        /// </summary>
        /// <param name="byteArr"></param>
        /// <returns></returns>
        public static string ConverASCIIByte2String(byte[] byteArr)
        {
            // Bytes above 127 decode to '?', so non-ASCII names do not round-trip through this
            // method.
            return System.Text.Encoding.ASCII.GetString(byteArr);
        }
        /// <summary>
        /// 判断大于127的值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNotInAscllRange(byte value)
        {
            // Returns false only for 1 through 127. Both 0 and 128-255 count as out of range: 0x41
            // gives false, while 0x00 and 0xC8 give true.
            if (value > 0 && value < 128)
                return false;
            else
                return true;
        }
        /*获得变量内存地址*/
        public static string GetObjectMemory(Object o)
        {
            // Allocates a weak handle to o and formats the handle's own value as hex;
            // GCHandle.ToIntPtr yields the handle, not where the object lies. The handle is freed
            // before returning, so the string only labels that short-lived handle.
            GCHandle h = GCHandle.Alloc(o, GCHandleType.WeakTrackResurrection);
            //获取对象的内存地址, 并把控制柄返回。
            IntPtr addr = GCHandle.ToIntPtr(h);
            string res = "0x" + addr.ToString("X");
            h.Free();
            return res;
        }
        /// <summary>
        /// 发送消息给子线程
        /// </summary>
        /// <param name="strClass"></param>
        /// <param name="MSG"></param>
        /// <param name="hCMD"></param>
        /// <param name="lCMD"></param>
        public static void sendMsgWithoutData(string strClass, int MSG, int hCMD, int lCMD = 0)
        {
            // strClass goes in as the first FindWindow argument, with null as the second. When no
            // handle comes back, only a debug line is written and the message is dropped.
            IntPtr handle = MessageHelper.FindWindow(strClass, null);
            if (handle == IntPtr.Zero)
            {
                System.Diagnostics.Debug.WriteLine(" ;(T_T); No find the window,or the handle is null");
            }
            else
            {
                // The structure carries only the two command integers. hData stays zero, so there
                // is no payload beyond preWph and preWpl.
                COPYDATASTRUCT stuCopy = new COPYDATASTRUCT();
                stuCopy.preWph = hCMD;
                stuCopy.preWpl = lCMD;
                stuCopy.hData = IntPtr.Zero;
                // MSG is the message number, for example MAIN_TRANS when called from Connect.
                MessageHelper.SendMessage(handle, MSG, IntPtr.Zero, ref stuCopy);
            }
        }
        /// <summary>
        /// 二分查找
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="length"></param>
        /// <param name="mvalue"></param>
        /// <returns></returns>
        public static int search(int[] buf, int length, double mvalue)
        {
            // Binary search over ascending buf[0..length-1]. It returns the index of an exact
            // match, or else low where the loop stops. Trace buf {0,10,20,30}, length 4, mvalue
            // 15: mid 1 (10 < 15) sets low to 2; mid 2 (20 > 15) sets high to 1; the loop ends and
            // 2 is returned. length 0 or 1 returns 0 without reading buf.
            int low = 0;
            int high = length - 1;
            int mid;
            while (low < high)
            {
                mid = (low + high) / 2;
                if (buf[mid] < mvalue) low = mid + 1;
                else if (buf[mid] > mvalue) high = mid - 1;
                else return mid;
            }
            return low;
        }

        /// <summary>
        /// 顺序查找
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="length"></param>
        /// <param name="mvalue"></param>
        /// <returns></returns>
        public static int search(decimal[] buf, int length, decimal mvalue)
        {
            // Linear scan that ignores length and uses buf.Length. Values at or past either end
            // clamp to the first or last index. Otherwise it returns the index of an exact match,
            // or the nearer of the two neighbours, with a tie going to i + 1. Trace buf {0,1,2},
            // mvalue 1.4: at i 1 the value lies between 1 and 2, and 0.4 < 0.6, so 1 is returned.
            // Arrays of zero or one element skip the loop and return 0.
            for (int i = 0; i < buf.Length - 1; i++)
            {
                if (mvalue >= buf[buf.Length - 1]) return buf.Length - 1;
                if (mvalue <= buf[0]) return 0;
                if (buf[i] == mvalue)
                {
                    return i;
                }
                else if (mvalue > buf[i] && mvalue < buf[i + 1])
                {
                    if (Math.Abs(buf[i] - mvalue) < Math.Abs(buf[i + 1] - mvalue))
                    {
                        return i;
                    }
                    else
                    {
                        return i + 1;
                    }
                }
            }
            return 0;

        }
        /// <summary>
        /// 二分查找
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="length"></param>
        /// <param name="mvalue"></param>
        /// <returns></returns>
        public static int searchOpp(int[] buf, int length, double mvalue)
        {
            // Same halving as search, but for a descending buf: a middle value below mvalue moves
            // high down. Trace buf {30,20,10,0}, length 4, mvalue 15: mid 1 (20 > 15) sets low to
            // 2; mid 2 (10 < 15) sets high to 1; 2 is returned.
            int low = 0;
            int high = length - 1;
            int mid;
            while (low < high)
            {
                mid = (low + high) / 2;
                if (buf[mid] < mvalue) high = mid - 1;
                else if (buf[mid] > mvalue) low = mid + 1;
                else return mid;
            }
            return low;
        }

        /// <summary>
        /// 二分查找
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="length"></param>
        /// <param name="mvalue"></param>
        /// <returns></returns>
        public static int searchOpp(decimal[] buf, int length, decimal mvalue)
        {
            // Decimal form of the descending search above. The comparisons stay in decimal, so no
            // double rounding enters them.
            int low = 0;
            int high = length - 1;
            int mid;
            while (low < high)
            {
                mid = (low + high) / 2;
                if (buf[mid] < mvalue) high = mid - 1;
                else if (buf[mid] > mvalue) low = mid + 1;
                else return mid;
            }
            return low;
        }

        /// <summary>
        /// 二分查找
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="length"></param>
        /// <param name="mvalue"></param>
        /// <returns></returns>
        public static int search(double[] buf, int length, double mvalue)
        {
            // Double form of the ascending search. The equality branch needs bit-identical
            // doubles; otherwise the final low is returned, as in the int version.
            int low = 0;
            int high = length - 1;
            int mid;
            while (low < high)
            {
                mid = (low + high) / 2;
                if (buf[mid] < mvalue) low = mid + 1;
                else if (buf[mid] > mvalue) high = mid - 1;
                else return mid;
            }
            return low;
        }

        /// <summary>
        /// 检测输入范围
        /// </summary>
        /// <returns></returns>
        public static double checkAvalibleInput(double tmp, double MinInput, double MaxInput)
        {
            // Clamps tmp into [MinInput, MaxInput]. With -80 and 12, an input of 20 returns 12,
            // -90 returns -80 and 3 returns 3. A NaN tmp fails both comparisons and is returned
            // unchanged.
            double mvalue = 0;
            if (tmp < MinInput) mvalue = MinInput;
            else if (tmp > MaxInput) mvalue = MaxInput;
            else mvalue = tmp;
            return mvalue;
        }
        /// <summary>
        /// 判断输入的字符是否是ascii码
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool isInAscII(string name)
        {
            // The result becomes true only when the last character is reached with every character
            // in printable ASCII 32-126. The first control, DEL or non-ASCII character breaks out
            // with false. "Mic 1" gives true, "Mic\t1" gives false, an empty string gives false
            // because the loop never runs, and null throws.
            bool result = false;
            char[] chs = name.ToCharArray();
            for (int i = 0; i < chs.Length; i++)
            {
                int temp = Convert.ToInt32(chs[i]);
                if (temp >= 32 && temp < 127)
                {
                    if (i == (chs.Length - 1))
                    {
                        result = true;
                    }
                    continue;
                }
                else
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 获取子消息相关字
        /// </summary>
        public static string GetSubMsgPageAckStatus(Device device)
        {
            // AppId picks the page. RIO_200_ID maps to IO822_PAGE, RVA_200_ID and RVC1000_ID share
            // RC_PAGE, RVC100D_ID gives RCT_PAGE, RPM200_ID gives RM_PAGE, and any other id falls
            // back to DSP_PAGE.
            if (device.AppId == DeviceManager.RIO_200_ID)
                return CommonUtil.IO822_PAGE; //IO822 page
            else if (device.AppId == DeviceManager.RVA_200_ID || device.AppId == DeviceManager.RVC1000_ID)
                return CommonUtil.RC_PAGE; // RC page
            else if (device.AppId == DeviceManager.RVC100D_ID)
                return CommonUtil.RCT_PAGE; //RCT page
            else if (device.AppId == DeviceManager.RPM200_ID)
                return CommonUtil.RM_PAGE; //M800 RM page
            else
                return CommonUtil.DSP_PAGE; // dsp page

        }



        public static string GetRemoteMac(string remoteIP)
        {
            // IPAddress.Parse throws on a malformed string. The six MAC bytes come back as hex
            // pairs joined by hyphens.
            string strMac = BitConverter.ToString(getMacByIPAddress(System.Net.IPAddress.Parse(remoteIP)));
            return strMac;
        }
        /// <summary>
        /// 根据IP获得远端mac
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static byte[] getMacByIPAddress(IPAddress ip)
        {
            // macInt32 tells SendARP that the buffer holds 6 bytes. The destination is the address
            // bytes read as an Int32, keeping their network order in memory.
            Int64 macInt64 = 0;
            Int32 macInt32 = 6;
            Int32 reval = SendARP(BitConverter.ToInt32(ip.GetAddressBytes(), 0), 0, ref macInt64, ref macInt32);
            if (reval != 0)
                System.Diagnostics.Debug.WriteLine("IP不存在");
            byte[] arrMac = new byte[6];
            // The first six bytes of macInt64 form the MAC in order. When SendARP reports failure,
            // only a debug line is written and the bytes still come from macInt64, which started
            // at 0.
            Array.Copy(BitConverter.GetBytes(macInt64), arrMac, 6);
            return arrMac;
        }

        /// <summary>
        /// 调用系统函数得到IP所对应的Mac
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="host"></param>
        /// <param name="mac"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        [DllImport("IpHlpApi.dll", EntryPoint = "SendARP")]
        private static extern int SendARP(Int32 dest, Int32 host, ref Int64 mac, ref Int32 length);
        /// <summary>
        /// 取出一个byte，二进制位为1 的
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int[] GetBitOf1(int value)
        {
            // Only the low 8 bits are examined: entry i is 1 when bit i is set, else 0. Value 5
            // (binary 101) gives {1,0,1,0,0,0,0,0}, and 256 gives all zeros.
            int[] tmp = new int[8];
            for (int i = 0; i < 8; i++)
            {
                if ((value & 1) == 1)
                {
                    tmp[i] = 1;
                }
                value >>= 1;
            }
            return tmp;
        }
    }
}
