/*
 * Renames the current main device, one of its channels or one of its DCA groups, chosen by the
 * type passed to the constructor. Construction fetches the shared managers and the current main
 * device, records the channel and group positions, and then fills the title and current-name
 * labels. Enter and the confirm button both run IdentitySend, which checks the typed name.
 * Depending on Conn.mode, it then queues a rename command over TCP, sends it over Dante, or in
 * offline mode writes the name into the shared model and posts refresh messages to the pages that
 * show it. Any valid name closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Text.RegularExpressions;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using LanleVio.bean;
using System.Windows.Threading;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// NameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NameWindow : MetroWindow
    {
        /// <summary>
        /// Values for type. Every branch below treats any value other than DEV or CHANNEL as a
        /// group.
        /// </summary>
        public const int DEV = 0, TYPE_DEV = DEV;
        public const int CHANNEL = 1;
        public const int DCA = 2;
        public int type;

        /// <summary>
        /// Positions captured from the device at init. IdentitySend uses these fields, so a
        /// selection change after the window opens does not move the rename target unless ResetPos
        /// is called.
        /// </summary>
        public int chPos = 0;
        public int dcaPos = 0;


        public string STR_DEV = "Rename Device";
        public string STR_CH = "Rename Channel";
        public string STR_DCA = "Rename Group";

        public string STR_CUR_DEV = "Current Name : ";
        public string STR_CUR_CH = "Current Channel:";
        public string STR_CUR_DCA = "Current Name:";

        /// <summary>
        /// Result codes of CheckText. IdentitySend sends only on CORRECT and passes the other codes
        /// to ShowMsgHint.
        /// </summary>
        public const int EMPTY = 0; //empty
        public const int WARN = 1; //invalid
        public const int CORRECT = 2; //success

        ChannelManager chManager;

        Connect connect = null;
        DanteConn danteConn = null;
        Command command = null;
        DeviceManager devManager = null;//获取当前Device
        Device device = null;



        /// <summary>
        /// The parameterless constructor leaves type at 0, which is DEV.
        /// </summary>
        public NameWindow()
        {
            InitializeComponent();
            init();
        }

        public NameWindow(int type)
        {
            this.type = type;
            InitializeComponent();
            init();
        }

        public void init()
        {
            // initData must run first, because initWidget reads device and devManager, and both
            // are null until initData sets them.
            initData();
            initWidget();
        }


        public void initData()
        {

            chManager = ChannelManager.getInstance();
            devManager = DeviceManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            danteConn=DanteConn.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
            chPos = device.chPos;
            dcaPos = device.dcaGroup.dcaPos;

        }

        /// <summary>
        /// 重置当前页面索引
        /// </summary>
        /// <param name="pos"></param>
        public void ResetPos(int pos)
        {
            chPos = pos;
            // Only chPos changes here. The label shows the device name for DEV and the channel
            // name at pos for every other type.
            tb_cur_value.Text = type == DEV ? device.DeviceName : devManager.strChNames[pos];
        }

        public void initWidget()
        {
            Title = GetTitle(type);
            tb_cur_title.Text = GetCurTitle(type);
            tb_cur_value.Text = GetValueText(type);
        }

        public string GetValueText(int devType)
        {
            // Reads the device's own chPos and dcaPos rather than the fields; at init the two hold
            // the same values.
            if (devType == DEV) return device.DeviceName;
            else if (devType == CHANNEL) return devManager.strChNames[device.chPos];
            else return devManager.strDcaNames[device.dcaGroup.dcaPos];

        }
        public string GetTitle(int devType)
        {

            if (devType == DEV) return STR_DEV;
            else if (devType == CHANNEL) return STR_CH;
            else return STR_DCA;
        }

        public string GetCurTitle(int devType)
        {
            if (devType == DEV) return STR_CUR_DEV;
            else if (devType == CHANNEL) return STR_CUR_CH;
            else return STR_CUR_DCA;
        }

        /// <summary>
        /// press enter: check name and send
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                IdentitySend();

            }
        }





        /// <summary>
        /// click btnok or btn cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button Tag picks the action: 0 confirms and anything else cancels.
            // Convert.ToInt16 turns a null Tag into 0, so an untagged button confirms.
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
        /// check name and send command
        /// </summary>
        public void IdentitySend()
        {

            //check text is right
            int pwdFlag = CheckText(tbName.Text);
            // The group's gain status is read for every type before validation, but only the group
            // command uses it.
            int[] gainStaus = device.dcaGroup.status[dcaPos];

            if (pwdFlag == CORRECT)//check right,send command
            {

                // Conn.mode selects the path: 0 is TCP, 1 is Dante and any other value is offline.
                if (Conn.mode == 0)//TCP
                {

                    // If TCP is selected but not connected, nothing is sent or stored, yet the
                    // window still closes below.
                    if (connect.conn)
                    {
                        //如果命名为dev

                        byte[] name = CommonUtil.ConverStr2ByteArray(tbName.Text);
                        // The name is converted to bytes once. Depending on type, it goes alone,
                        // with the channel position, or with the group position and gain status.
                        if (type == DEV) connect.NotifySendThread(command.CMD_CHANGE_DEV_NAME(name));
                        else if (type == CHANNEL) connect.NotifySendThread(command.CMD_CHANGE_CH_NAME(chPos, name));
                        else connect.NotifySendThread(command.CMD_DCA_SET(dcaPos, name, gainStaus));

                    }
                    else
                    {

                    }
                }
                else if (Conn.mode == 1)//Dante
                {

                    byte[] name = CommonUtil.ConverStr2ByteArray(tbName.Text);
                    if (type == DEV) danteConn.NotifySendMulThread(command.CMD_CHANGE_DEV_NAME(name));
                    else if (type == CHANNEL) danteConn.NotifySendMulThread(command.CMD_CHANGE_CH_NAME(chPos, name));
                    else danteConn.NotifySendThread(command.CMD_DCA_SET(dcaPos, name, gainStaus));


                }
                else//OFF Line mode
                {
                    //如果命名为dev
                    if (type == CHANNEL)
                    {
                        // Offline, the name is written straight into the shared model. Each page
                        // that shows it is then notified by name, with the affected channel or
                        // group position.
                        devManager.strChNames[chPos] = tbName.Text;

                        //刷新对应通道参数
                        CommonUtil.sendMsgWithoutData("GainPage", 500, (int)AppConst.APP_CH_FOCUS_NAME, chPos);
                        CommonUtil.sendMsgWithoutData("MatrixPage", 500, (int)AppConst.APP_CH_FOCUS_NAME, chPos);
                    }
                    else if (type == DEV)
                    {
                        device.DeviceName = tbName.Text;
                        //刷新SystemPage 设备名
                        CommonUtil.sendMsgWithoutData("SystemPage", 500, (int)AppConst.APP_DEV_NAME_CHANGE, 0);
                    }
                    else
                    {
                        devManager.strDcaNames[dcaPos] = tbName.Text;
                        //Refresh DcaGroupPage && GainPage
                        CommonUtil.sendMsgWithoutData("DcaGroupPage", 500, (int)AppConst.APP_DCA_NAME_CHANGE, dcaPos);
                        CommonUtil.sendMsgWithoutData("GainPage", 500, (int)AppConst.APP_DCA_NAME_CHANGE, dcaPos);
                    }

                }

                // Reached for every valid name in every mode. An invalid name keeps the window
                // open and shows a hint.
                Close();

            }

            else//warn empty or warn
            {

                ShowMsgHint(pwdFlag);

            }


        }


        //text is empty or not ascii
        public int CheckText(string text)
        {

            //if text is empty
            if (string.IsNullOrEmpty(tbName.Text))
            {

                // A name passes only when it is non-empty and CommonUtil.isInAscII accepts it; any
                // other non-empty text returns WARN.
                return EMPTY;
            }


            //invalid text :except of ascii char
            else if (CommonUtil.isInAscII(tbName.Text))
            {

                return CORRECT;

            }
            //warn
            return WARN;


        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {

        }

        public bool isInCharterOrNum(String name)
        {
            // Matches 1 to 16 letters, digits or hyphens. For example, "Ch-01" matches, while "Ch
            // 01" fails on the space.
            return Regex.IsMatch(name, @"^[a-zA-Z\d-]{1,16}$");
        }


        public void ShowMsgHint(int flag)
        {

            // A flag outside the three codes shows an empty message box.
            string s = "";
            if (flag == EMPTY)
                s = "Save name is not empty";
            else if (flag == WARN)
                s = "Name can only contains ASCII (Keyboard Character)";
            else if (flag == CORRECT)
                s = "Name change success !";

            MessageBox.Show(s);
        }


    }
}
