/*
 * Loads one order's tracking rows for display. Query sends a fixed parameterized SELECT through
 * DataRequest.Query with Id as its only argument, then publishes the returned DataTable through
 * OrdertrackingData. That property's change notification makes bound views pick up the new table.
 * Id must be set before QueryCommand runs, because the query reads it at call time.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Data;
using System.Windows;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// Tracking records of one order, shown by OrderTrackingWindow. The caller sets Id (the order id);
    /// the window's Loaded event runs QueryCommand.
    /// </summary>
    public class OrderTrackingViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        private int? _id;

        /// <summary>
        /// The order's rows of t_tracking_item, newest first.
        /// </summary>
        public DataTable OrdertrackingData
        {
            get { return _ordertrackingData; }
            set
            {
                _ordertrackingData = value;
                RaisePropertyChanged("OrdertrackingData");
            }
        }
        private DataTable _ordertrackingData;

        public OrderTrackingViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
        }

        /// <summary>
        /// Any exception from the request is shown in a message box and swallowed, so
        /// OrdertrackingData then keeps whatever table it held before.
        /// </summary>
        public void Query()
        {
            try
            {
                string sql = @"SELECT TI.ID,
                                      TI.ORDER_ID,
                                      TI.SOURCE,
                                      TI.TIME,
                                      TI.LOCATION,
                                      TI.INFO,
                                      TI.LOCAL_INFO,
                                      TI.STANDARD_INFO,
                                      TI.STANDARD_LOCATION,
                                      TI.STATUS,
                                      TI.MEMO,
                                      TI.CREATE_USER,
                                      TI.CREATE_DATE
                                 FROM T_TRACKING_ITEM TI
                                WHERE TI.ORDER_ID = ?
                                ORDER BY TI.TIME DESC";
                // The single ? placeholder takes Id by position, and the returned table replaces
                // the previous one as a whole.
                OrdertrackingData = DataRequest.Query(sql, new object[] { Id });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
