/*
 * Drives the country list page: a filtered grid of t_country rows, sorted by pinyin, with add,
 * edit and delete. The constructor sets three button-visibility strings from the user's
 * permissions, wires the commands and runs Query at once so the grid fills on open. Query builds a
 * parameterized SQL statement from the three filter fields and runs it on a BackgroundWorker,
 * swapping DataTable and IsLoading around the call. Add and Update open CountryManagementAddWindow
 * with an Id and reload only when the dialog returns true. Delete posts the IDs of checked rows
 * and reloads on success.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Sys;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Sys
{
    class CountryManagementListPageViewModel : NotificationObject
    {
        #region  Commmand

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }


        /// <summary>
        /// 鼠标双击(修改)
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }


        #endregion

        #region 属性

        /// <summary>
        /// These three fields hold VisibilityModel strings, not booleans, despite the IsHidden
        /// names; VISIBLE shows the matching button.
        /// </summary>
        private string _isHiddenAddCommand;
        private string _isHiddenUpdateCommand;
        private string _isHiddenDeleteCommand;
        private bool _isLoading;
        private string _cnName;        //中文名
        private string _enName;        //英文名
        private string _code;          //代码


        #endregion

        public CountryManagementListPageViewModel()
        {
            //默认值
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            // Each button starts collapsed above and is made visible only when HasPermition
            // accepts the localized permission name; the checks are independent, so any mix of the
            // three buttons can show.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddCountry")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateCountry")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeleteCountry")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }

            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            DeleteCommand = new DelegateCommand(Delete);
            // A double click runs the same Update as the edit button, so it also depends on Row
            // being set.
            MouseDoubleClickModifyCommand = new DelegateCommand(Update);
            // Query runs here, after the commands exist; the three filters are still null, so the
            // first load brings all countries up to the row cap.
            Query();
        }

        #region 属性

        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }

        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }

        /// <summary>
        /// IsLoading is set true inside DoWork and back to false in the completed handler.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return this._isLoading;
            }
            set
            {
                this._isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// CnName, EnName and Code serve only as filter inputs; Query reads them each time it runs
        /// and skips any that are null or empty.
        /// </summary>
        public string CnName
        {
            get
            {
                return this._cnName;
            }
            set
            {
                this._cnName = value;
                this.RaisePropertyChanged("CnName");
            }
        }
        public string EnName
        {
            get
            {
                return this._enName;
            }
            set
            {
                this._enName = value;
                this.RaisePropertyChanged("EnName");
            }
        }
        public string Code
        {
            get
            {
                return this._code;
            }
            set
            {
                this._code = value;
                this.RaisePropertyChanged("Code");
            }
        }

        /// <summary>获取或设置报表</summary>
        private DataTable _dataTable;

        /// <summary>
        /// DataTable is replaced whole on every query, never edited in place, and it is null while
        /// a query runs; Delete reads its IsSelected and ID columns.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return this._dataTable;
            }
            set
            {
                this._dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        /// <summary>获取或设置当前对象</summary>
        private DataRowView _row;

        /// <summary>获取或设置当前对象</summary>
        public DataRowView Row
        {
            // Row is the grid's current row; Update reads only its ID column.
            get { return this._row; }
            set
            {
                this._row = value;
                this.RaisePropertyChanged("Row");
            }
        }
        #endregion


        #region 函数

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            try
            {
                // Each filter adds one ? placeholder and its value in the same order, so list
                // positions line up with placeholders; reordering these blocks must keep both in
                // step. For CnName "ab" and Code "x1", parameters is ["ab","x1"] and the two
                // conditions follow in that order.
                var parameters = new List<Object>();
                string conditionSql = "";
                if (!string.IsNullOrEmpty(CnName))
                {
                    parameters.Add(CnName);
                    // The value is bound and the % wildcards are joined to it in SQL with ||,
                    // giving a substring match; the two name filters compare case as written.
                    conditionSql += $@" and c.cname like '%' || ? ||'%' ";
                }
                if (!string.IsNullOrEmpty(EnName))
                {
                    parameters.Add(EnName);
                    conditionSql += $@" and c.ename like '%' || ? || '%' ";
                }
                if (!string.IsNullOrEmpty(Code))
                {
                    parameters.Add(Code);
                    // Wrapping both sides in upper makes the code filter ignore case, so x1
                    // matches X1.
                    conditionSql += $@" and upper(c.code) like upper('%' || ? || '%') ";
                }
                // The inner select sorts by Chinese pinyin through nlssort. Rownum is applied in
                // the outer query, after that sort, so the cap keeps the first 5000 rows in pinyin
                // order. The where 1=1 lets every added condition begin with and.
                string sql = $@" select * from (select
                                            c.id,
                                            c.cname,
                                            c.ename,
                                            c.code from t_country c where 1=1  {conditionSql}
                                            order by nlssort(c.cname,'NLS_SORT=SCHINESE_PINYIN_M'))
                                            where rownum <= 5000 ";

                if (!string.IsNullOrEmpty(sql))
                {
                    // A new worker is created on each call; a second Query can start while one is
                    // still running, and whichever completes last sets DataTable.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // The old table is cleared and the loading flag raised from inside
                            // DoWork, before the request starts.
                            this.DataTable = null;
                            this.IsLoading = true;

                            // The two extra arguments go straight to DataRequest.Query; Delete
                            // later reads an IsSelected column from the table returned here.
                            System.Data.DataTable tmp = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = tmp;
                        }
                        catch (Exception ex)
                        {
                            // If the request throws, the message is shown and e.Result stays null,
                            // so the completed handler sets DataTable to null.
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        // RunWorkerCompleted is raised on the thread that called RunWorkerAsync
                        // when that thread has a synchronization context, so these final
                        // assignments happen there.
                        this.DataTable = (System.Data.DataTable)e.Result;
                        this.IsLoading = false;
                    };

                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 新增
        /// </summary>
        public void Add()
        {
            try
            {
                // The window's DataContext is cast to the add-window view model and given Id null,
                // which sends its Update to the add endpoint; Query reruns only when ShowDialog
                // returns true, meaning a save succeeded.
                CountryManagementAddWindow CProductWin = new CountryManagementAddWindow();
                (CProductWin.DataContext as CountryManagementAddWindowViewModel).Id = null;
                if (CProductWin.ShowDialog() == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 编辑
        /// </summary>
        public void Update()
        {
            int? importId = null;

            if (Row != null)
            {
                // The ID cell is converted to int? and handed to the dialog's view model before
                // ShowDialog, so the Id is in place before the window is shown.
                importId = Row["ID"].Convert<int?>();
                CountryManagementAddWindow CProductWin = new CountryManagementAddWindow();
                (CProductWin.DataContext as CountryManagementAddWindowViewModel).Id = importId;
                if (CProductWin.ShowDialog() == true)
                {
                    Query();
                }
            }
            else
            {
                // With no current row nothing opens; only a hint is shown.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            try
            {
                // Rows are picked by their IsSelected column, not by Row; each value is turned
                // into text and parsed with Boolean.Parse, so it must read True or False. If
                // DataTable is null, the exception is caught below and shown.
                var deleteNameList = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (deleteNameList.Count > 0)
                {
                    // Nothing is posted unless the user confirms with OK.
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Country"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        var idList = new List<Int64>();
                        foreach (var item in deleteNameList)
                        {
                            // IDs are parsed as long here, while Update converts them to int?; for
                            // checked rows with IDs 3 and 8 the body is [3,8].
                            idList.Add(long.Parse(item.ToString()));
                        }

                        var data = JsonConvert.SerializeObject(idList);
                        var o = DataRequest.Post<int?>("/country/delete", data);
                        if (o.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            // After a successful delete the grid reloads with the current filters;
                            // on failure it is left as it was.
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + o.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
