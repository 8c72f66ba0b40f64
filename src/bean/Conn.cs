/*
 * Static connection state and mode codes; several alias constants share each of the values TCP,
 * DANTE and DEMO.
 */
namespace LanleVio.bean
{
    class Conn
    {
        public const int TCP = 0;
        public const int DANTE = 1;
        public static bool conn = false;
        public static bool change = false;
        public static int mode = 0;
        public static bool IsDante = false;
        public const int DEMO = 2;
        public const int STANDALONE = TCP, ETH = TCP, CONN_RJ45 = TCP, CONN_TYPE_S2D = TCP, CONN_USB = DANTE, CONN_TYPE_DANTE = DANTE, CONN_TYPE_WIRE = DEMO, TEST = DEMO;
    }
}
