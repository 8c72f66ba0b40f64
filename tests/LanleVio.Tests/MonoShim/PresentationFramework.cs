// Test-only shim, built for Mono runs alone: Mono ships no PresentationFramework, and the engine's
// bean.AllPresetBean has a field of type System.Windows.Controls.Image, so DeviceManager's list of
// them could not even be loaded. This gives the loader that one type; nothing in the tests uses it.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]
namespace System.Windows.Controls { public class Image { } }
