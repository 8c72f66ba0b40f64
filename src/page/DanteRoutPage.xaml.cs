/*
 * Drives a page where one receiving device, picked in the left list box, has each of its eight
 * input channels fed from an output channel of another listed device, from a third-party source,
 * or from nothing. The receiver keeps its routing state in danteRoutDic, which holds one 8×8
 * matrix per other device, and in the RoutTBDevSel, RoutTBOutSel and RoutStatus arrays, which
 * mirror each channel's two combo boxes. Combo changes write into the matrices, FreshAllSelectData
 * reads them back into the combos, and the send methods turn them into commands that DanteConn
 * sends on background tasks. Window messages from MessageReceiver and the page becoming visible
 * trigger recalls and refreshes.
 */
using Lib;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.conf;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CSFileIO;
using CommLibrary;
using Microsoft.Win32;
using System.Timers;

namespace LanleVio.page
{
    /// <summary>
    /// DanteRoutPage.xaml 的互動邏輯
    /// </summary>
    public partial class DanteRoutPage : Page
    {
        /// <summary>
        /// Tbcombox_SelectionChanging uses DEV and OUT to sort combo boxes: a Tag below 8 marks a
        /// device combo, and any other Tag marks an output combo.
        /// </summary>
        public const int DEV = 0;
        public const int OUT = 1;
        /// <summary>
        /// DEF and THIRD are the first and last entries of devNameIdLists. Index 0 means no source
        /// and index Count - 1 means a third-party source, and many checks below depend on these
        /// two positions.
        /// </summary>
        public const string DEF = "None";
        public const string THIRD = "Third party device";
        public const string TOTAL_PRE = "Total Device : ";
        public const string REC_PRE = "Receiver : ";

        public String Dante_Filter = "Dante File(*.DANT)|*.DANT";
        public String Def_Dante_Name = "Dante";
        /// <summary>
        /// initDirectory creates this folder next to the executable, and the save and open dialogs
        /// start in it.
        /// </summary>
        public String Dante_Path = AppDomain.CurrentDomain.BaseDirectory + @"Dante";
        public String STR_EMP = "----------";
        /// <summary>
        /// This prefix is joined to a device's numeric id to form the Dante device name sent in
        /// routing commands. FreshPreDevName replaces it with devManager.danteName plus a hyphen
        /// whenever the page's visibility changes.
        /// </summary>
        public String PRE_DEV_NAME = "M-8080D-";
     
        public String[] STR_DANTE_IN_SEND = new String[] { "NET-IN01", "NET-IN02", "NET-IN03", "NET-IN04", "NET-IN05", "NET-IN06", "NET-IN07", ("NET-IN08") };

        /// <summary>
        /// Index of the selected receiver in devManager.listMainDev, which GetRoutDatas uses to
        /// look that device up.
        /// </summary>
        private int inDevPos;
        /// <summary>
        /// Index into devManager.routDevList. It is one less than the device combo's selection,
        /// because combo entry 0 is DEF.
        /// </summary>
        private int outDevPos;
        /// <summary>
        /// Input channel (0 to 7) of the combo that changed last.
        /// </summary>
        private int inRoutPos;
        /// <summary>
        /// Output column last written in a routing matrix, or -1 when no output is chosen.
        /// </summary>
        private int outRoutPos;
        private int tbDevPos;        
       
      
        private ChannelManager chManager;
        private MessageReceiver m_MsgRecver;
        private DanteConn danteConn;
        private Connect connect;
        private Command command;
        private DeviceManager devManager;
        /// <summary>
        /// Item list shared by all eight device combos: DEF, then one name per routing device, then
        /// THIRD.
        /// </summary>
        private ObservableCollection<string> devNameIdLists;
        /// <summary>
        /// tbDevList and tbOutList hold the eight device combos and the eight output combos in
        /// channel order, so index i in each list refers to input channel i.
        /// </summary>
        private List<TComboBox> tbDevList;
        private List<TComboBox> tbOutList;
        /// <summary>
        /// Receiver currently selected in the list box. It is null until a selection is made, and
        /// again after preWph 610 clears it.
        /// </summary>
        private Device inDev;
        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;
        public DanteRoutPage()
        {
            InitializeComponent();
            init();
        }

        public void init()
        {
            // initData must run first, because every later step uses the collections and
            // singletons it creates. initDef fills devNameIdLists before initWidget binds the
            // combos to it.
            initData();
            initDef();
            initWidget();
            initEvent();
            initDirectory();
        }

        public void initDirectory()
        {
            try
            {
                // A failure here is only logged and does not stop page setup.
                if (!System.IO.Directory.Exists(Dante_Path))
                {
                    System.IO.Directory.CreateDirectory(Dante_Path);
                }
            }
            catch (Exception)
            {
                ConsoleUtil.Log("Dante_Path異常==" + Dante_Path);
            }

        }

