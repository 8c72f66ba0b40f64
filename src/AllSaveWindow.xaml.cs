/*
 * Builds a window that gathers devices into one row per supported device type, then either saves
 * their presets to a file or loads presets from a prepared list back onto the devices. init sets
 * things up in a fixed order: the shared singletons and the message receiver come first, then the
 * rows, then each row's device list, and the save or load process starts last. Background tasks
 * pace commands to each device with sleeps. Each task reports progress by posting window messages
 * back to this window, and WindowMsg_receiverWndProc turns those messages into status, hint-text
 * and enabled-state updates. The Dante paths block on the shared lockEvent after each device, and
 * an acknowledgement message or closing the window releases that wait.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommLibrary;
using CSFileIO;
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.Util;
using Microsoft.Win32;
using Lib.Controls;

namespace LanleVio
{
    public partial class AllSaveWindow : MetroWindow
    {
        /// <summary>
        /// Mode values for the type field; the save/load choice made at construction steers almost
        /// every method below.
        /// </summary>
        public const int SAVE = 0;
        public const int LOAD = 1;
        /// <summary>
        /// Results of checkSum, also used as indexes into MSG_INFOS, so their values must stay 0, 1
        /// and 2 in the same order as those messages.
        /// </summary>
        public const int NO_DEV = 0;
        public const int ALL_DEV = 1;
        public const int SOME_DEV = 2;

        /// <summary>
        /// Row status codes stored in AllPresetBean.Status. The same numbers also travel as phase
        /// codes in FRESH_HINT messages, where FreshHintText maps them to hint strings.
        /// </summary>
        public const int SUC = 2;
        public const int SAVING = 1;
        public const int EMP = 0;
        public const int NO_NEED = 3;
        public const int PARTIAL = 4;
        public const int LOADING = 5;
        /// <summary>
        /// Title for each row's DeviceType, taken from one of the *_MENU arrays chosen by
        /// devManager.logo in initDefaultData.
        /// </summary>
        public string[] names;
        #region members
        /// <summary>
        /// Indexed by the NO_DEV/ALL_DEV/SOME_DEV result of checkSum when the user asks to save.
        /// </summary>
        public String[] MSG_INFOS = {"No device info ready , Please try to refresh or check!",
                                    "All devices infos are ready ! Are you sure to save now ? ",
                                    "Partial devices infos are ready , Are you sure to save now ? "};
        public string STR_SAVE_TITLE= "Save All Presets";
        public string STR_LOAD_TITLE = "Load All Presets";
        /// <summary>
        /// Hint texts chosen by FreshHintText from the phase code carried in a FRESH_HINT message.
        /// </summary>
        public  string STR_SAVE = "All presets are saving..Do not close this window..";
        public  string STR_LOAD = "Loading presets to device..Do not close this window..";
        public string STR_END_SAVE = "Finish ! Check whether all the presets are saved success";
        public string STR_END_LOAD = "Finish ! Check whether all the presets are loaded success";
        public string STR_CHECK_LOAD = "Check if the prepare deivce id is the same as current scan online !";
        /// <summary>
        /// Folder under the application base directory, created by initDirectory and offered as the
        /// starting folder of the save dialog.
        /// </summary>
        public string presetPath = AppDomain.CurrentDomain.BaseDirectory + "all";
        /// <summary>
        /// Each menu array lines up by index with imgIds, so entry i of the chosen menu names the
        /// same row that imgIds[i] identifies.
        /// </summary>
        public string[] TORDEDEX_MENU = new string[] { "TMX-808A", "TMX-200RPM", "TMX-200RVA", "TMX-1000RVC", "TMX-100D" ,"TMX-200RIO"};
        public string[] FOX_MENU = new string[] { "MPX-4088", "MPX-400MIC", "MPX-430VS", "MPX-420V", "MPX-460P", "MPX-410ES" };
        public string[] BRIDEFEN_MENU = new string[] { "DZ-MATRIX", "DZ-MICDESK", "DZ-CTL2OUT", "DZ-CTL", "DZ-PAD", "DZ-BOX22" };
        public string[] MELDARIA_MENU = new string[] { "M-8080D", "M-800RM", "M-802RC", "M-800RC", "M-800RCT", "M-822IO" };
        public string[] OEM_MENU = new string[] { "MATRIX A8", "RPM-200", "RVA-200", "RVC-1000", "RVC-100D", "RIO-200" };
        /// <summary>
        /// Entry i is both the AppId that device lists are matched against for row i and the key
        /// passed to GetDeviceImg for that row's image.
        /// </summary>
        public int[] imgIds= { 6, 8, 10, 9, 33, 11 };
        SaveFileDialog saveDlg;
        public DeviceManager devManager;
        public SaveStatus saveStatus;
        public DanteConn danteConn;
        public Connect connect;
        public Command command;
        public ChannelManager chManager;
        public ReceiveConverter recConverter;
        MessageReceiver m_MsgRecver;
        ReceiveConverter converter;
        public int total;
        /// <summary>
        /// SAVE or LOAD; the parameterless constructor leaves it at 0, which is SAVE.
        /// </summary>
        public int type;
        public bool isShow;
        /// <summary>
        /// Recalled devices collected by OpenSaveDialog and written to the chosen file as a single
        /// list.
        /// </summary>
        public List<Device> saveListDevs;
        /// <summary>
        /// Created inside the recall task itself, so it stays null until that task starts; the
        /// visibility handler checks for null before cancelling.
        /// </summary>
        private CancellationTokenSource canTokenSource;
        private CancellationToken canToken;
        /// <summary>
        /// Blocks the background worker after a command that needs an acknowledgement;
        /// FreshLockEvent signals it from the message handler or from the Closed handler.
        /// </summary>
        private AutoResetEvent lockEvent;
        #endregion
        /// <summary>
        /// Leaves type at its default of 0, so the window opens in SAVE mode.
        /// </summary>
        public AllSaveWindow()
        {
            InitializeComponent();
            init();
        }
        /// <summary>
        /// type must be set before init runs, because the rows, the title, the button texts and the
        /// started process all read it.
        /// </summary>
        public AllSaveWindow(int type)
        {
            this.type = type;
            InitializeComponent();
            init();
        }


        /// <summary>
        /// initData must run before initEvent, since it creates m_MsgRecver. initDefaultData must
        /// run before FreshMainDev, since it creates the rows that FreshMainDev fills with devices.
        /// </summary>
        public void init()
        {
            initDirectory();
            initData();
            initEvent();
            initDefaultData();
            FreshMainDev();
            FreshDataGrid();
            StartProcess();
            FreshControlType(type);
        }

        /// <summary>
        /// Relabels the last grid column and the submit button for the mode, and hides the refresh
        /// button in LOAD mode.
        /// </summary>
        public void FreshControlType(int type)
        {
            dataGrid.Columns[dataGrid.Columns.Count - 1].Header = type==SAVE?"Save Status" : "Load Status";
            btn_submit.Content =type==SAVE? "Save to pc" : "Load to device";
            btn_refresh.Visibility = type == SAVE ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Turns acknowledgement locking on or off in whichever transport is active. The Ethernet
        /// side is only touched while it is connected.
        /// </summary>
        public void ResetAck(bool flag)
        {
            if (Conn.mode == Conn.ETH)
            {
                if (connect.conn)
                {
                    connect.FreshAckLock(flag);
                }
            }
            else if (Conn.mode == Conn.DANTE)
            {
                danteConn.FreshAckLock(flag);
            }
        }

        //初始化文件夹
        public void initDirectory()
        {
            // A failure to create the folder is only logged; the save dialog then simply opens
            // without that folder.
            try
            {
                if (!System.IO.Directory.Exists(presetPath))
                {
                    System.IO.Directory.CreateDirectory(presetPath);
                }
            }
            catch (Exception)
            {
                ConsoleUtil.Log("presetPath異常==" + presetPath);
            }
        }

        public void initEvent()
        {
            // Routes messages posted to this window's receiver name into
            // WindowMsg_receiverWndProc.
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
        }
     
        /// <summary>
        /// Runs when the window is shown and when it is hidden.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisible = (bool)e.NewValue;
            if (isVisible)
            {
                ResetAck(true);
            }
            else
            {
                // Stops a running recall task at its next device check; the task itself restores
                // the previous device before it returns.
                if (canTokenSource != null) canTokenSource.Cancel();
                ResetAck(false);
                // Gives the command builder and the receive converter back the device that was
                // selected in the main window before this window retargeted them.
                if (devManager.curDevPos >= 0)
                {
                    RestorePreDevice();
                }               
                // Releases the meter lock on the main window, which the Dante recall and load
                // loops set for each device.
                CommonUtil.sendMsgWithoutData("MainWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)DanteMeter.STOP_METER_S, (int)LockStatus.UNLOCK);
                ConsoleUtil.Log("IS UnVisible.....");
            }
        }

        /// <summary>
        /// Sends a stop-meter command with flag 0 to the currently selected device on a worker
        /// task. Any exception is logged rather than thrown.
        /// </summary>
        public void CloseAllMeter()
        {
              Task.Factory.StartNew(() => {
                try
                {
                    if (Conn.mode == Conn.ETH)
                    {
                        if (connect.conn)
                        {
                            if (devManager.curDevPos >= 0)
                            {
                                Device device = devManager.listMainDev[devManager.curDevPos];
                                device.MeterFlag = 0;
                                connect.NotifySendThread(command.CMD_STOP_METER(0));
                            }
                        }
                    }
                    else if (Conn.mode == Conn.DANTE)
                    {
                         // The Dante branch indexes listMainDev with curDevPos without checking it
                         // first, so it relies on a device being selected.
                         Device device = devManager.listMainDev[devManager.curDevPos];
                               device.MeterFlag = 0;
                               danteConn.NotifySendMulThread(command.CMD_STOP_METER(0));
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                  
                }
            });
        }
        /// <summary>
        /// 窗口消息处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {

            // Only WM_IS_OTHER_WINDOW is handled here. Its payload is a COPYDATASTRUCT whose
            // preWph selects the action and whose preWpl carries that action's value.
            if (e.Message == (int)DMsg.WM_IS_OTHER_WINDOW)
            {
                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                // Copies the structure that lParam points to into managed memory before reading
                // its fields.
                mystr = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, mytype);
                switch (mystr.preWph)
                {
                    case (int)SaveAllPre.FRESH_STATUS:
                        // Status updates are ignored unless a save-all or load-all session is
                        // active; the Closed handler clears both flags.
                        if (devManager.isSaveAll||devManager.isLoadALL)
                        {
                            FreshAllData();
                            FreshDataGrid();
                        }
                        break;
                    case (int)SaveAllPre.FRESH_HINT:
                        int status = mystr.preWpl;
                      // Controls are re-enabled only for the end-of-phase codes: SAVING, posted
                      // when the recall task ends, and NO_NEED, posted when a load task ends. EMP
                      // and SUC start a phase and disable them.
                      bool flag=  status==SAVING||status==NO_NEED;
                        FreshHintText(status);
                        FreshEnable(flag);
                        ShowFinishMessage(status);
                        ShowFinishAllText();
                        break;
                    // The device acknowledged a queued Dante command: drop what is still queued,
                    // clear the pending resend flag, and release the worker waiting on lockEvent.
                    case (int)SaveAllPre.FRESH_ACK_LOCK:
                        int desMode = mystr.preWpl;
                        danteConn.ClearAll();
                        ChangeBoolFlag(desMode);
                        FreshLockEvent();
                        break;
                }

            }
        }


        /// <summary>
        /// Clears at most one resend flag per call, checking RPM_FRESH_STATUS before RPM_LOAD.
        /// These are the two flags the RVA/RVC1000 and RPM200 load branches set before they wait.
        /// </summary>
        public void ChangeBoolFlag(int cmdType)
        {
            if(danteConn.getResendFlag((int)DevCmdType.RPM_FRESH_STATUS))
            {
                danteConn.changeBool((int)DevCmdType.RPM_FRESH_STATUS, false);
            }
            else if(danteConn.getResendFlag((int)DevCmdType.RPM_LOAD))
            {
                danteConn.changeBool((int)DevCmdType.RPM_LOAD, false);
            }
        }
        /// <summary>
        /// Shows a message box only at the end of a load (NO_NEED). The end of a save is reported
        /// through the hint text alone.
        /// </summary>
        public void ShowFinishMessage(int num)
        {

            if (num == NO_NEED)
                MessageBox.Show(STR_END_LOAD);

        }
        //恢复可操作
        public void FreshEnable(bool flag)
        {
           
                // Disabling the grid as well stops row selections while a task is still sending
                // commands.
                btn_submit.IsEnabled = flag;
                btn_refresh.IsEnabled = flag;
                dataGrid.IsEnabled = flag;

                btn_submit.Opacity = flag ? 1 : 0.5;
                btn_refresh.Opacity = flag ? 1 : 0.5;
        }
        /// <summary>
        /// For every row except the last, counts devices marked recalled (SAVE) or loaded (LOAD)
        /// and rebuilds DevSucNames from the DevNames entry at the same index. For example, with 3
        /// devices and 2 marked, SucNum is 2 and Status is PARTIAL.
        /// </summary>
        public void FreshAllData()
        {

            // The loop bound Count - 1 leaves out the last row, whose initial status
            // initDefaultData sets apart from the rest.
            for (int j = 0; j < devManager.allPreLists.Count - 1; j++)
            {
                int num = 0;
                devManager.allPreLists[j].DevSucNames.Clear();
                int devRealNum = devManager.allPreLists[j].DevList.Count;
                if (devRealNum > 0)
                {
                    for (int k = 0; k < devManager.allPreLists[j].DevList.Count; k++)
                    {
                        Device device = devManager.allPreLists[j].DevList[k];
                        if (type == SAVE)
                        {
                            if (device.IsRecall)
                            {
                                num++;
                                // DevNames is built in FreshMainDev in the same order as DevList,
                                // so index k names device k.
                                devManager.allPreLists[j].DevSucNames.Add(devManager.allPreLists[j].DevNames[k]);
                            }

                        }
                        else
                        {
                            if (device.IsLoad)
                            {
                                num++;
                                devManager.allPreLists[j].DevSucNames.Add(devManager.allPreLists[j].DevNames[k]);
                            }
                        }


                        // Rewritten on every pass, so after the loop it holds the final count.
                        devManager.allPreLists[j].SucNum = num;
                    }
                    // Rows with no devices are skipped above and keep their previous status. Rows
                    // with devices become SUC when all are done, PARTIAL when some are, and
                    // otherwise show the in-progress code for the mode.
                    if (num == devRealNum)
                    {
                        devManager.allPreLists[j].Status = SUC;
                    }
                    else
                    {
                        if (devManager.allPreLists[j].SucNum > 0)
                        {

                            devManager.allPreLists[j].Status = PARTIAL;
                        }
                        else
                        {
                            // When no device is done yet, the row shows SAVING in SAVE mode and
                            // LOADING in LOAD mode.
                            devManager.allPreLists[j].Status = type == SAVE?SAVING:LOADING;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Repeats the counting of FreshAllData but maps the counts to final states, so rows with
        /// zero done, including empty rows, become EMP. It then repaints the grid.
        /// </summary>
        public void ShowFinishAllText()
        {
            for (int j = 0; j < devManager.allPreLists.Count - 1; j++)
            {
                int num = 0;
                int devRealNum = devManager.allPreLists[j].DevList.Count;
                for (int k = 0; k < devManager.allPreLists[j].DevList.Count; k++)
                {
                    Device device = devManager.allPreLists[j].DevList[k];
                    if (type == SAVE)
                    {
                        if (device.IsRecall)
                        {
                            num++;
                        }
                    }
                    else
                    {
                        if (device.IsLoad)
                        {
                            num++;
                        }
                    }
                }
                // For example, 0 of 2 gives EMP, 1 of 2 gives PARTIAL, and 2 of 2 gives SUC.
                if (num == 0)
                {
                    devManager.allPreLists[j].Status = EMP;
                }
                else if (num > 0 && num < devRealNum)
                {
                    //部分保存
                    devManager.allPreLists[j].Status = PARTIAL;
                }
                else
                {
                    devManager.allPreLists[j].Status = SUC;
                }
            }
            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// Gathers every recalled device except those in the last row, asks the user to confirm,
        /// then writes the list to a chosen .MSPF file and closes the window.
        /// </summary>
        public void OpenSaveDialog()
        {
            int count = 0;
            int sum = 0;
            saveListDevs.Clear();
            // sum counts all devices and count counts only the recalled ones; checkSum compares
            // the two.
            for(int i=0;i<devManager.allPreLists.Count-1;i++)
            {
                sum += devManager.allPreLists[i].DevList.Count;
                for (int j = 0; j < devManager.allPreLists[i].DevList.Count; j++)
                {
                    Device device = devManager.allPreLists[i].DevList[j];
                    if (device.IsRecall) {
                        // Copies the shared channel names into each saved device;
                        // devManager.strChNames must be at least as long as the device's own
                        // array.
                        for(int k=0;k< device.strChNames.Length;k++)
                        {
                            device.strChNames[k] = devManager.strChNames[k];
                        }
                        saveListDevs.Add(device);
                        count++;
                    }
                }
            }

            // For example, with sum 5: count 0 gives NO_DEV, and the method shows a notice and
            // returns; count 3 gives SOME_DEV; count 5 gives ALL_DEV.
            int dig = checkSum(sum,count);
            ConsoleUtil.Log("count========"+count+"=====sum=="+sum);
            if (dig == NO_DEV)
            {
                MessageBox.Show(MSG_INFOS[dig]);
                return;
            }
            else if (dig == ALL_DEV || dig == SOME_DEV)
            {

                // The same confirmation box serves a full and a partial save; only its text
                // differs.
                MessageBoxResult result = MessageBox.Show(MSG_INFOS[dig], "Save Online Device Presets", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                         saveDlg.InitialDirectory = presetPath;
                         // The filter label uses devManager.devName and limits the dialog to
                         // *.MSPF files.
                         saveDlg.Filter = devManager.devName + " SystemPreset File|*.MSPF";
                         saveDlg.OverwritePrompt = true;
                         saveDlg.FileName = "";
                         bool? flag = saveDlg.ShowDialog();
                         if (flag == true)
                         {
                              string filePath = saveDlg.FileName;
                             ConsoleUtil.Log("strp========="+filePath);
                            // The whole saveListDevs list goes into one file, and the window
                            // closes only after a file was chosen.
                            FileIOUtility.WriteToBinaryFile(filePath, saveListDevs, false);
                            this.Close();
                         }
                }
             
                    
            }
            
        }
      

        /// <summary>
        /// Returns NO_DEV for no recalled devices, ALL_DEV when every device is recalled, and
        /// SOME_DEV in between. A count above sum also falls through to NO_DEV.
        /// </summary>
        public int checkSum(int sum, int count)
        {
            if (count == 0)
                return NO_DEV;
            else if (count == sum)
            {
               
                return ALL_DEV;
            }
                
            else if (count > 0 && count < sum)
            {
               
                return SOME_DEV;
            }
               
            else return NO_DEV;
                   
                
        }

        //开始处理一些操作  
        public void StartProcess()
        {
            // SAVE mode starts the recall pass only over Ethernet or Dante. LOAD mode waits for
            // the submit button and only asks the user to check the device ids.
            if (type == SAVE)
            {
                if (Conn.mode == Conn.ETH || Conn.mode == Conn.DANTE)
                {
                      SendRecallDelay();
                }
            }
            else
            {
                FreshHintText(STR_CHECK_LOAD);
            }

        }

        /// <summary>
        /// Maps a FRESH_HINT phase code to hint text: EMP shows saving, SAVING shows save finished,
        /// SUC shows loading, and NO_NEED shows load finished. Any other code clears the hint.
        /// </summary>
        public void FreshHintText(int num)
        {
            string text = "";
            if (num == EMP)
                text = STR_SAVE;
            else if (num == SAVING)
                text = STR_END_SAVE;
            else if (num == SUC)
                text = STR_LOAD;
            else if (num == NO_NEED)
                text = STR_END_LOAD;
           
            tb_hint.Text = text;
           
            
        }

        /// <summary>
        /// Sets the hint text directly, bypassing the phase codes.
        /// </summary>
        public void FreshHintText(string text)
        {
            tb_hint.Text = text;
        }

        /// <summary>
        /// Recalls every device not yet marked as recalled, one device at a time on a background
        /// task. A continuation then signals the end of the save phase.
        /// </summary>
        public  void SendRecallDelay()
        {
            // Its first message disables the controls and shows the saving hint through the
            // message handler.
            Task recallTask = new Task(() => {
                
                CommonUtil.sendMsgWithoutData("AllSaveWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)SaveAllPre.FRESH_HINT, (int)EMP);
                // Each call replaces the token source, so a later cancel stops only the most
                // recent recall task.
                canTokenSource = new CancellationTokenSource();
                canToken = canTokenSource.Token;
                // For example, three devices not yet recalled take at least 2 + 3 × (4 + 1) = 17
                // seconds before the finishing message is sent.
                Thread.Sleep(2000);
                for (int i = 0; i < devManager.allPreLists.Count - 1; i++)
                {
                    if (devManager.allPreLists[i].DevList.Count > 0)
                    {
                        for (int j = 0; j < devManager.allPreLists[i].DevList.Count; j++)
                        {
                            Device device = devManager.allPreLists[i].DevList[j];
                     
                            //线程取消定义
                            if (canToken.IsCancellationRequested)
                            {
                                // Cancellation is checked before each device. On cancel the task
                                // restores the previously selected device and returns, and the
                                // continuation still runs.
                                RestorePreDevice();
                                ConsoleUtil.Log("终端线程");
                                return;
                            }
                                // Devices already marked recalled get no command, but they still
                                // take the 1-second pause below.
                                if (!device.IsRecall)
                                {
                                if (Conn.mode == Conn.ETH) {
                                    connect.NotifySendThread(command.CMD_RECALL(device));
                                }
                                else if (Conn.mode == Conn.DANTE)
                                {
                                    // Locks the main window's meter before each Dante recall; the
                                    // continuation unlocks it once the task finishes.
                                    CommonUtil.sendMsgWithoutData("MainWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)DanteMeter.STOP_METER_S, (int)LockStatus.LOCK);
                                    if (device.AppId==DeviceManager.RPM200_ID)
                                    {
                                        danteConn.NotifySendThread(command.CMD_RECALL(device));
                                    }
                                    else if (device.AppId == DeviceManager.RVC100D_ID)
                                    {
                                        // The RVC100D_ID branch also starts a 2000 ms resend check
                                        // for its recall acknowledgement. It then blocks until
                                        // FRESH_ACK_LOCK or closing the window signals lockEvent.
                                        danteConn.NotifySendThread(command.CMD_RECALL(device));
                                        danteConn.CheckResend((int)DevCmdType.RCT_RECALL_ACK, command.CMD_RECALL(device), 2000);
                                        lockEvent.WaitOne();
                                    }
                                    else
                                    {
                                        danteConn.NotifySendMulThread(command.CMD_RECALL(device));
                                    }                              
                                    ConsoleUtil.Log("发送Recall device id==="+ device.DeviceId);
                                }
                                  
                                   // A 4-second pause follows each recall that was sent, on top of
                                   // the 1-second pause taken for every device.
                                   Thread.Sleep(4000);
                                  }
                                
                                    Thread.Sleep(1000);
                                     
                        }

                    }
                }


            });
            recallTask.Start();
            // Runs after the task ends, including after a cancel: it unlocks the meter and posts
            // SAVING, which re-enables the controls and shows the save-finished hint.
            Task.WhenAll(recallTask)
               .ContinueWith(t => {
                   CommonUtil.sendMsgWithoutData("MainWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)DanteMeter.STOP_METER_S, (int)LockStatus.UNLOCK);
                   CommonUtil.sendMsgWithoutData("AllSaveWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)SaveAllPre.FRESH_HINT, (int)SAVING);
               });
        }

        /// <summary>
        /// Sets the meter flag on the selected device and sends a stop-meter command carrying that
        /// flag. It does nothing when no device is selected, or over Ethernet when not connected.
        /// </summary>
        public void ControlMeterSend(int flag)
        {
            Device device = null;
            int pos = devManager.curDevPos;
            if (pos >= 0)
            {
                device = devManager.listMainDev[pos];
                if (device != null)
                {
                    if (Conn.mode == Conn.ETH)
                    {
                        if (connect.conn)
                        {
                            device.MeterFlag = flag;
                            connect.NotifySendThread(command.CMD_STOP_METER(flag));
                        }
                    }
                    else if (Conn.mode == Conn.DANTE)
                    {
                        device.MeterFlag = flag;
                       danteConn.NotifySendMulThread(command.CMD_STOP_METER(flag));
                    }
                }
            }
        }
        /// <summary>
        /// Points the receive converter and the command builder back at the device selected in the
        /// main window. curDevPos must be a valid index into listMainDev.
        /// </summary>
        public void RestorePreDevice()
        {
            Device device = devManager.listMainDev[devManager.curDevPos];
            converter.FreshDevice(device);
            command.FreshDevice(device);
        }



        /// <summary>
        /// An AutoResetEvent wakes one waiting thread. If no thread is waiting, it stays signalled,
        /// so the next WaitOne returns at once.
        /// </summary>
        public void FreshLockEvent()
        {
            if(lockEvent!=null)
                lockEvent.Set();
        }
        #region
        //初始化数据
        public void initData()
        {
            // Starts unsignalled, so the first WaitOne in a worker blocks until a signal arrives.
            lockEvent = new AutoResetEvent(false);
            saveListDevs = new List<Device>();
            saveDlg = new  SaveFileDialog();
            chManager = ChannelManager.getInstance();
            recConverter = ReceiveConverter.getInstance();
            devManager=DeviceManager.getInstance();
            danteConn = DanteConn.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            // The receiver name is the same target name the background tasks post their FRESH_HINT
            // messages to.
            m_MsgRecver = new MessageReceiver("AllSaveWindow", null);
            converter = ReceiveConverter.getInstance();
        }


        /// <summary>
        /// After filling each row's DevList for the mode, clears both done flags on every device
        /// and builds DevNames as "name--id" in DevList order. FreshAllData depends on that order.
        /// </summary>
        public void FreshMainDev()
        {
            if (type == SAVE)
            {
                FreshSaveMainDev();
            }
            else
            {
                FreshLoadMainDev();
            }
            for (int j = 0; j < devManager.allPreLists.Count; j++)
            {
                ObservableCollection<String> preNames = new ObservableCollection<string>();
                AllPresetBean apBean = devManager.allPreLists[j];
                apBean.DeviceCount = apBean.DevList.Count();
                for (int i = 0; i < apBean.DevList.Count; i++)
                {
                    Device device = apBean.DevList[i];
                    // Resetting both flags means each window starts its save or load from scratch,
                    // with every device still to be sent.
                    device.IsRecall = false;
                    device.IsLoad = false;
                    preNames.Add(device.DeviceName + "--" + device.StrDevId);
                }

                apBean.DevNames = preNames;
            }
        }


        /// <summary>
        /// Places each prepared device into every row whose AppId matches it. Other connection
        /// modes leave the rows empty.
        /// </summary>
        public void FreshLoadMainDev()
        {
            //通道模式
            if (Conn.mode == Conn.ETH || Conn.mode == Conn.DANTE || Conn.mode == Conn.TEST)
            {
                ConsoleUtil.Log("------count===="+devManager.loadListDev.Count);

                for (int j = 0; j < devManager.loadListDev.Count; j++)
                {
                    for (int i = 0; i < devManager.allPreLists.Count; i++)
                    {
                        if (devManager.allPreLists[i].AppId == devManager.loadListDev[j].AppId)
                        {
                            devManager.allPreLists[i].DevList.Add(devManager.loadListDev[j]);
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Over Ethernet, only devices listed under the current device's IP are taken. Over Dante
        /// and in test mode, devices under every key of devMap are taken.
        /// </summary>
        public void FreshSaveMainDev()
        {
            //通道模式
            if (Conn.mode == Conn.ETH)
            {
                foreach (KeyValuePair<String, ObservableCollection<Device>> entry in devManager.devMap)
                {
                    Console.WriteLine(entry.Key + entry.Value);
                    ObservableCollection<Device> devices = entry.Value;
                    // Matches the map key against the current device's Ip, so curDevice must be
                    // set in this mode.
                    if (devManager.curDevice.Ip.Equals(entry.Key))
                    {
                        for (int j = 0; j < devices.Count; j++)
                        {
                            //过滤
                            for (int i = 0; i < devManager.allPreLists.Count; i++)
                            {
                                if (devManager.allPreLists[i].AppId == devices[j].AppId)
                                {
                                    devManager.allPreLists[i].DevList.Add(devices[j]);
                                }
                            }
                        }
                    }
                }
            }
            else if (Conn.mode == Conn.DANTE|| Conn.mode == Conn.TEST)
            {
                foreach (KeyValuePair<String, ObservableCollection<Device>> entry in devManager.devMap)
                {
                    Console.WriteLine(entry.Key + entry.Value);
                    
                    ObservableCollection<Device> devices = entry.Value;
                    for (int j = 0; j < devices.Count; j++)
                    {
                        //过滤
                        for (int i = 0; i < devManager.allPreLists.Count; i++)
                        {
                            if (devManager.allPreLists[i].AppId == devices[j].AppId)
                            {
                                devManager.allPreLists[i].DevList.Add(devices[j]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the grid from allPreLists, which initDefaultData bound as its ItemsSource.
        /// </summary>
        public void FreshDataGrid()
        {
            this.dataGrid.Items.Refresh();
        }

        #endregion

            #region  //关闭窗口事件
            /// <summary>
            /// Clearing the session flags makes a running load task return at its next device check
            /// and stops status refreshes. Clearing the Dante queue and signalling lockEvent frees
            /// a worker that is blocked waiting for an acknowledgement.
            /// </summary>
            private void MetroWindow_Closed(object sender, EventArgs e)
        {
            devManager.isSaveAll = false;
            devManager.isLoadALL = false;  
            danteConn.ClearAll();
            FreshLockEvent();
            // In LOAD mode, tells DeviceConfigPage that the load-all session has ended.
            if (type == LOAD)
                CommonUtil.sendMsgWithoutData("DeviceConfigPage", (int)DMsg.WM_IS_OTHER_WINDOW, (int)FileWph.LOAD_ALL_FINISH, 0);
            this.Close();
        }
        #endregion
        #region //选中项有所选择
        /// <summary>
        /// Only logs the selected grid row and the combo box index; nothing is stored.
        /// </summary>
        private void Item_Select_Change(object sender, SelectionChangedEventArgs e)
        {
            TComboBox com = sender as TComboBox;
            int pos= dataGrid.SelectedIndex;
            int selectPos = com.SelectedIndex;

            ConsoleUtil.Log("row======" + pos +"======sel=="+ selectPos);

        }
        #endregion



        #region
        //刷新和打开存储的按钮点击事件
        private void Btn_Click_Event(object sender, RoutedEventArgs e)
        {

           
            // A Tag equal to NO_DEV (0) reruns StartProcess. Any other Tag runs the submit action
            // for the mode: saving to the PC, or loading the prepared list onto the devices.
            Button btn = sender as Button;
            int pos = Convert.ToInt16(Convert.ToInt16(btn.Tag));
            if (pos == NO_DEV)
            {
                StartProcess();
            }
            else
            {
                if (type == SAVE)
                {
                    OpenSaveDialog();
                }
                else
                {
                    PrepareToSendLoadAllDevice(devManager.loadListDev);
                }
            }
        }
        #endregion
        //获取不同机型菜单Title 数据
        public string[] GetMenuNames(int logo)
        {
            // Picks the row titles for the logo, falling back to MELDARIA_MENU when the logo
            // matches none of the listed values.
            if (logo == DeviceManager.MELDARIA)
                return MELDARIA_MENU;
            else if (logo == DeviceManager.BRIDEFEN)
                return BRIDEFEN_MENU;
            else if (logo == DeviceManager.FOX)
                return FOX_MENU;
            else if (logo == DeviceManager.TORDEDEX)
                return TORDEDEX_MENU;
            else if (logo == DeviceManager.OEM)
                return OEM_MENU;
            return MELDARIA_MENU;
        }

        //初始化默认数据
        public void initDefaultData()
        {
            // Resets the shared DeviceManager state for a new session and builds one row per
            // supported type. names and imgIds must each hold at least SUPPROT_COUNT entries.
            names = GetMenuNames(devManager.logo);
            this.Title = type == SAVE ? STR_SAVE_TITLE : STR_LOAD_TITLE;
            // These flags gate the status refreshes in the message handler, and isLoadALL also
            // lets the load tasks run.
            devManager.isSaveAll = type==SAVE?true:false;
            devManager.isLoadALL = type==SAVE?false:true;
            // allPreLists lives in the shared DeviceManager, so rows left by an earlier window are
            // dropped here.
            devManager.allPreLists.Clear();
            saveListDevs.Clear();
            total = 0;
            for (int i = 0; i < DeviceManager.SUPPROT_COUNT; i++)
            {
                AllPresetBean apb = new AllPresetBean();
                apb.DeviceType = names[i];
                apb.AppId = imgIds[i];
                // Row index 5 starts as NO_NEED in SAVE mode and as NO_NEED + 3, which is 6, in
                // LOAD mode. Every other row starts as EMP.
                if(type==SAVE)
                    apb.Status =i==5?NO_NEED:EMP;
                else
                    apb.Status = i == 5 ?NO_NEED+3 : EMP;
                apb.image.Source = devManager.GetDeviceImg(imgIds[i]);
                apb.SelPos = 0;
                devManager.allPreLists.Add(apb);
            }
            this.dataGrid.ItemsSource = devManager.allPreLists;
        }
        //准备发送
        public void PrepareToSendLoadAllDevice(List<Device> devices)
        {
            // Over Ethernet, sends each device its load commands according to its AppId, pacing
            // them with fixed sleeps. A continuation then restores the previously selected device
            // and posts NO_NEED.
            if (Conn.mode == Conn.ETH)
            {
                // Remembers the main-window device so the continuation can hand it back to the
                // command builder and receive converter.
                if (devManager.curDevPos >= 0)
                {
                    devManager.preSelDev = devManager.listMainDev[devManager.curDevPos];
                }
                Task loadTask = new Task(() => {

                    // Posting SUC disables the controls and shows the loading hint.
                    CommonUtil.sendMsgWithoutData("AllSaveWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)SaveAllPre.FRESH_HINT, (int)SUC);
                    Thread.Sleep(500);
                    for (int i = 0; i < devices.Count; i++)
                    {
                        Device device = devices[i];
                        // command.FreshDevice runs before each command is built, so the builder
                        // targets this device rather than the one selected in the main window.
                        if (device.AppId == DeviceManager.A8_ID)
                        {
                            // Re-checked before each device, so closing the window stops the loop
                            // at the next device.
                            if (!devManager.isLoadALL)
                                return;
                            command.FreshDevice(device);
                            connect.NotifySendThread(command.CMD_PC_PRESET_LOAD(device));
                            Thread.Sleep(4000);
                        }
                        else if (device.AppId == DeviceManager.RPM200_ID)
                        {
                            // The RPM200_ID branch sends three commands 2 seconds apart: the basic
                            // settings, then the two zone tables.
                            if (!devManager.isLoadALL)
                                return;
                            command.FreshDevice(device);
                            connect.NotifySendThread(command.CMD_RM_BASIC(device, device.lockMode));
                            Thread.Sleep(2000);
                            connect.NotifySendThread(command.CMD_RM_ZONE(device, (int)DevCmdType.RM_ZONE));
                            Thread.Sleep(2000);
                            connect.NotifySendThread(command.CMD_RM_ZONE(device, (int)DevCmdType.RM_FW_ZONE));
                        }
                        else if (device.AppId == DeviceManager.RVA_200_ID || device.AppId == DeviceManager.RVC1000_ID)
                        {
                            if (!devManager.isLoadALL)
                                return;
                            command.FreshDevice(device);
                            connect.NotifySendThread(command.CMD_LOAD_RcPage(device, device.lockMode));
                            Thread.Sleep(4000);
                            connect.NotifySendThread(command.CMD_RECALL(device));
                        }
                        else if (device.AppId == DeviceManager.RVC100D_ID)
                        {
                            if (!devManager.isLoadALL)
                                return;
                            command.FreshDevice(device);
                            connect.NotifySendThread(command.CMD_LOAD_RCTPage(device, device.lockMode));
                            // The RVC100D_ID branch waits 12 seconds between loading the page and
                            // recalling it, compared with 4 seconds in the RVA/RVC1000 branch.
                            Thread.Sleep(12000);
                            connect.NotifySendThread(command.CMD_RECALL(device));
                            
                        }
                        // A 4-second gap follows every device, including devices whose AppId
                        // matched no branch.
                        Thread.Sleep(4000);
                    }

                });
                loadTask.Start();
                // The continuation runs however the task ended. It restores the main-window device
                // only when one was selected, then posts NO_NEED, which re-enables the controls
                // and shows the finish message box.
                Task.WhenAll(loadTask)
               .ContinueWith(t => {
                   if (devManager.curDevPos >= 0)
                   {
                       devManager.curDevice = devManager.preSelDev;
                       command.FreshDevice(devManager.preSelDev);
                       recConverter.FreshDevice(devManager.curDevice);
                   }
                   CommonUtil.sendMsgWithoutData("AllSaveWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)SaveAllPre.FRESH_HINT, (int)NO_NEED);
               });



            }
            else if (Conn.mode == Conn.DANTE)
            {
                // Over Dante, each device's load commands are split into chunks and queued. The
                // task then blocks on lockEvent until FRESH_ACK_LOCK or closing the window
                // releases it.
                if(devManager.curDevPos>=0)
                {
                    devManager.preSelDev = devManager.listMainDev[devManager.curDevPos];
                }
              
                Task loadTask = new Task(() => {

                    // Posting SUC disables the controls and shows the loading hint.
                    CommonUtil.sendMsgWithoutData("AllSaveWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)SaveAllPre.FRESH_HINT, (int)SUC);
                    Thread.Sleep(2000);
                    for (int i = 0; i < devices.Count; i++)
                    {
                        Device device = devices[i];
                        // Checked before any work on each device, so closing the window ends the
                        // loop.
                        if (!devManager.isLoadALL)
                            return;
                        // The shared channel names follow the device being loaded, so later
                        // command building sees that device's names.
                        devManager.strChNames = device.strChNames;
                        CommonUtil.sendMsgWithoutData("MainWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)DanteMeter.STOP_METER_S, (int)LockStatus.LOCK);
                        Thread.Sleep(1000);
                        ConsoleUtil.Log("current load Device===="+device.StrDevId);
                        // Devices already marked loaded are skipped, though the meter lock and the
                        // 1-second pause above still happen for them.
                        if (!device.IsLoad)
                        {
                            // Swaps in the matching device from DeviceManager's full list; when
                            // that returns null, the device is skipped without waiting.
                            device = devManager.GetDevFromAll(device);
                            if (device!=null)
                            {
                                ConsoleUtil.Log("start load Device===="+device.DeviceId);
                                if (device.AppId == DeviceManager.A8_ID)
                                {
                                    command.FreshDevice(device);
                                    byte[] cmds = command.CMD_PC_PRESET_LOAD(device);
                                    // The A8 preset load is queued as chunks 0 to 8 of the same
                                    // command buffer, cut by GetCutSendData under
                                    // PC_PERSET_RECALL.
                                    for (int k = 0; k < 9; k++)
                                    {
                                        danteConn.AddCmd(command.GetCutSendData(device, (int)DevCmdType.PC_PERSET_RECALL, cmds, k));
                                    }
                                    // Starts sending the queued chunks, then blocks until an
                                    // acknowledgement or closing the window signals lockEvent.
                                    danteConn.executeMulTimer((int)DevCmdType.PC_PERSET_RECALL, true);
                                    lockEvent.WaitOne();
                                }
                                else if (device.AppId == DeviceManager.RVA_200_ID || device.AppId == DeviceManager.RVC1000_ID)
                                {
                                    Thread.Sleep(2000);
                                    // Sets the RPM_FRESH_STATUS resend flag; ChangeBoolFlag clears
                                    // it when FRESH_ACK_LOCK arrives.
                                    danteConn.changeBool((int)DevCmdType.RPM_FRESH_STATUS, true);
                                    devManager.loadDev = device;
                                    command.FreshDevice(device);
                                    byte[] cmds = command.CMD_LOAD_RcPage(device, device.lockMode);
                                    for (int k = 0; k < 2; k++)
                                    {
                                        danteConn.AddCmd(command.GetCutSendData(device, (int)DevCmdType.PC_PERSET_RECALL, cmds, k));
                                    }
                                    danteConn.executeMulTimer((int)DevCmdType.PC_PERSET_RECALL, true);
                                    lockEvent.WaitOne();
                                }
                                else if (device.AppId == DeviceManager.RPM200_ID)
                                {
                                    Thread.Sleep(2000);
                                    //上锁解锁状态回复
                                    danteConn.changeBool((int)DevCmdType.RPM_LOAD, true);
                                    devManager.loadDev = device;
                                    command.FreshDevice(device);
                                    byte[] cmds1 = command.CMD_RM_BASIC(device, device.lockMode);
                                    byte[] cmds2 = command.CMD_RM_ZONE(device, (int)DevCmdType.RM_ZONE);
                                    byte[] cmds3 = command.CMD_RM_ZONE(device, (int)DevCmdType.RM_FW_ZONE);
                                    // Three commands of three chunks each, so nine entries are
                                    // queued before sending starts under RM_BASIC.
                                    for (int k = 0; k < 3; k++)
                                    {
                                        danteConn.AddCmd(command.GetCutSendData(device, (int)DevCmdType.RM_BASIC, cmds1, k));
                                    }
                                    for (int k = 0; k < 3; k++)
                                    {
                                        danteConn.AddCmd(command.GetCutSendData(device, (int)DevCmdType.RM_ZONE, cmds2, k));
                                    }
                                    for (int k = 0; k < 3; k++)
                                    {
                                        danteConn.AddCmd(command.GetCutSendData(device, (int)DevCmdType.RM_FW_ZONE, cmds3, k));
                                    }
                                    danteConn.executeMulTimer((int)DevCmdType.RM_BASIC, true);
                                    lockEvent.WaitOne();
                                }
                                else if (device.AppId == DeviceManager.RVC100D_ID)
                                {
                                    // The RVC100D_ID branch waits 14 seconds before queueing its
                                    // two chunks, and it starts sending without the second
                                    // argument the other branches pass.
                                    Thread.Sleep(14000);
                                    //重发被动恢复
                                    danteConn.changeBool((int)DevCmdType.RCT_LOAD, true);
                                    devManager.loadDev = device;
                                    command.FreshDevice(device);
                                    byte[] cmds = command.CMD_LOAD_RCTPage(device, device.lockMode);
                                    for (int k = 0; k < 2; k++)
                                    {
                                        danteConn.AddCmd(command.GetCutSendData(device, (int)DevCmdType.RCT_RECALL, cmds, k));
                                    }
                                    danteConn.executeMulTimer((int)DevCmdType.RCT_RECALL);
                                    lockEvent.WaitOne();
                                }
                                // A 3-second pause follows each device that was actually loaded.
                                Thread.Sleep(3000);
                            }

                        }
                    }

                });
                loadTask.Start();
                // Over Dante, the meter unlock is sent only when a main-window device was
                // selected. NO_NEED is posted in every case.
                Task.WhenAll(loadTask)
               .ContinueWith(t => {
                   if (devManager.curDevPos >= 0)
                   {
                       devManager.curDevice = devManager.preSelDev;
                       command.FreshDevice(devManager.preSelDev);
                       recConverter.FreshDevice(devManager.curDevice);
                       CommonUtil.sendMsgWithoutData("MainWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)DanteMeter.STOP_METER_S, (int)LockStatus.UNLOCK);
                   }
                  
                   CommonUtil.sendMsgWithoutData("AllSaveWindow", (int)DMsg.WM_IS_OTHER_WINDOW, (int)SaveAllPre.FRESH_HINT, (int)NO_NEED);
               });
            }
        }
    }


}
