/*
 * Runs the main window of a WPF tool that scans for, connects to and configures matrix systems
 * over one of three paths picked by Conn.mode: a TCP link (connect), the danteConn link, or demo
 * mode. The constructor calls init, which in order creates the folders, fetches the singleton
 * helpers and the button and menu lists, registers the window with PageManager, hooks the scanner,
 * socket and window-message events, and starts the command-LED loop. Each step uses objects the
 * step before it created. Incoming bytes are rebuilt into frames by RecByte, RecByte_Dante or
 * RecFastByte and dispatched by reply code in ConvertData, ConvertFastData or
 * DanteReceiveConverter; these update the shared DeviceManager state and post messages to named
 * pages with CommonUtil.sendMsgWithoutData. Background tasks reach the UI through such messages,
 * including ones addressed to "MainWindow" that m_MsgRecver passes to WindowMsg_receiverWndProc,
 * or through CommonUtil.Echo and Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System.ComponentModel;
using LanleVio.page;
using Microsoft.Win32;
using System.IO;
using LanleVio.util;
using CommLibrary;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Globalization;

namespace LanleVio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public double ratio;

        /// <summary>
        /// Gate for FreshDetectOnlineStatus. While it is false, that method returns before touching
        /// the main device's Ack counter, so the main device cannot be declared offline by that
        /// path.
        /// </summary>
        public bool ackOn = true;

        #region===Global parameters=============

        /// <summary>
        /// Filled by initData with btnTop_0, btnTop_1 and btnTop_2 in that order. FreshTopBtnBg
        /// relies on each list index matching the page position that ChangePage receives.
        /// </summary>
        private List<Button> topBtns = null;
        /// <summary>
        /// Holds menu_dev_1 to menu_dev_6 in order. FreshMenuHeader writes header i into entry i,
        /// so every header array returned by getHeaderName needs at least six entries.
        /// </summary>
        private List<MenuItem> menuItemList = null;

        /// <summary>
        /// SCAN and STOP share the value 0x00, and SUB_FIND and OPEN share 0x01. Of these, this
        /// class compares only STOP, in initDante, where any value other than 0 is handled like
        /// OPEN.
        /// </summary>
        public const int SCAN = 0x00;
        public const int SUB_FIND = 0x01;
        public const int OPEN = 0x01;
        public const int STOP = 0x00;



        /// <summary>
        /// Kept alongside pageManager.pagePos. Button_Click writes both, case 583 resets only this
        /// field, and mOpen_Click and mSaveAs_Click read the PageManager copy, not this one.
        /// </summary>
        public int pagePos = 0;
        private Log_Win LOG_W;

        public string hint_choose_dev_first = "Please connect to the matrix system first. To discover devices, press the Scan button.";
        public string hint_accelerate = "The acceleration mode will temporarily turn off the meter, but when you adjust the machine parameters, it will improve the communication performance between the machine and the PC. If you want to restore the meter, please click the Sync Meter button.";

        private PageManager pageManager;
        private ChannelManager chManager;
        /// <summary>
        /// Placeholder that FreshCurPresetName shows when no device preset applies. It is used when
        /// a scan starts and in demo mode (case 588).
        /// </summary>
        public const string PRE_EMP = "----------------";//preset描述当前
        private Connect connect;
        private DanteConn danteConn;
        private Command command;
        private ScannerUtil scanner;
        private UdpConn udpStatic;
        private DeviceManager devManager;
        private ReceiveConverter recConverter;
        private DanteReceiveConverter danRecConverter;
        /// <summary>
        /// Reassembly buffer shared by RecByte and RecByte_Dante. Bytes from both receive paths go
        /// into this one list, so a partial frame left by one path is still in the list when the
        /// other path appends to it.
        /// </summary>
        private List<byte> m_recCmd = new List<byte>();
        private MessageReceiver m_MsgRecver = null;

        /// <summary>
        /// Set by case 582 and by every matrix-series reply in ConvertData, and waited on by
        /// FreshConnCMD. Because it is an AutoResetEvent, several Set calls that arrive before the
        /// next wait release only one LED flash.
        /// </summary>
        private AutoResetEvent lockEvent;

        /// <summary>
        /// openDlg serves both mOpen_Click and mLoad_Dsp_Click. Each handler rewrites
        /// InitialDirectory and Filter before showing the dialog, so settings left by one do not
        /// leak into the other.
        /// </summary>
        private OpenFileDialog openDlg = null;
        private OpenFileDialog openDspDlg = null;
        private SaveFileDialog saveDlg = null;
        private SaveFileDialog saveDspDlg = null;

        /* 測試flag*/
        private int testMeter = 1;
        /*preset存儲地址*/

        public string presetAllPath = System.AppDomain.CurrentDomain.BaseDirectory + "all";
        /// <summary>
        /// Both folders sit under the application base directory and are created by initDirectory.
        /// presetPath points at the same folder as presetAllPath and is the start folder used by
        /// mOpen_Click.
        /// </summary>
        public string presetDspPath = System.AppDomain.CurrentDomain.BaseDirectory + "dsp";
        public string presetPath = System.AppDomain.CurrentDomain.BaseDirectory + "all";

        public string PRE_MODE = "Communication mode: ";

        public string REFRESH_DEV = "Refreshing Devices...";
        public string STR_LOAD_DSP = "Loading DSP...";

        /// <summary>
        /// Buffer reused by demo-mode Save As. mSaveAs_Click clears it, SaveAllDemoDevice refills
        /// it by reference, and SaveAllDialog serializes it.
        /// </summary>
        List<Device> saveAllDevs = new List<Device>();

        private readonly TaskScheduler _syncContextTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        #endregion

        public MainWindow()
        {
            // These two lines set the default culture for threads that have not set their own, so
            // number and text formatting on worker threads uses en-US regardless of the machine's
            // regional settings.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
            InitializeComponent();
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Unhandle_Event);
            // init must run after InitializeComponent, because initData looks up named XAML
            // elements with FindName and the later steps touch controls such as lb_mode and
            // mainPageContext.
            init();
            ConsoleUtil.Log("Init.............MainWindows");
        }
        
        private void Unhandle_Event(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only logs the message. e.Handled is left false, so WPF still treats the exception as
            // unhandled after this handler returns.
            ConsoleUtil.Log("Application execption===" + e.Exception.Message);
        }

