// Replacement for the outside control library's LimitEdit (Lib.Controls.MyControls), written from its callers:
// the settings of one gate/expander or compressor/limiter stage, saved with the device.
using System;

namespace Lib.Controls
{
    [Serializable]
    public class LimitEdit
    {
        public byte limit_threshold;
        public byte limit_ratio;
        public byte limit_bypas;
        public byte limit_gain;
        public int limit_attack;
        public int limit_release;

        public void clearData()
        {
            limit_threshold = 0;
            limit_ratio = 0;
            limit_bypas = 0;
            limit_gain = 0;
            limit_attack = 0;
            limit_release = 0;
        }

        public void copyLimitData(LimitEdit o)
        {
            limit_threshold = o.limit_threshold;
            limit_ratio = o.limit_ratio;
            limit_bypas = o.limit_bypas;
            limit_gain = o.limit_gain;
            limit_attack = o.limit_attack;
            limit_release = o.limit_release;
        }
    }
}
