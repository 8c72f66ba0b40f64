/*
 * A WPF page that shows the scanned main systems in a list and, in a grid, the devices of the
 * selected system. It reads everything from the DeviceManager singleton: listMainDev fills the
 * list, and devMap keyed by a main device's Ip fills the grid. curDevPos and curDevice mark the
 * connected system. The page talks to MainWindow and sibling pages through window messages, all
 * with message number 500. Outgoing messages go through CommonUtil.sendMsgWithoutData, and
 * incoming ones arrive through a MessageReceiver registered as "DeviceInfoPage", whose code picks
 * a refresh or reset routine. Selecting a list entry asks the user to connect, then tells the
 * other pages to follow the new system.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LanleVio.Util;
using CommLibrary;
using System.Net.Sockets;
using System.Threading;
using LanleVio.bean;


namespace LanleVio.page
{
    /// <summary>
    /// DeviceInfoPage.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoPage : Page
    {
        ObservableCollection<Device> devDatas = new ObservableCollection<Device>();
        ChannelManager chManager;
        public int preDevPos = -1;
        DeviceManager devManager;
        ObservableCollection<Device> matrixDatas = new ObservableCollection<Device>();
        ScannerUtil scanner;
        /// <summary>
        /// One-shot guard set just before code changes listBox.SelectedIndex itself;
        /// Item_Select_Change consumes it so that change does not ask the user to connect again.
        /// </summary>
        public bool noFreshFlag = false;
        int lastPos = -1;
        Connect connect;
        DanteConn danteConn;
        Command command;
        PageManager pageManager;
        public const int SCAN = 0;
        public const int SUB_FIND = 1;

       public  const string SCAN_MAIN = "Scanning...";
        public  const string SCAN_SUB = "Refreshing...";
        /// <summary>
        /// Placeholder text shown in the system and device fields when nothing is selected.
        /// </summary>
        public const string EMP = "--------";
        /// <summary>
        /// Cleared five seconds after AutoUnLockDoubleClick is called, on a background thread.
        /// </summary>
        public bool clickLock = false;
        ObservableCollection<Device> tempListDevs ;
        /// <summary>
        /// Window message endpoint; it must exist before initEvent subscribes to it, which is why
        /// init calls initData first.
        /// </summary>
        MessageReceiver m_MsgRecver;
        ReceiveConverter recConverter;

        public DeviceInfoPage()
        {
            InitializeComponent();
            init();
        }

        public void initEvent()
        {
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Visibility_Change_Event);
        }
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Conn.mode can change while the page is hidden, so the button state is recomputed
            // every time the page becomes visible.
            if ((bool)e.NewValue == true)
            {
                FreshScanRefreshBtn(Conn.mode);
            }
        }


        #region
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only message 500 is handled; its lParam points to a COPYDATASTRUCT whose preWph
            // picks the action and whose preWpl carries an extra argument checked by some cases.
            if (e.Message == 500)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                mystr = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, mytype);
                int preNo = mystr.preWph;
                switch (preNo)
                {
                    case 88:
                    case 96:
                        FreshListboxItem();
                        FreshDataGridList();
                        break;
                    case 190:
                        // Re-syncs the list to the connected system without prompting, which is
                        // why noFreshFlag is set before SelectedIndex changes; the device fields
                        // show the main device itself.
                        if (mystr.preWpl == 1)
                        {
                            noFreshFlag = true;
                            listBox.SelectedIndex = (int)devManager.curDevPos;
                            freshTextDev(devManager.curDevice);
                            dataGrid.ItemsSource = devManager.devMap[devManager.curDevice.Ip];
                        }
                        break;
                    case 3:
                    case 150:
                    case 605:
                        FreshDataGridList();
                        break;

                    case 82:
                        if (mystr.preWpl == 93)
                        {
                            FreshDataGridList();
                        }
                        break;
                    case 105:
                        if (mystr.preWpl == 1)
                        {
                            FreshDataGridList();
                        }
                        break;
                    case 106:
                        FreshDataGridList();
                        break;
                    case 583:
                        ChaneModeData();
                        break;
                    case 156:
                        FreshListboxItem();
                        FreshDataGridList();
                        FreshConfigIDText();
                        break;
                    case 511:
                        FreshDataGridList();
                        break;
                    case 611:
                        // Drops the current selection but keeps the scanned devices.
                        ResetConnect();
                        break;

                }
            }

        }
        #endregion


        public void FreshConfigIDText()
        {

            // Clearing the grid selection and blanking the device fields go together, so no stale
            // device details stay on screen.
            dataGrid.SelectedIndex = -1;
            freshTextDev(null);
        }

        public void FreshScanRefreshBtn(int mode)
        {
            // Mode 2 disables both scanning and refreshing; every other mode enables them.
            if (mode == 2)
            {

                btnScan.IsEnabled = false;
                btnRefresh.IsEnabled = false;

            } else
            {
                btnScan.IsEnabled = true;
                btnRefresh.IsEnabled = true;
            }


        }

        public void FreshDataGridList()
        {
            try
            {
                // The loop checks whether the current system's grid list is already in ascending
                // LDevId order, so it is only reordered when needed.
                var list = devManager.devMap[devManager.curDevice.Ip];
                bool mark = false;
                for (int i = 0; i < list.Count - 1; i++)
                {
                    if (list[i].LDevId > list[i + 1].LDevId)
                    {
                        mark = true;
                        break;
                    }
                }

                if (mark)
                {
                    // Selection sort done in place: each pass removes the smallest LDevId left and
                    // appends it to tempList, then all items go back into the same collection, so
                    // the grid binding keeps working. With equal ids the first one found wins, so
                    // ties keep their order. Example: 3,1,2 is moved as 1,2,3 and re-added.
                    var tempList = new ObservableCollection<Device>();
                    for (int i = 0; i < list.Count; i++)
                    {

                        Device selecteDevice = list[0];
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (list[j].LDevId < selecteDevice.LDevId)
                            {
                                selecteDevice = list[j];
                            }
                        }
                        // i-- cancels the loop's i++, so i stays 0 while the list shrinks and the
                        // loop ends when the list is empty.
                        i--;
                        list.Remove(selecteDevice);
                        tempList.Add(selecteDevice);

                    }
                    for (int j = 0; j < tempList.Count; j++)
                    {
                        list.Add(tempList[j]);
                    }
           

                }
                // MainWindow is told the grid was reordered only when the sort finishes; any
                // exception in this block is swallowed, but the grid refresh below still runs.
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 105, 1);
            }
            catch (Exception)
            {
            }
            
            dataGrid.Items.Refresh();

        }

        public void FreshMainDevList()
        {
            ConsoleUtil.Log("maindev count========" + devManager.listMainDev.Count);
            // In effect this runs only when there is exactly one main device, binding both the
            // list and that device's grid.
            if(devManager.listMainDev.Count>0 && devManager.listMainDev.Count==1)
            {
                listBox.ItemsSource = devManager.listMainDev;
                dataGrid.ItemsSource = devManager.devMap[devManager.listMainDev[0].Ip];
            }    
        }

        public void FreshListboxItem()
        {
            try
            {
                // Same ordering pass as FreshDataGridList, applied to the main system list and
                // keyed by HDevId.
                var list = devManager.listMainDev;
                bool mark = false;
                for (int i = 0; i < list.Count - 1; i++)
                {
                    if (list[i].HDevId > list[i + 1].HDevId)
                    {
                        mark = true;
                        break;
                    }
                }

                if (mark)
                {
                    var tempList = new ObservableCollection<Device>();
                    for (int i = 0; i < list.Count; i++)
                    {

                        Device selecteDevice = list[0];
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (list[j].HDevId < selecteDevice.HDevId)
                            {
                                selecteDevice = list[j];
                            }
                        }
                        i--;
                        list.Remove(selecteDevice);
                        tempList.Add(selecteDevice);

                    }
                    for (int j = 0; j < tempList.Count; j++)
                    {
                        list.Add(tempList[j]);
                    }


                }
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 105, 1);
            }
            catch (Exception)
            {
            }

            listBox.Items.Refresh();
        }


        public void initData()
        {
            m_MsgRecver = new MessageReceiver("DeviceInfoPage", null);
            tempListDevs = new ObservableCollection<Device>();
            devManager = DeviceManager.getInstance();

            scanner = ScannerUtil.getInstance();
            connect = Connect.getInstance();
            danteConn = DanteConn.getInstance();
            command = Command.getInstance();
            chManager = ChannelManager.getInstance();

            pageManager = PageManager.getInstance();
            recConverter = ReceiveConverter.getInstance();


            listBox.ItemsSource = devManager.listMainDev;

            //TextBlock居中样式
            Style s = new Style(typeof(TextBlock));
            // The centering style is assigned only to DataGridTextColumn columns; other column
            // types keep their own layout.
            Setter setter = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            s.Setters.Add(setter);
            //赋值
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                DataGridTextColumn col = column as DataGridTextColumn;
                if (col != null)
                {
                    col.ElementStyle = s;
                }
            }
        }

        public void init()
        {
            initData();
            initEvent();
        }


        private void Menu_Right_KeyDown(object sender, RoutedEventArgs e)//右键点击delete触发的事件
        {

            MenuItem item = sender as MenuItem;
            int tag = Convert.ToInt16(item.Tag);
            int selectedIndex = dataGrid.SelectedIndex;
            // With no row selected nothing happens. Row 0 is handled as the whole system: its grid
            // list is emptied, the main device at curDevPos is removed from the list, and
            // curDevPos becomes -1. Any other row removes just that device.
            if (selectedIndex >= 0)
            {
                ObservableCollection<Device> temp = devManager.devMap[devManager.curDevice.Ip];
                if(selectedIndex==0)
                {
                    temp.Clear();
                    devManager.listMainDev.Remove(devManager.GetMainDev(devManager.curDevPos));
                    devManager.curDevPos = -1;
                } else
                {
                    temp.Remove(temp[selectedIndex]);
                }
                
                
                
            }
        }


        private void Item_Select_Change(object sender, SelectionChangedEventArgs e)//Listbox的Item选中事件
        {
            // A cleared selection gives pos -1, which showConnect ignores.
            int pos = listBox.SelectedIndex;
            if (noFreshFlag == true)
            {
                noFreshFlag = false;
            }
            else
            {
                   showConnect(pos);
                    
                ConsoleUtil.Log("device pos =======" + pos);
            }   
        }

        public void freshListbox(int pos)
        {
            listBox.SelectedIndex = pos;
        }

        private void MouseDouble_Click(object sender, MouseButtonEventArgs e)
        {

        }
        

        public void showConnect(int pos)
        {
           if(pos!=-1)
            {
                // 处理网络状态给用户反馈
                if (Conn.mode == 1)
                {
                    // In mode 1 a duplicate main device id blocks the connection. The selection is
                    // cleared, which fires this handler again with -1, and the user may open
                    // ConfigIDWindow to change the id. Modes 0 and 2 connect directly, and any
                    // other mode does nothing.
                    if(devManager.IdentyMainDevID() == true)
                    {
                        listBox.SelectedIndex = -1;
                        if (MessageBox.Show("Find at least two Matrix System " + devManager.devName + " in the same device id , please change first ", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ConfigIDWindow configIdWindow = new ConfigIDWindow();
                            configIdWindow.ShowDialog();
                        }

                    } else
                    {
                        PrepareToConnDevice(pos);
                    }
                    
                }
                else if (Conn.mode == 0)
                {
                    PrepareToConnDevice(pos);
                }
                else if (Conn.mode == 2)
                {
                    PrepareToConnDevice(pos);
                }
            }
        }

        public void PrepareToConnDevice(int pos)
        {
            // Choosing the system already connected does nothing and asks nothing.
            if (devManager.curDevPos == pos)
            {
                return;
            }
            if (MessageBox.Show("Do you want to connect to this system?", "System Connection", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {

                // Order matters: the current position and device are set first, so the grid
                // binding, the Dante device list, Command and ReceiveConverter all use the newly
                // chosen system before the other pages are told through message 190 with argument
                // 1.
                danteConn.FreshAckLock(false);


                devManager.curDevPos = pos;
                Device mainDev = devManager.listMainDev[pos];
                devManager.curDevice = mainDev;

                ConsoleUtil.Log("curDev........select======ip=================" + mainDev.Ip);


                freshTextMainSys(devManager.curDevice.DeviceName);

                // The grid is bound only when devMap has entries; otherwise it keeps its previous
                // source.
                if (devManager.devMap.Count > 0)
                {
                    dataGrid.ItemsSource = devManager.devMap[mainDev.Ip];
                    danteConn.ResetDevList(devManager.devMap[mainDev.Ip]);
                }
                command.FreshDevice(mainDev);
                recConverter.FreshDevice(mainDev);

                

                CommonUtil.sendMsgWithoutData("MainWindow", 500, 190, 1);
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 190, 1);
                CommonUtil.sendMsgWithoutData("GainPage", 500, 190, 1);
                CommonUtil.sendMsgWithoutData("MatrixPage", 500, 190, 1);
            }
            else
            {
                // On "No" the list goes back to the connected system's position, or -1, guarded by
                // noFreshFlag so the prompt does not reopen.
                noFreshFlag = true;
                listBox.SelectedIndex = (int)devManager.curDevPos;
            }
        }

        public void freshTextMainSys(string name)
        {
            tb_sys.Text = name;
        }
        public void freshTextDev(Device device)
        {
            tb_dev.Text = (device==null ? EMP : device.DeviceName);
            // A device with a null StrDevId shows an empty id rather than the placeholder. Brush 2
            // is used for an online device and when no device is shown; brush 1 is used otherwise.
            tb_dev_id.Text = (device != null ? device.StrDevId ?? "" : EMP);
            tb_dev_status.Text = (device == null ? EMP : device.Status);
            if(device != null)
            {
                tb_dev_status.Foreground = device.Online == 1 ? BrushUtil.GetBrush(2) : BrushUtil.GetBrush(1);
            } else
            {
                tb_dev_status.Foreground = BrushUtil.GetBrush(2);
            }
        }

        private void Btn_Scan_Click(object sender, RoutedEventArgs e)
        {
                try
                {
                    // In mode 0 an open TCP socket is closed, and in mode 1 the Dante ack lock is
                    // set, before rescanning.
                    if (Conn.mode == 0)
                    {
                        if (connect.conn == true)
                            connect.closeSocket();
                    }
                    else if (Conn.mode == 1)
                    {
                        danteConn.FreshAckLock(true);
                    }
                  
                    // Old data and the Dante reconnect state are cleared before the scan request,
                    // so results from the new scan are not mixed with stale devices; any exception
                    // is logged with its stack trace.
                    ClearConnectData();
                    ClearReconnect();
                    StartScan();
            }
            catch (Exception e2)
            {
                ConsoleUtil.Log(e2.StackTrace.ToString());
            }
        }

        public void ClearReconnect()
        {
            CommonUtil.sendMsgWithoutData("DanteRoutPage", 500, 610, 0);
        }


        public void StartScan()
        {
            // MainWindow performs the scan; the current mode is passed as the message argument.
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 580, Conn.mode);
        }

        

        private void Btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // The refresh is requested with argument 0; this page's own 105 handler only acts on
            // argument 1.
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 105, 0);
        }

        private void Enter_Device_Click(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// 给表格内容设置鼠标双击变量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            ConsoleUtil.Log("double click............");
            // Only a left double-click counts. It selects the row, sets pagePos to 2, sends the
            // row index to MainWindow and DeviceConfigPage, and sends message 596 with 1 for row 0
            // and 0 for any other row. Marking the event handled stops it from going on to other
            // handlers.
            if (e.ChangedButton == MouseButton.Left)
            {
                var dataGridRow = sender as DataGridRow;
                int pos = dataGridRow.GetIndex();
                pageManager.pagePos = 2;
                dataGrid.SelectedIndex = pos;

                CommonUtil.sendMsgWithoutData("MainWindow", 500, 107, pos);
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 107, pos);
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 596, pos != 0 ? 0 : 1);
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 612, 2);
                e.Handled = true;
            }
        }

        public void AutoUnLockDoubleClick()
        {

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The flag is cleared on a thread-pool thread, not on the UI thread.
                    Thread.Sleep(5000);
                    clickLock = false;
                }
                catch (Exception e2)
                {
                    e2.StackTrace.ToString();
                }
            });
        }



        public void ClearConnectData()
        {
            // Unlike ResetConnect, this also empties DeviceManager's device data, so a fresh scan
            // starts from nothing.
            devManager.ClearAll();
            devManager.curDevPos = -1;
            devManager.curDevice = devManager.GetMainDev(-1);
            dataGrid.ItemsSource = null;
            freshTextMainSys(EMP);
            freshTextDev(null);



        }

        public void ResetConnect()
        {
            devManager.curDevPos = -1;
            // curDevice is whatever GetMainDev returns for position -1.
            devManager.curDevice = devManager.GetMainDev(-1);
            dataGrid.ItemsSource = null;
            freshTextMainSys(EMP);
            freshTextDev(null);

        }

        private void DataGridRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // The row is selected on button press rather than on release. The grid list of the
            // current system is indexed by the row position, and that position is stored in
            // gridPos.
            var row = (DataGridRow)sender;
            int pos = row.GetIndex();
            dataGrid.SelectedIndex = pos;
            if (pos != -1)
            {
                Device device = devManager.devMap[devManager.curDevice.Ip][pos];
                this.freshTextDev(device);
                devManager.gridPos = pos;
            }
            ConsoleUtil.Log("--------mouseleftdown--pos========" + pos);
        }

        public void ChangeRowBg(int pos)
        {
            ConsoleUtil.Log("datagrid.count==========" + dataGrid.Items.Count);
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                // ContainerFromIndex returns null for rows that have not been generated, so only
                // realized rows get their selection updated.
                var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (row != null)
                {
                    row.IsSelected = pos == i ? true : false;
                }
            }
        }

        private void Item_Select_Event(object sender, SelectionChangedEventArgs e)
        {
        }


        public void ChaneModeData()
        {
            // Clears the display only; curDevPos and curDevice stay unchanged.
            dataGrid.ItemsSource = null;
            freshTextMainSys(EMP);
            freshTextDev(null);
        }

        public void DelayTcpConn(string ip)//延迟socket建立，防止目标设备的三个tcp还没建立导致socket连接失败。
        {
            Task ta = new Task(() => { Thread.Sleep(4000); });
            ta.Start();
            // connect.initTcp and startTcpConn run in the continuation on a thread-pool thread
            // once the 4-second wait task ends.
            Task.WhenAll(ta).ContinueWith(t =>
            {
                connect.initTcp(ip);
                connect.startTcpConn();
            });
        }

        public void freshDevice(string ip, byte[] datas)
        {
            // datas must hold at least 31 bytes: bytes 15 to 30 hold the name and bytes 11 to 14
            // hold the ids.
            byte[] nameDatas = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                nameDatas[i] = datas[15 + i];
            }
            String devName = CommonUtil.ConvertByte2String(nameDatas);

            Device dev = new Device();
            dev.DeviceName = devName;

            // Because % binds tighter than +, the %256 has no effect on a byte. AppId is the
            // big-endian pair, so 0x01,0x02 gives 258, while DeviceId uses a factor of 100, so 2,5
            // gives 205.
            dev.AppId = datas[11] * 256 + datas[12] % 256;
            dev.DeviceId = datas[13] * 100 + datas[14] % 256;
            dev.Ip = ip;

            // Each call appends a new entry, so calling it twice for the same ip adds two entries.
            devManager.listMainDev.Add(dev);

            ConsoleUtil.Log("DeviceName ==" + devName + "====appId==" + dev.AppId + "==deviceID==" + dev.DeviceId);
        }
    }
}
