using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CSFileIO;
using DeviceStandIn;
using LanleVio.bean;
using LanleVio.util;
using LanleVio.Util;
using Xunit;

namespace LanleVio.Tests
{
    /// <summary>Main-unit system settings, presets and files over the TCP session.</summary>
    [Collection("device")]
    public class SystemTests : IDisposable
    {
        readonly DeviceFixture fx;
        readonly DeviceManager devManager = DeviceManager.getInstance();
        readonly Connect connect = Connect.getInstance();
        readonly Command command = Command.getInstance();
        readonly ReceiveConverter recConverter = ReceiveConverter.getInstance();
        readonly Frames frames = new Frames();
        readonly Device device;
        readonly string dir = Path.Combine(Path.GetTempPath(), "t3-" + Guid.NewGuid().ToString("N"));
        byte[] Scene => fx.Dev.Scene;

        public SystemTests(DeviceFixture fx)
        {
            this.fx = fx;
            device = Connected();
            connect.onReceiveEvent += frames.Feed;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            connect.onReceiveEvent -= frames.Feed;
            connect.FreshAckLock(false);
            command.FreshDevice(device);
            recConverter.FreshDevice(device);
            Directory.Delete(dir, true);
        }

        Device Connected() => Session.ConnectTcp(fx);

        byte[] Send(byte[] frame, int reply)
        {
            connect.NotifySendThread(frame);
            return frames.Wait(reply);
        }

        // A reply of that code from the device with that app id (acks 0x52 also come with every heartbeat).
        byte[] Wait(int code, int app, int sub = -1)
        {
            while (true)
            {
                byte[] f = frames.Wait(code);
                if (f[6] == app && (sub < 0 || f[12] == sub)) return f;
            }
        }

        static byte[] Ascii(string s) => CommonUtil.ConverStr2ByteArray(s);
        static string Text(byte[] f, int at, int n) => Encoding.ASCII.GetString(f, at, n);
        static int Dev(byte[] r) => r[7] + r[8]; // MainWindow.ConvertData's hDevId

        // MainWindow.ConvertData case 96 (scene): the steps that touch the model.
        void Scene96(byte[] r)
        {
            Command.Is_Recall_All_Data = false;
            recConverter.convertAllSavePreset(Dev(r));
            recConverter.convertCurrentSceneData(Dev(r), r);
            Command.Is_Handle_Busy = true;
            if (devManager.curDevPos >= 0) recConverter.FreshDevice(devManager.GetMainDev(devManager.curDevPos));
        }

        // MainWindow.ConvertData case 97 (preset names).
        void Names(byte[] r) => recConverter.convertDevPresetNameData(fx.Ui, r[5] * 0x100 + r[6], Dev(r), r);

        // SavePresetWindow + SaveLoadCopyPage.SendSavePreset (TCP, connected), reply 97 read into the model.
        void SavePreset(int pos, string name)
        {
            Preset preset = device.preset;
            preset.devPrePos = pos;
            preset.tempName = name;
            connect.FreshAckLock(true);
            Names(Send(command.CMD_SAVE_PRESET(preset.devPrePos, preset.tempName), 0x61));
            connect.FreshAckLock(false);
        }

        /// <summary>SystemPage writes control mode, level, priority and input gain into the Gpi, then CMD_GPI; reply 157 reads both GPIs back.</summary>
        [Fact]
        public void Gpi_settings_reach_the_unit_and_its_reply_sets_the_model()
        {
            Gpi gpi = device.Gpi[1];
            gpi.ctrl = 3; gpi.inLevel = 2; gpi.priority = 1; gpi.inGain = 100;
            fx.Dev.BroadPriority = 2;
            byte[] r = Send(command.CMD_GPI(1, (int[])gpi.outGains.Clone()), 0x9D);
            Assert.Equal(new byte[] { 3, 2, 100 }, Scene.Skip(StandIn.GPI + 12).Take(3));
            Assert.Equal(1, Scene[StandIn.GPI + 23]);
            gpi.ctrl = gpi.inLevel = gpi.inGain = gpi.priority = devManager.broadPriority = 0;
            recConverter.convertGPIData(Dev(r), r);
            Assert.Equal(new[] { 3, 2, 100, 1, 2 }, new[] { gpi.ctrl, gpi.inLevel, gpi.inGain, gpi.priority, devManager.broadPriority });
        }

