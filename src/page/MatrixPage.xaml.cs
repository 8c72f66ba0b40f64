/*
 * Shows and edits the routing matrix of the current device. The matrix is a 20 x 20 grid of
 * buttons, one per output row and source column, each painted from device.matrix.Status, plus one
 * gain slider for the last clicked point. Clicks and slider moves copy the affected row, change it
 * and pass it with its gains to SendMatrix. SendMatrix builds the command and hands it to the
 * static Send, which DuckerPage uses too. Send picks by Conn.mode whether the command goes out,
 * the page is only repainted, or the change is written into the model at once. Window message 500
 * repaints the grid or rebinds the device.
 */
using CommLibrary;
using LanleVio.bean;
using LanleVio.Util;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Matrix = LanleVio.bean.Matrix;

namespace LanleVio.page
{
    /// <summary>
    /// MatrixPage.xaml: the cross points of the outputs (rows OUT01-12, then the 8 network outputs)
    /// and the sources (columns IN01-12, then NET-IN01-08), Status[row][column] as GainPage reads it,
    /// and the gain of the last clicked point.
    /// </summary>
    public partial class MatrixPage : Page
    {
        /// <summary>
        /// Rows and columns of the grid: 12 local plus 8 network channels each.
        /// </summary>
        public const int MAX = 20;
        private Command command;
        private Device device;
        private DeviceManager devManager;
        private MessageReceiver m_MsgRecver;

        /// <summary>
        /// cells[r][c] is the button of output row r and source column c; initWidget fills the
        /// rows.
        /// </summary>
        private Button[][] cells = new Button[MAX][];
        private List<Label> rowLabels = new List<Label>();
        private List<Label> colLabels = new List<Label>();
        // the last clicked point
        private int selRow, selCol;

        public MatrixPage()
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
            m_MsgRecver = new MessageReceiver("MatrixPage");
            device = devManager.GetMainDev(devManager.curDevPos);
        }

        /// <summary>
        /// The first row names the sources, the first column the outputs.
        /// </summary>
        public void initWidget()
        {
            // An empty label fills the top-left corner before the column headers.
            gd_matrix.Children.Add(new Label());
            for (int c = 0; c < MAX; c++)
            {
                colLabels.Add(new Label());
                gd_matrix.Children.Add(colLabels[c]);
            }
            for (int r = 0; r < MAX; r++)
            {
                rowLabels.Add(new Label());
                gd_matrix.Children.Add(rowLabels[r]);
                cells[r] = new Button[MAX];
                for (int c = 0; c < MAX; c++)
                {
                    // The Tag packs row and column as r * MAX + c, so OUT03 x IN06 is 2 * 20 + 5 =
                    // 45; Cell_Click unpacks it.
                    cells[r][c] = new Button { Tag = r * MAX + c, Margin = new Thickness(1) };
                    cells[r][c].Click += Cell_Click;
                    gd_matrix.Children.Add(cells[r][c]);
                }
            }
        }

        public void initEvent()
        {
            gainSlider.OnKaCs_SliderValueChanged += onGainSliderValueChanged;
            m_MsgRecver.WndProc += WindowMsg_receiverWndProc;
            IsVisibleChanged += Visibility_Change_Event;
        }

