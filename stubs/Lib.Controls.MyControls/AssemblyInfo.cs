// Replacement for the outside control library Lib.Controls.MyControls, written from its callers: the control templates live in Themes/Generic.xaml.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
