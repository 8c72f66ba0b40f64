/*
 * Shows and edits the ducker of the current device one slot at a time. selSlot picks which slot's
 * threshold, depth, active time, bypass and source priorities UpdateAllData paints. Every edit
 * copies the slot's current values out of device.ducker, changes one of them and passes the whole
 * set to MatrixPage.Send. So the model changes only through Send's demo action, and the page
 * repaints again when window message 500 arrives with one of the sub-codes it handles. init must
 * run initData before initWidget and initEvent, because those use the device, command and receiver
 * set up first.
 */
using CommLibrary;
using Lib.Controls;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio.page
{
    /// <summary>
    /// DuckerPage.xaml: the eight ducker slots (slot k ducks output k + 1); for the selected slot its
    /// threshold, depth, active time and bypass, and the priority (0-15) of each of the 20 sources.
    /// </summary>
    public partial class DuckerPage : Page
    {
        /// <summary>
        /// The first 12 sources are the local inputs, named from devManager.strChNames, and the
        /// other 8 are network inputs (see FreshNames).
        /// </summary>
        public const int MAX_SOURCE = 20;
        private Command command;
        private Device device;
        private DeviceManager devManager;
        private MessageReceiver m_MsgRecver;

        private List<Button> slotBtns = new List<Button>();
        private List<Label> priLabels = new List<Label>();
        private List<SpinnerControl> priSpins = new List<SpinnerControl>();
        /// <summary>
        /// Index of the slot shown and edited. It starts at 0, so the first slot is shown until a
        /// slot button is clicked.
        /// </summary>
        private int selSlot;

        public DuckerPage()
        {
            InitializeComponent();
            init();
        }

        public void init()
        {
            initData();
            initWidget();
            initEvent();
        }

        public void initData()
        {
            devManager = DeviceManager.getInstance();
            command = Command.getInstance();
            m_MsgRecver = new MessageReceiver("DuckerPage");
            // The device is only read here once. Visibility_Change_Event and the recall messages
            // fetch it again, because the current device can change while the page exists.
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        /// <summary>
        /// The slot buttons, then a row of source names over a row of priority spinners (iTg = source).
        /// </summary>
        public void initWidget()
        {
            // Needs XAML buttons named slotBtn0 up to one less than Ducker.MAX; a missing one
            // leaves null in slotBtns, and FreshNames then fails on it.
            for (int k = 0; k < Ducker.MAX; k++)
            {
                slotBtns.Add((Button)FindName("slotBtn" + k));
            }
            for (int i = 0; i < MAX_SOURCE; i++)
            {
                priLabels.Add(new Label());
                gd_priority.Children.Add(priLabels[i]);
            }
            for (int i = 0; i < MAX_SOURCE; i++)
            {
                // iTg comes back as itg in onPrioritySpinChange and is the source index into the
                // slot's priority row.
                priSpins.Add(new SpinnerControl { iTg = i, min = 0, max = 15 });
                priSpins[i].onSpinValueClickChangeEvent += onPrioritySpinChange;
                gd_priority.Children.Add(priSpins[i]);
            }
        }

        public void initEvent()
        {
            sp_thres.onSpinValueClickChangeEvent += onDuckSpinChange;
            sp_depth.onSpinValueClickChangeEvent += onDuckSpinChange;
            sp_act.onSpinValueClickChangeEvent += onDuckSpinChange;
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Repaints only when the page becomes visible, after reading the current device again.
            if ((bool)e.NewValue)
            {
                device = devManager.GetMainDev(devManager.curDevPos);
                UpdateAllData();
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            // Only message 500 is handled; its lParam points at a COPYDATASTRUCT whose preWph
            // picks the reaction.
            if (e.Message == 500)
            {
                COPYDATASTRUCT receiveFile = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                switch (receiveFile.preWph)
                {
                    case 75:
                        // Repaints only if the device's duckPos is the slot on screen, so changes
                        // to other slots leave the page as it is.
                        if (device.duckPos == selSlot) UpdateAllData();
                        break;
                    case 76:
                        // Here the slot comes in preWpl and is compared with the slot on screen.
                        if (receiveFile.preWpl == selSlot) UpdateAllData();
                        break;
                    case 90:
                        FreshNames();
                        break;
                    case 96:
                    case 588:
                        // Rebinds to devManager.curDevice only while a device is selected
                        // (curDevPos not negative), then repaints everything.
                        if (devManager.curDevPos >= 0)
                        {
                            device = devManager.curDevice;
                            UpdateAllData();
                        }
                        break;
                }
            }
        }

        public void FreshNames()
        {
            for (int k = 0; k < Ducker.MAX; k++)
            {
                // Each slot button is labelled with the channel name at the output position that
                // device.GetOutPosFromDuck gives for that slot.
                slotBtns[k].Content = devManager.strChNames[device.GetOutPosFromDuck(k)];
            }
            for (int i = 0; i < MAX_SOURCE; i++)
            {
                // Network sources are numbered from 1: i = 12 gives NET-IN01 and i = 19 gives
                // NET-IN08.
                priLabels[i].Content = i < 12 ? devManager.strChNames[i] : "NET-IN" + (i - 11).ToString("00");
            }
        }

        /// <summary>
        /// Paints the selected slot from the device's ducker.
        /// </summary>
        public void UpdateAllData()
        {
            Ducker ducker = device.ducker;
            FreshNames();
            for (int k = 0; k < Ducker.MAX; k++)
            {
                // Only the selected slot's button gets state 1.
                BrushUtil.FreshBtnColor(slotBtns[k], k == selSlot ? 1 : 0, 6);
            }
            FreshSpinner(sp_thres, ducker.thresValues[selSlot], ducker.thresValues[selSlot].ToString());
            FreshSpinner(sp_depth, ducker.depthValues[selSlot], ducker.depthValues[selSlot].ToString());
            // The stored active time is an index into Duck_AcTime_Tables, 10 ms per step: 25 shows
            // 250ms. It must stay within 0..190, the length of that table.
            FreshSpinner(sp_act, ducker.actValues[selSlot], Tables.Duck_AcTime_Tables[ducker.actValues[selSlot]]);
            BrushUtil.FreshBtnColor(btn_bypass, ducker.bypassValues[selSlot], 1);
            for (int i = 0; i < MAX_SOURCE; i++)
            {
                FreshSpinner(priSpins[i], ducker.arrLevel[selSlot][i], ducker.arrLevel[selSlot][i].ToString());
            }
        }

        public void FreshSpinner(SpinnerControl sp, int value, string text)
        {
            sp.Value = value;
            sp.valueTxt = text;
        }

        private void Slot_Click(object sender, RoutedEventArgs e)
        {
            // Each slot button's Tag holds its slot index.
            selSlot = Convert.ToInt16((sender as Button).Tag);
            UpdateAllData();
        }

        /// <summary>
        /// Threshold (iTg 0), depth (1) and active time (2) of the selected slot.
        /// </summary>
        private void onDuckSpinChange(object sender, int value, EQFragType etype, int itg, EventArgs e)
        {
            int[] data = GetDuckData();
            // Only the value at the spinner's itg changes. The other three values are resent as
            // they are, because the command carries all four.
            data[itg] = value;
            SendDucker(data);
        }

        private void Btn_Bypass_Click(object sender, RoutedEventArgs e)
        {
            int[] data = GetDuckData();
            // Toggles bypass: 0 becomes 1, and any other value becomes 0.
            data[3] = data[3] == 0 ? 1 : 0;
            SendDucker(data);
        }

        /// <summary>
        /// The selected slot as CMD_Ducker takes it: threshold, depth, active time, bypass.
        /// </summary>
        public int[] GetDuckData()
        {
            Ducker ducker = device.ducker;
            return new int[] { ducker.thresValues[selSlot], ducker.depthValues[selSlot], ducker.actValues[selSlot], ducker.bypassValues[selSlot] };
        }

        public void SendDucker(int[] data)
        {
            Ducker ducker = device.ducker;
            // The slot is copied so the demo action writes its four values to the slot that was
            // sent.
            int slot = selSlot;
            MatrixPage.Send(command.CMD_Ducker(slot, data), () =>
            {
                ducker.thresValues[slot] = data[0];
                ducker.depthValues[slot] = data[1];
                ducker.actValues[slot] = data[2];
                ducker.bypassValues[slot] = data[3];
            }, UpdateAllData);
        }

        /// <summary>
        /// Priority of one source for the selected slot; a linked input pair takes the same priority.
        /// </summary>
        private void onPrioritySpinChange(object sender, int value, EQFragType etype, int itg, EventArgs e)
        {
            // This is a copy, so the model row changes only through the demo action of Send.
            int[] levels = (int[])device.ducker.arrLevel[selSlot].Clone();
            levels[itg] = value;
            // Only local inputs (itg below 12) are checked for a link. A linked partner at
            // GetLinkPos gets the same value, so both channels of the pair are sent with one
            // priority.
            if (itg < 12 && device.m_ChanelEdit[itg].link == 1)
            {
                levels[device.GetLinkPos(itg)] = value;
            }
            // CopyTo fills the existing row array instead of replacing it, so any other reference
            // to this row sees the new priorities.
            int[] row = device.ducker.arrLevel[selSlot];
            MatrixPage.Send(command.CMD_Duck_Priority(selSlot, levels), () => levels.CopyTo(row, 0), UpdateAllData);
        }

        private void Ducker_Load(object sender, RoutedEventArgs e)
        {
            // Paints once when the page loads, for the slot in selSlot.
            UpdateAllData();
        }
    }
}
