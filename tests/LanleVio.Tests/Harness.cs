// Test harness: starts the device stand-in on loopback, points the program's address fields at it,
// runs a dispatcher thread for the engine's Echo/dtInvoke calls, records the messages the engine posts
// to pages, and frames the TCP replies the way MainWindow.RecByte does (that part lives in the window).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using CommLibrary;
using DeviceStandIn;
using LanleVio.bean;
using LanleVio.Util;
using LanleVio.util;
using Xunit;

namespace LanleVio.Tests
{
    public class UiObject : DispatcherObject { }

    public class DeviceFixture : IDisposable
    {
        // Loopback addresses; TEST_PC_IP / TEST_DEV_IP / TEST_GROUP let two runs share a machine.
        public static readonly string PcIp = Env("TEST_PC_IP", "127.0.0.1"), DevIp = Env("TEST_DEV_IP", "127.0.0.2"), Group = Env("TEST_GROUP", "239.255.77.7");
        static string Env(string name, string def) => Environment.GetEnvironmentVariable(name) ?? def;
        public readonly StandIn Dev;
        public readonly UiObject Ui;
        readonly Dispatcher dispatcher;

        public DeviceFixture()
        {
            DeviceManager.getInstance().localIp = PcIp;
            ScannerUtil.broadcastIP = DevIp;
            UdpConn.mulcaticastIP = DevIp;
            DanteConn.mulcaticastIP = Group;
            ThreadPool.SetMinThreads(64, 64); // each TCP/multicast session holds pool threads for its loops
            Dev = StandIn.Start(DevIp, Group);
            var ready = new ManualResetEventSlim();
            UiObject ui = null;
            Dispatcher d = null;
            var t = new Thread(() => { ui = new UiObject(); d = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true };
            t.Start();
            ready.Wait();
            Ui = ui;
            dispatcher = d;
        }

        /// <summary>Waits until every action queued on the dispatcher thread so far has run.</summary>
        public void Flush()
        {
            var done = new ManualResetEventSlim();
            dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => done.Set()));
            Assert.True(done.Wait(5000), "dispatcher did not run");
        }

