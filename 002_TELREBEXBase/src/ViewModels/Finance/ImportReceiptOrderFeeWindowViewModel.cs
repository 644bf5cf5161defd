/*
 * Backs a window that loads per-waybill fee rows from an Excel file into an editable DataTable,
 * lets the user drop ticked rows, and posts all rows to the server in one batch. Import reads the
 * sheet through ExcelHelper using a map from localized header text to internal keys, rebuilds the
 * table, rejects negative fees, and looks up each waybill's order and client so the grid can show
 * a hint when none matches. Add re-reads the table, so edits made in the grid are what get sent,
 * validates again, serializes the rows to JSON and posts them. The shared state is the DataTable,
 * whose column names tie InitDataTable, Import, Add and Del together.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// View model for the receipt order fee import dialog; the caller reads the window's
    /// DialogResult to learn whether a batch was saved.
    /// </summary>
    class ImportReceiptOrderFeeWindowViewModel : NotificationObject
    {

        /// <summary>
        /// Holds a visibility string rather than a bool, so the view can bind it straight to a
        /// Visibility property; the constructor sets it.
        /// </summary>
        private string _isHiddenSaveCommand;

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        public DelegateCommand ImportExeclCommand { get; private set; }

        public DelegateCommand DownloadTemplateCommand { get; private set; }

        public DelegateCommand DateClickCommand { get; private set; }

        /// <summary>
        /// 新增按鈕可見 Collapsed
        /// </summary>
        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set { _isHiddenSaveCommand = value; RaisePropertyChanged("IsHiddenSaveCommand"); }
        }

        /// <summary>
        /// Starts as "Collapsed"; none of the methods here assign IsShowC.
        /// </summary>
        private string _isShowC = "Collapsed";

        public string IsShowC
        {
            get { return _isShowC; }
            set { _isShowC = value; RaisePropertyChanged("IsShowC"); }
        }

        /// <summary>
        /// 表格数据
        /// </summary>
        public DataTable DataTable { get { return _dataTable; } set { _dataTable = value; RaisePropertyChanged("DataTable"); } }
        /// <summary>
        /// InitDataTable replaces this table rather than clearing it, and the setter raises
        /// PropertyChanged so the bound grid picks up the new instance.
        /// </summary>
        private DataTable _dataTable;



        /// <summary>
        /// Set by the view's binding to the current row; none of the methods here read it.
        /// </summary>
        public DataRowView Row { get { return _row; } set { _row = value; RaisePropertyChanged("Row"); } }
        private DataRowView _row;

        /// <summary>
        /// Sets up visibility and commands before building the empty table, so the grid has its
        /// columns before any import.
        /// </summary>
        public ImportReceiptOrderFeeWindowViewModel()
        {
            // The save button defaults to hidden and is shown only when the user holds the AddFee
            // permission.
            IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddFee")))
            {
                IsHiddenSaveCommand = VisibilityModel.VISIBLE;
            }

            this.SaveCommand = new DelegateCommand<Window>(this.Add);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            ImportExeclCommand = new DelegateCommand(Import);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            this.DeleteCommand = new DelegateCommand(Del);
            // Builds the empty table so the grid shows its column layout before any file is
            // loaded.
            InitDataTable();
        }

        /// <summary>
        /// Creates a fresh table with the column names that Import writes, Add reads and Del
        /// checks. IsSelected drives Del, HINT_INFORMATION carries the not-found warning, and ID,
        /// CLIENT_ID and CLIENT_NAME are filled from the order lookup in Import.
        /// </summary>
        private void InitDataTable()
        {
            DataTable = new DataTable();
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("WAYBILL_NUM", typeof(string));
            DataTable.Columns.Add("TOTAL_AMOUNT", typeof(decimal));
            DataTable.Columns.Add("BASE_FEE", typeof(decimal));
            DataTable.Columns.Add("CUSTOMS_FEES", typeof(decimal));
            DataTable.Columns.Add("PICK_FEE", typeof(decimal));
            DataTable.Columns.Add("SHIP_FEE", typeof(decimal));
            DataTable.Columns.Add("PACK_FEE", typeof(decimal));
            DataTable.Columns.Add("CHECK_FEE", typeof(decimal));
            DataTable.Columns.Add("REMOTE_FEE", typeof(decimal));
            DataTable.Columns.Add("OTHER_FEE", typeof(decimal));
            DataTable.Columns.Add("INSURANCE_FEE", typeof(decimal));
            DataTable.Columns.Add("HINT_INFORMATION", typeof(string));
            DataTable.Columns.Add("ID", typeof(long));
            DataTable.Columns.Add("CLIENT_ID", typeof(long));
            DataTable.Columns.Add("CLIENT_NAME", typeof(string));
        }

        /// <summary>
        /// Setting DialogResult to false closes a window shown as a dialog and tells the caller
        /// nothing was saved.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }

        /// <summary>
        /// Validates every row before sending anything, so one bad row aborts the whole batch and
        /// no request is made.
        /// </summary>
        public void Add(Window win)
        {
            try
            {

                // An empty table shows a message and sends nothing.
                if (DataTable == null || DataTable.Rows.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                    return;
                }

                // Collects one anonymous object per row; their property names become the JSON keys
                // the server receives.
                List<object> sList = new List<object>();
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    DataRow Row = DataTable.Rows[i];
                    // The waybill number is required; the first row without one stops the save
                    // with a message naming that field.
                    var WaybillNum = Common.Utils.Converter.Convert<string>(Row["WAYBILL_NUM"] == null ? "" : Row["WAYBILL_NUM"]);

                    if (String.IsNullOrEmpty(WaybillNum))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", Language.Get("Lang.WaybillNumber")));
                        return;
                    }



                    // Each fee is read as decimal?, so a null result skips its negative check
                    // below and goes into the JSON as null. Column-to-field pairs matter here:
                    // PICK_FEE feeds DeliveryFee and SHIP_FEE feeds DeliveryCharges.
                    var BaseFee = Common.Utils.Converter.Convert<decimal?>(Row["BASE_FEE"] == null ? 0 : Row["BASE_FEE"]);
                    var CustomsFees = Common.Utils.Converter.Convert<decimal?>(Row["CUSTOMS_FEES"] == null ? 0 : Row["CUSTOMS_FEES"]);
                    var DeliveryFee = Common.Utils.Converter.Convert<decimal?>(Row["PICK_FEE"] == null ? 0 : Row["PICK_FEE"]);
                    var DeliveryCharges = Common.Utils.Converter.Convert<decimal?>(Row["SHIP_FEE"] == null ? 0 : Row["SHIP_FEE"]);
                    var PackagingFee = Common.Utils.Converter.Convert<decimal?>(Row["PACK_FEE"] == null ? 0 : Row["PACK_FEE"]);
                    var InspectionFee = Common.Utils.Converter.Convert<decimal?>(Row["CHECK_FEE"] == null ? 0 : Row["CHECK_FEE"]);
                    var RemoteCost = Common.Utils.Converter.Convert<decimal?>(Row["REMOTE_FEE"] == null ? 0 : Row["REMOTE_FEE"]);
                    var OtherFee = Common.Utils.Converter.Convert<decimal?>(Row["OTHER_FEE"] == null ? 0 : Row["OTHER_FEE"]);
                    var Insurance = Common.Utils.Converter.Convert<decimal?>(Row["INSURANCE_FEE"] == null ? 0 : Row["INSURANCE_FEE"]);

                    // Zero is accepted and only negative values are rejected; for example a
                    // BASE_FEE of -5 shows the invalid-format message with the base fee label and
                    // stops the save.
                    if (BaseFee != null)
                    {
                        if (BaseFee < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.BaseFee")));
                            return;
                        }
                    }

                    if (CustomsFees != null)
                    {
                        if (CustomsFees < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.CustomsFees")));
                            return;
                        }
                    }

                    if (DeliveryFee != null)
                    {
                        if (DeliveryFee < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.DeliveryFee")));
                            return;
                        }
                    }

                    if (DeliveryCharges != null)
                    {
                        if (DeliveryCharges < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.DeliveryCharges")));
                            return;
                        }
                    }

                    if (PackagingFee != null)
                    {
                        if (PackagingFee < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.PackagingFee")));
                            return;
                        }
                    }

                    if (InspectionFee != null)
                    {
                        if (InspectionFee < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.InspectionFee")));
                            return;
                        }
                    }

                    if (RemoteCost != null)
                    {
                        if (RemoteCost < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.RemoteCost")));
                            return;
                        }
                    }

                    if (OtherFee != null)
                    {
                        if (OtherFee < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.OtherFee")));
                            return;
                        }
                    }

                    if (Insurance != null)
                    {
                        if (Insurance < 0)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Insurance")));
                            return;
                        }
                    }

                    // Only the waybill number and the nine fees are sent; ID, CLIENT_ID and the
                    // hint column stay local, so the server is given the waybill number to match
                    // each row.
                    var model = new
                    {
                        WayBillNumber = WaybillNum,
                        BaseFee = BaseFee,
                        CustomsFees = CustomsFees,
                        DeliveryFee = DeliveryFee,
                        DeliveryCharges = DeliveryCharges,
                        PackagingFee = PackagingFee,
                        InspectionFee = InspectionFee,
                        RemoteCost = RemoteCost,
                        OtherFee = OtherFee,
                        Insurance = Insurance
                    };
                    sList.Add(model);
                }
                // The whole list is serialized once into a single JSON array, so the batch is one
                // request.
                var waybillJson = JsonConvert.SerializeObject(sList);

                // Posts the batch to the fee update endpoint and reads back a status and message.
                var result = DataRequest.Post<int?>("/order/batchUpdateOrderFee", waybillJson, 300000);
                // On success a toast is shown and DialogResult true closes the dialog; on failure
                // the server's message is shown and the window stays open with the table intact,
                // so the user can retry.
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + ":" + result.Message);
                }
            }
            catch (Exception ex)
            {
                // Any exception during validation, serialization or the request is shown as its
                // raw message, and the table is left unchanged.
                MessageBox.Show(ex.Message);
            }
        }

        public void del(Window win)
        {
        }


        /// <summary>
        /// Does nothing if the file dialog is cancelled, so the current table stays as it was.
        /// </summary>
        public void Import()
        {

            var openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog() == true)
            {
                //生成对应关系 { "Excel字段", "后台字段key" }
                Dictionary<string, string> Keys = new Dictionary<string, string>();
                // Keys are the localized header texts, so a sheet's headers must match the current
                // language's labels to be read. Dictionary.Add throws on a duplicate key, and
                // these calls run before the try block below.
                Keys.Add(Language.Get("Lang.WaybillNumber"), "waybillNum");
                Keys.Add(Language.Get("Lang.BaseFee"), "BaseFee");
                Keys.Add(Language.Get("Lang.CustomsFees"), "CustomsFees");
                Keys.Add(Language.Get("Lang.DeliveryFee"), "DeliveryFee");
                Keys.Add(Language.Get("Lang.DeliveryCharges"), "DeliveryCharges");
                Keys.Add(Language.Get("Lang.PackagingFee"), "PackagingFee");
                Keys.Add(Language.Get("Lang.InspectionFee"), "InspectionFee");
                Keys.Add(Language.Get("Lang.RemoteCost"), "RemoteCost");
                Keys.Add(Language.Get("Lang.OtherFee"), "OtherFee");
                Keys.Add(Language.Get("Lang.Insurance"), "Insurance");

                try
                {
                    // If reading the file throws, InitDataTable is never reached and the
                    // previously loaded rows stay in the grid.
                    DataTable iDataTable = Common.Utils.ExcelHelper.ExcelToTable(openFileDialog.FileName, Keys, "");
                    // Replaces the existing table, so each import discards earlier rows and grid
                    // edits instead of appending to them.
                    InitDataTable();
                    for (int i = 0; i < iDataTable.Rows.Count; i++)
                    {

                        //获取一行，生成一张新表的一行
                        DataRow iRow = iDataTable.Rows[i];
                        DataRow oRow = DataTable.NewRow();

                        //取出单元格值
                        var WaybillNum = Common.Utils.Converter.Convert<string>(iRow["waybillNum"]);

                        // Uses the same conversions and checks as Add, so a file that imports
                        // cleanly passes the fee checks at save time.
                        var BaseFee = Common.Utils.Converter.Convert<decimal?>(iRow["BaseFee"] == null ? 0 : iRow["BaseFee"]);
                        var CustomsFees = Common.Utils.Converter.Convert<decimal?>(iRow["CustomsFees"] == null ? 0 : iRow["CustomsFees"]);
                        var DeliveryFee = Common.Utils.Converter.Convert<decimal?>(iRow["DeliveryFee"] == null ? 0 : iRow["DeliveryFee"]);
                        var DeliveryCharges = Common.Utils.Converter.Convert<decimal?>(iRow["DeliveryCharges"] == null ? 0 : iRow["DeliveryCharges"]);
                        var PackagingFee = Common.Utils.Converter.Convert<decimal?>(iRow["PackagingFee"] == null ? 0 : iRow["PackagingFee"]);
                        var InspectionFee = Common.Utils.Converter.Convert<decimal?>(iRow["InspectionFee"] == null ? 0 : iRow["InspectionFee"]);
                        var RemoteCost = Common.Utils.Converter.Convert<decimal?>(iRow["RemoteCost"] == null ? 0 : iRow["RemoteCost"]);
                        var OtherFee = Common.Utils.Converter.Convert<decimal?>(iRow["OtherFee"] == null ? 0 : iRow["OtherFee"]);
                        var Insurance = Common.Utils.Converter.Convert<decimal?>(iRow["Insurance"] == null ? 0 : iRow["Insurance"]);

                        // A negative fee stops the import at that row; rows already added stay in
                        // the new table and later rows are not read. For example, a negative value
                        // on the third data row leaves only the first two rows shown.
                        if (BaseFee != null)
                        {
                            if (BaseFee < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.BaseFee")));
                                return;
                            }
                        }

                        if (CustomsFees != null)
                        {
                            if (CustomsFees < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.CustomsFees")));
                                return;
                            }
                        }

                        if (DeliveryFee != null)
                        {
                            if (DeliveryFee < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.DeliveryFee")));
                                return;
                            }
                        }

                        if (DeliveryCharges != null)
                        {
                            if (DeliveryCharges < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.DeliveryCharges")));
                                return;
                            }
                        }

                        if (PackagingFee != null)
                        {
                            if (PackagingFee < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.PackagingFee")));
                                return;
                            }
                        }

                        if (InspectionFee != null)
                        {
                            if (InspectionFee < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.InspectionFee")));
                                return;
                            }
                        }

                        if (RemoteCost != null)
                        {
                            if (RemoteCost < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.RemoteCost")));
                                return;
                            }
                        }

                        if (OtherFee != null)
                        {
                            if (OtherFee < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.OtherFee")));
                                return;
                            }
                        }

                        if (Insurance != null)
                        {
                            if (Insurance < 0)
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Insurance")));
                                return;
                            }
                        }

                        //赋值到新表行
                        oRow["IsSelected"] = false;
                        // IsSelected starts false so Del keeps the row, and null fees are stored
                        // as 0 so the grid shows 0 and Add later reads 0.
                        oRow["WAYBILL_NUM"] = Common.Utils.Converter.Convert<string>(iRow["waybillNum"]);
                        oRow["BASE_FEE"] = BaseFee ?? 0;
                        oRow["CUSTOMS_FEES"] = CustomsFees ?? 0;
                        oRow["PICK_FEE"] = DeliveryFee ?? 0;
                        oRow["SHIP_FEE"] = DeliveryCharges ?? 0;
                        oRow["PACK_FEE"] = PackagingFee ?? 0;
                        oRow["CHECK_FEE"] = InspectionFee ?? 0;
                        oRow["REMOTE_FEE"] = RemoteCost ?? 0;
                        oRow["OTHER_FEE"] = OtherFee ?? 0;
                        oRow["INSURANCE_FEE"] = Insurance ?? 0;

                        // Starts empty so that a row with a blank waybill skips the lookup copy
                        // further down.
                        Dictionary<string, object> dr = new Dictionary<string, object>();

                        // A blank waybill gets the not-found hint and no database lookup.
                        if (WaybillNum == null || WaybillNum == "")
                        {
                            oRow["HINT_INFORMATION"] = Language.Get("Lang.HintInformation.5");
                        }
                        else
                        {
                            // Single quotes in the waybill are doubled so a value like O'Neil
                            // stays inside one SQL string literal. The LEFT JOIN still finds an
                            // order that has no client row, and in that case CLIENT_NAME comes
                            // back null.
                            string strSql = $@"
                                            SELECT
                                                T.ID AS ORDER_ID,
                                                T.WAYBILL_NUM AS WAYBILL_NUM,
                                                T.TOTAL_AMOUNT,
                                                T.CLIENT_ID,
                                                C.NAME AS CLIENT_NAME
                                                FROM T_ORDER T
                                                LEFT JOIN T_CLIENT C ON C.ID =T.CLIENT_ID
                                                WHERE T.WAYBILL_NUM = '{WaybillNum.Replace("'", "''")}'";
                            // Result keys are the column aliases in the query above, which the
                            // copy below reads by name.
                            dr = DataRequest.QueryDictionary(strSql, null, true);
                            // No matching order sets the same hint, and ID and client columns are
                            // left unset.
                            if (dr == null || dr.Count == 0)
                            {
                                oRow["HINT_INFORMATION"] = Language.Get("Lang.HintInformation.5");
                            }
                        }
                       
                        // Copies the matched order's ID and its client into the row, so the user
                        // can see which order each line will update.
                        if (dr != null && dr.Count > 0)
                        {
                            oRow["ID"] = Common.Utils.Converter.Convert<long?>(dr["ORDER_ID"]);
                            oRow["CLIENT_ID"] = Common.Utils.Converter.Convert<long?>(dr["CLIENT_ID"]);
                            oRow["CLIENT_NAME"] = Common.Utils.Converter.Convert<string>(dr["CLIENT_NAME"]);
                        }
                        // Every row is added even if its waybill was blank or unmatched, so the
                        // user sees the hint; Add does not read the hint or ID and still sends
                        // such rows.
                        DataTable.Rows.Add(oRow);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from reading the file or from the lookups are shown with the Excel
                    // error prefix; rows added before the error stay in the table.
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }

        /// <summary>
        /// Lets the user save a copy of the bundled template and optionally open it.
        /// </summary>
        public void DownloadTemplate()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "Excel文件|*.xls;*.xlsx";
                sfd.RestoreDirectory = true;
                // The suggested file name carries today's date as yyyyMMdd.
                sfd.FileName = "ReceiptOrderFeeTep-" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx";
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //先删除已存在的文件，再复制模板文件
                    if (System.IO.File.Exists(sfd.FileName))
                        System.IO.File.Delete(sfd.FileName);
                    // File.Copy without overwrite throws when the target exists, which is why any
                    // existing file is deleted first. The source is the localized template name
                    // under the application's ExcelTemplate folder, so each language can ship its
                    // own template.
                    System.IO.File.Copy(AppDomain.CurrentDomain.BaseDirectory + string.Format("\\ExcelTemplate\\{0}", Language.Get("Lang.Template.3")), sfd.FileName);
                    // On Yes, Process.Start opens the saved file with the program the system
                    // associates with it.
                    if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        //打开文件
                        System.Diagnostics.Process.Start(sfd.FileName);
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures such as a missing template or a locked target file are shown with the
                // Excel error prefix.
                MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
            }
        }

        /// <summary>
        /// Walks the rows from last to first so removing a row does not shift the indexes still to
        /// be visited; with rows 0 to 3 and rows 1 and 3 ticked, row 3 goes first and row 1 is
        /// still at index 1.
        /// </summary>
        private void Del()
        {
            try
            {
                for (int i = DataTable.Rows.Count - 1; i >= 0; i--)
                {
                    DataRow objRow = DataTable.Rows[i];
                    // Import always sets IsSelected to false; a cell whose text is not True or
                    // False makes bool.Parse throw, the catch below shows the message, and any
                    // rows already removed stay removed.
                    if (bool.Parse(objRow["IsSelected"].ToString()))
                    {
                        DataTable.Rows.Remove(objRow);
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the raw message and stops removing, leaving the rest of the table as it
                // is.
                MessageBox.Show(ex.Message);
            }
        }


    }
}
