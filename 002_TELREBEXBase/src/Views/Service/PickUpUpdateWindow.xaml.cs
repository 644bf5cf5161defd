using System.Windows;
using TELREBEX.Base.ViewModels.service;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// Adds or edits one pickup request; the caller sets Id (null = add) on the DataContext.
    /// </summary>
    public partial class PickUpUpdateWindow : Window
    {
        public PickUpUpdateWindow()
        {
            InitializeComponent();
            DataContext = new PickUpUpdateWindowViewModel();
        }
    }
}
