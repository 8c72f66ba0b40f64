// Replacement for the outside control library's TComboBox (Lib.Controls.MyControls), written from its callers:
// a ComboBox whose selection the program sets quietly through setSelectindex and whose user picks raise SelectionChanging.
using System.Windows;
using System.Windows.Controls;

namespace Lib.Controls
{
    public enum TComboBoxType { Normal, FilterType }

    public enum ComBoxItemMarginType { Normal, ItemCenter }

    public class SelectionChangingEventArgs : System.EventArgs
    {
        public bool Cancel { get; set; }
    }

    public delegate void SelectionChangingEventHandler(object sender, SelectionChangingEventArgs e);

    public class TComboBox : ComboBox
    {
        public event SelectionChangingEventHandler SelectionChanging;

        private bool quiet;

        public int iTg { get; set; }
        public int cTg { get; set; }
        public TComboBoxType cType { get; set; }
        public double ItemHeight { get; set; } = double.NaN;
        public double ItemWidth { get; set; } = double.NaN;
        public ComBoxItemMarginType ComBoxItemMarginType { get; set; }
        public TextAlignment TextAliment { get; set; } = TextAlignment.Left;

        // Sets the selection from program data without raising SelectionChanging or SelectionChanged.
        public void setSelectindex(int i)
        {
            quiet = true;
            SelectedIndex = i;
            quiet = false;
        }

        // A change the user makes (drop-down open or keyboard focus inside) raises SelectionChanging first;
        // a handler that sets Cancel has dealt with the pick, so SelectionChanged is not raised for it.
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            bool handled = quiet;
            if (!quiet && SelectionChanging != null && (IsDropDownOpen || IsKeyboardFocusWithin))
            {
                SelectionChangingEventArgs args = new SelectionChangingEventArgs();
                SelectionChanging(this, args);
                handled = args.Cancel;
            }
            if (handled) e.Handled = true;
            base.OnSelectionChanged(e);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ComboBoxItem c = element as ComboBoxItem;
            if (c == null) return;
            if (!double.IsNaN(ItemHeight)) c.Height = ItemHeight;
            if (!double.IsNaN(ItemWidth)) c.Width = ItemWidth;
            c.HorizontalContentAlignment = TextAliment == TextAlignment.Center ? HorizontalAlignment.Center
                : TextAliment == TextAlignment.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            if (ComBoxItemMarginType == ComBoxItemMarginType.ItemCenter)
            {
                c.HorizontalAlignment = HorizontalAlignment.Center;
                c.Padding = new Thickness(0);
            }
        }
    }
}