        /// <summary>An output-gain slider sends its value in the data array only; the model takes it from the reply.</summary>
        [Fact]
        public void Gpi_output_gain_comes_into_the_model_from_the_reply()
        {
            Gpi gpi = device.Gpi[0];
            int v = gpi.outGains[5] == 40 ? 41 : 40;
            int[] data = (int[])gpi.outGains.Clone();
            data[5] = v;
            byte[] r = Send(command.CMD_GPI(0, data), 0x9D);
            Assert.Equal(v, Scene[StandIn.GPI + 3 + 5]);
            Assert.Equal(device.Gpi[1].outGains[0], Scene[StandIn.GPI + 15]);
            Assert.NotEqual(v, gpi.outGains[5]);
            recConverter.convertGPIData(Dev(r), r);
            Assert.Equal(v, gpi.outGains[5]);
        }

        /// <summary>Relay combo (indexes from 16 map down), CMD_RELAY_CTRL, reply 109 into relayCtrl.</summary>
        [Fact]
        public void Relay_control_reaches_the_unit_and_its_reply_sets_the_model()
        {
            int index = 18;
            int relay1 = index >= 16 ? index - 16 : index; // SystemPage.GetSendRelay
            device.relayCtrl_2 = Scene[StandIn.RELAY + 1];
            byte[] r = Send(command.CMD_RELAY_CTRL(relay1, device.relayCtrl_2), 0x6D);
            Assert.Equal(2, Scene[StandIn.RELAY]);
            device.relayCtrl_1 = 0;
            recConverter.convertSysRelayData(r);
            Assert.Equal(2, device.relayCtrl_1);
        }

        /// <summary>EmergencyWindow Save (CMD_EMG_OUT) and Load (CMD_EMG_RECALL), both answered by 0xAC into emgOutSel and expBuffer.</summary>
        [Fact]
        public void Emergency_zones_are_saved_to_the_unit_and_loaded_back()
        {
            Gpi gpi = device.Gpi[1];
            gpi.emgOutSel = new int[16, 12];
            gpi.emgOutSel[0, 3] = 1;
            gpi.emgOutSel[15, 11] = 1;
            devManager.emgSaveFlag = true;
            Emergency(Send(command.CMD_EMG_OUT(1, gpi), 0xAC));
            Assert.Equal(1, fx.Dev.Emergency[1][3]);
            Assert.Equal(1, fx.Dev.Emergency[1][191]);
            Assert.Equal(1, device.expBuffer[102825 + 192 + 191]);

            gpi.emgOutSel = new int[16, 12];
            devManager.emgLoadFlag = true;
            Emergency(Send(command.CMD_EMG_RECALL(device, 1), 0xAC));
            Assert.Equal(1, gpi.emgOutSel[0, 3]);
            Assert.Equal(1, gpi.emgOutSel[15, 11]);
            Assert.Equal(2, gpi.emgOutSel.Cast<int>().Sum());
        }

        // MainWindow.ConvertData case 172.
        void Emergency(byte[] r)
        {
            devManager.emgLoadFlag = false;
            devManager.emgSaveFlag = false;
            recConverter.convertEmergencyOutData(r[5] * 0x100 + r[6], Dev(r), DeviceFixture.DevIp, r);
        }

        /// <summary>NameWindow(DEV) sends CMD_CHANGE_DEV_NAME; reply 88 renames the unit and the connected device.</summary>
        [Fact]
        public void Renaming_the_main_unit_reaches_it_and_the_reply_renames_the_model()
        {
            byte[] r = Send(command.CMD_CHANGE_DEV_NAME(Ascii("HALL-A")), 0x58);
            Assert.Equal("HALL-A          ", Text(Scene, StandIn.INFO, 16));
            device.DeviceName = "";
            recConverter.convertDevNameData(r);
            Assert.Equal("HALL-A", device.DeviceName);
            Assert.Equal("HALL-A", devManager.curDevice.DeviceName);
        }

