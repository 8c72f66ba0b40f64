// Test-only shim, built for Mono runs alone: Mono ships no PresentationFramework, and the engine's
// bean.AllPresetBean has a field of type System.Windows.Controls.Image, so DeviceManager's list of
// them could not even be loaded; DanteConn.init and UdpConn.init call MessageBox.Show (for a missing PC
// address), so they could not be compiled. This gives the loader those types; the box prints its text.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]
namespace System.Windows.Controls { public class Image { } }
namespace System.Windows
{
    public enum MessageBoxResult { None = 0, OK = 1 }
    public static class MessageBox { public static MessageBoxResult Show(string text) { Console.Error.WriteLine(text); return MessageBoxResult.OK; } }
}
