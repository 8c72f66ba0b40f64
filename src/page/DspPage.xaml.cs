/*
 * Drives a WPF page that edits one channel of the current main device. It covers the parametric EQ
 * (an FFT curve plus per-band spinners, type combos and bypass checkboxes), the gate and
 * compressor parameters, delay, sensitivity, polarity, 48V, channel linking and a volume-priority
 * flag. Construction runs initData, initWidget and initEvent in that order: singletons and empty
 * lists first, then named controls collected into index-aligned lists, then event hooks. Most edit
 * handlers write into device.m_ChanelEdit[device.chPos] and then branch on Conn.mode: mode 0 sends
 * through Connect when connected, mode 1 sends through DanteConn, and any other mode updates the
 * linked partner and the controls locally. Window messages (code 500 with a sub-code, or 501)
 * redraw parts of the page from the model, and drag gestures keep their last command in
 * devManager.tempSendData so mouse-up can send it again.
 */
using FFT;
using Lib.Controls;
using EQParam = FFT.EQParam;
using LanleVio.bean;
using LanleVio.common;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommLibrary;

namespace LanleVio.page
{
    /// <summary>
    /// DspPage.xaml 的交互逻辑
    /// </summary>
    public partial class DspPage : Page
    {
        #region 成员变量

        /// <summary>
        /// Multiplier used by caculateDelayStr when flag is 1: the millisecond value is multiplied
        /// by 343.5 and divided by 1000, so 100 ms becomes 34.35 in the tbDelayM text.
        /// </summary>
        public const double DELAY_CONST_M = 343.5;

        /// <summary>
        /// Label for the type value 0 that selects the gate side; FreshAllGateComp,
        /// FlatGateCompData and the button Tags use the literal 0 for it.
        /// </summary>
        public const int GATE = 0;

        /// <summary>
        /// Label for the type value 1 that selects the compressor side, written as the literal 1
        /// where a type is compared.
        /// </summary>
        public const int COMP = 1;
        /// <summary>
        /// Offset between the stored gate threshold byte and decibels: stored = dB - (-80), so -60
        /// dB is stored as 20 and getThreshText turns 20 back into "-60dB".
        /// </summary>
        public const int GATE_THRES = -80; //noiseGate的门限

        /// <summary>
        /// Offset for the compressor threshold: stored = dB + 30, so the parser's clamp range of
        /// -30..20 dB maps to stored values 0..50.
        /// </summary>
        public const int COMP_THRES = -30;  //Comp的门限

        /// <summary>
        /// Upper bound on the raw delay value in caculateDelayStr; 65342 / 48 is about 1361.2917,
        /// which matches the ceiling used in Delay_onStrToValue.
        /// </summary>
        public const int DelayMax = 65342;

        /// <summary>
        /// Text shown in a band's Q spinner when its filter type index is 1; the spinner is
        /// disabled in that case.
        /// </summary>
        public const String StrLSF = "LSF";

        /// <summary>
        /// Text shown in a band's Q spinner when its filter type index is 2; the spinner is also
        /// disabled then.
        /// </summary>
        public const String StrHSF = "HSF";

        /// <summary>
        /// Bands with an index below this count get Tables.FILTERS as their type list; higher bands
        /// get CFinal.strHL_FILTER.
        /// </summary>
        private const int EQNum = 8;

        /// <summary>
        /// Number of EQ bands walked by every per-band loop and passed to DrawerFFT; the per-band
        /// lists and the model's m_eqEdit are indexed from 0 to 9.
        /// </summary>
        private const int CEQ_MAX = 10;            //eq个数

        /// <summary>
        /// Frequency spinners by band. Entry i is band i only when every lower band's control was
        /// found, because initWidget skips names that FindName does not resolve.
        /// </summary>
        private List<SpinnerControl> spFreqList;

        /// <summary>
        /// Q spinners by band, filled the same way; Eqcombox_SelectionChanging and the refresh
        /// methods index it by band number.
        /// </summary>
        private List<SpinnerControl> spQfactorList;

        /// <summary>
        /// Gain spinners by band; refresh code writes gain only for bands below 8.
        /// </summary>
        private List<SpinnerControl> spGainList;

        /// <summary>
        /// Filter-type combos by band, filled in initWidget. Each combo's iTg supplies the band
        /// index in Eqcombox_SelectionChanging.
        /// </summary>
        private List<TComboBox> filterLists;   //低通高通等

        /// <summary>
        /// Bypass checkboxes by band; refresh methods write them only for bands below 8.
        /// </summary>
        private List<CheckBox> bypassLists;

        /// <summary>
        /// Eight spinners in a fixed layout: 0..3 are gate threshold, attack, ratio and release,
        /// and 4..7 are the same four for the compressor. FreshLimiterData, FreshLimiterUi and
        /// FreshAllGateComp depend on this order.
        /// </summary>
        private List<SpinnerControl> limiterList;

        /// <summary>
        /// Labels lb_eq_6..lb_eq_8. ShowEqVisual hides them for channels below 12 together with the
        /// band controls at list index 5..7.
        /// </summary>
        private List<Label> hideEQLbs;
        /// <summary>
        /// Labels lb_led_6..lb_led_8, shown and hidden together with hideEQLbs.
        /// </summary>
        private List<Label> hideEQLeds;
        /// <summary>
        /// Draws the EQ curve on fftfrawer. It is built with CEQ_MAX bands in initData and redrawn
        /// per band or for the whole channel.
        /// </summary>
        private DrawerFFT myfft;

        /// <summary>
        /// Channel manager singleton, fetched in initData and again in Dsp_Load.
        /// </summary>
        private ChannelManager chManager;

        /// <summary>
        /// Shared device state. curDevPos selects the main device; clickType and tempSendData carry
        /// a drag in progress from the move handlers to the mouse-up handlers.
        /// </summary>
        private DeviceManager devManager;

        /// <summary>
        /// Registered under the name "DspPage"; its WndProc event delivers the 500/501 messages
        /// handled in WindowMsg_receiverWndProc.
        /// </summary>
        private MessageReceiver m_MsgRecver;          //消息发送器

        /// <summary>
        /// Transport used when Conn.mode is 1; both single and multiple sends go through it, and
        /// its sleepTime is changed during FFT drags.
        /// </summary>
        private DanteConn danteConn;

        /// <summary>
        /// Transport used when Conn.mode is 0. Sends happen only while conn is true, and sleepTime
        /// is raised during linked FFT drags and reset on mouse-up.
        /// </summary>
        private Connect connect;

        /// <summary>
        /// Builds the command payloads (EQ_DSP, IN_DELAY, COM_DYN, and so on) that are handed to
        /// the transports.
        /// </summary>
        private Command command;

        /// <summary>
        /// Current main device whose chPos selects the channel being edited. It is replaced from
        /// devManager in initData, on message sub-code 96 and whenever the page becomes visible.
        /// </summary>
        private Device device;     //设备
        #endregion
        /// <summary>
        /// Initialisation must follow InitializeComponent, because init looks up XAML controls by
        /// name and hooks their events.
        /// </summary>
        public DspPage()
        {
            ConsoleUtil.Log("創建了DspPage");
            InitializeComponent();
            init();
        }
        /// <summary>
        /// Marks the mouse event handled so the routed event stops at the element this handler is
        /// attached to.
        /// </summary>
        private void PrekeyDowEventClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }


        /// <summary>
        /// Parses gate threshold text into the stored offset value. The number is clamped to
        /// -80..20 dB, then -80 is subtracted and the result truncated: "-50" gives 30, "-50.7"
        /// gives 29 and "-95" gives 0. Text that is not a number returns false with value 0.
        /// </summary>
        private bool Gate_Thresh_onStrToValue(out int value, string str)
        {
            double pfvalue;
            if (double.TryParse(str, out pfvalue))
            {
                pfvalue = Math.Min(20, Math.Max(pfvalue, GATE_THRES));
                value = (int)(pfvalue - GATE_THRES);
                return true;
            }
            value = 0;
            return false;
        }



        #region 重写窗口侦听事件