#region===Global function==========

        public void init()
        {
            // The order matters. initData creates the singletons that initEvent subscribes to,
            // initPage sets pageManager before initDefault calls ChangePage, and FreshMenuHeader
            // in initDefault needs the menuItemList built by initData.
            initDirectory();
            initData();
            initPage();
            initEvent();
            initDefault();
            FreshLogoTitle(devManager.logo);
        }

        /// <summary>
        /// Rebuilds the window title by joining DeviceManager's devName, sysFixLast and version
        /// strings. It is called once at the end of init.
        /// </summary>
        public void FreshLogoTitle(int logo)
        {
            this.Title = devManager.devName + devManager.sysFixLast + devManager.version;
        }

        public void initDante(int mode)
        {
            // Nothing happens while danteConn is already connected. Otherwise the link is
            // re-initialised on the local IP and one receive handler is attached. Each pass
            // through this block adds another subscription, so ReleaseDante (message 589) is what
            // removes them.
            if (!danteConn.conn)
            {
                ConsoleUtil.Log("重新初始化Dante");
                danteConn.init(devManager.localIp);
                // mode STOP (0) passes false to StartConnect and attaches OnReceiveTcpDanteEvent,
                // which converts whole packets. Any other value passes true and attaches
                // OnReceiveDanteEvent, which rebuilds frames byte by byte. StartScanDevice calls
                // this with 1.
                danteConn.StartConnect(mode == STOP ? false : true);
                if (mode == STOP)
                {
                    danteConn.onReceiveEvent += new DanteConn.onReceive(OnReceiveTcpDanteEvent);
                }
                else
                {
                    danteConn.onReceiveEvent += new DanteConn.onReceive(OnReceiveDanteEvent);
                }
            }
        }

        public void ReleaseDante()
        {
            // Both handlers are removed because the subscriber is not recorded. Removing with a
            // new delegate instance works because delegates compare equal by target and method,
            // and removing a handler that was never attached does nothing.
            danteConn.onReceiveEvent -= new DanteConn.onReceive(OnReceiveDanteEvent);
            danteConn.onReceiveEvent -= new DanteConn.onReceive(OnReceiveTcpDanteEvent);
        }


        //ude to init all event for external;
        public void initEvent()
        {
            //scanner event 
            scanner.onUDPScanEvent += OnUdpScanDevice;
            // Subscriptions made here depend on the instances fetched in initData. The scan
            // callbacks feed OnUdpScanDevice and OnEndUdpScanDevice, and the TCP link feeds
            // OnReceiveEvent and onConnectStatusEvent.
            scanner.onEndScanEvent += OnEndUdpScanDevice;
            //connect device event
            connect.onReceiveEvent += OnReceiveEvent;
            connect.onConnectStatusEvent += onConnectStatusEvent;


            // The message receiver created in initData under the name "MainWindow" hands every
            // window message it gets to WindowMsg_receiverWndProc.
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
            ///test event
            this.MouseLeftButtonDown += MainWindow_MouseLeftButtonDown;

        }

        private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ConsoleUtil.Log("MouseLeftButtonDown.......................");
            // Every left mouse press on the window posts values 800 and 0 under message 500 to
            // GainPage and DcaGroupPage, besides writing the log line.
            CommonUtil.sendMsgWithoutData("GainPage", 500, 800, 0);
            CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, 800, 0);
        }


        private void OnReceiveStaticEvent(String ip, byte[] datas, EventArgs e)
        {

            // Acts only on replies whose bytes 5, 23, 24 and 25 hold 0x0d, 0x01, 0x20 and 0x11.
            // Any other packet is ignored.
            if (datas[5] == (byte)0x0d &&
              datas[23] == (byte)0x01 &&
              datas[24] == (byte)0x20 &&
              datas[25] == (byte)0x11)
            {
                StaticBean staitcBean = new StaticBean();
                string[] ips = new string[6];

                // Copies the six bytes at indexes 6 to 11 into sendMac, in order.
                for (int i = 0, j = 6; i < 6; i++, j++)
                {
                    staitcBean.sendMac[i] = datas[j];
                }

                ips = ip.Split('.');

                // Each dotted part of ip becomes one byte of sendIp. The gateway copies every part
                // except the last, which is forced to 1, so an ip of the form a.b.c.d gives the
                // gateway a.b.c.1. Convert.ToByte throws on a part above 255, and sendIp and gate
                // must each hold at least as many entries as ip has parts.
                for (int i = 0; i < ips.Length; i++)
                {
                    staitcBean.sendIp[i] = Convert.ToByte(ips[i]);
                    staitcBean.gate[i] = (i == (ips.Length - 1)) ? (byte)0x01 : staitcBean.sendIp[i];
                    ConsoleUtil.Log("ips[i]====" + ips[i]);
                }

                devManager.PutStaticBean(ip, staitcBean);
            }
        }


        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the window becomes visible, for example after Mode_Select_Click
            // brings it back from FirstWindow. It re-applies the mode label, LED look, demo menu
            // and DSP menu items for the current Conn.mode.
            if ((bool)e.NewValue)
            {
                FreshLabelMode(Conn.mode);
                ShowConnLedVisual(Conn.mode);
                ShowMenuDemo(Conn.mode);
                ShowDspLoadSaveVisual();
                // Every branch below collapses btnTop_1 and sets TabCol1 to zero width, so that
                // tab is hidden in all modes. Only the last branch also calls
                // ShowVisualFreshBtn(2), and since 2 is not 1, that call hides sp_top_btn.
                if(Conn.mode == Conn.STANDALONE)
                {
                    btnTop_1.Visibility = Visibility.Collapsed;
                    TabCol1.Width = new GridLength(0);
                }
                else if(Conn.mode == Conn.DANTE)
                {
                    btnTop_1.Visibility = Visibility.Collapsed;
                    TabCol1.Width = new GridLength(0);
                }
                else
                {
                    ShowVisualFreshBtn(2);
                    if (Conn.IsDante)
                    {
                        btnTop_1.Visibility = Visibility.Collapsed;
                        TabCol1.Width = new GridLength(0);
                    }
                    else
                    {
                        btnTop_1.Visibility = Visibility.Collapsed;
                        TabCol1.Width = new GridLength(0);
                    }
                }
                ConsoleUtil.Log("visual...........");
            }
        }



        ///receive window msg;
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Two custom messages are handled. 0x01F4 (500) carries a COPYDATASTRUCT whose preWph
            // selects the action and whose preWpl carries a flag or value. 0x01F5 (501) carries a
            // channel position in preWph. The struct is copied out of lParam with
            // Marshal.PtrToStructure, so its layout must match the sender's.
            COPYDATASTRUCT mystr = new COPYDATASTRUCT();
            Type mytype = mystr.GetType();
            if (e.Message == 0x01F4)
            {
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                switch (mystr.preWph)
                {
                    //loading
                    case 100:
                        // preWpl 0 hides the overlay and 1 shows it with the text in
                        // chManager.loadMsg. Any other value only refreshes the text. Background
                        // tasks therefore set loadMsg first and then post 100/1.
                        if(mystr.preWpl == 0)
                        {
                            ShowLoading(false);
                        }
                        else if (mystr.preWpl == 1)
                        {
                            ShowLoading(true);
                            ChangeLoadingContent(chManager.loadMsg);
                        }
                        else
                        {
                            ChangeLoadingContent(chManager.loadMsg);
                        }
                    break;
                    //connect
                    case 190:
                        if (mystr.preWpl == 1)
                        {
                            // Standalone connect closes the current socket and shows a 2.5 s
                            // overlay. DelayTcpConn then reconnects to devManager.curDevice after
                            // 800 ms.
                            if (Conn.mode == Conn.STANDALONE)
                            {
                                connect.closeSocket();
                                AutoDelayLoading(2500, "Start Connecting...");
                                DelayTcpConn(devManager.curDevice);
                            }
                            else if(Conn.mode == Conn.DANTE)
                            {
                                // Is_Connecting stays true until AutoDelayLoading clears it when
                                // its 4 s overlay ends. ResetDevList receives the sub-device
                                // collection stored under the selected main device's IP. The posts
                                // that follow restart the meter (609/1) and ask this window and
                                // two pages to convert refreshed data (105/1).
                                Command.Is_Connecting = true;
                                AutoDelayLoading(4000, "Start Connecting...");
                                danteConn.ResetDevList(devManager.devMap[devManager.listMainDev[devManager.curDevPos].Ip]);
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 105, 1);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 105, 1);
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 105, 1);
                            }
                            else
                            {
                                // In demo mode there is nothing to connect to, so the pages are
                                // only told to redraw, as they are after a recall.
                                SendMsg2AllPageForRecall();
                            }
                        }
                    break;
                    //refresh
		            case 105:
                         // preWpl 0 starts a refresh, but only when at least one main device
                         // exists and one is selected. The selected sub-device and the extra
                         // device map for that IP are cleared first, so stale sub-devices are not
                         // shown while new data arrives.
                         if(mystr.preWpl == 0)
                        {
                            if (devManager.listMainDev.Count > 0)
                            {
                                if(devManager.curDevPos >=0)
                                {
                                    devManager.curSubDevice = null;
                                    devManager.ClearDevExtendMapFromIp(devManager.listMainDev[devManager.curDevPos].Ip);
                                    SendCmdRefreshDevice(REFRESH_DEV);
                                }
                            }
                        }
                        else
                        {
                            // Any non-zero preWpl converts the data gathered during the refresh.
                            // SendCmdRefreshDevice posts 105/1 once its fixed wait has ended.
                            recConverter.ConvertRefreshDeviceDetailInfo();
                            ConsoleUtil.Log("COMM_DEV_REFRESH. ConvertRefreshDeviceDetailInfo..");
                        }
                        
                    break;
                    //detect
                    case 106:
                        if (mystr.preWpl == 0)
                        {
                            // Each 106/0 counts one more missed reply in FreshDetectOnlineStatus.
                            // It then blanks the meters once the count reaches 5 and tells
                            // DeviceInfoPage to update. In standalone mode the LED is also
                            // refreshed, and the socket is closed if the device has gone offline.
                            if (Conn.mode == Conn.STANDALONE)
                            {
                                FreshDetectOnlineStatus();
                                FreshOffLineMeterDefault();
                                FreshMainConn(devManager.curDevice);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 106, 0);
                            }
                            else if (Conn.mode == Conn.DANTE)
                            {
                                FreshDetectOnlineStatus();
                                FreshOffLineMeterDefault();
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 106, 0);
                            }
                        }
                    break;
                    //jump device info
                    case 107:
                        // Switches straight to page 2 and highlights its tab. Unlike Button_Click,
                        // it does not check whether a device is selected.
                        ChangePage(2);
                        FreshTopBtnBg(2);
                    break;
                    //start to scan
                    case 580:
                        // preWpl 0 starts a UDP broadcast scan, and 1 starts a danteConn
                        // discovery. Other values only reset the preset label.
                        int mode = mystr.preWpl;
                        StartScanDevice(mode);
                    break;
                    //dev page ack
                    case 582:
                       // Reply acknowledgements from pages reuse the LED flash that FreshConnCMD
                       // performs for matrix replies.
                       lockEvent.Set();
                    break;
                    //fresh prest name localchange
                    case 96:
                        // Shows the current preset name of devManager.curDevice. It is skipped
                        // while no main device is selected (curDevPos below 0).
                        if (devManager.curDevPos >= 0)
                        {
                            FreshCurPresetName(devManager.curDevice.CurPresetName);
                        }
                    break;
                    //sort mainDev
                    case 587:
                        // The main device list is re-sorted only when IdentyMainDevID returns
                        // false.
                        if (!devManager.IdentyMainDevID())
                        {
                            devManager.SortDev(this, ref devManager.listMainDev);
                        }
                    break;
                    //fresh home page
                    case 583:
                        // Going back to the home page closes whichever links are open, so no
                        // replies arrive for a device that is no longer selected.
                        if (connect.conn) { connect.closeSocket(); }
                        if (danteConn.conn) { danteConn.closeSocket(); }
                        ChangePage(0);
                        FreshTopBtnBg(0);
                        pagePos = 0;
                    break;
                    //fresh dante
                    case 589:
                        ReleaseDante();
                    break;
                    //resend main error
                    case 591:
                        // Handles a failed chunked transfer. The danteConn queue is cleared before
                        // the error handling, so no stale chunks are sent afterwards, and the
                        // meter is then restarted with flag 1.
                        int cmdtype = mystr.preWpl;
                        danteConn.ClearAll();
                        ShowCutErrorMsg(cmdtype);
                        ResendMeter(1);
                    break;
                    case 590:
                    break;
                    //send cmd error
                    case 592:
                        // After a send error is reported, the meter is restarted through message
                        // 609 with flag 1.
                        int errType = mystr.preWpl;
                        ShowResendErrorMsg(errType);
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
                    break;
                    //send cmd success
                    case 593:
                        // preWpl carries the command type that ShowSuccessMsg branches on.
                        int sendType = mystr.preWpl;
                        ShowSuccessMsg(sendType);
                    break;
                    case 102:
                        SendRecallLoading();
                    break;
                    case 596:
                        int flag = mystr.preWpl;
                        ShowVisualFreshBtn(flag);
                    break;
                    case 603:
                        // In standalone mode, the online status of every device is recomputed
                        // through FreshAllDevOnlineStatus(0).
                        if (Conn.mode == Conn.STANDALONE)
                        {
                            recConverter.FreshAllDevOnlineStatus(0);
                        }
                    break;
                    //500 ms send meter 
                    case 604:
                        // preWpl is the meter flag handed to ControlOneMeterSend for the selected
                        // main device. Nothing is sent while no device is selected.
                        if(devManager.curDevPos >= 0)
                        {
                            ConsoleUtil.Log("-------------准备发送meter数据更变--"+ mystr.preWpl);
                            ControlOneMeterSend(devManager.curDevPos, mystr.preWpl);
                        }
                    break;
                    case 609:
                        // preWpl is passed on as the flag for ResendMeter. Sync_Stop_Meter_Click
                        // sends 1 to sync the meter and 0 to accelerate.
                        int confirm = mystr.preWpl;
                        ResendMeter(confirm);
                    break;
                    case 612:
                        int enable = mystr.preWpl;
                        EnableConfigID(enable);
                    break;
                    //D=500 SEND to fresh prest name to demo or not connect 
                    case 588:
                        // Demo mode shows the placeholder. Other modes read
                        // curDevice.CurPresetName, so a current device must exist there.
                        if(Conn.mode == Conn.DEMO)
                        {
                            FreshCurPresetName(PRE_EMP);
                        }
                        else
                        {
                            FreshCurPresetName(devManager.curDevice.CurPresetName);
                        }
                    break;
                }

            }
            else if(e.Message == 0x01F5)
            {
                // The channel position in preWph decides whether the DSP load and save items are
                // enabled.
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                int pos = mystr.preWph;
                ChangeSaveLoadDspEnable(pos);
            }
        }

        public void ChangeSaveLoadDspEnable(int chPos)
        {
            // Positions below 12 disable both items, and 12 or more enable them. For example, 11
            // disables them and 12 enables them.
            if(chPos < 12)
            {
                mLoadDsp.IsEnabled = false;
                mSaveDsp.IsEnabled = false;
            }
            else
            {
                mLoadDsp.IsEnabled = true;
                mSaveDsp.IsEnabled = true;
            }
        }


        public void ShowDspLoadSaveVisual()
        {
            // Only the BRIDEFEN logo shows the DSP preset menu items. Every other logo collapses
            // them.
            if(devManager.logo == DeviceManager.BRIDEFEN)
            {
                mLoadDsp.Visibility = Visibility.Visible;
                mSaveDsp.Visibility = Visibility.Visible;
            }
            else
            {
                mLoadDsp.Visibility = Visibility.Collapsed;
                mSaveDsp.Visibility = Visibility.Collapsed;
            }
        }

        public void CheckBreakMsg()
        {

        }

        public void ControlOneMeterSend(int pos, int flag)
        {
            // Acts only in DANTE mode. It stores the flag on the main device at pos, which must be
            // a valid index into listMainDev, and then queues the stop-meter command built with
            // the same flag.
            if(Conn.mode == Conn.DANTE)
            {
                Device bean = devManager.listMainDev[pos];
                bean.MeterFlag = flag;
                danteConn.NotifySendMulThread(command.CMD_STOP_METER(flag));
            }
        }

        //meter send
        public void ControlMeterSend(int pos, int isOpen)
        {
            // Same as ControlOneMeterSend, except that the flag is stored on the entry at
            // devManager.curDevPos.
            if(Conn.mode == Conn.DANTE)
            {
                Device bean = devManager.listMainDev[devManager.curDevPos];
                bean.MeterFlag = isOpen;
                danteConn.NotifySendMulThread(command.CMD_STOP_METER(isOpen));
            }
        }



        public void FreshOffLineMeterDefault()
        {
            // Clears the meters once the main device has missed five or more replies. All 24 sig
            // and comp entries and the first 12 gate entries are zeroed, and then GainPage and
            // DspPage are told to redraw with message 99, the same value ConvertData posts after
            // real meter data.
            Device mainDev = devManager.GetMainDev(devManager.curDevPos);
            if(mainDev.Ack >= 5)
            {
                for (int i = 0; i < 24;i++)
                {
                    mainDev.meter.sigMeter[i] = 0;
                    mainDev.meter.compMeter[i] = 0;
                    if (i < 12) mainDev.meter.gateMeter[i] = 0;
                }
                CommonUtil.sendMsgWithoutData("GainPage", 500, 99, 0);
                CommonUtil.sendMsgWithoutData("DspPage", 500, 99, 0);
            }
        }

        public void FreshAllOffLine()
        {
            // Marks every sub-device listed under the current main device's IP as offline. The
            // main device's own fields are not changed.
            Device mainDev = devManager.GetMainDev(devManager.curDevPos);
            ObservableCollection<Device> subDevs = devManager.devMap[mainDev.Ip];
            if (subDevs != null && subDevs.Count > 0)
            {
                for (int i = 0; i < subDevs.Count; i++)
                {
                    Device dev = subDevs[i];
                    dev.Online = 0;
                    dev.Status = "Offline";
                }
            }
        }

        public void FreshDetectOnlineStatus()
        {
            // Counts missed replies on the main device. ConvertData resets Ack to 0 whenever a
            // normal reply arrives, so only consecutive 106/0 messages with no reply in between
            // build up the count.
            Device mainDev = devManager.GetMainDev(devManager.curDevPos);
            if (ackOn == false) return;
            mainDev.Ack += 1;
            ConsoleUtil.Log("mainDev.AckCOUNT======="+mainDev.Ack);
            // Standalone tolerates 6 misses and the other modes 15. For example, in standalone
            // mode an Ack that rises from 5 to 6 marks the sub-devices offline and shows the
            // message box, and the call that brings it to 7 marks them offline again without a
            // box.
            int AckSusp = (Conn.mode == Conn.STANDALONE)?6:15;
            if (mainDev.Ack >= AckSusp)
            {
                ConsoleUtil.Log("mainDev.Ack=======" + mainDev.Ack);
                ObservableCollection<Device> subDevs = devManager.devMap[mainDev.Ip];
                if (subDevs != null && subDevs.Count > 0)
                {
                    for (int i = 0; i < subDevs.Count; i++)
                    {
                        Device dev = subDevs[i];
                        dev.Online = 0;
                        dev.Status = "Offline";
                    }
                }

                // The equality test shows the box exactly once per offline period, the moment the
                // count hits the threshold. Later calls keep marking the devices offline silently.
                if (mainDev.Ack == AckSusp)
                {
                    mainDev.hasShowOffline = true;
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    MessageBox.Show("The matrix system is currently offline. Please close the Setting Software and reconnect.");
                }

            }
            else
            {
                // Below the threshold the main device is shown as online, even if earlier calls
                // had counted misses.
                mainDev.Online = 1;
                mainDev.Status = "Online";
            }
        }
#endregion

