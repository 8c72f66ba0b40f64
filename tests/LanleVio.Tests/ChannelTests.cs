using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceStandIn;
using FFT;
using Lib.Controls;
using EQParam = FFT.EQParam;
using LanleVio.bean;
using LanleVio.page;
using LanleVio.util;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>
    /// Channel, DSP, FBC, matrix, ducker, automix and DCA jobs in mode 0: each test does the page handler's
    /// steps on the selected main unit, the frame goes over the TCP session to the stand-in, and the
    /// reply goes to the ReceiveConverter method MainWindow.ConvertData calls for its ack code.
    /// </summary>
    [Collection("device")]
    public class ChannelTests : IDisposable
    {
        readonly DeviceFixture fx;
        readonly DeviceManager devManager = DeviceManager.getInstance();
        readonly Command command = Command.getInstance();
        readonly Connect connect = Connect.getInstance();
        readonly ReceiveConverter rec = ReceiveConverter.getInstance();
        readonly Frames frames = new Frames();
        readonly byte[] scene;
        readonly Device device;

        public ChannelTests(DeviceFixture fx)
        {
            this.fx = fx;
            scene = fx.Dev.Scene;
            connect.onReceiveEvent += frames.Feed;
            device = Connected();
        }

        public void Dispose() => connect.onReceiveEvent -= frames.Feed;

        // Connect as the program does (Session), then recall the scene so the model starts as the unit is.
        Device Connected()
        {
            Device dev = Session.ConnectTcp(fx);
            Recall();
            return dev;
        }

        // MainWindow.ConvertData case 96 (hDevId = bytes 7 + 8).
        void Recall()
        {
            byte[] f = Send(command.CMD_RECALL(), 0x60);
            rec.convertCurrentSceneData(f[7] + f[8], f);
        }

        byte[] Send(byte[] frame, int reply)
        {
            connect.NotifySendThread(frame);
            return frames.Wait(reply);
        }

        static int Other(int cur, int a, int b) => cur == a ? b : a;

        void Link(int ch) => device.m_ChanelEdit[ch].link = device.m_ChanelEdit[device.GetLinkPos(ch)].link = 1;

        /// <summary>A fader step on a linked output sets both gains of the pair; reply 0x7C -> convertGainData.</summary>
        [Fact]
        public void Gain_of_a_linked_output_pair()
        {
            int ch = 14, other = 15, v = Other(device.m_ChanelEdit[ch].chGain, 100, 140);
            Link(ch);
            // GainPage.ChanelSliderValue
            device.m_ChanelEdit[ch].chGain = v;
            if (device.m_ChanelEdit[ch].link == 1) device.m_ChanelEdit[device.GetLinkPos(ch)].chGain = v;
            int[] gains = Enumerable.Range(12, 12).Select(i => device.m_ChanelEdit[i].chGain).ToArray();
            byte[] r = Send(command.CMD_Gain(GainPage.OUT, gains), 0x7C);
            Assert.Equal(v, scene[StandIn.Ch(ch) + 1]);
            Assert.Equal(v, scene[StandIn.Ch(other) + 1]);
            rec.convertGainData(r);
            Assert.Equal(v, device.m_ChanelEdit[ch].chGain);
            Assert.Equal(v, device.m_ChanelEdit[other].chGain);
            Assert.Equal(scene[StandIn.Ch(12) + 1], device.m_ChanelEdit[12].chGain);
        }

        /// <summary>The strip's Mute flips the input and its linked partner (high nibble of 0x65); reply -> convertMuteData.</summary>
        [Fact]
        public void Mute_of_a_linked_input_pair()
        {
            int ch = 4, other = 5, flag = device.m_ChanelEdit[ch].chMute == 0 ? 1 : 0;
            Link(ch);
            // GainPage.imute_Click, channel view
            int[] mute = Enumerable.Range(0, 24).Select(i => device.m_ChanelEdit[i].chMute).ToArray();
            mute[ch] = flag;
            if (device.m_ChanelEdit[ch].link == 1) mute[device.GetLinkPos(ch)] = flag;
            byte[] r = Send(command.CMD_Mute(mute), 0x65);
            Assert.Equal(flag, scene[StandIn.Ch(ch) + 81]);
            Assert.Equal(flag, scene[StandIn.Ch(other) + 81]);
            Assert.Equal(device.m_ChanelEdit[ch + 12].chMute, scene[StandIn.Ch(ch + 12) + 74]);
            rec.convertMuteData(r);
            Assert.Equal(flag, device.m_ChanelEdit[ch].chMute);
            Assert.Equal(flag, device.m_ChanelEdit[other].chMute);
        }

        /// <summary>Link on an output links the pair on the unit; reply 0xB5 -> convertLinkData links the partner and copies the channel to it.</summary>
        [Fact]
        public void Link_of_an_output_pair_copies_the_channel_to_its_partner()
        {
            int ch = 16, other = 17, link = device.m_ChanelEdit[ch].link == 0 ? 1 : 0;
            device.m_ChanelEdit[other].chGain = Other(device.m_ChanelEdit[ch].chGain, 90, 110);
            device.m_ChanelEdit[other].eqAll_bypas = device.m_ChanelEdit[ch].eqAll_bypas == 0 ? 1 : 0;
            // GainPage.Single_Link_Click
            byte[] r = Send(command.Cmd_Link(ch, link), 0xB5);
            Assert.Equal(link, scene[StandIn.LINK + ch]);
            Assert.Equal(link, scene[StandIn.LINK + other]);
            Assert.Equal(ch, rec.convertLinkData(r));
            Assert.Equal(link, device.m_ChanelEdit[ch].link);
            Assert.Equal(link, device.m_ChanelEdit[other].link);
            Assert.Equal(device.m_ChanelEdit[ch].chGain, device.m_ChanelEdit[other].chGain);
            Assert.Equal(device.m_ChanelEdit[ch].eqAll_bypas, device.m_ChanelEdit[other].eqAll_bypas);
        }

        /// <summary>A frequency spinner on an output band (0x46, freq split base 100); reply -> convertEQData.</summary>
        [Fact]
        public void Eq_band_frequency_of_an_output()
        {
            int ch = 13, band = 3;
            device.chPos = ch;
            EQParam eq = device.m_ChanelEdit[ch].m_eqEdit[band];
            int v = Other(eq.FreqIndex, 257, 199);
            // DspPage.onSpinChangeHandle, spinner type 0
            eq.FreqIndex = v;
            if (device.m_ChanelEdit[ch].link == 1) device.GetLinkCh(ch).m_eqEdit[band].FreqIndex = v;
            byte[] r = Send(command.EQ_DSP(eq, device.chPos, band), 0x46);
            int o = StandIn.Band(ch, band);
            Assert.Equal(v / 100, scene[o + 3]);
            Assert.Equal(v % 100, scene[o + 4]);
            Assert.Equal(ch, rec.convertEQData(r));
            Assert.Equal(band, device.feqPos);
            Assert.Equal(v, eq.FreqIndex);
            Assert.Equal(scene[o + 1], eq.GainIndex);
        }

        /// <summary>Rule: the pass bands travel as band codes 1/2 with filter type + 3, and read back as the same band and type.</summary>
        [Fact]
        public void Eq_pass_band_code_and_type_round_trip()
        {
            int ch = 0, band = 9;
            device.chPos = ch;
            EQParam eq = device.m_ChanelEdit[ch].m_eqEdit[band];
            int t = Other(eq.TypeIndex, 2, 3);
            // DspPage.Eqcombox_SelectionChanging, then the top frequency
            eq.TypeIndex = t;
            eq.FreqIndex = 300;
            byte[] r = Send(command.EQ_DSP(eq, ch, band), 0x45);
            Assert.Equal(2, r[12]);
            Assert.Equal(t + 3, scene[StandIn.Band(ch, band)]);
            Assert.Equal(3, scene[StandIn.Band(ch, band) + 3]);
            eq.TypeIndex = eq.FreqIndex = 0;
            rec.convertEQData(r);
            Assert.Equal(band, device.feqPos);
            Assert.Equal(t, eq.TypeIndex);
            Assert.Equal(300, eq.FreqIndex);
        }

        /// <summary>Default flattens the EQ on the unit; its 0x52 ack with sub-command 0x53 makes DspPage (507) flatten the model.</summary>
        [Fact]
        public void Eq_flat_of_an_input()
        {
            int ch = 3, band = 2;
            device.chPos = ch;
            scene[StandIn.Band(ch, band) + 1] = 50; // a boosted band, as an EQ gain change leaves it
            device.m_ChanelEdit[ch].m_eqEdit[band].GainIndex = 50;
            // DspPage.Flat_Click
            connect.NotifySendThread(command.EQ_FLAT(device.chPos));
            byte[] ack;
            while ((ack = frames.Wait(0x52))[12] == 0x52) { } // skip heartbeat acks
            Assert.Equal(36, scene[StandIn.Band(ch, band) + 1]);
            // MainWindow.ConvertData case 82: sub-command 83 -> 500/507 -> DspPage
            Assert.Equal(83, ack[11] * 0x100 + ack[12]);
            device.setUser_EQFlat(device.chPos);
            if (device.m_ChanelEdit[device.chPos].link == 1) device.setUser_EQFlat(device.GetLinkPos(device.chPos));
            Assert.Equal(36, device.m_ChanelEdit[ch].m_eqEdit[band].GainIndex);
            Assert.Equal(1, device.m_ChanelEdit[ch].m_eqEdit[6].ByPass);
        }

        /// <summary>The gate threshold spinner on a linked input (0x43); reply -> convertGateData copies it to the partner.</summary>
        [Fact]
        public void Gate_threshold_of_a_linked_input()
        {
            int ch = 6, other = 7;
            device.chPos = ch;
            Link(ch);
            LimitEdit g = device.m_ChanelEdit[ch].gateExpData;
            int v = Other(g.limit_threshold, 40, 60);
            // DspPage.onLimiterSpinnerValue, itg 0 (FreshLimiterData)
            g.limit_threshold = (byte)v;
            byte[] r = Send(command.IN_GATE_EXP(device, device.chPos), 0x43);
            Assert.Equal(v, scene[StandIn.Ch(ch) + 2]);
            Assert.Equal(ch, rec.convertGateData(r));
            Assert.Equal(v, device.m_ChanelEdit[other].gateExpData.limit_threshold);
            Assert.Equal(g.limit_attack, device.m_ChanelEdit[other].gateExpData.limit_attack);
        }

        /// <summary>The compressor gain slider sends a copy with the new gain (0x48); only the reply (convertCompData) sets the model.</summary>
        [Fact]
        public void Compressor_gain_of_an_output()
        {
            int ch = 20;
            device.chPos = ch;
            LimitEdit lim = device.m_ChanelEdit[ch].dynLimitData;
            int v = Other(lim.limit_gain, 10, 20);
            // DspPage.dynGainValueChanged (copyData2SendLimiter)
            var send = new LimitEdit();
            send.copyLimitData(lim);
            send.limit_gain = (byte)v;
            byte[] r = Send(command.COM_DYN(send, device.chPos), 0x48);
            Assert.Equal(v, scene[StandIn.Ch(ch) + StandIn.G(ch) + 72]);
            Assert.NotEqual(v, lim.limit_gain);
            Assert.Equal(ch, rec.convertCompData(r));
            Assert.Equal(v, lim.limit_gain);
            Assert.Equal(scene[StandIn.Ch(ch) + StandIn.G(ch) + 68], lim.limit_attack);
        }

        /// <summary>The delay spinner (0x49, time as two bytes); reply -> convertDelayData.</summary>
        [Fact]
        public void Delay_time_of_an_input()
        {
            int ch = 1;
            device.chPos = ch;
            CHEdit c = device.m_ChanelEdit[ch];
            int v = Other(c.delayTime, 1000, 700);
            // DspPage.onDelaySpinnerValue
            c.delayTime = v;
            byte[] r = Send(command.IN_DELAY(device.chPos), 0x49);
            int o = StandIn.Ch(ch) + StandIn.G(ch);
            Assert.Equal(v, scene[o + 3] << 8 | scene[o + 4]);
            rec.convertDelayData(r);
            Assert.Equal(v, c.delayTime);
            Assert.Equal(scene[o + 2], c.delayPower);
        }

        /// <summary>Polarity on a linked output (0x7E): the page sets the partner first, the frame carries both; reply -> convertInvertData.</summary>
        [Fact]
        public void Invert_of_a_linked_output_pair()
        {
            int ch = 18, other = 19;
            device.chPos = ch;
            Link(ch);
            CHEdit c = device.m_ChanelEdit[ch];
            // DspPage.PloarityBtn_Click
            int mode = c.invert == 0 ? 1 : 0;
            if (c.link == 1) device.GetLinkCh(device.chPos).invert = mode;
            byte[] r = Send(command.CMD_Invert(device.chPos, mode, device), 0x7E);
            Assert.Equal(mode, scene[StandIn.Ch(ch)]);
            Assert.Equal(mode, scene[StandIn.Ch(other)]);
            rec.convertInvertData(r);
            Assert.Equal(mode, c.invert);
            Assert.Equal(mode, device.m_ChanelEdit[other].invert);
        }

        /// <summary>48V of an input (0 = on, after the user's Yes); reply 0x56 -> convert48VData.</summary>
        [Fact]
        public void Phantom_power_of_an_input()
        {
            int ch = 2;
            device.chPos = ch;
            // DspPage.Btn_48V_Click -> handleV48
            int flag = device.m_ChanelEdit[ch].DC48VFlag == 0 ? 1 : 0;
            device.m_ChanelEdit[device.chPos].DC48VFlag = flag;
            byte[] r = Send(command.DC48V(device), 0x56);
            Assert.Equal(flag, scene[StandIn.Ch(ch) + 83]);
            rec.convert48VData(r);
            Assert.Equal(flag, device.m_ChanelEdit[ch].DC48VFlag);
            Assert.Equal(scene[StandIn.Ch(0) + 83], device.m_ChanelEdit[0].DC48VFlag);
        }

        /// <summary>Sensitivity of a linked input (0x51, partner set by the page); reply -> convertSensitiveData.</summary>
        [Fact]
        public void Sensitivity_of_a_linked_input()
        {
            int ch = 9, other = 8;
            device.chPos = ch;
            Link(ch);
            CHEdit c = device.m_ChanelEdit[ch];
            int v = Other(c.sensitivityindex, 3, 5);
            // DspPage.onSensitivityChange
            c.sensitivityindex = v;
            if (c.link == 1) device.GetLinkCh(device.chPos).sensitivityindex = v;
            byte[] r = Send(command.CMD_Sensitive(), 0x51);
            Assert.Equal(v, scene[StandIn.Ch(ch) + 82]);
            Assert.Equal(v, scene[StandIn.Ch(other) + 82]);
            rec.convertSensitiveData(r);
            Assert.Equal(v, c.sensitivityindex);
            Assert.Equal(v, device.m_ChanelEdit[other].sensitivityindex);
        }

        /// <summary>The Volume Priority box (0xA8); reply -> convertVolumePriority.</summary>
        [Fact]
        public void Volume_priority()
        {
            // DspPage.volumeCheck_Click -> SendVolumePriority
            device.VolPriority = device.VolPriority == 0 ? 1 : 0;
            int v = device.VolPriority;
            byte[] r = Send(command.CMD_VOL_PRIORITY(device.VolPriority), 0xA8);
            Assert.Equal(v, fx.Dev.VolPriority);
            device.VolPriority = 1 - v;
            rec.convertVolumePriority(r);
            Assert.Equal(v, device.VolPriority);
        }

        /// <summary>An input FBC button edits the FBC row (21) of the matrix (0x4E); reply -> convertMatrixData sets the selection.</summary>
        [Fact]
        public void Fbc_selection_of_an_input()
        {
            int pos = 3, row = FbcPage.FBC_INPUT;
            Matrix mx = device.matrix;
            // FbcPage.Btn_Click, input side (GetSendFbcInputSelectData, GetMatrixSendStatus)
            int status = device.fbc.selections[pos] == 0 ? 1 : 0, on = status == 0 ? 0 : 160;
            int[] gains = Enumerable.Range(0, 20).Select(i => i == pos ? on : mx.Gain[row][i]).ToArray();
            if (device.m_ChanelEdit[pos].link == 1) gains[device.GetLinkPos(pos)] = on;
            int[] statuses = (int[])mx.Status[row].Clone();
            byte[] r = Send(command.CMD_MATRIX(row, gains, statuses, 0), 0x4E);
            Assert.Equal(on, scene[StandIn.MATRIX + 22 * row + pos]);
            rec.convertMatrixData(r);
            Assert.Equal(status, device.fbc.selections[pos]);
            Assert.Equal(on, mx.Gain[row][pos]);
        }

        /// <summary>Rule: an output FBC button rides in byte 33 of the output's own row (column 21) and reads back as selection 12 + output.</summary>
        [Fact]
        public void Fbc_selection_of_an_output_uses_column_21()
        {
            int pos = 17, i = pos - 12, row = FbcPage.FBC_INPUT;
            Matrix mx = device.matrix;
            // FbcPage.Btn_Click, output side (GetSendFbcOutputSelectData, GetMatrixSendStatus(i, FBC_INPUT, -1))
            int status = device.fbc.selections[pos] == 0 ? 1 : 0, on = status == 0 ? 0 : 160;
            int[] gains = mx.Gain[i].Take(20).ToArray();
            int[] statuses = (int[])mx.Status[i].Clone();
            byte[] r = Send(command.CMD_MATRIX(i, gains, statuses, on), 0x4E);
            Assert.Equal(on, scene[StandIn.MATRIX + 22 * i + row]);
            rec.convertMatrixData(r);
            Assert.Equal(status, device.fbc.selections[pos]);
            Assert.Equal(on, mx.Gain[i][row]);
        }

        // MatrixPage.SendMatrix: one output's row with its FBC gain (column 21) for rows 0-11.
        byte[] SendMatrix(int row, int[] gains, int[] status) => Send(command.CMD_MATRIX(row, gains, status, row < 12 ? gains[21] : 0), 0x4E);

        /// <summary>MatrixPage: a cross point (network source on a local output) and then its gain; both come back on a recall.</summary>
        [Fact]
        public void Matrix_cross_point_and_gain_survive_a_recall()
        {
            int r = 2, c = 14, v = Other(device.matrix.Gain[r][c], 100, 170);
            // Cell_Click, then onGainSliderValueChanged on the selected point
            int[] status = (int[])device.matrix.Status[r].Clone();
            int on = status[c] = status[c] == 0 ? 1 : 0;
            rec.convertMatrixData(SendMatrix(r, (int[])device.matrix.Gain[r].Clone(), status));
            Assert.Equal(on, device.matrix.Status[r][c]);
            int[] gains = (int[])device.matrix.Gain[r].Clone();
            gains[c] = v;
            rec.convertMatrixData(SendMatrix(r, gains, (int[])device.matrix.Status[r].Clone()));
            Assert.Equal(v, device.matrix.Gain[r][c]);
            device.matrix.Reset();
            Recall();
            Assert.Equal(on, device.matrix.Status[r][c]);
            Assert.Equal(v, device.matrix.Gain[r][c]);
        }

        /// <summary>MatrixPage CLEAR 12x12 (0xBC, [11] = 0): the local block goes off at 0 dB; network rows and columns keep their points, also after a recall.</summary>
        [Fact]
        public void Matrix_clear_0_keeps_the_network_points()
        {
            foreach (var (r, c) in new[] { (1, 1), (1, 14), (14, 3) })
            {
                int[] status = (int[])device.matrix.Status[r].Clone(), gains = (int[])device.matrix.Gain[r].Clone();
                status[c] = 1;
                gains[c] = 100;
                rec.convertMatrixData(SendMatrix(r, gains, status));
            }
            rec.convertClearMatrix(Send(command.CMD_CLEAR_MATRIX(0), 0xBC));
            for (int pass = 0; pass < 2; pass++, Recall())
            {
                Assert.Equal(0, device.matrix.Status[1][1]);
                Assert.Equal(160, device.matrix.Gain[1][1]);
                Assert.Equal(1, device.matrix.Status[1][14]);
                Assert.Equal(1, device.matrix.Status[14][3]);
                Assert.Equal(100, device.matrix.Gain[14][3]);
            }
        }

        /// <summary>DuckerPage: a slot's settings (0x4B; active time past 100 steps) and its priority row (0x4C, nibble pairs, linked input pair) come back on a recall.</summary>
        [Fact]
        public void Ducker_slot_and_priority_survive_a_recall()
        {
            int slot = 3, act = Other(device.ducker.actValues[slot], 150, 120), src = 4, level = Other(device.ducker.arrLevel[slot][src], 11, 6);
            Link(src);
            // onDuckSpinChange (iTg 2) -> SendDucker
            int[] data = { 70, 30, act, 1 };
            rec.convertDuckerData(Send(command.CMD_Ducker(slot, data), 0x4B));
            Assert.Equal(act, device.ducker.actValues[slot]);
            // onPrioritySpinChange on source 5, linked to source 6
            int[] levels = (int[])device.ducker.arrLevel[slot].Clone();
            levels[src] = levels[device.GetLinkPos(src)] = level;
            Assert.Equal(slot, rec.convertDuckerPriorityData(Send(command.CMD_Duck_Priority(slot, levels), 0x4C)));
            device.ducker.Reset();
            Recall();
            Ducker d = device.ducker;
            Assert.Equal(data, new[] { d.thresValues[slot], d.depthValues[slot], d.actValues[slot], d.bypassValues[slot] });
            Assert.Equal(levels, d.arrLevel[slot]);
        }

        /// <summary>The FBC gain slider (0x6E: bypass, gain, mode, release); only the reply (convertFbcSetData) sets the model gain.</summary>
        [Fact]
        public void Fbc_gain()
        {
            int v = Other(device.fbc.gain, 40, 60);
            // FbcPage.fbcSliderValueChanged -> SendFbcData
            byte[] r = Send(command.CMD_Fbc_Set(v), 0x6E);
            Assert.Equal(v, scene[StandIn.FBC + 2]);
            Assert.Equal(device.fbc.mode, scene[StandIn.FBC + 3]);
            Assert.NotEqual(v, device.fbc.gain);
            rec.convertFbcSetData(r);
            Assert.Equal(v, device.fbc.gain);
        }

        /// <summary>DYN clears the dynamic FBC filters on the unit and keeps the static ones (0x70); reply -> convertFbcDynData.</summary>
        [Fact]
        public void Fbc_clear_dynamic_filters()
        {
            scene[StandIn.FBC + 5] = 1; scene[StandIn.FBC + 29] = 4; // a dynamic filter
            scene[StandIn.FBC + 6] = 2; scene[StandIn.FBC + 31] = 5; // a static one
            // FbcPage.TB_Static_Btn_Click, DYN: CMD_Fbc_Dyn(1, 0)
            byte[] r = Send(command.CMD_Fbc_Dyn(1, 0), 0x70);
            Assert.Equal(0, scene[StandIn.FBC + 5]);
            Assert.Equal(0, scene[StandIn.FBC + 29]);
            Assert.Equal(2, scene[StandIn.FBC + 6]);
            Assert.Equal(5, scene[StandIn.FBC + 31]);
            rec.convertFbcDynData(r);
            Assert.Equal(scene[StandIn.FBC], device.fbc.stFliter);
        }

        /// <summary>An automix source button on an odd input (high nibble of 0x86); reply -> convertAutoMixerData.</summary>
        [Fact]
        public void Automix_source()
        {
            int index = 9;
            AutoMix am = device.autoMix;
            // AutoMixerPage.sourceLocalClick
            int cur = am.autoMix[index] == 0 ? 1 : 0;
            int[] set = Enumerable.Range(0, 12).Select(i => i == index ? cur : am.autoMix[i]).ToArray();
            if (device.m_ChanelEdit[index].link == 1) set[device.GetLinkPos(index)] = cur;
            byte[] r = Send(command.CMD_AutoMixer(set), 0x86);
            Assert.Equal(cur, scene[StandIn.AUTOMIX + 6 + index]);
            Assert.Equal(set[index - 1], scene[StandIn.AUTOMIX + 5 + index]);
            rec.convertAutoMixerData(r);
            Assert.Equal(cur, am.autoMix[index]);
        }

        /// <summary>The automix time slider (0x57: power, time); reply -> convertAutoMixerOtherData.</summary>
        [Fact]
        public void Automix_active_time()
        {
            AutoMix am = device.autoMix;
            int v = Other(am.autoMixTime, 150, 60);
            // AutoMixerPage.onAutoMixerSliderValueChanged
            am.autoMixTime = v;
            byte[] r = Send(command.CMD_AutoMixer_Other(), 0x57);
            Assert.Equal(v, scene[StandIn.AUTOMIX + 2] * 100 + scene[StandIn.AUTOMIX + 3]);
            rec.convertAutoMixerOtherData(r);
            Assert.Equal(v, am.autoMixTime);
            Assert.Equal(scene[StandIn.AUTOMIX + 5], am.autoMixPower);
        }

        /// <summary>Rule: an active time of 100 ms steps or more, kept base 100 in the scene, reads back unchanged on a recall.</summary>
        [Fact]
        public void Automix_time_survives_a_recall()
        {
            device.autoMix.autoMixTime = 150;
            Send(command.CMD_AutoMixer_Other(), 0x57);
            device.autoMix.autoMixTime = 0;
            Recall();
            Assert.Equal(150, device.autoMix.autoMixTime);
        }

        /// <summary>Renaming a DCA group (NameWindow) and assigning channels (Set) both go as CMD_DCA_SET (0xB8); reply -> convertDcaSetting.</summary>
        [Fact]
        public void Dca_rename_and_assign()
        {
            int pos = 2;
            DcaGroup g = device.dcaGroup;
            g.dcaPos = pos; // DcaGroupPage.Click_Event
            string name = devManager.strDcaNames[pos] == "STAGE" ? "CHOIR" : "STAGE";
            // NameWindow(2).IdentitySend
            byte[] r = Send(command.CMD_DCA_SET(g.dcaPos, CommonUtil.ConverStr2ByteArray(name), g.status[g.dcaPos]), 0xB8);
            Assert.Equal(name, System.Text.Encoding.ASCII.GetString(scene, StandIn.DCA + 42 * pos + 26, 5));
            Assert.Equal(pos, rec.convertDcaSetting(r));
            Assert.Equal(name, devManager.strDcaNames[pos]);
            // DcaGroupPage: ResetStatus, Mid_Click_Event on output 1 (+ linked partner), Btn_Set_Click
            int[] status = (int[])g.status[pos].Clone();
            int ch = 12, flag = status[ch] == 0 ? 1 : 0;
            status[ch] = flag;
            if (device.m_ChanelEdit[ch].link == 1) status[device.GetLinkPos(ch)] = flag;
            r = Send(command.CMD_DCA_SET(g.dcaPos, CommonUtil.ConverStr2ByteArray(devManager.strDcaNames[g.dcaPos]), status), 0xB8);
            Assert.Equal(flag, scene[StandIn.DCA + 42 * pos + ch]);
            rec.convertDcaSetting(r);
            Assert.Equal(flag, g.status[pos][ch]);
            Assert.Equal(name, devManager.strDcaNames[pos]);
        }

        /// <summary>The DCA fader (0xB9); reply -> convertDcaGain.</summary>
        [Fact]
        public void Dca_gain()
        {
            DcaGroup g = device.dcaGroup;
            g.dcaPos = 5;
            int v = Other(g.gain[5], 120, 150);
            // DcaGroupPage.ChanelSliderValue
            g.gain[g.dcaPos] = v;
            byte[] r = Send(command.CMD_DCA_GAIN(g.dcaPos, v), 0xB9);
            Assert.Equal(v, scene[StandIn.DCA + 42 * 5 + 24]);
            Assert.Equal(5, rec.convertDcaGain(r));
            Assert.Equal(v, g.gain[5]);
            Assert.Equal(5, g.dcaSlidePos);
        }

        /// <summary>The DCA Mute button (0xBA); only the reply (convertDcaMute) sets the model.</summary>
        [Fact]
        public void Dca_mute()
        {
            DcaGroup g = device.dcaGroup;
            g.dcaPos = 7;
            // DcaGroupPage.Dca_Mute_Event
            int flag = g.mute[g.dcaPos] == 0 ? 1 : 0;
            byte[] r = Send(command.CMD_DCA_Mute(g.dcaPos, flag), 0xBA);
            Assert.Equal(flag, scene[StandIn.DCA + 42 * 7 + 25]);
            Assert.NotEqual(flag, g.mute[7]);
            Assert.Equal(7, rec.convertDcaMute(r));
            Assert.Equal(flag, g.mute[7]);
        }
    }
}
