using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using Microsoft.Win32;

namespace LanleVio.page
{
    /// <summary>
    /// M800RMPage.xaml 的交互逻辑
    /// </summary>
    public partial class M800RMPage : Page
    {

        /// <summary>
        /// Display names for each brand. GetrpmName picks one from the logo code, and FreshStrLogo
        /// then builds the default extension, the file filter and the save folder from that name.
        /// </summary>
        public string MELDARIA_RPM200 = "M-800RM";
        public string HI_MUSIC_RPM200 = "DZ-MICDESK";
        public string FOX_RPM200 = "MPX-400MIC";
        public string TORDEDEX_RPM200 = "TMX-200RPM";
        public string OEM_RPM200 = "RPM-200";

        public int MAX_SEND = 2;

        /// <summary>
        /// Brand name set by FreshStrLogo. The reset paths also write it into DeviceName or
        /// TempDevName.
        /// </summary>
        public string rpmName;
        public string Def_RPM200 = "M-800RM";
        public string RPM200_Filter = "M-800RM File(*.MRM)|*.MRM";
        /// <summary>
        /// Folder for saved .MRM files, under the application base directory. FreshStrLogo replaces
        /// it with a folder named after the brand, e.g. BaseDirectory + "M-800RM" for the default
        /// brand, and initDirectory then creates it.
        /// </summary>
        public string RPM200_Path = AppDomain.CurrentDomain.BaseDirectory + "M800RM";
        /// <summary>
        /// Texts for the loading overlay. Each send path stores one in chManager.loadMsg before it
        /// posts F_COMM_LOADING 1 to MainWindow.
        /// </summary>
        public const string LOCKING = "Locking...";
        public const string SAVE = "Saving...";
        public const string UNLOCK = "Unlocking...";
        public const string NEW_PASS = "Password Setting...";
        public const string LOADING = "Loading...";
        public const string DEF = "Reset Default...";

        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;
        /// <summary>
        /// Allowed zone counts 1..64, filled by the static constructor. ZoneChange_onStrToValue
        /// maps typed text onto an entry of this table.
        /// </summary>
        public static int[] ZONE_MAX_INT;

        private ChannelManager chManager;
        private DeviceManager devManager;
        private TaskExecute taskExecute;
        private Command command;
        private Connect connect;
        private DanteConn danteConn;
        /// <summary>
        /// Sub-device being edited. It is reassigned from devManager.curSubDevice by
        /// F_RM800_RECALL, F_RESET, SendCommRecall and ResetDefault, so it can change while the
        /// page is open.
        /// </summary>
        private Device device;
        /// <summary>
        /// Main device at devManager.curDevPos. It stays null until the page is first shown, yet
        /// UpdateBasicData, the lock redraws and SendDanteSave dereference it, so those need the
        /// page to have been made visible once.
        /// </summary>
        private Device mainDev;
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// Slot indexes shared by tbList and device.RmParams, so combo tb_i and parameter slot i
        /// refer to the same setting.
        /// </summary>
        public const int MIC_VOL = 0;
        public const int CH_VOL = 1;
        public const int MASTER_VOL = 2;
        public const int Priority = 3;
        public const int CH_TIME = 4;
        public const int MODE_SEL = 5;
        /// <summary>
        /// Items bound to lb_zone. UpdateZoneItem and the reset methods rebuild it, so its length
        /// is the zone count currently shown.
        /// </summary>
        public List<ZoneItem> listZone;
        /// <summary>
        /// Holds btn_0..btn_11; each button's Tag holds its output index.
        /// </summary>
        public List<Button> listBtn;
        public List<TComboBox> tbList;
        public List<int> numList;
        private int[] status = new int[12];
        /// <summary>
        /// Second index into device.Rm800Out, set from the matrix combo by getMainDataPos. It stays
        /// 0 until a matrix entry is selected.
        /// </summary>
        private int mainDevPos;
        /// <summary>
        /// Lock-mode index from tb_lock_mode. It is passed to GetSendSubLockFlag and CMD_RM_BASIC,
        /// and UpdateBasicData reloads it from device.lockMode.
        /// </summary>
        public int modeSel = 0;

        /// <summary>
        /// Set when the page is shown, so that only the first F_RM800_ZONE_2 message after that
        /// starts DetectLockStatus.
        /// </summary>
        public bool firstFlag = false;
        /// <summary>
        /// Set when the page is hidden. The polling loop in DetectLockStatus returns once it sees
        /// this flag.
        /// </summary>
        public bool exitFlag = false;
        /// <summary>
        /// Generation counter for DetectLockStatus. Each start takes a new number, and a loop whose
        /// number is no longer current stops.
        /// </summary>
        private int detectGen = 0;

        static M800RMPage()
        {
            ZONE_MAX_INT = new int[64];
            for (int i = 0; i < ZONE_MAX_INT.Length; i++)
            {
                ZONE_MAX_INT[i] = i + 1;
            }
        }

