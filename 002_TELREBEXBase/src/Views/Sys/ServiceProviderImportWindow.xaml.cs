/*
 * Reads service providers from a chosen Excel file and posts them one by one. SelectFile_Click
 * maps the sheet's localized headers to field names, loads the rows into _table and shows them in
 * Grid. Import_Click then turns each row of that same table into a JSON object and sends it to the
 * add endpoint. It counts the rows that did not come back with a success status, reports the count
 * and closes the window. Import therefore depends on a file having been loaded first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Common.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace TELREBEX.Base.Views.Sys
{
    /// <summary>
    /// Imports service providers from an Excel sheet whose headers are the texts of the service
    /// provider page; each row is added through /serviceProvider/add as the page's Save does.
    /// </summary>
    public partial class ServiceProviderImportWindow : Window
    {
        /// <summary>
        /// This stays null until a file loads. A load that throws leaves the previously loaded
        /// table in place.
        /// </summary>
        private DataTable _table;

        public ServiceProviderImportWindow()
        {
            InitializeComponent();
        }

        private void SelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Excel|*.xls;*.xlsx";
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                // Keys are header texts in the current UI language, so the sheet's headers must
                // match that language; values are the field names posted in the JSON. If two
                // labels translate to the same text, the initializer throws and the catch below
                // shows the message.
                var heads = new Dictionary<string, string>
                {
                    { Data.Language.Get("Lang.Name"), "name" },
                    { Data.Language.Get("Lang.Address"), "address" },
                    { Data.Language.Get("Lang.Contact"), "contact" },
                    { Data.Language.Get("Lang.Phone"), "phone" },
                    { Data.Language.Get("Lang.Account"), "account" },
                    { Data.Language.Get("Lang.Website"), "website" },
                    { Data.Language.Get("Lang.Password"), "password" },
                    { Data.Language.Get("Lang.CooperationState"), "cooperationState" },
                    { Data.Language.Get("Lang.Discount"), "discount" },
                    { Data.Language.Get("Lang.Memo"), "memo" }
                };
                _table = ExcelHelper.ExcelToTable(dialog.FileName, heads, "");
                Grid.ItemsSource = _table.DefaultView;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            // Without a loaded table, or with an empty one, nothing is posted.
            if (_table == null || _table.Rows.Count == 0)
            {
                MessageBox.Show(Data.Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            int failed = 0;
            foreach (DataRow row in _table.Rows)
            {
                var model = new Dictionary<string, object>();
                foreach (DataColumn column in _table.Columns)
                {
                    // The "discount" test relies on the table's columns carrying the field names
                    // from heads. That column is sent as a nullable decimal and every other column
                    // as a string.
                    model.Add(column.ColumnName, column.ColumnName == "discount" ? (object)row[column].Convert<decimal?>() : row[column].Convert<string>());
                }
                var result = DataRequest.Post<int?>("/serviceProvider/add", JsonConvert.SerializeObject(model));
                // Any status other than "success" counts as a failure, and the loop goes on with
                // the next row. Rows are not removed, so importing again posts them all again.
                if (result.Status != "success")
                {
                    failed++;
                }
            }
            // For example, with 10 rows and 2 failures, the failed text is shown followed by " 2".
            // The window closes whether or not any row failed.
            MessageBox.Show(failed == 0 ? Data.Language.Get("Lang.SaveSuccess") : Data.Language.Get("Lang.SaveFailed") + " " + failed);
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
