/*
 * Holds the table, column list and file name that the export window binds to. Each setter raises
 * PropertyChanged, and Export passes all three to ExportUtils.SaveExcel.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Common.Export
{
    /// <summary>
    /// The rows (DataSouce), columns and file name of an export; ExportCommand saves them as an
    /// Excel file and closes the window.
    /// </summary>
    public class ExportViewModel : NotificationObject
    {
        public ExportViewModel()
        {
            // The command parameter is the window to close; it is used only after a successful
            // save.
            ExportCommand = new DelegateCommand<Window>(Export);
        }

        public DelegateCommand<Window> ExportCommand { get; private set; }

        private DataTable _dataSouce;

        public DataTable DataSouce
        {
            get { return _dataSouce; }
            set
            {
                _dataSouce = value;
                RaisePropertyChanged("DataSouce");
            }
        }

        private List<ExcelGridTextColumn> _columns;

        public List<ExcelGridTextColumn> Columns
        {
            get { return _columns; }
            set
            {
                _columns = value;
                // ExportWindow clears and refills its grid when this exact name is raised.
                RaisePropertyChanged("Columns");
            }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        private void Export(Window window)
        {
            // When SaveExcel returns false, the window stays open.
            if (ExportUtils.SaveExcel(DataSouce, Columns, Name))
            {
                window.Close();
            }
        }
    }
}
