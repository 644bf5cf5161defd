/*
 * Shows a service provider's transaction records and the totals derived from them. Loading the
 * page runs Query only once ServiceId is set. Query reads the provider's rows from
 * T_SERVICE_PROVIDER_TRANSACTION on a BackgroundWorker and hands the table to DataList on
 * completion. The DataList setter recomputes PreChage, Balance and ShouldPay, so every reload
 * refreshes them. Add opens ServiceAddWindow seeded with ServiceId and the current Balance, and
 * reloads the list when that dialog returns true.
 */
using TELREBEX.Base.ViewModels.FC;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;

namespace TELREBEX.Base.Views.FC
{
    internal class ServiceProviderPayDetailViewModel : NotificationObject
    {
        #region 委托
        /// <summary>
        /// 页面加载
        /// </summary>
        public DelegateCommand LoadedCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 页面卸载
        /// </summary>
        public DelegateCommand UnLoadedCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 行双击
        /// </summary>
        public DelegateCommand RowDoubleClickCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 费用发生
        /// </summary>
        public DelegateCommand AddCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 查询 绑定对应查询
        /// </summary>
        public Action<string> SearchAction
        {
            get;
            set;
        }

        #endregion
        #region 属性
        private DataTable _dataList;
        /// <summary>
        /// 余额
        /// </summary>
        private double? _balance=0;
        /// <summary>
        /// 预收款
        /// </summary>
        private double? _preChage=0;
        /// <summary>
        /// 应退费
        /// </summary>
        private double? _toRefund=0;
        /// <summary>
        /// 应付费
        /// </summary>
        private double? _toPay=0;
        /// <summary>
        /// 应付款
        /// </summary>
        private double? _shouldPay=0;
        /// <summary>
        /// 列表数据
        /// </summary>
        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            // Assigning a table recomputes the totals before DataList's own change notification is
            // raised. Assigning null skips the recalculation, so the totals keep their previous
            // values.
            set
            {
                _dataList = value;
                //应付款=应付费-余额
                if (_dataList != null)
                {
                    // Sums the amount column over every row, because the filter "true" matches all
                    // of them. A null conversion result becomes 0. The sum is computed twice, once
                    // for the null test and once for the value.
                    PreChage = Converter.Convert<double?>(_dataList.Compute("sum(amount)", "true")) == null ? 0 : Converter.Convert<double?>(_dataList.Compute("sum(amount)", "true"));
                    var newPayAmount = PreChage + ToRefund; //预收款+应退费
                    Balance = newPayAmount;//余额
                    // Example: amounts 100 and 50, with ToRefund and ToPay still 0, give PreChage
                    // 150 and Balance 150. Then temp is -150, so ShouldPay becomes -150.
                    double? temp = ToPay - Balance;
                    // Formatting with "0.00" and converting back trims ShouldPay to two decimals;
                    // for example 10/3 becomes "3.33" and then 3.33.
                    var genAmount = temp.HasValue ? temp.Value.ToString("0.00") : null;
                    ShouldPay = Converter.Convert<double>(genAmount);
                }
                RaisePropertyChanged(() => DataList);
            }
        }

