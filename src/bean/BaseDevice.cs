/*
 * Holds identity, network and naming data for one device: several id forms, IP, Dante IP and MAC
 * addresses, version text, online state and the current preset name. Fields that are not yet known
 * start as dash placeholders, which the UI can show until real values arrive. The fixed type ids
 * are ordinary instance fields, so every instance carries them and includes them in serialization.
 * Channel labels come from a fixed table of inputs and outputs.
 */
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class BaseDevice
    {
        public int DeviceId { get; set; }
        /// <summary>
        /// These are mutable instance fields rather than constants, so each object holds its own
        /// copy of the type id values.
        /// </summary>
        public int A8_ID = 6;
        public int RPM200_ID = 8;
        public int RVC1000_ID = 9;

        public int RVA_200_ID = 10;

        public int RIO_200_ID = 11;

        public int RVC100D_ID = 33;

        public int HDevId { get; set; }
        public int ConfigId { get; set; }
        public int LDevId { get; set; }
        public string StrDevId { get; set; }

        public string StrMacIp { get; set; }

        public string RdDevId { get; set; }

        public int AppId { get; set; }
        public int ParentId { get; set; }

        /// <summary>
        /// The dashes stand in for an address until one is assigned, and the same holds for
        /// DanteIp.
        /// </summary>
        public string Ip { get; set; } = "------------";

        public string DanteIp { get; set; } = "------------";

        public string StrMac { get; set; }
        /// <summary>
        /// The address starts as six zero bytes, the length of a MAC address.
        /// </summary>
        public byte[] MacAddr { get; set; } = new byte[6];

        public string ConnDeviceName { get; set; }
        /// <summary>
        /// The table has 36 entries: IN01 to IN12 at indices 0 to 11, OUT01 to OUT12 at indices 12
        /// to 23, then IN01 to IN12 repeated at indices 24 to 35.
        /// </summary>
        public string[] RCT_CH_NAMES = { "IN01", "IN02", "IN03", "IN04", "IN05", "IN06", "IN07", "IN08", "IN09", "IN10", "IN11", "IN12", "OUT01", "OUT02", "OUT03", "OUT04", "OUT05", "OUT06", "OUT07", "OUT08", "OUT09", "OUT10", "OUT11", "OUT12", "IN01", "IN02", "IN03", "IN04", "IN05", "IN06", "IN07", "IN08", "IN09", "IN10","IN11","IN12" };
        public string DeviceName { get; set; } = "MATRIX A8";
        public string Detail { get; set; }
        public string Status { get; set; }

        public int Version { get; set; }
        public string StrVersion { get; set; }

        public string LanMac { get; set; }

        /// <summary>
        /// 是否可升级版本：0：允许 -1：不允许
        /// </summary>
        public bool VerLock { get; set; }

        public int Online { get; set; }
        public string CurPresetName { get; set; } = "----------------";

        /// <summary>
        /// Starts with the same text as DeviceName, so both names match until one is changed.
        /// </summary>
        public string TempDevName { get; set; } = "MATRIX A8";


        /// <summary>
        /// 设备默认配置IP，服务器分配IP失效时候，需要给设备分配默认IP
        /// 不保存位置：设备未连接上服务器是，此IP还未获取，设备要获取IP时候，主动请求
        /// </summary>
        public string DefConfigIp { get; set; }

        /// <summary>
        /// 设备默认配置Mac，
        /// 不保存位置：设备未连接上服务器是，此IP还未获取，设备要获取IP时候，主动请求
        /// </summary>
        public string DefConfigMac { get; set; }

        public BaseDevice()
        {
        }


    }
}
