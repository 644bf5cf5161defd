/*
 * Backs a WPF order detail dialog that creates or edits a shipping order together with its boxes,
 * the SKU lines of each box, attachments, waybill and tracking data, and the operation log. Query
 * reads the order header with SQL and then starts a background worker that loads attachments, the
 * log, tracking items and the SKU table of every box. SkuMap caches SKU tables by box packing
 * number while ItemSKUData holds the table on screen, so saveOldSkuItems must run before switching
 * boxes or saving. Add and UpdateInformation turn check-box state back into stored codes, build
 * one dictionary from the nomalData, sender, receiver, box and attachment builders, and post it as
 * JSON. Changing the destination or its type chains into warehouse and product-channel lookups
 * that fill the consignee fields and the channel list.
 */
using TELREBEX.Base.Data;
using TELREBEX.Base.Ext;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.WIN;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// Every bound field is a property that raises change notification. Several boolean getters
    /// (IsIncludeTax1/2, DeliveryClause1/2, IsDeclareCustoms1/2) also write other properties
    /// whenever they are read, so binding them to controls changes state by itself, and Query's
    /// conversions rely on that.
    /// </summary>
    class OrderDetailWindowViewModel : NotificationObject
    {
        /// <summary>
        /// 计算材积重量
        /// </summary>
        public DelegateCommand CalculatedBillingWeightCommand { get; private set; }
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 新增
        /// </summary>
        public DelegateCommand<Window> AddCommand { get; private set; }
        /// <summary>
        /// 导出
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }
        /// <summary>
        /// 更新基本信息
        /// </summary>
        public DelegateCommand<Window> UpdateBasicInformationCommand { get; private set; }
        /// <summary>
        /// 客户选择
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }
        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }
        /// <summary>
        /// 新增SKU行
        /// </summary>
        public DelegateCommand AddSKULineCommand { get; private set; }
        /// <summary>
        /// 删除SKU行
        /// </summary>
        public DelegateCommand DeleteSKULineCommand { get; private set; }
        /// <summary>
        /// 新增箱子行
        /// </summary>
        public DelegateCommand AddBoxsLineCommand { get; private set; }
        /// <summary>
        /// 删除箱子行
        /// </summary>
        public DelegateCommand DeleteBoxsLineCommand { get; private set; }
        /// <summary>
        /// 入库查询DatePicker clck
        /// </summary>
        public DelegateCommand DateClickCommand1 { get; private set; }
        /// <summary>
        /// 出库DatePicker clck
        /// </summary>
        public DelegateCommand DateClickCommand2 { get; private set; }
        /// <summary>
        /// 获取Sku库存信息
        /// </summary>
        public DelegateCommand SkuClickCommand { get; private set; }
        /// <summary>
        /// 点击箱子明细
        /// </summary>
        public DelegateCommand BoxClickCommand { get; private set; }

        /// <summary>
        /// 生成运单号
        /// </summary>
        public DelegateCommand WaybillNumlickCommand { get; private set; }
        /// <summary>
        /// 收件人目的地选择改变
        /// </summary>
        public DelegateCommand DesTypeSelectionChangedCommand { get; private set; }
        /// <summary>
        /// 仓库选择改变
        /// </summary>
        public DelegateCommand WarehouseSelectionChangedCommand { get; private set; }

        /// <summary>
        /// 目的地选择改变
        /// </summary>
        public DelegateCommand DesSelectionChangedCommand { get; private set; }

        /// <summary>
        /// 目的地搜索
        /// </summary>
        public DelegateCommand SelectDesCommand { get; private set; }

        /// <summary>
        /// 附件新增
        /// </summary>
        public DelegateCommand AddEnclosureCommand { get; private set; }
        /// <summary>
        /// 附件删除
        /// </summary>
        public DelegateCommand DelEnclosureCommand { get; private set; }
        /// <summary>
        /// 附件下载
        /// </summary>
        public DelegateCommand DownloadEnclosureCommand { get; private set; }

        /// <summary>
        /// 拖文件监听
        /// </summary>
        public DelegateCommand<ExCommandParameter> FileDragEnterCommand { get; private set; }
        /// <summary>
        /// Bound to the paste gesture. AddFileByCtrlV uploads every non-blank path on the
        /// clipboard's file drop list as an attachment.
        /// </summary>
        public DelegateCommand CtrlVCommand { get; private set; }

        /// <summary>
        /// 导入packinglist
        /// </summary>
        public DelegateCommand PackingListImportCommand { get; private set; }

        /// <summary>
        /// 导出packinglist
        /// </summary>
        public DelegateCommand PackingListExportCommand { get; private set; }

        /// <summary>
        /// 下载handling修改实际重量
        /// </summary>
        public DelegateCommand DownloadPackingListTemplateCommand { get; private set; }

        /// <summary>
        /// 下载handling修改实际重量
        /// </summary>
        public DelegateCommand DownloadPackingListWeightTemplateCommand { get; private set; }

        /// <summary>
        /// 导入packinglist实际重量
        /// </summary>
        public DelegateCommand PackingListWeightImportCommand { get; private set; }

        /// <summary>
        /// 仓库选择
        /// </summary>
        public DelegateCommand SelectWarehousingCodeCommand { get; private set; }

        /// <summary>
        /// ExpressModel改变事件
        /// </summary>
        public DelegateCommand ExpressModelSelectionChangedCommand { get; private set; }

        /// <summary>
        /// ORDER TRACKING STATUS
        /// </summary>
        public DelegateCommand<string> UpdateOrderStatusCommand { get; private set; }

        /// <summary>
        /// 导出称重信息
        /// </summary>
        public DelegateCommand ExportPackingListWeightCommand { get; private set; }

        #region ///属性///
        /// <summary>
        /// Weight entered for the order and sent as scaleWeight. CalculatedBillingWeight compares
        /// it with VolumetricWeight and copies the larger into Weight1. Query falls back to Weight1
        /// when the stored SCALE_WEIGHT is null.
        /// </summary>
        private decimal? _scaleWeight;
        public decimal? ScaleWeight
        {
            get { return _scaleWeight; }
            set { _scaleWeight = value; RaisePropertyChanged("ScaleWeight"); }
        }

        /// <summary>
        /// Result of CalculatedBillingWeight, rounded to three decimals, then loaded back from
        /// VOLUMETRIC_WEIGHT and sent as volumetricWeight.
        /// </summary>
        private decimal? _volumetricWeight;
        public decimal? VolumetricWeight
        {
            get { return _volumetricWeight; }
            set { _volumetricWeight = value; RaisePropertyChanged("VolumetricWeight"); }
        }

        /// <summary>
        /// Percentage applied in the volumetric formula, which divides it by 100. The default of
        /// 100 leaves the scaled volume unchanged and 50 halves it. The constructor sets 100 and
        /// Query restores 100 when the stored ratio is null.
        /// </summary>
        private decimal? _volumetricWeightRatio;
        public decimal? VolumetricWeightRatio
        {
            get { return _volumetricWeightRatio; }
            set { _volumetricWeightRatio = value; RaisePropertyChanged("VolumetricWeightRatio"); }
        }

        /// <summary>
        /// CalculatedBillingWeight only checks that this is set before computing; the formula
        /// itself does not use it. It is stored and sent as volumetricWeightType.
        /// </summary>
        private int? _volumetricWeightType;
        public int? VolumetricWeightType
        {
            get { return _volumetricWeightType; }
            set { _volumetricWeightType = value; RaisePropertyChanged("VolumetricWeightType"); }
        }

        /// <summary>
        /// Divisor of the volumetric formula. A null value makes the cast in
        /// CalculatedBillingWeight throw, and zero makes the division throw DivideByZeroException;
        /// both end in that method's catch message.
        /// </summary>
        private int? _volumetricWeightMode;
        public int? VolumetricWeightMode
        {
            get { return _volumetricWeightMode; }
            set { _volumetricWeightMode = value; RaisePropertyChanged("VolumetricWeightMode"); }
        }

        /// <summary>
        /// Readable trace of the last calculation, for example "=((0.5*1000000)*(100/100))/5000".
        /// It is saved with the order and reloaded by Query.
        /// </summary>
        private string _volumetricWeightDescription;
        public string VolumetricWeightDescription
        {
            get { return _volumetricWeightDescription; }
            set { _volumetricWeightDescription = value; RaisePropertyChanged("VolumetricWeightDescription"); }
        }

        /// <summary>
        /// Holds a Visibility name. The constructor makes it visible and collapses it only for
        /// users holding the No_RestrictedField permission.
        /// </summary>
        private string _noDisplayRestrictedField;
        public string NoDisplayRestrictedField
        {
            get { return _noDisplayRestrictedField; }
            set { _noDisplayRestrictedField = value; RaisePropertyChanged("NoDisplayRestrictedField"); }
        }

        /// <summary>
        /// Colour of the memo tab header. It starts black and CheckMemoIsEmpty turns it red when
        /// any of Memo1 to Memo5 has text.
        /// </summary>
        private string _memoInfoTitleForeground;
        public string MemoInfoTitleForeground
        {
            get { return _memoInfoTitleForeground; }
            set { _memoInfoTitleForeground = value; RaisePropertyChanged("MemoInfoTitleForeground"); }
        }

        /// <summary>
        /// Memo tab header text. CheckMemoIsEmpty appends " +n", where n counts the filled memos.
        /// </summary>
        private string _memoInfoTitle;
        public string MemoInfoTitle
        {
            get { return _memoInfoTitle; }
            set { _memoInfoTitle = value; RaisePropertyChanged("MemoInfoTitle"); }
        }

        /// <summary>
        /// Attachment tab header colour. QueryEnclosureList turns it red once the order has at
        /// least one attachment.
        /// </summary>
        private string _enclosureTitleForeground;
        public string EnclosureTitleForeground
        {
            get { return _enclosureTitleForeground; }
            set { _enclosureTitleForeground = value; RaisePropertyChanged("EnclosureTitleForeground"); }
        }

        /// <summary>
        /// Attachment tab header text. QueryEnclosureList appends " +n" with the number of
        /// attachment rows.
        /// </summary>
        private string _enclosureTitle;
        public string EnclosureTitle
        {
            get { return _enclosureTitle; }
            set { _enclosureTitle = value; RaisePropertyChanged("EnclosureTitle"); }
        }

        /// <summary>
        /// Visibility of the tracking-status command. The constructor makes it visible only when
        /// the user holds the AddTracking permission.
        /// </summary>
        private string _isHiddenOrderTrackCommand;
        public string IsHiddenOrderTrackCommand
        {
            get { return _isHiddenOrderTrackCommand; }
            set { _isHiddenOrderTrackCommand = value; RaisePropertyChanged("IsHiddenOrderTrackCommand"); }
        }
        #endregion

        /// <summary>
        /// 交货方式
        /// </summary>
        private ObservableCollection<ExpressModel> _expressModels;
        /// <summary>
        /// Product channels offered for the current destination, rebuilt by DesSelectionChanged.
        /// ExpressModelSelectionChanged searches it by code to set DeliveryType.
        /// </summary>
        public ObservableCollection<ExpressModel> ExpressModels
        {
            get { return _expressModels; }
            set
            {
                _expressModels = value;
                RaisePropertyChanged("ExpressModels");
            }
        }
        /// <summary>
        /// 是否修改
        /// </summary>
        private int? _isUpdate;
        /// <summary>
        /// Query sets 1 when the dialog opens without an Id (new order) and 2 when an existing
        /// order is loaded.
        /// </summary>
        public int? IsUpdate
        {
            get { return _isUpdate; }
            set
            {
                _isUpdate = value;
                RaisePropertyChanged("IsUpdate");
            }
        }
        /// <summary>
        /// 是否提货 是
        /// </summary>
        private bool? _isPickUp1;
        /// <summary>
        /// IsPickUp1 and IsPickUp2 act as a radio pair: Query sets exactly one of them from
        /// IS_PICK_UP. nomalData sends isPickUp as 1 only when IsPickUp1 is true and as 0
        /// otherwise.
        /// </summary>
        public bool? IsPickUp1
        {
            get { return _isPickUp1; }
            set
            {
                _isPickUp1 = value;
                RaisePropertyChanged("IsPickUp1");
            }
        }

        /// <summary>
        /// 是否提货 否
        /// </summary>
        private bool? _isPickUp2;
        /// <summary>
        /// Counterpart of IsPickUp1. Query sets it true for every IS_PICK_UP value other than 1,
        /// including an empty one.
        /// </summary>
        public bool? IsPickUp2
        {
            get { return _isPickUp2; }
            set
            {
                _isPickUp2 = value;
                RaisePropertyChanged("IsPickUp2");
            }
        }


        /// <summary>
        ///  客户ID
        /// </summary>
        private int? _clientId;
        /// <summary>
        /// Required by Add. Client fills it from the picker and then loads sender details for this
        /// client through GetRecipientInformation.
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// 客户名称 common client 时，代表客户名称，agent client 时代表代理商名称
        /// </summary>
        private string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// 客户负责人
        /// </summary>
        private string _managerName;
        /// <summary>
        /// Filled from the client picker and sent as managerName. Query selects MANAGER_NAME but
        /// does not copy it back into this property.
        /// </summary>
        public string ManagerName
        {
            get { return _managerName; }
            set
            {
                _managerName = value;
                RaisePropertyChanged("ManagerName");
            }
        }

        /// <summary>
        /// 临时备份，以防切换 箱子时 丢失SKU选项
        /// </summary>
        private string _beforeBoxNum;
        /// <summary>
        /// Set by saveOldSkuItems to the BOX_NUM of the first row of the visible SKU table. The
        /// table is re-stored in SkuMap under this key.
        /// </summary>
        public string BeforeBoxNum
        {
            get { return _beforeBoxNum; }
            set
            {
                _beforeBoxNum = value;
                RaisePropertyChanged("BeforeBoxNum");
            }
        }

        /// <summary>
        /// 订单ID
        /// </summary>
        private long? _id;
        /// <summary>
        /// Null while a new order is being created. Query uses it to choose add or edit mode, and
        /// the SQL reads substitute 0 for it, so a new order loads no header, box, attachment or
        /// log rows.
        /// </summary>
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 文件创建时间
        /// </summary>
        private DateTime? _checkInBeginDate;
        /// <summary>
        /// Loaded from CREATE_DATE. DateClickCommand1 resets it to the current time, and nomalData
        /// sends it as createDate only when it has a value.
        /// </summary>
        public DateTime? CheckInBeginDate
        {
            get { return _checkInBeginDate; }
            set
            {
                _checkInBeginDate = value;
                RaisePropertyChanged("CheckInBeginDate");
            }
        }
        /// <summary>
        /// 运单号
        /// </summary>
        private string _waybillNumber;
        /// <summary>
        /// Either loaded, generated by the server through WaybillNumlick, or taken from an imported
        /// packing list. The import only fills it when it is still null.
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
        /// FBA单号
        /// </summary>
        private string _telrebexNum;
        public string TelrebexNum
        {
            get { return _telrebexNum; }
            set
            {
                _telrebexNum = value;
                RaisePropertyChanged("TelrebexNum");
            }
        }

        /// <summary>
        /// Fba仓库编号
        /// </summary>
        private string _telrebexWarehousingCode;
        /// <summary>
        /// Also used as the search text for SelectWarehousingCode and as the key that
        /// WarehouseSelectionChanged looks up in WarehouseDic.
        /// </summary>
        public string TelrebexWarehousingCode
        {
            get { return _telrebexWarehousingCode; }
            set
            {
                _telrebexWarehousingCode = value;
                RaisePropertyChanged("TelrebexWarehousingCode");
            }
        }

        private Dictionary<string, object> _warehouseDic;
        /// <summary>
        /// Maps each warehouse code to its Warehouse object from the last lookup that returned
        /// rows. WarehouseSelectionChanged uses it to copy that warehouse's address into the
        /// consignee fields.
        /// </summary>
        public Dictionary<string, object> WarehouseDic
        {
            get { return _warehouseDic; }
            set
            {
                _warehouseDic = value;
                RaisePropertyChanged("_warehouseDic");
            }
        }


        /// <summary>
        /// 交货方式
        /// </summary>
        private string _productChannelCode;
        /// <summary>
        /// Code of the chosen product channel. It is loaded from EXPRESS_MODEL_CODE, matched
        /// against ExpressModels to set DeliveryType, and sent as productChannelCode.
        /// </summary>
        public string ProductChannelCode
        {
            get { return _productChannelCode; }
            set
            {
                _productChannelCode = value;
                RaisePropertyChanged("ProductChannelCode");
            }
        }

        /// <summary>
        /// 客户订单号
        /// </summary>
        private string _referenceNo;
        /// <summary>
        /// Loaded from REFER_NUM, with an empty string when the column is empty, and sent as
        /// referNum.
        /// </summary>
        public string ReferenceNo
        {
            get { return _referenceNo; }
            set { _referenceNo = value; RaisePropertyChanged("ReferenceNo"); }
        }

        /// <summary>
        /// 入仓时间
        /// </summary>
        private DateTime? _checkInDate;
        /// <summary>
        /// Loaded from STORAGE_DATE. DateClickCommand2 stamps the current time here, and nomalData
        /// sends it as storageDate only when it is set.
        /// </summary>
        public DateTime? CheckInDate
        {
            get { return _checkInDate; }
            set { _checkInDate = value; RaisePropertyChanged("CheckInDate"); }
        }

        /// <summary>
        /// 出仓时间
        /// </summary>
        private DateTime? _outDate;
        /// <summary>
        /// Loaded from OUT_DATE and sent as outDate only when it is set.
        /// </summary>
        public DateTime? OutDate
        {
            get { return _outDate; }
            set { _outDate = value; RaisePropertyChanged("OutDate"); }
        }

        /// <summary>
        /// 始发站
        /// </summary>
        private string _startStation;
        public string StartStation
        {
            get { return _startStation; }
            set { _startStation = value; RaisePropertyChanged("StartStation"); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        private int? _orderStatus;
        /// <summary>
        /// Loaded from STATUS. The status column is read here but not sent back by nomalData.
        /// </summary>
        public int? OrderStatus
        {
            get { return _orderStatus; }
            set { _orderStatus = value; RaisePropertyChanged("OrderStatus"); }
        }

        /// <summary>
        /// 预报件数
        /// </summary>
        private int? _pieces1;
        /// <summary>
        /// Query fills this from ACTUAL_PIECES, and nomalData sends it as actualPieces.
        /// </summary>
        public int? Pieces1
        {
            get { return _pieces1; }
            set { _pieces1 = value; RaisePropertyChanged("Pieces1"); }
        }

        /// <summary>
        /// 实际件数
        /// </summary>
        private int? _pieces2;
        /// <summary>
        /// Query fills this from PIECES and nomalData sends it as pieces. Add refuses to save while
        /// it is null, and a packing list import overwrites it when the file carries a pieces
        /// value.
        /// </summary>
        public int? Pieces2
        {
            get { return _pieces2; }
            set { _pieces2 = value; RaisePropertyChanged("Pieces2"); }
        }

        /// <summary>
        /// 预报重量
        /// </summary>
        private decimal? _weight1;
        /// <summary>
        /// Query fills this from ACTUAL_WEIGHT and nomalData sends it as actualWeight.
        /// CalculatedBillingWeight overwrites it with the larger of the scale weight and the
        /// volumetric weight.
        /// </summary>
        public decimal? Weight1
        {
            get { return _weight1; }
            set { _weight1 = value; RaisePropertyChanged("Weight1"); }
        }
        /// <summary>
        /// 实际重量
        /// </summary>
        private decimal? _weight2;
        /// <summary>
        /// Query fills this from WEIGHT and nomalData sends it as weight. A packing list import
        /// overwrites it when the file has a weight.
        /// </summary>
        public decimal? Weight2
        {
            get { return _weight2; }
            set { _weight2 = value; RaisePropertyChanged("Weight2"); }
        }

        /// <summary>
        /// 订单实际体积
        /// </summary>
        private decimal? _realOrderVolume;
        /// <summary>
        /// Loaded from ACTUAL_VOLUME and sent as actualVolume. CalculatedBillingWeight multiplies
        /// it by 1,000,000 before applying the ratio and the divisor.
        /// </summary>
        public decimal? RealOrderVolume
        {
            get { return _realOrderVolume; }
            set { _realOrderVolume = value; RaisePropertyChanged("RealOrderVolume"); }
        }

        /// <summary>
        /// 长度
        /// </summary>
        private decimal? _length1;
        /// <summary>
        /// Length1, Width1 and Height1 hold the ACTUAL_* dimensions and are sent as actualLength,
        /// actualWidth and actualHeight.
        /// </summary>
        public decimal? Length1
        {
            get { return _length1; }
            set { _length1 = value; RaisePropertyChanged("Length1"); }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        private decimal? _width1;
        public decimal? Width1
        {
            get { return _width1; }
            set { _width1 = value; RaisePropertyChanged("Width1"); }
        }
        /// <summary>
        /// 高度
        /// </summary>
        private decimal? _height1;
        public decimal? Height1
        {
            get { return _height1; }
            set { _height1 = value; RaisePropertyChanged("Height1"); }
        }

        /// <summary>
        /// 预报体积
        /// </summary>
        private decimal? _preOrderVolume;
        /// <summary>
        /// Sent as volume. Query does not fill it from the VOLUME column it selects.
        /// </summary>
        public decimal? PreOrderVolume
        {
            get { return _preOrderVolume; }
            set { _preOrderVolume = value; RaisePropertyChanged("PreOrderVolume"); }
        }


        /// <summary>
        /// 预报 长度
        /// </summary>
        private decimal? _length2;
        /// <summary>
        /// Length2, Width2 and Height2 are loaded from LENGTH, WIDTH and HEIGHT and overwritten by
        /// a packing list import. nomalData does not include them in the payload.
        /// </summary>
        public decimal? Length2
        {
            get { return _length2; }
            set { _length2 = value; RaisePropertyChanged("Length2"); }
        }
        /// <summary>
        /// 预报WIDTH
        /// </summary>
        private decimal? _width2;
        public decimal? Width2
        {
            get { return _width2; }
            set { _width2 = value; RaisePropertyChanged("Width2"); }
        }
        /// <summary>
        /// 预报HEIGHT
        /// </summary>
        private decimal? _height2;
        public decimal? Height2
        {
            get { return _height2; }
            set { _height2 = value; RaisePropertyChanged("Height2"); }
        }

        private ObservableCollection<Models.Warehouse> _saveDataWarehouse;
        /// <summary>
        /// Unfiltered warehouse list from the last lookup. SelectWarehousingCode filters it into
        /// WarehousingList; right after a lookup both properties point at the same collection.
        /// </summary>
        public ObservableCollection<Models.Warehouse> SaveDataWarehouse { get { return _saveDataWarehouse; } set { _saveDataWarehouse = value; RaisePropertyChanged("SaveDataWarehouse"); } }

        private ObservableCollection<Models.Warehouse> _warehousingList;
        /// <summary>
        /// Items shown in the warehouse drop-down.
        /// </summary>
        public ObservableCollection<Models.Warehouse> WarehousingList { get { return _warehousingList; } set { _warehousingList = value; RaisePropertyChanged("WarehousingList"); } }

        /// <summary>
        /// 货物类型集合
        /// </summary>
        private ObservableCollection<GoodType> _goodsTypeList;
        /// <summary>
        /// Each GoodType carries a Code and an IsSelected flag. GoodsType is stored as the sum of
        /// the codes of the selected items.
        /// </summary>
        public ObservableCollection<GoodType> GoodsTypeList { get { return _goodsTypeList; } set { _goodsTypeList = value; RaisePropertyChanged("GoodsTypeList"); } }

        /// <summary>
        /// 货类 商业样品、出售、其他
        /// </summary>
        private int? _goodsType;
        /// <summary>
        /// Sum of the codes of the selected goods types. For example, items with codes 1 and 4
        /// selected give 5. ConverGoodsType splits the stored sum back into selections and
        /// UnConverGoodsType rebuilds it.
        /// </summary>
        public int? GoodsType { get { return _goodsType; } set { _goodsType = value; RaisePropertyChanged("GoodsType"); } }


        /// <summary>
        /// 特殊物品集合
        /// </summary>
        private ObservableCollection<SpecialProduct> _specialProductsList;
        /// <summary>
        /// Special product options filled once by the constructor. ConverSpecialProducts ticks them
        /// from SpecialProducts, and UnConverSpecialProducts sums the ticked codes back.
        /// </summary>
        public ObservableCollection<SpecialProduct> SpecialProductsList { get { return _specialProductsList; } set { _specialProductsList = value; RaisePropertyChanged("SpecialProductsList"); } }


        /// <summary>
        /// 目的地 选择格式 
        /// </summary>
        private String _selectionFormat;
        /// <summary>
        /// Drop-down display format for the destination list. No shown method sets it.
        /// </summary>
        public String SelectionFormat { get { return _selectionFormat; } set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); } }

        /// <summary>
        /// 特殊物品
        /// </summary>
        private int? _specialProducts;
        /// <summary>
        /// Sum of the codes of the selected special products, packed and unpacked the same way as
        /// GoodsType.
        /// </summary>
        public int? SpecialProducts { get { return _specialProducts; } set { _specialProducts = value; RaisePropertyChanged("SpecialProducts"); } }

        /// <summary>
        /// 是否含税
        /// </summary>
        private int? _isIncludeTax;
        /// <summary>
        /// Stored tax flag. ConverIsIncludeTax turns 1 into IsIncludeTax1 and any other value into
        /// IsIncludeTax2, and UnConverIsIncludeTax turns them back into 1 or 0 before saving.
        /// </summary>
        public int? IsIncludeTax { get { return _isIncludeTax; } set { _isIncludeTax = value; RaisePropertyChanged("IsIncludeTax"); } }
        private bool _isIncludeTax1;
        /// <summary>
        /// Reading this while it is true also sets IsIncludeTax, ticks DeliveryClause1 (DDP) and
        /// disables the DDU option. The moment a binding shows the tax-included choice, the
        /// delivery clause is therefore locked to DDP.
        /// </summary>
        public bool IsIncludeTax1
        {
            get
            {
                if (_isIncludeTax1)
                {
                    IsIncludeTax = 1;
                    DeliveryClause1 = true;
                    DeliveryClause2IsEnabled = false;
                    DeliveryClause1IsEnabled = true;
                }
                return _isIncludeTax1;
            }
            set
            {
                _isIncludeTax1 = value;
                RaisePropertyChanged("IsIncludeTax1");
            }
        }
        private bool _isIncludeTax2;
        /// <summary>
        /// Reading this while it is true sets IsIncludeTax, ticks DeliveryClause2 (DDU) and enables
        /// both delivery clause options.
        /// </summary>
        public bool IsIncludeTax2
        {
            get
            {

                if (_isIncludeTax2)
                {
                    IsIncludeTax = 2;
                    DeliveryClause2 = true;
                    DeliveryClause2IsEnabled = true;
                    DeliveryClause1IsEnabled = true;
                }
                return _isIncludeTax2;
            }
            set
            {
                _isIncludeTax2 = value;
                RaisePropertyChanged("IsIncludeTax2");
            }
        }

        /// <summary>
        /// 交货条件
        /// </summary>
        private string _deliveryClause;
        /// <summary>
        /// Delivery term sent as terms. It holds "DDP" or "DDU", mirrored by the DeliveryClause1
        /// and DeliveryClause2 pair.
        /// </summary>
        public string DeliveryClause
        {
            get { return _deliveryClause; }
            set { _deliveryClause = value; RaisePropertyChanged("DeliveryClause"); }
        }

        private bool _deliveryClause1;
        /// <summary>
        /// Reading this while it is true writes "DDP" into DeliveryClause. ConverDeliveryClause and
        /// UnConverDeliveryClause convert between this pair and the string.
        /// </summary>
        public bool DeliveryClause1
        {
            get
            {
                if (_deliveryClause1)
                {
                    DeliveryClause = "DDP";
                }
                return _deliveryClause1;
            }
            set
            {
                _deliveryClause1 = value;
                RaisePropertyChanged("DeliveryClause1");
            }
        }
        private bool _deliveryClause2;
        /// <summary>
        /// Reading this while it is true writes "DDU" into DeliveryClause.
        /// </summary>
        public bool DeliveryClause2
        {
            get
            {
                if (_deliveryClause2)
                {
                    DeliveryClause = "DDU";
                }
                return _deliveryClause2;
            }
            set
            {
                _deliveryClause2 = value;
                RaisePropertyChanged("DeliveryClause2");
            }
        }


        /// <summary>
        /// 交货条件
        /// </summary>
        private bool _deliveryClause1IsEnabled = true;
        /// <summary>
        /// Starts enabled, while DeliveryClause2IsEnabled starts disabled. The IsIncludeTax1 and
        /// IsIncludeTax2 getters switch these flags.
        /// </summary>
        public bool DeliveryClause1IsEnabled
        {
            get { return _deliveryClause1IsEnabled; }
            set { _deliveryClause1IsEnabled = value; RaisePropertyChanged("DeliveryClause1IsEnabled"); }
        }

        /// <summary>
        /// 交货条件
        /// </summary>
        private bool _deliveryClause2IsEnabled;
        public bool DeliveryClause2IsEnabled
        {
            get { return _deliveryClause2IsEnabled; }
            set { _deliveryClause2IsEnabled = value; RaisePropertyChanged("DeliveryClause2IsEnabled"); }
        }

        /// <summary>
        /// 是否 报关 : 1是，0否
        /// </summary>
        private int? _isDeclareCustoms;
        /// <summary>
        /// Loaded from IS_CUSTOMS and sent as isCustoms. Add refuses to save while it is null.
        /// </summary>
        public int? IsDeclareCustoms { get { return _isDeclareCustoms; } set { _isDeclareCustoms = value; RaisePropertyChanged("IsDeclareCustoms"); } }

        /// <summary>
        /// 分运单  报关单据类型
        /// </summary>
        private string _customsNumber;
        /// <summary>
        /// Customs document number, shown only while IsDeclareCustoms1 is true. That getter empties
        /// it whenever it reads false.
        /// </summary>
        public string CustomsNumber
        {
            get { return _customsNumber; }
            set { _customsNumber = value; RaisePropertyChanged("CustomsNumber"); }
        }

        private string _isShowCustomsNumber = "Collapsed";
        /// <summary>
        /// Visibility name of the customs number box. It starts collapsed and is switched by the
        /// IsDeclareCustoms1 getter and by Query for new orders.
        /// </summary>
        public string IsShowCustomsNumber
        {
            get { return _isShowCustomsNumber; }
            set { _isShowCustomsNumber = value; RaisePropertyChanged("IsShowCustomsNumber"); }
        }

        private bool _isDeclareCustoms1;
        /// <summary>
        /// Every read updates the customs number box. When true it sets IsDeclareCustoms and shows
        /// the box; when false it clears CustomsNumber and hides the box. A CustomsNumber loaded by
        /// Query is therefore erased once the binding reads this as false.
        /// </summary>
        public bool IsDeclareCustoms1
        {
            get
            {
                if (_isDeclareCustoms1)
                {
                    IsDeclareCustoms = 1;
                    IsShowCustomsNumber = "Visible";
                }
                else
                {
                    CustomsNumber = "";
                    IsShowCustomsNumber = "Collapsed";
                }
                return _isDeclareCustoms1;
            }
            set { _isDeclareCustoms1 = value; RaisePropertyChanged("IsDeclareCustoms1"); }
        }
        private bool _isDeclareCustoms2;
        /// <summary>
        /// Reading this while it is true writes IsDeclareCustoms. UnConverIsDeclareCustoms maps it
        /// to 0 before saving.
        /// </summary>
        public bool IsDeclareCustoms2
        {
            get
            {
                if (_isDeclareCustoms2)
                {
                    IsDeclareCustoms = 2;
                }
                return _isDeclareCustoms2;
            }
            set
            {
                _isDeclareCustoms2 = value;
                RaisePropertyChanged("IsDeclareCustoms2");
            }
        }


        /// <summary>
        /// 备注
        /// </summary>
        private string _memo;
        public string Memo { get { return _memo; } set { _memo = value; RaisePropertyChanged("Memo"); } }


        //===================================================================================
        //                              运单信息
        //===================================================================================

        /// <summary>
        /// 运单信息-收件人-国家（目的地）
        /// </summary>
        private string _consigneeDes;
        /// <summary>
        /// Destination country code. DesSelectionChanged matches it against T_COUNTRY.CODE, and
        /// both warehouse lookups match it against the warehouse country column.
        /// </summary>
        public string ConsigneeDes { get { return _consigneeDes; } set { _consigneeDes = value; RaisePropertyChanged("ConsigneeDes"); } }

        /// <summary>
        /// 运单信息-收件人-地址类型(1.亚马逊地址2.私人地址)
        /// </summary>
        private int? _consigneeDesType;
        /// <summary>
        /// Chooses the warehouse source in DesTypeSelectionChanged: 1 reads t_amazon_warehouse and
        /// 2 reads t_warehouse. Any other value clears the consignee fields.
        /// </summary>
        public int? ConsigneeDesType { get { return _consigneeDesType; } set { _consigneeDesType = value; RaisePropertyChanged("ConsigneeDesType"); } }

        /// <summary>
        /// 运单信息-收件人-收件人姓名或公司
        /// </summary>
        private string _consigneeCompanyNameOrPerson;
        public string ConsigneeCompanyNameOrPerson { get { return _consigneeCompanyNameOrPerson; } set { _consigneeCompanyNameOrPerson = value; RaisePropertyChanged("ConsigneeCompanyNameOrPerson"); } }

        /// <summary>
        /// 运单信息-收件人-省/州
        /// </summary>
        private string _consigneeProvince;
        public string ConsigneeProvince { get { return _consigneeProvince; } set { _consigneeProvince = value; RaisePropertyChanged("ConsigneeProvince"); } }

        /// <summary>
        /// 运单信息-收件人-联系人
        /// </summary>
        private string _consigneeContactsUser;
        public string ConsigneeContactsUser { get { return _consigneeContactsUser; } set { _consigneeContactsUser = value; RaisePropertyChanged("ConsigneeContactsUser"); } }
        /// <summary>
        /// 运单信息-收件人-城市
        /// </summary>
        private string _consigneeCity;
        public string ConsigneeCity { get { return _consigneeCity; } set { _consigneeCity = value; RaisePropertyChanged("ConsigneeCity"); } }

        /// <summary>
        /// 运单信息-收件人-联系电话
        /// </summary>
        private string _consigneeContactPhone;
        public string ConsigneeContactPhone { get { return _consigneeContactPhone; } set { _consigneeContactPhone = value; RaisePropertyChanged("ConsigneeContactPhone"); } }
        /// <summary>
        /// 运单信息-收件人-邮编
        /// </summary>
        private string _consigneeZipcode;
        public string ConsigneeZipcode { get { return _consigneeZipcode; } set { _consigneeZipcode = value; RaisePropertyChanged("ConsigneeZipcode"); } }

        /// <summary>
        /// 运单信息-收件人-详细地址
        /// </summary>
        private string _consigneeAddress;
        public string ConsigneeAddress { get { return _consigneeAddress; } set { _consigneeAddress = value; RaisePropertyChanged("ConsigneeAddress"); } }

        /// <summary>
        /// 运单信息-寄件人-寄件人姓名
        /// </summary>
        private string _senderName;
        public string SenderName { get { return _senderName; } set { _senderName = value; RaisePropertyChanged("SenderName"); } }

        /// <summary>
        /// 运单信息-寄件人-寄件人公司
        /// </summary>
        private string _senderUnit;
        public string SenderUnit { get { return _senderUnit; } set { _senderUnit = value; RaisePropertyChanged("SenderUnit"); } }

        /// <summary>
        /// 运单信息-寄件人-邮箱
        /// </summary>
        private string _senderEmail;
        public string SenderEmail { get { return _senderEmail; } set { _senderEmail = value; RaisePropertyChanged("SenderEmail"); } }

        /// <summary>
        /// 运单信息-寄件人-联系电话
        /// </summary>
        private string _senderContactPhone;
        public string SenderContactPhone { get { return _senderContactPhone; } set { _senderContactPhone = value; RaisePropertyChanged("SenderContactPhone"); } }
        /// <summary>
        /// 运单信息-寄件人-邮编
        /// </summary>
        private string _senderZipcode;
        public string SenderZipcode { get { return _senderZipcode; } set { _senderZipcode = value; RaisePropertyChanged("SenderZipcode"); } }

        /// <summary>
        /// 运单信息-寄件人-详细地址
        /// </summary>
        private string _senderAddress;
        public string SenderAddress { get { return _senderAddress; } set { _senderAddress = value; RaisePropertyChanged("SenderAddress"); } }

        /// <summary>
        /// 箱子列表
        /// </summary>
        private DataTable _itemBoxsData;
        /// <summary>
        /// One row per box (packing list). PACKING_NO links each box to its SKU table in SkuMap and
        /// to the BOX_NUM of those SKU rows.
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

        /// <summary>
        /// 点击箱子时的行
        /// </summary>
        private DataRowView _boxRow;
        /// <summary>
        /// Selected box row. AddSKULine requires it, ClickBoxLine loads its SKUs, and
        /// DeleteBoxsLine clears it when that box is removed.
        /// </summary>
        public DataRowView BoxRow
        {
            get { return _boxRow; }
            set
            {
                _boxRow = value;
                RaisePropertyChanged("BoxRow");
            }
        }


        /// <summary>
        /// SKU列表
        /// </summary>
        private DataTable _itemSKUData;
        /// <summary>
        /// SKU table of the box currently shown. It is normally the same object as that box's
        /// SkuMap entry, and it is set to null when the shown box is deleted.
        /// </summary>
        public DataTable ItemSKUData { get { return _itemSKUData; } set { _itemSKUData = value; RaisePropertyChanged("ItemSKUData"); } }

        /// <summary>
        /// 选中的SKU行
        /// </summary>
        private DataRowView _skuRow;
        public DataRowView SkuRow { get { return _skuRow; } set { _skuRow = value; RaisePropertyChanged("SkuRow"); } }

        /// <summary>
        /// 附件数据
        /// </summary>
        private DataTable _enclosureData;
        /// <summary>
        /// Attachment rows. QueryEnclosureList adds a PATH_S column holding the file server base
        /// URL plus PATH, which DownloadEnclosure downloads from.
        /// </summary>
        public DataTable EnclosureData { get { return _enclosureData; } set { _enclosureData = value; RaisePropertyChanged("EnclosureData"); } }
        /// <summary>
        /// 附件行
        /// </summary>
        private DataRowView _enclosureRow;
        /// <summary>
        /// Attachment row selected in the grid; DownloadEnclosure reads ID, PATH_S and NAME from
        /// it.
        /// </summary>
        public DataRowView EnclosureRow { get { return _enclosureRow; } set { _enclosureRow = value; RaisePropertyChanged("EnclosureRow"); } }

        public Dictionary<string, DataTable> _skuMap;
        /// <summary>
        /// Maps a packing number to its SKU table for every box whose SKUs were loaded, imported or
        /// edited. BoxItemData builds each box's cargoList only from this map, so a box with no
        /// entry is sent without cargo.
        /// </summary>
        public Dictionary<string, DataTable> SkuMap { get { return _skuMap; } set { _skuMap = value; RaisePropertyChanged("SkuMap"); } }

        /// <summary>
        /// 是否显示新增按钮
        /// </summary>
        private string _isShowAdd = "Collapsed";
        /// <summary>
        /// Holds a Visibility name. Query sets it from the user's AddOrder permission when no Id is
        /// set.
        /// </summary>
        public string IsShowAdd { get { return _isShowAdd; } set { _isShowAdd = value; RaisePropertyChanged("IsShowAdd"); } }

        /// <summary>
        /// 是否显示导入按钮
        /// </summary>
        private string _isShowImport = "Collapsed";
        /// <summary>
        /// Query shows the import button whenever either the add or the modify button is visible.
        /// </summary>
        public string IsShowImport { get { return _isShowImport; } set { _isShowImport = value; RaisePropertyChanged("IsShowImport"); } }

        /// <summary>
        /// 是否显示更新按钮
        /// </summary>
        private string _isShowModify = "Collapsed";
        /// <summary>
        /// Query makes this visible for an existing order when the user holds the UpdateOrder
        /// permission.
        /// </summary>
        public string IsShowModify { get { return _isShowModify; } set { _isShowModify = value; RaisePropertyChanged("IsShowModify"); } }

        /// <summary>
        /// 是否显示导出按钮
        /// </summary>
        public string _isExportCommand;
        /// <summary>
        /// Query makes this visible for an existing order when the user holds the ExportOrder
        /// permission.
        /// </summary>
        public string IsExportCommand { get { return _isExportCommand; } set { _isExportCommand = value; RaisePropertyChanged("IsExportCommand"); } }

        /// <summary>
        /// 是否所有输入框可录入
        /// </summary>
        private string _isEnabled = "False";
        /// <summary>
        /// Text flag "True" while creating and "False" while viewing an existing order.
        /// WaybillNumlick refuses to run while it is "False".
        /// </summary>
        public string IsEnabled { get { return _isEnabled; } set { _isEnabled = value; RaisePropertyChanged("IsEnabled"); } }

        /// <summary>
        /// 目的地下拉
        /// </summary>
        private IList<DestinationModel> _dataDes;
        /// <summary>
        /// Destination items shown in the drop-down. SelectDes replaces it with a filtered subset
        /// of SaveDataDes.
        /// </summary>
        public IList<DestinationModel> DataDes { get { return _dataDes; } set { _dataDes = value; RaisePropertyChanged("DataDes"); } }
        /// <summary>
        /// 目的地下拉打开
        /// </summary>
        private bool _isDropDownOpen;
        /// <summary>
        /// SelectDes and SelectWarehousingCode set this true after each filter, so the drop-down
        /// opens with the results.
        /// </summary>
        public bool IsDropDownOpen { get { return _isDropDownOpen; } set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); } }

        /// <summary>
        /// 目的地下拉
        /// </summary>
        private IList<DestinationModel> _saveDataDes;
        /// <summary>
        /// Full destination list kept for filtering. It is filled separately from DataDes, so
        /// narrowing DataDes does not shrink it.
        /// </summary>
        public IList<DestinationModel> SaveDataDes { get { return _saveDataDes; } set { _saveDataDes = value; RaisePropertyChanged("SaveDataDes"); } }

        /// <summary>
        /// 目的地
        /// </summary>
        private String _des;
        /// <summary>
        /// Search text typed into the destination box.
        /// </summary>
        public String Des { get { return _des; } set { _des = value; RaisePropertyChanged("Des"); } }


        /// <summary>
        /// 操作日志选项卡
        /// </summary>
        private object _selectedItem;
        /// <summary>
        /// Selected tab of the detail window. Export casts it to TabItem and acts only when its
        /// header equals the operation log title.
        /// </summary>
        public object SelectedItem { get { return _selectedItem; } set { _selectedItem = value; RaisePropertyChanged("SelectedItem"); } }

        /// <summary>
        /// 操作日志数据
        /// </summary>
        private DataTable _logListData;
        /// <summary>
        /// Operation log rows for the order, newest ID first, loaded on the background worker by
        /// QueryOperLog.
        /// </summary>
        public DataTable LogListData { get { return _logListData; } set { _logListData = value; RaisePropertyChanged("LogListData"); } }

        /// <summary>
        /// 操作日志选中
        /// </summary>
        private DataRowView _logRow;
        public DataRowView LogRow { get { return _logRow; } set { _logRow = value; RaisePropertyChanged("LogRow"); } }

        #region ///// APIM  /////
        /// <summary>
        /// 派送方式
        /// 1: 'DDU',
        /// 2:'DDP',
        /// 3:'自提件',
        /// </summary>
        private int? _deliveryType;
        /// <summary>
        /// Set from the chosen channel in ExpressModelSelectionChanged, and loaded from
        /// DELIVERY_TYPE. DesSelectionChanged gives a channel type 1 when its column is empty.
        /// </summary>
        public int? DeliveryType { get { return _deliveryType; } set { _deliveryType = value; RaisePropertyChanged("DeliveryType"); } }

        /// <summary>
        /// 备注1
        /// </summary>
        private String _memo1;
        public String Memo1 { get { return _memo1; } set { _memo1 = value; RaisePropertyChanged("Memo1"); } }

        /// <summary>
        /// 备注2
        /// </summary>
        private String _memo2;
        public String Memo2 { get { return _memo2; } set { _memo2 = value; RaisePropertyChanged("Memo2"); } }

        /// <summary>
        /// 备注3
        /// </summary>
        private String _memo3;
        public String Memo3 { get { return _memo3; } set { _memo3 = value; RaisePropertyChanged("Memo3"); } }

        /// <summary>
        /// 备注4
        /// </summary>
        private String _memo4;
        public String Memo4 { get { return _memo4; } set { _memo4 = value; RaisePropertyChanged("Memo4"); } }

        /// <summary>
        /// 备注5
        /// </summary>
        private String _memo5;
        public String Memo5 { get { return _memo5; } set { _memo5 = value; RaisePropertyChanged("Memo5"); } }

        /// <summary>
        /// fba预约号
        /// </summary>
        private String _telrebexReservationNum;
        /// <summary>
        /// Query's background load copies this from the first box row. AddBoxsLine stamps it into
        /// each new box as RESERVATION_NUM.
        /// </summary>
        public String TelrebexReservationNum { get { return _telrebexReservationNum; } set { _telrebexReservationNum = value; RaisePropertyChanged("TelrebexReservationNum"); } }
        #endregion

        #region  ordertracking 物流跟踪
        /// <summary>
        /// 物流跟踪ID
        /// </summary>
        private long? _orderTrackingId;
        /// <summary>
        /// Id of the joined T_ORDER_TRACKING row, null when the LEFT JOIN found none.
        /// OrderTrackingData sends it as the id of the orderTracking object.
        /// </summary>
        public long? OrderTrackingId
        {
            get { return _orderTrackingId; }
            set
            {
                _orderTrackingId = value;
                RaisePropertyChanged("OrderTrackingId");
            }
        }
        /// <summary>
        /// 运输商
        /// </summary>
        private string _serviceProviderName;
        public string ServiceProviderName
        {
            get { return _serviceProviderName; }
            set
            {
                _serviceProviderName = value;
                RaisePropertyChanged("ServiceProviderName");
            }
        }

        /// <summary>
        /// 运单号
        /// </summary>
        private string _trackNumber;
        /// <summary>
        /// Loaded from the order's TRACKING_NUM column. nomalData sends it as trackingNum, and a
        /// packing list import overwrites it when the file has one.
        /// </summary>
        public string TrackNumber
        {
            get { return _trackNumber; }
            set
            {
                _trackNumber = value;
                RaisePropertyChanged("TrackNumber");
            }
        }

        /// <summary>
        /// 提单号
        /// </summary>
        private string _ladingNum;
        public string LadingNum
        {
            get { return _ladingNum; }
            set
            {
                _ladingNum = value;
                RaisePropertyChanged("LadingNum");
            }
        }

        /// <summary>
        /// 柜号
        /// </summary>
        private string _containerNum;
        public string ContainerNum
        {
            get { return _containerNum; }
            set
            {
                _containerNum = value;
                RaisePropertyChanged("ContainerNum");
            }
        }

        /// <summary>
        /// 二程承运船公司
        /// </summary>
        private string _twoCarrier;
        public string TwoCarrier
        {
            get { return _twoCarrier; }
            set
            {
                _twoCarrier = value;
                RaisePropertyChanged("TwoCarrier");
            }
        }

        /// <summary>
        /// 航线
        /// </summary>
        private string _vessel;
        public string Vessel
        {
            get { return _vessel; }
            set
            {
                _vessel = value;
                RaisePropertyChanged("Vessel");
            }
        }

        /// <summary>
        /// 船次
        /// </summary>
        private string _voyage;
        public string Voyage
        {
            get { return _voyage; }
            set
            {
                _voyage = value;
                RaisePropertyChanged("Voyage");
            }
        }

        /// <summary>
        /// 查询相关信息的链接地址
        /// </summary>
        private string _checkLink;
        public string CheckLink
        {
            get { return _checkLink; }
            set
            {
                _checkLink = value;
                RaisePropertyChanged("CheckLink");
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        private string _orderTrackingMemo;
        public string OrderTrackingMemo
        {
            get { return _orderTrackingMemo; }
            set
            {
                _orderTrackingMemo = value;
                RaisePropertyChanged("OrderTrackingMemo");
            }
        }

        /// <summary>
        /// ETD
        /// </summary>
        private DateTime? _etd;
        public DateTime? Etd
        {
            get { return _etd; }
            set
            {
                _etd = value;
                RaisePropertyChanged("Etd");
            }
        }
        /// <summary>
        /// ETA
        /// </summary>
        private DateTime? _eta;
        public DateTime? Eta
        {
            get { return _eta; }
            set
            {
                _eta = value;
                RaisePropertyChanged("Eta");
            }
        }

        /// <summary>
        /// 二程ETD
        /// </summary>
        private DateTime? _twoEtd;
        public DateTime? TwoEtd
        {
            get { return _twoEtd; }
            set
            {
                _twoEtd = value;
                RaisePropertyChanged("TwoEtd");
            }
        }

        /// <summary>
        /// 二程ETA
        /// </summary>
        private DateTime? _twoEta;
        public DateTime? TwoEta
        {
            get { return _twoEta; }
            set
            {
                _twoEta = value;
                RaisePropertyChanged("TwoEta");
            }
        }

        /// <summary>
        /// 提柜日期
        /// </summary>
        private DateTime? _pickupDate;
        public DateTime? PickupDate
        {
            get { return _pickupDate; }
            set
            {
                _pickupDate = value;
                RaisePropertyChanged("PickupDate");
            }
        }
        /// <summary>
        /// 拆柜日期
        /// </summary>
        private DateTime? _demolitionDate;
        public DateTime? DemolitionDate
        {
            get { return _demolitionDate; }
            set
            {
                _demolitionDate = value;
                RaisePropertyChanged("DemolitionDate");
            }
        }

        /// <summary>
        /// 送货日期
        /// </summary>
        private DateTime? _deliveryDate;
        public DateTime? DeliveryDate
        {
            get { return _deliveryDate; }
            set
            {
                _deliveryDate = value;
                RaisePropertyChanged("DeliveryDate");
            }
        }


        private DataTable _ordertrackingData;
        /// <summary>
        /// Tracking events of the order, newest TIME first. They are loaded on the background
        /// worker and reloaded after addOrderTrackingItem succeeds.
        /// </summary>
        public DataTable OrdertrackingData
        {
            get { return _ordertrackingData; }
            set { _ordertrackingData = value; RaisePropertyChanged("OrdertrackingData"); }
        }

        /// <summary>
        /// 选中的跟踪行
        /// </summary>
        private DataRowView _ordertrackingRow;
        public DataRowView OrdertrackingRow
        {
            get { return _ordertrackingRow; }
            set { _ordertrackingRow = value; RaisePropertyChanged("OrdertrackingRow"); }
        }

        /// <summary>
        /// POD
        /// </summary>
        private DateTime? _pod;
        public DateTime? Pod
        {
            get { return _pod; }
            set
            {
                _pod = value;
                RaisePropertyChanged("Pod");
            }
        }

        private string _deliveryExpress;
        /// <summary>
        /// Loaded from DELIVERY_EXPRESS and sent in the order-level payload by nomalData, not
        /// inside the orderTracking object.
        /// </summary>
        public string DeliveryExpress
        {
            get { return _deliveryExpress; }
            set { _deliveryExpress = value; RaisePropertyChanged("DeliveryExpress"); }
        }
        #endregion

        /// <summary>
        /// Wires the commands, fills the goods-type, special-product and destination lists, and
        /// sets permission-based visibility. No order data is read here; that happens only in
        /// Query.
        /// </summary>
        public OrderDetailWindowViewModel()
        {
            int VolumetricWeightRatioInitialValue = 100;
            // The backing field has no initializer, so the map is created here before any box can
            // be clicked or imported.
            if (SkuMap == null)
            {
                SkuMap = new Dictionary<string, DataTable>();
            }
            NoDisplayRestrictedField = VisibilityModel.VISIBLE;
            IsHiddenOrderTrackCommand = VisibilityModel.COLLAPSED;
            // The permission name passed is the localized text of the AddTracking key, while the
            // check further down uses the literal No_RestrictedField.
            if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddTracking")))
            {
                IsHiddenOrderTrackCommand = VisibilityModel.VISIBLE;
            }
            QueryCommand = new DelegateCommand(Query);

            AddCommand = new DelegateCommand<Window>(Add);

            ClientCommand = new DelegateCommand(Client);

            CloseCommand = new DelegateCommand<Window>(CloseWindown);


            DateClickCommand1 = new DelegateCommand(UpdateDate1);

            DateClickCommand2 = new DelegateCommand(UpdateDate2);

            AddBoxsLineCommand = new DelegateCommand(AddBoxsLine);
            DeleteBoxsLineCommand = new DelegateCommand(DeleteBoxsLine);

            AddSKULineCommand = new DelegateCommand(AddSKULine);
            DeleteSKULineCommand = new DelegateCommand(DeleteSKULine);

            BoxClickCommand = new DelegateCommand(ClickBoxLine);

            SkuClickCommand = new DelegateCommand(ClickSkuLine);

            UpdateBasicInformationCommand = new DelegateCommand<Window>(UpdateInformation);

            ExportCommand = new DelegateCommand(Export);

            WaybillNumlickCommand = new DelegateCommand(WaybillNumlick);

            DesTypeSelectionChangedCommand = new DelegateCommand(DesTypeSelectionChanged);
            WarehouseSelectionChangedCommand = new DelegateCommand(WarehouseSelectionChanged);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);
            // Both ExportCommand and PackingListExportCommand end in the same Export method, which
            // only handles the operation log tab.
            CalculatedBillingWeightCommand = new DelegateCommand(CalculatedBillingWeight);
            InitGoodsType();

            InitSpecialProductsList();


            ExpressModels = new ObservableCollection<ExpressModel>();

            AddEnclosureCommand = new DelegateCommand(AddEnclosure);

            DelEnclosureCommand = new DelegateCommand(DelEnclosure);

            DownloadEnclosureCommand = new DelegateCommand(DownloadEnclosure);

            FileDragEnterCommand = new DelegateCommand<ExCommandParameter>(AddFileByDragEnter);

            // 复制和粘贴监听
            CtrlVCommand = new DelegateCommand(AddFileByCtrlV);

            // 导出
            PackingListExportCommand = new DelegateCommand(Export);

            //导入PackingList
            PackingListImportCommand = new DelegateCommand(PackingListImport);

            // 按订单状态 增加跟踪明细
            UpdateOrderStatusCommand = new DelegateCommand<string>(addOrderTrackingItem);

            // handling修改实际重量模板下载
            DownloadPackingListTemplateCommand = new DelegateCommand(DownloadPackingListTemplate);

            // handling修改实际重量模板下载
            DownloadPackingListWeightTemplateCommand = new DelegateCommand(DownloadPackingListWeightTemplate);

            // handling修改实际重量format导入
            PackingListWeightImportCommand = new DelegateCommand(ImportPackingListWeightTemplate);

            // 导出称重信息
            ExportPackingListWeightCommand = new DelegateCommand(ExportPackingListWeight);

            // 目的地 筛选
            SelectDesCommand = new DelegateCommand(SelectDes);

            // fba仓库筛选
            SelectWarehousingCodeCommand = new DelegateCommand(SelectWarehousingCode);

            // 交货方式改变事件
            ExpressModelSelectionChangedCommand = new DelegateCommand(ExpressModelSelectionChanged);

            // Two separate ProvideValue calls give two lists, so filtering DataDes leaves
            // SaveDataDes intact for the next search.
            DataDes = new Destination().ProvideValue();
            SaveDataDes = new Destination().ProvideValue();

            // 附件 默认第一个TAB内容
            EnclosureTitle = Language.Get("Lang.EnclosureTitle");
            // Black header colours; QueryEnclosureList and CheckMemoIsEmpty switch them to red
            // when their tab has content.
            EnclosureTitleForeground = "#FF000000";
            // memo info默认第一个tab
            MemoInfoTitle = Language.Get("Lang.MemoInfo");
            MemoInfoTitleForeground = "#FF000000";

            if (Common.UserPermition.HasPermition("No_RestrictedField"))
            {
                NoDisplayRestrictedField = VisibilityModel.COLLAPSED;
            }

            // Starting ratio of 100 percent, which Query keeps when the stored ratio is null.
            VolumetricWeightRatio = VolumetricWeightRatioInitialValue;
        }
        /// <summary>
        /// 计算材积重量（算出 VOLUMETRIC_WEIGHT）
        /// </summary>
        public void CalculatedBillingWeight()
        {
            // Any exception here, including the null casts below, ends as a message box and leaves
            // VolumetricWeight and Weight1 as they were.
            try
            {
                // These checks only show messages and never return, so the calculation still runs.
                // A null RealOrderVolume, VolumetricWeightRatio or VolumetricWeightMode then makes
                // a cast below throw InvalidOperationException, which the catch reports.
                if (ScaleWeight != null && ScaleWeight <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.1"));
                }
                if (RealOrderVolume != null && RealOrderVolume <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.2"));
                }
                if (VolumetricWeightRatio == null)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.3"));
                }
                if (VolumetricWeightType == null)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.4"));
                }

                if (VolumetricWeightMode == null)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.5"));
                }

                decimal volumetricWeight;
                // Example: RealOrderVolume 0.5 gives 500000. With ratio 100 that is multiplied by
                // 1 and divided by a mode of 5000, giving 100.000.
                decimal realOrderVolumeCm = (decimal)RealOrderVolume * 1000000;
                // decimal.Round with 3 decimals uses banker's rounding, so a value of 1.2345
                // becomes 1.234.
                volumetricWeight = decimal.Round(realOrderVolumeCm * (decimal)((decimal)VolumetricWeightRatio / 100) / (decimal)VolumetricWeightMode, 3);
                VolumetricWeight = volumetricWeight;
                VolumetricWeightDescription = $"=(({RealOrderVolume}*1000000)*({VolumetricWeightRatio}/{100}))/{VolumetricWeightMode}";
                // Weight1 takes the larger weight: a volumetric 100 against a scale weight of 80
                // gives 100. When ScaleWeight is null the comparison is false, so Weight1 becomes
                // null.
                if (VolumetricWeight > ScaleWeight)
                {
                    Weight1 = VolumetricWeight;
                }
                else
                {
                    Weight1 = ScaleWeight;
                }
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message);
            }
        }
        /// <summary>
        /// 导入装箱单
        /// </summary>
        public void PackingListImport()
        {
            // Errors from the dialog, the file read, the post or parsing the response all end in
            // the single message box of the catch.
            try
            {
                OpenFileDialog file = new OpenFileDialog();
                file.Filter = "Excel文件|*.xls;*.xlsx";
                // ShowDialog returns a nullable bool; a cancel returns false and ends the import.
                if ((bool)!file.ShowDialog())
                {
                    return;
                }
                var fileName = file.FileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }
                // The whole Excel file is sent as Base64 in the imgBase64 field, with its name and
                // extension, and the server parses it.
                string image = Convert.ToBase64String(File2Bytes(fileName));
                string name = System.IO.Path.GetFileName(fileName);
                // The extension is everything from the first dot, so "list.v2.xlsx" gives
                // ".v2.xlsx". A name without a dot makes IndexOf return -1 and Substring throw,
                // which the catch reports.
                string ex = name.Substring(name.IndexOf("."));
                var imr = new { imgBase64 = image, name, suffixName = ex };
                var jsonStr = JsonConvert.SerializeObject(imr);
                // The response data must contain a packingLists array whose items each carry a
                // cargoList array; the casts to JArray below throw otherwise.
                var result = DataRequest.Post<Dictionary<string, object>>("/order/telrebexImportOrder", jsonStr, 300000);
                if (result.Status == "success")
                {
                    var data = result.Data;
                    var packingLists = ((JArray)data["packingLists"]).ToObject<List<Dictionary<string, object>>>();
                    // An import replaces the whole box and SKU state: the cache, the box rows and
                    // the visible SKU table are all rebuilt from the file.
                    SkuMap = new Dictionary<string, DataTable>();
                    // Clearing rows rather than replacing the table keeps the ItemBoxsData columns
                    // from Query, which the row fields below rely on.
                    ItemBoxsData.Rows.Clear();
                    // After the import no box is shown. The visible SKU table is empty until a box
                    // is clicked and its table is fetched from SkuMap.
                    ItemSKUData = InitSkuDataTable();
                    foreach (var it in packingLists)
                    {
                        DataRow row = ItemBoxsData.NewRow();
                        row["ID"] = null;
                        row["ORDER_ID"] = Id;
                        // The packing number becomes the key of the box's SKU table and the
                        // BOX_NUM of each of its SKU rows.
                        string packingNo = Converter.Convert<string>(it["packingNo"] == null ? "" : it["packingNo"]);
                        row["PACKING_NO"] = packingNo;
                        row["WEIGHT"] = Converter.Convert<decimal?>(it["weight"] == null ? null : it["weight"]);
                        row["ACTUAL_WEIGHT"] = Converter.Convert<decimal?>(it["actualWeight"] == null ? null : it["actualWeight"]);
                        row["LENGTH"] = Converter.Convert<decimal?>(it["length"] == null ? null : it["length"]);
                        row["WIDTH"] = Converter.Convert<decimal?>(it["width"] == null ? null : it["width"]);
                        row["HEIGHT"] = Converter.Convert<decimal?>(it["height"] == null ? null : it["height"]);
                        row["ACTUAL_LENGTH"] = Converter.Convert<decimal?>(it["actualLength"] == null ? null : it["actualLength"]);
                        row["ACTUAL_WIDTH"] = Converter.Convert<decimal?>(it["actualWidth"] == null ? null : it["actualWidth"]);
                        row["ACTUAL_HEIGHT"] = Converter.Convert<decimal?>(it["actualHeight"] == null ? null : it["actualHeight"]);
                        row["RESERVATION_NUM"] = Converter.Convert<string>(it["reservationNum"] == null ? "" : it["reservationNum"]);
                        row["AMAZON_TELREBEX_NUM"] = Converter.Convert<string>(it["amazonTelrebexNum"] == null ? "" : it["amazonTelrebexNum"]);
                        // Missing flags default to 0, and every imported box gets STATUS 1, the
                        // only status that AddSKULine and DeleteBoxsLine accept for editing.
                        row["IS_CHARGED"] = Converter.Convert<int?>(it["isCharged"] == null ? "0" : it["isCharged"]);
                        row["IS_MAGNETIC"] = Converter.Convert<int?>(it["isMagnetic"] == null ? "0" : it["isMagnetic"]);
                        row["IS_DANGEROUS"] = Converter.Convert<int?>(it["isDangerous"] == null ? "0" : it["isDangerous"]);
                        row["STATUS"] = Converter.Convert<int?>(1);
                        ItemBoxsData.Rows.Add(row);
                        // The SKU rows of each box are built into their own table and stored in
                        // SkuMap, not shown directly.
                        var cargoLists = ((JArray)it["cargoList"]).ToObject<List<Dictionary<string, object>>>();
                        DataTable boxSkuTable = InitSkuDataTable();
                        foreach (var skuRow in cargoLists)
                        {
                            DataRow skuNetRow = boxSkuTable.NewRow();
                            skuNetRow["ID"] = null;
                            skuNetRow["PACKING_LIST_ID"] = null;
                            skuNetRow["SKU"] = Converter.Convert<string>(skuRow["sku"] == null ? "" : skuRow["sku"]);
                            // Each SKU row carries its box's packing number, which saveOldSkuItems
                            // and DeleteBoxsLine later read from the first row to identify the
                            // table.
                            skuNetRow["BOX_NUM"] = packingNo;
                            skuNetRow["ALIAS"] = Converter.Convert<string>(skuRow["alias"] == null ? "" : skuRow["alias"]);
                            skuNetRow["NAME"] = Converter.Convert<string>(skuRow["name"] == null ? "" : skuRow["name"]);
                            skuNetRow["HS_CODE"] = Converter.Convert<string>(skuRow["hsCode"] == null ? "" : skuRow["hsCode"]);
                            skuNetRow["IS_CHARGED"] = Converter.Convert<int?>(skuRow["isCharged"] == null ? 0 : skuRow["isCharged"]);
                            // A missing quantity becomes 1, while a missing actual quantity stays
                            // null.
                            skuNetRow["QUANTITY"] = Converter.Convert<string>(skuRow["quantity"] == null ? 1 : skuRow["quantity"]);
                            skuNetRow["UNIT"] = Converter.Convert<string>(skuRow["unit"] == null ? "" : skuRow["unit"]);
                            skuNetRow["VALUE"] = Converter.Convert<decimal?>(skuRow["value"] == null ? null : skuRow["value"]);
                            skuNetRow["ACTUAL_QUANTITY"] = Converter.Convert<int?>(skuRow["actualQuantity"] == null ? null : skuRow["actualQuantity"]);
                            skuNetRow["MODEL"] = Converter.Convert<string>(skuRow["model"] == null ? "" : skuRow["model"]);
                            skuNetRow["BRAND"] = Converter.Convert<string>(skuRow["brand"] == null ? "" : skuRow["brand"]);
                            skuNetRow["MATERIAL"] = Converter.Convert<string>(skuRow["material"] == null ? "" : skuRow["material"]);
                            skuNetRow["MATERIAL_ALIAS"] = Converter.Convert<string>(skuRow["materialAlias"] == null ? "" : skuRow["materialAlias"]);
                            skuNetRow["PURPOSE"] = Converter.Convert<string>(skuRow["purpose"] == null ? "" : skuRow["purpose"]);
                            skuNetRow["PURPOSE_ALIAS"] = Converter.Convert<string>(skuRow["purposeAlias"] == null ? "" : skuRow["purposeAlias"]);

                            boxSkuTable.Rows.Add(skuNetRow);
                        }
                        // Indexer assignment, so a packing number repeated in the file keeps only
                        // the last box's SKU table, while both box rows stay in ItemBoxsData.
                        SkuMap[packingNo] = boxSkuTable;
                    }
                    // Header fields are applied after the boxes, so the destination and warehouse
                    // lookups it triggers run once the box data is in place.
                    ParsingBasicInformation(data);
                    MessageBox.Show(Language.Get("Lang.DoSuccess"));
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DoFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies order header fields from the import response. Each field is overwritten only when
        /// the response value is not null; the response must contain every key read here, because
        /// the dictionary indexer throws KeyNotFoundException for a missing key, which
        /// PackingListImport's catch reports.
        /// </summary>
        private void ParsingBasicInformation(Dictionary<string, object> dic)
        {
            string waybillNum = Converter.Convert<string>(dic["waybillNum"] == null ? null : dic["waybillNum"]);
            // Unlike the other fields, the waybill number works the other way round: an existing
            // value is kept and the file's value is used only when none is set yet.
            WaybillNumber = WaybillNumber == null ? waybillNum : WaybillNumber;
            string telrebexNum = Converter.Convert<string>(dic["telrebexNum"] == null ? null : dic["telrebexNum"]);
            TelrebexNum = telrebexNum == null ? TelrebexNum : telrebexNum;
            string trackingNum = Converter.Convert<string>(dic["trackingNum"] == null ? null : dic["trackingNum"]);
            TrackNumber = trackingNum == null ? TrackNumber : trackingNum;
            string consigneeContactsUser = Converter.Convert<string>(dic["receiverName"] == null ? null : dic["receiverName"]);
            ConsigneeContactsUser = consigneeContactsUser == null ? ConsigneeContactsUser : consigneeContactsUser;
            string consigneeCompanyNameOrPerson = Converter.Convert<string>(dic["receiverUnit"] == null ? null : dic["receiverUnit"]);
            ConsigneeCompanyNameOrPerson = consigneeCompanyNameOrPerson == null ? ConsigneeCompanyNameOrPerson : consigneeCompanyNameOrPerson;
            string consigneeAddress = Converter.Convert<string>(dic["receiverAddr"] == null ? null : dic["receiverAddr"]);
            ConsigneeAddress = consigneeAddress == null ? ConsigneeAddress : consigneeAddress;
            string consigneeCity = Converter.Convert<string>(dic["receiverCity"] == null ? null : dic["receiverCity"]);
            ConsigneeCity = consigneeCity == null ? ConsigneeCity : consigneeCity;
            string consigneeZipcode = Converter.Convert<string>(dic["receiverPostcode"] == null ? null : dic["receiverPostcode"]);
            ConsigneeZipcode = consigneeZipcode == null ? ConsigneeZipcode : consigneeZipcode;
            string consigneeProvince = Converter.Convert<string>(dic["receiverProvince"] == null ? null : dic["receiverProvince"]);
            ConsigneeProvince = consigneeProvince == null ? ConsigneeProvince : consigneeProvince;
            string consigneeContactPhone = Converter.Convert<string>(dic["receiverPhone"] == null ? null : dic["receiverPhone"]);
            ConsigneeContactPhone = consigneeContactPhone == null ? ConsigneeContactPhone : consigneeContactPhone;
            // 目的地
            string consigneeDes = Converter.Convert<string>(dic["des"] == null ? null : dic["des"]);
            ConsigneeDes = consigneeDes == null ? ConsigneeDes : consigneeDes;
            int? consigneeDesType = Converter.Convert<int?>(dic["desType"] == null ? null : dic["desType"]);
            ConsigneeDesType = consigneeDesType == null ? ConsigneeDesType : consigneeDesType;
            // The warehouse lookup runs only for destination type 1 or 2, so an unknown type does
            // not wipe the consignee fields through DesTypeSelectionChanged.
            if (!string.IsNullOrWhiteSpace(ConsigneeDes) && (ConsigneeDesType == 1 || ConsigneeDesType == 2))
            {
                DesTypeSelectionChanged();
            }
            // FBA仓
            string telrebexWarehousingCode = Converter.Convert<string>(dic["telrebexWarehousingCode"] == null ? null : dic["telrebexWarehousingCode"]);
            TelrebexWarehousingCode = telrebexWarehousingCode == null ? TelrebexWarehousingCode : telrebexWarehousingCode;
            // Reloads the product channels for the possibly new destination; it shows a message
            // when none exist for it.
            DesSelectionChanged();
            string memo = Converter.Convert<string>(dic["memo"] == null ? null : dic["memo"]);
            Memo = memo == null ? Memo : memo;
            // A missing isCustoms becomes 0, which ConverIsDeclareCustoms then shows as the "not
            // declared" choice.
            IsDeclareCustoms = Converter.Convert<int>(dic["isCustoms"] == null ? 0 : dic["isCustoms"]);
            // 报关
            ConverIsDeclareCustoms();

            // The file's weight, dimensions and pieces go into the forecast fields (Weight2,
            // Length2, Width2, Height2, Pieces2), not the actual ones.
            decimal? weight2 = Converter.Convert<decimal?>(dic["weight"] == null ? null : dic["weight"]);
            Weight2 = weight2 == null ? Weight2 : weight2;
            decimal? length2 = Converter.Convert<decimal?>(dic["length"] == null ? null : dic["length"]);
            Length2 = length2 == null ? Length2 : length2;
            decimal? width2 = Converter.Convert<decimal?>(dic["width"] == null ? null : dic["width"]);
            Width2 = width2 == null ? Width2 : width2;
            decimal? height2 = Converter.Convert<decimal?>(dic["height"] == null ? null : dic["height"]);
            Height2 = height2 == null ? Height2 : height2;
            int? pieces = Converter.Convert<int?>(dic["pieces"] == null ? null : dic["pieces"]);
            Pieces2 = pieces == null ? Pieces2 : pieces;
        }

        /// <summary>
        /// 下载称重导入模板
        /// </summary>
        public void DownloadPackingListTemplate()
        {
            // Downloads the box template named by the localized key into the current working
            // directory under that same name.
            string fileName = Language.Get("Lang.Template.6");
            string localPath = Directory.GetCurrentDirectory() + string.Format("\\{0}", fileName);
            ExportUtils.DownloadTemplate(fileName, localPath);
        }

        /// <summary>
        /// 下载称重导入模板
        /// </summary>
        public void DownloadPackingListWeightTemplate()
        {
            // Same as above, but for the weight-import template read by
            // ImportPackingListWeightTemplate.
            string fileName = Language.Get("Lang.Template.5");
            string localPath = Directory.GetCurrentDirectory() + string.Format("\\{0}", fileName);
            ExportUtils.DownloadTemplate(fileName, localPath);
        }

        /// <summary>
        /// sku table
        /// </summary>
        private DataTable InitSkuDataTable()
        {
            // Empty SKU table whose columns match the keys BoxItemData reads.
            // DataColumnUtils.Create is given each column name with a default value, and the
            // leading IsSelected column is what DeleteSKULine checks.
            DataTable skuDataTable = new DataTable();
            skuDataTable.Columns.AddRange(new DataColumn[] {
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("ID", null),
                DataColumnUtils.Create("BOX_NUM", ""),
                DataColumnUtils.Create("PACKING_LIST_ID", null),
                DataColumnUtils.Create("SKU", ""),
                DataColumnUtils.Create("ALIAS", ""),
                DataColumnUtils.Create("NAME", ""),
                DataColumnUtils.Create("HS_CODE", ""),
                DataColumnUtils.Create("IS_CHARGED", 0),
                DataColumnUtils.Create("QUANTITY", null),
                DataColumnUtils.Create("UNIT", ""),
                DataColumnUtils.Create("VALUE", null),
                DataColumnUtils.Create("ACTUAL_QUANTITY", null),
                DataColumnUtils.Create("MODEL", ""),
                DataColumnUtils.Create("BRAND", ""),
                DataColumnUtils.Create("MATERIAL", ""),
                DataColumnUtils.Create("MATERIAL_ALIAS", ""),
                DataColumnUtils.Create("PURPOSE", ""),
                DataColumnUtils.Create("PURPOSE_ALIAS",""),
            });
            return skuDataTable;
        }

        /// <summary>
        /// 导入称重导入模板，更新Actual Weight和体积
        /// </summary>
        private void ImportPackingListWeightTemplate()
        {
            try
            {
                // The file filter comes from a localized resource string.
                OpenFileDialog file = new OpenFileDialog { Filter = Language.Get("Lang.characters.3") };
                if ((bool)file.ShowDialog())
                {
                    // Maps the localized Excel headers to fixed keys, so the sheet must use the
                    // header texts of the current language.
                    Dictionary<string, string> cellMap = new Dictionary<string, string>();
                    cellMap.Add(Language.Get("Lang.BoxNum"), "BoxNum");
                    cellMap.Add(Language.Get("Lang.RealWeight2"), "RealWeight");
                    cellMap.Add(Language.Get("Lang.RealLength"), "RealLength");
                    cellMap.Add(Language.Get("Lang.RealWidth"), "RealWidth");
                    cellMap.Add(Language.Get("Lang.RealHeight"), "RealHeight");
                    try
                    {
                        // 导入actualWeight
                        DataTable table = Common.Utils.ExcelHelper.ExcelToTable(file.FileName, cellMap, "");
                        var fieldList = new List<Dictionary<string, object>>();
                        // Validation stops at the first bad row with a message. Rows before it
                        // have already been written into ItemBoxsData and stay changed.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            DataRow row = table.Rows[i];
                            string boxNum = Converter.Convert<string>(row["BoxNum"] == null ? "" : row["BoxNum"]);
                            decimal? weight = Converter.Convert<decimal?>(row["RealWeight"] == null ? 0 : row["RealWeight"]);
                            decimal? length = Converter.Convert<decimal?>(row["RealLength"] == null ? 0 : row["RealLength"]);
                            decimal? width = Converter.Convert<decimal?>(row["RealWidth"] == null ? 0 : row["RealWidth"]);
                            decimal? height = Converter.Convert<decimal?>(row["RealHeight"] == null ? 0 : row["RealHeight"]);

                            // Every row needs a box number; an empty one aborts the rest of the
                            // import.
                            if (string.IsNullOrEmpty(boxNum))
                            {
                                MessageBox.Show(Language.Get("Lang.Validate.Required", Language.Get("Lang.BoxNum")));
                                return;
                            }
                            // REGEX_NUM accepts digits with an optional fractional part: "12.5"
                            // passes, while a negative or exponent form fails and aborts the
                            // import.
                            if (weight != null)
                            {
                                if (REGEX_NUM.IsMatch(weight.ToString()) && weight >= 0)
                                {
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Weight")));
                                    return;
                                }
                            }
                            if (length != null)
                            {
                                if (REGEX_NUM.IsMatch(length.ToString()) && length >= 0)
                                {
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Length")));
                                    return;
                                }
                            }
                            if (width != null)
                            {
                                if (REGEX_NUM.IsMatch(width.ToString()) && width >= 0)
                                {
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Width")));
                                    return;
                                }
                            }
                            if (height != null)
                            {
                                if (REGEX_NUM.IsMatch(height.ToString()) && height >= 0)
                                {
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Height")));
                                    return;
                                }
                            }
                            // Counts how many boxes matched, so that an unmatched box number adds
                            // a new row instead.
                            int isUpdate = 0;
                            foreach (DataRow eachBox in ItemBoxsData.Rows)
                            {
                                string bn = eachBox["PACKING_NO"] == null ? "" : eachBox["PACKING_NO"].ToString();
                                // Box numbers are matched case-insensitively, and every box
                                // sharing that number receives the actual weight and dimensions.
                                if (boxNum.ToLower().Equals(bn.ToLower()))
                                {
                                    eachBox["ACTUAL_WEIGHT"] = weight;
                                    eachBox["ACTUAL_LENGTH"] = length;
                                    eachBox["ACTUAL_WIDTH"] = width;
                                    eachBox["ACTUAL_HEIGHT"] = height;
                                    isUpdate++;
                                }
                            }
                            // An unknown box number becomes a new box holding only the actual
                            // values. It has no SkuMap entry, so it is saved with an empty cargo
                            // list.
                            if (isUpdate == 0)
                            {
                                DataRow row1 = ItemBoxsData.NewRow();
                                row1["ORDER_ID"] = Id;
                                row1["PACKING_NO"] = boxNum;
                                row1["ACTUAL_WEIGHT"] = weight;
                                row1["ACTUAL_LENGTH"] = length;
                                row1["ACTUAL_WIDTH"] = width;
                                row1["ACTUAL_HEIGHT"] = height;
                                ItemBoxsData.Rows.Add(row1);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads the operation log for the order, newest first. It runs on Query's background
        /// worker, and any exception is ignored, leaving LogListData unchanged.
        /// </summary>
        private void QueryOperLog(long? orderId)
        {
            try
            {
                string sql = $@" SELECT L.ID,
                                                L.SOURCE,
                                                L.STATUS,
                                                L.MEMO,
                                                L.PARAM,
                                                L.CREATE_DATE,
                                                L.CREATE_USER,
                                                L.TYPE,
                                                L.REF_ID,
                                                L.MODIFY_DATE,
                                                L.IP,
                                                L.MODIFY_USER
                                            FROM T_LOG L WHERE L.REF_ID = {orderId} ORDER BY L.ID DESC
                                    ";
                this.LogListData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Filters the saved warehouse list by the text typed into the warehouse code box, then
        /// opens the drop-down. SaveDataWarehouse must already be filled by a destination lookup;
        /// if it is null, Where throws and the catch shows the message.
        /// </summary>
        private void SelectWarehousingCode()
        {
            try
            {
                // Empty text restores the full list.
                if (string.IsNullOrWhiteSpace(TelrebexWarehousingCode))
                {
                    WarehousingList = SaveDataWarehouse;
                }
                else
                {
                    // The list is reassigned for every character, so only the last character
                    // decides which filter applies; the earlier passes are overwritten.
                    for (int i = 0; i < TelrebexWarehousingCode.ToCharArray().Length; i++)
                    {
                        // A character in the range 0x4E00 to 0x9FBB selects a plain Code match
                        // with the full text. Otherwise the trimmed, upper-cased text is matched
                        // against Code and the trimmed text against Name.
                        if (TelrebexWarehousingCode.ToCharArray()[i] >= 0x4e00 && TelrebexWarehousingCode.ToCharArray()[i] <= 0x9FBB)
                        {
                            List<Models.Warehouse> newList = SaveDataWarehouse.Where(p => p.Code.Contains(TelrebexWarehousingCode)).ToList();
                            WarehousingList = new ObservableCollection<Models.Warehouse>(newList);
                        }
                        else
                        {
                            WarehousingList = new ObservableCollection<Models.Warehouse>(SaveDataWarehouse.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(TelrebexWarehousingCode.ToUpper().Trim()) || P.Name.Contains(TelrebexWarehousingCode.Trim()))).ToList());
                        }
                    }
                }
                // 下拉打开
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Filters the destination list by the typed text the same way as the warehouse search,
        /// with the same last-character rule, then opens the drop-down.
        /// </summary>
        private void SelectDes()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Des))
                {
                    DataDes = SaveDataDes;
                }
                else
                {
                    // Only the last character's branch survives. For example, if the last
                    // character falls in 0x4E00 to 0x9FBB, the Cname filter is used with the full
                    // text.
                    for (int i = 0; i < Des.ToCharArray().Length; i++)
                    {
                        if (Des.ToCharArray()[i] >= 0x4e00 && Des.ToCharArray()[i] <= 0x9FBB)
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList();
                        }
                        else
                        {
                            // Entries with an empty Code are dropped. The rest match on an
                            // upper-cased code or on the English name.
                            DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.Trim()))).ToList();
                        }
                    }
                }
                // 下拉打开
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 生成运单号
        /// </summary>
        private void WaybillNumlick()
        {

            // 允许操作
            if (this.IsEnabled != null && "False".Equals(this.IsEnabled))
            {
                // Existing orders open with IsEnabled "False", so a waybill number can only be
                // generated while creating an order.
                MessageBox.Show(Language.Get("Lang.Msg.orderMsg2"));
                return;
            }
            try
            {
                // Posts an empty body; on success the returned string becomes WaybillNumber,
                // replacing any earlier value.
                var result = DataRequest.Post<string>("/order/getWaybillNum", "", 300000);
                if (result.Status == "success")
                {
                    WaybillNumber = result.Data;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result.Message);
                    return;
                }
            }
            catch (Exception E)
            {
                MessageBox.Show(Language.Get("Lang.DoFailed")+" "+E.Message);
            }
        }

        /// <summary>
        /// 初始化物品类型
        /// </summary>
        private void InitGoodsType()
        {
            // Copies the shared goods-type list into a fresh ObservableCollection, so ticking
            // items here does not alter the source list.
            GoodsTypeList = new ObservableCollection<GoodType>();
            IList<GoodType> goods = new GoodsTypeData().ProvideValue();
            for (int i = 0; i < goods.Count; i++)
            {
                GoodsTypeList.Add(goods[i]);
            }
        }

        /// <summary>
        /// 初始化特殊物品列表
        /// </summary>
        private void InitSpecialProductsList()
        {
            // Same copy pattern for special products, giving this window its own IsSelected state.
            SpecialProductsList = new ObservableCollection<SpecialProduct>();
            IList<SpecialProduct> specialProducts = new SpecialProducts().ProvideValue();
            for (int i = 0; i < specialProducts.Count; i++)
            {
                SpecialProductsList.Add(specialProducts[i]);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {
            // Ratio used when the stored VOLUMETRIC_WEIGHT_RATIO is empty.
            int defaultVolumetricWeightRatio = 100;
            try
            {
                // This runs before the order is read, using whatever destination was set before
                // Query was called.
                if (!string.IsNullOrEmpty(ConsigneeDes))
                {
                    DesTypeSelectionChanged();
                }

                // All buttons start hidden and are reopened below by mode and permission.
                IsShowAdd = IsShowImport = IsShowModify = VisibilityModel.COLLAPSED;
                IsExportCommand = VisibilityModel.COLLAPSED;
                // A set Id means edit mode: fields are disabled and the buttons depend on the
                // UpdateOrder and ExportOrder permissions. Without an Id the form is editable and
                // the add button depends on AddOrder.
                if (Id != null)
                {
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateOrder")))
                    {
                        IsShowModify = VisibilityModel.VISIBLE;
                    }
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ExportOrder")))
                    {
                        IsExportCommand = VisibilityModel.VISIBLE;
                    }
                    IsEnabled = "False";
                    IsUpdate = 2;
                }
                else
                {
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddOrder")))
                    {
                        IsShowAdd = VisibilityModel.VISIBLE;
                    }
                    IsEnabled = "True";
                    IsUpdate = 1;
                    IsShowCustomsNumber = "Collapsed";
                }

                // The import button follows the add or modify button, so users without either
                // permission cannot import.
                if (VisibilityModel.VISIBLE.Equals(IsShowModify) || VisibilityModel.VISIBLE.Equals(IsShowAdd))
                {
                    IsShowImport = VisibilityModel.VISIBLE;
                }
                string sql = $@"SELECT
                                              O.ID,
                                              O.CLIENT_ID,
                                              O.DEPARTURE,
                                              O.REFER_NUM,
                                              O.TELREBEX_WAREHOUSING_CODE,
                                              O.EXPRESS_MODEL_CODE AS PRODUCT_CHANNEL_CODE,
                                              PC.NAME AS PRODUCT_CHANNEL_NAME,
                                              O.SENDER_NAME,
                                              O.SENDER_ADDR,
                                              O.SENDER_EMAIL,
                                              O.SENDER_PHONE,
                                              O.SENDER_UNIT,
                                              O.DES,
                                              O.PIECES,
                                              O.ACTUAL_PIECES,
                                              O.WEIGHT,
                                              O.ACTUAL_WEIGHT,
                                              O.LENGTH,
                                              O.WIDTH,
                                              O.HEIGHT,
                                              O.ACTUAL_LENGTH,
                                              O.ACTUAL_WIDTH,
                                              O.ACTUAL_HEIGHT,
                                              O.VOLUME,
                                              O.ACTUAL_VOLUME,
                                              O.TOTAL_AMOUNT,
                                              
                                              O.IS_TAX,
                                              O.IS_CUSTOMS,
                                              O.CUSTOMS_NUM,
                                              O.RECEIVER_NAME,
                                              O.RECEIVER_UNIT,
                                              O.RECEIVER_ADDR,
                                              O.RECEIVER_CITY,
                                              O.RECEIVER_POSTCODE,
                                              O.RECEIVER_PROVINCE,
                                              O.RECEIVER_PHONE,
                                              O.RECEIVER_EMAIL,
                                              O.CREATE_USER,
                                              O.CREATE_DATE,
                                              O.MODIFY_USER,
                                              O.MODIFY_DATE,
                                              O.STATUS,
                                              O.MEMO,
                                              O.MANAGER_NAME,
                                              O.WAYBILL_NUM,
                                              O.TRACKING_NUM,
                                              O.DES_TYPE,
                                              O.TERMS,
                                              O.ITEM_TYPE,
                                              O.SPECIAL_GOODS,
                                              O.OUT_DATE,
                                              O.OPER_MEMO,
                                              O.TELREBEX_NUM ,
                                              O.RESERVATION_NUM,
                                              O.DELIVERY_TYPE ,
                                              O.MEMO1 ,
                                              O.MEMO2 ,
                                              O.MEMO3 ,
                                              O.MEMO4 ,
                                              O.MEMO5 ,
                                              O.STORAGE_DATE ,
                                                 O.SERVICE_PROVIDER AS SERVICE_PROVIDER_NAME,
                                                O.POD,
                                                O.DELIVERY_EXPRESS,
                                                O.IS_PICK_UP,
                                                o.SCALE_WEIGHT,
                                                O.VOLUMETRIC_WEIGHT,
                                                O.VOLUMETRIC_WEIGHT_RATIO,
                                                O.VOLUMETRIC_WEIGHT_TYPE,
                                                O.VOLUMETRIC_WEIGHT_MODE,
                                                O.VOLUMETRIC_WEIGHT_DESCRIPTION,
                                              C.NAME AS CLIENT_NAME,
                                                OT.ID AS ORDER_TRACKING_ID,
                                                OT.LADING_NUM,
                                                       OT.CONTAINER_NUM,
                                                       OT.ETD, OT.ETA,
                                                       OT.TWO_ETD,
                                                       OT.TWO_ETA,
                                                       OT.TWO_CARRIER,
                                                  OT.PICKUP_DATE,
                                                       OT.DEMOLITION_DATE,
                                                       OT.DELIVERY_DATE,
                                                       OT.CHECK_LINK,
                                                       OT.VESSEL,
                                                       OT.VOYAGE,
                                                  OT.MEMO as ORDER_TRACKING_MEMO
                                                
                                            FROM
                                              T_ORDER O
                                                LEFT JOIN T_CLIENT C ON C.ID=O.CLIENT_ID
                                                LEFT JOIN T_PRODUCT_CHANNEL PC ON PC.CODE=O.EXPRESS_MODEL_CODE
                                                LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID
                                            WHERE 1=1 AND O.ID = {(Id == null ? 0 : Id)}";
                // With a null Id the query asks for ID 0, so for a new order no header is loaded
                // and the map is skipped.
                Dictionary<string, object> map = DataRequest.QueryDictionary(sql, true);
                if (map != null && map.Count > 0)
                {
                    // Every header field is overwritten from the row; missing values become null
                    // or an empty string as each line chooses.
                    Id = Converter.Convert<long?>(map["ID"] == null ? null : map["ID"]);
                    ClientName = Converter.Convert<string>(map["CLIENT_NAME"] == null ? null : map["CLIENT_NAME"]);
                    ClientId = Converter.Convert<int?>(map["CLIENT_ID"] == null ? null : map["CLIENT_ID"]);
                    CheckInBeginDate = Converter.Convert<DateTime?>(map["CREATE_DATE"] == null ? null : map["CREATE_DATE"]);
                    WaybillNumber = Converter.Convert<string>(map["WAYBILL_NUM"] == null ? null : map["WAYBILL_NUM"]);
                    CheckInDate = Converter.Convert<DateTime?>(map["STORAGE_DATE"] == null ? null : map["STORAGE_DATE"]);
                    OutDate = Converter.Convert<DateTime?>(map["OUT_DATE"] == null ? null : map["OUT_DATE"]);
                    StartStation = Converter.Convert<string>(map["DEPARTURE"] == null ? null : map["DEPARTURE"]);
                    OrderStatus = Converter.Convert<int?>(map["STATUS"] == null ? null : map["STATUS"]);
                    TelrebexWarehousingCode = Converter.Convert<string>(map["TELREBEX_WAREHOUSING_CODE"] == null ? null : map["TELREBEX_WAREHOUSING_CODE"]);
                    ConsigneeDes = Converter.Convert<string>(map["DES"] == null ? null : map["DES"]);
                    // Reloads the channels for the loaded destination before ProductChannelCode is
                    // set below, so the selected code has a list to match.
                    DesSelectionChanged();
                    ProductChannelCode = Converter.Convert<string>(map["PRODUCT_CHANNEL_CODE"] == null ? null : map["PRODUCT_CHANNEL_CODE"]);
                    ReferenceNo = Converter.Convert<string>(map["REFER_NUM"] == null ? "" : map["REFER_NUM"]);

                    TelrebexNum = Converter.Convert<string>(map["TELREBEX_NUM"] == null ? "" : map["TELREBEX_NUM"]);
                    TelrebexReservationNum = Converter.Convert<string>(map["RESERVATION_NUM"] == null ? "" : map["RESERVATION_NUM"]);

                    DeliveryType = Converter.Convert<int?>(map["DELIVERY_TYPE"] == null ? null : map["DELIVERY_TYPE"]);

                    // Pieces1 takes ACTUAL_PIECES and Pieces2 takes PIECES; weights and dimensions
                    // split the same way, with the actual values in the "1" properties and the
                    // forecast values in the "2" properties.
                    Pieces1 = Converter.Convert<int?>(map["ACTUAL_PIECES"] == null ? null : map["ACTUAL_PIECES"]);
                    Pieces2 = Converter.Convert<int?>(map["PIECES"] == null ? null : map["PIECES"]);
                    Weight1 = Converter.Convert<decimal?>(map["ACTUAL_WEIGHT"] == null ? null : map["ACTUAL_WEIGHT"]);
                    ScaleWeight = Converter.Convert<decimal?>(map["SCALE_WEIGHT"] == null ? null : map["SCALE_WEIGHT"]);
                    VolumetricWeight = Converter.Convert<decimal?>(map["VOLUMETRIC_WEIGHT"] == null ? null : map["VOLUMETRIC_WEIGHT"]);
                    VolumetricWeightRatio = Converter.Convert<decimal?>(map["VOLUMETRIC_WEIGHT_RATIO"] == null ? null : map["VOLUMETRIC_WEIGHT_RATIO"]);
                    // Orders saved without a scale weight start from the actual weight, so
                    // CalculatedBillingWeight has a value to compare.
                    if (ScaleWeight == null)
                    {
                        ScaleWeight = Weight1;
                    }
                    if (VolumetricWeightRatio == null)
                    {
                        VolumetricWeightRatio = defaultVolumetricWeightRatio;
                    }
                    VolumetricWeightType = Converter.Convert<int?>(map["VOLUMETRIC_WEIGHT_TYPE"] == null ? null : map["VOLUMETRIC_WEIGHT_TYPE"]);
                    VolumetricWeightMode = Converter.Convert<int?>(map["VOLUMETRIC_WEIGHT_MODE"] == null ? null : map["VOLUMETRIC_WEIGHT_MODE"]);
                    VolumetricWeightDescription = Converter.Convert<string>(map["VOLUMETRIC_WEIGHT_DESCRIPTION"] == null ? "" : map["VOLUMETRIC_WEIGHT_DESCRIPTION"]);

                    Weight2 = Converter.Convert<decimal?>(map["WEIGHT"] == null ? null : map["WEIGHT"]);
                    RealOrderVolume = Converter.Convert<decimal?>(map["ACTUAL_VOLUME"] == null ? null : map["ACTUAL_VOLUME"]);
                    Length1 = Converter.Convert<decimal?>(map["ACTUAL_LENGTH"] == null ? null : map["ACTUAL_LENGTH"]);
                    Width1 = Converter.Convert<decimal?>(map["ACTUAL_WIDTH"] == null ? null : map["ACTUAL_WIDTH"]);
                    Height1 = Converter.Convert<decimal?>(map["ACTUAL_HEIGHT"] == null ? null : map["ACTUAL_HEIGHT"]);
                    Length2 = Converter.Convert<decimal?>(map["LENGTH"] == null ? null : map["LENGTH"]);
                    Width2 = Converter.Convert<decimal?>(map["WIDTH"] == null ? null : map["WIDTH"]);
                    Height2 = Converter.Convert<decimal?>(map["HEIGHT"] == null ? null : map["HEIGHT"]);

                    GoodsType = Converter.Convert<int?>(map["ITEM_TYPE"] == null ? null : map["ITEM_TYPE"]);
                    // The stored bit sum is ticked into GoodsTypeList; items not in the sum keep
                    // whatever IsSelected they already had.
                    ConverGoodsType();
                    SpecialProducts = Converter.Convert<int?>(map["SPECIAL_GOODS"] == null ? null : map["SPECIAL_GOODS"]);
                    ConverSpecialProducts();
                    IsIncludeTax = Converter.Convert<int?>(map["IS_TAX"] == null ? null : map["IS_TAX"]);
                    DeliveryClause = Converter.Convert<string>(map["TERMS"] == null ? "" : map["TERMS"]);
                    IsDeclareCustoms = Converter.Convert<int?>(map["IS_CUSTOMS"] == null ? null : map["IS_CUSTOMS"]);
                    CustomsNumber = Converter.Convert<string>(map["CUSTOMS_NUM"] == null ? null : map["CUSTOMS_NUM"]);
                    Memo = Converter.Convert<string>(map["MEMO"] == null ? null : map["MEMO"]);
                    Memo1 = Converter.Convert<string>(map["MEMO1"] == null ? null : map["MEMO1"]);
                    Memo2 = Converter.Convert<string>(map["MEMO2"] == null ? null : map["MEMO2"]);
                    Memo3 = Converter.Convert<string>(map["MEMO3"] == null ? null : map["MEMO3"]);
                    Memo4 = Converter.Convert<string>(map["MEMO4"] == null ? null : map["MEMO4"]);
                    Memo5 = Converter.Convert<string>(map["MEMO5"] == null ? null : map["MEMO5"]);
                    // Marks the memo tab when any extra memo is filled.
                    CheckMemoIsEmpty();

                    this.OrderTrackingId = Converter.Convert<long?>(map["ORDER_TRACKING_ID"] == null ? null : map["ORDER_TRACKING_ID"]);
                    this.ServiceProviderName = Converter.Convert<string>(map["SERVICE_PROVIDER_NAME"] == null ? null : map["SERVICE_PROVIDER_NAME"]);
                    this.TrackNumber = Converter.Convert<string>(map["TRACKING_NUM"] == null ? null : map["TRACKING_NUM"]);
                    this.LadingNum = Converter.Convert<string>(map["LADING_NUM"] == null ? null : map["LADING_NUM"]);
                    this.ContainerNum = Converter.Convert<string>(map["CONTAINER_NUM"] == null ? null : map["CONTAINER_NUM"]);
                    this.TwoCarrier = Converter.Convert<string>(map["TWO_CARRIER"] == null ? null : map["TWO_CARRIER"]);
                    this.Vessel = Converter.Convert<string>(map["VESSEL"] == null ? null : map["VESSEL"]);
                    this.Voyage = Converter.Convert<string>(map["VOYAGE"] == null ? null : map["VOYAGE"]);
                    this.CheckLink = Converter.Convert<string>(map["CHECK_LINK"] == null ? null : map["CHECK_LINK"]);
                    this.OrderTrackingMemo = Converter.Convert<string>(map["ORDER_TRACKING_MEMO"] == null ? null : map["ORDER_TRACKING_MEMO"]);
                    this.Etd = Converter.Convert<DateTime?>(map["ETD"] == null ? null : map["ETD"]);
                    this.Eta = Converter.Convert<DateTime?>(map["ETA"] == null ? null : map["ETA"]);
                    this.TwoEtd = Converter.Convert<DateTime?>(map["TWO_ETD"] == null ? null : map["TWO_ETD"]);
                    this.TwoEta = Converter.Convert<DateTime?>(map["TWO_ETA"] == null ? null : map["TWO_ETA"]);
                    this.PickupDate = Converter.Convert<DateTime?>(map["PICKUP_DATE"] == null ? null : map["PICKUP_DATE"]);
                    this.DemolitionDate = Converter.Convert<DateTime?>(map["DEMOLITION_DATE"] == null ? null : map["DEMOLITION_DATE"]);
                    this.DeliveryDate = Converter.Convert<DateTime?>(map["DELIVERY_DATE"] == null ? null : map["DELIVERY_DATE"]);
                    this.Pod = Converter.Convert<DateTime?>(map["POD"] == null ? null : map["POD"]);
                    this.DeliveryExpress = Converter.Convert<string>(map["DELIVERY_EXPRESS"] == null ? null : map["DELIVERY_EXPRESS"]);

                    // A null IS_PICK_UP becomes 0, so the "no pick-up" choice is shown unless the
                    // column is exactly 1.
                    int? isPickUp = Converter.Convert<int?>(map["IS_PICK_UP"] == null ? 0 : map["IS_PICK_UP"]);
                    if (isPickUp != null)
                    {
                        if (isPickUp == 1)
                        {
                            IsPickUp2 = false;
                            IsPickUp1 = true;
                        }
                        else
                        {
                            IsPickUp2 = true;
                            IsPickUp1 = false;
                        }
                    }
                    else
                    {
                        IsPickUp2 = true;
                        IsPickUp1 = false;
                    }

                    // 交货条件

                    ConverDeliveryClause();
                    // 特殊商品
                    ConverSpecialProducts();
                    // 报关
                    ConverIsDeclareCustoms();
                    // 是否含税
                    ConverIsIncludeTax();
                    // The destination type is loaded after the conversions, and the warehouse
                    // lookup below uses it to fill WarehousingList.
                    ConsigneeDesType = Converter.Convert<int?>(map["DES_TYPE"] == null ? null : map["DES_TYPE"]);
                    // DesTypeSelectionChanged can clear or refill the consignee fields, so it must
                    // run before the stored receiver values are assigned below, or they would be
                    // overwritten.
                    if (!string.IsNullOrWhiteSpace(ConsigneeDes))
                    {
                        DesTypeSelectionChanged();
                    }
                    ConsigneeCompanyNameOrPerson = Converter.Convert<string>(map["RECEIVER_UNIT"] == null ? null : map["RECEIVER_UNIT"]);
                    ConsigneeProvince = Converter.Convert<string>(map["RECEIVER_PROVINCE"] == null ? null : map["RECEIVER_PROVINCE"]);
                    ConsigneeContactsUser = Converter.Convert<string>(map["RECEIVER_NAME"] == null ? null : map["RECEIVER_NAME"]);
                    ConsigneeCity = Converter.Convert<string>(map["RECEIVER_CITY"] == null ? null : map["RECEIVER_CITY"]);
                    ConsigneeContactPhone = Converter.Convert<string>(map["RECEIVER_PHONE"] == null ? null : map["RECEIVER_PHONE"]);
                    ConsigneeZipcode = Converter.Convert<string>(map["RECEIVER_POSTCODE"] == null ? null : map["RECEIVER_POSTCODE"]);
                    ConsigneeAddress = Converter.Convert<string>(map["RECEIVER_ADDR"] == null ? null : map["RECEIVER_ADDR"]);

                    SenderName = Converter.Convert<string>(map["SENDER_NAME"] == null ? null : map["SENDER_NAME"]);
                    SenderUnit = Converter.Convert<string>(map["SENDER_UNIT"] == null ? null : map["SENDER_UNIT"]);
                    SenderContactPhone = Converter.Convert<string>(map["SENDER_PHONE"] == null ? null : map["SENDER_PHONE"]);
                    SenderEmail = Converter.Convert<string>(map["SENDER_EMAIL"] == null ? null : map["SENDER_EMAIL"]);
                    SenderAddress = Converter.Convert<string>(map["SENDER_ADDR"] == null ? null : map["SENDER_ADDR"]);
                }
                string boxListSql = $@"SELECT   PL.ID,
                                                       PL.ORDER_ID,
                                                       PL.PACKING_NO,
                                                       PL.WEIGHT,
                                                       PL.LENGTH,
                                                       PL.WIDTH,
                                                       PL.HEIGHT,
                                                       NVL(PL.STATUS,1) AS STATUS,
                                                       PL.ACTUAL_WEIGHT,
                                                       PL.ACTUAL_LENGTH,
                                                       PL.ACTUAL_WIDTH,
                                                       PL.ACTUAL_HEIGHT,
                                                        PL.RESERVATION_NUM,
                                                        PL.AMAZON_TELREBEX_NUM,
                                                        NVL(PL.IS_CHARGED,0) AS IS_CHARGED,
                                                        NVL(PL.IS_MAGNETIC,0) AS IS_MAGNETIC,
                                                        NVL(PL.IS_DANGEROUS,0) AS IS_DANGEROUS
                                                  FROM T_PACKING_LIST PL
                                                 WHERE 1=1
                                                   AND PL.ORDER_ID = {(Id == null ? 0 : Id)} ORDER BY PL.PACKING_NO ";
                // Boxes are ordered by packing number, and their rows gain an IsSelected column
                // for the grid.
                ItemBoxsData = DataRequest.Query(boxListSql, DataColumnUtils.IsSelectedDefaultFalse);

                // Attachments, log, tracking and SKU tables load on a background thread, so they
                // arrive after Query returns; code that reads ItemSKUData or EnclosureData right
                // after Query may still see old values.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += ((object sender, DoWorkEventArgs e) =>
                {
                    try
                    {
                        QueryEnclosureList(Id == null ? 0 : Id);

                        QueryOperLog(Id == null ? 0 : Id);

                        queryOrderTrackinglist(Id == null ? 0 : Id);
                        if (ItemBoxsData != null && ItemBoxsData.Rows.Count > 0)
                        {
                            // Boxes are walked from last to first, so the final querySkuByBoxId
                            // call is for row 0 and ItemSKUData ends up showing the first box's
                            // SKUs.
                            for (int i = ItemBoxsData.Rows.Count - 1; i >= 0; i--)
                            {
                                DataRow eachBox = ItemBoxsData.Rows[i];
                                // The first box is marked selected, and its reservation number
                                // becomes the order-level value.
                                if (i == 0)
                                {
                                    eachBox["IsSelected"] = true;
                                    TelrebexReservationNum = Converter.Convert<string>(eachBox["RESERVATION_NUM"] == null ? "" : eachBox["RESERVATION_NUM"]);
                                }
                                int? boxId = Converter.Convert<int?>(eachBox["ID"] == null ? null : eachBox["ID"]);
                                // Only boxes with a database ID get their SKUs loaded and cached;
                                // boxes without one have no SkuMap entry until clicked.
                                if (boxId != null)
                                {
                                    string boxNum = Converter.Convert<string>(eachBox["PACKING_NO"] == null ? null : eachBox["PACKING_NO"]);
                                    int? boxStatus = Converter.Convert<int?>(eachBox["STATUS"] == null ? 1 : eachBox["STATUS"]);
                                    querySkuByBoxId(boxId, boxNum, boxStatus);
                                }
                            }
                        }
                        else
                        {
                            // 如果是新增， 直接初始化一个空白SKU 列表
                            querySkuByBoxId(0, "", null);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    return;
                });
                // No work is done on completion; the worker's results reach the view through
                // property change notifications.
                worker.RunWorkerCompleted += ((object sender, RunWorkerCompletedEventArgs e) =>
                {
                    return;
                });

                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Counts the non-blank Memo1 to Memo5 values. With Memo1 and Memo3 set, the tab reads
        /// "&lt;memo title&gt; +2" in red; with none set, the title and colour are left as they
        /// are.
        /// </summary>
        private void CheckMemoIsEmpty()
        {
            int cot = 0;
            if (!string.IsNullOrWhiteSpace(Memo1))
            {
                ++cot;
            }
            if (!string.IsNullOrWhiteSpace(Memo2))
            {
                ++cot;
            }
            if (!string.IsNullOrWhiteSpace(Memo3))
            {
                ++cot;
            }
            if (!string.IsNullOrWhiteSpace(Memo4))
            {
                ++cot;
            }
            if (!string.IsNullOrWhiteSpace(Memo5))
            {
                ++cot;
            }
            if (cot > 0)
            {
                MemoInfoTitle = Language.Get("Lang.MemoInfo") + " +" + cot.ToString();
                MemoInfoTitleForeground = "Red";
            }
        }

        /// <summary>
        /// Adds a tracking event for the order by status name and reloads the tracking list. It
        /// does nothing for a new order or a blank name.
        /// </summary>
        private void addOrderTrackingItem(string statusInfo)
        {
            if (Id == null || string.IsNullOrWhiteSpace(statusInfo))
            {
                return;
            }
            // statusInfo must equal the Name of one OrderStatus entry; First throws
            // InvalidOperationException when none matches, and this method has no catch.
            int? orderStatus = new OrderStatus().ProvideValue().AsEnumerable().Where(i => statusInfo.Equals(i.Name)).Select(i => i.Value).First();
            var jsonStr = JsonConvert.SerializeObject(new { orderId = Id, orderStatus = orderStatus });
            var result = DataRequest.Post<int?>("/tracking/addByOrderStatus", jsonStr, 300000);
            if (result.Status == "success")
            {
                MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                queryOrderTrackinglist(Id);
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
            }
        }

        /// <summary>
        /// Loads the tracking events of the order, newest first. A null id becomes 0, which returns
        /// no rows.
        /// </summary>
        private void queryOrderTrackinglist(long? orderId)
        {
            if (orderId == null)
            {
                orderId = 0;
            }
            string sql = $@"SELECT  TI.ID,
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
                                         TI.CREATE_DATE,
                                         TI.MODIFY_USER,
                                         TI.MODIFY_DATE
                                            FROM T_TRACKING_ITEM TI 
                                            WHERE TI.ORDER_ID = {orderId} ORDER BY TI.TIME DESC
                                        ";
            OrdertrackingData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it and returns false to
        /// the caller.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }

        /// <summary>
        /// Builds the full order payload for an update. Unlike Add, it also sends the orderTracking
        /// object and memo1 to memo5, and it checks no required fields.
        /// </summary>
        public void UpdateInformation(Window win)
        {
            try
            {
                // Stores the visible SKU table in SkuMap first, because BoxItemData reads SKUs
                // only from the map.
                saveOldSkuItems();
                Dictionary<string, object> map = new Dictionary<string, object>();

                // 通用属性
                nomalData(map);

                // 收件人
                ReceiverData(map);

                // 发件人
                SenderData(map);

                // 物流跟踪
                OrderTrackingData(map);

                // 备注
                MemoData(map);

                // 箱子
                List<object> boxItems = BoxItemData();
                // Indexer assignment, while the other builders use Add, which throws
                // ArgumentException on a repeated key.
                map["packingLists"] = boxItems;

                // 附件
                map.Add("orderAttachmentList", OrderEnclosureData());

                // Null values are serialized as JSON nulls, including orderAttachmentList when
                // there are no attachments.
                string jsonStr = JsonConvert.SerializeObject(map);
                Update(win, jsonStr);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Posts the update. On success it closes the dialog with a true result; on failure it
        /// shows the server message and keeps the window open.
        /// </summary>
        private void Update(Window win, string data)
        {
            try
            {
                var result = DataRequest.Post<int?>("/order/update", data, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    // A true DialogResult closes the window and tells the caller the order
                    // changed.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Validates the required fields in a fixed order, stops at the first missing one with a
        /// message, then posts the new order. The payload has no orderTracking object and no memo1
        /// to memo5 entries.
        /// </summary>
        public void Add(Window win)
        {
            try
            {
                // The SKU cache is saved before validation so the packing list reflects the box
                // shown on screen.
                saveOldSkuItems();
                if (ClientId == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.ClientMessage"));
                    return;
                }
                if (Pieces2 == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.PrePieces"));
                    return;
                }
                // GoodsType is rebuilt from the ticked items before it is checked, so at least one
                // goods type must be ticked; otherwise the stored value from before is kept.
                UnConverGoodsType();
                if (GoodsType == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.GoodsType"));
                    return;
                }
                // Packs the ticked special products into SpecialProducts; unlike goods type, none
                // of them is required.
                UnConverSpecialProducts();
                if (IsDeclareCustoms == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.IsDeclareCustoms"));
                    return;
                }
                if (string.IsNullOrEmpty(ConsigneeProvince))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.Province/State"));
                    return;
                }
                if (string.IsNullOrEmpty(ConsigneeCity))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.City"));
                    return;
                }
                if (string.IsNullOrEmpty(ConsigneeZipcode))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.Zipcode"));
                    return;
                }
                if (string.IsNullOrEmpty(ConsigneeAddress))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.Address"));
                    return;
                }
                // Only checks that a SKU table exists, even an empty one; the boxes themselves are
                // not checked.
                if (ItemSKUData == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.PackingList"));
                    return;
                }
                // nomalData runs the UnConver* conversions again, then writes the shared header
                // keys.
                Dictionary<string, object> map = new Dictionary<string, object>();
                // 通用属性
                nomalData(map);
                // 发件人
                SenderData(map);
                // 收件人
                ReceiverData(map);
                // 箱子
                List<object> boxItems = BoxItemData();
                map.Add("packingLists", boxItems);

                // 附件
                List<object> enclosureItems = OrderEnclosureData();
                map.Add("orderAttachmentList", enclosureItems);

                string data = JsonConvert.SerializeObject(map);
                // On success the dialog closes with a true result; on failure the server message
                // is shown and the form stays open.
                var result = DataRequest.Post<int?>("/order/add", data, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Opens the client picker modally. On confirmation it copies the client id, name and
        /// manager, then fills the sender fields from that client.
        /// </summary>
        public void Client()
        {
            try
            {
                ClientSelectWindow clientSelectWindow = new ClientSelectWindow();
                if ((bool)clientSelectWindow.ShowDialog())
                {
                    ClientId = Converter.Convert<int?>(clientSelectWindow.ClientId);
                    ClientName = clientSelectWindow.ClientName;
                    ManagerName = clientSelectWindow.ManagerName;
                    // Overwrites all sender fields with the client's stored sender data.
                    GetRecipientInformation(ClientId);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 添加SKU行
        /// </summary>
        public void AddSKULine()
        {
            // A new SKU line needs a selected box and a SKU table on screen. The line is stamped
            // with the selected box's packing number.
            if (ItemSKUData == null || BoxRow == null)
            {
                MessageBox.Show(Language.Get("Lang.Msg.packageMsg11"));

                return;
            }
            string boxNum = Converter.Convert<string>(BoxRow["PACKING_NO"]);
            #region 校验状态
            // Only boxes with status 1, or an empty status, accept new SKU lines; any other status
            // shows a message.
            int? status = Converter.Convert<int?>(BoxRow["STATUS"] == null ? 1 : BoxRow["STATUS"]);
            if (status != null && !(1 == status))
            {
                MessageBox.Show(Language.Get("Lang.Msg.OrderDetailmsg1"));
                return;
            }
            #endregion
            DataRow dataRow = ItemSKUData.NewRow();
            dataRow["BOX_NUM"] = boxNum;
            ItemSKUData.Rows.Add(dataRow);
        }

        /// <summary>
        /// 删除SKU行
        /// </summary>
        public void DeleteSKULine()
        {
            // Selected rows are collected first and removed afterwards, because removing rows
            // while enumerating the same collection throws InvalidOperationException.
            List<DataRow> delList = new List<DataRow>();
            foreach (DataRow dataRow in ItemSKUData.Rows)
            {
                if (dataRow["IsSelected"].Equals("True"))
                {
                    delList.Add(dataRow);
                }
            }
            // Removes only rows whose IsSelected value equals the text "True".
            foreach (DataRow dataRow in delList)
            {
                ItemSKUData.Rows.Remove(dataRow);
            }
        }

        /// <summary>
        /// Returns a random number from 0 to 9999 padded to four digits, for example 42 becomes
        /// "0042".
        /// </summary>
        private string randomNum()
        {
            Random random = new Random();
            string num = random.Next(10000).ToString().PadLeft(4, '0');
            return num;
        }

        /// <summary>
        /// 生成BOXNUM
        /// </summary>
        private string GeneratingBoxNum()
        {
            // Box numbers have the form U plus six digits. With no boxes the first is U000001;
            // otherwise the number is one above the highest numeric one.
            if (ItemBoxsData == null || ItemBoxsData.Rows.Count == 0)
            {
                return "U" + 1.ToString().PadLeft(6, '0');
            }
            List<int> boxNums = new List<int>();
            foreach (DataRow row in ItemBoxsData.Rows)
            {
                if (!string.IsNullOrEmpty(row["PACKING_NO"] == null ? "" : row["PACKING_NO"].ToString()))
                {
                    string s = row["PACKING_NO"].ToString();
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        // The first character is dropped and leading zeros are trimmed: "U000007"
                        // gives "7". A value such as "UA12" leaves "A12", which fails the digit
                        // pattern and is skipped.
                        string boxNum = s.Length > 1 ? s.Substring(1).TrimStart(new char[] { '0' }) : s;
                        if (STRVALIDINTEGERPATTERN.IsMatch(boxNum))
                        {
                            boxNums.Add(Converter.Convert<int>(boxNum));
                        }
                    }
                }
            }
            if (boxNums.Count > 0)
            {
                // Sorted in descending order, so the first element is the highest number. For
                // example, U000003 and U000007 lead to U000008.
                boxNums.Sort(delegate (int s1, int s2)
                {
                    return s2.CompareTo(s1);
                });
                int int1 = boxNums[0];
                int1++;
                // PadLeft never truncates, so numbers past six digits simply grow longer: 1000000
                // gives "U1000000".
                return "U" + int1.ToString().PadLeft(6, '0');
            }
            return "U" + 1.ToString().PadLeft(6, '0');
        }

        /// <summary>
        /// 添加箱子
        /// </summary>
        public void AddBoxsLine()
        {
            // The new box gets a generated packing number and the order's reservation number. It
            // has no ID and no SKU table until it is clicked.
            DataRow dataRow = ItemBoxsData.NewRow();
            dataRow["PACKING_NO"] = GeneratingBoxNum();
            dataRow["RESERVATION_NUM"] = TelrebexReservationNum;
            ItemBoxsData.Rows.Add(dataRow);
        }

        /// <summary>
        /// 删除选中的箱子及其对应的SKU
        /// </summary>
        public void DeleteBoxsLine()
        {
            // Runs from the last row so RemoveAt does not shift rows not yet visited. If a locked
            // box stops the loop, boxes with higher indexes that were already deleted stay
            // deleted.
            for (int i = ItemBoxsData.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dataRow = ItemBoxsData.Rows[i];
                if (dataRow["IsSelected"].Equals("True"))
                {
                    #region 删除校验
                    // Only boxes with status 1 or an empty status may be deleted; the first other
                    // status shows a message and ends the deletion.
                    int? status = Converter.Convert<int?>(dataRow["STATUS"] ?? 1);
                    if (status != null && !(1 == status))
                    {
                        MessageBox.Show(Language.Get("Lang.Msg.OrderDetailmsg1"));
                        return;
                    }
                    #endregion
                    string boxNum = Converter.Convert<string>(dataRow["PACKING_NO"]);
                    if (!string.IsNullOrEmpty(boxNum))
                    {
                        // Drops the box's SKU table from the cache, so its cargo is not sent. If
                        // that table is on screen, the screen is cleared too.
                        SkuMap.Remove(boxNum);
                        if (ItemSKUData != null && ItemSKUData.Rows.Count > 0)
                        {
                            // The visible table belongs to this box when its first row's BOX_NUM
                            // equals the box number.
                            string sBoxNum = Converter.Convert<string>(ItemSKUData.Rows[0]["BOX_NUM"]);
                            if (boxNum.Equals(sBoxNum))
                            {
                                ItemSKUData = null;
                            }
                        }
                    }
                    if (BoxRow != null && boxNum.Equals(Converter.Convert<string>(BoxRow["PACKING_NO"])))
                    {
                        BoxRow = null;
                    }
                    // Removing the row after clearing BoxRow keeps the selection from pointing at
                    // a deleted row.
                    ItemBoxsData.Rows.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Stamps the current time into the creation date field.
        /// </summary>
        public void UpdateDate1()
        {
            CheckInBeginDate = DateTime.Now;
        }

        /// <summary>
        /// Stamps the current time into the storage date, which is sent as storageDate.
        /// </summary>
        public void UpdateDate2()
        {
            CheckInDate = DateTime.Now;
        }

        /// <summary>
        /// 临时备份切换前的SKU
        /// </summary>
        private void saveOldSkuItems()
        {
            // Re-registers the visible SKU table in SkuMap under the BOX_NUM of its first row. A
            // table with no rows is not stored, so an emptied box keeps whatever entry it already
            // had.
            if (ItemSKUData != null && ItemSKUData.Rows.Count > 0)
            {
                BeforeBoxNum = ItemSKUData.Rows[0]["BOX_NUM"].ToString();
                // Removing before Add prevents the ArgumentException that Add raises for an
                // existing key.
                SkuMap.Remove(BeforeBoxNum);
                SkuMap.Add(BeforeBoxNum, ItemSKUData);
            }
        }

        /// <summary>
        /// 根据选中行查询 对应的 SKU
        /// </summary>
        public void ClickBoxLine()
        {
            try
            {
                // Called when a box row is clicked. It saves the visible SKU table, then shows the
                // clicked box's table from the cache or loads it from the database.
                if (BoxRow == null)
                {
                    return;
                }
                saveOldSkuItems();
                string boxNum = Converter.Convert<string>(BoxRow.Row["PACKING_NO"]);
                int? boxId = Converter.Convert<int?>(BoxRow.Row["ID"] == null ? 0 : BoxRow.Row["ID"]);
                int? boxStatus = Converter.Convert<int?>(BoxRow.Row["STATUS"] == null ? 1 : BoxRow.Row["STATUS"]);
                // A box without a packing number gets an empty table from the ID 0 query, and that
                // table is not cached.
                if (string.IsNullOrEmpty(boxNum))
                {
                    querySkuByBoxId(0, boxNum, boxStatus);
                    return;
                }
                if (SkuMap.ContainsKey(boxNum))
                {
                    ItemSKUData = SkuMap[boxNum];
                }
                // A cached table with no rows is treated as missing and loaded again from the
                // database by box ID.
                if (!SkuMap.ContainsKey(boxNum) || (ItemSKUData == null || ItemSKUData.Rows.Count == 0))
                {
                    querySkuByBoxId(boxId, boxNum, boxStatus);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 置空
        /// </summary>
        private void clearItemskuData()
        {
            // Clears the SKU table on screen without touching SkuMap.
            ItemSKUData = null;
        }

        /// <summary>
        /// Bound to SkuClickCommand; the body is empty, so clicking a SKU row has no effect here.
        /// </summary>
        public void ClickSkuLine()
        {
        }

        /// <summary>
        /// 根据BOXID查询对应的SKU
        /// </summary>
        /// <param name="boxId"></param>
        private void querySkuByBoxId(int? boxId, string boxNum, int? boxStatus)
        {
            try
            {
                // Loads the cargo rows of one box. An ID of 0 returns no rows but still gives a
                // table with the right columns, which Query uses for new orders.
                string sql = $@"
                        SELECT
                            ID,
                            PACKING_LIST_ID,
                            SKU,
                            NAME,
                            ALIAS,
                            HS_CODE,
                            IS_CHARGED,
                            QUANTITY,
                            UNIT,
                            VALUE,
                            STATUS,
                            CREATE_USER,
                            CREATE_DATE,
                            MODIFY_USER,
                            MODIFY_DATE,
                            ACTUAL_QUANTITY,
                            WEIGHT,
                            MODEL,
                            BRAND,
                            MATERIAL,
                            MATERIAL_ALIAS,
                            PURPOSE,
                            PURPOSE_ALIAS
                            FROM T_CARGO
                            WHERE PACKING_LIST_ID = '{boxId}'
                        ";
                // Adds BOX_NUM and BOX_STATUS columns, created with this box's number and status,
                // plus the IsSelected column for the grid. saveOldSkuItems later reads BOX_NUM
                // from the first row.
                ItemSKUData = DataRequest.Query(sql, DataColumnUtils.Create("BOX_NUM", boxNum), DataColumnUtils.Create("BOX_STATUS", boxStatus), DataColumnUtils.IsSelectedDefaultFalse);
                // Tables are cached only under a non-empty box number, so later clicks on the same
                // box reuse this table and any edits made to it.
                if (!string.IsNullOrEmpty(boxNum))
                {
                    SkuMap[boxNum] = ItemSKUData;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 构建通用数据
        /// </summary>
        private void nomalData(Dictionary<string, object> map)
        {
            // 交货条件
            UnConverDeliveryClause();
            // 特殊物品
            UnConverSpecialProducts();
            // 物品类型
            UnConverGoodsType();
            // 报关
            UnConverIsDeclareCustoms();
            // 是否含税
            UnConverIsIncludeTax();
            // 订单ID
            map.Add("id", Id);
            // 客户Id
            map.Add("clientId", ClientId);
            // 经理
            map.Add("managerName", ManagerName);
            // 始发站
            map.Add("departure", StartStation);
            // 参考号
            map.Add("referNum", ReferenceNo);
            // FBA单号
            map.Add("telrebexNum", TelrebexNum);
            // FBA预约号
            map.Add("reservationNum", TelrebexReservationNum);
            // FBA仓
            map.Add("telrebexWarehousingCode", TelrebexWarehousingCode);
            // 交货方式
            map.Add("productChannelCode", ProductChannelCode);
            // 运单信息-收件人-国家
            map.Add("des", ConsigneeDes);
            // 运单号
            map.Add("trackingNum", TrackNumber);
            // 件数
            map.Add("pieces", Pieces2);
            // 实际件数
            map.Add("actualPieces", Pieces1);
            // 实际长度
            map.Add("actualLength", Length1);
            // 实际宽度
            map.Add("actualWidth", Width1);
            // 实际高度
            map.Add("actualHeight", Height1);
            // 预报体积
            map.Add("volume", PreOrderVolume);
            // 实际体积
            map.Add("actualVolume", RealOrderVolume);
            // 预报重量
            map.Add("weight", Weight2);
            // 称重
            map.Add("scaleWeight", ScaleWeight);
            // 材积
            map.Add("volumetricWeight", VolumetricWeight);
            // 比例系数
            map.Add("volumetricWeightRatio", VolumetricWeightRatio);
            // 体积重量类型
            map.Add("volumetricWeightType", VolumetricWeightType);
            // 体积重量方式
            map.Add("volumetricWeightMode", VolumetricWeightMode);
            // 计算公式description
            map.Add("volumetricWeightDescription", VolumetricWeightDescription);
            // 实际重量
            map.Add("actualWeight", Weight1);
            // 是否含税
            map.Add("isTax", IsIncludeTax);
            // 是否报关
            map.Add("isCustoms", IsDeclareCustoms);
            // 是否自提
            map.Add("isPickUp", (IsPickUp1 != null && (bool)IsPickUp1) ? 1 : 0);
            // 分运单报关单据类型
            map.Add("customsNum", CustomsNumber);
            // 运单号
            map.Add("waybillNum", WaybillNumber);
            // 运单信息-收件人-地址类型
            map.Add("desType", ConsigneeDesType);
            // 特殊物品
            map.Add("specialGoods", SpecialProducts);
            // 交货条件
            map.Add("terms", DeliveryClause);
            // 物品类型
            map.Add("itemType", GoodsType);
            // 备注
            map.Add("memo", Memo);

            // 派送方式
            map.Add("deliveryType", DeliveryType);

            // 创建时间
            if (CheckInBeginDate != null)
            {
                // Dates are sent as "yyyy-MM-dd HH:mm:ss". createDate, storageDate and outDate are
                // left out of the map when empty, whereas pod below is always present, as null
                // when unset.
                map.Add("createDate", ((DateTime)CheckInBeginDate).ToString("yyyy-MM-dd HH:mm:ss"));
            }

            // 入库时间
            if (CheckInDate != null)
            {
                map.Add("storageDate", ((DateTime)CheckInDate).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            // 出仓时间
            if (OutDate != null)
            {
                map.Add("outDate", ((DateTime)OutDate).ToString("yyyy-MM-dd HH:mm:ss"));
            }

            #region orderTracking
            // These tracking-related values go into the order-level payload, unlike the fields
            // OrderTrackingData nests under orderTracking.
            map.Add("serviceProvider", this.ServiceProviderName);
            map.Add("pod", this.Pod == null ? null : ((DateTime)this.Pod).ToString("yyyy-MM-dd HH:mm:ss"));
            map.Add("deliveryExpress", this.DeliveryExpress);
            #endregion
        }

        /// <summary>
        /// 寄件人
        /// </summary>
        private void SenderData(Dictionary<string, object> map)
        {
            // 运单信息-寄件人-寄件人姓名
            map.Add("senderName", SenderName);
            // 运单信息-寄件人-详细地址
            map.Add("senderAddr", SenderAddress);
            //运单信息-寄件人-邮箱
            map.Add("senderEmail", SenderEmail);
            // 运单信息-寄件人-联系电话
            map.Add("senderPhone", SenderContactPhone);
            // 运单信息-寄件人-寄件人公司
            map.Add("senderUnit", SenderUnit);
        }

        /// <summary>
        /// 收件人
        /// </summary>
        private void ReceiverData(Dictionary<string, object> map)
        {
            // 运单信息-收件人-收件人姓名
            map.Add("receiverName", ConsigneeContactsUser);
            // 运单信息-收件人-收件人公司
            map.Add("receiverUnit", ConsigneeCompanyNameOrPerson);
            // 运单信息-收件人-详细地址
            map.Add("receiverAddr", ConsigneeAddress);
            // 运单信息-收件人-城市
            map.Add("receiverCity", ConsigneeCity);
            // 运单信息-收件人-邮编
            map.Add("receiverPostcode", ConsigneeZipcode);
            // 运单信息-收件人_省/州
            map.Add("receiverProvince", ConsigneeProvince);
            // 运单信息-收件人-联系电话
            map.Add("receiverPhone", ConsigneeContactPhone);
        }

        /// <summary>
        /// Nests the shipping-leg fields under the orderTracking key. Used only by
        /// UpdateInformation, so a new order is added without them.
        /// </summary>
        private void OrderTrackingData(Dictionary<string, object> map)
        {
            Dictionary<string, object> orderTrackingMap = new Dictionary<string, object>();
            orderTrackingMap.Add("id", this.OrderTrackingId);
            // orderId is always sent as null; the order is identified by the outer id key.
            orderTrackingMap.Add("orderId", null);
            orderTrackingMap.Add("ladingNum", this.LadingNum);
            orderTrackingMap.Add("containerNum", this.ContainerNum);
            orderTrackingMap.Add("etd", this.Etd == null ? null : ((DateTime)this.Etd).ToString("yyyy-MM-dd HH:mm:ss"));
            orderTrackingMap.Add("eta", this.Eta == null ? null : ((DateTime)this.Eta).ToString("yyyy-MM-dd HH:mm:ss"));
            orderTrackingMap.Add("twoEtd", this.TwoEtd == null ? null : ((DateTime)this.TwoEtd).ToString("yyyy-MM-dd HH:mm:ss"));
            orderTrackingMap.Add("twoEta", this.TwoEta == null ? null : ((DateTime)this.TwoEta).ToString("yyyy-MM-dd HH:mm:ss"));
            orderTrackingMap.Add("twoCarrier", this.TwoCarrier);
            orderTrackingMap.Add("pickupDate", this.PickupDate == null ? null : ((DateTime)this.PickupDate).ToString("yyyy-MM-dd HH:mm:ss"));
            orderTrackingMap.Add("demolitionDate", this.DemolitionDate == null ? null : ((DateTime)this.DemolitionDate).ToString("yyyy-MM-dd HH:mm:ss"));
            orderTrackingMap.Add("deliveryDate", this.DeliveryDate == null ? null : ((DateTime)this.DeliveryDate).ToString("yyyy-MM-dd HH:mm:ss"));
            orderTrackingMap.Add("checkLink", this.CheckLink);
            orderTrackingMap.Add("vessel", Vessel);
            orderTrackingMap.Add("voyage", Voyage);
            orderTrackingMap.Add("memo", this.OrderTrackingMemo);
            map.Add("orderTracking", orderTrackingMap);
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        private void MemoData(Dictionary<string, object> map)
        {
            // 备注1
            map.Add("memo1", Memo1);
            // 备注2
            map.Add("memo2", Memo2);
            // 备注3
            map.Add("memo3", Memo3);
            // 备注4
            map.Add("memo4", Memo4);
            // 备注5
            map.Add("memo5", Memo5);
        }

        /// <summary>
        /// 构建箱子对象
        /// </summary>
        /// <returns></returns>
        private List<object> BoxItemData()
        {
            // Builds one object per box row with its cargo list. It depends on SkuMap holding the
            // table of every box whose SKUs should be saved.
            List<object> boxItemList = new List<object>();
            foreach (DataRow dataRow in ItemBoxsData.Rows)
            {
                List<object> cargoList = new List<object>();
                // A box missing from SkuMap, such as one never clicked after being added, is sent
                // with an empty cargoList.
                if (SkuMap.ContainsKey(dataRow["PACKING_NO"].ToString()))
                {
                    DataTable itemTable = SkuMap[dataRow["PACKING_NO"].ToString()];
                    if (itemTable != null && itemTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in itemTable.Rows)
                        {
                            // Empty quantity, value and actual quantity fall back to "0". Most
                            // other fields pass through as stored.
                            var item = new
                            {
                                id = row["ID"] == null ? null : row["ID"],
                                packingListId = row["PACKING_LIST_ID"] == null ? null : row["PACKING_LIST_ID"],
                                sku = row["SKU"] == null ? null : row["SKU"].ToString(),
                                alias = row["ALIAS"] == null ? null : row["ALIAS"].ToString(),
                                name = row["NAME"] == null ? null : row["NAME"].ToString(),
                                hsCode = row["HS_CODE"] == null ? null : row["HS_CODE"].ToString(),
                                isCharged = row["IS_CHARGED"] == null ? 0 : row["IS_CHARGED"],
                                quantity = row["QUANTITY"] == null ? "0" : row["QUANTITY"],
                                unit = row["UNIT"] == null ? null : row["UNIT"],
                                value = row["VALUE"] == null ? "0" : row["VALUE"],
                                actualQuantity = row["ACTUAL_QUANTITY"] == null ? "0" : row["ACTUAL_QUANTITY"],
                                model = row["MODEL"] == null ? null : row["MODEL"],
                                brand = row["BRAND"] == null ? null : row["BRAND"],
                                material = row["MATERIAL"] == null ? null : row["MATERIAL"],
                                materialAlias = row["MATERIAL_ALIAS"] == null ? null : row["MATERIAL_ALIAS"],
                                purpose = row["PURPOSE"] == null ? null : row["PURPOSE"],
                                purposeAlias = row["PURPOSE_ALIAS"] == null ? null : row["PURPOSE_ALIAS"],
                                status = row["STATUS"] == null ? null : row["STATUS"]
                            };
                            // Rows without a SKU are left out. Blank lines added with AddSKULine
                            // are therefore dropped; DBNull.ToString() yields an empty string,
                            // which also counts as blank.
                            if (!string.IsNullOrEmpty(item.sku))
                            {
                                cargoList.Add(item);
                            }
                        }
                    }
                }

                // Empty weights and dimensions fall back to "0", while identifiers and status keep
                // their stored values.
                var box = new
                {
                    id = dataRow["ID"] == null ? null : dataRow["ID"],
                    orderId = dataRow["ORDER_ID"] == null ? null : dataRow["ORDER_ID"],
                    packingNo = dataRow["PACKING_NO"] == null ? "" : dataRow["PACKING_NO"].ToString(),
                    weight = dataRow["WEIGHT"] == null ? "0" : dataRow["WEIGHT"],
                    actualWeight = dataRow["ACTUAL_WEIGHT"] == null ? "0" : dataRow["ACTUAL_WEIGHT"],
                    length = dataRow["LENGTH"] == null ? "0" : dataRow["LENGTH"],
                    width = dataRow["WIDTH"] == null ? "0" : dataRow["WIDTH"],
                    height = dataRow["HEIGHT"] == null ? "0" : dataRow["HEIGHT"],
                    actualLength = dataRow["ACTUAL_LENGTH"] == null ? "0" : dataRow["ACTUAL_LENGTH"],
                    actualWidth = dataRow["ACTUAL_WIDTH"] == null ? "0" : dataRow["ACTUAL_WIDTH"],
                    actualHeight = dataRow["ACTUAL_HEIGHT"] == null ? "0" : dataRow["ACTUAL_HEIGHT"],
                    reservationNum = dataRow["RESERVATION_NUM"] == null ? null : dataRow["RESERVATION_NUM"],
                    amazonTelrebexNum = dataRow["AMAZON_TELREBEX_NUM"] == null ? null : dataRow["AMAZON_TELREBEX_NUM"],
                    isCharged = dataRow["IS_CHARGED"] == null ? "0" : dataRow["IS_CHARGED"],
                    isMagnetic = dataRow["IS_MAGNETIC"] == null ? "0" : dataRow["IS_MAGNETIC"],
                    isDangerous = dataRow["IS_DANGEROUS"] == null ? "0" : dataRow["IS_DANGEROUS"],
                    status = dataRow["STATUS"] == null ? null : dataRow["STATUS"],
                    cargoList = cargoList
                };
                boxItemList.Add(box);
            }
            return boxItemList;
        }

        /// <summary>
        /// 封装附件对象
        /// </summary>
        /// <returns></returns>
        private List<object> OrderEnclosureData()
        {
            // Returns null rather than an empty list when there are no attachments, so
            // orderAttachmentList is serialized as null.
            if (EnclosureData == null || EnclosureData.Rows.Count == 0)
            {
                return null;
            }
            List<object> enclosureList = new List<object>();
            foreach (DataRow row in EnclosureData.Rows)
            {
                var enclosure = new
                {
                    id = row["ID"] == null ? null : row["ID"],
                    orderId = row["ORDER_ID"] == null ? null : row["ORDER_ID"],
                    name = row["NAME"] == null ? "" : row["NAME"],
                    path = row["PATH"] == null ? "" : row["PATH"],
                    memo = row["MEMO"] == null ? "" : row["MEMO"]
                };
                enclosureList.Add(enclosure);
            }
            return enclosureList;
        }

        /// <summary>
        /// 转换是否含税 成布尔
        /// </summary>
        private void ConverIsIncludeTax()
        {
            // Any value other than 1, including null, selects IsIncludeTax2. The getters then
            // apply the matching delivery clause state.
            if (1 == IsIncludeTax)
            {
                IsIncludeTax1 = true;
            }
            else if (0 == IsIncludeTax)
            {
                IsIncludeTax2 = true;
            }
            else
            {
                IsIncludeTax2 = true;
            }
        }

        /// <summary>
        /// 位转换为数字
        /// </summary>
        private void UnConverIsIncludeTax()
        {
            // Writes 1 or 0 from the ticked option. When neither is ticked, IsIncludeTax keeps its
            // earlier value.
            if (IsIncludeTax1)
            {
                IsIncludeTax = 1;
            }
            else if (IsIncludeTax2)
            {
                IsIncludeTax = 0;
            }
        }

        /// <summary>
        /// 转换交货条件 成布尔
        /// </summary>
        private void ConverDeliveryClause()
        {
            // Ticks the option matching a stored "DDP" or "DDU"; any other text leaves both
            // options unchanged.
            if ("DDP".Equals(DeliveryClause))
            {
                DeliveryClause1 = true;
            }
            else if ("DDU".Equals(DeliveryClause))
            {
                DeliveryClause2 = true;
            }
        }

        /// <summary>
        /// 位转换为数字
        /// </summary>
        private void UnConverDeliveryClause()
        {
            // Turns the ticked option back into its text. When neither is ticked, DeliveryClause
            // keeps its value.
            if (DeliveryClause1)
            {
                DeliveryClause = "DDP";
            }
            else if (DeliveryClause2)
            {
                DeliveryClause = "DDU";
            }
        }

        /// <summary>
        /// 转换 是否报关类型
        /// </summary>
        private void ConverIsDeclareCustoms()
        {
            // 1 ticks IsDeclareCustoms1; every other value, including null, ticks
            // IsDeclareCustoms2.
            if (1 == IsDeclareCustoms)
            {
                IsDeclareCustoms1 = true;
            }
            else if (0 == IsDeclareCustoms)
            {
                IsDeclareCustoms2 = true;
            }
            else
            {
                IsDeclareCustoms2 = true;
            }
        }
        /// <summary>
        /// 位转换为数字
        /// </summary>
        private void UnConverIsDeclareCustoms()
        {
            // Writes 1 or 0 from the ticked option. When neither is ticked, the previous value
            // stays.
            if (IsDeclareCustoms1)
            {
                IsDeclareCustoms = 1;
            }
            else if (IsDeclareCustoms2)
            {
                IsDeclareCustoms = 0;
            }
        }


        /// <summary>
        /// 转换特殊物品 成布尔
        /// </summary>
        private void ConverSpecialProducts()
        {
            // Unpacks the stored bit sum into ticked SpecialProductsList items. Items are only
            // ever ticked here, never unticked.
            if (null == SpecialProducts)
            {
                return;
            }
            // Example: 5 gives binary "101", which yields the codes "100" and "1", that is 4 and
            // 1.
            string res = Convert.ToString((int)SpecialProducts, 2);
            List<string> codes = new List<string>();
            // Each set bit becomes a 1 followed by one zero per lower bit, which is that bit's
            // power of two written in binary.
            for (int i = 0; i < res.Length; i++)
            {
                string s = "";
                if ("1".Equals(res[i].ToString()))
                {
                    s = "1";
                    for (int j = i + 1; j < res.Length; j++)
                    {
                        s = s + "0";
                    }
                }
                if (!string.IsNullOrEmpty(s))
                {
                    codes.Add(s);
                }
            }
            if (codes.Count > 0)
            {
                foreach (string item in codes)
                {
                    // A code with no matching item is ignored.
                    int code = Convert.ToInt32(item, 2);
                    foreach (SpecialProduct p in SpecialProductsList)
                    {
                        if (code == p.Code)
                        {
                            p.IsSelected = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 位转换为数字
        /// </summary>
        private void UnConverSpecialProducts()
        {
            // With no items the value becomes null. Otherwise it is the sum of the ticked codes:
            // codes 1 and 4 ticked give 5.
            if (null == SpecialProductsList || SpecialProductsList.Count == 0)
            {
                SpecialProducts = null;
                return;
            }
            // The sum equals a bitwise OR only while every Code is a distinct power of two.
            int total = 0;
            foreach (SpecialProduct p in SpecialProductsList)
            {
                if (p.IsSelected)
                {
                    total = total + p.Code.Value;
                }
            }
            // When nothing is ticked the sum is 0 and SpecialProducts keeps its earlier value
            // instead of being cleared.
            if (total != 0)
            {
                SpecialProducts = total;
            }
        }

        /// <summary>
        /// 位转换Int
        /// </summary>
        private void UnConverGoodsType()
        {
            // Same packing as UnConverSpecialProducts. A zero sum keeps the old GoodsType, which
            // is the value Add then checks for null.
            if (null == GoodsTypeList || GoodsTypeList.Count == 0)
            {
                GoodsType = null;
                return;
            }
            int total = 0;
            foreach (GoodType gt in GoodsTypeList)
            {
                if (gt.IsSelected)
                {
                    total = total + gt.Code.Value;
                }
            }
            // Only a non-zero sum replaces the stored goods type.
            if (total != 0)
            {
                GoodsType = total;
            }
        }

        /// <summary>
        /// 转换物品类型
        /// </summary>
        private void ConverGoodsType()
        {
            // Unpacks the stored goods-type bit sum into ticked items, as ConverSpecialProducts
            // does for special products.
            if (null == GoodsType)
            {
                return;
            }
            string res = Convert.ToString((int)GoodsType, 2);
            List<string> codes = new List<string>();
            for (int i = 0; i < res.Length; i++)
            {
                string s = "";
                if ("1".Equals(res[i].ToString()))
                {
                    s = "1";
                    for (int j = i + 1; j < res.Length; j++)
                    {
                        s = s + "0";
                    }
                }
                if (!string.IsNullOrEmpty(s))
                {
                    codes.Add(s);
                }
            }
            if (codes.Count > 0)
            {
                foreach (string item in codes)
                {
                    int code = Convert.ToInt32(item, 2);
                    foreach (GoodType p in GoodsTypeList)
                    {
                        if (code == p.Code)
                        {
                            p.IsSelected = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 导出日志
        /// </summary>
        public void Export()
        {
            // SelectedItem must be a TabItem; any other value makes the cast null and the Header
            // access throw. Other tabs produce no export.
            if ((SelectedItem as TabItem).Header.ToString() == Language.Get("Lang.OperLog"))
            {
                if (LogListData == null || LogListData.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                    return;
                }
                List<Common.Export.ExcelGridTextColumn> columns = new List<Common.Export.ExcelGridTextColumn>();
                columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Modifier"), "MODIFY_USER"));
                columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ModificationTime"), "MODIFY_DATE"));
                columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OperLogType"), "TYPE", (value) =>
                {
                    return ResourceUtils.Enum("LogType", value);
                }));
                columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OperLogParam"), "PARAM"));
                // Opens the export window modelessly with the log rows and the translated column
                // set; the log type column is shown through the LogType enum text.
                Common.Export.ExportWindow win = new Common.Export.ExportWindow();
                (win.DataContext as Common.Export.ExportViewModel).DataSouce = LogListData;
                (win.DataContext as Common.Export.ExportViewModel).Columns = columns;
                (win.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.OperLog");
                win.Show();
            }
        }

        /// <summary>
        /// 根据目的地查询仓库
        /// </summary>
        /// <param name="des"></param>
        private void QueryWarehouseByDes(string des)
        {
            try
            {
                // Doubles each single quote so the country code stays inside the quoted SQL
                // literal. A null destination compares against an empty literal.
                string safeDes = des == null ? null : des.Replace("'", "''");
                string query = $@"select   w.id,
                                                       w.code,
                                                       w.name,
                                                       w.country,
                                                       w.state,
                                                       w.city,
                                                       w.address,
                                                       w.zip_code,
                                                       w.status,
                                                       w.memo,
                                                       w.contact_person,
                                                       w.contact_phone
                                                  from t_warehouse w
                                                 where w.country = '{safeDes}'";
                DataTable datas = DataRequest.Query(query);
                // The list is reset even when no rows come back, so an unknown country empties the
                // drop-down. WarehouseDic is only replaced when rows exist.
                WarehousingList = new ObservableCollection<Models.Warehouse>();
                if (datas != null && datas.Rows.Count > 0)
                {
                    // A code repeated in the results keeps the last warehouse under that key.
                    WarehouseDic = new Dictionary<string, object>();
                    foreach (DataRow row in datas.Rows)
                    {
                        Models.Warehouse war = new Models.Warehouse();
                        war.Id = Converter.Convert<long?>(row["ID"] == null ? null : row["ID"]);
                        war.Code = Converter.Convert<string>(row["CODE"] == null ? "" : row["CODE"]);
                        war.Name = Converter.Convert<string>(row["NAME"] == null ? "" : row["NAME"]);
                        war.Country = Converter.Convert<string>(row["COUNTRY"] == null ? "" : row["COUNTRY"]);
                        war.State = Converter.Convert<string>(row["STATE"] == null ? "" : row["STATE"]);
                        war.City = Converter.Convert<string>(row["CITY"] == null ? "" : row["CITY"]);
                        war.Address = Converter.Convert<string>(row["ADDRESS"] == null ? "" : row["ADDRESS"]);
                        war.ZipCode = Converter.Convert<string>(row["ZIP_CODE"] == null ? "" : row["ZIP_CODE"]);
                        war.Memo = Converter.Convert<string>(row["MEMO"] == null ? "" : row["MEMO"]);
                        war.ContactPerson = Converter.Convert<string>(row["CONTACT_PERSON"] == null ? "" : row["CONTACT_PERSON"]);
                        war.ContactPhone = Converter.Convert<string>(row["CONTACT_PHONE"] == null ? "" : row["CONTACT_PHONE"]);
                        war.Status = Converter.Convert<int?>(row["STATUS"] == null ? null : row["STATUS"]);
                        WarehousingList.Add(war);
                        if (!string.IsNullOrEmpty(war.Code))
                        {
                            WarehouseDic[war.Code] = war;
                        }
                    }
                }
                // The saved list is the same collection object as the visible one, until a search
                // replaces WarehousingList.
                SaveDataWarehouse = WarehousingList;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 根据目的地查询亚马逊仓库
        /// </summary>
        /// <param name="des"></param>
        private void QueryAmazonWarehouseByDes(string des)
        {
            try
            {
                // Unlike the general lookup, an empty destination returns at once and leaves the
                // current lists untouched.
                if (string.IsNullOrEmpty(des))
                {
                    return;
                }
                string safeDes = des.Replace("'", "''");
                string query = $@"select   w.id,
                                                       w.code,
                                                       w.name,
                                                       w.country,
                                                       w.state,
                                                       w.city,
                                                       w.address,
                                                       w.zip_code,
                                                       w.status,
                                                       w.memo,
                                                       w.contact_person,
                                                       w.contact_phone
                                                  from t_amazon_warehouse w
                                                 where w.country = '{safeDes}'";
                DataTable datas = DataRequest.Query(query);
                // When no Amazon warehouse matches, the previous WarehousingList and WarehouseDic
                // stay in place.
                if (datas != null && datas.Rows.Count > 0)
                {
                    WarehousingList = new ObservableCollection<Models.Warehouse>();
                    WarehouseDic = new Dictionary<string, object>();
                    foreach (DataRow row in datas.Rows)
                    {
                        Models.Warehouse war = new Models.Warehouse();
                        war.Id = Converter.Convert<long?>(row["ID"] == null ? null : row["ID"]);
                        war.Code = Converter.Convert<string>(row["CODE"] == null ? "" : row["CODE"]);
                        war.Name = Converter.Convert<string>(row["NAME"] == null ? "" : row["NAME"]);
                        war.Country = Converter.Convert<string>(row["COUNTRY"] == null ? "" : row["COUNTRY"]);
                        war.State = Converter.Convert<string>(row["STATE"] == null ? "" : row["STATE"]);
                        war.City = Converter.Convert<string>(row["CITY"] == null ? "" : row["CITY"]);
                        war.Address = Converter.Convert<string>(row["ADDRESS"] == null ? "" : row["ADDRESS"]);
                        war.ZipCode = Converter.Convert<string>(row["ZIP_CODE"] == null ? "" : row["ZIP_CODE"]);
                        war.Memo = Converter.Convert<string>(row["MEMO"] == null ? "" : row["MEMO"]);
                        war.Status = Converter.Convert<int?>(row["STATUS"] == null ? null : row["STATUS"]);
                        war.ContactPerson = Converter.Convert<string>(row["CONTACT_PERSON"] == null ? "" : row["CONTACT_PERSON"]);
                        war.ContactPhone = Converter.Convert<string>(row["CONTACT_PHONE"] == null ? "" : row["CONTACT_PHONE"]);
                        WarehousingList.Add(war);
                        if (!string.IsNullOrEmpty(war.Code))
                        {
                            WarehouseDic[war.Code] = war;
                        }
                    }
                }
                // Runs even when nothing matched, so SaveDataWarehouse then mirrors the earlier
                // list.
                SaveDataWarehouse = WarehousingList;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 仓库选择改变，带出收件人信息
        /// </summary>
        private void WarehouseSelectionChanged()
        {
            // Copies the address of the selected warehouse into the consignee fields. Codes not
            // found in WarehouseDic leave those fields as they are.
            if (string.IsNullOrEmpty(TelrebexWarehousingCode))
            {
                return;
            }
            if (WarehouseDic != null)
            {
                if (WarehouseDic.ContainsKey(TelrebexWarehousingCode))
                {
                    // The cast assumes WarehouseDic holds Warehouse objects, which both lookup
                    // methods guarantee.
                    Models.Warehouse war = (Models.Warehouse)WarehouseDic[TelrebexWarehousingCode];
                    if (war != null)
                    {
                        ConsigneeCompanyNameOrPerson = war.Name;
                        ConsigneeProvince = war.State;
                        ConsigneeContactsUser = war.ContactPerson;
                        ConsigneeCity = war.City;
                        ConsigneeContactPhone = war.ContactPhone;
                        ConsigneeZipcode = war.ZipCode;
                        ConsigneeAddress = war.Address;
                    }
                }
            }
        }

        /// <summary>
        /// 目的地类型改变
        /// </summary>
        private void DesTypeSelectionChanged()
        {
            // An empty destination shows a message and leaves the consignee fields and the
            // warehouse lists untouched.
            if (string.IsNullOrEmpty(ConsigneeDes))
            {
                MessageBox.Show(Language.Get("Lang.Des") + Language.Get("Lang.Msg.Empty"));
                return;
            }
            // Type 1 reads t_amazon_warehouse and type 2 reads t_warehouse, both by country. Any
            // other type blanks the receiver fields.
            if (1 == ConsigneeDesType)
            {
                QueryAmazonWarehouseByDes(ConsigneeDes);
            }
            else if (2 == ConsigneeDesType)
            {
                QueryWarehouseByDes(ConsigneeDes);
            }
            else
            {
                InitEmptyConsignee();
            }
        }

        /// <summary>
        /// 查询交货方式
        /// </summary>
        private void DesSelectionChanged()
        {
            // Loads the active product channels linked to the destination country code. An empty
            // destination does nothing.
            if (string.IsNullOrEmpty(ConsigneeDes))
            {
                return;
            }
            try
            {
                string safeDes = ConsigneeDes.Replace("'", "''");
                // Only channels with STATUS 1 whose country link also has STATUS 1 are listed,
                // each channel once.
                string sql = $@"SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.DELIVERY_TYPE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS=1 AND T.ID IN
                         (SELECT DISTINCT PC.PRODUCT_CHANNEL_ID FROM T_PRODUCT_CHANNEL_COUNTRY PC
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1 AND  C.CODE = '{safeDes}' ) ";
                DataTable datas = DataRequest.Query(sql);
                if (datas != null && datas.Rows.Count > 0)
                {
                    // A new collection is built so the bound channel list is replaced as a whole.
                    ExpressModels = new ObservableCollection<ExpressModel>();
                    foreach (DataRow row in datas.Rows)
                    {
                        ExpressModel model = new ExpressModel()
                        {
                            Id = Converter.Convert<int?>(row["ID"] == null ? null : row["ID"]),
                            Code = Converter.Convert<string>(row["CODE"] == null ? "" : row["CODE"]),
                            Name = Converter.Convert<string>(row["NAME"] == null ? "" : row["NAME"]),
                            DeliveryType = Converter.Convert<int?>(row["DELIVERY_TYPE"] == null ? 1 : row["DELIVERY_TYPE"])
                        };
                        ExpressModels.Add(model);
                    }
                    return;
                }
                // No channel for the country empties the list and shows a message;
                // ProductChannelCode itself is not cleared.
                ExpressModels = new ObservableCollection<ExpressModel>();
                MessageBox.Show(Language.Get("Lang.Msg.ExpressModelIsEmpty"));
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Handle Event
        /// </summary>
        private void ExpressModelSelectionChanged()
        {
            if (string.IsNullOrWhiteSpace(ProductChannelCode))
            {
                return;
            }
            // Copies the delivery type of the channel whose code matches. If several match, the
            // last one wins; no match leaves DeliveryType unchanged.
            foreach (ExpressModel ep in ExpressModels)
            {
                if (this.ProductChannelCode.Equals(ep.Code))
                {
                    DeliveryType = ep.DeliveryType;
                }
            }
        }

        /// <summary>
        /// 重试 收件人信息 初始赋空
        /// </summary>
        private void InitEmptyConsignee()
        {
            // Blanks every receiver field except the destination and its type.
            ConsigneeCompanyNameOrPerson = "";
            ConsigneeProvince = "";
            ConsigneeContactsUser = "";
            ConsigneeCity = "";
            ConsigneeContactPhone = "";
            ConsigneeZipcode = "";
            ConsigneeAddress = "";
        }

        #region ///附件处理///
        /// <summary>
        ///  查询列表
        /// </summary>
        /// <param name="orderId"></param>
        private void QueryEnclosureList(long? orderId)
        {
            try
            {
                // Loads the attachment rows of the order and adds PATH_S, the file server URL
                // taken from the Fs.Server.Url setting, for downloads. It runs on Query's
                // background worker.
                string sql = $@"select id,name,path,memo,order_id from T_ORDER_ATTACHMENT where order_id={orderId}";
                EnclosureData = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, DataColumnUtils.Create("PATH_S", ""));
                if (EnclosureData != null && EnclosureData.Rows.Count > 0)
                {
                    foreach (DataRow row in EnclosureData.Rows)
                    {
                        if (row["PATH"] != null && !string.IsNullOrEmpty(row["PATH"].ToString()))
                        {
                            // PATH_S is the configured server prefix followed by the stored path;
                            // empty paths get an empty PATH_S.
                            row["PATH_S"] = ConfigurationManager.AppSettings["Fs.Server.Url"] + Converter.Convert<string>(row["PATH"]);
                        }
                        else
                        {
                            row["PATH_S"] = "";
                        }
                    }
                    // The tab title shows the count, for example "+3" for three rows. With no rows
                    // the title keeps its default.
                    EnclosureTitle = Language.Get("Lang.EnclosureTitle") + " +" + EnclosureData.Rows.Count.ToString();
                    EnclosureTitleForeground = "Red";
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Reads a whole file into memory. A missing file gives an empty array and any read error
        /// gives null, so callers must handle both results.
        /// </summary>
        private static byte[] File2Bytes(string path)
        {
            if (!File.Exists(path))
            {
                // An empty array encodes to an empty Base64 string, so a vanished file is still
                // uploaded, with no content.
                return new byte[0];
            }
            FileStream fs = null;
            try
            {
                FileInfo fi = new FileInfo(path);
                byte[] buff = new byte[fi.Length];

                fs = fi.OpenRead();
                fs.Read(buff, 0, Convert.ToInt32(fs.Length));
                return buff;
            }
            catch (Exception)
            {
                // A null result makes Convert.ToBase64String throw ArgumentNullException in the
                // caller, which ends in that caller's catch.
                return null;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="fileName"></param>
        private void addFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            // Uploads one file as Base64 with its name, then adds a local attachment row pointing
            // to the returned path. The row has no ID; it reaches the order through
            // orderAttachmentList on the next add or update.
            string base64Str = Convert.ToBase64String(File2Bytes(fileName));
            string name = System.IO.Path.GetFileName(fileName);

            // File names longer than 200 bytes in the system's default encoding are refused before
            // upload.
            if (Encoding.Default.GetByteCount(name.Trim()) > 200)
            {
                MessageBox.Show(Language.Get("Lang.Msg.FileNameLength"));
                return;
            }
            var data = new { imgBase64 = base64Str, name };

            var jsonStr = JsonConvert.SerializeObject(data);
            // The server answers with the stored path as a string, which becomes PATH and, with
            // the server prefix, PATH_S.
            var result = DataRequest.Post<string>("/order/attachment/add", jsonStr, 300000);
            if (result.Status == "success")
            {
                // EnclosureData must already exist; it is created by QueryEnclosureList during
                // Query.
                DataRow row = EnclosureData.NewRow();
                row["NAME"] = name;
                string lurl = Converter.Convert<string>(result.Data);
                row["PATH"] = lurl;
                row["ORDER_ID"] = Id;
                if (!string.IsNullOrEmpty(lurl))
                {
                    row["PATH_S"] = ConfigurationManager.AppSettings["Fs.Server.Url"] + lurl;
                 }
                else
                {
                    row["PATH_S"] = "";
                }
                EnclosureData.Rows.Add(row);
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.AddFailed") + result.Message);
            }
        }

        /// <summary>
        /// 添加 附件
        /// </summary>
        private void AddEnclosure()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog file = new Microsoft.Win32.OpenFileDialog();
                // A cancelled dialog returns false and uploads nothing.
                if ((bool)file.ShowDialog())
                {
                    var fileName = file.FileName;
                    addFile(fileName);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 拖拽添加附件
        /// </summary>
        private void AddFileByDragEnter(ExCommandParameter p)
        {
            try
            {
                // Sets the Copy effect and uploads every non-blank dropped path. Each file is
                // uploaded separately, so one failure stops the files after it through the catch.
                DragEventArgs eInset = (p.EventArgs as DragEventArgs);
                eInset.Effects = DragDropEffects.Copy;
                // The command parameter must carry DragEventArgs; GetData returns the dropped file
                // paths as a string array.
                string[] files = (string[])eInset.Data.GetData(DataFormats.FileDrop, true);
                if (files == null || files.Length == 0)
                {
                    return;
                }
                string firstFile = files[0];
                foreach (var item in files)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        addFile(item);
                    }
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 粘贴文件
        /// </summary>
        private void AddFileByCtrlV()
        {
            try
            {
                // Uploads every non-blank path on the clipboard's file drop list, one by one.
                if (System.Windows.Clipboard.GetFileDropList().Count > 0)
                {
                    foreach (string filename in System.Windows.Clipboard.GetFileDropList())
                    {
                        if (!string.IsNullOrWhiteSpace(filename))
                        {
                            addFile(filename);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        private void DelEnclosure()
        {
            try
            {
                if (EnclosureData == null || EnclosureData.Rows.Count == 0)
                {
                    return;
                }
                // Collects the IDs of the ticked rows. bool.Parse needs IsSelected to read "True"
                // or "False", and rows added this session have an empty ID.
                List<string> delIds = EnclosureData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (delIds.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Enclosure"),
                        Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> ids = new List<object>();
                        foreach (string id in delIds)
                        {
                            // Blank IDs (uploads not yet saved) are skipped, so only stored
                            // attachments are sent for deletion.
                            if (id != null && !string.IsNullOrWhiteSpace(id.ToString()))
                            {
                                Dictionary<string, long> idm = new Dictionary<string, long>();
                                idm.Add("id", long.Parse(id.ToString()));
                                ids.Add(idm);
                            }
                        }
                        string jsonStr = JsonConvert.SerializeObject(ids);
                        var result = DataRequest.Post<int?>("/order/attachment/delete", jsonStr, 300000);

                        // Ticked rows are removed locally whatever the server answers; only the
                        // success message depends on the status.
                        DeleteFile();
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message);
            }
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        private void DeleteFile()
        {
            // Collects first and removes afterwards, so the row collection is not changed while it
            // is being enumerated.
            List<DataRow> delList = new List<DataRow>();
            foreach (DataRow dataRow in EnclosureData.Rows)
            {
                if (dataRow["IsSelected"].Equals("True"))
                {
                    delList.Add(dataRow);
                }
            }
            foreach (DataRow dataRow in delList)
            {
                EnclosureData.Rows.Remove(dataRow);
            }
        }

        /// <summary>
        /// 实现文件下载
        /// </summary>
        private void DownloadEnclosure()
        {
            try
            {
                if (EnclosureRow == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Only saved attachments with an ID can be downloaded.
                long? id = Converter.Convert<long?>(EnclosureRow["ID"]);
                if (id == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                string setPath = Converter.Convert<string>(EnclosureRow["PATH_S"]);
                string fileName = Converter.Convert<string>(EnclosureRow["NAME"]);
                // The name is split at its first dot, so "a.b.pdf" gives "a" and ".b.pdf". A name
                // without a dot makes Substring throw, which the catch reports.
                string ex = fileName.Substring(fileName.IndexOf("."));
                string name = fileName.Substring(0, fileName.IndexOf("."));
                System.Windows.Forms.SaveFileDialog file = new System.Windows.Forms.SaveFileDialog();
                file.RestoreDirectory = true;
                // The suggested file name adds the current day in yyyyMMdd form: "invoice.pdf"
                // becomes "invoice-" plus that day's yyyyMMdd digits plus ".pdf".
                file.FileName = name + "-" + DateTime.Now.ToString("yyyyMMdd") + ex;
                if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    byte[] data = File2Bytes(setPath);
                    // An existing target is deleted first, then the file is fetched from PATH_S
                    // into the chosen path.
                    if (File.Exists(file.FileName))
                    {
                        File.Delete(file.FileName);
                    }
                    WebClient web = new WebClient();
                    // WebClient downloads synchronously, so the UI waits until the file is
                    // written.
                    web.DownloadFile(setPath, file.FileName);
                 
                    if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Opens the downloaded file with the program associated with its type.
                        System.Diagnostics.Process.Start(file.FileName);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #endregion ///附件处理///

        /// <summary>
        /// Fills the sender fields from the client record. It reads the ClientId property rather
        /// than the parameter, and does nothing while ClientId is null.
        /// </summary>
        private void GetRecipientInformation(int? clientId)
        {
            if (ClientId == null)
            {
                return;
            }
            string sql = $@"SELECT U.ID,
                           U.NAME,
                           U.SENDER_NAME,
                           U.SENDER_COUNTRY,
                           U.SENDER_PROVINCE,
                           U.SENDER_CITY,
                           U.SENDER_ADDRESS,
                           U.SENDER_POSTCODE,
                           U.SENDER_SMS,
                           U.SENDER_PHONE,
                            U.EMAIL
                      FROM T_CLIENT U where U.ID={ClientId}";
            var map = DataRequest.QueryDictionary(sql);
            // Every sender field is overwritten, with null for empty columns.
            SenderName = Converter.Convert<string>(map["SENDER_NAME"] == null ? null : map["SENDER_NAME"]);
            SenderAddress = Converter.Convert<string>(map["SENDER_ADDRESS"] == null ? null : map["SENDER_ADDRESS"]);
            SenderEmail = Converter.Convert<string>(map["EMAIL"] == null ? null : map["EMAIL"]);
            // The phone comes from the SENDER_SMS column, not from SENDER_PHONE.
            SenderContactPhone = Converter.Convert<string>(map["SENDER_SMS"] == null ? null : map["SENDER_SMS"]);
            // SenderUnit takes the same SENDER_NAME value as SenderName.
            SenderUnit = Converter.Convert<string>(map["SENDER_NAME"] == null ? null : map["SENDER_NAME"]);
        }

        /// <summary>
        /// 导出称重信息
        /// </summary>
        private void ExportPackingListWeight()
        {
            // Exports the box grid, actual values first and then forecast values, with translated
            // headers.
            List<Common.Export.ExcelGridTextColumn> columns = new List<Common.Export.ExcelGridTextColumn>();
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.BoxNum"), "PACKING_NO"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RealWeight2"), "ACTUAL_WEIGHT"));

            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Length2"), "ACTUAL_LENGTH"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Width2"), "ACTUAL_WIDTH"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Height2"), "ACTUAL_HEIGHT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.PreWeight2"), "WEIGHT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Length1"), "LENGTH"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Width1"), "WIDTH"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Height1"), "HEIGHT"));
            // The flag columns are shown through the Public enum texts, and status through the
            // PackingList status texts.
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.IsCharged"), "IS_CHARGED", (value) =>
            {
                return ResourceUtils.Enum("Public", value);
            }));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.IsMagnetic"), "IS_MAGNETIC", (value) =>
            {
                return ResourceUtils.Enum("Public", value);
            }));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.IsDangerous"), "IS_DANGEROUS", (value) =>
            {
                return ResourceUtils.Enum("Public", value);
            }));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (value) =>
            {
                return ResourceUtils.Status("PackingList", value);
            }));
            // Exports all rows of ItemBoxsData, whichever rows are ticked.
            ExportUtils.ToExcel(ItemBoxsData, columns, Language.Get("Lang.BoxsInf"));
        }

        /// <summary>
        /// Matches an unsigned number with an optional fractional part: "3", "3.25" pass; "-3",
        /// ".5" and "3." fail.
        /// </summary>
        private static Regex REGEX_NUM = new Regex("^\\d+(\\.\\d+)?$");
        /// <summary>
        /// Matches digits only and also matches the empty string.
        /// </summary>
        private static Regex STRVALIDINTEGERPATTERN = new Regex(@"^[0-9]*$");
    }
}
