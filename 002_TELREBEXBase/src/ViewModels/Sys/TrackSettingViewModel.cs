/*
 * Drives the list screen for tracking configurations. As soon as it is constructed, it loads up to
 * 5000 rows from t_tracking_config into DataTable on a background worker. It keeps the tri-state
 * IsSelectAll in step with each row's IsSelected column and offers delete, add, edit, Excel export
 * and keyword search. Add and Update open TrackSettingInputWindow as a modal dialog and re-query
 * only when it returns true. Delete posts the ticked ids and re-queries on success. Query and
 * Search both replace DataTable with a new table, so ticks made in the old table are dropped.
 */
using Common;
using Common.Export;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.Sys;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace TELREBEX.Base.ViewModels.Sys
{
    public class TrackSettingViewModel : NotificationObject
    {
        #region 属性
        /// <summary>
        /// 添加命令
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// 修改命令
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }

        /// <summary>
        /// 导出Excel命令
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// 根据关键字查询
        /// </summary>
        public Action<string> SearchAction { get; set; }

        /// <summary>
        /// 查询条件格式
        /// </summary>
        public string SelectionFormat { get { return _selectionFormat; } set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); } }
        private string _selectionFormat;

        /// <summary>
        /// 等待窗口
        /// </summary>
        public bool IsLoading { get { return _isLoading; } set { _isLoading = value; RaisePropertyChanged("IsLoading"); } }
        /// <summary>
        /// Query sets this true inside the worker and false when the worker completes, which lets
        /// the view show its waiting indicator.
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// 数据集
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        private DataTable _dataTable;

        /// <summary>
        /// 选中行数据
        /// </summary>
        public DataRowView Row { get { return _row; } set { _row = value; RaisePropertyChanged("Row"); } }
        private DataRowView _row;

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool? IsSelectAll
        {
            get
            {
                return _IsSelectAll;
            }
            set
            {
                // A null (indeterminate) value is only stored. True or false is also written into
                // the IsSelected column of every row.
                _IsSelectAll = value;
                if (_IsSelectAll.HasValue && DataTable != null)
                {
                    foreach (DataRow row in DataTable.Rows)
                    {
                        row["IsSelected"] = value;
                    }
                }
                RaisePropertyChanged("IsSelectAll");
            }
        }
        /// <summary>
        /// Starts as false, which matches a freshly loaded table in which nothing is ticked yet.
        /// </summary>
        private bool? _IsSelectAll = false;

        /// <summary>
        /// 控制添加按钮可见性
        /// </summary>
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }
        private string _isHiddenAddCommand;

        /// <summary>
        /// 控制修改按钮可见性
        /// </summary>
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }
        private string _isHiddenUpdateCommand;

        /// <summary>
        /// 控制删除按钮可见性
        /// </summary>
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }
        private string _isHiddenDeleteCommand;

        #endregion

        #region 构造方法
        public TrackSettingViewModel()
        {
            // All three buttons start collapsed, and nothing in this class makes them visible
            // again.
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;

            DeleteCommand = new DelegateCommand(Delete);
            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            ExportCommand = new DelegateCommand(Export);
            SearchAction = new Action<string>(Search);

            // Executing the query here means the list starts loading the moment the view model is
            // created.
            QueryCommand.Execute();
        }
        #endregion

        /// <summary>
        /// 选择框点击
        /// </summary>
        public void Select(string id)
        {
            // Finds the row whose ID, compared as text, equals the given id, then reads that row's
            // current IsSelected value to adjust IsSelectAll.
            for (int i = 0; i < DataTable.Rows.Count; i++)
            {
                if (DataTable.Rows[i]["ID"].ToString() == id)
                {
                    // The row is unticked: a true IsSelectAll drops to false.
                    if (!bool.Parse(DataTable.Rows[i]["IsSelected"].ToString()))
                    {
                        if (IsSelectAll == true)
                        {
                            IsSelectAll = false;
                        }
                    }
                    else
                    {
                        // The row is ticked: a false IsSelectAll becomes true only if every row is
                        // now ticked.
                        if (IsSelectAll == false)
                        {
                            // The scan returns at the first unticked row, which leaves IsSelectAll
                            // false.
                            for (int j = 0; j < DataTable.Rows.Count; j++)
                            {
                                if (!bool.Parse(DataTable.Rows[j]["IsSelected"].ToString()))
                                {
                                    return;
                                }
                            }
                            IsSelectAll = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            try
            {
                // A BackgroundWorker started from the UI thread runs DoWork on a pool thread and
                // raises RunWorkerCompleted back on the UI thread, so DataTable is assigned on the
                // UI thread.
                BackgroundWorker worker = new BackgroundWorker();

                worker.DoWork += (sender, e) =>
                {
                    try
                    {
                        IsLoading = true;

                        // Rows are sorted newest create_date first inside the subquery, and
                        // Oracle's rownum is applied to that sorted result. The 5000-row cap
                        // therefore keeps the newest rows.
                        string sql = @" select *
                                      from (select t.id, t.code, t.name, t.alias, t.tracking_status
                                              from t_tracking_config t
                                             where 1 = 1
                                             order by t.create_date desc)
                                     where rownum <= 5000";

                        // Delete, Select and IsSelectAll read an IsSelected column from this
                        // table, and Search passes the same second argument.
                        var result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

                        e.Result = result;
                    }
                    catch (Exception ex)
                    {
                        // On failure the message is shown and e.Result stays unset, so the
                        // completion handler assigns null to DataTable.
                        MessageBox.Show(ex.Message);
                    }
                };

                worker.RunWorkerCompleted += (sender2, e2) =>
                {
                    DataTable = (DataTable)e2.Result;

                    // IsLoading is cleared whether or not the query succeeded.
                    IsLoading = false;
                };

                worker.RunWorkerAsync();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            try
            {

                // Collects the ID, as text, of every ticked row. The ids are then converted to int
                // when the request body is built.
                List<string> ids = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (ids.Count > 0)
                {
                    // Nothing is sent unless the user confirms with OK.
                    if (MessageBox.Show(Data.Language.Get("Lang.Tips.ConfirmDelete"), Data.Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<Object> objectList = new List<object>();

                        foreach (string s in ids)
                        {
                            Dictionary<string, Object> dic = new Dictionary<string, object>();
                            // Each id becomes its own object. For example, ticked ids "4" and "9"
                            // serialise to [{"id":4},{"id":9}].
                            dic.Add("id", Common.Utils.Converter.Convert<int>(s.ToString()));
                            objectList.Add(dic);
                        }

                        string qstr = JsonConvert.SerializeObject(objectList);

                        var result = DataRequest.Post<int?>("/tracking/deleteTrackingConfig", qstr, 300000);
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Data.Language.Get("Lang.DeleteSuccess"));
                            // The reload runs on the background worker, so the grid refreshes once
                            // it completes.
                            Query();
                        }
                        else
                        {
                            // The failure text and the server's message are separated by a space.
                            MessageBox.Show(Data.Language.Get("Lang.DeleteFailed") + " " + result.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Data.Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        public void Add()
        {
            // A null Id makes the input dialog's update take its add branch.
            TrackSettingInputWindow window = new TrackSettingInputWindow();
            (window.DataContext as TrackSettingInputViewModel).Id = null;
            var result = window.ShowDialog();
            if (result == true)
            {
                // The list reloads only when the dialog reports a successful save.
                Query();
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void Update()
        {
            // Editing uses Row, the grid's current row, not the ticked checkboxes.
            if (Row == null)
            {
                MessageBox.Show(Data.Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }

            // The row's ID is handed to the input view model before ShowDialog, so the dialog's
            // update takes its edit branch.
            int? id = Converter.Convert<int?>(Row.Row["ID"]);

            TrackSettingInputWindow window = new TrackSettingInputWindow();

            (window.DataContext as TrackSettingInputViewModel).Id = id;

            var result = window.ShowDialog();
            if (result == true)
            {
                Query();
            }
        }

        /// <summary>
        /// 导出Excel
        /// </summary>
        public void Export()
        {
            // Export needs a loaded table with columns. A table that has columns but no rows still
            // opens the export window.
            if (DataTable == null || DataTable.Columns.Count == 0)
            {

                MessageBox.Show(Data.Language.Get("Lang.QueryEmpty"));
                return;
            }

            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();

            // Each export column pairs a localized header with a column name from DataTable.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TrackCode"), "CODE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Name"), "NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Alias"), "ALIAS"));
            // Tracking status values are passed through ResourceUtils.Status("Order", value) to
            // get the text that is exported.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TrackSate"), "TRACKING_STATUS", value => Utils.ResourceUtils.Status("Order", value)));

            Common.Export.ExportWindow p = new Common.Export.ExportWindow();
            (p.DataContext as Common.Export.ExportViewModel).DataSouce = DataTable;
            (p.DataContext as Common.Export.ExportViewModel).Columns = columns;
            (p.DataContext as Common.Export.ExportViewModel).Name = Data.Language.Get("Lang.TrackSetting");
            // The export window is shown without blocking, and it receives the current DataTable
            // as its data source.
            p.Show();
        }

        /// <summary>
        /// 根据关键字查询
        /// </summary>
        /// <param name="str">关键字</param>
        public void Search(string str)
        {
            string sStr = "";

            // A null or empty keyword lists every row.
            if (string.IsNullOrEmpty(str))
            {
                sStr = "where 1=1";
            }
            else
            {
                // The keyword is upper-cased and each single quote is doubled so it stays inside
                // the SQL string literal. For example, o'b becomes O''B and is matched against
                // upper(name) and upper(code) with % on both sides.
                string keyword = str.ToUpper().Replace("'", "''");
                sStr = $"where upper(t.name) like '%{keyword}%' or upper(t.code) like '%{keyword}%'";
            }

            try
            {
                // Unlike Query, this runs on the calling thread, with no ordering, no 5000-row cap
                // and no IsLoading change.
                string sql = $@"
                                select
	                                t .id,
	                                t .code,
	                                t .name,
	                                t .alias,
	                                t .tracking_status
                                from
	                                t_tracking_config t {sStr}";

                DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
