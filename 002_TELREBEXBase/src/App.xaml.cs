using TELREBEX.Base.Include.Utils;
using TELREBEX.Base.Include.DataAccess;
using TELREBEX.Base.Include.Extends;
using TELREBEX.Base.Include.UI.MainWindow;
using TELREBEX.Base.Include.Utils;
using TELREBEX.Base.Utils;
using System.Net.Sockets;
using System.Windows;

#pragma warning disable 1591
namespace TELREBEX.Base
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
    }
}
#pragma warning restore 1591