        public void initEvent()
        {
            // Visibility changes drive the recall from the device, so the page re-reads routing
            // each time it is shown.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Visibility_Change_Event);
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the page is shown, routing is recalled from the device. When it is hidden,
            // message 500 with 602 is posted to MainWindow. In both cases the device-name prefix
            // is refreshed afterwards.
            if ((bool)e.NewValue)
            {
                SynRecallFromDevice();
            }
            else
            {
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 602, 0);
            }
            FreshPreDevName(devManager.logo);
        }

        public void FreshPreDevName(int logo)
        {
            PRE_DEV_NAME = devManager.danteName + "-";
        }

        public void SynRecallFromDevice()
        {
            // Does nothing unless Conn.mode is 1.
            if (Conn.mode == 1)
            {
                // Runs on a task so the two-second wait does not block the UI. It sets the loading
                // text, posts two messages to MainWindow, waits 2000 ms, sends the recall command,
                // then passes the same command to CheckResend with 11 and 4000.
                Task.Factory.StartNew(() =>
                            {
                                try
                                {                              
                                    chManager.loadMsg = "Loading from device...";
                                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                                    System.Threading.Thread.Sleep(2000);
                                    danteConn.NotifySendThread(command.CMD_DANTE_ROUT_RECALL());//发送指令
                                    danteConn.CheckResend(11, command.CMD_DANTE_ROUT_RECALL(), 4000);
                                }
                                catch (Exception e)
                                {
                                    // Exceptions are only logged; the user sees no message.
                                    ConsoleUtil.Log(e.StackTrace.ToString());
                                }
                            }
                    );
            }

           
        }

        public void StopAllMeter()
        {
           
        }

        /// <summary>
        /// Binds eight pairs of combos named dcp1 to dcp8 and ocp1 to ocp8. FindName must return a
        /// TComboBox for each name; otherwise tbox is null and the next call throws. Device combos
        /// start on index 0 (DEF), and output combos start with nothing selected.
        /// </summary>
        public void initWidget()
        {
            string pos = "";
            for (int i = 0; i < 8; i++)
            {
                pos = "dcp" + (i + 1);
                TComboBox tbox = this.FindName(pos) as TComboBox;
                tbox.SelectionChanging += new SelectionChangingEventHandler(Tbcombox_SelectionChanging);
                tbox.ItemsSource = devNameIdLists;
                tbox.setSelectindex(0);
                tbDevList.Add(tbox);
                pos = "ocp" + (i + 1);
                tbox = this.FindName(pos) as TComboBox;
                tbox.SelectionChanging += new SelectionChangingEventHandler(Tbcombox_SelectionChanging);
                tbox.ItemsSource = Tables.STR_DANTE_OUT;
                tbox.setSelectindex(-1);
                tbOutList.Add(tbox);
            }
            listBox.ItemsSource = devManager.listMainDev;

        }

        private void Btn_Conn_EventHander(object sender, RoutedEventArgs e)
        {
            Button btnObj = sender as Button;
            // The button's Tag holds the input channel index that is passed to SendChangeRout.
            int pos = Convert.ToInt16(btnObj.Tag);            
            SendChangeRout(pos);
        }
        /// <summary>
        /// Re-reads the list selection after a refresh. FreshDeviceDictionary runs first so that
        /// any newly added device has matrices before UpdateRoutDevice rebuilds the combo list.
        /// Unlike Item_Select_Change, this does not update the receiver label.
        /// </summary>
        public void ResetData()
        {
            int pos = listBox.SelectedIndex;
            listBox.Items.Refresh();
            FreshDeviceDictionary();
            ConsoleUtil.Log("pos========" + pos);
            if (pos >= 0)
            {
                inDevPos = pos;
                inDev = devManager.listMainDev[pos];
                UpdateRoutDevice(inDev);
            }
           
        }

        public void initDef()
        {
            FreshDeviceSelectNames();
            FreshTBTotal(devManager.listMainDev.Count());
            FreshDeviceDictionary();
        }

        /// <summary>
        /// Builds the list from every main device, the receiver included; UpdateRoutDevice later
        /// rebuilds it without the receiver. For example, devices A, B and C give None, A, B, C,
        /// Third party device.
        /// </summary>
        public void FreshDeviceSelectNames()
        {
            devNameIdLists.Clear();
            devNameIdLists.Add(DEF);
            for (int i = 0; i < devManager.listMainDev.Count(); i++)
            {
                devNameIdLists.Add(devManager.GetMainDevAndIDNames(i));
            }
            devNameIdLists.Add(THIRD);
        }
       
        /// <summary>
        /// Sets every device combo to DEF, index 0.
        /// </summary>
        public void FreshDeviceSelectDef()
        {
            for (int i = 0; i < tbDevList.Count; i++)
            {
                tbDevList[i].setSelectindex(0);
            }
        }
    
