using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// The cost lines of one order; callers set OrderId on the DataContext right after new.
    /// </summary>
    public partial class CostInfoWindow : Window
    {
        public CostInfoWindow()
        {
            InitializeComponent();
            DataContext = new CostInfoViewModel();
        }

        /// <summary>
        /// Saved lines (with an ID) are read-only: Save posts only the new lines.
        /// </summary>
        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = (e.Row.Item as DataRowView)["ID"] != DBNull.Value;
        }
    }
}
