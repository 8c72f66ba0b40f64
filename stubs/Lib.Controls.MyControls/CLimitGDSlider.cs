// Replacement for the outside control library's CLimitGDSlider (Lib.Controls.MyControls), written from its callers:
// draws the input-to-output level curve of the gate/expander (_idtype 0) or compressor (_idtype 1) data it is given.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls
{
    public class CLimitGDSlider : Slider
    {
        private const double Top = 20;     // highest level shown, dB
        private LimitEdit data;

        public int _idtype { get; set; }

        static CLimitGDSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CLimitGDSlider), new FrameworkPropertyMetadata(typeof(CLimitGDSlider)));
        }

        public void setLimitData_fresh(LimitEdit d)
        {
            data = new LimitEdit();
            data.copyLimitData(d);
            InvalidateVisual();
        }

        // Output level for input level x: below the gate threshold, or above the compressor threshold, the
        // level moves by 1/ratio per dB (ratio index r taken as r+1:1); bypass leaves it 1:1.
        private double Output(double x, double floor)
        {
            if (data == null || data.limit_bypas != 0) return x;
            double th = floor + data.limit_threshold, ratio = 1 + data.limit_ratio;
            if (_idtype == 0) return x < th ? th - (th - x) * ratio : x;
            return x > th ? th + (x - th) / ratio : x;
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            double floor = _idtype == 0 ? -80 : -30; // threshold 0 stands for this level
            dc.DrawRectangle(Brushes.Black, new Pen(Brushes.DimGray, 1), new Rect(0, 0, w, h));
            if (w < 2 || h < 2) return;
            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext c = g.Open())
            {
                for (int px = 0; px <= (int)w; px++)
                {
                    double x = floor + (Top - floor) * px / w;
                    double y = h - (Math.Max(floor, Math.Min(Top, Output(x, floor))) - floor) / (Top - floor) * h;
                    if (px == 0) c.BeginFigure(new Point(px, y), false, false); else c.LineTo(new Point(px, y), true, false);
                }
            }
            dc.DrawGeometry(null, new Pen(Brushes.LimeGreen, 1.5), g);
        }
    }
}
