/*
 * Backs a weighing page where an operator scans either one box label or an order number, checks
 * the order's details and forecast box sizes, and records actual weight and dimensions. A box scan
 * runs ScanBox, which splits the label, looks the box up with SQL (offering to add the order or
 * box when it is missing), fills the edit fields and caches the result per label; UpdateWeight
 * then posts that one box. An order scan runs ScanOrderNumIc and QueryAllBoxByOrderNum, which load
 * all of the order's boxes into ItemWeightData so SaveBoxsWeight can post them together. Both save
 * paths end in UpdateOrderStatus, and most outcomes are spoken and logged through TipAndSpeech.
 */
using Common.Utils;
using TELREBEX.Base.Models;
using TELREBEX.Base.Models.Settings;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.Operate;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace TELREBEX.Base.ViewModels.Operate
{
    /// <summary>
    /// Every property setter raises PropertyChanged even when the value has not changed, so
    /// assigning null and then a new value produces two notifications.
    /// </summary>
    internal class OrderWeightPageViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        /// <summary>
        /// Backing field for IsSizeFocus; ScanBox sets it true after a fresh box lookup, and
        /// nothing in this class sets it back to false.
        /// </summary>
        private bool _isSizeFocus;

        public DelegateCommand SettingCommand { get; private set; }

        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand PrintLabelCommand { get; private set; }

        /// <summary>
        /// 扫描箱唛
        /// </summary>
        public DelegateCommand ScanBoxCommand { get; private set; }

        /// <summary>
        /// 扫描尺寸
        /// </summary>
        public DelegateCommand ScanWeightCommand { get; private set; }

        /// <summary>
        /// 上一主单
        /// </summary>
        public DelegateCommand CopyBoxNumCommand { get; private set; }
        /// <summary>
        /// Posts every row of ItemWeightData in one request; scanner code 1 also reaches it while
        /// the page is in order-number mode.
        /// </summary>
        public DelegateCommand SaveBoxsCommand { get; private set; }
        /// <summary>
        /// Handles a typed or scanned order number and loads all of that order's boxes into the
        /// grid.
        /// </summary>
        public DelegateCommand ScanOrderNumCommand { get; private set; }
        /// <summary>
        /// 更新箱子重量
        /// </summary>
        public DelegateCommand UpdateWeightCommand { get; private set; }
        /// <summary>
        /// Opens the weight confirmation dialog for the current OrderId; its button stays collapsed
        /// unless the user holds the weight confirmation permission.
        /// </summary>
        public DelegateCommand WeighingConfirmCommand { get; private set; }
        /// <summary>
        /// Brings the visibility of the two input boxes back in line with the ScanBoxNum and
        /// ScanOrderNum flags.
        /// </summary>
        public DelegateCommand ChackScanOrderNumOrBoxNumCommand { get; private set; }
        /// <summary>
        /// 下载箱规模板
        /// </summary>
        public DelegateCommand DownloadPackingListWeightTemplateCommand { get; private set; }
        /// <summary>
        /// 导入计泡
        /// </summary>
        public DelegateCommand PackingListWeightImportCommand { get; private set; }
        /// <summary>
        /// 添加行
        /// </summary>
        public DelegateCommand AddBoxsLineCommand { get; private set; }
        /// <summary>
        /// 计算计费重
        /// </summary>
        public DelegateCommand CalculateBilldWeightCommand { get; private set; }
        public bool IsSizeFocus
        {
            get { return _isSizeFocus; }
            set
            {
                _isSizeFocus = value;
                this.RaisePropertyChanged("IsSizeFocus");
            }
        }
        /// <summary>
        /// Calls SerializeUtils.Get on every read instead of keeping the settings in a field.
        /// </summary>
        private OrderInputPreSettingModel SettingValue
        {
            get
            {
                return SerializeUtils.Get<OrderInputPreSettingModel>();
            }
        }
        /// <summary>
        /// Handed unchanged to the confirmation dialog in CheckConfirm; nothing in this class
        /// assigns it.
        /// </summary>
        private string _numberType;
        /// <summary>
        /// 单号类型 转单/计泡
        /// </summary>
        public string NumberType
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                this.RaisePropertyChanged("NumberType");
            }
        }

        private SpeechSettingModel _speechSettingModel;
        /// <summary>
        /// 语音设置
        /// </summary>
        public SpeechSettingModel SpeechSettingModel
        {
            get { return _speechSettingModel; }
            set
            {
                _speechSettingModel = value;
                this.RaisePropertyChanged("SpeechSettingModel");
            }
        }

        private int? _clientId;
        /// <summary>
        /// 客户ID
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        private string _clientName;
        /// <summary>
        /// 客户
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }

        /// <summary>
        /// Set from the ID column of the scanned box in InitBoxData and cleared to null when a box
        /// lookup fails; UpdateWeight sends it as the id of the box to update.
        /// </summary>
        private long? _boxId;
        /// <summary>
        /// BoxId
        /// </summary>
        public long? BoxId
        {
            get { return _boxId; }
            set
            {
                _boxId = value;
                this.RaisePropertyChanged("BoxId");
            }
        }

        /// <summary>
        /// Names the order for saving, importing, copying, confirming and the billed-weight dialog;
        /// most of those actions return early or show a tip while it is null.
        /// </summary>
        private long? _orderId;
        /// <summary>
        /// OrderId
        /// </summary>
        public long? OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                this.RaisePropertyChanged("OrderId");
            }
        }

        /// <summary>
        /// Bound input for a box label; ScanBox copies it and clears it straight away so the next
        /// scan starts from an empty field.
        /// </summary>
        private string _boxNum;

        /// <summary>
        /// 箱唛
        /// </summary>
        public string BoxNum
        {
            get { return _boxNum; }
            set
            {
                _boxNum = value;
                this.RaisePropertyChanged("BoxNum");
            }
        }

        /// <summary>
        /// Holds the raw text of the last box scan that parsed, untrimmed and in its original case;
        /// it is the key into both Dictionary and BoxDictionary.
        /// </summary>
        private string _boxNum2;

        /// <summary>
        /// 箱唛
        /// </summary>
        public string BoxNum2
        {
            get { return _boxNum2; }
            set
            {
                _boxNum2 = value;
                this.RaisePropertyChanged("BoxNum2");
            }
        }

        /// <summary>
        /// Bound input for an order number; ScanOrderNumIc clears it after copying a trimmed,
        /// upper-cased form into OrderNum2.
        /// </summary>
        private string _orderNum;

        /// <summary>
        /// 订单
        /// </summary>
        public string OrderNum
        {
            get { return _orderNum; }
            set
            {
                _orderNum = value;
                this.RaisePropertyChanged("OrderNum");
            }
        }

        /// <summary>
        /// Last scanned order number, trimmed and upper-cased; the order-scan path uses it as the
        /// label in tips and log entries.
        /// </summary>
        private string _orderNum2;

        /// <summary>
        /// 订单
        /// </summary>
        public string OrderNum2
        {
            get { return _orderNum2; }
            set
            {
                _orderNum2 = value;
                this.RaisePropertyChanged("OrderNum2");
            }
        }

        /// <summary>
        /// Status line; assigning OperationMessage.ErrorMsg with two empty strings blanks it before
        /// a new action.
        /// </summary>
        private OperationMessage _textTip;
        /// <summary>
        /// 提示信息
        /// </summary>
        public OperationMessage TextTip
        {
            get { return _textTip; }
            set
            {
                _textTip = value;
                this.RaisePropertyChanged("TextTip");
            }
        }

        /// <summary>
        /// Edit fields for the scanned box's actual weight and size (together with length, width
        /// and height below); InitBoxData fills them from the ACTUAL_ columns, UpdateWeight posts
        /// them, and CopyBoxNum requires all four.
        /// </summary>
        private decimal? _newWeight;
        /// <summary>
        /// 实际重量
        /// </summary>
        public decimal? NewWeight
        {
            get { return _newWeight; }
            set
            {
                _newWeight = value;
                this.RaisePropertyChanged("NewWeight");
            }
        }

        private decimal? _newLength;

        /// <summary>
        /// 实际长度
        /// </summary>
        public decimal? NewLength
        {
            get { return _newLength; }
            set
            {
                _newLength = value;
                this.RaisePropertyChanged("NewLength");
            }
        }

        private decimal? _newWidth;

        /// <summary>
        /// 实际宽度
        /// </summary>
        public decimal? NewWidth
        {
            get { return _newWidth; }
            set
            {
                _newWidth = value;
                this.RaisePropertyChanged("NewWidth");
            }
        }
        private decimal? _newHeight;
        /// <summary>
        /// 实际高度
        /// </summary>
        public decimal? NewHeight
        {
            get { return _newHeight; }
            set
            {
                _newHeight = value;
                this.RaisePropertyChanged("NewHeight");
            }
        }
        private string _waybillNumber;
        /// <summary>
        /// 快递单号
        /// </summary>
        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
        }
        /// <summary>
        /// Refreshed by both lookup paths; UpdateOrderStatus raises any value below 12 to 12 after
        /// a successful save.
        /// </summary>
        private int? _orderStatus;
        /// <summary>
        /// 订单状态
        /// </summary>
        public int? OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                _orderStatus = value;
                this.RaisePropertyChanged("OrderStatus");
            }
        }
        /// <summary>
        /// Order-side part of a scanned label, written by ParsingInputBoxNumber and then passed by
        /// ScanBox to QueryOrderByBoxNum as the order number.
        /// </summary>
        private string _waybillNumOrReferNum;
        /// <summary>
        /// 客户单号/快递单号
        /// </summary>
        public string WaybillNumOrReferNum
        {
            get { return _waybillNumOrReferNum; }
            set
            {
                _waybillNumOrReferNum = value;
                this.RaisePropertyChanged("WaybillNumOrReferNum");
            }
        }
        /// <summary>
        /// itemData
        /// </summary>
        private DataTable _itemWeightData;
        /// <summary>
        /// itemData
        /// </summary>
        public DataTable ItemWeightData
        {
            // After a box scan this is the one-row table cached for that label; after an order
            // scan it holds every box row from the query; import and AddBoxsLine add rows to
            // whichever table is current.
            get { return _itemWeightData; }
            set
            {
                _itemWeightData = value;
                this.RaisePropertyChanged("ItemWeightData");
            }
        }

        private DataRowView _itemBoxRow;
        /// <summary>
        /// itemRowData 选中行数据
        /// </summary>
        public DataRowView ItemBoxRow
        {
            get { return _itemBoxRow; }
            set
            {
                _itemBoxRow = value;
                this.RaisePropertyChanged("ItemBoxRow");
            }
        }
        /// <summary>
        /// 箱唛对应的箱规表格数据
        /// </summary>
        private Dictionary<string, DataTable> _dictionary;
        /// <summary>
        /// Cache of the one-row grid tables built by InitBoxData, keyed by BoxNum2; rescanning a
        /// label shows the same table again, including edits made in it.
        /// </summary>
        public Dictionary<string, DataTable> Dictionary
        {
            get { return _dictionary; }
            set
            {
                _dictionary = value;
                this.RaisePropertyChanged("Dictionary");
            }
        }
        /// <summary>
        /// 箱唛对应的箱子数据
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _boxDictionary;
        /// <summary>
        /// Cache of raw box lookup results keyed by BoxNum2; ScanBox prefers a non-empty cached
        /// entry over its fresh query, and UpdateCacheData writes saved actual values into it.
        /// ScanBox sets it to null after a failed lookup, which drops every cached entry.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> BoxDictionary
        {
            get { return _boxDictionary; }
            set
            {
                _boxDictionary = value;
                this.RaisePropertyChanged("BoxDictionary");
            }
        }
        /// <summary>
        /// Visibility strings for the box-label and order-number inputs; ChackScanOrderNumOrBoxNum
        /// always sets the two as an opposite pair.
        /// </summary>
        private string _isShowBoxText = "Visible";
        /// <summary>
        /// 箱唛文本框显示与隐藏
        /// </summary>
        public string IsShowBoxText
        {
            get { return _isShowBoxText; }
            set
            {
                _isShowBoxText = value;
                this.RaisePropertyChanged("IsShowBoxText");
            }
        }

        private string _isShowOrderNumText = "Collapsed";
        /// <summary>
        /// 订单号文本框显示与隐藏
        /// </summary>
        public string IsShowOrderNumText
        {
            get { return _isShowOrderNumText; }
            set
            {
                _isShowOrderNumText = value;
                this.RaisePropertyChanged("IsShowOrderNumText");
            }
        }

        /// <summary>
        /// Starts collapsed; the constructor switches it to visible only for users with the weight
        /// confirmation permission.
        /// </summary>
        private string _isHiddenWeighingConfirmCommand;
        /// <summary>
        /// 是否隐藏称重确认按钮
        /// </summary>
        public string IsHiddenWeighingConfirmCommand
        {
            get { return _isHiddenWeighingConfirmCommand; }
            set
            {
                _isHiddenWeighingConfirmCommand = value;
                this.RaisePropertyChanged("IsHiddenWeighingConfirmCommand");
            }
        }

        /// <summary>
        /// Mode flags read by Analysis and ChackScanOrderNumOrBoxNum; the constructor starts in
        /// box-label mode, and box-label mode wins when both are true.
        /// </summary>
        private bool _scanOrderNum = false;
        public bool ScanOrderNum
        {
            get { return _scanOrderNum; }
            set
            {
                _scanOrderNum = value;
                this.RaisePropertyChanged("ScanOrderNum");
            }
        }

        private bool _scanBoxNum = false;
        public bool ScanBoxNum
        {
            get { return _scanBoxNum; }
            set
            {
                _scanBoxNum = value;
                this.RaisePropertyChanged("ScanBoxNum");
            }
        }
        /// <summary>
        /// Caption-to-value pairs for the order header; the keys come from Data.Language.Get, so
        /// their text depends on the current language.
        /// </summary>
        private Dictionary<string, object> _attributes;
        /// <summary>
        /// 当前订单属性
        /// </summary>
        public Dictionary<string, object> Attributes
        {
            get { return _attributes; }
            set
            {
                _attributes = value;
                this.RaisePropertyChanged("Attributes");
            }
        }
        /// <summary>
        /// Log filled by TipAndSpeech, re-sorted by time after each addition.
        /// </summary>
        private ObservableCollection<OperationMessage> _operationMessageList;
        /// <summary>
        /// 操作日志
        /// </summary>
        public ObservableCollection<OperationMessage> OperationMessageList
        {
            get { return _operationMessageList; }
            set
            {
                _operationMessageList = value;
                this.RaisePropertyChanged("OperationMessageList");
            }
        }


        /// <summary>
        /// 正则数字（含小数和整数）
        /// </summary>
        static Regex REGEX_NUM = new Regex("^\\d+(\\.\\d+)?$");

        /// <summary>
        /// Sets default visibility, wires each command to its handler, creates both caches and an
        /// empty grid table, then enters box-label mode; Dictionary must exist before the first
        /// scan because InitBoxData indexes into it.
        /// </summary>
        public OrderWeightPageViewModel()
        {
            OperationMessageList = new ObservableCollection<OperationMessage>();
            SpeechSettingModel = SerializeUtils.Get<SpeechSettingModel>();

            IsHiddenWeighingConfirmCommand = VisibilityModel.COLLAPSED;
            IsShowBoxText = VisibilityModel.VISIBLE;
            IsShowOrderNumText = VisibilityModel.COLLAPSED;
            // The permission key is looked up through Data.Language.Get first, so the check uses
            // the localized permission name.
            if (Common.UserPermition.HasPermition(Data.Language.Get("Lang.RolePermissionsSetting.WeightConfirmation")))
            {
                IsHiddenWeighingConfirmCommand = VisibilityModel.VISIBLE;
            }
            //添加一行
            AddBoxsLineCommand = new DelegateCommand(AddBoxsLine);

            WeighingConfirmCommand = new DelegateCommand(CheckConfirm);
            ScanBoxCommand = new DelegateCommand(ScanBox);

            ScanWeightCommand = new DelegateCommand(ScanWeight);
            ScanOrderNumCommand = new DelegateCommand(ScanOrderNumIc);

            UpdateWeightCommand = new DelegateCommand(UpdateWeight);
            SaveBoxsCommand = new DelegateCommand(SaveBoxsWeight);

            Dictionary = new Dictionary<string, DataTable>();
            BoxDictionary = new Dictionary<string, Dictionary<string, object>>();

            ChackScanOrderNumOrBoxNumCommand = new DelegateCommand(ChackScanOrderNumOrBoxNum);
            DownloadPackingListWeightTemplateCommand = new DelegateCommand(DownloadPackingListWeightTemplate);
            PackingListWeightImportCommand = new DelegateCommand(ImportPackingListWeightTemplate);

            CopyBoxNumCommand = new DelegateCommand(CopyBoxNum);
            CalculateBilldWeightCommand = new DelegateCommand(CalculateBilldWeight);
            SettingCommand = new DelegateCommand(Setting);
            // Gives the grid its column layout before any scan so AddBoxsLine and the import have
            // a table to add rows to.
            InitItemBoxData();
            ScanBoxNum = true;
            ScanOrderNum = false;
        }
        /// <summary>
        /// Opens the output settings dialog modally; its result is not read here.
        /// </summary>
        private void Setting()
        {
            OutSettingWindow window = new OutSettingWindow();
            window.ShowDialog();
        }
        /// <summary>
        /// 计算计费重
        /// </summary>
        public void CalculateBilldWeight()
        {
            try
            {
                // Without a current order there are no boxes to total, so the dialog is not
                // opened.
                if (!OrderId.HasValue)
                {
                    return;
                }
                //查询该订单下的箱子
                string sql = string.Format(@"select p.PACKING_NO,   nvl(p.ACTUAL_LENGTH,0)*nvl(p.ACTUAL_WIDTH,0)*nvl(p.ACTUAL_HEIGHT,0) as lwh,nvl(ACTUAL_WEIGHT,0) as WEIGHT
                            from T_PACKING_LIST p where p.ORDER_ID={0}", OrderId);
                // One row per box of the order, with nvl turning a missing side or weight into 0,
                // so a box missing any side adds zero volume.
                DataTable dt = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return;
                }
                decimal realWeight = decimal.Zero;
                decimal volume = decimal.Zero;
                // Adds up weights and per-box L*W*H products; boxes 50*40*30 and 60*40*50 give a
                // volume total of 60000 + 120000 = 180000.
                foreach (DataRow r in dt.Rows)
                {
                    realWeight = realWeight + (Converter.Convert<decimal?>(r["WEIGHT"] == null ? 0 : r["WEIGHT"])).Value;
                    volume = volume + (Converter.Convert<decimal?>(r["LWH"] == null ? 0 : r["LWH"])).Value;
                }
                if (volume > decimal.Zero)
                {
                    // Divides the total by 1,000,000 and keeps six decimals, so 180000 becomes
                    // 0.18; a zero total skips rounding.
                    volume = Math.Round(volume / 1000000, 6);
                }
                if (realWeight > decimal.Zero)
                {
                    // Weight keeps three decimals, so 12.34567 becomes 12.346.
                    realWeight = Math.Round(realWeight, 3);
                }
                long? orderId = OrderId;
                // CalculateVolumeWeightWindow does the billed-weight work; this method only
                // supplies the order id, total volume and total weight before showing it modally.
                CalculateVolumeWeightWindow window = new CalculateVolumeWeightWindow();
                (window.DataContext as CalculateVolumeWeightWindowViewModel).OrderId = orderId;
                (window.DataContext as CalculateVolumeWeightWindowViewModel).RealOrderVolume = volume;
                (window.DataContext as CalculateVolumeWeightWindowViewModel).ScaleWeight = realWeight;

                window.ShowDialog();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 上一主单
        /// </summary>
        public void CopyBoxNum()
        {
            // At least one grid row is needed, because the first row supplies the box being
            // copied.
            if (ItemWeightData == null || ItemWeightData.Rows.Count == 0)
            {
                return;
            }
            // All four edit fields must hold values before the dialog opens, although the map
            // below is taken from the grid row, not from these fields.
            if (!NewWeight.HasValue || !NewLength.HasValue || !NewWidth.HasValue || !NewHeight.HasValue)
            {
                TipAndSpeech("", Data.Language.Get("Lang.Msg.WeightOrderMsg9"), false);
                return;
            }
            // Only row 0 is used; after a box scan it is the only row, after an order scan it is
            // the first row the query returned.
            DataRow dataRow = ItemWeightData.Rows[0];
            Dictionary<string, object> map = new Dictionary<string, object>();
            map.Add("id", dataRow["ID"]);
            map.Add("packingNo", dataRow["PACKING_NO"]);
            map.Add("actualWeight", dataRow["ACTUAL_WEIGHT"]);
            map.Add("actualLength", dataRow["ACTUAL_LENGTH"]);
            map.Add("actualWidth", dataRow["ACTUAL_WIDTH"]);
            map.Add("actualHeight", dataRow["ACTUAL_HEIGHT"]);
            map.Add("preWeight", dataRow["WEIGHT"]);
            map.Add("preLength", dataRow["LENGTH"]);
            map.Add("preWidth", dataRow["WIDTH"]);
            map.Add("preHeight", dataRow["HEIGHT"]);
            var boxNum = Converter.Convert<string>(dataRow["PACKING_NO"] == null ? "" : dataRow["PACKING_NO"]);
            // A row without a label cannot be copied, so the method ends without a message.
            if (string.IsNullOrWhiteSpace(boxNum))
            {
                return;
            }
            boxNum = boxNum.Trim().ToUpper();
            // A label with exactly two dash parts keeps only the part after the dash, so 'abc-001'
            // becomes '001'; any other label is passed on whole, trimmed and upper-cased.
            string[] strs = Regex.Split(boxNum, "-", RegexOptions.IgnoreCase);
            if (strs.Length == 2)
            {
                boxNum = Converter.Convert<string>(string.IsNullOrEmpty(strs[1]) ? "" : strs[1]);
            }

            // CopyBoxWeightWindow performs the copy from the order id, the short label and the
            // row's forecast and actual values.
            CopyBoxWeightWindow window = new CopyBoxWeightWindow();
            (window.DataContext as CopyBoxWeightWindowViewModel).OrderId = OrderId;
            (window.DataContext as CopyBoxWeightWindowViewModel).BoxNum = boxNum;
            (window.DataContext as CopyBoxWeightWindowViewModel).Map = map;
            window.ShowDialog();
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        public void DownloadPackingListWeightTemplate()
        {
            // The template file name comes from the language resources and is looked for in the
            // current working directory.
            string templateFile = Data.Language.Get("Lang.Template.5");
            var sourceFile = Directory.GetCurrentDirectory() + string.Format("\\{0}", templateFile);
            ExportUtils.DownloadTemplate(templateFile, sourceFile);
        }
        /// <summary>
        /// 导入箱规模板
        /// </summary>
        private void ImportPackingListWeightTemplate()
        {
            try
            {
                // Imported rows are stamped with OrderId, so nothing is imported without a current
                // order.
                if (!OrderId.HasValue)
                {
                    return;
                }
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = Data.Language.Get("Lang.characters.3");
                if (dlg.ShowDialog() == true)
                {
                    // Maps the localized column titles of the sheet to fixed names, so the reads
                    // below use the same keys whatever the language.
                    var headers = new Dictionary<string, string>{
                        {Data.Language.Get("Lang.BoxNum"), "BoxNum" },
                        {Data.Language.Get("Lang.RealWeight2"), "RealWeight" },
                        {Data.Language.Get("Lang.RealLength"), "RealLength" },
                        {Data.Language.Get("Lang.RealWidth"), "RealWidth" },
                        {Data.Language.Get("Lang.RealHeight"), "RealHeight" }
                    };
                    try
                    {
                        //得到excel转成的datatable
                        DataTable ImportDataTable = ExcelHelper.ExcelToTable(dlg.FileName, headers, "");
                        //清空界面数据
                        ItemWeightData.Clear();
                        // The grid was cleared just above, so the sheet replaces what was shown; a
                        // row that fails a check stops the loop and leaves the earlier rows in the
                        // grid.
                        for (int i = 0; i < ImportDataTable.Rows.Count; i++)
                        {
                            DataRow row = ImportDataTable.Rows[i];
                            var BoxNum = Converter.Convert<string>(row["BoxNum"] == null ? "" : row["BoxNum"]);
                            var RealWeight = Converter.Convert<decimal?>(row["RealWeight"] == null ? 0 : row["RealWeight"]);
                            var RealLength = Converter.Convert<decimal?>(row["RealLength"] == null ? 0 : row["RealLength"]);
                            var RealWidth = Converter.Convert<decimal?>(row["RealWidth"] == null ? 0 : row["RealWidth"]);
                            var RealHeight = Converter.Convert<decimal?>(row["RealHeight"] == null ? 0 : row["RealHeight"]);
                            // A missing label ends the import with a spoken required-field
                            // message.
                            if (string.IsNullOrEmpty(BoxNum))
                            {
                                TipAndSpeech("", Data.Language.Get("Lang.Validate.Required", "Lang.BoxNum"), Data.Language.Get("Lang.Validate.Required", "Lang.BoxNum"), false);
                                return;
                            }
                            if (RealWeight.HasValue)
                            {
                                // REGEX_NUM accepts only unsigned digits with an optional
                                // fraction, such as '12' or '12.5'; '-3', '.5' and '1e3' do not
                                // match, and values below zero are also refused by the explicit
                                // test.
                                if (!REGEX_NUM.IsMatch(RealWeight.ToString()) || RealWeight < 0)
                                {
                                    TipAndSpeech(RealWeight.ToString() ?? "", Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Weight"), Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Weight"), false);
                                    return;
                                }
                            }
                            if (RealLength.HasValue)
                            {
                                if (!REGEX_NUM.IsMatch(RealLength.ToString()) || RealLength < 0)
                                {
                                    TipAndSpeech(RealLength.ToString() ?? "", Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Length"), Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Length"), false);
                                    return;
                                }
                            }
                            if (RealWidth.HasValue)
                            {
                                if (!REGEX_NUM.IsMatch(RealWidth.ToString()) || RealWidth < 0)
                                {
                                    TipAndSpeech(RealWidth.ToString() ?? "", Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Width"), Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Width"), false);
                                    return;
                                }
                            }
                            if (RealHeight.HasValue)
                            {
                                if (!REGEX_NUM.IsMatch(RealHeight.ToString()) || RealHeight < 0)
                                {
                                    TipAndSpeech(RealHeight.ToString() ?? "", Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Height"), Data.Language.Get("Lang.Validate.InvalidFormat", "Lang.Height"), false);
                                    return;
                                }
                            }
                            //添加行
                            var dr = ItemWeightData.NewRow();
                            // Only order id, label and actual values are set; ID stays empty, so
                            // SaveBoxsWeight later sends these rows with a null id.
                            dr["ORDER_ID"] = OrderId;
                            dr["PACKING_NO"] = BoxNum;
                            dr["ACTUAL_WEIGHT"] = RealWeight;
                            dr["ACTUAL_LENGTH"] = RealLength;
                            dr["ACTUAL_WIDTH"] = RealWidth;
                            dr["ACTUAL_HEIGHT"] = RealHeight;
                            ItemWeightData.Rows.Add(dr);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures while reading the file or converting cells show the exception
                        // message as the displayed text.
                        TipAndSpeech("", Data.Language.Get("Lang.Error"), ex.Message, false);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                TipAndSpeech("", Data.Language.Get("Lang.Error"), ex.Message, false);
            }
        }

        /// <summary>
        /// 切换 箱唛 订单号输入框
        /// </summary>
        private void ChackScanOrderNumOrBoxNum()
        {
            // Box-label mode takes priority when both flags are set; when neither is set the page
            // falls back to box-label mode so one input is always shown.
            if (ScanBoxNum)
            {
                ScanOrderNum = false;
                IsShowBoxText = "Visible";
                IsShowOrderNumText = "Collapsed";
            }
            else if (ScanOrderNum)
            {
                ScanBoxNum = false;
                IsShowBoxText = "Collapsed";
                IsShowOrderNumText = "Visible";
            }
            else
            {
                ScanBoxNum = true;
                ScanOrderNum = false;
                IsShowBoxText = "Visible";
                IsShowOrderNumText = "Collapsed";
            }
        }

        /// <summary>
        /// 解析扫描枪所扫的状态
        /// </summary>
        /// <param name="keycode"></param>
        /// <returns>如果不是扫描枪扫的返回FALSE，如果是执行其他指令返回TRUE</returns>
        private bool Analysis(string keycode)
        {
            // A null code means the text is ordinary input that the caller should handle as a
            // label or order number.
            int? code = ScanKeyCodeUtils.AnalysisScanKeycode(keycode);
            if (!code.HasValue)
            {
                return false;
            }
            // Code 1 saves: the batch save in order-number mode, the single-box update in
            // box-label mode; with neither mode on it falls through and returns false.
            if (1 == code)
            {
                if (ScanOrderNum)
                {
                    SaveBoxsWeight();
                    return true;
                }
                else if (ScanBoxNum)
                {
                    UpdateWeight();
                    return true;
                }

            }
            else if (2 == code)
            {
                // Codes 2 and 4, and any number not listed, report the text as not handled.
                return false;
            }
            else if (3 == code)
            {
                // Code 3 opens the weight confirmation dialog.
                CheckConfirm();
                return true;

            }
            else if (4 == code)
            {
                return false;

            }
            return false;
        }

        /// <summary>
        /// 初始化Box数据列表
        /// </summary>
        void InitItemBoxData()
        {
            //初始化表格  
            ItemWeightData = new DataTable();
            // Replaces ItemWeightData with a new table: the selection column first, then the box
            // fields; VOLUME and ACTUAL_VOLUME receive L*W*H text written by AddItemBoxData and
            // UpdateItemBoxData.
            ItemWeightData.Columns.AddRange(new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("ID", null),
                DataColumnUtils.Create("PACKING_LIST_ID", null),
                DataColumnUtils.Create("ORDER_ID", null),
                DataColumnUtils.Create("PACKING_NO", ""),
                DataColumnUtils.Create("WEIGHT", null),
                DataColumnUtils.Create("ACTUAL_WEIGHT", null),
                DataColumnUtils.Create("LENGTH", null),
                DataColumnUtils.Create("WIDTH", null),
                DataColumnUtils.Create("HEIGHT", null),
                DataColumnUtils.Create("ACTUAL_LENGTH", null),
                DataColumnUtils.Create("ACTUAL_WIDTH", null),
                DataColumnUtils.Create("ACTUAL_HEIGHT", null),
                DataColumnUtils.Create("VOLUME", ""),
                DataColumnUtils.Create("ACTUAL_VOLUME", "")});
        }

        /// <summary>
        /// 在箱规表格中添加一个箱规的数据项
        /// </summary>
        private void AddItemBoxData(long? packingListId, long? orderId, string boxNum, decimal? weight, decimal? length, decimal? width, decimal? height, decimal? actual_weight, decimal? actual_length, decimal? actual_width, decimal? actual_height)
        {
            // Missing sides are shown as 0, so 50, 40 and null give '50*40*0'.
            string _volume = (length ?? 0) + "*" + (width ?? 0) + "*" + (height ?? 0);
            string _actual_volume = (actual_length ?? 0) + "*" + (actual_width ?? 0) + "*" + (actual_height ?? 0);
            // Replaces the grid with a new empty table, so the box added below is its only row;
            // InitBoxData then caches this table under the label.
            InitItemBoxData();
            System.Data.DataRow _row = ItemWeightData.NewRow();
            _row["PACKING_LIST_ID"] = packingListId;
            _row["ORDER_ID"] = orderId;
            _row["PACKING_NO"] = boxNum;
            _row["WEIGHT"] = weight;
            _row["ACTUAL_WEIGHT"] = actual_weight;
            _row["LENGTH"] = length;
            _row["WIDTH"] = width;
            _row["HEIGHT"] = height;
            _row["ACTUAL_LENGTH"] = actual_length;
            _row["ACTUAL_WIDTH"] = actual_width;
            _row["ACTUAL_HEIGHT"] = actual_height;
            _row["VOLUME"] = _volume;
            _row["ACTUAL_VOLUME"] = _actual_volume;
            ItemWeightData.Rows.Add(_row);
        }

        /// <summary>
        /// 添加一行
        /// </summary>
        public void AddBoxsLine()
        {
            // ItemWeightData is null after a failed order lookup, and then no row is added.
            if (ItemWeightData == null)
            {
                return;
            }
            // The new row carries only the order id and an empty label; the operator fills the
            // rest in the grid before SaveBoxsWeight checks it.
            var _row = ItemWeightData.NewRow();
            _row["ORDER_ID"] = OrderId;
            _row["PACKING_NO"] = "";
            _row["ACTUAL_WEIGHT"] = null;
            _row["ACTUAL_LENGTH"] = null;
            _row["ACTUAL_WIDTH"] = null;
            _row["ACTUAL_HEIGHT"] = null;
            ItemWeightData.Rows.Add(_row);
        }

        /// <summary>
        /// 更新箱规表格中的箱规的数据项
        /// </summary>
        private void UpdateItemBoxData(DataTable dt, decimal? actual_weight, decimal? actual_length, decimal? actual_width, decimal? actual_height)
        {
            // Writes to row 0 only, matching the one-row table a box scan leaves in
            // ItemWeightData; since that table is also the Dictionary entry for the label, the
            // cached grid shows the new values too.
            System.Data.DataRow _row = dt.Rows[0];
            _row["ACTUAL_WEIGHT"] = actual_weight;
            _row["ACTUAL_LENGTH"] = actual_length;
            _row["ACTUAL_WIDTH"] = actual_width;
            _row["ACTUAL_HEIGHT"] = actual_height;
            // Rebuilds the display text the same way as AddItemBoxData, with null sides shown as
            // 0.
            string _actual_volume = (actual_length ?? 0) + "*" + (actual_width ?? 0) + "*" + (actual_height ?? 0);
            _row["ACTUAL_VOLUME"] = _actual_volume;
        }
        /// <summary>
        /// 检查是否可以称重确认
        /// </summary>
        public void CheckConfirm()
        {
            try
            {
                // The dialog needs an order, so without one the operator is told to scan it first.
                if (!OrderId.HasValue)
                {
                    TipAndSpeech("", Data.Language.Get("Lang.Msg.CheckOrderMsg6"), Data.Language.Get("Lang.Msg.CheckOrderMsg6"), false);
                    return;
                }
                // NumberType goes to the dialog with the order id; a true dialog result blanks the
                // status line.
                ConfirmationBoxWeightWindow window = new ConfirmationBoxWeightWindow();
                (window.DataContext as ConfirmationBoxWeightWindowViewModel).OrderId = OrderId;
                (window.DataContext as ConfirmationBoxWeightWindowViewModel).NumberType = NumberType;
                if (window.ShowDialog() == true)
                {
                    TextTip = OperationMessage.ErrorMsg("", "");
                }
            }
            catch (Exception ex)
            {
                TipAndSpeech("", Data.Language.Get("Lang.Error"), ex.Message, false);
            }

        }

        /// <summary>
        /// Splits a scanned label into an order number, stored in WaybillNumOrReferNum, and the box
        /// number it returns: 'ABC-001' gives 'ABC' and '001'. A label that does not split in two,
        /// starts with TELREBEX and is longer than 12 characters keeps its first 12 characters as
        /// the order number and is returned whole. Anything else, including an empty part after the
        /// dash, returns an empty string and leaves WaybillNumOrReferNum as it was.
        /// </summary>
        private string ParsingInputBoxNumber(string boxnum2)
        {
            if (string.IsNullOrEmpty(boxnum2))
            {
                return "";
            }
            boxnum2 = boxnum2.Trim().ToUpper();
            string[] strs = Regex.Split(boxnum2.Trim().ToUpper(), "-", RegexOptions.IgnoreCase);
            if (strs.Length == 2)
            {
                WaybillNumOrReferNum = Converter.Convert<string>(string.IsNullOrEmpty(strs[0]) ? "" : strs[0]);
                return Converter.Convert<string>(string.IsNullOrEmpty(strs[1]) ? "" : strs[1]);
            }
            else if (boxnum2.StartsWith("TELREBEX") && boxnum2.Length > 12)
            {
                WaybillNumOrReferNum = Converter.Convert<string>(boxnum2.Substring(0, 12));
                return boxnum2;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// speakMessage is spoken with the current voice settings while errorMessage is the
        /// displayed text for both outcomes; status picks success or error styling for TextTip and
        /// the log entry, and the log is re-sorted with OperationMessage.DateTimeCom after each
        /// addition.
        /// </summary>
        private void TipAndSpeech(string boxNumOrSku, string speakMessage, string errorMessage, bool status)
        {
            Speech.SpeakAsync(SpeechSettingModel, speakMessage);
            if (status)
            {
                TextTip = OperationMessage.SuccessMsg(boxNumOrSku, errorMessage);
                OperationMessageList.Add(OperationMessage.SuccessOperationMessage(boxNumOrSku, errorMessage));
            }
            else
            {
                TextTip = OperationMessage.ErrorMsg(boxNumOrSku, errorMessage);
                OperationMessageList.Add(OperationMessage.ErrorOperationMessage(boxNumOrSku, errorMessage));
            }
            ListSortUtil.Sort(OperationMessageList, OperationMessage.DateTimeCom);

        }
        /// <summary>
        /// Used when the spoken and displayed texts are the same.
        /// </summary>
        private void TipAndSpeech(string boxNumOrSku, string message, bool status)
        {
            TipAndSpeech(boxNumOrSku, message, message, status);
        }
        /// <summary>
        /// 扫描箱唛
        /// </summary>
        public void ScanBox()
        {
            // An empty input is reported before anything else and changes no state.
            if (string.IsNullOrEmpty(BoxNum))
            {
                TipAndSpeech(BoxNum, SpeechSettingModel.CheckWeight.OrderBoxNumRequired, false);//请输入箱唛
                return;
            }
            string boxnum = BoxNum;
            // The input is cleared before processing so the next label can be scanned even if this
            // one fails.
            BoxNum = "";
            try
            {
                // Scanner command codes run their action instead of being read as a label.
                if (Analysis(boxnum))
                {
                    return;
                }
                //兼容 客户单号+箱唛  FBA编号+箱唛
                string boxnum2 = ParsingInputBoxNumber(boxnum);
                // An empty result means the text fit neither label format that
                // ParsingInputBoxNumber accepts.
                if (string.IsNullOrEmpty(boxnum2))
                {
                    TipAndSpeech(boxnum, SpeechSettingModel.CheckWeight.OrderBoxNumRequired, false);
                    return;
                }
                // The raw scan, not the parsed box number, is the cache key, so 'abc-001' and
                // 'ABC-001' are cached separately.
                BoxNum2 = boxnum;
                // The lookup runs on every scan, even for a cached label, and it may open the
                // add-order dialog when the box is not found.
                var map = QueryOrderByBoxNum(WaybillNumOrReferNum, boxnum2);
                if (map == null)
                {
                    // A failed lookup discards the whole box cache; QueryOrderByBoxNum has already
                    // shown the reason.
                    BoxDictionary = null;
                    return;
                }
                if (BoxDictionary == null)
                {
                    BoxDictionary = new Dictionary<string, Dictionary<string, object>>();
                }
                //如果为真就去缓存中拿去数据  
                if (BoxDictionary.ContainsKey(BoxNum2))
                {
                    // A non-empty cached entry wins over the fresh query, so actual values saved
                    // earlier through UpdateCacheData are shown; this path does not set
                    // IsSizeFocus.
                    var dicc = BoxDictionary[BoxNum2];
                    if (dicc != null && dicc.Count > 0)
                    {
                        InitBoxData(dicc);
                        TipAndSpeech(boxnum, SpeechSettingModel.CheckWeight.InputSuccess, true);
                        return;
                    }
                }
                //如果为假就去处理业务
                InitBoxData(map);
                // Moves focus to the size inputs after a freshly looked-up box.
                IsSizeFocus = true;
                TipAndSpeech(BoxNum2, SpeechSettingModel.CheckWeight.InputSuccess, true);
                // Stores the fresh query result; remove-then-add replaces any earlier entry,
                // though a non-empty cached entry has already returned above.
                if (BoxDictionary.ContainsKey(BoxNum2))
                {
                    BoxDictionary.Remove(BoxNum2);
                    BoxDictionary.Add(BoxNum2, map);
                }
                else
                {
                    BoxDictionary.Add(BoxNum2, map);
                }
            }
            catch (Exception)
            {
                // The general error text is spoken while the exception text from the speech
                // settings is displayed.
                TipAndSpeech(boxnum, Data.Language.Get("Lang.Error"), SpeechSettingModel.Exception, false);//异常
            }
        }

        /// <summary>
        /// 扫描订单号
        /// </summary>
        private void ScanOrderNumIc()
        {
            try
            {
                // Blanks the status line before each order scan.
                TextTip = OperationMessage.ErrorMsg("", "");
                if (string.IsNullOrEmpty(OrderNum))
                {
                    TipAndSpeech(OrderNum, SpeechSettingModel.CheckWeight.OrderRequired, false);//请输入订单号
                    return;
                }
                // Keeps a trimmed, upper-cased copy for lookup and logging, then clears the input
                // for the next scan.
                OrderNum2 = OrderNum.Trim().ToUpper();
                OrderNum = "";
                if (Analysis(OrderNum2))
                {
                    return;
                }
                QueryAllBoxByOrderNum(OrderNum2);

            }
            catch (Exception)
            {
                TipAndSpeech(OrderNum2, Data.Language.Get("Lang.Error"), SpeechSettingModel.Exception, false);//异常

            }
        }

        /// <summary>
        /// 根据订单查询所有箱唛
        /// </summary>
        /// <param name="orderNum"></param>
        private void QueryAllBoxByOrderNum(string orderNum)
        {
            try
            {
                if (string.IsNullOrEmpty(orderNum))
                {
                    return;
                }
                //清空Item列表数据
                ItemWeightData = null;
                // The grid was emptied just above, so a failed lookup leaves no rows from an
                // earlier order; upper-casing matches the UPPER comparisons in the SQL.
                orderNum = orderNum.ToUpper();
                // No box number is passed, so AutoAddOrder only checks that the order exists and
                // otherwise offers the add-order dialog; declining clears the header and OrderId.
                if (!AutoAddOrder(orderNum, null))
                {
                    TipAndSpeech(OrderNum2, SpeechSettingModel.CheckWeight.OrderRequired, false);
                    Attributes = null;
                    OrderId = null;
                    return;
                }
                //到数据库查找订单对应的箱唛
                string sql = string.Format(@"
                                              SELECT PL.ID,
                                                   PL.ORDER_ID,
                                                   PL.PACKING_NO,
                                                   PL.WEIGHT,
                                                   PL.LENGTH,
                                                   PL.WIDTH,
                                                   PL.HEIGHT,
                                                   NVL(PL.LENGTH,0) || '*' || NVL(PL.WIDTH,0) || '*' || NVL(PL.HEIGHT,0) AS VOLUME,
                                                   PL.ACTUAL_WEIGHT,
                                                   PL.ACTUAL_LENGTH,
                                                   PL.ACTUAL_WIDTH,
                                                   PL.ACTUAL_HEIGHT,
                                                   O.DEPARTURE,
                                                   O.REFER_NUM,
                                                   O.TELREBEX_WAREHOUSING_CODE,
                                                   O.EXPRESS_MODEL_CODE AS PRODUCT_CHANNEL_CODE,

                                                   O.DES,
                                                   O.PIECES AS ORDER_PIECES,
                                                   O.WEIGHT AS ORDER_WEIGHT,
                                                   O.VOLUME AS ORDER_VOLUME,
                                                   O.TOTAL_AMOUNT,
                                                   O.IS_TAX,
                                                   O.IS_CUSTOMS,
                                                   O.CUSTOMS_NUM,
                                                   O.CREATE_DATE AS ORDER_CREATE_DATE,
                                                   O.MODIFY_DATE AS ORDER_MODIFY_DATE,
                                                   O.STATUS AS ORDER_STATUS,
                                                   O.MEMO,
                                                   O.MANAGER_NAME,
                                                   O.WAYBILL_NUM,
                                                   O.TELREBEX_NUM,
                                                   O.DES_TYPE,
                                                   O.TERMS,
                                                   O.ITEM_TYPE,
                                                   O.SPECIAL_GOODS,
                                                   O.OUT_DATE,
                                                   O.OPER_MEMO,
                                                   C.NAME AS CLIENT_NAME,
                                                   C.ID AS CLIENT_ID
                                                   FROM T_PACKING_LIST PL
                                                   LEFT JOIN T_ORDER O ON O.ID= PL.ORDER_ID
                                                   LEFT JOIN T_CLIENT C
                                                    ON C.ID = O.CLIENT_ID
                                                   WHERE   PL.STATUS <> 0
                                                    AND  (UPPER(O.REFER_NUM) = '{0}' 
                                                        OR UPPER(O.TELREBEX_NUM) = '{0}'
                                                        OR UPPER(O.WAYBILL_NUM) = '{0}'  
                                                        OR UPPER(O.TRACKING_NUM) = '{0}') 
                                            ", orderNum.ToUpper().Replace("'", "''"));
                // Loads every box whose STATUS is not 0 for orders matched on REFER_NUM,
                // TELREBEX_NUM, WAYBILL_NUM or TRACKING_NUM, with order and client columns
                // repeated on each row; single quotes in the input are doubled before it goes into
                // the SQL text.
                ItemWeightData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                if (ItemWeightData != null && ItemWeightData.Rows.Count > 0)
                {
                    // Order-level fields and the header come from the first row.
                    System.Data.DataRow dataRow = ItemWeightData.Rows[0];
                    OrderId = Converter.Convert<long?>(dataRow["ORDER_ID"]);
                    ClientId = Converter.Convert<int?>(dataRow["CLIENT_ID"]);
                    ClientName = Converter.Convert<string>(dataRow["CLIENT_NAME"]);
                    WaybillNumber = Converter.Convert<string>(dataRow["WAYBILL_NUM"]);
                    OrderStatus = Converter.Convert<int?>(dataRow["ORDER_STATUS"]);
                    DateTime? orderCreateDate = Converter.Convert<DateTime?>(dataRow["ORDER_CREATE_DATE"]);
                    string createDate = "";
                    if (orderCreateDate.HasValue)
                    {
                        createDate = orderCreateDate.Value.ToString("yyyy-MM-dd HH:mm");
                    }
                    // A missing destination type falls back to 1 here, so the header shows the
                    // Lang.Enum.DesType.1 text; InitOrderData shows an empty value instead.
                    int? desType = Converter.Convert<int?>(dataRow["DES_TYPE"] == null ? null : dataRow["DES_TYPE"]);
                    // Goods type and special goods are stored as bit flags and expanded into names
                    // by TransformationValue.
                    var map = new Dictionary<string, object>{{Data.Language.Get("Lang.WaybillNumber"), Converter.Convert<string>(dataRow["WAYBILL_NUM"])},
                        {Data.Language.Get("Lang.AmazonTelrebexNum"), Converter.Convert<string>(dataRow["TELREBEX_NUM"])},
                        {Data.Language.Get("Lang.Client"), Converter.Convert<string>(dataRow["CLIENT_NAME"])},
                        {Data.Language.Get("Lang.StartStation"), Converter.Convert<string>(dataRow["DEPARTURE"])},
                        {Data.Language.Get("Lang.DesCoutry"), Converter.Convert<string>(dataRow["DES"])},
                        {Data.Language.Get("Lang.DesType"), Data.Language.Get("Lang.Enum.DesType." +(desType ?? 1)) },
                        {Data.Language.Get("Lang.TotalDeclarePrice"), Converter.Convert<decimal?>(dataRow["TOTAL_AMOUNT"])},
                        {Data.Language.Get("Lang.PreWeight2"), Converter.Convert<decimal?>(dataRow["ORDER_WEIGHT"])},
                        {Data.Language.Get("Lang.PreVolume"), Converter.Convert<decimal?>(dataRow["ORDER_VOLUME"]) },
                        {Data.Language.Get("Lang.PrePieces"), Converter.Convert<int?>(dataRow["ORDER_PIECES"]) },
                        {Data.Language.Get("Lang.ForecastDate"), createDate},
                        {Data.Language.Get("Lang.GoodsType"), TransformationValue(Converter.Convert<int?>(dataRow["ITEM_TYPE"]), "GoodsType")},
                        {Data.Language.Get("Lang.SpecialProducts"), TransformationValue(Converter.Convert<int?>(dataRow["SPECIAL_GOODS"]), "SpecialProducts")}
                    };
                    // Assigning null first raises a separate change notification before the new
                    // map is set.
                    Attributes = null;
                    Attributes = map;
                    TipAndSpeech(OrderNum2, SpeechSettingModel.CheckWeight.InputSuccess, true);
                }
                else
                {
                    // No box rows means the order is reported as not found and the header cleared,
                    // even when the order itself exists; OrderId keeps its previous value on this
                    // path.
                    TipAndSpeech(OrderNum2, SpeechSettingModel.CheckWeight.OrderRequired, false);
                    Attributes = null;
                }
            }
            catch (Exception)
            {
                TipAndSpeech(OrderNum2, Data.Language.Get("Lang.Error"), SpeechSettingModel.Exception, false);//异常
            }
        }

        /// <summary>
        /// 扫描尺寸
        /// </summary>
        public void ScanWeight()
        {
            // Only blanks the status line.
            TextTip = OperationMessage.ErrorMsg("", "");
        }

        private void UpdateWeight()
        {
            // Sends the current edit fields as a one-element list for the box named by BoxId;
            // fields are not checked here, so nulls are sent as they are.
            TextTip = OperationMessage.ErrorMsg("", "");
            var dataList = new List<object>();
            try
            {
                var pl = new
                {
                    id = BoxId,
                    orderId = OrderId,
                    actualWeight = NewWeight,
                    actualLength = NewLength,
                    actualWidth = NewWidth,
                    actualHeight = NewHeight
                };
                dataList.Add(pl);
                string param = JsonConvert.SerializeObject(dataList);

                // The last argument is the timeout handed to DataRequest.Post.
                JSONResult result = DataRequest.Post<int?>("/order/batchUpdateBox", param, 300000);
                if (result.Status == "success")
                {
                    // On success the grid row, the box cache and then the order status are
                    // updated; on failure none of them change.
                    UpdateItemBoxData(ItemWeightData, NewWeight, NewLength, NewWidth, NewHeight);
                    UpdateCacheData(BoxNum2, NewWeight, NewLength, NewWidth, NewHeight);
                    TipAndSpeech("", SpeechSettingModel.CheckWeight.SaveSuccess, true);//保存成功
                    //更新订单状态
                    UpdateOrderStatus();
                }
                else
                {
                    TipAndSpeech("", SpeechSettingModel.CheckWeight.SaveFail, false);//保存失败
                }
            }
            catch (Exception)
            {
                TipAndSpeech("", Data.Language.Get("Lang.Error"), SpeechSettingModel.Exception, false);
            }


        }

        private void UpdateOrderStatus()
        {
            // All exceptions are swallowed so a status or tracking failure never turns an already
            // reported successful save into an error.
            try
            {
                // Only a status below 12 is raised to 12; a null status or one of 12 or more sends
                // nothing.
                if (OrderStatus.HasValue && OrderStatus < 12)
                {
                    var param = JsonConvert.SerializeObject(new
                    {
                        id = OrderId,
                        status = 12
                    });
                    JSONResult orderResult = DataRequest.Post<int?>("/order/update", param, 300000);
                    if (orderResult.Status == "success")
                    {
                        // The local status changes only after the server reports success, so a
                        // later save does not send the update again.
                        OrderStatus = 12;
                        //自动添加称重的轨迹 CHECK_IN
                        var trackings = DataProvider.LoadOrderAutoTrack(null);
                        // The CHECK_IN tracking is added only when the auto-track list exists,
                        // contains that action and has AutoAdd set to true; any missing piece ends
                        // the method quietly.
                        if (trackings == null)
                        {
                            return;
                        }
                        var tracking = trackings.Find(o => "CHECK_IN".Equals(o.Action));
                        if (tracking == null)
                        {
                            return;
                        }
                        if (!tracking.AutoAdd.HasValue || !tracking.AutoAdd.Value)
                        {
                            return;
                        }
                        var param2 = JsonConvert.SerializeObject(new
                        {
                            orderId = OrderId,
                            orderAction = tracking.TrackingAlias,
                            templateName = tracking.TrackingName,
                            status = 12
                        });
                        DataRequest.Post<int?>("/tracking/add", param2, 300000);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 没有订单的时候  自动添加订单
        /// </summary>
        /// <param name="telrebexNum"></param>
        private bool AutoAddOrder(string telrebexNum, string packingListNum)
        {
            // Returns true at once when the order exists and, if a box number was given, that box
            // was added to it.
            if (IsAutoAddPackingNo(telrebexNum, packingListNum))
            {
                return true;
            }
            // Otherwise the operator is told the order is missing and the add-order dialog opens
            // with the scanned number as both TelrebexNum and ReferenceNo.
            TipAndSpeech("", SpeechSettingModel.CheckWeight.IsAutoAddOrder, false);//系统没有该订单，请录入订单
            AutoAddOrderWindow autoAddOrderWindow = new AutoAddOrderWindow();
            (autoAddOrderWindow.DataContext as AutoAddOrderWindowViewModel).OrderId = null;
            (autoAddOrderWindow.DataContext as AutoAddOrderWindowViewModel).TelrebexNum = telrebexNum;
            (autoAddOrderWindow.DataContext as AutoAddOrderWindowViewModel).ReferenceNo = telrebexNum;
            (autoAddOrderWindow.DataContext as AutoAddOrderWindowViewModel).PackingListNum = packingListNum;
            // Success needs both a true dialog result and the window's IsAutoAdd flag; callers
            // show their own not-found message when this returns false.
            if (autoAddOrderWindow.ShowDialog() == true && autoAddOrderWindow.IsAutoAdd)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 没有箱规的时候  自动添加箱子
        /// </summary>
        /// <param name="num"></param>
        /// <param name="packingNo"></param>
        private bool IsAutoAddPackingNo(string num, string packingNo)
        {
            // A blank number cannot match an order, so no query is made.
            if (string.IsNullOrWhiteSpace(num))
            {
                return false;
            }
            try
            {
                string sql = string.Format(@"SELECT O.ID
                                                    FROM T_ORDER O
                                                    WHERE 1 = 1
                                                   AND(UPPER(O.REFER_NUM) = '{0}'
                                                        OR UPPER(O.WAYBILL_NUM) = '{0}'
                                                        OR UPPER(O.TELREBEX_NUM) = '{0}'
                                                        OR UPPER(O.TRACKING_NUM) = '{0}' )", num.Replace("'", "''"));
                // Reads one order id matched on REFER_NUM, WAYBILL_NUM, TELREBEX_NUM or
                // TRACKING_NUM; no row or a null ID counts as no order.
                var map = DataRequest.QueryDictionary(sql, null, true);
                if (map == null || !Converter.Convert<long?>(map["ID"]).HasValue)
                {
                    return false;
                }
                long? orderId = Converter.Convert<long?>(map["ID"] == null ? null : map["ID"]);
                // With a box number, the box is added to the found order through
                // AutoAddTelrebexOrder and true means it was added; without one, finding the order
                // is enough.
                if (!string.IsNullOrWhiteSpace(packingNo))
                {
                    if (AutoAddOrderWindowViewModel.AutoAddTelrebexOrder(orderId, null, null, null, null, null, packingNo))
                    {
                        //添加成功自动添加订单
                        TipAndSpeech(num + "-" + packingNo, SpeechSettingModel.CheckWeight.IsAutoAddOrderPackingNo, SpeechSettingModel.CheckWeight.IsAutoAddOrderPackingNo, false);
                        return true;
                    }
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception counts as no order, which makes AutoAddOrder open the dialog.
                return false;
            }
        }



        private Dictionary<string, object> QueryOrderByBoxNum(string waybillNumOrReferNum, string boxNum)
        {
            // Both parts of the label are needed; a missing part is reported and BoxId cleared.
            if (string.IsNullOrEmpty(boxNum) || string.IsNullOrEmpty(waybillNumOrReferNum))
            {
                TipAndSpeech(waybillNumOrReferNum + "-" + boxNum, Data.Language.Get("Lang.Msg.CheckOrderMsg2"), false);//订单号或箱唛不能为空
                BoxId = null;
                return null;
            }
            //第一步：FBA编号+箱唛
            string sql = string.Format(@"SELECT   PL.ID,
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
                                                  
                                                   O.IS_TAX,
                                                   O.IS_CUSTOMS,
                                                   O.CUSTOMS_NUM,
                                                  
                                                   O.CREATE_DATE AS ORDER_CREATE_DATE,
                                                   O.MODIFY_DATE AS ORDER_MODIFY_DATE,
                                                   O.STATUS AS ORDER_STATUS,
                                                   O.MEMO,
                                                   O.MANAGER_NAME,
                                                   O.WAYBILL_NUM,
                                                   O.DES_TYPE,
                                                   O.TERMS,
                                                   O.ITEM_TYPE,
                                                   O.SPECIAL_GOODS,
                                                   O.OUT_DATE,
                                                   O.OPER_MEMO
                                                  FROM T_PACKING_LIST PL
                                                  LEFT JOIN T_ORDER O
                                                    ON O.ID = PL.ORDER_ID
                                                  LEFT JOIN T_CLIENT C
                                                    ON C.ID = O.CLIENT_ID
                                                 WHERE 1 = 1
                                                   AND (UPPER(O.REFER_NUM) = '{0}' 
                                                        OR UPPER(O.WAYBILL_NUM) = '{0}'
                                                        OR instr(UPPER(O.TELREBEX_NUM),'{0}')>0
                                                        OR UPPER(O.TRACKING_NUM) = '{0}'
                                                ) AND UPPER(PL.PACKING_NO) = '{1}'", waybillNumOrReferNum.Replace("'", "''"), boxNum.Replace("'", "''"));
            // Matches an exact upper-cased PACKING_NO inside an order found by REFER_NUM,
            // WAYBILL_NUM or TRACKING_NUM, or by a TELREBEX_NUM that merely contains the scanned
            // text; both inputs arrive upper-cased, so the match ignores case.
            Dictionary<string, object> map = DataRequest.QueryDictionary(sql, null, true);
            //匹配订单FBA+箱唛
            if (map == null || !Converter.Convert<long?>(map["ORDER_ID"]).HasValue)
            {
                //进行自动添加订单处理  TELREBEX+包裹单
                if (AutoAddOrder(waybillNumOrReferNum, boxNum))
                {
                    // The same query is run once more after the order or box was added.
                    map = DataRequest.QueryDictionary(sql, null, true);
                }
            }
            // Still no match: the tip is shown, BoxId cleared and null returned, which ScanBox
            // answers by dropping its cache.
            if (map == null || !Converter.Convert<long?>(map["ORDER_ID"]).HasValue)
            {
                TipAndSpeech(waybillNumOrReferNum + "-" + boxNum, Data.Language.Get("Lang.Msg.CheckOrderMsg1"), false);
                BoxId = null;
                return null;
            }
            // Only the status is applied here; InitBoxData applies the rest of the row later.
            OrderStatus = Converter.Convert<int?>(map["ORDER_STATUS"]);

            return map;
        }

        /// <summary>
        /// 初始化订单数据
        /// </summary>
        /// <param name="dicc"></param>
        private void InitOrderData(Dictionary<string, object> dicc)
        {
            // Fills the order header from one box lookup row; unlike the order-scan path it has no
            // TELREBEX_NUM entry and shows an empty destination type when none is stored.
            OrderId = Converter.Convert<long?>(dicc["ORDER_ID"]);
            ClientId = Converter.Convert<int?>(dicc["CLIENT_ID"]);
            ClientName = Converter.Convert<string>(dicc["CLIENT_NAME"]);
            WaybillNumber = Converter.Convert<string>(dicc["WAYBILL_NUM"]);
            DateTime? orderCreateDate = Converter.Convert<DateTime?>(dicc["ORDER_CREATE_DATE"]);
            string createDate = "";
            if (orderCreateDate.HasValue)
            {
                createDate = orderCreateDate.Value.ToString("yyyy-MM-dd HH:mm");
            }
            string desTypeStr = "";
            var desType = Converter.Convert<int?>(dicc["DES_TYPE"] == null ? null : dicc["DES_TYPE"]);
            if (desType.HasValue)
            {
                desTypeStr = Data.Language.Get(string.Concat("Lang.Enum.DesType.", desType));
            }
            try
            {
                // The box query selects O.VOLUME without an alias, so the forecast volume is read
                // from VOLUME here rather than ORDER_VOLUME.
                var map = new Dictionary<string, object>{{Data.Language.Get("Lang.WaybillNumber"), Converter.Convert<string>(dicc["WAYBILL_NUM"])},
                        {Data.Language.Get("Lang.Client"), Converter.Convert<string>(dicc["CLIENT_NAME"])},
                        {Data.Language.Get("Lang.StartStation"), Converter.Convert<string>(dicc["DEPARTURE"])},
                        {Data.Language.Get("Lang.DesCoutry"), Converter.Convert<string>(dicc["DES"])},
                        {Data.Language.Get("Lang.DesType"), desTypeStr},
                        {Data.Language.Get("Lang.TotalDeclarePrice"), Converter.Convert<decimal?>(dicc["TOTAL_AMOUNT"])},
                        {Data.Language.Get("Lang.PreWeight2"), Converter.Convert<decimal?>(dicc["ORDER_WEIGHT"])},
                        {Data.Language.Get("Lang.PreVolume"), Converter.Convert<decimal?>(dicc["VOLUME"]) },
                        {Data.Language.Get("Lang.PrePieces"), Converter.Convert<int?>(dicc["ORDER_PIECES"]) },
                        {Data.Language.Get("Lang.ForecastDate"), createDate},
                        {Data.Language.Get("Lang.GoodsType"), TransformationValue(Converter.Convert<int?>(dicc["ITEM_TYPE"]), "GoodsType")},
                        {Data.Language.Get("Lang.SpecialProducts"), TransformationValue(Converter.Convert<int?>(dicc["SPECIAL_GOODS"]), "SpecialProducts")}
                    };
                Attributes = null;
                Attributes = map;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 初始化业务数据
        /// </summary>
        /// <param name="dicc"></param>
        private void InitBoxData(Dictionary<string, object> dicc)
        {
            // Order header first, then the box: forecast weight and sizes stay local and only feed
            // a new grid row, while the ACTUAL_ values load into the edit fields.
            InitOrderData(dicc);
            BoxId = Converter.Convert<long?>(dicc["ID"]);
            decimal? wight = Converter.Convert<decimal?>(dicc["WEIGHT"]);
            decimal? length = Converter.Convert<decimal?>(dicc["LENGTH"]);
            decimal? width = Converter.Convert<decimal?>(dicc["WIDTH"]);
            decimal? height = Converter.Convert<decimal?>(dicc["HEIGHT"]);
            NewWeight = Converter.Convert<decimal?>(dicc["ACTUAL_WEIGHT"]);
            NewLength = Converter.Convert<decimal?>(dicc["ACTUAL_LENGTH"]);
            NewWidth = Converter.Convert<decimal?>(dicc["ACTUAL_WIDTH"]);
            NewHeight = Converter.Convert<decimal?>(dicc["ACTUAL_HEIGHT"]);
            // A label seen before reuses its cached table, keeping any grid edits; a new label
            // gets a one-row table that is then cached. BoxNum2 must already hold the current
            // label.
            if (Dictionary.ContainsKey(BoxNum2))
            {
                ItemWeightData = Dictionary[BoxNum2];
            }
            else
            {
                AddItemBoxData(BoxId, OrderId, BoxNum2, wight, length, width, height, NewWeight, NewLength, NewWidth, NewHeight);
                Dictionary.Add(BoxNum2, ItemWeightData);
            }
        }

        /// <summary>
        /// 更新缓存数据
        /// </summary>
        /// <param name="boxNum"></param>
        private void UpdateCacheData(string boxNum, decimal? actual_weight, decimal? actual_length, decimal? actual_width, decimal? actual_height)
        {
            // Labels never cached are skipped; BoxDictionary itself must not be null here.
            if (!BoxDictionary.ContainsKey(boxNum))
            {
                return;
            }
            // Edits the cached map in place, so its values are already updated before the remove
            // and re-add under the same key.
            var box = BoxDictionary[boxNum];
            box["ACTUAL_WEIGHT"] = actual_weight;
            box["ACTUAL_LENGTH"] = actual_length;
            box["ACTUAL_WIDTH"] = actual_width;
            box["ACTUAL_HEIGHT"] = actual_height;
            BoxDictionary.Remove(boxNum);
            BoxDictionary[boxNum] = box;
        }
        /// <summary>
        /// 批量保存箱规的实际重量
        /// </summary>
        private void SaveBoxsWeight()
        {
            try
            {
                // An empty grid is reported instead of posting an empty list.
                if (ItemWeightData == null || ItemWeightData.Rows.Count == 0)
                {
                    TipAndSpeech("", Data.Language.Get("Lang.Msg.WeightOrderMsg3"), false);
                    return;
                }
                var dataList = new List<object>();
                foreach (DataRow dataRow in ItemWeightData.Rows)
                {
                    var actualWeight = Converter.Convert<decimal?>(dataRow["ACTUAL_WEIGHT"]);
                    var actualLength = Converter.Convert<decimal?>(dataRow["ACTUAL_LENGTH"]);
                    var actualWidth = Converter.Convert<decimal?>(dataRow["ACTUAL_WIDTH"]);
                    var actualHeight = Converter.Convert<decimal?>(dataRow["ACTUAL_HEIGHT"]);
                    // Each row needs all four actual values present and not below zero; the first
                    // failing row stops the save with a message for that value, and nothing is
                    // sent.
                    if (!actualWeight.HasValue || actualWeight < 0)
                    {
                        TipAndSpeech("", Data.Language.Get("Lang.Msg.WeightOrderMsg4"), false);//请录入箱规清单的实际重量
                        return;
                    }
                    if (!actualLength.HasValue || actualLength < 0)
                    {
                        TipAndSpeech("", Data.Language.Get("Lang.Msg.WeightOrderMsg5"), false);//请录入箱规清单的实际长度
                        return;
                    }
                    if (!actualWidth.HasValue || actualWidth < 0)
                    {
                        TipAndSpeech("", Data.Language.Get("Lang.Msg.WeightOrderMsg6"), false);//请录入箱规清单的实际宽度
                        return;
                    }
                    if (!actualHeight.HasValue || actualHeight < 0)
                    {
                        TipAndSpeech("", Data.Language.Get("Lang.Msg.WeightOrderMsg7"), false);//请录入箱规清单的实际高度
                        return;
                    }
                    // id comes from the row and is null for rows from import or AddBoxsLine;
                    // orderId always comes from the current OrderId rather than the row's
                    // ORDER_ID.
                    var pl = new
                    {
                        id = Converter.Convert<long?>(dataRow["ID"]),
                        orderId = Converter.Convert<long?>(OrderId),
                        packingNo = Converter.Convert<string>(dataRow["PACKING_NO"]),
                        actualWeight = actualWeight,
                        actualLength = actualLength,
                        actualWidth = actualWidth,
                        actualHeight = actualHeight
                    };
                    dataList.Add(pl);
                }
                string param = JsonConvert.SerializeObject(dataList);
                // Uses the batch weight endpoint; unlike UpdateWeight, success leaves both caches
                // unchanged.
                JSONResult result = DataRequest.Post<int?>("/order/batchUpdateBoxWeight", param, 300000);
                if (result.Status == "success")
                {
                    TipAndSpeech("", SpeechSettingModel.CheckWeight.SaveSuccess, true);//保存成功
                    //更新订单状态
                    UpdateOrderStatus();
                }
                else
                {
                    TipAndSpeech("", SpeechSettingModel.CheckWeight.SaveFail, false);//保存失败
                }

            }
            catch (Exception)
            {
                TipAndSpeech("", Data.Language.Get("Lang.Error"), SpeechSettingModel.Exception, false);
            }
        }
        private string TransformationValue(int? value, string parameter)
        {
            // Turns a bit-flag value into comma-separated localized names, largest flag first:
            // with parameter GoodsType, 5 splits into 4 and 1 and yields the texts of
            // Lang.Enum.GoodsType.4 and Lang.Enum.GoodsType.1. Null or 0 gives an empty string.
            if (!value.HasValue)
            {
                return "";
            }
            var list = ConverValue(value.Value);
            if (list != null && list.Count > 0)
            {
                string values = "";
                foreach (var item in list)
                {
                    values = values + "," + Data.Language.Get("Lang.Enum." + parameter + "." + item);
                }
                // Substring(1) drops the comma the loop places before the first name.
                return values.Substring(1);
            }
            return "";
        }

        private List<int> ConverValue(int value)
        {
            // Writes the value in binary and, for each 1 digit, builds that digit's power of two
            // as '1' followed by one '0' per lower digit: 6 is '110' and gives 4 then 2, while 0
            // is '0' and gives an empty list.
            string s = Convert.ToString(value, 2);
            List<int> matches = new List<int>();
            for (int i = 0; i < s.Length; i++)
            {
                string bits = "";
                if ("1".Equals(s[i].ToString()))
                {
                    bits = @"1";
                    for (int j = i + 1; j < s.Length; j++)
                    {
                        bits = bits + @"0";
                    }
                }
                if (!string.IsNullOrEmpty(bits))
                {
                    var flag = Convert.ToInt32(bits, 2);
                    matches.Add(flag);
                }
            }
            return matches;
        }
    }
}