        /// <summary>NameWindow(CHANNEL) on an output sends CMD_CHANGE_CH_NAME (number 1-12 + side); reply 90 sets strChNames.</summary>
        [Fact]
        public void Renaming_an_output_channel_reaches_the_unit_and_the_reply_sets_the_name()
        {
            byte[] r = Send(command.CMD_CHANGE_CH_NAME(14, Ascii("LOBBY")), 0x5A);
            Assert.Equal("LOBBY\0", Text(Scene, StandIn.NameAt(14), 6));
            devManager.strChNames[14] = "";
            recConverter.convertChannelNameData(r);
            Assert.Equal("LOBBY", devManager.strChNames[14]);
        }

        // SystemPage.SendDefFactoryDevice (TCP): ack-lock, the frame, resend check 18; the scene reply clears 18 (case 96).
        void Reset(byte[] frame, int code)
        {
            connect.FreshAckLock(true);
            connect.NotifySendThread(frame);
            connect.CheckResend(18, frame, 20000);
            frames.Wait(code);
            byte[] r = frames.Wait(0x60);
            Assert.True(SpinWait.SpinUntil(() => connect.getResendFlag(18), 2000)); // CheckResend raises it in its task
            Scene96(r);
            connect.changeBool(18, false);
            connect.FreshAckLock(false);
        }

        /// <summary>Restore Default resets the settings but keeps the unit's name and passwords.</summary>
        [Fact]
        public void Restore_default_resets_settings_but_keeps_name_and_passwords()
        {
            Array.Copy(Ascii("KEEP-ME         "), 0, Scene, StandIn.INFO, 16);
            Scene[StandIn.RELAY] = 5;
            Scene[StandIn.GPI] = 3;
            device.relayCtrl_1 = 5;
            Reset(command.CMD_Restore_Def_Set(), 0x5F);
            Assert.Equal(0, Scene[StandIn.RELAY]);
            Assert.Equal(0, device.relayCtrl_1);
            Assert.Equal(0, device.Gpi[0].ctrl);
            Assert.Equal("KEEP-ME", device.DeviceName);
            Assert.Equal("Default", device.CurPresetName);
        }

        /// <summary>Factory Reset also resets the name, the passwords and the stored presets.</summary>
        [Fact]
        public void Factory_reset_also_resets_name_passwords_and_presets()
        {
            Array.Copy(Ascii("KEEP-ME         "), 0, Scene, StandIn.INFO, 16);
            Array.Copy(Ascii("AB129999"), 0, Scene, StandIn.PASSWORD, 8);
            fx.Dev.Presets[0] = (byte[])Scene.Clone();
            device.DeviceName = "KEEP-ME";
            device.password = "AB12";
            device.norpwd = "9999";
            Reset(command.CMD_RESET_FACTORY(), 0x87);
            Assert.Null(fx.Dev.Presets[0]);
            Assert.Equal("MATRIX", device.DeviceName);
            Assert.Equal("DZ88", device.password);
            Assert.Equal("0000", device.norpwd);
        }

        /// <summary>PasswordWindow (admin) checks the current password, sends CMD_Lock(0, new, user); reply 137 stores both.</summary>
        [Fact]
        public void Changing_the_admin_password_reaches_the_unit_and_the_reply_stores_it()
        {
            string old = device.password, current = Text(Scene, StandIn.PASSWORD, 4), fresh = "AB12";
            Assert.True(current == device.password || current == devManager.superPwd); // PasswordWindow.checkPwdText
            devManager.isPwdChange = true;
            byte[] r = Send(command.CMD_Lock(0, Ascii(fresh), Ascii(device.norpwd)), 0x89);
            Assert.Equal(fresh + device.norpwd, Text(Scene, StandIn.PASSWORD, 8));
            recConverter.convertLockData(r);
            Assert.Equal(fresh, device.password);
            Assert.Equal(0, device.lockFlag);
            recConverter.convertLockData(Send(command.CMD_Lock(0, Ascii(old), Ascii(device.norpwd)), 0x89));
        }

        /// <summary>Lock System sends CMD_Lock(1, password, user password); reply 137 sets lockFlag.</summary>
        [Fact]
        public void Locking_the_system_reaches_the_unit_and_sets_the_lock_flag()
        {
            byte[] r = Send(command.CMD_Lock(1, Ascii(device.password), Ascii(device.norpwd)), 0x89);
            Assert.Equal(1, Scene[StandIn.PASSWORD + 8]);
            device.lockFlag = 0;
            recConverter.convertLockData(r);
            Assert.Equal(1, device.lockFlag);
            Scene[StandIn.PASSWORD + 8] = 0;
            device.lockFlag = 0;
        }

