using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommLibrary.src.main;
using DeviceStandIn;
using LanleVio.bean;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    [Collection("device")]
    public class RulesTests
    {
        readonly DeviceFixture fx;
        readonly DeviceManager devManager = DeviceManager.getInstance();
        readonly Command command = Command.getInstance();
        public RulesTests(DeviceFixture fx) { this.fx = fx; }

        /// <summary>Frame layout (01 20 03, length, app/H/L, fn, payload, XOR, 0A F4, mark, 40) for a plain and a cut frame; a changed byte fails the XOR; the wall panel upload carries its XOR too.</summary>
        [Fact]
        public void Frames_carry_layout_and_an_xor_that_CheckSum_verifies()
        {
            var dev = new Device { AppId = DeviceManager.A8_ID, HDevId = 1, LDevId = 0, MeterFlag = 1, Ip = "10.0.0.7" };
            byte[] ack = command.CMD_ACK(dev);
            Assert.Equal(new byte[] { 0x01, 0x20, 0x03, 0x00, 0x13, 0x00, 0x06, 0x01, 0x00, 0x00, 0x52, 0x01, 0x00, 0x00, 0x71, 0x0A, 0xF4, 0xAA, 0x40 }, ack);
            Assert.True(Command.CheckSum(ack.ToList()));
            ack[12] ^= 0x10;
            Assert.False(Command.CheckSum(ack.ToList()));

            byte[] data = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            byte[] last = command.GetCutSendData(dev, Command.F_PC_LOAD_PRESET, data, 2);
            Assert.Equal(500, last.Length);
            Assert.Equal(new byte[] { 0x01, 0x20, 0x03, 0x01, 0xF4, 0x00, 0x06, 0x01, 0x00, 0x00, 0x5D, 0x03, 0xE8, 0x00, 60, 3, 2, 10, 0, 0, 7 }, last.Take(21));
            Assert.Equal(data.Skip(940), last.Skip(25).Take(60));
            Assert.Equal(new byte[] { 0x0A, 0xF4, 0x55, 0x40 }, last.Skip(496));
            Assert.True(Command.CheckSum(last.ToList()));
            Assert.True(Command.CheckSum(command.CMD_LOAD_RCTPage(new Device { TempDevName = "RCT" }, 0).ToList())); // RctPage upload
        }

        /// <summary>IdentyMainDevID: two main units with the same ID block connecting; distinct IDs pass. (SortDev takes a WPF Window, which Mono cannot load.)</summary>
        [Fact]
        public void Duplicate_main_unit_ids_are_found()
        {
            List<Device> saved = devManager.listMainDev.ToList();
            try
            {
                devManager.listMainDev.Clear();
                devManager.listMainDev.Add(new Device { AppId = DeviceManager.A8_ID, HDevId = 2, DeviceId = 2 });
                devManager.listMainDev.Add(new Device { AppId = DeviceManager.A8_ID, HDevId = 1, DeviceId = 1 });
                Assert.False(devManager.IdentyMainDevID());
                devManager.listMainDev.Add(new Device { AppId = DeviceManager.A8_ID, HDevId = 2, DeviceId = 2 });
                Assert.True(devManager.IdentyMainDevID());
            }
            finally
            {
                devManager.listMainDev.Clear();
                saved.ForEach(devManager.listMainDev.Add);
            }
        }

        /// <summary>Connect.CheckResend: a flag cleared by a reply ends the watch quietly; an uncleared one is resent and then reported to MainWindow (500/592, id).</summary>
        [Fact]
        public void Resend_gives_up_with_592_unless_a_reply_clears_the_flag()
        {
            Device main = Session.ConnectTcp(fx);
            Connect connect = Connect.getInstance();
            var pages = new Pages(PageType.MAIN_WINDOW);
            connect.CheckResend(13, command.CMD_ACK(main), 300);
            Assert.True(SpinWait.SpinUntil(() => connect.getResendFlag(13), 3000));
            connect.changeBool(13, false);
            Thread.Sleep(1500);
            Assert.DoesNotContain(pages.Got.ToArray(), m => m.wph == CommonUtil.COMM_RESEND_ERROR);

            connect.CheckResend(14, command.CMD_ACK(main), 300);
            Assert.Equal(14, pages.Wait(PageType.MAIN_WINDOW, CommonUtil.COMM_RESEND_ERROR, 3000));
            connect.changeBool(14, false);
        }

        /// <summary>Mode-1 cut scene: GetCutSendData's 9 packets are reassembled by DanteReceiveConverter; with one missing the scene is
        /// not taken and MainWindow is told to read again (RELOAD_DTCMD).</summary>
        [Fact]
        public void Cut_scene_is_reassembled_and_a_missing_packet_is_asked_for_again()
        {
            Device main = Session.Selected(fx);
            Conn.mode = Conn.TCP; // keeps the live multicast link (if any) away from the converter
            byte[] scene;
            lock (fx.Dev) scene = (byte[])fx.Dev.Scene.Clone();
            scene[7] = (byte)main.HDevId;
            scene[StandIn.MATRIX + 22 * 7 + 3] = 55;
            Command.CheckSum(ref scene);
            main.matrix.Gain[7][3] = 0;
            var cut = Enumerable.Range(0, command.GetCutDataSum(scene)).Select(i => command.GetCutSendData(main, Command.F_CURRENT_SCEN, scene, i)).ToList();
            Assert.Equal(9, cut.Count);
            var conv = DanteReceiveConverter.getInstance();
            var pages = new Pages(PageType.MAIN_WINDOW);

            foreach (byte[] c in cut.Where((c, i) => i != 4)) conv.ConvertBytes(fx.Ui, main.Ip, c);
            pages.Wait(PageType.MAIN_WINDOW, MsgWhat.RELOAD_DTCMD, 2000);
            Assert.Equal(0, main.matrix.Gain[7][3]);

            foreach (byte[] c in cut) conv.ConvertBytes(fx.Ui, main.Ip, c);
            pages.Wait(PageType.MAIN_WINDOW, MsgWhat.AS_RECALL, 2000);
            Assert.Equal(55, main.matrix.Gain[7][3]);
        }
    }
}
