/*
 * Drives the system settings page for the selected device. It covers two GPI blocks, each with a
 * control mode, input level, input gain, priority and eight output gain sliders, plus two relay
 * selectors, default and factory reset, device naming, locking and the power-on preset option.
 * Most handlers write the user's change into the shared Device held in the device field and then,
 * depending on Conn.mode, queue a command on Connect (S2D, only while connected) or on DanteConn,
 * or else just redraw locally. Window messages arriving through a CommLibrary.MessageReceiver
 * named "SystemPage" trigger redraws, some after re-reading the current device from DeviceManager.
 * Gains are stored as integer steps and shown as step × 0.5 − 80 dB.
 */
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanleVio.page {
    /// <summary>
    /// SystemPage.xaml 的交互逻辑
    /// </summary>
    public partial class SystemPage : Page {

        /// <summary>
        /// Sixteen output gain sliders found by name in initWidget. Entries 0–7 belong to the first
        /// GPI and 8–15 to the second, and optTbs uses the same index for the matching dB text
        /// boxes.
        /// </summary>
        private List<Cs_Slider> optSliders;
        private List<TextBox> optTbs;
        /// <summary>
        /// Per-GPI combo boxes, added in initWidget so that index 0 is the first GPI and index 1
        /// the second; UpdateAllGPIData walks them by that index.
        /// </summary>
        private List<TComboBox> tbGPIList;
        private List<TComboBox> tbLevelList;
        private List<TComboBox> tbPriorityList;
        /// <summary>
        /// The two relay selectors: index 0 shows relayCtrl_1 and index 1 shows relayCtrl_2.
        /// </summary>
        private List<TComboBox> tbRelayList;
        private DeviceManager devManager;
        private ReceiveConverter recConverter;
        /// <summary>
        /// Device shown and edited by the handlers. It is reassigned from DeviceManager in
        /// initData, when the page becomes visible and in several message cases, so handlers act on
        /// whichever device was read last.
        /// </summary>
        private Device device;
        private Connect connect;
        private Command command;
        private DanteConn danteConn;
        private ChannelManager chManager;
        /// <summary>
        /// Receives window messages addressed to the name "SystemPage"; SendMsg2EachPageDefault
        /// also sends to this name, so this page receives its own broadcast.
        /// </summary>
        private CommLibrary.MessageReceiver m_MsgRecver;

        public SystemPage() {
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Loading texts chosen by SendDefFactoryDevice and stored in ChannelManager.loadMsg before
        /// MainWindow is sent WM_LOADING.
        /// </summary>
        public const string STR_DEF ="Restoring default settings...";
        public const string STR_FAC = "Factory reset in progress, please wait.";
        public const string STR_DEV_INIT = "Device Initialization...";

        /// <summary>
        /// Indexes into device.Gpi, also stored as the Tag of each output slider to mark which GPI
        /// it edits.
        /// </summary>
        public const int GPI1 = 0;
        public const int GPI2 = 1;

        /// <summary>
        /// Reset kind passed to SendDefFactoryDevice: CMD_DEF picks the restore-default command and
        /// STR_DEF, CMD_FAC picks the factory reset command and STR_FAC.
        /// </summary>
        public const int CMD_DEF = 0;
        public const int CMD_FAC = 1;

        /// <summary>
        /// Order matters: initData creates the lists and singletons that initWidget fills, and
        /// initEvent needs the message receiver created in initData.
        /// </summary>
        public void init() {
            initData();
            initWidget();
            initEvent();
        }

        /// <summary>
        /// Looks up controls named optSlider1..optSlider16 and optTb1..optTb16 through FindName,
        /// tags and collects them, then fills every combo box with its table and selects index 0.
        /// The GPI and relay combos only get their SelectionChanged handlers later in initEvent, so
        /// these starting selections happen before those handlers are attached.
        /// </summary>
        public void initWidget() {
            // bar
            for (int i = 0; i < 16; i++) {
                //Slider
                string sign = "optSlider" + (i + 1);
                Cs_Slider slider = (Cs_Slider)FindName(sign);
                // The first eight sliders get Tag GPI1 and the rest GPI2;
                // Opt_OnKaCs_SliderValueChanged reads this Tag to choose device.Gpi[0] or
                // device.Gpi[1].
                if (i < 8) slider.Tag = GPI1;
                else slider.Tag = GPI2;
                optSliders.Add(slider);
                slider.OnKaCs_SliderValueChanged += Opt_OnKaCs_SliderValueChanged;
                //Tb
                string sign2 = "optTb" + (i + 1);
                TextBox tb = (TextBox)FindName(sign2);
                // The text box Tag is its 0–15 position, and tb_LostFocus and tb_KeyDown treat
                // tags below 16 as output boxes. The starting text -80dB is what getGainText gives
                // for step 0.
                tb.Tag = i;
                tb.Text = "-80dB";
                optTbs.Add(tb);
            }

            //input
            string[] inTemp = new string[16];
            // The priority choices are the strings "1" to "16", so selected index n is shown as
            // n+1 while n itself is what gets stored as priority.
            for (int i = 0; i < inTemp.Length; i++) {
                inTemp[i] = "" + (i + 1);
            }
            tbInputLevel1.ItemsSource = Tables.SYS_INPUT;
            tbInputLevel1.setSelectindex(0);

            tbInputLevel2.ItemsSource = Tables.SYS_INPUT;
            tbInputLevel2.setSelectindex(0);

            tbNewPri1.ItemsSource = inTemp;
            tbNewPri1.setSelectindex(0);

            tbNewPri2.ItemsSource = inTemp;
            tbNewPri2.setSelectindex(0);

            tbLevelList.Add(tbInputLevel1);
            tbLevelList.Add(tbInputLevel2);

            tbPriorityList.Add(tbNewPri1);
            tbPriorityList.Add(tbNewPri2);

            tbGPI1.ItemsSource = Tables.GPI_CTRL;
            tbGPI1.setSelectindex(0);

            tbGPI2.ItemsSource = Tables.GPI_CTRL;
            tbGPI2.setSelectindex(0);

            tbGPIList.Add(tbGPI1);
            tbGPIList.Add(tbGPI2);

            RelayControl1.ItemsSource = Tables.SYS_RELAY;
            RelayControl1.setSelectindex(0);

            RelayControl2.ItemsSource = Tables.SYS_RELAY;
            RelayControl2.setSelectindex(0);

            tbRelayList.Add(RelayControl1);
            tbRelayList.Add(RelayControl2);
        }

        public void initEvent() {
            tbGPI1.SelectionChanged += GpiCtrlSelectionEvent;
            tbGPI2.SelectionChanged += GpiCtrlSelectionEvent;

            RelayControl1.SelectionChanged += RelayCtrlSelectionEvent;
            RelayControl2.SelectionChanged += RelayCtrlSelectionEvent;

            // Device replies and messages from other pages arrive here and are handled by
            // WindowMsg_receiverWndProc.
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
            // Uses the preview event so the page sees each left-button release, which is when
            // MouseLeftUpEvent finishes an output gain drag.
            PreviewMouseLeftButtonUp += MouseLeftUpEvent;
        }

        /// <summary>
        /// Runs on each left-button release. If the last action was an output gain change
        /// (clickType GPI_GAIN, set by Opt_OnKaCs_SliderValueChanged), the last command saved in
        /// tempSendData is sent again: to Connect when S2D is connected, or to DanteConn with an
        /// argument of 3, followed by a full GPI redraw 500 ms later. clickType is reset to EMPTY
        /// on every release, so only the first release after a gain change resends.
        /// </summary>
        private void MouseLeftUpEvent(object sender, MouseButtonEventArgs e) {
            if (devManager.clickType == DeviceManager.GPI_GAIN) {
                if(Conn.mode== Conn.CONN_TYPE_S2D) {
                    if (connect.conn) {
                        connect.NotifySendThread(devManager.tempSendData);
                    }
                }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                    danteConn.NotifySendMulThread(devManager.tempSendData, 3);
                    danteConn.sleepTime = 100;
                    // The 500 ms wait runs on a pool thread so the UI thread is not blocked; the
                    // redraw is handed to CommonUtil.Echo together with this page.
                    Task.Factory.StartNew(() => {
                        Thread.Sleep(500);
                        CommonUtil.Echo(this,()=> {
                            UpdateAllGPIData();
                        });
                    });
                }
            }
            devManager.clickType = DeviceManager.EMPTY;
        }

        /// <summary>
        /// Acts only when the page becomes visible. It reloads the main device at
        /// DeviceManager.curDevPos and redraws GPI mode visibility, the static IP button state and
        /// the power-on preset button; hiding the page does nothing.
        /// </summary>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                device = devManager.GetMainDev(devManager.curDevPos);
                ChangeAllGpiSelectVisual(device);
                ShowBtnStaticIpVisual();
                FreshDefBootBtn(device.PowOnOff);
            }
        }

        /// <summary>
        /// Maps a stored relay value to the value sent. A value of 16 or more loses 16 (for example
        /// 18 → 2), and smaller values pass through unchanged; GetRealRelay uses the same rule.
        /// </summary>
        public int GetSendRelay(int relay) {
            if (relay >= 16) {
                return relay - 16;
            } else {
                return relay;
            }
        }

        /// <summary>
        /// Both relays always go out together in one CMD_RELAY_CTRL. The combo's iTg says which one
        /// changed: 0 takes relay 1 from the selection and keeps relay 2 from the device, any other
        /// value does the reverse. The device relay fields are not written here, and nothing is
        /// sent in S2D without a connection or in other modes.
        /// </summary>
        private void RelayCtrlSelectionEvent(object sender, SelectionChangedEventArgs e) {
            TComboBox comboBox = sender as TComboBox;
            int type = comboBox.iTg;
            int relay1 = 0, relay2 = 0;
            if (type == 0) {
                //实际映射relay
                relay1 = GetSendRelay(comboBox.SelectedIndex);
                relay2 = device.relayCtrl_2;
            } else {
                relay1 = device.relayCtrl_1;
                relay2 = GetSendRelay(comboBox.SelectedIndex);
            }
            if (Conn.mode == Conn.CONN_TYPE_S2D) {
                if (connect.conn) {
                    connect.NotifySendThread(command.CMD_RELAY_CTRL(relay1, relay2));
                }
            }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                danteConn.NotifySendMulThread(command.CMD_RELAY_CTRL(relay1, relay2));
            } else {

            }
        }

        public void FreshDevName(string name) {
            btnDevice.Content = name;
        }

        /// <summary>
        /// Handles only CMD_WM_COPYDATA messages. The COPYDATASTRUCT is copied out of lParam with
        /// Marshal.PtrToStructure, and its preWph field selects the action; preWph values not
        /// listed below are ignored.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, CommLibrary.MessageEventArgs e) {
            if (e.Message == Command.CMD_WM_COPYDATA) {
                CommLibrary.COPYDATASTRUCT str;
                str = new CommLibrary.COPYDATASTRUCT();
                Type MyType = str.GetType();
                str = (CommLibrary.COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, MyType);
                switch (str.preWph) {
                    // Redraws sliders, LEDs, visibility and combos from the device field as it
                    // stands, without re-reading it from DeviceManager.
                    case Command.ACK_PROOF:
                        FreshALLGPI();
                        break;
                    // Only the relays are refreshed for this acknowledgement, and only when a
                    // device is selected, that is, when curDevPos is not negative.
                    case Command.REC_ACK_WIFI_AP:
                        if (devManager.curDevPos >= 0) {
                            device = devManager.curDevice;
                            UpdateRelay();
                        }
                        break;
                    // GPI data arrived from the device. The current device is re-read, then its
                    // name, GPI controls and mode visibility are redrawn.
                    case Command.REC_GPI_SETVALUE:
                        if (devManager.curDevPos >= 0) {
                            device = devManager.curDevice;
                            FreshDevName(device.DeviceName);
                            UpdateAllGPIData();
                            ChangeAllGpiSelectVisual(device);
                        }
                        break;
                    // After a full data reload this page redraws its name and tells
                    // DeviceConfigPage and DeviceInfoPage to redraw theirs. Those two messages are
                    // sent even when no device is selected.
                    case Command.REC_ACK_RTP_INIT:
                        if (devManager.curDevPos >= 0) {
                            device = devManager.curDevice;
                            FreshDevName(device.DeviceName);
                            UpdateAllGPIData();
                        }
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", Command.CMD_WM_COPYDATA, Command.WM_HANDLE_NAME, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", Command.CMD_WM_COPYDATA, Command.WM_HANDLE_NAME, 0);
                        break;
                    // Refreshes only the name, using the device field as it stands with no
                    // re-read.
                    case Command.WM_HANDLE_NAME:
                        FreshDevName(device.DeviceName);
                        break;
                    case Command.REC_WM_INIT_GPI:
                        FreshDevName(device.DeviceName);
                        CommonUtil.sendMsgWithoutData("DeviceConfigPage", Command.CMD_WM_COPYDATA, Command.WM_HANDLE_NAME, 0);
                        CommonUtil.sendMsgWithoutData("DeviceInfoPage", Command.CMD_WM_COPYDATA, Command.WM_HANDLE_NAME, 0);
                        break;
                    // Redraws the power-on preset button from device.PowOnOff.
                    case Command.REC_WM_DEFAULT_POWER:
                        int pos = str.preWpl;
                        FreshDefBootBtn(device.PowOnOff);
                        break;
                    // Both restore acknowledgements reset the device model through
                    // ResetDemoDefault with false, then broadcast REC_ACK_RTP_INIT to every page,
                    // including this one.
                    case Command.REC_ACK_RESTORE_DEFAULT:
                    case Command.REC_ACK_RESET_FACTORY:
                        recConverter.ResetDemoDefault(device, false);
                        SendMsg2EachPageDefault();
                        break;
                }
            }
        }

        /// <summary>
        /// A GPI LED lights green with white text when its ctrl value is above 16. For example 0x11
        /// (17) lights, while 1 or 16 stays gray.
        /// </summary>
        public void FreshGpiLed(int ctrl1, int ctrl2) {
            led0.Background = BrushUtil.GetBrush(ctrl1 > 16 ? BrushUtil.GREEN : BrushUtil.GRAY);
            led1.Background = BrushUtil.GetBrush(ctrl2 > 16 ? BrushUtil.GREEN : BrushUtil.GRAY);
            led0.Foreground = BrushUtil.GetBrush(ctrl1 > 16 ? BrushUtil.WHITE : BrushUtil.TEXT_GRAY);
            led1.Foreground = BrushUtil.GetBrush(ctrl2 > 16 ? BrushUtil.WHITE : BrushUtil.TEXT_GRAY);
        }

        /// <summary>
        /// Redraws from the device field: both input gains, all sixteen output sliders (index i
        /// &lt; 8 reads Gpi[0].outGains[i], otherwise Gpi[1].outGains[i-8]), the LEDs, mode
        /// visibility, and the ctrl and priority combos. Unlike UpdateAllGPIData it updates
        /// visibility but leaves the level and relay combos alone.
        /// </summary>
        public void FreshALLGPI() {
            freshHoriSlider(0, device.Gpi[0].inGain);
            freshHoriSlider(1, device.Gpi[1].inGain);
            for (int i = 0; i < optSliders.Count(); i++) {
                int outGain = 0;
                if (i < 8) {
                    outGain = device.Gpi[0].outGains[i];
                } else {
                    outGain = device.Gpi[1].outGains[i - 8];
                }
                optSliders[i].ValueNum = outGain;
                optTbs[i].Text = getGainText(outGain);
            }
            FreshGpiLed(device.Gpi[0].ctrl, device.Gpi[1].ctrl);
            FreshAllGpiSelectVisual(device);
            FreshTbGpiSelect(tbGPI1, device.Gpi[0].ctrl);
            FreshTbGpiSelect(tbGPI2, device.Gpi[1].ctrl);
            // Priority also goes through FreshTbGpiSelect, so a priority of 16 or more would be
            // shown as the value minus 16.
            FreshTbGpiSelect(tbNewPri1, device.Gpi[0].priority);
            FreshTbGpiSelect(tbNewPri2, device.Gpi[1].priority);
        }

        /// <summary>
        /// Removes the 16 offset before selecting: ctrl 0x13 (19) selects index 3, and ctrl 2
        /// selects index 2.
        /// </summary>
        public void FreshTbGpiSelect(TComboBox comboBox, int ctrl) {
            if (ctrl < 16) {
                comboBox.setSelectindex(ctrl);
            } else {
                comboBox.setSelectindex(ctrl - 16);
            }
        }

        public void FreshTbPrioritySelect(TComboBox comboBox, int priority) {
            comboBox.setSelectindex(priority);
        }

        /// <summary>
        /// Does the same as ChangeAllGpiSelectVisual, but without the null check on the device.
        /// </summary>
        public void FreshAllGpiSelectVisual(Device device) {
            for (int i = 0; i < 2; i++) {
                Gpi gpi = device.Gpi[i];
                ShowGpiSelectVisual(i, gpi.ctrl);
            }
        }

        /// <summary>
        /// Stores the selected index as the GPI's ctrl and sends the GPI command. In S2D with a
        /// connection the visibility is left unchanged here; when S2D is not connected, or in modes
        /// other than Dante, it is updated at once. In Dante mode the loading display is requested
        /// (WM_LOADING with 2, then 1), the command is sent, and CheckResend is started with 20 + 4
        /// and a limit of 5000.
        /// </summary>
        private void GpiCtrlSelectionEvent(object sender, SelectionChangedEventArgs e) {
            TComboBox comboBox = sender as TComboBox;
            int type = comboBox.iTg;
            device.Gpi[type].ctrl = comboBox.SelectedIndex;
            if (Conn.mode == Conn.CONN_TYPE_S2D) {
                if (connect.conn) {
                    connect.NotifySendThread(command.CMD_GPI(type, GetSendGpiData(type)));
                } else {
                    ShowGpiSelectVisual(type, comboBox.SelectedIndex);
                }
            }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                // isFreshData is set on the shared device before the command goes out.
                device.isFreshData = true;
                chManager.loadMsg = "Switching...";
                CommonUtil.sendMsgWithoutData("MainWindow", Command.CMD_WM_COPYDATA, Command.WM_LOADING, 2);
                CommonUtil.sendMsgWithoutData("MainWindow", Command.CMD_WM_COPYDATA, Command.WM_LOADING, 1);

                danteConn.NotifySendThread(command.CMD_GPI(type, GetSendGpiData(type)));
                danteConn.CheckResend(20 + 4, command.CMD_GPI(type, GetSendGpiData(type)), 5000);
            } else {
                ShowGpiSelectVisual(type, comboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Shows or hides each GPI's controls according to its ctrl value; a null device is
        /// skipped.
        /// </summary>
        public void ChangeAllGpiSelectVisual(Device device) {
            if (device != null) {
                for (int i = 0; i < 2; i++) {
                    Gpi gpi = device.Gpi[i];
                    ShowGpiSelectVisual(i, gpi.ctrl);
                }
            }
        }

        /// <summary>
        /// gpiPos 0 drives the first GPI's controls and any other value the second. pos 1 or 0x11
        /// shows the output bars, input level and input gain slider and text, and hides the zone
        /// button and priority combo. pos 0x03 or 0x13 shows the level, zone button and priority
        /// combo, with no bars or gain controls. Any other pos hides all of them. Each pair differs
        /// by 16, the offset that FreshTbGpiSelect and GetRealGPICtrl remove.
        /// </summary>
        public void ShowGpiSelectVisual(int gpiPos, int pos) {
            if (gpiPos == 0) {
                if (pos != 1 && pos != 0x11) {
                    gd_gpi1_bars.Visibility = Visibility.Hidden;
                    tb_pri_title_1.Visibility = Visibility.Hidden;
                    tb_bar1_title.Visibility = Visibility.Hidden;
                    tbInputLevel1.Visibility = Visibility.Hidden;
                    inputGainSlider1.Visibility = Visibility.Hidden;
                    inputGainTb1.Visibility = Visibility.Hidden;
                    if (pos == 0x03 || pos == 0x13) {
                        tb_pri_title_1.Visibility = Visibility.Visible;
                        tbInputLevel1.Visibility = Visibility.Visible;
                        btn_zone1.Visibility = Visibility.Visible;
                        tb_pri_title_3.Visibility = Visibility.Visible;
                        tbNewPri1.Visibility = Visibility.Visible;
                    } else {
                        tb_pri_title_1.Visibility = Visibility.Hidden;
                        tbInputLevel1.Visibility = Visibility.Hidden;
                        btn_zone1.Visibility = Visibility.Hidden;
                        tb_pri_title_3.Visibility = Visibility.Hidden;
                        tbNewPri1.Visibility = Visibility.Hidden;
                    }
                } else {
                    gd_gpi1_bars.Visibility = Visibility.Visible;
                    tb_pri_title_1.Visibility = Visibility.Visible;
                    tb_bar1_title.Visibility = Visibility.Visible;
                    btn_zone1.Visibility = Visibility.Hidden;
                    tb_pri_title_3.Visibility = Visibility.Hidden;
                    tbNewPri1.Visibility = Visibility.Hidden;
                    tbInputLevel1.Visibility = Visibility.Visible;
                    inputGainSlider1.Visibility = Visibility.Visible;
                    inputGainTb1.Visibility = Visibility.Visible;
                }
            } else {
                if (pos != 1 && pos != 0x11) {
                    gd_gpi2_bars.Visibility = Visibility.Hidden;
                    tb_pri_title_2.Visibility = Visibility.Hidden;
                    tb_bar2_title.Visibility = Visibility.Hidden;
                    tbInputLevel2.Visibility = Visibility.Hidden;
                    inputGainSlider2.Visibility = Visibility.Hidden;
                    inputGainTb2.Visibility = Visibility.Hidden;
                    if (pos == 0x03 || pos == 0x13) {
                        tb_pri_title_2.Visibility = Visibility.Visible;
                        tbInputLevel2.Visibility = Visibility.Visible;
                        btn_zone2.Visibility = Visibility.Visible;
                        tb_pri_title_4.Visibility = Visibility.Visible;
                        tbNewPri2.Visibility = Visibility.Visible;
                    } else {
                        tb_pri_title_2.Visibility = Visibility.Hidden;
                        tbInputLevel2.Visibility = Visibility.Hidden;
                        btn_zone2.Visibility = Visibility.Hidden;
                        tb_pri_title_4.Visibility = Visibility.Hidden;
                        tbNewPri2.Visibility = Visibility.Hidden;
                    }
                } else {
                    gd_gpi2_bars.Visibility = Visibility.Visible;
                    tb_pri_title_2.Visibility = Visibility.Visible;
                    tb_bar2_title.Visibility = Visibility.Visible;
                    btn_zone2.Visibility = Visibility.Hidden;
                    tb_pri_title_4.Visibility = Visibility.Hidden;
                    tbNewPri2.Visibility = Visibility.Hidden;
                    tbInputLevel2.Visibility = Visibility.Visible;
                    inputGainSlider2.Visibility = Visibility.Visible;
                    inputGainTb2.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Handles a move of one of the sixteen output sliders. Tag picks the GPI and iTag gives
        /// the slider's 0–15 position, which yields an outGains index: iTag 10 with Tag GPI2 gives
        /// pos 2, that is Gpi[1].outGains[2]. A fresh copy of that GPI's eight gains is changed and
        /// sent, so the device model is updated only in the branches that send nothing. The command
        /// is also kept in tempSendData with clickType GPI_GAIN, so MouseLeftUpEvent can send it
        /// again when the mouse is released.
        /// </summary>
        private void Opt_OnKaCs_SliderValueChanged(object sender, int value) {
            Cs_Slider slider = sender as Cs_Slider;
            int dataIndex = Convert.ToInt16(slider.Tag);
            int tag = slider.iTag;
            int pos = dataIndex == GPI1 ? tag : tag - 8;
            int[] data = GetSendGpiData(dataIndex);
            data[pos] = value;
            devManager.clickType = DeviceManager.GPI_GAIN;
            devManager.tempSendData = command.CMD_GPI(dataIndex, data);

            if (Conn.mode == Conn.CONN_TYPE_S2D) {
                if (connect.conn) {
                    connect.NotifySendThread(command.CMD_GPI(dataIndex, data));
                } else {
                    device.Gpi[dataIndex].outGains[pos] = value;
                    freshOptSliderGain(tag, value);
                }
            }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                danteConn.sleepTime = 150;
                danteConn.NotifySendThread(command.CMD_GPI(dataIndex, data));
            } else {
                device.Gpi[dataIndex].outGains[pos] = value;
            }
            // The slider and its dB text are redrawn in every branch, so the display follows the
            // drag even when only a command was sent.
            freshOptSliderGain(tag, value);
        }

        /// <summary>
        /// pos is the 0–15 slider index, not an outGains index.
        /// </summary>
        public void freshOptSliderGain(int pos, int value) {
            Cs_Slider slider = optSliders[pos];
            slider.ValueNum = value;
            optTbs[pos].Text = getGainText(value);
        }

        /// <summary>
        /// Fetches the singletons, creates the empty control lists that initWidget fills, opens the
        /// message receiver under the name "SystemPage" and takes the main device at the current
        /// position.
        /// </summary>
        public void initData() {
            recConverter = ReceiveConverter.getInstance();
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            optSliders = new List<Cs_Slider>();
            optTbs = new List<TextBox>();
            tbGPIList = new List<TComboBox>();
            tbLevelList = new List<TComboBox>();
            tbPriorityList = new List<TComboBox>();
            tbRelayList = new List<TComboBox>();

            m_MsgRecver = new CommLibrary.MessageReceiver("SystemPage", null);
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        /// <summary>
        /// Input level change. iTg is the GPI index, the selection is stored as inLevel, and the
        /// whole GPI command is sent. Nothing is sent in S2D without a connection, and in other
        /// modes nothing is redrawn.
        /// </summary>
        private void InputChannelcbSelectionChanged(object sender, SelectionChangedEventArgs e) {
            TComboBox comboBox = sender as TComboBox;
            int type = comboBox.iTg;
            device.Gpi[type].inLevel = comboBox.SelectedIndex;
            if (Conn.mode == Conn.CONN_TYPE_S2D) {
                if (connect.conn) {
                    connect.NotifySendThread(command.CMD_GPI(type, GetSendGpiData(type)));
                }
            }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                danteConn.NotifySendMulThread(command.CMD_GPI(type, GetSendGpiData(type)));
            } else {

            }
        }

        /// <summary>
        /// Input gain slider, where iTag is the GPI index. The value is stored first and then sent;
        /// the slider and its text are redrawn only when nothing is sent (S2D not connected, or
        /// modes other than S2D and Dante).
        /// </summary>
        private void InputGainSliderValueChange(object sender, int value) {
            Cs_Slider slider = sender as Cs_Slider;
            int pos = slider.iTag;
            device.Gpi[pos].inGain = value;
            if (Conn.mode == Conn.CONN_TYPE_S2D) {
                if (connect.conn) {
                    connect.NotifySendThread(command.CMD_GPI(pos, GetSendGpiData(pos)));
                } else {
                    freshHoriSlider(pos, value);
                }
            }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                danteConn.NotifySendThread(command.CMD_GPI(pos, GetSendGpiData(pos)));
            } else {
                freshHoriSlider(pos, value);
            }
        }

        /// <summary>
        /// type 0 is the first GPI; any other value is the second.
        /// </summary>
        public void freshHoriSlider(int type, int value) {
            if (type == 0) {
                inputGainSlider1.ValueNum = value;
                inputGainTb1.Text = getGainText(value);
            } else {
                inputGainSlider2.ValueNum = value;
                inputGainTb2.Text = getGainText(value);
            }
        }

        /// <summary>
        /// Converts gain steps to dB at 0.5 dB per step from -80: 0 → "-80dB", 61 → "-49.5dB", 100
        /// → "-30dB", 160 → "0dB". The number is formatted with the current culture.
        /// </summary>
        public string getGainText(int value) {
            return string.Format("{0}dB", (value * 0.5d - 80d));
        }

        private void btnRelay_Click(object sender, RoutedEventArgs e) {

        }

        /// <summary>
        /// After confirmation it disables the SaveLoadCopyPage buttons, then asks the device to
        /// restore defaults over S2D (only when connected) or Dante. In other modes the model is
        /// reset locally with ResetDemoDefault(device, true) and every page is told to redraw.
        /// </summary>
        private void resetBtn_Click(object sender, RoutedEventArgs e) {
            if (MessageBox.Show("Are you sure to Restore Default Settings?", "Warning",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) {
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Command.CMD_WM_COPYDATA, Command.WM_DISABLE_BUTTON, 0);
                if (Conn.mode == Conn.CONN_TYPE_S2D) {
                    if (connect.conn) {
                        SendDefFactoryDevice(Conn.CONN_TYPE_S2D, CMD_DEF);
                    }
                }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                    SendDefFactoryDevice(Conn.CONN_TYPE_DANTE, CMD_DEF);
                } else {
                    recConverter.ResetDemoDefault(device, true);
                    SendMsg2EachPageDefault();
                }
            }
        }

        /// <summary>
        /// Broadcasts REC_ACK_RTP_INIT to each page by window name, and GainPage also receives the
        /// device id as data. This page is one of the receivers, so its own REC_ACK_RTP_INIT case
        /// then redraws the GPI data and notifies the name pages.
        /// </summary>
        public void SendMsg2EachPageDefault() {
            CommonUtil.sendMsgWithoutData("DspPage", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, 0);
            CommonUtil.sendMsgWithoutData("GainPage", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, device.DeviceId);
            CommonUtil.sendMsgWithoutData("DuckerPage", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, 0);
            CommonUtil.sendMsgWithoutData("FbcPage", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, 0);
            CommonUtil.sendMsgWithoutData("AutoMixerPage", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, 0);
            CommonUtil.sendMsgWithoutData("SystemPage", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, 0);
            CommonUtil.sendMsgWithoutData("MatrixPage", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, 0);
            CommonUtil.sendMsgWithoutData("MainWindow", Command.CMD_WM_COPYDATA, Command.REC_ACK_RTP_INIT, 0);
        }

        /// <summary>
        /// When Conn.mode equals 0x02, only the StringUtil.CONN_FIRST message is shown. After
        /// confirmation, only S2D with a connection and Dante send anything; other modes just
        /// disable the SaveLoadCopyPage buttons.
        /// </summary>
        private void resetFatoryBtn_Click(object sender, RoutedEventArgs e) {
            if (Conn.mode == 0x02) {
                MessageBox.Show(StringUtil.CONN_FIRST);
            } else {
                if (MessageBox.Show("This will also reset all presets. Are you sure you want to proceed?", "Warning",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) {
                    CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", Command.CMD_WM_COPYDATA, Command.WM_DISABLE_BUTTON, 0);
                    if (Conn.mode == Conn.CONN_TYPE_S2D) {
                        if (connect.conn) {
                            SendDefFactoryDevice(Conn.CONN_TYPE_S2D, CMD_FAC);
                        }
                    }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                        SendDefFactoryDevice(Conn.CONN_TYPE_DANTE, CMD_FAC);
                    }
                }
            }
        }

        /// <summary>
        /// 还原Default和Factory
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="resetType"></param>
        public void SendDefFactoryDevice(int mode, int resetType) {
            // Sets the loading text and the global Command.Is_Set_Factory_Default_Data flag, asks
            // MainWindow for the loading display, then sends the reset on a pool thread.
            string str = resetType == CMD_DEF ? STR_DEF : STR_FAC;
            chManager.loadMsg = str;
            Command.Is_Set_Factory_Default_Data = true;
            CommonUtil.sendMsgWithoutData("MainWindow", Command.CMD_WM_COPYDATA, Command.WM_LOADING, 2);
            CommonUtil.sendMsgWithoutData("MainWindow", Command.CMD_WM_COPYDATA, Command.WM_LOADING, 1);
            Task.Factory.StartNew(() => {
                if (mode == Conn.CONN_TYPE_S2D) {
                    // Inside the task, S2D is chosen by the mode argument but Dante by the global
                    // Conn.mode. Each path calls FreshAckLock(true), queues the command and starts
                    // CheckResend with 18 and a limit of 20000 for S2D or 30000 for Dante.
                    connect.FreshAckLock(true);
                    if (resetType == CMD_DEF) {
                        connect.NotifySendThread(command.CMD_Restore_Def_Set());
                        connect.CheckResend(18, command.CMD_Restore_Def_Set(), 20000);
                    } else {
                        connect.NotifySendThread(command.CMD_RESET_FACTORY());
                        connect.CheckResend(18, command.CMD_RESET_FACTORY(), 20000);
                    }
                }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                    danteConn.FreshAckLock(true);
                    if (resetType == CMD_DEF) {
                        danteConn.NotifySendMulThread(command.CMD_Restore_Def_Set());
                        danteConn.CheckResend(18, command.CMD_Restore_Def_Set(), 30000);
                    } else {
                        danteConn.NotifySendMulThread(command.CMD_RESET_FACTORY());
                        danteConn.CheckResend(18, command.CMD_RESET_FACTORY(), 30000);
                    }
                }
                // Checks the flag once a second for up to 120 seconds and stops as soon as it has
                // been cleared. If it is still set after the loop, the task clears it, so it is
                // reset at the latest about two minutes after this point.
                Task.Factory.StartNew(() => {
                    for (int i = 0; i < 120; i++) {
                        Thread.Sleep(1000);
                        if (!Command.Is_Set_Factory_Default_Data) return;
                    }
                    Command.Is_Set_Factory_Default_Data = false;
                });
            });
        }

        /// <summary>
        /// After confirmation the device name becomes DeviceManager.devName in every branch, and
        /// that name is sent as the bytes from CommonUtil.ConverStr2ByteArray. Only in modes other
        /// than S2D and Dante is the label redrawn here and DeviceConfigPage and DeviceInfoPage
        /// notified; in S2D nothing is sent without a connection.
        /// </summary>
        private void btnDefault_Click(object sender, RoutedEventArgs e) {
            if (MessageBox.Show("Are you sure that you want to set the name of this device to default?", "Warning",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) {
                device.DeviceName = devManager.devName;
                if (Conn.mode == Conn.CONN_TYPE_S2D) {
                    if (connect.conn) {
                        byte[] bytes = CommonUtil.ConverStr2ByteArray(devManager.devName);
                        connect.NotifySendThread(command.CMD_CHANGE_DEV_NAME(bytes));
                    } else {
                    }
                }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                    byte[] bytes = CommonUtil.ConverStr2ByteArray(devManager.devName);
                    danteConn.NotifySendMulThread(command.CMD_CHANGE_DEV_NAME(bytes));
                } else {
                    device.DeviceName = devManager.devName;
                    FreshDevName(devManager.devName);
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", Command.CMD_WM_COPYDATA, Command.WM_HANDLE_NAME, 0);
                    CommonUtil.sendMsgWithoutData("DeviceInfoPage", Command.CMD_WM_COPYDATA, Command.WM_HANDLE_NAME, 0);
                }
            }
        }

        /// <summary>
        /// Opens the modal password dialog, unless Conn.mode equals 0x02, in which case
        /// StringUtil.CONN_FIRST is shown instead.
        /// </summary>
        private void PwdSetBtn_Click(object sender, RoutedEventArgs e) {
            if (Conn.mode == 0x02) {
                MessageBox.Show(StringUtil.CONN_FIRST);
            } else {
                PasswordWindow pw = new PasswordWindow();
                pw.ShowDialog();
            }
        }

        /// <summary>
        /// After confirmation it sends CMD_Lock with 1 and both stored passwords as bytes. In Dante
        /// mode a "Locking..." loading display is requested and CheckResend waits for
        /// ACK_SW_LOCK_STATUS with a limit of 3000; S2D sends once, and only when connected.
        /// </summary>
        private void LockSysBtn_Click(object sender, RoutedEventArgs e) {
            if (Conn.mode == 0x02) {
                MessageBox.Show(StringUtil.CONN_FIRST);
            } else {
                if (MessageBox.Show("Do you want to lock the matrix system?", "Warning",MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                    byte[] bytes = CommonUtil.ConverStr2ByteArray(device.password);
                    byte[] bytes2 = CommonUtil.ConverStr2ByteArray(device.norpwd);
                    if (Conn.mode == Conn.CONN_TYPE_S2D) {
                        if (connect.conn) {
                            connect.NotifySendThread(command.CMD_Lock(1, bytes, bytes2));
                        }
                    }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                        chManager.loadMsg = "Locking...";
                        CommonUtil.sendMsgWithoutData("MainWindow", Command.CMD_WM_COPYDATA, Command.WM_LOADING, 1);
                        danteConn.NotifySendMulThread(command.CMD_Lock(1, bytes, bytes2));
                        danteConn.CheckResend(Command.ACK_SW_LOCK_STATUS, command.CMD_Lock(1, bytes, bytes2), 3000);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the modal name editor for the device.
        /// </summary>
        private void Btn_Dev_Click(object sender, RoutedEventArgs e) {
            NameWindow nw = new NameWindow(NameWindow.TYPE_DEV);
            nw.ShowDialog();
        }

        /// <summary>
        /// Load handler: re-fetches ChannelManager, then redraws the GPI data and device name from
        /// the current device field.
        /// </summary>
        private void System_Load(object sender, RoutedEventArgs e) {
            chManager = ChannelManager.getInstance();
            UpdateAllGPIData();
            FreshDevName(device.DeviceName);
        }

        /// <summary>
        /// Selects each relay combo with the 16 offset removed (relayCtrl 18 → index 2) and redraws
        /// the relay LEDs.
        /// </summary>
        public void UpdateRelay() {
            for (int i = 0; i < 2; i++) {
                tbRelayList[i].setSelectindex(i == 0 ? GetRealRelay(device.relayCtrl_1)
                    : GetRealRelay(device.relayCtrl_2));
            }
            FreshRelayLed(device.relayCtrl_1, device.relayCtrl_2);
        }

        /// <summary>
        /// Redraws everything GPI- and relay-related from the device field, without touching mode
        /// visibility. For each GPI it sets the input gain, the ctrl combo (through
        /// GetRealGPICtrl), the input level, priority and relay combos and the eight output
        /// sliders, then it sets the GPI and relay LEDs.
        /// </summary>
        public void UpdateAllGPIData() {
            Gpi[] gpis = device.Gpi;
            for (int i = 0; i < 2; i++) {
                freshHoriSlider(i, gpis[i].inGain);
                tbGPIList[i].setSelectindex(GetRealGPICtrl(gpis[i].ctrl));
                ConsoleUtil.Log("update------gpictrl===" + gpis[i].ctrl + "========" + GetRealGPICtrl(gpis[i].ctrl));
                tbLevelList[i].setSelectindex(gpis[i].inLevel);
                tbPriorityList[i].setSelectindex(gpis[i].priority);
                tbRelayList[i].setSelectindex(i == 0 ? GetRealRelay(device.relayCtrl_1) : GetRealRelay(device.relayCtrl_2));
                for (int j = 0; j < 8; j++) {
                    //传递给optOutSlider的pos
                    int pos = i == 0 ? j : j + 8;
                    freshOptSliderGain(pos, gpis[i].outGains[j]);
                }
            }
            FreshGpiLed(device.Gpi[0].ctrl, device.Gpi[1].ctrl);
            FreshRelayLed(device.relayCtrl_1, device.relayCtrl_2);
        }

        /// <summary>
        /// The button's Tag is passed as the index to EmergencyWindow, which is shown modally.
        /// </summary>
        private void Btn_Emg_Event(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            int index = Convert.ToInt16(button.Tag);
            EmergencyWindow ew = new EmergencyWindow(index);
            ew.ShowDialog();
        }

        //触发此事件，优先级发生改变
        private void TbNewPrioritySelectionChanged(object sender, SelectionChangedEventArgs e) {
            // iTg is the GPI index, and the selected index is stored as its priority before the
            // GPI command is sent. Nothing is sent in S2D without a connection, and in other modes
            // nothing else happens.
            TComboBox comboBox = sender as TComboBox;
            int pos = comboBox.iTg;
            device.Gpi[pos].priority = comboBox.SelectedIndex;
            if (Conn.mode == Conn.CONN_TYPE_S2D) {
                if (connect.conn) {
                    connect.NotifySendThread(command.CMD_GPI(pos, GetSendGpiData(pos)));
                }
            }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                danteConn.NotifySendMulThread(command.CMD_GPI(pos, GetSendGpiData(pos)));
            } else {
            }
        }

        /// <summary>
        /// Returns a new array holding the GPI's eight output gains, so callers can change one
        /// entry for a command without altering device.Gpi. Only outGains[0..7] are copied.
        /// </summary>
        public int[] GetSendGpiData(int pos) {
            Gpi gpi = device.Gpi[pos];
            int[] data = new int[8];
            for (int i = 0; i < data.Length; i++) {
                data[i] = gpi.outGains[i];
            }
            return data;
        }

        /// <summary>
        /// Toggles the power-on preset flag: 0 becomes 1 and any other value becomes 0. The flag
        /// and the preset's cusPrePos are sent, and the button is redrawn here only in modes other
        /// than S2D and Dante.
        /// </summary>
        private void Def_Pre_On_Boot_Click(object sender, RoutedEventArgs e) {
            Preset preset = device.preset;
            device.PowOnOff = (device.PowOnOff == 0) ? 1 : 0;
            if (Conn.mode == Conn.CONN_TYPE_S2D) {
                if (connect.conn) {
                    connect.NotifySendThread(command.CMD_DEF_POWER(device.PowOnOff, preset.cusPrePos));
                }
            }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                danteConn.NotifySendMulThread(command.CMD_DEF_POWER(device.PowOnOff, preset.cusPrePos));
            } else {
                FreshDefBootBtn(device.PowOnOff);
            }
        }

        /// <summary>
        /// Light green only for flag 1, gray for any other value.
        /// </summary>
        public void FreshDefBootBtn(int flag) {
            defBootBtn.Background = BrushUtil.GetBrush(flag == 1? BrushUtil.LIGHT_GREEN : BrushUtil.GRAY);
        }

        /// <summary>
        /// A double-click opens a gain box for typing: the text is cleared, the box becomes
        /// editable with a white background and takes focus. Enter is handled by tb_KeyDown and
        /// leaving the box by tb_LostFocus.
        /// </summary>
        private void tBDoubleClick(object sender, MouseButtonEventArgs e) {
            TextBox textBox = sender as TextBox;
            textBox.Clear();
            textBox.IsReadOnly = false;
            textBox.Foreground = Brushes.Black;
            textBox.Background = Brushes.White;
            textBox.Focus();//获取焦点
        }

        /// <summary>
        /// Leaving a gain box makes it read-only and rewrites its text from the model, so typed
        /// text that was not confirmed is discarded. Tags below 16 are output boxes (tag 10 →
        /// Gpi[1].outGains[2]); other tags are input gain boxes, with 16 meaning the first GPI and
        /// anything else the second.
        /// </summary>
        private void tb_LostFocus(object sender, RoutedEventArgs e) {
            TextBox textBox = sender as TextBox;
            int tag = Convert.ToInt16(textBox.Tag);
            textBox.Background = Brushes.Transparent;
            textBox.Foreground = Brushes.Black;
            textBox.IsReadOnly = true;
            if (tag < 16) {
                int gPos = tag < 8 ? GPI1 : GPI2;
                Gpi gpi = device.Gpi[gPos];
                int pos = tag < 8 ? tag : tag - 8;
                textBox.Text = getGainText(gpi.outGains[pos]);
            } else {
                int gPos = tag == 16 ? GPI1 : GPI2;
                Gpi gpi = device.Gpi[gPos];
                textBox.Text = getGainText(gpi.inGain);
            }
        }

        /// <summary>
        /// On Enter the typed dB value is parsed, converted to steps, and sent or stored in the
        /// same way as the matching slider handler does: output boxes for tags below 16, input gain
        /// boxes otherwise.
        /// </summary>
        private void tb_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Enter) {
                TextBox textBox = sender as TextBox;
                int tag = Convert.ToInt16(textBox.Tag);
                if (tag < 16) {
                    Gpi gpi = tag < 8 ? device.Gpi[GPI1] : device.Gpi[GPI2];
                    int gPos = tag < 8 ? GPI1 : GPI2;
                    double value = 0d;
                    string str = textBox.Text.Trim();
                    // Only a bare number parses; text such as "-30dB" fails TryParse, so nothing
                    // happens and the box stays editable.
                    if (Double.TryParse(str, out value)) {
                        double val = CommonUtil.checkAvalibleInput(value, -80d, 0d);
                        // Converting dB to steps is the inverse of getGainText, after the -80 and
                        // 0 limits are handed to CommonUtil.checkAvalibleInput. For example -30
                        // gives 50 × 2 = 100, and the cast truncates, so -12.3 gives 135.4 → 135.
                        int intVal = (int)((val + 80d) * 2d);
                        ConsoleUtil.Log("value==========" + val + "---------id====" + intVal);

                        int[] data = GetSendGpiData(gPos);
                        int pos = tag < 8 ? tag : tag - 8;
                        data[pos] = intVal;
                        if (Conn.mode == Conn.CONN_TYPE_S2D) {
                            if (connect.conn) {
                                connect.NotifySendThread(command.CMD_GPI(gPos, data));
                            } else {
                                gpi.outGains[pos] = intVal;
                                freshOptSliderGain(tag, intVal);
                            }
                        }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                            danteConn.NotifySendThread(command.CMD_GPI(gPos, data));
                        } else {
                            // Stores at tag for the first GPI and tag - 8 for the second, which is
                            // the same index as pos above.
                            gpi.outGains[gPos == GPI1 ? tag : tag - 8] = intVal;
                            freshOptSliderGain(tag, intVal);
                        }
                        // Output boxes return to read-only after a value parses, whatever the
                        // mode; the input gain branch below leaves that to tb_LostFocus.
                        textBox.IsReadOnly = true;
                    }
                } else {
                    Gpi gpi = tag == 16 ? device.Gpi[GPI1] : device.Gpi[GPI2];
                    int gPos = tag == 16 ? GPI1 : GPI2;
                    double value = 0d;
                    string str = textBox.Text.Trim();
                    if (Double.TryParse(str, out value)) {
                        double val = CommonUtil.checkAvalibleInput(value, -80d, 0d);
                        int intVal = (int)((val + 80d) * 2d);
                        // The input gain is written to the model before anything is sent, in every
                        // mode.
                        device.Gpi[gPos].inGain = intVal;
                        if (Conn.mode == Conn.CONN_TYPE_S2D) {
                            if (connect.conn) {
                                connect.NotifySendThread(command.CMD_GPI(gPos, GetSendGpiData(gPos)));
                            } else {
                                freshHoriSlider(gPos, intVal);
                            }
                        }else if (Conn.mode == Conn.CONN_TYPE_DANTE) {
                            danteConn.NotifySendThread(command.CMD_GPI(gPos, GetSendGpiData(gPos)));
                        } else {
                            freshHoriSlider(gPos, intVal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the static IP dialog modally.
        /// </summary>
        private void Static_Ip_Click(object sender, RoutedEventArgs e) {
            StaticIpWindow ipWindow = new StaticIpWindow();
            ipWindow.ShowDialog();
        }

        /// <summary>
        /// The static IP button is enabled for S2D, or for a wired connection that is not Dante,
        /// and disabled otherwise.
        /// </summary>
        public void ShowBtnStaticIpVisual() {
            if(Conn.mode== Conn.CONN_TYPE_S2D || (Conn.mode == Conn.CONN_TYPE_WIRE && !Conn.IsDante)) {
                btnStaticIp.IsEnabled = true;
            } else {
                btnStaticIp.IsEnabled = false;
            }
        }

        /// <summary>
        /// Lights each relay button from its stored value through IsRelayLight.
        /// </summary>
        public void FreshRelayLed(int relay1, int relay2) {
            bool islight = IsRelayLight(relay1);
            bool islight2 = IsRelayLight(relay2);
            ChangeRelayBtnLight(btnRelayI, islight);
            ChangeRelayBtnLight(btnRelayII, islight2);
        }

        /// <summary>
        /// Maps a relay value to a combo index by removing the 16 offset (for example 17 → 1).
        /// </summary>
        public int GetRealRelay(int relay) {
            if (relay >= 16) {
                return relay - 16;
            } else {
                return relay;
            }
        }

        public void ChangeRelayBtnLight(Button btn, bool isLight) {
            if (isLight) {
                btn.Background = BrushUtil.GetBrush(BrushUtil.GREEN);
                btn.Foreground = BrushUtil.GetBrush(BrushUtil.WHITE);
            } else {
                btn.Background = BrushUtil.GetBrush(BrushUtil.GRAY);
                btn.Foreground = BrushUtil.GetBrush(BrushUtil.TEXT_GRAY);
            }
        }

        /// <summary>
        /// A relay counts as lit for values of 11 or more: 17 lights, 3 does not.
        /// </summary>
        public bool IsRelayLight(int value) {
            if (value >= 11) return true;
            return false;
        }

        /// <summary>
        /// Maps a GPI ctrl value to a combo index. Values below 4 pass through unchanged; values of
        /// 4 or more lose 16 and fall back to 0 if the result is negative. So 0x13 (19) → 3, 2 → 2
        /// and 10 → 0.
        /// </summary>
        public int GetRealGPICtrl(int ctrl) {
            if (ctrl < 4) return ctrl;
            else {
                var temp = ctrl - 16;
                if (temp < 0) {
                    return 0;
                } else {
                    return ctrl - 16;
                }
            }
        }
    }
}