#region=============Platform function=================
        public void RecallData()
        {
            // Sets the overlay text before posting 100/1, because that message handler reads
            // loadMsg to fill the overlay.
            chManager.loadMsg = "Recalling data from device...";
            // While Is_Handle_Busy is false, ConvertData ignores busy (202) replies, so the
            // device's busy reports during a recall do not replace the recall overlay.
            // ShowLoading(false) and the 96 and 97 replies set the flag back to true.
            Command.Is_Handle_Busy = false;
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Device device = devManager.GetMainDev(devManager.curDevPos);
                    if (device != null)
                    {
                        // Is_Recall_All_Data stays true until the current-scene (96) reply arrives
                        // or the overlay closes. While it is true, busy replies are also ignored.
                        Command.Is_Recall_All_Data = true;
                        this.devManager.isDanRecall = false;
                        danteConn.NotifySendThread(command.CMD_RECALL());
                        // Type 0 is the same value that ShowSuccessMsg reports as a recall success
                        // and ShowResendErrorMsg as a load failure. The resend check waits 20000
                        // ms.
                        danteConn.CheckResend(0, command.CMD_RECALL(), 20000);
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                }
            });
        }

        public void ResendMeter(int flag)
        {
            // Does nothing unless danteConn is connected. It releases the ack lock and then starts
            // the release timer with the flag on the currently selected main device.
            if (danteConn.conn)
            {
                danteConn.FreshAckLock(false);
                ConsoleUtil.Log("resend meter success!");
                Device mainDev = devManager.GetMainDev(devManager.curDevPos);
                danteConn.setReleaseTimer(flag, ref mainDev);
            }
        }


        public void ExecuteSuccessCut(int cmdType)
        {
            // Only chunked command 93 closes the overlay, and it waits 5 s first. Other types
            // leave the overlay as it is.
            if(cmdType == 93)
            {
                DelayCancelLoading(5000);
            }
        }

        //delay to cancel loading
        public void DelayCancelLoading(int time)
        {
            // Sleeps on a pool thread so the UI stays responsive, then closes the overlay on the
            // UI thread through CommonUtil.Echo.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Thread.Sleep(time);
                    CommonUtil.Echo(this, () =>
                    {
                        ShowLoading(false);
                    });
                }
                catch (Exception)
                {
                    ConsoleUtil.Log("DelayCancelLoding Fail");
                }
            });
        }

        public void ShowSuccessMsg(int cmdType)
        {
            // Type 4 keeps the overlay open. Every other type closes it before any message box is
            // shown.
            if (cmdType != 4)
            {
                ShowLoading(false);
            }

            if (cmdType == 0)
            {
                MessageBox.Show("Recall datas success !");
            }
            else if (cmdType == 4)
            {
                // Types 4, 5, 7 and 20 release the danteConn ack lock. Types 10 and 14 only close
                // the overlay, and type 12 confirms the password change.
                danteConn.FreshAckLock(false);
            }
            else if (cmdType == 5)
            {

                danteConn.FreshAckLock(false);
            }
            else if (cmdType == 7)
            {

                danteConn.FreshAckLock(false);
            }
            else if (cmdType == 10)
            {

            }
            else if (cmdType == 14)
            {
               
            }
            else if (cmdType == 12)
            {

                MessageBox.Show("Password changed successfully.");
            }else if(cmdType == 20)
            {
                danteConn.FreshAckLock(false);
            }
        }



        public void ShowResendErrorMsg(int cmdType)
        {
            ConsoleUtil.Log(String.Format("ShowResendErrorMsg {0} ", cmdType.ToString("X2")));
            ShowLoading(false);
            // Types 0, 1, 2, 3 and 11 all report the same load failure. The overlay has already
            // been closed for every type, including types that match no branch.
            if (cmdType == 0 || cmdType == 1 || cmdType == 2 || cmdType == 11 || cmdType == 3)
            {
                MessageBox.Show("Loading data from the device failed. Please try again.");
            }
            else if (cmdType == 4)
            {
                danteConn.FreshAckLock(false);
                MessageBox.Show("Loading data from the device failed. Please try again.");
            }
            else if (cmdType == 5)
            {
                danteConn.FreshAckLock(false);
                MessageBox.Show("Save preset fail , please try again !");
            }
            else if (cmdType == 6)
            {

                MessageBox.Show("Delete preset fail , please try again !");
            }
            else if (cmdType == 7)
            {
                danteConn.FreshAckLock(false);
                MessageBox.Show("Copy fail , please try again !");
            }
            else if (cmdType == 8)
            {

                MessageBox.Show("Lock fail , please try again !");
            }
            else if (cmdType == 9)
            {

                MessageBox.Show("Unlock fail , please try again !");
            }
            else if (cmdType == 10 || cmdType == 14)
            {
                // After an upload failure of type 10 or 14, detectLockFlag is set to true.
                devManager.detectLockFlag = true;
                MessageBox.Show("Uploading settings failed, please check the connection and try again.");
            }
            else if (cmdType == 12)
            {
                MessageBox.Show("Setting password fail , please try again !");
            }
            else if(cmdType == 18)
            {
                // Restore failures release the ack lock of whichever link the current mode uses.
                // In demo mode neither lock is touched.
                if(Conn.mode == Conn.STANDALONE)
                {
                    connect.FreshAckLock(false);
                }else if(Conn.mode == Conn.DANTE)
                {
                    danteConn.FreshAckLock(false);
                }
                MessageBox.Show("Restore fail, please try again !");
            }else if(cmdType == 22 || cmdType == 23)
            {
                // Types 22 and 23 are not shown here. They are forwarded to EmergencyWindow as
                // message 592, with the type as the value.
                CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 592,cmdType);
            }
            else if(cmdType == 24)
            {
                MessageBox.Show("Switch fail, please try again !");
            }
            else if(cmdType == 25)
            {
                MessageBox.Show("Operate fail,please try again !");
            }
            else if(cmdType == 31)
            {
                MessageBox.Show("Import fail,please try again !");
            }
        }

        public void ShowCutErrorMsg(int cmdType)
        {
            /*import cmd*/
            if (cmdType == 105)
            {
                // Import failures (105) are retried up to six times. resendTotal goes from 0 to 6
                // over six failures, each asking SaveLoadCopyPage to resend. On the seventh
                // failure, 6 is greater than 5, so the counters reset, the overlay closes and the
                // import flag is cleared.
                if (devManager.resendTotal > 5)
                {
                    ConsoleUtil.Log("Show msgbox ShowCutErrorMsg ");
                    devManager.resendTotal = 0;
                    devManager.impPos = 0;
                    ShowLoading(false);
                    MessageBox.Show("Import all presets to device fail , please check and try again !");
                    Command.Is_Import = false;
                    return;
                }
                else
                {
                    devManager.resendTotal++;
                    ConsoleUtil.Log("start to resend import current preset");
                    CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 598, 0);
                }
                return;
            }

            // Every type other than 105 closes the overlay, whether or not a branch below matches
            // it.
            ShowLoading(false);
            if (cmdType == 93) { 
                // The resend flags are checked in order: 14 first, then 20. Only the first one
                // found set is cleared, and 20 also releases the ack lock. All three branches show
                // the same upload message.
                if(danteConn.getResendFlag(14))
                {
                    danteConn.changeBool(14, false);
                    MessageBox.Show("Uploading settings failed, please check the connection and try again.");
                }else if (danteConn.getResendFlag(20))
                {
                    danteConn.changeBool(20, false);
                    danteConn.FreshAckLock(false);
                    MessageBox.Show("Uploading settings failed, please check the connection and try again.");
                }
                else
                    MessageBox.Show("Uploading settings failed, please check the connection and try again.");
            }
            else if (cmdType == 155 || cmdType == 150)
            {
                // Failures of types 150 and 155 clear resend flag 16 and set detectLockFlag.
                // PrepareToSendLoadAllDevice uses these same numbers for its chunked transfers.
                danteConn.changeBool(16, false);
                devManager.detectLockFlag = true;
                MessageBox.Show("Uploading settings failed, please check the connection and try again.");
            }
            else if (cmdType == 151 || cmdType == 152)
            {
                devManager.detectLockFlag = true;
                MessageBox.Show("Incomplete saving , please save again !");
            }
            else if (cmdType == 102)
            {
                MessageBox.Show("Export all presets to pc fail , please check and try again !");
            }
            else if (cmdType == 192)
            {
                danteConn.changeBool(30, false);
                MessageBox.Show("Password change fail,please try again !");
            }
        }


        public void SendRecallLoading()
        {
            // Does nothing when GetMainDev returns null for the current position.
            Device device = devManager.GetMainDev(devManager.curDevPos);
            if(device != null)
            {
                if(Conn.mode == Conn.STANDALONE)
                {
                    if (connect.conn)
                    {
                        // The 3 s overlay covers the three commands, which are queued at roughly 0
                        // s, 1.5 s and 2.5 s. The recall is followed by the two CMD_EMG_RECALL
                        // variants, 0 and 1.
                        AutoDelayLoading(3000, "Recalling data from device...");
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                connect.NotifySendThread(command.CMD_RECALL(device));
                                Thread.Sleep(1500);
                                connect.NotifySendThread(command.CMD_EMG_RECALL(device, 0));
                                Thread.Sleep(1000);
                                connect.NotifySendThread(command.CMD_EMG_RECALL(device, 1));
                            }
                            catch (Exception e)
                            {
                                ConsoleUtil.Log(e.StackTrace.ToString());
                            }
                        });
                    }
                    else
                    {
                        // BeginInvoke queues the box onto the UI thread, so it can be shown
                        // whichever thread calls this method.
                        Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            MessageBox.Show("Please connect the system first !");
                        }), null);
                    }
                }else if(Conn.mode == Conn.DANTE)
                {
                    if (danteConn.conn)
                    {
                        // In DANTE mode the recall runs through RecallData, which sets its own
                        // overlay and resend check. If the link is down, nothing is shown.
                        RecallData();
                    }
                }
            }
        }

        public void FreshCurPresetName(string name)
        {
            lb_cur_pre.Content = "Current Preset: " + name;
        }

        /*****================function=================*******/
        public void StartScanDevice(int mode)
        {
            // Mode 0 shows the overlay, then opens and starts the UDP scanner, whose callbacks
            // drive OnUdpScanDevice and OnEndUdpScanDevice. Mode 1 sets Is_Scaning and discovers
            // devices over danteConn. Is_Scaning is cleared when StartDetectDante finishes.
            if (mode == 0)
            {
                chManager.loadMsg = "Scanning...";
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                scanner.initSocket();
                scanner.start();
            }
            else if (mode == 1)
            {
                Command.Is_Scaning = true;
                initDante(mode);
                StartDetectDante();
            }

            // The preset label is reset on every scan, whatever the mode.
            this.FreshCurPresetName(PRE_EMP);
        }

        //fresh connection
        public void StartToConnectDev(Device device)
        {
            // connect.init must run before startTcpConn, which is given the sub-device collection
            // stored under this device's IP. A recall is queued straight after.
            connect.init(device.Ip);
            connect.startTcpConn(devManager.devMap[device.Ip]);
            //notify device info 
            connect.NotifySendThread(command.CMD_RECALL(), true, 1500);          
        }

        public void DelayTcpConn(Device device)
        {
            // Waits 800 ms on a pool thread before reconnecting. The continuation passes no
            // scheduler, so when this is started from a UI handler it runs on a pool thread, not
            // the UI thread.
            Task task = new Task(() =>
            {
                Thread.Sleep(800);
            });
            task.Start();
            Task.WhenAll(task).ContinueWith(
                (t) =>
                {
                    connect.init(device.Ip);
                    connect.startTcpConn(devManager.devMap[device.Ip]);
                    // MeterFlag is set to 1 before the stop-meter command with flag 1 is queued,
                    // so the stored flag matches what was sent.
                    device.MeterFlag = 1;
                    connect.NotifySendThread(command.CMD_STOP_METER(1), true, 1500);

                });
        }

        public void StartDetectDante()
        {
            try
            {
                // The overlay is shown and the discovery broadcast queued, then the task holds for
                // a fixed 8 s while replies arrive. The continuation then hides the overlay,
                // requests the sort in case 587 and clears Is_Scaning.
                Task task = new Task(() =>
                {
                    chManager.loadMsg = "Scanning...";
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    danteConn.NotifySendMulThread(command.DANTE_ALL_INFO(devManager.logo),8);
                    Thread.Sleep(8000);
                });
                task.Start();
                Task.WhenAll(task).ContinueWith(
                    (t) =>
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 587, 0);
                        Command.Is_Scaning = false;
                    });
            }
            catch (Exception e)
            {
                e.StackTrace.ToString();
            }
        }

        /**************arraybytes******************/
        public string Console_Array(byte[] BS)
        {
            // Builds an upper-case hex dump with a space after each byte. For example, {0x01,
            // 0x2A} gives "01 2A ", with a trailing space. The result is built by repeated string
            // concatenation.
            String returnStr = "";
            for (int i = 0; i < BS.Length; i++)
            {
                returnStr = returnStr + BS[i].ToString("X2") + " ";
            }
            return returnStr;
        }
