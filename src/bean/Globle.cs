/*
 * Holds one shared instance, created on the first getInstance call, which also takes the channel
 * manager's own shared instance; later calls return that same object along with its chPos.
 */
namespace LanleVio.bean
{
    /// <summary>
    /// 全局变量
    /// </summary>
    class Globle
    {
        private static Globle gb = null;

        /// <summary>
        /// 通道管理器
        /// </summary>
        public ChannelManager chManager;

        /// <summary>
        /// 通道位置
        /// </summary>
        public int chPos = 0;

        private Globle()
        {
            chManager = ChannelManager.getInstance();
        }

        public static Globle getInstance()
        {
            if(gb == null)
            {
                gb = new Globle();
            }
            return gb;
        }
    }
}