        /// <summary>
        /// Handles messages posted to "DspPage". Code 500 carries a COPYDATASTRUCT at lParam whose
        /// preWph picks the refresh and whose preWpl holds an extra integer (a channel position or
        /// a version). Code 501 refreshes the whole page for the current channel.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == 500)
            {
                COPYDATASTRUCT OBJ = new COPYDATASTRUCT();
                Type CSType = OBJ.GetType();
                // Copies the unmanaged structure at lParam into a managed COPYDATASTRUCT so preWph
                // and preWpl can be read.
                OBJ = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, CSType);
                switch (OBJ.preWph)
                {
                    case 503:
                        {

                            // Sub-code 503 redraws band device.feqPos only when no drag is active
                            // (clickType EMPTY) and the message's channel equals the current one.
                            // A drag in progress therefore keeps showing the user's values, while
                            // the all-bypass state is refreshed in every case.
                            if (devManager.clickType == DeviceManager.EMPTY)
                            {
                                int eqPos = OBJ.preWpl;
                                if (device.chPos == eqPos)
                                {
                                    FreshOneEQALL(device.chPos, device.feqPos);
                                }
                            }
                            UpdateAllBypass(device.chPos);
                            break;
                        }
                    // Sub-code 67 redraws the gate side (type 0) of the current channel.
                    case 67:
                        {
                            int pos = OBJ.preWpl;
                            FreshAllGateComp(0);
                            break;
                        }

                    case 504:
                        {

                            // Sub-code 504 redraws the compressor side under the same guard as
                            // 503: no drag active and the message channel equal to the current
                            // channel.
                            if (devManager.clickType == DeviceManager.EMPTY)
                            {
                                int eqPos = OBJ.preWpl;
                                if (device.chPos == eqPos)
                                {
                                    FreshAllGateComp(1);
                                }
                            }
                            break;
                        }

                    case 505:
                        {
                            // Sub-code 505 refreshes both the delay value and the delay bypass for
                            // the current channel.
                            UpdateDelayValueAndPass(device.chPos);
                            break;
                        }

                    case 86:
                        {
                            // Sub-code 86 repaints the 48V button with the flag inverted:
                            // DC48VFlag 0 gives colour index 1, and any other value gives 0.
                            int state = device.m_ChanelEdit[device.chPos].DC48VFlag;
                            BrushUtil.FreshBtnColor(dc48VBtn, state == 0 ? 1 : 0, 6);
                            break;
                        }

                    case 81:
                        {
                            // Sub-code 81 refreshes the sensitivity spinner.
                            UpdateSensitivity(device.chPos);
                            break;
                        }

                    case 506:
                        {
                            // Sub-code 506 refreshes the polarity button and text.
                            FreshInvert(device.chPos);
                            break;
                        }
                    case 507:
                        {
                            // Sub-code 507 flattens the EQ in the model for the current channel,
                            // and for the partner from GetLinkPos when the channel is linked, then
                            // redraws the curve and band controls.
                            device.setUser_EQFlat(device.chPos);
                            if (device.m_ChanelEdit[device.chPos].link == 1)
                            {
                                int otherChPos = device.GetLinkPos(device.chPos);
                                device.setUser_EQFlat(otherChPos);
                            }
                            UpdateAllEQFlat(device.chPos);
                            break;
                        }


                    case 96:
                        {
                            // Sub-code 96 fetches the main device again and refreshes the whole
                            // page. When curDevPos is negative the previous device is kept and
                            // nothing is redrawn.
                            if (devManager.curDevPos >= 0)
                            {
                                device = devManager.GetMainDev(devManager.curDevPos);
                                ConsoleUtil.Log("DSP current scenen====" + device.DeviceId + "========chPos====" + device.chPos);
                                FreshAllData(device.chPos);
                            }
                            break;
                        }

                    case 99:
                        {
                            // Sub-code 99 updates the compressor meter and the gate LED from
                            // device.meter.
                            FreshCompMeter(device.chPos);
                            FreshGateLed(device.chPos);
                            break;
                        }

                    case 588:
                        {
                            // Sub-code 588 repaints every section for the current channel.
                            FreshAllData(device.chPos);
                            break;
                        }

                    case 168:
                        {
                            // Sub-code 168 repaints the volume-priority checkbox from
                            // device.VolPriority.
                            FreshVolPriority(device.VolPriority);
                            break;
                        }

                    case 593:
                        {
                            break;
                        }

                    case 597:
                        {
                            // Sub-code 597 passes the version from preWpl to
                            // ShowPagePriorityVisual.
                            int version = OBJ.preWpl;
                            ConsoleUtil.Log("version====" + version);
                            ShowPagePriorityVisual(version);
                            break;
                        }

                    case 181:
                        {
                            // Sub-code 181 reports a link change for channel preWpl. The link
                            // button is repainted only if that channel or its link partner is the
                            // one being shown.
                            int chPos = OBJ.preWpl;
                            int otherLinkPos = device.GetLinkPos(chPos);
                            if (chPos == device.chPos || otherLinkPos == device.chPos)
                            {
                                FreshLink(chPos);
                            }
                            break;
                        }
                }
            }
            else if (e.Message == 501)
            {
                // Message 501: full refresh, then the band and section visibility rules and the
                // FFT band-count flag for the current channel.
                int curTabPos = device.chPos;
                FreshAllData(curTabPos);
                ShowEqVisual(curTabPos);
                ShowOtherVisual(curTabPos);
                ResetShowEQFlag(curTabPos);
            }
        }
        /// <summary>
        /// Repaints the link button for chPos.
        /// </summary>
        public void FreshLink(int chPos)
        {
            FreshLinkBtn(chPos);
        }

        /// <summary>
        /// 状态文字显示
        /// </summary>
        /// <param name="chPos"></param>
        public void FreshLinkText(int chPos)
        {
            // Linked channels show the text from Tables.LINK_TEXT at the channel index; unlinked
            // channels hide the panel and clear the text.
            int link = device.m_ChanelEdit[chPos].link;
            if (link == 1)
            {
                sp_link_text.Visibility = Visibility.Visible;
                tvLinkValue.Text = Tables.LINK_TEXT[chPos];
            }
            else
            {
                sp_link_text.Visibility = Visibility.Hidden;
                tvLinkValue.Text = "";
            }

        }
        /// <summary>
        /// Flag 0 unchecks the box, paints the border with brush 4 at opacity 0.1 and the text with
        /// brush 4; any other flag checks it, uses brush 2 at full opacity and text brush 0.
        /// </summary>
        public void FreshVolPriority(int flag)
        {
            cb_volume_priority.IsChecked = flag == 0 ? false : true;
            cb_bd_priority.Background = flag == 0 ? BrushUtil.GetBrush(4) : BrushUtil.GetBrush(2);
            cb_bd_priority.Opacity = flag == 0 ? 0.1 : 1.0;
            cb_tb_priority.Foreground = flag == 0 ? BrushUtil.GetBrush(4) : BrushUtil.GetBrush(0);
        }
        #endregion
        /// <summary>
        /// Channels 0..11 switch the FFT drawer into its reduced-band display; channels 12 and
        /// above switch it off.
        /// </summary>
        public void ResetShowEQFlag(int pos)
        {
            myfft.ResetShowLessEQ(pos < 12 ? true : false);
        }
        /// <summary>
        /// Copies the raw compressor meter value for the channel into the dynamics meter control.
        /// </summary>
        public void FreshCompMeter(int chPos)
        {
            dynMeter.posvalue = device.meter.compMeter[chPos];
        }
        /// <summary>
        /// Only channels below 12 have a gate LED. A bypassed gate paints brush 5; otherwise brush
        /// 1 is used only when the gate meter is 1 and the compressor meter is 0, and brush 2 in
        /// every other case. For channels 12 and up the LED keeps its previous colour.
        /// </summary>
        public void FreshGateLed(int chPos)
        {
            if (chPos < 12)
            {
                if (device.m_ChanelEdit[chPos].gateExpData.limit_bypas == 1)
                    expLed.Background = BrushUtil.GetBrush(5);
                else
                {
                    int compLevel = device.meter.compMeter[chPos];
                    int gateLevel = device.meter.gateMeter[chPos];
                    if (gateLevel == 1 && compLevel == 0)
                        expLed.Background = BrushUtil.GetBrush(1);
                    else
                        expLed.Background = BrushUtil.GetBrush(2);
                }

            }
        }

        public void ShowOtherVisual(int chPos)
        {
            // Channels below 12 show the gate/compressor panel, while channels below 8 also show
            // sensitivity and the 48V button; for example channel 9 shows the gate but not
            // sensitivity.
            root_gd_gate.Visibility = chPos < 12 ? Visibility.Visible : Visibility.Hidden;
            sp_sensitive.Visibility = chPos < 8 ? Visibility.Visible : Visibility.Hidden;
            dc48VBtn.Visibility = chPos < 8 ? Visibility.Visible : Visibility.Hidden;
        }
        public void UpdateDelayValueAndPass(int chPos)
        {
            // Delay text and delay bypass are refreshed together so the value and the enabled
            // state agree.
            FreshDelay(chPos);
            UpdateDelayBypass(chPos);
        }
        #region 初始化数据和组件、事件
        /// <summary>
        /// Must run before initWidget: it creates the lists that initWidget fills and assigns
        /// device, whose current channel supplies the initial spinner values.
        /// </summary>
        public void initData()
        {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            danteConn = DanteConn.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            myfft = new DrawerFFT(CEQ_MAX, fftfrawer);
            spFreqList = new List<SpinnerControl>();
            spQfactorList = new List<SpinnerControl>();
            spGainList = new List<SpinnerControl>();
            filterLists = new List<TComboBox>();
            bypassLists = new List<CheckBox>();
            hideEQLbs = new List<Label>();
            hideEQLeds = new List<Label>();
            limiterList = new List<SpinnerControl>();
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        public void init()
        {
            // The order matters: initWidget reads device and fills the lists created by initData,
            // and initEvent hooks controls that must already exist.
            initData();
            initWidget();
            initEvent();
        }
        /// <summary>
        /// Called from Dsp_Load to apply the band visibility and fill every control for the current
        /// channel.
        /// </summary>
        public void initDefault()
        {
            ShowEqVisual(device.chPos);
            FreshAllData(device.chPos);
        }
        public void initEvent()
        {
            // The receiver name "DspPage" is the target other code must use for the 500/501
            // messages to reach this page.
            m_MsgRecver = new MessageReceiver("DspPage", null);
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);            //添加窗口侦听事件
            fftfrawer.onFFTMouseMoveEvent += onFFTMouseMoveEvent;
            fftfrawer.onFFTMouseUpEvent += onFFTMouseUpEvent;
            sensiSpin.onSpinValueClickChangeEvent += onSensitivityChange;
            delaySpin.onSpinValueClickChangeEvent += onDelaySpinnerValue;
            dynGSlider.OnKaCs_SliderValueChanged += dynGainValueChanged;

            // Gate spinners 0..3 and compressor spinners 4..7 share the attack, ratio and release
            // parsers; only the threshold parsers differ because they use different dB offsets.
            limit_spin_0.onStrToValue += Gate_Thresh_onStrToValue;
            limit_spin_1.onStrToValue += AtackSpin_onStrToValue;
            limit_spin_2.onStrToValue += RatioSpin_onStrToValue;
            limit_spin_3.onStrToValue += ReleaseSpin_onStrToValue;


            limit_spin_4.onStrToValue += Comp_Thresh_onStrToValue;
            limit_spin_5.onStrToValue += AtackSpin_onStrToValue;
            limit_spin_6.onStrToValue += RatioSpin_onStrToValue;
            limit_spin_7.onStrToValue += ReleaseSpin_onStrToValue;


            delaySpin.onStrToValue += Delay_onStrToValue;
            sensiSpin.onStrToValue += SensiSpin_onStrToValue;

            // Fetches the main device again whenever the page becomes visible, so a device switch
            // made elsewhere is picked up.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Visibility_Change_Event);

            // PreviewMouseLeftButtonUp tunnels from the page down, so the drag is finished even
            // when the release happens over a child that handles the event itself.
            this.PreviewMouseLeftButtonUp += MouseLeftUpBtnEvent;
        }
        /// <summary>
        /// Ends a dynamic-gain drag. The command stored by dynGainValueChanged is sent once more,
        /// so the device receives the final slider value. clickType is reset to EMPTY in every
        /// case, which lets the 503/504 refreshes run again.
        /// </summary>
        private void MouseLeftUpBtnEvent(object sender, MouseButtonEventArgs e)
        {
            if (devManager.clickType == DeviceManager.DYN_GAIN)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(devManager.tempSendData);
                    }
                }
                else if (Conn.mode == 1)
                {
                    danteConn.NotifySendMulThread(devManager.tempSendData, 3);
                    // The wait runs on a pool thread so the UI thread is not blocked; after 500 ms
                    // the slider is set back from the model's limit_gain on the UI thread through
                    // CommonUtil.Echo.
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(500);
                        CommonUtil.Echo(this, () =>
                        {
                            updateDynGainSlider_fromData(device.chPos, device.m_ChanelEdit[device.chPos].dynLimitData.limit_gain);
                        });
                    });
                }
            }
            devManager.clickType = DeviceManager.EMPTY;
            ConsoleUtil.Log("MouseLeftUpBtnEvent...........");
        }
        /// <summary>
        /// Ends an FFT curve drag in the same way as MouseLeftUpBtnEvent. Mode 0 sends the last
        /// stored command and puts connect.sleepTime back to 80 after the 200 used during linked
        /// drags. Mode 1 sets sleepTime 100, sends the command and, after 600 ms, redraws the whole
        /// curve and band controls from the model.
        /// </summary>
        private void onFFTMouseUpEvent(System.Windows.Point px, MouseButtonEventArgs e)
        {
            if (devManager.clickType == DeviceManager.FFT_EQ)
            {
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        connect.NotifySendThread(devManager.tempSendData);
                    }
                    connect.sleepTime = 80;
                }
                else if (Conn.mode == 1)
                {
                    danteConn.sleepTime = 100;
                    danteConn.NotifySendMulThread(devManager.tempSendData, 3);
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(600);
                        CommonUtil.Echo(this, () =>
                        {

                            myfft.drawEQ(device, device.chPos);
                            FreshAllEQBotForCh(device.chPos);

                        });
                    });

                }
            }
            devManager.clickType = DeviceManager.EMPTY;
        }


        public void ShowPagePriorityVisual(int version)
        {
        }
        #endregion

        #region 响应各个控件事件

        /// <summary>
        /// IsVisibleChanged carries a bool in NewValue; only the transition to visible reloads the
        /// device.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((bool)e.NewValue))
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                ShowPagePriorityVisual(device.Version);

            }
        }
        /// <summary>
        /// Accepts whole numbers only, so "12.5" fails. The number is turned into an index with
        /// CommonUtil.searchOpp over Tables.SensitivityInt.
        /// </summary>
        private bool SensiSpin_onStrToValue(out int value, string str)
        {
            int score;
            if (int.TryParse(str, out score))
            {
                value = CommonUtil.searchOpp(Tables.SensitivityInt, Tables.SensitivityInt.Length, score);
                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// 表达式字符串转化为数据值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool Delay_onStrToValue(out int value, string str)
        {
            // The typed delay is limited with checkAvalibleInput to 0..1361.2916, which is
            // DelayMax / 48, and then converted to the stored delay value by
            // CDelayControl.decodeDelayvalue.
            double pfvalue;
            if (double.TryParse(str, out pfvalue))
            {
                double adValue = CommonUtil.checkAvalibleInput(pfvalue, 0, 1361.2916);
                int yvalue = CDelayControl.decodeDelayvalue(adValue);
                value = yvalue;
                return true;
            }
            value = 0;
            return false;
        }


        /// <summary>
        /// Compressor version of the threshold parser: the number is clamped to -30..20 dB and
        /// offset by +30, so "-10" gives 20, "50" gives 50 and "-40" gives 0.
        /// </summary>
        private bool Comp_Thresh_onStrToValue(out int value, string str)
        {
            double pfvalue;
            if (double.TryParse(str, out pfvalue))
            {
                pfvalue = Math.Min(20, Math.Max(pfvalue, COMP_THRES));
                value = (int)(pfvalue - COMP_THRES);
                return true;
            }
            value = 0;
            return false;
        }
        /// <summary>
        /// Turns a typed release value into an index of Tables.strNoiseReleseTableIndex with
        /// CommonUtil.search.
        /// </summary>
        private bool ReleaseSpin_onStrToValue(out int value, string str)
        {
            double score;
            if (double.TryParse(str, out score))
            {
                value = CommonUtil.search(Tables.strNoiseReleseTableIndex, Tables.strNoiseReleseTableIndex.Length, score);
                return true;
            }

            value = 0;
            return false;
        }
        /// <summary>
        /// Accepts three forms. "a:b" is searched as a/b, so "4:1" looks up 4.0; a plain number is
        /// searched directly; "Limit" looks up 11. In double arithmetic "4:0" yields positive
        /// infinity, which is passed to the search as it is. Anything else returns false with value
        /// 0.
        /// </summary>
        private bool RatioSpin_onStrToValue(out int value, string str)
        {
            value = 0;
            Double numerator, denominator, ratio;

            int indexOfColon = str.IndexOf(":");
            if (indexOfColon != -1)
            {
                String numString = str.Substring(0, indexOfColon);
                String denString = str.Substring(indexOfColon + 1, str.Length - indexOfColon - 1);

                if (double.TryParse(str.Substring(0, indexOfColon), out numerator) &&
                        double.TryParse(str.Substring(indexOfColon + 1, str.Length - indexOfColon - 1), out denominator))
                {
                    value = CommonUtil.search(Tables.strNoiseRatioTableStrIndex, CNoiseGateAjustControl.strNoiseRatioTableStrIndex.Length, numerator / denominator);
                    return true;
                }
            }
            else if (double.TryParse(str, out ratio))
            {
                value = CommonUtil.search(CNoiseGateAjustControl.strNoiseRatioTableStrIndex, Tables.strNoiseRatioTableStrIndex.Length, ratio);
                return true;
            }
            else if (str.Trim() == "Limit")
            {
                value = CommonUtil.search(Tables.strNoiseRatioTableStrIndex, Tables.strNoiseRatioTableStrIndex.Length, 11);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns a typed attack value into an index of Tables.NoiseAttackTimeIndex with
        /// CommonUtil.search.
        /// </summary>
        private bool AtackSpin_onStrToValue(out int value, string str)
        {
            double score;
            if (double.TryParse(str, out score))
            {
                value = CommonUtil.search(Tables.NoiseAttackTimeIndex, Tables.NoiseAttackTimeIndex.Length, score);
                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// Stores the new delay in the model before sending. In mode 0 without a connection only
        /// the display is refreshed. In local mode the value is copied to the linked partner and
        /// then shown.
        /// </summary>
        private void onDelaySpinnerValue(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            cueCh.delayTime = cvalue;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.IN_DELAY(device.chPos));
                }
                else
                {
                    FreshDelay(device.chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.IN_DELAY(device.chPos));
            }
            else
            {
                if (cueCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    otherCh.delayTime = cueCh.delayTime;
                }
                FreshDelay(device.chPos);
            }
        }

        /// <summary>
        /// 刷新延时信息
        /// </summary>
        /// <param name="chPos"></param>
        public void FreshDelay(int chPos)
        {
            // The spinner holds the raw value, its text shows the millisecond form, and tbDelayM
            // shows the flag-1 form.
            int value = device.m_ChanelEdit[chPos].delayTime;
            delaySpin.Value = value;
            delaySpin.valueTxt = caculateDelayStr(value, 0);
            tbDelayM.Text = caculateDelayStr(value, 1);
        }
        /// <summary>
        /// Formats a raw delay value. It is limited with CUlitity.limitValue using DelayMax and 0,
        /// divided by 48, and for flag 1 multiplied by 343.5 / 1000, then rounded to four places.
        /// 4800 gives "100.0000", or "34.3500" with flag 1.
        /// </summary>
        public string caculateDelayStr(int xdelay, byte flag)
        {
            int limitxdelay = CUlitity.limitValue(xdelay, DelayMax, 0);
            double pfvalue = limitxdelay / 48.0;
            string valueStr = "";
            if (flag == 1)
            {
                pfvalue = (pfvalue * DELAY_CONST_M) / 1000;
            }
            valueStr = CUlitity.fRound(pfvalue, 4).ToString("#0.0000");
            return valueStr;
        }
        /// <summary>
        /// Builds a separate LimitEdit with the new gain and the other fields copied from the
        /// source, so a command can be built without changing the model. The gain is cast to byte,
        /// so 256 wraps to 0.
        /// </summary>
        public LimitEdit copyData2SendLimiter(int gainValue, LimitEdit srcLimiter)
        {
            LimitEdit tempLimiter = new LimitEdit();
            tempLimiter.limit_gain = (byte)gainValue;
            tempLimiter.limit_attack = srcLimiter.limit_attack;
            tempLimiter.limit_bypas = srcLimiter.limit_bypas;
            tempLimiter.limit_ratio = srcLimiter.limit_ratio;
            tempLimiter.limit_threshold = srcLimiter.limit_threshold;
            tempLimiter.limit_release = srcLimiter.limit_release;
            return tempLimiter;
        }
        /// <summary>
        /// Runs while the dynamic gain slider moves. The command is stored in tempSendData with
        /// clickType DYN_GAIN so the mouse-up handler can send the final value again. Modes 0 and 1
        /// leave the model unchanged here; local mode writes the gain to the channel and its
        /// partner. The slider text follows the value in every mode.
        /// </summary>
        private void dynGainValueChanged(object sender, int value)
        {
            CHEdit tempCh = device.m_ChanelEdit[device.chPos];
            LimitEdit data = copyData2SendLimiter(value, tempCh.dynLimitData);
            devManager.clickType = DeviceManager.DYN_GAIN;
            devManager.tempSendData = command.COM_DYN(data, device.chPos);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.COM_DYN(data, device.chPos));
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendThread(command.COM_DYN(data, device.chPos));
            }
            else
            {
                tempCh.dynLimitData.limit_gain = (byte)value;
                if (tempCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    otherCh.dynLimitData.limit_gain = (byte)value;
                }
            }
            updateDynGainSlider_fromData(device.chPos, value);
        }

        /// <summary>
        /// value indexes Tables.StrCompGainTable, so it must lie within that table's bounds.
        /// </summary>
        public void updateDynGainSlider_fromData(int chPos, int value)
        {
            dynGSlider.ValueNum = value;
            dynEdGain.Text = Tables.StrCompGainTable[value];
        }
        /// <summary>
        /// itg is the spinner's position 0..7 in limiterList. The model is updated first, then
        /// positions below 4 send the gate command and the rest the compressor command, both built
        /// from the device model.
        /// </summary>
        private void onLimiterSpinnerValue(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            FreshLimiterData(itg, cvalue);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    if (itg < 4)
                        connect.NotifySendThread(command.IN_GATE_EXP(device, device.chPos));
                    else
                        connect.NotifySendThread(command.COM_DYN(device, device.chPos));
                }
                else
                {
                    FreshLimiterUi(itg, cvalue);
                }
            }
            else if (Conn.mode == 1)
            {
                if (itg < 4)
                    danteConn.NotifySendMulThread(command.IN_GATE_EXP(device, device.chPos));
                else
                    danteConn.NotifySendMulThread(command.COM_DYN(device, device.chPos));
            }
            else
            {
                // In local mode a linked partner receives full copies of both the gate and the
                // compressor data, not just the field that changed.
                CHEdit tempCh = device.m_ChanelEdit[device.chPos];
                CHEdit otherCh = device.GetLinkCh(device.chPos);
                if (tempCh.link == 1)
                {
                    otherCh.gateExpData.copyLimitData(tempCh.gateExpData);
                    otherCh.dynLimitData.copyLimitData(tempCh.dynLimitData);
                }
                FreshLimiterUi(itg, cvalue);
            }
        }
        public void FreshAllGateComp(int type)
        {
            // Type 0 selects the gate record and the left curve control; any other value selects
            // the compressor record, its bypass button, the gain slider and the right control.
            Lib.Controls.LimitEdit data = type == 0 ? device.m_ChanelEdit[device.chPos].gateExpData : device.m_ChanelEdit[device.chPos].dynLimitData;
            if (type == 0)
            {
                leftExpGateControl.setLimitData_fresh(data);
                BrushUtil.FreshBtnColor(gateBypass, data.limit_bypas, 1);
                freshEnable(gd_gate_ctrl, data.limit_bypas);
            }
            else
            {
                rightExpGateControl.setLimitData_fresh(data);
                BrushUtil.FreshBtnColor(compBypass, data.limit_bypas, 1);
                freshEnable(gd_comp_ctrl, data.limit_bypas);
                freshEnable(dynGSlider, data.limit_bypas);
                updateDynGainSlider_fromData(device.chPos, data.limit_gain);

            }

            // Picks the four spinners to fill: type 0 covers indices 0..3 and type 1 covers 4..7.
            // For example, i = 6 is the compressor ratio and takes its text from StrCRatioTable.
            int maxPos = type == 0 ? 4 : 8;
            int indexStart = type == 0 ? 0 : 4;

            for (int i = indexStart; i < maxPos; i++)
            {
                if (i == 0 || i == 4)
                {
                    limiterList[i].Value = (int)data.limit_threshold;
                    limiterList[i].valueTxt = getThreshText(i, data.limit_threshold);
                }
                else if (i == 1 || i == 5)
                {
                    limiterList[i].Value = data.limit_attack;
                    limiterList[i].valueTxt = Tables.StrAttackTable[data.limit_attack];
                }
                else if (i == 2 || i == 6)
                {
                    limiterList[i].Value = (int)data.limit_ratio;
                    limiterList[i].valueTxt = i == 2 ? Tables.StrGRatioTable[(int)data.limit_ratio] : Tables.StrCRatioTable[(int)data.limit_ratio];
                }
                else
                {
                    limiterList[i].Value = data.limit_release;
                    limiterList[i].valueTxt = Tables.StrReleaseTable[data.limit_release];
                }
            }

        }

        /// <summary>
        /// pos follows the limiterList layout: below 4 writes the gate record, otherwise the
        /// compressor record, and pos % 4 picks threshold, attack, ratio or release. Values are
        /// stored as bytes.
        /// </summary>
        public void FreshLimiterData(int pos, int value)
        {
            Lib.Controls.LimitEdit tempData = null;
            if (pos < 4)
            {
                tempData = device.m_ChanelEdit[device.chPos].gateExpData;
            }
            else
            {
                tempData = device.m_ChanelEdit[device.chPos].dynLimitData;
            }

            if (pos == 0 || pos == 4)
            {
                tempData.limit_threshold = (byte)value;
            }
            else if (pos == 1 || pos == 5)
            {
                tempData.limit_attack = (byte)value;
            }
            else if (pos == 2 || pos == 6)
            {
                tempData.limit_ratio = (byte)value;

            }
            else if (pos == 3 || pos == 7)
            {
                tempData.limit_release = (byte)value;
            }
        }


        /// <summary>
        /// Updates one spinner's value and text. The curve control is redrawn only for threshold
        /// and ratio positions (0 and 2 gate, 4 and 6 compressor); attack and release leave it
        /// unchanged.
        /// </summary>
        public void FreshLimiterUi(int pos, int value)
        {
            limiterList[pos].Value = value;
            if (pos == 0 || pos == 4)
            {
                limiterList[pos].valueTxt = getThreshText(pos, value);

            }
            else if (pos == 1 || pos == 5)
            {
                limiterList[pos].valueTxt = Tables.StrAttackTable[value];
            }
            else if (pos == 2 || pos == 6)
            {
                String[] strRatioTable = pos == 2 ? Tables.StrGRatioTable : Tables.StrCRatioTable;
                limiterList[pos].valueTxt = strRatioTable[value];
            }
            else
            {
                limiterList[pos].valueTxt = Tables.StrReleaseTable[value];
            }

            if (pos == 0 || pos == 2)
            {
                leftExpGateControl.setLimitData_fresh(device.m_ChanelEdit[device.chPos].gateExpData);
            }
            else if (pos == 4 || pos == 6)
            {
                rightExpGateControl.setLimitData_fresh(device.m_ChanelEdit[device.chPos].dynLimitData);
            }
        }


        /// <summary>
        /// Adds the gate or compressor offset to the stored value: pos 0 with 20 gives "-60dB", and
        /// pos 4 with 20 gives "-10dB".
        /// </summary>
        public String getThreshText(int pos, int value)
        {
            int threst = pos < 4 ? GATE_THRES : COMP_THRES;
            double threshTag = threst + value;
            string text = String.Format("{0}dB", threshTag);
            return text;
        }
        /// <summary>
        /// Resets one side of the current channel in the model only: clearData, then attack index 8
        /// and release index 11, and for the gate also ratio index 9. The caller must send or
        /// redraw afterwards.
        /// </summary>
        public void FlatGateCompData(int type)
        {
            if (type == 0)
            {
                Lib.Controls.LimitEdit data = device.m_ChanelEdit[device.chPos].gateExpData;
                data.clearData();
                data.limit_attack = 8;
                data.limit_release = 11;
                data.limit_ratio = 9;
            }
            else
            {
                Lib.Controls.LimitEdit data = device.m_ChanelEdit[device.chPos].dynLimitData;
                data.clearData();
                data.limit_attack = 8;
                data.limit_release = 11;
            }

        }
        public void UpdateGateCompData()
        {
        }


        /// <summary>
        /// Writes the new index into the channel and, when linked, into its partner before the mode
        /// branch. CMD_Sensitive takes no channel argument. In mode 0 without a connection only the
        /// display is refreshed.
        /// </summary>
        private void onSensitivityChange(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            cueCh.sensitivityindex = cvalue;
            if (cueCh.link == 1)
            {
                CHEdit otherCh = device.GetLinkCh(device.chPos);
                otherCh.sensitivityindex = cvalue;
            }
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Sensitive());
                }
                else
                {
                    UpdateSensitivity(device.chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Sensitive());
            }
            else
            {
                if (cueCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    otherCh.sensitivityindex = cvalue;
                }
                UpdateSensitivity(device.chPos);
            }
        }
        /// <summary>
        /// Indexes beyond Tables.Sensitivity leave the spinner as it was instead of reading past
        /// the table.
        /// </summary>
        public void UpdateSensitivity(int chPos)
        {
            int index = device.m_ChanelEdit[chPos].sensitivityindex;
            if (index < Tables.Sensitivity.Length)
            {
                sensiSpin.Value = index;
                sensiSpin.valueTxt = Tables.Sensitivity[index];
            }
        }
        #endregion

        #region 横跨3段的事件
        #region 组件构建
        /// <summary>
        /// 组件构建
        /// </summary>
        public void initWidget()
        {
            #region 不同版本需要的ui不一样
            // Collects the three labels and LEDs named with suffixes 6..8 that ShowEqVisual
            // toggles.
            string labelName = "";
            for (int i = 0; i < 3; i++)
            {
                labelName = String.Format("lb_eq_{0}", i + 6);
                Label lb_item = (Label)this.FindName(labelName);
                hideEQLbs.Add(lb_item);
                labelName = String.Format("lb_led_{0}", i + 6);
                Label lb_led = (Label)this.FindName(labelName);
                hideEQLeds.Add(lb_led);
            }
            #endregion
            string spinName;
            #region EQ信号处理相关
            // For each band, looks up the frequency, gain, bypass, type and Q controls by name and
            // seeds them from the current channel's band data. A control that FindName cannot find
            // is skipped, which shortens that list and shifts later band indices.
            for (int i = 0; i < CEQ_MAX; i++)
            {
                EQParam eq = device.m_ChanelEdit[device.chPos].m_eqEdit[i];
                spinName = String.Format("spinFreq_{0}", i);
                SpinnerControl spinFreq = (SpinnerControl)this.FindName(spinName);
                if (spinFreq != null)
                {
                    spFreqList.Add(spinFreq);
                    spinFreq.Value = eq.FreqIndex;
                    spinFreq.onSpinValueClickChangeEvent += onSpinChangeHandle;
                    spinFreq.onStrToValue += SpinFreq_onStrToValue;
                }

                spinName = String.Format("spinGain_{0}", i);
                SpinnerControl spinGain = (SpinnerControl)this.FindName(spinName);
                if (spinGain != null)
                {
                    spGainList.Add(spinGain);
                    spinGain.Value = eq.GainIndex;
                    spinGain.valueTxt = Tables.strGainTable[eq.GainIndex];
                    spinGain.onSpinValueClickChangeEvent += onSpinChangeHandle;
                    spinGain.onStrToValue += spinGain_onStrToValue;
                }

                spinName = String.Format("ckbypas{0}", i);
                CheckBox ckbypass = (CheckBox)this.FindName(spinName);
                if (ckbypass != null)
                {
                    bypassLists.Add(ckbypass);
                    // Any nonzero ByPass value shows as checked.
                    ckbypass.IsChecked = eq.ByPass > 0; ;
                    ckbypass.Click += checkBypas_Click;
                }

                spinName = String.Format("cbxeqType{0}", i);
                TComboBox cbEqType = (TComboBox)this.FindName(spinName);
                if (cbEqType != null)
                {
                    filterLists.Add(cbEqType);
                    // Bands 0..7 list Tables.FILTERS and bands 8..9 list CFinal.strHL_FILTER. The
                    // selection starts at 0 here; FreshAllData later applies the model's type.
                    cbEqType.ItemsSource = i < EQNum ? Tables.FILTERS : CFinal.strHL_FILTER;
                    cbEqType.setSelectindex(0);
                    cbEqType.SelectionChanging += Eqcombox_SelectionChanging;
                }

                spinName = String.Format("spinQ_{0}", i);
                SpinnerControl spinQ = (SpinnerControl)this.FindName(spinName);
                if (spinQ != null)
                {
                    spQfactorList.Add(spinQ);
                    int qvalue = eq.QIndex;
                    spinQ.Value = qvalue;
                    int index = eq.TypeIndex;
                    // Type 1 shows StrLSF and type 2 shows StrHSF with the spinner disabled; any
                    // other type shows the Q text from the table and enables the spinner.
                    if (index == 1)
                    {
                        spinQ.valueTxt = StrLSF;
                        spinQ.IsEnabled = false;
                    }
                    else if (index == 2)
                    {
                        spinQ.valueTxt = StrHSF;
                        spinQ.IsEnabled = false;
                    }
                    else
                    {
                        spinQ.valueTxt = Tables.strQFactorTable[qvalue];
                        spinQ.IsEnabled = true;
                    }
                    spinQ.onSpinValueClickChangeEvent += onSpinChangeHandle;
                    spinQ.onStrToValue += SpinQ_onStrToValue;
                }
            }
            #endregion

            #region limiter相关
            // The eight limiter spinners are added without a null check, so the limit_spin_0..7
            // names must all exist for the index layout and the event hook to work.
            for (int i = 0; i < 8; i++)
            {
                spinName = String.Format("limit_spin_{0}", i);
                SpinnerControl nlimitspin = (SpinnerControl)this.FindName(spinName);
                limiterList.Add(nlimitspin);
                limiterList[i].onSpinValueClickChangeEvent += onLimiterSpinnerValue;
            }
            #endregion
            cb_volume_priority.Click += volumeCheck_Click;
        }



        #region 事件处理
        /// <summary>
        /// Toggles the flag in the model between 0 and 1 before sending; the checkbox display is
        /// then set by FreshVolPriority rather than by the click itself.
        /// </summary>
        private void volumeCheck_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ck = sender as CheckBox;
            device.VolPriority = device.VolPriority == 0 ? 1 : 0;
            SendVolumePriority();

        }
        /// <summary>
        /// Sends the flag in modes 0 (when connected) and 1; only local mode repaints the controls
        /// here, and mode 0 without a connection does neither.
        /// </summary>
        public void SendVolumePriority()
        {
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_VOL_PRIORITY(device.VolPriority));
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_VOL_PRIORITY(device.VolPriority));
            }
            else
            {
                FreshVolPriority(device.VolPriority);
            }
        }
        /// <summary>
        /// Turns a typed gain into an index of Tables.EqGain with CommonUtil.search.
        /// </summary>
        private bool spinGain_onStrToValue(out int value, string str)
        {
            double score;
            if (double.TryParse(str, out score))
            {
                value = CommonUtil.search(Tables.EqGain, Tables.EqGain.Length, score);
                return true;
            }
            value = 0;
            return false;
        }
        /// <summary>
        /// Turns a typed frequency into an index of Tables.FreqTable with CommonUtil.search.
        /// </summary>
        private bool SpinFreq_onStrToValue(out int value, string str)
        {
            double score;
            if (double.TryParse(str, out score))
            {
                value = CommonUtil.search(Tables.FreqTable, Tables.FreqTable.Length, score);
                return true;
            }
            value = 0;
            return false;
        }
        /// <summary>
        /// Turns a typed Q value into an index of Tables.QVFactorTable with CommonUtil.search.
        /// </summary>
        private bool SpinQ_onStrToValue(out int value, string str)
        {
            double score;
            if (double.TryParse(str, out score))
            {
                value = CommonUtil.search(Tables.QVFactorTable, Tables.QVFactorTable.Length, score);
                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// 隐藏满足条件的uip
        /// </summary>
        /// <param name="chPos"></param>
        public void ShowEqVisual(int chPos)
        {
            // Toggles bands at list index 5..7 (i + 5) together with the labels that carry
            // suffixes 6..8. Channels below 12 hide them and channels 12 and up show them; for
            // example channel 3 hides all three.
            for (int i = 0; i < hideEQLbs.Count; i++)
            {
                int curIndex = i + 5;
                hideEQLbs[i].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                hideEQLeds[i].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                spFreqList[curIndex].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                spQfactorList[curIndex].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                spGainList[curIndex].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                filterLists[curIndex].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
                bypassLists[curIndex].Visibility = chPos < 12 ? Visibility.Hidden : Visibility.Visible;
            }


        }

        /// <summary>
        /// Copies type, frequency, Q and gain into a new EQParam. ByPass stays at its default so
        /// the caller can set it without touching the model.
        /// </summary>
        public EQParam GetSendTempEq(EQParam eq)
        {
            EQParam tempEq = new EQParam();
            tempEq.TypeIndex = eq.TypeIndex;
            tempEq.FreqIndex = eq.FreqIndex;
            tempEq.QIndex = eq.QIndex;
            tempEq.GainIndex = eq.GainIndex;
            return tempEq;
        }
        /// <summary>
        /// The checkbox Tag holds the band index. The new bypass flag is the inverse of the model's
        /// value.
        /// </summary>
        private void checkBypas_Click(object sender, RoutedEventArgs e)
        {

            CheckBox ck = sender as CheckBox;
            Int32 eqIndex = Convert.ToInt16(ck.Tag);
            ConsoleUtil.Log("eqIndex==========" + eqIndex);
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            EQParam cueEq = cueCh.m_eqEdit[eqIndex];
            EQParam tempEq = GetSendTempEq(cueEq);
            // IsChecked.HasValue is false only for a three-state checkbox in its indeterminate
            // state, and then nothing happens.
            if (ck.IsChecked.HasValue)
            {

                int flag = (cueEq.ByPass == 0 ? 1 : 0);
                tempEq.ByPass = (byte)flag;
                if (Conn.mode == 0)
                {
                    if (connect.conn)
                    {
                        // In both connected modes the checkbox is set back to the model's current
                        // value and only the copy with the flipped flag is sent, so the model is
                        // not changed here.
                        ck.IsChecked = cueEq.ByPass == 1;
                        connect.NotifySendThread(command.EQ_DSP(tempEq, device.chPos, eqIndex));
                    }
                    else
                    {
                        // Without a connection, and in local mode, the model takes the checkbox's
                        // new state and the band's curve is redrawn.
                        cueEq.ByPass = (byte)(ck.IsChecked.Value ? 1 : 0);
                        myfft.drawOneEQ(device, device.chPos, eqIndex, true);
                    }
                }
                else if (Conn.mode == 1)
                {
                    ck.IsChecked = cueEq.ByPass == 1;
                    danteConn.NotifySendMulThread(command.EQ_DSP(tempEq, device.chPos, eqIndex));
                }
                else
                {
                    cueEq.ByPass = (byte)(ck.IsChecked.Value ? 1 : 0);
                    if (cueCh.link == 1)
                    {
                        CHEdit otherCh = device.GetLinkCh(device.chPos);
                        otherCh.m_eqEdit[eqIndex].ByPass = cueEq.ByPass;
                    }
                    myfft.drawOneEQ(device, device.chPos, eqIndex, true);
                }

            }

        }


        /// <summary>
        /// e.Cancel is set first. The band index comes from the combo's iTg and the new type from
        /// cb.SelectedIndex, and that type is written to the model before the mode branch.
        /// </summary>
        private void Eqcombox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            e.Cancel = true;
            TComboBox cb = sender as TComboBox;
            int itp = cb.iTg;
            int index = cb.SelectedIndex;
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            EQParam cueEq = cueCh.m_eqEdit[itp];
            cueEq.TypeIndex = index;
            // For bands 0..7, any type above 0 disables the band's Q spinner, and type 0 enables
            // it.
            if (itp < 8)
            {
                SpinnerControl s = spQfactorList[itp];
                if (cb.SelectedIndex > 0)
                {
                    if (s != null)
                        s.IsEnabled = false;
                }
                else
                {
                    if (s != null)
                        s.IsEnabled = true;
                }
            }
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_DSP(cueEq, device.chPos, itp));
                }
                else
                {
                    myfft.drawOneEQ(device, device.chPos, itp, true);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_DSP(cueEq, device.chPos, itp));
            }
            else
            {
                if (cueCh.link == 1)
                {
                    int otherPos = device.GetLinkPos(device.chPos);
                    CHEdit otherCh = device.m_ChanelEdit[otherPos];
                    EQParam otherEq = otherCh.m_eqEdit[itp];
                    otherEq.TypeIndex = cueEq.TypeIndex;
                }
                myfft.drawOneEQ(device, device.chPos, itp, true);
            }

        }

        /// <summary>
        /// The spinner Tag selects the field (0 frequency, 1 Q, 2 gain) and itg the band. The
        /// partner channel is looked up from GetLinkPos even when unlinked, but it is written only
        /// when link is 1.
        /// </summary>
        private void onSpinChangeHandle(object sender, int fvalue, EQFragType etpe, int itg, System.EventArgs e)
        {
            SpinnerControl spinner = sender as SpinnerControl;
            Int32 spinType = Convert.ToInt16(spinner.Tag);
            int eqPos = itg;
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            EQParam cueEq = cueCh.m_eqEdit[eqPos];
            int otherPos = device.GetLinkPos(device.chPos);
            CHEdit otherCh = device.m_ChanelEdit[otherPos];
            EQParam otherEq = otherCh.m_eqEdit[eqPos];
            switch (spinType)
            {
                case 1:
                    cueEq.QIndex = fvalue;
                    if (cueCh.link == 1)
                    {
                        otherEq.QIndex = fvalue;
                    }
                    break;

                case 2:
                    cueEq.GainIndex = fvalue;
                    if (cueCh.link == 1)
                    {
                        otherEq.GainIndex = fvalue;
                    }
                    break;

                case 0:
                    cueEq.FreqIndex = fvalue;
                    if (cueCh.link == 1)
                    {
                        otherEq.FreqIndex = fvalue;
                    }
                    break;
            }
            // Connected modes only send the updated band; with no connection in mode 0, and in
            // local mode, the curve and the changed spinner are redrawn.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_DSP(cueEq, device.chPos, eqPos));
                }
                else
                {
                    myfft.drawOneEQ(device, device.chPos, eqPos, true);
                    freshOneEQFromBot(eqPos, spinType);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_DSP(cueEq, device.chPos, eqPos));
            }
            else
            {
                myfft.drawOneEQ(device, device.chPos, eqPos, true);
                freshOneEQFromBot(eqPos, spinType);
            }

        }
        /// <summary>
        /// type uses the same codes as the spinner Tags: 0 frequency, 2 gain, 1 Q. Only the
        /// matching spinner is refreshed from the model.
        /// </summary>
        public void freshOneEQFromBot(int eqPos, int type)
        {
            EQParam eq = device.m_ChanelEdit[device.chPos].m_eqEdit[eqPos];
            if (type == 0)
            {
                spFreqList[eqPos].Value = eq.FreqIndex;
                spFreqList[eqPos].valueTxt = Tables.strFreqTable[eq.FreqIndex];
            }
            else if (type == 2)
            {
                spGainList[eqPos].Value = eq.GainIndex;
                spGainList[eqPos].valueTxt = Tables.strGainTable[eq.GainIndex];
            }
            else if (type == 1)
            {
                spQfactorList[eqPos].Value = eq.QIndex;
                spQfactorList[eqPos].valueTxt = Tables.strQFactorTable[eq.QIndex];
            }
        }
        /// <summary>
        /// Builds the band sent during a drag: with isQfactor the new Q comes from qIndex;
        /// otherwise the new frequency and gain come from the arguments. The remaining fields come
        /// from srcEq.
        /// </summary>
        public EQParam copyData2TempEq(bool isQfactor, int qIndex, int freqIndex, int gainIndex, EQParam tempEq, EQParam srcEq)
        {
            if (isQfactor)
            {
                tempEq.QIndex = qIndex;
                tempEq.FreqIndex = srcEq.FreqIndex;
                tempEq.GainIndex = srcEq.GainIndex;
            }
            else
            {
                tempEq.QIndex = srcEq.QIndex;
                tempEq.FreqIndex = freqIndex;
                tempEq.GainIndex = gainIndex;
            }
            tempEq.ByPass = srcEq.ByPass;
            tempEq.TypeIndex = srcEq.TypeIndex;
            tempEq.QValue = srcEq.QValue;
            tempEq.TypeFilter = srcEq.TypeFilter;

            return tempEq;
        }
        /// <summary>
        /// Runs while a band point is dragged on the curve, and a bypassed band is ignored.
        /// freqindex -101 with qindex other than -100 selects a Q change, allowed only when
        /// TypeFilter is 0. freqindex other than -101 with qindex -100 selects a frequency and gain
        /// change. Any other combination returns without effect.
        /// </summary>
        private void onFFTMouseMoveEvent(int freqindex, int gaindex, int qindex, int pkindex, MouseEventArgs e)
        {
            CHEdit tempCh = device.m_ChanelEdit[device.chPos];
            EQParam srcEq = tempCh.m_eqEdit[pkindex];
            EQParam tempEq = new EQParam();
            if (srcEq.ByPass == 1)
                return;
            if (freqindex == -101 && qindex != -100 && srcEq.TypeFilter == 0)
            {
                tempEq = copyData2TempEq(true, qindex, 0, 0, tempEq, srcEq);
            }
            else if (freqindex != -101 && qindex == -100)
            {
                tempEq = copyData2TempEq(false, 0, freqindex, gaindex, tempEq, srcEq);
            }
            else return;
            // Stores the drag state so the mouse-up handler can send the final band once more.
            devManager.clickType = DeviceManager.FFT_EQ;
            devManager.tempSendData = command.EQ_DSP(tempEq, device.chPos, pkindex);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    // Linked channels raise connect.sleepTime to 200 during the drag;
                    // onFFTMouseUpEvent puts it back to 80.
                    if (tempCh.link == 1)
                    {
                        connect.sleepTime = 200;
                    }
                    connect.NotifySendThread(command.EQ_DSP(tempEq, device.chPos, pkindex));

                }

            }
            else if (Conn.mode == 1)
            {
                // Mode 1 uses sleepTime 200 for linked channels and 180 otherwise during the drag.
                if (tempCh.link == 1)
                {
                    danteConn.sleepTime = 200;
                }
                else
                {
                    danteConn.sleepTime = 180;
                }
                danteConn.NotifySendThread(command.EQ_DSP(tempEq, device.chPos, pkindex));

            }
            else
            {
                // Only local mode writes the dragged values into the model, repeating the same
                // branch test as above, and copies Q, frequency and gain to a linked partner.
                if (freqindex == -101 && qindex != -100 && srcEq.TypeFilter == 0)
                {
                    srcEq.QIndex = qindex;
                }
                else if (freqindex != -101 && qindex == -100)
                {
                    srcEq.FreqIndex = freqindex;
                    srcEq.GainIndex = gaindex;
                }
                int otherPos = device.GetLinkPos(device.chPos);
                if (tempCh.link == 1)
                {
                    CHEdit otherCh = device.m_ChanelEdit[otherPos];
                    EQParam otherEq = otherCh.m_eqEdit[pkindex];
                    otherEq.QIndex = srcEq.QIndex;
                    otherEq.FreqIndex = srcEq.FreqIndex;
                    otherEq.GainIndex = srcEq.GainIndex;
                }
            }
            // The curve and spinners show tempEq, so in connected modes the display follows the
            // drag before the model changes.
            FreshOneTempEQALL(pkindex, tempEq);

        }

        /// <summary>
        /// Redraws one band of a channel from the model: the curve, the spinners of the current
        /// channel and the bypass checkbox.
        /// </summary>
        public void FreshOneEQALL(int chPos, int eqPos)
        {
            myfft.drawOneEQ(device, chPos, eqPos, true);
            freshOneEQFromFFT(device, eqPos);
            FreshOneBypassCheckBox(chPos, eqPos);
        }
        /// <summary>
        /// Draws a band from the supplied EQParam instead of the model, which lets a drag preview
        /// values that have not been stored yet.
        /// </summary>
        public void FreshOneTempEQALL(int eqPos, EQParam eq)
        {

            myfft.drawOneEQ(device, eqPos, eq, true);
            freshOneTempEQFromFFT(device, eqPos, eq);

        }
        /// <summary>
        /// Returns when the band index is CEQ_MAX or more, or when any spinner list is empty. Bands
        /// 8 and 9 update only frequency, and a negative QIndex leaves the Q text unchanged.
        /// </summary>
        public void freshOneTempEQFromFFT(Device device, int eqPos, EQParam eq)
        {
            if (eqPos < CEQ_MAX)
            {
                if (spFreqList.Count > 0 && spGainList.Count > 0 && spQfactorList.Count > 0)
                {

                    spFreqList[eqPos].Value = eq.FreqIndex;
                    spFreqList[eqPos].valueTxt = Tables.strFreqTable[eq.FreqIndex];
                    if (eqPos < 8)
                    {
                        spGainList[eqPos].Value = eq.GainIndex;
                        spGainList[eqPos].valueTxt = Tables.strGainTable[eq.GainIndex];
                        spQfactorList[eqPos].Value = eq.QIndex;
                        if (eq.QIndex >= 0)
                        {
                            spQfactorList[eqPos].valueTxt = Tables.strQFactorTable[eq.QIndex];
                        }
                    }
                }

            }


        }
        /// <summary>
        /// Same as freshOneTempEQFromFFT but reads band eqPos of the current channel from the model
        /// and also selects its filter type in the combo.
        /// </summary>
        public void freshOneEQFromFFT(Device device, int eqPos)
        {
            EQParam eq = device.m_ChanelEdit[device.chPos].m_eqEdit[eqPos];
            if (eqPos < CEQ_MAX)
            {
                ConsoleUtil.Log("receive...eqPos====" + eqPos + "===eq.FreqIndex=====" + eq.FreqIndex + "==eq.Gain==" + eq.GainIndex + "===eq.qfactor===" + eq.QIndex + "===eq.typeIndex===" + eq.TypeIndex);
                ConsoleUtil.Log("spFreqList.size====" + spFreqList.Count + "===spGainList.size=====" + spGainList.Count + "==spQfactorList.size==" + spQfactorList.Count);
                if (spFreqList.Count > 0 && spGainList.Count > 0 && spQfactorList.Count > 0)
                {

                    spFreqList[eqPos].Value = eq.FreqIndex;
                    spFreqList[eqPos].valueTxt = Tables.strFreqTable[eq.FreqIndex];
                    if (eqPos < 8)
                    {
                        spGainList[eqPos].Value = eq.GainIndex;
                        spGainList[eqPos].valueTxt = Tables.strGainTable[eq.GainIndex];
                        spQfactorList[eqPos].Value = eq.QIndex;
                        if (eq.QIndex >= 0)
                        {
                            spQfactorList[eqPos].valueTxt = Tables.strQFactorTable[eq.QIndex];
                        }
                    }
                    filterLists[eqPos].setSelectindex(eq.TypeIndex);
                }
            }
        }

        /// <summary>
        /// After a flatten, spinners come from the model but every type combo is reset to index 0.
        /// The Q spinner is enabled only when the model's type is 0.
        /// </summary>
        public void freshAllEQBotFlat(int chPos)
        {
            for (int i = 0; i < CEQ_MAX; i++)
            {
                EQParam eq = device.m_ChanelEdit[chPos].m_eqEdit[i];
                spFreqList[i].Value = eq.FreqIndex;
                spFreqList[i].valueTxt = Tables.strFreqTable[eq.FreqIndex];
                if (i < 8)
                {
                    spGainList[i].Value = eq.GainIndex;
                    spGainList[i].valueTxt = Tables.strGainTable[eq.GainIndex];
                    spQfactorList[i].Value = eq.QIndex;
                    spQfactorList[i].valueTxt = Tables.strQFactorTable[eq.QIndex];
                    spQfactorList[i].IsEnabled = eq.TypeIndex > 0 ? false : true;
                    bypassLists[i].IsChecked = eq.ByPass > 0;
                }
                filterLists[i].setSelectindex(0);
            }
        }
        /// <summary>
        /// Fills every band's controls for chPos and selects each combo from the model's TypeIndex.
        /// It leaves the Q spinners' enabled state as it is and needs the frequency and filter
        /// lists to hold CEQ_MAX entries.
        /// </summary>
        public void FreshAllEQBotForCh(int chPos)
        {
            for (int i = 0; i < CEQ_MAX; i++)
            {
                EQParam eq = device.m_ChanelEdit[chPos].m_eqEdit[i];
                spFreqList[i].Value = eq.FreqIndex;
                spFreqList[i].valueTxt = Tables.strFreqTable[eq.FreqIndex];
                if (i < 8)
                {
                    spGainList[i].Value = eq.GainIndex;
                    spGainList[i].valueTxt = Tables.strGainTable[eq.GainIndex];
                    spQfactorList[i].Value = eq.QIndex;
                    spQfactorList[i].valueTxt = Tables.strQFactorTable[eq.QIndex];
                    bypassLists[i].IsChecked = eq.ByPass > 0;
                }
                filterLists[i].setSelectindex(eq.TypeIndex);
            }
        }
        /// <summary>
        /// Only bands 0..7 have a bypass checkbox to update.
        /// </summary>
        public void FreshOneBypassCheckBox(int chPos, int eqPos)
        {
            if (eqPos < 8)
            {
                EQParam eq = device.m_ChanelEdit[chPos].m_eqEdit[eqPos];
                bypassLists[eqPos].IsChecked = eq.ByPass > 0;
            }
        }
        private void eq_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }



        /// <summary>
        /// Computes the toggled polarity and writes it to a linked partner before the mode branch.
        /// The current channel's own invert is stored only in local mode; connected modes send the
        /// value through CMD_Invert.
        /// </summary>
        private void PloarityBtn_Click(object sender, RoutedEventArgs e)
        {
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            int mode = cueCh.invert == 0 ? 1 : 0;
            if (cueCh.link == 1)
            {
                CHEdit otherCh = device.GetLinkCh(device.chPos);
                otherCh.invert = mode;
            }
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Invert(device.chPos, mode, device));
                }
                else
                {
                    FreshInvert(device.chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Invert(device.chPos, mode, device));
            }
            else
            {
                cueCh.invert = mode;
                if (cueCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    otherCh.invert = mode;
                }
                FreshInvert(device.chPos);
            }
        }
        /// <summary>
        /// A polarity of 0 shows "0°"; any other value shows "180°" and colours the button by that
        /// value.
        /// </summary>
        public void FreshInvert(int chPos)
        {
            int invert = device.m_ChanelEdit[chPos].invert;
            BrushUtil.FreshBtnColor(btnInvert, invert, 6);
            txtInvert.Text = (invert == 0 ? "0°" : "180°");
        }

        /// <summary>
        /// A flag of 0 is set to 1 without asking. Any other value shows a Yes/No warning and is
        /// set to 0 only on Yes. The model is written before handleV48 sends or repaints.
        /// </summary>
        private void Btn_48V_Click(object sender, RoutedEventArgs e)
        {
            int v48Flag = device.m_ChanelEdit[device.chPos].DC48VFlag;
            ConsoleUtil.Log("current 48v =======" + v48Flag);
            if (v48Flag == 0)
            {
                v48Flag = 1;
                device.m_ChanelEdit[device.chPos].DC48VFlag = 1;
                handleV48(v48Flag);

            }
            else
            {
                MessageBoxResult result = MessageBox.Show("Please do not supply phantom power to any device that does not require it, as this may cause damage. Are you sure you want to proceed?", "Warning", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    v48Flag = 0;
                    device.m_ChanelEdit[device.chPos].DC48VFlag = 0;
                    handleV48(v48Flag);
                }
            }

        }


        /// <summary>
        /// Sends the device's 48V state in modes 0 and 1. The button colour index is the inverse of
        /// the flag, as in Fresh48V; local mode also copies the flag to a linked partner.
        /// </summary>
        public void handleV48(int DC48VFlag)
        {
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.DC48V(device));
                }
                else
                {
                    BrushUtil.FreshBtnColor(dc48VBtn, DC48VFlag == 0 ? 1 : 0, 6);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.DC48V(device));
            }
            else
            {
                CHEdit cueCh = device.m_ChanelEdit[device.chPos];
                if (cueCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    otherCh.DC48VFlag = cueCh.DC48VFlag;
                }
                BrushUtil.FreshBtnColor(dc48VBtn, DC48VFlag == 0 ? 1 : 0, 6);
            }
        }

        /// <summary>
        /// Repaints every section for chPos. It draws the curve and band controls first and the
        /// gate and compressor sides last.
        /// </summary>
        public void FreshAllData(int chPos)
        {
            myfft.drawEQ(device, chPos);
            FreshAllEQBotForCh(chPos);
            Fresh48V(chPos);
            FreshLinkBtn(chPos);
            UpdateSensitivity(chPos);
            FreshInvert(chPos);
            UpdateAllBypass(chPos);
            UpdateDelayValueAndPass(chPos);
            FreshAllGateComp(0);
            FreshAllGateComp(1);
        }

        /// <summary>
        /// Paints the 48V button with the inverted flag: 0 gives colour index 1, and any other
        /// value gives 0.
        /// </summary>
        public void Fresh48V(int chPos)
        {
            int flag48V = device.m_ChanelEdit[chPos].DC48VFlag;
            BrushUtil.FreshBtnColor(dc48VBtn, flag48V == 0 ? 1 : 0, 6);
        }
        /// <summary>
        /// Only local mode flattens the model here; connected modes send EQ_FLAT, and the 507
        /// message handler also calls setUser_EQFlat before redrawing.
        /// </summary>
        private void Flat_Click(object sender, RoutedEventArgs e)
        {
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_FLAT(device.chPos));
                }
                else
                {
                    UpdateAllEQFlat(device.chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_FLAT(device.chPos));
            }
            else
            {
                device.setUser_EQFlat(device.chPos);
                UpdateAllEQFlat(device.chPos);
            }
        }
        /// <summary>
        /// The saved channel position decides which EQ bands are visible and which values fill the
        /// controls on load.
        /// </summary>
        private void Dsp_Load(object sender, RoutedEventArgs e)
        {
            ConsoleUtil.Log("Dsp_Load...chPos=======" + device.chPos);
            chManager = ChannelManager.getInstance();
            initDefault();
        }



        /// <summary>
        /// Toggles the link flag. Mode 0 sends only when connected, and mode 0 without a connection
        /// falls through to the local branch. There the link is set on both channels, the current
        /// channel's data is copied to its partner, routing is copied, and "GainPage" gets two 500
        /// messages with sub-codes 508 and 101.
        /// </summary>
        private void Btn_Link_Click(object sender, RoutedEventArgs e)
        {
            int mode = device.m_ChanelEdit[device.chPos].link;
            mode = mode == 0 ? 1 : 0;
            ConsoleUtil.Log("chPos=====" + device.chPos + "=====link======" + mode);
            if (Conn.mode == 0 && connect.conn)
            {
                connect.NotifySendThread(command.Cmd_Link(device.chPos, mode));
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.Cmd_Link(device.chPos, mode));
            }
            else
            {
                int otherChPos = device.GetLinkPos(device.chPos);
                device.m_ChanelEdit[device.chPos].link = mode;
                device.freshOtherLink(device.chPos, mode);
                BrushUtil.FreshBtnColor(btnLink, mode, 6);
                if (mode == 1)
                {
                    device.m_ChanelEdit[otherChPos].CopyChData(device.m_ChanelEdit[device.chPos]);
                    copyOtherLinkData(device.chPos, otherChPos);
                    CommonUtil.sendMsgWithoutData("GainPage", 500, 508, 0);
                    CommonUtil.sendMsgWithoutData("GainPage", 500, 101, 0);
                }
            }
        }
        /// <summary>
        /// Copies routing from chPos to linkPos. Channels 0..11 copy auto-mix, ducker levels for
        /// rows 0..7 and matrix entries for 20 rows in their column. Higher channels are first
        /// mapped with GetDuckPosFromOutPos; when the mapped index is below 8 their ducker settings
        /// are copied, and 20 matrix entries in their row are copied in either case.
        /// </summary>
        public void copyOtherLinkData(int chPos, int linkPos)
        {
            device.fbc.selections[linkPos] = device.fbc.selections[chPos];
            //channel
            if (chPos < 12)
            {//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>matrixRoute
                device.autoMix.autoMix[linkPos] = device.autoMix.autoMix[chPos];
                for (int j = 0; j < 20; j++)
                {
                    if (j < 8)
                    {
                        device.ducker.arrLevel[j][linkPos] = device.ducker.arrLevel[j][chPos];
                    }
                    device.matrix.Status[j][linkPos] = device.matrix.Status[j][chPos];
                    device.matrix.Gain[j][linkPos] = device.matrix.Gain[j][chPos];
                }

            }//<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<
            else
            {   //Output
                int chPosV1 = device.GetDuckPosFromOutPos(chPos);
                int linkPosV1 = device.GetDuckPosFromOutPos(linkPos);
                if (chPosV1 < 8)
                {//>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>ducker
                    device.ducker.thresValues[linkPosV1] = device.ducker.thresValues[chPosV1];
                    device.ducker.depthValues[linkPosV1] = device.ducker.depthValues[chPosV1];
                    device.ducker.actValues[linkPosV1] = device.ducker.actValues[chPosV1];
                    device.ducker.bypassValues[linkPosV1] = device.ducker.bypassValues[chPosV1];
                    for (int j = 0; j < 20; j++)
                    {
                        device.ducker.arrLevel[linkPosV1][j] = device.ducker.arrLevel[chPosV1][j];
                    }
                }//<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<ducker

                for (int j = 0; j < 20; j++)
                {
                    device.matrix.Status[linkPosV1][j] = device.matrix.Status[chPosV1][j];
                    device.matrix.Gain[linkPosV1][j] = device.matrix.Gain[chPosV1][j];
                }
            }//Output
        }
        /// <summary>
        /// Colours the link button by the channel's link flag.
        /// </summary>
        public void FreshLinkBtn(int chPos)
        {
            int link = device.m_ChanelEdit[chPos].link;
            BrushUtil.FreshBtnColor(btnLink, link, 6);
        }
        /// <summary>
        /// Redraws the curve and resets the band controls after a flatten, including setting every
        /// type combo back to 0.
        /// </summary>
        public void UpdateAllEQFlat(int chPos)
        {
            myfft.drawEQ(device, chPos);
            freshAllEQBotFlat(chPos);
        }

        /// <summary>
        /// The button Tag gives the side, 0 for gate and otherwise compressor. Defaults are written
        /// to the model first, then sent or redrawn.
        /// </summary>
        private void Gate_Comp_Flat(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Int32 type = Convert.ToInt16(btn.Tag);
            FlatGateCompData(type);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    if (type == 0)
                        connect.NotifySendThread(command.IN_GATE_EXP(device, device.chPos));
                    else
                        connect.NotifySendThread(command.COM_DYN(device, device.chPos));
                }
                else
                {
                    FreshAllGateComp(type);
                }
            }
            else if (Conn.mode == 1)
            {
                if (type == 0)
                    danteConn.NotifySendMulThread(command.IN_GATE_EXP(device, device.chPos));
                else
                    danteConn.NotifySendMulThread(command.COM_DYN(device, device.chPos));
            }
            else
            {
                FreshAllGateComp(type);
            }
        }

        /// <summary>
        /// Toggles the bypass byte of the side chosen by the Tag in the model before sending. Local
        /// mode copies it to a linked partner, and the local paths grey out that side's controls
        /// when bypass is 1.
        /// </summary>
        private void Gate_Comp_Bypass_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Int32 type = Convert.ToInt16(btn.Tag);
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            Lib.Controls.LimitEdit data = type == 0 ? cueCh.gateExpData : cueCh.dynLimitData;
            data.limit_bypas = data.limit_bypas == 0 ? (byte)1 : (byte)0;
            int flagDate = data.limit_bypas;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    if (type == 0)
                        connect.NotifySendThread(command.IN_GATE_EXP(device, device.chPos));
                    else
                        connect.NotifySendThread(command.COM_DYN(device, device.chPos));
                }
                else
                {
                    if (type == 0)
                    {
                        BrushUtil.FreshBtnColor(gateBypass, flagDate, 1);
                        freshEnable(gd_gate_ctrl, flagDate);
                    }
                    else
                    {
                        BrushUtil.FreshBtnColor(compBypass, flagDate, 1);
                        freshEnable(gd_comp_ctrl, flagDate);
                        freshEnable(dynGSlider, flagDate);
                    }
                }
            }
            else if (Conn.mode == 1)
            {
                if (type == 0)
                    danteConn.NotifySendMulThread(command.IN_GATE_EXP(device, device.chPos));
                else
                    danteConn.NotifySendMulThread(command.COM_DYN(device, device.chPos));
            }
            else
            {
                if (cueCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    if (type == 0)
                    {
                        otherCh.gateExpData.limit_bypas = data.limit_bypas;
                    }
                    else
                    {
                        otherCh.dynLimitData.limit_bypas = data.limit_bypas;
                    }
                }
                if (type == 0)
                {
                    BrushUtil.FreshBtnColor(gateBypass, flagDate, 1);
                    freshEnable(gd_gate_ctrl, flagDate);
                }
                else
                {
                    BrushUtil.FreshBtnColor(compBypass, flagDate, 1);
                    freshEnable(gd_comp_ctrl, flagDate);
                    freshEnable(dynGSlider, flagDate);
                }
            }

        }

        /// <summary>
        /// Toggles delayPower in the model before sending IN_DELAY. Local mode copies it to the
        /// partner; a value of 1 later disables the delay controls.
        /// </summary>
        private void Delay_Bypass_Click(object sender, RoutedEventArgs e)
        {
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            cueCh.delayPower = cueCh.delayPower == 0 ? 1 : 0;
            int delayBypas = device.m_ChanelEdit[device.chPos].delayPower;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.IN_DELAY(device.chPos));
                }
                else
                {
                    UpdateDelayBypass(device.chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.IN_DELAY(device.chPos));
            }
            else
            {
                if (cueCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    otherCh.delayPower = cueCh.delayPower;
                }
                UpdateDelayBypass(device.chPos);
            }
        }
        public void UpdateDelayBypass(int chPos)
        {
            int delayBypas = device.m_ChanelEdit[chPos].delayPower;
            BrushUtil.FreshBtnColor(delayByPassBtn, delayBypas, 1);
            freshEnable(st_delay, delayBypas);
        }

        /// <summary>
        /// Toggles eqAll_bypas in the model, then connected modes send the band-0 EQ command for
        /// the channel.
        /// </summary>
        private void All_Bypass_Click(object sender, RoutedEventArgs e)
        {
            CHEdit cueCh = device.m_ChanelEdit[device.chPos];
            cueCh.eqAll_bypas = cueCh.eqAll_bypas == 0 ? 1 : 0;
            int flagDate = device.m_ChanelEdit[device.chPos].eqAll_bypas;
            EQParam cueEq = device.m_ChanelEdit[device.chPos].m_eqEdit[0];
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.EQ_DSP(cueEq, device.chPos, 0));
                }
                else
                {
                    UpdateAllBypass(device.chPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.EQ_DSP(cueEq, device.chPos, 0));
            }
            else
            {
                if (cueCh.link == 1)
                {
                    CHEdit otherCh = device.GetLinkCh(device.chPos);
                    otherCh.eqAll_bypas = cueCh.eqAll_bypas;
                }
                UpdateAllBypass(device.chPos);
            }
        }
        /// <summary>
        /// Colours the all-bypass button and disables the curve and band grids when the flag is 1.
        /// </summary>
        public void UpdateAllBypass(int chPos)
        {
            int flagDate = device.m_ChanelEdit[chPos].eqAll_bypas;
            BrushUtil.FreshBtnColor(allByPassBtn, flagDate, 1);
            FreshAllbypassStatus(flagDate);
        }
        public void FreshAllbypassStatus(int allBypass)
        {
            freshEnable(gd_hlp, allBypass);
            freshEnable(Sp_GridEQ, allBypass);
            freshEnable(fftfrawer, allBypass);
        }
        /// <summary>
        /// A flag of 1 disables the element and dims it to opacity 0.7; any other value enables it
        /// at full opacity.
        /// </summary>
        public void freshEnable(FrameworkElement obj, int flag)
        {
            obj.IsEnabled = flag == 1 ? false : true;
            obj.Opacity = flag == 1 ? 0.7 : 1.0;
        }
        #endregion
        #endregion

        #endregion
    }
}
