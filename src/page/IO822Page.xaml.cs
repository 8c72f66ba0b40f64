/*
 * Shows the selected sub-device's name, connection light and lock state, and sends rename and
 * recall commands for it. The constructor builds the shared managers and the message receiver
 * before it wires any events. Window messages with code 500 then drive the refreshes. Commands go
 * out on background tasks, through Connect when Conn.mode is 0 or DanteConn when it is 1. In mode
 * 2 the page updates from local device data and notifies DeviceConfigPage and DeviceInfoPage.
 * Around each task the main window is sent (100, 1) to show a loading state and (100, 0) after the
 * task ends.
 */
using Lib.Common.CommBase;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommLibrary;
using LanleVio.window;
using static LanleVio.Util.CommonUtil;

namespace LanleVio.page
{
    /// <summary>
    /// Interaction logic for IO822Page.xaml
    /// </summary>
    public partial class IO822Page : Page
    {
        public IO822Page()
        {
            InitializeComponent();
            // init must run after InitializeComponent because initData writes btnDevice.Content.
            init();
        }

        /// <summary>
        /// Set once in initData from devManager.logo, and used as the reset name when Btn_To_Dev is
        /// clicked with a nonzero tag.
        /// </summary>
        public string rioName;//rio的名称

        public String MELDARIA_RIO = "M-822IO";
        public String BRIDEFEN_RIO = "DZ-BOX22";
        public String FOX_RIO = "MPX-410ES";
        public String TORDEDEX_RIO = "TMX-200RIO";
        public String OEM_RIO = "RIO-200";

        private DeviceManager devManager;
        private ChannelManager chManager;
        private Command command;
        private Connect connect;
        private DanteConn danteConn;
        private Device device;

        /// <summary>
        ///消息接收器 
        /// </summary>
        private MessageReceiver m_MsgRecver;

