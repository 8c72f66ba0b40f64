// Replacement for the outside control library's Lib.Common.CommBase namespace: the program only imports it
// (page/IO822Page.xaml.cs), so it holds one marker type and nothing else.
namespace Lib.Common.CommBase
{
    internal static class NamespaceMarker { }
}
