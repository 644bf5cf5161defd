using System.Windows;
using Common;

namespace TELREBEX.Base.Include
{
    /// <summary>
    /// numberlabel.xaml 的交互逻辑
    /// </summary>
    public partial class NumberLabel
    {
    }
}