#endregion

    #region===================Dante function=======================
        private void OnReceiveDanteEvent(string ip, byte[] datas, EventArgs e)
        {
            // Bytes are processed only while the mode is DANTE. Each byte goes through
            // RecByte_Dante, which may deliver a complete frame at any point within the array.
            if (Conn.mode == Conn.DANTE)
            {
                for (int i = 0; i < datas.Length; i++) RecByte_Dante(ip, datas[i]);
            }
        }

        private void RecByte_Dante(string ip,byte ch)
        {
            // Bytes are kept only while the frame begins 01 20 03. A byte that breaks that prefix
            // clears the list and is itself dropped, not retried as a new first byte. Once more
            // than 11 bytes have arrived, bytes 3 and 4 give the expected total length,
            // big-endian: 0x00, 0x14 means 20 bytes.
            if (m_recCmd.Count() == 0 && ch != 0x01)
            {
                ///remove the rec data only the first byte is 0x01 to do the adding operation;
                m_recCmd.Clear();
            }
            else if (m_recCmd.Count() == 1 && ch != 0x20)
            {
                //remove the rec data  for the formate is 40 20 03 XX;
                m_recCmd.Clear();
            }
            else if (m_recCmd.Count() == 2 && ch != 0x03)
            {
                // remove the rec for the formate is 40 20 03 XX together;
                m_recCmd.Clear();
            }
            else
            {
                //add the rec data 
                //prepare to figure out the max datas
                m_recCmd.Add(ch);
                //constuct the full data  at least 11 Bytes; ZDevH ZDevL Header 32 03 Length Ack 
                //get the max data to rempty the list
                if (m_recCmd.Count() > 11)
                {
                    //get the fill length to fill data from the general data;
                    int pack_createChack = m_recCmd[3] * 0x100 + m_recCmd[4];
                    //detect the qulified rec Data
                    if (m_recCmd.Count() == pack_createChack)
                    {
                        // A frame is complete when the count equals the length field, and it is
                        // delivered only if its last byte is 0x40. A length field below 12 can
                        // never be met, because the check only starts at 12 bytes, so such frames
                        // are cleared as overlong.
                        if (m_recCmd[pack_createChack - 1] == 0x40)
                        {
                            /**we need the verify sum to compare the rec data**/
                            byte[] checkBytes = m_recCmd.ToArray();
                            // The checksum byte sits five bytes from the end and is zeroed in the
                            // copy before every byte is XORed together. For example, in a 20-byte
                            // frame it is at index 15, and the XOR of the other 19 bytes must
                            // equal it.
                            byte sendVerifyCode = checkBytes[checkBytes.Length - 5];
                            checkBytes[checkBytes.Length - 5] = 0x00;
                            byte getLastCode = 0x00;
                            for (int i = 0; i < checkBytes.Length; i++)
                            {
                                getLastCode = (byte)(getLastCode ^ checkBytes[i]);
                            }

                            // On a mismatch, danteConn is asked to report a checksum error using
                            // byte 10, and the frame is discarded. Frames whose byte 10 is 0xa9
                            // bypass the check.
                            if(getLastCode != sendVerifyCode && checkBytes[10]!=0xa9) //10 address after fill data 0x15
                            {
                                danteConn.Send_Check_Sum_Error(checkBytes[10]);
                                m_recCmd.Clear();
                                return;
                            }

                            // Frames that pass are handed to DanteReceiveConverter with this
                            // window and the source IP. Unlike RecByte, they do not go through
                            // ConvertData.
                            danRecConverter.ConvertBytes(this,ip, m_recCmd.ToArray());
                        }
                        m_recCmd.Clear();
                    }
                    else if (m_recCmd.Count() > pack_createChack)
                    {
                        //more than the general datas
                        m_recCmd.Clear();
                    }
                    //else there is less length than pack_createChack, but datas constuct the first formate,do nothing;
                }
            }
        }

        private void OnReceiveTcpDanteEvent(string ip, byte[] datas, EventArgs e)
        {
            // Packets from the TCP variant arrive whole and go straight to the converter, without
            // the byte reassembly used on the other path.
            ConsoleUtil.Log("接收到TCP-DANTE------返回");
            danRecConverter.ConvertTcpBytes(this, ip, datas);
        }

        #endregion

