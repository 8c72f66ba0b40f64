/*
 * Holds one address setting: the address text, the address type, and byte buffers.
 */
namespace LanleVio.bean
{
    public class StaticBean
    {
        public string ip;
        public int IpType = 0; //0 静态IP,1动态IP
        public byte[] sendMac = new byte[6];
        public byte[] sendIp = new byte[4];
        public byte[] gate = new byte[4];
    }
}
