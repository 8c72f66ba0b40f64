/*
 * Sends and receives datagrams on one UDP multicast group through a shared singleton. init binds
 * the port, joins the group on the given local interface and starts a receive chain that raises
 * onReceiveEvent for every datagram not from the PC's own address; StartConnect then starts the
 * send, meter and optional ACK loops. Callers pass a command to the send loop by setting dymCMD
 * and sendCount and signalling lockEvent, while a periodic timer re-signals the current cmdList
 * entry and CheckResend repeats one command until its resendBuffer flag is cleared. Errors in the
 * loops call closeSocket, which clears conn so each while(conn) loop exits at its next check.
 */
using LanleVio.bean;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVio.Util
{
    public class DanteConn : BaseConn
    {
        /// <summary>
        /// Singleton instance, created on first call to getInstance.
        /// </summary>
        private static DanteConn connect = null;
        /// <summary>
        /// Used both as the group to join and, with the port below, as the destination of every
        /// send; the same port is also bound locally.
        /// </summary>
        public static String mulcaticastIP = "224.0.1.123";
        public static int mulcaticasPort = 9000;
        public const int RESEND_BUF_MAX = 10;
        
        public bool conn = false;
        public string pcAddress = "";
        public UdpClient client;
        private IPEndPoint groupEP;
        /// <summary>
        /// While true, SendACK skips sending and only polls every 2 s; set through FreshAckLock.
        /// </summary>
        public bool ackLock = false;
        /// <summary>
        /// Passed to CMD_STOP_METER by SendTimerMeter on every 6 s cycle, so a change applies from
        /// the next meter packet.
        /// </summary>
        public int timerFlag = 0;
        /// <summary>
        /// Auto-reset, so each Set releases SendDante for exactly one batch; created in init, and
        /// the notify methods do nothing before then because they check for null.
        /// </summary>
        private AutoResetEvent lockEvent;
        private AutoResetEvent timerEvent;
        /// <summary>
        /// Packet the send loop transmits next; each notify overwrites it, so only the latest
        /// command set before the loop wakes is sent.
        /// </summary>
        public byte[] dymCMD;
        public byte[] timerCmd;

        private CancellationTokenSource tokenSource;
        private CancellationToken token;
        /// <summary>
        /// Number of timer ticks that re-send the current entry before executeCmd starts posting a
        /// failure message.
        /// </summary>
        public int countMax = 6;//發送個數
        public int sendCount = 0;
        /// <summary>
        /// Delay before each copy in a batch; SendDante resets it to 100 after every batch, so a
        /// custom delay lasts one batch only.
        /// </summary>
        public int sleepTime = 100;

        private ObservableCollection<Device> devList;

        public List<byte[]> cmdList;

        public int curSendPos = 0;
        public int nextSendPos = 0;

        public int cmdType = 0;
        /// <summary>
        /// Counts timer ticks since the last reset; compared against countMax in executeCmd.
        /// </summary>
        public int repeatCount = 0;
        public Timer timer;
        public bool isLoadAll = false;

        /// <summary>
        /// Last packet sent for each value of its byte at offset 10, kept so Send_Check_Sum_Error
        /// can send it again.
        /// </summary>
        public Dictionary<byte, byte[]> CMD_TO_Current_Send_BS = new Dictionary<byte, byte[]>();

        /// <summary>
        /// Pending flag per command type; true while CheckResend is still waiting for that type to
        /// be cleared through changeBool.
        /// </summary>
        public Dictionary<int, bool> resendBuffer;
        public int maxResend = 20;
        public int curResend=0;
        public byte[] resendCmd;

        public int delayResendTime = 5000;//重發等待時間

        /// <summary>
        /// Only one resend watcher runs at a time; CheckResend checks this task before starting
        /// another.
        /// </summary>
        private Task CheckResend_Task;

        public void ResetDevList(ObservableCollection<Device> devList)
        {
            this.devList = devList;
        }
        public DanteConn()
        {
            cmdList = new List<byte[]>();
            resendBuffer = new Dictionary<int, bool>();
            // Pre-filling ids 0–199 lets getResendFlag read them; reading any other id that was
            // never written throws KeyNotFoundException, while writing one adds it.
            for (int i = 0; i < 200; i++)
            {
                resendBuffer.Add(i, false);
            }
        }

        private int Current_cmdType = 0;
        private byte[] Current_cmdDatas;
        public void changeBool(int id ,bool flag)
        {
            resendBuffer[id] = flag;
        }
        public bool getResendFlag(int id)
        {
            return resendBuffer[id];
        }

        public void ResetDelayTime(int time)
        {
            delayResendTime = time;
        }
        /// <summary>
        /// Repeats cmdDatas every time ms until resendBuffer[cmdType] is set false. If a watcher is
        /// already running, a call for the same type resets curResend to 0 and so extends its
        /// retries; a call for a different type is dropped. With maxResend 20 the pre-increment
        /// allows 19 resends (curResend 1 to 19); with time 5000 that is about 95 s, followed by a
        /// 6 s grace wait, after which a still-set flag posts message 592 to MainWindow.
        /// </summary>
        public void CheckResend(int cmdType,byte[] cmdDatas,int time)
        {
            if (CheckResend_Task != null)
            {
                if(!CheckResend_Task.IsCompleted)
                {
                    if (Current_cmdType == cmdType)
                    {
                        curResend = 0;
                    }
                    return;
                }
            }
            // Stored before the task starts so a concurrent call can compare its type against the
            // running watcher.
            Current_cmdType = cmdType;
            CheckResend_Task =Task.Factory.StartNew(() => {
                curResend = 0;
                delayResendTime = time;
                resendBuffer[cmdType] = true;
                try
                {
                    while (++curResend < maxResend)
                    {
                        var waitWatch = System.Diagnostics.Stopwatch.StartNew();
                        // Polls the flag every 1 ms so clearing it ends the wait at once rather
                        // than after the full delay.
                        while (waitWatch.ElapsedMilliseconds < delayResendTime)
                        {
                            Thread.Sleep(1);
                            if (resendBuffer[cmdType] == false)
                            {
                                break;
                            }
                        }
                        if (resendBuffer[cmdType])
                        {
                            NotifySendThread(cmdDatas);
                        }
                        else
                        {
                            return;
                        }
                    }
                    // A last wait of delayResendTime plus 1000 ms gives a reply to the final
                    // resend time to clear the flag before failure is reported.
                    var graceWatch = System.Diagnostics.Stopwatch.StartNew();
                    while (graceWatch.ElapsedMilliseconds < delayResendTime+1000)
                    {
                        Thread.Sleep(1);
                        if (!getResendFlag(cmdType))
                            return;
                    }
                    if (getResendFlag(cmdType))
                    {
                        // True unless another call reset curResend during the last pass.
                        if (curResend >= maxResend)
                        {
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 592, cmdType);
                        }
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("Resend cmd error==" + e.StackTrace.ToString());
                }
            });
        }

        /// <summary>
        /// 開啟定時發送
        /// </summary>
        public void executeMulTimer(int cmdType)
        {
            // Ticks every 800 ms, or 8000 ms for types 150–152; with countMax 10 and repeatCount
            // starting at 0, ticks 1–10 re-send and from tick 11 on every tick posts message 591
            // until the timer is disposed.
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 10;
            int TempTimerOut = 800;
            if (cmdType == 150 ||
                cmdType == 151 ||
                cmdType == 152
                )
            {
                TempTimerOut = 8000;
            }
            timer = new Timer(executeCmd, null, TempTimerOut, TempTimerOut);
        }

        /// <summary>
        /// 開啟定時發送
        /// 通过传入的时间来设置发送时间
        /// </summary>
        public void executeMulTimer(int cmdType,int CMax,int Time)
        {
            // First tick after 800 ms, then every Time ms, re-sending for CMax ticks.
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = CMax;
            timer = new Timer(executeCmd, null, 800, Time);
        }

        /// <summary>
        /// 開啟定時發送
        /// </summary>
        public void executeMulTimer(int cmdType, bool isLoadAll)
        {
            // isLoadAll makes executeCmd report failure to AllSaveWindow with message 595 instead
            // of MainWindow; ticks every 500 ms, or 5000 ms for types 150–152.
            this.isLoadAll = isLoadAll;
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 10;
            long tempTiemOut = 500;
            if (cmdType == 150 ||
                cmdType == 151 ||
                cmdType == 152
                )
            {
                tempTiemOut = 5000;
            }
            timer = new Timer(executeCmd, null, tempTiemOut, tempTiemOut);
        }
        /// <summary>
        /// 重发消息的缓存
        /// </summary>
        /// <param name="datas"></param>
        public void FreshResendCmd(byte[] datas)
        {
            resendCmd = datas;
        }
        public void executeMulLongTimer(int cmdType)
        {
            // First tick after 500 ms, then every 8 s, re-sending for 5 ticks.
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 5;
            timer = new Timer(executeCmd, null, 500L, 8000L);
        }

        public void executeMulLongTimer(int cmdType,long time)
        {
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 10;
            timer = new Timer(executeCmd, null, 500, time);
        }

        public void executeImportTimer(int cmdType)
        {
            // First tick after 500 ms, then every 800 ms, re-sending for 8 ticks.
            this.cmdType = cmdType;
            sendCount = 1;
            countMax = 8;
            timer = new Timer(executeCmd, null, 500, 800);
        }

        public void ResetCmdType(int cmdType)
        {
            this.cmdType = cmdType;
        }

        /// <summary>
        /// Timer callback. Does nothing while cmdList is empty; otherwise counts the tick and
        /// either re-sends cmdList[curSendPos] once through the send loop or, past countMax, posts
        /// the failure message for cmdType. curSendPos is not changed here, so each tick repeats
        /// the same entry.
        /// </summary>
        public void executeCmd(Object obj)
        {
            if (cmdList != null && cmdList.Count() > 0)
            {
                repeatCount++;
                if (repeatCount > countMax)
                {
                    if (isLoadAll)
                    {
                        CommonUtil.sendMsgWithoutData("AllSaveWindow", 500, 595, cmdType);
                    }
                    else
                    {
                        CommonUtil.sendMsgWithoutData("MainWindow", 500, 591, cmdType);
                    }
                }
                else
                {
                    if (cmdList != null && cmdList.Count > 0)
                    {
                        dymCMD = cmdList[curSendPos];
                        // sendCount is not set here, so the copy count left by the previous notify
                        // applies.
                        if (lockEvent != null) lockEvent.Set();
                    }
                }
            }
        }
        public void DestroyTimer()
        {
            timer.Dispose();
        }

        public static DanteConn getInstance()
        {
            if (connect == null)
            {
                connect = new DanteConn();
            }
           return connect;
        }
 
        public void init(string localIp)
        {
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;
            conn = true;
            pcAddress = localIp;
            lockEvent = new AutoResetEvent(false);

            if (String.IsNullOrEmpty(pcAddress))
            {
                System.Windows.MessageBox.Show("Pc Address is null");
            }

            try
            {
                groupEP = new IPEndPoint(IPAddress.Parse(mulcaticastIP), mulcaticasPort);
                client = new UdpClient(mulcaticasPort);
                // Joins the group on the adapter holding localIp; with an empty or invalid address
                // Parse throws into the catch, which logs and calls closeSocket.
                client.JoinMulticastGroup(IPAddress.Parse(mulcaticastIP), IPAddress.Parse(localIp));
                // Makes outgoing multicast leave through the same adapter that joined the group.
                client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Parse(localIp).GetAddressBytes());
                client.BeginReceive(new AsyncCallback(ReceiveCallback), client);
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("---进入异常---"+e.StackTrace.ToString());
                closeSocket();
            }
        }

        /// <summary>
        /// Starts the long-running loops on pool threads; init must run first because SendDante
        /// waits on lockEvent created there.
        /// </summary>
        public void StartConnect(bool isAck)
        {
            Task.Factory.StartNew(SendDante);
            Task.Factory.StartNew(SendTimerMeter);
            if(isAck)
                Task.Factory.StartNew(SendACK);
        }

        public void ReceiveDante()
        {
            client.BeginReceive(new AsyncCallback(ReceiveCallback), client);
        }

        /// <summary>
        /// Blocking receive loop. Receive overwrites groupEP with each sender's endpoint, and
        /// groupEP is also the destination used by every send.
        /// </summary>
        public void ReceiveSynDante()
        {
            try
            {
                while (conn)
                {
                    byte[] datas = client.Receive(ref groupEP);
                    String receiveAddress = groupEP.Address.ToString();
                    // The group echoes the PC's own sends back, so datagrams from pcAddress are
                    // dropped.
                    if (!receiveAddress.Equals(pcAddress))
                    {
                        if (onReceiveEvent != null)
                        {
                            onReceiveEvent(receiveAddress, datas, new EventArgs());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("進入接收異常====" + e.StackTrace);
                closeSocket();
            }
        }

        public delegate void onReceive(String ip, byte[] datas, EventArgs e);

        public event onReceive onReceiveEvent;

        //接收回调
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                UdpClient socket = (UdpClient)ar.AsyncState;
                IPEndPoint sender = (IPEndPoint)(socket.Client.LocalEndPoint);
                byte[] datas = socket.EndReceive(ar, ref sender);

                String receiveAddress = sender.Address.ToString();
                if (!receiveAddress.Equals(pcAddress))
                {
                    if (onReceiveEvent != null)
                    {
                        onReceiveEvent(receiveAddress, datas, new EventArgs());
                    }
                }

                IAsyncResult iar = socket.BeginReceive(ReceiveCallback, socket);
            }
            catch (Exception ex)
            {
                ConsoleUtil.Log("進入接收異常====" + ex.StackTrace);
                closeSocket();
            }
        }

        /// <summary>
        /// 重發命令
        /// </summary>
        /// <param name="CMD"></param>
        public void Send_Check_Sum_Error(byte CMD)
        {
            if (!CMD_TO_Current_Send_BS.ContainsKey(CMD))
                return;
            sendCount = 1;
            dymCMD = CMD_TO_Current_Send_BS[CMD];
            if (lockEvent != null) lockEvent.Set();
        }

        /// <summary>
        /// Waits for a signal, then sends sendCount copies of dymCMD, each after sleepTime ms.
        /// dymCMD is read on every copy, so a notify arriving mid-batch changes the remaining
        /// copies; packets must be at least 11 bytes because byte 10 is the record key.
        /// </summary>
        public void SendDante()
        {
            try
            {
                while (conn)
                {
                    lockEvent.WaitOne();
                    for (int i = 0; i < sendCount; i++)
                    {
                        Thread.Sleep(sleepTime);
                        CommonUtil.printAryByte("發送的命令===", dymCMD);
                        if (!CMD_TO_Current_Send_BS.ContainsKey(dymCMD[10]))
                        {
                            CMD_TO_Current_Send_BS.Add(dymCMD[10], dymCMD);
                        }
                        else
                        {
                            CMD_TO_Current_Send_BS[dymCMD[10]] = dymCMD;
                        }

                        if (client != null)
                            client.Send(dymCMD, dymCMD.Length, groupEP);
                    }
                    sleepTime = 100;
                }
            }
            catch (Exception e)
            {
                closeSocket();
                ConsoleUtil.Log(e.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Every 6 s sends the first 19 bytes of the meter packet built from timerFlag, regardless
        /// of the command queue.
        /// </summary>
        public void SendTimerMeter()
        {
            try
            {
                while (conn)
                {
                    Command command = Command.getInstance();
                    if (client != null)
                        client.Send(command.CMD_STOP_METER(timerFlag), 19, groupEP);
                    Thread.Sleep(6000);
                }
            }catch(Exception e)
            {
                closeSocket();
                ConsoleUtil.Log(e.StackTrace.ToString());
            }
        }

        public void setReleaseTimer(int flag,ref Device device)
        {
            timerFlag = flag;
            if(device!=null)
                device.MeterFlag = flag;
        }

        /// <summary>
        /// One copy of cmd at the current sleepTime.
        /// </summary>
        public void NotifySendThread(byte[] cmd)
        {
            sendCount = 1;
            dymCMD = cmd;
            if (lockEvent != null) 
                lockEvent.Set();
        }

        /// <summary>
        /// Three copies of cmd in one batch.
        /// </summary>
        public void NotifySendMulThread(byte[] cmd)
        {
            sendCount = 3;
            dymCMD = cmd;
            if (lockEvent != null) 
                lockEvent.Set();
        }

        public void NotifySendMulThread(byte[] cmd,int count)
        {
            sendCount = count;
            dymCMD = cmd;
            if (lockEvent != null) 
                lockEvent.Set();
        }

        /// <summary>
        /// Timer sets the delay before each copy for this batch only, since SendDante restores 100
        /// afterwards.
        /// </summary>
        public void NotifySendMulThread(byte[] cmd, int count,int Timer)
        {
            sleepTime = Timer;
            sendCount = count;
            dymCMD = cmd;
            if (lockEvent != null)
                lockEvent.Set();
        }

        /// <summary>
        /// While unlocked and the device list is non-empty, sends an ACK built from the first
        /// device, waits 1.5 s and posts message 106 to MainWindow, then waits 2 s, giving about a
        /// 3.5 s cycle; with no devices the cycle is 1 s plus 2 s.
        /// </summary>
        public void SendACK()
        {
            try
            {
                while (conn)
                {
                    if (!ackLock)
                    {
                        if (devList != null && devList.Count > 0)
                        {
                            Command command = Command.getInstance();
                            if (client != null)
                            {
                                ConsoleUtil.Log("发送dante Ack======" + devList[0].MeterFlag);
                                CommonUtil.printAryByte("发送dante Ack===", command.CMD_ACK(devList[0]));
                                client.Send(command.CMD_ACK(devList[0]), command.CMD_ACK(devList[0]).Length, groupEP);
                            }
                            Thread.Sleep(1500);
                            CommonUtil.sendMsgWithoutData("MainWindow", 500, 106, 0);
                        }
                        else
                        {
                            Thread.Sleep(1000);
                            ConsoleUtil.Log("ack null.....");
                        }
                    }
                    Thread.Sleep(2000);
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("發送ACK異常");
                ConsoleUtil.Log(e.StackTrace.ToString());
                closeSocket();
            }
        }

        /// <summary>
        /// Leaves the group, closes the socket, clears conn and posts message 589. A second call,
        /// such as from the receive callback failing after the close, throws on the closed socket
        /// and lands in the catch, which still clears conn.
        /// </summary>
        public void closeSocket()
        {
            try
            {
                if (client != null)
                {
                    client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, new MulticastOption(IPAddress.Parse(mulcaticastIP), IPAddress.Parse(pcAddress)));
                    if (client.Client.Connected) client.Client.Shutdown(SocketShutdown.Both);
                    client.Client.Close();
                    client.Client.Dispose();
                    conn = false;
                    ConsoleUtil.Log("正常關閉UdpSocket");
                    CommonUtil.sendMsgWithoutData("MainWindow", 500, 589, 0);
                }
                else
                {
                    conn = false;
                }
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("關閉異常----" + e.StackTrace.ToString());
                conn = false;
            }
        }

        public void FreshAckLock(bool ackLock)
        {
            this.ackLock = ackLock;
        }

        public void AddCmd(byte[] cmd)
        {
            cmdList.Add(cmd);
        }

        /// <summary>
        /// If pos is out of range dymCMD keeps its previous packet and the signal still sends that
        /// packet again.
        /// </summary>
        public void notifyExCmd(int pos)
        {
            sendCount = 1;
            if (pos < cmdList.Count)
            {
                dymCMD = cmdList[pos];
            }
            if (lockEvent != null) lockEvent.Set();
        }

        /// <summary>
        /// Resets the queue and position counters and disposes the timer; the timer field keeps
        /// pointing at the disposed timer.
        /// </summary>
        public void ClearAll()
        {
            isLoadAll = false;
            repeatCount = 0;
            curSendPos = 0;
            nextSendPos = 0;
            cmdList.Clear();
            if (timer != null)
                timer.Dispose();
        }

        /// <summary>
        /// On a background task: resets the tick count, stops the timer, waits time ms, sends the
        /// current entry once and starts a new executeMulTimer cycle. If no timer was ever created
        /// DestroyTimer throws, the catch logs it and nothing is sent.
        /// </summary>
        public void ReStartCMD(int time)
        {
            Task.Factory.StartNew(() => {
                try
                {
                    if (cmdList != null && cmdList.Count > 0)
                    {
                        repeatCount = 0;
                        DestroyTimer();
                        Thread.Sleep(time);
                        NotifySendThread(cmdList[curSendPos]);
                        executeMulTimer(cmdType);
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("RestartCMD Exception!~" + e.StackTrace.ToString());
                }
            });
        }

        /// <summary>
        /// Same sequence, but the new cycle carries isLoadAll so failure goes to AllSaveWindow.
        /// </summary>
        public void ReStartCMD(int time,bool isLoadAll)
        {
            Task.Factory.StartNew(() => {
                try
                {
                    if (cmdList != null && cmdList.Count > 0)
                    {
                        repeatCount = 0;
                        DestroyTimer();
                        Thread.Sleep(time);
                        NotifySendThread(cmdList[curSendPos]);
                        executeMulTimer(cmdType,isLoadAll);
                    }
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log("RestartCMD Exception!~" + e.StackTrace.ToString());
                }
            });
        }

        /// <summary>
        /// Also requires curSendPos to be inside cmdList before resending, and restarts with the
        /// import timing (500 ms, then 800 ms, 8 ticks).
        /// </summary>
        public void ReStartLongCMD(int time)
        {
            if (cmdList.Count() > 0)
            {
                Task.Factory.StartNew(() => {
                    try
                    {
                        if (cmdList != null && cmdList.Count > 0)
                        {
                            if(curSendPos< cmdList.Count)
                            {
                                repeatCount = 0;
                                DestroyTimer();
                                Thread.Sleep(time);
                                ConsoleUtil.Log("send cursendpos======" + curSendPos);
                                NotifySendThread(cmdList[curSendPos]);
                                executeImportTimer(cmdType);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ConsoleUtil.Log("RestartCMD Exception!~" + e.StackTrace.ToString());
                    }
                });
            }
        }
    }
}
