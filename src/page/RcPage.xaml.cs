/*
 * Code-behind for a WPF page that edits one sub-device's channel selection, name, screen saver and
 * lock settings, and sends them to the hardware. Its state lives on the Device taken from
 * DeviceManager.curSubDevice: a 36-entry Rva200_Status array shown as three rows of twelve toggle
 * buttons, where the click handlers only let entries 24 to 35 turn on while the entry twelve below
 * is on. Other code drives the page through window messages received by a MessageReceiver, and the
 * page reports back to MainWindow and sibling pages the same way. Every send path branches on
 * Conn.mode: 0 uses the Connect singleton, 1 uses the DanteConn singleton with resend checks and a
 * background lock poll, and mode 2 sends nothing while the handlers update the in-memory device
 * instead. Settings can also be saved to and loaded from binary files in a per-brand folder under
 * the application base directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows;
using System.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using LanleVio.Util;
using LanleVio.bean;
using Lib.Controls;
using CommLibrary;
using Microsoft.Win32;
using System.IO;
using CSFileIO;
using System.Configuration;

namespace LanleVio.page
{
    /// <summary>
    /// RcPage.xaml 的交互逻辑
    /// </summary>
    public partial class RcPage : System.Windows.Controls.Page {
        /// <summary>
        /// Status texts placed in chManager.loadMsg before MainWindow is sent code 100 with 1;
        /// SendCmdToDevice and SendLockCmd receive them as their content argument.
        /// </summary>
        public const string LOCKING = "Locking...";
        public const string SAVE = "Saving...";
        public const string UNLOCK = "Unlocking...";
        public const string NEW_PASS = "Password Setting...";
        public const string LOADING = "Loading...";
        public const string DEF = "Reset Default...";
        public const int RC800 = 9;
        public const int RC802 = 10;

        /// <summary>
        /// Shared prefix written into tb_title_name by initParam and FreshAllDatas; being static, a
        /// change applies to every instance of the page.
        /// </summary>
        public static string str_conn = " Current Status: ";

        public int devID;
        /// <summary>
        /// Index into btnList and devManager.strChNames that the message 601 handler uses for a
        /// channel rename; it must hold the edited channel before that message arrives.
        /// </summary>
        public int chPos;
        /// <summary>
        /// Set when the page becomes visible and cleared by the first code-96 message afterwards,
        /// so that message starts the lock-detection loop only once per showing.
        /// </summary>
        public bool firstFlag;
        /// <summary>
        /// Set when the page is hidden; the DetectLockStatus loop checks it after each send and
        /// ends once it is true.
        /// </summary>
        public bool exitFlag;
        /// <summary>
        /// Index chosen in tb_lock_mode; it is passed to GetSendSubLockFlag and CMD_LOAD_RcPage, so
        /// it only takes effect on the next lock, unlock or settings send.
        /// </summary>
        public int modeSel;
        /// <summary>
        /// Generation counter for DetectLockStatus: each call takes a new number and an older loop
        /// exits when it sees the counter has moved on; volatile so the background loop reads the
        /// latest value.
        /// </summary>
        private volatile int detectGen;

        /// <summary>
        /// Per-brand model names for the two sub-device types; GetRva200Name, GetRvc1000Name and
        /// GetDefaultSettingDevName pick from them by brand code.
        /// </summary>
        public string MELDARIA_RVA200 = "M-802RC";
        public string BRIDEFEN_RVA200 = "DZ-CTL2OUT";
        public string FOX_RVA200 = "MPX-430VS";
        public string TORDEDEX_RVA200 = "TMX-200RVA";
        public string OEM_RVA200 = "RVA-200";
        public string MELDARIA_RVC1000 = "M-800RC";
        public string BRIDEFEN_RVC1000 = "DZ-CTL";
        public string FOX_RVC1000 = "MPX-420V";
        public string TORDEDEX_RVC1000 = "TMX-1000RVC";
        public string OEM_RVC1000 = "RVC-1000";
        /// <summary>
        /// Default extension, file filter and folder for saved settings; init calls FreshStrLogo,
        /// which replaces these initial values with names for the current brand.
        /// </summary>
        public string Def_RVA200 = "M-800RC";
        public string Def_RVC1000 = "M-802RC";
        public string RVC1000_Filter = "M-800RC File(*.RC)|*.RC";
        public string RVA200_Filter = "M-802RC File(*.RC2)|*.RC2";
        public string RVC1000_Path = AppDomain.CurrentDomain.BaseDirectory + "M800RC";
        public string RVA200_Path = AppDomain.CurrentDomain.BaseDirectory + "M802RC";
        public int appID = 0;
        /// <summary>
        /// Version threshold for HiddenBtnNames: a device reporting version 28 has its 24 name
        /// buttons collapsed, one reporting 29 or more has them shown.
        /// </summary>
        public int VER = 29;

        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;
        private DeviceManager devManager;
        private ChannelManager chManager;
        private Command command;
        private Connect connect;
        private DanteConn danteConn;
        private Device device;
        /// <summary>
        /// Main device at devManager.curDevPos; its lockFlag decides whether the editing controls
        /// are enabled, and its m_ChanelEdit link flags decide which channels toggle in pairs.
        /// </summary>
        private Device mainDev;
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// The 36 toggle buttons cb_0 to cb_35, indexed the same as Rva200_Status and tagged with
        /// that index.
        /// </summary>
        private List<Button> checkList;
        /// <summary>
        /// The 24 channel-name buttons btn_0 to btn_23, indexed the same as devManager.strChNames.
        /// </summary>
        private List<Button> btnList;
        /// <summary>
        /// The three row checkboxes cb_all_0 to cb_all_2; box g mirrors Rva200_Status entries 12g
        /// to 12g+11.
        /// </summary>
        private List<CheckBox> allSelectList;

        /// <summary>
        /// InitializeComponent must run before init, because initWidget looks up the named XAML
        /// elements with FindName.
        /// </summary>
        public RcPage() {
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Rebuilds names, filters and folders from the brand code: the RVA200 filter becomes the
        /// chosen model name followed by " File(*.RC2)|*.RC2", and its folder becomes the base
        /// directory plus that name. initDirectory must run after this so the folders are created
        /// under the new names.
        /// </summary>
        public void FreshStrLogo(int logo) {
            string rva200Name = GetRva200Name(logo);
            string rvc1000Name = GetRvc1000Name(logo);
            Def_RVA200 = rva200Name;
            Def_RVC1000 = rvc1000Name;
            RVC1000_Filter = rvc1000Name + " File(*.RC)|*.RC";
            RVA200_Filter = rva200Name + " File(*.RC2)|*.RC2";
            RVC1000_Path = AppDomain.CurrentDomain.BaseDirectory + rvc1000Name;
            RVA200_Path = AppDomain.CurrentDomain.BaseDirectory + rva200Name;
        }

        /// <summary>
        /// Maps a brand code to the RVA200 model name; an unknown code falls back to the MELDARIA_
        /// name.
        /// </summary>
        public string GetRva200Name(int logo) {
            if (logo == DeviceManager.MELDARIA) return MELDARIA_RVA200;
            else if (logo == DeviceManager.BRIDEFEN) return BRIDEFEN_RVA200;
            else if (logo == DeviceManager.FOX) return FOX_RVA200;
            else if (logo == DeviceManager.TORDEDEX) return TORDEDEX_RVA200;
            else if (logo == DeviceManager.OEM) return OEM_RVA200;
            else return MELDARIA_RVA200;
        }

        /// <summary>
        /// Same mapping for the RVC1000 model name, with the same fallback.
        /// </summary>
        public string GetRvc1000Name(int logo) {
            if (logo == DeviceManager.MELDARIA) return MELDARIA_RVC1000;
            else if (logo == DeviceManager.BRIDEFEN) return BRIDEFEN_RVC1000;
            else if (logo == DeviceManager.FOX) return FOX_RVC1000;
            else if (logo == DeviceManager.TORDEDEX) return TORDEDEX_RVC1000;
            else if (logo == DeviceManager.OEM) return OEM_RVC1000;
            else return MELDARIA_RVC1000;
        }

        /// <summary>
        /// Order matters: initData creates the lists and singletons that initWidget and
        /// FreshStrLogo use, the brand paths are set before initDirectory creates them, and
        /// initParam selects the device before the first recall is sent.
        /// </summary>
        public void init() {
            initData();
            initWidget();
            FreshStrLogo(devManager.logo);
            initEvent();
            initDirectory();
            initParam();
            SendCommRecall();
        }

        /// <summary>
        /// Dims and disables the whole gdMain grid while flag is true, and restores it otherwise.
        /// </summary>
        public void VersionLock(bool flag) {
            gdMain.IsEnabled = !flag;
            gdMain.Opacity = flag ? 0.7 : 1d;
        }

        /// <summary>
        /// Returns true when the device reports a version below 100.
        /// </summary>
        public bool CheckVersion(Device device) {
            return device.Version < 100;
        }

        /// <summary>
        /// Hooks window messages and visibility changes; the visibility handler arms and stops the
        /// lock-detection loop.
        /// </summary>
        public void initEvent() {
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        /// <summary>
        /// Creates both settings folders if they are missing; a failure is only logged, and the
        /// save and open dialogs still use these paths.
        /// </summary>
        public void initDirectory() {
            try {
                if (!Directory.Exists(RVC1000_Path)) {
                    Directory.CreateDirectory(RVC1000_Path);
                }
                if (!Directory.Exists(RVA200_Path)) {
                    Directory.CreateDirectory(RVA200_Path);
                }
            } catch (Exception) {
                ConsoleUtil.Log("RVC1000_Path異常==" + RVC1000_Path);
            }
        }

        /// <summary>
        /// Dispatches window messages: 500 carries a sub-code in preWph, 601 reports a finished
        /// rename and 613 a lock change on a device. Each payload is read by marshalling lParam
        /// into a COPYDATASTRUCT.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e) {
            if (e.Message == 500) {
                COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                switch (data.preWph) {
                    // Code 96 repaints from the device, turns lock detection back on after
                    // SendCmdToDevice paused it, and sends MainWindow code 609 with 1. The first
                    // 96 after the page is shown also starts the DetectLockStatus loop.
                    case 96:
                        FreshAllDatas();
                        devManager.detectLockFlag = true;
                        if (firstFlag) {
                            firstFlag = false;
                            DetectLockStatus();
                        }
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
                        break;
                    // Code 102 reselects the current sub-device and asks it for its settings
                    // again.
                    case 102:
                        initParam();
                        SendCommRecall();
                        break;
                    // Code 104 sends an unlock with the flag built for the selected lock mode; in
                    // mode 2 nothing is sent, so the device is marked unlocked here and the lock
                    // UI repainted.
                    case 104:
                        int unlockFlag = device.GetSendSubLockFlag(modeSel, 0);
                        SendLockCmd(UNLOCK, unlockFlag);
                        if (Conn.mode == 2) {
                            device.lockFlag = 0;
                            changeLockStatus(mainDev.lockFlag, 0);
                        }
                        break;
                    // Code 103 sends the settings with the password status text; in mode 2 the
                    // pending password is copied straight onto the device.
                    case 103:
                        SendCmdToDevice(NEW_PASS);
                        if (Conn.mode == 2) {
                            device.password = device.tempPassword;
                        }
                        break;
                    case 106:
                        FreshConnLed(device.Online);
                        break;
                    // Code 90 carries the channel index in preWpl and relabels just that name
                    // button.
                    case 90:
                        int pos = data.preWpl;
                        FreshBtnChNames(pos);
                        break;
                    case 593:
                        SendCommRecall();
                        break;
                    // Code 615 follows a change of the current sub-device, but repaints only when
                    // it is one of the two device types this page handles.
                    case 615:
                        ConsoleUtil.Log("CHANGE_DEMO_SUB_DEV.................");
                        if (devManager.curSubDevice.AppId == DeviceManager.RVA_200_ID || devManager.curSubDevice.AppId == DeviceManager.RVC1000_ID) {
                            FreshAllDatas();
                            FreshAllBtnChNames();
                            ConsoleUtil.Log("Change Rc Page device id===" + devManager.curSubDevice.DeviceId + "===APPid===" + devManager.curSubDevice.AppId);
                        }
                        break;
                }
            } else if (e.Message == 601) {
                COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                if (Conn.mode == 2) {
                    if (data.preWph == 0) {
                        device.DeviceName = device.TempDevName;
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                        btnDevice.Content = device.TempDevName;
                    } else {
                        btnList[chPos].Content = devManager.strChNames[chPos];
                    }
                } else {
                    if (data.preWph == 0) {
                        device.DeviceName = device.TempDevName;
                        btnDevice.Content = device.TempDevName;
                    } else {
                        btnList[chPos].Content = devManager.strChNames[chPos];
                    }
                }
            } else if (e.Message == 613) {
                COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                int remoteDevId = data.preWph;
                ConsoleUtil.Log("remote devId====" + data.preWph + "====native devId==" + device.DeviceId + "====lockMode====" + device.lockMode);
                if (remoteDevId == device.DeviceId) {
                    changeLockStatus(mainDev.lockFlag, device.lockFlag);
                }
            }
        }

        /// <summary>
        /// On show, clears exitFlag, arms the start of lock detection for the next code 96 and
        /// reloads the main device. On hide, sets exitFlag so a running detection loop ends, and
        /// sends MainWindow code 609 with 1.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                firstFlag = true;
                devManager.detectLockFlag = true;
                exitFlag = false;
                mainDev = devManager.GetMainDev(devManager.curDevPos);
                ConsoleUtil.Log("rc page main Dev lockFlag==================" + mainDev.lockFlag);
            } else {
                firstFlag = false;
                exitFlag = true;
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
            }
        }

        /// <summary>
        /// Sets each row checkbox from its twelve statuses: group 1 covers entries 12 to 23 and is
        /// ticked only when checkArray returns 1 for that range.
        /// </summary>
        public void ChangeAllCheckboxSelect(Device device) {
            if (device != null) {
                for (int group = 0; group < allSelectList.Count; group++) {
                    int start = group * 12;
                    int end = start + 12;
                    allSelectList[group].IsChecked = checkArray(device, group, start, end) != 0;
                }
            }
        }

        /// <summary>
        /// Finds the row of one status index and recomputes only that row's checkbox; pos 30 gives
        /// start 24, end 36 and group 2.
        /// </summary>
        public void ChangeOneCheckboxSelect(Device device, int pos) {
            if (device != null) {
                int start = 0;
                int end = 0;
                int group = 0;
                if (pos < 12) {
                    start = 0;
                    group = 0;
                } else if (pos >= 12 && pos < 24) {
                    start = 12;
                    group = 1;
                } else {
                    start = 24;
                    group = 2;
                }
                end = start + 12;
                allSelectList[group].IsChecked = checkArray(device, group, start, end) != 0;
            }
        }

        /// <summary>
        /// Returns 1 when the row counts as fully selected, else 0. For rows 0 and 1, the first
        /// zero entry returns 0 and reaching the last index returns 1. For row 2 it returns 0 when
        /// none of entries 12 to 23 is on; otherwise it only counts entries whose counterpart
        /// twelve below is on. With 12 and 13 on, 24 on and 25 off it returns 0; if 13 were off, 25
        /// being off would not count.
        /// </summary>
        public int checkArray(Device device, int selPos, int start, int end) {
            ConsoleUtil.Log("start======" + start + "===end====" + end);
            for (int i = start; i < end; i++) {
                if (selPos == 0 || selPos == 1) {
                    if (device.Rva200_Status[i] == 0) return 0;
                    if (i == end - 1) return 1;
                } else {
                    if (IsOutputNoneSelect()) return 0;
                    int outputPos = i - 12;
                    if (device.Rva200_Status[i] == 0 && device.Rva200_Status[outputPos] == 1) return 0;
                    if (i == end - 1) return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs only in mode 1. It starts a background loop that sends CMD_SUB_LOCK with the
        /// device's current lock flag every two seconds while devManager.detectLockFlag is true.
        /// The loop sends before it checks whether to stop, and it ends once exitFlag is set or a
        /// later call has changed detectGen, so a newer call retires the older loop at that loop's
        /// next check.
        /// </summary>
        public void DetectLockStatus() {
            if (Conn.mode == 1) {
                int gen = ++detectGen;
                Task.Factory.StartNew(() => {
                    while (true) {
                        if (devManager.detectLockFlag) {
                            ConsoleUtil.Log("send detect --------==Rc");
                            danteConn.NotifySendThread(command.CMD_SUB_LOCK(1, device.lockFlag));
                        }
                        if (exitFlag || gen != detectGen) {
                            return;
                        }
                        System.Threading.Thread.Sleep(2000);
                    }
                });
            }
        }

        /// <summary>
        /// True only when none of entries 12 to 23 equals 1; while it is true, the page refuses to
        /// turn on anything in the third row.
        /// </summary>
        public bool IsOutputNoneSelect() {
            for (int i = 12; i < 24; i++) {
                if (device.Rva200_Status[i] == 1) {
                    return false;
                }
                if (i == 23) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Paints the connection indicator with brush 5 when flag is 0 and brush 2 for any other
        /// value.
        /// </summary>
        public void FreshConnLed(int flag) {
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(5) : BrushUtil.GetBrush(2);
        }

        /// <summary>
        /// Takes DeviceManager.curSubDevice as the page's device, shows its name and ids, and
        /// points the Command singleton at it so later commands are built for this device. A null
        /// sub-device leaves the screen unchanged.
        /// </summary>
        public void initParam() {
            device = devManager.curSubDevice;
            if (device != null) {
                btnDevice.Content = device.DeviceName;
                tb_title_name.Text = str_conn;
                tb_devid_value.Text = device.StrDevId;
                tb_appid_value.Text = device.AppId.ToString();
                command.FreshDevice(device);
                FreshConnLed(device.Online);
            }
        }

        /// <summary>
        /// Asks the device for its stored settings. Mode 0 needs a live Connect link and a device
        /// whose VerLock is false; it sends on a task and holds MainWindow's code 100 state for
        /// three seconds before clearing it with 0. Mode 1 sends code 100 with 1, waits a second,
        /// sends, then calls CheckResend with slot 2 and 3000; this branch does not send code 100
        /// with 0 itself. Any other mode only repaints from memory.
        /// </summary>
        public void SendCommRecall() {
            device = devManager.curSubDevice;
            mainDev = devManager.GetMainDev(devManager.curDevPos);
            if (Conn.mode == 0) {
                if (connect.conn) {
                    if (device != null) {
                        if (!device.VerLock) {
                            Task task = new Task(() => {
                                chManager.loadMsg = LOADING;
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                                if (connect.conn) {
                                    connect.NotifySendThread(command.CMD_RECALL());
                                }
                                System.Threading.Thread.Sleep(3000);
                            });
                            task.Start();
                            // Task.WhenAll on the single task runs the continuation after it, so
                            // the progress state is cleared once the three-second pause has
                            // passed.
                            Task.WhenAll(task).ContinueWith(t => {
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                            });
                        }
                    }
                }
            } else if (Conn.mode == 1) {
                if (device != null) {
                    if (!device.VerLock) {
                        chManager.loadMsg = LOADING;
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                        Task.Factory.StartNew(() => {
                            try {
                                // Exceptions in this background send are only logged with their
                                // stack trace.
                                System.Threading.Thread.Sleep(1000);
                                danteConn.NotifySendThread(command.CMD_RECALL());
                                danteConn.CheckResend(2, command.CMD_RECALL(), 3000);
                            } catch (Exception e) {
                                ConsoleUtil.Log(e.StackTrace.ToString());
                            }
                        });
                    }
                }
            } else if (device != null) {
                ConsoleUtil.Log("send recall......maindev..........");
                FreshAllDatas();
            }
        }

        /// <summary>
        /// Repaints every control from DeviceManager.curSubDevice and the lock state from mainDev,
        /// so both must be set before it is called; SendCommRecall and the visibility handler set
        /// mainDev.
        /// </summary>
        public void FreshAllDatas() {
            device = devManager.curSubDevice;
            FreshAllBtnSelect(device);
            ChangeAllCheckboxSelect(device);
            btnDevice.Content = device.DeviceName;
            tb_title_name.Text = str_conn;
            tb_devid_value.Text = device.StrDevId;
            tb_appid_value.Text = device.AppId.ToString();
            ConsoleUtil.Log("lock====" + device.lockFlag + "===devicename==" + device.DeviceName);
            cb_screen_saver.IsChecked = device.ScreenSaver != 0;
            FreshSpLockTimeValue(device.ScreenSaverTime);
            FreshLockMode(device.lockMode);
            ConsoleUtil.Log("mainDev============" + mainDev + "==========device==========" + device);
            // The main device's lock decides whether the controls are enabled; the sub-device's
            // lock only sets the lock button's label.
            changeLockStatus(mainDev.lockFlag, device.lockFlag);
        }

        /// <summary>
        /// The device's lockMode is used directly as the combo box index.
        /// </summary>
        public void FreshLockMode(int lockMode) {
            tb_lock_mode.SelectedIndex = lockMode;
        }

        public void FreshScreenSaver() {
            if (device != null) {
                cb_screen_saver.IsChecked = device.ScreenSaver != 0;
            }
        }

        /// <summary>
        /// Enables the lock-time spinner only when flag is 1.
        /// </summary>
        public void changeScreenTimeEnable(int flag) {
            sp_lock_time.IsEnabled = flag == 1;
        }

        /// <summary>
        /// Relabels every name button from devManager.strChNames, which must have at least as many
        /// entries as btnList.
        /// </summary>
        public void FreshAllBtnChNames() {
            for (int i = 0; i < btnList.Count(); i++) {
                btnList[i].Content = devManager.strChNames[i];
            }
        }

        /// <summary>
        /// Relabels one name button once the list is filled; chPos must be within 0 to 23.
        /// </summary>
        public void FreshBtnChNames(int chPos) {
            if (btnList != null && btnList.Count > 0) {
                btnList[chPos].Content = devManager.strChNames[chPos];
            }
        }

        /// <summary>
        /// Creates the control lists, fetches the shared singletons and registers the message
        /// receiver under "RcPage".
        /// </summary>
        public void initData() {
            allSelectList = new List<CheckBox>();
            btnList = new List<Button>();
            checkList = new List<Button>();
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            devManager = DeviceManager.getInstance();
            m_MsgRecver = new MessageReceiver("RcPage", null);
            saveDialog = new SaveFileDialog();
            openDialog = new OpenFileDialog();
        }

        /// <summary>
        /// Wires the XAML controls by name and tags each with its index, so the shared click
        /// handlers can tell which one fired; a name missing from the XAML makes the Tag assignment
        /// that follows throw.
        /// </summary>
        public void initWidget() {
            for (int i = 0; i < 36; i++) {
                string name = string.Format("cb_{0}", i);
                Button checkBtn = (Button)this.FindName(name);
                checkBtn.Tag = i;
                checkBtn.Click += Check_Click;
                checkList.Add(checkBtn);
            }
            for (int i = 0; i < 24; i++) {
                string name = string.Format("btn_{0}", i);
                Button nameBtn = (Button)this.FindName(name);
                nameBtn.Tag = i;
                nameBtn.Click += ChangName_Click;
                btnList.Add(nameBtn);
            }
            for (int i = 0; i < 3; i++) {
                string name = string.Format("cb_all_{0}", i);
                CheckBox allCheck = (CheckBox)this.FindName(name);
                allCheck.Tag = i;
                allCheck.Click += All_Check_Click;
                allSelectList.Add(allCheck);
            }
            // The spinner raises onSpinChangeLockTime on clicks, and uses lockTime_onStrToValue to
            // turn typed text into a value.
            sp_lock_time.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeLockTime);
            sp_lock_time.onStrToValue += new SpinnerControl.StrToValue(lockTime_onStrToValue);
            tb_lock_mode.ItemsSource = Tables.LockMode;
            tb_lock_mode.setSelectindex(0);
            tb_lock_mode.SelectionChanging += new SelectionChangingEventHandler(TComboBox_TimeModeChange);
        }

        /// <summary>
        /// Parses typed text and replaces it with the entry of Tables.LOCK_TIME_MAX at the index
        /// CommonUtil.search returns; text that is not a number gives value 0 and false.
        /// </summary>
        private bool lockTime_onStrToValue(out int value, string str) {
            int parsed;
            if (int.TryParse(str, out parsed)) {
                int index = CommonUtil.search(Tables.LOCK_TIME_MAX, Tables.LOCK_TIME_MAX.Length, (double)parsed);
                value = Tables.LOCK_TIME_MAX[index];
                return true;
            } else {
                value = 0;
                return false;
            }
        }

        /// <summary>
        /// Stores the spinner value on the device and repaints the spinner; nothing is sent here.
        /// </summary>
        private void onSpinChangeLockTime(object sender, int cvalue, EQFragType etype, int itg, EventArgs e) {
            if (device != null) {
                device.ScreenSaverTime = cvalue;
            }
            FreshSpLockTimeValue(cvalue);
        }

        /// <summary>
        /// Remembers the chosen lock mode in modeSel only while a device is selected; nothing is
        /// sent here.
        /// </summary>
        private void TComboBox_TimeModeChange(object sender, SelectionChangingEventArgs e) {
            TComboBox comboBox = sender as TComboBox;
            int selIndex = comboBox.SelectedIndex;
            if (device != null) {
                modeSel = selIndex;
                ConsoleUtil.Log("sel pos==========" + selIndex);
            }
        }

        /// <summary>
        /// Row checkbox click: a click on row 2 is undone with a message while none of entries 12
        /// to 23 is on. Otherwise the tick is applied to the row's statuses and every button and
        /// row box is repainted, since changes to rows 1 and 2 affect each other.
        /// </summary>
        private void All_Check_Click(object sender, RoutedEventArgs e) {
            CheckBox checkBox = sender as CheckBox;
            int pos = Convert.ToInt16(checkBox.Tag);
            if (pos == 2) {
                if (IsOutputNoneSelect()) {
                    checkBox.IsChecked = false;
                    MessageBox.Show("Please select at least one output channel first ! ");
                    return;
                }
            }
            int selAll = checkBox.IsChecked == true ? 1 : 0;
            FreshAllSelectCheckBox(pos, selAll);
            FreshAllBtnSelect(device);
            ChangeAllCheckboxSelect(device);
        }

        /// <summary>
        /// Sets the spinner value and its text from Tables.LockTime, so value must be a valid index
        /// into that table.
        /// </summary>
        public void FreshSpLockTimeValue(int value) {
            ConsoleUtil.Log("sp Value============" + value);
            sp_lock_time.Value = value;
            sp_lock_time.valueTxt = Tables.LockTime[value];
        }

        /// <summary>
        /// Applies a row-wide select or clear. Row 0 sets entries 0 to 11. Row 1 sets entries 12 to
        /// 23 and, when clearing, also clears the dependent entries 24 to 35. Row 2 clears freely,
        /// but on select only turns on an entry whose counterpart twelve below is on: i 27 checks
        /// entry 15.
        /// </summary>
        public void FreshAllSelectCheckBox(int pos, int selAll) {
            if (device != null) {
                int start = pos * 12;
                for (int i = start; i < start + 12; i++) {
                    if (pos == 0) {
                        device.Rva200_Status[i] = selAll;
                    } else if (pos == 1) {
                        int functionPos = i + 12;
                        device.Rva200_Status[i] = selAll;
                        if (selAll == 0) device.Rva200_Status[functionPos] = selAll;
                    } else {
                        if (selAll == 0) {
                            device.Rva200_Status[i] = selAll;
                        } else {
                            int outputPos = i - 12;
                            if (device.Rva200_Status[outputPos] == 1) {
                                device.Rva200_Status[i] = 1;
                            } else {
                                device.Rva200_Status[i] = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows all 24 name buttons when device.Version is at least VER and collapses them
        /// otherwise.
        /// </summary>
        public void HiddenBtnNames(Device device) {
            if (device != null) {
                for (int i = 0; i < 24; i++) {
                    btnList[i].Visibility = device.Version >= VER ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private void ChangName_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Toggle button click. Entries 0 to 11 flip, and when the main device marks the channel as
        /// linked, the entry from GetLinkPos takes the same value. Entries 12 to 23 flip as well;
        /// turning one off also clears its dependent entry twelve above, and a linked partner gets
        /// the same treatment. Entries 24 to 35 flip only while the entry twelve below is on;
        /// otherwise a message is shown and nothing is repainted.
        /// </summary>
        private void Check_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            int pos = Convert.ToInt16(button.Tag);
            Device main = devManager.GetMainDev(devManager.curDevPos);
            if (pos >= 0 && pos < 12) {
                int link = main.m_ChanelEdit[pos].link;
                device.Rva200_Status[pos] = device.Rva200_Status[pos] != 0 ? 0 : 1;
                if (link == 1) {
                    int linkPos = device.GetLinkPos(pos);
                    device.Rva200_Status[linkPos] = device.Rva200_Status[pos];
                    FreshBtnSelect(linkPos, device.Rva200_Status[linkPos]);
                }
            } else if (pos >= 12 && pos < 24) {
                int link = main.m_ChanelEdit[pos].link;
                int linkPos = device.GetLinkPos(pos);
                int functionPos = pos + 12;
                int linkFunctionPos = linkPos + 12;
                device.Rva200_Status[pos] = device.Rva200_Status[pos] != 0 ? 0 : 1;
                if (device.Rva200_Status[pos] == 0) {
                    device.Rva200_Status[functionPos] = 0;
                    FreshBtnSelect(functionPos, device.Rva200_Status[functionPos]);
                    ChangeOneCheckboxSelect(device, functionPos);
                }
                if (link == 1) {
                    device.Rva200_Status[linkPos] = device.Rva200_Status[pos];
                    FreshBtnSelect(linkPos, device.Rva200_Status[linkPos]);
                    if (device.Rva200_Status[linkPos] == 0) {
                        device.Rva200_Status[linkFunctionPos] = 0;
                        FreshBtnSelect(linkFunctionPos, device.Rva200_Status[linkFunctionPos]);
                        ChangeOneCheckboxSelect(device, linkFunctionPos);
                    }
                }
            } else {
                int outputPos = pos - 12;
                if (device.Rva200_Status[outputPos] == 1) {
                    device.Rva200_Status[pos] = device.Rva200_Status[pos] != 0 ? 0 : 1;
                } else {
                    MessageBox.Show("Please select the output channel first !");
                    return;
                }
            }
            // The clicked button and all row boxes are repainted last, after any linked or
            // dependent entries have been updated and repainted one by one.
            FreshBtnSelect(pos, device.Rva200_Status[pos]);
            ChangeAllCheckboxSelect(device);
        }

        /// <summary>
        /// True for any index outside 24 to 35; inside that range, true only when the entry twelve
        /// below is on.
        /// </summary>
        public bool IsFuntionCanSelect(int pos) {
            if (pos >= 24 && pos < 36) {
                int outputPos = pos - 12;
                if (device.Rva200_Status[outputPos] == 1) {
                    return true;
                } else {
                    return false;
                }
            } else return true;
        }

        /// <summary>
        /// Colours one toggle button from its status flag.
        /// </summary>
        public void FreshBtnSelect(int pos, int flag) {
            BrushUtil.FreshBtnColor(checkList[pos], flag, 6);
        }

        /// <summary>
        /// Repaints every toggle button; Rva200_Status must not be longer than the 36 buttons in
        /// checkList.
        /// </summary>
        public void FreshAllBtnSelect(Device device) {
            if (device != null) {
                for (int i = 0; i < device.Rva200_Status.Length; i++) {
                    BrushUtil.FreshBtnColor(checkList[i], device.Rva200_Status[i], 6);
                }
            }
        }

        public void FreshAllBtnSelect(int pos, int flag) {
            BrushUtil.FreshBtnColor(checkList[pos], flag, 6);
        }

        /// <summary>
        /// Sends the settings only when at least one of entries 0 to 23 is on; the third row is not
        /// counted.
        /// </summary>
        private void Btn_Save_Click(object sender, RoutedEventArgs e) {
            if (CalculateCheckCount()) {
                SendCmdToDevice(SAVE);
            } else {
                MessageBox.Show("At least one Input or Output checkbox should be choosed !");
            }
        }

        /// <summary>
        /// Reload runs SendCommRecall, which in modes 0 and 1 asks the device again and in any
        /// other mode repaints from memory.
        /// </summary>
        private void Btn_Load_Click(object sender, RoutedEventArgs e) {
            SendCommRecall();
        }

        /// <summary>
        /// Reset to defaults: ResetData rewrites the in-memory settings before SendCmdToDevice
        /// builds its command from them. In mode 2 nothing is sent, so the default name and channel
        /// names are applied locally and the other pages are told to refresh.
        /// </summary>
        private void Btn_Def_Click(object sender, RoutedEventArgs e) {
            ResetData();
            SendCmdToDevice(DEF);
            if (Conn.mode == 2) {
                device.DeviceName = GetDefaultSettingDevName(device.AppId, devManager.logo);
                devManager.ResetStrChName();
                FreshAllBtnChNames();
                FreshAllDatas();
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
            }
        }

        /// <summary>
        /// Turns every status on and sets the defaults: the default name as pending TempDevName,
        /// screen saver on, pending lock flag 0, lock mode 1 and time index 1.
        /// </summary>
        public void ResetData() {
            for (int i = 0; i < device.Rva200_Status.Length; i++) {
                device.Rva200_Status[i] = 1;
            }
            device.TempDevName = GetDefaultSettingDevName(device.AppId, devManager.logo);
            device.ScreenSaver = 1;
            device.tempLockFlag = 0;
            device.lockMode = 1;
            device.ScreenSaverTime = 1;
        }

        /// <summary>
        /// Default device name for a device type and brand: RVA_200_ID gets an RVA200 name, any
        /// other app id an RVC1000 name, and a brand code not matched here gets the BRIDEFEN_ name.
        /// </summary>
        public string GetDefaultSettingDevName(int appId, int logo) {
            if (appId == DeviceManager.RVA_200_ID) {
                if (logo == DeviceManager.MELDARIA) return MELDARIA_RVA200;
                else if (logo == DeviceManager.FOX) return FOX_RVA200;
                else if (logo == DeviceManager.TORDEDEX) return TORDEDEX_RVA200;
                else if (logo == DeviceManager.OEM) return OEM_RVA200;
                else return BRIDEFEN_RVA200;
            } else {
                if (logo == DeviceManager.MELDARIA) return MELDARIA_RVC1000;
                else if (logo == DeviceManager.FOX) return FOX_RVC1000;
                else if (logo == DeviceManager.TORDEDEX) return TORDEDEX_RVC1000;
                else if (logo == DeviceManager.OEM) return OEM_RVC1000;
                else return BRIDEFEN_RVC1000;
            }
        }

        /// <summary>
        /// True when any of entries 0 to 11 or 12 to 23 equals 1; each loop stops at its first hit.
        /// </summary>
        public bool CalculateCheckCount() {
            int count = 12;
            bool inputSelected = false;
            bool outputSelected = false;
            for (int i = 0; i < count; i++) {
                if (device.Rva200_Status[i] == 1) {
                    inputSelected = true;
                    break;
                }
            }
            for (int i = 12; i < 2 * count; i++) {
                if (device.Rva200_Status[i] == 1) {
                    outputSelected = true;
                    break;
                }
            }
            return inputSelected | outputSelected;
        }

        /// <summary>
        /// Saves the settings to a binary file, choosing folder, filter and default extension by
        /// the device's app id; any id other than RVA_200_ID uses the RVC1000 set.
        /// </summary>
        private void Btn_Save_Pc_Click(object sender, RoutedEventArgs e) {
            saveDialog.Reset();
            if (device.AppId == DeviceManager.RVA_200_ID) {
                saveDialog.InitialDirectory = RVA200_Path;
                saveDialog.Filter = RVA200_Filter;
                saveDialog.DefaultExt = Def_RVA200;
                ConsoleUtil.Log("RVA200 save");
            } else {
                saveDialog.InitialDirectory = RVC1000_Path;
                saveDialog.Filter = RVC1000_Filter;
                saveDialog.DefaultExt = Def_RVC1000;
                ConsoleUtil.Log("RVC1000 save");
            }
            if (saveDialog.ShowDialog() == true) {
                string fileName = saveDialog.FileName;
                SubSerializable sub = CopyToSubSerializable(device);
                FileIOUtility.WriteToBinaryFile<SubSerializable>(fileName, sub, false);
            }
        }

        /// <summary>
        /// Flips the screen-saver flag between 0 and 1 on the device only; nothing is sent until
        /// the settings are sent.
        /// </summary>
        private void Check_Screen_Save_Click(object sender, RoutedEventArgs e) {
            device.ScreenSaver = device.ScreenSaver != 0 ? 0 : 1;
        }

        /// <summary>
        /// Loads settings from a file into the current device and sends them with the loading
        /// status text; in mode 2 this page and the other pages are refreshed locally instead.
        /// </summary>
        private void Btn_Open_Pc_Click(object sender, RoutedEventArgs e) {
            if (device.AppId == DeviceManager.RVA_200_ID) {
                openDialog.InitialDirectory = RVA200_Path;
                openDialog.Filter = RVA200_Filter;
            } else {
                openDialog.InitialDirectory = RVC1000_Path;
                openDialog.Filter = RVC1000_Filter;
            }
            if (openDialog.ShowDialog() == true) {
                string fileName = openDialog.FileName;
                if (File.Exists(fileName)) {
                    SubSerializable sub = FileIOUtility.ReadFromBinaryFile<SubSerializable>(fileName);
                    CopyToCurrentDevice(sub);
                    SendCmdToDevice(LOADING);
                    if (Conn.mode == 2) {
                        FreshAllDatas();
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Lock button, refused in mode 2. When the device is unlocked, it sets selLockFlag and
        /// sends a lock built from the selected mode. When it is locked, it opens SubLockWindow;
        /// the unlock itself is sent by the code-104 message handler.
        /// </summary>
        private void Btn_lock_Click(object sender, RoutedEventArgs e) {
            if (Conn.mode == 2) {
                MessageBox.Show(StringUtil.CONN_FIRST);
            } else {
                if (device.lockFlag == 0) {
                    device.selLockFlag = 1;
                    SendLockCmd(LOCKING, device.GetSendSubLockFlag(modeSel, 1));
                } else {
                    SubLockWindow lockWindow = new SubLockWindow();
                    lockWindow.ShowDialog();
                }
            }
        }

        private void GdRoot_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        }

        /// <summary>
        /// Sends the page's settings. Mode 0 sends CMD_LOAD_RcPage, waits two seconds, arms
        /// CheckResend slot 14 with a recall and 8000, then sends the recall. Mode 1 first sends
        /// CMD_CLEAR_BUFF for the main device, waits, sets slot 14, queues the load command in two
        /// pieces cut with 93, pauses lock polling and sends MainWindow code 609 with 0, then after
        /// a second runs the multi-send timer for 93. Any other mode sends nothing.
        /// </summary>
        public void SendCmdToDevice(string content) {
            if (Conn.mode == 0) {
                Task task = new Task(() => {
                    chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    connect.NotifySendThread(command.CMD_LOAD_RcPage(device, modeSel));
                    System.Threading.Thread.Sleep(2000);
                    connect.CheckResend(14, command.CMD_RECALL(), 8000);
                    connect.NotifySendThread(command.CMD_RECALL());
                });
                task.Start();
            } else if (Conn.mode == 1) {
                Task.Factory.StartNew(() => {
                    chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    danteConn.NotifySendMulThread(command.CMD_CLEAR_BUFF(mainDev), 4);
                    System.Threading.Thread.Sleep(2000);
                    danteConn.changeBool(14, true);
                    byte[] data = command.CMD_LOAD_RcPage(device, modeSel);
                    for (int i = 0; i < 2; i++) {
                        danteConn.AddCmd(command.GetCutSendData(device, 93, data, i));
                    }
                    // Lock polling stays paused from here until a code-96 message turns
                    // detectLockFlag back on.
                    devManager.detectLockFlag = false;
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                    System.Threading.Thread.Sleep(1000);
                    danteConn.executeMulTimer(93);
                });
            }
        }

        /// <summary>
        /// Sends CMD_SUB_LOCK with the given flag and holds the progress state for 1.5 s in mode 0
        /// or 2.5 s in mode 1. In mode 1, resend slot 25 is set before sending; if it is still set
        /// when the wait ends, it is cleared and a failure message is shown on the UI thread
        /// through CommonUtil.Echo. Mode 2 sends nothing.
        /// </summary>
        public void SendLockCmd(string content, int lockFlag) {
            if (Conn.mode == 0) {
                Task task = new Task(() => {
                    chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    connect.NotifySendThread(command.CMD_SUB_LOCK(0, lockFlag));
                    System.Threading.Thread.Sleep(1500);
                });
                task.Start();
                Task.WhenAll(task).ContinueWith(t => {
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                });
            } else if (Conn.mode == 1) {
                Task task = new Task(() => {
                    chManager.loadMsg = content;
                    danteConn.changeBool(25, true);
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    danteConn.NotifySendMulThread(command.CMD_SUB_LOCK(0, lockFlag));
                    System.Threading.Thread.Sleep(2500);
                });
                task.Start();
                Task.WhenAll(task).ContinueWith(t => {
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    if (danteConn.getResendFlag(25)) {
                        danteConn.changeBool(25, false);
                        CommonUtil.Echo(this, new Action(() => {
                            MessageBox.Show("Operation fail , please try again !");
                        }));
                    }
                });
            }
        }

        /// <summary>
        /// Sends a recall over the link Conn.mode selects and clears the progress state after two
        /// seconds; in mode 2 only the progress messages are sent.
        /// </summary>
        public void SendRecallToDevice(string content) {
            Task task = new Task(() => {
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                if (Conn.mode == 0) {
                    connect.NotifySendThread(command.CMD_RECALL());
                } else if (Conn.mode == 1) {
                    danteConn.NotifySendThread(command.CMD_RECALL());
                }
                System.Threading.Thread.Sleep(2000);
            });
            task.Start();
            Task.WhenAll(task).ContinueWith(t => {
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
            });
        }

        /// <summary>
        /// Password button, refused in mode 2; otherwise it opens SubPasswordWindow modally, and
        /// the code-103 handler sends the settings with the password status text.
        /// </summary>
        private void Btn_Pwd_Click(object sender, RoutedEventArgs e) {
            if (Conn.mode == 2) {
                MessageBox.Show(StringUtil.CONN_FIRST);
            } else {
                SubPasswordWindow passwordWindow = new SubPasswordWindow();
                passwordWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Opens SubNameWindow modally with 0; the device name is committed by the message 601
        /// handler when preWph is 0.
        /// </summary>
        private void Btn_Dev_Click(object sender, RoutedEventArgs e) {
            SubNameWindow nameWindow = new SubNameWindow(0);
            nameWindow.ShowDialog();
        }

        /// <summary>
        /// When mainLock is 1, every editing control is dimmed to 0.7 and disabled; any other value
        /// restores them all. The lock button's label follows the sub-device: lockFlag 1 shows
        /// "Unlock".
        /// </summary>
        public void changeLockStatus(int mainLock, int lockFlag) {
            if (mainLock == 1) {
                gd_sel.Opacity = 0.7;
                sp_button.Opacity = 0.7;
                tb_dev_title.Opacity = 0.7;
                btnDevice.Opacity = 0.7;
                cb_screen_saver.Opacity = 0.7;
                btnPwd.Opacity = 0.7;
                tb_lock_mode.Opacity = 0.7;
                sp_lock_time.Opacity = 0.7;
                btnLock.Opacity = 0.7;
                gd_sel.IsEnabled = false;
                sp_button.IsEnabled = false;
                tb_dev_title.IsEnabled = false;
                btnDevice.IsEnabled = false;
                cb_screen_saver.IsEnabled = false;
                btnPwd.IsEnabled = false;
                tb_lock_mode.IsEnabled = false;
                sp_lock_time.IsEnabled = false;
                btnLock.IsEnabled = false;
            } else {
                gd_sel.Opacity = 1d;
                sp_button.Opacity = 1d;
                tb_dev_title.Opacity = 1d;
                btnDevice.Opacity = 1d;
                cb_screen_saver.Opacity = 1d;
                tb_lock_mode.Opacity = 1d;
                sp_lock_time.Opacity = 1d;
                btnPwd.Opacity = 1d;
                btnLock.Opacity = 1d;
                gd_sel.IsEnabled = true;
                sp_button.IsEnabled = true;
                tb_dev_title.IsEnabled = true;
                btnDevice.IsEnabled = true;
                cb_screen_saver.IsEnabled = true;
                btnPwd.IsEnabled = true;
                tb_lock_mode.IsEnabled = true;
                sp_lock_time.IsEnabled = true;
                btnLock.IsEnabled = true;
            }
            btnLock.Content = lockFlag == 1 ? "Unlock" : "Lock";
        }

        /// <summary>
        /// Packs channel names, device name, statuses, screen-saver settings and lock flag for
        /// saving; the status array is shared with the device rather than copied.
        /// </summary>
        public SubSerializable CopyToSubSerializable(Device device) {
            SubSerializable sub = new SubSerializable();
            sub.RcChNames = devManager.strChNames;
            sub.DeviceName = device.DeviceName;
            sub.Rva200_Status = device.Rva200_Status;
            sub.ScreenSaver = device.ScreenSaver;
            sub.ScreenSaverTime = device.ScreenSaverTime;
            sub.lockFlag = device.lockFlag;
            return sub;
        }

        /// <summary>
        /// Applies loaded settings to the current device: the file's status array replaces the
        /// device's array, the name is set both directly and as the pending name, and the saved
        /// lock flag becomes only the pending tempLockFlag.
        /// </summary>
        public void CopyToCurrentDevice(SubSerializable sub) {
            devManager.strChNames = sub.RcChNames;
            device.Rva200_Status = sub.Rva200_Status;
            device.ScreenSaver = sub.ScreenSaver;
            device.ScreenSaverTime = sub.ScreenSaverTime;
            device.TempDevName = sub.DeviceName;
            device.DeviceName = sub.DeviceName;
            device.tempLockFlag = sub.lockFlag;
            ConsoleUtil.Log("subDevice Name=============" + sub.DeviceName);
        }
    }
}
