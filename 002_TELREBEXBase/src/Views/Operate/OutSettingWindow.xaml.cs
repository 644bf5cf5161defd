using System.Windows;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// Edits the bag number rules kept in the local OrderInputPreSettingModel.
    /// </summary>
    public partial class OutSettingWindow : Window
    {
        public OutSettingWindow()
        {
            InitializeComponent();
        }
    }
}
