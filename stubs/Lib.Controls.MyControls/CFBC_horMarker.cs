// Replacement for the outside control library's CFBC_horMarker (Lib.Controls.MyControls), written from its callers:
// a horizontal scale with evenly spaced tick marks shown beside the feedback-suppressor controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls
{
    public class CFBC_horMarker : Control
    {
        public CFBC_horMarker()
        {
            MinWidth = 120;
            MinHeight = 16;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Pen pen = new Pen(Foreground ?? Brushes.Gray, 1);
            double w = ActualWidth, h = ActualHeight;
            dc.DrawLine(pen, new Point(0, h - 1), new Point(w, h - 1));
            for (int i = 0; i <= 10; i++)
            {
                double x = i * (w - 1) / 10 + 0.5;
                dc.DrawLine(pen, new Point(x, i % 5 == 0 ? 0 : h / 2), new Point(x, h - 1));
            }
        }
    }
}
