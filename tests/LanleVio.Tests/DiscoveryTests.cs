using System;
using System.Linq;
using System.Net;
using System.Threading;
using CommLibrary.src.main;
using DeviceStandIn;
using LanleVio.bean;
using LanleVio.util;
using LanleVio.Util;
using Xunit;
using static LanleVio.Tests.Session;

namespace LanleVio.Tests
{
    [Collection("device")]
    public class DiscoveryTests
    {
        readonly DeviceFixture fx;
        /// <summary>
        /// Static singletons: whatever one test leaves in them, such as the device lists, the
        /// current device or open sockets, is what the next test starts from.
        /// </summary>
        static readonly DeviceManager devManager = DeviceManager.getInstance();
        static readonly Connect connect = Connect.getInstance();
        static readonly DanteConn danteConn = DanteConn.getInstance();
        static readonly Command command = Command.getInstance();
        static readonly ReceiveConverter recConverter = ReceiveConverter.getInstance();
        public DiscoveryTests(DeviceFixture fx) { this.fx = fx; }

        /// <summary>Mode 0: the UDP scan finds the unit, the quick TCP session reads its records (as MainWindow joins them).</summary>
        [Fact]
        public void Scan_finds_the_main_unit_and_its_sub_devices()
        {
            ScanTcp(fx);
            Assert.Single(devManager.listMainDev);
            Assert.Equal(DeviceManager.A8_ID, devManager.listMainDev[0].AppId);
            // Five entries under the unit's address: the unit itself plus the four sub-devices
            // that the heartbeat test counts after Skip(1).
            Assert.Equal(5, devManager.devMap[DeviceFixture.DevIp].Count);
        }

        /// <summary>Mode 0: TCP to port 5000, the heartbeat's 0x52 reply lists the sub-devices, which go online.</summary>
        [Fact]
        public void Connect_mode0_heartbeat_reply_marks_sub_devices_online()
        {
            Device main = ConnectTcp(fx);
            var subs = devManager.devMap[main.Ip].Skip(1).ToList();
            // Forcing Online to 0 first means the assertion below can only pass if this heartbeat
            // reply set it back to 1, not an earlier test.
            subs.ForEach(s => s.Online = 0);
            var frames = new Frames();
            // Frames is subscribed before waiting so no reply is missed, and it is removed in
            // finally so later tests do not keep feeding a dead collector.
            connect.onReceiveEvent += frames.Feed;
            try
            {
                byte[] ack = frames.Wait(Command.F_Ack, 5000);
                recConverter.convertAckData(ack);
                recConverter.IdentyOnlineStatus();
            }
            finally { connect.onReceiveEvent -= frames.Feed; }
            Assert.Equal(4, subs.Count);
            Assert.All(subs, s => Assert.Equal(1, s.Online));
        }

        /// <summary>Mode 0: CMD_RECALL, the 0x60 scene goes through convertAllSavePreset + convertCurrentSceneData (MainWindow ack 96).</summary>
        [Fact]
        public void Recall_mode0_brings_the_units_scene_into_the_device()
        {
            Device main = ConnectTcp(fx);
            lock (fx.Dev) fx.Dev.Scene[StandIn.MATRIX + 22 * 2 + 5] = 77;
            byte[] f = Ask(command.CMD_RECALL(main), Command.F_CURRENT_SCEN);
            // The ID passed to the converters is the sum of reply bytes 7 and 8, not a two-byte
            // number.
            int hDevId = f[7] + f[8];
            recConverter.convertAllSavePreset(hDevId);
            recConverter.convertCurrentSceneData(hDevId, f);
            Assert.Equal(77, main.matrix.Gain[2][5]);
        }

        /// <summary>Mode 0: CMD_CONFIG_ID, reply 156 -> convertConfigIDData gives the unit and its sub-devices the new ID.</summary>
        [Fact]
        public void Config_id_mode0_changes_the_units_and_sub_devices_ids()
        {
            Device main = ConnectTcp(fx);
            int old = main.ConfigId;
            try
            {
                // The ID is written as decimal but read as hex digits: 12 gives the unit H = 0x12
                // (18) and StrDevId "1200".
                SetId(main, 12);
                Assert.Equal(0x12, fx.Dev.H);
                Assert.Equal("1200", main.StrDevId);
                Assert.All(devManager.devMap[main.Ip].Skip(1), s => Assert.Equal(0x12, s.HDevId));
            }
            finally { SetId(main, old); }
            // The same hex reading applies on restore: for example, an old ConfigId of 1 must
            // leave H at 0x01.
            Assert.Equal(Convert.ToInt32(old.ToString(), 16), fx.Dev.H);
        }

