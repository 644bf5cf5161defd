/*
 * Drives a screen that imports waybill numbers and submits them in batches for an express model.
 * BatchImport reads numbers from an Excel file into the OrederNumbers text, one per CRLF-separated
 * line. Save splits that text, posts it in pages of 1000, and fills DataTable with the numbers the
 * server rejects, along with counts for the screen. InitCommand must run before BatchImport, which
 * clears DataTable without a null check, and before a failed Save adds rows to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace TELREBEX.Base.ViewModels.FC
{
    class WaybillNumberImportViewModel : NotificationObject
    {
        private DataTable _dataTable;
        private string _expressModelCode;
        private string _orederNumbers;
        private int _totalNumber;
        private int _saveSuccessNumber;
        private string _excuteType;
        private int _saveFailedNumber;

        public DelegateCommand InitCommand { get; private set; }
        public DelegateCommand BatchImportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { this._dataTable = value; RaisePropertyChanged("DataTable"); }
        }
        public string ExpressModelCode
        {
            get { return _expressModelCode; }
            set { this._expressModelCode = value; RaisePropertyChanged("ExpressModelCode"); }
        }
        public string OrederNumbers
        {
            get { return _orederNumbers; }
            set { this._orederNumbers = value; RaisePropertyChanged("OrederNumbers"); }
        }
        public int TotalNumber
        {
            get { return _totalNumber; }
            set { this._totalNumber = value; RaisePropertyChanged("TotalNumber"); }
        }


        public int SaveSuccessNumber
        {
            get { return _saveSuccessNumber; }
            set { this._saveSuccessNumber = value; RaisePropertyChanged("SaveSuccessNumber"); }
        }

        public string ExcuteType
        {
            get { return _excuteType; }
            set { this._excuteType = value; RaisePropertyChanged("ExcuteType"); }
        }
        public int SaveFailedNumber
        {
            get { return _saveFailedNumber; }
            set { this._saveFailedNumber = value; RaisePropertyChanged("SaveFailedNumber"); }
        }
        public WaybillNumberImportViewModel()
        {
            InitCommand = new DelegateCommand(Init);
            BatchImportCommand = new DelegateCommand(BatchImport);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            SaveCommand = new DelegateCommand(Save);
        }

        /// <summary>
        /// The result table holds one row per rejected number: the number, the server's reason and
        /// a selection column from DataColumnUtils.
        /// </summary>
        public void Init()
        {
            DataTable = new DataTable();
            DataTable.Columns.Add("OrderNumber");
            DataTable.Columns.Add("Reason");
            DataTable.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
        }


        private void Save()
        {
            DataTable?.Clear();
            SaveFailedNumber = 0;
            SaveSuccessNumber = 0;
            TotalNumber = 0;
            if (string.IsNullOrEmpty(ExpressModelCode))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select",
                    "Lang.ExpressModel"));
                return;
            }

            //每页条数
            int pageSize = 1000;
            //总页数
            int pageCount = 1;
            ExcuteType = Language.Get("Lang.Excuting");
            // Only CRLF separates numbers; empty lines are dropped, and TotalNumber counts the
            // rest.
            string[] spilt = (OrederNumbers ?? string.Empty).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            TotalNumber = spilt.Length;
            // For example, 2500 numbers give 3 pages covering indexes 0–999, 1000–1999 and
            // 2000–2499. Each page is rejoined with CRLF, and the trailing separator is cut off.
            pageCount = (int)Math.Ceiling((TotalNumber * 1.0) / pageSize);
            for (var i = 1; i < pageCount + 1; i++)
            {
                string orderNumbers = "";
                for (var j = pageSize * (i - 1); j < pageSize * (i) && j < TotalNumber; j++)
                {
                    orderNumbers += spilt[j] + "\r\n";
                }

                orderNumbers = orderNumbers.Substring(0, orderNumbers.LastIndexOf("\r\n"));

                var json = new { expressModelCode = ExpressModelCode, waybillNum = orderNumbers };
                if (string.IsNullOrEmpty(json.waybillNum))
                {
                    return;
                }

                var jsonString = JsonConvert.SerializeObject(json);
                // Each page is one blocking request with a 300000 timeout. On a non-success
                // status, every item in Data is one rejected number and is recorded with its
                // message.
                var response = DataRequest.Post<List<ReturnData>>("/waybillnumber/addBatch", jsonString, 300000);
                if (response.Status == "success")
                {
                    SaveSuccessNumber += pageSize;
                }
                else
                {
                    foreach (var v in response.Data)
                    {
                        var row = DataTable.NewRow();
                        row["OrderNumber"] = Converter.Convert<string>(v.Value);
                        row["Reason"] = Converter.Convert<string>(v.Message);
                        DataTable.Rows.Add(row);

                        SaveFailedNumber += 1;
                    }
                }
            }

            // The final success count is derived from the failures; for example, 2500 total with 7
            // rejected rows gives 2493.
            SaveSuccessNumber = TotalNumber - SaveFailedNumber;
            ExcuteType = Language.Get("Lang.RunCompelete");
        }

        private void DownloadTemplate()
        {
            string fileName = Language.Get("Lang.NumberTemplate");
            // The template is looked up under ExcelTemplate in the current working directory,
            // using the localised template name as both the file name and the download name.
            string path = Directory.GetCurrentDirectory() + string.Format("\\ExcelTemplate\\{0}", Language.Get("Lang.NumberTemplate"));
            ExportUtils.DownloadTemplate(fileName, path);
        }

        private void BatchImport()
        {
            TotalNumber = 0;
            ExcuteType = "";
            SaveFailedNumber = 0;
            SaveSuccessNumber = 0;
            DataTable.Clear();
            string errorMes = string.Empty;

            var dic = new Dictionary<string, string>();
            // The localised waybill-number header in the sheet is mapped to the WAYBILL_NUM
            // column.
            dic.Add(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM");
            try
            {
                DataTable dt = ExportUtils.ImportExcel(dic);
                OrederNumbers = "";
                foreach (DataRow dr in dt.Rows)
                {
                    // Each blank cell adds one not-exist message, and all such messages are shown
                    // together after the loop; blank cells are left out of OrederNumbers and
                    // TotalNumber. Other values are appended with a CRLF so Save can split them.
                    if (string.IsNullOrWhiteSpace(dr["WAYBILL_NUM"].ToString()))
                    {
                        errorMes = errorMes + Language.Get("Lang.Alert.NotExist", "Lang.WaybillNumber") + "\r";
                    }
                    else
                    {
                        OrederNumbers = OrederNumbers + dr["WAYBILL_NUM"].ToString() + "\r\n";
                        TotalNumber += 1;
                    }
                }
                if (!string.IsNullOrEmpty(errorMes))
                {
                    MessageBox.Show(errorMes);
                }
            }
            catch (Exception e)
            {
                // Import failures are only shown in a message box; OrederNumbers may still hold
                // the numbers read before the failure.
                MessageBox.Show(e.Message);
            }
        }
    }
}