        /// <summary>A locked unit recalls lockFlag 1 (LockWindow shows); the right password sends CMD_Lock(0, ...) and the reply clears it.</summary>
        [Fact]
        public void A_locked_unit_is_unlocked_with_its_password()
        {
            Scene[StandIn.PASSWORD + 8] = 1;
            Scene96(Send(command.CMD_RECALL(device), 0x60));
            Assert.Equal(1, device.lockFlag);
            string entered = Text(Scene, StandIn.PASSWORD, 4);
            Assert.True(entered.Equals(device.password) || entered.Equals(devManager.superPwd)); // LockWindow.IdentitySend
            byte[] r = Send(command.CMD_Lock(0, Ascii(device.password), Ascii(device.norpwd)), 0x89);
            Assert.Equal(0, Scene[StandIn.PASSWORD + 8]);
            recConverter.convertLockData(r);
            Assert.Equal(0, device.lockFlag);
        }

        /// <summary>Default Preset On Boot toggles PowOnOff and sends CMD_DEF_POWER; reply 166 sets PowOnOff and cusPrePos.</summary>
        [Fact]
        public void Default_preset_on_boot_is_switched_on_at_the_unit()
        {
            device.preset.cusPrePos = 2;
            device.PowOnOff = 0;
            device.PowOnOff = device.PowOnOff == 0 ? 1 : 0;
            byte[] r = Send(command.CMD_DEF_POWER(device.PowOnOff, device.preset.cusPrePos), 0xA6);
            Assert.Equal(new byte[] { 0x55, 3 }, Scene.Skip(StandIn.POWER).Take(2));
            device.PowOnOff = 0;
            device.preset.cusPrePos = -1;
            recConverter.convertDefPowerPreset(r);
            Assert.Equal(1, device.PowOnOff);
            Assert.Equal(2, device.preset.cusPrePos);
        }

        /// <summary>Save preset on the device (CMD_SAVE_PRESET); the preset-name reply 97 names the slot.</summary>
        [Fact]
        public void Saving_a_preset_on_the_device_stores_it_and_names_the_slot()
        {
            fx.Dev.Presets[2] = null;
            SavePreset(2, "T3SAVE");
            Assert.Equal("T3SAVE", Text(fx.Dev.Presets[2], 11, 6));
            Assert.Equal("T3SAVE", Text(fx.Dev.PresetNames, 31 + 40, 6));
            Assert.Equal("03. T3SAVE", device.preset.devPreNames[2]);
            Assert.Equal("T3SAVE", device.preset.sendDevPreNames[2]);
        }

        /// <summary>Load a device preset (CMD_LOAD_PRESET); the scene reply 96 brings its settings into the model.</summary>
        [Fact]
        public void Loading_a_device_preset_recalls_its_settings()
        {
            Scene[StandIn.RELAY] = 7;
            SavePreset(4, "T3LOAD");
            Scene[StandIn.RELAY] = 0;
            Assert.NotEqual(Preset.EMP, device.preset.sendDevPreNames[4]); // SendLoadDevicePreset's empty check
            connect.FreshAckLock(true);
            Scene96(Send(command.CMD_LOAD_PRESET(4), 0x60));
            Assert.Equal(7, Scene[StandIn.RELAY]);
            Assert.Equal(7, device.relayCtrl_1);
            Assert.Equal("T3LOAD", device.CurPresetName);
        }

        /// <summary>Delete a device preset (CMD_DELETE_PRESET); the name reply 97 clears the slot's name.</summary>
        [Fact]
        public void Deleting_a_device_preset_clears_it()
        {
            SavePreset(5, "T3DEL");
            Names(Send(command.CMD_DELETE_PRESET(device.preset.devPrePos), 0x61));
            Assert.Null(fx.Dev.Presets[5]);
            Assert.DoesNotContain("T3DEL", device.preset.devPreNames[5]);
            Assert.Equal(Preset.EMP, device.preset.sendDevPreNames[5]); // the slot reads as empty again
        }

