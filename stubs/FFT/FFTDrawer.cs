// Stands in for the outside FFT library's curve view (CommControl, FFTDrawer): draws the summed EQ
// response handed over by an XChannelFFTDataGenerator as a polyline with one marker per band, and
// lets the user drag a band marker to new frequency/gain indexes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FFT
{
    /// <summary>
    /// CommControl and FFTDrawer form a WPF control that, once a generator has attached itself
    /// through setFFTAdapter or setOneFFTAdapter, draws a background, decade and 6 dB grid lines on
    /// a log-frequency axis, and the summed response of the visible bands as a line over the
    /// generator's sample frequencies. Each visible band also gets a numbered marker, with pass
    /// bands drawn at 0 dB. When one band is attached and the drawone and isDrawWave flags are set,
    /// that band's own curve is drawn as well. A left press grabs the nearest visible marker within
    /// twice its radius. While dragging, the pointer is snapped to the nearest table indexes, and
    /// onFFTMouseMoveEvent fires only when an index changes, passing -100 as the Q index. Releasing
    /// the button raises onFFTMouseUpEvent.
    /// </summary>
    public class CommControl : Control
    {
        public virtual void Redraw()
        {
            InvalidateVisual();
        }
    }

    public class FFTDrawer : CommControl
    {
        public delegate void FFTMouseMove(int freqindex, int gaindex, int qindex, int pkindex, MouseEventArgs e);
        public delegate void FFTMouseUp(Point px, MouseButtonEventArgs e);
        public event FFTMouseMove onFFTMouseMoveEvent;
        public event FFTMouseUp onFFTMouseUpEvent;

        public bool drawone;            // highlight band moveIndex
        public bool isDrawWave;         // draw the single band's own curve as well
        public bool isdrawwave2 = true; // fill the single band's curve
        public bool isSupportMutiLine;
        public int moveIndex;

        internal XChannelFFTDataGenerator adapter;
        internal int oneBand = -1;
        private bool showLess;
        private int dragBand = -1, lastFreq = -1, lastGain = -1;
        private const double MarkerRadius = 6;

        public FFTDrawer()
        {
            Height = 200;
            Background = new SolidColorBrush(Color.FromRgb(0x20, 0x20, 0x20));
        }

        // Input channels hide bands 5..7 (their sixth to eighth band).
        public void ResetShowLessEQ(bool f)
        {
            showLess = f;
            InvalidateVisual();
        }

        internal static bool IsHidden(int band, bool showLess)
        {
            return showLess && band >= 5 && band < 8;
        }

        private double MaxDb => adapter == null ? 18 : Math.Max(Math.Abs(adapter.gainTable[0]), Math.Abs(adapter.gainTable[adapter.gainTable.Length - 1]));

        private double XOf(double f)
        {
            double lo = Math.Log(adapter.freqTable[0]), hi = Math.Log(adapter.freqTable[adapter.freqTable.Length - 1]);
            return (Math.Log(f) - lo) / (hi - lo) * ActualWidth;
        }

        private double YOf(double db)
        {
            double y = ActualHeight / 2 - db / MaxDb * (ActualHeight / 2 - MarkerRadius);
            return Math.Max(0, Math.Min(ActualHeight, y));
        }

        private Point MarkerOf(int band)
        {
            EQParam p = adapter.bands[band];
            bool pass = p.TypeFilter > FFTConstaint.FILTER_HIGH_SHELF;
            return new Point(XOf(p.Freq > 0 ? p.Freq : adapter.freqTable[0]), YOf(pass ? 0 : p.Gain));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            dc.DrawRectangle(Background, null, new Rect(0, 0, w, h));
            if (adapter == null || w <= 0 || h <= 0)
                return;
            Pen grid = new Pen(Brushes.DimGray, 0.5);
            for (double f = 100; f < adapter.freqTable[adapter.freqTable.Length - 1]; f *= 10)
                dc.DrawLine(grid, new Point(XOf(f), 0), new Point(XOf(f), h));
            for (double db = -12; db <= 12; db += 6)
                dc.DrawLine(grid, new Point(0, YOf(db)), new Point(w, YOf(db)));

            if (drawone && isDrawWave && oneBand >= 0 && !IsHidden(oneBand, showLess))
            {
                PathGeometry one = Curve(f => adapter.BandDb(oneBand, f), isdrawwave2);
                dc.DrawGeometry(isdrawwave2 ? new SolidColorBrush(Color.FromArgb(0x40, 0x00, 0xC0, 0xFF)) : null, new Pen(Brushes.DeepSkyBlue, 1), one);
            }
            dc.DrawGeometry(null, new Pen(Brushes.Orange, 2), Curve(f => adapter.SumDb(f, showLess), false));

            for (int i = 0; i < adapter.bands.Length; i++)
            {
                if (IsHidden(i, showLess))
                    continue;
                Point m = MarkerOf(i);
                Brush fill = adapter.bands[i].ByPass != 0 ? Brushes.Gray : (drawone && i == moveIndex ? Brushes.DeepSkyBlue : Brushes.Orange);
                dc.DrawEllipse(fill, null, m, MarkerRadius, MarkerRadius);
                FormattedText t = new FormattedText((i + 1).ToString(), System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight, new Typeface("Arial"), 9, Brushes.Black, 1.0);
                dc.DrawText(t, new Point(m.X - t.Width / 2, m.Y - t.Height / 2));
            }
        }

        private PathGeometry Curve(Func<double, double> db, bool closeToZero)
        {
            PathFigure fig = new PathFigure { IsClosed = closeToZero, IsFilled = closeToZero };
            double[] fs = adapter.sampleFreqs;
            fig.StartPoint = closeToZero ? new Point(XOf(fs[0]), YOf(0)) : new Point(XOf(fs[0]), YOf(db(fs[0])));
            foreach (double f in fs)
                fig.Segments.Add(new LineSegment(new Point(XOf(f), YOf(db(f))), true));
            if (closeToZero)
                fig.Segments.Add(new LineSegment(new Point(XOf(fs[fs.Length - 1]), YOf(0)), true));
            PathGeometry g = new PathGeometry();
            g.Figures.Add(fig);
            return g;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (adapter == null)
                return;
            Point pt = e.GetPosition(this);
            double best = MarkerRadius * 2;
            dragBand = -1;
            for (int i = 0; i < adapter.bands.Length; i++)
            {
                if (IsHidden(i, showLess))
                    continue;
                Vector d = MarkerOf(i) - pt;
                if (d.Length <= best)
                {
                    best = d.Length;
                    dragBand = i;
                }
            }
            if (dragBand >= 0)
            {
                moveIndex = dragBand;
                lastFreq = lastGain = -1;
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragBand < 0 || !IsMouseCaptured)
                return;
            Point pt = e.GetPosition(this);
            double lo = Math.Log(adapter.freqTable[0]), hi = Math.Log(adapter.freqTable[adapter.freqTable.Length - 1]);
            double f = Math.Exp(lo + Math.Max(0, Math.Min(1, pt.X / ActualWidth)) * (hi - lo));
            EQParam p = adapter.bands[dragBand];
            double g = p.TypeFilter > FFTConstaint.FILTER_HIGH_SHELF ? p.Gain
                : (ActualHeight / 2 - pt.Y) / (ActualHeight / 2 - MarkerRadius) * MaxDb;
            int fi = Nearest(adapter.freqTable, f), gi = Nearest(adapter.gainTable, g);
            if (fi == lastFreq && gi == lastGain)
                return;
            lastFreq = fi;
            lastGain = gi;
            onFFTMouseMoveEvent?.Invoke(fi, gi, -100, dragBand, e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (dragBand < 0)
                return;
            dragBand = -1;
            ReleaseMouseCapture();
            onFFTMouseUpEvent?.Invoke(e.GetPosition(this), e);
        }

        private static int Nearest(double[] table, double v)
        {
            int best = 0;
            for (int i = 1; i < table.Length; i++)
                if (Math.Abs(table[i] - v) < Math.Abs(table[best] - v))
                    best = i;
            return best;
        }
    }
}
