/*
 * Finds devices on the local IPv4 network by broadcasting UDP probes and reporting every datagram
 * that comes back. The caller calls initSocket, subscribes to the events, then calls start. start
 * runs a receiving task and a sending task over one shared socket. A cancellation timer armed in
 * initSocket closes the sockets after 2200 ms. Closing the socket makes the blocked receive throw,
 * which ends the receiver loop, and then onEndScanEvent is raised. The HAF11 members form a second
 * probe path on port 48899, but initSocket and start never call them.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using LanleVio.DAL;

namespace LanleVio.Util
{
    /// <summary>
    /// Single shared instance; the socket fields and the cancellation source live here and are
    /// replaced on each initSocket call.
    /// </summary>
    class ScannerUtil
    {
        /// <summary>
        /// Supplies the local IP that both sockets bind to.
        /// </summary>
        private DeviceManager devManager;

        private Socket udpSock_IP210 = null;
        private EndPoint remotePoint_IP210 = null;
        private const int Port_IP210 = 8000;
        /// <summary>
        /// Read only when initIP120 or initHAF11 builds its endpoint, so changing it affects only
        /// sockets created afterwards.
        /// </summary>
        public static string broadcastIP = "255.255.255.255";

        /// <summary>
        /// Bound to port 48899 both locally and remotely, so probes and replies share one port
        /// number.
        /// </summary>
        private Socket udpSock_HAF11 = null;
        private const string Chek_CMD_HF11   = "HF-A11ASSISTHREAD";
        private const int Port_HAF11 = 48899;
        private EndPoint remotePoint_HAF11 = null;

        //取消對象類
        private CancellationTokenSource endConnToken = null;
        //取消該對象的通知令牌實例
        private CancellationToken token;


        public byte[] lanData;

        /// <summary>
        /// Raised once per received datagram with the sender address, the payload trimmed to its
        /// real length, and empty EventArgs.
        /// </summary>
        public delegate void onDeviceScan(string ip, byte[] data, EventArgs e);
        public event onDeviceScan onUDPScanEvent;

        /// <summary>
        /// Raised from the cancellation callback after the sockets are closed, on the timer's
        /// thread rather than the caller's.
        /// </summary>
        public delegate void onEndScan(EventArgs e);
        public event onEndScan onEndScanEvent;
        public static ScannerUtil scanner;

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static ScannerUtil getInstance()
        {
            if (scanner == null)
            {
                scanner = new ScannerUtil();
            }
            return scanner;
        }

        private ScannerUtil()
        {
            devManager = DeviceManager.getInstance();
        }

        public void setLanData(byte[] data) { 
           this.lanData = data;
        }

        /// <summary>
        /// Must run before start, because start reads endConnToken.Token and would fail on a null
        /// source.
        /// </summary>
        public void initSocket()
        {
            initCancellationToken();//must init cancellationTokensource first.
            initIP120();
        }

        /// <summary>
        /// The 2200 ms countdown begins here, not in start, so a delay between initSocket and start
        /// shortens the scan.
        /// </summary>
        public void initCancellationToken()
        {
            endConnToken = new CancellationTokenSource();
            endConnToken.CancelAfter(2200);
            //取消事件注冊
            endConnToken.Token.Register(() =>
            {
                // If Shutdown or Close throws, the exception is logged, and the finally block
                // still reports the end of the scan.
                try
                {
                    if (udpSock_IP210 != null)
                    {
                        udpSock_IP210.Shutdown(SocketShutdown.Both);
                        udpSock_IP210.Close();
                    }
                    if (udpSock_HAF11 != null)
                    {
                        udpSock_HAF11.Shutdown(SocketShutdown.Both);
                        udpSock_HAF11.Close();
                    }
                }
                catch (Exception ex)
                {
                    ConsoleUtil.Log("--------關閉Socket異常----" + ex.StackTrace.ToString());
                }
                finally
                {
                    if (onEndScanEvent != null)
                    {
                        onEndScanEvent.Invoke(new EventArgs());
                    }
                }
            });
        }

        /// <summary>
        /// The token only stops a task that has not started yet; once running, the loops end only
        /// when the timeout closes the socket or an exception occurs.
        /// </summary>
        public void start()
        {
            //任務超時， 直接關閉socket
            token = endConnToken.Token; //參數數據實體初始化
            //任務結束，T1, T2的Socket都會關閉
            Task.Factory.StartNew(recIP120, token);
            // Both tasks use udpSock_IP210 at the same time, one sending and one receiving.
            Task.Factory.StartNew(sendIP120, token);
        }

        
        public void initIP120()
        {
            udpSock_IP210 = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            // Binding to fixed port 7999 means a second scanner on the same address fails here
            // until the earlier socket is closed.
            var localEp = new IPEndPoint(IPAddress.Parse(devManager.localIp), 7999);
            udpSock_IP210.Bind(localEp);
            // Required before SendTo may target 255.255.255.255.
            udpSock_IP210.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast,1);

            IPEndPoint point = new IPEndPoint(IPAddress.Parse(broadcastIP), Port_IP210);

            remotePoint_IP210 = (EndPoint)point;
        }

        public void initHAF11()
        {
            udpSock_HAF11 = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            var localEp = new IPEndPoint(IPAddress.Parse(devManager.localIp), Port_HAF11);
            udpSock_HAF11.Bind(localEp);
            udpSock_HAF11.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

            IPEndPoint point = new IPEndPoint(IPAddress.Parse(broadcastIP), Port_HAF11);

            remotePoint_HAF11 = (EndPoint)point;
        }

        /// <summary>
        /// Sends five probes 80 ms apart, about 400 ms in total, well inside the 2200 ms window, so
        /// the receiver has time left for late replies.
        /// </summary>
        public void sendIP120()
        {
            try
            {
                int i = 0;
                while (i < 5)
                {
                    Thread.Sleep(80);
                    if (udpSock_IP210 != null)
                    {
                        byte[] checkByte = { 0x01, 0x02, 0x00, 0x0c, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0xff, 0xff };
                        udpSock_IP210.SendTo(checkByte, checkByte.Length, SocketFlags.None, remotePoint_IP210);

                        ConsoleUtil.Log("sendIP120 UDP數據包");
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                ConsoleUtil.Log("--------發送異常----" + ex.StackTrace.ToString());
            }
        }



        /// <summary>
        /// Sends two probes one second apart, about 2000 ms, which almost fills the 2200 ms window
        /// if run under the same timer.
        /// </summary>
        public void sendHAF11()
        {
            try
            {
                int i = 0;
                ConsoleUtil.Log("sendHAF11 UDP數據包");
                while (i < 2)
                {
                    Thread.Sleep(1000);
                    if (udpSock_HAF11 != null)
                    {
                        byte[] sendData = Encoding.ASCII.GetBytes(Chek_CMD_HF11);
                        udpSock_HAF11.SendTo(sendData, sendData.Length, SocketFlags.None, remotePoint_HAF11);
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                ConsoleUtil.Log("--------發送異常----" + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Loops until ReceiveFrom throws, normally because the cancellation callback closed the
        /// socket, and the throw is logged as a receive error.
        /// </summary>
        public void recIP120()
        {
            try
            {
                while (true)
                {
                    // A new 1024-byte buffer and a new endpoint are made for each datagram, so
                    // earlier payloads handed to subscribers are never overwritten.
                    byte[] recData = new byte[1024];
                    EndPoint recPoint = new IPEndPoint(IPAddress.Any, 0);
                    int recLen = udpSock_IP210.ReceiveFrom(recData, ref recPoint);
                    byte[] recData1 = new byte[recLen];
                    // Copies only the received bytes; for example, a 20-byte reply yields a
                    // 20-element array, not 1024.
                    Array.Copy(recData, recData1, recLen);
                    printAryByte("IP210 data receive ", recData1);

                    if (onUDPScanEvent != null)
                    {
                        IPEndPoint reIp210 = recPoint as IPEndPoint;
                        IPAddress currentIp = reIp210.Address;
                        onUDPScanEvent.Invoke(currentIp.ToString(), recData1, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleUtil.Log("--------接收異常----" + ex.StackTrace.ToString());
            }

        }


        public void recHAF11()
        {
            try
            {
                while (true)
                {
                    byte[] recData = new byte[1024];
                    ConsoleUtil.Log("========recIP120===");
                    // ReceiveFrom overwrites remotePoint_HAF11 with the sender's endpoint, and
                    // sendHAF11 sends to that same field.
                    int recLen = udpSock_HAF11.ReceiveFrom(recData, ref remotePoint_HAF11);
                    byte[] recData1 = new byte[recLen];
                    Array.Copy(recData, recData1, recLen);
                    printAryByte("haf11 data receive ", recData1);

                    if (onUDPScanEvent != null)
                    {
                        onUDPScanEvent.Invoke(remotePoint_HAF11.ToString(), recData1, new EventArgs());
                    }

                    ConsoleUtil.Log("========receive port===" + remotePoint_HAF11.ToString());
                }
            }
            catch (Exception ex)
            {
                ConsoleUtil.Log("--------接收異常----" + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Logs the prefix, the length and hyphen-separated hex; for example, bytes 0x01, 0xAB give
        /// "-------- X data length 2  01-AB".
        /// </summary>
        public static void printAryByte(string prestr, byte[] mdata)
        {
            string str = string.Format("{0} data length {1}", prestr, mdata.Length);

            str = str + "  " + BitConverter.ToString(mdata);

            ConsoleUtil.Log("--------" + str);
        }

    }


}
