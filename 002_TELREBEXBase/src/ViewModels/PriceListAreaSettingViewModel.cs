/*
 * Holds the editing state for the areas of one price list, identified by Id. Query loads the
 * list's areas into two tables: SaveData is the master copy and Data is what the grid shows, which
 * Search narrows. The user ticks rows through the IsSelected column. Save then posts those rows to
 * the server, and Delete removes them there one by one; a successful save reloads through Query.
 * Import swaps the grid for rows read from an Excel file, and Export writes the current grid out.
 * A destination drop-down is filtered from SaveDataDes into DataDes by SelectDes, and the chosen
 * text reaches the selected row through Des.
 */
using Common;
using Common.Export;
using Common.Utils;
using Common.Views;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace TELREBEX.Base.ViewModels
{
    /// <summary>
    /// Plain public fields describing one area: its partition id, name, arrival-time text, weight,
    /// length and volume limits, owning price list id and description.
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

    public class PriceListAreaSettingViewModel : NotificationObject
    {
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
        public Action<string> SearchAction { get; set; }
        private string _selectionFormat;
        public string SelectionFormat
        {
            get => _selectionFormat;
            set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); }
        }
        /// <summary>
        /// Key of the price list being edited. Query binds it to the SQL placeholder, Save writes
        /// it into every payload as priceId, and Delete does nothing while it is 0.
        /// </summary>
        public int Id { get; set; }
        private string _name;
        public string Name { get => _name; set { _name = value; RaisePropertyChanged("Name"); } }

        private DataTable _data;
        public DataTable Data { get => _data; set { _data = value; RaisePropertyChanged("Data"); } }

        private DataTable _saveData;
        public DataTable SaveData { get => _saveData; set { _saveData = value; RaisePropertyChanged("SaveData"); } }
        private DataRowView _row;
        /// <summary>
        /// The setter also raises Editable, because that value depends only on whether a row is
        /// selected.
        /// </summary>
        public DataRowView Row { get => _row; set { _row = value; RaisePropertyChanged("Row"); RaisePropertyChanged("Editable"); } }
        public bool Editable
        {
            get
            {
                // True whenever a grid row is selected, whatever the content of that row.
                return Row != null ? true : false;
            }
        }

        /// <summary>
        /// Filtered subset of SaveDataDes that the destination drop-down shows; SelectDes replaces
        /// it.
        /// </summary>
        private IList<DestinationModel> _dataDes;
        public IList<DestinationModel> DataDes { get => _dataDes; set { _dataDes = value; RaisePropertyChanged("DataDes"); } }
        /// <summary>
        /// Unfiltered destination list that SelectDes filters from, so that clearing the text
        /// restores every entry.
        /// </summary>
        private IList<DestinationModel> _saveDataDes;
        public IList<DestinationModel> SaveDataDes { get => _saveDataDes; set { _saveDataDes = value; RaisePropertyChanged("SaveDataDes"); } }

        private bool _isDropDownOpen;
        public bool IsDropDownOpen { get => _isDropDownOpen; set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); } }
        private string _des;
        /// <summary>
        /// Reading this property also writes the text into the selected row's NAME cell, as long as
        /// both are non-empty. A binding that reads Des therefore pushes the typed destination into
        /// the grid, with no separate write step.
        /// </summary>
        public string Des
        {
            get
            {
                if (!string.IsNullOrEmpty(_des) && Row != null)
                {
                    Row["NAME"] = _des;
                }
                return _des;
            }
            set { _des = value; RaisePropertyChanged("Des"); }
        }
        /// <summary>
        /// 是否可编辑
        /// </summary>
        private bool _isEditable = true;
        /// <summary>
        /// PriceSelect turns this off for rows that already carry a PRICE_ID and back on for
        /// unsaved rows.
        /// </summary>
        public bool IsEditable { get => _isEditable; set { _isEditable = value; RaisePropertyChanged("IsEditable"); } }
        /// <summary>
        /// 状态
        /// </summary>
        private int? _status = 1;
        /// <summary>
        /// Starts at 1, the same status that Add and Import give to new rows.
        /// </summary>
        public int? Status { get => _status; set { _status = value; RaisePropertyChanged("Status"); } }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PriceListAreaSettingViewModel()
        {
            // Two separate lists are built so that filtering DataDes never shrinks the source list
            // held in SaveDataDes.
            SaveDataDes = new Destination().ProvideValue();
            DataDes = new Destination().ProvideValue();
            this.QueryCommand = new DelegateCommand(Query);
            this.AddCommand = new DelegateCommand(Add);
            this.SaveCommand = new DelegateCommand(Save);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.SelectDesCommand = new DelegateCommand(SelectDes);
            this.PriceSelectedCommand = new DelegateCommand(PriceSelect);
            this.ExportCommand = new DelegateCommand(Export);
            this.ImportCommand = new DelegateCommand(Import);
            this.DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            this.SelectStatusCommand = new DelegateCommand(SelectStatus);
            // Exposes Search as a delegate so the view can pass in each piece of typed search
            // text.
            SearchAction = Search;
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // Returns every area of the price list. is_valid is 1 when the area name equals the
            // cname of a country row, otherwise 0, and a discount of 0 is reported as null, so
            // both empty and zero discounts appear blank.
            var sql = @"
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
            // The same query runs twice so that Data and SaveData are distinct tables: filtering
            // or editing the grid table does not change the master copy that Search reads.
            Data = DataRequest.Query(sql, new object[] { Id }, DataColumnUtils.IsSelectedDefaultFalse, true);
            SaveData = DataRequest.Query(sql, new object[] { Id }, DataColumnUtils.IsSelectedDefaultFalse, true);
        }

        /// <summary>
        /// 模糊查询
        /// </summary>
        public void Search(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                DataTable dt = new DataTable();
                // Clone copies only the columns, so dt starts empty with the same schema as
                // SaveData.
                dt = SaveData.Clone();
                // The full list is filtered each time, so a shorter text finds again the rows a
                // longer one dropped. The name is matched with the text exactly as typed, while
                // the code is matched with the text upper-cased and trimmed. For example, "us "
                // can match a code containing "US" but not a name containing "us".
                var res = SaveData.AsEnumerable().Where(a => a["NAME"].ToString().Contains(str) || a["CODE"].ToString().Contains(str.ToUpper().Trim()));
                foreach (DataRow item in res)
                {
                    // ItemArray copies the values into new rows, so edits made while a filter is
                    // active change only these copies, not the rows in SaveData.
                    dt.Rows.Add(item.ItemArray);                           
                }
                Data = dt;
            }
            else
            {
                // An empty search makes Data and SaveData the same table object, so edits made
                // from then on go straight into the master copy.
                Data = SaveData;
            }
        }
     
    
        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Only ticked rows are saved. bool.Parse needs the IsSelected cell to read as "True"
            // or "False", and any other text throws before anything is sent.
            var rows = Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            int? priceId = 0;
            string alert = "";
            if (rows.Count > 0)
            {
                var parms = new List<object>();
                var newParms = new List<object>();
                foreach (DataRow row in rows)
                {
                    // Each row's own PRICE_ID decides whether it goes to /area/update or
                    // /area/addBatch.
                    priceId = Common.Utils.Converter.Convert<int?>(row["PRICE_ID"]);
                    // Every payload gets priceId from the view model's Id, not from the row; the
                    // row's own PRICE_ID only decides which endpoint the row goes to.
                    var parm = new
                    {
                        areaId = Common.Utils.Converter.Convert<int?>(row["AREA_ID"]),
                        name = Common.Utils.Converter.Convert<string>(row["NAME"]),
                        status = Common.Utils.Converter.Convert<string>(row["STATUS"]),
                        estimatedTime = Common.Utils.Converter.Convert<string>(row["ESTIMATED_TIME"]),
                        weightLimit = Common.Utils.Converter.Convert<decimal?>(row["WEIGHT_LIMIT"]),
                        lengthLimit = Common.Utils.Converter.Convert<decimal?>(row["LENGTH_LIMIT"]),
                        volumeLimit = Common.Utils.Converter.Convert<decimal?>(row["VOLUME_LIMIT"]),
                        priceId = Common.Utils.Converter.Convert<int?>(Id),
                        description = Common.Utils.Converter.Convert<string>(row["DESCRIPTION"]),
                        chargedMark = Common.Utils.Converter.Convert<string>(row["CHARGED_MARK"]),
                        discount = Common.Utils.Converter.Convert<decimal?>(row["DISCOUNT"])
                    };
                    // Problems from all the selected rows are gathered into one message, so the
                    // user sees every missing field at once.
                    if (string.IsNullOrWhiteSpace(parm.name))
                    {
                        alert += Language.Get("Lang.Alert.Required", "Lang.Des") + "\r\n";

                    }
                    // Both a zero and an empty partition count as missing. For example, a row
                    // whose AREA_ID cell is blank converts to null and adds the Partition message.
                    if (parm.areaId == 0)
                    {
                        alert += Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    }
                    if (parm.areaId == null)
                    {
                        alert += Language.Get("Lang.Alert.Required", "Lang.Partition") + "\r\n";
                    }

                    (priceId > 0 ? parms : newParms).Add(parm);
                }
                // If any row fails validation, nothing is posted, not even the rows that are
                // valid.
                if (!string.IsNullOrEmpty(alert))
                {
                    MessageBox.Show(alert);
                    return;
                }
                //编辑
                if (parms.Count > 0)
                {                   
                    try
                    {
                        string json = JsonConvert.SerializeObject(parms);
                        var res = DataRequest.Post<int?>("/area/update", json,300000);
                        if (res.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.UpdateSuccess"));
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.UpdateFailed") + res.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                //添加
                if (newParms.Count > 0)
                {
                    try
                    {
                        string json = JsonConvert.SerializeObject(newParms);
                        var res = DataRequest.Post<int?>("/area/addBatch", json,300000);
                        if (res.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.SaveSuccess"));
                            Query();
                        }
                        else
                        {
                            // A failed add reports its message in a TextWindow dialog, while a
                            // failed update reports through a MessageBox.
                            new TextWindow { Text = Language.Get("Lang.SaveFailed") + res.Message }.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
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
        /// Runs when the grid selection changes. It copies the row's NAME and STATUS into the
        /// editor fields and locks editing for rows already stored under a price list.
        /// </summary>
        public void PriceSelect()
        {
            if (Row != null)
            {
                // Setting Des here means later reads of Des write the same name back into the row,
                // so the name cell stays unchanged until the user types.
                Des = Converter.Convert<string>(Row["NAME"]);
                Status = Converter.Convert<int?>(Row["STATUS"]);
                if (Converter.Convert<int?>(Row["PRICE_ID"])==null)
                {
                    IsEditable = true;
                }
                else
                {
                    IsEditable = false;
                }
            }
        }
        /// <summary>
        /// Replaces the grid with the rows from an Excel file whose destination names match an
        /// active country row. It reports the names that do not match and leaves SaveData as it
        /// was.
        /// </summary>
        public void Import()
        {
            string mistake = string.Empty;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog() == true)
            {
                // The grid is emptied only once a file is chosen, so cancelling the dialog keeps it.
                Data.Rows.Clear();
                // Maps the header text in the file to grid column names. The headers come from
                // Language.Get, so a file only lines up when its headers are in the current UI
                // language; the empty header maps to PRICE_ID.
                Dictionary<string, string> titleColumns = new Dictionary<string, string>();
                titleColumns.Add(Language.Get("Lang.Des"), "NAME");
                titleColumns.Add(Language.Get("Lang.Partition"), "AREA_ID");
                titleColumns.Add(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME");
                titleColumns.Add(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT");
                titleColumns.Add(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT");
                titleColumns.Add(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT");
                titleColumns.Add(Language.Get("Lang.Instructions"), "DESCRIPTION");
                titleColumns.Add(Language.Get("Lang.Discount"), "DISCOUNT");
                titleColumns.Add(Language.Get("Lang.IsPowered"), "CHARGED_MARK");
                titleColumns.Add("IsSelected", "IsSelected");
                titleColumns.Add("STATUS", "STATUS");
                titleColumns.Add("", "PRICE_ID");
                try
                {
                    // Rows come back with the mapped column names. Data is then reset to an empty
                    // table with that schema and filled only with the rows that pass the country
                    // check.
                    DataTable dataTable = ExcelHelper.ExcelToTable(openFileDialog.FileName, titleColumns, "");
                    Data = dataTable.Clone();
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        // Every imported row is forced to status 1, whatever the file says.
                        dataTable.Rows[i]["STATUS"] = 1;
                        string name = string.Empty;
                        Dictionary<string, object> dict = new Dictionary<string, object>();
                        if (!string.IsNullOrWhiteSpace(dataTable.Rows[i]["NAME"].ToString()))
                        {
                            name = dataTable.Rows[i]["NAME"].ToString().Trim();
                        }
                        string cityQuery = @"
                                                select 
                                                t.id,
                                                t.ename
                                                from T_COUNTRY t 
                                                where
                                                t.status = 1 and t.cname=? order by t.cname asc";
                        // Looks up the trimmed name among countries with status 1. A row is kept
                        // only when an ID comes back, so a name like " Japan " matches a cname of
                        // "Japan".
                        dict = (Dictionary<string, object>)DataRequest.QueryDictionary(cityQuery, new object[] { name }, true);
                        if (dict["ID"] == null)
                        {
                            mistake += string.Format(dataTable.Rows[i]["NAME"].ToString() + ":" + Language.Get("Lang.Alert.NotExist", "Lang.Des") + "\r\n");
                        }
                        else
                        {
                            Data.Rows.Add(dataTable.Rows[i].ItemArray);
                        }
                    }
                    // Rows that were not found are listed together in one dialog after the loop,
                    // while the rows that were found still appear in the grid.
                    if (!string.IsNullOrEmpty(mistake))
                    {
                        new TextWindow { Text = mistake }.ShowDialog();
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        public void Export()
        {
            // Only a missing table is refused; an empty table is still passed on to the exporter.
            if (Data == null)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            List<ExcelGridTextColumn> list = new List<ExcelGridTextColumn>();
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "NAME"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.Partition"), "AREA_ID"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpectArrivalTime"), "ESTIMATED_TIME"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitWeight"), "WEIGHT_LIMIT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitLength"), "LENGTH_LIMIT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.LimitVolume"), "VOLUME_LIMIT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.Instructions"), "DESCRIPTION"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.Discount"), "DISCOUNT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.IsPowered"), "CHARGED_MARK"));

            ExportUtils.ToExcel(Data, list, Language.Get("Lang.SetPartition"));
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        public void DownloadTemplate()
        {
            string temName = Language.Get("Lang.AreaTemplate");
            // The template file name is the localized AreaTemplate text, looked up under
            // ExcelTemplate in the current working directory, so the file found depends on the UI
            // language.
            string oriPath = System.IO.Directory.GetCurrentDirectory() + string.Format("\\ExcelTemplate\\{0}", Language.Get("Lang.AreaTemplate"));
            ExportUtils.DownloadTemplate(temName, oriPath);
        }

        /// <summary>
        /// Copies the chosen status into the selected row; a row must be selected, because Row is
        /// used without a null check.
        /// </summary>
        public void SelectStatus()
        {
            Row["STATUS"] = Status;
        }
            
        /// <summary>
        /// 增加行
        /// </summary>
        public void Add()
        {
            // The new row gets only STATUS = 1, so its PRICE_ID stays empty and Save will send it
            // to the add batch.
            DataRow row = Data.NewRow();
            row["STATUS"] =1;
            Data.Rows.Add(row);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            string error = "";
            if (Id == 0)
            {
                return;
            }
            // Ticked rows are gathered first because removing rows from Data.Rows while
            // enumerating it would throw.
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in this.Data.Rows)
            {           
                if (row["IsSelected"].Equals("True"))
                {
                    rows.Add(row);
                }
            }
            foreach (DataRow row in rows)
            {
                // The server identifies the area by name together with the current price list Id,
                // not by AREA_ID.
                var obj = new
                {
                    name = row["NAME"] == null ? "" : row["NAME"].ToString(),
                    priceId = Id
                };
                // One request per row; each success removes that row from Data at once, so a
                // partial failure leaves only the failed rows ticked in the grid.
                var result = DataRequest.Post<int?>("/area/delete", JsonConvert.SerializeObject(obj),300000);
                if (result.Status == "success")
                {
                    Data.Rows.Remove(row);
                }
                else
                {
                    error += row["NAME"] == null ? "" : row["NAME"].ToString() + result.Message + "\r\n";
                }
            }
         
            // All failures are shown together after every row has been tried.
            if (error != "")
            {
                MessageBox.Show(error);
            }
        }

        /// <summary>
        /// 联想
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
                    char[] c = Des.ToCharArray();

                    // The filter is chosen again for each character and each pass overwrites
                    // DataDes, so only the last character decides. For example, with "AB" followed
                    // by a character in the 0x4e00–0x9fbb range, the Cname match is used; with
                    // "中a", the code match is used.
                    for (int i = 0; i < c.Length; i++)
                    {
                        if ((int)c[i] >= 0x4e00 && (int)c[i] <= 0x9fbb)
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList();
                        }
                        else
                        {
                            // Codes are compared with the text upper-cased and trimmed, and
                            // entries with no code are skipped, so "cn " finds a code containing
                            // "CN".
                            DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(Des.ToUpper().Trim())).ToList();
                        }
                    }
                }
                // The drop-down opens even when the filter matches nothing.
                IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #region 关闭

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="window">窗体</param>
        public void Cancel(Window window)
        {
            window.Close();
        }
        #endregion
    }
}
