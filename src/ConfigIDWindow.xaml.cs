/*
 * A WPF window that lists device IDs in a grid, lets the user renumber them and sends the new IDs
 * to the devices. The constructor takes the shared manager and connection singletons, registers a
 * named message receiver, and fills the grid according to Conn.mode: mode 1 shows every main
 * device, any other mode shows only the current one. Saving runs on a background task. That task
 * posts window messages back to this window to show or hide the progress ring, and to MainWindow.
 * It sends the config-ID commands through Connect or DanteConn and then rebuilds the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using CommLibrary;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LanleVio.bean;
using LanleVio.Util;
using MahApps.Metro.Controls;

namespace LanleVio
{
    /// <summary>
    /// Interaction logic for ConfigIDWindow.xaml
    /// </summary>
    /// 
    public partial class ConfigIDWindow : MetroWindow
    {
        private ChannelManager chManager = null;
        private DeviceManager devManager = null;
        private DanteConn danteConn = null;
        private Command command = null;
        private Connect connect = null;
        /// <summary>
        /// Registered under the name "ConfigIDWindow", which is the target SendCmdToDevice posts
        /// to, so its progress messages arrive back in WindowMsg_receiverWndProc.
        /// </summary>
        private MessageReceiver m_MsgRecver;
        /// <summary>
        /// Holds at most the one current device; it is the grid source when not in mode 1.
        /// </summary>
        private List<Device> listDevice;
        public ConfigIDWindow()
        {
            InitializeComponent();
            // init runs initData first because initEvent and initDefault dereference the fields it
            // assigns.
            init();
        }

        public void init()
        {
            initData();
            initEvent();
            initDefault();
        }

        public void initDefault()
        {
            // With no main devices the grid source is left unchanged.
            if (devManager.listMainDev.Count > 0)
            {
                if (LanleVio.bean.Conn.mode == 1)
                {
                    ObservableCollection<Device> tempList = devManager.listMainDev;
                    this.dataGrid.ItemsSource = tempList;
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        Device device = tempList[i];
                        // The ID shown is HDevId written in hex and reread as decimal digits, e.g.
                        // HDevId 0x12 (18) gives "12" and then 12. If the hex form has a letter
                        // a–f, Convert.ToInt32 throws a FormatException.
                        device.ConfigId = Convert.ToInt32(Convert.ToString(device.HDevId, 16));
                    }
                } else
                {
                    Device device = devManager.listMainDev[devManager.curDevPos];
                    device.ConfigId = Convert.ToInt32(Convert.ToString(device.HDevId, 16));
                    // Cleared first so the single-entry list always holds just the currently
                    // selected device.
                    listDevice.Clear();
                    listDevice.Add(device);

                    this.dataGrid.ItemsSource = listDevice;
                }               
            }
        }

        public void initData()
        {
            this.devManager = DeviceManager.getInstance();
            this.danteConn = DanteConn.getInstance();
            this.chManager = ChannelManager.getInstance();
            this.command = Command.getInstance();
            this.connect = Connect.getInstance();
            listDevice = new List<Device>();
            m_MsgRecver = new MessageReceiver("ConfigIDWindow", null);
        }
        public void initEvent()
        {
            m_MsgRecver.WndProc += this.WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {

            } else
            {
                // Hiding the window posts code 609 with value 1 to MainWindow. SendCmdToDevice
                // posts the same message after saving, and posts value 0 before sending in mode 1.
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
            }
        }

       #region  关闭仪表
        /// <summary>
        /// Sets the current device's MeterFlag and sends CMD_STOP_METER(flag). In mode 0 this
        /// happens only while connect.conn is true. In mode 1 it goes through the multi-send thread
        /// without that check. A negative curDevPos sends nothing.
        /// </summary>
        public void ControlMeterSend(int flag)
        {
            Device device = null;
            int curPos = devManager.curDevPos;
            if (curPos >= 0)
            {
                device = devManager.listMainDev[curPos];
            }
            if (device != null)
            {
                if(Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        device.MeterFlag = flag;
                        connect.NotifySendThread(command.CMD_STOP_METER(flag));
                    }
                } else if(Conn.mode ==1)
                {
                    device.MeterFlag = flag;
                    danteConn.NotifySendMulThread(command.CMD_STOP_METER(flag));
                }                              
            }
        }
      
        public void CloseAllMeter()
        {
            // Runs off the UI thread with flag 0. Any exception is only logged, so a failed stop
            // is not shown to the caller.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            int curPos = devManager.curDevPos;
                            if (curPos >= 0)
                            {

                                Device device = devManager.listMainDev[curPos];
                                device.MeterFlag = 0;
                                connect.NotifySendThread(command.CMD_STOP_METER(0));
                            }
                        }
                    } else if (Conn.mode == 1)
                    {
                        Device device = devManager.listMainDev[devManager.curDevPos];
                        device.MeterFlag = 0;
                        danteConn.NotifySendMulThread(command.CMD_STOP_METER(0));
                    }
                }
                catch (Exception ex)
                {
                    ConsoleUtil.Log(ex.StackTrace.ToString());
                }
            });
        }
        #endregion

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == 500)
            {
                COPYDATASTRUCT cs = new COPYDATASTRUCT();
                cs = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, cs.GetType());
                // preWph selects the action; for case 100 a nonzero preWpl shows the progress
                // state and zero hides it.
                switch (cs.preWph)
                {
                    //更改仪表的ID
                    case 100:
                        ShowProgress(cs.preWpl == 0 ? false : true);
                        break;
                    default:
                        break;
                }
            }
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
        }

        private void Btn_Click_Event(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Button Tag picks the action: 0 renumbers, 1 saves, any other value closes the
            // window.
            int flag = Convert.ToInt16(btn.Tag);
            switch (flag)
            {
                case 0:

                    RefreshAutoConfigID();
                    break;
                case 1:
                    SendCmdToDevice("Saving");
                    break;
                default:
                    this.Close();
                    break;

            }
        }

        public void RefreshAutoConfigID()
        {
            // Renumbers in list order starting at 1, e.g. three devices become 1, 2, 3. The
            // numbers are only shown in the grid until they are saved.
            int ConfigId = 1;
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                devManager.listMainDev[i].ConfigId = ConfigId++;
                dataGrid.Items.Refresh();
            }
        }

        public void SendCmdToDevice(string content)
        {
            Task rebootTask = new Task(() =>
            {
                // Posts 100/1 to this window so the buttons are disabled before any command is
                // sent.
                CommonUtil.sendMsgWithoutData("ConfigIDWindow", 500, 100, 1);
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        int curDevPos = devManager.curDevPos;
                        // The ack lock is held across the send and a fixed 2-second wait, then
                        // released.
                        connect.FreshAckLock(true);
                        connect.NotifySendThread(command.CMD_CONFIG_ID(devManager.listMainDev[curDevPos]));
                        Thread.Sleep(2000);
                        connect.FreshAckLock(false);
                    }
                } else if (Conn.mode == 1)
                {
                    // Mode 1 sends to every main device, not only the current one, using copies
                    // taken at this point.
                    ObservableCollection<Device> tempDevList = GetSendList();
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                    danteConn.FreshAckLock(true);                                       
                    for (int i = 0; i < tempDevList.Count; i++)
                    {                        
                        Device device = tempDevList[i];
                        danteConn.NotifySendMulThread(command.CMD_CONFIG_ID(device), 5);
                        ConsoleUtil.Log("发送的修改ID========" + device.ConfigId);
                        // Waits 2.5 s per device, so five devices take about 12.5 s before the
                        // lock is released.
                        Thread.Sleep(2500);                        
                    }
                    
                    danteConn.FreshAckLock(false);                   
                }               
            });
            rebootTask.Start();
            // ContinueWith with no options runs whether the task completed or faulted, so the
            // progress ring is always turned off and MainWindow is always re-enabled.
            Task.WhenAll(rebootTask).ContinueWith(t =>
            {
                CommonUtil.sendMsgWithoutData("ConfigIDWindow", 500, 100, 0);
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
                CommonUtil.Echo(this, () =>
                {
                    // initDefault resets each ConfigId from HDevId, so the grid then shows the IDs
                    // the devices actually report rather than the edited values.
                    initDefault();
                });
                if (Conn.mode == 1)
                {
                    // In mode 1 the device-info and routing pages are also notified to refresh.
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 611, 0);
                    CommonUtil.sendMsgWithoutData("DanteRoutPage", 500, 610, 0);
                }
            });
        }

        /// <summary>
        /// Builds new Device objects carrying only Ip, ConfigId and the MAC bytes. Later edits in
        /// the grid therefore do not change what the send loop sends.
        /// </summary>
        public ObservableCollection<Device> GetSendList()
        {
            ObservableCollection<Device> tempList = new ObservableCollection<Device>();
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                Device device = new Device();
                Device dev = devManager.listMainDev[i];

                device.Ip = dev.Ip;
                device.ConfigId = dev.ConfigId;

                // Copies byte by byte into the new device's MacAddr array, which must be at least
                // as long as the source.
                for (int j = 0; j < dev.MacAddr.Length; j++)
                {
                    device.MacAddr[j] = dev.MacAddr[j];
                }
                tempList.Add(device);
                ConsoleUtil.Log("copy device id =====" + device.ConfigId);
            }
            return tempList;
        }


        public void ShowProgress(bool flag)
        {
            // true disables and dims the buttons, starts the ring and shows the in-progress hint.
            // false reverses all three and shows the retry hint.
            sp_btns.IsEnabled = !flag ? true : false;
            sp_btns.Opacity = !flag ? 1 : 0.5;
            progress_ring.IsActive = flag;
            tb_hint.Text = flag ? "Now Changing the device ID..." : "Finish... If the deivce id not change ,try to save again !";

        }
    }
}
