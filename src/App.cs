/*
 * Lets only one copy of the program run: it claims a named system mutex at startup and shuts down
 * if another process already holds it.
 */
using System.Threading;
using System.Windows;

namespace LanleVio
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the owned mutex stays referenced while the app runs.
        /// </summary>
        Mutex mutex;
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string mutexName = "LanleVio";
            bool firstInstance;
            mutex = new Mutex(true, mutexName, out firstInstance);
            if (!firstInstance)
            {
                MessageBox.Show("App is already running!");
                this.Shutdown();
            }
        }
    }
}
