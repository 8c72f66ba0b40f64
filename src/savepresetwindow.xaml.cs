/*
 * Asks for a name for the current main device's preset and hands it to the save page. Construction
 * fetches the shared managers and keeps the device's preset object. The confirm button or Enter
 * runs IdentitySend, which checks the trimmed name, stores it as the preset's tempName and posts
 * APP_SAVE_FINISH to SaveLoadCopyPage. Nothing is sent to the unit from this window, and an
 * invalid name shows a hint and keeps the window open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using LanleVio.bean;
using System.Windows.Threading;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// SavePresetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SavePresetWindow : MetroWindow
    {
        public const int EMPTY = 0; //empty
        public const int WARN = 1; //invalid
        public const int CORRECT = 2; //success

        ChannelManager chManager;
        DeviceManager devManager = null;
        Device device = null;
        Preset preset = null;

        Connect connect = null;
        Command command = null;
        
        public SavePresetWindow()
        {
            
            InitializeComponent();
            init();
            

        }


        public void init()
        {

            devManager = DeviceManager.getInstance();
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);
            // The preset reference is captured once, so a later change of curDevPos does not point
            // this window at another device.
            preset = device.preset;//当前设备
        }

        /// <summary>
        /// click btnok or btn cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag 0 confirms, and any other tag cancels; a null Tag converts to 0.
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
        /// check preset name and notify save
        /// </summary>
        public void IdentitySend()
        {

            //check text is right
            int pwdFlag = CheckText(tbName.Text.Trim());

            if (pwdFlag == CORRECT)//check right,send command
            {

                // The check ran on trimmed text, so a name of only spaces gives EMPTY. The
                // trimmed text is what gets stored, so " A1 " is saved as "A1".
                preset.tempName = tbName.Text.Trim();
                // The message carries no name, so tempName must already be set when it is posted.
                CommonUtil.sendMsgWithoutData("SaveLoadCopyPage", 500, (int)AppConst.APP_SAVE_FINISH ,0);
                Close();

            }

            else//warn empty or warn
            {
                ShowMsgHint(pwdFlag);

            }


        }


        //text是否合法
        public int CheckText(string text)
        {

            //if text is empty
            if (string.IsNullOrEmpty(text))
            {

                return EMPTY;
            }


            //invalid text :except of ascii char
            else if (CommonUtil.isInAscII(text))
            {

                // Non-empty text passes when CommonUtil.isInAscII accepts it; anything else
                // returns WARN.
                return CORRECT;

            }
            //warn
            return WARN;


        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {

        }
        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                IdentitySend();

            }
        }



        public void ShowMsgHint(int flag)
        {

            string s = "";
            if (flag == EMPTY)
                s = "Save name is not empty";
            else if (flag == WARN)
                s = "Name can only contains ASCII (Keyboard Character)";
            else if (flag == CORRECT)
                s = "Preset name save success !";

            MessageBox.Show(s);
        }
    }
}
