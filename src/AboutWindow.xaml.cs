using System.Windows;
using MahApps.Metro.Controls;

namespace LanleVio
{
    /// <summary>
    /// Help > About: shows the program name and version, the same text as the main window title.
    /// </summary>
    public partial class AboutWindow : MetroWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            DeviceManager devManager = DeviceManager.getInstance();
            tb_title.Text = devManager.devName + devManager.sysFixLast + devManager.version;
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
