/*
 * Holds two int arrays of device and output choices; the constructor leaves both null.
 */
using LanleVio.common;

namespace LanleVio.bean
{
    class DanteRout
    {
        public int[] devChoose;
        public int[] outChoose;
        public DanteRout()
        {

        }

      
    }
}
