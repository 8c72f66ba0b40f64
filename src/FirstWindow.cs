/*
 * Start window that lists local network interfaces, lets the user pick one along with a connection
 * mode, then opens the main window modally. MultiNetwork runs interface discovery on load and on
 * Refresh, and its OnStopNetworkInterface callback fills the combo box. Choosing an interface
 * copies its address into devManager.localIp. Enter or the Enter button applies the chosen radio
 * mode through FreshSelectMode, which sets the static Conn flags, clears device data and notifies
 * the other pages; ShowMainPage then hides this window. Closing this window ends the whole
 * process.
 */
using MahApps.Metro.Controls;
using LanleVio.bean;
using LanleVio.Util;
using MultiNetworkInterfaceLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace LanleVio
{
    /// <summary>
    /// FirstWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FirstWindow : MetroWindow
    {
        /// <summary>
        /// lastPos of -1 means no mode has been applied yet; radioPos follows the last clicked
        /// radio tag and starts at 0, the IP option that the XAML checks.
        /// </summary>
        public int lastPos = -1;
        public int radioPos = 0;

        MultiNetwork multiNetwork;
        ObservableCollection<InterfaceModel> InterfaceModels;

        MainWindow mainWindow;
        ChannelManager chManager;
        DeviceManager devManager;

        PageManager pageManager;
        public FirstWindow()
        {
            InitializeComponent();
            init();
        }

        public void init()
        {
            //多网口
            initData();
            initEvent();
        }

        public void initData()
        {
            chManager = ChannelManager.getInstance();
            devManager = DeviceManager.getInstance();
            pageManager = PageManager.getInstance();

            multiNetwork = new MultiNetwork();
            InterfaceModels = new ObservableCollection<InterfaceModel>();
            multiNetwork.OnStopNetworkInterface += MultiNetwork_OnStopNetworkInterface;
            // Registers this window under key 0 in PageManager; ShowMainPage looks up the main
            // window under key 1.
            pageManager.AddWindow(0, this);
        }

        private void MultiNetwork_OnStopNetworkInterface(List<InterfaceModel> interfaceModels)
        {
            // The list is rebuilt on each search so Refresh never duplicates entries; a "None"
            // entry is always appended last, and the first entry is selected.
            InterfaceModels.Clear();
            foreach(InterfaceModel inter in interfaceModels)
            {
                InterfaceModels.Add(inter);
            }
            InterfaceModels.Add(new InterfaceModel(){ Address = "", Name = "None" });
            NETCombobox.ItemsSource = InterfaceModels;
            NETCombobox.SelectedIndex = 0;
        }

        public void initEvent()
        {
            this.Loaded += this.FirstWindow_Loaded;
            this.KeyDown += Enter_KeyDownEvent;
        }

        private void Enter_KeyDownEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FreshSelectMode(radioPos);
                ShowMainPage();
            }
        }

        /// <summary>
        /// 字段等界面元素得待Init之后才实例化成Window对象
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The search waits for Loaded because its callback writes to NETCombobox.
            multiNetwork.SearchNetwork();
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            // Exits the process so that no hidden window keeps the app alive.
            Environment.Exit(0);
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            multiNetwork.SearchNetwork();
        }

        private void NETCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InterfaceModel item;
            if ((item = NETCombobox.SelectedItem as InterfaceModel) != null)
            {
                NetworkName.Text = item.Name;
                NetworkAdress.Text = item.Address;
                // Each selection overwrites the shared devManager.localIp with the item's Address.
                devManager.localIp = item.Address;
            }
        }


        /// <summary>
        /// 选择模式，进入主界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Enter_click(object sender, RoutedEventArgs e)
        {
            FreshSelectMode(radioPos);
            ShowMainPage();
        }

        /// <summary>
        /// 显示主页面
        /// </summary>
        public void ShowMainPage()
        {
            // ShowDialog blocks until the main window closes, and this window stays hidden
            // meanwhile.
            this.Hide();
            try
            {
                if (pageManager.windows.ContainsKey(1))
                {
                    // Reuses the main window registered under key 1 instead of building a second
                    // one.
                    mainWindow = (MainWindow)pageManager.windows[1];
                    mainWindow.ShowDialog();
                }
                else
                {
                    mainWindow = new MainWindow();
                    mainWindow.ShowDialog();
                }
            }
            catch (Exception e)
            {
                // Any failure while opening the main window is only logged, and this window stays
                // hidden.
                ConsoleUtil.Log(e.StackTrace.ToString());
            }
        }

        /// <summary>
        /// 根据选择得界面，选取对应得连接方式
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public int GetMode(int pos)
        {
            // Maps radio tags to Conn.mode: tag 0 gives 0, tag 1 gives 1, both Dante options 2 and
            // 3 give 2, and anything else gives 0.
            if (pos == 0)
                return 0;
            else if (pos == 1)
                return 1;
            else if (pos == 2 || pos == 3)
                return 2;
            else
                return 0;
        }

        public void FreshSelectMode(int pos)
        {
            // The first call always applies the mode; later calls return early when the tag has
            // not changed, so entering again with the same choice keeps the existing connection
            // data.
            if (lastPos == -1)
            {
                lastPos = pos;
            }
            else
            {
                if (lastPos == pos)
                    return;
                lastPos = pos;
            }
            Conn.mode = GetMode(pos);
            CheckModeParam(pos);
            SendSwichMode();
        }
        /// <summary>
        /// 检查模式切换及Dante数据的位
        /// </summary>
        /// <param name="pos"></param>
        public void CheckModeParam(int pos)
        {
            // Choosing IP sets Conn.change, and nothing here sets it back. IsDante is true only
            // for tag 3, so Dante A and Dante B share mode 2 and differ only by this flag.
            if (pos == 0)
                Conn.change = true;
            if (pos == 2)
                Conn.IsDante = false;
            else if (pos == 3)
                Conn.IsDante = true;
            else
                Conn.IsDante = false;
        }

        private void Radio_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // Tags come from the XAML: 0 is IP, 1 is RS232, 2 is Dante A and 3 is Dante B.
            radioPos = Convert.ToInt16(rb.Tag);
        }

        public void SendSwichMode()
        {
            // Device data is cleared before the four pages are told about the switch.
            ClearConnectData();
            CommonUtil.sendMsgWithoutData("MainWindow", 500, 583, 0);
            CommonUtil.sendMsgWithoutData("DeviceInfoPage", 500, 583, 0);
            CommonUtil.sendMsgWithoutData("DeviceConfigPage", 500, 583, 0);
            CommonUtil.sendMsgWithoutData("GainPage", 500, 583, 0);
        }

        public void ClearConnectData()
        {
            devManager.ClearAll();
            devManager.curDevPos = -1;
            // curDevPos is reset to -1 and curDevice is set to whatever GetMainDev returns for -1.
            devManager.curDevice = devManager.GetMainDev(-1);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ComboBox_LoadUnloadSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
