// Replacement for the outside control library's SpinnerControl (Lib.Controls.MyControls), written from its callers:
// a text field with up/down buttons. A click steps Value within min..max; typed text is turned into a value by
// onStrToValue; either way the new value is reported through onSpinValueClickChangeEvent. The page sets the shown text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Lib.Controls
{
    // Kind of value a spinner edits (its cType), passed along with each change.
    public enum EQFragType { Stepped = 0, Indexed = 2, Delay = 3 }

    [TemplatePart(Name = "PART_Text", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Up", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Down", Type = typeof(ButtonBase))]
    public class SpinnerControl : Control
    {
        public delegate void spinValueClickChange(object sender, int value, EQFragType type, int itg, EventArgs e);
        public delegate bool StrToValue(out int value, string str);
        public event spinValueClickChange onSpinValueClickChangeEvent;
        public event StrToValue onStrToValue;

        public static readonly DependencyProperty ValueColorProperty = DependencyProperty.Register("ValueColor", typeof(Brush), typeof(SpinnerControl),
            new FrameworkPropertyMetadata(Brushes.Black));

        static SpinnerControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinnerControl), new FrameworkPropertyMetadata(typeof(SpinnerControl)));
        }

        private TextBox text;
        private string shown = "";

        public int iTg { get; set; }
        public int cTg { get; set; }
        public int cType { get; set; }
        public double ItemHeight { get; set; } = double.NaN;
        public double ItemWidth { get; set; } = double.NaN;
        public double ValueWidth { get; set; } = double.NaN;
        public double max { get; set; } = int.MaxValue;
        public double min { get; set; }
        public double step { get; set; } = 1;
        public int Value { get; set; }

        public Brush ValueColor
        {
            get { return (Brush)GetValue(ValueColorProperty); }
            set { SetValue(ValueColorProperty, value); }
        }

        public string valueTxt
        {
            get { return shown; }
            set { shown = value ?? ""; if (text != null) text.Text = shown; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Up") is ButtonBase up) up.Click += (s, e) => Step(1);
            if (GetTemplateChild("PART_Down") is ButtonBase down) down.Click += (s, e) => Step(-1);
            if (GetTemplateChild("PART_Root") is FrameworkElement root)
            {
                root.Width = ItemWidth;
                root.Height = ItemHeight;
            }
            text = GetTemplateChild("PART_Text") as TextBox;
            if (text == null) return;
            text.Text = shown;
            text.Width = ValueWidth;
            text.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
            text.LostKeyboardFocus += (s, e) => Commit();
        }

        // Value is a whole index, so a fractional step still moves it by one.
        private void Step(int dir)
        {
            int d = step >= 1 ? (int)step : 1;
            Change((int)Math.Max(min, Math.Min(max, Value + dir * d)));
        }

        private void Commit()
        {
            if (text.Text == shown) return;
            int v;
            if (onStrToValue != null && onStrToValue(out v, text.Text.Trim()))
                Change((int)Math.Max(min, Math.Min(max, v)));
            else
                text.Text = shown;
        }

        private void Change(int v)
        {
            Value = v;
            onSpinValueClickChangeEvent?.Invoke(this, v, (EQFragType)cType, iTg, EventArgs.Empty);
            if (text != null) text.Text = shown;
        }
    }
}
