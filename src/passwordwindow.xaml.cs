/*
 * Changes the admin or user password of the current main device. Radio buttons choose which
 * password is changed, and three password boxes hold the current, new and confirm values; Enter
 * moves focus through the boxes and submits from the last one. IdentitySend runs checkPwdText and
 * acts only on CORRECT. It then queues an unlock command over TCP, sends one over Dante with
 * resend checking and a loading overlay, or, when offline or when TCP is not connected, stores the
 * new password on the device. Every successful path closes the window, and any failure shows a
 * hint and keeps it open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using LanleVio.bean;
using System.Windows.Threading;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// PasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordWindow : MetroWindow
    {
        public const int DEF_PWD = 8088;
        /// <summary>
        /// Result codes of checkPwdText, mapped to message texts by ShowMsgHint.
        /// </summary>
        public const int PWD_ERR = 0; //password error
        public const int EMPTY = 1; //empty
        public const int WARN = 2; //invalid
        public const int CORRECT = 3; //success
        public const int NOT_SAME = 4; //password not same
        public const int ERROR_LENGTH = 5; //password length error
        public const int LOCK = 1;

        /// <summary>
        /// UNLOCK is the first argument of every CMD_Lock sent from this window.
        /// </summary>
        public const int UNLOCK = 0;
        //password admin or user
        public const int ADMIN = 0;
        public const int NORMAL = 1;
        public int userType = ADMIN; //设置密码类型

        
        //password lists
        public List<PasswordBox> pwdLists;

        ChannelManager chManager;

        Connect connect = null;
        Command command = null;
        DanteConn danteConn = null;
        DeviceManager devManager = null;//获取当前Device
        Device device = null;//当前设备


        public PasswordWindow()
        {
            
            InitializeComponent();
            // init runs before the key handler is attached, so pwdLists already exists when any
            // key is handled.
            init();
            //注册键盘监听事件
            this.KeyDown += new KeyEventHandler(onKeyDown_Click);
        }

        private void onKeyDown_Click(object sender, KeyEventArgs e)
        {
           
            // The focused element is cast directly, so focus must be on a FrameworkElement; only
            // password boxes are handled beyond this point.
            FrameworkElement element = (FrameworkElement)Keyboard.FocusedElement;
            if (element is PasswordBox)
            {
                PasswordBox pwdBox = element as PasswordBox;
                // Each box's Tag is used as its index in pwdLists: 0 for current, 1 for new and 2
                // for confirm.
                int tag = Convert.ToInt16(pwdBox.Tag);


                if (e.Key== Key.Return)
                {
                    // Enter in box 0 or 1 moves focus on; for example, tag 0 focuses newPwd. Enter
                    // in the last box submits.
                    if (tag < pwdLists.Count - 1)
                    {
                        getNextFocus(tag);

                    }
                    else
                    {

                        IdentitySend();//get the all of items ,check text is valid,send command.
                    }



                }


            }
        }

        public void init()
        {
            initData();
            initWidget();

        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void initData()
        {
            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn=DanteConn.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
            // The order of this list is what the Tag values and getNextFocus depend on.
            pwdLists = new List<PasswordBox>();
            pwdLists.Add(curPwd);
            pwdLists.Add(newPwd);
            pwdLists.Add(confirmPwd);

        }

        public void initWidget()
        {

            curPwd.Focus();

        }




        /// <summary>
        /// close password window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Closed(object sender, EventArgs e)
        {

            Close();

        }

        private void Ed_PasswordChanged(object sender, RoutedEventArgs e)
        {

        }
        private void Et_KeyDown(object sender, KeyEventArgs e)
        {


        }



        /// <summary>
        /// click cancel or ok
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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




        /// <summary>
        /// item event : change user type 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemRadio_Click(object sender, RoutedEventArgs e)
        {

            RadioButton radioBtn = sender as RadioButton;
            // Radio tags follow the ADMIN and NORMAL values. The tag is stored as userType and
            // also written to the device's UserType.
            int tag = Convert.ToInt16(radioBtn.Tag);
            userType = tag;//管理员密码

            device.UserType = tag;//update value
            // The label shows a different fixed text for each password type.
            Password_TB.Text = (tag == ADMIN) ? "0000." : "1111.";//some mark
        }



        /// <summary>
        /// check password text and send command
        /// </summary>
        public void IdentitySend()
        {

            //check text is right
            int pwdFlag = checkPwdText();

            if (pwdFlag == CORRECT)//check right,send command
            {

                //delivery pwd and send command
                byte[] desPwd = new byte[4];
                // For the rest of this method, this local curPwd array hides the PasswordBox field
                // of the same name. Both arrays are replaced in the branch below, so their
                // starting four bytes are never sent.
                byte[] curPwd = new byte[4];
                byte[] npwd = CommonUtil.ConverStr2ByteArray(newPwd.Password);//input new password of byte[] array
                // For ADMIN, the new password goes first and the stored user password second. For
                // the user type, the stored admin password goes first and the new password second.
                // The pair always reaches CMD_Lock in this order.
                if (userType == ADMIN)
                {
                    desPwd = npwd; //new password as password
                    curPwd = CommonUtil.ConverStr2ByteArray(device.norpwd);//current password
                }
                else
                {
                    desPwd = CommonUtil.ConverStr2ByteArray(device.password);//current password
                    curPwd = npwd;//new password as password
                }


                if (Conn.mode == 0)//TCP
                {

                    //if connect is ok
                    if (connect.conn)
                    {


                        // The shared isPwdChange flag is raised before the command is queued. The
                        // local password fields are not changed on this path.
                        devManager.isPwdChange = true;
                        connect.NotifySendThread(command.CMD_Lock(UNLOCK, desPwd, curPwd));


                    }
                    else//没有连接OK情况下，也允许修改3个类型；管理员和常规用户的
                    {

                        //根据当类型设置密码
                        if (userType == ADMIN)
                        {
                            // If TCP is selected but not connected, the new password is kept on
                            // the device and the success hint is shown before the window closes.
                            device.password = newPwd.Password;
                        }
                        else
                        {
                            device.norpwd = newPwd.Password;
                        }
                        //whan successful passord warm change
                        ShowMsgHint(pwdFlag);
                    }
                }
                else if (Conn.mode == 1)//DANTE
                {

                    // On the Dante path, the loading text is set before MainWindow is asked to
                    // show its overlay. The same command bytes are then sent and handed to
                    // CheckResend, and no password is stored locally.
                    chManager.loadMsg = "Setting New Password...";//设置密码
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, (int)AppConst.MAIN_LOAD_PAGE_START_HIDE, 1);//显示遮罩层
                    danteConn.NotifySendMulThread(command.CMD_Lock(UNLOCK, desPwd, curPwd));
                    danteConn.CheckResend(12, command.CMD_Lock(UNLOCK, desPwd, curPwd), 3000);


                }
                else//OFF LINE
                {
                    //根据当类型设置密码
                    if (userType == ADMIN)
                    {
                        // Offline, the new password is stored on the device and no hint is shown.
                        device.password = newPwd.Password;
                    }
                    else
                    {
                        device.norpwd = newPwd.Password;
                    }
                    
                }



                // Reached for every CORRECT result in every mode.
                Close();//成功，常规状态下返回ok


            }

            else//warn empty or warn
            {

                ShowMsgHint(pwdFlag);

            }


        }




        /// <summary>
        /// jump focus
        /// </summary>
        /// <param name="pos"></param>
        public void getNextFocus(int pos)
        {

            // pos must be 0 or 1, because the key handler calls this only when the tag is below
            // pwdLists.Count - 1.
            pwdLists[pos + 1].Focus();

        }



        /// <summary>
        /// about password whether or not correct
        /// </summary>
        /// <returns></returns>
        public int checkPwdText()
        {
            //current pwd
            string curPwd = userType == ADMIN ? device.password : device.norpwd;


            //cur pwd correct
            if (this.curPwd.Password.Equals(curPwd) || this.curPwd.Password.Equals(devManager.superPwd))
            {

                //btn pwd is empty
                if (string.IsNullOrEmpty(newPwd.Password) || string.IsNullOrEmpty(confirmPwd.Password))
                {

                    // Reached only after the current box matches the stored password for userType
                    // or devManager.superPwd; otherwise PWD_ERR is returned, whatever the other
                    // boxes hold. Here, an empty new or confirm box gives EMPTY.
                    return EMPTY;

                }
                //length must be >=4
                if (newPwd.Password.Length < 4 || confirmPwd.Password.Length < 4)
                {

                    return ERROR_LENGTH;

                }

                //pwd must be charter and number
                if (isInCharterOrNum(newPwd.Password) && isInCharterOrNum(confirmPwd.Password))
                {
                    // Both boxes must pass isInCharterOrNum before they are compared. For example,
                    // new "ab12" with confirm "ab13" gives NOT_SAME, and new "abcde" gives WARN.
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

            //pwd error
            return PWD_ERR;

        }


        /// <summary>
        /// pwd must be charter or number
        /// <summary>
        public bool isInCharterOrNum(String pwd)
        {

            // Matches one to four letters or digits. The confirm box must also have at least four
            // characters and equal the new box, so a password that reaches CORRECT is exactly four
            // characters, such as "a1B2".
            return Regex.IsMatch(pwd, @"^[a-zA-Z\d]{1,4}$");
        }






        public void ShowMsgHint(int flag)
        {

            string s = "";
            // A flag that matches none of the codes shows an empty message box.
            if (flag == PWD_ERR)
                s = "Password error, please check.";
            else if (flag == EMPTY)
                s = "Password setting is not empty";
            else if (flag == WARN)
                s = "Password can only contains (1-9,a-z,A-Z) without space";
            else if (flag == NOT_SAME)
                s = "New password and confirm password is not the same";
            else if (flag == CORRECT)
                s = "New password setting success !";
            else if (flag == ERROR_LENGTH)
                s = "Password should be setting four number or letter";

            MessageBox.Show(s);
        }





    }
}