        void SetId(Device main, int id)
        {
            main.ConfigId = id;
            // FreshAckLock(true) is held only for this one exchange; the finally releases it even
            // when Ask throws on timeout.
            connect.FreshAckLock(true);
            try { recConverter.convertConfigIDData(fx.Ui, main.Ip, Ask(command.CMD_CONFIG_ID(main), Command.F_CONFIG_ID)); }
            finally { connect.FreshAckLock(false); }
        }

        /// <summary>SendStaticIp through UdpConn (bound to localIp:8000); the unit's reply has [10] = 188 and it keeps the new address.</summary>
        [Fact]
        public void Static_ip_is_answered_with_188_and_kept_by_the_unit()
        {
            Device main = ConnectTcp(fx);
            // NetInfo is cloned so the unit's original address block can be copied back in the
            // finally.
            byte[] oldNet = (byte[])fx.Dev.NetInfo.Clone();
            int oldType = main.IpType;
            var udp = UdpConn.getInstance();
            var got = new System.Collections.Concurrent.BlockingCollection<(string ip, byte[] d)>();
            UdpConn.onReceive h = (ip, d, e) => got.Add((ip, d));
            udp.init(devManager.localIp);
            udp.StartConnect();
            udp.onReceiveEvent += h;
            try
            {
                main.IpType = 1;
                main.SendIpAddrs = new byte[] { 10, 1, 2, 3 };
                main.SubMasks = new byte[] { 255, 255, 0, 0 };
                main.Gates = new byte[] { 10, 1, 0, 1 };
                byte[] cmd = command.sendStaticIp(main);
                // The window broadcasts, so the PC's own copy comes back to it first; on loopback the test sends that copy itself.
                udp.client.Send(cmd, cmd.Length, new IPEndPoint(IPAddress.Parse(devManager.localIp), UdpConn.mulcaticasPort));
                udp.NotifySendThread(cmd);
                (string ip, byte[] d) reply;
                // Each take waits up to 3 s and fails if nothing arrives; replies from any other
                // address are skipped, including the PC's own copy sent above.
                do Assert.True(got.TryTake(out reply, 3000)); while (reply.ip != DeviceFixture.DevIp);
                Assert.Equal(188, reply.d[10]);
                // Reply bytes 12 to 17 carry the unit's six-byte MAC.
                Assert.Equal(fx.Dev.Mac, reply.d.Skip(12).Take(6));
                Assert.Equal(new byte[] { 10, 1, 2, 3 }, fx.Dev.NetInfo.Skip(33).Take(4));
            }
            finally
            {
                udp.onReceiveEvent -= h;
                udp.closeSocket();
                lock (fx.Dev) oldNet.CopyTo(fx.Dev.NetInfo, 0);
                main.IpType = oldType;
            }
        }

        /// <summary>Mode 0: CMD_RECALL addressed to a wall panel (FreshDevice(sub)) -> convertRcPageRecallData.</summary>
        [Fact]
        public void Sub_device_recall_reads_the_panels_settings()
        {
            Device main = ConnectTcp(fx);
            Device panel = Sub(DeviceManager.RVA_200_ID);
            SubDevice s = fx.Dev.Subs.First(x => x.AppId == StandIn.APP_PANEL);
            // Recall byte 11 + 7 is what the converter turns into Rva200_Status[7]. It is saved,
            // then zeroed so the check below proves the value came from the panel.
            byte old = s.Recall[11 + 7];
            lock (fx.Dev) s.Recall[11 + 7] = 0;
            try
            {
                Pick(panel);
                byte[] f = SubAsk(panel, command.CMD_RECALL(), Command.F_CURRENT_SCEN);
                // The sub-device's AppId is rebuilt from bytes 5 and 6 as a big-endian number; the
                // ID is again the sum of bytes 7 and 8.
                recConverter.convertRcPageRecallData(fx.Ui, f[5] * 0x100 + f[6], f[7] + f[8], f);
            }
            finally { lock (fx.Dev) s.Recall[11 + 7] = old; command.FreshDevice(main); }
            Assert.Equal(0, panel.Rva200_Status[7]);
            // The expected name is the 16 bytes at NameAt in the panel's recall block, with NUL
            // and space padding trimmed.
            Assert.Equal(System.Text.Encoding.ASCII.GetString(s.Recall, s.NameAt, 16).Trim('\0', ' '), panel.DeviceName);
        }

