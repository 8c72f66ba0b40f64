// Replacement for MahApps.Metro's ProgressRing (outside library), written from its callers:
// a ring of dots that spins while IsActive is true and shows nothing otherwise.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MahApps.Metro.Controls
{
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender, (d, e) => ((ProgressRing)d).Spin()));

        private readonly RotateTransform rotate = new RotateTransform();

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public ProgressRing()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotate;
            Loaded += (s, e) => Spin();
        }

        private void Spin()
        {
            rotate.BeginAnimation(RotateTransform.AngleProperty, IsActive
                ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1.2)) { RepeatBehavior = RepeatBehavior.Forever }
                : null);
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (!IsActive) return;
            double r = Math.Min(ActualWidth, ActualHeight) / 2, dot = r / 6;
            Point c = new Point(ActualWidth / 2, ActualHeight / 2);
            Brush fill = Foreground ?? Brushes.SteelBlue;
            for (int i = 0; i < 8; i++)
            {
                double a = i * Math.PI / 4;
                dc.PushOpacity((i + 1) / 8.0);
                dc.DrawEllipse(fill, null, new Point(c.X + (r - dot) * Math.Cos(a), c.Y + (r - dot) * Math.Sin(a)), dot, dot);
                dc.Pop();
            }
        }
    }
}
