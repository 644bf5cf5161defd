/*
 * View model for a dialog that lists a service provider's bills still awaiting payment and returns
 * the rows the user ticks. Loaded runs on a BackgroundWorker: it queries the bills for
 * ServiceProviderId, works out each bill's remaining amount, and drops rows that do not match
 * KeyWords before publishing them as Data. The filter command runs the same Loaded method, so
 * filtering always re-queries. OK collects the ticked rows into DataRows and closes with
 * DialogResult true only when at least one row is ticked.
 */
namespace TELREBEX.Base.ViewModels.Finance
{
    using Common;
    using Common.Utils;
    using TELREBEX.Base.Data;
    using DataRequest = TELREBEX.Base.DataRequest;
    using TELREBEX.Base.Views.Finance;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// 选择账单页面VM
    /// </summary>
    public class BillSelectWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Must be set before Loaded runs, because it is formatted straight into the bill query.
        /// </summary>
        private int? _serviceProviderId;

        /// <summary>
        /// Gets or sets the value of Data
        /// </summary>
        private DataTable _data;

        /// <summary>
        /// Gets or sets the value of KeyWords
        /// </summary>
        private string _keyWords;

        /// <summary>
        /// Gets or sets the value of IsLoading
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// Gets or sets the value of DataRows
        /// </summary>
        private List<DataRow> _dataRows = new List<DataRow>();

        /// <summary>
        /// Both LoadedCommand and FilterCommand run Loaded, so a filter re-queries the database and
        /// then applies the keyword.
        /// </summary>
        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand FilterCommand { get; private set; }
        public DelegateCommand<BillSelectWindow> OKCommand { get; private set; }
        public DelegateCommand<BillSelectWindow> CancelCommand { get; private set; }
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set
            {
                _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId");
            }
        }
        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }
        public string KeyWords
        {
            get { return _keyWords; }
            set { _keyWords = value; RaisePropertyChanged("KeyWords"); }
        }
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }
        /// <summary>
        /// Starts empty and only grows. OK appends ticked rows here for the caller to read after
        /// the dialog returns true.
        /// </summary>
        public List<DataRow> DataRows
        {
            get { return _dataRows; }
            set { _dataRows = value; RaisePropertyChanged("DataRows"); }
        }

        /// <summary>
        /// Gets or sets 账单表的列模版
        /// </summary>
        private DataTable _template;
        /// <summary>
        /// Initializes a new instance of the <see cref="BillSelectWindowViewModel"/> class.
        /// </summary>
        public BillSelectWindowViewModel()
        {
            this.LoadedCommand = new DelegateCommand(this.Loaded);
            FilterCommand = new DelegateCommand(this.Loaded);
            OKCommand = new DelegateCommand<BillSelectWindow>(this.OK);
            CancelCommand = new DelegateCommand<BillSelectWindow>(this.Cancel);
            //定义账单表的表头
            this._template = new DataTable();
            // Column layout of the bill rows: id, number, amount, amount still to pay, status,
            // creation date and memo.
            this._template.Columns.Add("ID", typeof(int));
            this._template.Columns.Add("BILL_NUM", typeof(string));
            this._template.Columns.Add("AMOUNT", typeof(decimal));
            this._template.Columns.Add("TOPAY", typeof(decimal));
            this._template.Columns.Add("STATUS", typeof(int));
            this._template.Columns.Add("CREATE_DATE", typeof(DateTime));
            this._template.Columns.Add("MEMO", typeof(string));
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        public void Loaded()
        {
            // The query and keyword filter run off the UI thread. IsLoading marks the busy period
            // from the start of the work until RunWorkerCompleted.
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                try
                {
                    IsLoading = true;
                    DataTable Data = this._template.Clone();

                    // ToPay is the bill amount minus the payments recorded for its bill_num, with
                    // nvl giving 0 when there are none. For example, amount 100 with payments of
                    // 30 and 20 gives 50. Bills with payment_status 1 are excluded.
                    Data = DataRequest.Query(String.Format(@"select t.id, t.BILL_NUM,
                                        t.AMOUNT,
                                       (t.amount - (select nvl(sum(payment_amount), 0)
                      FROM T_SERVICE_PROVIDER_PAY_ITEM
                     where bill_num = t.bill_num)) ToPay,
                                       t.payment_status STATUS,
                                        CREATE_DATE,
                                        MEMO
                                         from t_service_provider_bill t where  t.payment_status <>1 and t.service_provider_id = {0}", ServiceProviderId),DataColumnUtils.IsSelectedDefaultFalse);
                     
                    // A null or blank keyword leaves every queried row in place.
                    string kw = KeyWords == null ? string.Empty : KeyWords.Trim();
                    if (kw.Length > 0)
                    {
                        // Walks backwards so RemoveAt does not shift rows that have not been
                        // checked yet.
                        for (int i = Data.Rows.Count - 1; i >= 0; i--)
                        {
                            DataRow r = Data.Rows[i];
                            // Keeps a row if the keyword appears in BILL_NUM or MEMO. The match is
                            // an ordinal, case-sensitive Contains.
                            if (!(r["BILL_NUM"].ToString().Contains(kw) || r["MEMO"].ToString().Contains(kw)))
                            {
                                Data.Rows.RemoveAt(i);
                            }
                        }
                    }
                    // Publishing through the property raises the change notification for the bound
                    // grid.
                    this.Data = Data;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            bgWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                // Runs after DoWork finishes, whether or not it threw, so the loading flag is
                // always cleared.
                IsLoading = false;
            };
            bgWorker.RunWorkerAsync();
        }
        /// <summary>
        /// OK
        /// </summary>
        /// <param name="win">The win<see cref="Window"/></param>
        public void OK(BillSelectWindow win)
        {
            if (this.Data == null)
            {
                return;
            }
            // Reads the IsSelected column carried by the query result. Rows where it converts to
            // null or false are skipped.
            foreach (DataRow dr in this.Data.Rows)
            {
                bool? isSelected = Converter.Convert<bool?>(dr["IsSelected"]);
                if (isSelected != null)
                {
                    if (isSelected == true)
                    {
                        DataRows.Add(dr);
                    }
                }
            }

            // The dialog returns true only when at least one row is ticked. Otherwise a prompt is
            // shown and the window stays open.
            if (!DataRows.Count.Equals(0))
            {
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// Cancel
        /// </summary>
        /// <param name="win">The win<see cref="Window"/></param>
        public void Cancel(Window win)
        {
            try
            {
                // Close is skipped when no window is passed in.
                if (win != null)
                {
                    win.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
