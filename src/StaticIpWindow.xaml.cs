/*
 * Lets the user pick automatic or fixed addressing for the current device, fill in its address,
 * mask and gateway, and send the setting over UDP. Every time the window becomes visible,
 * Visibility_Change_Event reloads the current device and any mapped UDP entry, sets the radio
 * buttons and prefills the twelve boxes. Submit checks the fields with CheckData, copies them into
 * the device with CopyParam and sends from a background task. The UDP receive handler sets the
 * shared isSuccess flag, which both stops further sends and decides whether the task reports
 * failure after its 4 second wait.
 */
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.util;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace LanleVio
{
    /// <summary>
    /// StaticIpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StaticIpWindow : MetroWindow
    {
        /// <summary>
        /// 通道管理
        /// </summary>
        private ChannelManager chManager;
        /// <summary>
        /// 连接类
        /// </summary>
        private Connect connect;
        /// <summary>
        /// 命令类
        /// </summary>
        private Command command;
        /// <summary>
        /// 设置管理
        /// </summary>
        private DeviceManager devManager;
        /// <summary>
        /// 设备类
        /// </summary>
        private Device device;

        /// <summary>
        /// 映射设备类
        /// </summary>
        private Device mapDevice;
        /// <summary>
        /// 网口通讯类
        /// </summary>
        private UdpConn udp;
        /// <summary>
        /// 是否成功
        /// </summary>
        private bool isSuccess;
        /// <summary>
        /// 构造函数
        /// </summary>
        public StaticIpWindow()
        {
            InitializeComponent();
            init();
        }
        /// <summary>
        /// 设定界面基本信息
        /// </summary>
        public void init()
        {
            ConsoleUtil.Log("Init Static IP Window........");
            initData();
            initWidget();
            initEvent();
        }

        /// <summary>
        /// Holds the three rows of boxes (sp_1..sp_3) that ChangeEnableSetting enables or dims
        /// together; filled by initWidget.
        /// </summary>
        public List<StackPanel> spList = new List<StackPanel>();
        /// <summary>
        /// 初始化控件事件
        /// </summary>
        public void initEvent()
        {
        }
        /// <summary>
        /// 初始化设备值
        /// </summary>
        public void initData()
        {
            // The managers and links are shared instances, so the device list, current position
            // and connection state seen here are the same ones the rest of the program uses.
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            udp = UdpConn.getInstance();
            // Binds the UDP link to the manager's local IP before starting it, so that IP must
            // already be set when this window is built.
            udp.init(devManager.localIp);
            udp.StartConnect();
            // Subscribed once per window instance; the handler stays attached for the life of the
            // shared UDP link.
            udp.onReceiveEvent += OnReceiveStaticEvent;
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        /// <summary>
        /// Treats any reply whose byte at index 10 equals 188 as the acknowledgement of a setting,
        /// whichever device sent it.
        /// </summary>
        private void OnReceiveStaticEvent(string ip, byte[] datas, EventArgs e)
        {
            if (datas[10] == 188)
            {
                // isSuccess lets only the first acknowledgement after a submit show the message,
                // and it also stops the send loop and the failure message in the submit task.
                if (!isSuccess)
                {
                    ConsoleUtil.Log("ip==============="+ip);
                    CommonUtil.printAryByte("rec static data=========",datas);
                    isSuccess = true;
                    // The window closes only after the user dismisses the message box, and the
                    // close is handed to CommonUtil.Echo in the same way the submit task
                    // re-enables the form.
                    if (MessageBox.Show(EN_SETTING_SUC_HINT,"Caption",MessageBoxButton.OK) == MessageBoxResult.OK)
                    {
                        CommonUtil.Echo(this,()=> {
                           Close();
                        });
                    }
                    
                }
            }
        }

        /// <summary>
        /// Text shown once the device acknowledges the setting, asking the user to rescan because
        /// the device may now have a different address.
        /// </summary>
        public string EN_SETTING_SUC_HINT = "Setup complete. Please reopen the Setting Software and press 'Scan' to find your device.";
        /// <summary>
        /// 默认空值
        /// </summary>
        public string DEF_EMP = "--------";
        /// <summary>
        /// 输入项提示
        /// </summary>
        public string EN_IP_NOT_EMP = "The IP address, subnet mask or gateway are missing.";
        /// <summary>
        /// IP或网关不能超过255
        /// </summary>
        public string EN_NOT_254 = "The IP address/gateway setting cannot exceed 254!";
        /// <summary>
        /// 不能使用127特殊地址
        /// </summary>
        public string EN_NOT_IN_127 = "The IP address/subnet mask/gateway setting cannot use special 127 address !";
        /// <summary>
        /// 不在1.0.0.0-223.255.254.254范围
        /// </summary>
        public string EN_NOT_IN_RANGE = "The IP address/gateway setting can using in range 1.0.0.0-223.255.254.254！";
        /// <summary>
        /// 子网掩码不能超过255
        /// </summary>
        public string EN_NOT_MASK_255 = "The subnet mask setting cannot exceed 255!";
        /// <summary>
        /// 开始选择选项
        /// </summary>
        public string EN_SELECT_ONE = "Please select the device from the list first !";
        /// <summary>
        /// 成功提示
        /// </summary>
        public string EN_SUB_SUCCESS = "Setting Success !";
        /// <summary>
        /// 失败提示
        /// </summary>
        public string EN_SUB_FAIL = "Setting Fail , please check and try again !";
        /// <summary>
        /// 动态标识
        /// </summary>
        public int DYN = 0;
        /// <summary>
        /// 静态标识
        /// </summary>
        public int STATIC = 1;
        /// <summary>
        /// 为网关掩码为空
        /// </summary>
        public int EMPTY = 0;
        /// <summary>
        /// 254范围异常
        /// </summary>
        public int OUT_254_RANGE = 1;
        /// <summary>
        /// 255范围异常
        /// </summary>
        public int OUT_255_RANGE = 2;
        /// <summary>
        /// 成功
        /// </summary>
        public int SUCCESS = 3;
        /// <summary>
        /// 不在127网段
        /// </summary>
        public int NOT_IN_127 = 4;
        /// <summary>
        /// 不在1-223.255.254.254范围
        /// </summary>
        public int NOT_IN_RANGE = 5;
        /// <summary>
        /// 波特率下标
        /// </summary>
        private int baudPos = 0;

        /// <summary>
        /// 订阅及发送次数
        /// </summary>
        private int sendCount = 1;

        /// <summary>
        /// 输入框列表
        /// </summary>
        public List<TextBox> tbList = new List<TextBox>();

        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <signature>public void initWidget()</signature>
        public void initWidget()
        {
            string strId = "";
            // Wires tb_1..tb_12 in order, so tbList index 0–3 is the IP, 4–7 the mask and 8–11 the
            // gateway; the other methods rely on this layout.
            for (int i = 0; i < 12; i++)
            {
                strId = string.Format("tb_{0}", i + 1);
                TextBox tb = (TextBox)this.FindName(strId);
                
                tb.KeyDown += BoxKeyDown;
                tb.PreviewTextInput += PreiewTextInput_Event;
                // Only the first three IP boxes get the mirroring handler that copies them into
                // the gateway boxes.
                if (i < 3)
                {
                    tb.TextChanged += TextChange_Event;
                }
                // The Tag holds the box's index in tbList, which BoxKeyDown and TextChange_Event
                // use to find the neighbouring or mirrored box.
                tb.Tag = i;
                tbList.Add(tb);
                if (i < 3)
                {
                    // While i is 0, 1 and 2, this also collects the three row panels sp_1..sp_3.
                    strId = string.Format("sp_{0}", i + 1);
                    StackPanel sp = (StackPanel)this.FindName(strId);
                    spList.Add(sp);
                }
                
            }
        }

        /// <summary>
        /// Reads pasted Unicode text and only logs it; non-text pastes return early.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true);
            if (!isText) return;

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            ConsoleUtil.Log("copy text============="+text);
        }

        private void TextChange_Event(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int pos = Convert.ToInt32(tb.Tag);
            if (pos < 3)
            {
                // Copies the first three IP octets into the first three gateway boxes, e.g. typing
                // 192 in tb_1 sets tb_9 to 192; the fourth gateway octet is left to the user.
                tbList[pos + 8].Text = tb.Text;
            }
        }

        /// <summary>
        /// 自动填充数据
        /// </summary>
        /// <signature>public void autoFill()</signature> 
        public void autoFill()
        {           
           // Splits the device IP on dots and indexes ips[0..3] directly, so it expects a dotted
           // four-part address.
           string[] ips = device.Ip.Split('.');
            for (int i = 0; i < tbList.Count; i++)
            {
                if (i < 4)
                {
                    if (ips.Length > 0)
                    {
                        tbList[i].Text = ips[i];
                    }
                }
                else if (i >= 4 && i < 8)
                {
                    if (mapDevice != null)
                    {
                        tbList[i].Text = string.Format("{0}", mapDevice.SubMasks[i - 4]);
                    }
                    else
                    {
                        if (i == 7)
                        {
                            tbList[i].Text = "0";
                        }
                        else
                        {
                            tbList[i].Text = "255";
                        }
                    }
                }
                else
                {
                    // Setting the first three IP boxes above has already mirrored them into the
                    // gateway boxes, and this branch then overwrites all four gateway boxes.
                    if (mapDevice != null)
                    {
                        tbList[i].Text = string.Format("{0}", mapDevice.Gates[i - 8]);
                    }
                    else
                    {
                        tbList[i].Text = "";
                    }
                }
            }
        }


        /// <summary>
        /// 检查填写是否超限
        /// </summary>
        /// <signature>public int CheckData()</signature>
        public int CheckData()
        {
            // The loop runs over all tbList.Count() boxes, i.e. indices 0–11, so it checks the IP,
            // mask and gateway boxes and returns the first failure in box order.
            for (int i = 0; i < tbList.Count(); i++)
            {
                int type = 0;
                // Type 0 is the IP, 1 the mask and 2 the gateway.
                if (i < 4) type = 0; else if (i >= 4 && i < 8) type = 1; else type = 2;
                string text = tbList[i].Text;
                int value = 0;
                // An empty IP or mask box returns EMPTY straight away, before any number is read;
                // an empty gateway box is skipped, as CopyParam turns it into 0.
                if (string.IsNullOrEmpty(text))
                {
                    if (type == 2) continue;
                    return EMPTY;
                }
                // PreiewTextInput_Event allows digits only and MaxLength is 3, so the text is a
                // whole number from 0 to 999.
                value = Convert.ToInt32(text);
                if (type == 0 || type == 2)
                {
                    // The first IP octet, and a non-zero first gateway octet, must be 1–223 and
                    // not 127: e.g. 0 or 224 gives NOT_IN_RANGE, and 127 gives NOT_IN_127.
                    if (i == 0 || (i == 8 && value != 0))
                    {
                        if (value <= 0 || value > 223) return NOT_IN_RANGE;
                        if (value == 127) return NOT_IN_127;
                    }
                    if (!(value < 255))return OUT_254_RANGE;
                }
                else if (type == 1)
                {
                    // Mask octets fail only above 255, e.g. 256 gives OUT_255_RANGE; a mask of 0
                    // passes.
                    if (value > 255)
                    {
                        if (i == 4)
                        {
                            if (value == 127) return NOT_IN_127;
                        }
                        return OUT_255_RANGE;
                    }
                }
            }
            // SUCCESS is returned only when no checked box failed.
            return SUCCESS;
        }
        //---------输入框回车跳转功能
        #region Box_KeyDown_Event(输入框回车跳转功能)

        /// <summary>
        /// 输入框回车跳转到下一个输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void BoxKeyDown(object sender, KeyEventArgs e)</signature>
        private void BoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int pos = Convert.ToInt16(tb.Tag.ToString());
            // Enter moves focus to the next box in tbList order; in the last box (index 11) it
            // does nothing.
            if (e.Key == Key.Return)
            {
                if (pos < 11)
                {
                    tbList[pos + 1].Focus();
                }
            }
        }

        /// <summary>
        /// 输入法限制仅0-9
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void PreiewTextInput_Event(object sender, TextCompositionEventArgs e)</signature>
        private void PreiewTextInput_Event(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a character other than 0–9, so letters, dots
            // and minus signs never reach the boxes.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        #endregion

        /// <summary>
        /// 界面显示则刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)</signature>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
                // The window is refreshed when it becomes visible, which relies on it being shown
                // again rather than rebuilt.
                if ((bool)e.NewValue)
                {
                    // Loads the device at the manager's current position; a device must already be
                    // selected, because the code reads its Ip right away.
                    this.device = devManager.GetMainDev(devManager.curDevPos);
                    // Looks up the UDP address entry that matches the device IP; a null result
                    // means none was found, and the window falls back to dynamic mode and default
                    // values.
                    mapDevice = devManager.GetMapUdpNetInfo(this.device.Ip);
                ConsoleUtil.Log("deivce.....ip========="+this.device.Ip);
                    if (mapDevice != null)
                    {
                    ConsoleUtil.Log("mapDevice != null========="+this.device.Ip);
                        // FreshCheck sets the radio buttons and row state but not device.IpType,
                        // which only RadioButton_Event changes; Submit reads device.IpType.
                        FreshCheck(mapDevice.IpType);
                    }
                    else
                    {
                    ConsoleUtil.Log("mapDevice == null=========" + this.device.Ip);
                    FreshCheck(0);
                    }
                // autoFill runs after FreshCheck, so the boxes are filled even when their rows are
                // disabled in dynamic mode.
                autoFill();
                this.FreshCurIp(this.device.Ip);
            }
        }

        /// <summary>
        /// 当前IP设置
        /// </summary>
        /// <param name="ip"></param>
        /// <signature>public void FreshCurIp(string ip)</signature>
        public void FreshCurIp(string ip)
        {
          tbCurIp.Text = ip;
        }

        //--------------窗体事件--------
        #region MetroWindow_Event(窗体事件)

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void MetroWindow_Closed(object sender, EventArgs e)</signature>
        private void MetroWindow_Closed(object sender, EventArgs e)
        {
        }
        #endregion

        //-------图片鼠标按下事件-----------
        #region Img_Mouse_Event(图片鼠标按下事件)

        /// <summary>
        /// 图片鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void ImgMouseDown_Event(object sender, MouseButtonEventArgs e)</signature>
        private void ImgMouseDown_Event(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion

        //-----界面键盘按下事件
        #region MetroWindow_KeyDown_Event(界面键盘按下事件)
        /// <summary>
        /// 界面键盘按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void MetroWindow_KeyDown(object sender, KeyEventArgs e)</signature>
        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
           
        }
        #endregion

        /// <summary>
        /// 选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Combobox_SelectEvent(object sender, SelectionChangedEventArgs e)</signature>
        private void Combobox_SelectEvent(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// 提交设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Btn_Submit_Event(object sender, RoutedEventArgs e)</signature>
        private void Btn_Submit_Event(object sender, RoutedEventArgs e)
        {
           
            // Sending is allowed only when Conn.mode is 0 and the connection flag is set; each
            // other case just shows its message.
            if (Conn.mode == 0)
            {
                if (connect.conn)
                {
                    // Cleared before sending so that only an acknowledgement arriving after this
                    // submit counts.
                    isSuccess = false;
                    ConsoleUtil.Log("send pre ipType==========="+device.IpType);
                        // IpType 1 means a fixed address, which must pass CheckData; any other
                        // value goes to the else branch and is sent without checking or copying
                        // the boxes.
                        if (device.IpType == 1)
                        {
                            int code = CheckData();
                            if (code == EMPTY)
                            {
                                MessageBox.Show(EN_IP_NOT_EMP);
                            }
                            else if (code == NOT_IN_127)
                            {
                                MessageBox.Show(EN_NOT_IN_127);
                            }
                            else if (code == NOT_IN_RANGE)
                            {
                                MessageBox.Show(EN_NOT_IN_RANGE);
                            }
                            else if (code == OUT_254_RANGE)
                            {
                                MessageBox.Show(EN_NOT_254);
                            }
                            else if (code == OUT_255_RANGE)
                            {
                                MessageBox.Show(EN_NOT_MASK_255);
                            }
                            else
                            {
                            // Greys out and disables the form and shows the "Setting..." label
                            // until the task re-enables it.
                            SetEnable(false);
                                // The values the device sends for the fixed address come from
                                // here, so the boxes are copied only after CheckData has passed.
                                CopyParam(ref device);
                                Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        // sendCount is 1, so the command is sent once unless an
                                        // acknowledgement has already set isSuccess.
                                        for (int i = 0; i < sendCount; i++)
                                        {
                                        if (!isSuccess)
                                        {
                                        // sendStaticIp is called twice, once for the log and once
                                        // for the bytes actually handed to the UDP send thread.
                                        CommonUtil.printAryByte("發送的Static命令===",command.sendStaticIp(device));
                                        udp.NotifySendThread(command.sendStaticIp(device));
                                        }
                                        else
                                        {
                                            break;
                                        }
                                        }
                                       
                                        // Waits 4 seconds for the acknowledgement; if isSuccess is
                                        // still false after that, the failure message is shown.
                                        Thread.Sleep(4000);
                                        if (!isSuccess)
                                        {
                                            MessageBox.Show("Failed to apply settings, please try again.");
                                        }
                                        // The form is re-enabled through CommonUtil.Echo whether
                                        // or not the setting was acknowledged.
                                        CommonUtil.Echo(this, () =>
                                        {
                                            SetEnable(true);
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any exception in the task is only logged; in that case
                                        // the re-enable step after it in the try block does not
                                        // run.
                                        ConsoleUtil.Log(ex.StackTrace.ToString());
                                    }
                                });
                            }
                        }
                        else
                        {
                        // Dynamic mode uses the same send, wait and re-enable steps, and sends the
                        // device's values without copying the boxes.
                        SetEnable(false);
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    for (int i = 0; i < sendCount; i++)
                                    {
                                    if (!isSuccess)
                                    {
                                    CommonUtil.printAryByte("發送的Static命令===", command.sendStaticIp(device));
                                    udp.NotifySendThread(command.sendStaticIp(device));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                    }
                                   
                                Thread.Sleep(4000);
                                if (!isSuccess)
                                    {
                                        MessageBox.Show("Failed to apply settings, please try again.");
                                    }
                                    CommonUtil.Echo(this, () =>
                                    {
                                        SetEnable(true);
                                    });
                                }
                                catch (Exception ex)
                                {
                                    ConsoleUtil.Log(ex.StackTrace.ToString());
                                }
                            });
                        }
                }
                else
                {
                    // Shown when Conn.mode is 0 but the connection flag is off.
                    MessageBox.Show("Matrix system offline now , please scan again and connect first !");
                }
            }
            else
            {
                // Shown for any Conn.mode other than 0.
                MessageBox.Show("Please change to single mode and connect the device first !");
            }
        }
        /// <summary>
        /// 设置界面是否可用
        /// </summary>
        /// <param name="flag"></param>
        /// <signature>public void SetEnable(bool flag)</signature>
        public void SetEnable(bool flag)
        {
            // The parameter grid and buttons are dimmed to 0.2 opacity and disabled together, and
            // the "Setting..." label shows only while they are disabled.
            gdParam.Opacity = flag ? 1 : 0.2;
            sp_bot.Opacity = flag ? 1 : 0.2;
            gdParam.IsEnabled = flag;
            sp_bot.IsEnabled = flag;
            tbSet.Visibility = flag ? Visibility.Hidden : Visibility.Visible;
        }
        /// <summary>
        /// 复制界面数据到设备
        /// </summary>
        /// <param name="device"></param>
        /// <signature>public void CopyParam(ref Device device)</signature>
        public void CopyParam(ref Device device)
        {
            // Converts each box to a byte into SendIpAddrs, SubMasks and Gates; IP and mask boxes
            // must be non-empty numbers (CheckData has made sure of this), while an empty gateway
            // box becomes 0.
            for (int i = 0; i < tbList.Count; i++)
            {
                if (i < 4)
                {
                    device.SendIpAddrs[i] = Convert.ToByte(tbList[i].Text);

                    ConsoleUtil.Log("copy ip i==="+i+"====ip===="+device.SendIpAddrs[i]+"====text ==="+tbList[i].Text);
                }
                else if (i >= 4 && i < 8)
                {
                    device.SubMasks[i - 4] = Convert.ToByte(tbList[i].Text);
                    ConsoleUtil.Log("copy mask i===" + i + "====mask====" + device.SubMasks[i - 4] + "====text ===" + tbList[i].Text);
                }
                else if (i >= 8 && i < 12)
                {
                    if (string.IsNullOrEmpty(tbList[i].Text))
                    {
                        device.Gates[i - 8] = Convert.ToByte(0);
                    }
                    else
                    {
                        device.Gates[i - 8] = Convert.ToByte(tbList[i].Text);
                    }
                    ConsoleUtil.Log("copy gate i===" + i + "====gate====" + device.Gates[i - 8] + "====text ===" + tbList[i].Text);
                }
            }
        }

        /// <summary>
        /// 检验选项
        /// </summary>
        /// <param name="pos"></param>
        /// <signature>public void FreshCheck(int pos)</signature>
        public void FreshCheck(int pos)
        {
            // 0 checks Dynamic and 1 checks Static; any other value unchecks both.
            rbDynamic.IsChecked = pos == 0 ? true : false;
            rbStatic.IsChecked = pos == 1 ? true : false;
            // The rows follow the same value, so they are disabled only for DYN.
            ChangeEnableSetting(pos);
        }
        //------清空设置-----
        #region Btn_Click_CleatAll_Event(清空设置)

        /// <summary>
        /// 清空设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Btn_Clear_All_Event(object sender, RoutedEventArgs e)</signature>
        private void Btn_Clear_All_Event(object sender, RoutedEventArgs e)
        {
            // Clearing the first three IP boxes also clears the first three gateway boxes through
            // the mirroring handler.
            ClearAll();
        }
        #endregion

        /// <summary>
        /// 动静态切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void RadioButton_Event(object sender, RoutedEventArgs e)</signature>
        private void RadioButton_Event(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            int pos = Convert.ToInt16(rb.Tag.ToString());
            // The radio Tag (0 dynamic, 1 static) is written into the device, and Submit uses it
            // to choose whether to check and copy the boxes.
            device.IpType = pos;
            ChangeEnableSetting(pos);
        }
        /// <summary>
        /// 根据类型置灰
        /// </summary>
        /// <param name="type"></param>
        /// <signature>public void ChangeEnableSetting(int type)</signature>
        public void ChangeEnableSetting(int type)
        {
            // DYN disables all three rows and dims them to 0.1; any other type enables them at
            // full opacity.
            for (int i = 0; i < spList.Count(); i++)
            {
                spList[i].IsEnabled = type == DYN ? false : true;
                spList[i].Opacity = type == DYN ? 0.1 : 1;
            }
        }
        /// <summary>
        /// 全部置空
        /// </summary>
        /// <signature>public void ClearAll()</signature>
        public void ClearAll()
        {
            // Empties all twelve boxes; CheckData will then report EMPTY until the fields are
            // filled again.
            for (int i = 0; i < tbList.Count(); i++)
            {
                tbList[i].Text = "";
            }
        }
    }
}
