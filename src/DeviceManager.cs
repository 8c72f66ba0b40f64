/*
 * Registry of the devices found on the network and the state of the session. listMainDev holds the
 * main matrix units, devMap maps a unit's IP to its device list (the unit itself and its
 * sub-devices) and extendDevMap does the same for app id 34. curDevPos indexes listMainDev (-1 means
 * no system); GetMainDev falls back to a default unit then, so pages always have a model to show.
 * A device is identified by app id, device id (high id + low id) and IP.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    public class DeviceManager
    {
        private static DeviceManager devManager;

        //app ids
        public static readonly int A8_ID = StringUtil.A8_ID;
        public static readonly int RPM200_ID = StringUtil.RPM200_ID;
        public static readonly int RVC1000_ID = StringUtil.RVC1000_ID;
        public static readonly int RVA_200_ID = StringUtil.RVA_200_ID;
        public static readonly int RIO_200_ID = StringUtil.RIO_200_ID;
        public static readonly int RVC100D_ID = StringUtil.RVC100D_ID;
        public const int SUPPROT_COUNT = 6;

        //images under Resources/DevImgs
        public const string A8_IMG = "A8.png";
        public const string RPM_200_IMG = "RPM200.png";
        public const string RVA_200_IMG = "RVA200.png";
        public const string RVC1000_IMG = "RVC1000.png";
        public const string RVC100D_IMG = "RVC100D.png";
        public const string RIO200_IMG = "RIO200.png";

        //brands, the logo byte of the detect frames
        public static readonly int MELDARIA = StringUtil.MELDARIA;
        public static readonly int BRIDEFEN = StringUtil.BRIDEFEN;
        public static readonly int FOX = StringUtil.FOX;
        public static readonly int TORDEDEX = StringUtil.TORDEDEX;
        public static readonly int OEM = StringUtil.OEM;

        //the fader or control being dragged
        public const int EMPTY = 0;
        public const int CH_GAIN = 1;
        public const int DCA_GAIN = 2;
        public const int DYN_GAIN = 3;
        public const int FBC_GAIN = 4;
        public const int FFT_EQ = 5;
        public const int GPI_GAIN = 6;

        //menu headers: matrix, RPM-200, RVA-200, RVC-1000, RVC-100D, RIO-200
        public string[] MELDARIA_MENU = { StringUtil.MELDARIA_A8, StringUtil.MELDARIA_RPM200, StringUtil.MELDARIA_RVA200, StringUtil.MELDARIA_RVC1000, StringUtil.MELDARIA_RC100D, StringUtil.MELDARIA_RIO };
        public string[] HI_MUSIC_MENU = { StringUtil.BRIDEFEN_A8, StringUtil.BRIDEFEN_RPM200, StringUtil.BRIDEFEN_RVA200, StringUtil.BRIDEFEN_RVC1000, StringUtil.BRIDEFEN_RC100D, StringUtil.BRIDEFEN_RIO };
        public string[] FOX_MENU = { StringUtil.FOX_A8, StringUtil.FOX_RPM200, StringUtil.FOX_RVA200, StringUtil.FOX_RVC1000, StringUtil.FOX_RC100D, StringUtil.FOX_RIO };
        public string[] TORDEDEX_MENU = { StringUtil.TORDEDEX_A8, StringUtil.TORDEDEX_RPM200, StringUtil.TORDEDEX_RVA200, StringUtil.TORDEDEX_RVC1000, StringUtil.TORDEDEX_RC100D, StringUtil.TORDEDEX_RIO };
        public string[] OEM_MENU = { StringUtil.OEM_A8, StringUtil.OEM_RPM200, StringUtil.OEM_RVA200, StringUtil.OEM_RVC1000, StringUtil.OEM_RC100D, StringUtil.OEM_RIO };
        public string[] STR_DCA = { "GROUP 01", "GROUP 02", "GROUP 03", "GROUP 04", "GROUP 05", "GROUP 06", "GROUP 07", "GROUP 08" };

        public int logo = StringUtil.logo;
        public string devName;
        public string danteName = "M-8080D";
        public string sysFixLast = " Setting Software ";
        public string version = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        //a reset device takes superPwd as its password, and a new Device starts with "DZ88"
        public string superPwd = "DZ88";
        public string superSubPwd;

        public string localIp;
        public List<string> ipLists = new List<string>();
        public Dictionary<string, ObservableCollection<Device>> devMap = new Dictionary<string, ObservableCollection<Device>>();
        public Dictionary<string, ObservableCollection<Device>> extendDevMap = new Dictionary<string, ObservableCollection<Device>>();
        public ObservableCollection<Device> listMainDev = new ObservableCollection<Device>();
        public Dictionary<string, string> mapTcpDante = new Dictionary<string, string>();
        private Dictionary<string, Device> mapUdpNetInfo = new Dictionary<string, Device>();
        private Dictionary<string, List<byte>> mapByte = new Dictionary<string, List<byte>>();
        private Dictionary<string, StaticBean> mapStatic = new Dictionary<string, StaticBean>();
        private Device defDevice = new Device();

        public int curDevPos = -1;
        public Device curDevice;
        public Device curSubDevice;
        public Device preSelDev;
        public Device loadDev;
        public int gridPos = -1;

        public List<Device> tempListDev = new List<Device>();
        public List<Device> routDevList = new List<Device>();
        public List<Device> loadListDev = new List<Device>();
        public List<AllPresetBean> allPreLists = new List<AllPresetBean>();

        public string[] strChNames = new string[24];
        public string[] strDcaNames = new string[8];
        public int tempChPos;
        public int tempDcaPos;
        public string tempName;
        public byte[] tempSendData;
        public int clickType = EMPTY;
        //entry 0: inputs 1-8 (0) or 9-12 (1); entry 1: outputs 1-8 (2) or 9-12 (3)
        public int[] arrowSign = { 0, 2 };

        //heartbeat, broadcast and emergency state
        public int ackCount;
        public int meterCount;
        public int resendTotal;
        public int broadPriority;
        public bool isRpmBroad;
        public int rpmOrGpiEmgFlag;
        public int[] rpmPriOutput = new int[12];
        public int devId;
        public int hDevId;
        public int lDevId;
        public int emgFlag;
        public bool emgLoadFlag;
        public bool emgSaveFlag;

        //export/import, save all/load all and other flags
        public bool[] expStatus = new bool[24];
        public int impPos;
        public bool isSaveAll;
        public bool isLoadALL;
        public bool isDanRecall;
        public bool isPwdChange;
        public bool detectLockFlag;
        public bool mainVerLock;

        private DeviceManager()
        {
            string[] menu = logo == BRIDEFEN ? HI_MUSIC_MENU : logo == FOX ? FOX_MENU : logo == TORDEDEX ? TORDEDEX_MENU : logo == OEM ? OEM_MENU : MELDARIA_MENU;
            devName = menu[0];
            ResetStrChName();
            Array.Copy(STR_DCA, strDcaNames, strDcaNames.Length);
            curDevice = defDevice;
        }

        public static DeviceManager getInstance()
        {
            if (devManager == null)
            {
                devManager = new DeviceManager();
            }
            return devManager;
        }

        public bool IsHitMusic()
        {
            return logo == BRIDEFEN;
        }

        private static bool Same(Device a, int appId, int devId, string ip)
        {
            return a.AppId == appId && a.DeviceId == devId && a.Ip == ip;
        }

        #region main devices
        public Device GetMainDev(int pos)
        {
            return pos >= 0 && pos < listMainDev.Count ? listMainDev[pos] : defDevice;
        }

        public Device GetMainDev(string ip, int appId, int devId)
        {
            return listMainDev.FirstOrDefault(d => Same(d, appId, devId, ip));
        }

        public Device GetMainDevFromDevID(int devId)
        {
            return listMainDev.FirstOrDefault(d => d.DeviceId == devId);
        }

        /// <summary>
        /// Looks in the device list of the unit at ip, so it finds the unit and its sub-devices.
        /// </summary>
        public Device GetMainDevFromID(int appId, int devId, string ip)
        {
            Dictionary<string, ObservableCollection<Device>> map = appId == 34 ? extendDevMap : devMap;
            return map.TryGetValue(ip, out ObservableCollection<Device> list) ? list.FirstOrDefault(d => Same(d, appId, devId, ip)) : null;
        }

        /// <summary>
        /// Replaces the entry with the same app id, device id and IP, or appends d.
        /// </summary>
        public void AddDev(ref ObservableCollection<Device> list, Device d)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (Same(list[i], d.AppId, d.DeviceId, d.Ip))
                {
                    list[i] = d;
                    return;
                }
            }
            list.Add(d);
        }

        /// <summary>
        /// Orders the main units by device id; curDevPos follows the connected unit.
        /// </summary>
        public void SortDev(Window w, ref ObservableCollection<Device> list)
        {
            ObservableCollection<Device> devs = list;
            CommonUtil.Echo(w, () =>
            {
                List<Device> sorted = devs.OrderBy(d => d.HDevId).ToList();
                for (int i = 0; i < sorted.Count; i++)
                {
                    int old = devs.IndexOf(sorted[i]);
                    if (old != i) devs.Move(old, i);
                }
                if (devs == listMainDev && curDevPos >= 0) curDevPos = listMainDev.IndexOf(curDevice);
            });
        }

        /// <summary>
        /// True when at least two main units share a device id.
        /// </summary>
        public bool IdentyMainDevID()
        {
            return listMainDev.GroupBy(d => d.HDevId).Any(g => g.Count() > 1);
        }

        public ObservableCollection<string> GetMainDevAndIDNames()
        {
            return new ObservableCollection<string>(listMainDev.Select(NameAndId));
        }

        public string GetMainDevAndIDNames(int i)
        {
            return NameAndId(listMainDev[i]);
        }

        public string GetMainDevAndIDNames(int i, List<Device> l)
        {
            return NameAndId(l[i]);
        }

        private static string NameAndId(Device d)
        {
            return d.DeviceName + " (ID:" + d.StrDevId + ")";
        }
        #endregion

        #region sub-devices
        /// <summary>
        /// Finds a device of the connected system.
        /// </summary>
        public Device GetDevFromAppID(int appId, int devId)
        {
            return devMap.TryGetValue(GetMainDev(curDevPos).Ip, out ObservableCollection<Device> list) ? list.FirstOrDefault(d => d.AppId == appId && d.DeviceId == devId) : null;
        }

        public void SaveDev2DevMap(int appId, Device d)
        {
            Dictionary<string, ObservableCollection<Device>> map = appId == 34 ? extendDevMap : devMap;
            if (map.TryGetValue(d.Ip, out ObservableCollection<Device> list))
            {
                AddDev(ref list, d);
            }
        }

        public void ClearDevExtendMapFromIp(string ip)
        {
            extendDevMap.Remove(ip);
        }
        #endregion

        #region save all / load all
        /// <summary>
        /// Device of the running save-all list the reply belongs to.
        /// </summary>
        public Device GetDevFromAllSave(int appId, int devId)
        {
            return allPreLists.SelectMany(p => p.DevList).FirstOrDefault(d => d.AppId == appId && d.DeviceId == devId);
        }

        /// <summary>
        /// Returns the file device d when a device with its ids is online, otherwise null.
        /// </summary>
        public Device GetDevFromAll(Device d)
        {
            return devMap.Values.Any(l => l.Any(o => o.AppId == d.AppId && o.HDevId == d.HDevId && o.LDevId == d.LDevId)) ? d : null;
        }

        /// <summary>
        /// The online device a loaded file device was written to.
        /// </summary>
        public Device GetLoadAllDevFromMap(int appId, int devId)
        {
            return devMap.Values.SelectMany(l => l).FirstOrDefault(d => d.AppId == appId && d.DeviceId == devId);
        }

        /// <summary>
        /// Puts the loaded device in place of its entry in the load-all list, so its load state
        /// shows in the status column.
        /// </summary>
        public void ResetAllSaveLoadDevice(Device d)
        {
            foreach (AllPresetBean bean in allPreLists)
            {
                for (int i = 0; i < bean.DevList.Count; i++)
                {
                    if (bean.DevList[i].AppId == d.AppId && bean.DevList[i].DeviceId == d.DeviceId)
                        bean.DevList[i] = d;
                }
            }
        }
        #endregion

        #region scan
        public void AddIpAddress(string ip)
        {
            if (!ipLists.Contains(ip)) ipLists.Add(ip);
        }

        public void AddMapUdpNetInfo(string ip, Device d)
        {
            mapUdpNetInfo[ip] = d;
        }

        public Device GetMapUdpNetInfo(string ip)
        {
            return mapUdpNetInfo.TryGetValue(ip, out Device d) ? d : null;
        }

        /// <summary>
        /// Starts an empty receive buffer for the quick TCP session to ip.
        /// </summary>
        public void AddMapByte(string ip)
        {
            mapByte[ip] = new List<byte>();
        }

        public List<byte> GetMapByte(string ip)
        {
            return mapByte.TryGetValue(ip, out List<byte> l) ? l : null;
        }

        public void AddMapTcpDante(string mac, string ip)
        {
            mapTcpDante[mac] = ip;
        }

        public string GetMapTcpDante(string mac)
        {
            return mapTcpDante.TryGetValue(mac, out string ip) ? ip : null;
        }

        public void PutStaticBean(string ip, StaticBean b)
        {
            mapStatic[ip] = b;
        }

        /// <summary>
        /// Forgets every found device; the MAC to Dante IP table is kept for the next TCP scan.
        /// </summary>
        public void ClearAll()
        {
            listMainDev.Clear();
            devMap.Clear();
            extendDevMap.Clear();
            ipLists.Clear();
            mapUdpNetInfo.Clear();
            mapByte.Clear();
            mapStatic.Clear();
            tempListDev.Clear();
            routDevList.Clear();
            curSubDevice = null;
        }
        #endregion

        public void ResetStrChName()
        {
            for (int i = 0; i < strChNames.Length; i++)
            {
                strChNames[i] = i < 12 ? "IN" + (i + 1).ToString("00") : "OUT" + (i - 11).ToString("00");
            }
        }

        public void ClearEmgOutput()
        {
            Array.Clear(rpmPriOutput, 0, rpmPriOutput.Length);
        }

        public void ClearExpStatus()
        {
            Array.Clear(expStatus, 0, expStatus.Length);
        }

        public ImageSource GetDeviceImg(int id)
        {
            string name = id == RPM200_ID ? RPM_200_IMG : id == RVA_200_ID ? RVA_200_IMG : id == RVC1000_ID ? RVC1000_IMG
                : id == RIO_200_ID ? RIO200_IMG : id == RVC100D_ID ? RVC100D_IMG : A8_IMG;
            return CommonUtil.getImageFromStream(name);
        }

        /// <summary>
        /// Adds count demo main units with ids 01, 02, ... (StrDevId "0100", "0200", ...).
        /// </summary>
        public void initTestDevice(int count)
        {
            for (int i = 1; i <= count; i++)
            {
                Device dev = new Device();
                dev.AppId = A8_ID;
                dev.HDevId = Convert.ToInt32(i.ToString(), 16);
                dev.DeviceId = dev.HDevId;
                dev.ConfigId = i;
                dev.StrDevId = i.ToString("00") + "00";
                dev.RdDevId = "00";
                dev.DeviceName = devName;
                dev.Detail = "Main Matrix System";
                AddDev(ref listMainDev, dev);
            }
        }
    }
}
