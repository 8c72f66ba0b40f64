/*
 * Unlocks a sub-device for editing by checking an entered password and then opening the page that
 * fits the sub-device's kind. It works with two devices from DeviceManager. The current sub-device
 * receives the accepted password, and the current main device's password is what the entry is
 * checked against. The confirm button and Enter both run IdentitySend, and a wrong password shows
 * a message and keeps the window open.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// SubLockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SubLockWindow : MetroWindow
    {

        ChannelManager chManager;

        Connect connect = null;
        Command command = null;

        Device device = null;
        Device mainDev = null;
        DeviceManager devManager;

        public SubLockWindow()
        {
            InitializeComponent();
            init();
        }

        public void init()
        {
            initData();
        }

        public void initData()
        {
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            devManager = DeviceManager.getInstance();
            // Both devices are captured once, at construction.
            device = devManager.curSubDevice;
            mainDev = devManager.GetMainDev(devManager.curDevPos);
            ConsoleUtil.Log("mainDev password loaded============");

        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {

        }
        private void Ed_PasswordChanged(object sender, RoutedEventArgs e)
        {

        }
       

        private void Btn_Click(object sender, RoutedEventArgs e)
        {

            Button btn = sender as Button;
            // Tag 0 confirms, and any other tag cancels.
            int tag = Convert.ToInt16(btn.Tag);

            if (tag == 0)//确定
            {
                IdentitySend();
            }
            else//取消
            {
                Close();
            }


        }

       

        public void IdentitySend()
        {

            //验证子机密码合法性
            if (enterPwd.Password.Equals(mainDev.password)||enterPwd.Password.Equals(devManager.superSubPwd))
            {
                // The entry must equal the main device's password or devManager.superSubPwd. The
                // accepted text is stored on the sub-device as tempPassword before any page is
                // told to open.
                device.tempPassword = enterPwd.Password;
                //M500显示
                if (device.AppId == DeviceManager.RVA_200_ID || device.AppId == DeviceManager.RVC1000_ID)
                    CommonUtil.sendMsgWithoutData("RcPage", 500, (int)AppConst.APP_SUB_GOTOPAGES, 0);
                else if (device.AppId == DeviceManager.RVC100D_ID)
                {
                    CommonUtil.sendMsgWithoutData("RctPage", 500, (int)AppConst.APP_SUB_GOTOPAGES, 0);
                }
                //M800显示
                else if (device.AppId == DeviceManager.RPM200_ID)
                {
                    CommonUtil.sendMsgWithoutData("M800RMPage", 500, (int)AppConst.APP_SUB_GOTOPAGES, 0);
                }
                
                // Reached for every accepted password. An AppId other than RVA_200, RVC1000,
                // RVC100D or RPM200 posts no page message, but tempPassword is still set and the
                // window still closes.
                Close();


            }

            else//warn empty or warn
            {
                MessageBox.Show("Please enter the correct password!");

            }


        }

        //回车键
        private void Et_KeyDown(object sender, KeyEventArgs e)
        {


        }

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter anywhere in the window submits, the same as the confirm button.
            if (e.Key == Key.Return)
            {
                IdentitySend();

            }
        }
    }
}
