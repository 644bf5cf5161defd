/*
 * Runs a packing-check screen. A scanned box code (order number, a hyphen, then a box number)
 * loads that box's cargo lines into SkuDataTable, and each later SKU scan adds one to a line's
 * actual quantity. SaveBoxs then posts the lines to /order/checkCargoQty and may raise the order
 * status. ScanBoxOrSku routes every scan, and checkIsBoxNum must run before ScanBox because it
 * sets OrderType and Type, which choose the channel-type flow. OrderId, BoxId, BoxNum and
 * ScanCount carry the current box between calls, while TypeMode "AutoAdd" stages several boxes in
 * TemporarySKU for a box-by-box save.
 */
using Common.Export;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Models.Settings;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.Operate;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Operate
{
    /// <summary>
    /// 装箱扫描
    /// </summary>
    class CheckBoxsPageViewModel : NotificationObject
    {
        /// <summary>
        /// Commands bound by the page view. The constructor wires them to handler methods, for
        /// example ScanBoxCommand to ScanBoxOrSku and EditSkuNumCommand to EditSkuNum. A
        /// DelegateCommand calls its handler with no argument, so every handler works only from
        /// this view model's properties, such as BoxNumOrSku, ItemSkuRow, BoxId and OrderId.
        /// </summary>
        public DelegateCommand DownLoadPrePackingListCommand { get; private set; }
        public DelegateCommand ImportPrePackingListCommand { get; private set; }
        public DelegateCommand AutoAddCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteSKULineCommand { get; private set; }
        public DelegateCommand QuerySkuDataCommand { get; private set; }
        public DelegateCommand SaveBoxsCommand { get; private set; }
        public DelegateCommand CheckConfirmCommand { get; private set; }
        public DelegateCommand CheckBoxsQuickCommand { get; private set; }
        public DelegateCommand ScanBoxCommand { get; private set; }
        public DelegateCommand ScanSKUCommand { get; private set; }

        public DelegateCommand EditSkuNumCommand { get; private set; }
        public DelegateCommand ExportDataCommand { get; private set; }
        public DelegateCommand ExportPreDataCommand { get; private set; }
        public DelegateCommand PrintSkuCommand { get; private set; }
        public DelegateCommand PrintWlmsPackingCommand { get; private set; }

        /// <summary>
        /// Defaults to true. While true, QueryOrderByBoxNum rejects a channel-type "1" box whose
        /// order departure does not contain the current organization name, unless TypeMode is
        /// "AutoAdd".
        /// </summary>
        private bool _isCheck = true;
        public bool IsCheck { get { return _isCheck; } set { _isCheck = value; RaisePropertyChanged("IsCheck"); } }

        /// <summary>
        /// 扫描次数
        /// </summary>
        private int? _scanCount;
        /// <summary>
        /// Counts SKU scans since the last accepted box or save. It starts as null: ScanSKU turns
        /// null into 0 and then adds one, and a successful box scan or save sets it back to 0.
        /// ScanBox refuses a new box while the count is above zero, warns, and resets it. Example:
        /// scan a box, then 3 SKUs (count 3), then another box; that box is refused and the count
        /// drops to 0, so a second scan of the same box is accepted.
        /// </summary>
        public int? ScanCount
        {
            get { return _scanCount; }
            set { _scanCount = value; RaisePropertyChanged("ScanCount"); }
        }
        /// <summary>
        /// Loaded once in the constructor. It supplies the spoken and displayed texts (CheckIn,
        /// Bagging and Exception entries) that TipAndSpeech and Speech.SpeakAsync use.
        /// </summary>
        private SpeechSettingModel _speechSettingModel;
        public SpeechSettingModel SpeechSettingModel { get { return _speechSettingModel; } set { _speechSettingModel = value; RaisePropertyChanged("SpeechSettingModel"); } }

        private string _checkOkStatus = "";
        public string CheckOkStatus { get { return _checkOkStatus; } set { _checkOkStatus = value; RaisePropertyChanged("CheckOkStatus"); } }

        /// <summary>
        /// Set once in the constructor from a language resource so the input box shows a box-number
        /// prompt.
        /// </summary>
        private string _scanHintInfo;
        public string ScanHintInfo
        {
            get { return _scanHintInfo; }
            set
            {
                _scanHintInfo = value;
                RaisePropertyChanged("ScanHintInfo");
            }
        }


        private string _selectionFormat;
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }

        /// <summary>
        /// Holds a VisibilityModel constant rather than a Visibility value. The constructor starts
        /// it collapsed and makes it visible only when the user has the check-confirmation
        /// permission; IsHiddenSaveBoxsCommand below works the same way for the check-box
        /// permission.
        /// </summary>
        private string _isHiddenCheckConfirmCommand;
        public string IsHiddenCheckConfirmCommand
        {
            get
            {
                return _isHiddenCheckConfirmCommand;
            }
            set
            {
                _isHiddenCheckConfirmCommand = value;
                RaisePropertyChanged("IsHiddenCheckConfirmCommand");
            }
        }

        private string _isHiddenSaveBoxsCommand;
        public string IsHiddenSaveBoxsCommand
        {
            get
            {
                return _isHiddenSaveBoxsCommand;
            }
            set
            {
                _isHiddenSaveBoxsCommand = value;
                RaisePropertyChanged("IsHiddenSaveBoxsCommand");
            }
        }


        /// <summary>
        /// Either "AutoAdd" or empty or null. "AutoAdd" skips the packing-list existence check in
        /// checkIsBoxNum and the departure check in QueryOrderByBoxNum. It also makes
        /// QueryItemSkuByBoxId fill TemporarySKU from pre-packing cargo and makes SaveBoxs post one
        /// request per box. It is set by AutoAdd and ImportPrePackingList, and cleared by a
        /// confirmed CheckConfirm and by a successful save.
        /// </summary>
        private string _typeMode;
        public string TypeMode
        {
            get { return _typeMode; }
            set
            {
                _typeMode = value;
                RaisePropertyChanged("TypeMode");
            }
        }

        /// <summary>
        /// Order number of the last saved box, copied from PresentWaybillNumber after a successful
        /// save. ScanBox compares the two: while this is null or equal, boxes load directly; when
        /// they differ, the operator is asked before switching orders.
        /// </summary>
        private string _beforeWaybillNumber;

        public string BeforeWaybillNumber
        {
            get { return _beforeWaybillNumber; }
            set
            {
                _beforeWaybillNumber = value;
                RaisePropertyChanged("BeforeWaybillNumber");
            }
        }

        /// <summary>
        /// Set by ScanBox to the order part of every box code that QueryOrderByBoxNum accepts,
        /// before the switch check.
        /// </summary>
        private string _presentWaybillNumber;

        public string PresentWaybillNumber
        {
            get { return _presentWaybillNumber; }
            set
            {
                _presentWaybillNumber = value;
                RaisePropertyChanged("PresentWaybillNumber");
            }
        }

        /// <summary>
        /// Filled together with ClientName from the CLIENT_ID and CLIENT_NAME columns of the
        /// QueryOrderByBoxNum result.
        /// </summary>
        private int? _clientId;

        public int? ClientId
        {
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged("ClientId"); }
        }

        private string _clientName;

        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; RaisePropertyChanged("ClientName"); }
        }

        /// <summary>
        /// Backing field of IsAutoAdd. It stays collapsed unless the user has the
        /// autoAddPackingList permission, which the constructor checks.
        /// </summary>
        public System.Windows.Visibility _isAutoAdd = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility IsAutoAdd
        {
            get { return _isAutoAdd; }
            set { _isAutoAdd = value; RaisePropertyChanged("IsAutoAdd"); }
        }

        /// <summary>
        /// Backing field of IsCheckBoxsQuick. The constructor always sets it to Visible.
        /// </summary>
        public System.Windows.Visibility _isCheckBoxsQuick = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility IsCheckBoxsQuick
        {
            get { return _isCheckBoxsQuick; }
            set { _isCheckBoxsQuick = value; RaisePropertyChanged("IsCheckBoxsQuick"); }
        }
        /// <summary>
        /// 订单ID
        /// </summary>
        private long? _orderId;
        /// <summary>
        /// Order of the current box, set by a successful QueryOrderByBoxNum. A failed lookup clears
        /// BoxId but leaves this value alone. QuerySkuScanData and CheckConfirm need it, and the
        /// pre-list, export and save queries put it into SQL or JSON.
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
        /// 装箱单ID
        /// </summary>
        private long? _boxId;
        /// <summary>
        /// ID of the current T_PACKING_LIST row, set by QueryOrderByBoxNum. It is cleared after a
        /// failed lookup and after a save. While it is null, ScanBoxOrSku accepts only box codes.
        /// ExportData and ExportPreData also need it.
        /// </summary>
        public long? BoxId
        {
            get { return _boxId; }
            set
            {
                _boxId = value;
                RaisePropertyChanged("BoxId");
            }
        }

        /// <summary>
        /// Box number part of the last box code. In AutoAdd mode it holds the highest box number
        /// instead, and AutoAdd and SaveBoxs loop from 1 to Convert&lt;int&gt;(BoxNum). So "3"
        /// means boxes 1, 2 and 3.
        /// </summary>
        private string _boxNum;

        public string BoxNum
        {
            get { return _boxNum; }
            set { _boxNum = value; RaisePropertyChanged("BoxNum"); }
        }

        /// <summary>
        /// Text bound to the scan input. ScanBoxOrSku reads it and clears it at once, so the next
        /// scan starts empty.
        /// </summary>
        private string _boxNumOrSku;
        public string BoxNumOrSku
        {
            get { return _boxNumOrSku; }
            set
            {
                _boxNumOrSku = value;
                RaisePropertyChanged("BoxNumOrSku");
            }
        }
        /// <summary>
        /// Staging table for several boxes in AutoAdd mode and for imported pre-packing lists. It
        /// carries BOXID and PRELISTID columns, which SkuDataTable's own layout lacks. SaveBoxs in
        /// AutoAdd mode reads PRELISTID, so that save needs rows of this shape in SkuDataTable.
        /// </summary>
        private System.Data.DataTable _temporarySKU;

        public System.Data.DataTable TemporarySKU
        {
            get { return _temporarySKU; }
            set
            {
                _temporarySKU = value;
                RaisePropertyChanged("TemporarySKU");
            }
        }
        /// <summary>
        /// Pre-packing list IDs of the current order from IsExistBox. Each row also carries a
        /// constant BOX_NUM column equal to the box number passed in.
        /// </summary>
        private System.Data.DataTable _preBoxList;

        public System.Data.DataTable PreBoxList
        {
            get { return _preBoxList; }
            set
            {
                _preBoxList = value;
                RaisePropertyChanged("PreBoxList");
            }
        }

        /// <summary>
        /// Packing lists of one order from QueryByWaybillNum (id, packing_no, orderid). SaveBoxs
        /// reloads it once for each box it posts.
        /// </summary>
        private System.Data.DataTable _forecastPackingList;

        public System.Data.DataTable ForecastPackingList
        {
            get { return _forecastPackingList; }
            set
            {
                _forecastPackingList = value;
                RaisePropertyChanged("ForecastPackingList");
            }
        }
        /// <summary>
        /// 操作消息提示
        /// </summary>
        private OperationMessage _textTip;

        /// <summary>
        /// Latest single message for the status area. TipAndSpeech replaces it on every call, while
        /// OperationMessageList keeps the history.
        /// </summary>
        public OperationMessage TextTip
        {
            get { return _textTip; }
            set { _textTip = value; RaisePropertyChanged("TextTip"); }
        }

        private string _waybillNumber;
        /// <summary>
        /// Order waybill number. It is set from the WAYBILL_NUM column by QueryOrderByBoxNum or by
        /// the AutoAdd dialog, and cleared to "" by a confirmed CheckConfirm. ImportPrePackingList,
        /// the AutoAdd branch of SaveBoxs and PrintWlmsPacking build their requests from it.
        /// </summary>
        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }
        /// <summary>
        /// 订单状态
        /// </summary>
        private int? _orderStatus;
        /// <summary>
        /// Order status from the lookup. SaveBoxs sends the order to status 12 only while this is
        /// below 12, and records 12 here once the update succeeds.
        /// </summary>
        public int? OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                _orderStatus = value;
                RaisePropertyChanged("OrderStatus");
            }
        }

        private string _referenceNo;
        public string ReferenceNo
        {
            get { return _referenceNo; }
            set
            {
                _referenceNo = value;
                RaisePropertyChanged("ReferenceNo");
            }
        }

        private Dictionary<string, Object> _orderType;
        /// <summary>
        /// Single-row result of the channel-type query in checkIsBoxNum. It becomes null when no
        /// order matches. ScanBox reads its TYPE key directly, so it relies on checkIsBoxNum having
        /// just succeeded.
        /// </summary>
        public Dictionary<string, Object> OrderType
        {
            get { return _orderType; }
            set
            {
                _orderType = value;
                RaisePropertyChanged("OrderType");
            }
        }

        private string _type;

        /// <summary>
        /// String copy of OrderType["TYPE"]. "1" and "2" choose the regexes in checkIsBoxNum, the
        /// departure check and the ScanSKU flow. A lookup that returns no row leaves the previous
        /// value in place, so a SKU scan keeps the type of the last box.
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChanged("Type"); }
        }

        private DataTable _skuDataTable;
        /// <summary>
        /// Grid rows of the current box. InitSkuItemData builds its column layout, and
        /// QueryItemSkuByBoxId replaces the whole table with query results. AutoAdd and
        /// ImportPrePackingList swap in TemporarySKU-shaped tables. SKU scans change
        /// ACTUAL_QUANTITY and WEIGHT in place.
        /// </summary>
        public DataTable SkuDataTable
        {
            get { return _skuDataTable; }
            set
            {
                _skuDataTable = value;
                RaisePropertyChanged("SkuDataTable");
            }
        }

        private DataRowView _itemSkuRow;
        /// <summary>
        /// Row selected in the grid. EditSkuNum takes its SKU and scans it again, which adds one to
        /// that row.
        /// </summary>
        public DataRowView ItemSkuRow
        {
            get
            {
                return _itemSkuRow;
            }
            set
            {
                _itemSkuRow = value;
                RaisePropertyChanged("ItemSkuRow");
            }
        }

        private Dictionary<string, object> _attributes;
        /// <summary>
        /// Order header shown next to the grid, with localized labels as keys. QueryOrderByBoxNum
        /// rebuilds it, and AutoAdd clears it. ImportPrePackingList treats null as "no box scanned
        /// yet".
        /// </summary>
        public Dictionary<string, object> Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = value;
                RaisePropertyChanged("Attributes");
            }
        }

        private ObservableCollection<OperationMessage> _operationMessageList;
        /// <summary>
        /// Message history. TipAndSpeech appends to it and then sorts it with
        /// OperationMessage.DateTimeCom.
        /// </summary>
        public ObservableCollection<OperationMessage> OperationMessageList
        {
            get { return _operationMessageList; }
            set
            {
                _operationMessageList = value;
                RaisePropertyChanged("OperationMessageList");
            }
        }

        private Dictionary<string, Dictionary<string, object>> _skuSetMap;
        /// <summary>
        /// Cache of /good/checkSku replies, keyed by the exact SKU text passed to CheckSku. It
        /// holds only successful replies. ScanSKU and ImportPrePackingList read the "weight" and
        /// "isHasWeight" values from it.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> SkuSetMap
        {
            get { return _skuSetMap; }
            set
            {
                _skuSetMap = value;
                RaisePropertyChanged("SkuSetMap");
            }
        }

        private HashSet<Dictionary<string, Object>> _skuWeighedSet;
        /// <summary>
        /// Weights entered in UpdateSkuWeightWindow during this page's life, each held as a
        /// dictionary with "sku" and "weight". checkSkuWeight scans the set for a case-insensitive
        /// SKU match before it opens the dialog again.
        /// </summary>
        public HashSet<Dictionary<string, Object>> SkuWeighedSet
        {
            get { return _skuWeighedSet; }
            set
            {
                _skuWeighedSet = value;
                RaisePropertyChanged("SkuWeighedSet");
            }
        }

        /// <summary>
        /// The setup order matters. Collections and the speech model are created before any command
        /// can run. InitSkuItemData gives SkuDataTable its columns, and the permission checks then
        /// reveal the Save and Confirm buttons.
        /// </summary>
        public CheckBoxsPageViewModel()
        {
            if (Common.UserPermition.HasPermition("autoAddPackingList"))
            {
                IsAutoAdd = Visibility.Visible;
            }
            IsCheckBoxsQuick = Visibility.Visible;
            OperationMessageList = new ObservableCollection<OperationMessage>();
            SkuSetMap = new Dictionary<string, Dictionary<string, object>>();
            SkuWeighedSet = new HashSet<Dictionary<string, object>>();
            SpeechSettingModel = Common.Utils.SerializeUtils.Get<SpeechSettingModel>();
            ScanHintInfo = Language.Get("Lang.BoxNumHintInfo");
            IsHiddenCheckConfirmCommand = VisibilityModel.COLLAPSED;
            IsHiddenSaveBoxsCommand = VisibilityModel.COLLAPSED;
            // 实例化
            QuerySkuDataCommand = new DelegateCommand(QuerySkuScanData);
            SaveBoxsCommand = new DelegateCommand(SaveBoxs);
            CheckBoxsQuickCommand = new DelegateCommand(CheckBoxsQuick);
            CheckConfirmCommand = new DelegateCommand(CheckConfirm);
            ScanBoxCommand = new DelegateCommand(ScanBoxOrSku);
            EditSkuNumCommand = new DelegateCommand(EditSkuNum);

            InitSkuItemData();
            ExportDataCommand = new DelegateCommand(ExportData);
            DeleteSKULineCommand = new DelegateCommand(DeleteSKULine);
            AddLineCommand = new DelegateCommand(AddLine);
            AutoAddCommand = new DelegateCommand(AutoAdd);
            ImportPrePackingListCommand = new DelegateCommand(ImportPrePackingList);
            DownLoadPrePackingListCommand = new DelegateCommand(DownLoadPrePakingList);
            ExportPreDataCommand = new DelegateCommand(ExportPreData);
            PrintSkuCommand = new DelegateCommand(PrintSku);
            PrintWlmsPackingCommand = new DelegateCommand(PrintWlmsPacking);

            // 用户权限初始化
            if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.CheckBox")))
            {
                IsHiddenSaveBoxsCommand = VisibilityModel.VISIBLE;
            }
            if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.CheckConfirmation")))
            {
                IsHiddenCheckConfirmCommand = VisibilityModel.VISIBLE;
            }
            // Column layout used by AutoAdd and imports. It has no PACKING_LIST_ID, unlike
            // SkuDataTable, and it adds BOXID and PRELISTID. IsSelected comes first so the grid's
            // check column stays the same in both layouts.
            TemporarySKU = new DataTable();
            TemporarySKU.Columns.AddRange(new DataColumn[] {
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("BOXID",null),
                DataColumnUtils.Create("PRELISTID",null),
                 DataColumnUtils.Create("ID",""),
                 DataColumnUtils.Create("BOX_NUM",null),
                 DataColumnUtils.Create("SKU",""),
                 DataColumnUtils.Create("NAME",""),
                 DataColumnUtils.Create("ACTUAL_QUANTITY",""),
                 DataColumnUtils.Create("WEIGHT",""),
                 DataColumnUtils.Create("QUANTITY","")}); ;
        }
        /// <summary>
        /// 自动新增
        /// </summary>
        private void AutoAdd()
        {
            // Clears the current grid and header before the dialog opens, so a cancelled dialog
            // still leaves an empty page.
            SkuDataTable.Clear();
            if (Attributes != null) { Attributes.Clear(); }
            if (TemporarySKU != null) { TemporarySKU.Clear(); }
            AutoAddWindow autoAddWindow = new AutoAddWindow();
            bool? temp = autoAddWindow.ShowDialog();
            if ((bool)temp == true)
            {
                WaybillNumber = autoAddWindow.WaybillNumber;
                BoxNum = autoAddWindow.BoxNum;
                TypeMode = "AutoAdd";
                // TypeMode is set first so the lookup skips the departure check. Box "1" is looked
                // up only to get OrderId and BoxId for the order.
                QueryOrderByBoxNum(WaybillNumber,"1");
                // Runs the pre-cargo query once per box number. Example: BoxNum "3" makes calls
                // with "1", "2" and "3". QueryItemSkuByBoxId then adds each pre-cargo line three
                // times, with forecast quantities only on the box "1" copy and zeros on the other
                // two.
                for (int i = 0; i < Common.Utils.Converter.Convert<int>(BoxNum); i++)
                {
                    QueryItemSkuByBoxId(BoxId, (i + 1).ToString());
                }
                // SkuDataTable and TemporarySKU now refer to the same table object, so clearing
                // either one clears both.
                SkuDataTable = TemporarySKU;
            }

        }
        /// <summary>
        /// 添加行
        /// </summary>
        private void AddLine()
        {
            // Duplicates the last row, including its SKU and selection flag, so several lines of
            // one SKU can be typed quickly. On an empty table it adds a row of column defaults.
            // Any failure from a column constraint is shown in a message box.
            if (SkuDataTable.Rows.Count > 0)
            {
                try
                {
                    DataRow lastRow = SkuDataTable.Rows[SkuDataTable.Rows.Count - 1];
                    SkuDataTable.Rows.Add(lastRow.ItemArray);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }

            }
            else
            {
                try
                {
                    System.Data.DataRow row = SkuDataTable.NewRow();
                    SkuDataTable.Rows.Add(row);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }

            }
        }

        /// <summary>
        /// 删除行
        /// </summary>
        public void DeleteSKULine()
        {
            // Collects the rows first and removes them afterwards, because removing rows while
            // enumerating DataTable.Rows throws. A row counts as selected when its IsSelected cell
            // equals the string "True".
            List<DataRow> deletelist = new List<DataRow>();
            foreach (DataRow item in SkuDataTable.Rows)
            {
                if (item["IsSelected"].Equals(true.ToString()))
                {
                    deletelist.Add(item);
                }
            }
            foreach (DataRow row in deletelist)
            {
                SkuDataTable.Rows.Remove(row);
            }
        }
        /// <summary>
        /// 查看扫描商品信息
        /// </summary>
        public void QuerySkuScanData()
        {
            try
            {
                // Without a looked-up order there is nothing to show, so the method returns
                // silently. The dialog's own view model loads the scan data from the OrderId
                // passed in.
                if (!OrderId.HasValue)
                {
                    return;
                }

                ChackSkuListWindow chackSkuListWindow = new ChackSkuListWindow();
                ChackSkuListWindowViewModel cSKULWVM = (chackSkuListWindow.DataContext as ChackSkuListWindowViewModel);
                cSKULWVM.OrderId = OrderId;
                chackSkuListWindow.ShowDialog();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Always speaks message. On failure, errorMeg is shown in TextTip while the history entry
        /// still records message. After each call the history is re-sorted, so its order comes from
        /// the message times, not from insertion.
        /// </summary>
        private void TipAndSpeech(string boxNumOrSku, string message, string errorMeg, bool status)
        {
            Speech.SpeakAsync(SpeechSettingModel, message);
            if (status)
            {
                TextTip = OperationMessage.SuccessMsg(boxNumOrSku, message);
                OperationMessageList.Add(OperationMessage.SuccessOperationMessage(boxNumOrSku, message));
            }
            else
            {
                TextTip = OperationMessage.ErrorMsg(boxNumOrSku, errorMeg);
                OperationMessageList.Add(OperationMessage.ErrorOperationMessage(boxNumOrSku, message));
            }
            ListSortUtil.Sort<OperationMessage>(OperationMessageList, OperationMessage.DateTimeCom);
        }
        private void TipAndSpeech(string boxNumOrSku, string message, bool status)
        {

            // Uses the same text for the spoken, displayed and logged message.
            TipAndSpeech(boxNumOrSku, message, message, status);

        }

        /// <summary>
        /// Doubles each single quote so a scanned value stays inside the quoted SQL literal it is
        /// formatted into. Null passes through unchanged. Numeric IDs such as OrderId and BoxId are
        /// formatted into SQL directly, without this.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    
        /// <summary>
        /// Checked before any box or SKU handling. ScanKeyCodeUtils maps a scanned control code to
        /// an action: 1 saves the box and 3 opens the confirmation. Any other result, including
        /// null, returns false, so the text is then treated as a box code or SKU.
        /// </summary>
        private bool Analysis(string keycode)
        {
            int? type = Utils.ScanKeyCodeUtils.AnalysisScanKeycode(keycode);
            if (type == null)
            {
                return false;
            }
            if (type == 1)
            {
                SaveBoxs();
                return true;
            }
            else if (type == 3)
            {
                CheckConfirm();
                return true;
            }
            return false;
        }
        /// <summary>
        /// 初始化包裹sku
        /// </summary>
        private void InitSkuItemData(long? packingListId = null, string boxNum = "", long? id = null, string sku = "", string name = "", int? quantity = 0, int? actualQuantity = 0, decimal? weight = null)
        {

            // Always replaces SkuDataTable with a new table, which raises a change for the grid. A
            // row is added only for a non-blank SKU. The constructor calls it with defaults, which
            // gives an empty table. UpdateSkuDataTable calls it to start a table with its first
            // scanned SKU at actual quantity 1.
            SkuDataTable = new System.Data.DataTable();
            SkuDataTable.Columns.AddRange(new DataColumn[] {
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("PACKING_LIST_ID",null),
                DataColumnUtils.Create("BOX_NUM",""),
                DataColumnUtils.Create("ID",null),
                DataColumnUtils.Create("SKU",""),
                DataColumnUtils.Create("NAME",""),
                DataColumnUtils.Create("QUANTITY",null),
                DataColumnUtils.Create("ACTUAL_QUANTITY",null),
                DataColumnUtils.Create("WEIGHT",null) });
            if (!string.IsNullOrWhiteSpace(sku))
            {
                System.Data.DataRow row = SkuDataTable.NewRow();
                row["PACKING_LIST_ID"] = packingListId;
                row["BOX_NUM"] = boxNum;
                row["ID"] = id;
                row["SKU"] = sku;
                row["NAME"] = name;
                row["QUANTITY"] = quantity;
                row["ACTUAL_QUANTITY"] = actualQuantity;
                row["WEIGHT"] = weight;
                SkuDataTable.Rows.Add(row);
            }
        }
        /// <summary>
        /// 下载箱单
        /// </summary>
        public void DownloadPackingList()
        {
            try
            {
                // A table with no columns means SkuDataTable was never built, which is reported as
                // an empty query. The export maps a box-number, SKU and forecast-quantity header
                // onto the named columns.
                if (SkuDataTable == null || SkuDataTable.Columns.Count == 0)
                {
                    TipAndSpeech("", Language.Get("Lang.QueryEmpty"), false);
                    return;
                }
                List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>
                {
                    new ExcelGridTextColumn(Language.Get("Lang.BoxNum"),"BOX_NUM"),
                    new ExcelGridTextColumn(Language.Get("Lang.SKU"),"SKU"),
                    new ExcelGridTextColumn(Language.Get("Lang.ForecastQuantity"),"quantity")
                };
                ExportUtils.ToExcel(SkuDataTable, columns, Language.Get("Lang.BoxsInf"));
            }
            catch (Exception e)
            {
                TipAndSpeech("", Language.Get("Lang.Error"), e.Message, false);
            }
        }


        /// <summary>
        /// 箱单快速复核
        /// </summary>
        public void CheckBoxsQuick()
        {
            // Opens the quick-check dialog modally. It passes no state and reads none back.
            CheckBoxsQuickPage checkBoxsQuickPage = new CheckBoxsQuickPage();
            checkBoxsQuickPage.ShowDialog();
        }

        /// <summary>
        /// 再次称重
        /// </summary>
        public void CheckConfirm()
        {
            try
            {
                if (!OrderId.HasValue)
                {
                    TipAndSpeech("", Language.Get("Lang.Msg.WeightOrderMsg3"), false);
                    return;
                }
                // The confirmation dialog loads the order itself from OrderId. AutoAdd mode is
                // passed on so the dialog can treat an automatically added order differently.
                ConfirmationOrderWindow confirmationOrderWindow = new ConfirmationOrderWindow();
                ConfirmationOrderWindowViewModel cowVM = (confirmationOrderWindow.DataContext as ConfirmationOrderWindowViewModel);
                cowVM.OrderId = this.OrderId;
                if (TypeMode == "AutoAdd")
                {
                    cowVM.TypeMode = "AutoAdd";
                }
                bool? temp = confirmationOrderWindow.ShowDialog();
                if ((bool)temp == true)
                {
                    WaybillNumber = "";
                    // the confirmed order ends the automatic-add mode of this page
                    TypeMode = "";
                }
            }
            catch (Exception e)
            {
                TipAndSpeech("", Language.Get("Lang.Error"), e.Message, false);
            }
        }
        /// <summary>
        /// 扫描箱单号或SKU
        /// </summary>
        private void ScanBoxOrSku()
        {
            // Routes one scan. Control codes come first. With no current box, only a box code is
            // accepted. With a box open, a box code switches boxes and anything else counts as a
            // SKU. checkIsBoxNum queries the database on every scan, so even a SKU scan first goes
            // through the channel-type lookup.
            if (string.IsNullOrEmpty(BoxNumOrSku))
            {
                return;
            }
            // Trimmed and upper-cased, so later comparisons and the SQL UPPER() matches see the
            // same form. Example: " jntf123456789-2 " becomes "JNTF123456789-2".
            string boxNumOrSku = BoxNumOrSku.Trim().ToUpper();
            BoxNumOrSku = "";
            if (Analysis(boxNumOrSku))
            {
                return;
            }
            if (!BoxId.HasValue)
            {
                if (!checkIsBoxNum(boxNumOrSku))
                {
                    TipAndSpeech(boxNumOrSku, SpeechSettingModel.CheckIn.OrderBoxNumRequired, false);
                    return;
                }
                ScanBox(boxNumOrSku);
            }
            else if (checkIsBoxNum(boxNumOrSku))
            {
                ScanBox(boxNumOrSku);
            }
            else
            {
                ScanSKU(boxNumOrSku, BoxNum);
            }
        }
        /// <summary>
        /// Matches text that starts with the fixed prefix, at least nine digits, a hyphen and one
        /// to four digits. Matches is not anchored at the end, so trailing characters after the box
        /// number still pass. A regex failure is reported and gives false.
        /// </summary>
        private bool CheckIsTelrebexBoxNum(string boxNumOrSku)
        {
            try
            {
                Regex reg = new Regex("^JNTF[0-9]{9,}-[0-9]{1,4}");
                if (reg.Matches(boxNumOrSku).Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                TipAndSpeech("", Language.Get("Lang.Error"), ex.Message, false);
                return false;
            }
        }
        private bool checkIsBoxNum(string boxNumOrSku)
        {
            // The text before the first hyphen is taken as the waybill number, and the product
            // channel of that order gives the type. The channel lookup matches WAYBILL_NUM only,
            // so a scan that starts with a reference or tracking number, or a plain SKU, finds no
            // row and returns false.
            string waybill = boxNumOrSku.Split('-')[0];
            string type = @" SELECT PC.type FROM t_product_channel PC where
                                          PC.code = (SELECT t.express_model_code FROM T_ORDER t 
                                        WHERE T.WAYBILL_NUM = '" + EscapeSql(waybill) + "')";
            OrderType = DataRequest.QueryDictionary(type);
            if (null == OrderType)
            {
                return false;
            }
            // The TYPE value sets Type here, so it changes even when the format check below fails.
            Type = OrderType["TYPE"].ToString();

            if (OrderType != null)
            {
                if (Type == "1")
                {
                    try
                    {
                        // Channel type "1": the fixed prefix, one or more digits, a hyphen and one
                        // to four digits. The check is on format only; whether that box exists is
                        // left to ScanBox.
                        Regex reg = new Regex("^JNTF[0-9]{1,}-[0-9]{1,4}");
                        if (reg.Matches(boxNumOrSku).Count > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        TipAndSpeech("", Language.Get("Lang.Error"), ex.Message, false);
                        return false;
                    }
                }
                else if (Type == "2")
                {
                    try
                    {
                        // Channel type "2": two letters, at least two letters or digits, two
                        // letters, a hyphen and one to four digits. Example: "AB12CD-3" matches as
                        // AB, 12, CD and box 3. The hyphen guaranteed by the pattern is what makes
                        // arr[1] below always present.
                        Regex reg = new Regex("^[A-Za-z]{2}[A-Za-z0-9]{2,}[A-Za-z]{2}-[0-9]{1,4}");
                        if (reg.Matches(boxNumOrSku).Count > 0)
                        {
                            string[] arr = Regex.Split(boxNumOrSku.Trim().ToUpper(), "-", RegexOptions.IgnoreCase);
                            string wayBillNumOrReferNum = Common.Utils.Converter.Convert<string>(string.IsNullOrEmpty(arr[0]) ? "" : arr[0]);
                            string orderBoxNum = Common.Utils.Converter.Convert<string>(string.IsNullOrEmpty(arr[1]) ? "" : arr[1]);
                            string packngNoSql = string.Format(@"SELECT   PL.ID
                                                FROM T_PACKING_LIST PL
                                                  LEFT JOIN T_ORDER O
                                                    ON O.ID = PL.ORDER_ID
                                                 WHERE 1 = 1
                                                   AND (UPPER(O.REFER_NUM) = '{0}' OR UPPER(O.WAYBILL_NUM) = '{0}'  
                                                        OR UPPER(O.TRACKING_NUM) = '{0}') 
                                                    AND UPPER(PL.PACKING_NO) = '{1}'
                                        ", EscapeSql(wayBillNumOrReferNum), EscapeSql(orderBoxNum));
                            // Checks whether the packing list already exists, matching the order
                            // by reference, waybill or tracking number. Outside AutoAdd mode a
                            // missing one is handed to IsAutoAddPackingNo, and its result becomes
                            // the answer.
                            Dictionary<string, object> result = DataRequest.QueryDictionary(packngNoSql, null, true);
                            // 自动添加装箱单功能将忽略检查是否已经存在出仓单中
                            if (TypeMode != "AutoAdd")
                            {
                                // 检查是否已经存在出仓单中
                                if (result == null || !Common.Utils.Converter.Convert<long?>(result["ID"]).HasValue)
                                {
                                    // 自动新增
                                    return IsAutoAddPackingNo(wayBillNumOrReferNum, orderBoxNum);
                                }
                            }
                            return true;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        TipAndSpeech("", Language.Get("Lang.Error"), ex.Message, false);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        
        private void ScanTelrebexBox(string boxnum)
        {
        }

        /// <summary>
        /// 扫描箱单号
        /// </summary>
        /// <param name="boxnum"></param>
        private void ScanBox(string boxnum)
        {
            // Reads the type from OrderType, which checkIsBoxNum filled just before. The two
            // branches differ in three ways. Type "1" sets BoxNum before the lookup, so even a
            // failed box changes it, and it swallows exceptions silently. The other branch sets
            // BoxNum only once the box is accepted, and it reports exceptions as a box-number
            // error.
            if (OrderType["TYPE"].ToString() == "1")
            {
                try
                {
                    // A new box is refused while SKU scans are pending. The warning resets the
                    // count, so scanning the same box again goes through.
                    if (ScanCount != null && ScanCount > 0)
                    {
                        TipAndSpeech("", Language.Get("Lang.Msg.CheckOrderMsg12"), Language.Get("Lang.Msg.CheckOrderMsg13"), false);
                        ScanCount = 0;
                        return;
                    }
                    //检查扫描箱单号格式
                    if (string.IsNullOrEmpty(boxnum))
                    {
                        return;
                    }
                    string wayBillNumOrReferNum = "";
                    string orderBoxNum = "";
                    // The code must split into exactly two parts. Example: "JNTF123456789-2" gives
                    // order "JNTF123456789" and box "2". "A-B-C" gives three parts, which leaves
                    // both strings empty and produces the box-not-found message.
                    string[] arr = Regex.Split(boxnum.Trim().ToUpper(), "-", RegexOptions.IgnoreCase);

                    if (arr.Length == 2)
                    {
                        wayBillNumOrReferNum = Common.Utils.Converter.Convert<string>(string.IsNullOrEmpty(arr[0]) ? "" : arr[0]);
                        orderBoxNum = Common.Utils.Converter.Convert<string>(string.IsNullOrEmpty(arr[1]) ? "" : arr[1]);
                    }

                    if (string.IsNullOrEmpty(orderBoxNum) || string.IsNullOrEmpty(wayBillNumOrReferNum))
                    {
                        TipAndSpeech(boxnum, Language.Get("Lang.Msg.CheckOrderMsg1"), false);
                        return;
                    }
                    //快件查询
                    BoxNum = orderBoxNum;
                    // The lookup sets OrderId, BoxId and Attributes for the new box before the
                    // switch check below runs.
                    if (QueryOrderByBoxNum(wayBillNumOrReferNum, orderBoxNum))
                    {
                        PresentWaybillNumber = wayBillNumOrReferNum;
                        // Null means nothing has been saved yet, and equal means the same order.
                        // Both cases load the box's cargo lines at once and reset the scan count.
                        if (BeforeWaybillNumber == null)
                        {
                            QueryItemSkuByBoxId(BoxId, orderBoxNum);
                            TipAndSpeech(boxnum, SpeechSettingModel.CheckIn.InputSuccess, true);
                            ScanCount = 0;
                        }
                        else if (PresentWaybillNumber == BeforeWaybillNumber)
                        {
                            QueryItemSkuByBoxId(BoxId, orderBoxNum);
                            TipAndSpeech(boxnum, SpeechSettingModel.CheckIn.InputSuccess, true);
                            ScanCount = 0;
                        }
                        else
                        {
                            // Another order's box needs confirmation. On Cancel no cargo lines are
                            // loaded, but OrderId, BoxId and the header have already been replaced
                            // by the lookup.
                            TipAndSpeech("", SpeechSettingModel.CheckIn.IsSwitchingNumber, false);
                            if (MessageBox.Show(Language.Get("Lang.IsSwitchingNumber"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                            {
                                QueryItemSkuByBoxId(BoxId, orderBoxNum);
                                TipAndSpeech(boxnum, SpeechSettingModel.CheckIn.InputSuccess, true);
                                ScanCount = 0;
                            }
                        }


                    }

                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    if (ScanCount != null && ScanCount > 0)
                    {
                        TipAndSpeech("", Language.Get("Lang.Msg.CheckOrderMsg12"), Language.Get("Lang.Msg.CheckOrderMsg13"), false);
                        ScanCount = 0;
                        return;
                    }
                    //检查扫描箱单号格式
                    if (string.IsNullOrEmpty(boxnum))
                    {
                        return;
                    }
                    string wayBillNumOrReferNum = "";
                    string orderBoxNum = "";
                    string[] arr = Regex.Split(boxnum.Trim().ToUpper(), "-", RegexOptions.IgnoreCase);

                    if (arr.Length == 2)
                    {
                        wayBillNumOrReferNum = Common.Utils.Converter.Convert<string>(string.IsNullOrEmpty(arr[0]) ? "" : arr[0]);
                        orderBoxNum = Common.Utils.Converter.Convert<string>(string.IsNullOrEmpty(arr[1]) ? "" : arr[1]);
                    }

                    if (string.IsNullOrEmpty(orderBoxNum) || string.IsNullOrEmpty(wayBillNumOrReferNum))
                    {
                        TipAndSpeech(boxnum, Language.Get("Lang.Msg.CheckOrderMsg1"), false);
                        return;
                    }
                    //快件查询
                    if (QueryOrderByBoxNum(wayBillNumOrReferNum, orderBoxNum))
                    {
                        // Unlike the type "1" branch, BoxNum changes only in the accepted cases
                        // below, so a cancelled switch keeps the previous box number.
                        PresentWaybillNumber = wayBillNumOrReferNum;
                        if (BeforeWaybillNumber == null)
                        {
                            BoxNum = orderBoxNum;
                            QueryItemSkuByBoxId(BoxId, orderBoxNum);
                            TipAndSpeech(boxnum, SpeechSettingModel.CheckIn.InputSuccess, true);
                            ScanCount = 0;
                        }
                        else if (PresentWaybillNumber == BeforeWaybillNumber)
                        {
                            BoxNum = orderBoxNum;
                            QueryItemSkuByBoxId(BoxId, orderBoxNum);
                            TipAndSpeech(boxnum, SpeechSettingModel.CheckIn.InputSuccess, true);
                            ScanCount = 0;
                        }
                        else
                        {
                            TipAndSpeech("", SpeechSettingModel.CheckIn.IsSwitchingNumber, false);
                            if (MessageBox.Show(Language.Get("Lang.IsSwitchingNumber"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                            {
                                BoxNum = orderBoxNum;
                                QueryItemSkuByBoxId(BoxId, orderBoxNum);
                                TipAndSpeech(boxnum, SpeechSettingModel.CheckIn.InputSuccess, true);
                                ScanCount = 0;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while handling a type "2" box is reported as a missing or
                    // invalid box number for the scanned text.
                    TipAndSpeech(boxnum, SpeechSettingModel.CheckIn.OrderBoxNumRequired, false);
                }
            }
        }
        /// <summary>
        /// 跟检箱号Ordeid
        /// </summary>
        /// <returns></returns>
        private DataTable QueryByWaybillNum(string waybillNum)
        {
            // The left join returns one row per packing list of the order. An order with no
            // packing lists still gives one row, with null id and packing_no. The result is also
            // kept in ForecastPackingList.
            String sql = String.Format(@"SELECT p.id,p.packing_no,o.id as orderid FROM t_order o left join t_packing_list p  on  p.order_id=o.id where o.waybill_num='{0}'", EscapeSql(waybillNum));
            ForecastPackingList = DataRequest.Query(sql);
            return ForecastPackingList;
        }
        /// <summary>
        /// 通过箱号查询订单
        /// </summary>
        /// <param name="waybillNumOrReferNum">订单运单号</param>
        /// <param name="boxNum">箱号</param>
        /// <returns>单据状态，是否成功扫描条码</returns>
        private bool QueryOrderByBoxNum(string waybillNumOrReferNum, string boxNum)
        {
            // Finds the box by packing number together with the order's reference, waybill or
            // tracking number, all compared upper-cased. The second placeholder is filled with an
            // empty string, so it adds no condition. The third argument of QueryDictionary is
            // passed as true.
            string sql = String.Format(@"SELECT   PL.ID,
                                                   PL.ORDER_ID,
                                                   PL.PACKING_NO,
                                                   PL.WEIGHT,
                                                   PL.LENGTH,
                                                   PL.WIDTH,
                                                   PL.HEIGHT,
                                                   PL.ACTUAL_WEIGHT,
                                                   PL.ACTUAL_LENGTH,
                                                   PL.ACTUAL_WIDTH,
                                                   PL.STATUS AS BOX_STATUS,
                                                   PL.CREATE_USER,
                                                   PL.CREATE_DATE,
                                                   PL.MODIFY_USER,
                                                   PL.MODIFY_DATE,
                                                   PL.ACTUAL_HEIGHT,
                                                   C.NAME AS CLIENT_NAME,
                                                   C.ID AS CLIENT_ID,
                                                   O.DEPARTURE,
                                                   O.REFER_NUM,
                                                   O.TELREBEX_WAREHOUSING_CODE,
                                                   O.EXPRESS_MODEL_CODE AS PRODUCT_CHANNEL_CODE,
                                                   O.DES,
                                                   O.PIECES AS ORDER_PIECES,
                                                   O.WEIGHT AS ORDER_WEIGHT,
                                                   O.VOLUME,
                                                   O.TOTAL_AMOUNT,
                                                   O.CREATE_DATE AS ORDER_CREATE_DATE,
                                                   O.MODIFY_DATE AS ORDER_MODIFY_DATE,
                                                   O.STATUS AS ORDER_STATUS,
                                                   O.MEMO,
                                                   O.MANAGER_NAME,
                                                   O.WAYBILL_NUM,
                                                   O.TELREBEX_NUM,
                                                   O.DES_TYPE,
                                                   O.OUT_DATE
                                                  FROM T_PACKING_LIST PL
                                                  LEFT JOIN T_ORDER O
                                                    ON O.ID = PL.ORDER_ID
                                                  LEFT JOIN T_CLIENT C
                                                    ON C.ID = O.CLIENT_ID
                                                 WHERE 1 = 1
                                                   AND (UPPER(O.REFER_NUM) = '{0}' OR UPPER(O.WAYBILL_NUM) = '{0}'
                                                  {1}
                                                        OR UPPER(O.TRACKING_NUM) = '{0}'
    ) AND UPPER(PL.PACKING_NO) = '{2}' ", EscapeSql(waybillNumOrReferNum), "", EscapeSql(boxNum));
            Dictionary<string, object> result = DataRequest.QueryDictionary(sql, null, true);
            // A missing row or a row without ORDER_ID is reported against the scanned code and
            // clears BoxId. OrderId and the header keep their previous values.
            if (result == null || !Common.Utils.Converter.Convert<long?>(result["ORDER_ID"]).HasValue)
            {
                TipAndSpeech(waybillNumOrReferNum + "-" + boxNum, Language.Get("Lang.Msg.CheckOrderMsg1"), false);
                BoxId = default(long?);
                return false;
            }
            if (IsCheck)
            {
                string strDeparture = Common.Utils.Converter.Convert<string>(result["DEPARTURE"]);
                // 自动新增包装清单，跳过出发地判断
                if (TypeMode != "AutoAdd") 
                { 
                    // Only channel type "1" boxes are checked. The order's DEPARTURE text must
                    // contain the OrganizationName value from the application properties. A
                    // rejected box returns false without clearing BoxId or OrderId.
                    if (Type == "1" && !strDeparture.Contains(Application.Current.Properties["OrganizationName"].ToString()))
                    {
                        TipAndSpeech(waybillNumOrReferNum + "-" + boxNum, Language.Get("Lang.Msg.SiteDoesNotSupport"), false);
                        return false;
                    }
                }
            }
            // All current-box state is taken from the one result row, so OrderId, BoxId, client,
            // waybill and status always describe the same box.
            OrderId = Common.Utils.Converter.Convert<long?>(result["ORDER_ID"]);
            BoxId = Common.Utils.Converter.Convert<long?>(result["ID"]);
            ClientId = Common.Utils.Converter.Convert<int?>(result["CLIENT_ID"]);
            ClientName = Common.Utils.Converter.Convert<string>(result["CLIENT_NAME"]);
            WaybillNumber = Common.Utils.Converter.Convert<string>(result["WAYBILL_NUM"]);
            OrderStatus = Common.Utils.Converter.Convert<int?>(result["ORDER_STATUS"]);
            DateTime? createDate = Common.Utils.Converter.Convert<DateTime?>(result["ORDER_CREATE_DATE"]);
            string createDateStr = "";
            if (createDate.HasValue)
            {
                createDateStr = createDate.Value.ToString("yyyy-MM-dd HH:mm");
            }
            int? desType = Common.Utils.Converter.Convert<int?>(result["DES_TYPE"]);
            // Rebuilt on each successful lookup. The destination type is shown through the
            // resource key Lang.Enum.DesType plus its number, and a missing creation date shows as
            // an empty string.
            Dictionary<string, object> attributes = new Dictionary<string, object>
                {
                 {  Language.Get("Lang.WaybillNumber"), Common.Utils.Converter.Convert<string>(result["WAYBILL_NUM"])},
                 {  Language.Get("Lang.AmazonTelrebexNum"), Common.Utils.Converter.Convert<string>(result["TELREBEX_NUM"])},
				 { Language.Get("Lang.Client"), Common.Utils.Converter.Convert<string>(result["CLIENT_NAME"]) },
                  { Language.Get("Lang.StartStation"), Common.Utils.Converter.Convert<string>(result["DEPARTURE"]) },
                  { Language.Get("Lang.DesCoutry"), Common.Utils.Converter.Convert<string>(result["DES"]) },
                  {  Language.Get("Lang.DesType"), desType.HasValue ?  Data.Language.Get("Lang.Enum.DesType."+desType):"" },
                  {  Language.Get("Lang.TotalDeclarePrice"),Common.Utils.Converter.Convert<decimal?>(result["TOTAL_AMOUNT"]) },
                  {  Language.Get("Lang.PreWeight2"),Common.Utils.Converter.Convert<decimal?>(result["ORDER_WEIGHT"]) },
                  {  Language.Get("Lang.PreVolume"),Common.Utils.Converter.Convert<decimal?>(result["VOLUME"]) },
                  {  Language.Get("Lang.PrePieces"),Common.Utils.Converter.Convert<int?>(result["ORDER_PIECES"]) },
                  {  Language.Get("Lang.ForecastDate"),  createDateStr}

                };
            Attributes = attributes;
            return true;
        }

        /// <summary>
        /// Creates a missing packing list for an existing order. A blank order number, a missing
        /// order or any exception gives false. A blank packing number gives true without creating
        /// anything.
        /// </summary>
        private bool IsAutoAddPackingNo(string num, string packingNo)
        {
            if (string.IsNullOrWhiteSpace(num))
            {
                return false;
            }
            try
            {
                string sql = String.Format(@"SELECT O.ID
                                                    FROM T_ORDER O
                                                    WHERE 1 = 1
                                                   AND(UPPER(O.REFER_NUM) = '{0}'
                                                        OR UPPER(O.WAYBILL_NUM) = '{0}'
                                                        OR UPPER(O.TRACKING_NUM) = '{0}' )", EscapeSql(num));
                Dictionary<string, object> result = DataRequest.QueryDictionary(sql, null, true);
                if (result == null || !Common.Utils.Converter.Convert<long?>(result["ID"]).HasValue)
                {
                    return false;
                }
                long? orderId = Common.Utils.Converter.Convert<long?>(result["ID"] == null ? null : result["ID"]);
                if (!string.IsNullOrWhiteSpace(packingNo))
                {
                    // Only the order ID and packing number are passed; the other arguments are
                    // null.
                    bool isSuccess = AutoAddOrderWindowViewModel.AutoAddTelrebexOrder(orderId, null, null, null, null, null, packingNo);
                    if (isSuccess)
                    {
                        // Success is announced with status false, so it appears in the error style
                        // of TextTip and the history.
                        TipAndSpeech(num + "-" + packingNo, SpeechSettingModel.CheckIn.IsAutoAddOrderPackingNo, SpeechSettingModel.CheckIn.IsAutoAddOrderPackingNo, false);
                        return true;
                    }
                    else { return false; }
                }
                else
                {
                    return true;
                }


            }
            catch (Exception)
            {
                return false;
            }
        }

        private void IsExistBox(long?boxId,string boxNum)
        {
            // A null box ID is reported as a missing box. Otherwise the box ID itself is not used:
            // the query selects every pre-packing list of OrderId and stamps each row with the
            // same BOX_NUM value and an unselected IsSelected column.
            if (!boxId.HasValue)
            {
                TipAndSpeech("", Language.Get("Lang.Msg.CheckOrderMsg2"), false);
                return;
            }
            string preBoxId = string.Format(@"select t.id as prelistid from t_cargo_pre c,T_PACKING_LIST_PRE t where c.packing_list_id=t.id
                                and t.order_id = '{0}' group by t.id", OrderId);
            PreBoxList = DataRequest.Query(preBoxId, DataColumnUtils.Create("BOX_NUM",boxNum), DataColumnUtils.IsSelectedDefaultFalse);
            
        }
        /// <summary>
        /// 通过箱号查询SKU
        /// </summary>
        /// <param name="boxId">箱号ID</param>
        /// <returns>操作状态</returns>
        private void QueryItemSkuByBoxId(long? boxId,string boxNum)
        {
            if (!boxId.HasValue)
            {
                TipAndSpeech("", Language.Get("Lang.Msg.CheckOrderMsg2"), false);
                return;
            }
            // Cargo lines of one packing list. nvl turns missing quantities into 0, so later
            // increments start from a number.
            string sql = String.Format(@"select c.id,
                                               c.packing_list_id,
                                               c.sku,
                                               c.name,
                                               c.weight,
                                               nvl(c.quantity,0) as quantity,
                                               nvl(c.actual_quantity,0)as actual_quantity
                                          from t_cargo c
                                         where c.packing_list_id =  '{0}'", boxId);
            // In AutoAdd mode the pre-cargo of the whole order is summed per SKU, weight and
            // pre-list, and appended to TemporarySKU instead of replacing SkuDataTable.
            if (TypeMode== "AutoAdd")
            {
                string preSql = string.Format(@"select sum(c.quantity) as quantity,t.id as prelistid,c.sku,c.weight from t_cargo_pre c,T_PACKING_LIST_PRE t where c.packing_list_id=t.id
                                and t.order_id = '{0}' group by c.sku,c.name,c.weight,t.id", OrderId);
                DataTable package = DataRequest.Query(preSql,DataColumnUtils.Create("BOX_NUM",boxNum), DataColumnUtils.IsSelectedDefaultFalse);
                foreach (DataRow item in package.Rows)
                {
                    // Only box "1" carries the forecast quantity, used as both expected and
                    // actual, plus its pre-list ID. Every other box number gets zero quantities
                    // and no PRELISTID, so forecast totals are not repeated across boxes.
                    if (item["BOX_NUM"].ToString() == "1")
                    {
                        DataRow row = TemporarySKU.NewRow();
                        row["BOX_NUM"] = item["BOX_NUM"].ToString();
                        row["BOXID"] = BoxId;
                        row["SKU"] = item["SKU"].ToString();
                        row["ACTUAL_QUANTITY"] = item["QUANTITY"].ToString();
                        row["WEIGHT"] = item["WEIGHT"].ToString();
                        row["QUANTITY"] = item["QUANTITY"].ToString();
                        row["PRELISTID"] = item["PRELISTID"].ToString();
                        TemporarySKU.Rows.Add(row);
                    }
                    else
                    {
                        DataRow row = TemporarySKU.NewRow();
                        row["BOXID"] = BoxId;
                        row["BOX_NUM"] = item["BOX_NUM"].ToString();
                        row["SKU"] = item["SKU"].ToString();
                        row["ACTUAL_QUANTITY"] = 0;
                        row["WEIGHT"] = item["WEIGHT"].ToString();
                        row["QUANTITY"] = 0;
                        TemporarySKU.Rows.Add(row);
                    }
                }
            }
            else
            {
                // Replaces the grid with the box's cargo. A constant BOX_NUM column and an
                // unselected IsSelected column are added to every row.
                SkuDataTable = DataRequest.Query(sql, DataColumnUtils.Create("BOX_NUM",boxNum), DataColumnUtils.IsSelectedDefaultFalse);
                
            }
            
        }
        private void ScanTelrebexSKU(string boxId, string sku)
        {
        }


        /// <summary>
        /// Counting for channel type "1", where no weight is asked for. Matching is
        /// case-insensitive, and the first matching row gains one.
        /// </summary>
        private bool UpdateTelrebexSkuDataTable(string sku)
        {
            if (SkuDataTable != null && SkuDataTable.Rows.Count > 0)
            {
                foreach (DataRow row in SkuDataTable.Rows)
                {
                    string tmpSku = Common.Utils.Converter.Convert<string>(row["SKU"]);
                    if (!string.IsNullOrWhiteSpace(tmpSku) && sku.ToUpper().Equals(tmpSku.ToUpper()))
                    {
                        int? actualQuantity = Common.Utils.Converter.Convert<int?>(row["ACTUAL_QUANTITY"]);
                        // A null count stays null. Example: 4 becomes 5.
                        actualQuantity = actualQuantity == null ? null : actualQuantity + 1;
                        row["ACTUAL_QUANTITY"] = actualQuantity;
                        TipAndSpeech(sku, SpeechSettingModel.CheckIn.InputSuccess, true);
                        return true;
                    }
                }
                // An unknown SKU becomes a new line with ID 0, expected quantity 0 and actual
                // quantity 1, announced as a new SKU.
                DataRow newRow = SkuDataTable.NewRow();
                newRow["PACKING_LIST_ID"] = Common.Utils.Converter.Convert<long?>(BoxId);
                newRow["BOX_NUM"] = BoxNum;
                newRow["ID"] = Common.Utils.Converter.Convert<long?>(0);
                newRow["SKU"] = sku;
                newRow["NAME"] = "";
                newRow["QUANTITY"] = Common.Utils.Converter.Convert<int?>(0);
                newRow["ACTUAL_QUANTITY"] = 1;
                SkuDataTable.Rows.Add(newRow);
                TipAndSpeech(sku, SpeechSettingModel.CheckIn.NewSku, true);
                return true;
            }
            else
            {
                // An empty table gets the same kind of line, but with an empty ID and weight and
                // without any announcement.
                DataRow newRow = SkuDataTable.NewRow();
                newRow["PACKING_LIST_ID"] = Common.Utils.Converter.Convert<long?>(BoxId);
                newRow["BOX_NUM"] = BoxNum;
                newRow["ID"] = "";
                newRow["SKU"] = sku;
                newRow["NAME"] = "";
                newRow["QUANTITY"] = Common.Utils.Converter.Convert<int?>(0);
                newRow["ACTUAL_QUANTITY"] = 1;
                newRow["WEIGHT"] = "";
                SkuDataTable.Rows.Add(newRow);
                return true;
            }

        }

        /// <summary>
		/// 扫描SKU
		/// </summary>
		/// <param name="sku">sku/FNSKU</param>
		/// <param name="boxNum">箱子编号</param>
		public void ScanSKU(string sku, string boxNum)
        {
            // Type "1" counts the scan without any SKU master check. The cargo query only decides
            // which of two identical branches runs, so both outcomes update the table and count
            // the scan the same way.
            if (Type == "1")
            {
                string sql = String.Format(@"select c.id,
                                               c.packing_list_id,
                                               c.sku,
                                               c.name,
                                               c.weight,
                                               nvl(c.quantity,0) as quantity,
                                               nvl(c.actual_quantity,0)as actual_quantity
                                          from t_cargo c
                                         where c.packing_list_id =  '{0}'", BoxId);
                if (DataRequest.Query(sql) != null)
                {
                    UpdateTelrebexSkuDataTable(sku);
                    //如果没有扫描次数记录则新建
                    if (!ScanCount.HasValue)
                    {
                        ScanCount = 0;
                    }
                    ScanCount = ScanCount == null ? null : ScanCount + 1;
                }
                else
                {
                    UpdateTelrebexSkuDataTable(sku);
                    //如果没有扫描次数记录则新建
                    if (!ScanCount.HasValue)
                    {
                        ScanCount = 0;
                    }
                    ScanCount = ScanCount == null ? null : ScanCount + 1;
                }
            }
            else
            {
                // Other channel types need a SKU known to the server. Its cached weight decides
                // whether the operator must weigh it first.
                if (!CheckSku(sku))
                {
                    TipAndSpeech(sku, SpeechSettingModel.CheckIn.SkuNoExist, false);
                    return;
                }
                Dictionary<string, object> skuSettingMap = SkuSetMap[sku];
                decimal? weight = Common.Utils.Converter.Convert<decimal?>(skuSettingMap["weight"]);
                int? isHasWeight = Common.Utils.Converter.Convert<int?>(skuSettingMap["isHasWeight"]);
                // Weighing is asked for when the weight is missing or not positive, or when
                // isHasWeight is 0. checkSkuWeight may return a weight remembered earlier in the
                // session instead of opening the dialog.
                if (weight == null || weight <= 0 || isHasWeight == 0)
                    weight = checkSkuWeight(sku, weight);
                UpdateSkuDataTable(sku, weight);
                //如果没有扫描次数记录则新建
                if (!ScanCount.HasValue)
                {
                    ScanCount = 0;
                }
                // A count that is still null was set to 0 just above, so the first scan gives 1.
                ScanCount = ScanCount == null ? null : ScanCount + 1;
            }
        }
        /// <summary>
        /// Re-scans the SKU of the selected row, adding one to its actual quantity through the
        /// normal ScanSKU path, including the weight check.
        /// </summary>
        private void EditSkuNum()
        {
            string scanSKU = Common.Utils.Converter.Convert<string>(ItemSkuRow["SKU"]);
            ScanSKU(scanSKU, BoxNum);
        }

        /// <summary>
        /// Same matching as UpdateTelrebexSkuDataTable, but the given weight also overwrites the
        /// line's WEIGHT on every scan. An empty or missing table is rebuilt by InitSkuItemData
        /// with this SKU as its only line.
        /// </summary>
        private bool UpdateSkuDataTable(string sku, decimal? weight)
        {
            if (SkuDataTable != null && SkuDataTable.Rows.Count > 0)
            {
                foreach (DataRow row in SkuDataTable.Rows)
                {
                    string tmpSku = Common.Utils.Converter.Convert<string>(row["SKU"]);
                    if (!string.IsNullOrWhiteSpace(tmpSku) && sku.ToUpper().Equals(tmpSku.ToUpper()))
                    {

                        int? actualQuantity = Common.Utils.Converter.Convert<int?>(row["ACTUAL_QUANTITY"]);
                        actualQuantity = actualQuantity == null ? null : actualQuantity + 1;
                        row["ACTUAL_QUANTITY"] = actualQuantity;
                        row["WEIGHT"] = weight;
                        TipAndSpeech(sku, SpeechSettingModel.CheckIn.InputSuccess, true);
                        return true;
                    }
                }
                DataRow newRow = SkuDataTable.NewRow();
                newRow["PACKING_LIST_ID"] = Common.Utils.Converter.Convert<long?>(BoxId);
                newRow["BOX_NUM"] = BoxNum;
                newRow["ID"] = Common.Utils.Converter.Convert<long?>(0);
                newRow["SKU"] = sku;
                newRow["NAME"] = "";
                newRow["QUANTITY"] = Common.Utils.Converter.Convert<int?>(0);
                newRow["ACTUAL_QUANTITY"] = 1;
                newRow["WEIGHT"] = weight;
                SkuDataTable.Rows.Add(newRow);
                TipAndSpeech(sku, SpeechSettingModel.CheckIn.NewSku, true);
                return true;
            }
            else
            {
                InitSkuItemData(BoxId, BoxNum, 0, sku, "", Common.Utils.Converter.Convert<int?>(0), Common.Utils.Converter.Convert<int?>(1), weight);
                return true;
            }
        }
        /// <summary>
        /// 保存箱子包裹Sku信息
        /// </summary>
        public void SaveBoxs()
        {
            try
            {
                // A save needs a box number and at least one line. Otherwise it is reported as a
                // save failure and nothing is posted.
                if (string.IsNullOrEmpty(BoxNum))
                {
                    TipAndSpeech("", SpeechSettingModel.CheckIn.SaveFail, false);
                    return;
                }
                if (SkuDataTable == null || SkuDataTable.Rows.Count == 0)
                {
                    TipAndSpeech(BoxNum, SpeechSettingModel.CheckIn.SaveFail, false);
                    return;
                }
                // AutoAdd mode posts one /order/checkCargoQty request per box number, from 1 to
                // BoxNum. Each request carries that box's lines and a pre-packing entry. After the
                // last box the order status may be raised.
                if (TypeMode == "AutoAdd")
                {
                    Dictionary<string, Object> postData = new Dictionary<string, Object>();
                    List<Object> cargoList = new List<object>();
                    List<Object> cargoPreList = new List<object>();
                    Dictionary<string, Object> packingListPre = new Dictionary<string, object>();
                    Object preListId = "";
                    Object preListStr = null;
                    Object postListId = null;
                    // Example: BoxNum "2" and rows with BOX_NUM 1, 1 and 2. The first request
                    // carries two lines with packingNo 1, the second carries one line with
                    // packingNo 2, and then the status update follows.
                    for (int i = 0; i < Common.Utils.Converter.Convert<int>(BoxNum); i++)
                    {
                        QueryByWaybillNum(WaybillNumber);
                        // Every row read sets postListId to the order ID. preListStr becomes the
                        // packing list whose PACKING_NO equals the current box number, and null
                        // when none matches before the loop ends.
                        foreach (DataRow item in ForecastPackingList.Rows)
                        {
                            postListId = item["ORDERID"].ToString();
                            if (item["PACKING_NO"].ToString()==(i + 1).ToString())
                            {
                                preListStr = item["ID"].ToString();
                                break;
                            }
                            else { preListStr = null; }
                        }
                        // Rows are matched to the box by the integer value of BOX_NUM. preListId
                        // ends as the PRELISTID of the last matching row.
                        foreach (DataRow item in SkuDataTable.Rows)
                        {
                            if (Common.Utils.Converter.Convert<int>(item["BOX_NUM"].ToString()) == i + 1)
                            {
                                var items = new
                                {
                                    sku = item["SKU"].ToString(),
                                    actualQuantity = item["ACTUAL_QUANTITY"],
                                    quantity = item["QUANTITY"],
                                    weight = item["WEIGHT"]
                                };
                                cargoList.Add(items);
                                preListId = item["PRELISTID"];
                                var cargoItem = new
                                {
                                    sku = item["SKU"].ToString(),
                                    quantity = item["QUANTITY"],
                                    weight = item["WEIGHT"]
                                };
                                cargoPreList.Add(cargoItem);
                            }
                           
                        }

                       
                            // Keys are added with Add, so they must have been removed after the
                            // previous box. Only a successful post removes them; after a failed
                            // post the next box's Add throws, and the outer catch reports a save
                            // failure.
                            packingListPre.Add("id", preListId);
                            packingListPre.Add("orderId", postListId);
                            packingListPre.Add("packingNo", i + 1);
                            packingListPre.Add("cargoPreList", cargoPreList);
                            postData.Add("orderId", postListId);
                            postData.Add("id", preListStr);
                            postData.Add("cargoList", cargoList);
                            postData.Add("packingListPre", packingListPre);
                            postData.Add("packingNo", i + 1);
                            postData.Add("memo", "国内不清点");
                            string postDatas = JsonConvert.SerializeObject(postData);
                        // The memo is sent as a fixed string for every box in this mode.
                        Common.Result<int?> reSku = DataRequest.Post<int?>("/order/checkCargoQty", postDatas);
                        if (reSku.Status == "success")
                            {
                            // Empties the request objects so the next box can add the same keys
                            // again.
                            postData.Remove("orderId");
                            packingListPre.Clear();
                            postData.Remove("cargoList");
                            postData.Remove("packingListPre");
                            postData.Remove("cargoPreList");
                            postData.Remove("id");
                            postData.Remove("memo");
                            cargoList.Clear();
                            cargoPreList.Clear();
                            postData.Remove("packingNo");
                            TipAndSpeech(WaybillNumber + "-" + (i + 1).ToString(), SpeechSettingModel.CheckIn.SaveSuccess, true);
                            BeforeWaybillNumber = PresentWaybillNumber;
                            Common.Result<int?> re = null;
                            // Only the last box finishes the order: it raises the status, adds
                            // tracking and clears the box state.
                            if (i + 1 == Common.Utils.Converter.Convert<int>(BoxNum))
                            {
                                // An order at status 12 or above is not updated and is reported as
                                // already received, but the box state below is still cleared.
                                if (OrderStatus != null && OrderStatus < 12)
                                {
                                    string json = JsonConvert.SerializeObject(new { id = OrderId, status = 12 });
                                    re = DataRequest.Post<int?>("/order/update", json);
                                    //更改单据状态成功
                                    if (re.Status == "success")
                                    {
                                        OrderStatus = 12;
                                        var trackingList = DataProvider.LoadOrderAutoTrack();
                                        var orderAutoTrack = trackingList == null ? null : trackingList.Find(o => "CHECK_IN".Equals(o.Action));
                                        if (orderAutoTrack != null && orderAutoTrack.AutoAdd != null && (bool)orderAutoTrack.AutoAdd)
                                        {
                                            string trackJson = JsonConvert.SerializeObject(new
                                            {
                                                orderId = OrderId,
                                                trackingAlias = orderAutoTrack.TrackingAlias,
                                                name = orderAutoTrack.TrackingName,
                                                status = 12
                                            });
                                            Common.Result<int?> reTrack = DataRequest.Post<int?>("/tracking/add", trackJson);
                                        }
                                    }
                                }
                                else
                                {
                                    TipAndSpeech(Language.Get("Lang.OrderHasWarehousing"), SpeechSettingModel.CheckIn.SaveFail, false);
                                }
                                // Clearing BoxId and BoxNum means the next scan must again be a
                                // box code.
                                if (reSku.Status == "success" && (re == null || re.Status == "success"))
                                {
                                    ScanCount = 0;
                                    TypeMode = "";
                                    BoxId = default(long?);
                                    BoxNum = null;
                                    return;
                                }
                            }
                         }
                    }
                }
                else
                {
                    // A normal save posts all grid lines under the current BoxId. packingNo takes
                    // the BOX_NUM of the last row.
                    Dictionary<string, Object> postData = new Dictionary<string, Object>
                    {
                        { "id", BoxId }
                    };
                    List<Object> cargoList = new List<object>();
                    Object packingNoStr = "";
                    // Only runs when TypeMode is empty or null, so any other value posts nothing
                    // and reports nothing.
                    if (TypeMode == "" || TypeMode == null)
                    {
                        foreach (DataRow item in SkuDataTable.Rows)
                        {
                            var items = new
                            {
                                id = item["ID"],
                                packingListId = item["PACKING_LIST_ID"],
                                sku = item["SKU"].ToString(),
                                actualQuantity = item["ACTUAL_QUANTITY"],
                                weight = item["WEIGHT"]
                            };
                            if (item["BOX_NUM"] != null)
                            {
                                packingNoStr = item["BOX_NUM"];
                            }
                            cargoList.Add(items);
                        }

                        postData.Add("cargoList", cargoList);
                        postData.Add("packingNo", packingNoStr);
                        string postDatas = JsonConvert.SerializeObject(postData);
                        // On success the box is closed: BoxId is cleared and BeforeWaybillNumber
                        // is updated, so the next box of another order will ask before switching.
                        Common.Result<int?> re = DataRequest.Post<int?>("/order/checkCargoQty", postDatas);
                        if (re.Status == "success")
                        {
                            ScanCount = 0;
                            TypeMode = "";
                            BeforeWaybillNumber = PresentWaybillNumber;
                            TipAndSpeech(WaybillNumber + "-" + BoxNum, SpeechSettingModel.CheckIn.SaveSuccess, true);
                            // BoxNum is kept, but ExportData and ExportPreData also need BoxId, so
                            // they do nothing until another box is scanned.
                            BoxId = default(long?);
                            if (OrderStatus != null && OrderStatus < 12)
                            {
                                string json = JsonConvert.SerializeObject(new { id = OrderId, status = 12 });
                                Common.Result<int?> updateResult = DataRequest.Post<int?>("/order/update", json);
                                //更改单据状态成功
                                if (updateResult.Status == "success")
                                {
                                    OrderStatus = 12;
                                    var trackingList = DataProvider.LoadOrderAutoTrack();
                                    // A tracking entry is added only when a CHECK_IN auto-track
                                    // setting exists with AutoAdd set to true. Each missing piece
                                    // just ends the save.
                                    if (trackingList == null)
                                    {
                                        return;
                                    }
                                    var orderAutoTrack = trackingList.Find(o => "CHECK_IN".Equals(o.Action));
                                    if (orderAutoTrack == null)
                                    {
                                        return;
                                    }
                                    if (orderAutoTrack.AutoAdd == null || !(bool)orderAutoTrack.AutoAdd)
                                    {
                                        return;
                                    }
                                    string trackJson = JsonConvert.SerializeObject(new
                                    {
                                        orderId = OrderId,
                                        trackingAlias = orderAutoTrack.TrackingAlias,
                                        name = orderAutoTrack.TrackingName,
                                        status = 12
                                    });
                                    Common.Result<int?> reTrack = DataRequest.Post<int?>("/tracking/add", trackJson);
                                }
                            }
                            
                        }
                        else
                        {
                            TipAndSpeech(Language.Get("Lang.OrderHasWarehousing"), SpeechSettingModel.CheckIn.SaveFail, false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including a failed request or a missing column, is reported as a
                // save failure for BoxNum.
                TipAndSpeech(BoxNum, SpeechSettingModel.CheckIn.SaveFail, false);
            }
        }

        /// <summary>
        /// 根据值翻译状态名称
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string TransformationValue(int? value, string parameter)
        {
            if (value == null)
            {
                return "";
            }
            List<int> valueList = ConverValue(value.Value);
            if (valueList != null && valueList.Count > 0)
            {
                string resultStr = "";
                foreach (int item in valueList)
                {
                    resultStr += "," + Application.Current.FindResource("Lang.Enum." + parameter + "." + item.ToString()).ToString();
                }
                return resultStr.Substring(1);
            }
            return "";
        }
        /// <summary>
        /// 将10，100,1000翻译成1，4,8
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private List<int> ConverValue(int value)
        {
            // Each 1 in the binary text is turned into the power of two for its position, highest
            // first. Example: 10 is "1010", which gives "1000" and "10", so the list is 8 then 2.
            string binaryValue = System.Convert.ToString(value, 2);
            List<int> result = new List<int>();
            for (int i = 0; i < binaryValue.Length; i++)
            {
                string tempStr = "";
                //遇到1,获取后续0的个数，转换
                if ("1".Equals(binaryValue[i].ToString()))
                {
                    tempStr = "1";
                    for (int j = i + 1; j < binaryValue.Length; j++)
                    {
                        tempStr = tempStr + "0";
                    }
                }
                if (!string.IsNullOrEmpty(tempStr))
                {
                    int temp = System.Convert.ToInt32(tempStr, 2);
                    result.Add(temp);
                }
            }
            return result;
        }

        /// <summary>
        /// A cached SKU needs no request. Otherwise /good/checkSku is asked, and only a successful
        /// reply with a non-blank "sku" value is cached and accepted.
        /// </summary>
        private bool CheckSku(string sku)
        {
            if (!string.IsNullOrWhiteSpace(sku) && SkuSetMap.ContainsKey(sku))
            {
                return true;
            }
            string json = JsonConvert.SerializeObject(new { sku });
            Common.Result<Dictionary<string, Object>> result = DataRequest.Post<Dictionary<string, Object>>("/good/checkSku", json);
            if (result.Status == "success")
            {
                Dictionary<string, Object> data = result.Data;
                if (data == null)
                {
                    return false;
                }
                if (string.IsNullOrWhiteSpace(data["sku"] ==null?"": data["sku"].ToString()))
                {
                    return false;
                }
                SkuSetMap[sku] = data;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the weight entered earlier for this SKU if one exists. Otherwise it prompts,
        /// showing 0 for a missing weight.
        /// </summary>
        private decimal? checkSkuWeight(string sku, decimal? weight)
        {
            if(SkuWeighedSet != null && SkuWeighedSet.Count > 0)
            {
                foreach(Dictionary<string, Object> item in SkuWeighedSet)
                {
                    if (sku.ToUpper().Equals(item["sku"].ToString().ToUpper()))
                    {
                        return Common.Utils.Converter.Convert<decimal?>(item["weight"]);
                    }
                }
            }
            // If the dialog is cancelled, the original weight, or 0 when missing, is returned and
            // nothing is cached, so the next scan of this SKU asks again.
            weight = weight.HasValue ? weight : 0;
            TipAndSpeech(sku, SpeechSettingModel.CheckIn.SkuWeight, true);
            UpdateSkuWeightWindow updateSkuWeightWindow = new UpdateSkuWeightWindow();
            (updateSkuWeightWindow.DataContext as UpdateSkuWeightWindowViewModel).Sku = sku;
            (updateSkuWeightWindow.DataContext as UpdateSkuWeightWindowViewModel).Weight = weight;
            bool? temp = updateSkuWeightWindow.ShowDialog();
            if ((bool)temp == true)
            {
                weight = updateSkuWeightWindow.Weight;
                Dictionary<string, Object> tmpSkuWeight = new Dictionary<string, Object>();
                tmpSkuWeight["sku"] = sku;
                tmpSkuWeight["weight"] = weight;
                SkuWeighedSet.Add(tmpSkuWeight);
            }
            return weight;
        }




        /// <summary>
        /// 跳出保存对话框
        /// </summary>
        private void ExportData()
        {
            // Needs an open box, although the export covers the whole order. Errors during the
            // query or export are swallowed.
            if (string.IsNullOrWhiteSpace(BoxNum) || !BoxId.HasValue)
            {
                return;
            }
            try
            {
                // Oracle query over the order's cargo with actual quantity above 0. It sums
                // forecast and scanned quantities per SKU and order, and LISTAGG joins the packing
                // numbers in order. Example: a SKU in boxes 1 and 3 shows "1,3".
                String sql = String.Format(@"SELECT CC.SKU,
                                            nvl(SUM(CC.quantity),0) as PRE_NUM,
                                            nvl(sum(cc.actual_quantity),0)  as SCAN_NUM,
                                    cc.WAYBILL_NUM,cc.REFER_NUM,
                    LISTAGG(cc.PACKING_NO, ',') WITHIN GROUP (ORDER BY cc.PACKING_NO) PACKING_NO_LIST
                                            FROM (select c.SKU,c.actual_quantity as actual_quantity,c.QUANTITY as quantity,
                                            pl.PACKING_NO,o.WAYBILL_NUM,o.REFER_NUM
                                            from T_CARGO c left join T_PACKING_LIST pl on pl.ID=c.PACKING_LIST_ID
        
                                            left join T_ORDER o on o.ID=pl.ORDER_ID where 1=1 and c.actual_quantity>0 and   o.id = {0} )
                        cc group by cc.SKU,cc.WAYBILL_NUM,cc.REFER_NUM", OrderId);
                DataTable exportData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SKU"), "SKU"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ForecastQuantity"), "PRE_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ActualQuantity"), "SCAN_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.BoxNum"), "PACKING_NO_LIST"));
                // A random number is added to the file name so repeated exports do not reuse the
                // same name.
                ExportUtils.ToExcel(exportData, columns, BoxNum+Language.Get("Lang.BoxsInf") + new Random().Next().ToString());
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 导出预提箱单
        /// </summary>
        private void ExportPreData()
        {
            if (string.IsNullOrWhiteSpace(BoxNum) || !BoxId.HasValue)
            {
                return;
            }
            try
            {
                // The server returns the pre-packing workbook as base64 text. The third argument
                // is 300000.
                Common.Result<string> result = DataRequest.Post<string>("/order/downloadPreBoxItem/" + OrderId.ToString(), "",300000);
                if (result.Status == "success")
                {
                    System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog
                    {
                        Filter = Language.Get("Lang.characters.3"),
                        RestoreDirectory = true,
                        FileName = "OrderPreData-" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx"
                    };
                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        byte[] package = System.Convert.FromBase64String(result.Data);
                        // An existing file is deleted first, then the decoded bytes are written,
                        // and the operator is offered to open it.
                        if (File.Exists(sfd.FileName))
                        {
                            File.Delete(sfd.FileName);
                        }
                        File.WriteAllBytes(sfd.FileName, package);

                        if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            Process.Start(sfd.FileName);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 打印sku
        /// </summary>
        private void PrintSku()
        {
            try
            {
                // The dialog produces the labels as base64 PDF text. The file goes to a
                // DownloadTemplate folder under the current directory, named with a timestamp to
                // the second, and is opened with the default viewer.
                PrintSkuWindow printSkuWindow = new PrintSkuWindow();
                bool? result = printSkuWindow.ShowDialog();
                if ((bool)result == true)
                {
                    string printData = (printSkuWindow.DataContext as PrintSkuWindowViewModel).PrintSkuData;
                    if (string.IsNullOrWhiteSpace(printData))
                    {
                        return;
                    }
                    //保存文件
                    string path = Environment.CurrentDirectory + "\\DownloadTemplate";
                    string filePath = path + "\\SKU" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                    // Spaces are turned back into '+', which is a base64 character.
                    // Convert.FromBase64String skips whitespace, so leftover spaces would drop
                    // those characters and corrupt or reject the data.
                    printData = printData.Replace(' ', '+');
                    // 使用文件流生成保存文件
                    MemoryStream fs = new MemoryStream(System.Convert.FromBase64String(printData));
                    byte[] package = fs.ToArray();
                    try
                    {
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        // File.Create makes sure the file exists, and the FileStream in Create
                        // mode then overwrites it.
                        File.Create(filePath).Close();
                        using (FileStream fsTest = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        {
                            fsTest.Write(package, 0, package.Length);
                            fsTest.Flush();
                        }
                        System.Diagnostics.Process.Start(filePath);
                        TipAndSpeech("", SpeechSettingModel.Bagging.PrintSuccess, true);
                    }
                    catch (Exception ex)
                    {
                        TipAndSpeech("", SpeechSettingModel.Exception, ex.Message, false);
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    Speech.SpeakAsync(SpeechSettingModel, SpeechSettingModel.Bagging.PrintFail);
                }
            }
            catch (Exception)
            {
                Speech.SpeakAsync(SpeechSettingModel, SpeechSettingModel.Bagging.PrintFail);
            }
        }
        /// <summary>
        /// 下载预装箱单模板
        /// </summary>
        private void DownLoadPrePakingList()
        {
            // Template headers for box number, SKU and actual quantity. They are the same
            // localized headers that ImportPrePackingList maps back to columns.
            ExportUtils.DownloadTemplate(new List<Common.Export.ExcelGridTextColumn>() {
                new Common.Export.ExcelGridTextColumn(Language.Get("Lang.BoxNum"), "BOX_NUM"),
                new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SKU"), "SKU"), 
                new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ScanActualQuantity"), "ACTUAL_QUANTITY") 
            }, Language.Get("Lang.PrePackingListTemplate") + new Random().Next().ToString());
        }
        /// <summary>
        /// 导入预装箱单
        /// </summary>
        private void ImportPrePackingList()
        {
            try
            {
                // Needs a scanned box first, because every imported row is checked against
                // WaybillNumber. An empty string is rejected here.
                if (Attributes == null|| WaybillNumber=="")
                {
                    MessageBox.Show(Language.Get("Lang.PleaseEnterBoxNum"));
                    return;
                }
                OpenFileDialog ofd = new OpenFileDialog
                {
                    Filter = "Excel文件|*.xls;*.xlsx"
                };
                if (ofd.ShowDialog() == true)
                {
                    Dictionary<String, String> columns = new Dictionary<string, string>
                    {
                        { Language.Get("Lang.BoxNum"),"BOX_NUM"},
                        { Language.Get("Lang.SKU"),"SKU"},
                        { Language.Get("Lang.ScanActualQuantity"),"ACTUAL_QUANTITY"},
                        { Language.Get("Lang.Weight2"),"WEIGHT"},
                        { Language.Get("Lang.ForecastQuantity"),"QUANTITY"}
                    };
                    try
                    {
                        // Excel headers are mapped to column names, and both tables are emptied
                        // before the rows are copied. A template error is shown with its message.
                        DataTable td = Common.Utils.ExcelHelper.ExcelToTable(ofd.FileName, columns);
                        TemporarySKU?.Clear();
                        SkuDataTable?.Clear();

                        for (int i = 0; i < td.Rows.Count; i++)
                        {
                            DataRow row = TemporarySKU.NewRow();
                            // Unknown SKUs are reported and skipped. A successful check also
                            // caches the SKU's weight settings, which are read below.
                            if (!CheckSku(td.Rows[i]["SKU"] == null ? "" : td.Rows[i]["SKU"].ToString()))
                            {
                                TipAndSpeech(td.Rows[i]["SKU"] == null ? "" : td.Rows[i]["SKU"].ToString(), SpeechSettingModel.CheckIn.SkuNoExist, false);
                                continue;
                            }
                            row["BOX_NUM"] = td.Rows[i]["BOX_NUM"]  == null ? "" : td.Rows[i]["BOX_NUM"].ToString();
                            row["SKU"] = td.Rows[i]["SKU"] == null ? "" : td.Rows[i]["SKU"].ToString();
                            row["ACTUAL_QUANTITY"] = td.Rows[i]["ACTUAL_QUANTITY"]  == null ? "" : td.Rows[i]["ACTUAL_QUANTITY"].ToString();
                            // QUANTITY is filled from the same ACTUAL_QUANTITY cell, so imported
                            // lines start with equal expected and actual counts.
                            row["QUANTITY"] = td.Rows[i]["ACTUAL_QUANTITY"]  == null ? "" : td.Rows[i]["ACTUAL_QUANTITY"].ToString();
                            // Set before checkIsBoxNum so a missing packing list passes the format
                            // check without being created automatically.
                            TypeMode = "AutoAdd";
                            if (!checkIsBoxNum(WaybillNumber + "-" + row["BOX_NUM"].ToString()))
                            {
                                TipAndSpeech(WaybillNumber + "-" + row["BOX_NUM"].ToString(), SpeechSettingModel.CheckIn.OrderBoxNumRequired, false);
                                continue;
                            }
                            // Looks up each box under the current order so its BoxId is stored
                            // with the row and used for the pre-list lookup.
                            QueryOrderByBoxNum(WaybillNumber, row["BOX_NUM"].ToString());
                            row["BOXID"] = BoxId;
                            IsExistBox(BoxId, td.Rows[i]["BOX_NUM"] == null ? "" : td.Rows[i]["BOX_NUM"].ToString());
                            
                            // IsExistBox stamps every pre-list row with this row's box number, so
                            // the comparison matches every row and PRELISTID ends as the last
                            // row's value.
                            if (PreBoxList.Rows.Count > 0)
                            {
                                foreach(DataRow item in PreBoxList.Rows)
                                {
                                    if(item["BOX_NUM"].ToString() == td.Rows[i]["BOX_NUM"].ToString())
                                    {
                                        row["PRELISTID"] = item["PRELISTID"];
                                    }
                                    else
                                    {
                                        row["PRELISTID"] = null;
                                    }
                                }
                            }
                            TemporarySKU.Rows.Add(row);
                            TypeMode = "AutoAdd";
                            // BoxNum ends as the highest box number, which is what the AutoAdd
                            // save loops up to. Example: when BoxNum starts null and rows have
                            // boxes 2, 1 and 3, it becomes "2" and then "3".
                            if (BoxNum == null)
                            {
                                BoxNum = row["BOX_NUM"].ToString();
                            }
                            Dictionary<string, object> skuSettingMap = SkuSetMap[td.Rows[i]["SKU"] == null ? "" : td.Rows[i]["SKU"].ToString()];
                            decimal? weight = Common.Utils.Converter.Convert<decimal?>(skuSettingMap["weight"]);
                            int? isHasWeight = Common.Utils.Converter.Convert<int?>(skuSettingMap["isHasWeight"]);
                            // Same weighing rule as in ScanSKU. The chosen weight is stored on the
                            // imported row.
                            if (weight == null || weight <= 0 || isHasWeight == 0)
                                weight = checkSkuWeight(td.Rows[i]["SKU"] == null ? "" : td.Rows[i]["SKU"].ToString(), weight);
                            row["WEIGHT"] = weight;
                            if (Common.Utils.Converter.Convert<int>(row["BOX_NUM"].ToString()) > Common.Utils.Converter.Convert<int>(BoxNum))
                            {
                                BoxNum = row["BOX_NUM"].ToString();
                            }
                            
                        }
                        //按箱号排序
                        DataTable td1 = TemporarySKU.Clone();
                        if (TemporarySKU.Rows.Count < 1)
                        {
                            return;
                        }
                        // Rows are sorted by the integer box number and copied into a new table of
                        // the TemporarySKU layout, which the AutoAdd save needs. If no row
                        // survived the checks, the method returns before this and the grid stays
                        // empty.
                        td1 = TemporarySKU.Rows.Cast<DataRow>().OrderBy(r => Common.Utils.Converter.Convert<int>(r["BOX_NUM"])).CopyToDataTable();
                        SkuDataTable = td1;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Language.Get("Lang.TemplateError") + ex.Message.ToString());
                        return;
                    }
                }
            }
            catch
            {

            }
        }

        private void PrintWlmsPacking()
        {
            try
            {
                // Same save-and-open flow as PrintSku, except that the dialog gets the current
                // waybill number and the PDF file name has its own prefix.
                PrintWlmsPackingWindow printWlmsPackingWindow = new PrintWlmsPackingWindow();
                (printWlmsPackingWindow.DataContext as PrintWlmsPackingWindowViewModel).WaybillNum = WaybillNumber;
                bool? result = printWlmsPackingWindow.ShowDialog();
                if ((bool)result == true)
                {
                    string printData = (printWlmsPackingWindow.DataContext as PrintWlmsPackingWindowViewModel).PrintData;
                    if (string.IsNullOrWhiteSpace(printData))
                    {
                        return;
                    }
                    //保存文件
                    string path = Environment.CurrentDirectory + "\\DownloadTemplate";
                    string filePath = path + "\\wlms装箱单" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                    printData = printData.Replace(' ', '+');
                    // 使用文件流生成保存文件
                    MemoryStream fs = new MemoryStream(System.Convert.FromBase64String(printData));
                    byte[] package = fs.ToArray();
                    try
                    {
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        File.Create(filePath).Close();
                        using (FileStream fsTest = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        {
                            fsTest.Write(package, 0, package.Length);
                            fsTest.Flush();
                        }
                        System.Diagnostics.Process.Start(filePath);
                        TipAndSpeech("", SpeechSettingModel.Bagging.PrintSuccess, true);
                    }
                    catch (Exception ex)
                    {
                        TipAndSpeech("", SpeechSettingModel.Exception, ex.Message, false);
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    Speech.SpeakAsync(SpeechSettingModel, SpeechSettingModel.Bagging.PrintFail);
                }
            }
            catch (Exception)
            {
                Speech.SpeakAsync(SpeechSettingModel, SpeechSettingModel.Bagging.PrintFail);
            }
        }
    }

}
