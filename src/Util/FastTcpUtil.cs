/*
 * Short TCP session MainWindow opens to every IP answering the standalone scan. init starts the
 * connect to the device's control port, startTcpConn sends the read-all-info request (as the TCP
 * refresh does) and raises onFastReceiveEvent for every received chunk, until the device closes the
 * link or sends nothing for READ_TIMEOUT ms. The session then closes its socket and raises
 * onFastEndEvent with the number of sessions finished so far, failed connects included.
 */
using LanleVio.Util;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVio.util
{
    class FastTcpUtil
    {
        public delegate void FastReceive(string ip, byte[] datas, EventArgs e);
        public event FastReceive onFastReceiveEvent;
        public delegate void FastEnd(int count, EventArgs e);
        public event FastEnd onFastEndEvent;

        /// <summary>
        /// Finished sessions; MainWindow resets it once every scanned IP has reported.
        /// </summary>
        public static int count = 0;
        private const int CONN_TIMEOUT = 1000;
        private const int READ_TIMEOUT = 3000;
        private string ip;
        private Socket tcpSocket;
        private IAsyncResult connResult;

        public FastTcpUtil(string ip)
        {
            this.ip = ip;
        }

        public void init()
        {
            tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            tcpSocket.ReceiveTimeout = READ_TIMEOUT;
            connResult = tcpSocket.BeginConnect(ip, Connect.TCP_PORT, null, null);
        }

        public void startTcpConn()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (connResult.AsyncWaitHandle.WaitOne(CONN_TIMEOUT, true) && tcpSocket.Connected)
                    {
                        tcpSocket.Send(Command.getInstance().DETECT_ALL_INFO(DeviceManager.getInstance().logo));
                        byte[] buffer = new byte[8192];
                        int size;
                        while ((size = tcpSocket.Receive(buffer)) > 0)
                        {
                            byte[] tem = new byte[size];
                            Array.Copy(buffer, 0, tem, 0, size);
                            if (onFastReceiveEvent != null)
                                onFastReceiveEvent(ip, tem, new EventArgs());
                        }
                    }
                }
                catch (Exception e)
                {
                    // A read timeout ends the session like a close by the device.
                    ConsoleUtil.Log("Fast TCP end==" + ip + "==" + e.Message);
                }
                finally
                {
                    tcpSocket.Close();
                    int finished = Interlocked.Increment(ref count);
                    if (onFastEndEvent != null)
                        onFastEndEvent(finished, new EventArgs());
                }
            });
        }
    }
}