        private void Visibility_Change_Event(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The current device may have changed while the page was hidden, so it is fetched
                // again before painting.
                device = devManager.GetMainDev(devManager.curDevPos);
                UpdateAllData();
            }
        }

        private void WindowMsg_receiverWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == 500)
            {
                COPYDATASTRUCT receiveFile = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                switch (receiveFile.preWph)
                {
                    case 78:
                    case 188:
                        // These sub-codes repaint the whole grid from the model.
                        UpdateAllData();
                        break;
                    case 90:
                        FreshNames();
                        break;
                    case 96:
                    case 190:
                    case 588:
                        // Rebinds to devManager.curDevice only while a device is selected
                        // (curDevPos not negative).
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
            for (int i = 0; i < MAX; i++)
            {
                colLabels[i].Content = i < 12 ? devManager.strChNames[i] : "NET-IN" + (i - 11).ToString("00");
                // Rows 0..11 use the names stored after the 12 input names in strChNames. Rows
                // 12..19 use STR_DANTE_OUT, so row 12 is NET-OUT01.
                rowLabels[i].Content = i < 12 ? devManager.strChNames[i + 12] : Tables.STR_DANTE_OUT[i - 12];
            }
        }

        /// <summary>
        /// Paints every point and the selected point's gain from the device's matrix.
        /// </summary>
        public void UpdateAllData()
        {
            Matrix matrix = device.matrix;
            FreshNames();
            for (int r = 0; r < MAX; r++)
            {
                for (int c = 0; c < MAX; c++)
                {
                    BrushUtil.FreshBtnColor(cells[r][c], matrix.Status[r][c], 6);
                }
            }
            // selRow and selCol start at 0, so before any click the slider shows the gain of the
            // top-left point.
            int gain = matrix.Gain[selRow][selCol];
            gainSlider.ValueNum = gain;
            // Gain is stored in 0.5 dB steps from -80 dB: 160 shows 0dB, 161 shows 0.5dB and 190
            // shows 15dB.
            tb_gain.Text = string.Format("{0}dB", 0.5 * gain - 80);
        }

        /// <summary>
        /// Flips the clicked point, and the linked partner input's point with it.
        /// </summary>
        private void Cell_Click(object sender, RoutedEventArgs e)
        {
            // This also moves the gain target, so a later slider move edits this point.
            int pos = Convert.ToInt16((sender as Button).Tag);
            selRow = pos / MAX;
            selCol = pos % MAX;
            // The row is copied so the model is not touched until Send decides to write it.
            int[] status = (int[])device.matrix.Status[selRow].Clone();
            status[selCol] = status[selCol] == 0 ? 1 : 0;
            if (selCol < 12 && device.m_ChanelEdit[selCol].link == 1)
            {
                // The partner takes the clicked point's new state rather than being flipped, so
                // both inputs of a pair end up equal even if they differed before.
                status[device.GetLinkPos(selCol)] = status[selCol];
            }
            // The gains go out unchanged. They are cloned so the demo action stores a fresh array,
            // not the model's own.
            SendMatrix(selRow, (int[])device.matrix.Gain[selRow].Clone(), status);
        }

        private void onGainSliderValueChanged(object sender, int value)
        {
            int[] gains = (int[])device.matrix.Gain[selRow].Clone();
            // Changes the gain of the last clicked point only; the row's on/off states are resent
            // unchanged.
            gains[selCol] = value;
            SendMatrix(selRow, gains, (int[])device.matrix.Status[selRow].Clone());
        }

        /// <summary>
        /// Sends one output's whole row; column 21 is the output's FBC gain.
        /// </summary>
        public void SendMatrix(int row, int[] gains, int[] status)
        {
            Matrix matrix = device.matrix;
            // The whole row goes in one command. Network output rows (row 12 and above) pass 0 as
            // the last argument instead of gains[21].
            Send(command.CMD_MATRIX(row, gains, status, row < 12 ? gains[21] : 0), () =>
            {
                // The sent arrays replace the model rows; both callers here pass fresh copies, so
                // the page keeps no reference to them.
                matrix.Gain[row] = gains;
                matrix.Status[row] = status;
            }, UpdateAllData);
        }

        /// <summary>
        /// Tag 0 clears the 12 x 12 local block, Tag 1 all points.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            int flag = Convert.ToInt16((sender as Button).Tag);
            Matrix matrix = device.matrix;
            Send(command.CMD_CLEAR_MATRIX(flag), () =>
            {
                // Tag 0 clears rows and columns 0..11, the local outputs by local inputs; any
                // other Tag clears all 20 x 20 points.
                int chNum = flag == 0 ? 12 : MAX;
                for (int i = 0; i < chNum; i++)
                {
                    for (int j = 0; j < chNum; j++)
                    {
                        matrix.Status[i][j] = 0;
                        // 160 is 0 dB on the scale UpdateAllData shows (0.5 * 160 - 80 = 0).
                        matrix.Gain[i][j] = 160;
                    }
                }
            }, UpdateAllData);
        }

        /// <summary>
        /// Sends a set command of this page or of DuckerPage. Connected, the model changes only
        /// through the reply; mode 0 without a link only repaints; in demo mode the change goes
        /// straight into the model and is repainted.
        /// </summary>
        public static void Send(byte[] cmd, Action demo, Action repaint)
        {
            Connect connect = Connect.getInstance();
            if (Conn.mode == 0)
            {
                // When connected, the command is only queued and nothing is repainted here.
                // Without a link, the repaint puts the unchanged model back into the controls.
                if (connect.conn)
                {
                    connect.NotifySendThread(cmd);
                }
                else
                {
                    repaint();
                }
            }
            else if (Conn.mode == 1)
            {
                // In mode 1 neither the demo action nor the repaint runs here.
                DanteConn.getInstance().NotifySendMulThread(cmd, 3);
            }
            else
            {
                // Any other mode writes the change before repainting, so the repaint shows it.
                demo();
                repaint();
            }
        }

        private void Matrix_Load(object sender, RoutedEventArgs e)
        {
            // Paints once when the page loads.
            UpdateAllData();
        }
    }
}
