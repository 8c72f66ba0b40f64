/*
 * Drives a WPF page that edits the settings of the current sub device: which input, output,
 * routing and network channels, pages and DCA groups are enabled, its name, screen saver, lock
 * mode and lock state. The values live in the shared Device object from
 * DeviceManager.curSubDevice. Click handlers toggle its int arrays in place and repaint buttons
 * through BrushUtil, while FreshAllDatas repaints everything from those arrays. Conn.mode picks
 * how data is sent: mode 0 through Connect, mode 1 through DanteConn on background tasks with
 * timed waits, and mode 2 only updates this page and notifies other pages. Window messages
 * arriving through a MessageReceiver trigger recalls, full refreshes, name updates and lock
 * changes, and a polling task re-sends a lock command every two seconds while the page is visible;
 * settings can also be saved to and loaded from binary .RCT files through a SubSerializable
 * snapshot.
 */
using CommLibrary;
using CSFileIO;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// RctPage.xaml 的交互逻辑
    /// </summary>
    public partial class RctPage : Page
    {
        /// <summary>
        /// Prefix written into tb_title_name on every FreshAllDatas; it is static, so changing it
        /// affects every instance of the page.
        /// </summary>
        public static String str_conn = " Current Status: ";

        /// <summary>
        /// Model name chosen by FreshStrLogo from devManager.logo; it names the file folder, the
        /// file filter and the default extension, and ResetData and Btn_Default_Click use it as the
        /// reset device name.
        /// </summary>
        public String rctName;
        /// <summary>
        /// Candidate values for rctName, one per logo constant tested in GetRctName; the first one
        /// is also the fallback for an unknown logo.
        /// </summary>
        public String MELDARIA_RCT = "M-800RCT";
        public String BRIDEFEN_RCT = "DZ-PAD";
        public String FOX_RCT = "MPX-460P";
        public String TORDEDEX_RCT = "TMX-100D";
        public String OEM_RCT = "RVC-100D";

        /// <summary>
        /// Starting values only: init always calls FreshStrLogo before initDirectory, so all three
        /// are replaced and the folder that gets created uses the name from FreshStrLogo.
        /// </summary>
        public string Def_Rct = "M-800RCT";
        public string Rct_Path = AppDomain.CurrentDomain.BaseDirectory + "M800RCT";
        public string rctFilter = "M-800RCT File(*.RCT)|*.RCT";

        /// <summary>
        /// Status texts written into chManager.loadMsg just before the page posts message 500 with
        /// code 100 and flag 1 to MainWindow, so the waiting display can show which operation runs.
        /// </summary>
        public const String LOCKING = "Locking...";
        public const String SAVE = "Saving...";
        public const String UNLOCK = "Unlocking...";
        public const String NEW_PASS = "Password Setting...";
        public const String LOADING = "Loading...";
        public const String DEF = "Reset Default...";

        /// <summary>
        /// Shared singletons fetched in initData; the page reads connection and device state from
        /// them instead of keeping its own copy.
        /// </summary>
        private DeviceManager devManager;
        private ChannelManager chManager;
        private TaskExecute taskExecute;
        private Command command;
        private Connect connect;
        private DanteConn danteConn;
        /// <summary>
        /// device is the sub device edited here and is re-read from devManager.curSubDevice by
        /// SendCommRecall, FreshAllDatas and the name refreshes; mainDev is the main device at
        /// devManager.curDevPos, whose lockFlag decides whether the controls are enabled and whose
        /// m_ChanelEdit holds the channel links.
        /// </summary>
        private Device device;
        private Device mainDev;

        /// <summary>
        /// Receives the window messages handled by WindowMsg_receiverWndProc once initEvent has
        /// hooked it up.
        /// </summary>
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// checkList holds the 52 channel buttons cb_0 to cb_51: positions 0-11 map to RctVolIn,
        /// 12-23 to RctVolOut, 24-35 to RctRoutIn and 36-51 to RctNetIn, and each button's Tag
        /// equals its position in this list.
        /// </summary>
        private List<Button> checkList;
        /// <summary>
        /// pageCheckList holds page_cb_0 to page_cb_3, btnList the 24 channel name buttons, and
        /// dcaBtnList and dcaNameList the 8 DCA select and name buttons, each tagged with its
        /// zero-based index.
        /// </summary>
        private List<Button> pageCheckList;
        private List<Button> btnList;
        private List<Button> dcaBtnList;
        private List<Button> dcaNameList;

        /// <summary>
        /// allSelectList holds cb_all_0 to cb_all_2, one box per group as numbered by getCheckPos;
        /// the DCA box cb_all_3 is handled on its own. lbNameList holds the 16 labels whose
        /// visibility follows the same mode rule as the network input buttons.
        /// </summary>
        private List<CheckBox> allSelectList;
        private List<System.Windows.Controls.Label> lbNameList;
       

        /// <summary>
        /// Created once in initData and reused, so properties set on them carry over between
        /// openings.
        /// </summary>
        private Microsoft.Win32.SaveFileDialog saveDialog;
        private Microsoft.Win32.OpenFileDialog openDialog;

        /// <summary>
        /// firstFlag is set when the page becomes visible and cleared by the first message 96 after
        /// that, so only one DetectLockStatus loop starts per showing; exitFlag is set when the
        /// page is hidden and ends that loop.
        /// </summary>
        public Boolean firstFlag;
        public Boolean exitFlag;
        /// <summary>
        /// Generation number of the newest DetectLockStatus loop; volatile because background loops
        /// read it while the UI thread increments it.
        /// </summary>
        private volatile int detectGen;

        /// <summary>
        /// Index last chosen in tb_lock_mode; passed to CMD_LOAD_RCTPage and GetSendSubLockFlag
        /// whenever settings or lock commands are built.
        /// </summary>
        public int modeSel = 0;

        /// <summary>
        /// InitializeComponent has to run first because init looks up the XAML-named controls
        /// through FindName.
        /// </summary>
        public RctPage()
        {
            InitializeComponent();
            init();
        }
        /// <summary>
        /// Order matters: initData creates the lists and singletons that initWidget fills and
        /// FreshStrLogo reads, FreshStrLogo sets Rct_Path before initDirectory creates it, and the
        /// message handler is hooked before SendCommRecall asks the device for its data.
        /// </summary>
        public void init()
        {
            initData();
            initWidget();
            FreshStrLogo(devManager.logo);
            initEvent();
            initDirectory();
            SendCommRecall();
        }

        /// <summary>
        /// All file names derive from the logo; for a logo that matches no constant, rctName is the
        /// first model name, Rct_Path is the base directory plus that name, and rctFilter is that
        /// name followed by " File(*.RCT)|*.RCT", a single filter entry that lists only .RCT files.
        /// </summary>
        public void FreshStrLogo(int logo)
        {
            rctName = GetRctName(logo);
            Def_Rct = rctName;
            Rct_Path = AppDomain.CurrentDomain.BaseDirectory + rctName;
            rctFilter = rctName + " File(*.RCT)|*.RCT";
        }
        /// <summary>
        /// Compares logo with each DeviceManager constant in turn; any other value falls back to
        /// the first name constant.
        /// </summary>
        public String GetRctName(int logo)
        {
            if (logo == DeviceManager.MELDARIA) return MELDARIA_RCT;
            else if (logo == DeviceManager.BRIDEFEN) return BRIDEFEN_RCT;
            else if (logo == DeviceManager.FOX) return FOX_RCT;
            else if (logo == DeviceManager.TORDEDEX) return TORDEDEX_RCT;
            else if (logo == DeviceManager.OEM) return OEM_RCT;
            else return MELDARIA_RCT;
        }
        #region ====================Recall方法==========================
        /// <summary>
        /// Asks the sub device for its full data. It refreshes device, mainDev and the connection
        /// LED first, and stops when there is no current sub device. Mode 0 sends CMD_RECALL only
        /// while connected, mode 1 sends it on a background task after waits, and both skip the
        /// request when device.VerLock is set.
        /// </summary>
        public void SendCommRecall()
        {
            device = devManager.curSubDevice;
            mainDev = devManager.GetMainDev(devManager.curDevPos);
            if (device != null)
            {
                FreshConnLed(device.Online);
                // Hands the current sub device to command before any command below is built.
                command.FreshDevice(device);
            }
            else
            {
                return;
            }
            // Conn.mode is read on every call, so a mode change takes effect on the next recall.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    if (!device.VerLock)
                    {
                        chManager.loadMsg = LOADING;
                        // loadMsg is set first so the MainWindow message carries the LOADING text.
                        CommonUtil.sendMsgWithoutData(
                            "MainWindow", 500, 100, 1);
                        connect.NotifySendThread(command.CMD_RECALL());
                        // The same recall packet goes to CheckResend with 1 and 2500; the mode 1
                        // branch below uses 5000 instead.
                        connect.CheckResend(1, command.CMD_RECALL(), 2500);
                    }

                }
            }
            else if (Conn.mode == 1)
            {
                if (!device.VerLock)
                {
                    chManager.loadMsg = LOADING;
                    CommonUtil.sendMsgWithoutData(
                        "MainWindow", 500, 100, 1);
                    // Runs off the UI thread because of the Thread.Sleep waits: message 500 code
                    // 609 flag 0 goes out after 1000 ms and the recall 1500 ms after that.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(1000);
                            CommonUtil.sendMsgWithoutData(
                            "MainWindow", 500, 609, 0);
                            System.Threading.Thread.Sleep(1500);
                            danteConn.NotifySendThread(command.CMD_RECALL());
                            danteConn.CheckResend(1,
                            command.CMD_RECALL(), 5000);
                        }

                        catch (Exception e)
                        {
                            // An exception in the task is logged with its stack trace and the task
                            // ends without sending the rest.
                            ConsoleUtil.Log(e.StackTrace.ToString());
                        }
                    });

                }
            }
            else
            {
                // In any mode other than 0 and 1 nothing is sent; the page repaints from the
                // values already held in device.
                FreshAllDatas(device.DeviceId);
            }

        }

        /// <summary>
        /// Sets every network input flag of the sub device to 0; the buttons keep their old colours
        /// until the next FreshAllDatas.
        /// </summary>
        public void ResetDanteParamDef()
        {
            if (device != null)
            {
                for (int i = 0; i < device.RctNetIn.Length; i++)
                {
                    device.RctNetIn[i] = 0;
                }
            }
        }
        #endregion
        #region =====================页面方法集合:==========================================
        /// <summary>
        /// Creates the empty control lists and fetches the singletons; initWidget adds to these
        /// lists, so this must run first.
        /// </summary>
        public void initData()
        {
            lbNameList = new List<System.Windows.Controls.Label>();
            allSelectList = new List<CheckBox>();
            btnList = new List<Button>();
            dcaBtnList = new List<Button>();
            dcaNameList = new List<Button>();
            checkList = new List<Button>();
            pageCheckList = new List<Button>();
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            taskExecute = TaskExecute.getInstance();
            devManager = DeviceManager.getInstance();
            m_MsgRecver = new MessageReceiver("RctPage");
            saveDialog = new Microsoft.Win32.SaveFileDialog();
            openDialog = new Microsoft.Win32.OpenFileDialog();
        }
        /// <summary>
        /// 初始化页面控件===========================================================
        /// </summary>
        public void initWidget()
        {
            // A single pass over 0-51 wires all 52 channel buttons and, for smaller i, the other
            // families, so every list ends up in index order: name buttons below 24, labels below
            // 16, page buttons below 4 and DCA buttons below 8. Label and DCA names count from 1,
            // so i = 0 finds lb_dan_1 and cb_dca_1 but keeps Tag 0.
            for (int i = 0; i < 52; i++)
            {
                String name = String.Format("cb_{0}", i);
                Button cb = (Button)this.FindName(name);
                // Check_Click reads this Tag back to choose the array and the element to toggle.
                cb.Tag = i;
                cb.Click += new RoutedEventHandler(Check_Click);
                checkList.Add(cb);
                if (i < 24)
                {
                    name = String.Format("btn_{0}", i);
                    Button btn = (Button)this.FindName(name);
                    btn.Tag = i;

                    btn.Click += new RoutedEventHandler(Btn_Click_Event);
                    btnList.Add(btn);
                }
                if (i < 16)
                {
                    name = String.Format("lb_dan_{0}", i + 1);
                    Label lb = (Label)this.FindName(name);
                    lbNameList.Add(lb);
                }
                if (i < 4)
                {
                    name = String.Format("page_cb_{0}", i);
                    Button pageCb = (Button)this.FindName(name);
                    pageCb.Tag = i;
                    pageCheckList.Add(pageCb);
                }
                if (i < 8)
                {
                    name = String.Format("cb_dca_{0}", i + 1);
                    Button dcaBtn = (Button)this.FindName(name);
                    dcaBtn.Tag = i;
                    dcaBtn.Click += Dca_Sel_Event;
                    dcaBtnList.Add(dcaBtn);

                    name = String.Format("btn_dca_{0}", i + 1);
                    dcaBtn = (Button)this.FindName(name);
                    dcaBtn.Tag = i;
                    dcaNameList.Add(dcaBtn);
                    dcaBtn.Click += Dca_Name_Click_Event;

                }
            }
            // cb_all_0 to cb_all_2 get Tags 0-2, which All_Check_Click passes on as the group
            // number.
            for (int i = 0; i < 3; i++)
            {
                String name = String.Format("cb_all_{0}", i);
                CheckBox cb = (CheckBox)this.FindName(name);
                cb.Tag = i;
                cb.Click += new RoutedEventHandler(All_Check_Click);
                allSelectList.Add(cb);
            }
            // Spinner changes write device.ScreenSaverTime, and typed text is converted through
            // lockTime_onStrToValue.
            sp_lock_time.onSpinValueClickChangeEvent += new SpinnerControl.spinValueClickChange(onSpinChangeLockTime);
            sp_lock_time.onStrToValue += new SpinnerControl.StrToValue(lockTime_onStrToValue);
            // The list starts at index 0; FreshLockMode later sets it from device.lockMode, and
            // user changes update modeSel.
            tb_lock_mode.ItemsSource = Tables.LockMode;
            tb_lock_mode.setSelectindex(0);
            tb_lock_mode.SelectionChanging += new SelectionChangingEventHandler(TComboBox_TimeModeChange);
        }


        private void Dca_Name_Click_Event(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Toggles RctDcaEnable at the button's Tag, where any nonzero value becomes 0 and 0
        /// becomes 1, repaints that button and recomputes cb_all_3.
        /// </summary>
        private void Dca_Sel_Event(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            int pos = Convert.ToInt16(btn.Tag);
            device.RctDcaEnable[pos] = device.RctDcaEnable[pos] == 0 ? 1 : 0;
            FreshBtnSelect(dcaBtnList, pos, device.RctDcaEnable[pos]);
            ChangeDcaAllSelectStatus();
        }
        /// <summary>
        /// 刷新所有的dca的刷新
        /// </summary>
        public void FreshAllDcaSelect()
        {
            // RctDcaEnable must hold at least 8 entries, one per DCA button.
            for (int i = 0; i < 8; i++)
            {
                FreshBtnSelect(dcaBtnList, i, device.RctDcaEnable[i]);
            }
        }
        public void ChangeDcaAllSelectStatus()
        {
            // cb_all_3 is ticked only when CheckArray finds every DCA flag nonzero.
            cb_all_3.IsChecked = CheckArray(device.RctDcaEnable) == 1 ? true : false;
        }
        private void All_Check_Click(object sender, RoutedEventArgs e)
        {

            // The box's own IsChecked after the click gives the fill value, 1 when ticked and 0
            // otherwise; the group's flags are filled first and its buttons repainted after.
            CheckBox cb = sender as CheckBox;
            int pos = Convert.ToInt16(cb.Tag);
            int selAll;
            if (cb.IsChecked == true)
            {
                selAll = 1;
            }
            else
            {
                selAll = 0;
            }
            FreshAllSelectCheckBox(pos, selAll);
            FreshAllBtnSelect(pos);
        }
        /// <summary>
        /// Repaints one group only: pos 0 paints checkList 0-11 from RctVolIn and stops, pos 1
        /// paints 12-23 from RctVolOut and stops at 24, pos 2 paints 24-35 from RctRoutIn and 36
        /// onward from RctNetIn. For example, with pos 2 button 40 takes RctNetIn[4].
        /// </summary>
        public void FreshAllBtnSelect(int pos)
        {
            if (device != null)
            {

                for (int i = 0; i < checkList.Count; i++)
                {
                    if (pos == 0)
                    {
                        if (i < 12)
                        {
                            BrushUtil.FreshBtnColor(checkList[i], device.RctVolIn[i], 6);
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (pos == 1)
                    {
                        if (i >= 12)
                        {
                            if (i < 24)
                            {
                                BrushUtil.FreshBtnColor(checkList[i], device.RctVolOut[i - 12], 6);
                            }
                            else
                            {
                                break;
                            }

                        }
                    }
                    else if (pos == 2)
                    {
                        if (i >= 24)
                        {
                            if (i < 36)
                            {
                                BrushUtil.FreshBtnColor(checkList[i], device.RctRoutIn[i - 24], 6);
                            }
                            else
                            {
                                BrushUtil.FreshBtnColor(checkList[i], device.RctNetIn[i - 36], 6);
                            }
                        }
                    }

                }
            }
        }

        public int getStart(int pos)
        {
            if (pos == 0) return 0;
            else if (pos == 1) return 12;
            else return 24;
        }

        public int getEnd(int pos)
        {
            if (pos == 0) return 12;
            else if (pos == 1) return 24;
            else return 52;
        }
        /// <summary>
        /// Maps a group number to a device array: 0 inputs, 1 outputs, 2 routing inputs and any
        /// other value the network inputs; null when there is no device. Unlike getCheckArray, pos
        /// 2 returns the routing array alone.
        /// </summary>
        public int[] getIntArray(int pos)
        {
            if (device != null)
            {
                if (pos == 0) return device.RctVolIn;
                else if (pos == 1) return device.RctVolOut;
                else if (pos == 2) return device.RctRoutIn;
                else return device.RctNetIn;
            }
            else return null;

        }

        /// <summary>
        /// Stores the array back into the matching Device property; given the array getIntArray
        /// returned, this reassigns the same reference. A null array leaves the device unchanged.
        /// </summary>
        public void resetIntArray(int pos, int[] temp)
        {
            if (temp != null)
            {
                if (pos == 0) device.RctVolIn = temp;
                else if (pos == 1) device.RctVolOut = temp;
                else if (pos == 2) device.RctRoutIn = temp;
                else device.RctNetIn = temp;
            }

        }

        /// <summary>
        /// Fills the whole array of one group with selAll. Group 2 spans both the routing and the
        /// network buttons, so it also fills RctNetIn through pos 3.
        /// </summary>
        public void FreshAllSelectCheckBox(int pos, int selAll)
        {
            if (device != null)
            {
                int[] temp = null;
                int[] temp2 = null;
                int start = 0;
                int end = 0;
                start = getStart(pos);
                end = getEnd(pos);
                temp = getIntArray(pos);
                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i] = selAll;
                }
                resetIntArray(pos, temp);

                if (pos == 2)
                {
                    temp2 = getIntArray(pos + 1);
                    for (int i = 0; i < temp2.Length; i++)
                    {
                        temp2[i] = selAll;
                    }
                    resetIntArray((pos + 1), temp2);
                }
            }
        }

        /// <summary>
        /// 变更chn name按钮
        /// </summary>
        private void Btn_Click_Event(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 初始化页面事件
        /// </summary>
        public void initEvent()
        {
            // Hooks the message handler and the show/hide handler; IsVisibleChanged drives the
            // lock polling state.
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
        }
        /// <summary>
        /// Showing the page sets firstFlag, re-enables lock polling, clears exitFlag, applies the
        /// mode's visibility rules to the network buttons and labels and re-reads mainDev. Hiding
        /// it sets exitFlag, which ends a running DetectLockStatus loop at its next check.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue)
            {

                firstFlag = true;
                devManager.detectLockFlag = true;
                exitFlag = false;
                ShowDanteVisual(Conn.mode);
                mainDev = devManager.GetMainDev(devManager.curDevPos);
                ConsoleUtil.Log("rct page main Dev lockFlag==================" + mainDev.lockFlag);

            }
            else
            {
                firstFlag = false;
                exitFlag = true;
            }

        }
        /// <summary>
        /// Only in mode 1, starts a background loop that sends CMD_SUB_LOCK(1, device.lockFlag)
        /// over danteConn every 2000 ms while devManager.detectLockFlag is set. Each call takes a
        /// new generation number, so an older loop returns at its next check once a newer one
        /// exists, and hiding the page ends it too. The exit test follows the send, so one more
        /// packet can go out after hiding; device is read on every pass.
        /// </summary>
        public void DetectLockStatus()
        {
            if (Conn.mode == 1)
            {
                int gen = ++detectGen;
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    while (true)
                    {
                        if (devManager.detectLockFlag)
                        {
                            ConsoleUtil.Log("send detect --------==Rct");
                            danteConn.NotifySendThread(command.CMD_SUB_LOCK(1, device.lockFlag));
                        }
                        if (exitFlag || gen != detectGen)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(2000);
                    }
                });
            }
        }
        #region======================SpinnerControl=================================

        /// <summary>
        /// spin控件，值变化
        /// </summary>
        private void onSpinChangeLockTime(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            // The new value is stored as ScreenSaverTime and is also used as an index into
            // Tables.LockTime for the displayed text.
            if (device != null)
            {
                device.ScreenSaverTime = cvalue;
            }
            FreshSpLockTimeValue(cvalue);
        }

        /// <summary>
        /// 点击上下箭头，模式变化
        /// </summary>
        private void TComboBox_TimeModeChange(object sender, SelectionChangingEventArgs e)
        {

            // modeSel changes only while a sub device is loaded; without one the selection is not
            // recorded.
            TComboBox cmb = sender as TComboBox;
            int pos = cmb.SelectedIndex;
            if (device != null)
            {
                modeSel = pos;
                ConsoleUtil.Log("lock mode pos==========" + pos);
            }
        }

        /// <summary>
        /// 刷新select控件的显示
        /// </summary>
        public void FreshLockMode(int lockMode)
        {
            // lockMode is used directly as the list index, so it must lie within Tables.LockMode.
            tb_lock_mode.SelectedIndex = lockMode;
        }

        /// <summary>
        /// 刷新speed控件的显示
        /// </summary>
        public void FreshSpLockTimeValue(int value)
        {
            // value is both the spinner value and an index into Tables.LockTime, so it must be a
            // valid index there; for example ScreenSaverTime 1 after ResetData shows
            // Tables.LockTime[1].
            sp_lock_time.Value = value;
            sp_lock_time.valueTxt = Tables.LockTime[value];
        }

        /// <summary>
        /// 刷新用用的下拉框
        /// </summary>
        private bool lockTime_onStrToValue(out int value, string str)
        {
            // A typed number is passed with Tables.LOCK_TIME_MAX to CommonUtil.search, and the
            // entry at the returned index becomes the value; text that is not an integer gives 0
            // and false.
            int num;
            if (int.TryParse(str, out num))
            {
                int pos = CommonUtil.search(Tables.LOCK_TIME_MAX, Tables.LOCK_TIME_MAX.Length, num);
                value = Tables.LOCK_TIME_MAX[pos];
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Mode rules for the network input area: mode 0 hides buttons 36-51 and their labels, mode
        /// 1 shows them, and mode 2 shows them only when Conn.IsDante is true. Other modes leave
        /// their visibility as it was.
        /// </summary>
        public void ShowDanteVisual(int mode)
        {
            ShowCheckClickVisual(mode);
            ShowLabelVisual(mode);
        }
        public void ShowLabelVisual(int mode)
        {
            if (lbNameList != null)
            {
                for (int i = 0; i < lbNameList.Count; i++)
                {
                    if (mode == 0)
                    {
                        lbNameList[i].Visibility = Visibility.Hidden;
                    }
                    else if (mode == 1)
                    {
                        lbNameList[i].Visibility = Visibility.Visible;
                    }
                    else if (mode == 2)
                    {
                        if (Conn.IsDante)
                        {
                            lbNameList[i].Visibility = Visibility.Visible;
                        }
                        else
                        {
                            lbNameList[i].Visibility = Visibility.Hidden;
                        }
                    }

                }

            }
        }
        public void ShowCheckClickVisual(int mode)
        {
            if (checkList != null)
            {
                for (int i = 0; i < checkList.Count; i++)
                {
                    // Channel buttons 0-35 are never touched here.
                    if (i >= 36)
                    {
                        if (mode == 0)
                        {
                            checkList[i].Visibility = Visibility.Hidden;
                        }
                        else if (mode == 1)
                        {
                            checkList[i].Visibility = Visibility.Visible;

                        }
                        else if (mode == 2)
                        {
                            if (Conn.IsDante)
                            {
                                checkList[i].Visibility = Visibility.Visible;
                            }
                            else
                            {
                                checkList[i].Visibility = Visibility.Hidden;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 消息接收器
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, CommLibrary.MessageEventArgs e)
        {
            // Message 500 carries a COPYDATASTRUCT at lParam; preWph selects the action and preWpl
            // carries its argument.
            if (e.Message == 500)
            {

                COPYDATASTRUCT recDt = new COPYDATASTRUCT();
                Type type = recDt.GetType();
                recDt = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, type);

                switch (recDt.preWph)
                {
                    // Code 581 refreshes a name, chosen by preWpl. 0 shows device.TempDevName and,
                    // in mode 2, also commits it as DeviceName and posts message 500 code 3 to
                    // DeviceConfigPage and DeviceInfoPage; 1 and 3 refresh one channel or DCA name
                    // button at the position stored in devManager.
                    case 581:
                        int whichPage = recDt.preWpl;
                        if (whichPage == 0)
                        {
                            btnDevice.Content = device.TempDevName;
                            if (Conn.mode == 2)
                            {
                                device.DeviceName = device.TempDevName;
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                            }
                        }
                        else if (whichPage == 1)
                        {
                            FreshBtnChName(devManager.tempChPos);
                        }
                        else if (whichPage == 3)
                        {
                            FreshBtnDcaName(devManager.tempDcaPos);
                        }

                        break;
                    // Code 102 runs a fresh recall of the sub device.
                    case 102:
                        SendCommRecall();
                        break;
                    // Code 96 repaints all data, passing preWpl as devId, when a device is
                    // selected, and starts the lock polling loop once per showing of the page.
                    case 96:
                        ConsoleUtil.Log("進入RCT Current scen");
                        int pos = recDt.preWpl;
                        if (devManager.curDevPos >= 0)
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
                            devManager.detectLockFlag = true;
                            FreshAllDatas(pos);
                            if (firstFlag)
                            {
                                firstFlag = false;
                                DetectLockStatus();
                            }

                        }

                        break;
                    // Code 104 sends an unlock built from modeSel. SendLockCmd sends nothing in
                    // mode 2, so there the unlock and the new password are applied directly to the
                    // device and the lock state is repainted with flag 0.
                    case 104:
                        int modeFlag = device.GetSendSubLockFlag(modeSel, 0);
                        SendLockCmd(UNLOCK, modeFlag);
                        if(Conn.mode==2)
                        {
                            device.lockFlag = 0;
                            device.password = device.tempPassword;
                            changeLockStatus(mainDev.lockFlag, 0);
                        }
                        break;

                    // Code 103 sends the settings with the password status text; in mode 2 nothing
                    // is sent and only the stored password changes.
                    case 103:
                        SendCmdToDevice(NEW_PASS);
                        if(Conn.mode == 2)
                        {
                            device.password = device.tempPassword;
                        }
                        break;

                    // Code 106 only repaints the connection LED from device.Online.
                    case 106:
                        FreshConnLed(device.Online);
                        break;
                    // Code 590 schedules a recall over danteConn after 6000 ms, whatever Conn.mode
                    // is.
                    case 590:
                        taskExecute.DelayExecute(6000, () =>
                        {
                            ConsoleUtil.Log("COMM_CUT_SUC recall");
                            danteConn.NotifySendThread(command.CMD_RECALL());
                            danteConn.CheckResend(1, command.CMD_RECALL(), 3000);



                        });
                        break;
                }

            }
            else if (e.Message == 613)
            {
                // Message 613 carries a device id in preWph and a lock flag in preWpl; only a
                // match with the current sub device repaints the lock state, and the repaint uses
                // the flags already on mainDev and device.
                COPYDATASTRUCT recDt = new COPYDATASTRUCT();
                Type type = recDt.GetType();
                recDt = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, type);
                int devId = recDt.preWph;
                int lockFlag = recDt.preWpl;
                ConsoleUtil.Log("remote devId===="+recDt.preWph+"====native devId=="+device.DeviceId);
                if (devId == device.DeviceId)
                {
                    changeLockStatus(mainDev.lockFlag, device.lockFlag);
                }

            }
        }
        /// <summary>
        /// 刷新连接状态按钮颜色
        /// </summary>
        public void FreshConnLed(int flag)
        {
            // Flag 0 picks brush 5 and any other value brush 2.
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(5) : BrushUtil.GetBrush(2);
        }
        /// <summary>
        /// 系统全部刷新
        /// </summary>
        public void FreshAllDatas(int devId)
        {

            // device is re-read first; mainDev is used as last assigned, so it must already be set
            // by SendCommRecall or a visibility change.
            device = devManager.curSubDevice;
            // Each channel button takes its colour from the array for its range; for example
            // button 30 reads RctRoutIn[6] and button 51 reads RctNetIn[15].
            for (int i = 0; i < checkList.Count; i++)
            {
                int value = 0;
                if (i < 12)
                {
                    value = device.RctVolIn[i];
                }
                else if (i >= 12 && i < 24)
                {
                    value = device.RctVolOut[i - 12];
                }
                else if (i >= 24 && i < 36)
                {
                    value = device.RctRoutIn[i - 24];
                }
                else
                {
                    value = device.RctNetIn[i - 36];
                }
                BrushUtil.FreshBtnColor(checkList[i], value, 6);
            }

            // Names come from devManager.strChNames, not from device, and the list must hold at
            // least 24 entries.
            for (int i = 0; i < 24; i++)
            {
                btnList[i].Content = devManager.strChNames[i];
            }
            for (int i = 0; i < 4; i++)
            {
                BrushUtil.FreshBtnColor(pageCheckList[i], device.RctPageEnable[i], 6);
            }

            btnDevice.Content = device.DeviceName;
            tb_title_name.Text = str_conn;
            // Any nonzero ScreenSaver ticks the box.
            cb_screen_saver.IsChecked = device.ScreenSaver == 0 ? false : true;

            ConsoleUtil.Log("freshall data device.lockflag==========="+ device.lockFlag);
            // The main device's lock decides whether controls are enabled; the sub device's flag
            // only sets the button caption.
            changeLockStatus(mainDev.lockFlag, device.lockFlag);
            FreshSpLockTimeValue(device.ScreenSaverTime);
            FreshLockMode(device.lockMode);
            // The select-all boxes are derived from the arrays rather than stored, so every full
            // refresh recomputes them.
            ChangeAllSelectStatus();
            FreshAllDcaNames();
            ChangeDcaAllSelectStatus();
            FreshAllDcaSelect();

        }
        public void FreshAllDcaNames()
        {
            for (int i = 0; i < 8; i++)
            {
                FreshBtnDcaName(i);
            }
        }

        /// <summary>
        /// Flag 1 enables the lock time spinner and any other value disables it.
        /// </summary>
        public void changeScreenTimeEnable(int flag)
        {
            sp_lock_time.IsEnabled = flag == 1 ? true : false;
        }
        /// <summary>
        /// mainLock 1 dims the nine editing controls to opacity 0.7 and disables them; any other
        /// value restores full opacity and enables them. The lock button caption follows lockFlag
        /// separately: "Unlock" for 1 and "Lock" otherwise.
        /// </summary>
        public void changeLockStatus(int mainLock, int lockFlag)
        {
            if (mainLock == 1)
            {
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
            }
            else
            {
                gd_sel.Opacity = 1;
                sp_button.Opacity = 1;
                tb_dev_title.Opacity = 1;
                btnDevice.Opacity = 1;
                cb_screen_saver.Opacity = 1;
                btnPwd.Opacity = 1;
                tb_lock_mode.Opacity = 1;
                sp_lock_time.Opacity = 1;
                btnLock.Opacity = 1;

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
        /// pos must be 0-23; the caption comes from devManager.strChNames, and device is refreshed
        /// as a side effect.
        /// </summary>
        public void FreshBtnChName(int pos)
        {
            device = devManager.curSubDevice;
            btnList[pos].Content = devManager.strChNames[pos];
        }

        /// <summary>
        /// pos must be 0-7; the caption comes from devManager.strDcaNames.
        /// </summary>
        public void FreshBtnDcaName(int pos)
        {
            device = devManager.curSubDevice;
            dcaNameList[pos].Content = devManager.strDcaNames[pos];
        }

        /// <summary>
        /// 选择按钮处理
        /// </summary>
        private void Check_Click(object sender, RoutedEventArgs e)
        {

            // Toggles one channel flag chosen by the Tag and repaints it. Inputs and outputs
            // follow the main device's link setting: when m_ChanelEdit at the button position has
            // link 1, the partner from device.GetLinkPos gets the same value and its button is
            // repainted. Routing and network inputs ignore links. For example Tag 15 toggles
            // RctVolOut[3] and checks m_ChanelEdit[15].
            Button btn = sender as Button;
            int pos = Convert.ToInt16(btn.Tag);
            int value = 0;//选中 / 不选中

            Device dev = devManager.GetMainDev(devManager.curDevPos);
            if (pos < 12)
            {
                // The link is read from the main device, while the flags being changed belong to
                // the sub device.
                int link = dev.m_ChanelEdit[pos].link;//单声道（Link）
                device.RctVolIn[pos] = device.RctVolIn[pos] == 0 ? 1 : 0;
                value = device.RctVolIn[pos];
                if (link == 1)
                {
                    int linkPos = device.GetLinkPos(pos);
                    device.RctVolIn[linkPos] = value;
                    FreshBtnSelect(checkList, linkPos, value);
                }

            }
            else if (pos >= 12 && pos < 24)
            {
                int link = dev.m_ChanelEdit[pos].link;//单声道（Link）
                // GetLinkPos is called twice: with the array index for the RctVolOut partner and
                // with the button position for the partner button.
                int index = pos - 12;
                device.RctVolOut[index] = device.RctVolOut[index] == 0 ? 1 : 0;
                value = device.RctVolOut[index];

                if (link == 1)
                {
                    int index1 = device.GetLinkPos(index);
                    int pos1 = device.GetLinkPos(pos);
                    device.RctVolOut[index1] = value;
                    FreshBtnSelect(checkList, pos1, value);
                }
            }
            else if (pos >= 24 && pos < 36)
            {
                int index = pos - 24;
                device.RctRoutIn[index] = device.RctRoutIn[index] == 0 ? 1 : 0;
                value = device.RctRoutIn[index];
            }
            else
            {
                int index = pos - 36;
                device.RctNetIn[index] = device.RctNetIn[index] == 0 ? 1 : 0;
                value = device.RctNetIn[index];
            }

            // The clicked button is repainted last, and then its group's select-all box is
            // recomputed.
            FreshBtnSelect(checkList, pos, value);
            ChangeOneAllSelectStatus(pos);
        }
        /// <summary>
        /// 刷新每一组的all select状态
        /// </summary>
        /// <param name="pos"></param>
        public void ChangeOneAllSelectStatus(int pos)
        {
            if (allSelectList != null)
            {
                // Example: Tag 40 falls in group 2, so cb_all_2 is ticked only if every routing
                // input and, outside mode 0, every network input is nonzero.
                int listPos = getCheckPos(pos);
                allSelectList[listPos].IsChecked = CheckArray(getCheckArray(listPos)) == 1 ? true : false;
            }
        }
        /// <summary>
        /// 获取check的position
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public int getCheckPos(int pos)
        {
            // Any value from 24 up, including the network inputs 36-51, counts as group 2;
            // negative values give 2 as well.
            if (pos >= 0 && pos < 12) return 0;
            else if (pos >= 12 && pos < 24) return 1;
            else return 2;
        }

        /// <summary>
        /// 刷新按钮状态
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="flag"></param>
        public void FreshBtnSelect(List<Button> list, int pos, int flag)
        {
            // Every toggle button on the page is painted with the same BrushUtil.FreshBtnColor
            // call and style 6.
            BrushUtil.FreshBtnColor(list[pos], flag, 6);
        }
        /// <summary>
        /// 刷新AllSelect
        /// </summary>
        public void ChangeAllSelectStatus()
        {
            // Recomputes cb_all_0 to cb_all_2, each from its own group.
            for (int i = 0; i < allSelectList.Count; i++)
            {
                allSelectList[i].IsChecked = CheckArray(getCheckArray(i)) == 1 ? true : false;
            }
        }

        /// <summary>
        /// Groups 0 and 1 return the device arrays themselves. Group 2 builds a new array: in mode
        /// 0 only the routing inputs, otherwise the routing inputs followed by the network inputs
        /// from index 12. With 12 routing and 16 network flags, mode 1 gives 28 entries, where
        /// entry 20 is RctNetIn[8]; RctRoutIn must hold 12 entries for the split at 12 to line up.
        /// </summary>
        public int[] getCheckArray(int pos)
        {
            int[] arry = null;
            if (pos == 0) return device.RctVolIn;
            else if (pos == 1) return device.RctVolOut;
            else
            {
                if (Conn.mode == 0)
                {
                    arry = new int[device.RctRoutIn.Length];
                }
                else
                {
                    arry = new int[device.RctRoutIn.Length + device.RctNetIn.Length];
                }
                for (int i = 0; i < arry.Length; i++)
                {
                    if (i < 12) arry[i] = device.RctRoutIn[i];
                    else arry[i] = device.RctNetIn[i - 12];
                }
                return arry;
            }

        }

        /// <summary>
        /// Returns 0 as soon as an entry is 0 and 1 on reaching the last entry, so 1 means every
        /// entry is nonzero; an empty array returns 0. For example [1,1,1] returns 1 at index 2 and
        /// [1,0,1] returns 0 at index 1.
        /// </summary>
        public int CheckArray(int[] arry)
        {
            int i = 0;
            while (i < arry.Length)
            {
                if (arry[i] == 0) return 0;
                else if (i == arry.Length - 1) return 1;
                i++;

            }

            return 0;
        }

        /// <summary>
        /// 判断Input与Output是否都有通道选中
        /// </summary>
        /// <returns></returns>
        public Boolean CalculateCheckCount()
        {
            // Scans only the first 12 entries of RctVolIn and RctVolOut and needs an entry equal
            // to exactly 1 in each; one input at 1 with every output at 0 returns false and blocks
            // saving.
            int count = 12;
            Boolean isInCheck = false;
            Boolean isOutCheck = false;
            int i = 0;
            while (i < count)
            {
                if (device.RctVolIn[i] == 1)
                {
                    isInCheck = true;
                    break;
                }
                i++;
            }
            int j = 0;

            while (j < count)
            {
                if (device.RctVolOut[j] == 1)
                {
                    isOutCheck = true;
                    break;
                }
                j++;
            }

            if (isInCheck && isOutCheck)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 加载设置按键
        /// </summary>
        private void Btn_Load_Click(object sender, RoutedEventArgs e)
        {
            // Loads by recall from the device rather than sending the page's settings.
            SendRecallToDevice(LOADING);
        }

        /// <summary>
        ///  还原默认设置按钮
        /// </summary>
        private void Btn_Default_Click(object sender, RoutedEventArgs e)
        {
            // ResetData has to run first so SendCmdToDevice sends the defaults. In mode 2
            // SendCmdToDevice sends nothing, so there the reset name is committed, the page
            // repainted and the two other pages notified.
            ResetData();
            SendCmdToDevice(DEF);
            if (Conn.mode == 2)
            {
                device.DeviceName = rctName;
                FreshAllDatas(device.DeviceId);
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
            }
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void ResetData()
        {
            // One loop over 0-23 covers every default by its bound: network inputs below 16 (0 in
            // mode 0, 1 otherwise), the three 12-entry channel arrays, the 8 DCA flags and names,
            // and the 4 page flags.
            for (int i = 0; i < 24; i++)
            {
                if (i < 16)
                {
                    if (Conn.mode == 0)
                        device.RctNetIn[i] = 0;
                    else
                    {
                        device.RctNetIn[i] = 1;

                    }
                }
                if (i < 12)
                {
                    device.RctVolOut[i] = 1;
                    device.RctRoutIn[i] = 1;
                    device.RctVolIn[i] = 1;
                }

                if (i < 8)
                {
                    device.RctDcaEnable[i] = 1;
                    devManager.strDcaNames[i] = devManager.STR_DCA[i];
                }
                if (i < 4)
                    device.RctPageEnable[i] = 1;

            }
            // Only TempDevName is reset here; Btn_Default_Click copies it into DeviceName in mode
            // 2.
            device.TempDevName = rctName;
            device.ScreenSaver = 1;
            device.ScreenSaverTime = 1;
            device.lockMode = 1;
            device.tempLockFlag = 0;


        }
        /// <summary>
        /// 界面上设备名称点击按钮
        /// </summary>
        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            // Shows the name window modally with argument 0; the call blocks until the window
            // closes.
            SubNameWindow subWindow;
            subWindow = new SubNameWindow(0);
            subWindow.ShowDialog();
        }
        /// <summary>
        /// 选择界面上显示的page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Check_Page_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            int pos = Convert.ToInt16(btn.Tag);
            // Toggles the page flag at the Tag, with any nonzero value becoming 0, and repaints
            // that button.
            device.RctPageEnable[pos] = device.RctPageEnable[pos] == 0 ? 1 : 0;
            FreshBtnSelect(pageCheckList, pos, device.RctPageEnable[pos]);
        }
        /// <summary>
        /// 屏保
        /// </summary>
        private void Check_Screen_Saver_Click(object sender, RoutedEventArgs e)
        {
            // Only the stored flag flips; the CheckBox keeps its own tick, and FreshAllDatas sets
            // it from ScreenSaver on the next refresh.
            device.ScreenSaver = device.ScreenSaver == 0 ? 1 : 0;

        }
        /// <summary>
        /// 保存按钮
        /// </summary>
        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // Sending is refused unless CalculateCheckCount finds at least one selected input and
            // one selected output.
            if (CalculateCheckCount())
            {
                SendCmdToDevice(SAVE);
            }
            else
            {
                MessageBox.Show("Please select at least one input and at least one output");
            }
        }
        /// <summary>
        /// 全选DCA
        /// </summary>
        private void Dca_All_Check_Event(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            int selAll;

            if (cb.IsChecked == true)
            {
                selAll = 1;
            }
            else
            {
                selAll = 0;
            }
            // Every DCA flag takes the box's new state and each button is repainted; the loop runs
            // over the array length, so the array must not be longer than the 8 buttons.
            for (int i = 0; i < device.RctDcaEnable.Length; i++)
            {
                device.RctDcaEnable[i] = selAll;
                FreshBtnSelect(dcaBtnList, i, selAll);
            }

        }

        /// <summary>
        /// 保存到本地按钮保存到本地
        /// </summary>
        private void Btn_Save_Pc_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the model folder from initDirectory and lists only .RCT files.
            saveDialog.InitialDirectory = Rct_Path;
            //设置文件过滤
            saveDialog.Filter = rctFilter;
            //设置默认文件类型显示顺序 
            saveDialog.DefaultExt = Def_Rct;
            //保存对话框是否记忆上次打开的目录 
            saveDialog.RestoreDirectory = true;

            // Nothing is written when the dialog is cancelled.
            if (saveDialog.ShowDialog() == true)
            {
                string path = saveDialog.FileName;
                // The snapshot shares the device's arrays and the name lists instead of copying
                // them, and is then written as a binary file to the chosen path.
                SubSerializable sub = CopyToSubSerializable(device);
                FileIOUtility.WriteToBinaryFile(path, sub, false);

            }
        }
        /// <summary>
        /// 设置密码按钮
        /// </summary>
        private void Btn_Pwd_Click(object sender, RoutedEventArgs e)
        {
            // In mode 2 only StringUtil.CONN_FIRST is shown and no window opens.
            if (Conn.mode == 2)
            {
                MessageBox.Show(StringUtil.CONN_FIRST);
            }
            else
            {
                SubPasswordWindow subWindow;
                subWindow = new SubPasswordWindow();
                subWindow.ShowDialog();
            }
        }
        /// <summary>
        /// 锁定按钮事件
        /// </summary>
        private void Btn_lock_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == 2)
            {
                MessageBox.Show(StringUtil.CONN_FIRST);
            }
            else
            {
                // An unlocked sub device is locked at once, with selLockFlag set to 1 and a flag
                // from GetSendSubLockFlag(modeSel, 1); a locked one opens SubLockWindow instead.
                if (device.lockFlag == 0)
                {
                    device.selLockFlag = 1;
                    ConsoleUtil.Log("send lock==========="+ device.GetSendSubLockFlag(modeSel,1));
                    SendLockCmd(LOCKING, device.GetSendSubLockFlag(modeSel, 1));
                }
                else
                {
                    SubLockWindow subWindow;
                    subWindow = new SubLockWindow();
                    subWindow.ShowDialog();

                }
            }


        }
        /// <summary>
        /// 锁定界面
        /// </summary>
        public void SendLockCmd(String content, int lockFlag)
        {
            // Sends a lock command off the UI thread and afterwards posts message 500 code 100
            // flag 0 to MainWindow. Mode 0 sends over connect and waits 1500 ms. Mode 1 first sets
            // danteConn flag 26, sends through NotifySendMulThread and waits 2500 ms; if
            // getResendFlag(26) is still true after that, it clears the flag and shows a failure
            // message through CommonUtil.Echo. Other modes send nothing.
            if (Conn.mode == 0)
            {
                System.Threading.Tasks.Task task1 = new System.Threading.Tasks.Task(() =>
                {
                    chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData(
                        "MainWindow", 500, 100, 1);
                    connect.NotifySendThread(command.CMD_SUB_LOCK(0, lockFlag));
                    System.Threading.Thread.Sleep(1500);
                });
                task1.Start();
               
                // WhenAll over one task just continues after it, and the continuation runs whether
                // the task succeeds or fails.
                System.Threading.Tasks.Task.WhenAll(task1).ContinueWith(t =>
                {
                    CommonUtil.sendMsgWithoutData(
                   "MainWindow", 500, 100, 0);
                });
            }
            else if (Conn.mode == 1)
            {
                System.Threading.Tasks.Task task2 = new System.Threading.Tasks.Task(() =>
                {
                    chManager.loadMsg = content;
                    danteConn.changeBool(26, true);
                    CommonUtil.sendMsgWithoutData(
                    "MainWindow", 500, 100, 1);
                    danteConn.NotifySendMulThread(command.CMD_SUB_LOCK(0, lockFlag));
                    System.Threading.Thread.Sleep(2500);
                });
                task2.Start();
                System.Threading.Tasks.Task.WhenAll(task2).ContinueWith(t =>
                {
                    CommonUtil.sendMsgWithoutData(
                    "MainWindow", 500, 100, 0);
                    if (danteConn.getResendFlag(26))
                    {
                        danteConn.changeBool(26, false);

                        CommonUtil.Echo(this, () =>
                        {
                            MessageBox.Show("Operation fail , please try again !");
                        });
                    }
                });
            }


        }
        /// <summary>
        /// 网络通道点击
        /// </summary>
        private void Net_In_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the network input flag at the CheckBox Tag, with nonzero values becoming 0.
            CheckBox cb = sender as CheckBox;
            int pos = Convert.ToInt16(cb.Tag);
            device.RctNetIn[pos] = device.RctNetIn[pos] == 0 ? 1 : 0;
        }
        /// <summary>
        /// 读取HDD
        /// </summary>
        private void Btn_Open_Pc_Click(object sender, RoutedEventArgs e)
        {
            openDialog.InitialDirectory = Rct_Path;
            //设置文件过滤
            openDialog.Filter = rctFilter;

            // Nothing is loaded when the dialog is cancelled or the file does not exist.
            if (openDialog.ShowDialog() == true)
            {
                string path = openDialog.FileName;
                // The file replaces the device settings and the shared name lists; then mode 0
                // sends them only while connected, mode 1 always sends them, and other modes
                // repaint locally and notify DeviceConfigPage and DeviceInfoPage.
                if (File.Exists(path))
                {
                    SubSerializable sub = FileIOUtility.ReadFromBinaryFile<SubSerializable>(path);
                    CopyToCurrentDevice(sub);
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            SendCmdToDevice(LOADING);
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        SendCmdToDevice(LOADING);
                    }
                    else
                    {
                        FreshAllDatas(device.DeviceId);
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                    }


                }
            }
        }
        /// <summary>
        /// 设备从电脑加载文件，复制到device设备
        /// </summary>
        /// <param name="sub"></param>
        public void CopyToCurrentDevice(SubSerializable sub)
        {
            // Arrays and name lists are taken by reference, so later toggles on this page change
            // the loaded object's arrays too. The saved lock flag goes into tempLockFlag, not
            // lockFlag.
            device.TempDevName = sub.DeviceName;
            ConsoleUtil.Log("============subDeviceName============" + sub.DeviceName);
            device.DeviceName = device.TempDevName;
            device.RctVolIn = sub.RctVolIn;
            device.RctVolOut = sub.RctVolOut;
            device.RctRoutIn = sub.RctRoutIn;
            device.RctNetIn = sub.RctNetIn;
            device.RctPageEnable = sub.RctPageEnable;
            device.RctDcaEnable = sub.RctDcaEnable;
            devManager.strDcaNames = sub.RctDcaNames;
            devManager.strChNames = sub.RctChNames;
            device.ScreenSaver = sub.ScreenSaver;
            device.tempLockFlag = sub.lockFlag;
            device.ScreenSaverTime = sub.ScreenSaverTime;
            device.lockMode = sub.lockMode;

        }
        /// <summary>
        /// 将device设备，复制sub到本地
        /// </summary>
        /// <param name="device"></param>
        public SubSerializable CopyToSubSerializable(Device device)
        {
            // lockFlag is saved from the device's live flag, while loading restores it into
            // tempLockFlag.
            SubSerializable sub = new SubSerializable();
            sub.DeviceName = device.DeviceName;
            ConsoleUtil.Log("Save sub Name==========="+sub.DeviceName);
            sub.RctVolIn = device.RctVolIn;
            sub.RctVolOut = device.RctVolOut;
            sub.RctRoutIn = device.RctRoutIn;
            sub.RctNetIn = device.RctNetIn;
            sub.RctPageEnable = device.RctPageEnable;
            sub.RctChNames = devManager.strChNames;
            sub.RctDcaEnable = device.RctDcaEnable;
            sub.RctDcaNames = devManager.strDcaNames;
            sub.ScreenSaver = device.ScreenSaver;
            sub.ScreenSaverTime = device.ScreenSaverTime;
            sub.lockFlag = device.lockFlag;
            sub.lockMode = device.lockMode;
            return sub;
        }

        /// <summary>
        /// 初始化相关文件夹
        /// </summary>
        public void initDirectory()
        {
            // A failure to create the folder is logged with the path and otherwise ignored; the
            // file dialogs still point at Rct_Path.
            try
            {
                if (!Directory.Exists(Rct_Path))
                {
                    Directory.CreateDirectory(Rct_Path);
                }
            }
            catch (Exception)
            {
                ConsoleUtil.Log("M800_RCTPath異常==" + Rct_Path);
            }
        }
        /// <summary>
        /// 发送网络和Tcp总线时
        /// 网络IOmatrix数据需要手动初始化
        /// </summary>
        public void sendTcpDefaultNetIn()
        {
            // Zeroes every network input flag; SendCmdToDevice calls it in mode 0 before building
            // the settings packet, so in that mode network inputs always go out as 0.
            if (device != null)
            {
                for (int i = 0; i < device.RctNetIn.Length; i++)
                {
                    device.RctNetIn[i] = 0;
                }

            }
        }

        /// <summary>
        /// Sends the page's settings with the given status text. Mode 0 runs on taskExecute: zero
        /// the network inputs, send CMD_LOAD_RCTPage, wait 3500 ms, then recall with
        /// CheckResend(10, ..., 14000). Mode 1 runs on a background task: send CMD_CLEAR_BUFF for
        /// mainDev, wait 2000 ms, set danteConn flag 10, queue the settings packet split through
        /// GetCutSendData with 155, pause lock polling, post message 500 code 609 flag 0, wait 1500
        /// ms and call executeMulTimer(155). Other modes send nothing.
        /// </summary>
        public void SendCmdToDevice(String content)
        {
            if (Conn.mode == 0)
            {
                taskExecute.Execute(() =>
                {
                    chManager.loadMsg = content;
                    sendTcpDefaultNetIn();
                    CommonUtil.sendMsgWithoutData(
                    "MainWindow", 500, 100, 1);
                    connect.NotifySendThread(command.CMD_LOAD_RCTPage(device, modeSel));
                    System.Threading.Thread.Sleep(3500);
                    connect.NotifySendThread(command.CMD_RECALL());
                    connect.CheckResend(10, command.CMD_RECALL(), 14000);

                });
            }
            else if (Conn.mode == 1)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    chManager.loadMsg = content;
                    CommonUtil.sendMsgWithoutData(
                    "MainWindow", 500, 100, 1);
                    danteConn.NotifySendMulThread(command.CMD_CLEAR_BUFF(mainDev), 4);
                    System.Threading.Thread.Sleep(2000);
                    danteConn.changeBool(10, true);
                    byte[] cmd = command.CMD_LOAD_RCTPage(device, modeSel);
                    // The packet is queued as two parts, numbered 0 and 1.
                    for (int i = 0; i < 2; i++)
                    {
                        danteConn.AddCmd(command.GetCutSendData(device, 155, cmd, i));
                    }
                    // Stops DetectLockStatus sends during the transfer; message 96 or showing the
                    // page sets the flag again.
                    devManager.detectLockFlag = false;
                    CommonUtil.sendMsgWithoutData(
                    "MainWindow", 500, 609, 0);
                    System.Threading.Thread.Sleep(1500);
                    danteConn.executeMulTimer(155);


                });
            }

        }

        /// <summary>
        /// Asks the device for its data, in mode 0 only while connected and in mode 1 always; other
        /// modes do nothing. The status text is always LOADING.
        /// </summary>
        public void SendRecallToDevice(String content)
        {
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    chManager.loadMsg = LOADING;
                    CommonUtil.sendMsgWithoutData(
                        "MainWindow", 500, 100, 1);
                    connect.NotifySendThread(command.CMD_RECALL());
                    connect.CheckResend(1, command.CMD_RECALL(), 2500);
                }
            }
            else if (Conn.mode == 1)
            {
                chManager.loadMsg = LOADING;
                CommonUtil.sendMsgWithoutData(
                    "MainWindow", 500, 100, 1);
                danteConn.NotifySendThread(command.CMD_RECALL());
                danteConn.CheckResend(1,
                    command.CMD_RECALL(), 5000);
            }
        }
        #endregion
    }


}
