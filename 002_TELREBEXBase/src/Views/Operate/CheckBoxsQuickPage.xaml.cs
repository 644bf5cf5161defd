using System.Windows;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// Quick check of many boxes at once (a dialog, although its name says Page).
    /// </summary>
    public partial class CheckBoxsQuickPage : Window
    {
        public CheckBoxsQuickPage()
        {
            InitializeComponent();
        }
    }
}
