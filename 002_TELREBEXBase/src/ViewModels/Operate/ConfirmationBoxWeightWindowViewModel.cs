/*
 * Drives a dialog that lists an order's active packing boxes with their declared and measured
 * weight and size, and confirms the weights on the server. Query loads the box rows into
 * ItemBoxsData when OrderId is positive. Add posts the order id to the weight confirmation
 * endpoint and, on success, may post an automatic tracking entry before closing the window with
 * DialogResult true. CloseWindown closes it with false. OrderId must be set before either command
 * runs, because both read it.
 */
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Operate
{
    class ConfirmationBoxWeightWindowViewModel : NotificationObject
    {

        #region ICommand

        /// <summary>
        /// Runs Query, which does nothing unless OrderId holds a positive value.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// Passes the window to Add so that a successful confirmation can close it by setting
        /// DialogResult to true.
        /// </summary>
        public DelegateCommand<Window> CheckConfirmCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        #endregion

        private string _inputDictionary;
        private long? _orderId;
        private DataTable _itemBoxsData;

        public string NumberType
        {
            get { return _inputDictionary; }
            set { _inputDictionary = value; }
        }

        private OrderInputPreSettingModel SettingValue
        {
            get
            {
                return SerializeUtils.Get<OrderInputPreSettingModel>();
            }
        }

        /// <summary>
        /// Both Query and Add read this value; Add sends its string form, and a null value becomes
        /// an empty string.
        /// </summary>
        public long? OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                RaisePropertyChanged("OrderId");
            }
        }

        /// <summary>
        /// Each query replaces the whole table, and the setter's notification is what makes the
        /// bound grid show the new rows.
        /// </summary>
        public DataTable ItemBoxsData
        {
            get { return _itemBoxsData; }
            set
            {
                _itemBoxsData = value;
                RaisePropertyChanged("ItemBoxsData");
            }
        }

        
        public ConfirmationBoxWeightWindowViewModel()
        {
            // Starts with an empty table so the grid binding has a non-null source before the
            // first query.
            ItemBoxsData = new DataTable();
            this.QueryCommand = new DelegateCommand(this.Query);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            this.CheckConfirmCommand = new DelegateCommand<Window>(this.Add);
        }

        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }

        public void Add(Window win)
        {
            try
            {
                // Sends the order id as the raw request body with a 300000 timeout argument; only
                // the reply's Status and Message are read afterwards.
                var result_boxWeight = DataRequest.Post<int?>("/order/weightConfirmation", this.OrderId.ToString(),300000);

                if (result_boxWeight.Status == "success")
                {
                    // A null rule list is treated as having no rule, so the save still reports
                    // success and closes the window.
                    var orderAutoTracks = DataProvider.LoadOrderAutoTrack(null);
                    if (orderAutoTracks == null) {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        win.DialogResult = true;
                        return;
                    }
                    // Only the first rule whose Action is "WEIGHING" is used. If no such rule
                    // exists, the save still succeeds without a tracking entry.
                    OrderAutoTrack autoTrackSettingModel = orderAutoTracks.Find(o => "WEIGHING".Equals(o.Action));
                    if (autoTrackSettingModel == null)
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        // The comparison with true means that both a null and a false AutoAdd skip
                        // the tracking post.
                        if (autoTrackSettingModel.AutoAdd == true)
                        {
                            // Builds the tracking body from the order id and the rule's alias and
                            // name, with a fixed type of 12.
                            var trackingJson = Newtonsoft.Json.JsonConvert.SerializeObject(new { orderId = this.OrderId, trackingAlias = autoTrackSettingModel.TrackingAlias, trackingName = autoTrackSettingModel.TrackingName, type = 12 });
                            // The reply from this post is not read, so the toast and the closing
                            // of the window follow either way.
                            DataRequest.Post<int?>("/tracking/add", trackingJson, 300000);

                            Toast.Show(Language.Get("Lang.SaveSuccess"));
                            win.DialogResult = true;
                        }
                        else
                        {
                            Toast.Show(Language.Get("Lang.SaveSuccess"));
                            win.DialogResult = true;
                        }
                    }
                }
                else
                {
                    // A non-success status keeps the dialog open and appends the server's message
                    // to the localized failure text.
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result_boxWeight.Message);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the request or the rule lookup also keep the dialog open.
                MessageBox.Show(Language.Get("Lang.SaveFailed") + ex.Message);
            }

        }


        private void Query()
        {
            try
            {
                // Null and non-positive ids return early, so the previously loaded table stays on
                // screen.
                if (OrderId == null || OrderId <= 0) { return; }
                QueryAllBoxInfByOrderId(OrderId);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void QueryAllBoxInfByOrderId(long? orderId)
        {
            // Selects the order's boxes whose status is not 0. Volumes join the dimensions with
            // nulls shown as 0; for example, 10, null and 5 give "10*0*5". row_status is 2 when
            // the declared weight differs from the measured weight, with a null measured weight
            // counted as 0. A null declared weight makes the comparison not true, so it gives 1.
            var sql = $@"
                                              select pl.id,
                                                   pl.order_id,
                                                   pl.packing_no,
                                                   pl.weight,
                                                   pl.length,
                                                   pl.width,
                                                   pl.height,
                                                   nvl(pl.length,0) || '*' || nvl(pl.width,0) || '*' || nvl(pl.height,0) as volume,
                                                   pl.actual_weight,
                                                   pl.actual_length,
                                                   pl.actual_width,
                                                   pl.actual_height,
                                                    (case when pl.weight <> nvl(pl.actual_weight,0) then 2 else 1 end) as row_status,
                                                   nvl(pl.actual_length,0) || '*' || nvl(pl.actual_width,0) || '*' || nvl(pl.actual_height,0) as actual_volume
                                                   from t_packing_list pl
                                                   where   pl.status <> 0
                                                    and  pl.order_id = {orderId}
                                            ";
            ItemBoxsData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

    }
}
