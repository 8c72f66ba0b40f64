/*
 * Wraps one UdpClient that talks to the matrix by broadcast on port 8000. init binds the client to
 * the PC's own address and starts an asynchronous receive chain. StartConnect launches a
 * background sender task, and the Notify methods hand that task a command and a repeat count.
 * Received datagrams are raised through onReceiveEvent, with the sender's address, on a
 * thread-pool thread rather than the caller's. The sender task and the Notify callers share
 * dymCMD, count and lockEvent, so init must run before StartConnect or any Notify call.
 * closeSocket clears conn, which ends both loops.
 */
using LanleVio.Util;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVio.util
{
    class UdpConn
    {
        public static string mulcaticastIP = "255.255.255.255";   //组播IP地址
        public static int mulcaticasPort = 8000; //组播端口号

        /// <summary>
        /// Shared instance handed out by getInstance; the constructor is public, so other instances
        /// with their own socket can still be created.
        /// </summary>
        private static UdpConn connect;
        public delegate void onReceive(String ip, byte[] datas, EventArgs e);
        public UdpClient client = null;
        /// <summary>
        /// 连接状态
        /// </summary>
        private bool conn = false;

        /// <summary>
        /// 监听Udp的ip地址
        /// </summary>
        public string pcAddress = "";
        private IPEndPoint groupEP = null;
        /// <summary>
        /// Signal between the Notify methods and SendDante: each Set releases one WaitOne and then
        /// resets, so two Sets before the sender wakes give a single round using the latest dymCMD
        /// and count.
        /// </summary>
        private AutoResetEvent lockEvent;
        public byte[] dymCMD;
        private int count = 0;
        private readonly object sendLock = new object();

        public event onReceive onReceiveEvent;
        private CancellationTokenSource tokenSource;
        private CancellationToken token;

        public UdpConn()
        {
        }
        public static UdpConn getInstance()
        {
            if (connect == null)
            {
                connect = new UdpConn();
            }
            return connect;
        }
        /// <summary>
        /// 開啟監聽 用於接受硬件發過來的數據
        /// </summary>
        /// <param name="localIp">本地PC地址</param>
        public void init(String localIp)
        {
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;
            conn = true;
            pcAddress = localIp;
            lockEvent = new AutoResetEvent(false);
            // The message box does not stop init: a null or empty address then makes
            // IPAddress.Parse throw, which is logged below and leaves client as it was (null on
            // first use), so later sends are skipped.
            if (string.IsNullOrEmpty(pcAddress))
            {
                System.Windows.MessageBox.Show("Pc Address is null");
            }
            try
            {
                // Every command goes to this endpoint, which reaches all hosts on the local
                // network at port 8000.
                groupEP = new IPEndPoint(IPAddress.Parse(mulcaticastIP), mulcaticasPort);
                //只監聽ip地址為pcaddress 的端口8000
                //所有發往本地8000端口的UDP數據都會被這個Client接收到，接收是在BeginReceive()之後開始的，
                //收到數據後由ReceiveCallback()回調函數執行後續的處理
                client = new UdpClient(new IPEndPoint(IPAddress.Parse(pcAddress), 8000));
                // The first datagram is handled by ReceiveSynDante, which hands every later one to
                // ReceiveCallback.
                client.BeginReceive(ReceiveSynDante, client);
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("------" + e.ToString());
            }
        }

        /// <summary>
        /// 發送數據
        /// </summary>
        public void StartConnect()
        {
            // SendDante blocks on lockEvent for its whole life, so it needs a task of its own;
            // call this once per init.
            Task.Factory.StartNew(SendDante);
            //thread 的 new action 是用於循環發送命令給硬件用於監聽用的 ;connect自己發一個udp包用於監聽 
        }
        /// <summary>
        /// 接收數據 同步調用並開啟線程回調
        /// </summary>
        public void ReceiveDante()
        {
            if (client != null)
                //這個異步會自動開啟線程
                client.BeginReceive(ReceiveCallback, client);
        }

        /// <summary>
        /// 被動接收udp的數據回調-- 异步开启线程监听client收到的数据
        /// </summary>
        /// <param name="ar"></param>
        public void ReceiveSynDante(IAsyncResult ar)
        {
            try
            {
                if (conn)
                {
                    UdpClient client = (UdpClient)ar.AsyncState;
                    IPEndPoint ep = (IPEndPoint)client.Client.LocalEndPoint;
                    //這個receiveBytes是硬件發過來的數據
                    byte[] receiveBytes = client.EndReceive(ar, ref ep); //接收broadcast来的所有数据
                    string ip = ep.Address.ToString();
                    if (ip != pcAddress)
                    {
                        if (onReceiveEvent != null)
                        {
                            //將硬件上的數據傳過來
                            //将数据进行解析
                            onReceiveEvent(ip, receiveBytes, new EventArgs());
                            //當接到硬件传來的数据时的回調
                        }
                    }
                    IAsyncResult result = client.BeginReceive(ReceiveCallback, client);
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log(e.StackTrace.ToString());
                e.ToString();
            }
        }


        /// <summary>
        /// 接受UDP回來的數據
        /// </summary>
        /// <param name="ar"></param>
        void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                UdpClient client = (UdpClient)ar.AsyncState;
                IPEndPoint ep = (IPEndPoint)client.Client.LocalEndPoint;
                //這個receiveBytes是硬件發過來的數據
                byte[] receiveBytes = client.EndReceive(ar, ref ep); //接收broadcast来的所有数据
                string ip = ep.Address.ToString();
                // Datagrams whose sender is the PC itself, such as its own broadcasts coming back,
                // are dropped; everything else is passed on.
                if (ip != pcAddress)
                {
                    if (onReceiveEvent != null)
                    {
                        //將硬件上的數據傳過來
                        //将数据进行解析
                        onReceiveEvent(ip, receiveBytes, new EventArgs());
                        //當接到硬件传來的数据时的回調
                    }
                }
                // Rearming after each datagram keeps one receive pending; an exception above,
                // including the ObjectDisposedException after closeSocket, ends the chain.
                client.BeginReceive(ReceiveCallback, client);//開啟異步回調
            }
            catch (Exception e)
            {
                ConsoleUtil.Log(e.StackTrace.ToString());
                e.ToString();
            }
        }
        /// <summary>
        /// 發送函數 - 發送數據給硬件
        /// </summary>
        public void SendDante()
        {
            try
            {
                while (conn)
                {
                    //A:阻塞主线程，等待UI线程发出一个Set 唤起信号，接下来得执行发送线程
                    lockEvent.WaitOne();
                    byte[] cmd;
                    int n;
                    lock (sendLock)
                    {
                        cmd = dymCMD;
                        n = count;
                    }

                    for (int i = 0; i < n; i++)
                    {
                        // The pause comes before every send, so count 3 sends three copies at
                        // about 80, 160 and 240 ms after the wake-up, and count 0 sends nothing.
                        Thread.Sleep(80);
                        //上面的睡眠意味着要睡眠80ms，发一次，发送次搜取决于外层传的参数
                        printAryByte("發送的命令===", cmd);
                        if (client != null)
                        {
                            client.Send(cmd, cmd.Length, groupEP);
                        }
                    }
                    //B: 在可以发送时阻塞自身，等待UI线程发出Set 唤起事件，继续A循环
                }
            }
            catch (Exception e)
            {
                // Any send failure, or a null lockEvent when init was never called, ends the
                // sender task; StartConnect must run again to resume.
                conn = false;
                ConsoleUtil.Log("发送异常=====" + e.StackTrace.ToString());
            }
        }
        /// <summary>
        /// 发送多参数命令
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="count"></param>
        public void NotifySendMulThread(byte[] cmd, int count)
        {
            // Both fields are written before Set so the woken sender reads this command and count.
            lock (sendLock)
            {
                this.count = count;
                dymCMD = cmd;
            }
            //应该是发送了一个信号，在阻塞自身后收到信号跳出阻塞
            lockEvent.Set();
        }
        /// <summary>
        /// 发送单参数命令
        /// </summary>
        public void NotifySendThread(byte[] cmd)
        {
            lock (sendLock)
            {
                count = 1;
                dymCMD = cmd;
            }
            lockEvent.Set();
        }



        /// <summary>
        /// The send loop is woken so that it sees the cleared conn and ends; client becomes null, so
        /// a fresh init is needed before sending again.
        /// </summary>
        public void closeSocket()
        {
            try
            {
                if (client != null)
                {
                    if (client.Client.Connected) client.Client.Shutdown(SocketShutdown.Both);
                    client.Client.Close();
                    client.Client.Dispose();
                    client = null;
                    conn = false;
                    lockEvent.Set();
                    ConsoleUtil.Log("正常關閉StaticUdpSocket");
                }
            }
            catch (Exception)
            {
                ConsoleUtil.Log("關閉異常");
                conn = false;
            }
            finally
            {
            }

        }
        /// <summary>
        /// Log表格数据
        /// </summary>
        /// <param name="prestr"></param>
        /// <param name="mdata"></param>
        static public void printAryByte(String prestr, byte[] mdata)
        {
            // Logs the prefix, the length and the bytes as hyphen-separated hex pairs, for example
            // 01-A0-FF; a null array throws on mdata.Length.
            string strMsg;
            strMsg = String.Format("{0} data length {1}", prestr, mdata.Length);
            strMsg += "  " + BitConverter.ToString(mdata);
            ConsoleUtil.Log("--------" + strMsg);
        }
    }
}
