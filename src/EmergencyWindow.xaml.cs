/*
 * Edits one GPI input's emergency output selection for the current device as a grid of 16 rows by
 * 12 buttons, with a row check box that reflects whether all 12 cells of its row are set. Every
 * click writes straight into the shared gpi.emgOutSel array and then repaints from it. Load and
 * Save send commands either over the multicast connection (mode 0) or the Dante connection (mode
 * 1) on background tasks. Progress and failures come back as window messages with code 500.
 * initWidget must run before ControlVisual and initCheckBox, since both index btnList, checkList
 * and devManager, which it fills.
 */
using CommLibrary;
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanleVio
{
    /// <summary>
    /// EmergencyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EmergencyWindow : MetroWindow
    {
        private int gpiPos;
        private List<Button> btnList;
        private List<CheckBox> checkList;
        private DeviceManager devManager;
        private MessageReceiver m_MsgRecver;
        private DanteConn danteConn;
        private Connect connect;
        private Command command;
        /// <summary>
        /// Public int fields used as constants: LOAD is compared with the low word of message 606,
        /// and EMP, SUC and FAIL select label colours.
        /// </summary>
        public int LOAD = 0;
        public int SAVE = 1;
        public int SINGLE_SAVE = 2;
        public int NONE = 3;
        public string STREMP = "--------";
        public string STRSUC = "SUCCESS";
        public string STRFAIL = "FAIL";
        public int EMP = 0;
        public int SUC = 1;
        public int FAIL = 2;
        /// <summary>
        /// One entry per row; ControlVisual sets an entry to 1 when a device with that row's id is
        /// present, and only rows marked 1 are changed by select or clear all.
        /// </summary>
        private int[] onlineFlag = new int[16];
        public EmergencyWindow()
        {
            InitializeComponent();
            initWidget();
            // Test devices are created before ControlVisual so that rows can match them; gpiPos
            // stays 0 here, and no title or device load is set up.
            devManager.initTestDevice(3);
            ControlVisual();
            initCheckBox();
            ConsoleUtil.Log("size==========="+checkList.Count+"----");
        }
        public EmergencyWindow(int pos)
        {
            // gpiPos is stored first because initDeviceData and the later handlers index
            // device.Gpi with it.
            gpiPos = pos;
            InitializeComponent();
            initLabelTitle(pos);
            initWidget();
            ControlVisual();
            initCheckBox();
            initDeviceData();
            ConsoleUtil.Log("size==========="+checkList.Count+"----");
        }
        public void ResetOnlineDatas()
        {
            
        }
        public void initLabelTitle(int pos)
        {
            // Only 0 maps to GPI-1; any other value shows GPI-2.
            lb_title.Content = pos == 0 ? "GPI-1 Emergency Function" : "GPI-2 Emergency Function";
        }
        public void initDeviceData()
        {
            SendEmgRecall(Conn.mode);
        }
        /// <summary>
        /// 发送MatrixA8的加载数据
        /// </summary>
        /// <param name="mode">0为mulcast，1为dante</param>
        public void SendEmgRecall(int mode)
        {
            lb_hint.Content = "Loading...";
            // Any mode other than 0 or 1 only changes the hint text.
            if(mode == 0)
            {
                Device device = GetCurrentDevice();
                if(device!=null)
                {
                    // The loading overlay is shown and hidden through messages to this window's
                    // own receiver, rather than by touching controls from the background task.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // The failure check below treats emgLoadFlag as still set after the 3
                            // s wait as a failed load, so the flag has to be raised before the
                            // command is sent.
                            devManager.emgLoadFlag = true;
                            CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 100, 1);
                            connect.NotifySendThread(command.CMD_EMG_RECALL(device, gpiPos));
                            Thread.Sleep(3000);
                            CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 100, 0);
                            // If the flag is still true, no reply cleared it in time, and the
                            // error box is marshalled back through CommonUtil.Echo.
                            if (devManager.emgLoadFlag)
                            {
                                CommonUtil.Echo(this, () =>
                                {
                                    MessageBox.Show("Loading data from the device failed. Please try again.");
                                });
                            }
                        }
                        catch (Exception e)
                        {
                            ConsoleUtil.Log(e.StackTrace.ToString());
                        }
                    });
                    
                }
            }
            else if(mode == 1)
            {
                Device device = GetCurrentDevice();
                if (device != null)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 100, 1);
                            // In Dante mode, MainWindow gets 609 with 0 first; this window sends
                            // 609 with 1 when it is hidden again.
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                            Thread.Sleep(1500);
                            danteConn.NotifySendThread(command.CMD_EMG_RECALL(device, gpiPos));
                            // Type 23 is the same code that a 592 message carries back when this
                            // recall fails, which shows the load error.
                            danteConn.CheckResend(23, command.CMD_EMG_RECALL(device, gpiPos), 2000);
                        }
                        catch (Exception e)
                        {
                            ConsoleUtil.Log(e.StackTrace.ToString());
                        }
                    });
                    
                }
            }
        }
        public void initCheckBox()
        {
            for (int i = 0; i < checkList.Count; i++)
            {
                // Builds a zero-padded id from the row: row 0 gives "0100", row 8 gives "0900",
                // row 9 gives "1000", row 15 gives "1600". ControlVisual uses the same format to
                // match devices.
                checkList[i].Content = devManager.devName + "(ID:" + (i < 9 ? "0":"") + ((i+1)*100) + ")";
            }
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        public void initWidget()
        {
            m_MsgRecver = new MessageReceiver("EmergencyWindow", null);
            devManager = DeviceManager.getInstance();
            danteConn = DanteConn.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            btnList = new List<Button>();
            // checkList order follows the visual tree under gd_main, so checkList[i] is row i only
            // if the check boxes appear there in row order. At least 16 are needed, because later
            // loops index rows 0 to 15.
            checkList = GetChildObjects<CheckBox>(gd_main);
            int pos = 0; 
            string btnIds = "";
            for (int i = 0; i < 16; i++)
            {
                for (int j =0;j<12;j++)
                {
                    // Names are 1-based row and column, so btn_3_5 gets Tag (3-1)*12+(5-1) = 28.
                    // The Tag is a row-major index into btnList, and a missing button makes btn
                    // null and throws on the next line.
                    btnIds = "btn_" + (i + 1) + "_" + (j + 1);
                    Button btn = FindName(btnIds) as Button;
                    btn.Tag = pos++;
                    btn.Click += Btn_Click_Event;
                    btnList.Add(btn);
                }
            }
            for (int i = 0; i < checkList.Count; i++)
            {
                // The Tag of a check box is its row index, which CheckBox_Event reads back.
                checkList[i].Tag = i;
                checkList[i].Click += CheckBox_Event;
            }
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(Visibility_Change_Event);
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
        }
        /// <summary>
        /// 处理窗体消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // The payload is a COPYDATASTRUCT whose high word (preWph) picks the action and whose
            // low word (preWpl) is its argument.
            if (e.Message == 500)
            {
                COPYDATASTRUCT cds = new COPYDATASTRUCT();
                cds = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, cds.GetType());
                switch (cds.preWph)
                {
                    case 100:
                        // 100 toggles the loading overlay: 1 shows it, 0 hides it.
                        ShowLoading(cds.preWpl);
                        break;
                    case 172:
                        FreshAllBtnBg();
                        FreshAllCheckBox();
                        break;
                    case 606:
                        // 606 repaints only when its argument equals LOAD (0), so for example a
                        // save notice leaves the grid as it is.
                        if (cds.preWpl == LOAD)
                        {
                            FreshAllBtnBg();
                            FreshAllCheckBox();
                        }
                        break;
                    case 592:
                        int cmdtype = cds.preWpl;
                        // 592 is a failure report; its argument is the command type given to
                        // CheckResend, 23 for recall and 22 for save.
                        ShowLoading(0);
                        if (cmdtype == 23)
                        {
                            MessageBox.Show("Loading data from the device failed. Please try again.");
                        }
                        else if(cmdtype == 22)
                        {
                            MessageBox.Show("Save the device data fail , please try again !");
                        }
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                        break;
                }
            }
        }
        public void ShowLoading(int flag)
        {
            // Any nonzero flag locks and dims the grid to 0.7 and shows the hint and ring; only 0
            // restores it.
            gd_main.IsEnabled = flag != 0 ? false : true;
            gd_main.Opacity = flag == 0 ? 1.0f : 0.7f;
            lb_hint.Visibility = flag == 0 ? Visibility.Hidden : Visibility.Visible;
            progress_ring.IsActive = flag == 0 ? false : true;
        }
        /// <summary>
        /// 窗体可见性的改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 变为可见
            if ((bool)e.NewValue == true)
                return;
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 1);
        }
        /// <summary>
        /// 用来同步设备的加载标志和保存标志
        /// </summary>
        /// <param name="type"></param>
        public void SyncDevParamDefault(int type)
        {
            // Clears EmgLoadFlag on every main device when type is LOAD; any other type clears
            // EmgSaveFlag instead.
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                Device device = devManager.GetMainDev(i);
                if (device != null)
                {
                    if (type == LOAD)
                        device.EmgLoadFlag = false;
                    else
                        device.EmgSaveFlag = false;
                }
            }
        }
        /// <summary>
        /// 获得当前设备
        /// </summary>
        /// <returns></returns>
        public Device GetCurrentDevice()
        {
            if (devManager.listMainDev.Count >= 0)
            {
                // Returns null when curDevPos is negative or GetMainDev gives null, and callers
                // skip their work in that case.
                if (devManager.curDevPos >= 0)
                {
                    Device device = devManager.GetMainDev(devManager.curDevPos);
                    if (device != null)
                    {
                        return device;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 初始化总的可视化控制
        /// </summary>
        public void ControlVisual()
        {
            for (int j = 0; j < 16; j++)
            {
                // Same id format as initCheckBox: j = 0 gives "0100", j = 9 gives "1000".
                string controllerId = (j < 9 ? "0" : "") + ((j + 1) * 100) + "";
                // With no devices nothing runs, so every row keeps its XAML enabled state and
                // onlineFlag stays 0.
                if (devManager.listMainDev.Count > 0)
                {
                    for (int i = 0; i < devManager.listMainDev.Count; i++)
                    {
                        Device device = devManager.listMainDev[i];
                        ConsoleUtil.Log("deviceid======" + device.StrDevId + "===compID==" + controllerId);
                        // On a match, the row is enabled and the search stops. A row is disabled
                        // only once the last device has been checked without a match.
                        if (device.StrDevId.Equals(controllerId))
                        {
                            onlineFlag[j] = 1;
                            FreshEnableBtn(j, true);
                            break;
                        }
                        if (i == devManager.listMainDev.Count - 1)
                            FreshEnableBtn(j, false);
                    }
                }
            }
        }
        public void FreshEnableBtn(int pos,bool isEnable)
        {
            checkList[pos].IsEnabled = isEnable;
            checkList[pos].Opacity = isEnable?1.0f:0.3f;
            // Row pos owns buttons pos*12 to pos*12+11, for example row 2 covers indices 24 to 35.
            int sPos = pos * 12;
            int ePos = sPos + 12;
            for (int i = sPos; i < ePos; i++)
            {
                btnList[i].IsEnabled = isEnable;
                btnList[i].Opacity = isEnable ? 1.0f : 0.3f;
            }
        }
        /// <summary>
        /// 用来改变字体颜色
        /// </summary>
        /// <param name="label"></param>
        /// <param name="type"></param>
        public void ChangeLabelColor(Label label, int type)
        {
            Brush brush;
            // EMP gives white, SUC gives lime, and any other value, FAIL included, gives red.
            if (type == EMP)
            {
                brush = BrushUtil.whiteBrush;
            }
            else if (type == SUC)
            {
                brush = BrushUtil.limeBrush;
            }
            else
            {
                brush = BrushUtil.redBrush;
            }
            label.Foreground = brush;
        }
        /// <summary>
        /// checkBox状态的变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Event(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            int pos = Convert.ToInt32(checkBox.Tag);
            Device device = devManager.GetMainDev(devManager.curDevPos);
            ConsoleUtil.Log("cb.check===="+checkBox.IsChecked);
            if (device != null)
            {
                Gpi gpi = device.Gpi[gpiPos];
                // Checking a box sets all 12 cells of its row to 1 and unchecking sets them to 0,
                // then the row is repainted from the array.
                FreshOneCheckBtnStatus(gpi, pos, checkBox.IsChecked == true ? 1 : 0);
                FreshOneAllBtnBg(gpi, pos);
            }
        }
        public int GetDevPos(int btnPos)
        {
            // Row index of a button, for example 28 / 12 = 2.
            return btnPos / 12;
        }
        /// <summary>
        /// 更新一行的BG
        /// </summary>
        /// <param name="rowPos">行数</param>
        public void FreshOneAllBtnBg(Gpi gpi, int rowPos)
        {
            int sPos = rowPos * 12;
            int ePos = sPos + 12;
            for (int i = sPos, j = 0; i < ePos; i++, j++)
            {
                // Brush 5 is used for a cell with value 0 and brush 6 for any other value, the
                // same choice FreshBtnBg makes.
                btnList[i].Background = BrushUtil.GetBrush(gpi.emgOutSel[rowPos, j] == 0 ? 5 : 6);
            }
        }
        public void FreshOneCheckBtnStatus(Gpi gpi, int rowPos, int flag)
        {
            for (int i = 0; i < 12; i++)
            {
                gpi.emgOutSel[rowPos, i] = flag;
            }
        }
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Click_Event(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            int pos = Convert.ToInt32(btn.Tag);
            // Splits the row-major Tag back into row and column, for example 28 gives row 2 and
            // column 4.
            int rowPos = pos / 12;
            int onePos = pos % 12;
            if (pos < 16 * 12)
            {
                Device device = devManager.GetMainDev(devManager.curDevPos);
                
                if (device != null)
                {
                    Gpi gpi = device.Gpi[gpiPos];
                    if (device != null)
                    {
                        ConsoleUtil.Log("rowPos=============" + rowPos + "===onePos===" + onePos);
                        // Toggles the cell between 0 and 1; any nonzero value counts as set and
                        // becomes 0.
                        int flag = gpi.emgOutSel[rowPos, onePos] == 0 ? 1 : 0;
                        gpi.emgOutSel[rowPos, onePos] = flag;
                        FreshBtnBg(pos, flag == 0 ? 0 : 1);
                        // After one cell changes, the row check box is worked out again, so it is
                        // checked only when all 12 cells are set.
                        FreshOneCheckBox(gpi, gpiPos, rowPos);
                    }
                }
            }
        }
        private void Btn_Save_Event(object sender, RoutedEventArgs e)
        {
            SendAllEmgOutSetting(Conn.mode);
        }
        private void Btn_Load_Event(object sender, RoutedEventArgs e)
        {
            SendEmgRecall(Conn.mode);
        }
        private void Btn_Select_Clear_All_Event(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag 0 means select all (flag 1); any other Tag clears all.
            int type = Convert.ToInt16(btn.Tag);
            int flag = type == 0 ? 1 : 0;
            FreshAllDevBtnStatus(flag);
            FreshAllCheckBox();
            FreshAllBtnBg();
        }
        public void RestoreMeterSend()
        {
            if (devManager.listMainDev.Count > 0)
            {
                if (devManager.curDevPos >= 0)
                {
                    // Only acts in Dante mode: it marks the current device's MeterFlag as 1 and
                    // sends the stop-meter command.
                    if (Conn.mode == 1)
                    {
                        Device device = devManager.listMainDev[devManager.curDevPos];
                        device.MeterFlag = 1;
                        danteConn.NotifySendMulThread(command.CMD_STOP_METER(1));
                    }
                }
            }
        }
        /// <summary>
        /// 发送gpi的多播数据
        /// </summary>
        /// <param name="mode">0为mulcast，1为dante</param>
        public void SendAllEmgOutSetting(int mode)
        {
            lb_hint.Content = "Saving...";
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Like SendEmgRecall, mode 0 waits a fixed 3 s and reports failure if
                    // emgSaveFlag is still set, while mode 1 relies on CheckResend with type 22
                    // and a 592 message.
                    if (mode == 0)
                    {
                        CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 100, 1);
                        Device device = devManager.GetMainDev(devManager.curDevPos);
                        if (device != null)
                        {
                            devManager.emgSaveFlag = true;
                            Gpi gpi = device.Gpi[gpiPos];
                            connect.NotifySendThread(command.CMD_EMG_OUT(gpiPos, gpi));
                            Thread.Sleep(3000);
                            CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 100, 0);
                            if (devManager.emgSaveFlag)
                            {
                                CommonUtil.Echo(this, () =>
                                {
                                    MessageBox.Show("Save the device data fail , please try again !");
                                });
                            }
                        }
                    }
                    else if (mode == 1)
                    {
                        CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 100, 1);
                        Device device = devManager.GetMainDev(devManager.curDevPos);
                        if (device != null)
                        {
                            // The Dante send runs in a nested task, so exceptions thrown inside it
                            // are not caught by the handler below.
                            Task.Factory.StartNew(() =>
                            {
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                                Thread.Sleep(1500);
                                Gpi gpi = device.Gpi[gpiPos];
                                danteConn.NotifySendThread(command.CMD_EMG_OUT(gpiPos, gpi));
                                danteConn.CheckResend(22, command.CMD_EMG_OUT(gpiPos, gpi), 2000);
                            });
                            
                        }
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                    // Hides the overlay so the grid is not left locked after an exception.
                    CommonUtil.sendMsgWithoutData("EmergencyWindow", 500, 100, 0);
                }
            });
        }
        /// <summary>
        /// 更新所有btn的状态
        /// </summary>
        public void FreshAllDevBtnStatus(int flag)
        {
            Device device = devManager.GetMainDev(devManager.curDevPos);
            if (device != null)
            {
                Gpi gpi = device.Gpi[gpiPos];
                if (device != null)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        // Rows without a matching device keep their current values.
                        if (onlineFlag[i] == 1)
                        {
                            for (int j = 0; j < 12; j++)
                            {
                                gpi.emgOutSel[i, j] = flag;
                            }
                        }
                    }
                }
            }
        }
        public void FreshAllBtnBg()
        {
            Device device = devManager.GetMainDev(devManager.curDevPos);
            if (device != null)
            {
                Gpi gpi = device.Gpi[gpiPos];
                for (int i = 0; i < 16; i++)
                {
                    // Repaints all 16 rows from the current GPI's array; does nothing when there
                    // is no current device.
                    FreshOneAllBtnBg(gpi, i);
                }
            }
        }
        public void FreshAllCheckBox()
        {
            Device device = devManager.GetMainDev(devManager.curDevPos);
            if (device != null)
            {
                Gpi gpi = device.Gpi[gpiPos];
                for (int i = 0; i < 16; i++)
                {
                    FreshOneCheckBox(gpi, gpiPos, i);
                }
            }
        }
        public void FreshOneCheckBox(Gpi gpi, int gpiPos, int rowPos)
        {
            for (int j = 0; j < 12; j++)
            {
                // The first zero cell unchecks the box and stops the scan; the box is checked only
                // when column 11 is reached with every cell nonzero.
                if (gpi.emgOutSel[rowPos, j] == 0)
                {
                    checkList[rowPos].IsChecked = false;
                    break;
                }
                else
                {
                    if (j == 11)
                    {
                        checkList[rowPos].IsChecked = true;
                    }
                }
            }
        }
        /// <summary>
        /// 用来刷新Btn的背景色
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="flag"></param>
        public void FreshBtnBg(int pos, int flag)
        {
            if (btnList != null)
            {
                // Out-of-range positions are ignored rather than throwing.
                if (pos < btnList.Count)
                    btnList[pos].Background = (flag == 0 ? BrushUtil.GetBrush(5) : BrushUtil.GetBrush(6));
            }
        }
        /// <summary>
        /// 通过父对象找到所有的子对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public List<T> GetChildObjects<T>(DependencyObject obj)
            where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();
            // Walks depth first and adds each matching child before its descendants, so the list
            // follows the visual tree's own order.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetChildObjects<T>(child));
            }
            return childList;
        }
        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Closed(object sender, EventArgs e)
        {
        }
    }
}