        public void Dispose() => Dev.Stop();
    }

    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<DeviceFixture> { }

    /// <summary>Stands in for the named pages: records every message the engine sends them.</summary>
    public class Pages
    {
        public readonly BlockingCollection<(string page, uint msg, int wph, int wpl)> Got = new BlockingCollection<(string, uint, int, int)>();
        readonly List<MessageReceiver> receivers = new List<MessageReceiver>(); // kept referenced while the test runs

        public Pages(params string[] names)
        {
            foreach (string name in names)
            {
                var r = new MessageReceiver(name, null);
                r.WndProc += (s, e) =>
                {
                    var c = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                    Got.Add((name, e.Message, c.preWph, c.preWpl));
                };
                receivers.Add(r);
            }
        }

        /// <summary>Waits for a message to the page with that sub-code; returns its preWpl.</summary>
        public int Wait(string page, int wph, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (Got.TryTake(out var m, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
                if (m.page == page && m.wph == wph) return m.wpl;
            throw new Xunit.Sdk.XunitException($"no message {wph} to {page}");
        }
    }

    /// <summary>Cuts the byte stream into frames by the rule MainWindow.RecByte applies (01 20 03, length, 0x40).</summary>
    public class Frames
    {
        readonly List<byte> cur = new List<byte>();
        public readonly BlockingCollection<byte[]> Got = new BlockingCollection<byte[]>();

        public void Feed(string ip, byte[] datas, EventArgs e)
        {
            lock (cur)
                foreach (byte ch in datas)
                {
                    if ((cur.Count == 0 && ch != 0x01) || (cur.Count == 1 && ch != 0x20) || (cur.Count == 2 && ch != 0x03)) { cur.Clear(); continue; }
                    cur.Add(ch);
                    if (cur.Count <= 11) continue;
                    int len = cur[3] * 0x100 + cur[4];
                    if (cur.Count == len) { if (cur[len - 1] == 0x40) Got.Add(cur.ToArray()); cur.Clear(); }
                    else if (cur.Count > len) cur.Clear();
                }
        }

        /// <summary>Waits for the next frame with that function code (bytes 9-10).</summary>
        public byte[] Wait(int code, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (Got.TryTake(out var f, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
                if (f[9] * 0x100 + f[10] == code) return f;
            throw new Xunit.Sdk.XunitException($"no frame 0x{code:X2}");
        }
    }

    /// <summary>The steps MainWindow and the pages take to find, select and connect the unit; quick when already done.</summary>
    internal static class Session
    {
        static readonly DeviceManager devManager = DeviceManager.getInstance();
        static readonly Connect connect = Connect.getInstance();
        static readonly DanteConn danteConn = DanteConn.getInstance();
        static readonly Command command = Command.getInstance();
        static readonly ReceiveConverter recConverter = ReceiveConverter.getInstance();
        static readonly Frames danteFrames = new Frames();
        static bool danteFed;


        internal static void ScanTcp(DeviceFixture fx)
        {
            Conn.mode = Conn.TCP;
            devManager.ClearAll();
            var scanner = ScannerUtil.getInstance();
            var end = new ManualResetEventSlim();
            ScannerUtil.onDeviceScan found = (ip, d, e) =>
            {
                if (d[5] == 0x0d && d[23] == 0x01 && d[24] == 0x20 && d[25] == 0x11)
                    devManager.AddMapUdpNetInfo(ip, new Device { Ip = ip, IpType = d[16] });
                devManager.AddIpAddress(ip);
            };
            ScannerUtil.onEndScan ended = e => end.Set();
            scanner.onUDPScanEvent += found;
            scanner.onEndScanEvent += ended;
            scanner.initSocket();
            scanner.start();
            Assert.True(end.Wait(5000));
            scanner.onUDPScanEvent -= found;
            scanner.onEndScanEvent -= ended;
            Assert.Contains(DeviceFixture.DevIp, devManager.ipLists);

            var frames = new Frames();
            var done = new ManualResetEventSlim();
            devManager.AddMapByte(DeviceFixture.DevIp);
            var fast = new FastTcpUtil(DeviceFixture.DevIp);
            fast.onFastReceiveEvent += frames.Feed;
            fast.onFastEndEvent += (n, e) => done.Set();
            fast.init();
            fast.startTcpConn();
            for (int i = 0; i < 5; i++)
                recConverter.convertMatrixDev(fx.Ui, DeviceFixture.DevIp, frames.Wait(3));
            Assert.True(done.Wait(6000));
            fx.Flush();
        }

        internal static Device Main() => devManager.listMainDev.FirstOrDefault(d => d.Ip == DeviceFixture.DevIp);

        /// <summary>DeviceInfoPage.PrepareToConnDevice: the unit becomes the current device of Command and ReceiveConverter.</summary>
        internal static Device Select(Device main)
        {
            devManager.curDevPos = devManager.listMainDev.IndexOf(main);
            devManager.curDevice = main;
            command.FreshDevice(main);
            recConverter.FreshDevice(main);
            return main;
        }

        /// <summary>The unit found (by a mode-0 scan unless already known) and selected.</summary>
        internal static Device Selected(DeviceFixture fx)
        {
            if (Main() == null || devManager.devMap[DeviceFixture.DevIp].Count != 5 || Main().HDevId != fx.Dev.H) ScanTcp(fx);
            return Select(Main());
        }

        /// <summary>Mode 0 connect (MainWindow case 190 + DelayTcpConn + onConnectStatusEvent).</summary>
        internal static Device ConnectTcp(DeviceFixture fx)
        {
            Conn.mode = Conn.TCP;
            Device main = Selected(fx);
            var s = connect.getSocket();
            if (connect.conn && s != null && ((IPEndPoint)s.RemoteEndPoint).Address.ToString() == main.Ip) return main;
            connect.closeSocket();
            var started = new ManualResetEventSlim();
            var frames = new Frames();
            Connect.onConnectStatus on = (ok, e) => { if (ok) connect.startTcpConn(devManager.devMap[devManager.curDevice.Ip]); started.Set(); };
            connect.onConnectStatusEvent += on;
            connect.onReceiveEvent += frames.Feed;
            try
            {
                // DelayTcpConn also calls startTcpConn right after init; that start only does anything when it loses the
                // race with the connect (its loops end while conn is false), so the test leaves it to onConnectStatusEvent.
                connect.init(main.Ip);
                main.MeterFlag = 1;
                connect.NotifySendThread(command.CMD_STOP_METER(1), true, 1500);
                Assert.True(started.Wait(3000));
                // The delayed frame stays in the send thread's one slot until it goes out; a frame notified before then
                // would take its place and be sent twice. The unit's answer (0xA9) shows it went out.
                frames.Wait(0xA9, 10000);
            }
            finally { connect.onConnectStatusEvent -= on; connect.onReceiveEvent -= frames.Feed; }
            Assert.True(connect.conn);
            return main;
        }

        /// <summary>Sends a frame on the TCP link and waits for the reply with that function code.</summary>
        internal static byte[] Ask(byte[] cmd, int code, Func<byte[], bool> ok = null)
        {
            var frames = new Frames();
            connect.onReceiveEvent += frames.Feed;
            try
            {
                connect.NotifySendThread(cmd);
                DateTime end = DateTime.Now.AddSeconds(5);
                while (true)
                {
                    byte[] f = frames.Wait(code, Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds));
                    if (ok == null || ok(f)) return f;
                }
            }
            finally { connect.onReceiveEvent -= frames.Feed; }
        }

        internal static Device Sub(int appId) => devManager.devMap[DeviceFixture.DevIp].First(d => d.AppId == appId);

        /// <summary>Selecting a sub-device (DeviceConfigPage, RcPage): Command addresses it from then on.</summary>
        internal static void Pick(Device sub)
        {
            devManager.curSubDevice = sub;
            command.FreshDevice(sub);
        }

        internal static byte[] SubAsk(Device sub, byte[] cmd, int code, Func<byte[], bool> ok = null) => Ask(cmd, code, ok ?? (f => f[6] == sub.AppId));

        /// <summary>MainWindow.initDante + OnReceiveDanteEvent/RecByte_Dante (framing, XOR check) -> DanteReceiveConverter.ConvertBytes.</summary>
        internal static void DanteUp(DeviceFixture fx)
        {
            if (danteConn.conn) return;
            danteConn.init(devManager.localIp);
            danteConn.StartConnect(true);
            if (danteFed) return; // one handler, as MainWindow.ReleaseDante takes the old one off before initDante adds it again
            danteFed = true;
            danteConn.onReceiveEvent += (ip, d, e) =>
            {
                if (Conn.mode != Conn.DANTE) return;
                lock (danteFrames)
                {
                    danteFrames.Feed(ip, d, e);
                    while (danteFrames.Got.TryTake(out byte[] f))
                    {
                        if (f.Aggregate(0, (x, b) => x ^ b) != 0 && f[10] != 0xA9) { danteConn.Send_Check_Sum_Error(f[10]); continue; }
                        DanteReceiveConverter.getInstance().ConvertBytes(fx.Ui, ip, f);
                    }
                }
            };
        }

        internal static void ScanDante(DeviceFixture fx)
        {
            Conn.mode = Conn.DANTE;
            DanteUp(fx);
            Command.Is_Scaning = true;
            danteConn.NotifySendMulThread(command.DANTE_ALL_INFO(devManager.logo), 8);
            for (int i = 0; i < 50 && (Main() == null || devManager.devMap[DeviceFixture.DevIp].Count < 5); i++) { Thread.Sleep(100); fx.Flush(); }
            Command.Is_Scaning = false;
            Assert.NotNull(Main());
        }

        /// <summary>Mode 1 connect (MainWindow case 190): the unit's list feeds DanteConn's heartbeat.</summary>
        internal static Device ConnectDante(DeviceFixture fx)
        {
            Conn.mode = Conn.DANTE;
            DanteUp(fx);
            if (Main() == null || devManager.devMap[DeviceFixture.DevIp].Count != 5) ScanDante(fx);
            DanteUp(fx); // a scan reply read while the dispatcher adds a device can close the link; connecting again opens it
            Device main = Select(Main());
            danteConn.ResetDevList(devManager.devMap[main.Ip]);
            return main;
        }
    }
}
