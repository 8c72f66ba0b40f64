/*
 * Changes the current sub-device's password after checking the old one. The three password boxes
 * sit in pwdLists in the same order as their XAML tags, so Enter moves focus from current to new
 * to confirm, and pressing it in the last box submits. IdentitySend runs checkPwdText. On success
 * it stores the new password in device.tempPassword, posts a message to the page for that device
 * kind, and closes. On any other result it shows the matching hint and stays open.
 */
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace LanleVio
{
    /// <summary>
    /// SubPasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SubPasswordWindow : MetroWindow
    {
        public const int DEF_PWD = 8088;

        //密码错误
        public const int PWD_ERR = 0;

        //检查弹框
        public const int EMPTY = 1;
        /// <summary>
        /// These are the result codes of checkPwdText that ShowMsgHint reads: PWD_ERR 0, EMPTY 1,
        /// WARN 2, CORRECT 3, NOT_SAME 4.
        /// </summary>
        public const int WARN = 2;
        public const int CORRECT = 3;

        public const int NOT_SAME = 4;

        public const int LOCK = 1;

        public const int UNLOCK = 0;

        public int appID;

        public int devID;

        public Device device;

        public List<PasswordBox> pwdLists;

        DeviceManager devManager;
        ChannelManager chManager;
        Connect connect;
        Command command;

        public SubPasswordWindow()
        {
            InitializeComponent();
            init();

            // Enter is handled at window level, so it fires whichever password box has focus.
            this.KeyDown += onKeyDown_Click;

        }

        private void onKeyDown_Click(object sender, KeyEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;

            if (fe is PasswordBox)
            {
                PasswordBox tb = fe as PasswordBox;
                // The tag is the box's index in pwdLists: 0 is current, 1 is new and 2 is confirm.
                int tag = Convert.ToInt16(tb.Tag);

                if (e.Key == Key.Return)
                {
                    // With three boxes, tags 0 and 1 move focus to the next box and tag 2 submits;
                    // getNextFocus reads pwdLists[pos + 1], so it is only called below the last
                    // index.
                    if (tag < pwdLists.Count - 1)
                    {
                        getNextFocus(tag);
                    }
                    else
                    {
                        IdentitySend();
                    }
                }
            }
        }

        public void init()
        {
            initData();
            initWidget();
        }

        public void initData()
        {
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            devManager = DeviceManager.getInstance();

            // This order must match the Tag values in the XAML, because focus movement indexes
            // this list by tag.
            pwdLists = new List<PasswordBox>();
            pwdLists.Add(curPwd);
            pwdLists.Add(newPwd);
            pwdLists.Add(confirmPwd);

            // curSubDevice must be set before this window is built; the log line reads its name
            // and id right away.
            device = devManager.curSubDevice;
            ConsoleUtil.Log("sub pass window device name====="+device.DeviceName+ "=====device id==="+device.DeviceId);
        }

        public void initWidget()
        {
            curPwd.Focus();
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Ed_PasswordChanged(object sender, RoutedEventArgs e)
        {

        }

        private void Et_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            int flag = Convert.ToInt16(bt.Tag);
            if (flag == 0)
            {

                IdentitySend();
            }
            else
            {
                this.Close();
            }

        }

        public void IdentitySend()
        {
            int flag = checkPwdText();
            if (flag == CORRECT)
            {
                // The new password is staged on the shared device object, because the message
                // below carries only numbers.
                device.tempPassword = newPwd.Password;
                if (device.AppId == DeviceManager.RVA_200_ID || device.AppId == DeviceManager.RVC1000_ID)
                    CommonUtil.sendMsgWithoutData("RcPage", 500, 103, 0);
                else if (device.AppId == DeviceManager.RVC100D_ID)
                {
                    CommonUtil.sendMsgWithoutData("RctPage", 500, 103, 0);
                }
                else if (device.AppId == DeviceManager.RPM200_ID)
                {
                    ConsoleUtil.Log("dialog temp password set========device id========" + device.DeviceId);
                    CommonUtil.sendMsgWithoutData("M800RMPage", 500, 103, 0);
                }
                else
                {
                    // For any other app ID nothing is sent, and ShowMsgHint is called with
                    // CORRECT.
                    ShowMsgHint(flag);
                }
                this.Close();
            }
            else
            {
                ShowMsgHint(flag);
            }
        }

        public void getNextFocus(int pos)
        {
            pwdLists[pos + 1].Focus();
        }

        public int checkPwdText()
        {
            ConsoleUtil.Log("enter pwd check========device id========" + device.DeviceId);
            // The current password must equal the device's password or devManager.superPwd before
            // anything else is checked, so a wrong current password gives PWD_ERR even when the
            // new fields are empty.
            if (curPwd.Password.Equals(device.password)||curPwd.Password.Equals(devManager.superPwd))
            {
                if (String.IsNullOrEmpty(newPwd.Password) || String.IsNullOrEmpty(confirmPwd.Password))
                {
                    return EMPTY;
                }
                else
                {
                    // Both new entries must pass the length and character rule before they are
                    // compared: "ab12" twice gives CORRECT, "abcde" twice gives WARN, and "ab12"
                    // with "ab13" gives NOT_SAME.
                    if (isInCharterOrNum(newPwd.Password) && isInCharterOrNum(confirmPwd.Password))
                    {
                        if (newPwd.Password.Equals(confirmPwd.Password))
                        {
                            return CORRECT;
                        }
                        else
                        {
                            return NOT_SAME;
                        }
                    }
                    else
                    {
                        return WARN;
                    }
                }
            }
            else
            {
                return PWD_ERR;
            }
        }

        public bool isInCharterOrNum(string pwd)
        {
            // An anchored pattern of one to four ASCII letters or digits; spaces and symbols fail.
            return Regex.IsMatch(pwd, @"^[a-zA-Z\d]{1,4}$");
        }

        public void ShowMsgHint(int flag)
        {
            string str = "";
            if (flag == PWD_ERR)
                str = "Password error, please check.";
            else if (flag == EMPTY)
                str = "Password setting is not empty";
            else if (flag == WARN)
                str = "Password can only contains (1-9,a-z,A-Z) without space";
            else if (flag == NOT_SAME)
                str = "New password and confirm password is not the same";
            else if (flag == CORRECT)
                str = "New password setting success !";
            MessageBox.Show(str);
        }


    }
}
