/*
 * Pairs an integer sum with an int-to-bool map; Clear empties the map but leaves sum.
 */
using System.Collections.Generic;

namespace LanleVio.bean
{
    public class SaveStatus
    {
        public int sum;
        public Dictionary<int, bool> dicValues = new Dictionary<int, bool>();

        public void Clear()
        {
            dicValues.Clear();
        }
    }
}
