/*
 * Backs a WPF dialog that creates or edits the packing list of one order. The dialog has a grid of
 * boxes, each with a packing number, weight and dimensions, and a grid of cargo lines (SKU and
 * actual quantity) for the selected box. Query picks add or edit mode from OrderId, shows buttons
 * by permission, loads the order's boxes and caches each box's cargo table in SkuMap, keyed by
 * packing number. Clicking a box files the shown cargo table back into SkuMap before showing the
 * clicked box's table, so grid edits survive switching boxes. On save, each box row becomes an
 * object carrying the cargo lines cached for its packing number; the list is serialized to JSON
 * and posted to the same update endpoint in both modes.
 */
using Common.Utils;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace TELREBEX.Base.ViewModels.service
{
    public class SupplierListAddWindowViewModel : NotificationObject
    {
        #region Field

        private int? _isUpdate;
        private int? _clientId;
        private string _clientName;
        /// <summary>
        /// When null, Query switches to add mode and sets it to 0. Add later overwrites it with the
        /// id found from the typed waybill or tracking number, before the payload is built.
        /// </summary>
        private long? _orderId;
        private string _waybillNumber;
        private string _transportNumber;
        private string _waybillNumberOrTransportNumber;
        /// <summary>
        /// Box grid rows. The columns come from the packing query plus IsSelected, which Query sets
        /// on the first row and DeleteRealBoxsLine checks.
        /// </summary>
        DataTable _itemRealBoxsData;
        /// <summary>
        /// Box row selected in the view. ClickBoxLine and AddSKULine read it, and
        /// DeleteRealBoxsLine clears it when its box is removed.
        /// </summary>
        DataRowView _realBoxRow;

        /// <summary>
        /// Cargo table shown for the selected box. Each row carries a BOX_NUM value, which lets
        /// saveOldSkuItems tell which SkuMap entry the table belongs to.
        /// </summary>
        DataTable _itemSKUData;
        DataRowView _skuRow;

        /// <summary>
        /// Cargo tables keyed by packing number. RealBoxItemData reads cargo lines only from here,
        /// so a box's lines are saved only if its table is stored in this map.
        /// </summary>
        public Dictionary<string, DataTable> _skuMap;
        /// <summary>
        /// Packing number under which saveOldSkuItems last filed the shown cargo table.
        /// </summary>
        string _beforeBoxNum;

        private string _isShowAdd = VisibilityModel.COLLAPSED;
        private string _isShowModify = VisibilityModel.COLLAPSED;
        public string _isExportCommand;
        /// <summary>
        /// Held as a string, not a bool. Query sets "True" in add mode and "False" in edit mode.
        /// </summary>
        private string _isEnabled = "False";
        #endregion

        #region 绑定数据
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand QueryCommand
        {
            get;
            private set;
        }

        public DelegateCommand ClientCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand<Window> CloseCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 增加
        /// </summary>
        public DelegateCommand AddRealBoxsLineCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteRealBoxsLineCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 增加
        /// </summary>
        public DelegateCommand AddSKULineCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteSKULineCommand
        {
            get;
            private set;
        }

        public DelegateCommand<Window> UpdateCommand
        {
            get;
            private set;
        }

        public DelegateCommand<Window> AddCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Sku单行被点击触发事件
        /// </summary>
        public DelegateCommand SkuClickCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 箱行被点击触发事件
        /// </summary>
        public DelegateCommand BoxClickCommand
        {
            get;
            private set;
        }
        #endregion

        #region 属性
        public int? IsUpdate
        {
            get
            {
                return _isUpdate;
            }
            set
            {
                this._isUpdate = value;
                this.RaisePropertyChanged("IsUpdate");
            }
        }

        public int? ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                this._clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        public string ClientName
        {
            get
            {
                return _clientName;
            }
            set
            {
                this._clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }

        public long? OrderId
        {
            get
            {
                return _orderId;
            }
            set
            {
                this._orderId = value;
                this.RaisePropertyChanged("OrderId");
            }
        }

        public string WaybillNumber
        {
            get
            {
                return _waybillNumber;
            }
            set
            {
                this._waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
        }

        public string TransportNumber
        {
            get
            {
                return _transportNumber;
            }
            set
            {
                this._transportNumber = value;
                this.RaisePropertyChanged("TransportNumber");
            }
        }

        /// <summary>
        /// Free text typed in add mode. queryOrderId matches it against both the waybill number and
        /// the tracking number of orders.
        /// </summary>
        public string WaybillNumberOrTransportNumber
        {
            get
            {
                return _waybillNumberOrTransportNumber;
            }
            set
            {
                this._waybillNumberOrTransportNumber = value;
                this.RaisePropertyChanged("WaybillNumberOrTransportNumber");
            }
        }

        /// <summary>
        /// 箱子信息数据源
        /// </summary>
        public DataTable ItemRealBoxsData
        {
            get
            {
                return this._itemRealBoxsData;
            }
            set
            {
                this._itemRealBoxsData = value;
                this.RaisePropertyChanged("ItemRealBoxsData");
            }
        }

        public DataRowView RealBoxRow
        {
            get
            {
                return this._realBoxRow;
            }
            set
            {
                this._realBoxRow = value;
                this.RaisePropertyChanged("RealBoxRow");
            }
        }

        /// <summary>
        /// 单箱中sku信息数据源
        /// </summary>
        public DataTable ItemSKUData
        {
            get
            {
                return this._itemSKUData;
            }
            set
            {
                this._itemSKUData = value;
                this.RaisePropertyChanged("ItemSKUData");
            }
        }

        public DataRowView SkuRow
        {
            get
            {
                return this._skuRow;
            }
            set
            {
                this._skuRow = value;
                this.RaisePropertyChanged("SkuRow");
            }
        }

        /// <summary>
        /// Setting this replaces the whole cache. The constructor creates an empty dictionary, so
        /// the commands can index it without a null check.
        /// </summary>
        public Dictionary<string, DataTable> SkuMap
        {
            get
            {
                return _skuMap;
            }
            set
            {
                this._skuMap = value;
                this.RaisePropertyChanged("SkuMap");
            }
        }

        public string BeforeBoxNum
        {
            get
            {
                return _beforeBoxNum;
            }
            set
            {
                this._beforeBoxNum = value;
                this.RaisePropertyChanged("BeforeBoxNum");
            }
        }

        /// <summary>
        /// 新增按钮是否可见
        /// </summary>
        public string IsShowAdd
        {
            get
            {
                return this._isShowAdd;
            }
            set
            {
                this._isShowAdd = value;
                this.RaisePropertyChanged(nameof(IsShowAdd));
            }
        }

        /// <summary>
        /// 修改按钮是否可见
        /// </summary>
        public string IsShowModify
        {
            get
            {
                return this._isShowModify;
            }
            set
            {
                this._isShowModify = value;
                this.RaisePropertyChanged(nameof(IsShowModify));
            }
        }
        /// <summary>
        /// 导出按钮是否可见
        /// </summary>
        public string IsExportCommand
        {
            get
            {
                return this._isExportCommand;
            }
            set
            {
                this._isExportCommand = value;
                this.RaisePropertyChanged(nameof(IsExportCommand));
            }
        }

        /// <summary>
        /// 是否可点击
        /// </summary>
        public string IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                this.RaisePropertyChanged(nameof(IsEnabled));
            }
        }
        #endregion

        /// <summary>
        /// Creates the empty cargo cache and wires the commands but loads nothing. Both grids stay
        /// null until QueryCommand runs, so the view must set OrderId (or leave it null for add
        /// mode) and then run the query.
        /// </summary>
        public SupplierListAddWindowViewModel()
        {
            //单箱中的sku列表
            if (SkuMap == null)
            {
                SkuMap = new Dictionary<string, DataTable>();
            }
            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand<Window>(Add);
            UpdateCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            AddRealBoxsLineCommand = new DelegateCommand(this.AddRealBoxsLine);
            DeleteRealBoxsLineCommand = new DelegateCommand(this.DeleteRealBoxsLine);
            AddSKULineCommand = new DelegateCommand(this.AddSKULine);
            DeleteSKULineCommand = new DelegateCommand(this.DeleteSKULine);
            BoxClickCommand = new DelegateCommand(ClickBoxLine);
        }

        /// <summary>
        /// 查询订单信息
        /// </summary>
        private void Query()
        {
            // All three buttons start collapsed, then the mode is chosen. With an OrderId it is
            // edit mode with input disabled; without one it is add mode with input enabled. Each
            // mode's buttons appear only when the user holds that mode's permission. The
            // permission name is first looked up through the language table.
            try
            {
                IsShowAdd = VisibilityModel.COLLAPSED;
                IsShowModify = VisibilityModel.COLLAPSED;
                IsExportCommand = VisibilityModel.COLLAPSED;
                if (this.OrderId != null)
                {
                    if (Common.UserPermition.HasPermition(Base.Data.Language.Get("Lang.RolePermissionsSetting.UpdateSupplierList")))
                    {
                        IsShowModify = VisibilityModel.VISIBLE;
                        IsExportCommand = VisibilityModel.VISIBLE;
                    }
                    IsEnabled = "False";
                    IsUpdate = 2;//(2修改，1新增）
                }
                else
                {
                    if (Common.UserPermition.HasPermition(Base.Data.Language.Get("Lang.RolePermissionsSetting.AddSupplierList")))
                    {
                        IsShowAdd = VisibilityModel.VISIBLE;
                        IsExportCommand = VisibilityModel.VISIBLE;
                    }
                    IsEnabled = "True";
                    IsUpdate = 1;//(2修改，1新增）
                    // With 0 here, the box query below filters on order_id = 0 instead of
                    // formatting a null into the SQL text.
                    OrderId = 0;//新增不用查，置为0
                }

                //加载订单信息
                var orderSql = $@"select   pl.id,
                                                       pl.order_id,
                                                       pl.packing_no,
                                                       pl.weight,
                                                       pl.length,
                                                       pl.width,
                                                       pl.height,
                                                       o.waybill_num,
                                                       o.tracking_num,
                                                       nvl(pl.status,1) as status
                                                  from t_real_packing_list pl
                                                    left join t_order o on o.id=pl.order_id
                                                 where 1=1
                                                   and pl.order_id = {OrderId} order by pl.id ";

                // Rows come back ordered by id, and nvl turns a missing status into 1.
                ItemRealBoxsData = DataRequest.Query(orderSql, DataColumnUtils.IsSelectedDefaultFalse);
                // With no box rows, a lookup for packing list 0 still runs so ItemSKUData gets a
                // table, which AddSKULine requires. The empty box number keeps that table out of
                // SkuMap.
                if (ItemRealBoxsData != null && ItemRealBoxsData.Rows.Count > 0)
                {
                    // The header fields are read from the first box row, since every row is joined
                    // to the same order.
                    var nextWg = ItemRealBoxsData.Rows[0];
                    OrderId = Converter.Convert<long?>(nextWg["ORDER_ID"]);
                    WaybillNumber = Converter.Convert<string>(nextWg["WAYBILL_NUM"]);
                    TransportNumber = Converter.Convert<string>(nextWg["TRACKING_NUM"]);

                    // Walks backwards so the first row's cargo query runs last. Its table is then
                    // the one left in ItemSKUData, matching that row being marked selected.
                    // Example: for boxes A, B, C the queries run C, B, A, all three tables are
                    // cached, and the cargo grid ends on A.
                    for (int i = ItemRealBoxsData.Rows.Count - 1; i >= 0; i--)
                    {
                        var row = ItemRealBoxsData.Rows[i];
                        //默认显示第一箱的sku列表
                        if (i == 0)
                        {
                            row["IsSelected"] = true;
                        }
                        // When the row's ID does not convert to a number, the box gets no cargo
                        // query and no cache entry.
                        var itemBoxNumId = Converter.Convert<int?>(row["ID"] == null ? null : row["ID"]);
                        if (itemBoxNumId != null)
                        {
                            var boxNum = Converter.Convert<string>(row["PACKING_NO"] == null ? null : row["PACKING_NO"]);
                            querySkuByBoxId(itemBoxNumId, boxNum);
                        }
                    }
                }
                else
                {
                    //没有计费信息，查询sku列表无意义
                    querySkuByBoxId(0, "");
                }
            }
            catch (Exception exc)
            {
                // A failure is only shown to the user. Properties assigned before the error keep
                // their values.
                MessageBox.Show(exc.Message);
            }

        }

        /// <summary>
        /// Replaces ItemSKUData with the cargo rows of one packing list, plus a BOX_NUM column set
        /// to boxNum so each row records its box. The table is cached under boxNum unless boxNum is
        /// empty. Calling this again for a cached box overwrites its map entry, so edits held in
        /// the earlier table object are no longer reachable through SkuMap.
        /// </summary>
        private void querySkuByBoxId(int? boxId, string boxNum)
        {
            try
            {
                var itemSkuSql = $@"
                        SELECT
                            ID,
                            PACKING_LIST_ID,
                            SKU,
                            ACTUAL_QUANTITY
                            FROM T_CARGO
                            WHERE PACKING_LIST_ID = '{boxId}'
                        ";

                ItemSKUData = DataRequest.Query(itemSkuSql, DataColumnUtils.Create("BOX_NUM", boxNum), DataColumnUtils.IsSelectedDefaultFalse);
                if (!string.IsNullOrEmpty(boxNum))
                {
                    SkuMap[boxNum] = ItemSKUData;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Setting DialogResult to false closes the dialog and tells the caller of ShowDialog that
        /// nothing was saved.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }

        /// <summary>
        /// Edit-mode save. Posts every box with the cargo lines cached for it. A "success" status
        /// closes the dialog with a true result; any other status shows the server message and
        /// keeps the dialog open.
        /// </summary>
        private void Update(Window win)
        {
            try
            {
                var param = JsonConvert.SerializeObject(RealBoxItemData());
                var result = DataRequest.Post<int?>("/order/supplierList/update", param);
                if (result.Status == "success")
                {
                    MessageBox.Show(Base.Data.Language.Get("Lang.UpdateSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Base.Data.Language.Get("Lang.UpdateFailed") + " " + result.Message);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Turns the typed number into an order id. The text is trimmed, upper-cased and has single
        /// quotes doubled before it goes into the SQL text; for example " ab'1 " becomes AB''1. The
        /// method shows a message and returns null when the input is empty, nothing matches, or
        /// ORDER_ID does not convert.
        /// </summary>
        private long? queryOrderId()
        {
            if (string.IsNullOrEmpty(WaybillNumberOrTransportNumber))
            {
                MessageBox.Show(Base.Data.Language.Get("Lang.SupplierList.Msg1"));
                return null;
            }
            var itemNum = WaybillNumberOrTransportNumber.Trim().ToUpper().Replace("'", "''");
            string orderParam = $"select o.id as order_id from t_order o where o.waybill_num = '{itemNum}' or o.tracking_num = '{itemNum}'";
            var dic = DataRequest.QueryDictionary(orderParam);
            if (dic == null || dic.Count == 0)
            {
                MessageBox.Show(Base.Data.Language.Get("Lang.SupplierList.Msg2", 
                    WaybillNumberOrTransportNumber));
                return null;
            }
            Int64? orderId = Common.Utils.Converter.Convert<Int64?>(dic["ORDER_ID"]);
            if (orderId == null)
            {
                MessageBox.Show(Base.Data.Language.Get("Lang.SupplierList.Msg2", 
                    WaybillNumberOrTransportNumber));
                return null;
            }
            return orderId;
        }

        /// <summary>
        /// Add-mode save. The order is looked up from the typed number first, and nothing is posted
        /// if that fails. OrderId is assigned before RealBoxItemData runs, because every box object
        /// takes its order_id from OrderId.
        /// </summary>
        public void Add(Window win)
        {
            try
            {
                var orderId = queryOrderId();
                if (orderId == null)
                {
                    return;
                }
                OrderId = orderId;
                // Files the shown cargo table under its BOX_NUM, so the lines of the box displayed
                // last are part of the payload.
                saveOldSkuItems();

                var param = JsonConvert.SerializeObject(RealBoxItemData());
                var result = DataRequest.Post<int?>("/order/supplierList/update", param);
                if (result.Status == "success")
                {
                    MessageBox.Show(Base.Data.Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Base.Data.Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Appends a blank box row to the table Query loaded. The row has no ID and no packing
        /// number until one is typed, so clicking it shows cargo for packing list 0 and nothing is
        /// cached.
        /// </summary>
        public void AddRealBoxsLine()
        {
            DataRow row = ItemRealBoxsData.NewRow();
            ItemRealBoxsData.Rows.Add(row);
        }

        public void DeleteRealBoxsLine()
        {
            //从最后一行开始遍历 这样防止在删除当前行后，IsSelected会变为False
            for (int i = ItemRealBoxsData.Rows.Count - 1; i >= 0; i--)
            {
                var row = ItemRealBoxsData.Rows[i];
                // Only rows whose IsSelected value equals the string "True" are removed.
                if (row["IsSelected"].Equals("True"))
                {
                    var boxNum = Converter.Convert<string>(row["PACKING_NO"]);
                    // Removing a box also drops its cached cargo table. If the cargo grid shows
                    // that box, the grid is cleared as well, so the removed lines are neither
                    // displayed nor saved.
                    if (!string.IsNullOrEmpty(boxNum))
                    {
                        SkuMap.Remove(boxNum);
                        if (ItemSKUData != null && ItemSKUData.Rows.Count > 0)
                        {
                            var skuBoxNum = Converter.Convert<string>(ItemSKUData.Rows[0]["BOX_NUM"]);
                            if (boxNum.Equals(skuBoxNum))
                            {
                                ItemSKUData = null;
                            }
                        }
                    }
                    
                    // Drops the selection reference when it points at the removed box. AddSKULine
                    // and ClickBoxLine then cannot act on a row that is gone.
                    if (this.RealBoxRow != null && !string.IsNullOrWhiteSpace(boxNum) &&
                        boxNum.Equals(Converter.Convert<string>(this.RealBoxRow["PACKING_NO"])))
                    {
                        this.RealBoxRow = null;
                    }
                    ItemRealBoxsData.Rows.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// A cargo line needs both a shown cargo table and a selected box. The new line gets the
        /// box's packing number in BOX_NUM, so saveOldSkuItems files the table under that box.
        /// </summary>
        public void AddSKULine()
        {
            if (this.ItemSKUData == null || this.RealBoxRow == null)
            {
                MessageBox.Show(Base.Data.Language.Get("Lang.Msg.packageMsg11"));
                return;
            }
            var boxNum = Converter.Convert<string>(this.RealBoxRow["PACKING_NO"]);

            DataRow row = ItemSKUData.NewRow();
            row["BOX_NUM"] = boxNum;
            ItemSKUData.Rows.Add(row);
        }

        public void DeleteSKULine()
        {
            // Selected rows are collected first and removed afterwards. Removing inside the
            // indexed loop would shift the later rows and skip some of them.
            List<DataRow> removeRow = new List<DataRow>();
            for (int i = 0; i < ItemSKUData.Rows.Count; i++)
            {
                var row = ItemSKUData.Rows[i];
                // Same string comparison against "True" as in DeleteRealBoxsLine.
                if (row["IsSelected"].Equals("True"))
                {
                    removeRow.Add(row);
                }
            }
            foreach (var row in removeRow)
            {
                ItemSKUData.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Files the shown cargo table in SkuMap under the BOX_NUM of its first row; a DBNull value
        /// gives the key "". An empty table is left out because no row names its box. A table
        /// loaded by querySkuByBoxId under a non-empty box number is already this same object in
        /// the map, so for it the step changes nothing. Example: first row BOX_NUM "B2" makes
        /// SkuMap["B2"] point at the shown table.
        /// </summary>
        private void saveOldSkuItems()
        {
            //修改当前sku map
            if (ItemSKUData != null && ItemSKUData.Rows.Count > 0)
            {
                BeforeBoxNum = ItemSKUData.Rows[0]["BOX_NUM"].ToString();
                // The key is removed before Add, because Dictionary.Add throws when the key
                // already exists.
                SkuMap.Remove(BeforeBoxNum);
                SkuMap.Add(BeforeBoxNum, ItemSKUData);
            }
        }
        /// <summary>
        /// Runs when the user picks a box. It first files the shown cargo table, then shows the
        /// picked box's table. A box with no packing number gets a fresh, uncached lookup for its
        /// ID, or for packing list 0 in the empty-number branch. A cached box reuses its table,
        /// keeping unsaved edits, unless that table has no rows.
        /// </summary>
        public void ClickBoxLine()
        {
            try
            {
                if (this.RealBoxRow == null)
                {
                    return;
                }
                saveOldSkuItems();
                var boxNum = Converter.Convert<string>(this.RealBoxRow.Row["PACKING_NO"]);
                int? boxId = Converter.Convert<int?>(this.RealBoxRow.Row["ID"] == null ? 0 : this.RealBoxRow.Row["ID"]);
                if (string.IsNullOrEmpty(boxNum))
                {
                    querySkuByBoxId(0, boxNum);
                    return;
                }

                //如果查询过该箱子信息，展示map中已查询数据
                if (SkuMap.ContainsKey(boxNum))
                {
                    this.ItemSKUData = SkuMap[boxNum];
                }

                // Example: box B1 cached with two rows is shown straight from the map with no
                // query. B1 cached with zero rows, or B3 not cached at all, is queried by its ID,
                // and the result replaces the map entry.
                if (!SkuMap.ContainsKey(boxNum) || ItemSKUData == null || ItemSKUData.Rows.Count == 0)
                {
                    querySkuByBoxId(boxId, boxNum);
                }
                
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Builds the save payload: one anonymous object per box row, whose member names become the
        /// JSON field names. cargoList comes only from SkuMap under that row's packing number, so a
        /// box with no cached table sends an empty list. order_id is OrderId for every box.
        /// </summary>
        private List<object> RealBoxItemData()
        {
            List<object> realBoxList = new List<object>();
            foreach (DataRow row in this.ItemRealBoxsData.Rows)
            {
                var sku_map_list = new List<object>();
                if (SkuMap.ContainsKey(row["PACKING_NO"].ToString()))
                {
                    var skus = SkuMap[row["PACKING_NO"].ToString()];
                    if (skus != null && skus.Rows.Count > 0)
                    {
                        foreach (DataRow r in skus.Rows)
                        {
                            var sku = new
                            {
                                id = r["ID"] == null ? null : r["ID"],
                                packing_list_id = r["PACKING_LIST_ID"] == null ? null : r["PACKING_LIST_ID"],
                                sku = r["SKU"] == null ? null : r["SKU"].ToString().ToUpper(),
                                actual_quantity = r["ACTUAL_QUANTITY"] == null ? "0" : r["ACTUAL_QUANTITY"],
                            };
                            if (!string.IsNullOrEmpty(sku.sku))
                            {
                                sku_map_list.Add(sku);
                            }
                        }
                    }
                }
                var obj = new
                {
                    id = row["ID"] == null ? null : row["ID"],
                    order_id = OrderId,
                    packing_no = row["PACKING_NO"] == null ? "" : row["PACKING_NO"].ToString(),
                    weight = row["WEIGHT"] == null ? "0" : row["WEIGHT"],
                    length = row["LENGTH"] == null ? "0" : row["LENGTH"],
                    width = row["WIDTH"] == null ? "0" : row["WIDTH"],
                    height = row["HEIGHT"] == null ? "0" : row["HEIGHT"],

                    cargoList = sku_map_list,
                };
                realBoxList.Add(obj);
            }
            return realBoxList;
        }
        /// <summary>
        /// Asks the server for the order's spreadsheet, which arrives as a Base64 string in
        /// result.Data, and lets the user pick a file name. Any existing file at that path is
        /// replaced with the decoded bytes, and the user is offered to open it through
        /// Process.Start. Cancelling the save dialog writes nothing; a failed status shows the
        /// server message.
        /// </summary>
        private void Export()
        {
            try
            {
                var result = DataRequest.Post<object>("/order/downloadExecl/" + OrderId.ToString(),"");
                if (result.Status == "success")
                {
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog.Filter = Base.Data.Language.Get("Lang.characters.3");
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.FileName = "OrderSupplierListData.xlsx";
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The cast assumes Data holds a string. Other content throws and ends in
                        // the catch below.
                        var bytes = Convert.FromBase64String((string)result.Data);
                        if (System.IO.File.Exists(saveFileDialog.FileName))
                        {
                            System.IO.File.Delete(saveFileDialog.FileName);
                        }
                        System.IO.File.WriteAllBytes(saveFileDialog.FileName, bytes);

                        if (System.Windows.MessageBox.Show(Base.Data.Language.Get("Lang.DownloadCompletedOpenNow"), Base.Data.Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            Process.Start(saveFileDialog.FileName);
                        }

                    }
                }
                else
                {
                    MessageBox.Show(Base.Data.Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
}
