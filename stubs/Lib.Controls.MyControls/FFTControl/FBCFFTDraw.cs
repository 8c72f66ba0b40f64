// Replacement for the outside control library's FBCFFTDraw (Lib.Controls.MyControls), written from its callers:
// draws the combined response of the feedback-suppressor filter bands it is given over 20 Hz..20 kHz.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls.FFTControl
{
    public class FBCFFTDraw : Control
    {
        private const double Range = 24; // dB shown above and below 0
        private readonly List<EQParam> bands = new List<EQParam>();

        public FBCFFTDraw()
        {
            MinHeight = 100;
        }

        // Replaces the bands drawn; bypassed bands (ByPass != 0) are left out of the curve.
        public void setEQParams(IEnumerable<EQParam> eqs)
        {
            bands.Clear();
            bands.AddRange(eqs);
            InvalidateVisual();
        }

        // Sum of bell curves: a band adds Gain at Freq, falling off with QValue.
        private double Level(double f)
        {
            double sum = 0;
            foreach (EQParam b in bands)
            {
                if (b.ByPass != 0 || b.Freq <= 0) continue;
                double d = b.QValue * (f / b.Freq - b.Freq / f);
                sum += b.Gain / (1 + d * d);
            }
            return sum;
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            dc.DrawRectangle(Brushes.Black, new Pen(Brushes.DimGray, 1), new Rect(0, 0, w, h));
            if (w < 2 || h < 2) return;
            dc.DrawLine(new Pen(Brushes.DimGray, 0.5), new Point(0, h / 2), new Point(w, h / 2));
            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext c = g.Open())
            {
                for (int px = 0; px <= (int)w; px++)
                {
                    double f = 20 * Math.Pow(1000, px / w);
                    double y = h / 2 - Math.Max(-Range, Math.Min(Range, Level(f))) / Range * (h / 2);
                    if (px == 0) c.BeginFigure(new Point(px, y), false, false); else c.LineTo(new Point(px, y), true, false);
                }
            }
            dc.DrawGeometry(null, new Pen(Brushes.Orange, 1.5), g);
        }
    }
}
