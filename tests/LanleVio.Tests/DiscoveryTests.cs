using System;
using System.Threading;
using LanleVio.bean;
using LanleVio.util;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    [Collection("device")]
    public class DiscoveryTests
    {
        readonly DeviceFixture fx;
        readonly DeviceManager devManager = DeviceManager.getInstance();
        public DiscoveryTests(DeviceFixture fx) { this.fx = fx; }

        /// <summary>J7 mode 0: the UDP scan finds the unit, the quick TCP session reads its records (as MainWindow joins them).</summary>
        [Fact]
        public void Scan_finds_the_main_unit_and_its_sub_devices()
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
                ReceiveConverter.getInstance().convertMatrixDev(fx.Ui, DeviceFixture.DevIp, frames.Wait(3));
            Assert.True(done.Wait(6000));
            fx.Flush();
            Assert.Single(devManager.listMainDev);
            Assert.Equal(DeviceManager.A8_ID, devManager.listMainDev[0].AppId);
            Assert.Equal(5, devManager.devMap[DeviceFixture.DevIp].Count);
        }
    }
}
