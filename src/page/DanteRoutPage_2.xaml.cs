/*
 * Lets the user route channels between two devices through an 8×8 grid of buttons. Two combo boxes
 * pick an input device and an output device, each by its index in the device manager's main list.
 * For every other device id, a device keeps an 8×8 int matrix in which a non-zero cell at
 * [row][column] marks input channel row routed to output channel column. A click toggles one cell,
 * clears the competing cells of that input row, and then repaints the whole grid from the matrix.
 * The constructor's setup must run data creation, control lookup, matrix creation and combo
 * filling in that order.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LanleVio.page
{
    /// <summary>
    /// DanteRoutPage_2.xaml 的交互逻辑
    /// </summary>
    public partial class DanteRoutPage_2 : Page
    {
        private ChannelManager chManager;
        private MessageReceiver m_MsgRecver;//消息接受者
        private DanteConn danteConn;
        private Connect connect;
        private Command command;
        private DeviceManager devManager;
      
        public DanteRoutPage_2()
        {
            this.InitializeComponent();
            // initData must run before initWidget, because initWidget adds to the lists it
            // creates. FreshDeviceDictionary must then create the matrices before any device pair
            // is selected and its matrix is read.
            this.init();
        }

        public void init()
        {
            this.initData();
            this.initWidget();
            this.initDef();
            this.FreshTcomboBox();
            
        }

        public void initDef()
        {

            this.FreshDeviceDictionary();
        }

        List<TComboBox> tbList;//下拉框列表
        /// <summary>
        /// The grid is indexed [input channel][output channel], matching the two numbers in each
        /// button name.
        /// </summary>
        Button[][] btnList;
        /// <summary>
        /// inDevPos and outDevPos are indexes into devManager.listMainDev, not device ids.
        /// </summary>
        private int inDevPos;
        private int outDevPos;
        public void initData()
        {
            btnList = new Button[8][];

            tbList = new List<TComboBox>();
            this.chManager = ChannelManager.getInstance();
            this.danteConn = DanteConn.getInstance();
            this.connect = Connect.getInstance();
            this.command = Command.getInstance();
            this.devManager = DeviceManager.getInstance();
            // Window messages reach WindowMsg_receiverWndProc through this receiver.
            this.m_MsgRecver = new MessageReceiver("DanteRoutPage", null);
            this.m_MsgRecver.WndProc += new EventHandler<MessageEventArgs>(this.WindowMsg_receiverWndProc);
        }

   
        //刷新下拉框的内容，保证与devManger一致
        public void FreshTcomboBox()
        {
            for (int i = 0; i < tbList.Count(); i++)
            {
                // Each combo gets the device manager's current list, so list positions line up
                // with SelectedIndex and with inDevPos and outDevPos.
                tbList[i].ItemsSource = this.devManager.GetMainDevAndIDNames();

                // The first combo starts on device 0 as input and the second on device 1 as
                // output, so the first two list entries become the initial pair.
                tbList[i].setSelectindex(i);
                if (i == 0)
                    inDevPos = i;
                else if (i == 1)
                    outDevPos = i;

            }
        }


        /// <summary>
        /// Only message id 500 is handled; its lParam is marshaled into a COPYDATASTRUCT.
        /// </summary>
        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == 500u)
            {
                COPYDATASTRUCT data = default(COPYDATASTRUCT);
                Type type=data.GetType();
                data=(COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam,type);
            }
        }

        public  void initWidget()
        {
            //初始化下拉框
            String name = "";
            for (int j = 0; j < 2; j++)
            {
                name = String.Format("tb_{0}", j);
                TComboBox tbcombox = (TComboBox)this.FindName(name);

                // Every combo shares one handler, which tells the two apart by their Tag.
                tbcombox.SelectionChanging += Tbcombox_SelectionChanging;
                tbList.Add(tbcombox);
            }

            //初始化按钮
            for (int k = 0; k < 8; k++)
            {
                btnList[k] = new Button[8];
                for (int f = 0; f < 8; f++)
                {
                    // The name carries both grid coordinates, and Btn_Click parses them back out
                    // of it.
                    name = "Btn_" + k + "_" + f;

                    Button btn = (Button)this.FindName(name);

                    btn.Click += Btn_Click;

                    btnList[k][f] = btn;
                }
            }
        }


        private void Btn_Click(object sender, RoutedEventArgs e)
        {

            Button btn = sender as Button;
            String name = btn.Name;//==Btn_0_0
            String[] strArray = name.Split('_');

            // For "Btn_3_5" the split gives ["Btn","3","5"], so the input row is 3 and the output
            // column is 5.
            int posX = Convert.ToInt16(strArray[1]);
            int posY = Convert.ToInt16(strArray[2]);

            int devCount = this.devManager.listMainDev.Count();
            // This returns before touching any data when a combo index is unset (-1) or past the
            // end of the device list.
            if (inDevPos < 0 || outDevPos < 0 || inDevPos >= devCount || outDevPos >= devCount)
                return;

            //刷新选中效果
            ChangeBtnFlag(posX, posY);//刷新数据

            this.FreshAllBtnSelect(GetCurrentRoutDatas(this.inDevPos, this.outDevPos));

            ConsoleUtil.Log("INPOS=======" + posX + "======OutPos===" + posY);
        }


        /// <summary>
        /// 更新一个按钮选中状态
        /// </summary>
        /// <param name="inPos"></param>
        /// <param name="outPos"></param>
        public void UpdateOneBtnSelect(int inPos, int outPos)
        {
            // The devices come from the page fields, and the parameters choose only the cell to
            // recolor.
            Device indev = this.devManager.listMainDev[inDevPos];
            Device outdev = this.devManager.listMainDev[outDevPos];

            int[][] datas = indev.danteRoutDic[outdev.DeviceId];

            BrushUtil.FreshBtnColor(this.btnList[inPos][outPos], datas[inPos][outPos], 5);

        }
        /// <summary>
        /// 根据一个按钮，修改路由
        /// </summary>
        /// <param name="inPos"></param>
        /// <param name="outPos"></param>
        public void ChangeBtnFlag(int inPos, int outPos)
        {

            // This checks only inDevPos. It relies on Btn_Click having already range-checked both
            // indexes.
            if (inDevPos != -1)
            {
                Device indev = this.devManager.listMainDev[inDevPos];
                Device outdev = this.devManager.listMainDev[outDevPos];

                int[][] datas = indev.danteRoutDic[outdev.DeviceId];
                // The matrix is the device's own array, so this change persists in
                // indev.danteRoutDic.
                datas[inPos][outPos] = datas[inPos][outPos] == 0 ? 1 : 0;

                //处理该行中其他项
                for (int i = 0; i < 8; i++)
                {
                    // This keeps one output per input row. If row 2 has column 1 set and column 4
                    // is clicked, [2][4] becomes 1 and [2][1] is cleared to 0.
                    if (i != outPos)//设计为唯一出入口:如果不在同一个port的话
                        datas[inPos][i] = 0;
                    ConsoleUtil.Log("i===" + i + "======value==" + datas[inPos][i]);
                }

                //处理其他设备的
                for (int i = 0; i < this.devManager.listMainDev.Count(); i++)
                {
                    Device tmp = this.devManager.listMainDev[i];

                    // Row inPos is also cleared in the input device's matrices toward every third
                    // device. An input channel therefore stays routed to one device at most. This
                    // indexing throws if FreshDeviceDictionary has not yet added that device's
                    // entry.
                    if (tmp.DeviceId != outdev.DeviceId && tmp.DeviceId != indev.DeviceId)
                    {
                        int[][] t = indev.danteRoutDic[tmp.DeviceId];
                        for (int j = 0; j < 8; j++)
                        {
                            t[inPos][j] = 0;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 选择变化时修改数据源
        /// </summary>
        /// <param name="inDevPos"></param>
        /// <param name="outDevPos"></param>
        public void ChangeTComboBoxData(int inDevPos, int outDevPos)
        {

            int[][] datas = GetCurrentRoutDatas(inDevPos, outDevPos);
            FreshAllBtnSelect(datas);

        }
        /// <summary>
        /// 根据devic 设备号获取当前路由
        /// </summary>
        /// <param name="inDevPos"></param>
        /// <param name="outDevPos"></param>
        public int[][] GetCurrentRoutDatas(int inDevPos, int outDevPos)
        {
            Device indev = this.devManager.listMainDev[inDevPos];
            Device outdev = this.devManager.listMainDev[outDevPos];

            // This returns the stored array itself, so the grid reflects edits made by
            // ChangeBtnFlag.
            return indev.danteRoutDic[outdev.DeviceId];
        }

        /// <summary>
        /// 全部刷新选中状况
        /// </summary>
        /// <param name="datas"></param>
        public void FreshAllBtnSelect(int[][] datas)
        {
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {

                    // A zero cell gets brush 5 and any non-zero value gets brush 2.
                    this.btnList[i][j].Background = BrushUtil.GetBrush(datas[i][j] == 0 ? 5 : 2);
                }
            }
        }
        private void Tbcombox_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            ConsoleUtil.Log("進入selectionchange");

            TComboBox tbcombox = sender as TComboBox;
            // A Tag of 0 marks the input-device combo, and any other value marks the output-device
            // combo.
            int posX = Convert.ToInt16(tbcombox.Tag);

            if (posX == 0)
            {
                this.inDevPos = tbcombox.SelectedIndex;
            }
            else
            {
                this.outDevPos = tbcombox.SelectedIndex;
            }

            // Routing a device to itself has no matrix, so the grid is disabled and left
            // unrefreshed until the two selections differ.
            if (inDevPos == outDevPos)
            {
                ChangeCtrlEnable(false);
            }
            else
            {
                ChangeCtrlEnable(true);
                ChangeTComboBoxData(inDevPos, outDevPos);
            }
              

        }


        /// <summary>
        /// 添加测试设备
        /// </summary>
        public void initTestData()
        {


            for (int i = 0; i < 3; i++)
            {
                Device dev4 = new Device();
                dev4.AppId = 6;
                // The ids come out as 100, 200 and 300. They must be distinct, because matrices
                // are keyed by DeviceId.
                dev4.DeviceId = (i + 1) * 100;
                dev4.DeviceName = "M-8080D";

                this.devManager.AddDev(ref this.devManager.listMainDev, dev4);
            }

        }





        /// <summary>
        /// 每次加载Dtab切换过来，需要重新加载已有就的设备，并重新赋值一遍
        /// </summary>
        public void FreshDeviceDictionary()
        {
            //防止进入之后增加新的设备的情况
            for (int i = 0; i < devManager.listMainDev.Count(); i++)
            {
                for (int j = 0; j < this.devManager.listMainDev.Count(); j++)
                {
                    Device dev1 = devManager.listMainDev[i];
                    Device dev2 = devManager.listMainDev[j];

                    // This skips self-pairs and existing entries, so routes already set survive a
                    // rerun. With three devices, each gains two zeroed matrices, six in all.
                    if (dev1.DeviceId == dev2.DeviceId || dev1.danteRoutDic.ContainsKey(dev2.DeviceId))
                        continue;
                    int[][] routArray = new int[8][];

                    for (int k = 0; k < 8; k++)
                        routArray[k] = new int[8];
                    dev1.danteRoutDic.Add(dev2.DeviceId, routArray);
                }

            }
        }

        /// <summary>
        /// 显示输入输出设备相同的警告
        /// </summary>
        public void ShowSameMsgWarn()
        {
            MessageBox.Show("The DanteIn-Device should not be the same as DanteOut-Device !");
        }

        public void ChangeCtrlEnable(bool flag)
        {
            this.gd_ctrl.IsEnabled = flag;
            // When disabled, the grid is also dimmed to half opacity.
            this.gd_ctrl.Opacity = flag == true ? 1 : 0.5;
        }
    }
}
