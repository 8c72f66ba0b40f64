/*
 * Runs the page for saving, loading, deleting and copying presets, and for moving the whole preset
 * memory between the device and a file on the PC. The page works on one shared Device object:
 * initData takes it from DeviceManager at curDevPos, and it is fetched again when the page becomes
 * visible and when the preset list is refreshed. Conn.mode picks the transport. Mode 0 goes
 * through Connect and mode 1 through DanteConn. Mode 2 gets the demo-mode message or only local
 * updates. Memory import and export move expBuffer one EXP_LENGHT slice per preset. After each
 * slice the flow waits for window message 500, whose preWph code (102 for export, 106 for import)
 * moves it on. Long waits run on background tasks, and a posted 100 with argument 1 or 0 turns
 * MainWindow's loading state on or off.
 */
using CommLibrary;
using CSFileIO;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

namespace LanleVio.page
{
    /// <summary>
    /// SaveLoadCopyPage.xaml 的交互逻辑
    /// </summary>
    public partial class SaveLoadCopyPage : Page
    {

        //定义的常量
        public const String EMP = "Empty";
        /// <summary>
        /// Placeholder put in tb_cus_pre when no custom preset is set. Def_Pre_On_Boot_Click,
        /// DefBtn_Click and Tb_cus_pre_TextInput all compare the box text against this exact
        /// string, so changing it changes all three checks.
        /// </summary>
        public const String EMP_DEF = "----------";
        /// <summary>
        /// These strings go into chManager.loadMsg just before code 100 with argument 1 is posted
        /// to MainWindow, so they are the text shown while the operation runs.
        /// </summary>
        public const String SAVE_PRE = "Saving Preset...";
        public const String LOAD_PRE = "Loading Preset...";
        public const String COPY_PRE = "Copy Now...";

        //输出弹框
        SaveFileDialog saveDlg;
        //输出memory文件对话框
        SaveFileDialog saveMemDlg;
        //导入预置对话框
        OpenFileDialog openDlg;
        //导入Memory对话框
        OpenFileDialog openMemDlg;

        //预置的路径
        public string presetPath = AppDomain.CurrentDomain.BaseDirectory + "preset";
        //Memory文件
        public string memoryPath = AppDomain.CurrentDomain.BaseDirectory + "Memory";
        //预置文件名文件
        public string strFilter = "M-8080D Preset File|*.MCSP";

        //预置数量
        public static int Preset_Count = 16;
        //导出激励文件后缀
        public static string FILE_MEMORY_Filter = " Memory File|*.Memy";

        //DEV选中
        public const int DEV = 0;
        //PC选中
        public const int PC = 1;
        //模式选中
        public int rdPos;
        //显示字符
        public const String STR_CUR_SELECT = "Currently selected preset number: ";
        /// <summary>
        /// UpdateBotCopyStatus and CopySelectChangeEvent pick one of these two texts by testing
        /// whether device.CopyPos is below 12.
        /// </summary>
        public const String STR_INPUT = "to input channel selected below:";
        public const String STR_OUTPUT = "to output channel selected below:";

        //列表
        List<CheckBox> listChecks;
        //选择全部
        int selAllFlag;

        //通道管理
        ChannelManager chManager;
        //命令管理
        Command command;
        //连接模块
        Connect connect;
        //Dante conn
        DanteConn danteConn;
        //DeviceManager
        DeviceManager devManager;
        //消息处理
        MessageReceiver m_MsgRecver;

        //保存记录导入导出设备设备指针
        Device device;
        /// <summary>
        /// Each read builds a new collection from the first Preset_Count entries of
        /// device.preset.devPreNames. Assigning it to ItemsSource again, as FreshPresetListItem
        /// does, is therefore what makes the list show renamed presets. device must be set and
        /// devPreNames must hold at least Preset_Count names.
        /// </summary>
        public ObservableCollection<string> presetLstBox_ItemsSource
        {
            get
            {
                ObservableCollection<string> list = new ObservableCollection<string>();
                for (int i = 0; i < Preset_Count; i++)
                {
                    list.Add(device.preset.devPreNames[i]);
                }
                return list;

            }
            set { }
        }

        //导入导出数据
        public string[] IN_OUT = new string[] { "IN01", "IN02", "IN03", "IN04", "IN05", "IN06", "IN07", "IN08", "IN09", "IN10", "IN11", "IN12", "OUT01", "OUT02", "OUT03", "OUT04", "OUT05", "OUT06", "OUT07", "OUT08", "OUT09", "OUT10", "OUT11", "OUT12" };

        //当前保存位置
        public int prePos = -1;
        //激励字节长度
        public int EXP_LENGHT = 4494;
        //定时器计数
        int timeCount = 0;
        //导出界面是否已经显示
        bool Is_export_WIN_Show = false;

        //构造函数
        public SaveLoadCopyPage()
        {
            // init has to run after InitializeComponent, because initWidget finds the named
            // checkboxes and lists that only exist once the XAML has loaded.
            InitializeComponent();
            init();
        }

        //初始化所有对象
        public void initDirectory()
        {
            // Makes sure the preset and Memory folders under the application base directory exist.
            // They are used as InitialDirectory for the preset and memory file dialogs. A failure
            // is only logged, and the dialogs still open.
            try
            {
                if (!Directory.Exists(presetPath))
                {
                    Directory.CreateDirectory(presetPath);
                }

                if (!Directory.Exists(memoryPath))
                {
                    Directory.CreateDirectory(memoryPath);
                }
            }
            catch (Exception e1)
            {
                ConsoleUtil.Log("presetPath異常==" + presetPath);
            }
        }


        //初始化所有对象
        public void init()
        {
            // initData must come first because initWidget reads device to fill the preset list.
            // initEvent hooks chCpBox.SelectionChanged only after initWidget has already set index
            // 0.
            initData();
            initWidget();
            initEvent();
            initDirectory();

        }

        //初始化数据
        public void initData()
        {

            chManager = ChannelManager.getInstance();
            command = Command.getInstance();
            connect = Connect.getInstance();
            devManager = DeviceManager.getInstance();
            danteConn = DanteConn.getInstance();
            saveDlg = new SaveFileDialog();
            saveMemDlg = new SaveFileDialog();
            openDlg = new OpenFileDialog();
            openMemDlg = new OpenFileDialog();
            listChecks = new List<CheckBox>();
            // The receiver name matches the target string this page passes to
            // CommonUtil.sendMsgWithoutData when it posts codes 599 and 602 to itself, and
            // WindowMsg_receiverWndProc handles those messages.
            m_MsgRecver = new MessageReceiver("SaveLoadCopyPage", null);
            // Every handler here reads and writes this cached reference. It is refreshed in
            // Visibility_Change_Event and FreshPresetListItem, so a change of curDevPos only takes
            // effect at those points.
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        public void initWidget()
        {
            string comPare = "";
            // Collects checkBtn_0 to checkBtn_11 in order. The list index is used directly as the
            // index into device.CpSelection in FreshCheckStatus, UpdateSelectALL and
            // IsSelectCheck, so the list must keep exactly this order.
            for (int i = 0; i < 12; i++)
            {
                comPare = "checkBtn_" + i;
                CheckBox mcb = this.FindName(comPare) as CheckBox;
                listChecks.Add(mcb);
            }
            //刷新预存
            presetLstBox.ItemsSource = presetLstBox_ItemsSource;
            // The copy source list has 24 entries. Indexes 0 to 11 are inputs and 12 to 23 are
            // outputs, and the chosen index is stored as device.CopyPos.
            chCpBox.ItemsSource = IN_OUT;
            chCpBox.setSelectindex(0);

        }

        //初始化事件
        public void initEvent()
        {
            chCpBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.CopySelectChangeEvent);
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;

        }

