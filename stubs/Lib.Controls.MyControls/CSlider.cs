// Replacement for the outside control library's CSlider (Lib.Controls.MyControls), written from its callers:
// a horizontal slider set through Posvalue that reports user moves through onSliderMouseMoveEvent.
using System;
using System.Windows.Controls;

namespace Lib.Controls
{
    public class CSlider : Slider
    {
        public delegate void SliderMouseMove(object sender, int newPos, EventArgs e);
        public event SliderMouseMove onSliderMouseMoveEvent;

        private bool setting;

        public int Posvalue
        {
            get { return (int)Math.Round(Value); }
            set { setting = true; Value = value; setting = false; }
        }

        public CSlider()
        {
            Minimum = 0;
            Maximum = 190; // gain steps of 0.5 dB from -80 dB to +15 dB
            IsSnapToTickEnabled = true;
            TickFrequency = 1;
            MinWidth = 120;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!setting && (int)Math.Round(oldValue) != (int)Math.Round(newValue))
                onSliderMouseMoveEvent?.Invoke(this, (int)Math.Round(newValue), EventArgs.Empty);
        }
    }
}