#region===================TCP Socket==============


        public void AutoDelayLoading(int time,String content)
        {
            // Shows the overlay with the given text for a fixed time. The close, together with
            // clearing Command.Is_Connecting, runs on the UI thread through CommonUtil.Echo once
            // the sleep ends.
            ChangeLoadingContent(content);
            ShowLoading(true);
            var tokenSource = new CancellationTokenSource();
            CancellationToken ct = tokenSource.Token;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Thread.Sleep(time);
                    CommonUtil.Echo(this, () =>
                    {
                      Command.Is_Connecting = false;
                      ShowLoading(false);
                    });
                    tokenSource.Cancel();
                }
                catch (Exception)
                {
                    ConsoleUtil.Log("loading delay error");
                }
                finally
                {
                    tokenSource.Dispose();
                }
            }, ct);
        }

        private void onConnectStatusEvent(bool connStatus, EventArgs e)
        {
            if (connStatus == true)
            {
                // When the link reports success, the TCP connection is started again with the
                // sub-device collection of devManager.curDevice. The LED is updated for either
                // result.
                connect.startTcpConn(devManager.devMap[devManager.curDevice.Ip]);
                ConsoleUtil.Log("ping成功");
            }

            FreshConnLed(connStatus);
        }

        public void FreshConnLed(bool conn)
        {
            // Goes through Echo because the status event may fire off the UI thread. Brush 2 means
            // connected and brush 5 disconnected, the same pair FreshMainConn uses.
            CommonUtil.Echo(this, () => led_conn.Background = conn ? BrushUtil.GetBrush(2) : BrushUtil.GetBrush(5));
        }

        public void ShowConnLedVisual(int mode)
        {
            // Mode 0 shows the LED at full strength and mode 1 dims it to 0.2 opacity. Other modes
            // leave it unchanged.
            if(mode == 0)
            {
                led_conn.Background = BrushUtil.GetBrush(5);
                led_conn.Opacity = 1;
            }else if(mode == 1)
            {
                led_conn.Background = BrushUtil.GetBrush(5);
                led_conn.Opacity = 0.2;
            }
        }
        /*****fresh the led of configing cmd*/
        public void FreshMainConn(Device device)
        {
            // Sets the brush directly, so the caller must be on the UI thread. An offline device
            // also closes the TCP socket.
            led_conn.Background = (device.Online == 1) ? BrushUtil.GetBrush(2) : BrushUtil.GetBrush(5);
            if (device.Online == 0) connect.closeSocket();
        }
        ///fresh conn cmd;
        public void FreshConnCMD()
        {
            try
            {
                // Loops for as long as lockEvent is non-null, so it holds a pool thread that
                // blocks in WaitOne between signals. Each signal lights led_cmd for 100 ms and
                // then restores it.
                while (lockEvent != null)
                {
                    lockEvent.WaitOne();
                    CommonUtil.Echo(this, () => { led_cmd.Background = BrushUtil.GetBrush(2); });
                    Thread.Sleep(100);
                    CommonUtil.Echo(this, () => { led_cmd.Background = BrushUtil.GetBrush(5); });
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log(e.StackTrace.ToString());
            }
        }

#endregion

#region===========================Default function==============
        //used to init default success;!!!
        public void initDefault()
        {
            //fresh connect cmd;
            Task.Factory.StartNew(FreshConnCMD);
            //default page=HomePage;
            ChangePage(0);
            // The LED loop in FreshConnCMD is started on a pool thread just before this point.
            // Page 0 is then shown and highlighted, and the menu headers are set for the current
            // logo.
            FreshTopBtnBg(0);
            FreshMenuHeader(devManager.logo);
        }

        public void FreshMenuHeader(int logo)
        {
            // Writes headers by index across all six menu items, so a shorter header array would
            // throw at the first missing entry.
            String[] menu_headers = getHeaderName(logo);
            for (int i = 0; i < menuItemList.Count(); i++)
            {
                menuItemList[i].Header = menu_headers[i];
            }
        }

        public string[] getHeaderName(int logo)
        {
            // Each known logo constant has its own menu text array. An unrecognised logo falls
            // back to the MELDARIA headers.
            if (logo == DeviceManager.MELDARIA)
                return devManager.MELDARIA_MENU;
            else if (logo == DeviceManager.BRIDEFEN)
                return devManager.HI_MUSIC_MENU;
            else if (logo == DeviceManager.FOX)
                return devManager.FOX_MENU;
            else if (logo == DeviceManager.TORDEDEX)
                return devManager.TORDEDEX_MENU;
            else if (logo == DeviceManager.OEM)
                return devManager.OEM_MENU;
            else
                return devManager.MELDARIA_MENU;
        }

        public void FreshLabelMode(int mode)
        {
            // The label follows Conn.mode. In demo mode, Conn.IsDante picks which of the two demo
            // labels is shown.
            if (Conn.mode == Conn.STANDALONE)
            {
                lb_mode.Content = PRE_MODE + "Standalone";
            }
            else if (Conn.mode == Conn.DANTE)
            {
                lb_mode.Content = PRE_MODE + "Dante";
            }
            else
            {
                if (Conn.IsDante)
                {
                    lb_mode.Content = PRE_MODE + "Demo Dante";
                }
                else
                {
                    lb_mode.Content = PRE_MODE + "Demo Standalone";
                }
            }

        }


        public void SendDefault()
        {
        }
#endregion

        private void Keydown_Click(object sender, RoutedEventArgs e)
        {
            ConsoleUtil.Log("down------------");
        }
    
        public void initFFT()
        {

        }

        public void initPage()
        {
            // The window is registered under index 1 in the shared PageManager. Mode_Select_Click
            // fetches index 0 from the same manager to switch back.
            pageManager = PageManager.getInstance();
            pageManager.AddWindow(1, this);
        }


        public void initData()
        {
            // Creates the four file dialogs once and reuses them for the window's lifetime.
            saveDlg = new SaveFileDialog();
            saveDspDlg = new SaveFileDialog();
            openDlg = new OpenFileDialog();
            openDspDlg = new OpenFileDialog();

            m_MsgRecver = new MessageReceiver("MainWindow", null);
            chManager = ChannelManager.getInstance();
            scanner = ScannerUtil.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            devManager = DeviceManager.getInstance();
            recConverter = ReceiveConverter.getInstance();
            danRecConverter = DanteReceiveConverter.getInstance();

            udpStatic = UdpConn.getInstance();

            // lockEvent starts unsignalled, so FreshConnCMD blocks until the first reply or 582
            // message.
            lockEvent = new AutoResetEvent(false);


            topBtns = new List<Button>();
            menuItemList = new List<MenuItem>();

            String widgetName = "";

            // FindName returns null for a name missing from the XAML, and that null would be
            // stored in the list. btnTop_0 to btnTop_2 and menu_dev_1 to menu_dev_6 must therefore
            // all exist.
            for (int i = 0; i < 3; i++)
            {
                widgetName = "btnTop_" + i;
                Button btn = this.FindName(widgetName) as Button;
                topBtns.Add(btn);
            }

            for(int i = 0; i < 6; i++)
            {
                widgetName = "menu_dev_" + (i + 1);
                MenuItem btn = this.FindName(widgetName) as MenuItem;
                menuItemList.Add(btn);
            }
        }


        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // Yes ends the process at once through Environment.Exit(0). No sets e.Cancel so the
            // window stays open.
            if (MessageBox.Show("Do you want to quit the Setting Software?", "Attention", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                 Environment.Exit(0);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void MetroWindow_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void GenerateCode_OnClick(object sender, RoutedEventArgs e)
        {
            
        }

        private void Udpset_Click(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// 跳转到关于页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow about = new AboutWindow();
            about.ShowDialog();
        }
        /// <summary>
        /// 手动添加机器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddDevice_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mItem = sender as MenuItem;

            // The menu item's Tag holds the logo number passed to AddDeviceWindow.
            int logo = Convert.ToInt16(mItem.Tag);
            // With no main device yet, only logo 0 may be added, and other logos get a warning.
            // Once a system exists, any logo is accepted.
            if (devManager.listMainDev.Count == 0)
            {
                if (logo == 0)
                {
                    AddDeviceWindow addDevice = new AddDeviceWindow(logo);
                    addDevice.ShowDialog();
                }
                else
                {
                    MessageBox.Show("At lease first add one " + devManager.devName + " system !");
                }
            }
            else
            {
                AddDeviceWindow addDevice = new AddDeviceWindow(logo);
                addDevice.ShowDialog();
            }
        }

        private void AddOnlineDevice_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 关闭系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mItemExit_Click(object sender, RoutedEventArgs e)
        {
            // Environment.Exit ends the process directly, without going through
            // MetroWindow_Closing. The question is asked here instead.
            if (MessageBox.Show("Do you want to quit the Setting Software?", "Attention", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Environment.Exit(0);
            }

        }

        private void saveOffLine_Click(object sender, RoutedEventArgs e)
        {
               
       
        }

        private void loadOffLine_Click(object sender, RoutedEventArgs e)
        {

        
        }

        private void mItemConfigId_Click(object sender, RoutedEventArgs e)
        {
            // Opens ConfigIDWindow only in standalone mode when a scanned device is connected, or
            // in DANTE mode once any main device exists. Demo mode always shows a notice.
            if (Conn.mode == Conn.STANDALONE)
            {
                if (!(devManager.listMainDev.Count>0))
                {
                    MessageBox.Show("Current mode is stand alone , please scan and connect device first !");
                }
                else
                {
                    if (!connect.conn)
                    {
                        MessageBox.Show("Current mode is stand alone , please connect device first !");
                    }
                    else
                    {
                        ConfigIDWindow configWindow = new ConfigIDWindow();
                        configWindow.ShowDialog();
                    }
                }
            }else if(Conn.mode == Conn.DANTE)
            {
                if (!(devManager.listMainDev.Count > 0))
                {
                    MessageBox.Show("current mode is Dante , please scan first !");
                }
                else
                {
                    ConfigIDWindow configWindow = new ConfigIDWindow();
                    configWindow.ShowDialog();
                }
            }else
            {
                MessageBox.Show("current mode is demo , you can set the id in first add !");
            }
        }

        public void ShowMenuDemo(int mode)
        {
            if(mode == Conn.DEMO)
            {
                this.Menu_Demo.Visibility = Visibility.Visible;
            }
            else
            {
                this.Menu_Demo.Visibility = Visibility.Collapsed;
            }
        }

        private void mOpen_Click(object sender, RoutedEventArgs e)
        {
            // Only available on page 0, the page PageManager reports as current. Other pages get a
            // notice instead.
            if(pageManager.pagePos == 0)
            {
                openDlg.InitialDirectory = presetPath;
                openDlg.Filter = devManager.devName + " SystemPreset File|*.MSPF";
                openDlg.CheckFileExists = true;
                //mark to see if there is broken data;
                if (openDlg.ShowDialog() == true)
                {
                    // loadListDev is cleared only after the user confirms a file, so cancelling
                    // keeps the previous list.
                    devManager.loadListDev.Clear();
                    string strp =openDlg.FileName;
                    if (File.Exists(strp))
                    {
                        // The file must hold a serialized List<Device>, the same type
                        // SaveAllDialog writes.
                        List<Device> devBean = CSFileIO.FileIOUtility.ReadFromBinaryFile<List<Device>>(strp);
                        // Demo mode clears the connected data and loads the devices directly. The
                        // other modes store them in loadListDev and open AllSaveWindow(1) to send
                        // them.
                        if (Conn.mode == Conn.DEMO)
                        {
                            //when load all in demo ,it must clear the connect devices;
                            ResetLoadAllDemo();
                            recConverter.LoadAllDemoDevice(devBean);
                        }
                        else
                        {
                            devManager.loadListDev = devBean;
                            for(int i = 0; i < devBean.Count;i++)
                            {
                                for(int j = 0; j < devBean[i].strChNames.Count();j++)
                                {
                                    ConsoleUtil.Log("id==="+devBean[i].AppId+"===name==" + devBean[i].strChNames[j]);
                                }                              
                            }

                            AllSaveWindow allSave = new AllSaveWindow(1);
                            allSave.ShowDialog();
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Please go to the Device Info Page to use this function");
            }
        }

        public void PrepareToSendLoadAllDevice(List<Device> devices)
        {
            if(Conn.mode == Conn.STANDALONE)
            {
                // Expects curDevPos to point at a valid entry. The selection is remembered so the
                // continuation can restore it after each device is temporarily made current.
                devManager.preSelDev = devManager.listMainDev[devManager.curDevPos];
                Task task = new Task(() =>
                {
                    chManager.loadMsg = "Loading All Preset ...";
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    for (int i = 0; i < devices.Count; i++)
                    {
                        Device dev = devices[i];
                        // The command depends on AppId: A8 gets a preset load and a 4 s pause;
                        // RVA_200 and RVC1000 get an RcPage load; RVC100D gets an RCTPage load;
                        // RPM200 gets the basic command and then zones 151 and 152, 800 ms apart.
                        // Other AppIds send nothing but still wait.
                        if (dev.AppId == DeviceManager.A8_ID)
                        {
                            command.FreshDevice(dev);
                            connect.NotifySendThread(command.CMD_PC_PRESET_LOAD(dev));
                            Thread.Sleep(4000);
                        }
                        else if (dev.AppId == DeviceManager.RVA_200_ID || dev.AppId == DeviceManager.RVC1000_ID)
                        {
                            command.FreshDevice(dev);
                            connect.NotifySendThread(command.CMD_LOAD_RcPage(dev, dev.lockMode));
                        }
                        else if (dev.AppId == DeviceManager.RVC100D_ID)
                        {
                            command.FreshDevice(dev);
                            connect.NotifySendThread(command.CMD_LOAD_RCTPage(dev, dev.lockMode));
                        }
                        else if (dev.AppId == DeviceManager.RPM200_ID)
                        {
                            command.FreshDevice(dev);
                            connect.NotifySendThread(command.CMD_RM_BASIC(dev, dev.lockMode));
                            Thread.Sleep(800);
                            connect.NotifySendThread(command.CMD_RM_ZONE(dev, 151));
                            Thread.Sleep(800);
                            connect.NotifySendThread(command.CMD_RM_ZONE(dev, 152));
                        }
                        // Each device is followed by 8 s. For example, two A8 devices take about 2
                        // × (4 + 8) = 24 s before the overlay closes.
                        Thread.Sleep(8000);
                    }
                });
                task.Start();
                // Once the loop ends, the continuation makes the remembered device current again
                // in DeviceManager, Command and ReceiveConverter, and then hides the overlay.
                Task.WhenAll(task).ContinueWith(
                    (t) =>
                    {
                        devManager.curDevice = devManager.preSelDev;
                        command.FreshDevice(devManager.preSelDev);
                        recConverter.FreshDevice(devManager.curDevice);
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    });
            }else if(Conn.mode == Conn.DANTE)
            {
                // Unlike the standalone branch, the selection is saved, and later restored, only
                // when curDevPos is valid.
                if (devManager.curDevPos >= 0)
                {
                    devManager.preSelDev = devManager.listMainDev[devManager.curDevPos];
                }
                Task task = new Task(() =>
                {
                    chManager.loadMsg = "Loading All Preset ...";
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    for (int i = 0; i < devices.Count; i++)
                    {
                        Device dev = devices[i];
                        if (dev.AppId == DeviceManager.A8_ID)
                        {
                            command.FreshDevice(dev);
                            byte[] cmdData = command.CMD_PC_PRESET_LOAD(dev);
                            ConsoleUtil.Log("devicehid====="+dev.DeviceId);
                            // A8 presets are split into nine chunks tagged 93 and queued, then
                            // executeMulTimer(93) sends them. ShowCutErrorMsg and
                            // ExecuteSuccessCut branch on the same 93.
                            for (int j = 0; j < 9; j++)
                            {
                                danteConn.AddCmd(command.GetCutSendData(dev, 93, cmdData, j));
                            }
                            danteConn.executeMulTimer(93);
                            Thread.Sleep(3000);
                        }
                        else if (dev.AppId == DeviceManager.RVA_200_ID || dev.AppId == DeviceManager.RVC1000_ID)
                        {
                            command.FreshDevice(dev);
                            danteConn.NotifySendMulThread(command.CMD_LOAD_RcPage(dev, dev.lockMode));
                        }
                        else if (dev.AppId == DeviceManager.RPM200_ID)
                        {
                            command.FreshDevice(dev);
                            byte[] datas1 = command.CMD_RM_BASIC(dev, dev.lockMode);
                            byte[] datas2 = command.CMD_RM_ZONE(dev, 151);
                            byte[] datas3 = command.CMD_RM_ZONE(dev, 152);

                            // RPM200 data is sent as three chunks for each of 150, 151 and 152,
                            // with 300 ms between chunks and 1300 ms between groups. The three
                            // groups take about 4.3 s before the usual 8 s wait.
                            for (int j = 0; j < 3; j++)
                            {
                                danteConn.NotifySendMulThread(command.GetCutSendData(dev, 150, datas1, j), 2);
                                Thread.Sleep(300);
                            }
                            Thread.Sleep(1300);
                            for (int j = 0; j < 3; j++)
                            {
                                Thread.Sleep(300);
                                danteConn.NotifySendMulThread(command.GetCutSendData(dev, 151, datas2, j), 2);
                            }

                            Thread.Sleep(1300);
                            for (int j = 0; j < 3; j++)
                            {
                                Thread.Sleep(300);
                                danteConn.NotifySendMulThread(command.GetCutSendData(dev, 152, datas3, j), 2);
                            }
                        }
                        else if (dev.AppId == DeviceManager.RVC100D_ID)
                        {
                            command.FreshDevice(dev);
                            byte[] datas1 = command.CMD_LOAD_RCTPage(dev, dev.lockMode);
                            // RVC100D data goes in two chunks tagged 155, sent 1 s apart.
                            for (int j = 0; j < 2; j++)
                            {
                                danteConn.NotifySendMulThread(command.GetCutSendData(dev, 155, datas1, j));
                                Thread.Sleep(1000);
                            }
                        }
                        Thread.Sleep(8000);
                    }
                });
                task.Start();
                Task.WhenAll(task).ContinueWith(
                    (t) =>
                    {
                        // The selection is restored only when a device is still selected. The
                        // overlay is hidden either way.
                        if (devManager.curDevPos >= 0)
                        {
                            devManager.curDevice = devManager.preSelDev;
                            command.FreshDevice(devManager.preSelDev);
                            recConverter.FreshDevice(devManager.curDevice);
                        }
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    });
            }
        }

        public void FreshLoadAllDevice(ref Device device)
        {
            // Scans every sub-device collection and appends the given device to loadListDev once
            // for each entry with the same DeviceId. An id that appears in two collections is
            // therefore added twice.
            foreach (KeyValuePair<String, ObservableCollection<Device>> item in devManager.devMap)
            {
                string strKey = item.Key;
                ObservableCollection<Device> subDevices = devManager.devMap[strKey];
                for (int i = 0; i < subDevices.Count; i++)
                {
                    Device dev = subDevices[i];
                    if (device.DeviceId == dev.DeviceId)
                    {
                        devManager.loadListDev.Add(device);
                    }
                }
            }
        }

        private void mSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Only available on page 0. Connected modes let AllSaveWindow(0) collect the data,
            // while demo mode serializes its in-memory devices directly.
            if (pageManager.pagePos == 0)
            {
                if (Conn.mode == Conn.STANDALONE || Conn.mode == Conn.DANTE)
                {
                    AllSaveWindow allSave = new AllSaveWindow(0);
                    allSave.ShowDialog();
                }
                else
                {
                    saveAllDevs.Clear();
                    recConverter.SaveAllDemoDevice(ref saveAllDevs);
                    SaveAllDialog(saveAllDevs);
                }
            }
            else
            {
                MessageBox.Show("Please go to the Device Info Page to use this function");
            }
            
        }

        /// <summary>
        /// 当侧边按钮被按下的时候触发该事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag is the page position. In standalone and DANTE modes, page 2 is
            // refused while no main device is selected (curDevPos below 0).
            int pos = Convert.ToInt16(btn.Tag);
            if (Conn.mode == Conn.STANDALONE || Conn.mode == Conn.DANTE)
            {
                if (devManager.curDevPos<0 && pos == 2)
                {
                    ShowConnectFirstMsg(Conn.mode);
                    return;
                }
            }
            
            // Both position copies are updated before the UI changes. The refresh button strip is
            // shown only for page 2, and the Config ID item stays enabled only on page 0.
            pagePos = pos;
            pageManager.pagePos = pos;
            FreshTopBtnBg(pos);
            FreshMenuItem(pos);
            ShowVisualFreshBtn((pos==2)?1:0);
            ChangePage(pos);
        }
       

        public void ShowConnectFirstMsg(int mode)
        {
            // Both connected modes show the same hint. Demo mode shows nothing.
            if (Conn.mode == Conn.STANDALONE)
            {
                MessageBox.Show(hint_choose_dev_first);
            }
            else if (Conn.mode == Conn.DANTE)
            {
                MessageBox.Show(hint_choose_dev_first);
            }
        }

        public void ChangeWidgetStats(int pos)
        {
            // Applies the page-2 rule for the refresh strip together with EnableConfigID's rule
            // for the Config ID item.
            ShowVisualFreshBtn((pos == 2) ? 1 : 0);
            EnableConfigID(pos);
        }

        public void EnableConfigID(int pos)
        {
            // Positions 1 and 2 disable the Config ID item, and every other value, 0 or 3
            // included, enables it. FreshMenuItem instead disables it for every page except 0.
            if (pos == 1 || pos == 2)
            {
                this.mItemConfigId.IsEnabled = false;
            }
            else
            {
                this.mItemConfigId.IsEnabled = true;
            }
        }

        public void ShowVisualFreshBtn(int visual)
        {
            // The strip can appear only in standalone or DANTE mode, and only when visual is 1.
            // Hidden, unlike Collapsed, keeps its layout space.
            if (Conn.mode == Conn.STANDALONE || Conn.mode == Conn.DANTE)
            {
                this.sp_top_btn.Visibility = (visual == 1) ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                this.sp_top_btn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// is used to fresh the meant menu status visisble or not!
        /// </summary>
        /// <param name="pos"></param>
        public void FreshMenuItem(int pos)
        {
            // Enables the Config ID item on page 0 only.
            this.mItemConfigId.IsEnabled = (pos != 0) ? false : true;
        }


        /// <summary>
        /// is used to change the color of the top tab button;
        /// </summary>
        /// <param name="pos"></param>
        public void FreshTopBtnBg(int pos)
        {
            for (int i = 0; i < topBtns.Count; i++)
            {
                // The tab at index pos gets brush 6 and the others brush 5. A pos outside 0 to 2
                // leaves every tab unhighlighted.
                topBtns[i].Background = (pos == i) ? BrushUtil.GetBrush(6) : BrushUtil.GetBrush(5);
                topBtns[i].Foreground = BrushUtil.GetBrush(4);
            }
        }
        /// <summary>
        /// 改变页面的内容的事件
        /// </summary>
        /// <param name="pos"></param>
        public void ChangePage(int pos)
        {
            // PageManager.changePage supplies the content for the given position, and this only
            // places it in mainPageContext.
            mainPageContext.Content = pageManager.changePage(pos);
        }

#region==========Receive data and convert command function=========

        private void OnReceiveEvent(string ip, byte[] datas, EventArgs e)
        {
            // TCP bytes are ignored until a main device is selected, and also while
            // devManager.mainVerLock is set.
            if (devManager.curDevPos >= 0 && !devManager.mainVerLock)
            {
                for (int i = 0; i < datas.Length; i++) RecByte(ip, datas[i]);
            }
        }

        private void RecByte(string ip,byte ch)
        {

            // Uses the same 01 20 03 prefix and big-endian length rules as RecByte_Dante but has
            // no checksum step. Complete frames go to ConvertData.
            if (m_recCmd.Count() == 0 && ch != 0x01)
            {
                ///remove the rec data only the first byte is 0x01 to do the adding operation;
                m_recCmd.Clear();
            }
            else if (m_recCmd.Count() == 1 && ch != 0x20)
            {
                //remove the rec data  for the formate is 40 20 03 XX;
                m_recCmd.Clear();
            }
            else if (m_recCmd.Count() == 2 && ch != 0x03)
            {
                // remove the rec for the formate is 40 20 03 XX together;
                m_recCmd.Clear();
            }
            else
            {
                //add the rec data 
                //prepare to figure out the max datas
                m_recCmd.Add(ch);
                //constuct the full data  at least 11 Bytes; ZDevH ZDevL Header 32 03 Length Ack 
                //get the max data to rempty the list
                if (m_recCmd.Count() > 11)
                {
                    //get the fill length to fill data from the general data;
                    int pack_createChack = m_recCmd[3] * 0x100 + m_recCmd[4];
                    //detect the qulified rec Data
                    if (m_recCmd.Count() == pack_createChack)
                    {
                        // A frame whose length matches but whose last byte is not 0x40 is dropped
                        // without notice.
                        if (m_recCmd[pack_createChack - 1] == 0x40)
                        {
                            ConvertData(ip, m_recCmd);
                        }
                        m_recCmd.Clear();
                    }
                    else if (m_recCmd.Count() > pack_createChack)
                    {
                        //more than the general datas
                        m_recCmd.Clear();
                    }
                    //else there is less length than pack_createChack, but datas constuct the first formate,do nothing;
                }
            }
        }

        private void ConvertData(string ip, List<byte> datas)
        {
            // hDevId and total stay 0 unless a branch below sets them. So a 160 reply, which only
            // sets devId, reaches its switch case with hDevId 0.
            int devId = 0x00, hDevId = 0x00, total = 0x00;
            byte[] allData = datas.ToArray();
            // The reply code is big-endian bytes 9 and 10. For example, 0x00 and 0x60 give 96, the
            // current-scene case.
            int ackCode = allData[9] * 0x100 + allData[10];
            // Codes 161 and 163 are dropped before any state changes.
            if (ackCode == 161 || ackCode == 163) return;
            //refresh info
		    if(ackCode == 160)
            {
                // Code 160 is attributed to the A8 device id, not to the id carried in the frame.
                devId = DeviceManager.A8_ID;              
            }
            else if(ackCode != 3)
            {
                // devId is big-endian bytes 5 and 6, while hDevId is the plain sum of bytes 7 and
                // 8. For example, 0x01 and 0x02 give 3.
                devId = allData[5] * 0x100 + allData[6];
                //trans to int value whit 2 bytes
                hDevId = datas[7] + datas[8];
                Device dev = devManager.GetMainDev(devManager.curDevPos);
                // Any such reply resets the missed-reply counter that FreshDetectOnlineStatus
                // raises, which keeps the device online.
                dev.Ack = 0;
            }else
            {
                CommonUtil.printAryByte("接收到Refresh All Ino返回===", allData);
                // Refresh-all replies of 18 bytes or fewer are ignored. Longer ones take devId
                // from bytes 11 and 12, convert the data and tell the three pages to redraw.
                if (allData.Length > 18)
                {
                    devId = allData[11] * 0x100 + allData[12];
                    //trans to int value whit 2 bytes
                    hDevId = datas[13] + datas[14];
                    recConverter.convertRefreshDevData(this, ip, allData);
                    CommonUtil.sendMsgWithoutData("SystemPage", 500, 88, 0);
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 88, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 88, 0);
                }
            }

            // Busy reports are acted on only while Command.Is_Handle_Busy is true, which
            // RecallData clears.
            if (ackCode == 202 && Command.Is_Handle_Busy)
            {
                // Busy reports are also ignored during an import, a full recall or a
                // factory-default reset, so those operations keep their own overlay.
                if ((Command.Is_Import || Command.Is_Recall_All_Data) || Command.Is_Set_Factory_Default_Data)
                    return;
                devId = datas[5]*0x100+datas[6];
                hDevId = datas[7] + datas[8];
                // Byte 11 equal to 0x01 means busy. Any other value is treated as idle.
                bool isBusy = datas[11]==0x01;
                Device dev = devManager.GetMainDev(devManager.curDevPos);
                // A busy report changes state only when both ids match the selected main device.
                if (dev.AppId == devId && dev.HDevId==hDevId)
                {
                    dev.Is_Busy = isBusy;
                    if (isBusy)
                    {
                        connect.FreshAckLock(true);
                        chManager.loadMsg = "Device Busy";
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                        Task.Factory.StartNew(() =>
                        {
                            // The watchdog polls 1 × 60 × 20 = 1200 times every 100 ms, about 120
                            // s. It stops early once loadMsg is cleared by an idle report or
                            // ShowLoading(false), and otherwise releases the lock and hides the
                            // overlay itself.
                            for (int i = 0; i < 1 * 60 * 20; i++)
                            {
                                Thread.Sleep(100);
                                if (chManager.loadMsg == "")
                                    return;
                            }
                            connect.FreshAckLock(false);
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                        });
                    }
                    else
                    {
                        // An idle report clears loadMsg first, which also ends any watchdog still
                        // polling, and then releases the ack lock.
                        chManager.loadMsg = "";
                        connect.FreshAckLock(false);
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    }
                }
            }

           
            // Replies from matrix-series ids go to the first switch, and other ids go to the
            // sub-device switch. Matrix replies also flash the command LED.
            if (CommonUtil.IsBelongMatrixSeries(devId))
            {
                lockEvent.Set();
                switch (ackCode)
                {
                    case 82:
                        // Code 82 can carry a sub-command in bytes 11 and 12. 83 and 84 only tell
                        // DspPage to redraw, and any other value is treated as ack data that
                        // refreshes online status.
                        int subCMD = GetSubCMD(allData);
                        if (subCMD == 83 || subCMD == 84)
                        {
                            CommonUtil.printAryByte("接收到EQ Flat返回===" , allData);
                            CommonUtil.sendMsgWithoutData("DspPage", 500, 507, 0);
                        }
                        else
                        {
                            recConverter.convertAckData(allData);
                            recConverter.IdentyOnlineStatus();
                            CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 106, 0);
                            CommonUtil.sendMsgWithoutData("GainPage", 500, 82, 0);
                            if (devManager.curSubDevice != null)
                                CommonUtil.sendMsgWithoutData(CommonUtil.GetSubMsgPageAckStatus(devManager.curSubDevice), 500, 106, 0);
                        }    
                        break;
                    case 69:
                    case 70:
                        CommonUtil.printAryByte("接收到EQ返回===" , allData);
                        int eqChPos = recConverter.convertEQData(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 503, eqChPos);
                        break;
                    case 67:
                        CommonUtil.printAryByte("接收到IN_GATE返回===" , allData);
                        recConverter.convertGateData(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 67, 0);
                        break;
                    case 71:
                    case 72:
                        CommonUtil.printAryByte("接收到COMP返回===" , allData);
                        int compChPos = recConverter.convertCompData(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 504, compChPos);
                        break;
                    case 73:
                    case 74:
                        CommonUtil.printAryByte("接收到Delay返回===" , allData);
                        recConverter.convertDelayData(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 505, 0);
                        break;
                    case 86:
                        CommonUtil.printAryByte("接收到48v返回===" , allData);
                        recConverter.convert48VData(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 86, 0);
                        break;
                    case 81:
                        CommonUtil.printAryByte("接收到Sensitive返回===" , allData);
                        recConverter.convertSensitiveData(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 81, 0);
                        break;
                    case 122:
                    case 126:
                        CommonUtil.printAryByte("接收到Invert返回===" , allData);
                        recConverter.convertInvertData(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 506, 0);
                        break;
                    case 101:
                        CommonUtil.printAryByte("接收到Mute返回===" , allData);
                        recConverter.convertMuteData(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 101, 0);
                        break;
                    case 120:
                    case 124:
                        CommonUtil.printAryByte("接收到GAIN返回===" , allData);
                        recConverter.convertGainData(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 508, 0);
                        break;
                    case 75:
                        CommonUtil.printAryByte("接收到Ducker返回===" , allData);
                        recConverter.convertDuckerData(allData);
                        CommonUtil.sendMsgWithoutData("DuckerPage", 500, 75, 0);
                        break;
                    case 76:
                        CommonUtil.printAryByte("接收到Ducker Priority返回===" , allData);
                        int duckerChPos = recConverter.convertDuckerPriorityData(allData);
                        CommonUtil.sendMsgWithoutData("DuckerPage", 500, 76, duckerChPos);
                        break;
                    case 181:
                        CommonUtil.printAryByte("接收到Link返回===" , allData);
                        int linkChPos = recConverter.convertLinkData(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 181, linkChPos);
                        break;
                    case 134:
                        CommonUtil.printAryByte("接收到AutoMixer返回===" , allData);
                        recConverter.convertAutoMixerData(allData);
                        CommonUtil.sendMsgWithoutData("AutoMixerPage", 500, 134, 0);
                        break;

                    case 87:
                        CommonUtil.printAryByte("接收到AutoMixerOther返回===" , allData);
                        recConverter.convertAutoMixerOtherData(allData);
                        CommonUtil.sendMsgWithoutData("AutoMixerPage", 500, 87, 0);
                        break;

                    case 157:
                        CommonUtil.printAryByte("接收到System GPI返回===" , allData);
                        recConverter.convertGPIData(hDevId, allData);
                        CommonUtil.sendMsgWithoutData("SystemPage", 500, 157, 0);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 157, 0);
                        break;

                    case 160:
                        CommonUtil.printAryByte("接收到F_GPI_BROAD返回===" , allData);
                        recConverter.convertGpiBroadData(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 160, hDevId);
                        break;
                    case 109:
                        CommonUtil.printAryByte("接收到System Relay返回===" , allData);
                        recConverter.convertSysRelayData(allData);
                        CommonUtil.sendMsgWithoutData("SystemPage", 500, 109, 0);
                        break;
                    case 78:
                        CommonUtil.printAryByte("接收到Matrix返回===" , allData);
                        recConverter.convertMatrixData(allData);
                        CommonUtil.sendMsgWithoutData("MatrixPage", 500, 78, 0);
                        CommonUtil.sendMsgWithoutData("FbcPage", 500, 78, 0);
                        break;
                    case 188:
                        CommonUtil.printAryByte("接收到Matrix Clear返回===" , allData);
                        recConverter.convertClearMatrix(allData);
                        CommonUtil.sendMsgWithoutData("MatrixPage", 500, 188, 0);
                        break;
                    case 96:
                        CommonUtil.printAryByte("接收到Current scene返回===" , allData);
                        // The current-scene reply ends a recall: Is_Recall_All_Data is cleared,
                        // every page is told to redraw, and busy reports are accepted again.
                        Command.Is_Recall_All_Data = false;
                        recConverter.convertAllSavePreset(hDevId);
                        recConverter.convertCurrentSceneData(hDevId, allData);
                        SendMsg2AllPageForRecall();
                        Command.Is_Handle_Busy = true;
                        if (devManager.isSaveAll || devManager.isLoadALL)
                        {
                            CommonUtil.sendMsgWithoutData("AllSaveWindow", 500, 96, 0);
                        }
                        if (devManager.curDevPos >= 0)
                        {
                            recConverter.FreshDevice(devManager.GetMainDev(devManager.curDevPos));
                        }
                        // After a restore (resend flag 18), the flag is cleared and the ack lock
                        // and overlay are held for another 60 s before being released.
                        if (connect.getResendFlag(18))
                        {
                            connect.changeBool(18, false);
                            CommonUtil.InvokeDelayTask(() =>
                            {
                                connect.FreshAckLock(false);
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                            }, 60000);
                        }
                        break;
                    case 137:
                        CommonUtil.printAryByte("接收到Lock返回===" , allData);
                        recConverter.convertLockData(allData);
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 137, 0);
                        break;
                    case 97:
                        CommonUtil.printAryByte("接收到Device_Save_Preset_Name返回===" , allData);
                        recConverter.convertDevPresetNameData(this, devId, hDevId, allData);
                        CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 97, 0);
                        Command.Is_Handle_Busy = true;
                        break;
                    case 90:
                        // Byte 11 is a 1-based channel and byte 12 picks the bank. For example,
                        // byte 11 = 3 gives chPos 2 when byte 12 is 0, and 3 - 1 + 12 = 14
                        // otherwise.
                        int lastChPos = datas[12];
                        int chPos = (lastChPos == 0) ? datas[11] - 0x01 : datas[11] - 0x01 + 0x0c;
                        recConverter.convertChannelNameData(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 90, chPos);
                        CommonUtil.sendMsgWithoutData("MatrixPage", 500, 90, chPos);
                        CommonUtil.sendMsgWithoutData("RcPage", 500, 90, chPos);
                        CommonUtil.sendMsgWithoutData("DuckerPage", 500, 90, chPos);
                        break;
                    case 88:
                        CommonUtil.printAryByte("接收到Change_Device_Name返回===" , allData);
                        recConverter.convertDevNameData(allData);
                        CommonUtil.sendMsgWithoutData("SystemPage", 500, 88, 0);
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 88, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 88, 0);
                        break;
                    case 184:
                        // The count returned by the converter is sent to both pages as the message
                        // value.
                        total = recConverter.convertDcaSetting(allData);
                        CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, 184, total);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 184, total);
                        break;
                    case 110:
                        CommonUtil.printAryByte("接收到F_FBC_SET返回===" , allData);
                        recConverter.convertFbcSetData(allData);
                        CommonUtil.sendMsgWithoutData("FbcPage", 500, 110, 0);
                        break;
                    case 112:
                        CommonUtil.printAryByte("接收到F_FBC_DYN返回===" , allData);
                        recConverter.convertFbcDynData(allData);
                        CommonUtil.sendMsgWithoutData("FbcPage", 500, 112, 0);
                        break;
                    case 102:
                        CommonUtil.printAryByte("接收到F_Export_2_PC返回===" , allData);
                        recConverter.convertExport2PcData(allData);
                        CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 102, 0);
                        break;
                    case 105:
                        CommonUtil.printAryByte("接收到F_IMP_TO_DEV===" , allData);
                        break;
                    case 106:
                        CommonUtil.printAryByte("接收到F_IMP_TO_DEV_REC返回===" , allData);
                        recConverter.convertImport2DevData(allData);
                        CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 106, 0);
                        break;
                    case 156:
                        CommonUtil.printAryByte("接收到Config ID返回===" , allData);
                        recConverter.convertConfigIDData(this, ip, allData);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 156, 0);
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 156, 0);
                        break;
                    case 99:
                        recConverter.convertMeterData(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 99, 0);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 99, 0);
                        break;
                    case 111:
                        CommonUtil.printAryByte("接收到FBC STATUS返回===", allData);
                        recConverter.convertFbcStatsData(allData);
                        CommonUtil.sendMsgWithoutData("FbcPage", 500, 111, 0);
                        break;
                    case 168:
                        CommonUtil.printAryByte("接收到F_VOL_PRIORITY返回===" , allData);
                        recConverter.convertVolumePriority(allData);
                        CommonUtil.sendMsgWithoutData("DspPage", 500, 168, 0);
                        break;
                    case 185:
                        CommonUtil.printAryByte("接收到DCA_GAIN返回===" , allData);
                        total = recConverter.convertDcaGain(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 185, total);
                        CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, 185, total);
                        break;
                    case 186:
                        CommonUtil.printAryByte("接收到DCA_MUTE返回===" , allData);
                        total = recConverter.convertDcaMute(allData);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 186, total);
                        CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, 186, total);
                        break;
                    case 166:
                        CommonUtil.printAryByte("接收到F_DEF_SET_POWER返回===" , allData);
                        int eqTotal = recConverter.convertDefPowerPreset(allData);
                        CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 166, eqTotal);
                        break;
		           case 172:
                        // Both emergency flags are cleared before the data is converted, whichever
                        // one was set.
                        if (devManager.emgLoadFlag)
                        {
                            devManager.emgLoadFlag = false;
                        }
                        if (devManager.emgSaveFlag)
                        {
                            devManager.emgSaveFlag = false;
                        }
                        CommonUtil.printAryByte("接收到Emergency out返回===", allData);
                        recConverter.convertEmergencyOutData(devId,hDevId,ip,allData);
                        CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 172, devManager.emgFlag);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, 172, 0);
                        break;
                }
            }
            else
            {
                // Non-matrix devices report here. Code 82 only counts an ack for the IP and ids.
                switch (ackCode)
                {
                    case 82:
                        recConverter.convertRecAckCountData(ip, devId, hDevId);
                        break;
                    case 3:
                        // Sub-device info is used only when it comes from the same AppId as the
                        // currently selected sub-device. The name is converted only for RIO_200.
                        if (devManager.curSubDevice != null)
                        {
                            if (devManager.curSubDevice.AppId == devId)
                            {
                                CommonUtil.printAryByte("接收到Sub All info 返回===", allData);
                                if (devId == DeviceManager.RIO_200_ID)
                                {
                                    recConverter.convertSubDevNameData(this, devId, hDevId, allData);
                                }
                                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                                CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                            }
                        }
                        break;
                    case 96:
                        CommonUtil.printAryByte("接收到Sub F_CURRENT_SCEN 返回===" , allData);
                        // The handling of 96 depends on the device type. For RVC1000 and RVA_200,
                        // a save-all or load-all feeds AllSaveWindow, while a normal recall clears
                        // resend flag 14 and updates RcPage.
                        if (devId == DeviceManager.RVC1000_ID || devId == DeviceManager.RVA_200_ID)
                        {
                            if (devManager.isSaveAll || devManager.isLoadALL)
                            {
                                recConverter.convertAllSavePreset(hDevId);
                                recConverter.convertRcPageRecallData(this, devId, hDevId, allData);
                                CommonUtil.sendMsgWithoutData("AllSaveWindow", 500, 96, 0);
                            }
                            else
                            {
                                connect.changeBool(14, false);
                                recConverter.convertRcPageRecallData(this, devId, hDevId, allData);
                                CommonUtil.sendMsgWithoutData("RcPage", 500, 96, 0);
                            }
                            
                        }
                        else if (devId == DeviceManager.RVC100D_ID)
                        {
                            // RVC100D replies clear resend flags 1 and 10 before converting, and
                            // they update RctPage in every case.
                            connect.changeBool(1, false);
                            connect.changeBool(10, false);
                            recConverter.convertAllSavePreset(hDevId);
                            recConverter.convertRctPageRecallData(this, devId, hDevId, allData);

                            CommonUtil.sendMsgWithoutData("RctPage", 500, 96, hDevId);

                            if (devManager.isSaveAll || devManager.isLoadALL)
                            {
                                CommonUtil.sendMsgWithoutData("AllSaveWindow", 500, 96, 0);
                            }

                        }
                        else if (devId == DeviceManager.RIO_200_ID)
                        {
                            recConverter.convertRIOPageRecallData(this, devId, hDevId, allData);
                            CommonUtil.sendMsgWithoutData("IO822Page", 500, 96, hDevId);
                        }
                        

                        // After any sub-device 96 reply, including ones from unlisted types, the
                        // overlay closes and both device pages redraw.
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                        break;
                    case 150:
                        CommonUtil.printAryByte("接收到Sub F_RM800_BASIC 返回===" ,  allData);
                        recConverter.convertRMBasicData(this, devId, hDevId, allData);
                        CommonUtil.sendMsgWithoutData("M800RMPage", 500, 150, hDevId);
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 150, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 150, 0);
                        break;
                    case 151:
                        CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_1 返回===" , allData);
                        recConverter.convertRMZoneData(ackCode, this, devId, hDevId, allData);
                        CommonUtil.sendMsgWithoutData("M800RMPage", 500, 151, 0);
                        break;
                    case 152:
                        // Zone 152 is the last of the three RPM200 chunks, so it alone records the
                        // preset for save-all and notifies AllSaveWindow.
                        recConverter.convertAllSavePreset(hDevId);
                        recConverter.convertRMZoneData(ackCode, this, devId, hDevId, allData);
                        CommonUtil.sendMsgWithoutData("M800RMPage", 500, 152, 0);
                        if (devManager.isSaveAll || devManager.isLoadALL)
                        {
                            CommonUtil.sendMsgWithoutData("AllSaveWindow", 500, 96, 0);
                        }
                        CommonUtil.printAryByte("接收到Sub F_RM800_ZONE_2 返回===" ,  allData);                    
                        break;
                    case 178:
                        CommonUtil.printAryByte("接收到F_SUB_LOCK返回===" , allData);
                        if (devId == DeviceManager.RVA_200_ID || devId == DeviceManager.RVC1000_ID)
                        {
                            int dev_pos1 = recConverter.convertSubLock(allData, devId, hDevId);
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                            // Lock replies go to the page that matches the device type, with
                            // message 613. hDevId and the converted list position go in place of
                            // the usual values.
                            CommonUtil.sendMsgWithoutData("RcPage", 613, hDevId, dev_pos1);
                        }else if(devId == DeviceManager.RPM200_ID)
                        {
                            int dev_pos2 = recConverter.convertSubLock(allData, devId, hDevId);
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                            CommonUtil.sendMsgWithoutData("M800RMPage", 613, hDevId, dev_pos2);
                        }else if(devId == DeviceManager.RVC100D_ID)
                        {
                            int dev_pos3 = recConverter.convertSubLock(allData, devId, hDevId);
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                            CommonUtil.sendMsgWithoutData("RctPage", 613, hDevId, dev_pos3);
                        }
                        
                        break;
                    case 185:
                        // Sub-device DCA replies are used only from RVC100D. Mute replies update
                        // DcaGroupPage alone.
                        if (devId == DeviceManager.RVC100D_ID)
                        {
                            CommonUtil.printAryByte("接收到DCA_GAIN返回===" , allData);
                            total = recConverter.convertDcaGain(allData);
                            CommonUtil.sendMsgWithoutData("GainPage", 500, 185, total);
                            CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, 185, total);
                        }
                        
                        break;
                    case 186:
                        if (devId == DeviceManager.RVC100D_ID)
                        {
                            CommonUtil.printAryByte("接收到DCA_MUTE返回===", allData);
                            total = recConverter.convertDcaMute(allData);
                            CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, 186, total);
                        }
                        break;
                    case 192:
                        if(devId == DeviceManager.RPM200_ID)
                        {
                            recConverter.convertRpmNewPass(allData, hDevId);
                            CommonUtil.printAryByte("接收到F_RPM_NEW_PASS返回===" , allData);
                            CommonUtil.sendMsgWithoutData("M800RMPage", 500, 192, 0);
                        }
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Tells this window and eleven pages to redraw after a recall. The copy addressed to
        /// "MainWindow" reaches case 96 of WindowMsg_receiverWndProc, which refreshes the preset
        /// label.
        /// </summary>
        public void SendMsg2AllPageForRecall()
        {
            // AllSave refresh after recall
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("DspPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("MatrixPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("GainPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("DuckerPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("SystemPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("AutoMixerPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("FbcPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, 96, 0);
            CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 96, 0);
        }

        public int GetSubCMD(byte[] datas)
        {
            // Reads bytes 11 and 12 big-endian. For example, 0x00 and 0x53 give 83, which
            // ConvertData treats as an EQ-flat reply.
            return datas[11] * 0x100 + datas[12];
        }


        public void dtInvoke(DispatcherObject obj, Action fdo)
        {
            // BeginInvoke only queues fdo on obj's dispatcher and returns at once, without waiting
            // for it to run.
            obj.Dispatcher.BeginInvoke(fdo, null);
        }
#region==================UDP Scan===========
        private void OnUdpScanDevice(String ip, byte[] datas, EventArgs e)
        {
            // Scan replies with the same signature bytes as OnReceiveStaticEvent have their IP
            // type, subnet mask and gateway recorded. Every reply, matching or not, is then added
            // to the IP list.
            if (datas[5] == (byte)0x0d &&
              datas[23] == (byte)0x01 &&
              datas[24] == (byte)0x20 &&
              datas[25] == (byte)0x11)
            {
                Device device = new Device();
                device.IpType = datas[16];
                ConsoleUtil.Log("接收到扫描机器返回======" + ip + "===返回為===" + (device.IpType == 0x00 ? "Dynamic-IP" : "Static-IP"));

                // Mask bytes come from indexes 37 to 40 and gateway bytes from 41 to 44, so a
                // matching reply must be at least 45 bytes long.
                for (int i = 0, j = 37; i < 4; i++, j++)
                {
                    device.SubMasks[i] = datas[j];
                    ConsoleUtil.Log("subMask=====[i]=====" + i + "===========" + datas[j]);
                }

                for (int i = 0, j = 41; i < 4; i++, j++)
                {
                    device.Gates[i] = datas[j];
                    ConsoleUtil.Log("gate=====[i]=====" + i + "===========" + datas[j]);
                }
                device.Ip = ip;
                devManager.AddMapUdpNetInfo(ip, device);
            }
            ConsoleUtil.Log("接收到返回的IP地址為：===========" + ip);
            devManager.AddIpAddress(ip);
        }

        private void OnEndUdpScanDevice(EventArgs e)
        {
            // With no replies, the scan ends by hiding the overlay.
            if (devManager.ipLists.Count == 0)
            {
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
            }
            else
            {
                for (int i = 0; i < devManager.ipLists.Count; i++)
                {
                    // A byte buffer is created for each IP before any fast connection starts, so
                    // RecFastByte finds a buffer as soon as data arrives.
                    devManager.AddMapByte(devManager.ipLists[i]);
                }
                ConsoleUtil.Log("==========一共搜索到机器IP数量为=============" + devManager.ipLists.Count);
                //从获取到的IP列表TCP去获取ACK数据，将有响应的添加;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Connections start 200 ms apart on a pool thread. Each one reports back
                        // through onFastEndEvent and onFastReceiveConnect.
                        for (int i = 0; i < devManager.ipLists.Count; i++)
                        {
                            ConsoleUtil.Log("快速连接的IP為：===========" + devManager.ipLists[i]);
                            FastTcpUtil fastTcp = new FastTcpUtil(devManager.ipLists[i]);
                            fastTcp.onFastEndEvent += onFastEndEvent;
                            fastTcp.onFastReceiveEvent += onFastReceiveConnect;
                            fastTcp.init();
                            fastTcp.startTcpConn();
                            Thread.Sleep(200);
                        }
                    }
                    catch (Exception e)
                    {
                        e.StackTrace.ToString();
                    }

                });
            }
            // The static UDP socket is closed as soon as the connections are scheduled, without
            // waiting for them to finish.
            udpStatic.closeSocket();

        }


        private void onFastEndEvent(int count, EventArgs e)
        {
            ConsoleUtil.Log("onFastEndEvent =====count========" + count + "====ipsize==" + devManager.ipLists.Count);
            // Detail conversion runs only when the number of finished connections equals the
            // number of scanned IPs. The static counter is reset so the next scan starts from 0.
            if (count > 0 && count == devManager.ipLists.Count)
            {
                ConsoleUtil.Log("進入相等=====count========" + count);
                FastTcpUtil.count = 0;
                recConverter.ConvertDeviceDetailInfo();
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 190, 0);
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 587, 0);
                if(danteConn.conn) danteConn.closeSocket();
            }
        }

        private void onFastReceiveConnect(String ip, byte[] datas, EventArgs e)
        {
            for (int i = 0; i < datas.Length; i++) RecFastByte(ip, datas[i]);
        }


        private void RecFastByte(String ip, byte ch)
        {
            // Each IP has its own buffer from GetMapByte, so replies from parallel connections do
            // not mix. A null buffer means the IP is unknown and the byte is ignored.
            List<byte> mapData = devManager.GetMapByte(ip);
            if (mapData != null)
            {
                if (mapData.Count() == 0 && ch != 0x01)
                {
                    ///remove the rec data only the first byte is 0x01 to do the adding operation;
                    mapData.Clear();
                }
                else if (mapData.Count() == 1 && ch != 0x20)
                {
                    //remove the rec data  for the formate is 40 20 03 XX;
                    mapData.Clear();
                }
                else if (mapData.Count() == 2 && ch != 0x03)
                {
                    // remove the rec for the formate is 40 20 03 XX together;
                    mapData.Clear();
                }
                else
                {
                    //add the rec data 
                    //prepare to figure out the max datas
                    mapData.Add(ch);
                    //constuct the full data  at least 11 Bytes; ZDevH ZDevL Header 32 03 Length Ack 
                    //get the max data to rempty the list
                    if (mapData.Count() > 11)
                    {
                        //get the fill length to fill data from the general data;
                        int pack_createChack = mapData[3] * 0x100 + mapData[4];
                        //detect the qulified rec Data
                        if (mapData.Count() == pack_createChack)
                        {
                            // Same framing rules as RecByte. Complete frames ending in 0x40 go to
                            // ConvertFastData.
                            if (mapData[pack_createChack - 1] == 0x40)
                            {
                                ConvertFastData(ip, mapData);
                            }
                            mapData.Clear();
                        }
                        else if (mapData.Count() > pack_createChack)
                        {
                            //more than the general datas
                            mapData.Clear();
                        }
                    }
                }
            }
        }
