/*
 * Drives an auto-mix settings page for the selected device: a power toggle, a slider for the
 * auto-mix time and twenty source buttons that switch individual channels in or out of
 * auto-mixing. Each user action first edits or copies the device's autoMix data, then, depending
 * on Conn.mode and the connection state, either sends a command built by Command or refreshes the
 * controls directly. Refreshes also arrive as window messages whose payload code picks which
 * controls to redraw. The constructor runs initData, initWidget and initEvent in that order,
 * because the button list and message receiver must exist before they are filled or subscribed.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;


namespace LanleVio.page
{
    /// <summary>
    /// AutoMixerPage.xaml 的交互逻辑
    /// </summary>
    public partial class AutoMixerPage : Page
    {
        /// <summary>
        /// Number of source buttons; it also sizes the value array sent by sourceLocalClick, so
        /// button indices must stay below it.
        /// </summary>
        public const int MAX = 20;
        private ChannelManager chManager;
        private Connect connect;
        private Command command;
        private DanteConn danteConn;
        private Device device;
        private DeviceManager devManager ;

        /// <summary>
        /// Filled in initWidget in name order, so position i holds the button for channel i and
        /// matches autoMix index i.
        /// </summary>
        public List<Button> listBtns;
        MessageReceiver m_MsgRecver;

        public AutoMixerPage()
        {
            InitializeComponent();
            init();
        }

        public void init()
        {
            initData();
            initWidget();
            initEvent();
        }

       

        public void initEvent()
        {
            this.autoMixerSder.OnKaCs_SliderValueChanged += new Cs_Slider.Cs_SliderValueChanged(onAutoMixerSliderValueChanged);//自动混音开关时间 value改变事件
            //接收窗体消息
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(this.WindowMsg_receiverWndProc);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.Visibility_Change_Event);
        }

        /// <summary>
        /// Only re-reads the device when the page becomes visible; the controls are not redrawn
        /// here.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                device = this.devManager.GetMainDev(this.devManager.curDevPos);
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only message 500 is handled; its lParam is marshalled as a COPYDATASTRUCT, and the
            // preWph field selects which refresh runs.
            if (e.Message == 500u)
            {
                COPYDATASTRUCT cOPYDATASTRUCT = default(COPYDATASTRUCT);
                Type typeFromHandle = cOPYDATASTRUCT.GetType();
                cOPYDATASTRUCT = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeFromHandle);
                switch (cOPYDATASTRUCT.preWph)
                {
                    case 134:
                        FreshAllBtn();
                        break;
                    case 87:
                        UpdateAutoMixerTime(device.autoMix.autoMixTime);
                        FreshBtnOnOffStatus();
                        break;
                    case 96:
                    // Codes 96 and 588 switch to the manager's current device, but only when
                    // curDevPos is not negative, and then redraw every control from it.
                    case 588:
                        {
                            if (devManager.curDevPos >= 0)
                            {
                                device = this.devManager.curDevice ;
                                UpdateAllData();
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Order of redraw is time, power state, then source buttons, all read from the current
        /// device.
        /// </summary>
        public void UpdateAllData()
        {
            UpdateAutoMixerTime(device.autoMix.autoMixTime);
            FreshBtnOnOffStatus();
            FreshAllBtn();
        }

        /// <summary>
        /// 自动混音时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void onAutoMixerSliderValueChanged(object sender, int value)
        {
            // The model is updated before any sending, so the outgoing command is built from the
            // new time.
            device.autoMix.autoMixTime = value;
            // Mode 0 with a live connection or mode 1 only sends the command and leaves the
            // controls as they are; mode 0 offline and any other mode show the value locally
            // instead.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_AutoMixer_Other());
                }
                else
                {
                    UpdateAutoMixerTime(value);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendThread(command.CMD_AutoMixer_Other());
            }
            else
            {
                UpdateAutoMixerTime(value);
            }
        }

        /// <summary>
        /// 更新自动混音时间
        /// </summary>
        /// <param name="value"></param>
        public void UpdateAutoMixerTime(int value)
        {
            autoMixerSder.ValueNum = value;
            // value indexes Duck_AcTime_Tables, so it must be within that table's range or an
            // exception is thrown.
            edActiveTime.Text = Tables.Duck_AcTime_Tables[value];
        }

        /// <summary>
        /// 初始化按钮
        /// </summary>
        public void initWidget()
        {
            String name = "";
            for (int i = 0; i < MAX; i++)
            {
                // Builds names sourceBtn0 through sourceBtn19, which must match the names given in
                // the XAML.
                name = String.Format("sourceBtn" + "{0}", i);
                Button btn = (Button)this.FindName(name);
                listBtns.Add(btn);
            }
        }

        public void initData()
        {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            m_MsgRecver = new MessageReceiver("AutoMixerPage", null);
            listBtns = new List<Button>();
            // curDevPos is read here once; the visibility handler and message codes 96 and 588
            // later replace this device.
            device = devManager.GetMainDev(this.devManager.curDevPos);
        }


        /// <summary>
        /// 参数设置中自动混音按钮触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoPowerBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            AutoMix autoMix = this.device.autoMix;
            int autoMixPower;
            // Toggles the power flag: any nonzero value becomes 0, and 0 becomes 1.
            if (device.autoMix.autoMixPower != 0){
                autoMixPower = 0;
            }else{
                autoMixPower = 1;
            }
            autoMix.autoMixPower  = autoMixPower;
            int str1 = this.device.autoMix.autoMixPower;
            if (Conn.mode == 0) {
                if (this.connect.conn) {
                    this.connect.NotifySendThread(command.CMD_AutoMixer_Other());
                    return;
                } 
                FreshBtnOnOffStatus();
                return;
            } 
            // Mode 1 uses NotifySendMulThread here, while the slider handler uses
            // NotifySendThread.
            if (Conn.mode == 1) {
                this.danteConn.NotifySendMulThread(command.CMD_AutoMixer_Other());
                return;
            }
            FreshBtnOnOffStatus();
        }

        /// <summary>
        /// 自动混音按钮刷新
        /// </summary>
        public void FreshBtnOnOffStatus()
        {
            int setVal = device.autoMix.autoMixPower;
            // A flag of 1 greys the slider and time text out through freshEnable.
            BrushUtil.FreshBtTextAndColorInvert(AutoPowerBtn, setVal, 6);
            freshEnable(autoMixerSder, setVal);
            freshEnable(edActiveTime, setVal);

        }
        #region 选择网络音源 逻辑控制

        /// <summary>
        /// 音源点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sourceLocalClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag holds the channel index; it must convert to Int16 and be below MAX.
            int index = Convert.ToInt16(btn.Tag);
            int currentValue = device.autoMix.autoMix[index];
            // The command carries all twenty flags, so the current values are copied and only the
            // clicked one is flipped.
            int[] setVals = new int[MAX];
            currentValue = currentValue == 0 ? 1 : 0;
            for (int i = 0; i < MAX; ++i)
            {
                if (i == index)
                {
                    setVals[i] = currentValue;
                }
                else
                {
                    setVals[i] = device.autoMix.autoMix[i];
                }
            }
            // A linked channel is switched with its partner; for example, if index 3 goes from 0
            // to 1 and GetLinkPos(3) gave 4, both setVals[3] and setVals[4] become 1.
            if (1 == device.m_ChanelEdit[index].link)
            {
                int pos = device.GetLinkPos(index);
                setVals[pos] = currentValue;
            }
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_AutoMixer(setVals));
                    return;
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_AutoMixer(setVals));
                return;
            }
            // Reached only when nothing was sent, that is mode 0 offline or a mode other than 0
            // and 1; the model and button colours are then changed locally, including the linked
            // partner.
            device.autoMix.autoMix[index] = currentValue;
            BrushUtil.FreshBtnColor(btn, currentValue, 6);
            if (1 == device.m_ChanelEdit[index].link)
            {
                int pos = device.GetLinkPos(index);
                device.autoMix.autoMix[pos] = currentValue;
                BrushUtil.FreshBtnColor(listBtns[pos], currentValue, 6);
            }
        }



        /// <summary>
        /// 声源刷新
        /// </summary>
        public void FreshAllBtn()
        {
            // Redraws all twenty buttons from the device's flags, so listBtns must already be
            // filled by initWidget.
            for (int i = 0; i < MAX; ++i)
            {

                BrushUtil.FreshBtnColor(listBtns[i], device.autoMix.autoMix[i], 6);
            }

        }

        #endregion

        public void freshEnable(FrameworkElement obj, int flag)
        {
            // A flag of exactly 1 disables the element and dims it to 0.7 opacity; every other
            // value enables it at full opacity.
            obj.IsEnabled = flag != 1;
            obj.Opacity = (flag == 1) ? 0.7 : 1;
        }

        /// <summary>
        /// Runs on page load and redraws every control from the device chosen in initData.
        /// </summary>
        private void AutoMix_Load(object sender, RoutedEventArgs e)
        {
            chManager = ChannelManager.getInstance();
            UpdateAllData();
        }
    }
}
