/*
 * A WPF view model for a dialog that adds order fees in bulk. The user chooses one fee type and
 * fills a grid of number/amount rows, either by hand or from an Excel file, and Save sends all
 * rows in one POST request. The constructor loads the fee-type table into Data, sets two
 * visibility strings from the user's permissions, builds the three columns of DataAmount and wires
 * every command. AddLine, DeleteLine and Import edit DataAmount, Save reads it, and Export passes
 * it to an export window. Save and CloseWindown receive the dialog window as their command
 * parameter.
 */
using TELREBEX.Base.Data;
using Common;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Common.Utils;
using Common.Export ;
using TELREBEX.Base.Models;
using System.Windows;
namespace TELREBEX.Base.ViewModels.Finance
{
    class OrderFeeBatchAddViewModel : NotificationObject
    {
        #region 命令
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        #endregion

        /// <summary>
        /// Filled once in the constructor from DataProvider.LoadOrderFeeType(null); the setter
        /// raises PropertyChanged so that bindings pick up a replaced table.
        /// </summary>
        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// The working grid, with Number (string), Amount (decimal) and IsSelected (bool). AddLine
        /// replaces the whole table, so this setter must raise PropertyChanged for the grid to
        /// rebind.
        /// </summary>
        private DataTable _dataAmount;
        public DataTable DataAmount
        {
            get { return _dataAmount; }
            set
            {
                _dataAmount = value;
                this.RaisePropertyChanged("DataAmount");
            }
        }
        /// <summary>
        /// Save requires this to be non-empty and copies it into every row it sends as
        /// "orderFeeType".
        /// </summary>
        private string _orderFeeType;
        /// <summary>
        /// 类型
        /// </summary>
        public string OrderFeeType
        {
            get { return _orderFeeType; }
            set
            {
                _orderFeeType = value;
                this.RaisePropertyChanged("OrderFeeType");
            }
        }
        private string _apportionType ;
        /// <summary>
        /// 类型
        /// </summary>
        public string ApportionType
        {
            get { return _apportionType; }
            set
            {
                _apportionType = value;
                this.RaisePropertyChanged("ApportionType");
            }
        }
        private decimal _amount;
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                this.RaisePropertyChanged("Amount");
            }
        }
        private string _waybillNum;
        /// <summary>
        /// 运单号码
        /// </summary>
        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                this.RaisePropertyChanged("WaybillNum");
            }
        }
        private long? _orderId;
        /// <summary>
        /// 订单Id
        /// </summary>
        public  long? OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                this.RaisePropertyChanged("OrderId");
            }
        }
        /// <summary>
        /// Holds a VisibilityModel string rather than a bool. It starts collapsed and becomes
        /// visible when the user has the add-fee or the update-fee permission.
        /// </summary>
        private string _isHiddenUpdateCommand;
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                this._isHiddenUpdateCommand = value;
                this.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }
        /// <summary>
        /// Starts collapsed and becomes visible only with the import-fee permission.
        /// </summary>
        private string _isHiddenExportCommand;
        public string IsHiddenExportCommand
        {
            get { return _isHiddenExportCommand; }
            set
            {
                this._isHiddenExportCommand = value;
                this.RaisePropertyChanged("IsHiddenExportCommand");
            }
        }
        public OrderFeeBatchAddViewModel()
        {
            this.Data = DataProvider.LoadOrderFeeType(null);
            // Both values default to collapsed before the checks, so a user with none of the
            // permissions sees the controls hidden.
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddFee")) 
                || UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateFee")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ImportFee")))
            {
                IsHiddenExportCommand = VisibilityModel.VISIBLE;
            }
            // These column names are the keys that Save, Import, Export and DeleteLine read, so
            // they must exist before any command adds rows.
            DataAmount = new DataTable();
            DataAmount.Columns.Add("Number", typeof(string));
            DataAmount.Columns.Add("Amount", typeof(decimal));
            DataAmount.Columns.Add("IsSelected", typeof(bool));
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            this.DownloadTemplateCommand = new DelegateCommand(this.DownloadTemplate);
            this.ImportCommand = new DelegateCommand(this.Import);
            this.ExportCommand = new DelegateCommand(this.Export);
            this.AddLineCommand= new DelegateCommand(this.AddLine);
            this.DeleteLineCommand = new DelegateCommand(this.DeleteLine);
        }
        public void AddLine()
        {
            var row = DataAmount.NewRow();
            // The DataTable converts the string "False" to the boolean column value. Imported rows
            // leave IsSelected as DBNull, whose ToString is "", so DeleteLine never treats them as
            // selected.
            row["IsSelected"] = "False";
            DataAmount.Rows.Add(row);
            // ToTable copies the rows into a new table, and assigning it through the property
            // raises PropertyChanged so the grid shows the added row.
            DataAmount = DataAmount.DefaultView.ToTable();
        }
        public void DeleteLine()
        {
            // Rows are collected first and removed in a second loop because removing from Rows
            // inside its foreach throws InvalidOperationException. Unlike AddLine, the table
            // object is kept.
            List<DataRow> deletedRows = new List<DataRow>();
            foreach (DataRow row in DataAmount.Rows)
            {
                if (row["IsSelected"].ToString().Equals("True"))
                {
                    deletedRows.Add(row);
                }
            }
            foreach (var row in deletedRows)
            {
                DataAmount.Rows.Remove(row);
            }
        }
        public void Save(Window win)
        {
            // An empty grid returns silently; the fee-type message appears only when rows exist.
            if (DataAmount.Rows.Count == 0)
            { return; }
            if (string.IsNullOrEmpty(OrderFeeType))
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.CostType"));
                return;
            }
            List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
            foreach (DataRow row in DataAmount.Rows)
            {
                // Rows with a blank number are skipped, so three rows with one blank number
                // produce two dictionaries. If every number is blank, an empty list is still
                // posted.
                if (string.IsNullOrWhiteSpace(Converter.Convert<string>(row["Number"])))
                { continue; }
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("orderFeeType", this.OrderFeeType);
                dic.Add("amount", row["Amount"]);
                dic.Add("waybillNum", row["Number"]);
                dicList.Add(dic);
            }
            try
            {
                // The body is a JSON array of objects with the keys orderFeeType, amount and
                // waybillNum; the request is considered successful only when Status equals
                // "success".
                string JsonStr = JsonConvert.SerializeObject(dicList);
                var result = Include.DataAccess.DataRequest.Post<int?>("/fm/orderFee/add", JsonStr, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult closes a window opened with ShowDialog and returns true
                    // to its caller. On failure the dialog stays open for correction.
                    win.DialogResult = true;
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                // Errors from serializing or from the request are shown as their message, and the
                // window stays open.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        public void CloseWindown(Window win)
        {
            win.Close();
        }
        /// <summary>
        /// 下载模板
        /// </summary>
        public void DownloadTemplate()
        {
            // The template path is built from the process's current directory plus ExcelTemplate
            // and the localized file name, not from the assembly location.
            string filename = Language.Get("Lang.Template.7");
            string local = Directory.GetCurrentDirectory() + string.Format("\\ExcelTemplate\\{0}", filename);
            ExportUtils.DownloadTemplate(filename, local);
        }
        public void Import()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            bool? r = openFileDialog.ShowDialog();
            if (r == true)
            {
                // Keys are the localized header texts, so the Excel header row must match the
                // current language's texts for Number and Money.
                Dictionary<string, string> mapping = new Dictionary<string, string>();
                mapping.Add(Language.Get("Lang.Number"), "Number");
                mapping.Add(Language.Get("Lang.Money"), "Amount");
                try
                {
                    DataTable dt = ExcelHelper.ExcelToTable(openFileDialog.FileName, mapping, "");
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var row = DataAmount.NewRow();
                        // Imported rows are appended after the existing rows rather than replacing
                        // them.
                        row["Number"] = dt.Rows[i]["Number"] == null ? "" : dt.Rows[i]["Number"].ToString();
                        // The amount text is assigned to the decimal column and converted by the
                        // DataTable, and blank amounts become DBNull. Text that does not convert
                        // throws into the catch below, and rows added before the failing one stay
                        // in the grid.
                        row["Amount"] = dt.Rows[i]["Amount"] == null || string.IsNullOrWhiteSpace(dt.Rows[i]["Amount"].ToString()) ? (object)DBNull.Value : dt.Rows[i]["Amount"].ToString();
                        DataAmount.Rows.Add(row);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }
        public void Export()
        {
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            // Export uses the same localized headers as Import's mapping.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Number"), "Number"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Money"), "Amount"));
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataAmount;
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.BulkAddCost");
            // The export window opens non-modally with Show, so this dialog stays usable while it
            // is open.
            win.Show();
        }
    }
}