        /// <summary>Mode 0: CMD_LOAD_RcPage uploads the panel's selections; the unit acks 93 and a recall reads them back.</summary>
        [Fact]
        public void Sub_device_upload_is_acked_and_read_back()
        {
            Device main = ConnectTcp(fx);
            Device panel = Sub(DeviceManager.RVA_200_ID);
            SubDevice s = fx.Dev.Subs.First(x => x.AppId == StandIn.APP_PANEL);
            byte[] before = (byte[])s.Recall.Clone();
            try
            {
                Pick(panel);
                panel.Rva200_Status = Enumerable.Repeat(1, 36).ToArray();
                panel.Rva200_Status[30] = 0;
                panel.TempDevName = "HALL";
                // Acks share one function code, so the filter keeps only the panel's (byte 6); ack
                // byte 12 names the command being acknowledged.
                byte[] ack = SubAsk(panel, command.CMD_LOAD_RcPage(panel, panel.lockMode), Command.F_Ack, f => f[6] == DeviceManager.RVA_200_ID);
                Assert.Equal(Command.F_PC_LOAD_PRESET, ack[12]);
                panel.Rva200_Status[30] = 1;
                byte[] f2 = SubAsk(panel, command.CMD_RECALL(), Command.F_CURRENT_SCEN);
                recConverter.convertRcPageRecallData(fx.Ui, DeviceManager.RVA_200_ID, f2[7] + f2[8], f2);
                Assert.Equal(0, panel.Rva200_Status[30]);
                Assert.Equal("HALL", panel.DeviceName);
            }
            finally { lock (fx.Dev) before.CopyTo(s.Recall, 0); command.FreshDevice(main); }
        }

        /// <summary>Mode 0: CMD_SUB_LOCK (reply 178 -> convertSubLock) and CMD_RPM_NEW_PASS (reply 192 -> convertRpmNewPass).</summary>
        [Fact]
        public void Sub_device_lock_and_paging_station_password()
        {
            Device main = ConnectTcp(fx);
            Device panel = Sub(DeviceManager.RVA_200_ID), pager = Sub(DeviceManager.RPM200_ID);
            try
            {
                Pick(panel);
                // GetSendSubLockFlag(1, 1) should come back as lockMode 1 and lockFlag 1 after
                // convertSubLock.
                byte[] l = SubAsk(panel, command.CMD_SUB_LOCK(0, panel.GetSendSubLockFlag(1, 1)), Command.F_SUB_LOCK);
                recConverter.convertSubLock(l, DeviceManager.RVA_200_ID, l[7] + l[8]);
                Assert.Equal(1, panel.lockMode);
                Assert.Equal(1, panel.lockFlag);
                var list = devManager.devMap[DeviceFixture.DevIp];
                int at = list.IndexOf(panel);
                list.Remove(panel); // DeviceInfoPage's Delete on the panel's row, then the panel's reply comes in
                // With the panel no longer in devMap, convertSubLock must still return the lock
                // byte at l[11] rather than fail.
                try { Assert.Equal(l[11], recConverter.convertSubLock(l, DeviceManager.RVA_200_ID, l[7] + l[8])); }
                finally { list.Insert(at, panel); }
                Pick(pager);
                byte[] p = SubAsk(pager, command.CMD_RPM_NEW_PASS(pager, new byte[] { (byte)'4', (byte)'3', (byte)'2', (byte)'1' }), Command.F_RPM_NEW_PASS);
                recConverter.convertRpmNewPass(p, p[7] + p[8]);
                Assert.Equal("4321", pager.password);
                Assert.Equal("4321", string.Concat(fx.Dev.Subs.First(x => x.AppId == StandIn.APP_PAGER).Recall.Skip(1319).Take(4).Select(b => (char)b)));
            }
            finally
            {
                Pick(panel);
                // Unlock value 0x10 and password "0000" (0x30 is ASCII '0') return both
                // sub-devices to the state the other tests expect.
                SubAsk(panel, command.CMD_SUB_LOCK(0, 0x10), Command.F_SUB_LOCK);
                Pick(pager);
                SubAsk(pager, command.CMD_RPM_NEW_PASS(pager, new byte[] { 0x30, 0x30, 0x30, 0x30 }), Command.F_RPM_NEW_PASS);
                command.FreshDevice(main);
            }
        }