        public void FreshTBTotal(int count)
        {
            tb_total.Text = TOTAL_PRE + count;
        }

        public void FreshTBCurDev(string name)
        {
            tb_cuv_dev.Text = REC_PRE + name;
        }

        public void initData()
        {
            saveDialog = new SaveFileDialog();
            openDialog = new OpenFileDialog();
            tbDevList = new List<TComboBox>();
            tbOutList = new List<TComboBox>();
            devNameIdLists = new ObservableCollection<string>();
            chManager = ChannelManager.getInstance();
            danteConn = DanteConn.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            devManager = DeviceManager.getInstance();
            m_MsgRecver = new MessageReceiver("DanteRoutPage", null);
            // Messages addressed to "DanteRoutPage" arrive in WindowMsg_receiverWndProc.
            m_MsgRecver.WndProc += new System.EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
        }
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only message 500 is handled. Its lParam points to a COPYDATASTRUCT whose preWph
            // selects the action, and unlisted preWph values are ignored.
            const UInt32 WM_WNDPROC = 500;
            switch (e.Message)
            {
                case WM_WNDPROC:
                    
                    COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                    Type mytype = mystr.GetType();
                    mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                    switch (mystr.preWph)
                    {
                        case 6:
                            {
                                // With no receiver, UpdateRoutDevice is skipped, and
                                // FreshAllSelectData then does nothing because it checks for null
                                // itself.
                                if (inDev != null)
                                {
                                    UpdateRoutDevice(inDev);
                                }
                                FreshAllSelectData(inDev);
                                break;
                            }
                        case 141:
                            {
                                break;
                            }
                        case 156:
                            {
                                ConsoleUtil.Log("进入rout page F_CONFIG_ID ");
                                // ResetData re-reads the list selection and rebuilds the matrices
                                // before the combos are refreshed from them.
                                ResetData();
                                FreshAllSelectData(inDev);
                                break;
                            }
                        case 88:
                            {
                                // Without a receiver, the list is rebuilt from all devices and the
                                // combos are reset to DEF. With a receiver, the list is rebuilt
                                // without it.
                                if (inDev == null)
                                {
                                    FreshDeviceSelectNames();
                                    FreshDeviceSelectDef();
                                }
                                else
                                {
                                    UpdateRoutDevice(inDev);                          
                                }
                                
                                listBox.Items.Refresh();                               
                                FreshAllSelectData(inDev);                                                     
                                break;
                            }
                        case 610:
                        {
                            //清空数据
                            inDevPos = 0;
                            // Clears the receiver and blanks all sixteen combos; the stored
                            // routing matrices are left as they are.
                            inDev = null;
                            for (int i = 0; i < 8; i++)
                            {
                                tbDevList[i].setSelectindex(-1);
                                tbOutList[i].setSelectindex(-1);
                            }
                            break;
                        }
                    }
                    break;
            }
        }
        private void Item_Select_Change(object sender, SelectionChangedEventArgs e)
        {
            int pos = listBox.SelectedIndex;
            ConsoleUtil.Log("pos========" + pos);
            if (pos >= 0)
            {
                inDevPos = pos;
                // The position is stored for GetRoutDatas, and the combos are rebuilt and then
                // refilled from the receiver's matrices.
                inDev = devManager.listMainDev[pos];
                FreshTBCurDev(devManager.listMainDev[pos].DeviceName);
                UpdateRoutDevice(inDev);
                FreshAllSelectData(inDev);
            }
        }
        /// <summary>
        /// Rebuilds routDevList as every main device whose DeviceId differs from the receiver's, in
        /// listMainDev order, and then rebuilds devNameIdLists from it. Device combo index j + 1
        /// therefore always matches routDevList[j]. For example, devices A, B and C with B selected
        /// give routDevList A, C and items None, A, C, Third party device, so index 3 means third
        /// party.
        /// </summary>
        public void UpdateRoutDevice(Device inDev)//在右選單裡面挑選可訂閱的device
        {
            devNameIdLists.Clear();
            devManager.routDevList.Clear();
            for (int i = 0; i < devManager.listMainDev.Count(); i++)
            {
                Device temp = devManager.listMainDev[i];
                if (temp.DeviceId == inDev.DeviceId)
                {  
                    continue;  
                }
                else
                {  
                    devManager.routDevList.Add(temp);        
                }
            }

            devNameIdLists.Add(DEF);
            for (int i = 0; i < devManager.routDevList.Count(); i++)
            {
                devNameIdLists.Add(devManager.GetMainDevAndIDNames(i, devManager.routDevList));
            }
            devNameIdLists.Add(THIRD);

            //刷新下拉框

            for (int i = 0; i < tbDevList.Count(); i++)
            {
                // Reassigns the same collection to each device combo so that each one shows the
                // rebuilt items.
                tbDevList[i].ItemsSource = devNameIdLists;
            }

            for (int i = 0; i < devManager.routDevList.Count; i++)
            {
                ConsoleUtil.Log("refresh device id=======" + devManager.routDevList[i].StrDevId + "====="+ devManager.routDevList.Count);
            }
        }

        /// <summary>
        /// Reads the receiver's matrices back into the combos. For each input channel i, it scans
        /// routDevList in order and checks row i of each device's matrix column by column. The
        /// first 1 found sets the device combo to j + 1 and the output combo to k. For example, if
        /// routDevList[1]'s matrix has data[2][5] == 1 and no earlier device routes channel 2,
        /// channel 2 shows device index 2 and output 5.
        /// </summary>
        public void FreshAllSelectData(Device inDev)
        {
            if (inDev != null)
            {
                ConsoleUtil.Log("inDev!=null");

                int selPos = 0;
                int individualRoute = 0;
                bool flag = false;
                ConsoleUtil.Log("indev dante rout size-==" + inDev.danteRoutDic.Count() + "=====devManager.routDevList.size======" + devManager.routDevList.Count());
                for (int i = 0; i < 8; i++)
                {
                    selPos = 0;
                    individualRoute = 0;
                    flag = false;

                    for (int j = 0; j < devManager.routDevList.Count(); j++)
                    {
                        // flag ends the device scan at the first match, so only one source is
                        // shown per channel even if the matrices hold more than one.
                        if (flag) break;
                        Device outDev = devManager.routDevList[j];
                        if (inDev.danteRoutDic.ContainsKey(outDev.DeviceId))
                        {
                            int[][] data = inDev.danteRoutDic[outDev.DeviceId];
                            for (int k = 0; k < 8; k++)
                            {
                                if (data[i][k] == 1)
                                {
                                    selPos = j + 1;
                                    individualRoute = k;
                                    flag = true;
                                    break;
                                }
                            }
                        }
                    }

                    // A set thirdRoutFlag overrides the matrix result: the device combo goes to
                    // the last item, the output is cleared and the status becomes 2.
                    if (inDev.thirdRoutFlag[i])//判斷是否為第三方
                    {
                        selPos = devNameIdLists.Count - 1;
                        individualRoute = -1;
                        inDev.RoutStatus[i] = 2;
                    }
                    else
                    {
                        //無任何選定
                        if (selPos == 0)
                        {
                            individualRoute = -1;
                            // RoutStatus uses 0 for no source, 1 for a routed device and 2 for a
                            // third-party source; the send methods pass these values on.
                            inDev.RoutStatus[i] = 0;
                        }
                        else
                        {
                            inDev.RoutStatus[i] = 1;
                        }
                    }
                    // The output combo is set before the device combo. EnableOutSetting then
                    // disables and clears the output combo when the device selection is DEF or
                    // THIRD.
                    tbOutList[i].setSelectindex(individualRoute);

                    tbDevList[i].setSelectindex(selPos);
                    // The combo indices are stored so that the send methods and EnableOutSetting
                    // work from the receiver's arrays instead of the controls.
                    inDev.RoutTBDevSel[i] = selPos;
                    inDev.RoutTBOutSel[i] = individualRoute;
                    EnableOutSetting(i);
                }
            }
        }

        /// <summary>
        /// 发送routput连线
        /// </summary>
        public void SendChangeRout(int inRoutPos)
        {
            // Without a receiver, only a message is shown. Without Conn.mode 1, nothing happens
            // and no message is shown.
            if (inDev != null)
            {
                if (Conn.mode == 1)
                {
                    // On a background task, a DEF selection sends CMD_CHANGE_DAN_ROUT with status
                    // 0 and null names. A real device needs an output chosen first, and then sends
                    // a status and channel name derived from its matrix. Each 5000 ms sleep falls
                    // between posting message 100 with 1 and with 0.
                    Task.Factory.StartNew(() =>
                                {try
                                    {                            
                                        chManager.loadMsg = "Saving...";
                                        if (inDev.RoutTBDevSel[inRoutPos] == 0)
                                        {
                                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                                            danteConn.NotifySendMulThread(command.CMD_CHANGE_DAN_ROUT(inDev, inRoutPos, 0, null, null));//发送指令
                                            Thread.Sleep(5000);
                                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                        }
                                        else
                                        {
                                            if (inDev.RoutTBOutSel[inRoutPos] != -1)
                                            {
                                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                                                // The device combo index minus one gives the
                                                // position in routDevList, and GetRoutDatas returns
                                                // that device's matrix or null.
                                                int sendOutDevPos = inDev.RoutTBDevSel[inRoutPos] - 1;
                                                int[][] data = GetRoutDatas(inDevPos, sendOutDevPos);
                                                PrepareSendRout(inRoutPos, sendOutDevPos, data);
                                                Thread.Sleep(5000);
                                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                            }
                                            else
                                            {
                                                // The dialog is shown through CommonUtil.Echo with
                                                // this page, because this code runs on the task.
                                                CommonUtil.Echo(this, () =>
                                                {
                                                    MessageBox.Show("Please select the output channel first");
                                                });
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        ConsoleUtil.Log(e.StackTrace.ToString());
                                        // Posts 0 after a failure as well, so the message 100
                                        // state set to 1 earlier is turned back to 0.
                                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                        CommonUtil.Echo(this, () =>
                                        {
                                            MessageBox.Show("Failed to send the routing data");
                                        });
                                    }
                                } 
                        );
                }
            }
            else
            {
                MessageBox.Show("Please select the left listbox one receiver first");
            }
        }

        /// <summary>
        /// Handles both kinds of combo: the Tag picks the kind, and iTg gives the input channel.
        /// Negative selections are ignored, and without a receiver only a message is shown.
        /// </summary>
        private void Tbcombox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            TComboBox cBox = sender as TComboBox;
            int devOrOut = Convert.ToInt16(cBox.Tag) < 8 ? DEV : OUT;
            int pos = cBox.iTg;
            inRoutPos = pos;
            if (cBox.SelectedIndex >= 0)
            {
                int sel = cBox.SelectedIndex;
                if (inDev != null)
                {
                    if(devOrOut == DEV)
                    {
                        // For a device combo, DEF or THIRD clears this channel's row in every
                        // matrix. A real device flips the stored cell for the output already
                        // chosen, if there is one.
                        inDev.RoutTBDevSel[pos] = sel;
                        EnableOutSetting(pos);
                        if(sel == 0)
                        {
                            FreshEachRoutDefault(inRoutPos);
                            inDev.RoutStatus[pos] = 0;
                        }
                        else if(sel == devNameIdLists.Count - 1)
                        {
                            FreshEachRoutDefault(inRoutPos);
                            inDev.RoutStatus[pos] = 2;
                        }
                        else
                        {
                            outDevPos = sel - 1;
                            int[][] data = GetRoutDatas(inDevPos, outDevPos);
                            if (data != null)
                            {
                                outRoutPos = inDev.RoutTBOutSel[pos];
                                if (outRoutPos != -1)
                                {
                                    //record the current data
                                    data[inRoutPos][outRoutPos] = data[inRoutPos][outRoutPos] != 0 ? 0 : 1;
                                    // The flip turns 0 into 1 and any nonzero value into 0.
                                    // FreshOtherRoutDefault then zeroes this channel's row in the
                                    // other devices' matrices, and every other column of the row
                                    // in this one.
                                    FreshOtherRoutDefault(outDevPos, inRoutPos, outRoutPos);
                                }
                            }
                        }
                    }
                    else
                    {
                        ConsoleUtil.Log("enter out select setting");
                        // For an output combo, the status becomes 1 and the output is stored. The
                        // target device comes from the device selection already stored for this
                        // channel.
                        inDev.RoutStatus[pos] = 1;
                        inDev.RoutTBOutSel[pos] = sel;
                        outDevPos = inDev.RoutTBDevSel[pos] - 1;
                        int[][] data = GetRoutDatas(inDevPos, outDevPos);
                        if (data != null)
                        {
                            outRoutPos = inDev.RoutTBOutSel[pos];
                            //record the current data
                            data[inRoutPos][outRoutPos] = data[inRoutPos][outRoutPos] != 0 ? 0 : 1;
                            // After the flip, this matrix's row keeps only the chosen column, and
                            // the row is cleared in the other devices, so at most one cell per
                            // input channel stays set.
                            FreshEachRoutExceptPosDef(data, inRoutPos, outRoutPos);
                            FreshOtherRoutDefault(outDevPos, inRoutPos, outRoutPos);
                        }
                    }

                    ConsoleUtil.Log("inDev.RoutStatus[pos]==========="+pos+"=========="+inDev.RoutStatus[pos]);
                }
                else
                {
                    MessageBox.Show("Please select the left listbox one receiver first");
                }
            }
        }

        /// <summary>
        /// The output combo is enabled only when the device combo names a real device. For DEF (0)
        /// or THIRD (Count - 1), it is disabled, dimmed to half opacity and cleared.
        /// </summary>
        public void EnableOutSetting(int inRoutPos)
        {
            if(inDev != null)
            {
                //if dev is none or third party
                if (inDev.RoutTBDevSel[inRoutPos] == 0 || inDev.RoutTBDevSel[inRoutPos] == devNameIdLists.Count - 1)
                {
                    tbOutList[inRoutPos].IsEnabled = false;
                    tbOutList[inRoutPos].Opacity = 0.5;
                    tbOutList[inRoutPos].setSelectindex(-1);
                }
                else
                {
                    tbOutList[inRoutPos].IsEnabled = true;
                    tbOutList[inRoutPos].Opacity = 1;
                }
            }
        }

        /// <summary>
        /// Sends the route for one channel. For example, with PRE_DEV_NAME "M-8080D-" and StrDevId
        /// "07", Convert.ToInt32 gives 7, so the name sent is "M-8080D-7".
        /// </summary>
        public void PrepareSendRout(int inRoutPos,int outDevPos, int[][] routDatas)
        {
            int status = GetSendStatus(inRoutPos, routDatas);
            string chName = GetSendChannelName(inRoutPos, routDatas);
            Device dev = devManager.routDevList[outDevPos];
            String str_dev = (Convert.ToInt32(dev.StrDevId)) + "";
            String danteDevName = PRE_DEV_NAME + str_dev;            
            danteConn.NotifySendMulThread(command.CMD_CHANGE_DAN_ROUT(inDev, inRoutPos, status, chName, danteDevName));//发送指令
        }

        /// <summary>
        /// Checks with CheckDanteOutSelect, builds per-channel device and channel names, and sends
        /// all eight channels in one CMD_CHANGE_ALL_ROUT on a task. status is the receiver's own
        /// RoutStatus array, not a copy.
        /// </summary>
        public void PrepareSendAllRout()
        {
            if (CheckDanteOutSelect())
            {
                int[] status = inDev.RoutStatus;
                string[] chNames = GetSendAllChannelName();
                string[] devNames = GetSendAllDevName();

            for (int i = 0; i < 8; i++)
            {
                ConsoleUtil.Log("devName[" + i + "]===" + i + "===" + devNames[i] + "====chName===" + chNames[i] + "====status====" + status[i]);
            }
                if (Conn.mode == 1)
                {
                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            chManager.loadMsg = "Saving...";
                                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                                            danteConn.NotifySendMulThread(command.CMD_CHANGE_ALL_ROUT(inDev, status, devNames, chNames));//发送指令
                                            Thread.Sleep(5000);
                                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                        }
                                        catch (Exception e)
                                        {
                                            ConsoleUtil.Log("send error rout data==" + e.StackTrace.ToString());
                                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                        }
                                    }
      );
                }
            }
        }

        /// <summary>
        /// Sends the receiver's stored RoutStatus, RoutDevName and RoutChName arrays, which
        /// CopyToCurrentDevice fills, instead of building them from the combos.
        /// </summary>
        public void SendLoadPcDante(Device inDev)
        {
            if (Conn.mode == 1)
            {
                Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        chManager.loadMsg = "Loading...";
                                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                                        danteConn.NotifySendMulThread(command.CMD_CHANGE_ALL_ROUT(inDev, inDev.RoutStatus, inDev.RoutDevName, inDev.RoutChName));//发送指令
                                        Thread.Sleep(5000);
                                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                    }
                                    catch (Exception e)
                                    {
                                        ConsoleUtil.Log("send error rout data==" + e.StackTrace.ToString());
                                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                    }
                                }
      );
            }
        }

        public string getSendDeviceId()
        {
            return "";
        }

        /// <summary>
        /// Returns 1 if any column in row inRoutPos is nonzero, and 0 if the whole row is zero. The
        /// scan reads all eight columns.
        /// </summary>
        public int GetSendStatus(int inRoutPos, int[][] routDatas)
        {
            int status = 0;
            for (int i = 0; i < 8; i++)
            {
                if (routDatas[inRoutPos][i] == 0)
                {
                    continue;
                }
                else
                {
                    status = 1;
                }
            }
            return status;
        }

        /// <summary>
        /// Saves only when Conn.mode is 1 and a receiver is selected, writing the copyCurDevData
        /// snapshot to the chosen file through FileIOUtility.
        /// </summary>
        private void Btn_Save_Pc_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == 1)
            {
                // Reset clears earlier dialog settings before the folder, filter and default
                // extension are applied.
                saveDialog.Reset();
                saveDialog.InitialDirectory = Dante_Path;
                saveDialog.Filter = Dante_Filter;
                saveDialog.DefaultExt = Def_Dante_Name;
                if (inDev != null)
                {
                    if (saveDialog.ShowDialog() == true)
                    {
                        string filename = saveDialog.FileName;
                        DanteSerializable dante = copyCurDevData(inDev);
                        FileIOUtility.WriteToBinaryFile<DanteSerializable>(filename, dante, false);
                    }
                }
                else
                {
                    MessageBox.Show("Please select the left listbox one receiver first");
                }
            }
            else
            {
                MessageBox.Show("Please connect the dante mode first !");
            }
        }

        private void Btn_load_Pc_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == 1)
            {
                if (inDev != null)
                {
                    openDialog.InitialDirectory = Dante_Path;
                    openDialog.Filter = Dante_Filter;
                    if (openDialog.ShowDialog() == true)
                    {
                        string filename = openDialog.FileName;
                        if (System.IO.File.Exists(filename))
                        {
                            // The loaded data overwrites the receiver's stored names and statuses
                            // and is sent to the device at once; the combos are not refreshed
                            // here.
                            DanteSerializable dante = FileIOUtility.ReadFromBinaryFile<DanteSerializable>(filename);
                            CopyToCurrentDevice(dante);
                            SendLoadPcDante(inDev);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Please select the left listbox one receiver first");
                }
            }
            else
            {
                MessageBox.Show("Please connect the dante mode first !");
            }
        }

        /// <summary>
        /// 拷贝PC 的备份到当前机器树上
        /// </summary>
        /// <param name="dante"></param>
        private void CopyToCurrentDevice(DanteSerializable dante)
        {
            for (int i = 0; i < 8; i++)
            {
                inDev.RoutChName[i] = dante.chNames[i];
                // A status of 2 read from the file is stored as 1, and other values are kept. For
                // example, saved {0, 2, 1} becomes {0, 1, 1}. The file's arrays must hold at least
                // eight entries.
                inDev.RoutStatus[i] = dante.status[i] == 2 ? 1 : dante.status[i];
                inDev.RoutDevName[i] = dante.devNames[i];
            }
        }

        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == 1)
            {
                if (inDev != null)
                {
                    // Sends all channels when the output check passes; when it fails,
                    // CheckDanteOutSelect has already shown a message.
                    PrepareSendAllRout();
                }
                else
                {
                    MessageBox.Show("Please select the left listbox one receiver first");
                }
            }
            else
            {
                MessageBox.Show("Please connect the dante mode first !");
            }
        }

        /// <summary>
        /// Returns the Tables.STR_DANTE_OUT_SEND entry for the first nonzero column of the row, or
        /// an empty string when the row is all zero. For example, row [0, 0, 1, 0, …] gives entry
        /// 2.
        /// </summary>
        public string GetSendChannelName(int inRoutPos, int[][] routDatas)
        {
            string chName = "";
            for (int i = 0; i < 8; i++)
            {
                if (routDatas[inRoutPos][i] == 0)
                {
                    continue;
                }
                else
                {
                    chName = Tables.STR_DANTE_OUT_SEND[i];
                    break;
                }
            }
            return chName;
        }

        /// <summary>
        /// For each channel, returns an empty string for DEF, RoutTempChName for third party, and
        /// otherwise STR_DANTE_OUT_SEND indexed by the stored output selection. PrepareSendAllRout
        /// calls this only after CheckDanteOutSelect has found an output selected in each such
        /// combo.
        /// </summary>
        public string[] GetSendAllChannelName()
        {
            string[] chNames = new string[8];
            for (int i = 0; i < 8; i++)
            {
                if (inDev.RoutTBDevSel[i] == 0)
                {
                    chNames[i] = "";
                }
                else
                {
                    if (inDev.RoutTBDevSel[i] == devNameIdLists.Count - 1)
                    {
                        chNames[i] = inDev.RoutTempChName[i];
                    }
                    else
                    {
                        chNames[i] = Tables.STR_DANTE_OUT_SEND[inDev.RoutTBOutSel[i]];
                    }
                    
                }
            }
            return chNames;
        }

        /// <summary>
        /// Returns false at the first channel that names a real device but has no output chosen,
        /// and shows a message naming that channel; for example, i = 2 gives "Dante-IN03". Channels
        /// set to DEF or THIRD are skipped.
        /// </summary>
        public bool CheckDanteOutSelect()
        {
           
            for (int i = 0; i < 8; i++)
            {
                if (inDev.RoutTBDevSel[i] > 0 && inDev.RoutTBDevSel[i] < devNameIdLists.Count - 1)
                {
                    if (tbOutList[i].SelectedIndex == -1)
                    {
                        MessageBox.Show("Please select the Dante-IN0" + (i + 1) + " transmitter output first");
                        return false;
                    }                       
                }

            }
            return true;
        }

        /// <summary>
        /// Covers the same three cases as GetSendAllChannelName, giving an empty string,
        /// RoutTempDevName, or PRE_DEV_NAME plus the device's numeric id.
        /// </summary>
        public string[] GetSendAllDevName()
        {
            string[] devNames = new string[8];
            for (int i = 0; i < 8; i++)
            {
                if (inDev.RoutTBDevSel[i] == 0)
                {
                    devNames[i] = "";
                }
                else
                {
                    if (inDev.RoutTBDevSel[i] == devNameIdLists.Count - 1)
                    {
                        devNames[i] = inDev.RoutTempDevName[i];
                    }
                    else
                    {

                        int pos = inDev.RoutTBDevSel[i] - 1;

                        Device dev = devManager.routDevList[pos];

                        String str_dev = (Convert.ToInt32(dev.StrDevId)) + "";
                        devNames[i] = PRE_DEV_NAME + str_dev;
                    }
                    
                }
            }
            return devNames;
        }

        /// <summary>
        /// Zeroes every column of row inRoutPos in this one matrix except outRoutPos.
        /// </summary>
        public void FreshEachRoutExceptPosDef(int[][] routDatas, int inRoutPos, int outRoutPos)
        {
            for (int i = 0; i < 8; i++)
            {
                if (outRoutPos != i)
                    routDatas[inRoutPos][i] = 0;
            }
        }

        /// <summary>
        /// Keeps one source per input channel. In curOutDev's matrix, it zeroes every column of row
        /// inRoutPos except outRoutPos; in each other routing device's matrix, it zeroes the whole
        /// row. Devices with no dictionary entry are skipped.
        /// </summary>
        public void FreshOtherRoutDefault(int outDevPos, int inRoutPos, int outRoutPos)
        {

            Device curOutDev = devManager.routDevList[outDevPos];
            for (int i = 0; i < devManager.routDevList.Count(); i++)
            {
                Device outDev = devManager.routDevList[i];
                if (inDev.danteRoutDic.ContainsKey(outDev.DeviceId))
                {
                    int[][] data = inDev.danteRoutDic[outDev.DeviceId];
                    if (outDev.DeviceId == curOutDev.DeviceId)
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            if (outRoutPos != j)
                                data[inRoutPos][j] = 0;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            data[inRoutPos][j] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// inDevPos indexes listMainDev and outDevPos indexes routDevList. The stored matrix itself
        /// is returned, so writes to it change the receiver's state; null is returned when the pair
        /// has no entry.
        /// </summary>
        public int[][] GetRoutDatas(int inDevPos, int outDevPos)
        {

            Device inDevref = devManager.listMainDev[inDevPos];
            Device outDev = devManager.routDevList[outDevPos];
            if (inDevref.danteRoutDic.ContainsKey(outDev.DeviceId))
            {
                return inDevref.danteRoutDic[outDev.DeviceId];
            }

            return null;
        }

        /// <summary>
        /// Clears row inRoutPos in every routing device's matrix, leaving the channel with no
        /// device source.
        /// </summary>
        public void FreshEachRoutDefault(int inRoutPos)
        {
            for (int i = 0; i < devManager.routDevList.Count(); i++)
            {
                Device outDev = devManager.routDevList[i];
                if (inDev.danteRoutDic.ContainsKey(outDev.DeviceId))
                {
                    int[][] data = inDev.danteRoutDic[outDev.DeviceId];
                    for (int j = 0; j < 8; j++)
                    {
                        data[inRoutPos][j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a zeroed 8×8 matrix for each ordered pair of distinct devices that lacks one, keyed
        /// by the other device's DeviceId. Existing matrices are left alone, so routes survive a
        /// refresh. For example, three devices give six pairs.
        /// </summary>
        public void FreshDeviceDictionary()
        {
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                for (int j = 0; j < devManager.listMainDev.Count; j++)
                {
                    Device inDevs = devManager.listMainDev[i];
                    Device outDevs = devManager.listMainDev[j];
                    if (inDevs.DeviceId == outDevs.DeviceId)
                    {
                        continue;
                    }
                    else
                    {

                        int[][] newDatas = new int[8][];
                        for (int k = 0; k < 8; k++)
                        {
                            newDatas[k] = new int[8];
                        }
                        if (!inDevs.danteRoutDic.ContainsKey(outDevs.DeviceId))
                        {
                            inDevs.danteRoutDic.Add(outDevs.DeviceId, newDatas);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the receiver's stored name and status arrays, not the combo state, into a new
        /// DanteSerializable, whose arrays must hold at least eight entries.
        /// </summary>
        public DanteSerializable copyCurDevData(Device inDev)
        {
            DanteSerializable rsp = new DanteSerializable();
            for (int i = 0; i < 8; i++)
            {
                rsp.chNames[i] = inDev.RoutChName[i];
                rsp.devNames[i] = inDev.RoutDevName[i];
                rsp.status[i] = inDev.RoutStatus[i];
                ConsoleUtil.Log("devName======" + rsp.devNames[i] + "====chName==" + rsp.chNames[i] + "===status===" + rsp.status[i]);
            }
            return rsp;
        }

        private void Btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Btn_Syn_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same recall from the device as showing the page does.
            SynRecallFromDevice();
        }
    }
}
