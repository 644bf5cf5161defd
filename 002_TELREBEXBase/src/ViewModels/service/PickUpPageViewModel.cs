/*
 * Backs a paged, filterable list of pickup records together with the add, edit and delete actions
 * on it. The filter properties are bound from the view, and Query turns them into a parameterized
 * Oracle-style SQL statement with positional "?" placeholders. It runs that statement on a
 * BackgroundWorker and publishes the rows, total count and page count when the worker finishes.
 * The paging commands move CurrentPage and then call Query, using TotalPage from the last
 * completed query. Add and Update open the same edit dialog and re-query when it returns true, and
 * Delete posts the ticked row ids to the server.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Service;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// All filter, paging and result properties are shared state: commands write them, Query reads
    /// them, and the worker's completion handler overwrites DataTable, TotalCount and TotalPage.
    /// </summary>
    public class PickUpPageViewModel : NotificationObject
    {
        private string _isHiddenAddCommand;
        /// <summary>
        /// Holds a VisibilityModel string constant rather than a bool. It is set only in the
        /// constructor, from the current user's permissions.
        /// </summary>
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                this.RaisePropertyChanged("IsHiddenAddCommand");
            }
        }

        private string _isHiddenUpdateCommand;
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                this.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        private string _isHiddenDeleteCommand;
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                this.RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }

        /// <summary>
        /// Every command is created once in the constructor and takes no parameter; each handler
        /// reads the view model's own properties instead.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }//双击修改用指令
        /// <summary>
        /// 首页
        /// </summary>
        public DelegateCommand FirstPageCommand { get; private set; }
        /// <summary>
        /// 上一页
        /// </summary>
        public DelegateCommand PreviousPageCommand { get; private set; }
        /// <summary>
        /// 下一页
        /// </summary>
        public DelegateCommand NextPageCommand { get; private set; }
        /// <summary>
        /// 尾页
        /// </summary>
        public DelegateCommand LastPageCommand { get; private set; }
        /// <summary>
        /// 下拉选择改变每页显示条数
        /// </summary>
        public DelegateCommand SelectPageSizeCommand { get; private set; }


        /// <summary>
        /// 是否正在加载界面
        /// </summary>
        private Boolean _isLoading;
        /// <summary>
        /// Set to true inside the worker's DoWork and back to false in RunWorkerCompleted, so it
        /// stays true for the whole database round trip.
        /// </summary>
        public Boolean IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }
        /// <summary>
        /// Filled only by Client() from the client picker dialog.
        /// </summary>
        private Int32? _clientId;
        public Int32? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// Used by Query as a case-insensitive substring match on the client name, whether it was
        /// typed or picked through Client().
        /// </summary>
        private String _clientName;
        public String ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        private String _city;
        public String City
        {
            get { return _city; }
            set
            {
                _city = value;
                this.RaisePropertyChanged("City");
            }
        }
        private String _contactsUser;
        public String ContactsUser
        {
            get { return _contactsUser; }
            set
            {
                _contactsUser = value;
                this.RaisePropertyChanged("ContactsUser");
            }
        }
        private String _contactPhone;
        public String ContactPhone
        {
            get { return _contactPhone; }
            set
            {
                _contactPhone = value;
                this.RaisePropertyChanged("ContactPhone");
            }
        }
        private String _pickUpPerson;
        public String PickUpPerson
        {
            get { return _pickUpPerson; }
            set
            {
                _pickUpPerson = value;
                this.RaisePropertyChanged("PickUpPerson");
            }
        }
        private String _phoneOfPickUpPerson;
        public String PhoneOfPickUpPerson
        {
            get { return _phoneOfPickUpPerson; }
            set
            {
                _phoneOfPickUpPerson = value;
                this.RaisePropertyChanged("PhoneOfPickUpPerson");
            }
        }
        private String _plateNumber;
        public String PlateNumber
        {
            get { return _plateNumber; }
            set
            {
                _plateNumber = value;
                this.RaisePropertyChanged("PlateNumber");
            }
        }
        /// <summary>
        /// When null, Query shows only statuses 1 and 2; when set, it shows only that single
        /// status.
        /// </summary>
        private Int32? _status = null;
        public Int32? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }
        /// <summary>
        /// Query compares this bound against the pickup date truncated to the day, not the full
        /// timestamp.
        /// </summary>
        private DateTime? _pickUpBeginDate;
        public DateTime? PickUpBeginDate
        {
            get { return _pickUpBeginDate; }
            set
            {
                _pickUpBeginDate = value;
                this.RaisePropertyChanged("PickUpBeginDate");
            }
        }
        private DateTime? _pickUpEndDate;
        public DateTime? PickUpEndDate
        {
            get { return _pickUpEndDate; }
            set
            {
                _pickUpEndDate = value;
                this.RaisePropertyChanged("PickUpEndDate");
            }
        }


        /// <summary>
        /// Holds the rows from the last completed query. Besides the selected columns it carries
        /// TOTAL_COUNT and rn, plus the IsSelected column that Delete reads. It is null while a
        /// query is running and before the first query.
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }
        /// <summary>
        /// The grid's current row; Update reads its ID column and does nothing but warn when it is
        /// null.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        #region 分页
        /// <summary>
        /// 每页几行
        /// </summary>
        private int _pageSize;
        /// <summary>
        /// A value of 0 or less turns paging off. Query then adds no row window and TotalPage
        /// becomes 1. The constructor does not set it, so it stays 0 until the view binds a size.
        /// </summary>
        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    RaisePropertyChanged(nameof(PageSize));
                }
            }
        }

        /// <summary>
        /// 当前页
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// One-based page number; Query turns it into the row window rn &gt; (CurrentPage - 1) *
        /// PageSize and rn &lt;= CurrentPage * PageSize.
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged(nameof(CurrentPage));
                }
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        private int _totalPage;
        /// <summary>
        /// Only updated when a query completes, so it is 0 until the first result arrives;
        /// NextPageAction and LastPageAction rely on that 0 to mean "unknown".
        /// </summary>
        public int TotalPage
        {
            get => _totalPage;
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    RaisePropertyChanged(nameof(TotalPage));
                }
            }
        }

        /// <summary>
        /// 总数
        /// </summary>
        private int _totalCount;
        /// <summary>
        /// Read from the TOTAL_COUNT column of the first result row, or 0 when the result is empty
        /// or null.
        /// </summary>
        public int TotalCount
        {
            get => _totalCount;
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    RaisePropertyChanged(nameof(TotalCount));
                }
            }
        }
        #endregion

        /// <summary>
        /// Add, update and delete start hidden and are shown one by one when the user holds the
        /// matching permission. Each permission name is looked up through Language.Get before the
        /// check.
        /// </summary>
        public PickUpPageViewModel()
        {
            this.IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            this.IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            this.IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;

            //check user permission
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddPickup")))
            {
                this.IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdatePickup")))
            {
                this.IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeletePickup")))
            {
                this.IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }
            this.QueryCommand = new DelegateCommand(this.Query);
            this.AddCommand = new DelegateCommand(this.Add);
            this.UpdateCommand = new DelegateCommand(this.Update);
            this.DeleteCommand = new DelegateCommand(this.Delete);
            this.ClientCommand = new DelegateCommand(Client);
            this.MouseDoubleClickModifyCommand = new DelegateCommand(this.Update);
            this.FirstPageCommand = new DelegateCommand(this.FirstPageAction);
            this.PreviousPageCommand = new DelegateCommand(this.PreviousPageAction);
            this.NextPageCommand = new DelegateCommand(this.NextPageAction);
            this.LastPageCommand = new DelegateCommand(this.LastPageAction);
            this.SelectPageSizeCommand = new DelegateCommand(this.SelectPageSizeAction);
            // Paging starts at page 1; the constructor runs no query, so the list stays empty
            // until a command calls Query.
            this.CurrentPage = 1;
        }




        #region 分页方法
        /// <summary>
        /// 首页
        /// </summary>
        private void FirstPageAction()
        {
            // Resets to page 1 and re-queries; SelectPageSizeAction reuses this.
            this.CurrentPage = 1;
            Query();
        }
        /// <summary>
        /// 上一页
        /// </summary>
        private void PreviousPageAction()
        {
            // Steps back and clamps at 1, so page 1 becomes 0 and then 1 again; the query still
            // runs and reloads the same page.
            this.CurrentPage--;
            if (this.CurrentPage == 0)
            {
                this.CurrentPage = 1;
            }
            Query();
        }
        /// <summary>
        /// 下一页
        /// </summary>
        private void NextPageAction()
        {
            this.CurrentPage++;
            // The upper clamp applies only once TotalPage is known. For example, with TotalPage 5,
            // page 5 becomes 6 and is pulled back to 5. Before any result (TotalPage 0) the page
            // number simply grows.
            if (this.TotalPage > 0 && this.CurrentPage > this.TotalPage)
            {
                this.CurrentPage = this.TotalPage;
            }
            Query();
        }
        /// <summary>
        /// 尾页
        /// </summary>
        private void LastPageAction()
        {
            // Does nothing until a query has set TotalPage, so there is no jump to an unknown last
            // page.
            if (this.TotalPage > 0)
            {
                this.CurrentPage = this.TotalPage;
                Query();
            }
        }
        /// <summary>
        /// 下拉选择改变每页显示条数
        /// </summary>
        private void SelectPageSizeAction()
        {
            // A new page size can make the current page number point past the end, so the list
            // restarts at page 1.
            this.FirstPageAction();
        }
        #endregion


        /// <summary>
        /// 选择客户
        /// </summary>
        public void Client()
        {
            try
            {
                // ShowDialog returns a nullable bool, and only an explicit true copies the chosen
                // client back; cancel or close leaves both fields unchanged.
                ClientSelectWindow window = new ClientSelectWindow();
                if (window.ShowDialog() == true)
                {
                    ClientId = Converter.Convert<int?>(window.ClientId);
                    ClientName = window.ClientName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds the WHERE fragments and their parameters in step, then loads one page
        /// asynchronously. Any exception while building the statement is shown in a message box and
        /// no query is started.
        /// </summary>
        private void Query()
        {
            try
            {
                // Placeholders are positional, so each parameter must be added in the same order
                // as its "?" appears in the final SQL; moving a filter block means moving its Add
                // with it.
                List<Object> parameters = new List<Object> { };
                //查询条件
                String whereSql = "";

                // Users holding the "Q_Order" permission see only pickups whose client has
                // manager_name equal to the Name stored in the application properties. Unlike the
                // constructor's checks, this name is not passed through Language.Get.
                if (UserPermition.HasPermition("Q_Order"))
                {
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    whereSql += " and ( c.manager_name = ? )";
                }
                if (!String.IsNullOrEmpty(ClientName))
                {
                    //客户名
                    parameters.Add(ClientName);
                    // upper() on both sides with '%' on each end gives a case-insensitive
                    // contains-match. A % or _ typed by the user is not escaped, so it still acts
                    // as a pattern character.
                    whereSql += " and upper(c.name) like upper('%' ||  ? || '%') ";
                }
                if (!String.IsNullOrEmpty(City))
                {
                    parameters.Add(City);
                    whereSql += " AND upper(p.city) like upper('%' || ? || '%') ";
                }
                if (!String.IsNullOrEmpty(ContactsUser))
                {
                    parameters.Add(ContactsUser);
                    whereSql += " and upper(p.contact) like upper('%' || ? || '%') ";
                }
                if (!String.IsNullOrEmpty(ContactPhone))
                {
                    parameters.Add(ContactPhone);
                    whereSql += " and upper(p.phone) like upper('%' || ? || '%')  ";
                }
                if (!String.IsNullOrEmpty(PickUpPerson))
                {
                    parameters.Add(PickUpPerson);
                    whereSql += " and upper(p.pickup_name) like upper('%' || ? || '%') ";
                }
                if (!String.IsNullOrEmpty(PhoneOfPickUpPerson))
                {
                    parameters.Add(PhoneOfPickUpPerson);
                    whereSql += " and upper(p.pickup_phone) like upper('%'  ||  ? || '%') ";
                }
                if (!String.IsNullOrEmpty(PlateNumber))
                {
                    parameters.Add(PlateNumber);
                    whereSql += " and upper(p.license_plate) like upper('%' || ? || '%') ";
                }
                if (PickUpBeginDate.HasValue)
                {
                    // The date is sent as text and parsed back by to_date with a matching format.
                    // Because the column side is truncated to midnight, a begin value with a time
                    // part such as 10:00 leaves out pickups on that same day.
                    String PickUpBeBetweenDateStr = PickUpBeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    parameters.Add(PickUpBeBetweenDateStr);
                    whereSql += " and trunc(p.pickup_date) >= to_date(?,'yyyy-mm-dd hh24:mi:ss')  ";
                }

                if (PickUpEndDate.HasValue)
                {
                    String PickUpEdBetweenDateStr = PickUpEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    parameters.Add(PickUpEdBetweenDateStr);
                    // On the end side, the truncated pickup date is never later than the end value
                    // on the same day, so the whole end day is included whatever its time part.
                    whereSql += " and trunc(p.pickup_date) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                }
                if (Status.HasValue)
                {
                    parameters.Add(Status);
                    // A single value inside "in (?)" behaves like equality; with no status chosen,
                    // the hard-coded list 1 and 2 applies.
                    whereSql += " and p.status in (?) ";
                }
                else
                {
                    whereSql += " and p.status in (1,2) ";
                }

                // Every fragment in whereSql starts with "and", so "where 1 = 1" lets any mix of
                // filters be appended. Rows are numbered as rn after ordering by p.id desc, so rn
                // 1 is the newest pickup.
                // The page window is bound after the filters, matching the order of its "?" in the
                // statement.
                String pageSql = "";
                if (PageSize > 0)
                {
                    // Example: CurrentPage 3 and PageSize 20 bind 40 and 60, which selects rows 41
                    // to 60 of the ordered result.
                    parameters.Add((CurrentPage - 1) * PageSize);
                    parameters.Add(CurrentPage * PageSize);
                    pageSql = " where rn > ? and rn <= ? ";
                }
                // count(*) over () is evaluated before the outer rn filter, so total_count holds
                // the number of filtered rows across all pages, not the rows on this page. The
                // outer order by rn keeps the newest-first order.
                String countSql = string.Format(@" select * from(select aa.*,rownum as rn, count(*) over () as total_count  from (select p.id,
                                               to_char(p.pickup_date,'yyyy-mm-dd hh24:mi') as pickup_date,
                                               p.pieces,
                                               p.weight,
                                               p.volume,
                                               p.province,
                                               p.city,
                                               p.address,
                                               p.contact,
                                               p.phone,
                                               p.pickup_name,
                                               p.pickup_phone,
                                               p.license_plate,
                                               p.create_user,
                                                to_char(p.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                               p.modify_user,
                                               p.modify_date,
                                               p.status,
                                               p.memo,
                                               p.client_id,
                                               c.name as client_name
                                          from t_pickup p
                                          left join t_client c on c.id = p.client_id
                                          where 1 = 1  {0}  order by p.id desc) aa) {1} order by rn ", whereSql, pageSql);


                if (!String.IsNullOrEmpty(countSql))
                {
                    // DoWork runs off the UI thread. RunWorkerCompleted is raised on the thread
                    // that started the worker, which is the UI thread when Query comes from a
                    // command.
                    System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
                    bw.DoWork += new System.ComponentModel.DoWorkEventHandler(
                            delegate (object sender, System.ComponentModel.DoWorkEventArgs e)
                            {
                                try
                                {
                                    // Clears the grid and shows the loading state before the
                                    // request; these property changes are raised from the worker
                                    // thread.
                                    DataTable = null;
                                    IsLoading = true;
                                    // DataColumnUtils.IsSelectedDefaultFalse is passed with the
                                    // query, and Delete later reads an IsSelected column from the
                                    // returned table.
                                    DataTable tmpDataTable = DataRequest.Query(countSql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                                    e.Result = tmpDataTable;
                                }
                                catch (Exception ex)
                                {
                                    // On failure e.Result is never set, so the completion handler
                                    // sees null, clears the grid and reports a total of 0.
                                    System.Windows.MessageBox.Show(ex.Message);
                                }
                            });
                    bw.RunWorkerCompleted += delegate (object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
                    {
                        DataTable = (DataTable)e.Result;
                        // Every row carries the same window total, so the first row is enough; an
                        // empty page gives 0.
                        TotalCount = DataTable != null && DataTable.Rows.Count > 0 ? System.Convert.ToInt32(DataTable.Rows[0]["TOTAL_COUNT"]) : 0;
                        // Ceiling division with a floor of one page. For example, 45 rows at 20
                        // per page gives (45 + 19) / 20 = 3, and 0 rows gives Math.Max(1, 0) = 1.
                        TotalPage = PageSize > 0 ? Math.Max(1, (TotalCount + PageSize - 1) / PageSize) : 1;
                        IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the edit dialog for the selected row. It is also bound to double-click, and
        /// re-queries only when the dialog returns true. Unlike Add and Delete it has no try/catch,
        /// so a conversion or dialog error propagates to the caller.
        /// </summary>
        public void Update()
        {
            Int64? PickUpId = null;
            if (Row != null)
            {
                // The ID cell is converted to Int32? and then widened into the Int64? local before
                // being passed to the dialog.
                PickUpId = Converter.Convert<Int32?>(Row["ID"]);
                PickUpUpdateWindow window = new PickUpUpdateWindow();
                PickUpUpdateWindowViewModel viewmodel = window.DataContext as PickUpUpdateWindowViewModel;
                // Id is set on the dialog's own view model after the window is built and before
                // ShowDialog, so the dialog sees it while it is shown.
                viewmodel.Id = PickUpId;
                if (window.ShowDialog() == true)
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
        /// Reuses the edit dialog with Id set to null instead of a row's id, then reloads the
        /// current page when the dialog returns true.
        /// </summary>
        private void Add()
        {
            try
            {
                PickUpUpdateWindow window = new PickUpUpdateWindow();
                PickUpUpdateWindowViewModel viewmodel = window.DataContext as PickUpUpdateWindowViewModel;
                viewmodel.Id = null;
                if (window.ShowDialog() == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Deletes every ticked row after a confirmation. Errors, including a null DataTable before
        /// the first query, end in the catch and are shown as a message.
        /// </summary>
        public void Delete()
        {
            try
            {
                // A row counts as selected when its IsSelected cell, turned into text, parses as
                // true; a cell whose text does not parse throws and is reported by the catch.
                List<String> ids = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (ids.Count > 0)//任意选中
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<long> ids1 = new List<long>();
                        foreach (string id in ids)
                        {
                            ids1.Add(long.Parse(id.ToString()));
                        }
                        // The ids are sent as a JSON array of numbers, for example [12,15], as the
                        // body of the batch delete request.
                        string paraString = JsonConvert.SerializeObject(ids1);
                        var result = DataRequest.Post<Int32?>("/pickup/batchDel", paraString, 300000);
                        // Only a status of exactly "success" counts as done and triggers a reload;
                        // any other status shows the server's message after the failure text.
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