#endregion

        private void Btn_Clear_All(object sender, RoutedEventArgs e)
        {
            
        }



        /// <summary>
        /// 快速TCP接收数据处理
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="datas"></param>
        private void ConvertFastData(string ip, List<byte> datas)
        {
            byte[] allData = datas.ToArray();
            int ackCode = allData[9] * 0x100 + allData[10];
            
            // Only replies with code 3 and more than 18 bytes create matrix devices. Everything
            // else from the fast connections is ignored.
            if (ackCode == 3)
            {
                if (datas.Count() > 18)
                {
                    CommonUtil.printAryByte("接收到ALL Dev Info的返回===" + ip + "=====", allData);
                    // The logged logo is the byte seven from the end. In a 30-byte frame, that is
                    // index 23.
                    int logo = datas[datas.Count()-7];
                    ConsoleUtil.Log("logo type========="+logo);
                    recConverter.convertMatrixDev(this, ip, allData);
                }
            }
           
        }

        public void SendCmdRefreshDevice(string content)
        {
            // Shows the overlay with the given text, then waits a fixed time for replies: 4 s in
            // standalone mode when the link is connected, 8 s in DANTE mode, and none otherwise.
            Task task = new Task(() =>
            {             
                chManager.loadMsg = content;
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                if (Conn.mode == Conn.STANDALONE)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.DETECT_ALL_INFO(devManager.logo));
                        Thread.Sleep(4000);
                    }
                }else if(Conn.mode == Conn.DANTE)
                {
                    danteConn.NotifySendMulThread(command.DANTE_ALL_INFO(devManager.logo),7);
                    Thread.Sleep(8000);
                }
            });
            task.Start();
            Task.WhenAll(task).ContinueWith(
                (t) =>
                {
                    // After the wait, the overlay closes and the 105/1 posts trigger conversion of
                    // the gathered data in this window and both device pages.
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 105, 1);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 105, 1);
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 105, 1);
                });
        }