        private DataRowView _row;
        /// <summary>
        /// 当前行
        /// </summary>
        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                RaisePropertyChanged(() => Row);
            }
        }

        private int? _selectedIndex;
        /// <summary>
        /// 当前行码
        /// </summary>
        public int? SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);
            }
        }

        private bool? _isLoading;
        /// <summary>
        /// 加截标识
        /// </summary>
        public bool? IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        private int? _serviceId;
        /// <summary>
        /// 服务商ID
        /// </summary>
        public int? ServiceId
        {
            get
            {
                return _serviceId;
            }
            set
            {
                _serviceId = value;
                RaisePropertyChanged(() => ServiceId);
            }
        }
        private string _serviceName;
        /// <summary>
        /// 服务商名称
        /// </summary>
        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
            set
            {
                _serviceName = value;
                RaisePropertyChanged(() => ServiceName);
            }
        }
        public double? Balance
        {
            get
            {
                return _balance;
            }
            set
            {
                _balance = value;
                RaisePropertyChanged(() => Balance);
            }
        }

        public double? PreChage
        {
            get
            {
                return _preChage;
            }
            set
            {
                _preChage = value;
                RaisePropertyChanged(() => PreChage);
            }
        }

        public double? ToRefund
        {
            get
            {
                return _toRefund;
            }
            set
            {
                _toRefund = value;
                RaisePropertyChanged(() => ToRefund);
            }
        }

        public double? ToPay
        {
            get
            {
                return _toPay;
            }
            set
            {
                _toPay = value;
                RaisePropertyChanged(() => ToPay);
            }
        }

        public double? ShouldPay
        {
            get
            {
                return _shouldPay;
            }
            set
            {
                _shouldPay = value;
                RaisePropertyChanged(() => ShouldPay);
            }
        }

        #endregion

        #region 构造函数

        public ServiceProviderPayDetailViewModel()
        {
            this.LoadedCommand = new DelegateCommand(Loaded);
            this.UnLoadedCommand = new DelegateCommand(UnLoaded);
            this.RefreshCommand = new DelegateCommand(Refresh);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            this.AddCommand = new DelegateCommand(Add);
            this.SearchAction = new Action<string>(Search);
        }
        #endregion

        /// <summary>
        ///  页面加载完成后执行的方法
        /// </summary>
        private void Loaded()
        {
            // Without a ServiceId the interpolated SQL would have no value after the "=", so
            // loading does nothing until the id is set.
            if (!ServiceId.HasValue)
            {
                return;
            }
            Query();
        }

        /// <summary>
        /// 页面卸载完成后执行的方法
        /// </summary>
        private void UnLoaded()
        {

        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {

        }
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {

        }
        /// <summary>
        /// 行双击
        /// </summary>
        private void RowDoubleClick()
        {
        }
        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {

            try
            {
                // ServiceId is interpolated straight into the SQL text. The dates come back
                // already formatted as strings, and amount is the column the DataList setter sums.
                string sql = $@" 
                               SELECT t.amount,
       t.create_user,
       to_char(t.create_date,'yyyy-mm-dd hh24:mi:ss')create_date,
       t.memo,
       t.reference_no,
       t.system_account,
       t.other_account, 
to_char(t.transfer_date,'yyyy-mm-dd')transfer_date
  FROM T_SERVICE_PROVIDER_TRANSACTION t where t.service_provider_id ={ServiceId}  
                             ";
                // Existing rows are cleared without going through the DataList setter, so the
                // totals keep their old values until the new table arrives.
                if (!string.IsNullOrEmpty(sql))
                {
                    // DoWork runs on a thread-pool thread; RunWorkerCompleted runs back on the
                    // thread that started the worker, so the bound table is cleared here first.
                    DataList?.Clear();
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork +=
                         new DoWorkEventHandler((sender, e) =>
                         {
                             try
                             {
                                 // IsLoading is set inside the worker and reset in the completed
                                 // handler, so it stays true while the query runs.
                                 IsLoading = true;
                                 var table = Include.DataAccess.DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
                                 e.Result = table;
                             }
                             catch (Exception ex)
                             {
                                 // On failure the message is shown and e.Result stays null. The
                                 // completed handler then assigns null, and the totals are left as
                                 // they were.
                                 MessageBox.Show(ex.Message);
                             }
                         }
                  );
                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        // Assigning through the property rather than the field is what triggers
                        // the recalculation of the totals.
                        DataList = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
         
        }
        /// <summary>
        /// 添加费用
        /// </summary>
        private void Add()
        {
            try
            {
                // The dialog's view model is reached through its DataContext and given this
                // provider's ServiceId and the current Balance before the window is shown.
                ServiceAddWindow serviceAddWindow = new ServiceAddWindow();
                (serviceAddWindow.DataContext as ServiceAddWindowViewModel).ServiceProviderId = ServiceId;
                (serviceAddWindow.DataContext as ServiceAddWindowViewModel).BeforeAmount = Balance;
                serviceAddWindow.ShowDialog();
                // ShowDialog blocks until the window closes. Only a true DialogResult reloads the
                // list, so cancelling keeps the current data and totals.
                if (serviceAddWindow.DialogResult == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
