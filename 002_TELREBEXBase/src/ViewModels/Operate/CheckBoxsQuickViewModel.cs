/*
 * Backs an editable grid of waybill, box, SKU and quantity rows and posts the rows to the server
 * as one batch. InitCommand builds the empty DataTable, and it must run before AddLine or
 * DeleteLine, which use DataTable without a null check. Rows come from AddLine or from an Excel
 * import that validates each sheet row and checks its SKU with the server. DeleteLine drops rows
 * whose IsSelected cell is true. Save serializes every row to JSON and posts it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using System.Data;
using System.Windows.Controls;
using Common.Utils;
using Common.Views;
using Common;
using Microsoft.Practices.Prism.ViewModel;
using Common.Models;
using TELREBEX.Base.Data;
using TELREBEX.Base.Views.Operate;
using System.IO;
using Newtonsoft.Json;
using System.Text;

namespace TELREBEX.Base.ViewModels.Operate
{
    class CheckBoxsQuickViewModel : NotificationObject
    {

        #region ICommand
        public DelegateCommand InitCommand { get; private set; }
        public DelegateCommand CheckConfirmCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }

        #endregion
        /// <summary>
        /// Filled by IsExitSku with the server's reply for each SKU it confirms, keyed by the SKU
        /// text from the sheet.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _skuSetMap;
        private DataTable _dataTable;
        private DataRowView _row;
        private int? _trackingStatus;
        private string _trackingAlias; 

        public Dictionary<string, Dictionary<string, object>> SkuSetMap
        {
            get { return _skuSetMap; }
            set { _skuSetMap = value;
                RaisePropertyChanged("SkuSetMap");
            }
        }

        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        public DataRowView Row
        {
            get { return _row; }
            set { _row = value;
                RaisePropertyChanged("Row");
            }
        }

        public int? TrackingStatus
        {
            get { return _trackingStatus; }
            set { _trackingStatus = value;
                RaisePropertyChanged("TrackingStatus");
            }
        }

        public string TrackingAlias
        {
            get { return _trackingAlias; }
            set { _trackingAlias = value;
               RaisePropertyChanged("TrackingAlias");
               
            }
        }

         
        public CheckBoxsQuickViewModel()
        {
            this.InitCommand = new DelegateCommand(this.initDataTable);
            this.AddLineCommand = new DelegateCommand(this.AddLine);
            this.DeleteLineCommand = new DelegateCommand(this.DeleteLine);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.Close);
            this.ImportCommand = new DelegateCommand(Import);
            this.DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            SkuSetMap = new Dictionary<string, Dictionary<string, object>>();
        }

        /// <summary>
        /// Replaces any existing table. Every column except IsSelected holds strings, so Quantity
        /// stays text until Save converts it.
        /// </summary>
        private void initDataTable()
        {
            DataTable = new DataTable();
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("WaybillNumber", typeof(string));
            DataTable.Columns.Add("BoxNum", typeof(string));
            DataTable.Columns.Add("SKU", typeof(string));
            DataTable.Columns.Add("Quantity", typeof(string));
        }

       

        /// <summary>
        /// Sends every row whether or not it is selected. Nothing is posted when InitCommand has
        /// not run and DataTable is still null.
        /// </summary>
        public void Save(Window win)
        {
            if (DataTable != null)
            {
                var cargoList = new List<object>();

                foreach (DataRow row in DataTable.Rows)
                {
                    // The anonymous type's property names become the JSON keys, so a row W1, B1,
                    // S1, 3 becomes
                    // {"waybillNumber":"W1","boxNum":"B1","sku":"S1","quantity":...}, where
                    // quantity is Converter.Convert<int?> applied to the cell text.
                    var value = new { waybillNumber = row["WaybillNumber"].ToString(), boxNum =  row["BoxNum"].ToString(), sku = row["SKU"].ToString(), quantity = Converter.Convert<int?>(row["Quantity"].ToString()) };
                    cargoList.Add(value);
                }

                var json = Newtonsoft.Json.JsonConvert.SerializeObject(cargoList);
                var result = DataRequest.Post<int?>("/order/clearanceBatchConfirmation", json, 300000);
                // Only the exact status string "success" counts as saved. Any other status shows
                // the server's message instead of the toast.
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                }
                else
                {
                    MessageBox.Show(result.Message);
                }
            }
        }

        public void Close(Window win)
        {
            win.Close();
        }

        public void Import()
        {
            var ofd = new Microsoft.Win32.OpenFileDialog() { Filter = "Excel文件|*.xls;*.xlsx" };
            if (ofd.ShowDialog() == true)
            {
                // Maps the localized header text to table column names, so the sheet's headers
                // must match the strings of the language currently in use.
                var heads = new Dictionary<string, string>
                {
                     { Language.Get("Lang.WaybillNumber"), "WaybillNumber" },
                     { Language.Get("Lang.BoxNum"), "BoxNum" },
                     { Language.Get("Lang.SKU"), "SKU" },
                     { Language.Get("Lang.Quantity"), "Quantity" },
                };
                try
                {
                    var dataTable = ExcelHelper.ExcelToTable(ofd.FileName, heads, "");
                    string strError = "";
                    // Imported rows are appended to the rows already in the grid rather than
                    // replacing them. Each sheet row passes through the checks below in order, and
                    // the first failing check decides its single error line. A row that fails is
                    // skipped, while later rows are still processed.
                    for (int r = 0; r < dataTable.Rows.Count; r++)
                    {
                        DataRow trow = dataTable.Rows[r];
                        var row = DataTable.NewRow();
                        row["IsSelected"] = false;
                        row["WaybillNumber"] = Converter.Convert<string>(trow["WaybillNumber"]);
                        // At this point only WaybillNumber has been copied into the new row. The
                        // other cells are copied only after every check passes.
                        if (trow["WaybillNumber"] == DBNull.Value)
                        {
                            strError = strError + row["WaybillNumber"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.WaybillNumber") + "\r\n";
                        }
                        else if (trow["BoxNum"] == DBNull.Value)
                        {
                            strError = strError + row["BoxNum"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.BoxNum") + "\r\n";
                        }
                        else if (trow["Quantity"] == DBNull.Value)
                        {
                            strError = strError + row["Quantity"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.Quantity") + "\r\n";
                        }
                        else if (trow["SKU"] == DBNull.Value)
                        {
                            strError = strError + row["SKU"].ToString() + ":" + Language.Get("Lang.Alert.Required", "Lang.SKU") + "\r\n";
                        }
                        else if (!IsExitSku(trow["SKU"].ToString()))
                        {
                            strError = strError + row["SKU"].ToString() + ":" + Language.Get("Lang.Speech.CheckIn.SkuNoExist") + "\r\n";
                        }
                        else
                        {
                            row["BoxNum"] = Converter.Convert<string>(trow["BoxNum"]);
                            row["SKU"] = Converter.Convert<string>(trow["SKU"]);
                            row["Quantity"] = Converter.Convert<string>(trow["Quantity"]);
                            DataTable.Rows.Add(row);
                        }
                    }
                    // Errors are shown together in one dialog after the loop ends, and by then
                    // every valid row has already been added to the grid.
                    if (!string.IsNullOrEmpty(strError))
                    {
                        var win = new TextWindow() { Text = strError };
                        win.ShowDialog();
                    }

                }
                catch (Exception ex)
                {
                    // Catches failures from reading the file and from the loop, including server
                    // calls inside IsExitSku. Rows added before the exception stay in the grid.
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }

        }
        /// <summary>
        /// Returns true only when the SKU is not blank, the server reports "success", Data is not
        /// null and its "sku" entry is not blank. Only in that case is the reply cached. A reply
        /// without a "sku" key makes the dictionary indexer throw KeyNotFoundException to the
        /// caller.
        /// </summary>
        public bool IsExitSku(string sku)
        {
            if (!string.IsNullOrWhiteSpace(sku))
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(new { sku = sku });
                var result = DataRequest.Post<Dictionary<string, object>>("/good/checkSku", json,300000);
                if (result.Status == "success")
                {
                    var dataMap = result.Data;
                    if (dataMap == null) { return false; }
                    if (string.IsNullOrWhiteSpace(dataMap["sku"] == null ? "" : dataMap["sku"].ToString())) { return false; }
                    SkuSetMap[sku] = dataMap;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The localized template name is both the file name offered and the file looked up under
        /// ExcelTemplate in the current working directory. A change of working directory therefore
        /// changes where the file is found.
        /// </summary>
        public void DownloadTemplate()
        {
            var fileName = Language.Get("Lang.CheckBoxsQuickTemplate");
            var filepath = System.IO.Directory.GetCurrentDirectory() + "\\ExcelTemplate\\" + string.Format("{0}", Language.Get("Lang.CheckBoxsQuickTemplate"));
            ExportUtils.DownloadTemplate(fileName, filepath);
        }

        public void AddLine()
        {
            // The string "False" is converted by the DataTable to the bool type of the IsSelected
            // column.
            var newRow = DataTable.NewRow();
            newRow["IsSelected"] = "False";
            DataTable.Rows.Add(newRow);
            // ToTable copies the rows into a new table, and assigning it raises PropertyChanged so
            // the bound grid refreshes with the added row.
            DataTable = DataTable.DefaultView.ToTable();
        }
        public void DeleteLine()
        {
            // Matches are collected first because removing rows while enumerating DataTable.Rows
            // would throw InvalidOperationException.
            List<DataRow> hasSelectRow = new List<DataRow>();
            foreach (DataRow row in DataTable.Rows)
            {
                // A bool true prints as "True". An unset cell is DBNull, which prints as an empty
                // string, so such a row counts as not selected.
                if (row["IsSelected"].ToString().Equals("True"))
                {
                    hasSelectRow.Add(row);

                }
            }
            foreach (DataRow row in hasSelectRow)
            {
                DataTable.Rows.Remove(row);
            }
            // The table is copied and reassigned here, as in AddLine, so the grid rebinds after
            // the removals.
            DataTable = DataTable.DefaultView.ToTable();
        }
    }

}
