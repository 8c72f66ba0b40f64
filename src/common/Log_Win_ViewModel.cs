/*
 * Data context of the log window (page/Log_Win); one shared instance.
 */
namespace LanleVio.common
{
    public class Log_Win_ViewModel
    {
        public static Log_Win_ViewModel VM { get; } = new Log_Win_ViewModel();
    }
}