        //刷新预置预存项
        public void FreshPresetListItem()
        {
            // Does nothing while devManager.isSaveAll is set. Otherwise it fetches the current
            // device again and rebinds the list so the new names appear.
            if (!devManager.isSaveAll)
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                presetLstBox.ItemsSource = presetLstBox_ItemsSource;
                presetLstBox.Items.Refresh();
            }
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible refreshes the page. It fetches the current device again
            // and then brings the filter, copy checkboxes, copy source, bottom text, custom preset
            // name and boot button up to date from it.
            if ((bool)e.NewValue)
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                Preset preset = device.preset;
                FreshStrFilter();
                FreshDevCopySelectionPos();
                FreshTbCopy();
                UpdateBotCopyStatus();
                //刷新精彩预置
                FreshCusPreset(preset.cusPrePos);
                FreshDefBootBtn(device.PowOnOff);
                ConsoleUtil.Log("visibility_change presetPos===========" + preset.cusPrePos);
                
            }
        }

        public void FreshStrFilter()
        {
            // The preset file dialogs filter by the current device name, so the filter changes
            // when another device becomes current.
            strFilter = devManager.devName + " Preset File|*.MCSP";
        }

        public void FreshDevCopySelectionPos()
        {
            for (int i = 0; i < 12; i++)
            {
                // CpSelection stores 1 for a channel chosen as a copy target and 0 otherwise. This
                // loop only mirrors that array onto the checkboxes.
                listChecks[i].IsChecked = device.CpSelection[i] == 1 ? true : false;
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only message 500 is handled. Its lParam points to a COPYDATASTRUCT: preWph selects
            // the operation, and preWpl carries an argument such as a slot index, a flag or a
            // delay mode.
            if (e.Message == 500)
            {
                COPYDATASTRUCT receivedString = new COPYDATASTRUCT();
                Type mytype = receivedString.GetType();
                receivedString = (COPYDATASTRUCT)(Marshal.PtrToStructure(e.lParam, mytype));
                int op = receivedString.preWph;

                switch (op)
                {

                    // The export of slot device.expPos has been confirmed, so the next slot is
                    // requested.
                    case 102:
                        ContinueSendExpMsg(device.expPos);
                        break;

                    // Code 105 on connect is set back to false before the next import slice. A
                    // zero impPos is skipped, because slice 0 is sent by SendImport2Dev itself.
                    case 106:
                        ConsoleUtil.Log("continues send device impos=========" + device.impPos);
                        connect.changeBool(105, false);

                        if (device.impPos != 0)
                        {
                            ContinueSendImpMsg(device.impPos, false);

                        }
                        break;
                    // Mode 0 sends the save only while connected. Offline it just renames the slot
                    // locally to its prefix plus tempName. Mode 1 always sends.
                    case 91:
                        if (Conn.mode == 0)
                        {
                            if (connect.conn)
                            {
                                SendSavePreset(SAVE_PRE);
                            }
                            else
                            {
                                // Example: with devPrePos 2 the name becomes PRE_FIX_TAB[2]
                                // followed by tempName. Nothing is sent to the device.
                                Preset pre = device.preset;
                                pre.devPreNames[pre.devPrePos] = pre.PRE_FIX_TAB[pre.devPrePos] + pre.tempName;
                            }
                        }
                        else if (Conn.mode == 1)
                        {
                            SendSavePreset(SAVE_PRE);
                        }
                        break;
                    // Resets the copy selection in device, then repaints the bottom text, the
                    // checkboxes and the source list from the reset values.
                    case 585:
                        ResetDefCopy();
                        UpdateBotCopyStatus();
                        FreshDevCopySelectionPos();
                        FreshTbCopy();
                        break;
                    // Rebuilds the preset list and then shows the custom preset again from
                    // preset.cusPrePos.
                    case 97:
                        FreshPresetListItem();
                        //刷新加载预置
                        FreshCurrentScen();
                        break;
                    case 590:

                        break;


                    // Resend of the current import slice on a background task. With preWpl 1 it
                    // waits 20 s and resends only if impStatus for device.impPos is still false.
                    // Any other preWpl resends at once. Either way the resend goes through
                    // ErrorResendImgMsg, which always uses the DanteConn path.
                    case 598:
                        //解决每台电脑时间不一样，有时候没有收到598就挂掉的情况
                        int delay = receivedString.preWpl;
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                //发送重传导入发送消息
                                if (delay == 1)
                                {
                                    Thread.Sleep(20000);
                                    ConsoleUtil.Log("delay sleep 12============eeror resend...device.impPos==="
                                        + device.impPos
                                        + "==========flag==="
                                        + device.impStatus[device.impPos]
                                        );
                                    //还没有收到习惯继续往下

                                    if (device.impStatus[device.impPos] == false)
                                    {
                                        ConsoleUtil.Log("delay sleep 12============eeror resend...");
                                        ErrorResendImgMsg(device.impPos, true);
                                    }
                                }
                                else
                                {
                                    ErrorResendImgMsg(device.impPos, true);
                                }
                            }
                            catch (Exception ex)
                            {
                                ConsoleUtil.Log(ex.StackTrace.ToString());
                            }
                        });

                        ConsoleUtil.Log("Error resend start.........." + device.impPos);
                        break;
                    // preWpl is the slot index, and IdentyImpStatus starts a timed watch for that
                    // slot's import confirmation.
                    case 599:
                        int flag = receivedString.preWpl;
                        IdentyImpStatus(Conn.mode, flag);
                        break;

                    // Posted by ContinueSendExpMsg when an export finishes, so meter sending is
                    // switched back on with flag 1.
                    case 602:
                        ControlMeterSend(1);
                        break;
                    //更新预设
                    case 166:
                        // preWpl carries the new custom preset index. The boot button is repainted
                        // from device.PowOnOff, which Def_Pre_On_Boot_Click may have changed
                        // before the device answered.
                        int tid = receivedString.preWpl;
                        FreshCusPreset(tid);
                        FreshDefBootBtn(device.PowOnOff);
                        break;

                    case 96:
                        break;
                }

            }

        }

        //刷新加载预设
        public void FreshCurrentScen()
        {
            // Shows the custom preset name for the slot stored in preset.cusPrePos.
            Preset preset = device.preset;
            FreshCusPreset(preset.cusPrePos);
        }

        /// <summary>
        /// A slot of -1, or a slot whose sendDevPreNames entry equals EMP, shows EMP_DEF. Otherwise
        /// the displayed name comes from devPreNames. Example: for curPos 3 with sendDevPreNames[3]
        /// equal to "Empty", the box shows "----------".
        /// </summary>
        public void FreshCusPreset(int curPos)
        {
            Preset preset = device.preset;
            if (curPos != -1)
            {
                ConsoleUtil.Log("FreshCusPreset name ======" + preset.sendDevPreNames[curPos]);
                if (preset.sendDevPreNames[curPos].Equals(EMP))
                {
                    FreshCusPreset(EMP_DEF);
                }
                else
                {
                    FreshCusPreset(preset.devPreNames[curPos]);
                }

            }
            else
            {
                FreshCusPreset(EMP_DEF);
            }

        }

        //重置默认复制
        public void ResetDefCopy()
        {
            // Clears all 12 copy targets and sets the source back to index 0 (IN01) and the
            // select-all toggle back to 0.
            for (int i = 0; i < 12; i++)
            {
                device.CpSelection[i] = 0;
            }
            device.CopyPos = 0;
            device.CopyAllSel = 0;
        }

        //更新底部信息
        public void UpdateBotCopyStatus()
        {
            // Example: CopyPos 14 (OUT03) gives the output text, and FreshCheckStatus(2) greys out
            // checkbox 2, so a channel cannot be chosen as a copy target of itself.
            if (device.CopyPos < 12)
            {
                tb_below.Text = STR_INPUT;
            }
            else
            {
                tb_below.Text = STR_OUTPUT;
            }

            FreshCheckStatus(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12);
        }

        //刷新复制下拉
        public void FreshTbCopy()
        {
            // Selects the source list entry for device.CopyPos. The list is the 24-entry IN_OUT
            // array, so CopyPos must lie in 0 to 23.
            chCpBox.setSelectindex(device.CopyPos);
        }

        //发送保存预置
        public void SendSavePreset(String content)
        {
            // The preset is read from the current device before any task starts. The command uses
            // preset.devPrePos and preset.tempName, so both must be set before this runs.
            Preset preset = device.preset;
            chManager.loadMsg = content;
            Command.Is_Handle_Busy = false;
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
            // Mode 0 holds the connect ack lock for 12 s around the save command, then a
            // continuation posts argument 0 to end the loading state. Mode 1 leaves the ending to
            // danteConn.CheckResend with key 5 and a 15000 timeout.
            if (Conn.mode == 0)
            {
                Task t = new Task(
                    () =>
                    {
                        if (Conn.mode == 0)
                        {
                            connect.FreshAckLock(true);
                            connect.NotifySendThread(command.CMD_SAVE_PRESET(preset.devPrePos, preset.tempName));
                            Thread.Sleep(12000);
                            connect.FreshAckLock(false);
                        }

                    }

                );
                t.Start();
                Task.WhenAll(t).ContinueWith(s =>
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                });
            }
            else if (Conn.mode == 1)
            {
                danteConn.FreshAckLock(true);
                danteConn.NotifySendThread(command.CMD_SAVE_PRESET(preset.devPrePos, preset.tempName));
                danteConn.CheckResend(5, command.CMD_SAVE_PRESET(preset.devPrePos, preset.tempName), 15000);
            }
        }

        //追传发送导入数据
        public void ErrorResendImgMsg(int pos, bool isResend)
        {

            // Resends are always sent through Start2SendImp, which only uses danteConn, whatever
            // Conn.mode is. isStart is false, so no initial clear-buffer burst is sent.
            Start2SendImp(false, isResend, pos);
        }


        //持续发送导入数据
        public void ContinueSendImpMsg(int pos, bool isResend)
        {
            // Copies the slice for slot pos from expBuffer, which must hold at least (pos + 1) *
            // EXP_LENGHT bytes because the copy runs before the range test. Slots below
            // Preset_Count are sent as data. Slot Preset_Count is the final slice, and its branch
            // also completes the import.
            chManager.loadMsg = "Importing: " + GetFinishPercent(pos);
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 2);
            byte[] datas = new byte[EXP_LENGHT];
            Array.Copy(device.expBuffer, pos * EXP_LENGHT, datas, 0, datas.Length);
            if (pos < Preset_Count)
            {

                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        // The watchdog for slot pos is started through message 599 before the data
                        // goes out, so a missing confirmation is caught after the timeout.
                        CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 599, pos);

                        //发送忙
                        connect.NotifySendThread(Command.getInstance().CMD_Busy());
                        // The busy command goes out first and the 800 ms pause gives it time
                        // before the import data. CheckResend with key 105 and a 45000 timeout
                        // then watches for the reply.
                        Thread.Sleep(800);
                        //发送命令
                        connect.NotifySendThread(command.CMD_IMPORT_2_DEV(device, datas));
                        //开启定时器监测

                        connect.CheckResend(105, command.CMD_IMPORT_2_DEV(device, datas), 45000);
                    }
                }
                else if (Conn.mode == 1)
                {
                    CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 599, pos);
                    Start2SendImp(false, isResend, pos);
                }

            }
            else
            {
                // The final step runs on a background task because it sleeps for more than 40 s in
                // total.
                Task.Factory.StartNew(
                    () =>
                    {

                        if (Conn.mode == 0)
                        {
                            if (Conn.mode == 0)
                            {
                                if (connect.conn)
                                {
                                    //发送忙
                                    connect.NotifySendThread(Command.getInstance().CMD_Busy());
                                    Thread.Sleep(800);
                                    //发送命令
                                    connect.NotifySendThread(command.CMD_IMPORT_2_DEV(device, datas));
                                    //开启定时器监测

                                    connect.CheckResend(105, command.CMD_IMPORT_2_DEV(device, datas), 45000);
                                }

                            }
                            //延时22s解除阻塞
                            Thread.Sleep(22000);
                            // After the 22 s wait, the copyEmg2Send values are copied from the
                            // imported buffer and the ack lock is released. The two EMG_OUT
                            // commands for Gpi 0 and 1 follow with gaps. Is_Recall_All_Data is set
                            // before the full recall is sent.
                            copyEmg2Send(device);

                            connect.FreshAckLock(false);
                            Thread.Sleep(5000);
                            Gpi gpi0 = device.Gpi[0];
                            ConsoleUtil.Log("发送emg out recall hou" );

                            connect.NotifySendThread(command.CMD_EMG_OUT(0, gpi0));


                            Thread.Sleep(2000);
                            Gpi gpi1 = device.Gpi[1];
                            connect.NotifySendThread(command.CMD_EMG_OUT(1, gpi1));
                            Thread.Sleep(5000);
                            //解决导入导出数据是必须Recall所有数据 仪表消除1008单位为ms
                            Command.Is_Recall_All_Data = true;
                            connect.NotifySendThread(command.CMD_RECALL(device));

                        }
                        else if (Conn.mode == 1)
                        {
                            // Mode 1 sends the final slice through Start2SendImp, then clears the
                            // DanteConn queue and lock, recalls everything and turns meters back
                            // on.
                            Start2SendImp(false, isResend, pos);
                            //延时22s解除阻塞
                            Thread.Sleep(22000);
                            copyEmg2Send(device);
                            danteConn.ClearAll();
                            danteConn.FreshAckLock(false);
                            Thread.Sleep(10000);
                            //解决导入导出数据是必须Recall所有数据 仪表消除1008单位为ms
                            Command.Is_Recall_All_Data = true;
                            danteConn.NotifySendMulThread(command.CMD_RECALL(device));
                            Thread.Sleep(5000);
                            ControlMeterSend(1);
                        }

                        // Runs after either branch and sets the flags back so normal command
                        // handling can resume after an import.
                        Command.Is_Handle_Busy = true;
                        Command.Is_Import = false;
                    });

            }
        }


        //导入后复制光电触发信息
        public void copyEmg2Send(Device device)
        {
            // Copies 2 x 16 x 12 = 384 bytes from expBuffer, starting at offset 102825, into each
            // Gpi's emgOutSel grid in row order. Gpi 0 takes offsets 102825 to 103016 and Gpi 1
            // takes 103017 to 103208, so expBuffer must be longer than 103208 bytes.
            int initPos = 102825;
            for (int i = 0; i < 2; i++)
            {
                Gpi gpi = device.Gpi[i];
                //复制16个GPO到 下次导入以来 方便日志显示
                for (int j = 0; j < 16; j++)
                {
                    for (int z = 0; z < 12; z++)
                    {
                        gpi.emgOutSel[j, z] = device.expBuffer[initPos++];
                    }
                }
            }
        }


        //持续发送导出数据
        public void ContinueSendExpMsg(int pos)
        {
            // pos is the slot that was just confirmed, so slot pos + 1 is requested, and the
            // progress uses pos + 1. Once pos reaches Preset_Count the export is complete.
            if (pos < Preset_Count)
            {
                chManager.loadMsg = "Exporting: " + GetFinishPercent(pos + 1);
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 2);

                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        // Mode 0 sends the request directly and starts the 150 s watch on
                        // devManager.expStatus for the same slot.
                        connect.NotifySendThread(command.CMD_EXP_TO_PC(pos + 1));
                        //开启定时器监测是否导出成功
                        IdentyExpStatus(pos + 1);
                    }
                }
                else if (Conn.mode == 1)
                {
                    //开启下一条命令
                    danteConn.ClearAll();
                    // Mode 1 clears the queue, queues the request and runs it on the long timer
                    // with key 102, which is the same code the message handler uses to continue
                    // the export.
                    byte[] cmd = command.CMD_EXP_TO_PC(pos + 1);
                    danteConn.AddCmd(cmd);
                    danteConn.executeMulLongTimer(102);
                }


            }
            else
            {

                //标识符
                if (Is_export_WIN_Show)
                {
                    // Is_export_WIN_Show makes the completion step run only once if the final 102
                    // arrives more than once. It is cleared only after the user answers the save
                    // question.
                    return;
                }
                Is_export_WIN_Show = true;
                if (Conn.mode == 1)
                {
                    danteConn.FreshAckLock(false);
                }
                // Completion on a background task. It resets expPos, waits 60 s, ends the loading
                // state, posts 602 so meters resume, and then asks whether to save. On Yes the
                // flag is cleared 2 s later. On No it is cleared at once.
                Task.Factory.StartNew(() =>
                    {
                        device.expPos = 0;
                        danteConn.ClearAll();
                        Thread.Sleep(60000);
                             CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                             CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 602, 0);
                            //弹出另存对话框
                            if (MessageBox.Show("Do you want to save the export file ?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {

                                Task.Factory.StartNew(() =>
                                {
                                    Thread.Sleep(2000);
                                    Is_export_WIN_Show = false;
                                });
                                saveMemDlg.InitialDirectory = memoryPath;
                                saveMemDlg.Filter = FILE_MEMORY_Filter;
                                saveMemDlg.OverwritePrompt = true;
                                // The memory dialog is shown through CommonUtil.Echo with this
                                // page. On OK the whole expBuffer, including the data past the
                                // preset slices, is written to the file unchanged.
                                CommonUtil.Echo(this, new Action(() =>
                               {
                                   if (saveMemDlg.ShowDialog() == true)
                                   {
                                       string fileName = saveMemDlg.FileName;
                                       byte[] resultBuffer = device.expBuffer;
                                       IOBinaryOperation.writeBinaryToFile(fileName, resultBuffer);

                                   }
                               }));



                            }
                            else
                            {
                                Is_export_WIN_Show = false;
                            }
                        // Set after the question is answered, whether the user saved or not.
                        Command.Is_Handle_Busy = true;

                    });

            }
        }

        /// <summary>
        /// Copies datas[0] to datas[208] into expBuffer offsets 102825 to 103033. datas must hold
        /// at least 209 bytes.
        /// </summary>
        public void saveEmgData(Device device, byte[] datas)
        {
            for (int buffPos = 102825, i = 0; buffPos < 103034; buffPos++, i++)
            {
                device.expBuffer[buffPos] = datas[i];
            }
        }

        private void CopySelectChangeEvent(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Same update as UpdateBotCopyStatus, except that the new CopyPos comes from the combo
            // box that raised the event.
            TComboBox mcb = sender as TComboBox;
            device.CopyPos = mcb.SelectedIndex;

            //解析底层信息
            if (device.CopyPos < 12)
            {
                tb_below.Text = STR_INPUT;
            }
            else
            {
                tb_below.Text = STR_OUTPUT;

            }
            FreshCheckStatus(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12);
        }


        //Memory导出到本地
        private void ExportMemoryToLocalBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        //Memory导入到device
        private void importMemoryToDevBtn_Click(object sender, RoutedEventArgs e)
        {




        }


        //选中预置发生变化
        private void pLstBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // prePos becomes -1 when the selection is cleared. A real selection is also stored in
            // preset.devPrePos, which SendSavePreset and deleteBtn_Click use as the slot to act
            // on.
            prePos = presetLstBox.SelectedIndex;
            if (prePos != -1)
            {
                ConsoleUtil.Log("prePos=======" + prePos);

                Preset preset = device.preset;
                preset.devPrePos = prePos;
                //刷新选中条目
                FreshSelectStatus(prePos);
            }
        }

        public void FreshSelectStatus(int pos)
        {
            // Pads to two digits for the 1-based slot number. Example: pos 0 gives "01", pos 9
            // gives "10", pos 15 gives "16".
            String strPos = pos < 9 ? "0" + (pos + 1) : String.Concat(pos + 1);
            edCpyPreStatus.Text = STR_CUR_SELECT + strPos;
        }

        //发送加载预置数据
        public void SendLoadDevicePreset(int prePos)
        {
            // Emptiness is judged from sendDevPreNames, not from the displayed names. In mode 0
            // the load runs with the ack lock held for 7 s before the loading state ends. Mode 1
            // posts 609 to MainWindow, waits 1 s, then sends with CheckResend key 4 and an 8000
            // timeout.
            Preset preset = device.preset;
            chManager.loadMsg = LOAD_PRE;
            String name = preset.sendDevPreNames[prePos];

            if (Conn.mode == 0)
            {

                if (name.Equals(EMP))
                {
                    MessageBox.Show("Current preset is empty !");
                }
                else
                {

                    //启动Loaing
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    Task t = new Task(
                        () =>
                        {
                            if (Conn.mode == 0)
                            {
                                connect.FreshAckLock(true);
                            connect. NotifySendThread(command.CMD_LOAD_PRESET(prePos));
                                Thread.Sleep(7000);
                                connect.FreshAckLock(false);
                            }

                        }

                    );
                    t.Start();
                    Task.WhenAll(t).ContinueWith(s =>
                    {

                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                    });


                }
            }
            else if (Conn.mode == 1)
            {
                if (name.Equals(EMP))
                {
                    MessageBox.Show("Current preset is empty !");
                }
                else
                {
                    //启动Loaing
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    Task.Factory.StartNew(
                        () =>
                        {
                            //更改ack锁为true
                            danteConn.FreshAckLock(true);
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                            Thread.Sleep(1000);
                            danteConn.NotifySendThread(command.CMD_LOAD_PRESET(prePos));
                            danteConn.CheckResend(4, command.CMD_LOAD_PRESET(prePos), 8000);
                        }

                    );
                }

            }
        }

        //发送Pc加载预置数据
        public void SendLoadPcPreset(String content, Device device)
        {
            // Sends a whole preset taken from the given Device object instead of a stored slot.
            // Mode 0 sends it, waits 5 s, sends the volume priority, then releases the ack lock
            // and ends the loading state.
            Preset preset = device.preset;
            chManager.loadMsg = content;
            //启动Loaing
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
            if (Conn.mode == 0)  
            {
                Task.Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            connect.FreshAckLock(true);
                            ConsoleUtil.Log("local load send device name====" + device.DeviceName);
                                connect.NotifySendThread(command.CMD_PC_PRESET_LOAD(device));
                            Thread.Sleep(5000);
                            //设置优先级
                            connect.NotifySendThread(command.CMD_VOL_PRIORITY(device.VolPriority));
                            Thread.Sleep(1000);
                            connect.FreshAckLock(false);
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                        }
                        catch (Exception Exc)
                        {
                            ConsoleUtil.Log(Exc.StackTrace.ToString());
                        }
                    }
                );

            }
            else if (Conn.mode == 1)
            {
                // Mode 1 splits the preset into 9 pieces with GetCutSendData code 93, built
                // against devManager.curDevice. After posting 609 it waits 1 s on the calling
                // thread and then runs the queue with executeMulTimer(93).
                danteConn.FreshAckLock(true);
                byte[] buff = command.CMD_PC_PRESET_LOAD(device);
                danteConn.changeBool(20, true);
                for (int i = 0; i < 9; i++)
                {
                    danteConn.AddCmd(command.GetCutSendData(devManager.curDevice, 93, buff, i));
                }
                try
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                    Thread.Sleep(1000);
                    danteConn.executeMulTimer(93);
                }
                catch (Exception e) { ConsoleUtil.Log(e.StackTrace.ToString()); }
            }
        }

        //判断是否预置位为空
        public Boolean IsEmptyPre(int pos, Preset preset)
        {
            // A slot counts as empty when its trimmed name equals its table prefix followed by
            // EMP, the same form the offline rename in the 91 handler produces for a name.
            String empty = preset.PRE_FIX_TAB[pos] + EMP;

            String devPre = preset.devPreNames[pos].Trim();
            if (empty.Equals(devPre))
                return true;
            else
                return false;

        }
        //加载预置
        private void loadBtn_Click(object sender, RoutedEventArgs e)
        {


            // rdPos picks the source. DEV loads a slot stored on the device. Any other value loads
            // a preset file from the PC.
            if (rdPos == DEV)
            {
                if (Conn.mode == 2)
                {
                    MessageBox.Show("This operation is not possible in Demo mode.");
                }
                else
                {
                    Preset preset = device.preset;
                    if (prePos >= 0)
                    {
                        if (MessageBox.Show("Do you want to load preset-->" + preset.devPreNames[prePos].Trim() + " ?", "Preset Load", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            if (Conn.mode == 0)
                            {
                                if (connect.conn)
                                {
                                    SendLoadDevicePreset(prePos);
                                }
                            }
                            else if (Conn.mode == 1)
                            {
                                Command.Is_Loading = true;
                                SendLoadDevicePreset(prePos);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Please select one preset to load first !");
                    }

                }

            }
            else
            {
                openDlg.InitialDirectory = presetPath;
                openDlg.Filter = strFilter;
                openDlg.CheckFileExists = true;
                if (openDlg.ShowDialog() == true)
                {
                    String fileName = openDlg.FileName;
                    ConsoleUtil.Log("load file name is " + fileName);
                    if (File.Exists(fileName))
                    {
                        // The preset name is the last path segment minus its last 5 characters,
                        // which is the length of ".MCSP". Example: "Stage.MCSP" gives "Stage".
                        String[] fnametemp = fileName.Split('\\');
                        String strtemp = fnametemp[fnametemp.Length - 1];
                        String strp = strtemp.Substring(0, strtemp.Length - 5); //预置名
                        ConsoleUtil.Log("strp=========" + strp);
                        // The file holds a serialized Device. Only its channels and MuteAll are
                        // copied into the current device. The current device is then sent (mode 0
                        // only while connected, mode 1 always), or every page is told to refresh.
                        Device tdevice = FileIOUtility.ReadFromBinaryFile<Device>(fileName);
                        device.CurPresetName = strp;//剩下的预置名
                        //复制读取的设备信息到当前设备
                        device.ResetChannel(tdevice);

                        device.MuteAll = tdevice.MuteAll;
                        ConsoleUtil.Log("load-----muteall====" + device.MuteAll);
                        for (int i = 0; i < device.chNames.Length; i++)
                        {
                            Console.WriteLine("device channel  ==i===" + i + "====" + device.strChNames[i]);
                        }

                        if (Conn.mode == 0)
                        {
                            if (connect.conn)
                            {
                                SendLoadPcPreset(LOAD_PRE, device);
                            }
                            else
                            {
                            }
                        }
                        else if (Conn.mode == 1)
                        {
                            Command.Is_Loading = true;
                            SendLoadPcPreset(LOAD_PRE, device);
                        }
                        else
                        {
                            //发送命令重新刷新界面
                            SendMsg2AllPageForRecall();

                        }

                    }
                    else
                    {
                        // Runs only when the chosen path no longer exists after the dialog has
                        // closed.
                        MessageBox.Show("Dismatch the factory presets,maybe the file has been damaged!");
                    }
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Recall发送刷新界面消息
        /// </summary>
        public void SendMsg2AllPageForRecall()
        {
            // Posts code 96 to each listed page name so each can reread the current device. This
            // page's own 96 case does nothing.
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
        }
        //保存预置
        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            // For DEV, saving is left to SavePresetWindow, whose result arrives later as message
            // 91 and is sent by SendSavePreset. For PC, the device is serialized to the chosen
            // file.
            if (rdPos == DEV)
            {
                if (Conn.mode == 2)
                {
                    MessageBox.Show("This operation is not possible in Demo mode.");
                }
                else
                {

                    SavePresetWindow savePre = new SavePresetWindow();
                    savePre.ShowDialog();
                }

            }
            else
            {
                saveDlg.InitialDirectory = presetPath;
                saveDlg.Filter = strFilter;
                saveDlg.OverwritePrompt = true;
                // Clearing FileName stops the previous file name being offered again.
                saveDlg.FileName = "";

                if (saveDlg.ShowDialog() == true)
                {
                    String fileName = saveDlg.FileName;
                    // The channel and DCA names are copied from devManager into the device first,
                    // so they are included in the file.
                    device.copyDeviceName(devManager.strChNames);
                    device.copyDcaName(devManager.strDcaNames);
                    FileIOUtility.WriteToBinaryFile<Device>(fileName, device, false);
                    ConsoleUtil.Log("========save mute all==========="
                        + device.MuteAll
                        + "=======device name===="
                        + device.DeviceName);

                }


            }


        }

        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {

            // The confirmation shows devPreNames[prePos], but the command uses preset.devPrePos.
            // Both are set together in pLstBox_SelectionChanged. Mode 1 shows the loading state
            // and waits with CheckResend key 6 and a 4000 timeout.
            if (Conn.mode == 2)
            {
                MessageBox.Show("Current mode is demo , no real device to delete");
            }
            else if (prePos < 0)
            {
                MessageBox.Show("Please select one preset to delete first !");
            }
            else
            {
                Preset preset = device.preset;
                int pos = preset.devPrePos;
                if (MessageBox.Show("Do you want to Delete preset-->" + preset.devPreNames[prePos].Trim() + " ?", "Preset Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    //删除命令
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            connect.NotifySendThread(command.CMD_DELETE_PRESET(pos));
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        chManager.loadMsg = "Delete Now...";
                        //启动Loaing
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                        danteConn.NotifySendThread(command.CMD_DELETE_PRESET(pos));
                        danteConn.CheckResend(6, command.CMD_DELETE_PRESET(pos), 4000);
                    }


                }
                else
                {

                }
            }

        }

        //判断是否除ASCLL编码外的字符
        public Boolean isInAscllRange(String name)
        {
            char[] arr = name.ToCharArray();
            for (int i = 0; i < arr.Length; i++)
            {
                int ch = Convert.ToInt32(arr[i]);
                if (ch >= 0x20 && ch <= 0x7E)
                {
                    return true;
                }
                else if (i == arr.Length - 1)
                {
                    return false;
                }

            }

            return true;

        }

        private void itemRadio_Click(object sender, RoutedEventArgs e)
        {
            // The radio Tag holds DEV (0) or PC (1). The delete button is shown only for DEV,
            // because a PC file cannot be deleted from here.
            RadioButton rb = sender as RadioButton;
            int pos = Convert.ToInt16(rb.Tag);
            rdPos = pos;
            deleteBtn.Visibility = (pos == DEV) ? Visibility.Visible : Visibility.Hidden;


        }

        private void checkBtn_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is the channel index 0 to 11, and the box state is stored as 1 or 0 in
            // CpSelection.
            CheckBox cb = sender as CheckBox;
            int pos = Convert.ToInt16(cb.Tag);
            device.CpSelection[pos] = cb.IsChecked == true ? 1 : 0;
            //设置底层存储
        }

        //识别导出设备状态
        public void IdentyExpStatus(int pos)
        {
            // Only positions below 24 are watched. The task checks devManager.expStatus[pos] once
            // a second, up to 150 times. If the slot is still unconfirmed after that, it clears
            // the export status, ends the loading state and reports the failure.
            if (pos < 24)
            {
                Task.Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            //轮询时间段150s
                            for (int i = 0; i < 150; i++)
                            {

                                Thread.Sleep(1000);
                                if (devManager.expStatus[pos])
                                {
                                    break;
                                }
                            }
                            if (!devManager.expStatus[pos])
                            {
                                ConsoleUtil.Log("false current expos=======" + pos);

                                devManager.ClearExpStatus();
                                //取消Exporting
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                CommonUtil.Echo(this, new Action(() =>
                                {
                                    ConsoleUtil.Log("Show msg IdentyImpStatuss=======");
                                    MessageBox.Show("Export all presets to device fail , please check and try again !");

                                }));
                            }
                        }
                        catch (Exception e)
                        {


                            ConsoleUtil.Log(e.StackTrace.ToString());
                        }

                    }


                    );

            }

        }

        //识别导入设备状态
        public void IdentyImpStatus(int mode, int pos)
        {
            // Position 24 is never watched. The timeout is 50 s for mode 0 and 120 s for mode 1.
            // Any other mode leaves it at 0, so the loop is skipped and the status is checked only
            // once.
            int time = 0;
            if (pos != 24)
            {
                Task.Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            if (mode == 0)
                            {
                                time = 50000;
                            }
                            else if (mode == 1)
                            {
                                time = 120000;

                            }
                            //轮询时间段
                            var waitWatch = System.Diagnostics.Stopwatch.StartNew();
                            while (waitWatch.ElapsedMilliseconds < time)
                            {
                                Thread.Sleep(1);
                                // The loop checks impStatus every millisecond and stops as soon as
                                // the slot is confirmed.
                                if (device.impStatus[pos])
                                {
                                    break;
                                }
                            }
                            if (!device.impStatus[pos])
                            {
                                // On timeout the DanteConn lock and queue are cleared, meters
                                // resume and the loading state ends. Is_Import is cleared inside
                                // the same Echo callback that shows the message.
                                ConsoleUtil.Log("false current impos=======" + pos);
                                //取消阻塞
                                danteConn.FreshAckLock(false);
                                danteConn.ClearAll();
                                ControlMeterSend(1);

                                //取消Importing
                                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                                CommonUtil.Echo(this, new Action(() =>
                                {
                                    ConsoleUtil.Log("Show msg IdentyImpStatuss=======");
                                    MessageBox.Show("Import all presets to device fail , please check and try again !");
                                    Command.Is_Import = false;
                                }));
                            }

                        }
                        catch (Exception e)
                        {


                            ConsoleUtil.Log(e.StackTrace.ToString());
                        }

                    }


                    );

            }


        }


        //刷新list列表状态
        public void FreshCheckStatus(int pos)
        {
            // The checkbox at pos is the copy source itself. It is greyed out, unchecked and
            // disabled, and its CpSelection entry is set to 0. Every other box is enabled again.
            for (int i = 0; i < listChecks.Count; i++)
            {

                if (i == pos)
                {
                    listChecks[i].Opacity = 0.7;
                    listChecks[i].IsChecked = false;
                    listChecks[i].IsEnabled = false;
                    device.CpSelection[i] = 0;
                }
                else
                {
                    listChecks[i].Opacity = 1.0;
                    listChecks[i].IsEnabled = true;
                }
            }

        }

        //更新所有项
        public void UpdateSelectALL(int flag, int pos)
        {
            // Sets every target except the source channel pos. flag 1 checks them and any other
            // value unchecks them.
            for (int i = 0; i < listChecks.Count; i++)
            {

                if (i != pos)
                {
                    listChecks[i].IsChecked = (flag == 1 ? true : false);
                    device.CpSelection[i] = flag == 1 ? 1 : 0;
                }

            }

        }

        //checkbtn全选 或取消
        private void BtnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // CopyAllSel flips between 0 and 1, so each click alternates between selecting all
            // targets and clearing them. device.CopyPos is passed through as the channel to skip.
            device.CopyAllSel = device.CopyAllSel == 0 ? 1 : 0;
            UpdateSelectALL(device.CopyAllSel, device.CopyPos);
        }

        //发送复制命令
        public void SendCopyPreset(String content)
        {
            // CMD_COPY gets the channel within its group, 0 for input or 1 for output, and the
            // target array. Example: CopyPos 13 (OUT02) sends channel 1 with group 1. Mode 0 holds
            // the ack lock for 3 s. Mode 1 relies on CheckResend key 7 with a 4000 timeout.
            chManager.loadMsg = content;
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
            if (Conn.mode == 0)
            {
                Task t = new Task(
                    () =>
                    {
                        connect.FreshAckLock(true);
                        connect.NotifySendThread(command.CMD_COPY(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12, device.CopyPos < 12 ? 0 : 1, device.CpSelection));
                        Thread.Sleep(3000);
                        connect.FreshAckLock(false);
                    }

                );
                t.Start();
                Task.WhenAll(t).ContinueWith(c =>
                {
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
                });

            }
            else if (Conn.mode == 1)
            {
                danteConn.FreshAckLock(true);
                danteConn.NotifySendThread(command.CMD_COPY(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12, device.CopyPos < 12 ? 0 : 1, device.CpSelection));
                danteConn.CheckResend(7, command.CMD_COPY(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12, device.CopyPos < 12 ? 0 : 1, device.CpSelection), 4000);
            }

        }
        //启动复制
        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            // At least one target must be selected. Mode 0 while connected and mode 1 send the
            // copy to the device. Mode 0 offline and mode 2 copy locally through StartCopy and
            // post 502/509 to GainPage.
            if (IsSelectCheck())
            {
                if (MessageBox.Show("Are you sure to copy?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {

                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            SendCopyPreset(COPY_PRE);
                        }
                        else
                        {
                            //客户端苛求实时性
                            StartCopy();
                            //刷新界面
                            //告知其他界面刷新
                            CommonUtil.sendMsgWithoutData("GainPage", 502, 509, 0);
                        }

                    }
                    else if (Conn.mode == 1)
                    {
                        SendCopyPreset(COPY_PRE);

                    }
                    else
                    {
                        StartCopy();
                        //刷新界面
                        //告知其他界面刷新
                        CommonUtil.sendMsgWithoutData("GainPage", 502, 509, 0);
                    }

                }


            }
            else
            {
                MessageBox.Show("Please Select One Checkbox Channel To Copy ! ", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        //导入Memory到Dev
        private void Import_Memory_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The whole memory file replaces expBuffer. ContinueSendImpMsg and SendCutImpToDevice
            // later cut it into EXP_LENGHT slices, so the file must be long enough for every slice
            // they read.
            if (Conn.mode == 2)
            {
                MessageBox.Show("This operation is not possible in Demo mode.");
            }
            else
            {
                openMemDlg.InitialDirectory = memoryPath;
                openMemDlg.Filter = FILE_MEMORY_Filter;
                openMemDlg.CheckFileExists = true;
                if (openMemDlg.ShowDialog() == true)
                {
                    String fileName = openMemDlg.FileName;
                    ConsoleUtil.Log("load file name is " + fileName);
                    if (File.Exists(fileName))
                    {
                        int len = (int)IOBinaryOperation.fileLength(fileName);
                        ConsoleUtil.Log("filelen read==========" + len);
                        device.expBuffer = IOBinaryOperation.readBinaryFile(fileName, len);
                        if (Conn.mode == 0)
                        {
                            if (connect.conn)
                            {
                                SendImport2Dev();

                            }
                        }
                        else if (Conn.mode == 1)
                        {
                            SendImport2Dev();

                        }

                    }
                    else
                    {
                        MessageBox.Show("Dismatch the Memory file,maybe the file has been damaged!");
                    }

                }
                else
                {
                }

            }

        }

        //从Device导出到Pc
        private void ExportDevBtn_Click(object sender, RoutedEventArgs e)
        {

            // Export starts only after the user confirms. Mode 0 starts it only while connected,
            // mode 1 always.
            if (Conn.mode == 2)
            {
                MessageBox.Show("This operation is not possible in Demo mode.");
            }
            else
            {
                if (MessageBox.Show("Exporting all presets to PC may take several minutes. Continue?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            SendExport2Dev();
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        SendExport2Dev();

                    }


                }


            }

        }

        //发送导入到设备命令
        public void SendImport2Dev()
        {
            //阻止命令发送和导入互相冲突
            Command.Is_Import = true;
            // Import state is reset before anything is sent: slot index 0, resend counter 0 and
            // every per-slot status cleared. Is_Import is set first so other commands hold back
            // during the import.
            device.impPos = 0;
            //置0操作终止
            devManager.resendTotal = 0;
            device.ClearImpStatus();
            chManager.loadMsg = "Importing: 0%";
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
            if (Conn.mode == 0)
            {
                connect.FreshAckLock(true);

                byte[] datas = new byte[EXP_LENGHT];
                Array.Copy(device.expBuffer, 0, datas, 0, EXP_LENGHT);
                // In mode 0 slice 0 is sent here directly, after the busy command and an 800 ms
                // pause. The watchdog started by 599 gets argument 1. Later slices follow from
                // message 106 through ContinueSendImpMsg.
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 599, 1);

                //发送忙
                connect.NotifySendThread(Command.getInstance().CMD_Busy());
                Thread.Sleep(800);
                //发送命令
                connect.NotifySendThread(command.CMD_IMPORT_2_DEV(device, datas));
                //开启定时器监测

                connect.CheckResend(105, command.CMD_IMPORT_2_DEV(device, datas), 45000);

            }
            else if (Conn.mode == 1)
            {
                // Mode 1 locks DanteConn and starts the chunked send with isStart true, so the
                // clear-buffer burst goes out before slice 0.
                danteConn.FreshAckLock(true);
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, 599, 1);
                Start2SendImp(true, false, 0);

            }
        }

        /// <summary>
        /// 开始发送导入数据
        /// </summary>
        /// <param name="isStart">是否是第一次发送</param>
        public void Start2SendImp(bool isStart, bool isResend, int pos)
        {
            //更改ack锁为true
            danteConn.FreshAckLock(true);
            // On the first send it posts 609, waits 1 s and sends 4 clear-buffer commands. A
            // resend sends one more clear-buffer. Every call then sends two busy commands 800 ms
            // apart before the slice, all on a background task.
            Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                        if (isStart)
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                            Thread.Sleep(1000);
                            //发送前4个clearbuff 清空申请缓冲区
                            danteConn.NotifySendMulThread(command.CMD_CLEAR_BUFF(device), 4);
                        }
                        if (isResend)
                        {
                            danteConn.NotifySendMulThread(command.CMD_CLEAR_BUFF(device));
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            //发送忙
                            danteConn.NotifySendThread(Command.getInstance().CMD_Busy());
                            Thread.Sleep(800);
                        }
                        //发送分段导入数据包
                        SendCutImpToDevice(pos);
                    }
                    catch (Exception e) { ConsoleUtil.Log(e.StackTrace.ToString()); }
                }
            );
        }

        //控制meter发送
        public void ControlMeterSend(int flag)
        {
            // Sets MeterFlag and sends CMD_STOP_METER on the device at curDevPos in listMainDev,
            // and does nothing when curDevPos is negative. In mode 0 nothing happens unless
            // connected. Every call in this page passes 1.
            Device dev = null;
            int pos = devManager.curDevPos;
            if (pos >= 0)
            {

                dev = devManager.listMainDev[pos];
            }
            if (dev != null)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        dev.MeterFlag = flag;
                        connect.NotifySendThread(command.CMD_STOP_METER(flag));
                    }
                }
                else if (Conn.mode == 1)
                {

                    dev.MeterFlag = flag;
                    danteConn.NotifySendMulThread(command.CMD_STOP_METER(flag));
                }
            }
        }



        /// <summary>
        /// 发送分段导入到Device
        /// </summary>
        /// <param name="index">index</param>
        public void SendCutImpToDevice(int index)
        {
            // Splits slice index of expBuffer into 10 chunks with GetCutSendData code 105 and
            // queues all of them. Only the first chunk is sent directly, and CheckResend key 31
            // with a 17000 timeout watches it.
            byte[] datas = new byte[EXP_LENGHT];
            byte[] firstCmd = null;
            Array.Copy(device.expBuffer, index * EXP_LENGHT, datas, 0, EXP_LENGHT);
            for (int i = 0; i < 10; i++)
            {
                byte[] cmd = command.GetCutSendData(device, 105, datas, i);
                if (i == 0)
                {
                    // Chunk 0 gets the device ids and code 105 written into bytes 32, 33 and 35.
                    // CheckSum must run after these writes, or the checksum would cover the old
                    // bytes.
                    cmd[32] = (byte)device.HDevId;
                    cmd[33] = (byte)device.LDevId;
                    cmd[35] = 105;
                    Command.CheckSum(ref cmd);
                }
                if (i == 0)
                    firstCmd = cmd;
                danteConn.AddCmd(cmd);
            }
            danteConn.NotifySendThread(firstCmd);
            danteConn.CheckResend(31, firstCmd, 17000);
        }

        //默认预存选择
        private void Cus_Select_Click(object sender, RoutedEventArgs e)
        {
            // Sets the chosen slot as the custom preset, which must be a real slot that is not
            // empty. Mode 0 while connected and mode 1 send it with the current power-on flag.
            // Mode 0 offline and mode 2 only show the name.
            Preset preset = device.preset;
            String str = "";
            if (prePos != -1)
            {
                String name = preset.sendDevPreNames[prePos];
                if (name.Equals(EMP))
                {
                    str = "Preset should not be empty !";
                    MessageBox.Show(str);
                }
                else
                {
                    String opName = preset.devPreNames[prePos];
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            //发送消息 阻塞UI线程会引起接受线程G掉
                            connect.NotifySendThread(command.CMD_DEF_POWER(device.PowOnOff, prePos));

                        }
                        else
                        {
                            FreshCusPreset(opName);
                        }

                    }
                    else if (Conn.mode == 1)
                    {
                        danteConn.NotifySendMulThread(command.CMD_DEF_POWER(device.PowOnOff, prePos));
                    }
                    else
                    {
                        FreshCusPreset(opName);
                    }

                }

            }
            else
            {
                str = "Please select one preset first !";
                MessageBox.Show(str);
            }


        }

        //刷新精彩预置发送
        public void FreshCusPreset(String name)
        {

            tb_cus_pre.Text = name;
        }
        //设置默认打开预置
        private void Def_Pre_On_Boot_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the power-on flag and sends it with preset.cusPrePos. Only mode 2 repaints
            // the button here. In the other modes the 166 handler or the next visibility change
            // repaints it from device.PowOnOff.
            Preset preset = device.preset;
            //禁止发送Empty设置
            if (tb_cus_pre.Text == EMP_DEF)
            {
                MessageBox.Show("Default Preset should not be empty !");
            }
            else
            {
                device.PowOnOff = device.PowOnOff == 0 ? 1 : 0;
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.CMD_DEF_POWER(device.PowOnOff, preset.cusPrePos));
                    }
                }
                else if (Conn.mode == 1)
                {

                    danteConn.NotifySendMulThread(command.CMD_DEF_POWER(device.PowOnOff, preset.cusPrePos));
                }
                else
                {
                    FreshDefBootBtn(device.PowOnOff);
                }


            }

        }

        //刷新默认开机预置
        public void FreshDefBootBtn(int flag)
        {
            // Brush 6 marks the power-on preset as enabled (flag 1) and brush 5 as disabled (any
            // other value).
            defBootBtn.Background = BrushUtil.GetBrush(flag == 1 ? 6 : 5);
        }
        //默认预置输入事件

        private void Tb_cus_pre_TextInput(object sender, TextChangedEventArgs e)
        {
            // device stays null until initData runs, so text changes raised before that point are
            // ignored. Once the box shows EMP_DEF, the power-on flag is forced to 0.
            if (device == null) return;
            if (tb_cus_pre.Text == EMP_DEF)
            {
                //默认未打开
                device.PowOnOff = 0;
                FreshDefBootBtn(device.PowOnOff);
            }
        }

        //加载默认预置
        private void DefBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the custom slot through SendLoadDevicePreset, but only if cusPrePos is set and
            // the box does not show EMP_DEF.
            Preset preset = device.preset;
            if (preset.cusPrePos >= 0)
            {
                if (tb_cus_pre.Text.Equals(EMP_DEF))
                {
                    MessageBox.Show("Please set one custom preset first !");
                }
                else
                {
                    if (MessageBox.Show("Do you want to load the default preset ?", "Custom Preset", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        if (Conn.mode == 0)
                        {
                            if (connect.conn)
                            {
                                SendLoadDevicePreset(preset.cusPrePos);

                            }

                        }
                        else if (Conn.mode == 1)
                        {
                            SendLoadDevicePreset(preset.cusPrePos);

                        }
                    }

                }
            }
            else
            {
                MessageBox.Show("Please set one custom preset first !");
            }


        }

        //检测所有导入点是否成功为DanteConn准备
        public void CheckDanteImpToDevice(int pos)
        {
        }

        //发送导出命令
        public void SendExport2Dev()
        {

            // Starts the export at slot 0. Later slots are requested from ContinueSendExpMsg when
            // message 102 arrives. Mode 0 clears the previous export status before requesting and
            // watching slot 0.
            chManager.loadMsg = "Exporting: 0%";
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
            if (Conn.mode == 0)
            {

                if (connect.conn)
                {
                    devManager.ClearExpStatus();
                    connect.NotifySendThread(command.CMD_EXP_TO_PC(0));
                    //开启定时器监测是否导出成功
                    IdentyExpStatus(0);
                }

            }
            else if (Conn.mode == 1)
            {

                // Mode 1 locks DanteConn, resets its send position and queues the slot 0 request.
                // After posting 609 and waiting 1.5 s, the task runs the queue on the long timer
                // with key 102 and 5000 ms.
                danteConn.FreshAckLock(true);
                danteConn.curSendPos = 0;
                byte[] cmd = command.CMD_EXP_TO_PC(0);
                danteConn.AddCmd(cmd);

                Task.Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 609, 0);
                            Thread.Sleep(1500);
                            danteConn.executeMulLongTimer(102, 5000L);
                        }
                        catch (Exception e) { ConsoleUtil.Log(e.StackTrace.ToString()); }
                    }

                );


            }

        }

        public string GetFinishPercent(int pos)
        {
            // Uses Preset_Count + 1 steps, which counts the final slice. Example: pos 3 gives 4 /
            // 17 * 100 = 23.52..., and the digits before the dot give "23%".
            int allPos = Preset_Count + 1;
            double curPos = pos + 1;
            string info = (curPos / allPos * 100).ToString();
            return info.Split('.')[0] + "%";
        }

        public bool IsSelectCheck()
        {
            // Returns true at the first CpSelection entry equal to 1 among the first
            // listChecks.Count entries, and false when none is set.
            bool flag = false;

            for (int i = 0; i < listChecks.Count; i++)
            {
                if (device.CpSelection[i] == 1)
                {
                    flag = true;

                    break;
                }
                else if (i == listChecks.Count - 1)
                {
                    flag = false;
                }
            }
            return flag;
        }

        //开始复制
        public void StartCopy()
        {
            // Copies locally without the device. Each selected target i is mapped into the same
            // group as the source: i for inputs, 12 + i for outputs. Example: CopyPos 14 with
            // CpSelection[5] set calls CopyData2Channel(14, 17).
            for (int i = 0; i < device.CpSelection.Length; i++)
            {
                if (device.CpSelection[i] == 1)
                {
                    int index = device.CopyPos < 12 ? i : 12 + i;
                    device.CopyData2Channel(device.CopyPos, index);
                }
            }
        }

    }
}
