/*
 * Backs a grid of area rows that belong to the price whose key is held in Id, and keeps a second
 * copy of the loaded rows for searching. Query fills Data, which the grid shows, and SaveData,
 * which Search filters back into Data. Add and Import put rows without a PRICE_ID into Data, and
 * Save sends the selected rows to the area update or addBatch endpoint, then reloads. The selected
 * grid row in Row drives PriceSelect, Des, Status and SelectStatus, and SelectDes filters the
 * destination list for the drop-down. Id must be set before Query is called, and Delete does
 * nothing while Id is 0.
 */
using Common;
using Common.Utils;
using Common.Views;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using Action = System.Action;

namespace TELREBEX.Base.ViewModels.FC
{
    public class SupplierCostAreaSettingViewModel : NotificationObject
    {
        #region 字段
        private string _selectionFormat;
        private string _name;
        /// <summary>
        /// Table bound to the grid; it is replaced by Query, Search and Import, so code that holds
        /// a reference to an older table keeps editing that table.
        /// </summary>
        private DataTable _data;
        /// <summary>
        /// Unfiltered copy of the last Query result, which Search reads from.
        /// </summary>
        private DataTable _saveData;
        private System.Data.DataRowView _row;
        /// <summary>
        /// Destination list shown in the drop-down; SelectDes rebuilds it from _saveDataDes.
        /// </summary>
        private IList<DestinationModel> _dataDes;
        private IList<DestinationModel> _saveDataDes;
        private bool _isDropDownOpen;
        private string _des;
        /// <summary>
        /// Starts true and is changed only by PriceSelect.
        /// </summary>
        private bool _isEditable = true;
        /// <summary>
        /// Starts at 1, the same status that Add and Import give to new rows.
        /// </summary>
        private int? _status = 1;
        #endregion

        #region 命令
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand PriceSelectedCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand SelectStatusCommand { get; private set; }
        #endregion

        #region 属性
        /// <summary>
        /// Set by the constructor to Search, so the view can pass the search text without a
        /// command.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set { _selectionFormat = value; this.RaisePropertyChanged("SelectionFormat"); }
        }

        /// <summary>
        /// Price key for every query and post; Query binds it to price_id, and Save and Delete send
        /// it as the price of every row.
        /// </summary>
        public int Id { get; set; }

