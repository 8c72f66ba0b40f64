// Stands in for the networked hardware the program controls: one matrix main unit (app id 6)
// and the sub-devices on its RD ports (paging station 8, wall panel 10, touch panel 33,
// I/O box 11). It answers the frames the program's engine sends (shared/protocol.md): the UDP
// scan and static-IP frames on port 8000, the TCP control link (and the quick all-info
// session) on port 5000 and, when a group is given, the multicast path on port 9000 with its
// cut packets. State lives in byte arrays in the device's own frame layouts; replies are built
// from it with the device's own framing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStandIn
{
    public class SubDevice
    {
        public int AppId, L, NameAt, LockAt;
        public byte Version;
        public byte[] Recall;   // recall (0x60) frame; for the paging station its basic (0x96) frame
        public byte[][] Zones;  // paging station only: zone frames 0x97 and 0x98
    }

    public class StandIn
    {
        public static int TcpPort = 5000, UdpPort = 8000, GroupPort = 9000;
        public const int APP_MAIN = 6, APP_PAGER = 8, APP_PANEL = 10, APP_IO = 11, APP_TOUCH = 33;
        // Offsets in the main unit's scene (0x60) frame, protocol.md 4.2.1.
        public const int MATRIX = 2911, STATUS = 3395, FBC = 3455, AUTOMIX = 3580, RELAY = 3610, INFO = 3628,
            VERSION = 3648, PASSWORD = 3652, DUCKER = 3661, GPI = 3781, LINK = 3805, DCA = 3829, POWER = 4165;

        public readonly string Ip, Group;
        public byte H = 0x01, MeterFlag, VolPriority, BroadPriority;
        // NetInfo: the scan reply (0x0D at [5], MAC [6..11], IP type [16], 01 20 11 at [23..25], IP/mask/gateway [33..44]);
        // Meters: [11..70] of the meter (0x63) frame sent after each ACK reply while the meter flag is 1.
        public readonly byte[] Mac, NetInfo = new byte[76], Meters = new byte[60];
        public readonly byte[] Scene = Frame(4173, APP_MAIN, 0, 0x60);
        public readonly byte[][] Presets = new byte[24][];
        public readonly byte[] PresetNames = Frame(516, APP_MAIN, 0, 0x61);
        public readonly byte[][] Emergency = { new byte[192], new byte[192] };
        // Dante routing (0x06 layout, protocol.md 4.9): [300..427] subscribed channels, [428..683] subscribed devices,
        // [684..691] third-party flags; own name "<DanteName>-<id>" and the 8 tx/rx names are filled in when sent.
        public string DanteName = "DANTE-UNIT";
        public readonly byte[] Routes = Frame(697, APP_MAIN, 0, 0x06), RouteOn = new byte[8];
        public readonly List<SubDevice> Subs = new List<SubDevice>();

        readonly Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
        readonly Dictionary<string, bool[]> got = new Dictionary<string, bool[]>();
        readonly List<Socket> links = new List<Socket>();
        TcpListener listener;
        Socket udp, rx, tx;
        IPEndPoint groupEp;
        volatile bool running;

        public StandIn(string ip, string group = null)
        {
            Ip = ip;
            Group = group;
            byte[] a = IPAddress.Parse(ip).GetAddressBytes();
            Mac = new byte[] { 0x02, 0x00, a[0], a[1], a[2], a[3] };
            NetInfo[5] = 0x0D;
            Mac.CopyTo(NetInfo, 6);
            NetInfo[16] = 1;
            NetInfo[23] = 0x01; NetInfo[24] = 0x20; NetInfo[25] = 0x11;
            a.CopyTo(NetInfo, 33);
            NetInfo[37] = 255;
            Restore(true);

            SubDevice s = NewSub(APP_PAGER, 0x51, 0x55, 1329, 0x96, 11, 1318, "PAGER");
            byte[] r = s.Recall;
            for (int z = 0; z < 64; z++) Put(r, 31 + 20 * z, "ZONE" + (z + 1).ToString("00"), 20, 0);
            r[1314] = 1; r[1315] = 1; r[1316] = 8; r[1317] = 0x11;
            Put(r, 1319, "0000", 4);
            s.Zones = new[] { Frame(1041, APP_PAGER, s.L, 0x97), Frame(1041, APP_PAGER, s.L, 0x98) };
            s.Zones[0][11] = 32; s.Zones[1][11] = 64;

            r = NewSub(APP_PANEL, 0x52, 0x30, 462, 0x60, 47, 69, "PANEL").Recall;
            for (int i = 11; i < 47; i++) r[i] = 1;
            r[68] = 0x11;
            Put(r, 70, "0000", 4);

            r = NewSub(APP_TOUCH, 0x61, 0x60, 708, 0x60, 22, 13, "TOUCH").Recall;
            Put(r, 14, "0000", 4);
            for (int i = 18; i < 22; i++) r[i] = 1;
            for (int i = 42; i < 82; i++) r[i] = (byte)(i < 54 ? 0x11 : 1);
            for (int ch = 0; ch < 24; ch++) Array.Copy(Scene, NameAt(ch), r, 82 + 20 * ch, 20);
            r[563] = 0x11;
            for (int i = 0; i < 8; i++) { r[564 + i] = 1; Array.Copy(Scene, DCA + 42 * i + 26, r, 572 + 16 * i, 16); }

            r = NewSub(APP_IO, 0x50, 0x21, 42, 0x60, 11, 32, "IO-BOX").Recall;
            r[32] = 0;
            Put(r, 33, "0000", 4);
        }

        SubDevice NewSub(int app, int l, byte ver, int len, int fn, int nameAt, int lockAt, string name)
        {
            var s = new SubDevice { AppId = app, L = l, Version = ver, NameAt = nameAt, LockAt = lockAt, Recall = Frame(len, app, l, fn) };
            Put(s.Recall, nameAt, name, 16);
            s.Recall[lockAt] = 0x10;
            Subs.Add(s);
            return s;
        }

        public static int Ch(int ch) => ch < 12 ? 31 + 104 * ch : 1471 + 95 * (ch - 12);
        public static int G(int ch) => ch < 12 ? 7 : 0;
        public static int NameAt(int ch) => Ch(ch) + (ch < 12 ? 84 : 75);
        public static int Band(int ch, int b) => Ch(ch) + G(ch) + (b >= 8 ? 6 * (b - 7) : 18 + 6 * b);

        static byte[] Frame(int len, int app, int l, int fn)
        {
            byte[] f = new byte[len];
            f[0] = 0x01; f[1] = 0x20; f[2] = 0x03; f[3] = (byte)(len >> 8); f[4] = (byte)len;
            f[5] = (byte)(app >> 8); f[6] = (byte)app; f[8] = (byte)l; f[10] = (byte)fn;
            f[len - 1] = 0x40;
            return f;
        }

        static void Put(byte[] f, int at, string s, int n, byte pad = 0x20)
        {
            for (int i = 0; i < n; i++) f[at + i] = i < s.Length ? (byte)s[i] : pad;
        }

        // Trailer: the device's local id 0x0AF5 (the PC's is 0x0AF4), the mark, then the XOR making the frame's XOR 0.
        static void Seal(byte[] f, byte mark)
        {
            int n = f.Length;
            f[n - 4] = 0x0A; f[n - 3] = 0xF5; f[n - 2] = mark; f[n - 5] = 0;
            byte x = 0;
            foreach (byte b in f) x ^= b;
            f[n - 5] = x;
        }

        static void Flat(byte[] s, int ch)
        {
            for (int b = 0; b < 10; b++)
            {
                int o = Band(ch, b), fr = b == 8 ? 0 : b == 9 ? 300 : 50 + 30 * b;
                s[o] = (byte)(b < 8 ? 1 : 0); s[o + 1] = 36; s[o + 2] = 35; s[o + 3] = (byte)(fr / 100); s[o + 4] = (byte)(fr % 100);
                s[o + 5] = (byte)(ch < 12 && b >= 5 && b < 8 ? 1 : 0);
            }
        }

        void Restore(bool factory)
        {
            byte[] old = (byte[])Scene.Clone(), s = Scene;
            Array.Clear(s, 11, 4157);
            Put(s, 11, "Default", 16, 0);
            for (int ch = 0; ch < 24; ch++)
            {
                int o = Ch(ch), g = G(ch);
                s[o + 1] = 160;
                if (ch < 12) { s[o + 4] = 8; s[o + 6] = 11; s[o + 7] = 9; s[o + 83] = 1; }
                s[o + g + 68] = 8; s[o + g + 70] = 11;
                Flat(s, ch);
                Put(s, NameAt(ch), (ch < 12 ? "IN" : "OUT") + (ch % 12 + 1).ToString("00"), 20);
            }
            for (int i = 0; i < 484; i++) s[MATRIX + i] = 160;
            s[FBC + 2] = 53;
            s[AUTOMIX + 5] = 1;
            for (int i = 0; i < 2; i++) for (int j = 2; j < 11; j++) s[GPI + 12 * i + j] = 160;
            for (int i = 0; i < 8; i++)
            {
                s[DUCKER + 80 + 5 * i] = 60; s[DUCKER + 81 + 5 * i] = 20; s[DUCKER + 83 + 5 * i] = 16;
                s[DCA + 42 * i + 24] = 160;
                Put(s, DCA + 42 * i + 26, "DCA" + (i + 1), 16, 0);
            }
            s[VERSION] = 0x60;
            if (!factory)
            {
                Array.Copy(old, INFO, s, INFO, 16);
                Array.Copy(old, PASSWORD, s, PASSWORD, 9);
                return;
            }
            Put(s, INFO, "MATRIX", 16);
            Put(s, PASSWORD, "DZ880000", 8);
            Array.Clear(Presets, 0, Presets.Length);
            for (int p = 0; p < Presets.Length; p++) PresetName(p, null);
        }

        public static StandIn Start(string ip, string group = null)
        {
            var d = new StandIn(ip, group);
            IPAddress me = IPAddress.Parse(ip);
            d.running = true;
            d.listener = new TcpListener(me, TcpPort);
            d.listener.Start();
            d.udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            d.udp.Bind(new IPEndPoint(me, UdpPort));
            Spawn(d.Accept);
            Spawn(d.Udp);
            if (group != null)
            {
                d.groupEp = new IPEndPoint(IPAddress.Parse(group), GroupPort);
                d.rx = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                d.rx.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                d.rx.Bind(new IPEndPoint(IPAddress.Any, GroupPort));
                d.rx.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(d.groupEp.Address, me));
                d.tx = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                d.tx.Bind(new IPEndPoint(me, 0));
                d.tx.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, me.GetAddressBytes());
                Spawn(d.GroupRx);
            }
            return d;
        }

        // Closes everything; open TCP links are reset, as a unit that goes away would leave them.
        public void Stop()
        {
            running = false;
            listener?.Stop();
            foreach (Socket s in new[] { udp, rx, tx }) s?.Close();
            lock (links) foreach (Socket s in links) { s.LingerState = new LingerOption(true, 0); s.Close(); }
        }

        static void Spawn(ThreadStart t) => new Thread(t) { IsBackground = true }.Start();

        void Accept()
        {
            try
            {
                while (running)
                {
                    Socket s = listener.AcceptSocket();
                    lock (links) links.Add(s);
                    Spawn(() => Serve(s));
                }
            }
            catch (Exception) { }
        }

        void Serve(Socket s)
        {
            var fr = new Framer();
            byte[] b = new byte[8192];
            int n;
            try { while ((n = s.Receive(b)) > 0) fr.Feed(b, n, f => Dispatch(s, f, false)); }
            catch (Exception) { }
            lock (links) links.Remove(s);
            s.Close();
        }

        void Udp()
        {
            var fr = new Framer();
            byte[] b = new byte[2048];
            try
            {
                while (running)
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int n = udp.ReceiveFrom(b, ref from);
                    if (n >= 2 && b[0] == 0x01 && b[1] == 0x02) lock (this) udp.SendTo(NetInfo, from);
                    else fr.Feed(b, n, f => { lock (this) if (f[10] == 0xBC) StaticIp(f, from); });
                }
            }
            catch (Exception) { }
        }

        void GroupRx()
        {
            var fr = new Framer();
            byte[] b = new byte[2048];
            try
            {
                while (running)
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int n = rx.ReceiveFrom(b, ref from);
                    if (((IPEndPoint)from).Address.ToString() != Ip) fr.Feed(b, n, f => Dispatch(null, f, true));
                }
            }
            catch (Exception) { }
        }

        void Dispatch(Socket tcp, byte[] f, bool fromGroup)
        {
            lock (this)
            {
                try { Handle(tcp, f, fromGroup); }
                catch (Exception e) { Console.Error.WriteLine("stand-in " + Ip + ": " + e.Message); }
            }
        }

        // Static-IP frame (43 bytes, no checksum): keeps the new settings for the scan reply and answers in the same layout.
        void StaticIp(byte[] f, EndPoint from)
        {
            byte[] mac = f.Skip(12).Take(6).ToArray();
            if (mac.Any(b => b != 0) && !mac.SequenceEqual(Mac)) return;
            NetInfo[16] = f[26];
            Array.Copy(f, 27, NetInfo, 33, 12);
            byte[] r = (byte[])f.Clone();
            Mac.CopyTo(r, 12);
            udp.SendTo(r, from);
        }

        // tcp == null: the multicast group, where frames of 500 bytes and more go out as cut packets.
        void Send(Socket tcp, byte[] f)
        {
            f = (byte[])f.Clone();
            f[7] = H;
            Seal(f, 0xAA);
            if (tcp != null) { tcp.Send(f); return; }
            if (f.Length < 500) { tx.SendTo(f, groupEp); return; }
            int n = (f.Length + 469) / 470;
            for (int i = 0; i < n; i++)
            {
                int len = Math.Min(470, f.Length - 470 * i);
                byte[] c = Frame(500, f[5] << 8 | f[6], f[8], f[10]);
                c[7] = H; c[11] = f[3]; c[12] = f[4]; c[13] = (byte)(len >> 8); c[14] = (byte)len; c[15] = (byte)n; c[16] = (byte)i;
                IPAddress.Parse(Ip).GetAddressBytes().CopyTo(c, 17);
                Array.Copy(f, 470 * i, c, 25, len);
                Seal(c, 0x55);
                tx.SendTo(c, groupEp);
            }
        }

        void Handle(Socket tcp, byte[] f, bool fromGroup)
        {
            int n = f.Length, app = f[5] << 8 | f[6];
            if (fromGroup && (f[n - 4] != 0x0A || f[n - 3] != 0xF4)) return; // another unit's frame on the shared group
            if (fromGroup && n == 500) { Chunk(f); return; }
            if (app == 0xFFFF && f[7] == 0xFF && f[8] == 0xFF) { Broadcast(tcp, f); return; }
            if (f[7] != H) return;
            if (app == APP_MAIN && f[8] == 0) MainUnit(tcp, f);
            else foreach (SubDevice s in Subs) if (s.AppId == app && s.L == f[8]) Sub(tcp, s, f);
        }

        // Cut packets of a frame the PC sends to the group: asks for the next missing one (0xA4),
        // and once all are in says so (0xA5) and handles the whole frame.
        void Chunk(byte[] c)
        {
            string key = c[5] + "." + c[6] + "." + c[8] + "." + c[10];
            int total = c[11] << 8 | c[12], len = c[13] << 8 | c[14], i = c[16];
            if (i == 0) { parts[key] = new byte[total]; got[key] = new bool[c[15]]; }
            if (!parts.TryGetValue(key, out byte[] buf) || i >= got[key].Length || len > 470 || 470 * i + len > total) return;
            Array.Copy(c, 25, buf, 470 * i, len);
            got[key][i] = true;
            int next = Array.IndexOf(got[key], false);
            byte[] r = Frame(next < 0 ? 19 : 24, APP_MAIN, 0, next < 0 ? 0xA5 : 0xA4);
            if (next >= 0)
            {
                r[11] = 0x10; r[15] = c[10]; r[17] = (byte)next;
                Send(null, r);
                return;
            }
            r[11] = c[10]; r[12] = (byte)(got[key].Length - 1);
            Send(null, r);
            parts.Remove(key);
            got.Remove(key);
            Handle(null, buf, false);
        }

        void Broadcast(Socket tcp, byte[] f)
        {
            if (f[10] == 0x03)
            {
                byte logo = f[f.Length - 7];
                Send(tcp, Info(APP_MAIN, 0, Scene, INFO, Scene[VERSION], logo));
                foreach (SubDevice s in Subs) Send(tcp, Info(s.AppId, s.L, s.Recall, s.NameAt, s.Version, logo));
            }
            else if (f[10] == 0xA9)
            {
                MeterFlag = f[11];
                byte[] r = Frame(19, APP_MAIN, 0, 0xA9);
                r[11] = MeterFlag;
                Send(tcp, r);
            }
            else if (f[10] == 0x9C && f.Skip(13).Take(4).SequenceEqual(IPAddress.Parse(Ip).GetAddressBytes()))
            {
                H = f[11];
                byte[] r = Frame(28, APP_MAIN, 0, 0x9C);
                r[11] = H;
                Array.Copy(f, 13, r, 13, 4);
                Mac.CopyTo(r, 17);
                Send(tcp, r);
            }
        }

        byte[] Info(int app, int l, byte[] src, int at, byte ver, byte logo)
        {
            byte[] r = Frame(46, app, l, 0x03);
            r[12] = (byte)app; r[13] = H; r[14] = (byte)l; r[31] = ver; r[39] = logo;
            Array.Copy(src, at, r, 15, 16);
            if (app == APP_MAIN) Mac.CopyTo(r, 33);
            return r;
        }

        // ACK reply: acknowledged function, connected sub-devices (app id, H, L), broadcast priority at [len-8].
        byte[] Ack(int sub)
        {
            byte[] r = Frame(24 + 3 * Subs.Count, APP_MAIN, 0, 0x52);
            r[12] = (byte)sub; r[15] = (byte)Subs.Count;
            for (int i = 0; i < Subs.Count; i++) { r[16 + 3 * i] = (byte)Subs[i].AppId; r[17 + 3 * i] = H; r[18 + 3 * i] = (byte)Subs[i].L; }
            r[16 + 3 * Subs.Count] = BroadPriority;
            return r;
        }

        void Load(byte[] src, int at)
        {
            byte v = Scene[VERSION];
            Array.Copy(src, at, Scene, 11, 4157);
            Scene[VERSION] = v;
        }

        void Route(int rx, byte on, byte[] f, int ch, int dev, int devLen)
        {
            RouteOn[rx] = on;
            Array.Copy(f, ch, Routes, 300 + 16 * rx, 16);
            Array.Clear(Routes, 428 + 32 * rx, 32);
            Array.Copy(f, dev, Routes, 428 + 32 * rx, devLen);
        }

        byte[] RouteTable()
        {
            byte[] r = (byte[])Routes.Clone();
            Put(r, 11, DanteName + "-" + Convert.ToInt32(H.ToString("X2") + "00"), 32, 0);
            for (int i = 0; i < 8; i++) { Put(r, 44 + 16 * i, "D-OUT0" + (i + 1), 16, 0); Put(r, 172 + 16 * i, "D-IN0" + (i + 1), 16, 0); }
            return r;
        }

        void PresetName(int p, byte[] scene)
        {
            Array.Clear(PresetNames, 31 + 20 * p, 20);
            if (scene != null) Array.Copy(scene, 11, PresetNames, 31 + 20 * p, 16);
            else Put(PresetNames, 31 + 20 * p, "Empty", 5);   // an empty slot is named as the program names it
        }

        void MainUnit(Socket tcp, byte[] f)
        {
            int fn = f[10], p = f[11] - 1;
            switch (fn)
            {
                case 0x52:
                    MeterFlag = f[11];
                    Send(tcp, Ack(0x52));
                    if (MeterFlag != 1) return;
                    byte[] m = Frame(76, APP_MAIN, 0, 0x63);
                    Meters.CopyTo(m, 11);
                    Send(tcp, m);
                    return;
                case 0x53: case 0x54: Flat(Scene, p + (fn == 0x54 ? 12 : 0)); Send(tcp, Ack(fn)); return;
                case 0xC1: Io(f, true); Send(tcp, Ack(fn)); return;
                case 0x60: Send(tcp, Scene); return;
                case 0xAC: Array.Copy(f, 12, Emergency[f[11] & 1], 0, 192); goto case 0xAD;
                case 0xAD:
                    byte[] e = Frame(209, APP_MAIN, 0, 0xAC);
                    e[11] = f[11];
                    Emergency[f[11] & 1].CopyTo(e, 12);
                    Send(tcp, e);
                    return;
                case 0x5B:
                    Array.Copy(f, 12, Scene, 11, 16);
                    Presets[p] = (byte[])Scene.Clone();
                    PresetName(p, Scene);
                    Send(tcp, PresetNames);
                    return;
                case 0x62: Presets[p] = null; PresetName(p, null); Send(tcp, PresetNames); return;
                case 0x5C: if (Presets[p] != null) Load(Presets[p], 11); Send(tcp, Scene); return;
                case 0x5D: Load(f, 11); Send(tcp, Scene); return;
                case 0x55:
                    for (int t = 0, side = f[12] == 1 ? 12 : 0; t < 12; t++)
                        if (f[13 + t] != 0 && t != p) Array.Copy(Scene, Ch(side + p), Scene, Ch(side + t), side == 0 ? 84 : 75);
                    Send(tcp, Scene);
                    return;
                case 0x5F: case 0x87: Restore(fn == 0x87); Send(tcp, Frame(19, APP_MAIN, 0, fn)); Send(tcp, Scene); return;
                case 0x66:
                    byte[] x = Frame(4494, APP_MAIN, 0, 0x66), src = f[11] == 0 ? Scene : Presets[p];
                    x[11] = f[11];
                    if (src != null) Array.Copy(src, 11, x, 12, 4157);
                    Send(tcp, x);
                    return;
                case 0x69:
                    int i = f[11] == 0 ? 16 : p;
                    if (i == 16) Load(f, 12);
                    else
                    {
                        Presets[i] = f.Skip(12).Take(4157).All(b => b == 0) ? null : (byte[])Scene.Clone();
                        if (Presets[i] != null) Array.Copy(f, 12, Presets[i], 11, 4157);
                        PresetName(i, Presets[i]);
                    }
                    byte[] next = Frame(19, APP_MAIN, 0, 0x6A);
                    next[11] = (byte)((i + 1) % 17);
                    Send(tcp, next);
                    return;
                case 0xAA: parts.Clear(); got.Clear(); return;
                case 0x07: Send(tcp, RouteTable()); return;
                case 0x8D:
                    Route(p, f[12], f, 13, 29, 31);
                    byte[] one = Frame(65, APP_MAIN, 0, 0x8D);
                    one[11] = f[11]; one[12] = RouteOn[p];
                    Array.Copy(Routes, 300 + 16 * p, one, 13, 16);
                    Array.Copy(Routes, 428 + 32 * p, one, 29, 31);
                    Send(tcp, one);
                    return;
                case 0xB4: // no reply: the program has no handler for it and reads the table back with 0x07
                    for (int k = 0; k < 8; k++) Route(k, f[12 + 49 * k], f, 13 + 49 * k, 29 + 49 * k, Math.Min(32, f.Length - 34 - 49 * k));
                    if (f.Length == 417) Array.Copy(f, 404, Routes, 684, 8);
                    return;
            }
            if (!Io(f, true)) return;
            byte[] r = (byte[])f.Clone();
            Io(r, false);
            Send(tcp, r);
        }

        // Moves the values of a set frame into the scene (w) or back from it into a reply of the same layout.
        bool Io(byte[] f, bool w)
        {
            void X(int at, int to, int n = 1) { for (int k = 0; k < n; k++) if (w) Scene[to + k] = f[at + k]; else f[at + k] = Scene[to + k]; }
            int fn = f[10], a = f[11], o;
            int c = a - 1 + (fn == 0x46 || fn == 0x48 || fn == 0x4A ? 12 : 0);
            switch (fn)
            {
                case 0x45: case 0x46:
                    o = Band(c, f[12] == 1 ? 8 : f[12] == 2 ? 9 : f[12] - 3);
                    X(13, o); X(17, o + 1); X(16, o + 2); X(14, o + 3, 2); X(18, o + 5); X(19, Ch(c) + G(c) + 5);
                    break;
                case 0x43: o = Ch(c); X(13, o + 2); X(15, o + 3, 4); X(14, o + 7); X(12, o + 8); break;
                case 0x47: case 0x48: X(12, Ch(c) + G(c) + 66, 8); break;
                case 0x49: case 0x4A: X(12, Ch(c) + G(c) + 2, 3); break;
                case 0x78: case 0x7A: case 0x7C: case 0x7E:
                    for (int i = 0; i < 12; i++) X(11 + i, Ch(i + (fn >= 0x7C ? 12 : 0)) + ((fn & 2) == 0 ? 1 : 0));
                    break;
                case 0x51: case 0x56: for (int i = 0; i < 12; i++) X(11 + i, Ch(i) + (fn == 0x56 ? 83 : 82)); break;
                case 0x5A: X(13, NameAt(a - 1 + 12 * f[12]), 16); break;
                case 0x65:
                    for (int i = 0; i < 12; i++)
                        if (w) { Scene[Ch(i) + 81] = (byte)(f[11 + i] >> 4 & 1); Scene[Ch(i + 12) + 74] = (byte)(f[11 + i] & 1); }
                        else f[11 + i] = (byte)(Scene[Ch(i) + 81] << 4 | Scene[Ch(i + 12) + 74]);
                    break;
                case 0xB5: // a stereo pair: the partner (even/odd) takes the same link flag
                    int lk = f[12] + (a == 0x7C ? 12 : 0);
                    X(13, LINK + lk);
                    if (w) Scene[LINK + (lk ^ 1)] = f[13];
                    break;
                case 0xA8: if (w) VolPriority = f[11]; else f[11] = VolPriority; break;
                case 0x4E:
                    o = MATRIX + 22 * (a - 1);
                    X(12, o, 20);
                    if (a <= 12) X(33, o + 21);
                    if (a > 20) break;
                    int st = STATUS + 3 * (a - 1), v = Scene[st] << 16 | Scene[st + 1] << 8 | Scene[st + 2];
                    for (int j = 0; j < 20; j++)
                        if (w) v = f[34 + j] != 0 ? v | 1 << j : v & ~(1 << j);
                        else f[34 + j] = (byte)(v >> j & 1);
                    Scene[st] = (byte)(v >> 16); Scene[st + 1] = (byte)(v >> 8); Scene[st + 2] = (byte)v;
                    break;
                case 0xBC: // clear: [11] = 0 the 12 x 12 block, else all 20 x 20
                    for (int row = 0, n = a == 0 ? 12 : 20; row < n && w; row++)
                        for (int j = 0; j < n; j++)
                        {
                            Scene[MATRIX + 22 * row + j] = 160;
                            Scene[STATUS + 3 * row + 2 - j / 8] &= (byte)~(1 << j % 8);
                        }
                    break;
                case 0x4B: // ducker slot [11]: threshold, depth, active time (base 100 in the scene), bypass
                    o = DUCKER + 80 + 5 * a;
                    X(12, o, 2); X(16, o + 4);
                    if (w) { Scene[o + 2] = (byte)(f[15] / 100); Scene[o + 3] = (byte)(f[15] % 100); }
                    else f[15] = (byte)(Scene[o + 2] * 100 + Scene[o + 3]);
                    break;
                case 0x4C: X(12, DUCKER + 10 * a, 10); break;
                case 0xB8: o = DCA + 42 * a; X(12, o, 24); X(36, o + 26, 16); break;
                case 0xB9: case 0xBA: X(12, DCA + 42 * a + 24 + fn - 0xB9); break;
                case 0x86:
                    for (int i = 0; i < 6; i++)
                        if (w) { Scene[AUTOMIX + 6 + 2 * i] = (byte)(f[11 + i] & 1); Scene[AUTOMIX + 7 + 2 * i] = (byte)(f[11 + i] >> 4 & 1); }
                        else f[11 + i] = (byte)(Scene[AUTOMIX + 6 + 2 * i] | Scene[AUTOMIX + 7 + 2 * i] << 4);
                    break;
                case 0x57:
                    X(11, AUTOMIX + 5);
                    if (w) { Scene[AUTOMIX + 2] = (byte)(f[15] / 100); Scene[AUTOMIX + 3] = (byte)(f[15] % 100); }
                    else f[15] = (byte)(Scene[AUTOMIX + 2] * 100 + Scene[AUTOMIX + 3]);
                    break;
                case 0x6E: X(11, FBC + 1, 4); break;
                case 0x70:
                    X(11, FBC);
                    for (int i = 0; i < 24 && w; i++)
                        if (f[13] != 0 || f[12] != 0 && Scene[FBC + 5 + i] != 2)
                        {
                            Scene[FBC + 5 + i] = 0;
                            Array.Clear(Scene, FBC + 29 + 2 * i, 2);
                            Array.Clear(Scene, FBC + 77 + 2 * i, 2);
                        }
                    break;
                case 0x6D: X(11, RELAY, 2); break;
                case 0x9D: X(11, GPI, 24); if (!w) f[35] = BroadPriority; break;
                case 0xA6: X(11, POWER, 2); break;
                case 0x58: X(11, INFO, 16); break;
                case 0x8A: X(11, PASSWORD, 9); if (!w) f[10] = 0x89; break;
                case 0xC1:
                    int[] order = { 8, 9, 0, 1, 2, 3, 4, 5, 6, 7 };
                    for (int i = 0, q = 12; i < 10; i++, q += 7)
                    {
                        o = Band(c + 12, order[i]);
                        X(q, o); X(q + 1, o + 3, 2); X(q + 3, o + 2); X(q + 4, o + 1); X(q + 5, o + 5); X(q + 6, Ch(c + 12) + 5);
                    }
                    break;
                default: return false;
            }
            return true;
        }

        void Sub(Socket tcp, SubDevice s, byte[] f)
        {
            byte[] r = s.Recall;
            switch (f[10])
            {
                case 0x60:
                    Send(tcp, r);
                    if (s.Zones != null) { Send(tcp, s.Zones[0]); Send(tcp, s.Zones[1]); }
                    return;
                case 0xB2:
                    if (f[11] == 0) r[s.LockAt] = f[12];
                    byte[] l = Frame(18, s.AppId, s.L, 0xB2);
                    l[11] = r[s.LockAt];
                    Send(tcp, l);
                    return;
                case 0x58:
                    Array.Copy(f, 11, r, s.NameAt, 16);
                    byte[] n = Frame(39, s.AppId, s.L, 0x59);
                    Array.Copy(r, s.NameAt, n, 11, 16);
                    Send(tcp, n);
                    return;
                case 0xC0 when s.AppId == APP_PAGER:
                    Array.Copy(f, 11, r, 1319, 4);
                    byte[] pw = Frame(20, s.AppId, s.L, 0xC0);
                    Array.Copy(r, 1319, pw, 11, 4);
                    Send(tcp, pw);
                    return;
                case 0x96: case 0x97: case 0x98:
                    byte[] z = f[10] == 0x96 ? r : s.Zones[f[10] - 0x97];
                    Array.Copy(f, 11, z, 11, z.Length - 16);
                    if (tcp != null) Send(tcp, z); // on the group the cut-packet 0xA5 is the answer
                    return;
                case 0x5D: Array.Copy(f, 11, r, 11, 63); break;
                case 0x9B: // upload layout -> recall layout (protocol.md 4.16)
                    Array.Copy(f, 13, r, 13, 41);
                    Array.Copy(f, 62, r, 54, 8);
                    Array.Copy(f, 70, r, 62, 500);
                    r[563] = f[571];
                    Array.Copy(f, 54, r, 564, 8);
                    Array.Copy(f, 572, r, 572, 128);
                    break;
                default: return;
            }
            byte[] ack = Frame(19, s.AppId, s.L, 0x52);
            ack[12] = f[10];
            Send(tcp, ack);
        }
    }

    // Splits a byte stream into frames the way the program's RecByte does: 01 20 03, length in [3..4], 0x40 at the end.
    class Framer
    {
        readonly List<byte> b = new List<byte>();

        public void Feed(byte[] d, int n, Action<byte[]> frame)
        {
            for (int i = 0; i < n; i++)
            {
                byte c = d[i];
                if (b.Count == 0 && c != 0x01 || b.Count == 1 && c != 0x20 || b.Count == 2 && c != 0x03) { b.Clear(); continue; }
                b.Add(c);
                int len = b.Count > 11 ? b[3] << 8 | b[4] : int.MaxValue;
                if (b.Count == len && c == 0x40) frame(b.ToArray());
                if (b.Count >= len) b.Clear();
            }
        }
    }

    static class Program
    {
        // mono DeviceStandIn.exe [ip] [multicast group]
        static void Main(string[] args)
        {
            StandIn d = StandIn.Start(args.Length > 0 ? args[0] : "127.0.0.2", args.Length > 1 ? args[1] : null);
            Console.WriteLine("device stand-in on " + d.Ip + " (tcp " + StandIn.TcpPort + ", udp " + StandIn.UdpPort
                + (d.Group != null ? ", group " + d.Group + ":" + StandIn.GroupPort : "") + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
