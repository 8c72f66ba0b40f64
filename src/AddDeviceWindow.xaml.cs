using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.Util;

namespace LanleVio
{
    /// <summary>
    /// Demo mode: adds a simulated device of the type picked in the "Add Device" menu (Tag 0..5 =
    /// menu_dev_1..6) to the model. Type 0 is a main matrix system; the others are added under the
    /// current main system. The device is filled the way ReceiveConverter builds one from a device
    /// reply: the chosen ID is the high byte for a main system and the low byte for a sub-device.
    /// </summary>
    public partial class AddDeviceWindow : MetroWindow
    {
        /// <summary>
        /// App ids in the order of the menu items (same order as AllSaveWindow.imgIds).
        /// </summary>
        private readonly int[] appIds = { DeviceManager.A8_ID, DeviceManager.RPM200_ID, DeviceManager.RVA_200_ID,
            DeviceManager.RVC1000_ID, DeviceManager.RVC100D_ID, DeviceManager.RIO_200_ID };

        private int appId;
        private DeviceManager devManager;

        public AddDeviceWindow(int logo)
        {
            InitializeComponent();
            devManager = DeviceManager.getInstance();
            appId = appIds[logo];
            string[] names = ((MainWindow)PageManager.getInstance().GetWindow(1)).getHeaderName(devManager.logo);
            Title = "Add " + names[logo];
            tbName.Text = names[logo];
            // A main ID is shown like ConfigId (the hex digits of the high byte read as decimal),
            // a sub ID like RdDevId (the low byte in hex).
            bool main = appId == DeviceManager.A8_ID;
            for (int i = 1; i < (main ? 100 : 256); i++)
            {
                cb_id.Items.Add(main ? i.ToString("D2") : i.ToString("X2"));
            }
            cb_id.SelectedIndex = 0;
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (Convert.ToInt16(btn.Tag) == 0)//确定
            {
                IdentityAdd();
            }
            else//取消
            {
                Close();
            }
        }

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                IdentityAdd();
            }
        }

        /// <summary>
        /// check name and id, then add the device to devMap (and listMainDev for a main system)
        /// </summary>
        public void IdentityAdd()
        {
            string name = tbName.Text.Trim();
            if (string.IsNullOrEmpty(name) || !CommonUtil.isInAscII(name))
            {
                MessageBox.Show("Name can only contains ASCII (Keyboard Character)");
                return;
            }
            int id = Convert.ToInt32((string)cb_id.SelectedItem, 16);
            Device dev = new Device();
            if (appId == DeviceManager.A8_ID)
            {
                if (devManager.listMainDev.Any(d => d.HDevId == id))
                {
                    MessageBox.Show("This device id already exists !");
                    return;
                }
                dev.HDevId = id;
                dev.Ip = "DEMO-" + cb_id.SelectedItem;
                dev.Detail = "Main Matrix System";
            }
            else
            {
                if (devManager.curDevPos < 0)
                {
                    MessageBox.Show("Please select one main system first !");
                    return;
                }
                Device mainDev = devManager.GetMainDev(devManager.curDevPos);
                if (devManager.devMap.ContainsKey(mainDev.Ip) && devManager.devMap[mainDev.Ip].Any(d => d.LDevId == id))
                {
                    MessageBox.Show("This device id already exists !");
                    return;
                }
                dev.HDevId = mainDev.HDevId;
                dev.LDevId = id;
                dev.Ip = mainDev.Ip;
            }

            string strHightID = dev.HDevId == 0 ? "00" : Convert.ToString(dev.HDevId, 16).ToUpper();
            string strLowID = dev.LDevId == 0 ? "00" : Convert.ToString(dev.LDevId, 16).ToUpper();
            dev.StrDevId = strHightID + strLowID;
            if (dev.StrDevId.Length < 4) dev.StrDevId = dev.StrDevId.Insert(0, "0");
            dev.RdDevId = strLowID;
            dev.ConfigId = Convert.ToInt32(Convert.ToString(dev.HDevId, 16));
            dev.AppId = appId;
            dev.DeviceId = dev.HDevId + dev.LDevId;
            dev.Online = 1;
            dev.Status = "Online";
            dev.DeviceName = name;
            dev.TempDevName = name;
            dev.ConnDeviceName = ReceiveConverter.preDevTitle + name;

            if (!devManager.devMap.ContainsKey(dev.Ip))
            {
                devManager.devMap.Add(dev.Ip, new ObservableCollection<Device>());
            }
            ObservableCollection<Device> devList = devManager.devMap[dev.Ip];
            devManager.AddDev(ref devList, dev);
            if (appId == DeviceManager.A8_ID)
            {
                devManager.AddDev(ref devManager.listMainDev, dev);
            }
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 156, 0);
            Close();
        }
    }
}
