/*
 * Asks for a password and, when it matches the device's password or the manager's super password,
 * sends the lock command with argument 0 for the current device along whichever path Conn.mode
 * selects, then hides. The window is hidden rather than closed, so each time it is shown again it
 * reloads the current device and focuses the box, and each time it is hidden it clears the
 * password. OK and Enter both go through IdentitySend.
 */
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanleVio
{
    /// <summary>
    /// LockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LockWindow : MetroWindow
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
        /// Used for sending only when Conn.mode is 1.
        /// </summary>
        private DanteConn danteConn;
        /// <summary>
        /// 设置管理
        /// </summary>
        private DeviceManager devManager;
        /// <summary>
        /// 设备类
        /// </summary>
        private Device device;
        /// <summary>
        /// 构造函数
        /// </summary>
        public LockWindow()
        {
            InitializeComponent();

            init();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <signature>public void init()</signature>
        public void init()
        {
            initData();
            testSocket();
        }

        /// <summary>
        /// 连接测试
        /// </summary>
        /// <signature>public void testSocket()</signature>
        public void testSocket()
        {
            
        }
        /// <summary>
        /// 会话数据初始化
        /// </summary>
        /// <signature>public void initData()</signature>
        public void initData()
        {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn = DanteConn.getInstance();
            this.IsVisibleChanged += Visibility_Change_Event;
        }

        /// <summary>
        /// 界面可见事件监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)</signature>
        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Reloads the current device on every show, so the password is checked against the
                // device selected at that moment.
                device = devManager.GetMainDev(devManager.curDevPos);
                CommonUtil.Echo(this,()=> { enterPwd.Focus(); });
            }
            else
            {
                // Clears the password whenever the window is hidden, so it is never left in the
                // box.
                enterPwd.Password = "";
            }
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

        //-----密码变更事件
        #region Ed_PassworkChanged_Event(密码变更事件)

        /// <summary>
        /// 密码变更事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Ed_PasswordChanged(object sender, RoutedEventArgs e)</signature>
        private void Ed_PasswordChanged(object sender, RoutedEventArgs e)
        {
           
        }
        #endregion

        //-----确认按钮跟关闭按钮
        #region Btn_Click_Event(确认及关闭操作)

        /// <summary>
        /// 确认及关闭操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Btn_Click(object sender, RoutedEventArgs e)</signature>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button Tag chooses the action: 0 (OK) checks the password and sends, and any
            // other value (Cancel) just hides.
            int type = Convert.ToInt16(btn.Tag);
            if (type == 0)
            {
                IdentitySend();
            }
            else
            {
                this.Hide();
            }
        }
        /// <summary>
        /// 之前锁定密码验证
        /// </summary>
        /// <signature>public void IdentitySend()</signature>
        public void IdentitySend()
        {
            // Either password is accepted, but the command is always built from device.password
            // and device.norpwd, even when the super password was entered.
            if (enterPwd.Password.Equals(device.password)|| enterPwd.Password.Equals(devManager.superPwd))
            {                
                byte[] pull = CommonUtil.ConverStr2ByteArray(device.password);
                byte[] nor = CommonUtil.ConverStr2ByteArray(device.norpwd);
                if (Conn.mode == 0)
                {
                    // In mode 0 nothing is sent while the connection flag is off, and the window
                    // still hides.
                    if (connect.conn)
                    {
                        connect.NotifySendThread(command.CMD_Lock(0, pull, nor));
                    }
                }
                else if (Conn.mode == 1)
                {
                    chManager.loadMsg = "UnLocking...";
                    // In mode 1 the window sets the loading text and posts a message to
                    // MainWindow, sends the command over the Dante link, and then calls
                    // CheckResend with 9, the same command and 3000.
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 100, 1);
                    danteConn.NotifySendThread(command.CMD_Lock(0, pull, nor));
                    danteConn.CheckResend(9, command.CMD_Lock(0, pull, nor), 3000);
                }
                else
                {
                    // In any other mode nothing is sent: the device's lockFlag is cleared locally
                    // and DeviceConfigPage is sent message 137.
                    device.lockFlag = 0;
                    CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 137, 0);
                }
                this.Hide();
            }
            else
            {
                MessageBox.Show("Please enter the correct password!");
            }
        }
        #endregion

        /// <summary>
        /// 密码框内事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void Et_KeyDown(object sender, KeyEventArgs e)</signature>
        private void Et_KeyDown(object sender, KeyEventArgs e)
        {
        }

        //-----界面KEY输入事件
        #region MetroWindow_KeyDown_Event(界面KEY输入事件)
        /// <summary>
        /// 界面KEY输入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <signature>private void MetroWindow_KeyDown(object sender, KeyEventArgs e)</signature>
        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Et_KeyDown leaves keys unhandled, so Enter pressed in the password box bubbles up to
            // here and submits.
            if (e.Key == Key.Return)
            {
                IdentitySend();
            }
        }
        #endregion
    }
}
