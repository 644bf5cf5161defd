/*
 * Loads a service provider's bill lines from an Excel sheet and holds them, with a currency and an
 * exchange rate, until the caller takes them. Import fills DataTable from the chosen file. Save
 * only checks that rows, a currency and a rate are present and then sets DialogResult to true, and
 * CloseWindown closes the window without a result. Nothing is sent to the server here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using TELREBEX.Base.Data;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// Reads a service provider's bill sheet (number, weight, cost, memos) with its currency and
    /// exchange rate; the bill window takes DataTable, ExchangeRate and Currency after true.
    /// </summary>
    class ServiceProviderBillingDetailsViewModel : NotificationObject
    {
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        private string _currency;
        public string Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                RaisePropertyChanged("Currency");
            }
        }

        private decimal? _exchangeRate;
        public decimal? ExchangeRate
        {
            get { return _exchangeRate; }
            set
            {
                _exchangeRate = value;
                RaisePropertyChanged("ExchangeRate");
            }
        }

        public ServiceProviderBillingDetailsViewModel()
        {
            ImportCommand = new DelegateCommand(Import);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        public void Import()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Excel|*.xls;*.xlsx";
            // A cancelled dialog leaves DataTable as it was.
            if (dialog.ShowDialog() == true)
            {
                // The sheet's header texts (current language) give the columns that SomeData reads.
                var cells = new Dictionary<string, string>();
                // The dictionary keys are the translated header texts, so the sheet's headers must
                // match the current language; Add throws on a repeated key, and these lines run
                // outside the try below.
                cells.Add(Language.Get("Lang.ServiceProviderNumber"), "SERVICEPROVIDER_NUMBER");
                cells.Add(Language.Get("Lang.ServiceProviderWeight"), "SERVICEPROVIDER_WEIGHT");
                cells.Add(Language.Get("Lang.CostOfServiceProviders"), "SERVICEPROVIDER_COST");
                cells.Add(Language.Get("Lang.MemoInfo"), "SERVICEPROVIDER_MEMO");
                cells.Add(Language.Get("Lang.Memo"), "MEMO");
                try
                {
                    // On failure the previous DataTable stays and only the error text is shown.
                    DataTable = ExcelHelper.ExcelToTable(dialog.FileName, cells, "");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }

        public void Save(Window win)
        {
            // Rows are checked before currency and rate, so an empty import is reported first.
            if (DataTable == null || DataTable.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Only a missing rate is rejected; any value, zero or negative included, passes.
            if (string.IsNullOrEmpty(Currency) || ExchangeRate == null)
            {
                MessageBox.Show(Language.Get("Lang.Currency") + "/" + Language.Get("Lang.ExchangeRate") + Language.Get("Lang.IsRequired"));
                return;
            }
            // Setting DialogResult closes a window opened with ShowDialog; the caller then reads
            // the properties from this instance.
            win.DialogResult = true;
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
