/*
 * Runs a bagging screen. The operator scans codes of the form "order-box", and the screen groups
 * the ticked boxes of one order into numbered bags held in DataTable. It can then save those bags,
 * push them, print labels for them, import them from Excel or export them. A scan resolves the
 * order through QueryByBoxNum and loads the order's boxes into BoxNumsList and AllBoxNumList. It
 * also loads already-saved bags into DataTable and strikes their boxes from BoxNumsList;
 * ConfirmationSave then turns the ticked boxes into a new "B<n>" row. OrderId, ClientId, OrderNum,
 * the two box lists and DataTable are shared by every command, and switching to a different order
 * clears the lists and table. Outcomes are reported through TipAndSpeech, and scanned control
 * codes can trigger save, print, bag and push.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Collections.Generic;
using Common.Export;
using Common.Utils;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using TELREBEX.Base.Models;
using TELREBEX.Base.Models.Settings;
using TELREBEX.Base.Utils;
using Spire.Pdf;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Drawing.Printing;
using Common;
using TELREBEX.Base.Views.Operate;

namespace TELREBEX.Base.ViewModels.Operate
{
    /// <summary>
    /// View model behind the bagging page. Its commands are bound from the view, and every handler
    /// catches its own exceptions and reports them through TipAndSpeech, except
    /// CalculateBilldWeight and ExportData.
    /// </summary>
    class BaggingOffPageViewModel : NotificationObject
    {
        /// <summary>
        /// Matches unsigned decimal text such as "12" or "12.5" but not "-3" or "1e5". Import uses
        /// it to check the text form of converted weights and dimensions.
        /// </summary>
        private readonly static Regex REGEX_NUM = new Regex(@"^\d+(\.\d+)?$");
        public DelegateCommand UpdateCommand { get; private set; } //修改 
        public DelegateCommand ScanBoxCommand { get; private set; }//请求服务区扫箱号
        public DelegateCommand PrintLabelCommand { get; private set; }//打印标签
        public DelegateCommand ConfirmationBagCommand { get; private set; }//装袋确认
        public DelegateCommand CancelBagCommand { get; private set; }//取消装袋
        public DelegateCommand ImportExeclCommand { get; private set; }//导入
        public DelegateCommand DownloadTemplateCommand { get; private set; }//下载模板
        public DelegateCommand SaveCommand { get; private set; }//保存
        public DelegateCommand BaggingQuickCommand { get; private set; }//装袋快捷调用 
        public DelegateCommand PushCommand { get; private set; }//推送数据
        public DelegateCommand ExportDataCommand { get; private set; }//导出数据
        /// <summary>
        /// Opens the volume and weight dialog with totals that CalculateBilldWeight computes from
        /// the order's saved packages.
        /// </summary>
        public DelegateCommand CalculateBilldWeightCommand { get; private set; }
        private string _selectionFormat;

        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }
        private SpeechSettingModel _speechSettingModel;
        public SpeechSettingModel SpeechSettingModel
        {
            get { return _speechSettingModel; }
            set
            {
                _speechSettingModel = value;
                this.RaisePropertyChanged("SpeechSettingModel");
            }
        }
        private PrinterSetting _printerSetting;
        public PrinterSetting PrinterSetting
        {
            get { return _printerSetting; }
            set
            {
                _printerSetting = value;
                this.RaisePropertyChanged("PrinterSetting");
            }
        }
        /// <summary>
        /// Tri-state header checkbox. Null leaves rows untouched, while true or false is copied
        /// into the IsSelected cell of every row of DataTable.
        /// </summary>
        private bool? _IsSelectAll = false;
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll.HasValue)
                {
                    if (this.DataTable != null)
                    {
                        foreach (DataRow dr in this.DataTable.Rows)
                        {
                            dr["IsSelected"] = value;
                        }
                    }
                }
                this.RaisePropertyChanged("IsSelectAll");
            }
        }
        /// <summary>
        /// These four strings hold VisibilityModel values for the add, import, print and push
        /// buttons. The constructor sets them from the user's permissions.
        /// </summary>
        private string _isHiddenAddBagCommand;
        public string IsHiddenAddBagCommand
        {
            get { return _isHiddenAddBagCommand; }
            set
            {
                _isHiddenAddBagCommand = value;
                this.RaisePropertyChanged("IsHiddenAddBagCommand");
            }
        }
        private string _isHiddenImportExeclCommand;
        public string IsHiddenImportExeclCommand
        {
            get { return _isHiddenImportExeclCommand; }
            set
            {
                _isHiddenImportExeclCommand = value;
                this.RaisePropertyChanged("IsHiddenImportExeclCommand");
            }
        }
        private string _isHiddenPrintLabelCommand;
        public string IsHiddenPrintLabelCommand
        {
            get { return _isHiddenPrintLabelCommand; }
            set
            {
                _isHiddenPrintLabelCommand = value;
                this.RaisePropertyChanged("IsHiddenPrintLabelCommand");
            }
        }
        private string _isHiddenPushCommand;
        public string IsHiddenPushCommand
        {
            get { return _isHiddenPushCommand; }
            set
            {
                _isHiddenPushCommand = value;
                this.RaisePropertyChanged("IsHiddenPushCommand");
            }
        }

        //客户ID
        private int? _clientId;
        public int? ClientId
        {
            get { return _clientId; }
            set { _clientId = value; this.RaisePropertyChanged("ClientId"); }
        }
        /// <summary>
        /// Order currently being bagged, and the key for every package query, push and export. It
        /// stays null until a scan or an import resolves an order.
        /// </summary>
        private long? _orderId;
        public long? OrderId
        {
            get { return _orderId; }
            set { _orderId = value; this.RaisePropertyChanged("OrderId"); }
        }
        /// <summary>
        /// Waybill number of the resolved order. It is used as the subject of tips and is written
        /// into the WAYBILL_NUM cell of new bag rows.
        /// </summary>
        private string _orderNum;
        public string OrderNum
        {
            get { return _orderNum; }
            set { _orderNum = value; this.RaisePropertyChanged("OrderNum"); }
        }
        private string _trackingNum;
        public string TrackingNum
        {
            get { return _trackingNum; }
            set { _trackingNum = value; this.RaisePropertyChanged("TrackingNum"); }
        }
        private string _referNum;
        public string ReferNum
        {
            get { return _referNum; }
            set { _referNum = value; this.RaisePropertyChanged("ReferNum"); }
        }
        /// <summary>
        /// Raw scanner input bound to the text box. ScanBox copies it and then blanks it, so the
        /// field is ready for the next scan whatever the outcome.
        /// </summary>
        private string _boxNum;
        public string BoxNum
        {
            get { return _boxNum; }
            set { _boxNum = value; this.RaisePropertyChanged("BoxNum"); }
        }
        /// <summary>
        /// Box part, after the dash, of the last scan that matched an order.
        /// </summary>
        private string _boxNum2;
        public string BoxNum2
        {
            get { return _boxNum2; }
            set { _boxNum2 = value; this.RaisePropertyChanged("BoxNum2"); }
        }
        private string _waybillNumber;
        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set { _waybillNumber = value; this.RaisePropertyChanged("WaybillNumber"); }
        }
        /// <summary>
        /// Part before the dash of the last two-part scan, set as a side effect of
        /// ParsingInputBoxNumber. QueryByBoxNum matches it against the refer, waybill and tracking
        /// numbers.
        /// </summary>
        private string _waybillNumOrReferNum;
        public string WaybillNumOrReferNum
        {
            get { return _waybillNumOrReferNum; }
            set { _waybillNumOrReferNum = value; this.RaisePropertyChanged("WaybillNumOrReferNum"); }
        }
        /// <summary>
        /// Most recent single message shown to the operator. OperationMessageList keeps the full
        /// history.
        /// </summary>
        private OperationMessage _textTip;
        public OperationMessage TextTip
        {
            get { return _textTip; }
            set { _textTip = value; this.RaisePropertyChanged("TextTip"); }
        }
        /// <summary>
        /// 当前要装袋的箱子
        /// </summary>
        private ObservableCollection<BoxNumber> _boxNumsList;
        /// <summary>
        /// Boxes of the current order that are not yet in any bag. IsSelected true means the box
        /// has been scanned for the next bag.
        /// </summary>
        public ObservableCollection<BoxNumber> BoxNumsList
        {
            get { return _boxNumsList; }
            set { _boxNumsList = value; this.RaisePropertyChanged("BoxNumsList"); }
        }

        /// <summary>
        /// Maps each order id to the box collection last loaded for it by QueryAllBoxNumByOrder.
        /// </summary>
        private Dictionary<long, ObservableCollection<BoxNumber>> _dic;
        public Dictionary<long, ObservableCollection<BoxNumber>> Dic
        {
            get { return _dic; }
            set { _dic = value; this.RaisePropertyChanged("Dic"); }
        }

        /// <summary>
        /// 所有箱号
        /// </summary>
        private List<string> _allBoxNumList;
        /// <summary>
        /// Every box number loaded for the current order. Unlike BoxNumsList, bagging does not
        /// remove entries from it; BoolBoxNumIsTrue uses it to test whether a box belongs to the
        /// order.
        /// </summary>
        public List<string> AllBoxNumList
        {
            get { return _allBoxNumList; }
            set { _allBoxNumList = value; this.RaisePropertyChanged("AllBoxNumList"); }
        }
        /// <summary>
        /// 装袋绑定箱号数据
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// One row per bag. PACKAGE_NO holds names such as "B1" or "B2", and BOXES holds
        /// comma-separated box numbers such as "3,4,7".
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; this.RaisePropertyChanged("DataTable"); }
        }

        /// <summary>
        /// 当前被选中的订单料号列表
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; this.RaisePropertyChanged("Row"); }
        }
        /// <summary>
        /// When true, ConfirmationSave sends the new bag's label straight to the configured printer
        /// instead of opening it.
        /// </summary>
        private bool _isPrintLabel;

        public bool IsPrintLabel
        {
            get { return _isPrintLabel; }
            set
            {
                _isPrintLabel = value;
                this.RaisePropertyChanged("IsPrintLabel");
            }
        }
        /// <summary>
        /// Cleared while Save runs and restored in its finally block, so the button cannot start a
        /// second save mid-request.
        /// </summary>
        private bool _saveBtnIsEnabled = true;
        public bool SaveBtnIsEnabled
        {
            get { return _saveBtnIsEnabled; }
            set { _saveBtnIsEnabled = value; this.RaisePropertyChanged("SaveBtnIsEnabled"); }
        }
        /// <summary>
        /// Cleared while PushData runs and restored in its finally block.
        /// </summary>
        private bool _pushBtnIsEnabled = true;
        public bool PushBtnIsEnabled
        {
            get { return _pushBtnIsEnabled; }
            set { _pushBtnIsEnabled = value; this.RaisePropertyChanged("PushBtnIsEnabled"); }
        }
        private ObservableCollection<OperationMessage> _operationMessageList;

        public ObservableCollection<OperationMessage> OperationMessageList
        {
            get { return _operationMessageList; }
            set
            {
                this._operationMessageList = value;
                this.RaisePropertyChanged("OperationMessageList");
            }
        }

        /// <summary>
        /// Loads the speech and printer settings, hides the four permission-controlled buttons,
        /// then shows each one the user holds a permission for.
        /// </summary>
        public BaggingOffPageViewModel()
            : base()
        {
            OperationMessageList = new ObservableCollection<OperationMessage>();
            SpeechSettingModel = SerializeUtils.Get<SpeechSettingModel>();
            PrinterSetting = SerializeUtils.Get<PrinterSetting>();
            IsHiddenAddBagCommand = VisibilityModel.COLLAPSED;
            IsHiddenImportExeclCommand = VisibilityModel.COLLAPSED;
            IsHiddenPrintLabelCommand = VisibilityModel.COLLAPSED;
            IsHiddenPushCommand = VisibilityModel.COLLAPSED;

            if (UserPermition.HasPermition("AddPackage"))
                IsHiddenAddBagCommand = VisibilityModel.VISIBLE;
            if (UserPermition.HasPermition("ImportPackage"))
                IsHiddenImportExeclCommand = VisibilityModel.VISIBLE;
            if (UserPermition.HasPermition("PrintPackage"))
                IsHiddenPrintLabelCommand = VisibilityModel.VISIBLE;
            if (UserPermition.HasPermition("PushPackage"))
                IsHiddenPushCommand = VisibilityModel.VISIBLE;

            IsPrintLabel = false;
            PrintLabelCommand = new DelegateCommand(PrintLabel);
            ConfirmationBagCommand = new DelegateCommand(ConfirmationSave);
            CancelBagCommand = new DelegateCommand(CancelBag);
            ScanBoxCommand = new DelegateCommand(ScanBox);
            SaveCommand = new DelegateCommand(Save);
            BaggingQuickCommand = new DelegateCommand(BaggingQuick);
            ImportExeclCommand = new DelegateCommand(Import);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            PushCommand = new DelegateCommand(PushData);
            ExportDataCommand = new DelegateCommand(ExportData);
            // Gives an empty table with the expected columns, so bagging and import can add rows
            // before any order has been scanned.
            InitDataTable();
            // QueryAllBoxNumByOrder writes into Dic, so it must exist before the first scan.
            Dic = new Dictionary<long, ObservableCollection<BoxNumber>>();
            CalculateBilldWeightCommand = new DelegateCommand(CalculateBilldWeight);
        }

        /// <summary>
        /// Totals weight and volume over the order's packages as stored in the database, not the
        /// unsaved rows in DataTable. It then opens the dialog with those totals; nothing happens
        /// while OrderId is null.
        /// </summary>
        public void CalculateBilldWeight()
        {
            try
            {
                if (!OrderId.HasValue)
                    return;
                // nvl turns a missing value into 0. A package lacking any one dimension therefore
                // adds 0 to the volume, and one without a weight adds 0 to the weight.
                string sql = $@"select p.PACKAGE_NO,   nvl(p.LENGTH,0)*nvl(p.WIDTH,0)*nvl(p.HEIGHT,0) as lwh,nvl(WEIGHT,0) as WEIGHT
                                from T_PACKAGE p where p.ORDER_ID={OrderId}";
                DataTable table = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse); ;
                if (table == null || table.Rows.Count == 0)
                    return;
                decimal sumWeight = 0;
                decimal sumVolume = 0;
                foreach (DataRow item in table.Rows)
                {
                    sumWeight += Converter.Convert<decimal?>(item["WEIGHT"] == null ? 0 : item["WEIGHT"]).Value;
                    sumVolume += Converter.Convert<decimal?>(item["LWH"] == null ? 0 : item["LWH"]).Value;
                }
                // Example: packages of 50x40x30 and 20x20x20 give 60000 + 8000 = 68000, which is
                // divided by 1,000,000 and rounded to 6 places to give 0.068.
                if (sumVolume > 0)//cm
                    sumVolume= Math.Round(sumVolume / 1000000, 6);//m3
                if(sumWeight>0)
                    sumWeight= Math.Round(sumWeight, 3);
                long? orderId = OrderId;
                // The three values are set on the dialog's view model before ShowDialog, which
                // blocks until the dialog closes.
                var view = new CalculateVolumeWeightWindow();
                (view.DataContext as CalculateVolumeWeightWindowViewModel).OrderId = orderId;
                (view.DataContext as CalculateVolumeWeightWindowViewModel).RealOrderVolume = sumVolume;
                (view.DataContext as CalculateVolumeWeightWindowViewModel).ScaleWeight = sumWeight;

                view.ShowDialog();
            }
            catch (Exception)
            {
                // Rethrows unchanged, so any failure reaches the command's caller instead of being
                // shown as a tip.
                throw;
            }            
        }

        #region   方法

        /// <summary>
        /// Speaks speakMessage asynchronously and shows message as the current tip. It also appends
        /// a success or error entry, chosen by status, and re-sorts the log with
        /// OperationMessage.DateTimeCom.
        /// </summary>
        private void TipAndSpeech(string boxNumOrSku, string speakMessage, string message, bool status)
        {
            Speech.SpeakAsync(this.SpeechSettingModel, speakMessage);
            if (status)
            {
                this.TextTip = OperationMessage.SuccessMsg(boxNumOrSku, message);
                this.OperationMessageList.Add(OperationMessage.SuccessOperationMessage(boxNumOrSku, message));
            }
            else
            {
                this.TextTip = OperationMessage.ErrorMsg(boxNumOrSku, message);
                this.OperationMessageList.Add(OperationMessage.ErrorOperationMessage(boxNumOrSku, message));
            }
            ListSortUtil.Sort(this.OperationMessageList, OperationMessage.DateTimeCom);
        }

        /// <summary>
        /// Shortcut for the case where the spoken text and the displayed text are the same.
        /// </summary>
        private void TipAndSpeech(string boxNumOrSku, string message, bool status)
        {
            TipAndSpeech(boxNumOrSku, message, message, status);
        }
        /// <summary>
        /// 操作二维码的处理方法，
        /// </summary>
        /// <returns></returns>
        private bool Analysis(string keycode)
        {
            if (!ScanKeyCodeUtils.AnalysisScanKeycode(keycode).HasValue)
                return false;
            if ((int)ScanKeyCode.SAVE == ScanKeyCodeUtils.AnalysisScanKeycode(keycode).GetValueOrDefault())
            {
                Save();
                return true;
            }
            else if ((int)ScanKeyCode.PRINTLABEL == ScanKeyCodeUtils.AnalysisScanKeycode(keycode).GetValueOrDefault())
            {
                PrintLabel();
                return true;
            }
            else if ((int)ScanKeyCode.BAGGIN == ScanKeyCodeUtils.AnalysisScanKeycode(keycode).GetValueOrDefault())
            {
                ConfirmationSave();
                return true;
            }
            else if ((int)ScanKeyCode.PUSH == ScanKeyCodeUtils.AnalysisScanKeycode(keycode).GetValueOrDefault())
            {
                PushData();
                return true;
            }
            return false;
        }
        #endregion

        #region 打印标签
        /// <summary>
        /// Command handler: prints the labels and opens the resulting PDF.
        /// </summary>
        public void PrintLabel()
        {
            PrintLabel2(true);
        }
        /// <summary>
        /// 打印标签
        /// </summary>
        public string PrintLabel2(bool isOpenFile)
        {
            try
            {
                if (DataTable == null)
                {
                    TipAndSpeech("", this.SpeechSettingModel.Bagging.PrintFail, false);
                    return "";
                }
                // IsSelected is read through its text form, so each cell must render as "True" or
                // "False".
                List<string> orderIdList = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ORDER_ID"].ToString()).ToList();
                if (orderIdList == null || orderIdList.Count == 0)
                {
                    // With nothing ticked the user is asked whether to print everything. Yes ticks
                    // every row, and those ticks stay after printing.
                    if (MessageBox.Show(Language.Get("Lang.Print.Msg4"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        foreach (DataRow item in DataTable.Rows)
                        {
                            item["IsSelected"] = true;
                        }
                    }
                    else
                        return "";
                }

                List<object> list = new List<object>();
                // Count is the total number of rows in the table, not the number selected.
                int count = DataTable.Rows.Count;
                foreach (DataRow item in DataTable.Rows)
                {
                    if (Boolean.Parse(item["IsSelected"].ToString()))
                    {
                        list.Add(new
                        {
                            PackageNo = Converter.Convert<string>(item["PACKAGE_NO"]),
                            Boxs = Converter.Convert<string>(item["BOXES"]),
                            Weight = Converter.Convert<decimal?>(item["WEIGHT"]),
                            Length = Converter.Convert<decimal?>(item["LENGTH"]),
                            Width = Converter.Convert<decimal?>(item["WIDTH"]),
                            Height = Converter.Convert<decimal?>(item["HEIGHT"]),
                        });
                    }
                }
                string json = JsonConvert.SerializeObject(new
                {
                    Data = list,
                    WayBillNum = Converter.Convert<string>(DataTable.Rows[0]["WAYBILL_NUM"]),
                    OrderNo = "",
                    FilePath = Language.Get("Lang.characters.1"),
                    Count = count
                });
                Result<string> result = DataRequest.Post<string>("/label/bag", json,300000);
                if (result.Status == "success" && !string.IsNullOrEmpty(result.Data))
                {
                    string strDir = Environment.CurrentDirectory + @"\DownloadTemplate";
                    // The name uses the time to the second, so two labels generated within the
                    // same second share a path and the later one overwrites the earlier.
                    string fullPath = strDir + @"\" + Language.Get("Lang.characters.2") + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                    // FromBase64String skips whitespace, so a '+' that arrived as a space would be
                    // dropped and the bytes corrupted; spaces are restored to '+' first.
                    result.Data = result.Data.Replace(' ', '+');
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(result.Data));
                    var bytes = ms.ToArray();

                    try
                    {
                        if (!Directory.Exists(strDir))
                        {
                            Directory.CreateDirectory(strDir);
                        }

                        File.Create(fullPath).Close();
                        using (FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                        {
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Flush();
                        }
                        if (isOpenFile == true)
                        {
                            // Process.Start with a file path opens the PDF in the system's default
                            // viewer.
                            Process.Start(fullPath);
                            TipAndSpeech("", this.SpeechSettingModel.Bagging.PrintSuccess, true);
                            return fullPath;
                        }
                        else
                        {
                            return fullPath;
                        }
                    }
                    catch (Exception ex)
                    {
                        TipAndSpeech("", this.SpeechSettingModel.Exception, ex.Message, false);
                        return "";
                    }
                    finally
                    {
                        // Runs on both the success and error returns above.
                        ms.Close();
                    }
                }
                else
                {
                    // This failure is only spoken; unlike the other paths it adds nothing to the
                    // message log.
                    Speech.SpeakAsync(this.SpeechSettingModel, this.SpeechSettingModel.Bagging.PrintFail);
                    return "";
                }
            }
            catch (Exception)
            {
                TipAndSpeech("", this.SpeechSettingModel.Exception, false);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Splits the trimmed, upper-cased scan on '-' and needs exactly two parts. "wb123-5" sets
        /// WaybillNumOrReferNum to "WB123" and returns "5". "A-B-C" returns "" and leaves
        /// WaybillNumOrReferNum as it was, while "ABC-" sets it to "ABC" but returns "", so the
        /// caller rejects the scan.
        /// </summary>
        private string ParsingInputBoxNumber(string boxnum2)
        {
            if (string.IsNullOrEmpty(boxnum2))
                return "";
            string[] arr = Regex.Split(boxnum2.Trim().ToUpper(), "-", RegexOptions.IgnoreCase);
            if (arr.Length == 2)
            {
                this.WaybillNumOrReferNum = Converter.Convert<string>(string.IsNullOrEmpty(arr[0]) ? "" : arr[0]);
                return Converter.Convert<string>(string.IsNullOrEmpty(arr[1]) ? "" : arr[1]);
            }
            return "";
        }
        #region 扫描箱号

        /// <summary>
        /// 扫描箱号
        /// 扫描流程
        ///    1.扫描箱号前提为扫描过运单号 （判断是装袋上一环节全否已经处理完成）
        ///    1.查询箱号是否是订单下的箱号 
        ///        false 做提示
        ///        true    查询此订单下 所有箱号
        ///             b.对扫描的箱号进行验证 是否已经装袋
        ///                 true  绑定后一个弹框显示对应绑定的箱号 
        ///                 false  显示已经装袋的箱号
        /// </summary>
        public void ScanBox()
        {
            string boxNum = "";
            try
            {
                // Clears the previous tip before this scan is judged.
                this.TextTip = OperationMessage.SuccessMsg("", "");
                if (string.IsNullOrEmpty(BoxNum))
                {
                    TipAndSpeech(BoxNum, this.SpeechSettingModel.Bagging.OrderBoxNumRequired, false);
                    return;
                }
                boxNum = BoxNum;
                BoxNum = "";
                // Control codes are checked before any parsing, so a code that also contains a
                // dash is never treated as a box.
                if (Analysis(boxNum))
                {
                    return;
                }

                string boxNum2 = ParsingInputBoxNumber(boxNum);
                if (string.IsNullOrEmpty(boxNum2))
                {
                    TipAndSpeech(boxNum, this.SpeechSettingModel.Bagging.OrderBoxNumRequired, false);
                    return;
                }

                //1.查询输入的订单运单号是否存在，存在则保存在主区
                if (!QueryByBoxNum(WaybillNumOrReferNum, boxNum2))
                {
                    // An unknown order/box pair drops every loaded collection, so the next bag
                    // cannot mix boxes from the earlier order.
                    BoxNumsList = null;
                    AllBoxNumList = null;
                    DataTable = null;
                    TipAndSpeech(boxNum, this.SpeechSettingModel.Bagging.OrderBoxNumRequired, false);
                    return;
                }
                BoxNum2 = boxNum2;
                //判断bagging是否已经处理完成
                if (!BoolBoxNumIsTrueScan(BoxNum2))
                {
                    // Returned false means the box is already ticked for the current bag or
                    // already sits in a saved or unsaved bag row. Returned true also ticks the box
                    // in BoxNumsList.
                    TipAndSpeech(boxNum, this.SpeechSettingModel.Bagging.OrderProcessed, false);
                    return;
                }
                //查询箱号是否是订单下的箱号
                if (!BoolBoxNumIsTrue(BoxNum2))
                {
                    // Reached when the box is not in AllBoxNumList, for example on the first scan
                    // of an order when the lists are null. The order's boxes and saved bags are
                    // then reloaded, which replaces any in-memory ticks and unsaved bag rows.
                    if (!QueryAllBoxNumByOrder(OrderId))
                    {
                        TipAndSpeech(boxNum, Language.Get("Lang.NotCheck"), false);
                        return;
                    }
                    else
                    {
                        //判断当前订单号下的序列已被扫描的数据
                        QueryIsScanBoxNum(OrderId);
                        // Saved bags are loaded before boxes are struck, so the check below can
                        // tell whether this box is already bagged.
                        UpdateBoxslist();

                        if (!BoolBoxNumIsTrueScan(BoxNum2))
                        {
                            TipAndSpeech(boxNum, this.SpeechSettingModel.Bagging.OrderProcessed, false);
                            return;
                        }
                        else
                            TipAndSpeech(boxNum, this.SpeechSettingModel.Bagging.InputSuccess, true);
                        return;
                    }
                }
                else
                {
                    // The box is known and was ticked by the earlier BoolBoxNumIsTrueScan call.
                    TipAndSpeech(boxNum, this.SpeechSettingModel.Bagging.InputSuccess, true);
                }
            }

            catch (Exception)
            {
                TipAndSpeech(boxNum, this.SpeechSettingModel.Exception, false);
            }
        }

        /// <summary>
        /// True when any bag row lists boxNum among its comma-separated BOXES. The match is exact
        /// and case-sensitive: "3,14" matches "14" but not "4".
        /// </summary>
        private bool BoxNumIsScaned(string boxNum)
        {
            if (DataTable == null || DataTable.Rows.Count == 0)
                return false;
            List<string> strList = DataTable.AsEnumerable()
           .Where(i => i["BOXES"] != null && i["BOXES"].ToString() != "")
           .Select(i => i["BOXES"].ToString()).Distinct().ToList();
            if (strList != null && strList.Count > 0)
            {
                foreach (string str in strList)
                {
                    foreach (string str2 in str.Split(','))
                    {
                        if (!string.IsNullOrEmpty(str2))
                        {
                            if (str2.Equals(boxNum))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes from BoxNumsList every box already listed in a bag row, so only unbagged boxes
        /// can be scanned. It expects BoxNumsList to be loaded whenever DataTable has rows.
        /// </summary>
        private void UpdateBoxslist()
        {
            if (DataTable == null || DataTable.Rows.Count == 0)
                return;
            List<string> strList = DataTable.AsEnumerable()
            .Where(i => i["BOXES"] != null && i["BOXES"].ToString() != "")
            .Select(i => i["BOXES"].ToString()).Distinct().ToList();
            foreach (string str in strList)
            {
                foreach (string str2 in str.Split(','))
                {
                    if (!string.IsNullOrEmpty(str2))
                    {
                        for (int i = 0; i < this.BoxNumsList.Count; i++)
                        {
                            var model = this.BoxNumsList[i];
                            if (model.BoxNo.Equals(str2))
                            {
                                this.BoxNumsList.Remove(model);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the packing list entry whose order matches the first part of the scan by refer,
        /// waybill or tracking number and whose packing number matches the box. Both inputs are
        /// compared against upper-cased columns because ParsingInputBoxNumber upper-cases the scan.
        /// </summary>
        private bool QueryByBoxNum(string waybillNumOrReferNum, string boxNum)
        {
            try
            {
                if (string.IsNullOrEmpty(waybillNumOrReferNum) || string.IsNullOrEmpty(boxNum))
                    return false;
                // Single quotes are doubled so the values fit inside the SQL string literals.
                string safeWaybillNumOrReferNum = waybillNumOrReferNum.Replace("'", "''");
                string safeBoxNum = boxNum.Replace("'", "''");
                string sql = $@"
                                    SELECT
                                    PL.PACKING_NO,
                                    O.WAYBILL_NUM,
                                    O.CLIENT_ID,
                                    O.ID AS ORDER_ID
                                    FROM T_PACKING_LIST PL
                                    LEFT JOIN T_ORDER O ON O.ID = PL.ORDER_ID
                                    WHERE (UPPER(O.REFER_NUM) ='{safeWaybillNumOrReferNum}' OR UPPER(O.WAYBILL_NUM) ='{safeWaybillNumOrReferNum}'
                                    
                                    OR UPPER(O.TRACKING_NUM) = '{safeWaybillNumOrReferNum}'
                                    ) AND UPPER(PL.PACKING_NO) ='{safeBoxNum}'
                                    ";
                Dictionary<string, object> dic = DataRequest.QueryDictionary(sql);
                if (dic == null || dic.Count == 0)
                    return false;
                string wayNum = Converter.Convert<string>(dic["WAYBILL_NUM"]);
                OrderNum = wayNum;
                int? clientId = Converter.Convert<int?>(dic["CLIENT_ID"]);
                long? orderId = Converter.Convert<long?>(dic["ORDER_ID"]);
                // A different order clears the loaded boxes and bags, so the following checks in
                // ScanBox reload them for the new order.
                if (OrderId != orderId)
                {
                    this.BoxNumsList = null;
                    this.AllBoxNumList = null;
                    this.DataTable = null;
                }
                OrderId = orderId;
                // ClientId is only filled when empty, so it keeps the first client seen on this
                // page.
                if (!this.ClientId.HasValue)
                    this.ClientId = clientId;
                return true;
            }
            catch (Exception)
            {
                TipAndSpeech(waybillNumOrReferNum + "-" + boxNum, this.SpeechSettingModel.Exception, false);
                return false;
            }
        }
        #endregion

        #region 装袋后，自动生成装袋号
        /// <summary>
        /// Returns one more than the highest numeric bag name. For example, B1, B3 and B2 give
        /// "B4", and an empty table gives "B1". Every "B" is stripped before Convert.ToInt32, so a
        /// package number containing other characters throws, and the caller's handler reports it.
        /// </summary>
        private string GeneratingBagNumber(string wayNum)
        {
            if (DataTable == null || DataTable.Rows.Count == 0) return "B" + 1;
            List<string> bagNumList = DataTable.AsEnumerable()
            .Where(i => i["PACKAGE_NO"] != null && i["PACKAGE_NO"].ToString() != "")
            .Select(i => i["PACKAGE_NO"].ToString()).Distinct().ToList();
            if (bagNumList == null || bagNumList.Count == 0)
                return "B" + 1;

            List<int> bagNumList2 = new List<int>();
            foreach (string item in bagNumList)
            {
                bagNumList2.Add(Convert.ToInt32(item.Replace("B", "")));
            }
            bagNumList2.Sort((s1, s2) => s2.CompareTo(s1));
            int number = bagNumList2[0];
            number = number + 1;
            return "B" + number;
        }
        #endregion


        /// <summary>
        /// Replaces DataTable with an empty table whose columns match the package queries, plus an
        /// IsSelected column that defaults to false.
        /// </summary>
        private void InitDataTable()
        {
            this.DataTable = new DataTable();
            //设置数据表中的列的名称
            this.DataTable.Columns.AddRange(new DataColumn[] {
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("ID"),
                DataColumnUtils.Create("WAYBILL_NUM",""),
                DataColumnUtils.Create("REFER_NUM",""),
                DataColumnUtils.Create("TRACKING_NUM",""),
                DataColumnUtils.Create("CLIENT_ID"),
                DataColumnUtils.Create("ORDER_ID"),
                DataColumnUtils.Create("PACKAGE_NO",""),
                DataColumnUtils.Create("BOXES",""),
                DataColumnUtils.Create("WEIGHT"),
                DataColumnUtils.Create("LENGTH"),
                DataColumnUtils.Create("WIDTH"),
                DataColumnUtils.Create("HEIGHT"),
                DataColumnUtils.Create("MEMO", "")});
        }
        #region 大保存机制
        /// <summary>
        /// 将箱子号和袋号绑定到一个list集合中
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="packageNo"></param>
        /// <param name="boxNum"></param>
        private void UpdateBxoNums(long? orderId, string packageNo, string boxNum)
        {
            if (DataTable == null || DataTable.Rows.Count == 0)
            {
                InitDataTable();
                AddDataTable(null, this.ClientId, OrderNum, orderId, packageNo, boxNum, null, null, null, null, "");
                return;
            }
            foreach (DataRow dr2 in DataTable.Rows)
            {
                string packageNo2 = Converter.Convert<string>(dr2["PACKAGE_NO"]);
                if (packageNo.Equals(packageNo2))
                {
                    string s = Converter.Convert<string>(dr2["BOXES"]);
                    if (string.IsNullOrEmpty(s))
                        dr2["BOXES"] = boxNum;
                    else
                        dr2["BOXES"] = s + "," + boxNum;
                }
            }
        }
        /// <summary>
        /// 动态添加数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="clientId"></param>
        /// <param name="waybillNum"></param>
        /// <param name="orderId"></param>
        /// <param name="packageNum"></param>
        /// <param name="boxNum"></param>
        /// <param name="weight"></param>
        /// <param name="length"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="memo"></param>
        private void AddDataTable(long? id, int? clientId, String waybillNum, long? orderId, string packageNum, string boxNum, decimal? weight, decimal? length, decimal? width, decimal? height, string memo)
        {
            DataRow dr = this.DataTable.NewRow();
            dr["ORDER_ID"] = orderId;
            dr["PACKAGE_NO"] = packageNum;
            dr["BOXES"] = boxNum;
            dr["WEIGHT"] = weight;
            dr["LENGTH"] = length;
            dr["WIDTH"] = width;
            dr["HEIGHT"] = height;
            dr["MEMO"] = memo;
            dr["ID"] = id;
            dr["CLIENT_ID"] = clientId;
            dr["WAYBILL_NUM"] = waybillNum;
            this.DataTable.Rows.Add(dr);
        }
        #endregion

        #region 按箱号装袋
        /// <summary>
        /// Turns the ticked boxes in BoxNumsList into one new bag row named by GeneratingBagNumber.
        /// It then prints that bag's label at once when IsPrintLabel is set.
        /// </summary>
        private void ConfirmationSave()
        {
            try
            {
                // BoxNumsList is null until an order's boxes are loaded by a scan or import.
                if (BoxNumsList == null)
                {
                    TipAndSpeech(OrderNum, Language.Get("Lang.Speech.Bagging.BaggingFail.BoxIsNull"), false);
                    return;
                }
                string bagNum = GeneratingBagNumber(OrderNum);
                string str = "";

                foreach (var item in this.BoxNumsList)
                {
                    if (item.IsSelected == true)
                    {
                        // Builds ",2,5" for ticked boxes 2 and 5, in list order; the leading comma
                        // is removed further down.
                        str = str + "," + item.BoxNo;
                    }
                }
                // Walks backwards so RemoveAt does not shift the indexes still to be visited.
                for (int i = BoxNumsList.Count - 1; i >= 0; i--)
                {
                    var item = BoxNumsList[i];
                    if (item.IsSelected == true)
                    {
                        BoxNumsList.RemoveAt(i);
                    }
                }
                if (string.IsNullOrEmpty(str))
                {
                    TipAndSpeech(OrderNum, this.SpeechSettingModel.Bagging.BaggingFail, false);
                    return;
                }
                str = str.Substring(1);
                //将  订单号，袋号，箱子号 绑定到一起。
                if (DataTable == null)
                    InitDataTable();
                AddDataTable(null, this.ClientId, OrderNum, OrderId, bagNum, str, null, null, null, null, "");
                TipAndSpeech(OrderNum, this.SpeechSettingModel.Bagging.BaggingSuccess, true);
                // Only the new bag's row is ticked for printing, but rows the user had already
                // ticked are printed too. The new row is unticked again afterwards, while the
                // others keep their state.
                if (IsPrintLabel == true)
                {
                    foreach (DataRow dr in DataTable.Rows)
                    {
                        if (dr["PACKAGE_NO"].Equals(bagNum))
                        {
                            dr["IsSelected"] = true;
                        }
                    }
                    string path = PrintLabel2(false);
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        AutoPrint(path);
                        TipAndSpeech("", this.SpeechSettingModel.Bagging.PrintSuccess, true);
                    }
                    foreach (DataRow dr in DataTable.Rows)
                    {
                        if (dr["PACKAGE_NO"].Equals(bagNum))
                        {
                            dr["IsSelected"] = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TipAndSpeech(OrderNum, this.SpeechSettingModel.Exception, ex.Message, false);
            }

        }

        /// <summary>
        /// Prints the PDF with Spire.Pdf on the printer named in the settings, and does nothing
        /// when no printer name is set.
        /// </summary>
        private void AutoPrint(string path)
        {
            PdfDocument pdf = new PdfDocument();
            pdf.LoadFromFile(path);

            pdf.PrinterName = this.PrinterSetting.PrinterName;
            if (string.IsNullOrWhiteSpace(pdf.PrinterName))
                return;

            // A new PrintDocument takes the system default printer, so the paper sizes searched
            // here are that printer's. If no size name matches PageSize, the document keeps its
            // own default paper.
            PrintDocument pd = new PrintDocument();
            foreach (PaperSize size in pd.PrinterSettings.PaperSizes)
            {
                if (size.PaperName.Equals(this.PrinterSetting.PageSize))
                {
                    pdf.PrintDocument.DefaultPageSettings.PaperSize = size;
                    break;
                }
            }
            pdf.PrintDocument.Print();
        }

        #endregion

        #region 取消装袋
        /// <summary>
        /// Takes the marked bag rows out of the table and returns their boxes to BoxNumsList
        /// unticked, so they can be bagged again.
        /// </summary>
        private void CancelBag()
        {
            try
            {
                if (DataTable == null || DataTable.Rows.Count == 0)
                    return;
                List<DataRow> removeList = new List<DataRow>();
                foreach (DataRow dr in this.DataTable.Rows)
                {
                    // Only rows whose IsSelected cell equals the string "True" are collected.
                    if (dr["IsSelected"].Equals("True"))
                    {
                        removeList.Add(dr);
                        string str = dr["BOXES"] == null ? "" : dr["BOXES"].ToString();
                        if (!string.IsNullOrEmpty(str))
                        {
                            foreach (string str2 in str.Split(','))
                            {
                                if (!string.IsNullOrEmpty(str2))
                                {
                                    var model = new BoxNumber
                                    {
                                        BoxNo = str2,
                                        IsSelected = false
                                    };
                                    BoxNumsList.Add(model);
                                }
                            }
                        }
                    }
                }
                // Rows are removed after the loop because changing Rows while enumerating it would
                // throw.
                foreach (DataRow dr in removeList)
                {
                    this.DataTable.Rows.Remove(dr);
                }

                TipAndSpeech("", this.SpeechSettingModel.Bagging.CancelBaggingFail, false);
            }
            catch (Exception ex)
            {
                TipAndSpeech("", this.SpeechSettingModel.Exception, ex.Message, false);
            }
        }
        #endregion

        #region 根据订单号查询该订单下的所有箱号
        /// <summary>
        /// 根据订单号查询该订单下的所有箱号
        /// </summary>
        /// <param name="orderId"></param>
        private bool QueryAllBoxNumByOrder(long? orderId)
        {
            try
            {             
                string queryStr = $@"
                                    select
                                    distinct
                                    pl.packing_no
                                    from t_packing_list pl
                                    left join t_cargo c on c.packing_list_id = pl.id
                                    where pl.order_id ={orderId} and pl.status >1 order by pl.packing_no --order by to_char(pl.packing_no,'FM0000')";
                List<string> list = DataRequest.QueryList<string>(queryStr);
                if (list != null && list.Count > 0)
                {
                    this.BoxNumsList = new ObservableCollection<BoxNumber>();
                    this.AllBoxNumList = new List<string>();
                    foreach (var item in list)
                    {
                        var model = new BoxNumber
                        {
                            BoxNo = item
                        };
                        this.BoxNumsList.Add(model);
                        this.AllBoxNumList.Add(item);
                    }
                    // orderId.Value is read here, so orderId must have a value; a null would throw
                    // and be reported by the handler below.
                    if (Dic.ContainsKey(orderId.Value))
                        Dic[orderId.Value] = null;
                    Dic[orderId.Value] = this.BoxNumsList;
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                TipAndSpeech(orderId + "", this.SpeechSettingModel.Exception, false);
                return false;
            }
        }

        #endregion

        #region 检查箱号是否是订单下的箱号
        /// <summary>
        /// Case-sensitive membership test. An empty or missing list returns false, which makes
        /// ScanBox load the order's boxes.
        /// </summary>
        private bool BoolBoxNumIsTrue(string boxNum)
        {
            if (this.AllBoxNumList == null || this.AllBoxNumList.Count <= 0)
                return false;
            foreach (var item in this.AllBoxNumList)
            {
                if (boxNum.Equals(item))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 验证箱号是否已经装袋
        /// </summary>
        /// <param name="boxNum"></param>
        /// <returns></returns>
        private bool BoolBoxNumIsTrueScan(string boxNum)
        {
            if (this.BoxNumsList != null && this.BoxNumsList.Count > 0)
            {
                for (int i = 0; i < this.BoxNumsList.Count; i++)
                {
                    var item = this.BoxNumsList[i];
                    if (boxNum.Equals(item.BoxNo) && item.IsSelected)
                        return false;
                    if (boxNum.Equals(item.BoxNo) && !item.IsSelected)
                    {
                        item.IsSelected = true;
                        return true;
                    }
                }
            }
            if (!BoxNumIsScaned(boxNum))
                return true;
            return false;
        }


        /// <summary>
        /// 把袋号对应的箱号包含进去 
        /// </summary>
        /// <param name="orderId"></param>
        private void QueryIsScanBoxNum(long? orderId)
        {
            try
            {
                string sql = $@"
                                    select
                                     p.id,
                                     o.client_id,
                                     o.waybill_num,
                                     o.TRACKING_NUM,
                                     o.REFER_NUM,
                                     p.order_id,
                                     p.boxes,
                                     p.package_no,
                                     p.weight,
                                     p.length,
                                     p.width,
                                     p.height,
                                     p.memo
                                    from t_package p
                                    left join t_order o on o.id = p.order_id
                                    where p.order_id ='{orderId}'
                                   
                                    ";
                this.DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            }
            catch (Exception)
            {
                TipAndSpeech(orderId + "", this.SpeechSettingModel.Exception, false);
            }
        }
        #endregion

        #region 装袋录入
        /// <summary>
        /// Posts every bag row to /package/add after validation, then records tracking and offers
        /// to push. The finally block re-enables the button on every path, including the early
        /// returns.
        /// </summary>
        private void Save()
        {
            try
            {
                this.SaveBtnIsEnabled = false;
                if (DataTable == null || DataTable.Rows.Count == 0)
                {
                    TipAndSpeech("", Language.Get("Lang.Msg.packageMsg6"), Language.Get("Lang.Msg.packageMsg6"), false);
                    return;
                }
                // The first row with a missing or non-positive weight aborts the whole save, so no
                // rows are sent.
                foreach (DataRow dr in DataTable.Rows)
                {
                    decimal? weight = Converter.Convert<decimal?>(dr["WEIGHT"] == null ? 0 : dr["WEIGHT"]);
                    if (weight == null || weight <= 0)
                    {
                        TipAndSpeech("", Language.Get("Lang.Msg.packageMsg10"), Language.Get("Lang.Msg.packageMsg10"), false);
                        return;
                    }
                }

                string json = AssData();
                if (DataRequest.Post<int?>("/package/add", json, 300000).Status == "success")
                {
                    TipAndSpeech("", this.SpeechSettingModel.Bagging.SaveSuccess, true);
                    // AddTrack runs inside this try block, so a failure there is reported as an
                    // exception after the success tip.
                    AddTrack();
                    if (MessageBox.Show(Language.Get("Lang.PleasePushSata"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                        PushData();
                }
                else
                {
                    TipAndSpeech("", this.SpeechSettingModel.Bagging.SaveFail, false);
                }
            }
            catch (Exception)
            {
                TipAndSpeech("", this.SpeechSettingModel.Exception, false);
                return;
            }
            finally
            {
                this.SaveBtnIsEnabled = true;
            }
        }

        /// <summary>
        /// Posts a tracking event for the order only when the auto-track settings contain a BAGGING
        /// entry with AutoAdd true. Otherwise it returns without a message.
        /// </summary>
        private void AddTrack()
        {
            var orderAutoTrackDatas = (List<OrderAutoTrack>)new OrderAutoTrackData().ProvideValue();

            if (orderAutoTrackDatas == null)
                return;

            OrderAutoTrack orderAutoTrack = orderAutoTrackDatas.Find(o => "BAGGING".Equals(o.Action));
            if (orderAutoTrack == null)
                return;

            if (!orderAutoTrack.AutoAdd.HasValue || !orderAutoTrack.AutoAdd.Value)
                return;

            string json = JsonConvert.SerializeObject(new
            {
                OrderId = OrderId,
                TrackingCode = orderAutoTrack.TrackingAlias,
                TrackingName = orderAutoTrack.TrackingName,
                ProcessStatus = (int)OrderStatus.BAGGING
            });
            DataRequest.Post<int?>("/tracking/add", json,300000);
        }
        #endregion

        #region  装袋快捷调用
        private void BaggingQuick()
        {

        }
        #endregion

        #region  推送数据
        /// <summary>
        /// Asks the server to push the current order's packages, sending a one-element list of
        /// order ids. On failure it shows the server's message in a dialog as well as a tip.
        /// </summary>
        private void PushData()
        {
            try
            {
                this.PushBtnIsEnabled = false;
                if (!OrderId.HasValue)
                {
                    TipAndSpeech("", this.SpeechSettingModel.Bagging.ForwardFail, false);
                    return;
                }
                string json = JsonConvert.SerializeObject(new List<long?> { OrderId });
                Result<int?> result = DataRequest.Post<int?>("/package/pushPackageDataToServer", json,300000);
                if (result.Status == "success")
                {
                    TipAndSpeech("", this.SpeechSettingModel.Bagging.ForwardSuccess, true);
                }
                else
                {
                    TipAndSpeech("", this.SpeechSettingModel.Bagging.ForwardFail, false);
                    MessageBox.Show(result.Message);
                }
            }
            catch (Exception ex)
            {
                TipAndSpeech("", this.SpeechSettingModel.Exception, ex.Message, false);
            }
            finally
            {
                this.PushBtnIsEnabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Serializes each row of DataTable into the /package/add payload. The Id field carries the
        /// current OrderId on every element rather than the row's ID column, and DataTable must be
        /// non-null.
        /// </summary>
        private string AssData()
        {
            List<object> list = new List<object>();
            foreach (DataRow dr in DataTable.Rows)
            {
                var model = new
                {
                    Id = OrderId,
                    PackageNo = Converter.Convert<string>(dr["PACKAGE_NO"] == null ? "" : dr["PACKAGE_NO"]),
                    Boxes = Converter.Convert<string>(dr["BOXES"] == null ? "" : dr["BOXES"]),
                    Weight = Converter.Convert<decimal?>(dr["WEIGHT"] == null ? 0 : dr["WEIGHT"]),
                    Length = Converter.Convert<decimal?>(dr["LENGTH"] == null ? 0 : dr["LENGTH"]),
                    Width = Converter.Convert<decimal?>(dr["WIDTH"] == null ? 0 : dr["WIDTH"]),
                    Height = Converter.Convert<decimal?>(dr["HEIGHT"] == null ? 0 : dr["HEIGHT"]),
                    Memo = Converter.Convert<string>(dr["MEMO"] == null ? "" : dr["MEMO"]),
                };
                list.Add(model);
            }
            return JsonConvert.SerializeObject(list);
        }
        #region 导入
        /// <summary>
        /// Reads a spreadsheet whose localized headers map to internal column names, and rebuilds
        /// DataTable from it. The first row's waybill number picks the order and loads its boxes,
        /// and each row is then validated and added.
        /// </summary>
        private void Import()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog { Filter = Language.Get("Lang.characters.3") };
            if (openFileDialog.ShowDialog() == true)
            {
                //设置要导入的列
                Dictionary<string, string> savemappings = new Dictionary<string, string>();
                savemappings.Add(Language.Get("Lang.WaybillNumber"), "waybillNum");
                savemappings.Add(Language.Get("Lang.BagNumber"), "BagNumber");
                savemappings.Add(Language.Get("Lang.BoxNum"), "BoxNum");
                savemappings.Add(Language.Get("Lang.Weight2"), "Weight");
                savemappings.Add(Language.Get("Lang.Length"), "Length");
                savemappings.Add(Language.Get("Lang.Width"), "Width");
                savemappings.Add(Language.Get("Lang.Height"), "Height");
                savemappings.Add(Language.Get("Lang.Memo"), "Memo");

                try
                {
                    // The table is reset only after the file has been read, so a file that fails
                    // to load leaves the current rows untouched.
                    DataTable execltable = ExcelHelper.ExcelToTable(openFileDialog.FileName, savemappings, "");
                    InitDataTable();
                    string str = "";
                    for (int i = 0; i < execltable.Rows.Count; i++)
                    {
                        DataRow dr = execltable.Rows[i];

                        DataRow dr2 = DataTable.NewRow();
                        // Only the first row's waybill number is looked up; waybill cells in later
                        // rows are not read, and ORDER_ID is written only into the first imported
                        // row.
                        if (i == 0)
                        {
                            str = Converter.Convert<string>(dr["waybillNum"]);
                            string sql = $@"
                                            SELECT
                                                T.ID AS ORDER_ID
                                                FROM T_ORDER T
                                                WHERE T.WAYBILL_NUM = '{str.Trim().ToUpper().Replace("'", "''")}'";


                            Dictionary<string, object> dic = DataRequest.QueryDictionary(sql, null, true);
                            if (dic == null || dic.Count == 0)
                            {
                                TipAndSpeech(str, Language.Get("Lang.Validate.NoExist"), Language.Get("Lang.Validate.NoExist"), false);
                                // Any failed check returns at once, leaving the rows added so far
                                // in the table.
                                return;
                            }
                            else if (dic != null && dic.Count > 0)
                            {
                                OrderId = Converter.Convert<long?>(dic["ORDER_ID"]);
                                dr2["ORDER_ID"] = OrderId;

                                if (!QueryAllBoxNumByOrder(OrderId))
                                {
                                    TipAndSpeech("", Language.Get("Lang.NotCheck"), false);
                                    return;
                                }
                            }
                        }

                        string bagNum = Converter.Convert<string>(dr["BagNumber"] == null ? "" : dr["BagNumber"]);
                        string boxNum = Converter.Convert<string>(dr["BoxNum"] == null ? "" : dr["BoxNum"]);
                        decimal? weight = Converter.Convert<decimal?>(dr["Weight"] == null ? 0 : dr["Weight"]);
                        decimal? length = Converter.Convert<decimal?>(dr["Length"] == null ? 0 : dr["Length"]);
                        decimal? width = Converter.Convert<decimal?>(dr["Width"] == null ? 0 : dr["Width"]);
                        decimal? height = Converter.Convert<decimal?>(dr["Height"] == null ? 0 : dr["Height"]);
                        string memo = Converter.Convert<string>(dr["Memo"] == null ? "" : dr["Memo"]);

                        if (string.IsNullOrEmpty(str))
                        {
                            TipAndSpeech("", Language.Get("Lang.Validate.Required", "Lang.waybillNum"), false);
                            return;
                        }
                        else if (string.IsNullOrEmpty(boxNum))
                        {
                            TipAndSpeech("", Language.Get("Lang.Validate.Required", "Lang.BoxNum"), false);
                            return;
                        }

                        if (weight != null)
                        {
                            // A negative value such as -2 fails both the regex and the sign test.
                            if (!REGEX_NUM.IsMatch(weight.ToString()) || weight < 0)
                            {
                                TipAndSpeech(weight + "", Language.Get("Lang.Validate.InvalidFormat", "Lang.Weight"), false);
                                return;
                            }
                        }
                        if (length != null)
                        {
                            if (!REGEX_NUM.IsMatch(length.ToString()) || length < 0)
                            {
                                TipAndSpeech(length + "", Language.Get("Lang.Validate.InvalidFormat", "Lang.Length"), false);
                                return;
                            }
                        }
                        if (width != null)
                        {
                            if (!REGEX_NUM.IsMatch(width.ToString()) || width < 0)
                            {
                                TipAndSpeech(width + "", Language.Get("Lang.Validate.InvalidFormat", "Lang.Width"), false);
                                return;
                            }
                        }
                        if (height != null)
                        {
                            if (!REGEX_NUM.IsMatch(height.ToString()) || height < 0)
                            {
                                TipAndSpeech(height + "", Language.Get("Lang.Validate.InvalidFormat", "Lang.Height"), false);
                                return;
                            }
                        }
                        dr2["IsSelected"] = false;
                        dr2["BOXES"] = boxNum == null ? "" : boxNum;
                        dr2["WEIGHT"] = weight == null ? 0 : weight;
                        dr2["LENGTH"] = length == null ? 0 : length;
                        dr2["WIDTH"] = width == null ? 0 : width;
                        dr2["HEIGHT"] = height == null ? 0 : height;
                        dr2["MEMO"] = memo == null ? "" : memo;
                        // A blank bag number gets one from the row's position, so the third row
                        // becomes "B3".
                        if (string.IsNullOrEmpty(bagNum))
                            dr2["PACKAGE_NO"] = "B" + (i + 1);
                        else
                            dr2["PACKAGE_NO"] = bagNum;
                        DataTable.Rows.Add(dr2);
                    }
                    // Strikes the imported boxes from the freshly loaded BoxNumsList, so they
                    // cannot be bagged again by scanning.
                    UpdateBoxslist();
                }
                catch (Exception ex)
                {
                    TipAndSpeech("", this.SpeechSettingModel.Exception, ex.Message, false);
                }
            }
        }

        #endregion

        #region  下载模板
        /// <summary>
        /// Copies the bundled Excel template from the ExcelTemplate folder under the application
        /// directory to the path the user picks. It then offers to open the copy.
        /// </summary>
        public void DownloadTemplate()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = Language.Get("Lang.characters.3"),
                    RestoreDirectory = true,
                    FileName = Language.Get("Lang.Template.2")

                };

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // File.Copy without the overwrite flag throws when the target exists, so any
                    // existing file is deleted first.
                    if (File.Exists(sfd.FileName))
                    {
                        File.Delete(sfd.FileName);
                    }
                    File.Copy(AppDomain.CurrentDomain.BaseDirectory + string.Format(@"\ExcelTemplate\{0}", Language.Get("Lang.Template.2")), sfd.FileName);
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        Process.Start(sfd.FileName);
                }
            }
            catch (Exception ex)
            {
                TipAndSpeech("", this.SpeechSettingModel.Exception, ex.Message, false);
            }
        }
        #endregion

        #region   导出数据
        /// <summary>
        /// Exports the order's packages as saved in the database, not the unsaved rows on screen,
        /// through a non-modal export window. Any exception is swallowed without a message.
        /// </summary>
        private void ExportData()
        {
            if (!OrderId.HasValue)
                return;
            try
            {
                string sql = $@"
                                    select
                                     p.id,
                                     o.client_id,
                                     o.waybill_num,
                                     p.order_id,
                                     p.boxes,
                                     p.package_no,
                                     p.weight,
                                     p.length,
                                     p.width,
                                     p.height,
                                     p.memo
                                    from t_package p
                                    left join t_order o on o.id = p.order_id
                                    where p.order_id ='{this.OrderId}'
                                    ";
                DataTable dt = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
                // Only a null result or one without columns stops the export here.
                if (dt == null || dt.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                    return;
                }
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.BagNumber"), "PACKAGE_NO"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.BoxNum"), "BOXES"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight2"), "WEIGHT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Length"), "LENGTH"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Width"), "WIDTH"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Height"), "HEIGHT"));

                ExportWindow pw = new ExportWindow();
                (pw.DataContext as ExportViewModel).DataSouce = dt;
                (pw.DataContext as ExportViewModel).Columns = columns;
                (pw.DataContext as ExportViewModel).Name = WaybillNumber + Language.Get("Lang.PackageInf");
                pw.Show();
            }
            catch (Exception)
            { }
        }
        #endregion
    }
}
