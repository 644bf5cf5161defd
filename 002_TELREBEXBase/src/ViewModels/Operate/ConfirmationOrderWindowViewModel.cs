/*
 * Drives a dialog that confirms an order's cargo counts box by box. Query loads the order's active
 * boxes into BoxNumsList, picks the first box and loads its cargo rows. ClickBoxNum then shows the
 * cargo for whichever box is selected, reusing tables cached in SkuDictionary by box number. Add
 * will not proceed until at least one box's cargo has been loaded. It then asks the user to
 * confirm with a message built from SKUs whose totals disagree, posts the order id to the
 * clearance confirmation endpoint, and may post an automatic tracking entry before closing.
 * SkuDictionary is the state shared by these paths.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Operate;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using TELREBEX.Base.Utils;


namespace TELREBEX.Base.ViewModels.Operate
{
    class ConfirmationOrderWindowViewModel : NotificationObject
    {
        #region ICommand

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> CheckConfirmCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// Takes no parameter because ClickBoxNum reads SelectBoxItem, so the view must update the
        /// selection before this command runs.
        /// </summary>
        public DelegateCommand ClickListCommand { get; private set; }

        #endregion

        private string _typeMode;
        private long? _orderId;
        private BoxNumItem _selectBoxItem;
        private ObservableCollection<BoxNumItem> _boxNumsList; //箱号列表

        private DataTable _itemSKUData;
        /// <summary>
        /// Cache keyed by packing number. Each entry is the last cargo table fetched for that box,
        /// and a box is queried again only when its entry is missing or empty.
        /// </summary>
        private Dictionary<string, DataTable> _skuDictionary;

        public string TypeMode
        {
            get { return _typeMode; }
            set { _typeMode = value; RaisePropertyChanged("TypeMode"); }
        }

        public long? OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                RaisePropertyChanged("OrderId");
            }
        }

        public BoxNumItem SelectBoxItem
        {
            get { return _selectBoxItem; }
            set
            {
                _selectBoxItem = value;
                RaisePropertyChanged("SelectBoxItem");
            }
        }

        public ObservableCollection<BoxNumItem> BoxNumsList
        {
            get { return _boxNumsList; }
            set
            {
                _boxNumsList = value;
                RaisePropertyChanged("BoxNumsList");
            }
        }

        public DataTable ItemSKUData
        {
            get { return _itemSKUData; }
            set
            {
                _itemSKUData = value;
                RaisePropertyChanged("ItemSKUData");
            }
        }

        public Dictionary<string, DataTable> SkuDictionary
        {
            get { return _skuDictionary; }
            set
            {
                _skuDictionary = value;
                RaisePropertyChanged("SkuDictionary");
            }
        }

        /// <summary>
        /// One entry of the box list. BoxNumId and BoxNum are both needed to query a box's cargo.
        /// BoxNumStatus comes from the packing list status, and Query excludes boxes with status 0.
        /// </summary>
        public class BoxNumItem : Selectable
        {
            private string _boxNum;
            private long? _boxNumId;

            private int? _boxNumStatus;

            public string BoxNum
            {
                get { return _boxNum; }
                set
                {
                    _boxNum = value;
                    RaisePropertyChanged("BoxNum");
                }
            }

            public int? BoxNumStatus
            {
                get { return _boxNumStatus; }
                set
                {
                    _boxNumStatus = value;
                    RaisePropertyChanged("BoxNumStatus");
                }
            }

            public long? BoxNumId
            {
                get { return _boxNumId; }
                set
                {
                    _boxNumId = value;
                    RaisePropertyChanged("BoxNumId");
                }
            }
        }

        public ConfirmationOrderWindowViewModel()
        {
            // Runs first so that ItemSKUData has its column layout before any query replaces it.
            initDataTable();
            // QuerySkuItemsByPackingId writes into SkuDictionary without a null check, so the
            // dictionary must exist before any query runs.
            if (SkuDictionary == null)
            {
                SkuDictionary = new Dictionary<string, DataTable>();
            }
               
            QueryCommand = new DelegateCommand(this.Query);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            this.CheckConfirmCommand = new DelegateCommand<Window>(this.Add);
            this.ClickListCommand = new DelegateCommand(this.ClickBoxNum);
            // Stays empty until Query assigns a list built from the database.
            BoxNumsList = new ObservableCollection<BoxNumItem>();
        }

        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }

        public void Add(Window win)
        {
            try
            {
                // The cache gains an entry after each successful cargo load, even one that returns
                // no rows. A non-empty cache therefore means Query or ClickBoxNum has loaded at
                // least one box.
                if (this.SkuDictionary == null || this.SkuDictionary.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.CheckOrderMsg6"));
                    return;
                }

                // Info queries the database for mismatched SKUs. Any answer other than Yes returns
                // without posting anything.
                if(System.Windows.MessageBox.Show(Info(OrderId),Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }


                // Sends the order id as the raw body; only the reply's Status and Message are
                // read.
                var result = DataRequest.Post<int?>("/order/clearanceConfirmation", this.OrderId.ToString(), 300000);
                if (result.Status == "success")
                {
                    var orderAutoTracks = DataProvider.LoadOrderAutoTrack(null);
                    if (orderAutoTracks == null)
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        win.DialogResult = true;
                        return;
                    }
                    // Only the first rule whose Action is "INVENTORY" is used. With no matching
                    // rule, the save still closes with success.
                    OrderAutoTrack autoTrackSettingModel = orderAutoTracks.Find(o => "INVENTORY".Equals(o.Action));
                    if (autoTrackSettingModel == null)
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        win.DialogResult = true;
                        return;
                    }
                    else
                    {
                        // The comparison with true means that both a null and a false AutoAdd skip
                        // the tracking post, and the reply of the tracking post is not read.
                        if (autoTrackSettingModel.AutoAdd == true)
                        {
                            var trackingJson = Newtonsoft.Json.JsonConvert.SerializeObject(new { orderId = this.OrderId, trackingAlias = autoTrackSettingModel.TrackingAlias, trackingName = autoTrackSettingModel.TrackingName, type = 12 });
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
                    // A non-success status keeps the dialog open and shows the server's message
                    // after the localized failure text.
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                // Unlike the server-failure branch, an exception shows its own message without the
                // failure prefix, and the dialog stays open.
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 判断是否有存在未复核完
        /// </summary>
        private string Info(long? orderId)
        {
            string TipsMsg = "";
            // Joins each cargo line to its box, keeps those of this order and sums planned and
            // actual quantities per SKU across boxes, with nulls counted as 0. Only SKUs whose
            // sums differ are returned, along with their packing numbers joined by wm_concat. For
            // example, 5/5 in one box and 3/2 in another give 8 against 7, so that SKU is
            // returned. No box status filter applies here.
            var sql = $@" select ccc.sku,
         ccc.sum_quantity,
         ccc.sum_actual_quantity,
         ccc.packing_no_list from (select cc.sku,
                                     sum(cc.quantity) as sum_quantity,
                                     sum(cc.actual_quantity) as sum_actual_quantity,
                                     wm_concat(cc.packing_no) as packing_no_list
                                from (select c.packing_list_id,
                                             c.sku,
                                             nvl(c.quantity, 0) as quantity,
                                             nvl(c.actual_quantity, 0) as actual_quantity,
                                             pl.packing_no
                                        from t_cargo c
                                        left join t_packing_list pl
                                          on pl.id = c.packing_list_id

                                       where pl.order_id = {orderId}

                                      ) cc
                               group by cc.sku)  ccc where ccc.sum_quantity <> ccc.sum_actual_quantity
                                                    ";
            var dt = DataRequest.Query(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var row = dt.Rows[i];
                    var SKU = Converter.Convert<string>(row["SKU"]);
                    string SUM_QUANTITY = Converter.Convert<string>(row["SUM_QUANTITY"] == null ? 0 : row["SUM_QUANTITY"]);
                    var SUM_ACTUAL_QUANTITY = Converter.Convert<string>(row["SUM_ACTUAL_QUANTITY"] == null ? 0 : row["SUM_ACTUAL_QUANTITY"]);
                    var PACKING_NO_LIST = Converter.Convert<string>(row["PACKING_NO_LIST"]);
                    TipsMsg += "\n\r";

                }
            }

            // The localized tip always ends the message, so the confirmation text is never empty,
            // even when there are no mismatches.
            TipsMsg += Language.Get("Lang.WeightingInformationTips.Msg2");

            return TipsMsg;

        }

        /// <summary>
        /// Chooses between the cache and a fresh query. The first selection of a box queries it, a
        /// later selection reuses its cached table, and a cached table with no rows is queried
        /// again.
        /// </summary>
        public void ClickBoxNum()
        {
            try
            {
                if (SelectBoxItem == null)
                {
                    return;
                }
                // An empty cache always leads to a query for the selected box.
                if (SkuDictionary == null || SkuDictionary.Count == 0)
                {
                    QuerySkuItemsByPackingId(SelectBoxItem.BoxNumId, SelectBoxItem.BoxNum);
                }
                else
                {
                    // The lookup uses only the box number; BoxNumId is not compared against the
                    // cached entry.
                    if (SkuDictionary.ContainsKey(SelectBoxItem.BoxNum))
                    {
                        // The cached table is assigned before its row count is checked, so an
                        // empty cached table is shown until the query below replaces it.
                        ItemSKUData = SkuDictionary[SelectBoxItem.BoxNum];
                        if(ItemSKUData == null || ItemSKUData.Rows.Count == 0)
                        {
                            QuerySkuItemsByPackingId(SelectBoxItem.BoxNumId, SelectBoxItem.BoxNum);
                        }
                    }
                    else
                    {
                        QuerySkuItemsByPackingId(SelectBoxItem.BoxNumId, SelectBoxItem.BoxNum);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Query()
        {
            try
            {
                // Null and non-positive ids return early, leaving the current list and cargo table
                // unchanged.
                if (OrderId == null || OrderId <= 0) { return; }

                // Orders the boxes by id, so the first row is the lowest-id active box, and it
                // becomes the default selection.
                var sql = $@"select
                                                   pl.id,
                                                   pl.packing_no,
                                                   pl.status
                                                   from t_packing_list pl
                                                   where 1=1 and pl.status <> 0
                                                    and pl.order_id = {OrderId}
                                                    order by pl.id
                                                    ";

                DataTable boxTable = DataRequest.Query(sql);

                // With no boxes, BoxNumsList and ItemSKUData keep their previous contents.
                if (boxTable == null || boxTable.Rows.Count == 0) { return; }

                // 初始化箱号列表
                analyticData(boxTable);

                //获取第一个箱子的信息
                var FirstBoxId = Converter.Convert<long?>(boxTable.Rows[0]["ID"]);
                var FirstBoxNum = Converter.Convert<string>(boxTable.Rows[0]["PACKING_NO"]);

                // A new BoxNumItem with the same number and id is selected, not the instance
                // stored in BoxNumsList; its BoxNumStatus stays null.
                SelectBoxItem = new BoxNumItem();
                SelectBoxItem.BoxNum = FirstBoxNum;
                SelectBoxItem.BoxNumId = FirstBoxId;
                QuerySkuItemsByPackingId(FirstBoxId, FirstBoxNum);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void analyticData(DataTable boxTable)
        {

            // A new collection is assigned before rows are added, so the setter notifies the view
            // once and each Add then raises the collection's own change events.
            BoxNumsList = new ObservableCollection<BoxNumItem>();

            // 添加箱号列表
            foreach (DataRow item in boxTable.Rows)
            {
                var boxNum = Converter.Convert<string>(item["PACKING_NO"]);
                var boxId = Converter.Convert<long?>(item["ID"]);
                var boxStatus = Converter.Convert<int?>(item["STATUS"]);

                var boxNumI = new BoxNumItem();
                boxNumI.BoxNum = boxNum;
                boxNumI.BoxNumId = boxId;
                boxNumI.BoxNumStatus = boxStatus;

                BoxNumsList.Add(boxNumI);
            }
        }

        private void QuerySkuItemsByPackingId(long? packingId, string boxNum)
        {
            try
            {
                // Single quotes are doubled because the box number is placed inside a quoted SQL
                // literal; for example, O'1 becomes O''1. packingId is inserted without quotes.
                var safeBoxNum = boxNum?.Replace("'", "''");
                // Returns the cargo lines of one box and also requires the box number to match.
                // row_status is 2 when the planned quantity differs from the actual quantity, with
                // a null actual quantity counted as 0. A null planned quantity makes the
                // comparison not true, so it gives 1.
                var sql = $@"select c.id,
                                               c.packing_list_id,
                                               c.sku,
                                               c.name,
                                               pl.packing_no as box_num,
                                               nvl(c.quantity,0) as quantity,
                                                 (case when c.quantity <> nvl(c.actual_quantity,0) then 2 else 1 end) as row_status,
                                               nvl(c.actual_quantity,0)as actual_quantity
                                               from t_cargo c
                                            left join t_packing_list pl on pl.id =  c.packing_list_id
                                         where c.packing_list_id =  {packingId} and  pl.packing_no ='{safeBoxNum}' ";
                ItemSKUData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

                // Remove followed by Add keeps one entry per box number. A null box number makes
                // ContainsKey throw, and the catch turns that into a message box after ItemSKUData
                // has already been replaced.
                if (SkuDictionary.ContainsKey(boxNum))
                {
                    SkuDictionary.Remove(boxNum);
                    SkuDictionary.Add(boxNum, ItemSKUData);
                }
                else
                {
                    SkuDictionary.Add(boxNum, ItemSKUData);
                }
            }
            catch (Exception ex)
            {
                // On any error the cache is left as it was, so a later click on the same box tries
                // the query again.
                MessageBox.Show(ex.Message);
            }
        }


        private void initDataTable()
        {
            // The columns use the same names as the fields of the cargo query, plus the leading
            // selection column, so the grid has its columns before any data arrives.
            ItemSKUData = new DataTable();
            ItemSKUData.Columns.AddRange(new DataColumn[]{
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("PACKING_LIST_ID",null),
                DataColumnUtils.Create("BOX_NUM",""),
                DataColumnUtils.Create("ID",null),
                DataColumnUtils.Create("SKU",""),
                DataColumnUtils.Create("NAME",""),
                DataColumnUtils.Create("QUANTITY",null),
                DataColumnUtils.Create("ACTUAL_QUANTITY",null),
            });
        }



    }
}