#region========
        /// <summary>
        /// 刷新等待框
        /// </summary>
        /// <param name="flag"></param>
        public void ShowLoading(bool flag)
        {
            if (flag) {
                ConsoleUtil.Log("111111111111showloading...");
            }
            else
            {
                ConsoleUtil.Log("进入关闭showloading...");
            }
            // Disabling and dimming gd_main blocks input while the overlay runs. These are UI
            // objects, so background callers reach this method through Echo or the 100 message.
            gd_main.IsEnabled = !flag;
            gd_main.Opacity = flag ? 0.7 : 1;
            sp_loading.Visibility = flag ? Visibility.Visible : Visibility.Hidden;
            progress_ring.IsActive = flag;
            if (!flag)
            {
                // Closing the overlay also resets the operation flags and clears loadMsg. This
                // allows busy replies again and stops ConvertData's busy watchdog.
                Command.Is_Handle_Busy = true;
                Command.Is_Recall_All_Data = false;
                Command.Is_Set_Factory_Default_Data = false;
                chManager.loadMsg = "";
            }
        }

      

        private void Mode_Select_Click(object sender, RoutedEventArgs e)
        {
            // Shows the window registered as index 0 and hides this one. Visibility_Change_Event
            // re-applies the mode-dependent UI when this window is shown again.
            FirstWindow select = (FirstWindow)pageManager.GetWindow(0);
            select.Show();
            this.Hide();
        }
        #endregion


        public void initDirectory()
        {
            try
            {
                // Creates the two preset folders if they are missing. A failure is logged and does
                // not stop start-up.
                if (!Directory.Exists(presetAllPath))
                {
                    Directory.CreateDirectory(presetAllPath);
                }

                if (!Directory.Exists(presetDspPath))
                {
                    Directory.CreateDirectory(presetDspPath);
                }

            }
            catch (Exception)
            {
                ConsoleUtil.Log("MainWindow presetPath異常==" + presetDspPath);
            }
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {

        }

        public void ChangeLoadingContent(String content)
        {
            lb_load.Content = content;
        }

        public void SaveAllDialog(List<Device> devices)
        {
            // Clearing FileName each time stops the dialog from offering the previous name. The
            // list is written only when the user confirms.
            saveDlg.InitialDirectory = presetAllPath;
            saveDlg.Filter = devManager.devName + " SystemPreset File|*.MSPF";
            saveDlg.OverwritePrompt = true;
            saveDlg.FileName = "";
            if (saveDlg.ShowDialog() == true)
            {
                string strp = saveDlg.FileName;
                ConsoleUtil.Log("strp=========" + strp);
                CSFileIO.FileIOUtility.WriteToBinaryFile<List<Device>>(strp, devices, false);
            }
        }

        public void SaveDspDialog(Device device)
        {
            saveDspDlg.InitialDirectory = presetDspPath;
            saveDspDlg.Filter = devManager.devName + " DspPreset File|*.MSPF";
            saveDspDlg.OverwritePrompt = true;
            saveDspDlg.FileName = "";
            if (saveDspDlg.ShowDialog() == true)
            {
                string strp = saveDspDlg.FileName;
                ConsoleUtil.Log("chPos save========="+device.chPos);
                ConsoleUtil.Log("strp=========" + strp);
                CSFileIO.FileIOUtility.WriteToBinaryFile<Device>(strp, device, false);
                // After saving, the ten EQ bands of the current channel are logged in the order 8,
                // 9 and then 0 to 7.
                int[] iIndex = new int[] { 0x08, 0x09, 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };
                for (int i = 0; i < 0x0a;i++ )
                {
                    int index = iIndex[i];
                    FFT.EQParam eq = device.m_ChanelEdit[device.chPos].m_eqEdit[index];
                    ConsoleUtil.Log("save i========="+i+"======eq==freq==="+eq.FreqIndex +"----eq gain==="+eq.GainIndex+"===eq type==="+eq.TypeIndex);
                }
            }
        }

        public void ResetLoadAllDemo()
        {
            // Clears every device and deselects, then tells both device pages to reset with
            // message 583.
            ClearConnectData();
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 583, 0);
            CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 583, 0);
        }

        private void Load_From_Device_Click(object sender, RoutedEventArgs e)
        {
            SendRecallLoading();
        }
        /// <summary>
        /// 显示LoG窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            LOG_W = new Log_Win();
            LOG_W.Show();
        }

        private void mLoad_Dsp_Click(object sender, RoutedEventArgs e)
        {
            // Expects a file written by SaveDspDialog, which holds a whole serialized Device.
            openDlg.InitialDirectory = presetDspPath;
            openDlg.Filter = devManager.devName + " DspPreset File|*.MSPF";
            //mark for nullErrorPath not empty;
            openDlg.CheckFileExists = true;
            //mark to see if there is broken data;
            if (openDlg.ShowDialog() == true)
            {
                string strp = openDlg.FileName;
                if (File.Exists(strp))
                {
                    // The loaded file's chPos picks the source channel in the file, while the
                    // current device's chPos picks the target channel.
                    Device curDev = devManager.GetMainDev(devManager.curDevPos);
                    Device devBean = CSFileIO.FileIOUtility.ReadFromBinaryFile<Device>(strp);

                    // In demo mode the file is read but nothing is sent.
                    if (Conn.mode != Conn.DEMO)
                    {
                        chManager.loadMsg = STR_LOAD_DSP;
                        if (Conn.mode == Conn.STANDALONE)
                        {

                            ConsoleUtil.Log("-------------------devBean curPos===="+devBean.chPos);
                            int[] iIndex = new int[] { 0x08, 0x09, 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };
                            for (int i = 0; i < 0x0a; i++)
                            {
                                int index = iIndex[i];
                                FFT.EQParam eq = devBean.m_ChanelEdit[devBean.chPos].m_eqEdit[index];
                                ConsoleUtil.Log("load i=========" + i + "======eq==freq===" + eq.FreqIndex + "----eq gain===" + eq.GainIndex + "===eq type===" + eq.TypeIndex);
                            }

                            // Standalone sends the EQ preset once, only if connected, with no
                            // overlay or resend.
                            if (connect.conn)
                            {
                                connect.NotifySendThread(command.EQ_DSP_PRESET(curDev.chPos, devBean));
                            }

                        }
                        else
                        {
                            // DANTE mode shows the overlay and queues the preset, with a resend
                            // check of type 32 and 5000 ms.
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                            Task.Factory.StartNew(() =>
                            {
                                danteConn.NotifySendThread(command.EQ_DSP_PRESET(curDev.chPos, devBean));
                                danteConn.CheckResend(32, command.EQ_DSP_PRESET(curDev.chPos, devBean), 5000);
                            });
                        }

                    }     
                }
            }
        }

        
        private void mSave_Dsp_Click(object sender, RoutedEventArgs e)
        {
            // Saves the whole selected main device, so a later load can take the EQ data of any of
            // its channels.
            Device mDev = devManager.GetMainDev(devManager.curDevPos);
            ConsoleUtil.Log("-------------------muteAll===="+mDev.MuteAll+"===eq1 gain=="+mDev.m_ChanelEdit[0].m_eqEdit[0].GainIndex);
            SaveDspDialog(mDev);
        }
        /// <summary>
        /// 暂停表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sync_Stop_Meter_Click(object sender, RoutedEventArgs e)
        {
            // Acts only in DANTE mode. Tag 0 restarts the meter through 609/1 with a 3 s overlay.
            if(Conn.mode == Conn.DANTE)
            {
                Button btn = sender as Button;
                int flag = Convert.ToInt16(btn.Tag);
                // Any non-zero tag asks for confirmation and then sends 609/0, which turns the
                // meter off to speed up communication. The overlay closes after 3 s.
                if (flag == 0)
                {
                    chManager.loadMsg = "Sync Meter...";
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
                    CommonUtil.InvokeDelayTask(() => {
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);

                    }, 3000);
                }
                else
                {
                    if (MessageBox.Show(hint_accelerate, "Ready to accelerate", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        chManager.loadMsg = "Accelerating...";
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                        CommonUtil.InvokeDelayTask(() => {
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                        }, 3000);
                    }
                }
                
            }
        }

        public void ClearConnectData()
        {
            // Deselects by setting curDevPos to -1 and takes whatever GetMainDev returns for -1 as
            // the current device.
            devManager.ClearAll();
            devManager.curDevPos = -1;
            devManager.curDevice = devManager.GetMainDev(-1);
        }
    }
    
}
