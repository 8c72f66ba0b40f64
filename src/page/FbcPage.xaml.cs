/*
 * Code-behind for a WPF page that mirrors one device's `fbc` and matrix state into 24 select
 * buttons, 24 LEDs, two spinners, a gain slider and text box, and bypass and filter buttons. Each
 * user action writes to the device model and builds a command through `Command`. In `Conn.mode` 0
 * the command goes through `Connect`, and only while it is connected; in `Conn.mode` 1 it goes
 * through `DanteConn`; otherwise only the UI is refreshed locally. Window messages with id 500
 * carry a reply code in a `COPYDATASTRUCT`, and that code selects which part of the UI to repaint
 * from `device`. A background task blinks the LED at `fbc.ledStep` once a second while the page is
 * visible, and it parks on `lockEvent` while the page is hidden.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.common;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Matrix = LanleVio.bean.Matrix;

namespace LanleVio.page
{
    /// <summary>
    /// FbcPage.xaml 的交互逻辑
    /// </summary>
    public partial class FbcPage : Page
    {
        /// <summary>
        /// 直接组合的数据通道个数
        /// </summary>
        public const int FBC_INPUT = 21;
        public const int FBC_OUTPUT = 21;
        /// <summary>
        /// Indexed by `fbc.mode` in `FreshSpinner` and `FreshAllSpinner`, so the mode must be 0 or
        /// 1 or the lookup throws.
        /// </summary>
        public string[] STR_MODE = new string[] { "Speech", "Music" };
        /// <summary>
        /// Indexed by `fbc.release`, so the release value must be 0, 1 or 2.
        /// </summary>
        public string[] STR_FILTER = new string[] { "Fast", "Mid", "Slow" };
        /// <summary>
        /// 最多可以设置12段
        /// </summary>
        public int MAX = 12;

        /// <summary>
        /// `InitializeComponent` must run before `init` so that `FindName` and the named controls
        /// used in `initWidget` already exist.
        /// </summary>
        public FbcPage()
        {
            InitializeComponent();
            init();
        }

        /// <summary>
        /// The blink task waits on this event while the page is hidden, and the visibility handler
        /// sets it when the page shows. Being an `AutoResetEvent`, it releases the single waiter
        /// and then resets itself.
        /// </summary>
        private AutoResetEvent lockEvent;
        private ChannelManager chManager;
        private Connect connect;//用于发送数据
        private Command command;//生成设置数据
        private DanteConn danteConn;
        private DeviceManager devManager;
        private PageManager pageManager;
        /// <summary>
        /// This reference is replaced when the page becomes visible and on connect or send-success
        /// replies. The blink thread reads it on every pass.
        /// </summary>
        private Device device;
        /// <summary>
        /// List positions equal the button `Tag` values: 0 to 11 are input buttons and 12 to 23 are
        /// output buttons.
        /// </summary>
        private List<Button> btnLists;
        private List<Label> ledLists;

        private MessageReceiver m_MsgRecver;

        private FBCDrawFFT fbcfft;

        /// <summary>
        /// The order matters: `initData` creates the lists, `lockEvent` and `device` before
        /// `initWidget` fills the lists, and the blink task starts last because it reads all of
        /// them.
        /// </summary>
        public void init() {
            initData();
            initWidget();
            initEvent();
            StartBlinkTask();
        }

        /// <summary>
        /// 测试高低EQ
        /// </summary>
        public void initTestFBCEQ()
        {
            // Enables filter 0 at 50 with gain -10000 and filter 1 at 20000 with gain 10000, then
            // redraws the curve. Both loop passes write the same entries.
            Fbc fbc = device.fbc;
            for (int i = 0; i < 2; i++)
            {
                fbc.filterStatus[0] = 1;
                fbc.m_eqEdit[0].Freq = 50;
                fbc.m_eqEdit[0].Gain = -10000;

                fbc.filterStatus[1] = 1;
                fbc.m_eqEdit[1].Freq = 20000;
                fbc.m_eqEdit[1].Gain = 10000;
            }
            fbcfft.drawEQ();
        }

        /// <summary>
        /// These 24 entries pair by position with `fbcgain`: 16 set points, seven zero entries, and
        /// 20000 in the last slot.
        /// </summary>
        public double[] fbcfreq = new double[] { 50, 120, 250, 300, 500, 1000, 2000, 3000, 5000, 6000, 8000, 9000, 11000, 13000, 16000, 17000,
                                                0, 0, 0, 0, 0, 0, 0, 20000};

        public double[] fbcgain = new double[] {1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 12000, 15000, 17000, 20000, 22000, 20000,
                                               0, 0, 0, 0, 0, 0, 0, -24000};

        /// <summary>
        /// Repaints the buttons, the bypass button, the spinners and the gain, the static-filter
        /// button and the enabled state of the gain controls. This is `ChangeStaticFilter` without
        /// its trailing `UpdateGain`, which `FreshAllFbcSet` already covers.
        /// </summary>
        public void initDefault()
        {
            UpdateAllBtnSelect();
            FreshAllFbcSet();
            BrushUtil.FreshBtnColor(tb_sfilter,device.fbc.stFliter,6);
            UpdateEnableGain(device.fbc.stFliter);
        }

        public void initData() {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            pageManager = PageManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();

            btnLists = new List<Button>();
            ledLists = new List<Label>();

            // Receives the window messages that drive `WindowMsg_receiverWndProc`.
            m_MsgRecver = new MessageReceiver("FbcPage");

            // Created unsignaled, and `IsPageShow` starts false, so the blink task blocks on its
            // first pass until the page is first shown.
            lockEvent = new AutoResetEvent(false);

            device = devManager.GetMainDev(devManager.curDevPos);
        }


        /// <summary>
        /// 初始化控件名称，事件选择按钮名称，添加到集合中
        /// </summary>
        public void initWidget(){
            // Wraps the `fbcFFTDraw` control, and `drawEQ` repaints it from the device's EQ
            // settings.
            fbcfft = new FBCDrawFFT(fbcFFTDraw);
            string resName = "";
            // Looks up `btn_0`..`btn_23` and `led_0`..`led_23`. Adding even a null result keeps
            // each list position aligned with its button `Tag` and with `filterStatus`.
            for (int i = 0; i < 24; i++)
            {
                resName = string.Format("btn_{0}", i);
                Button btnTemp = (Button)this.FindName(resName);
                btnLists.Add(btnTemp);

                resName = string.Format("led_{0}", i);
                Label ledTemp = (Label)this.FindName(resName);
                ledLists.Add(ledTemp);

            }

            //设置FBC里面的Slider的默认值
            fbcSlider.Posvalue = 53;
            // Both spinners share one handler, which tells them apart by its `itg` argument.
            sp_mode.onSpinValueClickChangeEvent += onFBCSpinChangeHandle;
            sp_filter.onSpinValueClickChangeEvent += onFBCSpinChangeHandle;
            fbcSlider.onSliderMouseMoveEvent += fbcSliderValueChanged;
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        public void initEvent()
        {
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            this.IsVisibleChanged += Visibility_Change_Event;
            tb_gain.KeyDown += Tb_GainKeyDown;
            tb_gain.LostFocus += Tb_Gain_LostFocus;
            tb_gain.PreviewMouseDown += Tb_MouseDown_Click;
            // Handled at preview level on the whole page, so releasing the mouse after a slider
            // drag anywhere on the page triggers the buffered gain send.
            PreviewMouseLeftButtonUp += MouseLeftUpBtnEvent;
        }

        /// <summary>
        /// `SendFbcData` records `FBC_GAIN` and the command in `devManager`; on release, that last
        /// command is sent once more. Resetting `clickType` to `EMPTY` at the end means a release
        /// with no gain change sends nothing.
        /// </summary>
        private void MouseLeftUpBtnEvent(object sender, MouseButtonEventArgs e)
        {
            if (devManager.clickType == DeviceManager.FBC_GAIN)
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
                    // In Dante mode this also sets `sleepTime` and, after a delay, shows
                    // `device.fbc.gain` again, which can differ from where the slider was left.
                    danteConn.NotifySendMulThread(devManager.tempSendData, 3);
                    danteConn.sleepTime = 100;
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(400);//睡眠400毫秒后回去取值
                        CommonUtil.Echo(this, () =>
                        {
                            UpdateGain(device.fbc.gain);
                        });
                    });
                }
            }
            devManager.clickType = DeviceManager.EMPTY;
        }

        /// <summary>
        /// Clicking into the box while it is unfocused clears the text so a new value can be typed.
        /// `LostFocus` puts the stored gain back if nothing is committed.
        /// </summary>
        private void Tb_MouseDown_Click(object sender, MouseButtonEventArgs e)
        {
            if (!tb_gain.IsFocused)
            {
                tb_gain.Text = "";
            }            
        }
        /// <summary>
        /// 失去焦点后的事件
        /// </summary>
        private void Tb_Gain_LostFocus(object sender, RoutedEventArgs e)
        {
            // Discards any uncommitted typing by showing the gain stored in the model.
            if (device != null)
                UpdateGain(device.fbc.gain);

            ConsoleUtil.Log("lost focus.........");
        }

        /// <summary>
        /// 按下输入框的键盘事件
        /// </summary>
        private void Tb_GainKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits a value; other keys just edit the text.
            if (e.Key == Key.Return)
            {
                TextBox tb = sender as TextBox;
                try
                {
                    // Non-numeric text makes `Convert.ToDecimal` throw. That exception, or one
                    // from the search or the send below, lands in the catch block.
                    decimal num = Convert.ToDecimal(tb.Text);
                    // Maps the typed number to an index in `Tables.ChFGainTable`. That index is
                    // then used as the slider position and as the index into
                    // `CFinal.strChFGainTable`.
                    int value = CommonUtil.search(Tables.ChFGainTable, Tables.ChFGainTable.Length, num);
                    ConsoleUtil.Log("index=====" + value + "===value=============" + CFinal.strChFGainTable[value]);
                    fbc_main_gd.Focus();
                    SendFbcData(value);
                }
                catch (Exception)
                {
                    MessageBox.Show("Please enter positive or negative number");
                }
            }
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On show, the blink loop is released and `device` is fetched again in case the
            // current device changed while the page was hidden. On hide, the flag makes the loop
            // wait on its next pass.
            if ((bool)e.NewValue)
            {
                IsPageShow = true;
                lockEvent.Set();//释放闪灯的锁

                //重新获取设备
                device = devManager.GetMainDev(devManager.curDevPos);
                FreshAllLed();

                fbcfft.drawEQ();
            }
            else {
                IsPageShow = false;
            }
        }

        /// <summary>
        /// 消息接收事件
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only message 500 is handled. Its `lParam` is marshalled into a `COPYDATASTRUCT`, and
            // `preWph` holds the reply type.
            if (e.Message == 500)
            {
                COPYDATASTRUCT receiveFile;
                receiveFile = new COPYDATASTRUCT();
                Type tp = receiveFile.GetType();
                receiveFile = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, tp);

                switch (receiveFile.preWph)
                {
                    case (int)ReplyCmdType.R_FBCSCENE:
                        // The scene reply repaints the buttons only when `pageManager.cfgPagePos`
                        // is 6.
                        if (pageManager.cfgPagePos == 6) {
                            UpdateAllBtnSelect();
                        }                        
                        break;
                    case (int)ReplyCmdType.CMD_SEND_DATA_SUCCESS:
                    case (int)ReplyCmdType.CONN_DEV_SUCCESS:
                        // A negative `curDevPos` means no device is selected, so the reply is
                        // ignored rather than read from `curDevice`.
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            UpdateAllBtnSelect();
                            FreshAllFbcSet();
                            ChangeStaticFilter(device.fbc.stFliter);
                        }
                        break;
                    case (int)ReplyCmdType.R_FBCFLOC://滤波设置成功
                        FreshAllFbcSet();
                        break;
                    case (int)ReplyCmdType.R_FBCDYN:
                        ChangeStaticFilter(device.fbc.stFliter);
                        break;
                    case (int)ReplyCmdType.REF_EQ:
                        FreshAllLed();
                        fbcfft.drawEQ();
                        break;
                }
            }
        }

        public void FreshAllLed()
        {
            // A RED `filterStatus` paints the LED green and a GREEN one paints it red. Any other
            // status paints gray, except at `ledStep`, which is left to the blink task. All 24
            // LEDs are read, so `filterStatus` needs at least 24 entries.
            Fbc fbc = device.fbc;
            for(int i=0;i<ledLists.Count;i++){
                if (fbc.filterStatus[i] == (int)LedStatus.RED)
                {
                    ledLists[i].Background = BrushUtil.GetBrush((int)LedStatus.GREEN);
                }
                else if (fbc.filterStatus[i] == (int)LedStatus.GREEN)
                {
                    ledLists[i].Background = BrushUtil.GetBrush((int)LedStatus.RED);
                }
                else {
                    if(i!=fbc.ledStep)
                        ledLists[i].Background = BrushUtil.GetBrush((int)LedStatus.GRAY);
                }
            }
        }

        public void initTestData() {
            // Sets dynamic filter mode and step ITEM11, marks entries 0..11 RED except ITEM11,
            // which is set CLOSED, and leaves 12..23 unchanged.
            Fbc fbc = device.fbc;
            fbc.stFliter = (int)DisplayFilter.DYNAMIC_FILTER;
            fbc.ledStep = (int)EQ.ITEM11;
            for (int i = 0; i < 24; i++)
            {
                if (i < 12) {
                    if (i == (int)EQ.ITEM11)
                        fbc.filterStatus[i] = (int)LedStatus.CLOSED;
                    else
                        fbc.filterStatus[i] = (int)LedStatus.RED;
                }
            }
            FreshAllLed();
        }

        /// <summary>
        /// FBC的Spinner的回调
        /// </summary>
        private void onFBCSpinChangeHandle(object sender, int cvalue, EQFragType etype, int itg, EventArgs e)
        {
            SpinnerControl sp = sender as SpinnerControl;
            // `itg` 0 comes from the mode spinner; any other value comes from the release spinner.
            // The new value is written to the model before sending.
            if (itg == 0)
            {
                device.fbc.mode = cvalue;
            }
            else
            {
                device.fbc.release = cvalue;
            }
            // When connected in mode 0, or always in mode 1, only the command is sent and the
            // spinner text is not touched. Unconnected or other modes update the spinner locally.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Fbc_Set(device.fbc.gain));
                }
                else
                {
                    FreshSpinner(sp, itg, cvalue);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Fbc_Set(device.fbc.gain), 3);
            }
            else {
                FreshSpinner(sp, itg, cvalue);
            }
        }

        /// <summary>
        /// FBC里面的Slider的ON Change事件回调
        /// </summary>
        private void fbcSliderValueChanged(object sender, int newPos, EventArgs e)
        {
            SendFbcData(newPos);
        }

        /// <summary>
        /// Stores the command in `tempSendData` for the mouse-release resend, sends now if a link
        /// is up, and always updates the UI. When unconnected in mode 0, `UpdateGain` runs twice
        /// with the same value.
        /// </summary>
        public void SendFbcData(int gainPos) {
            devManager.clickType = DeviceManager.FBC_GAIN;
            devManager.tempSendData = command.CMD_Fbc_Set(gainPos);
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Fbc_Set(gainPos));
                }
                else
                {
                    UpdateGain(gainPos);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.sleepTime = 120;
                danteConn.NotifySendThread(command.CMD_Fbc_Set(gainPos));
            }
            UpdateGain(gainPos);
        }

        public void UpdateGain(int gain)
        {
            // `gain` is both the slider position and the index into `CFinal.strChFGainTable`; an
            // out-of-range value throws.
            fbcSlider.Posvalue = gain;
            tb_gain.Text = CFinal.strChFGainTable[gain];
        }

        /// <summary>
        /// 更新spinner的值
        /// </summary>
        public void FreshSpinner(SpinnerControl sp, int itg, int value) {
            sp.Value = value;
            sp.valueTxt = itg == 0 ? STR_MODE[value] : STR_FILTER[value];
        }

        /// <summary>
        /// 更新所有供给的spinner
        /// </summary>
        public void FreshAllSpinner() {
            // The stored mode and release index the label arrays directly.
            int moIndex = device.fbc.mode;
            int releaseIndex = device.fbc.release;
            sp_mode.Value = moIndex;
            sp_mode.valueTxt = STR_MODE[moIndex];
            sp_filter.Value = releaseIndex;
            sp_filter.valueTxt = STR_FILTER[releaseIndex];
        }

        /// <summary>
        /// 组合input通道发送数据
        /// </summary>
        public int[] GetSendFbcInputSelectData(int pos,int gain) {
            // Copies the 20 columns of matrix row `FBC_INPUT` and replaces column `pos` with
            // `gain` when `pos` is below 12. For example, `pos` 3 with `gain` 160 gives
            // `gains[3]`=160 and all other columns from `matrix.Gain[21]`. If channel `pos` is
            // linked, its partner column from `GetLinkPos` also gets `gain`.
            Matrix matrix = device.matrix;
            Fbc fbc = device.fbc;
            int[] gains = new int[20];            
            for (int i = 0; i < gains.Length; i++) {                
                if (pos < 12)
                {
                    if (pos == i)
                    {
                        gains[pos] = gain;
                    }
                    else
                    {
                        gains[i] = matrix.Gain[FBC_INPUT][i];
                    }
                }
                else {
                    gains[i] = matrix.Gain[FBC_INPUT][i];
                }
            }          
            if (device.m_ChanelEdit[pos].link == 1)
            {//当前通道link开启
                int index = device.GetLinkPos(pos);
                gains[index] = gain;
            }
            return gains;
        }

        /// <summary>
        /// 组合output发送命令
        /// </summary>
		public int[] GetSendFbcOutputSelectData(int pos) {
			// Copies matrix row `pos` unchanged; the caller passes the new on or off gain
			// separately as `basePos`.
			Matrix matrix = device.matrix;
			Fbc fbc = device.fbc;
			int[] gains = new int[20];
			for (int i = 0; i < gains.Length; i++)
			{
                gains[i] = matrix.Gain[pos][i];				
			}
			return gains;
		}

        /// <summary>
        /// Builds 22 statuses from `Status[chPos]`, replacing column `btnPos` with `status` unless
        /// `status` is -1. The link branch runs only for `btnPos` 0..11; `Btn_Click` passes -1 or
        /// 21, so from there it never runs.
        /// </summary>
        public int[] GetMatrixSendStatus(int chPos,int btnPos,int status) {
            ConsoleUtil.Log("chPos========" + chPos + "========btnPos=====" + btnPos + "=====status====" + status);
            int curBtnPos = btnPos; 
            int[] statues = new int[22];
            for (int i = 0; i < statues.Length; i++)
            {
                if (btnPos == i)
                {
                    if (status != -1)
                    {
                        statues[i] = status;
                    }
                    else
                    {
                        statues[i] = device.matrix.Status[chPos][i];
                    }
                }
                else
                {
                    statues[i] = device.matrix.Status[chPos][i];
                }
            }
            if (btnPos >= 0 && btnPos < 12)
            {
                if (device.m_ChanelEdit[curBtnPos].link == 1)
                {
                    int index = device.GetLinkPos(btnPos);
                    statues[index] = status;
                }
            }
            return statues;
        }

        /// <summary>
        /// FBC界面的OUTPUT设置单独的gain，只有项目的link关闭的时候才能设置相应的值 
        /// </summary>
        public int GetFbcOutOneSelectGain(int pos,int gain) {
            // Unlike the builders above, this writes into the matrix. Output buttons 12..23 map to
            // rows 0..11; for example, `pos` 15 writes `Gain[3][21]`. The link test uses `pos`
            // while the partner lookup uses the row.
            Matrix matrix = device.matrix;
            Fbc fbc = device.fbc;
            int curPos = pos - 12;
            matrix.Gain[curPos][FBC_INPUT] = gain;
            if (device.m_ChanelEdit[pos].link == 1)
            {
                int index = device.GetLinkPos(curPos);
                matrix.Gain[index][FBC_INPUT] = gain;
            }
            return matrix.Gain[curPos][FBC_INPUT];
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            int tp = 0;
            int i = 0;
            Matrix matrix = device.matrix;
            Fbc fbc = device.fbc;
            Button btn = sender as Button;
            int pos = Convert.ToInt16(btn.Tag);
            int status = fbc.selections[pos];

            status = status == 0 ? 1 : 0;
            int on = status == 0 ? 0 : 160;
            int[] sendGains;
            int basePos = 0;
            int[] sendStatues;            
            //输入按键
            if (pos < 12)
            {
                i = pos;
                sendGains = GetSendFbcInputSelectData(pos, on);
                sendStatues = GetMatrixSendStatus(FBC_INPUT, -1, -1);//获取输入的统一的状态数组
            }
            //输出按键
            else
            {
                tp = 1;
                i = pos - 12;
                basePos = on;
                sendGains = GetSendFbcOutputSelectData(i);
                sendStatues = GetMatrixSendStatus(i, FBC_INPUT, -1);//获取统一的状态数组
            }
            int sellect_tp = (tp == 0) ? FBC_INPUT : i;

            if (Conn.mode == 0 && connect.conn)
            {//发送各种输入输出矩阵的设置1200个点，包括FBC
                connect.NotifySendThread(command.CMD_MATRIX(sellect_tp, sendGains,
                    sendStatues, basePos));
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_MATRIX(sellect_tp, sendGains,
                        sendStatues, basePos), 3);
            }
            else {
                // Offline, the toggle is applied locally, and a linked partner from `GetLinkPos`
                // is mirrored to the same state.
                fbc.selections[pos] = status;
                UpdateBtnSelect(pos);

                if (device.m_ChanelEdit[pos].link == 1)
                {
                    //当前通道link开启
                    int index = device.GetLinkPos(pos);

                    //设置专用的一个点对应的值
                    fbc.selections[index] = fbc.selections[pos];

                    UpdateBtnSelect(index);
                }
            }
            
        }

        public void UpdateBtnSelect(int pos)
        {
            // Repaints one button from the model's selection value.
            int select = device.fbc.selections[pos];
            BrushUtil.FreshBtnColor(btnLists[pos], select, 6);
        }
        private void Btn_Bypass_Click(object sender, RoutedEventArgs e)
        {
            // The bypass flag is toggled in the model before the send, so the command is built
            // after the change. With a live link, the button colour waits for a reply.
            Fbc fbc = device.fbc;
            fbc.bypass = fbc.bypass == 0 ? 1 : 0;
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    connect.NotifySendThread(command.CMD_Fbc_Set(fbc.gain));
                }
                else
                {
                    FreshBypass(fbc.bypass);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Fbc_Set(fbc.gain), 3);
            }
            else {
                FreshBypass(fbc.bypass);
            }           
        }

        //根据飞控的数据更新FBC里面的3个Spinner，1个slider
        public void FreshAllFbcSet() {
            // Repaints the bypass button, both spinners and the gain from the device model.
            FreshBypass(device.fbc.bypass);
            FreshAllSpinner();
            UpdateGain(device.fbc.gain);
        }

        public void FreshBypass(int flag) {
            //FBC界面bypassUI控制
            BrushUtil.FreshBtnColor(btn_bypass, flag, 1);
        }

        public void UpdateAllBtnSelect() {
            // Reads `selections` for every one of the 24 buttons.
            for (int i = 0; i < btnLists.Count; i++) {
                BrushUtil.FreshBtnColor(btnLists[i], device.fbc.selections[i], 6);
            }
        }

        public void ChangeStaticFilter(int stFilter) {
            // Repaints the filter button, the enabled state of the gain controls and the gain from
            // the model.
            BrushUtil.FreshBtnColor(tb_sfilter, stFilter, 6);
            UpdateEnableGain(stFilter);
            UpdateGain(device.fbc.gain);
        }

        /// <summary>
        /// 加载显示这个page
        /// </summary>
        private void FBC_LOAD(object sender, RoutedEventArgs e)
        {
            // Fetches the channel manager again and repaints everything; `device` was already set
            // in `initData`.
            chManager = ChannelManager.getInstance();
            initDefault();
        }


        /// <summary>
        /// 根据static 还是dynamic flag 设置Gain Spinner是否可用
        /// </summary>
        public void UpdateEnableGain(int flag) {
            // Flag 0 enables the gain spinner and the DYN and ALL buttons at full opacity and dims
            // the marker; any other flag does the reverse.
            sp_fbc_gain.IsEnabled = flag == 0 ? true : false;
            tb_dyn_fliter.IsEnabled = flag == 0 ? true : false;
            tb_all_fliter.IsEnabled = flag == 0 ? true : false;
            tb_dyn_fliter.Opacity = flag == 0 ? 1 : 0.3;
            tb_all_fliter.Opacity = flag == 0 ? 1 : 0.3;
            sp_fbc_gain.Opacity = flag == 0 ? 1 : 0.3;
            cs_fbc_marker.Opacity = flag == 0 ? 0.3 : 1;
        }

        /// <summary>
        /// Written by the visibility handler and read by the blink loop on each pass.
        /// </summary>
        private bool IsPageShow = false;

        public void FlashLed(int pos, int stFilter) {
        }

        //开启状态的栏LED闪烁任务
        public void StartBlinkTask() {
            // The blink loop never returns, so it holds one worker thread for the life of the
            // page.
            Task.Factory.StartNew(SynBlinkLed);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //Focus point 有问题,将有效区域设为grid
            fbc_main_gd.Focus();
        }

        /// <summary>
        /// TB STATIC BUTTON CLICK
        /// </summary>
        private void TB_Static_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Tag 0 flips `stFliter` in the model and sends `(0, new value)`. Tag 1 sends `(1, 0)`
            // and any other tag sends `(0, 1)`, without changing the model. Offline, all three
            // only repaint from `stFliter`.
            int tp = 0, i = 0;
            Button btn = sender as Button;
            int pos = Convert.ToInt16(btn.Tag);
            Fbc fbc = device.fbc;
            //FILTER按钮
            if (pos == 0)
            {
                fbc.stFliter = fbc.stFliter == 0 ? 1 : 0;
                i = fbc.stFliter;
            }
            //DYN
            else if (pos == 1)
            {
                tp = 1;
                i = 0;
            }
            else {//ALL
                tp = 0;
                i = 1;
            }
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {//开启状态的设置命令
                    connect.NotifySendThread(command.CMD_Fbc_Dyn(tp, i));
                }
                else
                {
                    ChangeStaticFilter(fbc.stFliter);
                }
            }
            else if (Conn.mode == 1)
            {
                danteConn.NotifySendMulThread(command.CMD_Fbc_Dyn(tp, i), 3);
            }
            else {
                ChangeStaticFilter(fbc.stFliter);
            }
        }
        public void SynBlinkLed() {
            // Each second while visible, if the status at `ledStep` is 0, the loop alternates that
            // LED between gray and red (static filter) or green (otherwise). While hidden, it
            // blocks on `lockEvent` and then sleeps one second.
            int redCount = 0;
            int greenCount = 0;
            try{
            while (true)
            {
                // The device is re-read on each pass so that a device switch takes effect without
                // restarting the task.
                Fbc fbc = device.fbc;
                if (IsPageShow)
                {
                    // `pos` and `flag` are captured before the callback so it uses this pass's
                    // values.
                    int pos = fbc.ledStep;
                    int flag = fbc.stFliter;
                    if (fbc.filterStatus[pos] == 0)
                    {
                        CommonUtil.Echo(this, () => {
                            if (flag == (int)DisplayFilter.STATIC_FILTER)
                            {
                                ledLists[pos].Background = BrushUtil.GetBrush(redCount % 2 == 0 ? (int)LedStatus.GRAY : (int)LedStatus.RED);
                                // The counter wraps so the alternation never breaks. At 101 the
                                // LED shows red, the increment reaches 102, which exceeds 101, so
                                // the counter resets to 0 and the next pass shows gray.
                                if (++redCount > 101)
                                {
                                    redCount = 0;
                                }
                            }
                            else
                            {
                                ledLists[pos].Background = BrushUtil.GetBrush(greenCount % 2 == 0 ? (int)LedStatus.GRAY : (int)LedStatus.GREEN);
                                if (++greenCount > 101)
                                {
                                    greenCount = 0;
                                }
                            }
                        });
                    }
                }
                else {
                    lockEvent.WaitOne();                    
                }
                Thread.Sleep(1000);
            }
            }catch(Exception ex){
                // Any exception ends the loop for good after logging, and blinking stops until a
                // new task is started.
                ConsoleUtil.Log("----fbcpage-----" + ex.StackTrace);
            }
        }
    }
}
