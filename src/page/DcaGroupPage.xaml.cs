/*
 * Shows and edits one of eight control groups of the main device at a time: which of 24 channel
 * buttons belong to it, its gain and its mute. Picking a group stores its index in
 * device.dcaGroup.dcaPos, and every handler reads that index. Channel toggles change only the
 * page's status copy until Set sends the whole assignment or, offline, copies it into the device
 * model. Gain and mute go through connect when Conn.mode is 0 and through danteConn when it is 1;
 * in any other mode they change only the model. Window messages from m_MsgRecver redraw parts of
 * the page from the model.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace LanleVio.page
{
    /// <summary>
    /// DcaGroupPage.xaml 的交互逻辑
    /// </summary>
    public partial class DcaGroupPage : Page
    {
        /// <summary>
        /// The eight group buttons, indexed by their Tag, so btnLists[i] shows
        /// devManager.strDcaNames[i].
        /// </summary>
        private List<Button> btnLists;
        /// <summary>
        /// The 24 channel buttons in Tag order: 0 to 11 sit under Input and 12 to 23 under Output,
        /// matching the indices of status.
        /// </summary>
        private List<Button> midLists;
        /// <summary>
        /// The two All boxes: cbs[0] covers status 0 to 11 and cbs[1] covers 12 to 23.
        /// </summary>
        private List<CheckBox> cbs;
        private Connect connect;
        private Command command;
        private DanteConn danteConn;
        private DeviceManager devManager;
        private ChannelManager chManager;
        private Device device;
        /// <summary>
        /// Receives window messages under the name "DcaGroupPage" and hands them to
        /// WindowMsg_receiverWndProc.
        /// </summary>
        MessageReceiver m_MsgRecver;
        /// <summary>
        /// Working copy of the shown group's channel assignment, one 0 or 1 per channel button; it
        /// is edited freely and reaches the device only through Btn_Set_Click.
        /// </summary>
        public int[] status;
        public DcaGroupPage()
        {
            InitializeComponent();
            InitData();
            Init();
            // InitDefault must run last, because FreshAll needs both the device fetched in
            // InitData and the button lists filled in Init.
            InitDefault();
        }

        public void InitData()
        {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            this.m_MsgRecver = new MessageReceiver("DcaGroupPage", null);
            this.m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            // The device is fetched once here and again whenever the page becomes visible, since
            // curDevPos may have changed while it was hidden.
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        public void Init()
        {
            status = new int[24];
            btnLists = new List<Button>();
            midLists = new List<Button>();
            cbs = new List<CheckBox>();
            string btnName = "";
            // The name pattern must match the XAML; FindName returns null for a missing name, and
            // the cast would then fail when the handler is attached.
            for (int i = 0; i < 8; i++)
            {
                btnName = string.Format("btn_{0}", i);
                Button btn = (Button)this.FindName(btnName);
                btn.Click += new RoutedEventHandler(Click_Event);
                btn.MouseDoubleClick += new MouseButtonEventHandler(Double_Click_Event);
                btnLists.Add(btn);
            }

            for (int i = 0; i < 24; i++)
            {
                btnName = string.Format("mid_{0}", i);
                Button btn = (Button)this.FindName(btnName);
                btn.Click += new RoutedEventHandler(Mid_Click_Event);
                midLists.Add(btn);
            }

            for (int i = 0; i < 2; i++)
            {
                btnName = string.Format("cb_{0}", i);
                CheckBox btn = (CheckBox)this.FindName(btnName);
                btn.Click += new RoutedEventHandler(Check_Click_Event);
                cbs.Add(btn);
            }

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Visibility_Change_Event);
            this.PreviewMouseLeftButtonUp += MouseLeftUpEvent;
            islider.OnKaCs_SliderValueChanged += ChanelSliderValue;
        }

        /// <summary>
        /// On mouse release after a slider drag, resends the last gain command kept in
        /// tempSendData, so the device ends on the final slider value.
        /// </summary>
        private void MouseLeftUpEvent(object sender, MouseButtonEventArgs e)
        {
            if (devManager.clickType == DeviceManager.DCA_GAIN)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn) connect.NotifySendThread(devManager.tempSendData);
                    // With connect, the sleep time is set even when no link is up.
                    connect.sleepTime = 80;
                }
                else if (Conn.mode == 1)
                {
                    // With danteConn the last command goes out through NotifySendMulThread with a
                    // count of 5.
                    danteConn.NotifySendMulThread(devManager.tempSendData, 5);
                    danteConn.sleepTime = 100;
                    // 700 ms later the slider is redrawn from the model on the UI thread. By then
                    // clickType has already been set to EMPTY below, so the redraw happens unless
                    // clickType is set again by a new action in that time.
                    Task.Factory.StartNew(()=> {
                        Thread.Sleep(700);
                        CommonUtil.Echo(this,()=> {
                            if (devManager.clickType == DeviceManager.EMPTY)
                            {
                                int dcaPos = device.dcaGroup.dcaPos;
                                ConsoleUtil.Log("start fresh Dca GAIN on action up.........."+ device.dcaGroup.dcaSlidePos);
                                UpdateSingleSlider(device.dcaGroup.gain[dcaPos]);
                            }

                        });
                    });
                }
            }
            // clickType is reset on every left-button release, so the gain refresh for message 185
            // is no longer held back.
            devManager.clickType = DeviceManager.EMPTY;
            ConsoleUtil.Log("Left Btn Up");
        }

        #region Dca Gain

        /// <summary>
        /// Runs for each slider change. It writes the raw gain into the model first, sends it at
        /// once, and keeps the command in tempSendData for MouseLeftUpEvent to resend.
        /// </summary>
        private void ChanelSliderValue(object sender, int value)
        {
            int dcaPos = device.dcaGroup.dcaPos;
            device.dcaGroup.gain[dcaPos] = value;
            byte[] cmdGain = command.CMD_DCA_GAIN(dcaPos, value);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(cmdGain);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendThread(cmdGain);
            }
            devManager.tempSendData = cmdGain;
            devManager.clickType = DeviceManager.DCA_GAIN;
            UpdateSingleSlider(value);
        }

        /// <summary>
        /// Raw gain maps to dB as 0.5 * gain - 80: for example 0 gives -80dB, 160 gives 0dB and 190
        /// gives 15dB.
        /// </summary>
        public void UpdateSingleSlider(int gain)
        {
            islider.ValueNum = gain;
            double curGain = (0.5 * gain) - 80;
            string value = string.Format("{0}dB", curGain);
            tbGain.Text = value;
        }

        #endregion

        public void InitDefault()
        {
            FreshAll(device.dcaGroup.dcaPos);
        }

        /// <summary>
        /// Loads the status row of the group in dcaPos into the page copy. The loop runs over the
        /// model row's length, so it must not be longer than the 24 entries of status.
        /// </summary>
        public void ResetStatus()
        {
            int dcaPos = device.dcaGroup.dcaPos;
            for (int i = 0; i < device.dcaGroup.status[dcaPos].Length; i++)
            {
                status[i] = device.dcaGroup.status[dcaPos][i];
            }
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler runs on both show and hide; the page is redrawn only when it becomes
            // visible.
            bool flag = (bool)e.NewValue;
            if (flag)
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                FreshAll(device.dcaGroup.dcaPos);
            }
        }

        private void Click_Event(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Tag holds "0" to "7" from the XAML, so _pos is the group index.
            int _pos = Convert.ToInt16(btn.Tag);
            // Every later handler reads the group from the model, so the new choice must be stored
            // before FreshAll.
            device.dcaGroup.dcaPos = _pos;
            FreshAll(_pos);
        }

        private void Double_Click_Event(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            int _pos = Convert.ToInt16(btn.Tag);
            // Opens NameWindow with argument 2 as a modal dialog, so this handler returns only
            // after the window closes.
            NameWindow dca_win = new NameWindow(2);
            dca_win.ShowDialog();
        }

        /// <summary>
        /// ResetStatus has to come before FreshAllMidStatus and FreshAllCheck, because both read
        /// the status copy it fills.
        /// </summary>
        public void FreshAll(int dcaPos)
        {
            ShowMidBtnVisual(dcaPos);
            FreshChangeDcaBtn(dcaPos);
            ResetStatus();
            FreshAllMidStatus();
            FreshAllCheck();
            FreshAllDcaName();
            FreshDcaMute(device.dcaGroup.mute[dcaPos]);
            UpdateSingleSlider(device.dcaGroup.gain[dcaPos]);
        }

        public void ShowMidBtnVisual(int dcaPos)
        {
            // When IsHitMusic is true, groups 0 to 3 show only the input channels and groups 4 to
            // 7 only the outputs. Hidden keeps the layout space, so the visible rows do not move.
            if (devManager.IsHitMusic())
            {
                if (dcaPos < 4)
                {
                    tb_title_input.Visibility = (Visibility)Visibility.Visible;
                    sp_input_1.Visibility = (Visibility)Visibility.Visible;
                    sp_input_2.Visibility = (Visibility)Visibility.Visible;

                    tb_title_output.Visibility = (Visibility)Visibility.Hidden;
                    sp_output_1.Visibility = (Visibility)Visibility.Hidden;
                    sp_output_2.Visibility = (Visibility)Visibility.Hidden;
                }
                else
                {
                    tb_title_input.Visibility = (Visibility)Visibility.Hidden;
                    sp_input_1.Visibility = (Visibility)Visibility.Hidden;
                    sp_input_2.Visibility = (Visibility)Visibility.Hidden;

                    tb_title_output.Visibility = (Visibility)Visibility.Visible;
                    sp_output_1.Visibility = (Visibility)Visibility.Visible;
                    sp_output_2.Visibility = (Visibility)Visibility.Visible;
                }
            }
            else
            {
                tb_title_input.Visibility = (Visibility)Visibility.Visible;
                sp_input_1.Visibility = (Visibility)Visibility.Visible;
                sp_input_2.Visibility = (Visibility)Visibility.Visible;

                tb_title_output.Visibility = (Visibility)Visibility.Visible;
                sp_output_1.Visibility = (Visibility)Visibility.Visible;
                sp_output_2.Visibility = (Visibility)Visibility.Visible;
            }
        }

        /// <summary>
        /// status is reloaded from the group in dcaPos, not from dcaPos the argument; only the name
        /// refresh uses the argument.
        /// </summary>
        public void FreshOneDcaSetting(int dcaPos)
        {
            ResetStatus();
            FreshAllMidStatus();
            FreshAllCheck();
            FreshOneDcaName(dcaPos);
        }


        public void FreshAllMidStatus()
        {
            for (int i = 0; i < status.Length; i++)
            {
                FreshChangeMidBtn(i, status[i]);
            }
        }

        public void FreshOneDcaName(int dcaPos)
        {
            btnLists[dcaPos].Content = devManager.strDcaNames[dcaPos];
            btnLists[dcaPos].ToolTip = devManager.strDcaNames[dcaPos];
        }

        public void FreshAllDcaName()
        {
            for (int i = 0; i < btnLists.Count; i++)
            {
                btnLists[i].Content = devManager.strDcaNames[i];
                btnLists[i].ToolTip = devManager.strDcaNames[i];
            }
        }

        /// <summary>
        /// Toggles one channel in the page copy only. If that channel has link 1, its partner from
        /// GetLinkPos gets the same state, so both ends of a linked pair always change together.
        /// </summary>
        private void Mid_Click_Event(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            int pos = Convert.ToInt16(btn.Tag);
            int flag = status[pos];
            status[pos] = flag == 0 ? 1 : 0;
            int linkPos = device.GetLinkPos(pos);
            int link = device.m_ChanelEdit[pos].link;
            if (link == 1)
            {
                status[linkPos] = status[pos];
            }
            // Only the All box of the half that holds the clicked channel can change, so only that
            // one is recounted.
            if (pos < 12)
            {
                FreshCheckBox(0, cbs[0]);
            }
            else
            {
                FreshCheckBox(12, cbs[1]);
            }
            FreshChangeMidBtn(pos, status[pos]);
            if (link == 1)
            {
                FreshChangeMidBtn(linkPos, status[pos]);
            }
        }

        public void FreshAllCheck()
        {
            FreshCheckBox(0, cbs[0]);
            FreshCheckBox(12, cbs[1]);
        }

        /// <summary>
        /// Checks the box only when all 12 entries from srcStart are 1; 11 of 12 leaves it
        /// unchecked. Any value other than 1 counts as unselected.
        /// </summary>
        public void FreshCheckBox(int srcStart, CheckBox cb)
        {
            int selectCnt = 0;
            int[] srcDatas = new int[12];
            Array.Copy(status, srcStart, srcDatas, 0, 12);
            for (int i = 0; i < srcDatas.Length; i++)
            {
                if (srcDatas[i] == 1)
                {
                    selectCnt++;
                }
            }
            if (selectCnt == 12)
            {
                cb.IsChecked = true;
            }
            else
            {
                cb.IsChecked = false;
            }
        }

        private void Check_Click_Event(object sender, RoutedEventArgs e)
        {
            var btn = sender as CheckBox;
            int pos = Convert.ToInt16(btn.Tag);
            FreshAllMidBtn(pos, btn.IsChecked);
        }

        /// <summary>
        /// Sets all 12 channels of one half to the box's state: pos 0 covers 0 to 11, anything else
        /// 12 to 23. A null IsChecked clears the half.
        /// </summary>
        public void FreshAllMidBtn(int pos, bool? check)
        {
            int start;
            int end;
            if (pos == 0)
            {
                start = 0;
                end = 12;
            }
            else
            {
                start = 12;
                end = 24;
            }
            for (int i = start; i < end; i++)
            {
                Button btn = midLists[i];
                status[i] = check == true ? 1 : 0;
                BrushUtil.FreshBtnColor(btn, check == true ? 1 : 0, 6);
            }
        }

        public void FreshChangeMidBtn(int pos, int flag)
        {
            Button btn = midLists[pos];
            BrushUtil.FreshBtnColor(btn, flag, 6);
        }

        /// <summary>
        /// Runs action on a worker task. MainWindow gets message 500 with last argument 1 first,
        /// and with 0 after the action and a 2-second pause. The first argument is not used in the
        /// shown code.
        /// </summary>
        public void DelayLoading(int time, Action action)
        {
            Task a = new Task(() =>
            {
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                action.Invoke();
                Thread.Sleep(2000);
            });
            a.Start();

            Task.WhenAll(new Task[] { a }).ContinueWith(t =>
            {
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 0);
            });
        }

        /// <summary>
        /// Sends the group's name, from strDcaNames, together with the whole status copy in one
        /// CMD_DCA_SET. When no device link is up, the assignment is only copied into the model.
        /// </summary>
        private void Btn_Set_Click(object sender, RoutedEventArgs e)
        {
            int dcaPos = device.dcaGroup.dcaPos;
            byte[] names = CommonUtil.ConverStr2ByteArray(devManager.strDcaNames[dcaPos]);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    chManager.loadMsg = "Setting...";
                    // Sending happens on a worker task, so the page stays responsive during the
                    // 2-second pause.
                    DelayLoading(2000, () =>
                    {
                        connect.NotifySendThread(command.CMD_DCA_SET(dcaPos, names, status));
                    });
                }
                else
                {
                    CopyData2Device();
                }
            }
            else if (Conn.mode == 1)
            {
                chManager.loadMsg = "Setting Dca...";
                CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                danteConn.NotifySendThread(command.CMD_DCA_SET(dcaPos, names, status));
                // danteConn gets the same command to send again, with 27 and 2000 as arguments, on
                // top of the immediate send.
                danteConn.CheckResend(27, command.CMD_DCA_SET(dcaPos, names, status), 2000); // 发送相关资料
            }
            else
            {
                CopyData2Device();
            }
        }

        /// <summary>
        /// Writes the page copy back into the model row of the current group; this is the only
        /// place status changes reach the model without the device.
        /// </summary>
        public void CopyData2Device()
        {
            int dcaPos = device.dcaGroup.dcaPos;
            for (int i = 0; i < status.Length; i++)
            {
                device.dcaGroup.status[dcaPos][i] = status[i];
            }
        }

        public void FreshChangeDcaBtn(int pos)
        {
            for (int i = 0; i < btnLists.Count; i++)
            {
                Button btn = btnLists[i];
                BrushUtil.FreshBtnColor(btn, i == pos ? 1 : 0, 6);
            }
        }
        /// <summary>
        /// Double-clicking empties the read-only gain box and makes it editable. Enter applies the
        /// typed value, and losing focus restores the stored one.
        /// </summary>
        private void edChanelDoubleClick(object sender, MouseButtonEventArgs e)
        {
            tbGain.Clear();
            tbGain.IsReadOnly = false;
            tbGain.Foreground = Brushes.Black;
            tbGain.Background = Brushes.White;
            tbGain.Focus();
        }

        /// <summary>
        /// Always shows the model gain again, so text that was typed but not applied with Enter is
        /// dropped.
        /// </summary>
        private void ichEd_LostFocus(object sender, RoutedEventArgs e)
        {
            int dcaPos = device.dcaGroup.dcaPos;
            tbGain.Background = Brushes.Transparent;
            tbGain.Foreground = Brushes.Black;
            tbGain.IsReadOnly = true;
            tbGain.Text = GetGainValue(device.dcaGroup.gain[dcaPos]);
            ConsoleUtil.Log("lost foucs................" + tbGain.Text);
        }

        private void ichEd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int dcaPos = device.dcaGroup.dcaPos;
                double curGain = 0;
                string preGain = tbGain.Text.Trim();
                // Input that does not parse as a number is ignored; the box is still locked again
                // below.
                if (Double.TryParse(preGain, out curGain))
                {
                    // Bounds -80 and 15 are passed to CommonUtil.checkAvalibleInput; the result is
                    // then turned back into raw gain.
                    double _curGain = CommonUtil.checkAvalibleInput(curGain, -80, 15);
                    // Inverse of the display mapping, truncated by the int cast. For example
                    // -6.3dB gives 73.7 * 2 = 147.4, which becomes 147 and is shown as -6.5dB.
                    int gain = (int)((_curGain + 80) * 2);
                    // The model takes the new gain before any send, so in every mode later redraws
                    // show it.
                    device.dcaGroup.gain[dcaPos] = gain;
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            // When a command is sent, the slider and text are not redrawn here;
                            // they change only when UpdateSingleSlider runs elsewhere, such as
                            // after message 185.
                            connect.NotifySendThread(command.CMD_DCA_GAIN(dcaPos, gain));
                        }
                        else
                        {
                            UpdateSingleSlider(gain);
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        danteConn.NotifySendMulThread(command.CMD_DCA_GAIN(dcaPos, gain));
                    }
                    else
                    {
                        UpdateSingleSlider(gain);
                    }
                }
                tbGain.IsReadOnly = true;
                tbGain.Background = Brushes.Transparent;
                tbGain.Foreground = Brushes.Black;
            }
        }

        public string GetGainValue(int gain)
        {
            double curGain = (0.5 * gain) - 80;
            return string.Format("{0}dB", curGain);
        }

        /// <summary>
        /// Flips the current group's mute between 0 and 1. When a command is sent, the model and
        /// the button are left as they are; without a link they are changed locally.
        /// </summary>
        private void Dca_Mute_Event(object sender, RoutedEventArgs e)
        {
            int dcaPos = device.dcaGroup.dcaPos;
            byte[] order = null;
            int flag = 0;
            flag = device.dcaGroup.mute[dcaPos] == 0 ? 1 : 0;
            order = command.CMD_DCA_Mute(dcaPos, flag);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(order);
                }
                else
                {
                    device.dcaGroup.mute[dcaPos] = flag;
                    FreshDcaMute(flag);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.sleepTime = 100;
                danteConn.NotifySendMulThread(order, 10);
            }
            else
            {
                device.dcaGroup.mute[dcaPos] = flag;
                FreshDcaMute(flag);
            }
        }

        public void FreshDcaMute(int flag)
        {
            // A mute of 1 gives brush 1; any other value gives brush 5.
            btn_dca_mute.Background = flag == 1 ? BrushUtil.GetBrush(1) : BrushUtil.GetBrush(5);
        }

        public void FreshAllTbLostFocus()
        {
            int dcaPos = device.dcaGroup.dcaPos;
            System.Windows.Input.Keyboard.ClearFocus();
            tbGain.IsReadOnly = true;
            tbGain.Text = GetGainValue(device.dcaGroup.gain[dcaPos]);
        }

        /// <summary>
        /// Only message 500 is handled. Its lParam is read as a COPYDATASTRUCT, preWph chooses what
        /// to redraw and preWpl carries a group index.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == 500)
            {
                COPYDATASTRUCT cds = new COPYDATASTRUCT();
                Type type = cds.GetType();
                cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, type);
                int pos;
                switch (cds.preWph)
                {
                    case 184:
                        pos = (int)cds.preWpl;
                        FreshOneDcaSetting(pos);
                        break;
                    case 186:
                        pos = (int)cds.preWpl;
                        // A mute update for a group that is not shown is ignored; the model still
                        // holds it for when that group is picked.
                        if (pos == device.dcaGroup.dcaPos)
                        {
                            FreshDcaMute(device.dcaGroup.mute[pos]);
                        }
                        break;
                    case 109:
                        int dcaPos = (int)cds.preWpl;
                        FreshOneDcaName(dcaPos);
                        break;
                    case 96:
                        FreshAll(device.dcaGroup.dcaPos);
                        break;
                    case 185:
                        pos = (int)cds.preWpl;
                        ConsoleUtil.Log("ready to fresh the dca gain....");
                        // A gain update is skipped while clickType is not EMPTY, so a slider drag
                        // is not moved under the user. Otherwise the slider is redrawn from the
                        // model 600 ms later, and only if the group is still the shown one.
                        if (devManager.clickType== DeviceManager.EMPTY)
                        {
                            Task.Factory.StartNew(() => {
                                try
                                {
                                    Thread.Sleep(600);
                                    CommonUtil.Echo(this, () => {
                                        if (pos == device.dcaGroup.dcaPos)
                                        {
                                            UpdateSingleSlider(device.dcaGroup.gain[pos]);
                                        }
                                    });
                                }
                                catch (Exception ex)
                                {
                                    // Any exception in the delayed redraw is caught here and goes
                                    // no further.
                                    ex.StackTrace.ToString();
                                }
                            });
                        }
                        break;
                    case 800:
                        FreshAllTbLostFocus();
                        break;
                }
            }
        }
    }
}
