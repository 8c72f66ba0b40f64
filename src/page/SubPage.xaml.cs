/*
 * Each button click stores the button's Tag as a position on the shared ChannelManager and then
 * messages DeviceConfigPage.
 */
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Windows.Controls;

namespace LanleVio.page
{
    public partial class SubPage : Page
    {
        

        ChannelManager chManager;
        public SubPage()
        {
            InitializeComponent();
            
            chManager = ChannelManager.getInstance();
        }

        private void Btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag must convert to a 16-bit integer, or Convert.ToInt16 throws.
            int position = Convert.ToInt16(btn.Tag);

            // The position is stored before the message is sent.
            chManager.tempSubPos = position;
            CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 510, 0);
        }
        
    }
}
