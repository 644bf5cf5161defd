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