        /// <summary>Set Default marks a stored preset (CMD_DEF_POWER, reply 166 sets cusPrePos); Load Default loads that slot.</summary>
        [Fact]
        public void A_preset_marked_default_is_loaded_by_load_default()
        {
            Scene[StandIn.RELAY] = 9;
            SavePreset(6, "T3DEF");
            Scene[StandIn.RELAY] = 0;
            Assert.NotEqual(Preset.EMP, device.preset.sendDevPreNames[6]); // Cus_Select_Click's empty check
            byte[] r = Send(command.CMD_DEF_POWER(device.PowOnOff, 6), 0xA6);
            Assert.Equal(7, Scene[StandIn.POWER + 1]);
            device.preset.cusPrePos = -1;
            recConverter.convertDefPowerPreset(r);
            Assert.Equal(6, device.preset.cusPrePos);
            connect.FreshAckLock(true);
            Scene96(Send(command.CMD_LOAD_PRESET(device.preset.cusPrePos), 0x60));
            Assert.Equal(9, device.relayCtrl_1);
        }

        /// <summary>Copy an output's settings to another output (CMD_COPY, side 1); the scene reply updates the target channel.</summary>
        [Fact]
        public void Copying_an_output_channel_copies_its_settings_to_the_target()
        {
            Scene[StandIn.Ch(13) + 1] = 77;
            Scene[StandIn.Ch(16) + 1] = 160;
            device.CopyPos = 13;
            device.CpSelection = new int[12];
            device.CpSelection[4] = 1;
            connect.FreshAckLock(true);
            byte[] r = Send(command.CMD_COPY(device.CopyPos < 12 ? device.CopyPos : device.CopyPos - 12, device.CopyPos < 12 ? 0 : 1, device.CpSelection), 0x60);
            Assert.Equal(77, Scene[StandIn.Ch(16) + 1]);
            Assert.Equal(160, Scene[StandIn.Ch(17) + 1]);
            Scene96(r);
            Assert.Equal(77, device.m_ChanelEdit[16].chGain);
        }

        /// <summary>Import Memory reads a memory file and sends it block by block (0x69, reply 0x6A = next block),
        /// then the file's emergency tables (CMD_EMG_OUT x2) and a recall.</summary>
        [Fact]
        public void A_memory_file_is_imported_back_into_the_unit()
        {
            int len = 4494, count = 16; // SaveLoadCopyPage.EXP_LENGHT, Preset_Count
            byte[] preset = (byte[])Scene.Clone();
            preset[StandIn.RELAY] = 11;
            fx.Dev.Presets[0] = preset;
            Scene[StandIn.RELAY] = 12;
            fx.Dev.Emergency[0][5] = 1;
            Emergency(Send(command.CMD_EMG_RECALL(device, 0), 0xAC)); // the recall puts the emergency tables into expBuffer
            // The file as Export Memory leaves it: convertExport2PcData puts the export frame of slot k at (k-1)*4494 and
            // the current scene (k = 0) at 16*4494. That converter names the page type SaveLoadCopyPage, which Mono cannot
            // load, so the unit's export frames are placed here.
            for (int k = 0; k <= count; k++)
                Array.Copy(Send(command.CMD_EXP_TO_PC(k), 0x66), 0, device.expBuffer, (k == 0 ? count : k - 1) * len, len);
            DanteConn.getInstance().FreshAckLock(false);
            string file = Path.Combine(dir, "all.Memy");
            IOBinaryOperation.writeBinaryToFile(file, device.expBuffer);

            fx.Dev.Presets[0] = null;
            Scene[StandIn.RELAY] = 0;
            fx.Dev.Emergency[0][5] = 0;
            device.expBuffer = IOBinaryOperation.readBinaryFile(file, (int)IOBinaryOperation.fileLength(file));
            Assert.Equal(11, device.expBuffer[12 + StandIn.RELAY - 11]);

            Command.Is_Import = true; // SendImport2Dev
            device.impPos = 0;
            device.ClearImpStatus();
            connect.FreshAckLock(true);
            connect.NotifySendThread(command.CMD_Busy());
            Thread.Sleep(connect.sleepTime + 200);
            int pos = 0;
            do
            {
                byte[] block = new byte[len];
                Array.Copy(device.expBuffer, pos * len, block, 0, len);
                byte[] r = Send(command.CMD_IMPORT_2_DEV(device, block), 0x6A);
                recConverter.convertImport2DevData(r); // case 106
                connect.changeBool(105, false);
                Assert.True(device.impStatus[device.impPos]);
                pos = device.impPos;
            } while (pos != 0);
            for (int i = 0, at = 102825; i < 2; i++) // ContinueSendImpMsg, last block: copyEmg2Send
                for (int j = 0; j < 16; j++)
                    for (int z = 0; z < 12; z++)
                        device.Gpi[i].emgOutSel[j, z] = device.expBuffer[at++];
            connect.FreshAckLock(false);
            Emergency(Send(command.CMD_EMG_OUT(0, device.Gpi[0]), 0xAC));
            Emergency(Send(command.CMD_EMG_OUT(1, device.Gpi[1]), 0xAC));
            Command.Is_Recall_All_Data = true;
            Scene96(Send(command.CMD_RECALL(device), 0x60));
            Command.Is_Import = false;

            Assert.Equal(11, fx.Dev.Presets[0][StandIn.RELAY]);
            Assert.Equal(12, Scene[StandIn.RELAY]);
            Assert.Equal(1, fx.Dev.Emergency[0][5]);
            Assert.Equal(12, device.relayCtrl_1);
        }

