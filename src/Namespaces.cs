// Namespaces that files of the program import (Util/ScannerUtil.cs, Util/StringUtil.cs, Util/CommonUtil.cs,
// page/DanteRoutPage.xaml.cs, page/IO822Page.xaml.cs) but take nothing from; declared empty so the imports resolve.
namespace LanleVio.DAL { }
namespace LanleVio.Config { }
namespace LanleVio.conf { }
namespace LanleVio.window { }
