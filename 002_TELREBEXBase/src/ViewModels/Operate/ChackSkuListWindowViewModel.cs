/*
 * Shows each cargo line of one order together with the number of the box it was packed in. When
 * QueryCommand runs, Query reads the lines in one statement and replaces ItemSKUData; CloseCommand
 * closes the window.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Data;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Operate
{
    /// <summary>
    /// Lists the SKUs of every box of one order (the check page sets OrderId before showing it).
    /// </summary>
    class ChackSkuListWindowViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private long? _orderId;
        public long? OrderId
        {
            get { return _orderId; }
            set { _orderId = value; RaisePropertyChanged("OrderId"); }
        }

        private DataTable _itemSKUData;
        public DataTable ItemSKUData
        {
            get { return _itemSKUData; }
            set { _itemSKUData = value; RaisePropertyChanged("ItemSKUData"); }
        }

        public ChackSkuListWindowViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            CloseCommand = new DelegateCommand<Window>(win => win.Close());
        }

        private void Query()
        {
            try
            {
                // With no OrderId nothing is queried, and the previous ItemSKUData stays.
                if (!OrderId.HasValue) { return; }
                // The WHERE on pl.order_id drops cargo with no packing list, since the joined
                // columns are then null. nvl turns a missing quantity or actual quantity into 0,
                // while weight stays as stored. Sorting by packing list id, then cargo id, keeps
                // each box's lines together.
                var sql = @"select pl.packing_no as box_num,
                                   c.sku,
                                   c.name,
                                   nvl(c.quantity,0) as quantity,
                                   nvl(c.actual_quantity,0) as actual_quantity,
                                   c.weight
                              from t_cargo c
                              left join t_packing_list pl on pl.id = c.packing_list_id
                             where pl.order_id = ?
                             order by pl.id, c.id";
                ItemSKUData = DataRequest.Query(sql, new object[] { OrderId });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