        /// <summary>Save DSP writes the whole Device (with chPos) to a file; Load DSP sends the file channel's 10 EQ bands
        /// to the selected output (EQ_DSP_PRESET, 0xC1).</summary>
        [Fact]
        public void A_saved_channel_dsp_file_loads_into_the_selected_output()
        {
            device.chPos = 13;
            FFT.EQParam eq = device.m_ChanelEdit[13].m_eqEdit[2];
            eq.TypeIndex = 1; eq.FreqIndex = 123; eq.QIndex = 20; eq.GainIndex = 50; eq.ByPass = 1;
            string file = Path.Combine(dir, "dsp.MSPF");
            FileIOUtility.WriteToBinaryFile<Device>(file, device, false);
            eq.FreqIndex = 0;
            device.chPos = 15;

            Device devBean = FileIOUtility.ReadFromBinaryFile<Device>(file);
            Assert.Equal(13, devBean.chPos);
            Assert.Equal(123, devBean.m_ChanelEdit[13].m_eqEdit[2].FreqIndex);
            connect.NotifySendThread(command.EQ_DSP_PRESET(device.chPos, devBean));
            Wait(0x52, StandIn.APP_MAIN, 0xC1);
            int o = StandIn.Band(15, 2);
            Assert.Equal(new byte[] { 2, 50, 20, 1, 23, 1 }, Scene.Skip(o).Take(6));
        }

        /// <summary>A preset file saved on the PC (Device with channel/DCA names) is loaded with CMD_PC_PRESET_LOAD
        /// carrying its settings and the file name as preset name, then CMD_VOL_PRIORITY; the scene reply updates the model.</summary>
        [Fact]
        public void A_preset_file_from_the_pc_loads_into_the_unit()
        {
            device.relayCtrl_1 = 4;
            device.Gpi[0].outGains[1] = 33;
            device.DeviceName = "T3FILE";
            device.VolPriority = 1;
            string file = Path.Combine(dir, "T3PRE.MCSP");
            device.copyDeviceName(devManager.strChNames); // saveBtn_Click, PC
            device.copyDcaName(devManager.strDcaNames);
            FileIOUtility.WriteToBinaryFile<Device>(file, device, false);
            device.relayCtrl_1 = 0;
            device.Gpi[0].outGains[1] = 160;
            device.VolPriority = 0;

            Device tdevice = FileIOUtility.ReadFromBinaryFile<Device>(file); // loadBtn_Click, PC
            string[] parts = file.Replace('/', '\\').Split('\\');
            string strtemp = parts[parts.Length - 1];
            device.CurPresetName = strtemp.Substring(0, strtemp.Length - 5);
            device.ResetChannel(tdevice);
            device.MuteAll = tdevice.MuteAll;
            Assert.Equal(4, device.relayCtrl_1);

            connect.FreshAckLock(true); // SendLoadPcPreset
            byte[] r = Send(command.CMD_PC_PRESET_LOAD(device), 0x60);
            Assert.Equal("T3PRE", Text(Scene, 11, 5));
            Assert.Equal(4, Scene[StandIn.RELAY]);
            Assert.Equal(33, Scene[StandIn.GPI + 4]);
            Assert.Equal("T3FILE", Text(Scene, StandIn.INFO, 6));
            recConverter.convertVolumePriority(Send(command.CMD_VOL_PRIORITY(device.VolPriority), 0xA8));
            Assert.Equal(1, fx.Dev.VolPriority);
            device.relayCtrl_1 = 0;
            Scene96(r);
            Assert.Equal(4, device.relayCtrl_1);
            Assert.Equal("T3PRE", device.CurPresetName);
        }