        /// <summary>Mode 1: DANTE_ALL_INFO on the group, the 0x03 replies through DanteReceiveConverter.ConvertBytes fill devMap/listMainDev.</summary>
        [Fact]
        public void Scan_mode1_finds_the_unit_and_its_sub_devices()
        {
            // Clearing the lists and the current device means any unit found here comes from
            // mode-1 replies alone.
            devManager.ClearAll();
            devManager.curDevPos = -1;
            devManager.curDevice = devManager.GetMainDev(-1);
            ScanDante(fx);
            Device main = devManager.listMainDev.Single(d => d.Ip == DeviceFixture.DevIp);
            Assert.Equal("0100", main.StrDevId);
            Assert.Equal(5, devManager.devMap[DeviceFixture.DevIp].Count);
        }

        /// <summary>Mode 1: CMD_RECALL + CheckResend(0); the scene comes back in 9 cut packets, is reassembled and reaches the Device.</summary>
        [Fact]
        public void Recall_mode1_reassembles_the_cut_scene()
        {
            Device main = ConnectDante(fx);
            // Row 4, column 1: MATRIX + 4 * 22 + 1 = MATRIX + 89, read back as Gain[4][1].
            lock (fx.Dev) fx.Dev.Scene[StandIn.MATRIX + 22 * 4 + 1] = 66;
            var pages = new Pages(PageType.MAIN_WINDOW);
            Command.Is_Recall_All_Data = true;
            danteConn.NotifySendThread(command.CMD_RECALL());
            // Resend slot 0 tracks the recall with a 20 s limit; the last assertion expects that
            // flag to clear once the reassembled scene has arrived.
            danteConn.CheckResend(0, command.CMD_RECALL(), 20000);
            pages.Wait(PageType.MAIN_WINDOW, MsgWhat.AS_RECALL, 6000);
            Assert.Equal(66, main.matrix.Gain[4][1]);
            Assert.True(SpinWait.SpinUntil(() => !danteConn.getResendFlag(0), 2000));
        }

        /// <summary>Mode 1: DanteRoutPage's single route (0x8D, echoed -> convertDanteRoutSingleData).</summary>
        [Fact]
        public void Dante_single_route_is_echoed_into_the_device()
        {
            Device main = ConnectDante(fx);
            var pages = new Pages(PageType.DANTE_ROUT_PAGE);
            // The Dante name is danteName, a dash, and StrDevId as a decimal number: "0100" gives
            // "-100".
            string me = devManager.danteName + "-" + Convert.ToInt32(main.StrDevId);
            danteConn.NotifySendMulThread(command.CMD_CHANGE_DAN_ROUT(main, 1, 1, "D-OUT04", me));
            pages.Wait(PageType.DANTE_ROUT_PAGE, MsgWhut.CR_DANTE_ROUT_DATA);
            // The converter stores a route as channel name, "@@", then the source device name.
            Assert.Equal("D-OUT04@@" + me, main.routConnDevInfo[1]);
        }

