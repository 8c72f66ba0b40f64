/*
 * Holds the state of one all-presets run across several devices: the device list, a device count
 * and selected position, names of all devices and of those that succeeded, a success count, a
 * numeric status and a hint text. The class is marked Serializable, so its fields take part in
 * .NET binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Windows.Controls;

namespace LanleVio.bean
{
    /// <summary>
    /// 全部预设实体类
    /// </summary>
    [Serializable]
    public class AllPresetBean
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public AllPresetBean()
        {
            // The collections are created here, so a new instance never has null lists. The
            // observable collections notify bound views when names are added or removed.
            DevList = new List<Device>();
            
            DevNames = new ObservableCollection<string>();
            DevSucNames = new ObservableCollection<string>();
        }
        public List<Device> DevList;
        public int AppId { get; set; }
        public string DeviceType { get; set; }
        public int DeviceCount { get; set; }
        public int SelPos { get; set; }

        public int Status { get; set; }

        public int SucNum { get; set; }

        /// <summary>
        /// Starts with the same dash text that SaveConverter uses for its empty state.
        /// </summary>
        public string Hint { get; set; } = "--------";

        public ObservableCollection<string> DevNames { get; set; }

        public ObservableCollection<string> DevSucNames { get; set; }

        /// <summary>
        /// Each instance gets its own Image control.
        /// </summary>
        public Image image { get; set; } = new Image();
    }
}
