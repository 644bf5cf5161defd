using System.ComponentModel;
using System.Windows;

namespace Common.Export
{
    /// <summary>
    /// Shows the rows to export in the export columns; callers fill the ExportViewModel in
    /// DataContext right after construction.
    /// </summary>
    public partial class ExportWindow : Window
    {
        public ExportWindow()
        {
            InitializeComponent();
            ExportViewModel viewModel = new ExportViewModel();
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            DataContext = viewModel;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Columns")
            {
                grid.Columns.Clear();
                foreach (ExcelGridTextColumn column in ((ExportViewModel)sender).Columns)
                {
                    grid.Columns.Add(column);
                }
            }
        }
    }
}
