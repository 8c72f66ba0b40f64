/*
 * Sends and receives datagrams on the UDP multicast group given by mulcaticastIP and
 * mulcaticasPort. init joins the group on the local interface and sets conn. StartConnect then
 * runs a blocking receive loop and a send loop that last while conn is true. Datagrams from any
 * address other than pcAddress reach onReceiveEvent, so the PC's own multicast echoes are dropped.
 * Commands reach the send loop through NotifySendThread, which stores dymCMD and signals
 * lockEvent, and each one goes to the group endpoint. ReceiveDante starts a callback-driven
 * receive chain as an alternative to the loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LanleVio.bean;
namespace LanleVio.Util
{
    /// <summary>
    /// 开启两条线程收发命令
    /// </summary>
    public class Dante2
    {
        private static Dante2 connect;

        /// <summary>
        /// 用于接收发送的组播IP
        /// </summary>
        public static string mulcaticastIP = "239.254.50.123";
        /// <summary>
        /// 用于接收发送的组播端口
        /// </summary>
        public static int mulcaticasPort = 9000;


        public UdpClient client;

        /// <summary>
        /// IPEndPoint也要封包
        /// </summary>
        private IPEndPoint groupEP;

        /// <summary>
        /// true:已经连接,false:已经断开
        /// </summary>
       private bool conn = false;

        /// <summary>
        /// Created in init. SendDante waits on it, so init must run before StartConnect.
        /// </summary>
        private AutoResetEvent lockEvent;

        public byte[] dymCMD;

        /// <summary>
        /// client的IPAddress
        /// </summary>
        public string pcAddress = "";

        private CancellationTokenSource tokenSource;

        private CancellationToken token;
        public Dante2()
        {
        }

        public static Dante2 getInstance()
        {
            if (connect == null)
            {
                connect = new Dante2();
            }
            return connect;
        }

        public void init(String localIp)
        {
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;
            // conn is set true before socket setup and is reset to false only if that setup
            // throws.
            conn = true;
            pcAddress = localIp;
            lockEvent = new AutoResetEvent(false);
            // An empty address only raises a message box here. IPAddress.Parse(localIp) below then
            // throws, and the catch clears conn.
            if (string.IsNullOrEmpty(pcAddress))
            {
                System.Windows.MessageBox.Show("Pc Address is null");
            }

            //配置IP和端口
            try
            {

                //注册组播
                groupEP = new IPEndPoint(IPAddress.Parse(mulcaticastIP), mulcaticasPort);
                // Binds the client to the multicast port on every local interface, then joins the
                // group through the interface whose address is localIp.
                client = new UdpClient(mulcaticasPort);
                client.JoinMulticastGroup(IPAddress.Parse(mulcaticastIP), IPAddress.Parse(localIp));
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("------" + e.ToString());
                conn = false;
            }
        }

        public void StartConnect()
        {
            Task.Factory.StartNew(() => ReceiveSynDante());
            Task.Factory.StartNew(() => SendDante());
        }

        public void ReceiveDante()
        {
            // Starts the callback chain; each ReceiveCallback arms the next receive.
            if (client != null)
                client.BeginReceive(new AsyncCallback(ReceiveCallback), client);
        }

        public void ReceiveSynDante()
        {
            try
            {
                while (conn)
                {
                    IPEndPoint remoteEP = null;
                    // Blocks until a datagram arrives and fills remoteEP with its sender.
                    Byte[] receiveBytes = client.Receive(ref remoteEP);
                    String IP = remoteEP.Address.ToString();
                    // Datagrams sent from this PC's own address are skipped.
                    if (IP != pcAddress)
                    {

                        if (onReceiveEvent != null)
                        {
                            onReceiveEvent(IP, receiveBytes, new EventArgs());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("進入接收異常");
                ConsoleUtil.Log(e.ToString());
                // Closing the client in closeSocket makes Receive throw, which lands here and ends
                // the loop.
                conn = false;
            }
        }
        /// <summary>
        /// 异步接收数据
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                client = (UdpClient)ar.AsyncState;
                IPEndPoint IPRemote = (IPEndPoint)client.Client.LocalEndPoint;
                //这里面取消息，不是以前组播
                byte[] receiveBytes = client.EndReceive(ar, ref IPRemote);
                String IP = IPRemote.Address.ToString();
                if (IP != pcAddress)  //取出非本设备发出的IP 
                {
                    if (onReceiveEvent != null)
                    {
                        onReceiveEvent(IP, receiveBytes, new EventArgs());
                    }
                }
                // The next receive is armed only after a successful pass; an exception ends the
                // chain.
                client.BeginReceive(new AsyncCallback(ReceiveCallback), client);
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("進入接收異常");
                e.ToString();
            }
        }

        public void SendDante()
        {
            try
            {
                while (conn)
                {
                    lockEvent.WaitOne();
                    CommonUtil.printAryByte("發送的命令===", dymCMD);
                    // Every command goes to the group endpoint, not to a single device.
                    client.Send(dymCMD, dymCMD.Length, groupEP);
                }
            }
            catch (Exception e)
            {
                conn = false;
                e.ToString();
            }
        }


        /// <summary>
        /// 发送命令给发送线程
        /// </summary>
        /// <param name="cmd"></param>
        public void NotifySendThread(byte[] cmd)
        {
            dymCMD = cmd;

            lockEvent.Set();
        }

        /// <summary>
        /// 关闭Socket
        /// </summary>
        public void closeSocket()
        {
            try
            {
                if (client != null)
                {
                    // Closing the underlying socket ends a blocked ReceiveSynDante through its
                    // exception handler.
                    if (client.Client.Connected) client.Client.Shutdown(SocketShutdown.Both);
                    client.Client.Close();
                    client.Client.Dispose();
                    client = null;
                    conn = false;
                    ConsoleUtil.Log("正常關閉UdpSocket");
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("關閉異常");
                conn = false;
            }
            finally
            {
            }
        }

        #region

        public delegate void onReceive(string ip, byte[] datas, EventArgs e);
        public event onReceive onReceiveEvent;

        #endregion

    }
}
