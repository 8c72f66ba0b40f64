// Test harness: starts the device stand-in on loopback, points the program's address fields at it,
// runs a dispatcher thread for the engine's Echo/dtInvoke calls, records the messages the engine posts
// to pages, and frames the TCP replies the way MainWindow.RecByte does (that part lives in the window).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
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
}