        public string Name
        {
            get { return _name; }
            set { _name = value; this.RaisePropertyChanged("Name"); }
        }

        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                this.RaisePropertyChanged("SaveData");
            }
        }
        public DataRowView Row
        {
            get { return _row; }
            // Also raises Editable, since that value is derived from Row.
            set { _row = value; this.RaisePropertyChanged("Row"); RaisePropertyChanged("Editable"); }
        }

        /// <summary>
        /// True only while a grid row is selected.
        /// </summary>
        public Boolean Editable
        {
            get
            {
                if (Row != null)
                {
                    return true;
                }
                return false;
            }
        }

        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set { _dataDes = value; this.RaisePropertyChanged("DataDes"); }
        }

        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set { _saveDataDes = value; this.RaisePropertyChanged("SaveDataDes"); }
        }
        public bool IsDropDownOpen
        {
            get
            {
                return _isDropDownOpen;
            }
            set
            {
                this._isDropDownOpen = value;
                this.RaisePropertyChanged("IsDropDownOpen");
            }
        }
        public string Des
        {
            get
            {
                // Reading Des writes a non-empty value into the selected row's NAME cell, so each
                // time a binding or SelectDes reads it, the row takes the typed text.
                if (!String.IsNullOrEmpty(_des) && Row != null)
                {
                    Row["NAME"] = _des;
                }
                return _des;
            }
            set
            {
                _des = value;
                this.RaisePropertyChanged("Des");
            }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { _isEditable = value; this.RaisePropertyChanged("IsEditable"); }
        }

        public int? Status
        {
            get { return _status; }
            set { _status = value; this.RaisePropertyChanged("Status"); }
        }




        #endregion

        #region 构造函数
        public SupplierCostAreaSettingViewModel()
        {
            // SaveDataDes and DataDes are filled by separate ProvideValue calls, and SelectDes
            // always filters from SaveDataDes.
            this.SaveDataDes = new Destination().ProvideValue();
            this.DataDes = new Destination().ProvideValue();
            QueryCommand = new DelegateCommand(new Action(Query));
            AddCommand = new DelegateCommand(new Action(Add));
            SaveCommand = new DelegateCommand(new Action(Save));
            DeleteCommand = new DelegateCommand(new Action(Delete));
            SelectDesCommand = new DelegateCommand(new Action(SelectDes));
            PriceSelectedCommand = new DelegateCommand(new Action(PriceSelect));
            ExportCommand = new DelegateCommand(new Action(Export));
            ImportCommand = new DelegateCommand(new Action(Import));
            DownloadTemplateCommand = new DelegateCommand(new Action(DownloadTemplate));
            SelectStatusCommand = new DelegateCommand(new Action(SelectStatus));
            this.SearchAction = new Action<string>(Search);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Runs the same query twice, so Data and SaveData are filled by separate calls and the
        /// grid can be edited or filtered apart from the search source.
        /// </summary>
        public void Query()
        {
            // The left join sets is_valid to 1 when a country row has a cname equal to the area
            // name, else 0, and shows a null or 0 discount as null.
            var countrySql = @"
                select t.area_id,
                       t.status,
                       t.name,
                       t.charged_mark,
                       t.estimated_time,
                       t.weight_limit,
                       t.length_limit,
                       t.volume_limit,
                       t.description,
                       t.price_id,
                       t2.code,
                       (case when t2.id is null then 0 else 1 end) as is_valid,
                                   (case
                                     when t.discount is null or t.discount = 0 then
                                      null
                                     else
                                      t.discount
                                   end) as discount
                  from t_area t
                  left join T_COUNTRY t2
                    on t.name = t2.cname
                 where t.price_id = ?
                ";
            this.Data = TELREBEX.Base.Include.DataAccess.DataRequest.Query(countrySql, new object[] { Id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
            SaveData = TELREBEX.Base.Include.DataAccess.DataRequest.Query(countrySql, new object[] { Id }, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);

        }
        /// <summary>
        /// With empty text Data is set to the SaveData object itself, so edits made in the grid
        /// after that go into SaveData as well.
        /// </summary>
        public void Search(string str)
        {
            if (!String.IsNullOrEmpty(str))
            {
                DataTable data = new DataTable();
                // Clone copies only the columns, so the filtered table starts empty and receives
                // copied row values.
                data = this.SaveData.Clone();
                // The full list is filtered each time, so a shorter text finds again the rows a
                // longer one dropped. NAME is matched with the text as typed, while CODE is
                // matched upper-cased and trimmed. For example, " us" finds CODE "US" but only
                // finds names that contain " us" literally.
                foreach (var a in SaveData.AsEnumerable().Where(a => a["NAME"].ToString().Contains(str) || a["CODE"].ToString().Contains(str.ToUpper().Trim())))
                {
                    data.Rows.Add(a.ItemArray);
                }

                this.Data = data;
            }
            else
            {
                this.Data = SaveData;
            }

        }
        public void Save()
        {
            // A row counts as selected when its IsSelected cell, read as text, parses as true.
            var selectList = Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            int? priceId = 0;
            string tips = "";
            if (selectList.Count > 0)
            {
                List<Object> list = new List<object>();
                List<Object> newList = new List<object>();
                foreach (DataRow dr in selectList)
                {
                    // Each row's own PRICE_ID decides whether it goes to update or addBatch. Each
                    // model still sends Id as its priceId.
                    priceId = Converter.Convert<int?>(dr["PRICE_ID"]);
                    // Json.NET writes these property names as they stand, so the posted objects
                    // carry areaId, name and the rest, with Discount capitalised.
                    var model = new
                    {
                        areaId = Converter.Convert<int?>(dr["AREA_ID"]),
                        name = Converter.Convert<string>(dr["NAME"]),
                        status = Converter.Convert<string>(dr["STATUS"]),
                        estimatedTime = Converter.Convert<string>(dr["ESTIMATED_TIME"]),
                        weightLimit = Converter.Convert<decimal?>(dr["WEIGHT_LIMIT"]),
                        lengthLimit = Converter.Convert<decimal?>(dr["LENGTH_LIMIT"]),
                        volumeLimit = Converter.Convert<decimal?>(dr["VOLUME_LIMIT"]),
                        priceId = Converter.Convert<int?>(Id),
                        description = Converter.Convert<string>(dr["DESCRIPTION"]),
                        chargedMark = Converter.Convert<string>(dr["CHARGED_MARK"]),
                        Discount = Converter.Convert<decimal?>(dr["DISCOUNT"])
                    };
                    // All selected rows are checked before anything is posted, and any message
                    // stops the whole save. For example, a row with a blank name and no area ID
                    // gives three lines: one for the name, and one each from the 0 and null
                    // checks, since Convert may give either.
                    if (String.IsNullOrWhiteSpace(model.name))
                    {
                        tips += TELREBEX.Base.Data.Language.Get("Lang.Alert.Required", "Lang.Des") + "\r\n";
                    }
                    if (model.areaId == 0)
                    {
                        tips += TELREBEX.Base.Data.Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    }
                    if (model.areaId == null)
                    {
                        tips += TELREBEX.Base.Data.Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    }
                    (priceId > 0 ? list : newList).Add(model);
                }
                if (!string.IsNullOrEmpty(tips))
                {
                    MessageBox.Show(tips);
                    return;
                }

                // Rows loaded by Query carry a PRICE_ID, so they go to update. Rows from Add or
                // Import have no PRICE_ID, so they go to addBatch.
                if (list.Count > 0)
                {
                    try
                    {
                        string jsonCode = JsonConvert.SerializeObject(list);
                        // A null PRICE_ID makes priceId > 0 false, so such rows, and rows whose
                        // PRICE_ID is 0, fall into newList.
                        Common.Result<int?> areaAdd = DataRequest.Post<int?>("/area/update", jsonCode, 300000);
                        if (areaAdd.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.UpdateSuccess"));
                            // Query replaces Data and SaveData, which drops any current search
                            // filter and all selections.
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.UpdateFailed") + areaAdd.Message);
                        }
                    }
                    catch (Exception err)
                    {
                        MessageBox.Show(err.Message);
                    }
                }
                // The addBatch post runs whether or not the update succeeded, so a failed update
                // can still be followed by saved new rows.
                if (newList.Count > 0)
                {
                    try
                    {
                        string jsonCode = JsonConvert.SerializeObject(newList);
                        Common.Result<int?> areaAdd = DataRequest.Post<int?>("/area/addBatch", jsonCode, 300000);
                        if (areaAdd.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.SaveSuccess"));
                            Query();
                        }
                        else
                        {
                            // Failures from addBatch are shown in a TextWindow dialog, while
                            // update failures use a MessageBox.
                            TextWindow failDeclareWindow = new TextWindow();
                            failDeclareWindow.Text = Language.Get("Lang.SaveFailed") + areaAdd.Message;
                            failDeclareWindow.ShowDialog();
                        }
                    }
                    catch (Exception err)
                    {
                        MessageBox.Show(err.Message);
                    }
                }


            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
        }

        /// <summary>
        /// Copies the selected row's NAME and STATUS into Des and Status. IsEditable is false for
        /// rows with a PRICE_ID, which Query loads, and true for rows from Add or Import.
        /// </summary>
        public void PriceSelect()
        {
            if (Row != null)
            {
                Des = Converter.Convert<string>(Row["NAME"]);
                Status = Converter.Convert<int?>(Row["STATUS"]);
                if (Converter.Convert<int?>(Row["PRICE_ID"]).HasValue)
                {
                    IsEditable = false;
                }
                else
                {
                    IsEditable = true;
                }


            }
        }

        public void Import()
        {
            string tips = string.Empty;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (dialog.ShowDialog() == true)
            {
                // The grid is emptied only once a file is chosen, so cancelling the dialog keeps it.
                this.Data.Rows.Clear();
                // Maps each localized column header in the sheet to a Data column; the headers
                // match those used by Export.
                var dict = new Dictionary<string, string>()
                {
                    {Language.Get("Lang.Des"), "NAME" },
                    {Language.Get("Lang.Partition"), "AREA_ID" },
                    {Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME" },
                    {Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT" },
                    {Language.Get("Lang.LimitLength"), "LENGTH_LIMIT" },
                    {Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT" },
                    {Language.Get("Lang.Instructions"), "DESCRIPTION" },
                    {Language.Get("Lang.Discount"), "DISCOUNT" },
                    {Language.Get("Lang.IsPowered"), "CHARGED_MARK" },
                    {"IsSelected", "IsSelected" },
                    {"STATUS", "STATUS" },
                    {"", "PRICE_ID" },
                };
                try
                {
                    var excelTable = ExcelHelper.ExcelToTable(dialog.FileName, dict, "");
                    // Data takes only the sheet's columns, and rows are added to it one at a time
                    // below.
                    this.Data = excelTable.Clone();
                    for (var i = 0; i < excelTable.Rows.Count; i++)
                    {
                        // Every imported row is given status 1, whatever the sheet holds.
                        excelTable.Rows[i]["STATUS"] = 1;
                        var name = string.Empty;
                        if (!string.IsNullOrWhiteSpace(excelTable.Rows[i]["NAME"].ToString()))
                        {
                            // The name is trimmed only for the lookup; the row keeps its untrimmed
                            // value, so a cell " X " is checked as "X" but stored as " X ".
                            name = excelTable.Rows[i]["NAME"].ToString().Trim();
                        }
                        var sql = @"
                                                select 
                                                t.id,
                                                t.cname
                                                from T_COUNTRY t 
                                                where
                                                t.status = 1 and t.cname=? order by t.name asc";
                        var country = (Dictionary<string, object>)DataRequest.QueryDictionary(sql, new object[] { name }, true);
                        // Rows whose name matches no active country are skipped and listed; the
                        // matching rows are still loaded.
                        if (country["ID"] is null)
                        {
                            tips += string.Format(excelTable.Rows[i]["NAME"].ToString() + ":" + Language.Get("Lang.Alert.NotExist", "Lang.Des") + "\r\n");
                            continue;
                        }
                        Data.Rows.Add(excelTable.Rows[i].ItemArray);
                    }
                    if (!string.IsNullOrEmpty(tips))
                    {

                        // The skipped names are shown after the loop, so this dialog opens once
                        // for the whole file.
                        TextWindow failDeclareWindow = new TextWindow();
                        failDeclareWindow.Text = tips;
                        failDeclareWindow.ShowDialog();

                    };
                }
                catch (Exception ex)
                {
                    // Rows added before an exception stay in Data.
                    MessageBox.Show(TELREBEX.Base.Data.Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }

        /// <summary>
        /// Exports the current Data, so an active search exports only the filtered rows. Selection,
        /// status, price key, code and is_valid are left out of the columns.
        /// </summary>
        public void Export()
        {
            if (Data == null)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            List<Common.Export.ExcelGridTextColumn> columns = new List<Common.Export.ExcelGridTextColumn>();
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.Des"), "NAME"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.Partition"), "AREA_ID"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.LimitLength"), "LENGTH_LIMIT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.Instructions"), "DESCRIPTION"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.Discount"), "DISCOUNT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(TELREBEX.Base.Data.Language.Get("Lang.IsPowered"), "CHARGED_MARK"));
            Common.Export.ExportWindow export = new Common.Export.ExportWindow();
            (export.DataContext as Common.Export.ExportViewModel).DataSouce = this.Data;
            (export.DataContext as Common.Export.ExportViewModel).Columns = columns;
            (export.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.SetPartition");
            // Show does not block, so the export window stays open while this view is used.
            export.Show();
        }

        public void DownloadTemplate()
        {
            string fileType = TELREBEX.Base.Data.Language.Get("Lang.AreaTemplate");
            // The path is built from the process's current directory, not the program's own
            // folder, and the localized template name serves as both the file type and the file
            // name.
            string fileName = Directory.GetCurrentDirectory() + string.Format(@"\ExcelTemplate\{0}", TELREBEX.Base.Data.Language.Get("Lang.AreaTemplate"));
            ExportUtils.DownloadTemplate(fileType, fileName);
        }

        /// <summary>
        /// Writes the chosen Status into the selected row; it needs Row to be set.
        /// </summary>
        public void SelectStatus()
        {
            Row["STATUS"] = Status;
        }

        /// <summary>
        /// The new row has no PRICE_ID, so PriceSelect marks it editable and Save sends it to
        /// addBatch.
        /// </summary>
        public void Add()
        {
            DataRow row = this.Data.NewRow();
            row["STATUS"] = 1;
            this.Data.Rows.Add(row);
        }

        public void Delete()
        {
            string tips = "";
            if (Id == 0)
            {
                return;
            }
            // Selected rows are gathered first because removing rows from Data.Rows while it is
            // being enumerated would throw.
            var selectedRows = new List<DataRow>();
            foreach (DataRow row in this.Data.Rows)
            {
                // Here a row is selected only when its IsSelected value equals the string "True".
                if (row["IsSelected"].Equals("True"))
                {
                    selectedRows.Add(row);
                }
            }
            foreach (var data in selectedRows)
            {
                // Each selected row is deleted by its own post, keyed by name and price, so one
                // failure does not stop the others.
                var param = new
                {
                    name = data["NAME"] == null ? "" : data["NAME"].ToString(),
                    price_id = Id
                };
                string jsonCode = JsonConvert.SerializeObject(param);
                Common.Result<int?> areaAdd = DataRequest.Post<int?>("/area/delete", jsonCode, 300000);
                if (areaAdd.Status == "success")
                {
                    // Only Data loses the row; SaveData keeps it until the next Query.
                    this.Data.Rows.Remove(data);
                }
                else
                {
                    tips += data["NAME"] == null ? "" : (data["NAME"].ToString() + areaAdd.Message) + "\r\n";
                }
            }
            if (tips != "")
            {
                MessageBox.Show(tips);
            }
        }

        /// <summary>
        /// Filters the destination list by the text in Des and opens the drop-down. Empty text
        /// restores the full list.
        /// </summary>
        private void SelectDes()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Des))
                {
                    DataDes = SaveDataDes;
                }
                else
                {
                    char[] charValues = Des.ToCharArray();
                    // Each character overwrites DataDes, so the last character decides the filter.
                    // For "ab中" the last character is a CJK ideograph, so Cname is matched; for
                    // "中a" Code is matched with "中A".
                    for (int i = 0; i < charValues.Length; i++)
                    {
                        if (charValues[i] >= 0x4E00 && charValues[i] <= 0x9FBB)
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList();
                        }
                        else 
                        {
                            DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(Des.ToUpper().Trim())).ToList();
                        }
                    }
                }
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        /// <summary>
        /// Closes the window that is passed in; no data is saved first.
        /// </summary>
        public void Cancel(Window window)
        {
            window.Close();
        }
        #endregion
    }

    /// <summary>
    /// Plain holder of area values as public fields, which Json.NET serializes by their names.
    /// </summary>
    public class AreaAddParam
    {
        public int areaId;
        public string name;
        public string memo;
        public string estimatedTime;
        public decimal weightLimit;
        public decimal lengthLimit;
        public decimal volumeLimit;
        public int priceId;
        public string description;
    }
}
