using System.Windows;
using LanleVio.common;

namespace LanleVio.page
{
    /// <summary>
    /// Log_Win.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Log_Win : Window
    {
        public Log_Win()
        {
            InitializeComponent();
            this.DataContext = Log_Win_ViewModel.VM;
        }
    }
}
