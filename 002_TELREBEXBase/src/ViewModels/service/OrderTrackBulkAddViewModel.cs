using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// Adds one tracking record (a tracking configuration's alias and name) to every order whose
    /// waybill number is listed, through /tracking/add as the automatic tracking code does. The
    /// caller fills WaybillNum with the selected waybills, one per line; a true DialogResult makes
    /// it query again.
    /// </summary>
    public class OrderTrackBulkAddViewModel : NotificationObject
    {
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// Waybill numbers separated by white space or line breaks.
        /// </summary>
        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }
        private string _waybillNum;

        /// <summary>
        /// The tracking configurations (t_tracking_config) to choose from.
        /// </summary>
        public DataTable DataTrack
        {
            get { return _dataTrack; }
            set
            {
                _dataTrack = value;
                RaisePropertyChanged("DataTrack");
            }
        }
        private DataTable _dataTrack;

        public DataRowView TrackRow
        {
            get { return _trackRow; }
            set
            {
                _trackRow = value;
                RaisePropertyChanged("TrackRow");
            }
        }
        private DataRowView _trackRow;

        public OrderTrackBulkAddViewModel()
        {
            DataTrack = new OrderTracks().ProvideValue();
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        public void Save(Window win)
        {
            try
            {
                List<string> numbers = Regex.Split(WaybillNum ?? "", @"\s{1,}").Where(i => !string.IsNullOrWhiteSpace(i)).ToList();
                // The first row of DataTrack is the "none" entry, whose CODE is empty.
                if (numbers.Count == 0 || TrackRow == null || TrackRow["CODE"] == DBNull.Value)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<string> failed = new List<string>();
                foreach (string number in numbers)
                {
                    long? orderId = DataRequest.QueryOne<long?>("select o.id from t_order o where o.waybill_num = ?", new object[] { number });
                    if (orderId == null)
                    {
                        failed.Add(number);
                        continue;
                    }
                    string json = JsonConvert.SerializeObject(new { orderId = orderId, trackingAlias = TrackRow["ALIAS"].ToString(), trackingName = TrackRow["NAME"].ToString() });
                    var result = DataRequest.Post<int?>("/tracking/add", json, 300000);
                    if (result.Status != "success")
                    {
                        failed.Add(number);
                    }
                }
                if (failed.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + string.Join(", ", failed));
                }
                // The list is queried again when at least one record was added.
                if (failed.Count < numbers.Count)
                {
                    win.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }
    }
}