        public M800RMPage()
        {
            // init looks up named controls, so InitializeComponent must run first.
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Recomputes the brand-dependent strings from devManager.logo. For example, the FOX logo
        /// gives rpmName "MPX-400MIC", the filter "MPX-400MIC File(*.MRM)|*.MRM" and a folder of
        /// that name under the base directory.
        /// </summary>
        public void FreshStrLogo(int logo)
        {
            rpmName = GetrpmName(devManager.logo);
            Def_RPM200 = rpmName;
            RPM200_Filter = rpmName + " File(*.MRM)|*.MRM";
            RPM200_Path = AppDomain.CurrentDomain.BaseDirectory + rpmName;
        }

        /// <summary>
        /// Logo codes not listed fall back to the MELDARIA name.
        /// </summary>
        public string GetrpmName(int logo)
        {
            if (logo == DeviceManager.MELDARIA)
                return MELDARIA_RPM200;
            else if (logo == DeviceManager.BRIDEFEN)
                return HI_MUSIC_RPM200;
            else if (logo == DeviceManager.FOX)
                return FOX_RPM200;
            else if (logo == DeviceManager.TORDEDEX)
                return TORDEDEX_RPM200;
            else if (logo == DeviceManager.OEM)
                return OEM_RPM200;
            else
                return MELDARIA_RPM200;

        }

        /// <summary>
        /// Creates the collections and fetches the shared singletons. It must run before
        /// initWidget, which fills listZone, listBtn and tbList. device is read from curSubDevice
        /// at this point and may be null, which is why several handlers check it.
        /// </summary>
        public void initData()
        {
            saveDialog = new SaveFileDialog();
            openDialog = new OpenFileDialog();
            listBtn = new List<Button>();
            listZone = new List<ZoneItem>();
            tbList = new List<TComboBox>();
            taskExecute = TaskExecute.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            m_MsgRecver = new MessageReceiver("M800RMPage");
            numList = new List<int>();
            device = devManager.curSubDevice;
        }

        //用來初始化目錄
        public void initDirectory()
        {
            // A failure to create the folder is only logged; construction continues.
            try
            {
                if (!Directory.Exists(RPM200_Path))
                {
                    Directory.CreateDirectory(RPM200_Path);
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("RPM200_Path異常==" + RPM200_Path);
            }
        
        }

        /// <summary>
        /// Full redraw from device: basic settings first, then the output flags of the selected
        /// zone.
        /// </summary>
        public void UpdateAllDatas()
        {
            UpdateBasicData();
            UpdateZone1_2Data();
        }

        /// <summary>
        /// Copies every setting except the zone flags from device into the controls. The zone
        /// spinner and list are rebuilt before the combos are set. The last two calls take
        /// mainDev.lockFlag, so mainDev must already be set.
        /// </summary>
        public void UpdateBasicData()
        {
            modeSel = device.lockMode;
            FreshSpZoneValue(device.MaxZone);
            UpdateZoneItem(device.MaxZone);
            FreshAllTbSelect();
            FreshScreenSaver(device.ScreenSaver);
            FreshDevName(device.DeviceName);
            FreshLockMode(device.lockMode);
            changeScreenTimeEnable(mainDev.lockFlag);
            FreshSpLockTimeValue(device.ScreenSaverTime);
            changeLockStatus(mainDev.lockFlag, device.lockFlag);
        }
        /// <summary>
        /// Enables the lock-time spinner only for flag 1. In UpdateBasicData, changeLockStatus runs
        /// afterwards and sets the same IsEnabled again, so its result is what remains.
        /// </summary>
        public void changeScreenTimeEnable(int flag)
        {
            sp_lock_time.IsEnabled = ((flag == 1) ? true : false);
        }
        public void FreshLockMode(int lockMode)
        {
            tb_lock_mode.SelectedIndex = lockMode;
        }

        /// <summary>
        /// Reads the flags for the selected zone and matrix slot. For example, zonePos 2 with
        /// mainDevPos 0 reads Rm800Out[2][0], whose entries drive btn_0..btn_11.
        /// </summary>
        public void UpdateZone1_2Data()
        {
            int[] flags = device.Rm800Out[device.zonePos][mainDevPos];
            FreshAllSelectCheck(flags);
            FreshAllBtn(flags);
        }

        /// <summary>
        /// Handles window messages sent to the "M800RMPage" receiver. For M_CMD_RECV, lParam points
        /// to a COPYDATASTRUCT: preWph carries the function code and preWpl an argument.
        /// Marshal.PtrToStructure copies the struct out before it is used.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == Command.M_CMD_RECV)
            {
                COPYDATASTRUCT cs = new COPYDATASTRUCT();
                Type type = cs.GetType();
                cs = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, type);
                switch (cs.preWph)
                {
                    case Command.F_RM800_RECALL:
                        // preWpl is the position among RPM200_ID devices. An unknown position
                        // returns early and leaves the page unchanged.
                        int devPos = cs.preWpl;
                        device = devManager.GetDevFromAppID(DeviceManager.RPM200_ID, devPos);
                        if (device == null)
                        {
                            return;
                        }
                        // Written back so that other code reading curSubDevice works on the same
                        // device.
                        devManager.curSubDevice = device;
                        ConsoleUtil.Log("deviceid====" + device.DeviceId + "===lockFlag=======" + device.lockFlag);
                        UpdateBasicData();
                        break;
                    case Command.F_RM800_ZONE_2:
                        ConsoleUtil.Log("开始成功F_RM800_ZONE_2");
                        UpdateZone1_2Data();
                        // Sets detectLockFlag again after SendDanteSave cleared it, so the lock
                        // poll resumes sending. Only the first ZONE_2 message after the page is
                        // shown starts the poll.
                        devManager.detectLockFlag = true;

                        if (firstFlag)
                        {
                            firstFlag = false;
                            DetectLockStatus();
                        }

                        break;
                    case Command.F_RM800_NEW_PASS:

                        ShowChangeSuccess();

                        break;
                    case Command.F_UPDATE_SINGLE_NAME:
                        // preWpl 0 means the device name was edited. Any other value means a zone
                        // name, and tempZonePos says which zone to redraw.
                        if (cs.preWpl == 0)
                        {
                            // In mode 2 the temporary name is committed locally, and
                            // DeviceConfigPage and DeviceInfoPage get an F_RM800_RECALL so they
                            // redraw.
                            if (Conn.mode == 2)
                            {
                                device.DeviceName = device.TempDevName;
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage", Command.M_CMD_RECV, Command.F_RM800_RECALL, 0);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", Command.M_CMD_RECV, Command.F_RM800_RECALL, 0);
                            }
                            ConsoleUtil.Log("rpm name=====================" + device.TempDevName + "=======device id===="+device.DeviceId);
                            FreshDevName(device.TempDevName);
                        }
                        else
                        {
                            FreshOneZoneName(device.tempZonePos);
                        }
                        break;
                    case Command.F_SUB_UNLOCK:
                        // Unlock passes 0 as the second argument of GetSendSubLockFlag;
                        // Btn_lock_Click passes 1 to lock. Both go through SendLockCmd.
                        int sendLockFlag = device.GetSendSubLockFlag(modeSel, 0);
                        SendLockCmd(UNLOCK, sendLockFlag);
                        break;
                    case Command.F_NEW_PASSWORD:

                        //發送新密碼
                        if (Conn.mode == Conn.CONN_RJ45)
                        {
                            SendChangePassword(NEW_PASS);
                        }
                        else if (Conn.mode == Conn.CONN_USB)
                        {
                            SendChangePassword(NEW_PASS);
                        }
                        else
                        {
                            device.password = device.tempPassword;
                        }

                        break;
                    case Command.F_DEVICE_CONN_FRESH:
                        FreshConnLed(device.Online);
                        break;
                    case Command.F_RECALL:

                        ConsoleUtil.Log("Comm sub recall");

                        //直接copy老版本的逻辑，进来跟设备联系一下
                        SendCommRecall();
                        break;
                    case Command.F_RECALL_ALL_COMM:
                        // Hides the overlay 3 s after this message, using the shared task
                        // executor.
                        taskExecute.DelayExecute(3000, () =>
                        {
                                ConsoleUtil.Log("开始成功延迟");
                                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 0);
                        });
                         
                        break;
                    case Command.F_RESET:
                        //恢复来到这里
                        if (devManager.curSubDevice.AppId == DeviceManager.RPM200_ID)
                        {
                            device = devManager.curSubDevice;
                            FreshDevName(device.DeviceName);
                            ConsoleUtil.Log("Change RPM device id==="+devManager.curSubDevice.DeviceId+"===APPid==="+devManager.curSubDevice.AppId);
                        }
                        break;
                    case Command.F_RM800_USER_SAVE_DANTE_SEND:
                        // Runs the full USB save with the "Saving..." overlay.
                        SendDanteSave(SAVE);
                        break;
                }
            }
            else if (e.Message == Command.M_SEND_DANTE_FAIL_CONN_CHANGE)
            {
                COPYDATASTRUCT cs = new COPYDATASTRUCT();
                Type type = cs.GetType();
                cs = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, type);
                // For this message preWph carries a device id. Only a match with the edited device
                // redraws the lock state.
                int devId = cs.preWph;
                int flag = cs.preWpl;
                ConsoleUtil.Log("remote devId===="+cs.preWph+"====native devId=="+device.DeviceId);
                if (devId == device.DeviceId)
                {
                    changeLockStatus(mainDev.lockFlag, device.lockFlag);
                }
               
            }
        }

        public void ShowChangeSuccess()
        {
            MessageBox.Show("Password changed successfully.");
        }

        /// <summary>
        /// Redraws the zone flags, the six combos and the screen-saver box. Name, lock state and
        /// zone count are left as they are.
        /// </summary>
        public void FreshAllDatas()
        {
            int[] flags = device.Rm800Out[device.zonePos][mainDevPos];
            FreshAllSelectCheck(flags);
            FreshAllBtn(flags);
            FreshAllTbSelect();
            FreshScreenSaver(device.ScreenSaver);
        }

        public void FreshZoneDatas()
        {
            int[] flags = device.Rm800Out[device.zonePos][mainDevPos];
            FreshAllSelectCheck(flags);
            FreshAllBtn(flags);
        }

        public void FreshScreenSaver(int flag)
        {
            cb_screen_saver.IsChecked = (flag == 1) ? true : false;
        }

        /// <summary>
        /// Order matters: collections before widgets, brand strings before the folder is created,
        /// and handlers hooked after the widgets are filled.
        /// </summary>
        public void init()
        {
            initData();
            initWidget();
            FreshStrLogo(devManager.logo);
            initEvent();
            initDirectory();
        }

        public void initEvent()
        {
            // From here on, window messages and visibility changes drive loading, redraws and the
            // lock poll.
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
        }

        private void Check_Screen_Saver_Click(object sender, RoutedEventArgs e)
        {
            if (device != null)
            {
                // Toggles 0 to 1. Any other stored value becomes 0.
                device.ScreenSaver = (device.ScreenSaver == 0) ? 1 : 0;
            }
        }

        private void Btn_lock_Click(object sender, RoutedEventArgs e)
        {


            // In mode 2 only the CONN_FIRST message is shown and nothing is sent.
            if (Conn.mode == 2)
            {
                MessageBox.Show(StringUtil.CONN_FIRST);
            }
            else
            {


                // An unlocked device is locked directly, unless lockMode is 0, which is reported
                // as auto. A locked device opens SubLockWindow instead; the unlock command itself
                // is sent from the F_SUB_UNLOCK case of the message handler.
                if (device.lockFlag == 0)
                {


                    if (device.lockMode == 0)
                    {
                        MessageBox.Show("Current lock mode is auto !");
                    }
                    else
                    {
                        device.selLockFlag = 1;
                        SendLockCmd(LOCKING, device.GetSendSubLockFlag(modeSel, 1));
                    }
                }
                else
                {
                    //绘制popup窗口
                    SubLockWindow subLock = new SubLockWindow();
                    subLock.ShowDialog();
                }
            }
        }


        private void Btn_Pwd_Click(object sender, RoutedEventArgs e)
        {

            if (Conn.mode == 2)
            {
                MessageBox.Show(StringUtil.CONN_FIRST);
            }
            else
            {
                SubPasswordWindow subPassword = new SubPasswordWindow();
                subPassword.ShowDialog();
            }


        }


        /// <summary>
        /// Sends CMD_SUB_LOCK with first argument 0 and shows the overlay around it; the overlay
        /// text is stored before the show message is posted. Mode 0 sends through connect and waits
        /// 1.5 s. Mode 1 sets danteConn flag 16, sends through NotifySendMulThread and waits 2.5 s.
        /// Any other mode does nothing.
        /// </summary>
        public void SendLockCmd(string content, int lockFlag)
        {
            //发送锁命令
            if (Conn.mode == 0)
            {
                Task te = new Task(() =>
                {
                    chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                    connect.NotifySendThread(command.CMD_SUB_LOCK(0, lockFlag));
                    Thread.Sleep(1500);

                });
                te.Start();
                // The continuation runs only after the sleep, so the overlay stays up for at least
                // that long.
                Task.WhenAll(te)
                    .ContinueWith(t =>
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 0);
                    }
                    );
            }
            else if (Conn.mode == 1)
            {
                Task te = new Task(() =>
                {
                    chManager.loadMsg = content;
                    danteConn.changeBool(16, true);

                    CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                    danteConn.NotifySendMulThread(command.CMD_SUB_LOCK(0, lockFlag));
                    Thread.Sleep(2500);
                });

                te.Start();
                Task.WhenAll(te).ContinueWith(t =>
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 0);
                    // If flag 16 is still set after the wait, the change counts as failed. The
                    // flag is cleared and the message box is shown on the UI thread through
                    // CommonUtil.Echo.
                    if (danteConn.getResendFlag(16))
                    {
                        danteConn.changeBool(16, false);
                        CommonUtil.Echo(this, () =>
                        {
                            MessageBox.Show("Operation fail , please try again !");
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Builds twelve default zone items and wires btn_0..btn_11 with Tag set to the output
        /// index; the casts after FindName require those names in the XAML. It then fills
        /// tb_0..tb_5: time strings for CH_TIME, 0..32 for the three volumes, 1..16 for Priority
        /// and two mode names for MODE_SEL.
        /// </summary>
        public void initWidget()
        {
            for (int i = 0; i < 12; i++)
            {
                ZoneItem item = new ZoneItem((i + 1) + "", GetZoneNameFromIndex(i + 1));
                listZone.Add(item);
                string name = String.Format("btn_{0}", i);
                Button btn = (Button)this.FindName(name);
                btn.Tag = i;
                btn.Click += Btn_Output_Click;
                listBtn.Add(btn);
            }
            lb_zone.ItemsSource = listZone;
            lb_zone.SelectedIndex = 0;

            //combobox一共6个
            for (int i = 0; i < 6; i++)
            {
                string name = String.Format("tb_{0}", i);
                TComboBox tb = (TComboBox)this.FindName(name);
                tbList.Add(tb);
                if (i == CH_TIME)
                {

                    List<string> urls11 = new List<string>();

                    // Steps by 0.1 until the running total reaches 12, which gives 120 entries
                    // from "0.1s" to "12s". The float step adds a tiny error that the "0.#" format
                    // rounds away, so index k reads (k+1)/10 s; e.g. index 39 shows "4s", the
                    // CH_TIME default.
                    double tmp = 0;

                    while (tmp < 12)
                    {
                        tmp += 0.1f;

                        string url = tmp.ToString("0.#") + "s";

                        urls11.Add(url);
                    }

                    tb.ItemsSource = urls11;
                }
                else if (i == MIC_VOL || i == CH_VOL || i == MASTER_VOL || i == Priority)
                {

                    // Volumes get 33 entries, 0..32. Priority gets 16 entries shown as 1..16, but
                    // RmParams stores the index, so a stored 0 means priority 1.
                    int maxVal = 33;

                    if (i == Priority)
                    {
                        maxVal = 16;
                    }

                    List<int> value = new List<int>();

                    for (int j = 0; j < maxVal; j++)
                    {

                         int val = j;

                        if (i == Priority)
                        {
                                val = j + 1;
                        }

                        value.Add(val);
                    }

                    tb.ItemsSource = value;
                }
                else if (i == MODE_SEL)
                {
                    string[] vv = { "Normal", "Emergency" };
                    tb.ItemsSource = vv;
                }
                // setSelectindex(0) runs before SelectionChanging is attached, so the handler
                // cannot run for this initial selection.
                tb.setSelectindex(0);
                tb.SelectionChanging += TComboBox_SelectionChanging;

                sp_zone_set.onSpinValueClickChangeEvent += onSpinChangeHandle;
                sp_zone_set.onStrToValue += ZoneChange_onStrToValue;
            }

            sp_lock_time.onSpinValueClickChangeEvent += onSpinChangeLockTime;
            sp_lock_time.onStrToValue += lockTime_onStrToValue;

            // A lock-mode change updates only modeSel; device.lockMode is not written by this
            // page's handler.
            tb_lock_mode.ItemsSource = Tables.LockMode;
            tb_lock_mode.setSelectindex(0);
            tb_lock_mode.SelectionChanging += TComboBox_TimeModeChange;

            // Lists the main devices. A selection maps to mainDevPos through getMainDataPos.
            tb_matrix.ItemsSource = devManager.GetMainDevAndIDNames();
            tb_matrix.setSelectindex(0);
        }

        /// <summary>
        /// Parses typed lock time. CommonUtil.search looks the number up in Tables.LOCK_TIME_MAX,
        /// and the table entry at the returned position becomes the value. Non-numeric text gives
        /// false and 0.
        /// </summary>
        private bool lockTime_onStrToValue(out int value, string str)
        {
            int tmp = 0;
            if (int.TryParse(str, out tmp))
            {
                int pos = CommonUtil.search(Tables.LOCK_TIME_MAX, Tables.LOCK_TIME_MAX.Length, tmp);
                value = Tables.LOCK_TIME_MAX[pos];
                return true;
            }
            else
            {
                value = 0;
                return false;

            }
        }

        /// <summary>
        /// Stores the spinner value as ScreenSaverTime and redraws it. The same value indexes
        /// Tables.LockTime for the shown text, so it must stay inside that table.
        /// </summary>
        private void onSpinChangeLockTime(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            ConsoleUtil.Log("cvalue time=======" + cvalue);
            if (device != null)
            {
                device.ScreenSaverTime = cvalue;
            }

            FreshSpLockTimeValue(cvalue);
        }

        /// <summary>
        /// Only modeSel changes here. UpdateBasicData later overwrites it from device.lockMode.
        /// </summary>
        private void TComboBox_TimeModeChange(object sender, SelectionChangingEventArgs e)
        {
            TComboBox tb = sender as TComboBox;

            int pos = tb.SelectedIndex;

            if (device != null)
            {
                modeSel = pos;
                ConsoleUtil.Log("device id===="+device.DeviceId+"======lock mode pos=========="+pos);
            }
        }

        /// <summary>
        /// Same lookup as lockTime_onStrToValue, here against the zone counts 1..64.
        /// </summary>
        private bool ZoneChange_onStrToValue(out int value, string str)
        {
            int tmp = 0;
            if (int.TryParse(str, out tmp))
            {
                int pos = CommonUtil.search(ZONE_MAX_INT, ZONE_MAX_INT.Length, tmp);
                value = ZONE_MAX_INT[pos];
                ConsoleUtil.Log("val========" + tmp + "=====value===" + value);
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        /// <summary>
        /// Toggles one output of the selected zone for the current matrix slot; Tag is the output
        /// index 0..11 and any non-zero flag becomes 0. The clicked button and the select-all box
        /// are then redrawn, so the box becomes checked when every entry of that array is 1.
        /// </summary>
        private void Btn_Output_Click(object sender, RoutedEventArgs e)
        {

            Button tb = sender as Button;
            int tg = Convert.ToInt16(tb.Tag);
            if (device != null)
            {
                device.Rm800Out[device.zonePos][mainDevPos][tg] = (device.Rm800Out[device.zonePos][mainDevPos][tg] == 0) ? 1 : 0;
                int flag = device.Rm800Out[device.zonePos][mainDevPos][tg];
                FreshOneBtn(tg, flag);
                FreshAllSelectCheck(device.Rm800Out[device.zonePos][mainDevPos]);
            }

        }

        /// <summary>
        /// Values below 1 are ignored. Otherwise the zone count is stored and the list rebuilt;
        /// e.g. 8 leaves items 1..8, named from RmZoneNames[0..7].
        /// </summary>
        private void onSpinChangeHandle(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            if (cvalue >= 1)
            {
                device.MaxZone = cvalue;
                FreshSpZoneValue(cvalue);
                UpdateZoneItem(cvalue);
            }
        }

        public void FreshSpLockTimeValue(int value)
        {
            sp_lock_time.Value = value;
            sp_lock_time.valueTxt = Tables.LockTime[value];
        }

        public void FreshSpZoneValue(int value)
        {
            sp_zone_set.Value = value;
            sp_zone_set.valueTxt = value + "";
        }

        /// <summary>
        /// Copies the stored name into the bound item and refreshes the list.
        /// </summary>
        public void FreshOneZoneName(int pos)
        {

            listZone[pos].ZoneName = device.RmZoneNames[pos];
            lb_zone.Items.Refresh();
        }

        /// <summary>
        /// Selecting a zone makes it the target both for edits (zonePos) and for renames
        /// (tempZonePos), then redraws its flags. An index of -1, as after the list is rebuilt,
        /// puts the selection back on zonePos, clamped to the last item. For example, zonePos 10
        /// with 8 zones selects index 7, which re-enters this handler with a valid index and stores
        /// 7.
        /// </summary>
        private void Item_Select_Change(object sender, SelectionChangedEventArgs e)
        {
            int selectPos = lb_zone.SelectedIndex;

            if (selectPos >= 0 && device != null)
            {
                device.tempZonePos = selectPos;
                device.zonePos = selectPos;
                int[] flags = device.Rm800Out[selectPos][mainDevPos];
                FreshAllBtn(flags);
                FreshAllSelectCheck(flags);
            }
            else
            {
                if (device != null)
                {
                    if (device.zonePos > listZone.Count - 1)
                    {
                        lb_zone.SelectedIndex = listZone.Count - 1;
                    }
                    else
                    {
                        lb_zone.SelectedIndex = device.zonePos;
                    }
                }
            }

        }

        //更新全局checkbox的按钮 
        public void UpdateAllSelectCheckBtn(bool? flag)
        {
            int val = (flag == true) ? 1 : 0;
            for (int i = 0; i < listBtn.Count; i++)
            {

                BrushUtil.FreshBtnColor(listBtn[i], val, Tables.OutPutBtnId);
            }
        }

        /// <summary>
        /// Checks the select-all box only when every entry equals 1. An entry before the last that
        /// is not 1 breaks out with false; otherwise the last entry decides. An empty array leaves
        /// the box unchecked.
        /// </summary>
        public void FreshAllSelectCheck(int[] datas)
        {
            bool flag = false;
            for (int i = 0; i < datas.Length; i++)
            {
                if (i == datas.Length - 1)
                {
                    if (datas[i] == 1)
                        flag = true;
                    else
                        flag = false;
                }
                else
                {
                    if (datas[i] != 1)
                    {
                        flag = false;
                        break;
                    }
                }
            }
            cb_sel_all.IsChecked = flag;
        }

        /// <summary>
        /// Indexes flags by button position, so the array needs at least twelve entries.
        /// </summary>
        public void FreshAllBtn(int[] flags)
        {
            for (int i = 0; i < listBtn.Count; i++)
            {
                BrushUtil.FreshBtnColor(listBtn[i], flags[i], Tables.OutPutBtnId);
            }
        }

        public void FreshOneBtn(int pos, int flag)
        {
            BrushUtil.FreshBtnColor(listBtn[pos], flag, Tables.OutPutBtnId);
        }

        /// <summary>
        /// tempZonePos tells the F_UPDATE_SINGLE_NAME handler which zone to redraw after a rename.
        /// </summary>
        private void MouseDouble_Click(object sender, MouseButtonEventArgs e)
        {
            int selectPos = lb_zone.SelectedIndex;
            device.tempZonePos = selectPos;
            SubNameWindow snw = new SubNameWindow(Tables.NAME_TYPE_ZONE);
            snw.ShowDialog();
        }

        /// <summary>
        /// Data first, then colours. Both read the checkbox state after the click has toggled it.
        /// </summary>
        private void All_Out_Select_Click(object sender, RoutedEventArgs e)
        {
            FreshAllDataFromSelectCheck(cb_sel_all.IsChecked);
            UpdateAllSelectCheckBtn(cb_sel_all.IsChecked);
        }

        /// <summary>
        /// Sets outputs 0..11 of the current zone and matrix slot to 1 when checked. Unchecked or
        /// null gives 0.
        /// </summary>
        public void FreshAllDataFromSelectCheck(bool? flag)
        {
            ConsoleUtil.Log("flag======" + flag + "======device========"+device);
            for (int i = 0; i < 12; i++)
            {
                device.Rm800Out[device.zonePos][mainDevPos][i] = (flag == true) ? 1 : 0;
            }

        }

        /// <summary>
        /// Reads RmZoneNames[0..Max-1], so Max must not exceed its length.
        /// </summary>
        public void UpdateZoneItem(int Max)
        {
            listZone.Clear();
            for (int i = 0; i < Max; i++)
            {
                ZoneItem item = new ZoneItem((i + 1) + "", device.RmZoneNames[i]);
                listZone.Add(item);
            }
            lb_zone.Items.Refresh();
        }

        /// <summary>
        /// Local reset used by the RJ45 branch when connect.conn is false. It restores 12 zones,
        /// zone 0, the brand name, the default routing and the parameters, then refreshes the list.
        /// Unlike ResetDefData it leaves RmZoneNames, screen saver and lock settings alone. The
        /// list is cleared first because ResetZoneDataDef appends twelve items.
        /// </summary>
        public void ResetDefault()
        {
            device = devManager.curSubDevice;
            if (device != null)
            {
                listZone.Clear();
                device.zonePos = 0;
                device.MaxZone = 12;
                devManager.tempName = rpmName;
                device.DeviceName = rpmName;

                ResetZoneDataDef();
                ResetParams(device);
                lb_zone.Items.Refresh();
            }
        }

        /// <summary>
        /// Defaults by slot: mic and channel volume 32, master 24, priority index 0 (shown as 1),
        /// CH_TIME index 39 (shown as 4s), and 0 for every other slot, including MODE_SEL.
        /// </summary>
        public void ResetParams(Device device)
        {
            for (int i = 0; i < device.RmParams.Count(); i++)
            {
                //重置数据值
                if (i == MIC_VOL) //mic vol
                    device.RmParams[i] = 32;
                else if (i == CH_VOL) //ch vol
                    device.RmParams[i] = 32;
                else if (i == MASTER_VOL) //master vol
                    device.RmParams[i] = 24;
                else if (i == Priority) //Priority
                    device.RmParams[i] = 0;
                else if (i == CH_TIME) //CH TIME
                    device.RmParams[i] = 39;
                else
                    device.RmParams[i] = 0;
            }
        }

        /// <summary>
        /// Default routing for all 64 zones, in the current matrix slot only. Zone i below 12
        /// drives output i alone (zone 3 lights only btn_3), and zones 12..63 drive nothing.
        /// </summary>
        public void ResetZoneSelectDataDef()
        {
            for (int i = 0; i < 64; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    if (i < 12 && j == i)
                    {
                        device.Rm800Out[i][mainDevPos][j] = 1;
                    }
                    else
                    {
                        device.Rm800Out[i][mainDevPos][j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same routing reset as ResetZoneSelectDataDef. It also appends twelve default items to
        /// listZone, so callers clear the list first.
        /// </summary>
        public void ResetZoneDataDef()
        {
            for (int i = 0; i < 64; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    if (i < 12 && j == i)
                    {
                        device.Rm800Out[i][mainDevPos][j] = 1;
                    }
                    else
                    {
                        device.Rm800Out[i][mainDevPos][j] = 0;
                    }
                }

                if (i < 12)
                {
                    ZoneItem item = new ZoneItem((i + 1) + "", GetZoneNameFromIndex(i + 1));
                    listZone.Add(item);
                }
            }

        }

        /// <summary>
        /// Writes the full default state into device without touching any control; callers then
        /// send it or call UpdateAllDatas. It sets TempDevName (not DeviceName) to the brand name,
        /// screen saver on with time 1, lock mode 1 and tempLockFlag 0. It also applies the routing
        /// of ResetZoneDataDef for the current slot, names Zone01..Zone64 and the ResetParams
        /// values.
        /// </summary>
        public void ResetDefData()
        {
            device.zonePos = 0;
            device.MaxZone = 12;
            device.TempDevName = rpmName;
            device.ScreenSaver = 1;
            device.ScreenSaverTime = 1;
            device.lockMode = 1;
            device.tempLockFlag = 0;
            for (int i = 0; i < 64; i++)
            {
                //重置按鈕
                for (int j = 0; j < 12; j++)
                {
                    if (i < 12 && j == i)
                    {
                        device.Rm800Out[i][mainDevPos][j] = 1;
                    }
                    else
                    {
                        device.Rm800Out[i][mainDevPos][j] = 0;
                    }
                }
                device.RmZoneNames[i] = GetZoneNameFromIndex(i + 1);
            }

            //重置數據
            for (int i = 0; i < device.RmParams.Count(); i++)
            {
                //重置数据值
                if (i == MIC_VOL) //mic vol
                    device.RmParams[i] = 32;
                else if (i == CH_VOL) //ch vol
                    device.RmParams[i] = 32;
                else if (i == MASTER_VOL) //master vol
                    device.RmParams[i] = 24;
                else if (i == Priority) //Priority
                    device.RmParams[i] = 0;
                else if (i == CH_TIME) //CH TIME
                    device.RmParams[i] = 39;
                else
                    device.RmParams[i] = 0;
            }
        }


        /// <summary>
        /// Pads to two digits: 5 gives "Zone05" and 12 gives "Zone12".
        /// </summary>
        public string GetZoneNameFromIndex(int index)
        {
            if (index < 10)
                return "Zone0" + index;
            else
                return "Zone" + index;
        }

        /// <summary>
        /// Stores the index, not the shown value, in the RmParams slot named by the combo's Tag.
        /// FreshAllTbSelect reads slots by list position, so tb_i must carry Tag i for the two to
        /// agree.
        /// </summary>
        private void TComboBox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            TComboBox tb = sender as TComboBox;
            int tag = Convert.ToInt16(tb.Tag);

            device.RmParams[tag] = tb.SelectedIndex;

        }

        /// <summary>
        /// Switches the matrix slot and redraws only the zone flags. An index of -1 is ignored, so
        /// mainDevPos keeps its value.
        /// </summary>
        private void Matrix_Select_Change(object sender, SelectionChangedEventArgs e)
        {
            TComboBox tb = sender as TComboBox;
            int selectPos = tb.SelectedIndex;
            if (selectPos >= 0)
            {

                mainDevPos = getMainDataPos(selectPos);
                ConsoleUtil.Log("Main Dev Pos=============" + mainDevPos);
                FreshZoneDatas();
            }
        }

        /// <summary>
        /// Maps a main device to its slot: HDevId 3 gives 2, HDevId 16 or above gives 15, and a
        /// missing device also gives 15.
        /// </summary>
        public int getMainDataPos(int pos)
        {
            Device devv = devManager.GetMainDev(pos);
            if (devv != null)
            {
                if (devv.HDevId >= 16)
                    return 15;
                else
                    return devv.HDevId - 1;
            }
            return 15;
        }

        /// <summary>
        /// Pushes the six stored indexes into the combos by list position.
        /// </summary>
        public void FreshAllTbSelect()
        {
            for (int i = 0; i < tbList.Count; i++)
            {
                tbList[i].setSelectindex(device.RmParams[i]);
                ConsoleUtil.Log("-----params======="+ device.RmParams[i]);
            }
        }

        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            SubNameWindow snw = new SubNameWindow(Tables.NAME_TYPE_DEV);
            snw.ShowDialog();
        }

        public void FreshDevName(string name)
        {
            btnDevice.Content = name;
        }



        /// <summary>
        /// Converts tempPassword to bytes and sends CMD_RPM_NEW_PASS. RJ45 sends once with no
        /// overlay. USB shows the overlay, sends once and also hands the same command to
        /// danteConn.CheckResend. The F_RM800_NEW_PASS case of the message handler reports success.
        /// </summary>
        public void SendChangePassword(string content)
        {
            byte[] pwd = CommonUtil.ConverStr2ByteArray(device.tempPassword);
            if (Conn.mode == Conn.CONN_RJ45)
            {
                connect.NotifySendThread(command.CMD_RPM_NEW_PASS(device, pwd));
            }
            else if (Conn.mode == Conn.CONN_USB)
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                danteConn.NotifySendThread(command.CMD_RPM_NEW_PASS(device, pwd));
                danteConn.CheckResend(30, command.CMD_RPM_NEW_PASS(device, pwd), 4000);
                ConsoleUtil.Log("dante send pwd change.................");
            }
        }




        /// <summary>
        /// 发送basic
        /// </summary>
        /// <param name="content"></param>
        public void SendDanteBasic(string content)
        {
            // Sets danteConn flag 16 and shows the overlay. It then queues CMD_RM_BASIC as three
            // cut pieces (indexes 0..2) and starts the timed send for F_RM800_USER_SAVE_BASIC.
            danteConn.changeBool(16, true);
            chManager.loadMsg = content;
            CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
            byte[] data = command.CMD_RM_BASIC(device, modeSel);
            for (int i = 0; i < 3; i++)
            {
                danteConn.AddCmd(command.GetCutSendData(device, Command.F_RM800_USER_SAVE_BASIC, data, i));
            }
            danteConn.executeMulTimer(Command.F_RM800_USER_SAVE_BASIC);
        }

        /// <summary>
        /// 发送basic
        /// </summary>
        /// <param name="content"></param>
        public void SendBasicData(string content)
        {
            // Sends the basic block through connect and keeps the overlay for 2 s. The overlay is
            // hidden after the wait, with no check for a reply.
            Task te = new Task(() =>
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                connect.NotifySendThread(command.CMD_RM_BASIC(device, modeSel));
                Thread.Sleep(2000);
            });
            te.Start();
            Task.WhenAll(te)
                .ContinueWith(t =>
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 0);
                }
                );
        }


        /// <summary>
        /// 发送basic和zone
        /// </summary>
        /// <param name="content"></param>
        public void SendRecallToDevice(string content)
        {
            // Requests a recall on the RJ45 or USB path. In any other mode nothing is sent, but
            // the overlay still shows for 2 s.
            Task te = new Task(() =>
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                if (Conn.mode == Conn.CONN_RJ45)
                {
                    connect.NotifySendThread(command.CMD_RECALL());
                }
                else if (Conn.mode == Conn.CONN_USB)
                {
                    danteConn.NotifySendMulThread(command.CMD_RECALL(), MAX_SEND);
                }
                else
                {
                }
                Thread.Sleep(2000);
            });

            te.Start();
            Task.WhenAll(te)
                .ContinueWith(t =>
                {

                    CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 0);
                }
                );
        }

        /// <summary>
        /// 从控件保存到设备
        /// </summary>
        /// <param name="content"></param>
        public void SendSaveToDevice(string content)
        {
            // RJ45 save in three packets with waits between them: basic, 1.5 s, zone, 1.5 s, then
            // zone_2 and 3 s more in the continuation before the overlay is hidden, about 6 s in
            // all. The order basic, zone, zone_2 is the same as in SendDanteSave.
            Task te = new Task(() =>
            {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                connect.NotifySendThread(command.CMD_RM_BASIC(device, modeSel));
                Thread.Sleep(1500);

                connect.NotifySendThread(command.CMD_RM_ZONE(device, Command.F_RM800_ZONE));
                Thread.Sleep(1500);
            });
            te.Start();
            Task.WhenAll(te)
                .ContinueWith(t =>
                {

                    // Runs in the continuation, so the last packet goes out only after the first
                    // two sends and their waits.
                    connect.NotifySendThread(command.CMD_RM_ZONE(device, Command.F_RM800_ZONE_2));
                    Thread.Sleep(3000);

                    CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 0);
                }
                );
        }


        public void SendDanteSave(string content)
        {
            // USB save on the shared task executor. It queues nine commands: three cut pieces each
            // of basic, zone and zone_2, in that order. It then clears detectLockFlag, tells
            // MainWindow to update its poll with 0 and sends CMD_CLEAR_BUFF for mainDev. After 2 s
            // it starts the queue with executeMulTimer.
            taskExecute.Execute(() =>
            {

                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);

                byte[] data = command.CMD_RM_BASIC(device, modeSel);
                byte[] data2 = command.CMD_RM_ZONE(device, Command.F_RM800_ZONE);
                byte[] data3 = command.CMD_RM_ZONE(device, Command.F_RM800_ZONE_2);

                for (int i = 0; i < 3; i++)
                {
                    danteConn.AddCmd(command.GetCutSendData(device, Command.F_RM800_USER_SAVE_BASIC, data, i));
                }

                for (int i = 0; i < 3; i++)
                {
                    danteConn.AddCmd(command.GetCutSendData(device, Command.F_RM800_USER_SAVE_ZONE, data2, i));
                }

                for (int i = 0; i < 3; i++)
                {
                    danteConn.AddCmd(command.GetCutSendData(device, Command.F_RM800_USER_SAVE_ZONE_2, data3, i));
                }

                        // While this flag is false, DetectLockStatus sends no lock queries. The
                        // F_RM800_ZONE_2 case sets it again.
                        devManager.detectLockFlag = false;
                    //update poll
                    CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_UPDATE_DEV_POLL, 0);

                    //直发mac
                    danteConn.NotifySendMulThread(command.CMD_CLEAR_BUFF(mainDev), 4);

                // Leaves a gap between the clear-buffer command and the queued pieces.
                Thread.Sleep(2000);

                    //直发name
                    danteConn.executeMulTimer(Command.F_RM800_USER_SAVE_BASIC, 10, 5000);

            });

        }


        /// <summary>
        /// 發送recall命令
        /// </summary>
        public void SendCommRecall()
        {
            // Reloads data for the current sub-device, which is refreshed from curSubDevice and
            // passed to command.FreshDevice. When VerLock is set, nothing is sent on either path.
            // RJ45 sends CMD_RECALL at once while a background task keeps the overlay up for 3 s.
            // With neither RJ45 nor USB, the controls are only redrawn from stored data.
            device = devManager.curSubDevice;
            if (device != null)
            {
                command.FreshDevice(device);
                FreshConnLed(device.Online);
                if (Conn.mode == Conn.CONN_RJ45)
                {
                    if (!device.VerLock)
                    {
                        Task te = new Task(() =>
                        {
                            chManager.loadMsg = LOADING;
                            CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                            Thread.Sleep(3000);
                        });
                        te.Start();
                        Task.WhenAll(te)
                            .ContinueWith(t =>
                            {
                                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 0);

                            }
                            );
                        // Sent on the calling thread right after the overlay task starts, not
                        // after its wait.
                        connect.NotifySendThread(command.CMD_RECALL());

                    }
                }
                else if (Conn.mode == Conn.CONN_USB)
                {
                    if (!device.VerLock)
                    {
                        // The overlay is shown here, and this method never hides it on the USB
                        // path.
                        chManager.loadMsg = LOADING;
                        CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_COMM_LOADING, 1);
                        // The 2 s delay runs on a worker thread, then the poll update, the recall
                        // and its CheckResend follow. Any exception there is only logged.
                        Task.Factory.StartNew(() => {
                            try
                            {
                                Thread.Sleep(2000);
                                Device mainCommBoard = devManager.GetMainDev(devManager.curDevPos);
                                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_UPDATE_DEV_POLL, 0);
                                //發送rm recall
                                danteConn.NotifySendThread(command.CMD_RECALL());
                                danteConn.CheckResend(3, command.CMD_RECALL(), 6000);
                            }
                            catch (Exception e)
                            {
                                ConsoleUtil.Log(e.StackTrace.ToString());
                            }
                        }
                          );
                    }
                }
                else
                {
                    UpdateAllDatas();
                }
            }

        }

        //锁定时的操作
        public void changeLockStatus(int mainLock, int lockFlag)
        {

            // mainLock 1 dims the edit controls to 0.7 and disables them; btnLock is disabled too
            // but keeps full opacity. lockFlag only picks the caption: 1 shows "Unlock", anything
            // else "Lock".
            if (mainLock == 1)
            {
                gd_ctrl.Opacity = 0.7;
                sp_bot_btn.Opacity = 0.7;
                tb_dev_title.Opacity = 0.7;
                btnDevice.Opacity = 0.7;
                cb_screen_saver.Opacity = 0.7;
                btnPwd.Opacity = 0.7;
                tb_lock_mode.Opacity = 0.7;
                sp_lock_time.Opacity = 0.7;

                gd_ctrl.IsEnabled = false;
                sp_bot_btn.IsEnabled = false;
                tb_dev_title.IsEnabled = false;
                btnDevice.IsEnabled = false;
                cb_screen_saver.IsEnabled = false;
                btnPwd.IsEnabled = false;
                tb_lock_mode.IsEnabled = false;
                btnLock.IsEnabled = false;
                sp_lock_time.IsEnabled = false;
            }
            else
            {
                gd_ctrl.Opacity = 1;
                sp_bot_btn.Opacity = 1;
                tb_dev_title.Opacity = 1;
                btnDevice.Opacity = 1;
                cb_screen_saver.Opacity = 1;
                btnPwd.Opacity = 1;
                tb_lock_mode.Opacity = 1;
                sp_lock_time.Opacity = 1;

                gd_ctrl.IsEnabled = true;
                sp_bot_btn.IsEnabled = true;
                tb_dev_title.IsEnabled = true;
                btnDevice.IsEnabled = true;
                cb_screen_saver.IsEnabled = true;
                btnPwd.IsEnabled = true;
                tb_lock_mode.IsEnabled = true;
                btnLock.IsEnabled = true;
                sp_lock_time.IsEnabled = true;
            }

            btnLock.Content = (lockFlag == 1) ? "Unlock" : "Lock";

        }

        /// <summary>
        ///  列表button操作
        /// 0.保存当前数据到设备
        /// 1.recall 设备数据到AP
        /// 2.reset default按键
        /// 3.保存当前数据到PC
        /// 4.加载PC文件到AP并发送设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Button_Click(object sender, RoutedEventArgs e)
        {
            Button tb = sender as Button;
            // Tag picks the action listed above. In RJ45 mode without connect.conn, a save does
            // nothing and a loaded file changes only the stored data, not the controls, while
            // reset falls back to ResetDefault.
            int tg = Convert.ToInt16(tb.Tag);
            if (tg == 0)
            {
                //保存当前用户的所有数据到设备
                if (Conn.mode == Conn.CONN_RJ45)
                {
                    if (connect.conn)
                    {
                        SendSaveToDevice(SAVE);
                    }

                }
                else if (Conn.mode == Conn.CONN_USB)
                {
                    SendDanteSave(SAVE);
                }
                else
                {

                }
            }
            else if (tg == 1)
            {
                SendCommRecall();
            }
            else if (tg == 2)
            {
                if (Conn.mode == Conn.CONN_RJ45)
                {
                    if (connect.conn)
                    {
                        ResetDefData();
                        SendSaveToDevice(DEF);
                    }
                    else
                    {
                        ResetDefault();
                    }
                }
                else if (Conn.mode == Conn.CONN_USB)
                {
                    ResetDefData();
                    SendDanteSave(DEF);
                }
                else
                {
                    // Reset when neither RJ45 nor USB is active: the name, the defaults and the
                    // redraw all happen locally, and the config and info pages get F_RM800_RECALL
                    // so they reload.
                    device.DeviceName = rpmName;
                    ResetDefData();
                    UpdateAllDatas();
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Command.M_CMD_RECV, Command.F_RM800_RECALL, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Command.M_CMD_RECV, Command.F_RM800_RECALL, 0);
                }
            }
            else if (tg == 3)
            {
                //打开文件另存窗口，把用户数据做另存操作
                saveDialog.InitialDirectory = RPM200_Path;
                //输出文件的格式
                saveDialog.Filter = RPM200_Filter;
                //文件默认后缀
                saveDialog.DefaultExt = Def_RPM200;
                //设置默认本地路径
                saveDialog.RestoreDirectory = true;

                // null or false means the dialog was cancelled.
                bool? result = saveDialog.ShowDialog();
                if (result == true)
                {
                    // Save document
                    var fileName = saveDialog.FileName;
                    //做文件的保存操作

                    SubSerializable sub = CopyToSubSerializable(device);
                    CSFileIO.FileIOUtility.WriteToBinaryFile<SubSerializable>(fileName, sub);

                }
            }
            else if (tg == 4)
            {

                //打开文件.
                openDialog.InitialDirectory = RPM200_Path;
                openDialog.Filter = RPM200_Filter;
                bool? result = openDialog.ShowDialog();
                if (result == true)
                {
                    var fileName = openDialog.FileName;
                    if (File.Exists(fileName))
                    {
                        SubSerializable sub = CSFileIO.FileIOUtility.ReadFromBinaryFile<SubSerializable>(fileName);

                        //加载数据并做拷贝到设备
                        CopyToCurrentDevice(sub);
                        // On the connected paths the loaded data is sent to the hardware.
                        // Otherwise it is redrawn here and the config and info pages are told to
                        // reload.
                        if (Conn.mode == Conn.CONN_RJ45)
                        {
                            if (connect.conn)
                            {
                                SendSaveToDevice(LOADING);
                            }
                        }
                        else if (Conn.mode == Conn.CONN_USB)
                        {
                            SendDanteSave(LOADING);
                        }
                        else
                        {

                            UpdateAllDatas();
                            CommonUtil.sendMsgWithoutData("DeviceConfigPage", Command.M_CMD_RECV, Command.F_RM800_RECALL, 0);
                            CommonUtil.sendMsgWithoutData("DeviceInfoPage", Command.M_CMD_RECV, Command.F_RM800_RECALL, 0);
                        }
                    }

                }

            }
        }


        /// <summary>
        /// Overwrites device with the file contents. The collections are assigned as they are
        /// rather than copied element by element. TempDevName gets the same name as DeviceName. The
        /// saved lock flag goes to tempLockFlag, not lockFlag, so the lock state shown by
        /// changeLockStatus is kept.
        /// </summary>
        public void CopyToCurrentDevice(SubSerializable sub)
        {
            device.MaxZone = sub.MaxZone;
            device.DeviceName = sub.DeviceName;
            device.TempDevName = sub.DeviceName;
            device.Rm800Out = sub.Rm800Out;
            device.RmParams = sub.RmParams;
            device.RmZoneNames = sub.RmZoneNames;
            device.ScreenSaver = sub.ScreenSaver;
            device.ScreenSaverTime = sub.ScreenSaverTime;

            device.tempLockFlag = sub.lockFlag;
            device.lockMode = sub.lockMode;

        }

        /// <summary>
        /// Snapshot for saving, with the same fields CopyToCurrentDevice restores; the lock flag is
        /// read from lockFlag. The collections are assigned as they are, and the caller serializes
        /// the snapshot at once.
        /// </summary>
        public SubSerializable CopyToSubSerializable(Device device)
        {
            SubSerializable sub = new SubSerializable();
            sub.DeviceName = device.DeviceName;
            sub.MaxZone = device.MaxZone;
            sub.Rm800Out = device.Rm800Out;
            sub.RmParams = device.RmParams;
            sub.RmZoneNames = device.RmZoneNames;
            sub.ScreenSaver = device.ScreenSaver;
            sub.ScreenSaverTime = device.ScreenSaverTime;

            sub.lockFlag = device.lockFlag;
            sub.lockMode = device.lockMode;

            return sub;
        }



        /// <summary>
        /// Online 0 shows the red LED; any other value shows green.
        /// </summary>
        public void FreshConnLed(int flag)
        {
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(BrushUtil.LEDRED) : BrushUtil.GetBrush(BrushUtil.LEDGREEN);
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing the page loads mainDev for the current main position, arms the first-ZONE_2
            // trigger and lock polling, refreshes the matrix list and redraws everything. Hiding
            // sets exitFlag, so a running poll stops, and sends F_UPDATE_DEV_POLL with 1, whereas
            // the save and USB recall paths send 0.
            if ((bool)e.NewValue == true)
            {
                mainDev = devManager.GetMainDev(devManager.curDevPos);
                ConsoleUtil.Log("rpm page main Dev lockFlag=================="+mainDev.lockFlag);
                firstFlag = true;

                devManager.detectLockFlag = true;
                exitFlag = false;

                tb_matrix.ItemsSource = devManager.GetMainDevAndIDNames();
                UpdateAllDatas();
                ShowTbMatrixSelectBoxVisual();
            }
            else
            {
                firstFlag = false;
                exitFlag = true;

                //恢复
                CommonUtil.sendMsgWithoutData("MainWindow", Command.M_CMD_RECV, Command.F_UPDATE_DEV_POLL, 1);

            }


        }

        /// <summary>
        /// The matrix selector is shown only on the USB path. Otherwise it is Hidden rather than
        /// Collapsed, so it keeps its layout space.
        /// </summary>
        public void ShowTbMatrixSelectBoxVisual()
        {
            if (Conn.mode == Conn.CONN_USB)
            {
                tb_matrix.Visibility = Visibility.Visible;
            }
            else
            {
                tb_matrix.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// USB only. Starts a background loop that sends CMD_SUB_LOCK with first argument 1 and the
        /// device's lockFlag every 2 s, as long as devManager.detectLockFlag is set. Each call
        /// increments detectGen and the loop keeps its own number, so a newer loop ends the older
        /// one at its next check. Hiding the page ends the loop through exitFlag.
        /// </summary>
        public void DetectLockStatus()
        {

            if (Conn.mode == Conn.CONN_RJ45)
            {
                //do nothing
            }
            else if (Conn.mode == Conn.CONN_USB)
            {

                int gen = Interlocked.Increment(ref detectGen);
                Task.Factory.StartNew(() =>
                {
                    while (true)
                    {
                        // Checked both after waking and after sending, so a loop that has been
                        // replaced stops without sending again.
                        if (gen != Volatile.Read(ref detectGen))
                        {
                            return;
                        }

                        if (devManager.detectLockFlag)
                        {

                            ConsoleUtil.Log("send detect --------==RPM200");
                            // device is read on every pass, so after a recall switches devices the
                            // query goes to the new one.
                            danteConn.NotifySendThread(command.CMD_SUB_LOCK(1, device.lockFlag));
                        }

                        if (exitFlag || gen != Volatile.Read(ref detectGen))
                        {
                            return;
                        }

                        Thread.Sleep(2000);
                    }
                });


            }

        }

    }
}