        /// <summary>Mode 1: CMD_CHANGE_ALL_ROUT saves all 8 routes; CMD_DANTE_ROUT_RECALL reads the 697-byte table back in 2 cut packets.
        /// A route from a second unit (ID 0900) is read into a table of its own.</summary>
        [Fact]
        public void Dante_routes_saved_and_read_back()
        {
            Device main = ConnectDante(fx);
            fx.Dev.DanteName = devManager.danteName;
            string me = devManager.danteName + "-" + Convert.ToInt32(main.StrDevId);
            var far = new Device { AppId = DeviceManager.A8_ID, Ip = "127.0.0.9", HDevId = 9, DeviceId = 9, StrDevId = "0900" };
            var status = new int[8];
            var devs = new string[8];
            var chs = new string[8];
            // Slot 6 takes this unit's D-OUT02 and slot 3 the far unit's D-OUT05; the other six
            // slots stay off.
            status[6] = 1; devs[6] = me; chs[6] = "D-OUT02";
            status[3] = 1; devs[3] = devManager.danteName + "-" + Convert.ToInt32(far.StrDevId); chs[3] = "D-OUT05";
            var pages = new Pages(PageType.DANTE_ROUT_PAGE);
            main.ClearRoutDic();
            danteConn.FreshAckLock(true);
            try
            {
                danteConn.NotifySendMulThread(command.CMD_CHANGE_ALL_ROUT(main, status, devs, chs));
                // The sleep separates the save from the recall. The far unit is added only
                // afterwards, so the save's replies are read without it in the list.
                Thread.Sleep(600); // the group is quiet before the second unit joins the list the receive thread reads
                devManager.listMainDev.Add(far);
                danteConn.NotifySendThread(command.CMD_DANTE_ROUT_RECALL());
                danteConn.CheckResend(11, command.CMD_DANTE_ROUT_RECALL(), 4000);
                pages.Wait(PageType.DANTE_ROUT_PAGE, MsgWhat.AS_DANTE_ROUT_AUTO_MAP_SERACH);
                Assert.Equal("D-OUT02", main.RoutChName[6]);
                Assert.Equal(me, main.RoutDevName[6]);
                Assert.Equal("", main.RoutChName[0]);
                // danteRoutDic is keyed by DeviceId, then slot, then channel index, with index
                // equal to the channel number minus one: D-OUT02 is 1 and D-OUT05 is 4.
                Assert.Equal(1, main.danteRoutDic[main.DeviceId][6][1]);
                Assert.Equal(1, main.danteRoutDic[far.DeviceId][3][4]);
                // These cross checks show that each unit's table holds only its own route, with
                // nothing leaking into the other unit's slot.
                Assert.Equal(0, main.danteRoutDic[far.DeviceId][6].Sum());
                Assert.Equal(0, main.danteRoutDic[main.DeviceId][3].Sum());
                Assert.True(SpinWait.SpinUntil(() => !danteConn.getResendFlag(11), 2000));
            }
            finally
            {
                devManager.listMainDev.Remove(far);
                danteConn.FreshAckLock(false);
            }
        }

        /// <summary>Back to mode 1 after a mode change (MainWindow closes the multicast socket, initDante opens a new one):
        /// the echo of one route change comes in once.</summary>
        [Fact]
        public void Dante_socket_opened_again_hears_each_reply_once()
        {
            Device main = ConnectDante(fx);
            danteConn.closeSocket();
            Thread.Sleep(500); // the closed socket's receive callback ends (and calls closeSocket) before the next connect
            DanteUp(fx);
            int n = 0;
            // Only frames longer than 12 bytes with function byte 10 equal to 0x8D, the route
            // echo, are counted; Interlocked is needed because the receive callback runs on
            // another thread.
            DanteConn.onReceive h = (ip, d, e) => { if (d.Length > 12 && d[10] == 0x8D) Interlocked.Increment(ref n); };
            danteConn.onReceiveEvent += h;
            try
            {
                string me = devManager.danteName + "-" + Convert.ToInt32(main.StrDevId);
                danteConn.NotifySendThread(command.CMD_CHANGE_DAN_ROUT(main, 1, 1, "D-OUT04", me));
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref n) >= 1, 5000));
                // The extra wait gives a second copy time to arrive, so the exact count of one can
                // catch a duplicate receive path.
                Thread.Sleep(500);
                Assert.Equal(1, n);
            }
            finally { danteConn.onReceiveEvent -= h; }
        }
    }
}