        // AllSaveWindow.initDefaultData (one bean per device type, app ids imgIds) and FreshSave/LoadMainDev + FreshMainDev.
        void AllSave(bool save, IEnumerable<Device> devs)
        {
            devManager.isSaveAll = save;
            devManager.isLoadALL = !save;
            devManager.allPreLists.Clear();
            foreach (int id in new[] { 6, 8, 10, 9, 33, 11 }) devManager.allPreLists.Add(new AllPresetBean { AppId = id });
            foreach (Device d in devs.ToList())
                foreach (AllPresetBean b in devManager.allPreLists.Where(b => b.AppId == d.AppId)) { b.DevList.Add(d); d.IsRecall = d.IsLoad = false; }
        }

        /// <summary>Save All recalls the connected unit (IsRecall), writes the answered devices as List&lt;Device&gt;;
        /// Load All reads the file and sends each matrix with CMD_PC_PRESET_LOAD (IsLoad from the scene reply).</summary>
        [Fact]
        public void Save_all_file_loads_all_back_into_the_unit()
        {
            try
            {
                Scene[StandIn.RELAY] = 6;
                AllSave(true, devManager.devMap[devManager.curDevice.Ip]); // AllSaveWindow(0)
                Scene96(Send(command.CMD_RECALL(device), 0x60)); // SendRecallDelay, the matrix
                Assert.True(device.IsRecall);
                var save = new List<Device>(); // OpenSaveDialog
                for (int i = 0; i < devManager.allPreLists.Count - 1; i++)
                    foreach (Device d in devManager.allPreLists[i].DevList.Where(d => d.IsRecall))
                    {
                        for (int k = 0; k < d.strChNames.Length; k++) d.strChNames[k] = devManager.strChNames[k];
                        save.Add(d);
                    }
                string file = Path.Combine(dir, "all.MSPF");
                FileIOUtility.WriteToBinaryFile(file, save, false);
                Scene[StandIn.RELAY] = 0;

                devManager.loadListDev = FileIOUtility.ReadFromBinaryFile<List<Device>>(file); // mOpen_Click
                Device fileDev = Assert.Single(devManager.loadListDev);
                Assert.Equal(6, fileDev.relayCtrl_1);
                AllSave(false, devManager.loadListDev); // AllSaveWindow(1)
                devManager.preSelDev = devManager.listMainDev[devManager.curDevPos]; // PrepareToSendLoadAllDevice
                command.FreshDevice(fileDev);
                device.relayCtrl_1 = 0;
                Scene96(Send(command.CMD_PC_PRESET_LOAD(fileDev), 0x60));
                devManager.curDevice = devManager.preSelDev;
                command.FreshDevice(devManager.preSelDev);
                recConverter.FreshDevice(devManager.curDevice);
                Assert.Equal(6, Scene[StandIn.RELAY]);
                Assert.True(fileDev.IsLoad);
                Assert.Equal(6, device.relayCtrl_1);
            }
            finally
            {
                devManager.isSaveAll = devManager.isLoadALL = false;
                devManager.allPreLists.Clear();
            }
        }