        /// <summary>
        /// A logo that matches none of the DeviceManager constants falls back to MELDARIA_RIO. For
        /// example, a logo equal to DeviceManager.FOX returns "MPX-410ES".
        /// </summary>
        public string GetRioName(int logo)
        {
            if (logo == DeviceManager.MELDARIA)
                return MELDARIA_RIO;
            else if (logo == DeviceManager.BRIDEFEN)
                return BRIDEFEN_RIO;
            else if (logo == DeviceManager.FOX)
                return FOX_RIO;
            else if (logo == DeviceManager.TORDEDEX)
                return TORDEDEX_RIO;
            else if (logo == DeviceManager.OEM)
                return OEM_RIO;
            else
                return MELDARIA_RIO;
        }
        public void init()
        {
            // initData goes first because it creates m_MsgRecver, which initEvent then subscribes
            // to.
            initData();
            initEvent();
        }
        public void initEvent()
        {
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(Visibility_Change_Event);//可视性判断
        }
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the page becomes visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                FreshConnLed(device.Online);
                if (Conn.mode == 2)
                {
                    Fresh_Data();
                }
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // device is re-read from curSubDevice on every message, so each case acts on the
            // sub-device selected now.
            device = devManager.curSubDevice;
            if (e.Message == 500)
            {
                COPYDATASTRUCT ss = new COPYDATASTRUCT();
                Type type = ss.GetType();
                // lParam is marshalled into a COPYDATASTRUCT, where preWph picks the action and
                // preWpl carries the id that case 3 uses.
                ss = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, type);
                switch (ss.preWph)
                {
                    case 3:
                        int devId = ss.preWpl;
                        SynDeviceName(devId);
                        break;
                    case 581:
                        FreshDeviceName();
                        // In mode 2 the pending TempDevName becomes DeviceName locally, and the
                        // two other pages are sent message 500 with (3, 0).
                        if (Conn.mode == 2)
                        {
                            device.DeviceName = device.TempDevName;
                            CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                            CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                        }
                        break;
                    case 102:
                        FreshCommRecall(); break;
                    case 106:
                        FreshConnLed(device.Online); break;
                    case 96:
                        Fresh_Data(); break;

                }
            }
        }

        public void Fresh_Data()
        {
            // FreshDeviceName first shows TempDevName, then the next line overwrites it, so the
            // button ends up showing DeviceName.
            device = devManager.curSubDevice;
            FreshDeviceName();
            btnDevice.Content = device.DeviceName;
            changeLockStatus(device.lockFlag);
        }
        public void FreshConnLed(int flag)
        {
            // Flag 0 selects brush 5 and any other value selects brush 2.
            tb_led.Background = flag == 0 ? BrushUtil.GetBrush(5) : BrushUtil.GetBrush(2);
        }
        /// <summary>
        /// 刷新界面：初始值刷新
        /// </summary>
        public void FreshCommRecall()
        {
            device = devManager.curSubDevice;
            command.FreshDevice(device);
            if (device != null)
            {
                // Mode 2 sends no command; it shows the name and takes the lock from the main
                // device at curDevPos rather than from the sub-device.
                if (Conn.mode == 2)
                {
                    btnDevice.Content = device.DeviceName;
                    changeLockStatus(devManager.GetMainDev(devManager.curDevPos).lockFlag);
                }
                else
                {
                    // The task sets the loading text, shows the loading state, sends CMD_RECALL
                    // for mode 0 or 1, then sleeps 3 s so the loading state lasts at least that
                    // long.
                    Task CMD_RECALL = new Task(() =>
                    {
                        chManager.loadMsg = "Loading...";
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                        if (Conn.mode == 0)
                        {
                            connect.NotifySendThread(command.CMD_RECALL());
                        }
                        else if (Conn.mode == 1)
                        {
                            danteConn.NotifySendMulThread(command.CMD_RECALL());
                        }
                        System.Threading.Thread.Sleep(3000);
                    });
                    CMD_RECALL.Start();
                    // The continuation runs once the task finishes and hides the loading state.
                    Task.WhenAll(CMD_RECALL).ContinueWith((t) =>
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    });
                }
            }
        }

        public void SynDeviceName(int devId)
        {
            // Looks the device up by RIO_200_ID and devId. If nothing is found, the field device
            // is left null and curSubDevice is not changed.
            device = devManager.GetDevFromAppID(DeviceManager.RIO_200_ID, devId);

            if (device == null) return;
            devManager.curSubDevice = device;
            btnDevice.Content = device.DeviceName;
            ConsoleUtil.Log("IO822 device name===========" + device.DeviceName + "======devTempName===" + device.TempDevName);
        }

        /// <summary>
        /// Shows the pending TempDevName, not the committed DeviceName.
        /// </summary>
        public void FreshDeviceName() { btnDevice.Content = device.TempDevName; }

        public void initData()
        {
            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            devManager = DeviceManager.getInstance();
            // Must exist before initEvent subscribes to its WndProc event.
            m_MsgRecver = new MessageReceiver("IO822Page", null);

            device = devManager.curSubDevice;
            if (device != null)
            {
                btnDevice.Content = device.DeviceName;
                command.FreshDevice(device);
            }
            // Worked out only here, so a later change to devManager.logo does not change rioName.
            rioName = GetRioName(devManager.logo);
        }

        private void Btn_Dev_Click(object sender, RoutedEventArgs e)
        {
            // Opens the dialog modally with argument 0 and reads no result; name changes reach
            // this page later as messages.
            SubNameWindow dialog = new SubNameWindow(0);
            dialog.ShowDialog();
        }

        public void changeLockStatus(int mainLock)
        {
            // A value of 1 dims the three buttons to 0.7 opacity and disables them; any other
            // value restores them.
            if (mainLock == 1)
            {
                btnDevice.Opacity = 0.7;
                DEFAULT_BTN.Opacity = 0.7;
                SAVE_BTN.Opacity = 0.7;

                btnDevice.IsEnabled = false;
                DEFAULT_BTN.IsEnabled = false;
                SAVE_BTN.IsEnabled = false;
            }
            else
            {
                btnDevice.Opacity = 1;
                DEFAULT_BTN.Opacity = 1;
                SAVE_BTN.Opacity = 1;

                btnDevice.IsEnabled = true;
                DEFAULT_BTN.IsEnabled = true;
                SAVE_BTN.IsEnabled = true;
            }
        }
        private void Btn_To_Dev(object sender, RoutedEventArgs e)
        {
            byte[] names;
            Button btn = sender as Button;
            // Tag 0 sends the name shown on btnDevice. Any other tag resets to rioName; for
            // example, with the FOX logo it sends "MPX-410ES" and stores it as TempDevName.
            int btnTag = Convert.ToInt16(btn.Tag);
            if (btnTag == 0)
            {
                    names = ConverStr2ByteArray((string)btnDevice.Content);
                }
            else {
                string devName = rioName;
                device.TempDevName = devName;

                    names = ConverStr2ByteArray(devName);
                // In mode 2 the reset name is applied locally at once and the other two pages are
                // told to refresh.
                if (Conn.mode == 2)
                    {
                        device.DeviceName = device.TempDevName;
                        FreshDeviceName();
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 3, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 3, 0);
                    }
                }
            // names is captured by the lambda, so it must be set on both branches above before the
            // task starts.
            Task CMD_CHANGE = new Task(() =>
            {
                chManager.loadMsg = "Changing...";
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                // Mode 0 sends the rename, waits 1 s, then requests DETECT_ALL_INFO for the logo,
                // for about 2 s in all. Mode 1 takes about 3 s. Mode 2 only waits 1 s.
                if (Conn.mode == 0)
                {
                    connect.NotifySendThread(command.CMD_CHANGE_DEV_NAME(names));
                    System.Threading.Thread.Sleep(1000);
                    connect.NotifySendThread(command.DETECT_ALL_INFO(devManager.logo));
                }
                else if (Conn.mode == 1)
                {
                    danteConn.NotifySendMulThread(command.CMD_CHANGE_DEV_NAME(names));
                    System.Threading.Thread.Sleep(2000);
                }
                System.Threading.Thread.Sleep(1000);
            });
            CMD_CHANGE.Start();
            // Hides the loading state after the rename task finishes.
            Task.WhenAll(CMD_CHANGE).ContinueWith((t) =>
            {
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
            });

        }
    }
}
