/*
 * Keeps one TCP connection on port 5000 and drives it with background loops that run while conn is
 * true. init connects in the background through TryPing and reports the result by
 * onConnectStatusEvent. startTcpConn then starts a receive loop that raises onReceiveEvent, a send
 * loop and, when given a device list, a heartbeat loop. Callers hand commands to the send loop
 * with NotifySendThread, which stores dymCMD and signals lockEvent. CheckResend resends a command
 * until changeBool clears its resendBuffer flag, and otherwise alerts the main window. Any socket
 * error sets conn false, which ends the loops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    public class  Connect
    {
        #region 
        /// <summary>
        /// Set by startTcpConn(devList). SendACK reads the first device on every beat, so the list
        /// must not be empty while the heartbeat runs.
        /// </summary>
        private ObservableCollection<Device> devList;
        /// <summary>
        /// 临时devList
        /// </summary>
        private ObservableCollection<Device> tempDevList;
        private CancellationTokenSource endConnToken;
        private CancellationToken token;
        /// <summary>
        /// Set together with delayTime by the three-argument NotifySendThread and cleared after
        /// each send, so the extra wait applies to one send.
        /// </summary>
        public bool IsDelay = false;
        public bool conn = false;
        /// <summary>
        /// While true, SendACK skips both the heartbeat and the online-status notice but keeps
        /// polling every 2 seconds. FreshAckLock sets it.
        /// </summary>
        public bool ackLock = false;
        /// <summary>
        /// 延时时间
        /// </summary>
        private int delayTime;
        /// <summary>
        /// Created in init, so init must run before SendTcp waits on it. An AutoResetEvent lets one
        /// WaitOne through per Set, and several Sets before a wait collapse into one.
        /// </summary>
        private AutoResetEvent lockEvent;
        /// <summary>
        /// Filled in the constructor from CMD_ACK() without a device. SendACK sends the per-device
        /// CMD_ACK(devList[0]) instead.
        /// </summary>
        public byte[] HEART_CMD;  //心跳包
        /// <summary>
        /// Single-slot handoff to SendTcp. A second NotifySendThread before the loop wakes replaces
        /// the first command, so only the latest is sent.
        /// </summary>
        public byte[] dymCMD;
        /// <summary>
        /// 最大重发次数
        /// </summary>
        public int maxResend = 2;
        /// <summary>
        /// 当前重发的次数
        /// </summary>
        public int curResend = 0;
        /// <summary>
        /// 延迟多长时间重发
        /// </summary>
        public int delayResendTime = 5000;

        /// <summary>
        /// 發送線程休眠80毫秒再繼續
        /// </summary>
        public int sleepTime = 80;
        #endregion
        #region TCP/UDP Client Class
        /// <summary>
        /// The port initTcp asks TryPing to connect to.
        /// </summary>
        public const int TCP_PORT = 5000;  //med net客戶端port
        /// <summary>
        /// Replaced by each TryPing and set to null on failure or by closeSocket. The loops use it
        /// without a null check, so they must start only after a successful connect.
        /// </summary>
        private Socket tcpSocket;
        #endregion
        private Command command;
        private static Connect connect;

        #region 
        /// <summary>
        /// ip is the socket's remote address. datas holds exactly the bytes returned by one Receive
        /// call.
        /// </summary>
        public delegate void onReceive(string ip, byte[] datas, EventArgs e);
        public event onReceive onReceiveEvent;

        /// <summary>
        /// Raised with the current conn after each connect attempt and after closeSocket.
        /// </summary>
        public delegate void onConnectStatus(Boolean connStatus, EventArgs e);
        public event onConnectStatus onConnectStatusEvent;
        #endregion
        public Connect()
        {
            command = Command.getInstance();
            HEART_CMD = command.CMD_ACK();
            // Keys 0 to 19 start false, so getResendFlag works for those command types before any
            // CheckResend runs.
            resendBuffer = new Dictionary<int, bool>();
            for (int i = 0; i < 20; i++)
            {
                resendBuffer.Add(i, false);
            }
        }

        /// <summary>
        /// Lazily creates the shared instance. The constructor is public, so other instances can
        /// also exist.
        /// </summary>
        public static Connect getInstance()
        {
            if (connect == null)
            {
                connect = new Connect();
            }
            return connect;
        }

        public void init(string ip)
        {
            // TryPing runs on a pool task, so init returns before the outcome is known; the loops
            // should start only after onConnectStatusEvent reports true.
            Task.Factory.StartNew(() => initTcp(ip));
            lockEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// 初始化tcp
        /// </summary>
        public void initTcp(string ip)
        {
            // TryPing waits up to 1000 ms. conn mirrors its result, and the event reports it
            // whether or not the loops are started.
            if (TryPing(ip, TCP_PORT, 1000))  //test ping 5000
            {
                conn = true;
            }
            else
            {
                conn = false;
            }
            if (onConnectStatusEvent != null)
            {
                onConnectStatusEvent(conn, new EventArgs());
            }
        }

        /// <summary>
        /// Setting false makes a running CheckResend for that id stop at its next 100 ms check. An
        /// id outside 0-19 is added as a new key.
        /// </summary>
        public void changeBool(int id, bool flag)
        {
            resendBuffer[id] = flag;
        }

        public void startTcpConn()
        {
            // Starts only the receive and send loops, with no heartbeat. Both exit at once if conn
            // is still false.
            Task.Factory.StartNew(() => ReceiveTcp());
            Task.Factory.StartNew(() => SendTcp());
        }

        public void startTcpConn(ObservableCollection<Device> devList)
        {
            // Both fields refer to the same collection here. ResetDevlist later changes only
            // tempDevList.
            this.devList = devList;
            tempDevList = devList;
            Task.Factory.StartNew(() => ReceiveTcp());
            Task.Factory.StartNew(() => SendTcp());
            Task.Factory.StartNew(() => SendACK());
        }

        public void startDelayTcpConn()
        {
            Task taskA;
            // A task that only sleeps 3 seconds delays the three loops. devList must already be
            // set by an earlier startTcpConn(devList), otherwise SendACK throws and its catch sets
            // conn false.
            taskA = new Task(() => { System.Threading.Thread.Sleep(3000); });
            taskA.Start();
            Task.WhenAll(new Task[] { taskA }).ContinueWith((t) =>
            {

                Task.Factory.StartNew(() => ReceiveTcp());
                Task.Factory.StartNew(() => SendTcp());
                Task.Factory.StartNew(() => SendACK());
            });
        }
        /// <summary>
        /// 重新设置发送时间
        /// </summary>
        /// <param name="sleepTime"></param>
        public void resetSendTime(int sleepTime)
        {
            // SendTcp reads sleepTime on every pass, so the new gap applies from the next send.
            this.sleepTime = sleepTime;
        }
        /// <summary>
        /// 监听线程
        /// </summary>
        public void ReceiveTcp()
        {
            try
            {
                while (conn)
                {
                    // A new 8192-byte buffer is used on each pass. Receive blocks until data
                    // arrives, and one TCP read may hold part of a device message or several, so
                    // one event need not match one message.
                    byte[] buffer = new byte[8192];
                    int size = tcpSocket.Receive(buffer);
                    string IP = ((IPEndPoint)tcpSocket.RemoteEndPoint).Address.ToString();
                    // Receive returns 0 when the peer has closed the connection. That ends the
                    // loop and posts CONN_BREAK to the main window.
                    if (size > 0)
                    {
                        byte[] tem = new byte[size];
                        Array.Copy(buffer, 0, tem, 0, size);
                        if (onReceiveEvent != null)
                        {
                            onReceiveEvent(IP, tem, new EventArgs());
                        }
                    }
                    else
                    {
                        conn = false;
                        CommonUtil.sendMsgWithoutData("MainWindow", CommonUtil.MAIN_TRANS, CommonUtil.CONN_BREAK, 0);
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("Receive-TCP異常==" + e.StackTrace);
                // Exceptions, including those from a socket closed by closeSocket, also end the
                // loop and post CONN_BREAK.
                conn = false;
                CommonUtil.sendMsgWithoutData("MainWindow", CommonUtil.MAIN_TRANS, CommonUtil.CONN_BREAK, 0);
             }
        }

        /// <summary>
        /// 心跳包
        /// </summary>
        public void SendACK()
        {
            try
            {
                while (conn)
                {
                    if (!ackLock)
                    {
                        // Each beat sends CMD_ACK for the first device, waits 1.5 s and then asks
                        // the main window to refresh online status. With the 2 s sleep below,
                        // beats repeat about every 3.5 s.
                        tcpSocket.Send(command.CMD_ACK(devList[0]));
                        System.Threading.Thread.Sleep(1500);
                        //发送通知界面显示更新
                        CommonUtil.sendMsgWithoutData("MainWindow", CommonUtil.MAIN_TRANS, CommonUtil.COMM_ONLINE_STATUS, 0);
                    }
                    System.Threading.Thread.Sleep(2000);

                }
            }
            catch (Exception e)
            {
                // A failed heartbeat only clears conn. The other loops stop the next time they
                // check it.
                ConsoleUtil.Log("發送ACK異常");
                conn = false;
            }
        }

        public void ResetDevlist(ObservableCollection<Device> devList)
        {
            // Heartbeats keep using the devList given to startTcpConn.
            tempDevList = devList;
        }

        public void FreshAckLock(bool ackLock)
        {
            this.ackLock = ackLock;
        }

        public void SendTcp()
        {
            try
            {
                while (conn)
                {
                    // Blocks until NotifySendThread signals. conn is checked only between waits,
                    // so a loop parked here notices a dropped connection only after the next
                    // notify.
                    lockEvent.WaitOne();
                    //確保每條延时命令的单独发送
                    if (IsDelay)
                    {
                       // delayTime is added on top of sleepTime: with 500 and 80, the command goes
                       // out 580 ms after the wake-up.
                       System.Threading.Thread.Sleep(delayTime);
                    }
                    //訪問者發送後，確保下條命令每條命令發送間隔
                    System.Threading.Thread.Sleep(sleepTime);
                    CommonUtil.printAryByte("發送的命令===", dymCMD);
                    // Sends whatever dymCMD holds at this moment, which may be newer than the
                    // command whose notify woke the loop.
                    tcpSocket.Send(dymCMD);
                    IsDelay = false;
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("發送異常");
                conn = false;
            }
        }
        /// <summary>
        /// 重发操作
        /// </summary>
        /// <param name="cmdType"></param>
        /// <param name="cmdDatas"></param>
        public void CheckResend(int cmdType, byte[] cmdDatas, int time)
        {
            // Runs on its own task and returns at once. The local curResend hides the field; with
            // maxResend 2 the loop body runs once, so a command is resent at most once.
            Task.Factory.StartNew(() =>
            {
                int curResend = 0;
                //这个时间等硬件告诉我们
                delayResendTime = time;
                // Marks the command as pending; a reply path clears it with changeBool(cmdType,
                // false). The shared delayResendTime is also overwritten with time.
                resendBuffer[cmdType] = true;
                ConsoleUtil.Log("start to resend check");
                try
                {
                    while (++curResend < maxResend)
                    {
                        // Waits up to time ms in 100 ms steps and leaves early once the flag
                        // clears; time 3000 gives 30 steps.
                        for (int bg = 0; bg < time / 100; bg++)
                        {
                            System.Threading.Thread.Sleep(100);
                            if (!resendBuffer[cmdType])
                                break;
                        }
                        if (resendBuffer[cmdType])
                        {
                            //重发通知线程
                            NotifySendThread(cmdDatas);
                        }
                        else
                        {
                            ConsoleUtil.Log("break resend check");
                            return;
                        }
                    }
                    // After the resend pass, waits time + 1000 ms (4000 ms for 3000). If the flag
                    // is still set, it then posts COMM_RESEND_ERROR with cmdType as the low field.
                    System.Threading.Thread.Sleep(delayResendTime + 1000);
                    if (getResendFlag(cmdType))
                    {
                        if (curResend >= maxResend)
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", CommonUtil.MAIN_TRANS, CommonUtil.COMM_RESEND_ERROR, cmdType);
                            ConsoleUtil.Log("resend not success ...please try again");
                        }
                    }
                }
                catch (Exception e1)
                {
                    ConsoleUtil.Log("Resend cmd error==" + e1.StackTrace.ToString());
                }
            });
        }
        public bool getResendFlag(int id)
        {
            // Throws KeyNotFoundException for an id that was never stored; ids 0-19 exist from the
            // constructor.
            return resendBuffer[id];
        }
        /// <summary>
        /// 缓存重发的值
        /// </summary>
        public Dictionary<int, bool> resendBuffer;
        /// <summary>
        /// 重发的
        /// </summary>
        public byte[] resendCmd;

        /// <summary>
        /// 发送命令给发送线程
        /// </summary>
        /// <param name="cmd"></param>
        public void NotifySendThread(byte[] cmd)
        {
            // The command is stored before Set because SendTcp reads dymCMD right after it wakes.
            dymCMD = cmd;
            lockEvent.Set();
        }
        /// <summary>
        /// 发送命令给发送线程
        /// </summary>
        /// <param name="cmd"></param>
        public void NotifySendThread(byte[] cmd,bool IsDelay,int delayTime)
        {
            // The fields are written before Set so that SendTcp sees them when it wakes. They are
            // shared, so a plain NotifySendThread that arrives before that send also gets the
            // delay.
            this.IsDelay = IsDelay;
            this.delayTime = delayTime;
            dymCMD = cmd;
            lockEvent.Set();
        }
        public int sendTime;

        public Socket getSocket()
        {
            return tcpSocket;
        }
        /// <summary>
        /// 关闭Socket
        /// </summary>
        public void closeSocket()
        {
            try
            {
                // Shutdown is tried only on a connected socket. Close and Dispose then make the
                // blocked receive loop throw, and conn false stops the others.
                if (tcpSocket != null)
                {
                    if (tcpSocket.Connected)
                    {
                        tcpSocket.Shutdown(SocketShutdown.Both);
                    }
                    tcpSocket.Close();
                    tcpSocket.Dispose();
                    tcpSocket = null;
                    conn = false;
                    ConsoleUtil.Log("正常關閉tcpSocket");
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log(e.StackTrace.ToString());
                conn = false;
            }
            finally
            {
                // Listeners get conn in every case, even when no socket existed and conn kept its
                // earlier value.
                if (onConnectStatusEvent != null)
                {
                    onConnectStatusEvent(conn, new EventArgs());
                }
            }
        }

        /// <summary>
        /// 通过socket连接判断设备是否连接通
        /// </summary>
        /// <param name="strIpAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="nTimeoutMsec"></param>
        /// <returns></returns>
        private Boolean TryPing(string strIpAddress, int intPort, int nTimeoutMsec)
        {
            try
            {
                // Any earlier socket is closed first, so a reconnect replaces it.
                if (tcpSocket != null)
                {
                    tcpSocket.Close();
                }
                tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                tcpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                tcpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                IAsyncResult asyncResult = tcpSocket.BeginConnect(strIpAddress, intPort, null, null);
                // isConn is only logged. Connected decides the result, and when it is false the
                // socket is closed and set to null.
                bool isConn = asyncResult.AsyncWaitHandle.WaitOne(nTimeoutMsec, true);
                ConsoleUtil.Log("try ping flag======"+isConn.ToString());
                if (!tcpSocket.Connected)
                {
                    tcpSocket.Close();
                    tcpSocket = null;
                    return false;
                }
                return true;
            }
            catch
            {
                // Errors such as an unparsable address also close the socket and return false.
                if (tcpSocket != null)
                {
                    tcpSocket.Close();
                    tcpSocket = null;
                }
                return false;
            }
        }
    }
}