        /// <summary>Save All with a sub-device: the touch panel's recall reply during Save All (sub case 96), and the unit's
        /// preset names (97) and the I/O box's name (sub case 3) from outside the list, must leave the converter on the
        /// connected matrix, so later replies (here relay 109) still land in its model.</summary>
        [Fact]
        public void After_a_sub_device_recall_in_save_all_replies_still_reach_the_matrix()
        {
            try
            {
                Device touch = devManager.devMap[DeviceFixture.DevIp].First(d => d.AppId == DeviceManager.RVC100D_ID);
                AllSave(true, new[] { touch });
                command.FreshDevice(touch); // SendRecallDelay
                connect.NotifySendThread(command.CMD_RECALL(touch));
                byte[] r = Wait(0x60, StandIn.APP_TOUCH);
                connect.changeBool(1, false);
                connect.changeBool(10, false);
                recConverter.convertAllSavePreset(Dev(r));
                recConverter.convertRctPageRecallData(fx.Ui, r[5] * 0x100 + r[6], Dev(r), r);
                Assert.True(touch.IsRecall);
                command.FreshDevice(device);
                Names(Send(command.CMD_DELETE_PRESET(23), 0x61));
                connect.NotifySendThread(command.DETECT_ALL_INFO(devManager.logo));
                r = Wait(3, StandIn.APP_IO);
                recConverter.convertSubDevNameData(fx.Ui, DeviceManager.RIO_200_ID, Dev(r), r);
                fx.Flush();
                r = Send(command.CMD_RELAY_CTRL(3, device.relayCtrl_2), 0x6D);
                device.relayCtrl_1 = 0;
                recConverter.convertSysRelayData(r);
                Assert.Equal(3, device.relayCtrl_1);
            }
            finally
            {
                devManager.isSaveAll = devManager.isLoadALL = false;
                devManager.allPreLists.Clear();
            }
        }

        /// <summary>RcPage Save to PC writes a SubSerializable; read back and uploaded (CMD_LOAD_RcPage to the panel,
        /// then CMD_RECALL), the panel holds the file's data and its recall reply sets the model.</summary>
        [Fact]
        public void A_wall_panel_file_round_trips_through_the_panel()
        {
            Device panel = devManager.devMap[DeviceFixture.DevIp].First(d => d.AppId == DeviceManager.RVA_200_ID);
            string mainPwd = device.password;
            panel.DeviceName = "T3PANEL";
            panel.Rva200_Status[3] = 0;
            var sub = new SubSerializable // RcPage.CopyToSubSerializable
            {
                RcChNames = devManager.strChNames, DeviceName = panel.DeviceName, Rva200_Status = panel.Rva200_Status,
                ScreenSaver = panel.ScreenSaver, ScreenSaverTime = panel.ScreenSaverTime, lockFlag = panel.lockFlag
            };
            string file = Path.Combine(dir, "panel.RC2");
            FileIOUtility.WriteToBinaryFile<SubSerializable>(file, sub, false);
            panel.DeviceName = "";
            panel.Rva200_Status = Enumerable.Repeat(1, 36).ToArray();

            sub = FileIOUtility.ReadFromBinaryFile<SubSerializable>(file); // Btn_Open_Pc_Click -> CopyToCurrentDevice
            devManager.strChNames = sub.RcChNames;
            panel.Rva200_Status = sub.Rva200_Status;
            panel.ScreenSaver = sub.ScreenSaver;
            panel.ScreenSaverTime = sub.ScreenSaverTime;
            panel.TempDevName = sub.DeviceName;
            panel.DeviceName = sub.DeviceName;
            panel.tempLockFlag = sub.lockFlag;
            Assert.Equal("T3PANEL", panel.DeviceName);

            command.FreshDevice(panel); // the selected sub-device; SendCmdToDevice
            connect.NotifySendThread(command.CMD_LOAD_RcPage(panel, panel.lockMode));
            Wait(0x52, StandIn.APP_PANEL, 0x5D);
            SubDevice s = fx.Dev.Subs.First(x => x.AppId == StandIn.APP_PANEL);
            Assert.Equal("T3PANEL", Text(s.Recall, s.NameAt, 7));
            Assert.Equal(0, s.Recall[11 + 3]);
            connect.NotifySendThread(command.CMD_RECALL());
            byte[] r = Wait(0x60, StandIn.APP_PANEL);
            panel.DeviceName = "";
            panel.Rva200_Status[3] = 1;
            connect.changeBool(14, false); // sub case 96
            recConverter.convertRcPageRecallData(fx.Ui, r[5] * 0x100 + r[6], Dev(r), r);
            device.password = mainPwd;
            Assert.Equal("T3PANEL", panel.DeviceName);
            Assert.Equal(0, panel.Rva200_Status[3]);
        }
    }
}
