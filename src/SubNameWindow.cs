/*
 * Lets the user enter a new name for the current sub-device, or for one of its channels, zones or
 * groups, as chosen by type. On construction it reads the shared manager singletons and
 * devManager.curSubDevice, then fills the title and the current-name label. OK or Enter runs
 * IdentitySend. That method validates the text, writes an accepted name into the device or into
 * the shared name arrays, posts a message to the page for that device kind, and closes. The new
 * name reaches the page through that shared state, because the message carries only numbers.
 */
using MahApps.Metro.Controls;
using LanleVio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using LanleVio.bean;

namespace LanleVio
{
	/// <summary>
	/// SubNameWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SubNameWindow : MetroWindow
    {

        //通道命名
        public const int DEV = 0;
        public const int CH = 1;
        public const int ZONE = 2;
        public const int DCA = 3;

        //数据类型
        public int type;

        //命名检查
        public const int EMPTY = 0;
        /// <summary>
        /// EMPTY, WARN and CORRECT are the results of CheckText, and ShowMsgHint maps 0, 1 and 2 to
        /// its messages in that same order.
        /// </summary>
        public const int WARN = 1;
        public const int CORRECT = 2;

        DeviceManager devManager;
        ChannelManager chManager;
        Connect connect;
        Command command;
        Device device;

        /// <summary>
        /// Title texts chosen by type; FreshTitleShow uses the DCA strings for any type other than
        /// DEV, CH or ZONE.
        /// </summary>
        public string STR_DEV = "Rename Device", STR_CH = "Rename Channel", STR_ZONE = "Rename Zone", STR_DCA = "Rename Group";
        public string STR_CUR_DEV = "Current Name: ", STR_CUR_CH = "Current Name: ", STR_CUR_ZONE = "Current Name: ", STR_CUR_DCA = "Current Name: ";
        /// <summary>
        /// Leaves type at its default of 0, so this window opens as a device rename.
        /// </summary>
        public SubNameWindow()
        {
            InitializeComponent();
            init();
        }

        public SubNameWindow(int type)
        {
            this.type = type;
            InitializeComponent();
            init();
        }

        /// <summary>
        /// initData must run before initWidget, because initWidget reads the device and the index
        /// fields that initData picks up.
        /// </summary>
        public void init()
        {
            initData();
            initWidget();
            FreshTitleShow();
        }

        public void initData()
        {
            chManager = ChannelManager.getInstance();
            connect = Connect.getInstance();
            command = Command.getInstance();
            devManager = DeviceManager.getInstance();
            device = devManager.curSubDevice;
        }

        public void FreshTitleShow()
        {
            if (type == DEV)
            {
                this.Title = STR_DEV;
                tb_cur_title.Text = STR_CUR_DEV;
            }
            else if (type == CH)
            {
                this.Title = STR_CH;
                tb_cur_title.Text = STR_CUR_CH;
            } else if(type == ZONE) {
                this.Title = STR_ZONE;
                tb_cur_title.Text = STR_CUR_ZONE;
            }else
            {
                this.Title = STR_DCA;
                tb_cur_title.Text = STR_CUR_DCA;
            }
        }

        public void initWidget()
        {

            // With no current sub-device, or with an AppId that matches none of the branches
            // below, the current-name label stays empty.
            if (device != null)
            {
                if (device.AppId == DeviceManager.RIO_200_ID)
                    tb_cur_value.Text = device.DeviceName;
                else if (device.AppId == DeviceManager.RVA_200_ID || device.AppId == DeviceManager.RVC1000_ID)
                {
                    if (type == DEV)
                    {
                        tb_cur_value.Text = device.DeviceName;
                    }
                    else
                    {
                        // For these devices every type other than DEV reads the channel name at
                        // devManager.tempChPos, which must already hold a valid index.
                        tb_cur_value.Text = devManager.strChNames[devManager.tempChPos];
                    }
                }
                else if (device.AppId == DeviceManager.RVC100D_ID)
                {
                    if (type == DEV)
                    {
                        tb_cur_value.Text = device.DeviceName;
                    }
                    else if (type == CH)
                    {
                        tb_cur_value.Text = devManager.strChNames[devManager.tempChPos];
                    }
                    else if (type == DCA)
                    {
                        tb_cur_value.Text = devManager.strDcaNames[devManager.tempDcaPos];
                    }
                }
                else if (device.AppId == DeviceManager.RPM200_ID)
                {
                    if (type == DEV)
                    {
                        tb_cur_value.Text = device.DeviceName;
                    }
                    else
                    {
                        // For RPM200 every type other than DEV reads from the device's own zone
                        // name list, indexed by device.tempZonePos.
                        tb_cur_value.Text = device.RmZoneNames[device.tempZonePos];
                    }

                }

            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            // The XAML gives OK Tag 0 and Cancel Tag 1; any nonzero tag closes the window without
            // saving.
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

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter anywhere in the window submits, just as OK does.
            if (e.Key == Key.Return)
            {
                IdentitySend();
            }
        }

        public void IdentitySend()
        {
            // Only CORRECT goes on; EMPTY or WARN shows a hint and leaves the window open for
            // another try.
            int flag = CheckText(tbName.Text);
            if (flag == CORRECT)
            {
                string winName = "";
                if (device == null)
                {
                    this.Close();
                    return;
                }
                if (device.AppId == DeviceManager.RIO_200_ID)
                {
                    winName = "IO822Page";
                    // A device name is staged in TempDevName, and DeviceName itself is not changed
                    // here.
                    device.TempDevName = tbName.Text;
                    // The message carries only a page name and three integers, so the new name
                    // travels through the device object, not through this call.
                    CommonUtil.sendMsgWithoutData(winName, 500, 581, device.AppId);
                }
                else if (device.AppId == DeviceManager.RVA_200_ID || device.AppId == DeviceManager.RVC1000_ID)
                {
                    winName = "RcPage";
                    if (type == DEV)
                    {
                        device.TempDevName = tbName.Text;
                    }
                    else
                    {
                        // Channel names are written straight into the shared DeviceManager array
                        // at the position the caller selected.
                        devManager.strChNames[devManager.tempChPos] = tbName.Text;
                    }

                    // This branch passes type as the third value, so the receiving page gets the
                    // rename kind along with the app ID.
                    CommonUtil.sendMsgWithoutData(winName, 601, type, device.AppId);
                }
                else if (device.AppId == DeviceManager.RVC100D_ID)
                {
                    winName = "RctPage";
                    if (type == DEV)
                    {
                        device.TempDevName = tbName.Text;
                    }
                    else if (type == CH)
                    {
                        devManager.strChNames[devManager.tempChPos] = tbName.Text;
                    }
                    else if (type == DCA)
                    {
                        devManager.strDcaNames[devManager.tempDcaPos] = tbName.Text;
                    }
                    CommonUtil.sendMsgWithoutData(winName, 500, 581, type);
                }
                else if (device.AppId == DeviceManager.RPM200_ID)
                {
                    winName = "M800RMPage";
                    if (type == DEV)
                    {
                        device.TempDevName = tbName.Text;
                        ConsoleUtil.Log("tmp name==========="+ tbName.Text + "========device ID======"+device.DeviceId);
                    }
                    else
                    {
                        device.RmZoneNames[device.tempZonePos] = tbName.Text;
                    }

                    CommonUtil.sendMsgWithoutData(winName, 500, 581, type);
                }
                // The window closes once a name has been accepted.
                this.Close();
            }
            else
            {
                ShowMsgHint(flag);
            }
        }

        public int CheckText(string text)
        {
            // An empty box gives EMPTY; text such as "Zone 1" gives CORRECT when
            // CommonUtil.isInAscII accepts it; anything else gives WARN. No length limit is
            // applied on this path.
            if (String.IsNullOrEmpty(tbName.Text))
            {
                return EMPTY;
            }
            else if (CommonUtil.isInAscII(tbName.Text))//使用ASCII编码检查
            {
                return CORRECT;
            }
            else
            {
                return WARN;
            }
        }

		private void MetroWindow_KeyDown_1(object sender, KeyEventArgs e)
		{

		}

		private void MetroWindow_Closed(object sender, EventArgs e)
		{

		}

		public bool isInCharterOrNum(string name)
        {
            // Matches 1 to 16 ASCII letters, digits or hyphens; "Mix-01" matches, while "Mix 01"
            // fails because of the space.
            return Regex.IsMatch(name, @"^[a-zA-Z\d-]{1,16}$");
        }



        /// <summary>
        /// Any flag value other than 0, 1 or 2 shows an empty message box.
        /// </summary>
        public void ShowMsgHint(int flag)
        {
            string str = "";
            if (flag == 0)
                str = "Save name is not empty";
            else if (flag == 1)
                str = "Name can only contains ASCII (Keyboard Character)";
            else if (flag == 2)
                str = "Name change success !";
            MessageBox.Show(str);
        }
    }
}
