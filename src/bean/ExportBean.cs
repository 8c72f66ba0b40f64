using System;

namespace LanleVio.bean
{
    [Serializable]
    public class ExportBean
    {
        public byte[] datas = new byte[102825];
    }
}
