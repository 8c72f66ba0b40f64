// Replacement for the outside control library's CMeter (Lib.Controls.MyControls), written from its callers:
// an upright level meter showing posvalue as lit segments inside a frame; with bmotor it fills from the top (gain reduction).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lib.Controls
{
    public class CMeter : Control
    {
        private const int Segments = 16; // the unit reports meter levels 0..16
        private int pos;

        public Brush cFrameBrush { get; set; } = Brushes.DimGray;
        public string TG { get; set; }
        public string TL { get; set; }
        public string TR { get; set; }
        public bool bmotor { get; set; }

        public int posvalue
        {
            get { return pos; }
            set { pos = Math.Max(0, Math.Min(Segments, value)); InvalidateVisual(); }
        }

        public CMeter()
        {
            MinWidth = 8;
            MinHeight = 60;
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            dc.DrawRectangle(Brushes.Black, new Pen(cFrameBrush, 1), new Rect(0, 0, w, h));
            double seg = (h - 2) / Segments;
            for (int i = 0; i < pos; i++)
            {
                double y = bmotor ? 1 + i * seg : h - 1 - (i + 1) * seg;
                Brush b = bmotor ? Brushes.Orange : i >= Segments - 2 ? Brushes.Red : i >= Segments - 5 ? Brushes.Yellow : Brushes.LimeGreen;
                dc.DrawRectangle(b, null, new Rect(2, y + 0.5, Math.Max(0, w - 4), Math.Max(0, seg - 1)));
            }
        }
    }
}
