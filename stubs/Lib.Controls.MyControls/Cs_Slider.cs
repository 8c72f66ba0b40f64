// Replacement for the outside control library's Cs_Slider (Lib.Controls.MyControls), written from its callers:
// a gain fader whose whole-number value the page sets through ValueNum and which reports user moves through OnKaCs_SliderValueChanged.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lib.Controls
{
    public class Cs_Slider : Slider
    {
        public delegate void Cs_SliderValueChanged(object sender, int value);
        public event Cs_SliderValueChanged OnKaCs_SliderValueChanged;

        private bool setting;

        public int iTag { get; set; }
        // 1 = horizontal bar; otherwise an upright fader unless only a width is given.
        public int _scsSliderType { get; set; }

        public int ValueNum
        {
            get { return (int)Math.Round(Value); }
            set { setting = true; Value = value; setting = false; }
        }

        public Cs_Slider()
        {
            Minimum = 0;
            Maximum = 190; // gain steps of 0.5 dB from -80 dB to +15 dB
            IsSnapToTickEnabled = true;
            TickFrequency = 1;
            SmallChange = 1;
            LargeChange = 10;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            bool horizontal = _scsSliderType == 1 || (!double.IsNaN(Width) && double.IsNaN(Height));
            Orientation = horizontal ? Orientation.Horizontal : Orientation.Vertical;
            if (!horizontal && double.IsNaN(Height)) MinHeight = 120;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!setting && (int)Math.Round(oldValue) != (int)Math.Round(newValue))
                OnKaCs_SliderValueChanged?.Invoke(this, (int)Math.Round(newValue));
        }
    }
}
