/*
 * Presents one connected main system and its sub-devices, and hosts the settings page for
 * whichever sub-device is selected. The combo box holds a pending main-system choice in
 * tbMainDevPos, and the Connect button commits it to DeviceManager and reloads the list. Selecting
 * a list item points Command and ReceiveConverter at that device. It then shows either the
 * eight-tab matrix grid or the single frame used by other device types, and applies version-lock
 * greying. Window messages arriving through MessageReceiver drive refreshes, and
 * CommonUtil.sendMsgWithoutData tells other named pages what changed, always with message number
 * WM_USER.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace LanleVio.page
{
    /// <summary>
    /// DeviceConfigPage.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceConfigPage : Page
    {
        //////////////////////////////////////////
        //
        // 类名：DeviceConfigPage
        //
        // 功能：device config页面
        //
        //////////////////////////////////////////

        public const int HALF = 0;
        public const int ALL = 1;
        /// <summary>
        /// Number of btnTop_N buttons looked up by name in initData; it must match the buttons
        /// declared in the markup, or FindName yields null and FreshTopBtnBg throws.
        /// </summary>
        public const int TOP_MAX = 8;

        /// <summary>
        /// Message number compared against incoming messages and used for every outgoing one, so
        /// the receiving pages must filter on the same value.
        /// </summary>
        private const int WM_USER = 500;
        /// <summary>
        /// Command codes sent to other pages; each receiver must switch on the same value.
        /// </summary>
        private const int COMM_SHOW_RCONTROL = 615;
        private const int COMM_CONTROL_METER = 604;
        private const int COMM_READ_CUR_DEV_CUR_CH_DSP_CONFIG_DATA = 102;
        private const int COMM_VERSION_CHANGE = 597;
        private const int COMM_RECONNECT = 190;
        private const int COMM_SWITCH_GAIN_PAGE = 596;

        /// <summary>
        /// Main-system index picked in the combo box but not yet connected; it differs from
        /// devManager.curDevPos until Btn_Dev_Change commits it, and -1 means no choice.
        /// </summary>
        public int tbMainDevPos;

        public List<string> devLists;

        /// <summary>
        /// Index i holds btnTop_i, the order FreshTopBtnBg relies on when it highlights one tab.
        /// </summary>
        private List<Button> topBtns;

        private DeviceManager devManager;

        private PageManager pageManager;

        private ChannelManager chManager;

        /// <summary>
        /// Fetched once in initPage and kept in devBotFrame; GetAndShowFrame hides or shows it
        /// depending on the tab.
        /// </summary>
        private GainPage gainPage;

        private DspPage dspPage;

        //添加消息接收线程
        private MessageReceiver m_MsgRecver;

        /// <summary>
        /// Command and ReceiveConverter are always given FreshDevice with the same device, so
        /// sending and parsing target one device.
        /// </summary>
        private ReceiveConverter recConverter;

        //连接接口
        private Connect connect;

        private Command command;

        /// <summary>
        /// Single instance created in initData and reused by Show and Hide instead of being
        /// recreated.
        /// </summary>
        private LockWindow lockWindow;

        /// <summary>
        /// Re-read from DeviceManager whenever the page is shown or an UPDATAALL message arrives;
        /// its lockFlag drives the lock overlay.
        /// </summary>
        private Device mainDev;

        /// <summary>
        /// 页面重新显示时是否刷新版本控制
        /// </summary>
        private bool Is_FreshVersionControl = false;

        /// <summary>
        /// 刷新锁控制界面和控制
        /// </summary>
        /// <param name="lockFlag"></param>
        public void FreshLockControl(int lockFlag)
        {
            // Only a lockFlag of 0 allows editing; any other value disables the matrix grid and
            // halves its opacity, while the list and the other-device frame are left alone.
            this.grid_a8_config.IsEnabled = lockFlag == 0 ? true : false;
            grid_a8_config.Opacity = lockFlag == 0 ? 1 : 0.5;
        }

        /// <summary>
        /// 控制子模块的显示，固件增加
        /// </summary>
        /// <param name="dev"></param>
        public void FreshVersionControl(Device dev)
        {
            // In COM mode the hint is always hidden. Otherwise the main system's lock overrides
            // the sub-device's lock. For example, with mainVerLock true the hint shows the main
            // device's app id and version even though a sub-device is selected.
            if (Conn.mode != (int)ConType.COM)//该模式没有版本号和锁定功能
            {
                // A curDevPos of -1 means no main system is connected, so there is nothing to
                // check and the hint is hidden.
                if (devManager.curDevPos >= 0)
                {
                    ConsoleUtil.Log("进入版本控制");
                    //子模块版本控制
                    bool curVerstate = dev.VerLock;
                    bool mainVerState = devManager.mainVerLock;
                    if (mainVerState)//正在连接的VC6000不支持
                    {
                        ShowVersionControl(mainVerState);
                        ShowCurVersion(devManager.curDevice.AppId, devManager.curDevice.StrVersion);
                    }
                    else
                    {
                        ShowVersionControl(curVerstate);
                        ShowCurVersion(dev.AppId, dev.StrVersion);
                        if (!dev.VerLock)
                        {
                            // Data is recalled only for an unlocked sub-device, so a locked
                            // version never triggers a read request.
                            SendMsgToRecallData(dev.AppId);
                        }
                    }
                }
                else
                {
                    ShowVersionControl(false);
                }
            }
            else    //该模式不显示
            {
                this.ShowVersionControl(false);
            }

        }

        public void ShowCurVersion(int appId, string version)
        {
            // Both texts come from StringUtil and are keyed by app id; only the hint line also
            // uses the version string.
            this.tb_version.Text = StringUtil.VersionHint(appId, version);
            this.tb_support.Text = StringUtil.VersionSupport(appId);
        }

        /// <summary>
        /// 3028 支持版本控制： 与控制器一样显示该模式
        /// </summary>
        /// <param name="flag"></param>
        public void ShowVersionControl(bool flag)
        {
            // true shows the hint and disables all four frames, and false reverses both. This is
            // separate from FreshLockControl, so editing in the matrix grid needs both the lock
            // and the version state to allow it.
            this.bd_hint.Visibility = flag ? Visibility.Visible : Visibility.Hidden;
            IsEnable(this.devAllFrame, !flag);
            IsEnable(this.devBotFrame, !flag);
            IsEnable(this.devMidFrame, !flag);
            IsEnable(this.devOtherFrame, !flag);
        }

        public void IsEnable(ContentControl ct, bool flag)
        {
            ct.IsEnabled = flag;
            ct.Opacity = flag ? 1 : 0.5f;
        }

        private void MouseLeftDownEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Attached only while the page is visible. Each left click re-applies the main
            // system's lock flag to the lock window when the matrix grid is showing, and hides the
            // window otherwise.
            if (grid_a8_config.Visibility == Visibility.Visible)
            {
                ShowLockWindow(mainDev.lockFlag);
            }
            else
            {
                lockWindow.Hide();
            }
        }

        public DeviceConfigPage()
        {
            InitializeComponent();
            // init must follow InitializeComponent because it looks up named elements and frames.
            init();
        }

        public void init()
        {
            // Order matters: pages must exist before initShowPage puts them in frames, and
            // initData fills topBtns before initDef highlights one.
            initPage();
            initShowPage();
            initData();
            initEvent();
            initDef();
        }

        public void initDef()
        {
            // Highlights the first tab at startup, the same tab ShowVisual selects whenever the
            // page is shown.
            FreshTopBtnBg(0);
        }

        /// <summary>
        /// 刷新button和控件显示
        /// </summary>
        public void UpdateAllData()
        {
            // The lock overlay is applied only while the matrix grid is visible, so sub-device
            // pages never trigger it.
            if (grid_a8_config.Visibility == Visibility.Visible)
            {
                FreshLockControl(mainDev.lockFlag);
                ShowLockWindow(mainDev.lockFlag);
            }

        }

        public void initShowPage()
        {
            // The gain page stays in the bottom frame permanently; the middle frame's content is
            // replaced later by ChangePage.
            devBotFrame.Content = gainPage;
            devMidFrame.Content = dspPage;
        }

        public void initPage()
        {
            pageManager = PageManager.getInstance();
            // The cast throws InvalidCastException if PageManager returns a different page type
            // for these indices.
            gainPage = (GainPage)pageManager.changePage(PageManager.PAGE_15);
            dspPage = (DspPage)pageManager.changePage(PageManager.PAGE_3);
        }

        public void initData()
        {
            lockWindow = new LockWindow();
            devLists = new List<string>();
            connect = Connect.getInstance();
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            recConverter = ReceiveConverter.getInstance();
            m_MsgRecver = new MessageReceiver("DeviceConfigPage");
            topBtns = new List<Button>();
            string btnName = "";

            // Buttons are collected in name order so list index i matches btnTop_i.
            for (int i = 0; i < TOP_MAX; i++)
            {
                btnName = "btnTop_" + i;
                Button btn = this.FindName(btnName) as Button;
                topBtns.Add(btn);
            }
            // On first construction no device may be connected, so the name and IP texts keep
            // their placeholders.
            if (devManager.curDevice != null)
            {
                FreshTBMainDeviceSelect();
            }

            //加入listbox
            if (devManager.devMap.Count > 0)
            {
                if (devManager.curDevice != null)
                {
                    // devMap is keyed by a main system's IP, and each value is the list of that
                    // system's sub-devices.
                    if (devManager.devMap.ContainsKey(devManager.curDevice.Ip))
                        listBox.ItemsSource = devManager.devMap[devManager.curDevice.Ip];
                }
                // Setting SelectedIndex raises Item_Select_Change immediately, so the stored grid
                // position (or 0 when it is -1) also decides which device page is loaded.
                if (devManager.gridPos == -1)
                    listBox.SelectedIndex = 0;
                else
                    listBox.SelectedIndex = devManager.gridPos;
            }

            //设置系统名称
            tbMainDevPos = devManager.curDevPos;
            // The handler is attached after the initial index is set, so tbMainDevPos takes its
            // first value directly from curDevPos.
            cbb_main_dev.ItemsSource = devManager.GetMainDevAndIDNames();
            cbb_main_dev.setSelectindex(devManager.curDevPos);
            cbb_main_dev.SelectionChanged += Device_SelectionChanged;
            mainDev = devManager.GetMainDev(devManager.curDevPos);
        }

        /// <summary>
        /// 刷新page中的选中设备名称和ip
        /// </summary>
        public void FreshTBMainDeviceSelect()
        {
            Device dev = devManager.curDevice;
            // For example, a device named "Hall" with StrDevId "01" shows "Hall (ID:01)". It
            // requires curDevice to be non-null.
            this.tb_main_dev.Text = dev.DeviceName + " (ID:" + dev.StrDevId + ")";
            this.tb_main_ip.Text = "Dante IP: " + dev.DanteIp;
        }

        /// <summary>
        /// 与MainWindow combox保持一致
        /// </summary>
        public void FreshMainSystemTb()
        {
            // Replacing ItemsSource can drop the selection, so the connected index is reapplied
            // afterwards.
            cbb_main_dev.ItemsSource = devManager.GetMainDevAndIDNames();
            cbb_main_dev.setSelectindex(devManager.curDevPos);
        }

        private void Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection (-1) the pending index falls back to the connected one, so Connect
            // only sees -1 when nothing is connected either.
            int pos = cbb_main_dev.SelectedIndex;
            //combox是否选中，没有选中则在刷新函数控制显示，选中就更新位置
            if (pos >= 0)
            {
                tbMainDevPos = cbb_main_dev.SelectedIndex;
            }
            else

            {
                tbMainDevPos = devManager.curDevPos;
            }
        }

        public void initEvent()
        {
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;

        }


        public void ShowBtnConn(int mode)
        {
            // Mode 2 hides the Connect button; every other value shows it.
            if (mode == 2)
            {
                btn_conn.Visibility = Visibility.Hidden; //连接按钮隐藏
            }
            else
            {
                btn_conn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 监听Page状态改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On show, the page re-reads the main device, re-applies lock state, resyncs the combo
            // box and resets to the first tab. If a system is connected, it either selects the
            // first sub-device or re-runs the version check for the current one.
            if ((bool)e.NewValue)
            {
                // Adding on show and removing on hide keeps exactly one subscription; -= with a
                // new delegate of the same method and target removes the earlier one, because
                // delegates compare by method and target.
                this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(MouseLeftDownEvent);
                mainDev = devManager.GetMainDev(devManager.curDevPos);
                UpdateAllData();

                FreshMainSystemTb();
                ShowVisual();

                if (devManager.curDevPos != -1)
                {

                    if (listBox.SelectedIndex == -1)
                    {
                        // Selecting index 0 raises Item_Select_Change, which runs
                        // FreshVersionControl itself.
                        listBox.SelectedIndex = 0;
                    }
                    else
                    {
                        // Indexing with listBox.SelectedIndex assumes the list currently shows
                        // this same collection.
                        ObservableCollection<Device> curDevList = devManager.devMap[devManager.curDevice.Ip];
                        if (Is_FreshVersionControl)
                            FreshVersionControl(curDevList[listBox.SelectedIndex]);
                    }
                }
                else
                {
                    listBox.ItemsSource = null;
                }
            }
            else
            {
                // Set on hide and cleared by Item_Select_Change, so the version check reruns on
                // show only if the page was hidden after the latest selection.
                Is_FreshVersionControl = true;
                this.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(MouseLeftDownEvent);
                lockWindow.Hide();
            }
        }

        /// <summary>
        /// 具体的界面显示
        /// </summary>
        public void ShowVisual()
        {

            if (Conn.mode == (int)ConType.ETH || Conn.mode == (int)ConType.ETH485)
            {
                // Manual refresh is available only in the two ETH connection modes.
                btn_refresh.IsEnabled = true;
            }
            else
            {
                btn_refresh.IsEnabled = false;
            }


            // The page always returns to the first tab when shown, so the tab choice is not kept
            // across hides.
            BTN_Click(this.btnTop_0);
        }

        public void FreshBtnEnable(bool flag)
        {
        }


        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == WM_USER)
            {
                // lParam points to a COPYDATASTRUCT that PtrToStructure copies into a managed
                // value; preWph carries the PageCmd and preWpl its argument.
                COPYDATASTRUCT mystr = default(COPYDATASTRUCT);

                Type type = mystr.GetType();
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, type);
                switch (mystr.preWph)
                {
                    case (int)PageCmd.UPDATAALL://更新当前设备所有数据的指令
                        // Ignored while no main system is connected.
                        if (devManager.curDevPos >= 0)
                        {
                            mainDev = devManager.GetMainDev(devManager.curDevPos);
                            //需求量更新所有条目控件状态
                            FreshAllSubItem();
                            FreshTbDeviceName();
                            UpdateAllData();
                        }

                        break;
                    case (int)PageCmd.AUTO_UPDATE:
                        FreshAllSubItem();
                        FreshTbDeviceName();
                        break;
                    case (int)PageCmd.GOTO_CONNECT_PAGE://进入连接页面
                        ChangePage(PageManager.PAGE_16);
                        break;
                    case (int)PageCmd.FRESH_CONNECT_COUNT://刷新device数量
                        // 0 resets the labels to placeholders. 1 syncs the combo box to the
                        // connected system, reloads its sub-device list and shows the matrix grid.
                        // Other values do nothing.
                        if (mystr.preWpl == 0)
                        {
                            this.tb_main_dev.Text = "--------";
                            this.tb_main_ip.Text = "--------";
                        }
                        else if (mystr.preWpl == 1)
                        {
                            tbMainDevPos = devManager.curDevPos;
                            cbb_main_dev.setSelectindex(devManager.curDevPos);
                            FreshTBMainDeviceSelect();
                            FreshChangeMainSubItem(tbMainDevPos);
                            ShowMainOrSubPage(DeviceManager.A8_ID);
                        }
                        break;
                    case (int)PageCmd.FRESH_ALL_SUB_ITEM:
                    // Items.Refresh redraws the existing items, for example renamed devices,
                    // without replacing the source or the selection.
                    case (int)PageCmd.FRESH_CUR_DEV_DATA:
                        FreshAllSubItem();
                        break;
                    case (int)PageCmd.FRESH_SET_ITEM:
                        FreshAllSubItem();
                        break;
                    case (int)PageCmd.FRESH_VERSION:
                        FreshAllSubItem();
                        break;
                    case (int)PageCmd.COMM_DEV_REFRESH_ID://设备id变更刷新list
                        // Only a value of 1 reloads the list, and it uses the connected system's
                        // curDevPos rather than the pending combo index.
                        if (mystr.preWpl == 1)
                        {
                            FreshChangeMainSubItem(devManager.curDevPos);
                            ConsoleUtil.Log("COMM_DEV_REFRESH DeviceConfigPage..tbMainDevpos==" + tbMainDevPos);
                            ShowMainOrSubPage(DeviceManager.A8_ID);
                        }
                        break;
                    case (int)PageCmd.COMM_DEV_CHOOSE_SUB://选择子对象 颜色变化
                        // Setting the index raises Item_Select_Change, so this also switches pages
                        // and sends that handler's messages.
                        int pos = mystr.preWpl;
                        //需求 7.31 新需求，点击子模块不刷新
                        listBox.SelectedIndex = pos;
                        break;
                    case (int)PageCmd.FRESH_DEVICE_NAME://刷新控件名称
                        UpdateAllData();
                        // The flag is cleared before the notice is queued, so each password change
                        // produces one message box.
                        if (devManager.isPwdChange)
                        {
                            devManager.isPwdChange = false;
                            Task.Factory.StartNew(() =>
                            {
                                CommonUtil.Echo(this, () =>
                                {
                                    MessageBox.Show("Password changed successfully.");
                                });
                            });
                        }

                        break;
                    case (int)PageCmd.GOTO_SUB_PAGE://外部跳转指定子模块
                        int onOrOff = mystr.preWpl;
                        // 1 shows the matrix grid. Any other value shows the other-device frame,
                        // and GetSubDevPage(-1) falls through to PAGE_3.
                        if (onOrOff == 1)
                        {
                            ShowMainOrSubPage(DeviceManager.A8_ID);
                        }
                        else
                        {
                            ShowMainOrSubPage(-1);
                        }
                        break;
                    case (int)PageCmd.FRESH_DEV_NAME_AFTER_IDE://识别或者改完ID刷新显示
                        FreshAllSubItem();
                        FreshTbDeviceName();
                        break;
                    case (int)PageCmd.FRESH_SEARCH_UI://刷新连接界面
                        // The source is cleared first, so the list stays empty until a later
                        // message or Connect reloads it.
                        listBox.ItemsSource = null;
                        FreshAllSubItem();
                        FreshTbDeviceName();
                        break;
                    default:
                        break;
                }
            }
        }

        public void FreshChangeMainSubItem(int mainDevPos)
        {
            try
            {
                // A bad index (for example -1) or an IP missing from devMap throws; the exception
                // is swallowed and the list keeps its previous source.
                listBox.ItemsSource = devManager.devMap[devManager.listMainDev[mainDevPos].Ip];
            }
            catch (Exception)
            {

            }

        }

        public void FreshAllSubItem()
        {
            listBox.Items.Refresh();
        }

        /// <summary>
        /// 刷新一个主设备下，所有子设备
        /// </summary>
        public void FreshTbDeviceName()
        {
            cbb_main_dev.ItemsSource = devManager.GetMainDevAndIDNames();
            cbb_main_dev.setSelectindex(devManager.curDevPos);
            FreshTBMainDeviceSelect();
        }


        /// <summary>
        /// A8_ID:  show lock window
        /// </summary>
        /// <param name="flag"></param>
        public void ShowLockWindow(int flag)
        {
            // 1 shows the window and every other value hides it. Because initData creates the
            // window, the non-modal Show path is the usual one, and the modal ShowDialog path
            // would block until closed.
            if (flag == 1)
            {
                if (lockWindow != null)
                {
                    lockWindow.Activate();
                    lockWindow.Show();
                }
                else
                {
                    lockWindow = new LockWindow();
                    lockWindow.ShowDialog();
                }
            }
            else
            {
                if (lockWindow != null)
                {
                    lockWindow.Hide();
                }
            }
        }

        public void FreshTopBtnBg(int pos)
        {
            for (int i = 0; i < topBtns.Count; i++)
            {
                // Brush 6 marks the selected tab and brush 5 the rest; pos values outside 0 to 7
                // leave every tab unselected.
                topBtns[i].Background = (pos == i) ? BrushUtil.GetBrush(6) : BrushUtil.GetBrush(5);
            }
        }

        public void FreshTopBtnDefault()
        {
            SolidColorBrush brush = new SolidColorBrush(Colors.Black);
            for (int i = 0; i < topBtns.Count; i++)
            {
                topBtns[i].Foreground = brush;
            }
        }


        public void ChangePage(int pos)
        {
            Frame frame = null;
            // GetAndShowFrame sets the frame visibility before the new content is assigned.
            frame = GetAndShowFrame(pos);
            frame.Content = pageManager.changePage(pos);
        }

        public void ChangeSubPage(int pos)
        {
            // Every non-matrix device page is loaded into the single other-device frame.
            this.devOtherFrame.Content = pageManager.changePage(pos);
        }

        private void Fresh_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            BTN_Click(btn);
        }

        public void BTN_Click(Button btn)
        {
            // The Tag string becomes the page index. For example, btnTop_0's Tag "3" gives 3, and
            // the subtraction turns it into highlight index 0 when PageManager.PAGE_3 is 3; Tag
            // "5" gives 5, which GetAndShowFrame sends to the full-height frame.
            int pageIndex = Convert.ToInt16(btn.Tag);
            //工作模式避免存在3个页面 3-0 9-1 10-2
            FreshTopBtnBg(pageIndex - PageManager.PAGE_3);

            // The chosen page is recorded in PageManager before navigating.
            pageManager.cfgPagePos = pageIndex;
            ChangePage(pageIndex);

            //需求 2020/01/14做slient模式
            SendMsgEvent(pageIndex);
        }

        public void SendMsgEvent(int pagePos)
        {

            // Sends the new tab's page index to GainPage.
            CommonUtil.sendMsgWithoutData("GainPage", WM_USER, (int)PageCmd.SET_GAIN_SELECT_HINT, pagePos);

        }

        private void ShowFrame(int page)
        {
        }

        /// <summary>
        /// 处理dbclick list事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseDouble_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 添加list选择change事件 list挨个改变会更新通道  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_Select_Change(object sender, SelectionChangedEventArgs e)
        {
            int position = listBox.SelectedIndex;
            ConsoleUtil.Log("listbox select============" + position);
            if (position >= 0)
            {
                // Assumes the list is bound to the connected system's sub-device collection, so
                // position indexes the same items.
                ObservableCollection<Device> curDevList = devManager.devMap[devManager.curDevice.Ip];
                Device curDevice = curDevList[position];
                ConsoleUtil.Log("--------------deviceId=====" + curDevice.StrDevId + "==========device name=====" + curDevice.DeviceName
                + "========tempName=====" + curDevice.TempDevName);
                int appID = curDevice.AppId;
                //更新设备和解析对象
                devManager.curSubDevice = curDevice;
                command.FreshDevice(curDevice);
                recConverter.FreshDevice(curDevice);
                //需求变更根据appid更改显示

                //A8_RCB的连接
                ShowMainOrSubPage(appID);
                // Cleared so the next show of this page does not repeat the version check just
                // done below.
                Is_FreshVersionControl = false;
                //lock模式改变
                FreshVersionControl(curDevice);

                // Both remote-control pages receive the list position of the newly selected
                // sub-device.
                CommonUtil.sendMsgWithoutData("RcPage", WM_USER, COMM_SHOW_RCONTROL, position);
                CommonUtil.sendMsgWithoutData("M800RMPage", WM_USER, COMM_SHOW_RCONTROL, position);
            }

        }

        /// <summary>
        /// 控制管理型控制器的锁定解锁
        /// </summary>
        /// <param name="pos"></param>
        public void ControlMeterSend(int pos)
        {
            // Only in ETH485 mode; pos 0 sends 1, and any other pos sends 0.
            if (Conn.mode == (int)ConType.ETH485)//串口
                CommonUtil.sendMsgWithoutData("MainWindow", WM_USER, COMM_CONTROL_METER, pos == 0 ? 1 : 0);
        }

        public void SendMsgToRecallData(int appId)
        {
            // The recall request goes to the page that handles the device type; an app id not
            // listed sends nothing.
            if (appId == DeviceManager.A8_ID)
            {
                CommonUtil.sendMsgWithoutData("MainWindow", WM_USER, COMM_READ_CUR_DEV_CUR_CH_DSP_CONFIG_DATA, 0);

            }
            else if (appId == DeviceManager.RVA_200_ID || appId == DeviceManager.RVC1000_ID)
            {
                CommonUtil.sendMsgWithoutData("RcPage", WM_USER, COMM_READ_CUR_DEV_CUR_CH_DSP_CONFIG_DATA, 0);
            }
            else if (appId == DeviceManager.RIO_200_ID)
            {
                CommonUtil.sendMsgWithoutData("IO822Page", WM_USER, COMM_READ_CUR_DEV_CUR_CH_DSP_CONFIG_DATA, 0);
            }
            else if (appId == DeviceManager.RVC100D_ID)
            {
                CommonUtil.sendMsgWithoutData("RctPage", WM_USER, COMM_READ_CUR_DEV_CUR_CH_DSP_CONFIG_DATA, 0);
            }
            else if (appId == DeviceManager.RPM200_ID)
            {
                CommonUtil.sendMsgWithoutData("M800RMPage", WM_USER, COMM_READ_CUR_DEV_CUR_CH_DSP_CONFIG_DATA, 0);
            }
        }

        /// <summary>
        /// 获取页面id
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        public int GetSubDevPage(int appId)
        {
            // An unrecognised app id, including -1, falls back to PAGE_3.
            if (appId == DeviceManager.A8_ID)
            {
                return PageManager.PAGE_3;
            }
            else if (appId == DeviceManager.RPM200_ID)
            {
                return PageManager.PAGE_16;
            }
            else if (appId == DeviceManager.RVC1000_ID || appId == DeviceManager.RVA_200_ID)
            {
                return PageManager.PAGE_17;
            }
            else if (appId == DeviceManager.RIO_200_ID)
            {
                return PageManager.PAGE_20;
            }
            else if (appId == DeviceManager.RVC100D_ID)
            {
                return PageManager.PAGE_19;
            }
            else
            {
                return PageManager.PAGE_3;
            }
        }

        /// <summary>
        /// Fresh Ip 手动连接设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Dev_Change(object sender, RoutedEventArgs e)
        {
            // -1 here means neither the combo box nor the connection has a main system.
            if (tbMainDevPos == -1)
            {
                MessageBox.Show("Please select one main system first !");
                return;
            }
            // When another system shares the device id, the list selection is cleared and the ID
            // window is optionally offered; the method always returns without connecting.
            if (devManager.IdentyMainDevID())
            {
                listBox.SelectedIndex = -1;
                if (MessageBox.Show("Find at least two Matrix System " + devManager.devName + " in the same device id , please change first ", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    ConfigIDWindow configId = new ConfigIDWindow();
                    configId.ShowDialog();
                }
                return;
            }
            Device selDevice = devManager.GetMainDev(tbMainDevPos);
            ConsoleUtil.Log("Select Ip=======]" + selDevice.Ip);
            Device oldDevice = devManager.curDevice;
            // The old device's channel position is carried over to the new one.
            if (oldDevice != null)
                selDevice.chPos = oldDevice.chPos;

            if (devManager.curDevice != null)
            {
                //只要点击了连接就连接到选中的设备
                if (selDevice.Ip.Equals(devManager.curDevice.Ip))
                {
                    MessageBox.Show("You are now connecting this device !");
                    return;
                }
            }


            // Resetting Ack and setting isFreshData mark the device as entering a new connection.
            selDevice.Ack = 0;
            selDevice.isFreshData = true;//进入连接

            // Commits the pending choice to DeviceManager before FreshTBMainDeviceSelect reads
            // curDevice.
            devManager.curDevPos = tbMainDevPos;
            devManager.curDevice = selDevice;

            ConsoleUtil.Log("selDevID====" + selDevice.DeviceId);
            command.FreshDevice(selDevice);
            recConverter.FreshDevice(selDevice);
            FreshTBMainDeviceSelect();

            listBox.ItemsSource = devManager.devMap[devManager.listMainDev[tbMainDevPos].Ip];
            // Selecting index 0 raises Item_Select_Change, which may switch pages by app id; the
            // next line then forces the matrix grid.
            listBox.SelectedIndex = 0;
            ShowMainOrSubPage(DeviceManager.A8_ID);
            // Tells DspPage about the new device's version, then tells MainWindow and
            // DeviceInfoPage to reconnect.
            CommonUtil.sendMsgWithoutData("DspPage", WM_USER, COMM_VERSION_CHANGE, selDevice.Version);
            CommonUtil.sendMsgWithoutData("MainWindow", WM_USER, COMM_RECONNECT, 1);
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", WM_USER, COMM_RECONNECT, 1);
        }

        private void Btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Asks MainWindow to run the refresh.
            CommonUtil.sendMsgWithoutData("MainWindow", WM_USER, (int)PageCmd.REFRESH, 0);
        }
        #region page

        /// <summary>
        /// 获取子页面
        /// </summary>
        /// <param name="pagePos"></param>
        /// <returns></returns>
        public Frame GetAndShowFrame(int pagePos)
        {
            //8路dsp不同需要最大化显示监听dsp
            if (pagePos == 3 || pagePos == 4 || pagePos == 6 || pagePos == 7 || pagePos == 8 || pagePos == 9 || pagePos == 10)
            {
                // Pages 3, 4 and 6 to 10 share the middle frame, with the gain page below; any
                // other page, such as 5, takes the full-height frame and hides the gain page.
                devMidFrame.Visibility = Visibility.Visible;
                devAllFrame.Visibility = Visibility.Hidden;
                gainPage.Visibility = Visibility.Visible;
                return devMidFrame;
            }
            else
            {
                devMidFrame.Visibility = Visibility.Hidden;
                devAllFrame.Visibility = Visibility.Visible;
                gainPage.Visibility = Visibility.Hidden;
                return devAllFrame;
            }
        }

        public void ShowMainOrSubPage(int appID)
        {
            // The listed sub-device ids and -1 use the single other-device frame; every other id,
            // including A8_ID, shows the matrix grid. MainWindow receives 0 or 1 accordingly.
            if (appID == DeviceManager.RPM200_ID || appID == DeviceManager.RVC1000_ID || appID == DeviceManager.RVA_200_ID || appID == DeviceManager.RIO_200_ID || appID == DeviceManager.RVC100D_ID || appID == -1)
            {
                this.grid_a8_config.Visibility = Visibility.Hidden;
                this.grid_other_config.Visibility = Visibility.Visible;
                ChangeSubPage(GetSubDevPage(appID));//Update SubDevicePage
                CommonUtil.sendMsgWithoutData("MainWindow", WM_USER, COMM_SWITCH_GAIN_PAGE, 0);//Update ConnectePage
            }
            else
            {
                this.grid_a8_config.Visibility = Visibility.Visible;
                this.grid_other_config.Visibility = Visibility.Hidden;
                CommonUtil.sendMsgWithoutData("MainWindow", WM_USER, COMM_SWITCH_GAIN_PAGE, 1);//Update ConnectePage
            }
        }
        #endregion
    }
}
