/*
 * Loads an order's waybill number and its cost lines, lets the user add and remove unsaved lines
 * while a running total follows the AMOUNT column, and posts only the new lines as one JSON list.
 * Query must run after OrderId is set, because every other command works on the Data table it
 * fills. A line counts as saved when its ID is not DBNull; DeleteLine and Save both go by this.
 * Save sends the waybill number that Query read, not the order id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using TELREBEX.Base.Data;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// The cost lines (T_COST) of one order, the cost twin of OrderFeeInfoViewModel. The saved
    /// lines are shown read-only; lines added here are posted to /fm/cost/add, as the batch add
    /// does.
    /// </summary>
    class CostInfoViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }

        private int? _orderId;
        /// <summary>
        /// 订单Id, set by the caller before the window loads
        /// </summary>
        public int? OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                RaisePropertyChanged("OrderId");
            }
        }

        private string _waybillNum;
        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }

        private decimal? _amount;
        /// <summary>
        /// Sum of the AMOUNT of all lines
        /// </summary>
        public decimal? Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                RaisePropertyChanged("Amount");
            }
        }

        private DataTable _data;
        /// <summary>
        /// The lines; a changed AMOUNT recomputes the total
        /// </summary>
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                // The handler is attached to every table assigned here, which matters because
                // AddLine replaces the table. ColumnChanged fires after the new value is in the
                // row, so the sum already includes it.
                _data.ColumnChanged += (sender, e) => { if (e.Column.ColumnName == "AMOUNT") ComputingCosts(); };
                RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// The cost types (column Name) offered for COST_TYPE
        /// </summary>
        public DataTable CostTypes { get; private set; }

        public CostInfoViewModel()
        {
            CostTypes = DataProvider.LoadOrderCostType();
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
        }

        public void Query()
        {
            if (OrderId == null)
            {
                return;
            }
            WaybillNum = DataRequest.QueryOne<string>("SELECT O.WAYBILL_NUM FROM T_ORDER O WHERE O.ID = ?", new object[] { OrderId });
            // Passing DataColumnUtils.IsSelectedDefaultFalse gives the result the IsSelected
            // column that DeleteLine reads. The final true is the log flag of the request.
            Data = DataRequest.Query("SELECT T.ID, T.ORDER_ID, T.COST_TYPE, T.AMOUNT FROM T_COST T WHERE T.ORDER_ID = ? ORDER BY T.ID ASC", new object[] { OrderId }, DataColumnUtils.IsSelectedDefaultFalse, true);
            ComputingCosts();
        }

        public void AddLine()
        {
            // The new row has DBNull in ID, so it counts as unsaved.
            DataRow row = Data.NewRow();
            Data.Rows.Add(row);
            // DefaultView.ToTable makes a new table object, and assigning it raises
            // PropertyChanged for Data, so the grid picks up the new table and the total handler
            // is attached to it.
            Data = Data.DefaultView.ToTable();
            ComputingCosts();
        }

        /// <summary>
        /// Removes the ticked lines not saved yet; saved lines stay.
        /// </summary>
        public void DeleteLine()
        {
            // bool.Parse reads the cell's text, so IsSelected has to hold True or False. ToList
            // takes a snapshot first, because removing rows while enumerating Data.Rows would
            // break the loop. Comparing against DBNull.Value works by reference because it is a
            // single shared instance.
            foreach (DataRow row in Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()) && i["ID"] == DBNull.Value).ToList())
            {
                Data.Rows.Remove(row);
            }
            ComputingCosts();
        }

        public void ComputingCosts()
        {
            // Cells that Converter.Convert turns into null are left out before summing. For
            // example, lines of 10.5, empty and 4 give 14.5, and a table with no lines gives 0
            // rather than null.
            Amount = Data.AsEnumerable().Select(i => Converter.Convert<decimal?>(i["AMOUNT"])).Where(i => i != null).Sum();
        }

        /// <summary>
        /// Posts the new lines that have a cost type, with the order's waybill number.
        /// </summary>
        public void Save(Window win)
        {
            List<Dictionary<string, object>> datas = new List<Dictionary<string, object>>();
            foreach (DataRow row in Data.Rows)
            {
                // Skips saved lines and new lines whose cost type is blank; a new line that has a
                // type but no amount is still sent.
                if (row["ID"] != DBNull.Value || string.IsNullOrWhiteSpace(Converter.Convert<string>(row["COST_TYPE"])))
                {
                    continue;
                }
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("costType", row["COST_TYPE"]);
                data.Add("amount", row["AMOUNT"]);
                data.Add("waybillNum", WaybillNum);
                datas.Add(data);
            }
            // With no new lines there is no request, no message, and the window stays open.
            if (datas.Count == 0)
            {
                return;
            }
            try
            {
                // A single request carries every new line together.
                Result<int?> result = DataRequest.Post<int?>("/fm/cost/add", JsonConvert.SerializeObject(datas), 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Closes the dialog with true so the caller can reload the saved lines.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Closes without posting, so lines added here are lost and ShowDialog returns false.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
