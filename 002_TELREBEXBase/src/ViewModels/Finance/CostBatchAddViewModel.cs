/*
 * Backs a dialog that adds one cost type to many waybills at once. DataAmount is a grid of Number,
 * Amount and IsSelected rows, filled through AddLine or an Excel import and trimmed through
 * DeleteLine; Data holds the cost types loaded through DataProvider for choosing CostType. Save
 * turns every row with a nonblank number into a record carrying the chosen cost type and posts the
 * whole list in one request to /fm/cost/add. On success it closes the dialog as accepted.
 * DownloadTemplate and Export pass a template file and the grid to shared export helpers.
 */
using Common;
using Common.Export;
using Common.Utils;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using NPOI.HSSF.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Finance
{
    class CostBatchAddViewModel : NotificationObject
    {
        private string _selectionFormat;
        private DataTable _data;
        private DataTable _dataAmount;
        private string _costType;
        private string _apportionType;
        private decimal _amount;
        private string _waybillNum;

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand DownloadTemplateCommand { get; private set; }

        public DelegateCommand ImportCommand { get; private set; }

        public DelegateCommand ExportCommand { get; private set; }

        public DelegateCommand AddLineCommand { get; private set; }

        public DelegateCommand DeleteLineCommand { get; private set; }

        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }

        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        public DataTable DataAmount
        {
            get { return _dataAmount; }
            set
            {
                _dataAmount = value;
                RaisePropertyChanged("DataAmount");
            }
        }

        public string CostType
        {
            get { return _costType; }
            set
            {
                _costType = value;
                RaisePropertyChanged("CostType");
            }
        }

        public string ApportionType
        {
            get { return _apportionType; }
            set
            {
                _apportionType = value;
                RaisePropertyChanged("ApportionType");
            }
        }

        public decimal Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                RaisePropertyChanged("Amount");
            }
        }

        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }

        public CostBatchAddViewModel()
        {
            // The constructor fixes the three columns of DataAmount; AddLine, DeleteLine, Import,
            // Save and Export all index rows by these names.
            Data = DataProvider.LoadOrderCostType();
            DataAmount = new DataTable();
            DataAmount.Columns.Add("Number", typeof(string));
            DataAmount.Columns.Add("Amount", typeof(decimal));
            DataAmount.Columns.Add("IsSelected", typeof(bool));

            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            this.DownloadTemplateCommand = new DelegateCommand(this.DownloadTemplate);
            this.ImportCommand = new DelegateCommand(this.Import);
            this.ExportCommand = new DelegateCommand(this.Export);
            this.AddLineCommand = new DelegateCommand(this.AddLine);
            this.DeleteLineCommand = new DelegateCommand(this.DeleteLine);
        }

        public void AddLine()
        {
            DataRow newRows = this.DataAmount.NewRow();
            // The string is converted to the bool column type when assigned.
            newRows["IsSelected"] = "False";
            this.DataAmount.Rows.Add(newRows);
            // DataAmount is replaced by a copy made through its default view, which raises change
            // notification with a new table instance. Rows added by Import or removed by
            // DeleteLine stay in the same instance.
            this.DataAmount = DataAmount.DefaultView.ToTable();
        }
        public void DeleteLine()
        {
            List<DataRow> oldRows = new List<DataRow>();
            foreach (DataRow row in this.DataAmount.Rows)
            {
                // Compares the text form, so only rows whose IsSelected is true are collected. A
                // DBNull value gives an empty string and the row is kept.
                if (row["IsSelected"].ToString().Equals("True"))
                {
                    oldRows.Add(row);
                }
            }
            // Removal runs over a separate list because the Rows collection can't change while the
            // first loop is enumerating it.
            foreach (DataRow Row in oldRows)
            {
                this.DataAmount.Rows.Remove(Row);
            }
        }

        public void Save(Window win)
        {
            // An empty grid returns without any message.
            if (DataAmount.Rows.Count == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(CostType))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.CostType"));
                return;
            }
            IList<IDictionary<string, object>> datas = new List<IDictionary<string, object>>();
            foreach (DataRow Row in DataAmount.Rows)
            {
                // Rows with a blank number are skipped; the rows after them are still sent.
                if (string.IsNullOrWhiteSpace(Converter.Convert<string>(Row["Number"])))
                {
                    continue;
                }
                IDictionary<string, object> data = new Dictionary<string, object>();
                data.Add("costType", CostType);
                // Amount is passed as the cell object, which is DBNull when the amount was left
                // empty; amounts aren't checked here.
                data.Add("amount", Row["Amount"]);
                data.Add("waybillNum", Row["Number"]);

                datas.Add(data);
            }
            try
            {
                string json = JsonConvert.SerializeObject(datas);
                // One request carries every collected row. If every number was blank, the list is
                // empty and is still posted.
                Result<int?> result = DataRequest.Post<int?>("/fm/cost/add", json, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    // On failure the dialog stays open, so the rows can be corrected and saved
                    // again.
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }

        public void DownloadTemplate()
        {
            string fileName = Language.Get("Lang.Template.1");
            // The template is looked up in an ExcelTemplate subfolder of the process's current
            // directory, which need not be the program folder, under the localized template name.
            string path = Directory.GetCurrentDirectory() + string.Format(@"\ExcelTemplate\{0}", Language.Get("Lang.Template.1"));
            ExportUtils.DownloadTemplate(fileName, path);
        }

        public void Import()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = string.Format("Excel文件|*.xls;*.xlsx");
            if (dialog.ShowDialog() == true)
            {
                // Keys are the localized header texts and values are the grid columns they feed.
                var cells = new Dictionary<string, string>();
                cells.Add(Language.Get("Lang.Number"), "Number");
                cells.Add(Language.Get("Lang.Money"), "Amount");
                try
                {
                    DataTable data = ExcelHelper.ExcelToTable(dialog.FileName, cells, "");
                    // Imported rows are appended after any rows already in the grid.
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        DataRow dr = this.DataAmount.NewRow();
                        dr["Number"] = data.Rows[i]["Number"] == null ? "" : data.Rows[i]["Number"].ToString();
                        // An empty amount cell is stored as DBNull in the decimal Amount column.
                        dr["Amount"] = data.Rows[i]["Amount"] == null || string.IsNullOrWhiteSpace(data.Rows[i]["Amount"].ToString()) ? (object)DBNull.Value : data.Rows[i]["Amount"].ToString();
                        // Rows are added one at a time, so if a later cell fails conversion above,
                        // the rows before it stay in the grid and the rest are skipped.
                        this.DataAmount.Rows.Add(dr);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }

        public void Export()
        {
            // The constructor always creates three columns, so this check passes even for an empty
            // grid, which then opens the export window with no rows.
            if (DataAmount == null || DataAmount.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            List<ExcelGridTextColumn> Columns = new List<ExcelGridTextColumn>();
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Number"), "Number"));
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Money"), "Amount"));
            // The export window is shown modelessly and receives this DataAmount instance; only
            // Number and Amount are listed as its columns.
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataAmount;
            (win.DataContext as ExportViewModel).Columns = Columns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.BatchAddCost");
            win.Show();
        }
    }
}
