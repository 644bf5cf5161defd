/*
 * View model for a product channel management page. It shows or hides the add, update and delete
 * buttons by user permission. It builds a filtered SQL query from the bound filter fields, runs it
 * on a background worker and puts the result in a grid table. Add and Update open an edit dialog
 * and reload the grid when it returns true. Delete posts the ids of checked rows for batch
 * removal, and SelectDes filters the destination dropdown from a backup list.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Sys
{
    class ProductChannelManagementPageViewModel : NotificationObject
    {
        /// <summary>
        /// Visibility string for the channel type dropdown. The constructor sets it, and it is
        /// collapsed for users holding either restricted query permission.
        /// </summary>
        private string _isHiddenProductChannelTypeCommand;
        /// <summary>
        /// Type filter for Query; null means no filter on p.TYPE is added.
        /// </summary>
        private int? _productChannelType;
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 新建
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }
        /// <summary>
        /// 修改
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// 双击修改
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }



        /// <summary>
        /// Runs SelectDes, which narrows the destination dropdown to entries matching the typed
        /// text in Des.
        /// </summary>
        public DelegateCommand SelectDesCommand { get; private set; }
        /// <summary>
        /// All three buttons start collapsed and each becomes visible only if its permission check
        /// passes, so a user with no matching permission sees none of them.
        /// </summary>
        public ProductChannelManagementPageViewModel()
        {
            IsHiddenProductChannelTypeCommand = VisibilityModel.VISIBLE;
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;


            // The permission name passed to HasPermition is the string that Language.Get returns
            // for the resource key, not the key itself.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddProductChannel")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateProductChannel")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeleteProductChannel")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }


            // These are the same two permission codes Query uses to restrict P.TYPE, so holders of
            // either one get a fixed type restriction and the type dropdown is hidden.
            if (UserPermition.HasPermition("Q_TELREBEX") || UserPermition.HasPermition("Q_Overseas_warehouse"))
            {
                IsHiddenProductChannelTypeCommand = VisibilityModel.COLLAPSED;
            }

            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            DeleteCommand = new DelegateCommand(Delete);
            // Double-click reuses Update, so it acts on the current Row exactly like the update
            // button.
            MouseDoubleClickModifyCommand = new DelegateCommand(Update);
            SelectDesCommand = new DelegateCommand(SelectDes);
            // DataDes and SaveDataDes are filled by separate calls. SaveDataDes is the full list
            // that SelectDes filters from and restores when the search text is cleared.
            DataDes = new Base.Data.Destination().ProvideValue();
            SaveDataDes = new Base.Data.Destination().ProvideValue();
            // Loads the grid at construction with all filters empty. Because Status is null, rows
            // with status 0 are left out of this first load.
            Query();


        }
        /// <summary>
        /// FBA渠道、海外仓渠道显示类型下拉框
        /// </summary>
        public string IsHiddenProductChannelTypeCommand
        {
            get { return _isHiddenProductChannelTypeCommand; }
            // Each setter raises PropertyChanged with a literal name, so renaming a property also
            // needs the string changed.
            set { _isHiddenProductChannelTypeCommand = value; RaisePropertyChanged("IsHiddenProductChannelTypeCommand"); }
        }

        public int? ProductChannelType
        {
            get { return _productChannelType; }
            set { _productChannelType = value; RaisePropertyChanged("ProductChannelType"); }
        }
        private string _isHiddenAddCommand;
        /// <summary>
        /// 是否隐藏新增按钮
        /// </summary>
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set { _isHiddenAddCommand = value; RaisePropertyChanged("IsHiddenAddCommand"); }
        }
        private string _isHiddenUpdateCommand;
        /// <summary>
        /// 是否隐藏修改按钮
        /// </summary>
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set { _isHiddenUpdateCommand = value; RaisePropertyChanged("IsHiddenUpdateCommand"); }
        }

        private string _isHiddenDeleteCommand;
        /// <summary>
        /// 是否隐藏删除按钮
        /// </summary>
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set { _isHiddenDeleteCommand = value; RaisePropertyChanged("IsHiddenDeleteCommand"); }
        }


        /// <summary> 
        ///  正在加载中
        /// </summary> 

        private bool _isLoading;
        /// <summary>
        /// Set to true inside the worker before the database call and back to false when the worker
        /// completes, whether the query succeeded or not.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }
        /// <summary>
        /// 渠道名称
        /// </summary>
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }
        /// <summary>
        ///参考编号
        /// </summary>
        private string _code;

        public string Code
        {
            get { return _code; }
            set { _code = value; RaisePropertyChanged("Code"); }
        }
        /// <summary>
        ///是否计费 
        /// </summary>
        private int? _isCharge;

        public int? IsCharge
        {
            get { return _isCharge; }
            set { _isCharge = value; RaisePropertyChanged("IsCharge"); }
        }
        /// <summary>
        ///是否有效
        /// </summary>
        private int? _status;

        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }

        /// <summary>
        ///国家
        /// </summary>
        private long? _countryId;

        public long? CountryId
        {
            get { return _countryId; }
            set { _countryId = value; RaisePropertyChanged("CountryId"); }
        }

        /// <summary>
        /// 数据集
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// Result of the last Query. Delete reads its IsSelected and ID columns, and it is null
        /// while a query is running.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; RaisePropertyChanged("DataTable"); }
        }
        /// <summary>
        /// 勾选行
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// Current grid row; Update reads its ID column and shows a prompt when it is null.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }
        /// <summary>
        /// 目的地
        /// </summary>
        private string _des;
        public string Des
        {
            get { return _des; }
            set { _des = value; RaisePropertyChanged("Des"); }
        }

        /// <summary>
        /// 目的地数据
        /// </summary>
        IList<DestinationModel> _dataDes;
        /// <summary>
        /// List bound to the destination dropdown; SelectDes replaces it with filtered copies or
        /// with SaveDataDes.
        /// </summary>
        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set
            {
                _dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }
        /// <summary>
        /// 下拉框是否展开
        /// </summary>
        private bool _isDropDownOpen;
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }
        /// <summary>
        /// 目的地数据备份
        /// </summary>
        IList<DestinationModel> _saveDataDes;
        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set
            {
                _saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
            }
        }
        /// <summary>
        /// Empty or whitespace text restores the full list. Otherwise the loop reassigns DataDes
        /// once per character, always filtering on the whole text, so only the last character
        /// decides the branch. For example, "广州a" ends in 'a' and uses the code/English-name match,
        /// while "a广州" uses the Chinese-name match. An exception from a filter is shown in a
        /// message box and the dropdown is not opened.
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
                    char[] words = Des.ToCharArray();
                    for (int i = 0; i < words.Length; i++)
                    {
                        //如果壹的Unicode值在19968到40891之间，就说明为中文
                        if (words[i] >= 0x4E00 && words[i] <= 0x9FBB)
                        {
                            DataDes = SaveDataDes.Where((p) => p.Cname.Contains(Des)).ToList();
                        }
                        //表示是英文
                        else
                        {
                            // Entries with an empty Code are skipped. Code is matched against the
                            // upper-cased, trimmed text and Ename against the trimmed text, both
                            // as substrings.
                            DataDes = SaveDataDes.Where((p) => (!string.IsNullOrEmpty(p.Code)) && (p.Code.Contains(Des.ToUpper().Trim()) || p.Ename.Contains(Des.Trim()))).ToList();

                        }

                    }
                }


                // Opens the dropdown after every filter, including the restore on empty text, so
                // the user sees the current matches.
                IsDropDownOpen = true;
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        ///  查询
        /// </summary>
        public void Query()
        {
            try
            {

                List<object> parameters = new List<object>();

                string wheresql = "";
                if (!string.IsNullOrEmpty(Name))
                {
                    parameters.Add(this.Name);
                    // The name filter is a substring match with no upper() applied, while the code
                    // filter applies upper() to both sides and so ignores case.
                    wheresql += @" and p.name like '%'  || ?  || '%' ";
                }
                if (!string.IsNullOrEmpty(this.Code))
                {
                    parameters.Add(this.Code);
                    wheresql += @" and upper(p.code) like upper('%' || ? || '%') ";
                }

                if (CountryId.HasValue)
                {
                    parameters.Add(this.CountryId);
                    // Keeps a channel only if it has a channel-country link with status 1 pointing
                    // at the chosen country id.
                    wheresql += @" and exists
         (SELECT 1 FROM T_PRODUCT_CHANNEL_COUNTRY PC
         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID 
        WHERE PC.STATUS=1 AND PC.PRODUCT_CHANNEL_ID=P.ID AND  C.ID  = ? )";
                }


                if (IsCharge.HasValue)
                {
                    parameters.Add(this.IsCharge);
                    wheresql += @" and p.is_charged = ? ";
                }
                // A chosen Status, including 0, is matched exactly. With no Status chosen, only
                // rows whose status is not 0 are returned.
                if (Status.HasValue)
                {
                    parameters.Add(this.Status);
                    wheresql += @" and p.status =?  ";
                }
                else
                {
                    wheresql += @" and p.status <> 0  ";
                }


                // Q_TELREBEX is checked first, so a user holding both permissions sees only type 1
                // channels. This restriction is combined with AND with any chosen
                // ProductChannelType, so a conflicting choice returns no rows.
                if (UserPermition.HasPermition("Q_TELREBEX"))
                {
                    //FBA数据
                    wheresql += @" and ( P.TYPE = 1 )";
                }
                else if (UserPermition.HasPermition("Q_Overseas_warehouse"))
                {
                    //非FBA数据
                    wheresql += @" and ( P.TYPE != 1 )";
                }
                // This clause is combined with AND alongside the permission restriction above, so
                // both apply at once.
                if (ProductChannelType.HasValue)
                {
                    //FBA渠道、海外仓渠道的类型过滤
                    parameters.Add(this.ProductChannelType);
                    wheresql += @" and ( p.TYPE = ? )";
                }

                // Only the built fragments are formatted into the text, while the filter values
                // travel in parameters. Rows are ordered by the Chinese pinyin sort of the name,
                // and create_date is returned as text to the minute.
                string sql = string.Format(@" select p.id,
                                                       p.code,
                                                       p.name,
                                                      
                                                       p.description,
                                                       p.extraction_time,
                                                       p.is_charged,
                                                       p.status,
                                                       p.create_user,
                                                        to_char(p.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                                       p.modify_user,
                                                       p.modify_date,
                                                       p.type,
                                                       p.DELIVERY_TYPE,
                                                       p.memo
                                                  from t_product_channel p 
                                              
                                            where 1=1 {0} order by nlssort(p.name,'NLS_SORT=SCHINESE_PINYIN_M')", wheresql);
                // After string.Format the text is never empty, so the worker always starts.
                if (!string.IsNullOrEmpty(sql))
                {
                    // DoWork clears the grid and sets IsLoading before querying. If the query
                    // throws, the error is shown and e.Result stays null, so the completion
                    // handler leaves DataTable null and turns IsLoading off.
                    BackgroundWorker i1 = new BackgroundWorker();

                    i1.DoWork += (sender, e) =>
                    {
                        try
                        {
                            DataTable = null;
                            IsLoading = true;
                            System.Data.DataTable dt = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex2)
                        {
                            MessageBox.Show(ex2.Message);
                        }

                    };

                    i1.RunWorkerCompleted += (sender, e) =>
                     {
                         // Runs after DoWork finishes, whether the query succeeded or failed.
                         DataTable = (DataTable)e.Result;
                         IsLoading = false;

                     };
                    i1.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }


        /// <summary>
        ///  添加
        /// </summary>
        public void Add()
        {
            try
            {

                Base.Views.Sys.ProductChannelManagementUpdateWindow window = new Views.Sys.ProductChannelManagementUpdateWindow();
                (window.DataContext as ProductChannelManagementUpdateWindowViewModel).Id = null;
                var result2 = window.ShowDialog();
                if (result2 == true)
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
        ///  更新
        /// </summary>
        public void Update()
        {
            int? productId = null;
            if (Row != null)
            {
                // The dialog receives the id of the current row, not the checked rows that Delete
                // uses.
                productId = Row["ID"].Convert<int?>();
                Base.Views.Sys.ProductChannelManagementUpdateWindow window = new Views.Sys.ProductChannelManagementUpdateWindow();
                (window.DataContext as ProductChannelManagementUpdateWindowViewModel).Id = productId;

                var result2 = window.ShowDialog();
                if (result2 == true)
                {
                    Query();

                }

            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }


        }

        /// <summary>
        ///  删除
        /// </summary>
        public void Delete()
        {
            try
            {
                // Picks every row whose IsSelected text parses as true and collects its ID as
                // text. A null DataTable, or an IsSelected value that bool.Parse rejects, throws
                // and is shown by the catch.
                List<string> ids = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (ids.Count > 0)
                {

                    // Nothing is sent unless the user confirms with OK; Cancel leaves the grid
                    // unchanged.
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.MainMenuItem.ProductChannel"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<long> mylist = new List<long>();
                        foreach (string item in ids)
                        {
                            // Ids are parsed to long and serialized as a JSON array, so checked
                            // rows with ids 3 and 7 post "[3,7]".
                            mylist.Add(long.Parse(item.ToString()));


                        }
                        string postdata = JsonConvert.SerializeObject(mylist);
                        var result = DataRequest.Post<int?>("/productChannel/batchDel", postdata, 300000);
                      
                        // Only the status string "success" counts as a successful delete. Then the
                        // grid is reloaded; any other status shows the failure text followed by
                        // the server's message.
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);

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



    }
}
