// Replacement for the outside control library's EQParam (Lib.Controls.MyControls), written from its callers:
// one feedback-suppressor filter band as FBCFFTDraw draws it.
namespace Lib.Controls
{
    public class EQParam
    {
        public double Freq;
        public double Gain;
        public double QValue;
        public int TypeFilter;
        public byte ByPass;
    }
}
