/*
 * Drives one page of fader strips for 24 positions: indexes 0–11 are inputs and 12–23 are outputs.
 * When the page manager reports position 8, the first eight strips stand for DCA groups instead.
 * Construction looks up every named button, text box, slider and meter from the markup and keeps
 * them in index-aligned lists, so a list index, a channel position and the control's Tag are the
 * same number. User actions change the shared Device model, then queue a command frame on the TCP
 * link (Conn.mode 0) or the audio-network link (mode 1); in any other mode they only update the
 * model and repaint. Window messages from other pages arrive through MessageReceiver and trigger
 * repaints from the model, while even/odd neighbours form pairs that share gain, mute and, on
 * linking, routing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LanleVio.bean;
using LanleVio.Util;
using CommLibrary;
using Lib.Controls;

namespace LanleVio.page
{
    public partial class GainPage : Page
    {
        /// <summary>
        /// Side selectors passed to GetSendGainData and to the gain command. IN covers channel
        /// positions 0–11 and OUT covers positions 12–23; the rest of the code derives the side as
        /// Index &lt; 12 ? IN : OUT.
        /// </summary>
        public const int IN = 0;
        public const int OUT = 1;
        /// <summary>
        /// Shared objects fetched through getInstance in initPage. The sleepTime values this page
        /// writes during fader moves are set on these shared connection objects, not on a
        /// page-local copy.
        /// </summary>
        private PageManager pageManager;
        private ChannelManager chManager;
        private Connect connect;
        private DanteConn danteConn;
        private Command command;
        /// <summary>
        /// Total strips: 12 inputs plus 12 outputs. Every index-aligned array and list below has
        /// this length, except the pair-level common lists, which hold 12 entries.
        /// </summary>
        public const int MAX_CHANNEL = 24;
        /// <summary>
        /// Filled in order by initChannelBarData, so entry i is the control whose markup name ends
        /// in _i. gpiMuteList holds the same button objects as muteLists entries 12–23, so
        /// gpiMuteList[k] is the mute of output k, counted from 0.
        /// </summary>
        private List<Button> btnLists = null;
        private List<Button> muteLists = null;
        private List<Button> gpiMuteList = null;
        private List<Button> singleLinkList = null;
        /// <summary>
        /// Pair-level buttons, 12 of each. Index i is turned into a channel position through
        /// Tables.Single_Map, and a channel position is turned back into an index through
        /// Tables.Comm_Map.
        /// </summary>
        private List<Button> commonLinkList = null;
        private List<Button> commonMuteList = null;
        private int[] muteFlags = null;
        /// <summary>
        /// Filled by initialFaderSlider; the slider and the text box of strip i always sit at index
        /// i, and updateSingleSlider writes both together.
        /// </summary>
        private Cs_Slider[] sliders = null;
        private List<CMeter> sigMeters = null;
        private TextBox[] ch_TextBox = null;
        /// <summary>
        /// Row k names the two output slots, counted from the first output, that
        /// GetCommonGpiEmgFlag ORs together for common output button k. For example, row 2 combines
        /// output slots 4 and 5.
        /// </summary>
        public int[,] COMM_EMG_POS = { { 0, 1 },{ 2, 3 }, { 4, 5 }, { 6, 7 }, { 8, 9 }, { 10, 11 } }; 
        private MessageReceiver m_MsgRecver;
        private DeviceManager devManager;
        /// <summary>
        /// Model of the unit currently shown. UpdateDevice and messages 96, 588 and 190 replace it,
        /// and almost every refresh below reads from it, so it must be set before any repaint runs.
        /// </summary>
        private Device device;
        /// <summary>
        /// Priority ranks compared in GetGpiStatus: when both GPIs are active, the larger number
        /// wins. Emergency (3) therefore beats input priority (2), which beats all-mute (1).
        /// </summary>
        public int PriEmg = 3;
        public int PriInput = 2;
        public int PriAllMute = 1;
        /// <summary>
        /// Side of the last fader move. ChanelSliderValue resets it to IN and recomputes it on
        /// every call, so it only holds the side of the most recent move.
        /// </summary>
        public int inOutType = IN;

        public GainPage()
        {
            // InitializeComponent has to run first: init looks up every strip control by name with
            // FindName, and it finds nothing before the markup is loaded.
            InitializeComponent();
            init();
        }

        public void init()
        {
            // The order of these calls matters. initPage resolves devManager, which initData reads
            // first; initData creates the empty lists; the next two calls fill them from the
            // markup. Only after that can the meter refresh and the highlight of channel 0 index
            // into them.
            initPage();
            initData();
            initChannelBarData();
            initialFaderSlider();
            FreshAllSigMeters();
            FreshGainChBtnBg(0);
        }

        public void initData()
        {
            // Takes the device at the manager's current position. Every later refresh indexes into
            // this model, so a null result here breaks all of them.
            device = devManager.GetMainDev(devManager.curDevPos);
            btnLists = new List<Button>();
            muteLists = new List<Button>();
            singleLinkList = new List<Button>();
            commonLinkList = new List<Button>();
            commonMuteList = new List<Button>();
            gpiMuteList = new List<Button>();
            sigMeters = new List<CMeter>();
            muteFlags = new int[MAX_CHANNEL];
            sliders = new Cs_Slider[MAX_CHANNEL];
            ch_TextBox = new TextBox[MAX_CHANNEL];
            // Registers the page under the name GainPage so that other windows and the receive
            // side can post messages to it; WindowMsg_receiverWndProc decodes those messages.
            m_MsgRecver = new MessageReceiver("GainPage", null);
            m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(WindowMsg_receiverWndProc);
            IsVisibleChanged += Visibility_Change_Event;
            // A preview handler, so it runs on the page even when a slider underneath handles the
            // mouse-up itself; this is where the end of a fader drag is seen.
            PreviewMouseLeftButtonUp += MouseLeftUpEvent;
        }

        #region 左键Up结束
        /// <summary>
        /// Ends a fader drag. While the fader moves, ChanelSliderValue stores the latest frame in
        /// devManager.tempSendData and sets clickType; on release that last frame is queued once
        /// more so the unit ends on the final fader position, and the send pacing is restored.
        /// clickType is always reset to EMPTY at the end, which lets the delayed refreshes for
        /// messages 508 and 185 run again, since they are skipped while a drag is in progress.
        /// </summary>
        private void MouseLeftUpEvent(object sender, MouseButtonEventArgs e)
        {
            if (devManager.clickType == DeviceManager.CH_GAIN || devManager.clickType == DeviceManager.DCA_GAIN)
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
                    // On the audio-network link the last frame is queued through
                    // NotifySendMulThread with an extra argument of 5. A worker thread then waits
                    // 700 ms and repaints on the UI thread through CommonUtil.Echo.
                    danteConn.NotifySendMulThread(devManager.tempSendData, 5);
                    danteConn.sleepTime = 100;
                    
                    var upClickType = devManager.clickType;
                    Task.Factory.StartNew(()=> {
                        Thread.Sleep(700);
                        CommonUtil.Echo(this, () => {
                            if (upClickType == DeviceManager.CH_GAIN)
                            {
                                UpdateAllSliderGain();
                            }else if(upClickType == DeviceManager.DCA_GAIN)
                            {
                                ConsoleUtil.Log("start fresh Dca GAIN on action up.........."+device.dcaGroup.dcaSlidePos);
                                FreshOneDcaGain(device.dcaGroup.dcaSlidePos);
                            }
                        });
                    });
                }
            }
            devManager.clickType = DeviceManager.EMPTY;
            ConsoleUtil.Log("Left Btn Up");
        }
        #endregion

        #region 可见变化
        /// <summary>
        /// Runs only when the page becomes visible. It re-applies the brand-dependent label to the
        /// output link buttons each time the page is shown.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ConsoleUtil.Log("gain 可见");
                FreshAllLinkDifText();
            }
        }
        #endregion

        #region Gain页初始化
        /// <summary>
        /// 初始化Gain页
        /// </summary>
        public void initDefault()
        {
            // Full repaint from the model, run on every Loaded event through Gain_Load. Mute
            // states and priority locks come first, then all 24 gains, then the names.
            ConsoleUtil.Log("-------gain page initDefault------");
            FreshAllMute();
            UpdateAllSliderGain();
            UpdateAllChNames();
        }
        #endregion

        /// <summary>
        /// 更新当前的设备
        /// </summary>
        /// <param name="device"></param>
        public void UpdateDevice(Device device)
        {
            // Only swaps the model reference; nothing is repainted here, so a refresh call or
            // refresh message has to follow for the screen to show the new device.
            this.device = device;
        }

        #region 更新Gain页显示的名称
        /// <summary>
        /// 更新名称
        /// </summary>
        public void UpdateAllChNames()
        {
            // Writes all 24 channel names. The tooltip repeats each name so it can be read in full
            // when the narrow button clips the label.
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                btnLists[i].Content = devManager.strChNames[i];
                btnLists[i].ToolTip = devManager.strChNames[i];
            }
        }

        public void UpdateAllDcaNames()
        {
            // Only the first eight strips carry DCA names, because DCA group k is drawn on strip
            // k; strips 8–23 keep their text.
            for (int i = 0; i < 8; i++)
            {
                btnLists[i].Content = devManager.strDcaNames[i];
                btnLists[i].ToolTip = devManager.strDcaNames[i];
            }
        }

        public void UpdateOneDcaName(int dcaPos)
        {
            // dcaPos indexes both the DCA name table and the strip, because DCA group k is drawn
            // on strip k.
            btnLists[dcaPos].Content = devManager.strDcaNames[dcaPos];
            btnLists[dcaPos].ToolTip = devManager.strDcaNames[dcaPos];
        }
        #endregion

        #region 页面管理类初始化
        /// <summary>
        /// 页面管理类初始化
        /// </summary>
        public void initPage()
        {
            pageManager = PageManager.getInstance();
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = LanleVio.Util.DanteConn.getInstance();
        }
        #endregion


        #region 消息处理
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Both message kinds carry a COPYDATASTRUCT at lParam. preWph selects the action and
            // preWpl carries its argument, usually a channel or DCA position.
            if (e.Message == 500)
            {
                COPYDATASTRUCT mystr;
                mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                mystr = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, mytype);
                int preWph = mystr.preWph;
                switch (preWph)
                {
                    case 82://当前的chtouch的位置
                        int touchChPos = mystr.preWpl;
                        // Most channel-side refreshes are skipped while the page manager is at
                        // position 8, because the strips then show DCA groups and channel mute
                        // data would overwrite them.
                        if (pageManager.cfgPagePos != 8)
                        {
                            FreshAllMute();
                        }
                        break;

                    case 101://Input page 的Gain和Mute
                        if (pageManager.cfgPagePos != 8)
                        {
                            FreshAllMute();
                        }
                        break;
                    case 508://Output page 的Gain
                        if (pageManager.cfgPagePos != 8)
                        {
                            // The delayed refresh is skipped while a fader drag is in progress
                            // (clickType not EMPTY), so incoming values do not pull the fader away
                            // from the mouse. The 600 ms wait runs on a worker thread, and the
                            // repaint is marshalled back to the UI thread through CommonUtil.Echo.
                            if (devManager.clickType == DeviceManager.EMPTY){
                                Task.Factory.StartNew(() => {
                                    try
                                    {
                                        Thread.Sleep(600);
                                        CommonUtil.Echo(this, () => {
                                            UpdateAllSliderGain();
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.StackTrace.ToString();
                                    }
                                });
                            }
                        }
                        break;
                    case 90://改chname
                        int chPos = mystr.preWpl;
                        UpdateChName(chPos);
                        break;
                    case 96://更新chGain  //更新muteState
                    case 588://Restore preset
                        // Cases 96 and 588 share this body. It reloads the current device and
                        // repaints either the DCA view or every channel view, including selection
                        // and link buttons, and then the Mute All button in both cases. Nothing
                        // happens while no device is selected (curDevPos below 0).
                        int pos = mystr.preWpl;
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            if (pageManager.cfgPagePos == 8)
                            {
                                FreshAllDcaMute();
                                FreshAllDcaGain();
                                UpdateAllDcaNames();
                            }
                            else
                            {
                                FreshAllMute();
                                UpdateAllSliderGain();
                                UpdateAllChNames();
                                FreshGainChBtnBg(device.chPos);
                                FreshAllLinkBtn();
                            }
                            FreshMuteAll(device.MuteAll);
                        }
                        break;
                    case 99://通道meter
                        FreshAllSigMeters();
                        break;
                    case 190://刷新设备
                        // Only replaces the model reference; nothing is repainted in this case.
                        UpdateDevice(devManager.GetMainDev(devManager.curDevPos));
                        break;
                    case 157:
                        ConsoleUtil.Log("Command F_GPI......");
                        pos = mystr.preWpl;
                        if (pageManager.cfgPagePos != 8)
                        {
                            FreshAllMute();
                        }
                        break;
                    case 172:
                        ConsoleUtil.Log("F_EMG_OUT......");
                        pos = mystr.preWpl;
                        if (pageManager.cfgPagePos != 8)
                        {
                            FreshAllMute();
                        }
                        break;
                    case 160://全局GPI配置
                        pos = mystr.preWpl;
                        if (pageManager.cfgPagePos != 8)
                        {
                            FreshAllMute();
                        }
                        break;
                    case 181://linked pair
                        if (pageManager.cfgPagePos != 8)
                        {
                            // A link change on the pair that contains pos. The partner's fader is
                            // reloaded from the model, and the selection highlight is redrawn so
                            // it covers or drops the partner. The link buttons switch between
                            // single and common form, and FreshAllMute redoes mute visibility and
                            // priority locks for the new pairing.
                            pos = mystr.preWpl;
                            int linkPos = GetLinkPos(pos);
                            int link = device.m_ChanelEdit[pos].link;
                            int otherLink = device.m_ChanelEdit[linkPos].link;
                            UpdateOtherLinkSliderGain(pos);
                            FreshGainChBtnBg(device.chPos);
                            FreshCommLinkBtn(pos, link, otherLink);
                            FreshAllMute();
                        }
                        break;
                    case 614:
                        // The page manager moved to another configuration page; the strip area is
                        // rebuilt for it, and position 8 switches to the DCA view.
                        int curPagePos = mystr.preWpl;
                        ConsoleUtil.Log("pagePos==============" + curPagePos);
                        ChangeBarShowFromPage(curPagePos);
                        break;
                    case 185:
                        // Same rule as case 508, applied to one DCA fader: the refresh runs only
                        // in the DCA view and only when no fader drag is in progress, after 600 ms
                        // on a worker thread.
                        int dcaPos = mystr.preWpl;
                        ConsoleUtil.Log("ready to fresh the dca gain....");
                        if (pageManager.cfgPagePos == 8)
                        {
                            if (devManager.clickType == DeviceManager.EMPTY)
                            {
                                Task.Factory.StartNew(() => {
                                    try
                                    {
                                        Thread.Sleep(600);
                                        CommonUtil.Echo(this, () => {
                                            FreshOneDcaGain(dcaPos);
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.StackTrace.ToString();
                                    }
                                });
                            }
                        }
                        break;

                    case 186:
                        dcaPos = mystr.preWpl;
                        if (pageManager.cfgPagePos == 8)
                        {
                            ConsoleUtil.Log("ready to fresh the dca mute....");
                            FreshOneDcaMute(dcaPos);
                        }
                        break;

                    case 184:
                        dcaPos = mystr.preWpl;
                        if (pageManager.cfgPagePos == 8)
                        {
                            UpdateOneDcaName(dcaPos);
                        }
                        break;

                    case 187:
                        ConsoleUtil.Log("ready to fresh the mute all....");
                        // The Mute All button colour is set first, then the per-channel mutes;
                        // FreshAllMute ends with the same Mute All repaint.
                        FreshMuteAll(device.MuteAll);
                        FreshAllMute();
                        break;

                    case 109:
                        // Calls UpdateOneDcaName whatever the current page position is.
                        int ch = mystr.preWpl;
                        UpdateOneDcaName(ch);
                        break;

                    case 583:
                        FreshAllSigMetersDefault();
                        break;

                    case 800:
                        ConsoleUtil.Log("comm mouse left down");
                        // Ends any text-box edit that is in progress and puts every box back to
                        // the model value.
                        FreshAllTbLostFocus();
                        break;
                }
            }
            else if (e.Message == 502)//状态指示灯
            {
                COPYDATASTRUCT mystr;
                mystr = new COPYDATASTRUCT();
                Type mytype = mystr.GetType();
                mystr = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, mytype);
                int preWph = mystr.preWph;
                switch (preWph)
                {
                    // The second message kind repaints both mute states and all 24 channel faders
                    // from the model.
                    case 509://当前系统的状态指示灯
                        FreshAllMute();
                        UpdateAllSliderGain();
                        break;
                }
            }
        }
        #endregion

        #region 刷新公共link
        /// <summary>
        /// For each of the 12 pairs, shows the common mute when the pair's first channel (as
        /// Single_Map gives it) has link 1, and the two single mutes otherwise. Only the first
        /// member's link flag is consulted here.
        /// </summary>
        public void FreshAllCommonLinkMuteBtn()
        {
            for (int i = 0; i < Tables.Single_Map.Length; i++)
            {
                int chPos = Tables.Single_Map[i];
                FreshCommMuteLinkBtn(chPos, device.m_ChanelEdit[chPos].link);
            }
        }
        #endregion

        #region 刷新DCA的MUTE
        public void FreshAllDcaMute()
        {
            // Paints the eight DCA mute flags onto the first eight mute buttons. The last
            // argument, 1, is what every mute button passes to BrushUtil.FreshBtnColor, while link
            // buttons pass 6.
            for (int i = 0; i < 8; i++)
            {
                BrushUtil.FreshBtnColor(muteLists[i], device.dcaGroup.mute[i], 1);
            }
        }
        #endregion

        #region 当页面管理类的页面位置改变时，底部的页面也做出相应变化
        public void ChangeBarShowFromPage(int pagePos)
        {
            // Switches the strip area between the DCA view (page 8) and the channel view. The DCA
            // view clears highlights and hides the scroll titles, meters, Mute All and all link
            // buttons; the channel view restores them and redraws the selection and link state.
            // Both views then repaint mutes, choose which strip grids are shown and load the first
            // eight faders from the matching source.
            UpdateDcaChNames(pagePos);
            if (pagePos == 8)//Dca page
            {
                FreshAllBtnDefBg();
                ShowBotBarTitleVisual(Visibility.Hidden);
                ShowMeterVisual(false);
                ShowMuteAllVisual(false);
                HideCommonLinkBtn();
            }else
            {
                ShowBotBarTitleVisual(Visibility.Visible);
                ShowMeterVisual(true);
                ShowMuteAllVisual(true);
                FreshGainChBtnBg(device.chPos);
                FreshAllLinkBtn();
            }
            FreshAllMute();
            ShowBotBarPriorityVisual(pagePos);
            UpdateAllFromDcaOrCh();
            ConsoleUtil.Log("pagePos====================="+pagePos);
        }
        #endregion

        #region 刷新Mute All
        public void ShowMuteAllVisual(bool flag)
        {
            btnMuteAll.Visibility = flag? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region 刷新刷新DCA Gain
        public void FreshOneDcaGain(int dcaPos)
        {
            // Bounds check against the DCA gain table, so a position from a message that has no
            // group is ignored.
            if(dcaPos < device.dcaGroup.gain.Length)
            {
                updateSingleSlider(dcaPos, device.dcaGroup.gain[dcaPos]);
            }
        }

        public void FreshAllDcaGain()
        {
            for (int i = 0; i < 8; i++)
            {
                updateSingleSlider(i, device.dcaGroup.gain[i]);
            }
        }
        #endregion

        #region 刷新刷新DCA的Mute
        public void FreshOneDcaMute(int dcaPos)
        {
            FreshMuteBg(muteLists, dcaPos, device.dcaGroup.mute[dcaPos]);
        }
        #endregion

        #region 改变底部页面第一条和第二条的显示
        public void ShowBotBarPriorityVisual(int pagePos)
        {
            // The DCA view shows only the first grid (strips 0–7) and collapses the others. The
            // channel view follows devManager.arrowSign: entry 0 is 0 or 1 for inputs 1–8 or 9–12,
            // and entry 1 is 2 or 3 for outputs 1–8 or 9–12. For example, {1, 2} shows
            // stack_left_2 and stack_right_1. Any other combination leaves the current visibility
            // unchanged.
            if (pagePos == 8)//Dca page
            {
                stack_left_1.Visibility = Visibility.Visible;
                stack_left_2.Visibility = Visibility.Collapsed;
                stack_right_1.Visibility = Visibility.Collapsed;
                stack_right_2.Visibility = Visibility.Collapsed;
            }else 
            {
                if (devManager.arrowSign[0] == 0 && devManager.arrowSign[1] == 2)
                {
                    stack_left_1.Visibility = Visibility.Visible;
                    stack_left_2.Visibility = Visibility.Hidden;
                    stack_right_1.Visibility = Visibility.Visible;
                    stack_right_2.Visibility = Visibility.Hidden;
                }
                else if (devManager.arrowSign[0] == 0 && devManager.arrowSign[1] == 3)
                {
                    stack_left_1.Visibility = Visibility.Visible;
                    stack_left_2.Visibility = Visibility.Hidden;
                    stack_right_1.Visibility = Visibility.Hidden;
                    stack_right_2.Visibility = Visibility.Visible;
                }
                if (devManager.arrowSign[0] == 1 && devManager.arrowSign[1] == 2)
                {
                    stack_left_1.Visibility = Visibility.Hidden;
                    stack_left_2.Visibility = Visibility.Visible;
                    stack_right_1.Visibility = Visibility.Visible;
                    stack_right_2.Visibility = Visibility.Hidden;
                }
                else if (devManager.arrowSign[0] == 1 && devManager.arrowSign[1] == 3)
                {
                    stack_left_1.Visibility = Visibility.Hidden;
                    stack_left_2.Visibility = Visibility.Visible;
                    stack_right_1.Visibility = Visibility.Hidden;
                    stack_right_2.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        #region 更新底部页面
        public void UpdateAllFromDcaOrCh()
        {
            // Loads only the first eight faders, from the DCA gains on page 8 and from channel
            // gains otherwise. In the DCA view the eight mute buttons are also repainted from the
            // DCA mute flags.
            int[] gainArr = new int[8];
            int[] muteArr = new int[8];
            for (int i = 0; i < gainArr.Length; i++)
            {
                if(pageManager.cfgPagePos == 8)
                {
                    gainArr[i] = device.dcaGroup.gain[i];
                    muteArr[i] = device.dcaGroup.mute[i];
                    FreshMuteBg(muteLists, i, muteArr[i]);
                    ConsoleUtil.Log("dca i===="+i+"========dca mute======="+muteArr[i]);
                }
                else
                {
                    gainArr[i] = device.m_ChanelEdit[i].chGain;
                }
                updateSingleSlider(i, gainArr[i]);
            }
        }
        #endregion

        #region 刷新公共Mute
        /// <summary>
        /// 刷新入口Mute
        /// </summary>
        public void ShowAllCommonMuteVisual()
        {
            // Shows a pair's common mute when its first channel (from Single_Map) is linked, and
            // hides it otherwise; the single mute buttons are left untouched here.
            for (int i = 0; i < Tables.Single_Map.Length; i++)
            {
                int pos = Tables.Single_Map[i];
                int link = device.m_ChanelEdit[pos].link;
                if (link == 1)
                {
                    commonMuteList[i].Visibility = Visibility.Visible;
                }
                else
                {
                    commonMuteList[i].Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        #region 更改Dca或者Ch名字
        public void UpdateDcaChNames(int pagePos)
        {
            // Loops over the length of the chosen name table, so with eight DCA names only the
            // first eight buttons change and strips 8–23 keep their channel names.
            string[] strNames = pagePos == 8 ? devManager.strDcaNames : devManager.strChNames;
            if (strNames != null)
            {
                for (int i = 0; i < strNames.Length; i++)
                {
                    btnLists[i].Content = strNames[i];
                    btnLists[i].ToolTip = strNames[i];
                }
            }
        }
        #endregion

        #region 刷新底部页面的标题显示状态
        public void ShowBotBarTitleVisual(Visibility visible)
        {
            stack_left_title.Visibility = visible;
            stack_right_title.Visibility = visible;
        }
        #endregion

        #region 刷新底部页面Meter显示状态
        public void ShowMeterVisual(bool flag)
        {
            // Only the first eight meters are switched; meters on strips 8–23 keep whatever
            // visibility they have.
            for (int i = 0; i < 8; i++)
            {
                sigMeters[i].Visibility = flag? Visibility.Visible : Visibility.Hidden;
            }
        }
        #endregion

        #region 刷新所有Priority
        /// <summary>
        /// 刷新所有Priority Mute
        /// </summary>
        public void FreshAllGpiPriority(int devID)
        {
            // Repaints the priority locks on the mute buttons first, then the hint label that
            // explains them.
            FreshAllGpiMute();
            FreshGpiPriorityText();
        }
        #endregion

        #region 是否显示EMG P
        public bool IsEmgShowForAllDevice()
        {
            for (int i = 0; i < devManager.listMainDev.Count; i++)
            {
                Device device = devManager.listMainDev[i];
            }
            return false;
        }
        #endregion

        #region 是否是GPI mute all
        public bool IsGpiAllMute()
        {
            // GetGpiType returns 3 or 6 for all-mute priority, decided by the first or the second
            // GPI respectively (see GetGpiStatus).
            int gpiType = GetGpiType();
            return gpiType == 3 || gpiType == 6;
        }
        #endregion

        #region 是否是GPI Priority
        public bool IsGpiInputPriority()
        {
            // GetGpiType returns 1 or 4 for input priority, decided by the first or the second
            // GPI.
            int gpiType = GetGpiType();
            return gpiType == 1 || gpiType == 4;
        }
        #endregion

        #region 是否是GPI Emg
        public bool IsGpiEmg()
        {
            // GetGpiType returns 2 or 5 for emergency priority, decided by the first or the second
            // GPI.
            int gpiType = GetGpiType();
            return gpiType == 2 || gpiType == 5;
        }
        #endregion

        #region 是否是是Disable
        public bool IsGpiDisable()
        {
            // GetGpiType returns 0 when neither GPI is active.
            int gpiType = GetGpiType();
            return gpiType == 0;
        }
        #endregion



        #region 刷新GPI Priority Mute
        /// <summary>
        /// 优先级不同，更改下面EMG 1-12    GPI Priority 1-20
        /// </summary>
        public void FreshGpiPriorityMute()
        {

        }
        #endregion

        #region 刷新EMG Priority Mute
        /// <summary>
        /// 刷新EMG Priority Mute
        /// </summary>
        public void FreshEmgPriorityMute(int gpiType)
        {
            // Chooses which GPI's emergency table to read: GPI 0 when gpiType is 2 (emergency from
            // the first GPI), otherwise GPI 1. emgOutSels is read as 16 rows of 12 output flags,
            // and the row used is the one whose 1-based number equals this device's DeviceId;
            // DeviceId 3 reads row 2, for example. An id outside 1–16 matches no row and changes
            // nothing.
            int emgType = gpiType == 2 ? 0 : 1;
            if (device != null)
            {
                int[,] emgOutSels = device.Gpi[emgType].emgOutSel;
                for (int i = 0; i < 16; i++)
                {
                    int hDevId = i + 1;
                    if (device.DeviceId == hDevId)
                    {
                        for (int j = 0; j < 12; j++)
                        {
                            int emgFlag = emgOutSels[i, j];
                            FreshOneEmgMute(j, emgFlag);
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// pos is an output number 0–11: gpiMuteList[pos] is that output's mute button, and its
        /// model entry is channel pos + 12. Flag 1 locks the button as P at reduced opacity; any
        /// other value restores the normal Mute button, coloured from the stored mute.
        /// </summary>
        public void FreshOneEmgMute(int pos,int flag)
        {
            if (flag == 1)
            {
                BrushUtil.FreshBtnColor(gpiMuteList[pos], flag, 1);
                gpiMuteList[pos].Content = "P";
                gpiMuteList[pos].IsEnabled = false;
                gpiMuteList[pos].Opacity = 0.8;
            }
            else
            {
                int chMute = device.m_ChanelEdit[pos + 12].chMute;
                BrushUtil.FreshBtnColor(gpiMuteList[pos],chMute, 1);
                gpiMuteList[pos].Content = "Mute";
                gpiMuteList[pos].IsEnabled = true;
                gpiMuteList[pos].Opacity = 1;
            }
        }
        #endregion

        #region 刷新Gpi优先级文本
        public void FreshGpiPriorityText()
        {
            // With no broadcast priority, the hint text is taken from Tables.GPI_TYPE_HINTS at the
            // 0–6 value of GetGpiType. With broadcast priority active, the hint names either
            // broadcast priority (isRpmBroad) or the device whose GPI emergency is active.
            if (devManager.broadPriority == 0)
            {
                if (device != null)
                {
                    int gpiType = GetGpiType();
                    lb_hint.Content = Tables.GPI_TYPE_HINTS[gpiType];
                }
            }
            else
            {
                if (devManager.isRpmBroad)
                {
                    lb_hint.Content = "Broadcast Priority";
                }
                else
                {
                    lb_hint.Content = GetGpiActiveHint(devManager.devId);
                }
            }
        }
        #endregion

        #region 获取连接了GPI的设备的外部优先级提示
        //获取连接了GPI的设备的外部优先级提示
        public string GetGpiActiveHint(int devID)
        {
            // Builds the text "Name(ID) GPI Emergency Priority" for the given device; it returns
            // an empty string when the id does not resolve to a main device.
            string retHint = "";
            Device device = devManager.GetMainDevFromDevID(devID);
            if (device != null)
            {
                string devHint = device.DeviceName + "(" + device.StrDevId + ") ";
                string typHint = "GPI Emergency Priority";
                retHint = devHint + typHint;
            }
            return retHint;
        }
        #endregion

        #region getGlobalGpiType
        public int GetGlobalGpiType(int devID)
        {
            // Same decoding as GetGpiType, but for any main device found by id; it returns 0,
            // meaning no GPI active, when the id is unknown.
            int ctrl1 = 0;
            int ctrl2 = 0;
            Device device = devManager.GetMainDevFromDevID(devID);
            if (device != null)
            {
                for (int i = 0; i < 2; i++)
                {
                    Gpi gpi = device.Gpi[i];
                    if (i == 0) ctrl1 = gpi.ctrl;
                    else ctrl2 = gpi.ctrl;
                }
                ConsoleUtil.Log("devID==="+device.StrDevId + "====ctrl1======="+ctrl1 + "============ctrl2======="+ctrl2);
                return GetGpiStatus(ctrl1, ctrl2);
            }
            return 0;
        }
        #endregion

        #region GetGpiType
        public int GetGpiType()
        {
            int ctrl1 = 0;
            int ctrl2 = 0;
            // Reads the ctrl code of the first two GPIs of the current device; device.Gpi needs at
            // least two entries.
            for (int i = 0; i < 2; i++)
            {
                Gpi gpi = device.Gpi[i];
                if (i == 0) ctrl1 = gpi.ctrl;
                else ctrl2 = gpi.ctrl;
            }
            return GetGpiStatus(ctrl1, ctrl2);
        }

        /// <summary>
        /// Maps the two GPI control codes to a type from 0 to 6. A code of 16 or below counts as
        /// inactive; a code above 16 gets its rank from GetGpiPriority. Results 1–3 mean input
        /// priority, emergency or all-mute decided by GPI 1, and 4–6 mean the same decided by GPI
        /// 2. When both GPIs are active, the higher rank wins and a tie is credited to GPI 1.
        /// Example: ctrl1 19 and ctrl2 17 give ranks 3 and 2, so the result is 2.
        /// </summary>
        public int GetGpiStatus(int ctrl1,int ctrl2)
        {
            // Both 0 or both 16 count as disabled. Mixed inactive codes such as 0 and 16 match
            // none of the branches below and also end at the final return 0.
            if (ctrl1 == 0 && ctrl2 == 0 || (ctrl1 == 16 && ctrl2 == 16))
            {
                return 0;
            }
            else if (ctrl1 > 16 && ctrl2 > 16)
            {
                int gpiPri1 = GetGpiPriority(ctrl1);
                int gpiPri2 = GetGpiPriority(ctrl2);
                if (gpiPri1== gpiPri2)
                {
                    if(gpiPri1 == PriInput)
                        return 1;
                    else if (gpiPri1 == PriEmg)
                        return 2;
                    else
                        return 3;
                }else
                {
                    if (gpiPri1 > gpiPri2)
                    {
                        if (gpiPri1 == PriInput)
                            return 1;
                        else if (gpiPri1 == PriEmg)
                            return 2;
                        else
                            return 3;
                    }
                    else
                    {
                        if (gpiPri2 == PriInput)
                            return 4;
                        else if (gpiPri2 == PriEmg)
                            return 5;
                        else
                            return 6;
                    }
                }
            }
            else if ((ctrl2 < 16 || ctrl2 == 16) && ctrl1 > 16)
            {
                int gpiPri1 = GetGpiPriority(ctrl1);
                if (gpiPri1 == PriInput)
                    return 1;
                else if (gpiPri1 == PriEmg)
                    return 2;
                else
                    return 3;
            }
            else if ((ctrl1 < 16 || ctrl1 == 16) && ctrl2 > 16)
            {
                int gpiPri2 = GetGpiPriority(ctrl2);
                if (gpiPri2 == PriInput)
                    return 4;
                else if (gpiPri2 == PriEmg)
                    return 5;
                else
                    return 6;
            }
            return 0;
        }

        public int GetGpiPriority(int ctrl)
        {
            // Code 19 ranks as emergency and 17 as input priority; every other code, 18 included,
            // ranks as all-mute. Example: ctrl1 0 and ctrl2 18 give rank 1 from GPI 2, so
            // GetGpiStatus returns 6.
            if (ctrl == 19)
                return PriEmg;
            else if (ctrl == 17) 
                return PriInput;
            return PriAllMute;
        }

        public void FreshAllSigMeters()
        {
            for (int i = 0; i < sigMeters.Count; i++)
            {
                // Copies one meter value per strip; device.meter.sigMeter needs at least 24
                // entries.
                sigMeters[i].posvalue = device.meter.sigMeter[i];
            }
        }

        public void FreshAllSigMetersDefault()
        {
            for (int i = 0; i < sigMeters.Count; i++)
            {
                // Drops every meter to 0, for example when the unit stops reporting levels.
                sigMeters[i].posvalue = 0;
            }
        }
        #endregion

        #region 刷新通道名称
        public void UpdateChName(int pos)
        {
            // Guarded because btnLists stays null until initData runs, and a rename message can
            // arrive before that.
            if (btnLists != null)
            {
                btnLists[pos].Content = devManager.strChNames[pos];
                btnLists[pos].ToolTip = devManager.strChNames[pos];
            }
        }
        #endregion

        #region 初化通道上面的bar
        public void initChannelBarData()
        {
            string controlName = "";
            string muteName = "";
            string meter = "";
            CMeter cmeter = null;
            Button button = null;
            Button mute = null;
            Button link = null;
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                // The controls are found by names built from the index, so a markup name that
                // breaks the pattern leaves a null entry that fails on first use.
                controlName = String.Format("ichbtn_{0}", i);
                muteName = String.Format("imute_{0}", i);
                meter = String.Format("iMeter_{0}", i);
                button = (Button)FindName(controlName);
                mute = (Button)FindName(muteName);
                cmeter = ((CMeter)FindName(meter));
                btnLists.Add(button);
                muteLists.Add(mute);
                sigMeters.Add(cmeter);
                // The output mute buttons are also collected into gpiMuteList, because the
                // priority locks only ever apply to outputs.
                if (i >= 12 && i < MAX_CHANNEL)
                {
                    gpiMuteList.Add(mute);
                }
                if (i < 12)
                {
                    string flag = "IN";
                    // Gives IN01–IN12 for 0–11 and OUT01–OUT12 for 12–23; i 14 gives OUT03, for
                    // example. Both branches amount to a 1-based number within the side.
                    int index = i == 0 ? 1 : i + 1;
                    button.Content = ConvertText(flag, index);
                }
                else
                {
                    string flag = "OUT";
                    int index = i == 12 ? 1 : i - 12 + 1;
                    button.Content = ConvertText(flag, index);
                }
            }
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                controlName = String.Format("link_{0}", i);
                link = (Button)FindName(controlName);
                singleLinkList.Add(link);
                // There are only 12 common link buttons, and they start hidden; FreshAllLinkBtn
                // later decides which form each pair shows.
                if (i < 12)
                {
                    controlName = String.Format("comm_link_{0}", i);
                    link = (Button)FindName(controlName);
                    commonLinkList.Add(link);
                    commonLinkList[i].Visibility = Visibility.Hidden;
                }
            }

            // The common mutes start hidden until ShowAllMuteVisual finds a linked pair.
            for (int i = 0; i < 12; i++)
            {
                controlName = String.Format("comm_mute_{0}", i);
                mute = (Button)FindName(controlName);
                commonMuteList.Add(mute);   
                commonMuteList[i].Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region 刷新所有link的显示文本
        public void FreshAllLinkDifText()
        {
            // Only the output link buttons (indexes 12–23) are relabelled; input link buttons keep
            // the text Link from the style.
            string Link = getLinkDifText();
            for (int i = 0; i < singleLinkList.Count; i++)
            {
                Button btn = singleLinkList[i];
                if(i > 11)
                {
                    btn.Content = Link;
                }
            }
        }

        public string getLinkDifText()
        {
            // The MELDARIA brand labels output pairing "Link"; every other brand gets "Stereo".
            if (devManager.logo == DeviceManager.MELDARIA)
            {
                return "Link";
            }
            return "Stereo";
        }
        #endregion

        #region 点击通道名称
        private void ichbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Selects a channel in the channel view. It stores the position as device.chPos,
            // highlights it together with a linked partner, and posts message 501 to DspPage and
            // to MainWindow, the latter with the position as argument. In the DCA view a click
            // only logs the position.
            Button button = sender as Button;
            int pos = Convert.ToInt16(button.Tag);
            if (pageManager.cfgPagePos != 8)
            {
                device.chPos = pos;
                FreshGainChBtnBg(pos);
                CommonUtil.sendMsgWithoutData("DspPage", 501, 0, 0);
                CommonUtil.sendMsgWithoutData("MainWindow", 501, pos, 0);
            }
            ConsoleUtil.Log("pos============"+pos);
        }
        #endregion

        #region 刷新Gpi提示
        public void UpdateGpiHint(string content)
        {
            lb_hint.Content = content;
        }
        #endregion

        #region 双击修改名称

        private void ichbtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the name editor modally in the channel view only. The page blocks until the
            // window closes, and the new names reach the strips through later rename messages.
            if (pageManager.cfgPagePos != 8)
            {
                NameWindow win = new NameWindow(1);
                win.ShowDialog();
            }
        }
        #endregion

        #region 取消所有的TextBox的焦点
        public void FreshAllTbLostFocus()
        {
            // Clears keyboard focus first, so that no box keeps an edit, then rewrites every box
            // from the model. In the DCA view only the boxes that have a DCA gain are rewritten.
            Keyboard.ClearFocus();
            for (int i = 0; i < ch_TextBox.Length; i++)
            {
                TextBox tb = ch_TextBox[i];
                int Index = Convert.ToInt16(i);
                ch_TextBox[i].IsReadOnly = true;
                if (pageManager.cfgPagePos == 8)
                {
                    if (Index < device.dcaGroup.gain.Length)
                    {
                        tb.Text = GetGainValue(device.dcaGroup.gain[Index]);
                    }
                }
                else
                {
                    tb.Text = GetGainValue(device.m_ChanelEdit[Index].chGain);
                }
            }
        }
        #endregion

        #region TextBox的LostFocus
        /// <summary>
        /// 不编辑textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ichEd_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Any edit not committed with Enter is dropped: the box goes back to read-only and
            // shows the model value formatted by GetGainValue. Tag is the strip index set in
            // initialFaderSlider.
            TextBox textBox = sender as TextBox;
            int Index = Convert.ToInt16(textBox.Tag);
            ConsoleUtil.Log("lost focus read only......."+textBox.Tag);
            textBox.Background = Brushes.Transparent;
            textBox.Foreground = Brushes.Black;
            textBox.IsReadOnly = true;
            if (pageManager.cfgPagePos == 8)
            {
                textBox.Text = GetGainValue(device.dcaGroup.gain[Index]);

            }
            else
            {
                textBox.Text = GetGainValue(device.m_ChanelEdit[Index].chGain);
            }
        }
        #endregion

        #region TextBox的KeyDown
        private void ichEd_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            #region Enter编辑textbox并发送
            // Only Enter commits an edit; other keys type into the box normally.
            if (e.Key == Key.Return)
            {
                TextBox textBox = sender as TextBox;
                int Index = Convert.ToInt16(textBox.Tag);
                double dvalue = 0;
                string edValue = textBox.Text.Trim();
                // A non-numeric entry sends nothing; the box still returns to read-only below and
                // keeps the typed text until it loses focus.
                if (double.TryParse(edValue, out dvalue))
                {
                    // Converts dB to the half-dB step used everywhere, after the input is passed
                    // to CommonUtil.checkAvalibleInput with bounds -80 and 15. Example: -10.3
                    // gives (69.7 × 2) = 139.4, which the cast truncates to 139, shown again as
                    // -10.5dB.
                    double avdvalue = CommonUtil.checkAvalibleInput(dvalue, -80, 15);
                    int value = (int)((avdvalue + 80) * 2);
                    if (pageManager.cfgPagePos == 8)
                    {
                        device.dcaGroup.gain[Index] = value;
                    }
                    else
                    {
                        // A linked partner takes the same stored gain before the send below, so it
                        // leaves in the same frame.
                        device.m_ChanelEdit[Index].chGain = value;
                        if (device.m_ChanelEdit[Index].link == 1)
                        {
                            int linkPos = device.GetLinkPos(Index);
                            device.m_ChanelEdit[linkPos].chGain = value;
                        }
                    }
                    // The whole 12-value gain block of the affected side is sent, not a single
                    // value, which is why the partner's gain was written into the model first.
                    int inOutType = Index < 12 ? IN : OUT;
                    if (Conn.mode == 0)
                    {
                        if (connect.conn)
                        {
                            if (pageManager.cfgPagePos == 8)
                            {
                                connect.NotifySendThread(command.CMD_DCA_GAIN(Index, value));
                            }
                            else
                            {
                                int[] data = GetSendGainData(inOutType);
                                connect.NotifySendThread(command.CMD_Gain(inOutType, data));
                            }
                        }
                        else
                        {
                            // Without a live TCP connection the strip is only repainted locally.
                            updateSingleSlider(Index, value);
                        }
                    }
                    else if (Conn.mode == 1)
                    {
                        if (pageManager.cfgPagePos == 8)
                        {
                            danteConn.NotifySendMulThread(command.CMD_DCA_GAIN(Index, value));
                        }
                        else
                        {
                            int[] data = GetSendGainData(inOutType);
                            danteConn.NotifySendMulThread(command.CMD_Gain(inOutType, data));
                        }
                    }
                    else
                    {
                        updateSingleSlider(Index, value);
                    }
                }
                textBox.IsReadOnly = true;
                textBox.Background = Brushes.Transparent;
                textBox.Foreground = Brushes.Black;
            }
            #endregion

        }
        #endregion

        #region 获取Mute数据
        public int[] GetMuteData()
        {
            // Snapshot of all 24 stored mute flags, used as the base frame that imute_Click edits
            // before sending.
            int[] data = new int[MAX_CHANNEL];
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                data[i] = device.m_ChanelEdit[i].chMute;
            }
            return data;
        }
        /// <summary>
        /// Builds a full 24-value mute frame where both members of a pair get the opposite of
        /// chPos's stored mute and every other channel keeps its value. Example: chPos 4 unmuted
        /// (0), linkPos 5 gives 1 at indexes 4 and 5.
        /// </summary>
        public int[] GetCommonMuteData(int chPos,int linkPos)
        {
            int[] data = new int[MAX_CHANNEL];
            int flag = device.m_ChanelEdit[chPos].chMute == 0 ? 1 : 0;
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                if (i == chPos || i == linkPos)
                {
                    data[i] = flag;
                }
                else
                {
                    data[i] = device.m_ChanelEdit[i].chMute;
                }
            }
            return data;
        }
        #endregion

        #region TextBox双击
        private void edChanelDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Clears the box and makes it editable with a white background. Enter then commits
            // through ichEd_KeyDown, and losing focus reverts through ichEd_LostFocus.
            TextBox textBox = sender as TextBox;
            textBox.Clear();
            textBox.IsReadOnly = false;
            textBox.Foreground = Brushes.Black;
            textBox.Background = Brushes.White;
            textBox.Focus();
        }
        #endregion

        #region 页面滚动命令
        /// <summary>
        /// 单击页面滚动命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Scroll(object sender, System.Windows.RoutedEventArgs e)
        {
            // Tags 0 and 1 pick the left half and tags 2 and 3 the right half. Storing them in
            // arrowSign lets ShowBotBarPriorityVisual restore the same halves after a page switch.
            Button button = sender as Button;
            int pos = Convert.ToInt16(button.Tag);
            if (pos < 2)
            {
                devManager.arrowSign[0] = pos;
            }
            else
            {
                devManager.arrowSign[1] = pos;
            }
            ShowGainBarVisual(pos);
        }
        #endregion

        #region ShowGainBarVisual
        public void ShowGainBarVisual(int pos)
        {
            if (pos == 0)
            {
                stack_left_1.Visibility = Visibility.Visible;
                stack_left_2.Visibility = Visibility.Hidden;
            }
            else if (pos == 1)
            {
                stack_left_1.Visibility = Visibility.Hidden;
                stack_left_2.Visibility = Visibility.Visible;
            }
            else if (pos == 2)
            {
                stack_right_1.Visibility = Visibility.Visible;
                stack_right_2.Visibility = Visibility.Hidden;
            }
            else if (pos == 3)
            {
                stack_right_1.Visibility = Visibility.Hidden;
                stack_right_2.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region 连接文本转换
        public string ConvertText(string name, int pos)
        {
            // Zero-pads to two digits: ("IN", 3) gives IN03 and ("OUT", 12) gives OUT12.
            if (pos < 10) return name + "0" + pos;
            else return name + pos;
        }
        #endregion

        #region 刷新通道按钮Background
        public void FreshGainChBtnBg(int chPos)
        {
            // Resets every name button, then highlights the selected one and its partner when
            // linked. Example: chPos 6 with link 1 highlights buttons 6 and 7.
            FreshAllBtnDefBg();
            if (device.m_ChanelEdit[chPos].link == 1)
            {
                int linkPos = GetLinkPos(chPos);
                FreshOneBtnBg(linkPos);
            }
            FreshOneBtnBg(chPos);
        }
        public void FreshBtnBg(List<Button> btnLists,int pos)
        {
            if (btnLists != null)
            {
                for (int i = 0; i < btnLists.Count; i++)
                {
                    // Brush 6 marks the selected button and brush 5 is the normal background, the
                    // same pair used by FreshOneBtnBg and FreshAllBtnDefBg.
                    btnLists[i].Background = i == pos ? BrushUtil.GetBrush(6) : BrushUtil.GetBrush(5);
                }
            }
        }
        public void FreshOneBtnBg(int pos)
        {
            // Out-of-range positions are ignored rather than throwing.
            if (btnLists != null && pos < btnLists.Count)
                btnLists[pos].Background = BrushUtil.GetBrush(6);
        }
        public void FreshAllBtnDefBg()
        {
            if (btnLists != null)
            {
                for (int i = 0; i < btnLists.Count; i++)
                {
                    btnLists[i].Background = BrushUtil.GetBrush(5);
                }
            }
        }
        #endregion

        #region 刷新Dca Mute颜色
        public void FreshMuteBg(List<Button> muteLists,int pos,int flag)
        {
            ConsoleUtil.Log("FreshMuteBg..............."+"pos===="+pos+"=====flag===="+flag);
            // Does nothing before the lists are filled.
            if (muteLists!=null && muteLists.Count > 0)
            {
                BrushUtil.FreshBtnColor(muteLists[pos], flag, 1);
            }
        }
        #endregion

        #region RPM优先级RPM
        public void FreshRpmPriorityMute(int[] flags)
        {
            // flags is read per output, so it needs at least 12 entries. Flag 1 locks the output
            // mute as P; anything else shows an unmuted, enabled Mute button.
            for (int i = 0; i < gpiMuteList.Count; i++)
            {
                if (flags[i] == 1)
                {
                    BrushUtil.FreshBtnColor(gpiMuteList[i], 1, 1);
                    gpiMuteList[i].Content = "P";
                    gpiMuteList[i].IsEnabled = false;
                    gpiMuteList[i].Opacity = 0.8;
                }
                else
                {
                    BrushUtil.FreshBtnColor(gpiMuteList[i], 0, 1);
                    gpiMuteList[i].Content = "Mute";
                    gpiMuteList[i].IsEnabled = true;
                    gpiMuteList[i].Opacity = 1;
                }
            }
        }
        #endregion

        #region 刷新输入优先级Mute
        public void FreshInputPriorityMute()
        {
            // gpiMuteList 0–7 are outputs 1–8 (channels 12–19) and are locked; outputs 9–12 stay
            // usable. This matches the input-priority case in FreshAllGpiMute.
            for (int i = 0; i < gpiMuteList.Count; i++)
            {
                if (i < 8)
                {
                    BrushUtil.FreshBtnColor(gpiMuteList[i], 1, 1);
                    gpiMuteList[i].Content = "P";
                    gpiMuteList[i].IsEnabled = false;
                    gpiMuteList[i].Opacity = 0.8;
                }
                else
                {
                    BrushUtil.FreshBtnColor(gpiMuteList[i], 0, 1);
                    gpiMuteList[i].Content = "Mute";
                    gpiMuteList[i].IsEnabled = true;
                    gpiMuteList[i].Opacity = 1;
                }
            }
        }
        #endregion

        #region 刷新所有GPI Mute
        /// <summary>
        /// Sets text, enabled state, opacity and colour of every single mute button from the model
        /// and the active priority. In the DCA view the first eight buttons simply show the DCA
        /// mute flags. Otherwise the GPI type decides which outputs are locked as P, unless
        /// broadcast priority is active, in which case devManager.rpmPriOutput decides.
        /// </summary>
        public void FreshAllGpiMute()
        {
            int[] rpmPriOutput = devManager.rpmPriOutput;
            for (int i = 0; i < muteLists.Count; i++)
            {
                Button btn = muteLists[i];
                if (pageManager.cfgPagePos == 8)
                {
                    if (i < device.dcaGroup.mute.Length)
                    {
                        btn.Content = "Mute";
                        btn.IsEnabled = true;
                        btn.Opacity = 1;
                        int mute = device.dcaGroup.mute[i];
                        BrushUtil.FreshBtnColor(btn,mute, 1);
                    }
                }
                else
                {
                    if (devManager.broadPriority == 0)
                    {
                        if (IsGpiDisable())
                        {
                            btn.Content = "Mute";
                            btn.IsEnabled = true;
                            btn.Opacity = 1;
                            int chMute = device.m_ChanelEdit[i].chMute;
                            BrushUtil.FreshBtnColor(btn, chMute, 1);
                        }else if (IsGpiAllMute())
                        {
                            if (i < 12)
                            {
                                btn.Content = "Mute";
                                btn.IsEnabled = true;
                                btn.Opacity = 1;
                                int chMute = device.m_ChanelEdit[i].chMute;
                                BrushUtil.FreshBtnColor(btn, chMute, 1);
                            }
                            else
                            {
                                btn.Content = "P";
                                btn.IsEnabled = false;
                                btn.Opacity = 0.7;
                                BrushUtil.FreshBtnColor(btn, 1, 1);
                            }
                        }
                        else if (IsGpiInputPriority())
                        {
                            if (i < 12)
                            {
                                btn.Content = "Mute";
                                btn.IsEnabled = true;
                                btn.Opacity = 1;
                                int chMute = device.m_ChanelEdit[i].chMute;
                                BrushUtil.FreshBtnColor(btn, chMute, 1);
                            }else
                            {
                                if (i < 20)
                                {
                                    BrushUtil.FreshBtnColor(btn, 1, 1);
                                    btn.Content = "P";
                                    btn.IsEnabled = false;
                                    btn.Opacity = 0.8;
                                }
                                else
                                {
                                    btn.Content = "Mute";
                                    btn.IsEnabled = true;
                                    btn.Opacity = 1;
                                    int chMute = device.m_ChanelEdit[i].chMute;
                                    BrushUtil.FreshBtnColor(btn, chMute, 1);
                                }
                            }
                        }
                        else if (IsGpiEmg())
                        {
                            if (i >= 12 && GetGpiEmgFlag()[i - 12] == 1)
                            {
                                btn.Content = "P";
                                btn.IsEnabled = false;
                                btn.Opacity = 0.8;
                                BrushUtil.FreshBtnColor(btn, 1, 1);
                            }
                            else
                            {
                            btn.Content = "Mute";
                            btn.IsEnabled = true;
                            btn.Opacity = 1;
                            int chMute = device.m_ChanelEdit[i].chMute;
                            BrushUtil.FreshBtnColor(btn, chMute, 1);
                            }
                        }

                    }
                    else
                    {
                        // With broadcast priority active, inputs stay usable and each output is
                        // locked when its rpmPriOutput entry, indexed from the first output (i -
                        // 12), is 1.
                        if (i < 12)
                        {
                            btn.Content = "Mute";
                            btn.IsEnabled = true;
                            btn.Opacity = 1;
                            int chMute = device.m_ChanelEdit[i].chMute;
                            BrushUtil.FreshBtnColor(btn, chMute, 1);
                        }
                        else
                        {
                            if (devManager.rpmOrGpiEmgFlag == 0)
                            {
                                if (rpmPriOutput[i - 12] == 1)
                                {
                                    btn.Content = "P";
                                    btn.IsEnabled = false;
                                    btn.Opacity = 0.8;
                                    BrushUtil.FreshBtnColor(btn, 1, 1);
                                }else
                                {
                                    btn.Content = "Mute";
                                    btn.IsEnabled = true;
                                    btn.Opacity = 1;
                                    int chMute = device.m_ChanelEdit[i].chMute;
                                    BrushUtil.FreshBtnColor(btn, chMute, 1);
                                }
                            }
                            else
                            {
                                if (rpmPriOutput[i - 12] == 1)
                                {
                                    btn.Content = "P";
                                    btn.IsEnabled = false;
                                    btn.Opacity = 0.8;
                                    BrushUtil.FreshBtnColor(btn, 1, 1);
                                }else
                                {
                                    btn.Content = "Mute";
                                    btn.IsEnabled = true;
                                    btn.Opacity = 1;
                                    int chMute = device.m_ChanelEdit[i].chMute;
                                    BrushUtil.FreshBtnColor(btn, chMute, 1);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 刷新公共端GPI Mute
        public void FreshAllCommGpiMute()
        {
            // Pair-level counterpart of FreshAllGpiMute. Common indexes below 6 are treated as
            // input pairs and always stay usable except under the disabled and broadcast rules;
            // indexes 6–11 are the output pairs that the priorities can lock.
            int[] rpmPriOutput = devManager.rpmPriOutput;

            for (int i = 0; i < commonMuteList.Count; i++)
            {
                int chPos = Tables.Single_Map[i];
                Button btn = commonMuteList[i];
                if (devManager.broadPriority == 0)
                {
                    if (IsGpiDisable())
                    {
                        btn.Content = "Mute";
                        btn.IsEnabled = true;
                        btn.Opacity = 1;
                        int chMute = device.m_ChanelEdit[chPos].chMute;
                        BrushUtil.FreshBtnColor(btn, chMute, 1);
                    }
                    else if (IsGpiAllMute())
                    {
                        if (i < 6)
                        {
                            btn.Content = "Mute";
                            btn.IsEnabled = true;
                            btn.Opacity = 1;
                            int chMute = device.m_ChanelEdit[chPos].chMute;
                            BrushUtil.FreshBtnColor(btn, chMute, 1);
                        }
                        else
                        {
                            btn.Content = "P";
                            btn.IsEnabled = false;
                            btn.Opacity = 0.7;
                            BrushUtil.FreshBtnColor(btn, 1, 1);
                        }
                    }
                    else if (IsGpiInputPriority())
                    {
                        // Input priority locks common indexes 6–9 and leaves 10 and 11 usable.
                        if (i < 6)
                        {
                            btn.Content = "Mute";
                            btn.IsEnabled = true;
                            btn.Opacity = 1;
                            int chMute = device.m_ChanelEdit[chPos].chMute;
                            BrushUtil.FreshBtnColor(btn, chMute, 1);
                        }
                        else
                        {
                            if (i < 10)
                            {
                                BrushUtil.FreshBtnColor(btn, 1, 1);
                                btn.Content = "P";
                                btn.IsEnabled = false;
                                btn.Opacity = 0.8;
                            }
                            else
                            {
                                btn.Content = "Mute";
                                btn.IsEnabled = true;
                                btn.Opacity = 1;
                                int chMute = device.m_ChanelEdit[chPos].chMute;
                                BrushUtil.FreshBtnColor(btn, chMute, 1);
                            }
                        }
                    }
                    else if (IsGpiEmg())
                    {
                        // With emergency priority, an output pair is locked when either of its
                        // outputs is flagged in the GPI emergency table.
                        int[] gpiEmgFlags = GetCommonGpiEmgFlag();
                        if (i < 6)
                        {
                            btn.Content = "Mute";
                            btn.IsEnabled = true;
                            btn.Opacity = 1;
                            int chMute = device.m_ChanelEdit[chPos].chMute;
                            BrushUtil.FreshBtnColor(btn, chMute, 1);
                        }
                        else
                        {
                            int v = gpiEmgFlags[i - 6];
                            if (v == 1)
                            {
                                btn.Content = "P";
                                btn.IsEnabled = false;
                                btn.Opacity = 0.7;
                                BrushUtil.FreshBtnColor(btn, 1, 1);
                            }
                            else
                            {
                                btn.Content = "Mute";
                                btn.IsEnabled = true;
                                btn.Opacity = 1;
                                int chMute = device.m_ChanelEdit[chPos].chMute;
                                BrushUtil.FreshBtnColor(btn, chMute, 1);
                            }
                        }
                    }
                }
                else
                {
                    if (i < 6)
                    {
                        btn.Content = "Mute";
                        btn.IsEnabled = true;
                        btn.Opacity = 1;
                        int chMute = device.m_ChanelEdit[chPos].chMute;
                        BrushUtil.FreshBtnColor(btn, chMute, 1);
                    }
                    else
                    {
                        // When rpmOrGpiEmgFlag is 0 and the emergency type is active, the GPI
                        // table decides; otherwise the broadcast output flags decide through
                        // isCommRpmEffect.
                        if (devManager.rpmOrGpiEmgFlag == 0)
                        {
                            if (IsGpiEmg())
                            {
                                int[] gpiEmgFlags = GetCommonGpiEmgFlag();
                                if (gpiEmgFlags[i - 6] == 1)
                                {
                                    btn.Content = "P";
                                    btn.IsEnabled = false;
                                    btn.Opacity = 0.8;
                                    BrushUtil.FreshBtnColor(btn, 1, 1);
                                }
                                else
                                {
                                    btn.Content = "Mute";
                                    btn.IsEnabled = true;
                                    btn.Opacity = 1;
                                    int chMute = device.m_ChanelEdit[chPos].chMute;
                                    BrushUtil.FreshBtnColor(btn, chMute, 1);
                                }
                            }
                            else
                            {
                                if (isCommRpmEffect(i,rpmPriOutput))
                                {
                                    BrushUtil.FreshBtnColor(btn, 1, 1);
                                    btn.Content = "P";
                                    btn.IsEnabled = false;
                                    btn.Opacity = 0.8;
                                }else
                                {
                                    BrushUtil.FreshBtnColor(btn, 0, 1);
                                    btn.Content = "Mute";
                                    btn.IsEnabled = true;
                                    btn.Opacity = 1;
                                }
                            }
                        }else
                        {
                            if (isCommRpmEffect(i, rpmPriOutput))
                            {
                                BrushUtil.FreshBtnColor(btn, 1, 1);
                                btn.Content = "P";
                                btn.IsEnabled = false;
                                btn.Opacity = 0.8;
                            }
                            else
                            {
                                BrushUtil.FreshBtnColor(btn, 0, 1);
                                btn.Content = "Mute";
                                btn.IsEnabled = true;
                                btn.Opacity = 1;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 判读Comm RPM是否有效
        public bool isCommRpmEffect(int i,int[] flag)
        {
            // Common output index i covers broadcast flags 2(i - 6) and 2(i - 6) + 1. Example: i 8
            // is locked when flag[4] or flag[5] is 1. All callers pass i from 6 to 11.
            if (i == 6)
                return flag[0] == 1 || flag[1] == 1;

            else if (i == 7)
                return flag[2] == 1 || flag[3] == 1;

            else if (i == 8)
                return flag[4] == 1 || flag[5] == 1;
            else if (i == 9)
                return flag[6] == 1 || flag[7] == 1;
            else if (i == 10)
                return flag[8] == 1 || flag[9] == 1;
            return flag[10] == 1 || flag[11] == 1;
        }
        #endregion

        #region Get Gpi Output
        public int[] GetGpiEmgFlag()
        {
            // Returns 12 output flags taken from the emergency table row whose 1-based number
            // equals HDevId, using the same GPI choice as FreshEmgPriorityMute. A flag once set to
            // 1 stays 1.
            int gpiType = GetGpiType();
            int emgType = gpiType == 2 ? 0 : 1;
            int[] emgFlag = new int[12];
            for (int i = 0; i < device.Gpi.Length; i++)
            {
                for (int j = 0; j < device.Gpi[emgType].emgOutSel.Length; j++)
                {
                    if (device.HDevId == j + 1)
                    {
                        for (int k = 0; k < 12; k++)
                        {
                            int emg = device.Gpi[emgType].emgOutSel[j, k];
                            if (emgFlag[k] != 1)
                            {
                                if (emg == 1)
                                {
                                    emgFlag[k] = 1;
                                }
                            }
                        }
                    }
                }
            }
            return emgFlag;
        }

        //公共端
        public int[] GetCommonGpiEmgFlag()
        {
            // Six pair flags. Each is 1 when either output slot listed in COMM_EMG_POS for that
            // pair is flagged in the row matching HDevId; pair 3, for example, checks slots 6 and
            // 7.
            int gpiType = GetGpiType();
            int emgType = gpiType == 2 ? 0 : 1;
            int[] emgFlag = new int[6];
            for (int i = 0; i < device.Gpi.Length; i++)
            {
                for (int j = 0; j < device.Gpi[emgType].emgOutSel.Length; j++)
                {
                    if (device.HDevId == j + 1)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            int o1 = COMM_EMG_POS[k,0];
                            int o2 = COMM_EMG_POS[k,1];
                            int emg = device.Gpi[emgType].emgOutSel[j, o1];
                            int emg2 = device.Gpi[emgType].emgOutSel[j, o2];
                            if (emgFlag[k] != 1)
                            {
                                if (emg == 1 || emg2 == 1)
                                {
                                    emgFlag[k] = 1;
                                }
                            }
                        }
                    }
                }
            }
            return emgFlag;
        }
        #endregion

        #region 刷新所有MuteAll
        public void FreshMuteIfClickAllMute()
        {
            // While Mute All is set, every mute button is painted muted whatever its stored flag,
            // and all buttons are re-enabled without any priority locks.
            int flag = device.MuteAll;
            for (int i = 0; i < muteLists.Count; i++)
            {
                int mute = 0;
                if (flag == 1)
                {
                    mute = 1;
                }
                else
                {
                    mute = device.m_ChanelEdit[i].chMute;
                }
                muteLists[i].IsEnabled = true;
                muteLists[i].Opacity = 1;
                muteLists[i].Content = "Mute";
                BrushUtil.FreshBtnColor(muteLists[i], mute, 1);
            }
        }

        public void FreshAllMute()
        {
            // The order matters: visibility of single versus common mutes comes first, then
            // single-button colours and locks, the hint label, common-button locks, and finally
            // the Mute All colour.
            ShowAllMuteVisual();
            FreshAllGpiMute();
            FreshGpiPriorityText();
            FreshAllCommGpiMute();
            FreshMuteAll(device.MuteAll);
        }
        #endregion

        #region 初始化推子
        /// <summary>
        /// 初始化Slider 
        /// </summary>
        private void initialFaderSlider()
        {
            // Subscribes to each fader's change event; the handler learns which strip moved from
            // the slider's iTag, set in the markup.
            string controlName = null;
            string textBoxName = null;
            Cs_Slider cs_slider = null;
            TextBox textBox = null;
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                controlName = String.Format("islider_{0}", i);
                cs_slider = (Cs_Slider)FindName(controlName);
                if (cs_slider != null)
                {
                    sliders[i] = cs_slider;
                    cs_slider.OnKaCs_SliderValueChanged += new Cs_Slider.Cs_SliderValueChanged(ChanelSliderValue);
                }
                textBoxName = String.Format("ichEd_{0}", i);
                textBox = (TextBox)FindName(textBoxName);
                // The markup gives the text boxes no Tag, so the strip index is stored here for
                // the text-box handlers to read back.
                textBox.Tag = i;
                if (textBox != null)
                {
                    ch_TextBox[i] = textBox;
                }
            }
        }

        /// <summary>
        /// 获取Gain的发送数据
        /// </summary>
        /// <param name="type">0:in gain  1:out gain</param>
        /// <returns></returns>
        public int[] GetSendGainData(int type)
        {
            // Collects the 12 stored gains of one side. IN reads channels 0–11 and OUT reads
            // 12–23; moving output 14, for example, sends chGain of 12 through 23.
            int[] data = new int[12];
            int pos = type == IN ? 0 : 12;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = device.m_ChanelEdit[pos++].chGain;
            }
            return data;
        }


        /// <summary>
        /// 推子值改变
        /// </summary>
        /// <param name="sender">scrollbar的id</param>
        /// <param name="value"></param>
        private void ChanelSliderValue(object sender, int value)
        {
            // Called for every fader step. It updates the model, stores the frame in
            // devManager.tempSendData and marks clickType, so the mouse-up handler can resend the
            // final value. The step is queued on the active link, and then the fader's and a
            // linked partner's displays are updated.
            Cs_Slider cs_slider = sender as Cs_Slider;
            int Index = cs_slider.iTag;
            inOutType = IN;
            byte[] sendData = null;
            if (pageManager.cfgPagePos == 8)
            {
                // In the DCA view one group gain is sent per step, and the send pacing differs
                // from the channel view.
                connect.sleepTime = 120;
                danteConn.sleepTime = 210;
                sendData = command.CMD_DCA_GAIN(Index, value);
                device.dcaGroup.gain[Index] = value;
                devManager.clickType = DeviceManager.DCA_GAIN;
            }
            else
            {
                connect.sleepTime = 150;
                danteConn.sleepTime = 180;
                // A linked partner takes the same gain before the side's 12-value block is built,
                // so both move together on the unit.
                device.m_ChanelEdit[Index].chGain = value;
                if (device.m_ChanelEdit[Index].link == 1)
                {
                    int linkPos = device.GetLinkPos(Index);
                    device.m_ChanelEdit[linkPos].chGain = value;
                }
                inOutType = Index < 12 ? IN : OUT;
                int[] data = GetSendGainData(inOutType);
                sendData = command.CMD_Gain(inOutType, data);
                devManager.clickType = DeviceManager.CH_GAIN;
            }
            devManager.tempSendData = sendData;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(sendData);
                }
            }else if (Conn.mode == 1)
            {
                // During a drag the audio-network link uses the single-send call; the repeated
                // send only happens once, on mouse-up.
                danteConn.NotifySendThread(sendData);
            }
            else
            {
                if (pageManager.cfgPagePos == 8)
                {
                    device.dcaGroup.gain[Index] = value;
                }
            }
            if (pageManager.cfgPagePos != 8)
            {
                // Keeps the partner fader and text box level with the one being dragged.
                if (device.m_ChanelEdit[Index].link == 1)
                {
                    int linkPos = device.GetLinkPos(Index);
                    updateSingleSlider(linkPos, value);
                }
            }
            updateSingleSlider(Index, value);
        }

        /// <summary>
        /// 更新Slider和文本框 
        /// </summary>
        /// <param name="chindex"></param>
        /// <param name="gain"></param>
        public void updateSingleSlider(int chindex, int gain)
        {
            // The stored gain counts half-dB steps above -80 dB. Example: 140 gives 0.5 × 140 − 80
            // = -10dB, 0 gives -80dB and 190 gives 15dB.
            Cs_Slider slider = sliders[chindex];
            slider.ValueNum = gain;
            double dvalue = 0.5 * gain - 80;
            String sgain = string.Format("{0}dB", dvalue);
            TextBox tbox = ch_TextBox[chindex];
            tbox.Text = sgain;
        }


        #endregion

        #region 切换到该界面
        /// <summary>
        /// 切换到该界面时应与机器上的数据保持一致
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gain_Load(object sender, RoutedEventArgs e)
        {
            // Loaded fires each time the page enters the visual tree, so every navigation back to
            // it re-syncs the display with the model.
            chManager = ChannelManager.getInstance();
            initDefault();
        }
        #endregion

        #region init mute data

        /// <summary>
        /// 从MuteAll到每个Mute
        /// </summary>
        /// <param name="muteAll"></param>
        /// <returns></returns>
        public int[] GetEachMuteFromMuteAll(int muteAll)
        {
            // Builds a 24-value mute frame in which every channel takes the same state: 0 when
            // muteAll is 0, and 1 for any other value.
            int[] muteFlags = new int[MAX_CHANNEL];
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                if (muteAll == 0)
                {
                    muteFlags[i] = 0;
                }
                else
                {
                    muteFlags[i] = 1;
                }
            }
            return muteFlags;
        }
        /// <summary>
        /// 从MuteAll到每个Mute
        /// </summary>
        /// <param name="muteAll"></param>
        /// <returns></returns>
        public int[] ChangeMuteAllForEachMute(int muteAll)
        {
            // Writes the same mute state into all 24 model channels, for use when there is no link
            // to confirm the change.
            int[] muteFlags = new int[MAX_CHANNEL];
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                if (muteAll == 0)
                {
                    device.m_ChanelEdit[i].chMute = 0;
                }
                else
                {
                    device.m_ChanelEdit[i].chMute = 1;
                }
            }
            return muteFlags;
        }
        /// <summary>
        /// 从每个Mute到MuteAll 
        /// </summary>
        public void ChangeEachMuteForMuteAll()
        {
            // Mute All counts as on only when all 24 channels are muted. The scan returns with 0
            // at the first unmuted channel and sets 1 only on reaching index 23; one channel
            // unmuted among 24, for example, gives 0.
            int[] allMuteFlags = new int[MAX_CHANNEL];
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                int flag = device.m_ChanelEdit[i].chMute;
                allMuteFlags[i] = flag;
            }
            for (int i = 0; i < MAX_CHANNEL; i++)
            {
                if (allMuteFlags[i] == 0)
                {
                    device.MuteAll = 0;
                    return;
                }
                else
                {
                    if (i == 23)
                    {
                        device.MuteAll = 1;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }
        #endregion

        #region 全部Mute事件
        private void Btn_Mute_All_Event(object sender, RoutedEventArgs e)
        {
            // Toggles against the stored Mute All state and sends a full frame in which every
            // channel takes the new state.
            int flag = device.MuteAll == 0 ? 1 : 0;
            int[] muteFlags = GetEachMuteFromMuteAll(flag);
            byte[] muteAllData = command.CMD_Mute(muteFlags);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(muteAllData);
                }
                else
                {
                    FreshMuteAll(flag);
                    FreshAllMute();
                }
            }
            else if(Conn.mode == 1)
            {
                // The audio-network link queues the frame through NotifySendMulThread with extra
                // arguments 6 and 300.
                danteConn.NotifySendMulThread(muteAllData,6,300);
            }
            else
            {
                // Without a link, the model is updated before the repaint so that FreshAllMute
                // reads the new flags.
                device.MuteAll = flag;
                FreshMuteAll(flag);
                ChangeMuteAllForEachMute(flag);
                FreshAllMute();
            }
        }

        public void FreshMuteAll(int flag)
        {
            // Brush 1 marks the active state, the same colour muted buttons get, and brush 5 is
            // normal.
            btnMuteAll.Background = flag == 1 ? BrushUtil.GetBrush(1) : BrushUtil.GetBrush(5);
        }

        public void HideCommonLinkBtn()
        {
            // Used by the DCA view: both the pair-level and the single link buttons are hidden,
            // because DCA groups have no links.
            for (int i = 0; i < commonLinkList.Count; i++)
            {
                commonLinkList[i].Visibility = Visibility.Hidden;
            }
            for (int i = 0; i < singleLinkList.Count; i++)
            {
                singleLinkList[i].Visibility = Visibility.Hidden;
            }
        }

        public void HideCommonMuteBtn()
        {
            for (int i = 0; i < commonMuteList.Count; i++)
            {
                commonMuteList[i].Visibility = Visibility.Hidden;
            }

        }
       
        private void Common_Mute_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the mute of both members of a pair together. Over a link it sends a 24-value
            // frame with both flipped; without one it flips both in the model, paints the common
            // button and recomputes Mute All.
            Button button = sender as Button;
            int Index = Convert.ToInt16(button.Tag);
            int chPos = Tables.Single_Map[Index];
            int linkPos = GetLinkPos(chPos);
            if (Conn.mode == 0)
            {
                int[] muteDatas = GetCommonMuteData(chPos,linkPos);
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Mute(muteDatas));
                }
            }
            else if (Conn.mode == 1)
            {
                int[] muteDatas = GetCommonMuteData(chPos, linkPos);
                danteConn.NotifySendMulThread(command.CMD_Mute(muteDatas));
            }
            else
            {
                //单设备模式的mute取反
                int flag = device.m_ChanelEdit[chPos].chMute == 0 ? 1 : 0;
                device.m_ChanelEdit[chPos].chMute = flag;
                device.m_ChanelEdit[linkPos].chMute = flag;
                ConsoleUtil.Log("common mute==============="+flag);
                FreshCommMuteBtnBg(chPos, flag);
                ChangeEachMuteForMuteAll();
                FreshMuteAll(device.MuteAll);
            }
        }

        public void FreshCommMuteBtnBg(int chPos,int mute)
        {
            // Comm_Map turns the channel position back into the index of its common button.
            int Index = Tables.Comm_Map[chPos];
            BrushUtil.FreshBtnColor(commonMuteList[Index], mute, 1);
        }
        /// <summary>
        /// 在一个MUTE状态下，按其中的一个通道的MUTE按钮，对该单通道进行取反
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imute_Click(object sender, RoutedEventArgs e)
        {
            // Toggles one mute. In the DCA view a single group command is sent. In the channel
            // view the full 24-value frame from the model is sent, with this channel and a linked
            // partner flipped, so every other channel keeps its stored mute.
            Button button = sender as Button;
            int Index = Convert.ToInt16(button.Tag);
            byte[] sendData = null;
            int[] muteDatas = GetMuteData();
            int flag = 0;
            if (pageManager.cfgPagePos == 8)
            {
                flag = device.dcaGroup.mute[Index];
                int flag1 = device.dcaGroup.mute[Index] == 0 ? 1 : 0;
                flag = flag1;
                sendData = command.CMD_DCA_Mute(Index, flag);
            }
            else
            {
                flag = device.m_ChanelEdit[Index].chMute;
                int flag1 = device.m_ChanelEdit[Index].chMute == 0 ? 1 : 0;
                flag = flag1;
                muteDatas[Index] = flag;
                if (device.m_ChanelEdit[Index].link == 1)
                {
                    int linkPos = device.GetLinkPos(Index);
                    muteDatas[linkPos] = flag;
                }
                sendData = command.CMD_Mute(muteDatas);
            }
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(sendData);
                }
                else
                {
                    //单设备模式的mute取反
                    int mute = 0;
                    if (pageManager.cfgPagePos == 8)
                    {
                        mute = device.dcaGroup.mute[Index];
                    }
                    else
                    {
                        mute = device.m_ChanelEdit[Index].chMute;
                    }
                    FreshMuteBg(muteLists, Index, mute);
                }
            }else if (Conn.mode == 1)
            {
                // On the audio-network link the frame is queued with a pacing of 100 and an extra
                // argument of 10.
                danteConn.sleepTime = 100;
                danteConn.NotifySendMulThread(sendData,10);
            }
            else
            {
                // Without a link the model itself is toggled, including a linked partner, followed
                // by a full mute repaint and a recompute of Mute All from the 24 flags.
                int link = device.m_ChanelEdit[Index].link;
                int linkPos = GetLinkPos(Index);
                ConsoleUtil.Log("pageManager.pagePos=========="+pageManager.cfgPagePos);
                if (pageManager.cfgPagePos == 8)//dca page
                {
                    device.dcaGroup.mute[Index] = flag;
                }
                else
                {
                    device.m_ChanelEdit[Index].chMute = flag;
                    if (link == 1)//link
                    {
                        device.m_ChanelEdit[linkPos].chMute = device.m_ChanelEdit[Index].chMute;
                    }
                }
                FreshAllMute();
                ChangeEachMuteForMuteAll();
                FreshMuteAll(device.MuteAll);
            }
        }

        /// <summary>
        /// 公共端的Link事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Common_Link_Click(object sender, RoutedEventArgs e)
        {
            // Sends Cmd_Link for the pair's first channel (from Single_Map) with link value 0.
            // Without a link, it writes link 0 into the model, updates the partner through
            // freshOtherLink and redraws links and mutes.
            Button button = sender as Button;
            int Index = Convert.ToInt16(button.Tag);
            int chPos = Tables.Single_Map[Index];
            int linkPos = GetLinkPos(chPos);
            int flag = 0;
            ConsoleUtil.Log("chPos========="+chPos+"==========linkPos========="+linkPos);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.Cmd_Link(chPos, flag));
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.Cmd_Link(chPos, flag));
            }else 
            {
                device.m_ChanelEdit[chPos].link = flag;
                device.freshOtherLink(chPos, flag);
                FreshCommLinkBtn(chPos, flag,flag);
                FreshAllMute();
                if (flag == 1)
                {
                    device.m_ChanelEdit[linkPos].CopyChData(device.m_ChanelEdit[chPos]);
                    copyOtherLinkData(chPos, linkPos);
                    UpdateAllSliderGain();
                }
            }
        }
        /// <summary>
        /// Link按钮 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Single_Link_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the link flag of one channel. Over a link it only sends Cmd_Link. Without a
            // link, in the local-only mode or without a TCP connection, it writes the flag, updates
            // the partner, redraws the link and mute buttons and, on linking, copies settings to
            // the partner.
            Button button = sender as Button;
            int Index = Convert.ToInt16(button.Tag);
            int link = device.m_ChanelEdit[Index].link;
            int flag = link == 0 ? 1 : 0;
            link = flag;
            ConsoleUtil.Log("pos==============="+Index);
            if (Conn.mode == 0 && connect.conn)
            {
                connect.NotifySendThread(command.Cmd_Link(Index, link));
            }else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.Cmd_Link(Index, link));
            }else 
            {
                int linkPos = device.GetLinkPos(Index);
                device.m_ChanelEdit[Index].link = link;
                device.freshOtherLink(Index, link);
                FreshCommLinkBtn(Index, link,link);
                FreshAllMute();
                if (link == 1)
                {
                    // Linking makes the clicked channel the source: CopyChData overwrites the
                    // partner's channel data, and copyOtherLinkData then copies routing and
                    // dynamics. Afterwards the faders are reloaded and MatrixPage is notified with
                    // message 500 and argument 78.
                    device.m_ChanelEdit[linkPos].CopyChData(device.m_ChanelEdit[Index]);
                    copyOtherLinkData(Index, linkPos);
                    UpdateAllSliderGain();
                    CommonUtil.sendMsgWithoutData("MatrixPage", 500, 78, 0);
                }
            }
        }
        public void FreshAllCommLinkDefault()
        {
            // Paints every common link button as unlinked without changing its visibility.
            for (int i = 0; i < commonLinkList.Count; i++)
            {
                BrushUtil.FreshBtnColor(commonLinkList[i], 0, 6);
            }
        }
        public void FreshAllLinkBtn()
        {
            // For the MELDARIA brand a pair shows one common link button while either member is
            // linked, and two single buttons otherwise. Other brands always show the 24 single
            // buttons, each coloured from its own link flag.
            if (devManager.logo == DeviceManager.MELDARIA)
            {
                for (int i = 0; i < commonLinkList.Count; i++)
                {
                    int chPos = Tables.Single_Map[i];
                    int linkPos = GetLinkPos(chPos);
                    int link = device.m_ChanelEdit[chPos].link;
                    int otherLink = device.m_ChanelEdit[linkPos].link;
                    if (link == 1 || otherLink == 1)
                    {
                        singleLinkList[chPos].Visibility = Visibility.Hidden;
                        singleLinkList[linkPos].Visibility = Visibility.Hidden;
                        commonLinkList[i].Visibility = Visibility.Visible;
                        BrushUtil.FreshBtnColor(commonLinkList[i], link, 6);
                    }
                    else
                    {
                        singleLinkList[chPos].Visibility = Visibility.Visible;
                        singleLinkList[linkPos].Visibility = Visibility.Visible;
                        commonLinkList[i].Visibility = Visibility.Hidden;
                        BrushUtil.FreshBtnColor(commonLinkList[i], 0, 6);
                    }
                }
                for (int i = 0; i < MAX_CHANNEL; i++)
                {
                    int chPos = i;
                    int link = device.m_ChanelEdit[chPos].link;
                    BrushUtil.FreshBtnColor(singleLinkList[i],link, 6);
                }
            }
            else
            {
                for (int i = 0; i < MAX_CHANNEL; i++)
                {
                    int chPos = i;
                    singleLinkList[i].Visibility = Visibility.Visible;
                    int link = device.m_ChanelEdit[chPos].link;
                    BrushUtil.FreshBtnColor(singleLinkList[i],link, 6);
                }
            }
        }

        public void FreshAllCommMuteBtn()
        {
            // Colours each common mute from the pair's first channel, or as muted while Mute All
            // is set.
            for (int i = 0; i < commonMuteList.Count; i++)
            {
                int chPos = Tables.Single_Map[i];
                int mute = device.m_ChanelEdit[chPos].chMute;
                if (device.MuteAll == 1)
                {
                    BrushUtil.FreshBtnColor(commonMuteList[i], 1, 1);
                }
                else
                {
                    BrushUtil.FreshBtnColor(commonMuteList[i], mute, 1);
                }
            }
        }

        /// <summary>
        /// 显示Mute按钮
        /// </summary>
        public void ShowAllMuteVisual()
        {
            // Applies only to the MELDARIA brand. In the channel view a pair shows one common mute
            // while either member is linked; in the DCA view common mutes are always hidden and
            // the single mutes shown.
            if (devManager.logo == DeviceManager.MELDARIA)
            {
                if (pageManager.cfgPagePos != 8)
                {
                    for (int i = 0; i < commonMuteList.Count; i++)
                    {
                        int chPos = Tables.Single_Map[i];
                        int linkPos = GetLinkPos(chPos);
                        int link1 = device.m_ChanelEdit[chPos].link;
                        int link2 = device.m_ChanelEdit[linkPos].link;
                        Button btn1 = muteLists[chPos];
                        Button btn2 = muteLists[linkPos];
                        Button commBtn = commonMuteList[i];
                        if (link1 == 1 || link2 == 1)
                        {
                            commBtn.Visibility = Visibility.Visible;
                            btn1.Visibility = Visibility.Hidden;
                            btn2.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            commBtn.Visibility = Visibility.Hidden;
                            btn1.Visibility = Visibility.Visible;
                            btn2.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < commonMuteList.Count; i++)
                    {
                        int chPos = Tables.Single_Map[i];
                        int linkPos = GetLinkPos(chPos);
                        int link1 = device.m_ChanelEdit[chPos].link;
                        Button btn1 = muteLists[chPos];
                        Button btn2 = muteLists[linkPos];
                        Button commBtn = commonMuteList[i];
                        commBtn.Visibility = Visibility.Hidden;
                        btn1.Visibility = Visibility.Visible;
                        btn2.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// 刷新一个single mute 或则 common mute
        /// </summary>
        /// <param name="chPos"></param>
        /// <param name="flag">1为common，0为single</param>
        public void FreshCommMuteLinkBtn(int chPos,int flag)
        {
            // flag 0 shows the two single mutes, each with its own state; flag 1 shows the common
            // mute with chPos's state. While Mute All is set, whichever buttons are shown are
            // painted muted.
            int linkPos = GetLinkPos(chPos);
            int mute = device.m_ChanelEdit[chPos].chMute;
            int otherMute = device.m_ChanelEdit[linkPos].chMute;
            int Index = Tables.Comm_Map[chPos];
            Button btn1 = muteLists[chPos];
            Button btn2 = muteLists[linkPos];
            Button commBtn = commonMuteList[Index];
            if (flag == 0)
            {
                btn1.Visibility = Visibility.Visible;
                btn2.Visibility = Visibility.Visible;
                if (device.MuteAll == 1)
                {
                    BrushUtil.FreshBtnColor(btn1, 1, 1);
                    BrushUtil.FreshBtnColor(btn2, 1, 1);
                }
                else
                {
                    BrushUtil.FreshBtnColor(btn1, mute, 1);
                    BrushUtil.FreshBtnColor(btn2, otherMute, 1);
                }
            }
            else
            {
                btn1.Visibility = Visibility.Hidden;
                btn2.Visibility = Visibility.Hidden;
                if (device.MuteAll == 1)
                {
                    BrushUtil.FreshBtnColor(commonMuteList[Index], 1, 1);
                }
                else
                {
                    BrushUtil.FreshBtnColor(commonMuteList[Index], mute, 1);
                }
            }
            commonMuteList[Index].Visibility = flag == 0? Visibility.Hidden : Visibility.Visible;
        }
        /// <summary>
        /// 刷新一个发送端的单Link或者公共link
        /// 公共link和single link不能共存
        /// </summary>
        /// <param name="chPos">当前链路的链接位置</param>
        /// <param name="link">当前链路的链接</param>
        /// <param name="otherLink">上个链路的链接</param>
        public void FreshCommLinkBtn(int chPos,int link,int otherLink)
        {
            // For the MELDARIA brand a pair shows either the common link button or the two single
            // ones, never both, all painted linked when either member is linked. Other brands keep
            // the single buttons, each coloured from the value passed for it.
            int Index = Tables.Comm_Map[chPos];
            int linkPos = GetLinkPos(chPos);
            Button btn1 = singleLinkList[chPos];
            Button btn2 = singleLinkList[linkPos];
            if (devManager.logo == DeviceManager.MELDARIA)
            {
                if (link == 1 || otherLink == 1)
                {
                    btn1.Visibility = Visibility.Hidden;
                    btn2.Visibility = Visibility.Hidden;
                    commonLinkList[Index].Visibility = Visibility.Visible;
                    BrushUtil.FreshBtnColor(commonLinkList[Index], 1, 6);
                    BrushUtil.FreshBtnColor(btn1, 1, 6);
                    BrushUtil.FreshBtnColor(btn2, 1, 6);
                }
                else
                {
                    btn1.Visibility = Visibility.Visible;
                    btn2.Visibility = Visibility.Visible;
                    commonLinkList[Index].Visibility = Visibility.Hidden;
                    BrushUtil.FreshBtnColor(commonLinkList[Index], 0, 6);
                    BrushUtil.FreshBtnColor(btn1, 0, 6);
                    BrushUtil.FreshBtnColor(btn2, 0, 6);
                }
            }
            else
            {
                BrushUtil.FreshBtnColor(btn1, link, 6);
                BrushUtil.FreshBtnColor(btn2, otherLink, 6);
            }
        }

        #endregion

        #region 判读按钮位置是否在双联的通道上
        public bool isInDoubleLinkChBtn(int chPos ,int btnPos)
        {
            // True when both positions have the same parity, meaning the two cells lie on the same
            // side of their pairs.
            if (chPos % 2 == 0 && btnPos % 2 == 0)
                return true;
            else if (chPos % 2 != 0 && btnPos % 2 != 0)
                return true;
            return false;
        }
        #endregion

        #region 双通道是是有效通道  01/0203链接
        /// <summary>
        /// 双通道只相互存在开和关与通道的操作
        /// </summary>
        /// <returns>1 link  0 not link</returns>
        public bool IsInOutLink(int chPos,int linkPos)
        {
            // A pair counts as linked when either member has link 1.
            int link = device.m_ChanelEdit[chPos].link;
            int otherLink = device.m_ChanelEdit[linkPos].link;
            return link == 1 || otherLink == 1;
        }

        public bool isInOddChPos(int chPos)
        {
            // True for even positions, the first member of each pair.
            return chPos % 2 == 0;
        }
        #endregion

        #region copy Other Link Data  输入输出相互link需要把两边通道的数值相互赋值
        /// <summary>
        /// chPos为channel button 的位置
        /// chPos==0  链接位置1   channel button的位置   01/0203
        /// chPos==2  链接位置3   channel button的位置
        /// </summary>
        public void copyOtherLinkData(int chPos,int linkPos)
        {
            // Copies the settings of chPos onto its partner linkPos: feedback selection, automix
            // and ducker levels, and matrix crosspoints where matrix is indexed [row][column].
            // When both the input pair and an output pair are linked, same-parity cells are
            // mirrored and cross cells are cleared.
            device.fbc.selections[linkPos] = device.fbc.selections[chPos];
            bool in1_in2 = false;
            bool out1_out2 = false;
            if (chPos < 12)
            {
                #region input和Flex的input的互联
                in1_in2 = IsInOutLink(chPos, linkPos);
                device.autoMix.autoMix[linkPos] = device.autoMix.autoMix[chPos];
                for (int inPO = 0; inPO < 12; inPO++)//input po 12  
                {
                    if (inPO < 8)
                    {
                        device.ducker.arrLevel[inPO][linkPos] = device.ducker.arrLevel[inPO][chPos];
                    }
                    //调换0-12位置
                    int out1 = 12 + inPO;
                    int out2 = GetLinkPos(out1);
                    out1_out2 = IsInOutLink(out1, out2);
                    // Example with chPos 2 and outputs linked. At inPO 0 the partners are input 3
                    // and row 1, both odd, so [0][2] is copied to [1][3]. At inPO 1 they are input
                    // 3 and row 0, of mixed parity, so [0][3] and [1][2] are set to 0.
                    if (in1_in2 && out1_out2)
                    {
                        int inputPos = device.GetLinkPos(chPos);
                        int outputPos = device.GetLinkPos(inPO);
                        if (isInDoubleLinkChBtn(outputPos, inputPos))
                        {
                            device.matrix.Status[outputPos][inputPos] = device.matrix.Status[inPO][chPos];
                            device.matrix.Gain[outputPos][inputPos] = device.matrix.Gain[inPO][chPos];
                        }else
                        {
                            int inputLinkPos = device.GetLinkPos(inputPos);
                            int outputLinkPos = device.GetLinkPos(outputPos);
                            device.matrix.Status[outputPos][inputPos] = 0;
                            device.matrix.Status[outputLinkPos][inputLinkPos] = 0;
                        }
                    }else if (in1_in2)
                    {
                        int inputPos = device.GetLinkPos(chPos);
                        device.matrix.Status[inPO][inputPos] = device.matrix.Status[inPO][chPos];
                        device.matrix.Gain[inPO][inputPos] = device.matrix.Gain[inPO][chPos];
                    }
                }
                #endregion

                #region Flex Postition复原
                // Rows 12–19 have no pairing and copy column chPos into the partner column
                // whenever the inputs are linked.
                for (int j = 12; j < 20; j++)
                {
                    if (in1_in2)
                    {
                        int inputPos = device.GetLinkPos(chPos);
                        device.matrix.Status[j][inputPos] = device.matrix.Status[j][chPos];
                        device.matrix.Gain[j][inputPos] = device.matrix.Gain[j][chPos];
                    }
                }
                #endregion
            }else
            {
                #region output 相互link 复原
                // Output branch: the ducker settings of the output's ducker slot are copied to the
                // partner slot, but only when the source slot is below 8.
                out1_out2 = IsInOutLink(chPos, linkPos);
                int duckPos = device.GetDuckPosFromOutPos(chPos);
                int duckLinkPos = device.GetDuckPosFromOutPos(linkPos);
                if (duckPos < 8)
                {
                    device.ducker.thresValues[duckLinkPos] = device.ducker.thresValues[duckPos];
                    device.ducker.depthValues[duckLinkPos] = device.ducker.depthValues[duckPos];
                    device.ducker.actValues[duckLinkPos] = device.ducker.actValues[duckPos];
                    device.ducker.bypassValues[duckLinkPos] = device.ducker.bypassValues[duckPos];
                }
                for (int k = 0; k < 20; k++)
                {
                    if (duckPos < 8)
                    {
                        device.ducker.arrLevel[duckLinkPos][k] = device.ducker.arrLevel[duckPos][k];
                    }
                }
                // The output's matrix row is its channel position minus 12; output 14, for
                // example, is row 2.
                int pos = chPos - 12;
                for (int inPO = 0; inPO < 12; inPO++)
                {
                    if (inPO < 8)
                    {
                        if(linkPos < device.ducker.arrLevel[inPO].Length)
                        device.ducker.arrLevel[inPO][linkPos] = device.ducker.arrLevel[inPO][chPos];
                    }
                    //调换0-12位置
                    int out1 = inPO;
                    int out2 = GetLinkPos(out1);
                    in1_in2 = IsInOutLink(out1, out2);
                    // Example with chPos 14 (row 2) and input 0 linked. The partners are input 1
                    // and row 3, both odd, so [2][0] is copied to [3][1]; at input 1 the partners
                    // are input 0 and row 3, of mixed parity, so that cell and the mirrored one
                    // are cleared.
                    if (in1_in2 && out1_out2)
                    {
                        int doubleInputPos = device.GetLinkPos(out1);
                        int doubleOutputPos = device.GetLinkPos(pos);
                        ConsoleUtil.Log("i===="+inPO+"=====output======doubleInputPos===="+doubleInputPos+"===doubleOutputPos====="+doubleOutputPos);
                        if (isInDoubleLinkChBtn(doubleOutputPos, doubleInputPos))
                        {
                            device.matrix.Status[doubleOutputPos][doubleInputPos] = device.matrix.Status[pos][out1];
                            device.matrix.Gain[doubleOutputPos][doubleInputPos] = device.matrix.Gain[pos][out1];
                        }else
                        {
                            int inputLinkPos = device.GetLinkPos(doubleInputPos);
                            int outputLinkPos = device.GetLinkPos(doubleOutputPos);
                            device.matrix.Status[doubleOutputPos][doubleInputPos] = 0;
                            device.matrix.Status[outputLinkPos][inputLinkPos] = 0;
                        }
                    }else if (out1_out2)
                    {
                        int doubleOutputPos = device.GetLinkPos(pos);
                        device.matrix.Status[doubleOutputPos][inPO] = device.matrix.Status[pos][out1];
                        device.matrix.Gain[doubleOutputPos][inPO] = device.matrix.Gain[pos][out1];
                    }
                }
                // Columns 12–19 are copied into the partner row whenever the outputs are linked.
                for (int inPO = 12; inPO < 20; inPO++)
                {
                    int out1 = inPO;
                    if (out1_out2)
                    {
                        int doubleOutputPos = device.GetLinkPos(pos);
                        device.matrix.Status[doubleOutputPos][inPO] = device.matrix.Status[pos][out1];
                        device.matrix.Gain[doubleOutputPos][inPO] = device.matrix.Gain[pos][out1];
                    }
                }
                #endregion
            }
        }
        #endregion

        private void ichbtn_Click(object sender, MouseButtonEventArgs e)
        {

        }

        #region 获取Gain值
        public string GetGainValue(int gain)
        {
            // Same half-dB scale as updateSingleSlider: 141 gives 0.5 × 141 − 80 = -9.5dB.
            double dvalue = 0.5 * gain - 80;
            return string.Format("{0}dB", dvalue);
        }
        #endregion

        #region 更新所有的推子值 
        /// <summary>
        /// 更新Scrollbar和文本框值
        /// </summary>
        public void UpdateAllSliderGain()
        {
            // Always reads channel gains, for all 24 strips, even while the DCA view is shown.
            ConsoleUtil.Log("UpdateAllSliderGain========================================");
            if (sliders != null && sliders.Count() > 0)
            {
                for (int i = 0; i < sliders.Count(); i++)
                {
                    int gain = device.m_ChanelEdit[i].chGain;
                    sliders[i].ValueNum = gain;
                    ch_TextBox[i].Text = GetGainValue(gain);
                }
            }
        }
        #endregion

        #region update发送端 other Link Gain
        public void UpdateOtherLinkSliderGain(int chPos)
        {
            // Refreshes only the partner's fader and text box from its stored gain.
            int linkPos = GetLinkPos(chPos);
            int gain = device.m_ChanelEdit[linkPos].chGain;
            sliders[linkPos].ValueNum = gain;
            ch_TextBox[linkPos].Text = GetGainValue(gain);
        }
        #endregion

        #region 获取输入输出Link的chPos
        public int GetLinkPos(int chPos)
        {
            // Pairs are even/odd neighbours: 4 gives 5 and 5 gives 4, so output 12 pairs with 13
            // and input 11 with 10.
            return chPos % 2 == 0 ? chPos + 1 : chPos - 1;
        }
        #endregion
    }
}
