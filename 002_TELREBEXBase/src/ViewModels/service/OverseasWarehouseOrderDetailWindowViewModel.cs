using Common;
using Common.Export;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Ext;
using TELREBEX.Base.Include;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// Holds all state for one order dialog. A null Id means a new order; a value means an existing
    /// order that Query loads.
    /// </summary>
    class OverseasWarehouseOrderDetailWindowViewModel : NotificationObject
    {
        #region 查看

        /// <summary>
        /// Order fee lines from QueryOrderFeeInfo, including the added IsSelected and
        /// IS_UPDATE_PUBLISHED_FEE columns. Export reads it for the fee tab.
        /// </summary>
        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// The order's TOTAL_AMOUNT, set by QueryOrderFeeInfo. A null column arrives here as 0, not
        /// as null.
        /// </summary>
        private decimal? _amount;

        public decimal? Amount
        {
            get { return _amount; }
            set
            {
                this._amount = value;
                this.RaisePropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Single-row summary from QueryOrderFeeInfo. It holds the order ids and numbers, the two
        /// weights, the country name under DES and the comma-joined goods names.
        /// </summary>
        public Dictionary<string, Object> _dic;
        public Dictionary<string, Object> Dic
        {
            get { return _dic; }
            set
            {
                _dic = value;
                this.RaisePropertyChanged("Dic");
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// Commands bound by the view. Those created in the constructor point at the handlers
        /// below, and the private setters keep the view from replacing them.
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand RemovePackageCommand { get; private set; }

        public DelegateCommand<TabControl> SelectTabControlCommand { get; private set; }

        public DelegateCommand CalculatedBillingWeightCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> AddCommand { get; private set; }
        public DelegateCommand ApplyCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand<Window> UpdateBasicInformationCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddSKULineCommand { get; private set; }
        public DelegateCommand DeleteSKULineCommand { get; private set; }
        public DelegateCommand AddBoxsLineCommand { get; private set; }
        public DelegateCommand DeleteBoxsLineCommand { get; private set; }
        public DelegateCommand DateClickCommand1 { get; private set; }
        public DelegateCommand DateClickCommand2 { get; private set; }
        public DelegateCommand BoxClickCommand { get; private set; }
        public DelegateCommand WaybillNumlickCommand { get; private set; }
        public DelegateCommand DesTypeSelectionChangedCommand { get; private set; }
        public DelegateCommand WarehouseSelectionChangedCommand { get; private set; }
        public DelegateCommand DesSelectionChangedCommand { get; private set; }
        public DelegateCommand AddEnclosureCommand { get; private set; }
        public DelegateCommand DelEnclosureCommand { get; private set; }
        public DelegateCommand DownloadEnclosureCommand { get; private set; }

        public DelegateCommand<ExCommandParameter> FileDragEnterCommand { get; private set; }
        public DelegateCommand CtrlVCommand { get; private set; }

        public DelegateCommand SelectDesCommand { get; private set; }

        public DelegateCommand PackingListExportCommand { get; private set; }

        public DelegateCommand PackingListImportCommand { get; private set; }

        public DelegateCommand DownloadPackingListTemplateCommand { get; private set; }

        public DelegateCommand DownloadPackingListWeightTemplateCommand { get; private set; }

        public DelegateCommand PackingListWeightImportCommand { get; private set; }
        public DelegateCommand SelectWarehousingCodeCommand { get; private set; }
        public DelegateCommand ExpressModelSelectionChangedCommand { get; private set; }

        public DelegateCommand<string> UpdateOrderStatusCommand { get; private set; }
        public DelegateCommand ExportPrePackingListWeightCommand { get; private set; }

        public DelegateCommand ExportCustomListCommand { get; private set; }

        public DelegateCommand ExportPackingListWeightCommand { get; private set; }

        #endregion

        #region 绑定属性

        private decimal? _packageTotalWeight;

        public decimal? PackageTotalWeight
        {
            get { return _packageTotalWeight; }
            set
            {
                _packageTotalWeight = value;
                this.RaisePropertyChanged("PackageTotalWeight");
            }
        }

        /// <summary>
        /// Sum of QUANTITY × VALUE over the forecast cargo lines. QueryPreOrderTotalAmout sets it
        /// on the background worker that Query starts.
        /// </summary>
        private decimal? _preOrderAmount;

        public decimal? PreOrderAmount
        {
            get { return _preOrderAmount; }
            set
            {
                _preOrderAmount = value;
                this.RaisePropertyChanged("PreOrderAmount");
            }
        }

        /// <summary>
        /// Loaded from SCALE_WEIGHT. When that column is null, Query falls back to Weight1.
        /// </summary>
        private decimal? _scaleWeight;
        public decimal? ScaleWeight
        {
            get { return _scaleWeight; }
            set
            {
                _scaleWeight = value;
                this.RaisePropertyChanged("ScaleWeight");
            }
        }

        private decimal? _volumetricWeight;
        public decimal? VolumetricWeight
        {
            get { return _volumetricWeight; }
            set
            {
                _volumetricWeight = value;
                this.RaisePropertyChanged("VolumetricWeight");
            }
        }
        /// <summary>
        /// Starts at 100 in the constructor. Query applies the same default again when the stored
        /// ratio is null.
        /// </summary>
        private decimal? _volumetricWeightRatio;
        public decimal? VolumetricWeightRatio
        {
            get { return _volumetricWeightRatio; }
            set
            {
                _volumetricWeightRatio = value;
                this.RaisePropertyChanged("VolumetricWeightRatio");
            }
        }

        /// <summary>
        /// The volumetric type and mode are loaded by Query from the order row. nomalData does not
        /// send them back.
        /// </summary>
        private int? _volumetricWeightType;
        public int? VolumetricWeightType
        {
            get { return _volumetricWeightType; }
            set
            {
                _volumetricWeightType = value;
                this.RaisePropertyChanged("VolumetricWeightType");
            }
        }
        private int? _volumetricWeightMode;
        public int? VolumetricWeightMode
        {
            get { return _volumetricWeightMode; }
            set
            {
                _volumetricWeightMode = value;
                this.RaisePropertyChanged("VolumetricWeightMode");
            }
        }

        /// <summary>
        /// The only volumetric field that nomalData includes in the save map.
        /// </summary>
        private string _volumetricWeightDescription;
        public string VolumetricWeightDescription
        {
            get { return _volumetricWeightDescription; }
            set
            {
                _volumetricWeightDescription = value;
                this.RaisePropertyChanged("VolumetricWeightDescription");
            }
        }

        /// <summary>
        /// Visibility string for restricted fields. It is VISIBLE by default and COLLAPSED when the
        /// user holds the No_RestrictedField permission.
        /// </summary>
        private string _noDisplayRestrictedField;
        public string NoDisplayRestrictedField
        {
            get { return _noDisplayRestrictedField; }
            set
            {
                _noDisplayRestrictedField = value;
                this.RaisePropertyChanged("NoDisplayRestrictedField");
            }
        }
        /// <summary>
        /// Colour string for the memo tab header. The constructor sets it to black, and
        /// CheckMemoIsEmpty turns it red once a memo is filled.
        /// </summary>
        private string _memoInfoTitleForeground;

        public string MemoInfoTitleForeground
        {
            get { return _memoInfoTitleForeground; }
            set
            {
                _memoInfoTitleForeground = value;
                this.RaisePropertyChanged("MemoInfoTitleForeground");
            }
        }

        /// <summary>
        /// Text of the memo tab header. CheckMemoIsEmpty appends " +n" for n filled memo fields.
        /// </summary>
        private string _memoInfoTitle;

        public string MemoInfoTitle
        {
            get { return _memoInfoTitle; }
            set
            {
                _memoInfoTitle = value;
                this.RaisePropertyChanged("MemoInfoTitle");
            }
        }

        /// <summary>
        /// Colour of the attachment tab header. It is black at start and red after
        /// QueryEnclosureList finds attachments.
        /// </summary>
        private string _enclosureTitleForeground;

        public string EnclosureTitleForeground
        {
            get { return _enclosureTitleForeground; }
            set
            {
                _enclosureTitleForeground = value;
                this.RaisePropertyChanged("EnclosureTitleForeground");
            }
        }

        /// <summary>
        /// Text of the attachment tab header. QueryEnclosureList appends " +n" with the attachment
        /// count. SelectTabControl compares the clicked header against this current value, so the
        /// tab's header has to show exactly this text.
        /// </summary>
        private string _enclosureTitle;

        public string EnclosureTitle
        {
            get { return _enclosureTitle; }
            set
            {
                _enclosureTitle = value;
                this.RaisePropertyChanged("EnclosureTitle");
            }
        }

        /// <summary>
        /// Visibility of the tracking command. It stays COLLAPSED unless the user has the
        /// add-tracking permission, which is checked once in the constructor.
        /// </summary>
        private string _isHiddenOrderTrackCommand;
        public string IsHiddenOrderTrackCommand
        {
            get { return _isHiddenOrderTrackCommand; }
            set
            {
                _isHiddenOrderTrackCommand = value;
                this.RaisePropertyChanged("IsHiddenOrderTrackCommand");
            }
        }

        /// <summary>
        /// Product channels available for ConsigneeDes. DesSelectionChanged replaces this
        /// collection each time the destination changes.
        /// </summary>
        private ObservableCollection<ExpressModel> _expressModels;
        public ObservableCollection<ExpressModel> ExpressModels
        {
            get { return _expressModels; }
            set
            {
                _expressModels = value;
                this.RaisePropertyChanged("ExpressModels");
            }
        }

        #region 可编辑属性
        /// <summary>
        /// Mode flag set by Query: 1 for a new order (Id null), 2 for an existing one.
        /// </summary>
        private int? _isUpdate;

        public int? IsUpdate
        {
            get { return _isUpdate; }
            set
            {
                this._isUpdate = value;
                this.RaisePropertyChanged("IsUpdate");
            }
        }

        /// <summary>
        /// IsPickUp1 and IsPickUp2 form a yes/no pair. Query sets exactly one of them from
        /// IS_PICK_UP, where 1 means IsPickUp1. nomalData sends 1 only when IsPickUp1 is true.
        /// </summary>
        private bool? _isPickUp1;

        public bool? IsPickUp1
        {
            get { return _isPickUp1; }
            set
            {
                this._isPickUp1 = value;
                this.RaisePropertyChanged("IsPickUp1");
            }
        }

        private bool? _isPickUp2;

        public bool? IsPickUp2
        {
            get { return _isPickUp2; }
            set
            {
                this._isPickUp2 = value;
                this.RaisePropertyChanged("IsPickUp2");
            }
        }

        /// <summary>
        /// BuyInsurance1 and BuyInsurance2 are the insured/not-insured pair. Query sets one from
        /// IS_INSURED, and nomalData sends isInsured as 1 only when BuyInsurance1 is true.
        /// </summary>
        private bool? _buyInsurance1;

        public bool? BuyInsurance1
        {
            get { return _buyInsurance1; }
            set
            {
                this._buyInsurance1 = value;
                this.RaisePropertyChanged("BuyInsurance1");
            }
        }

        private bool? _buyInsurance2;

        public bool? BuyInsurance2
        {
            get { return _buyInsurance2; }
            set
            {
                this._buyInsurance2 = value;
                this.RaisePropertyChanged("BuyInsurance2");
            }
        }

        /// <summary>
        /// Client of the order. The Client command sets it from ClientSelectWindow, and Add refuses
        /// to save without it.
        /// </summary>
        private int? _clientId;

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                this._clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        /// <summary>
        /// Display name shown next to ClientId. Query takes it from the joined T_CLIENT row, and
        /// Client takes it from the picker.
        /// </summary>
        private string _clientName;

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                this._clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        private string _site;

        /// <summary>
        /// Loaded from DEPARTURE, the same column as StartStation. Only StartStation is sent back,
        /// as departure.
        /// </summary>
        public string Site
        {
            get { return _site; }
            set
            {
                _site = value;
                this.RaisePropertyChanged("Site");
            }
        }

        //装箱单  之前的BoxsNum ，编辑之前的Items
        private String _beforeBoxNum;
        /// <summary>
        /// Box number of the actual packing list that was shown before editing. It is declared next
        /// to BeforePreBoxNum; the handlers here only read and write the forecast one.
        /// </summary>
        public String BeforeBoxNum
        {
            get { return _beforeBoxNum; }
            set
            {
                _beforeBoxNum = value;
                this.RaisePropertyChanged("BeforeBoxNum");
            }
        }

        //预报箱单   编辑之前的箱子箱号

        private String _beforePreBoxNum;
        /// <summary>
        /// Box number of the forecast SKU table that saveOldSkuItems2 last stored in SkuPreMap.
        /// </summary>
        public String BeforePreBoxNum
        {
            get { return _beforePreBoxNum; }
            set
            {
                _beforePreBoxNum = value;
                this.RaisePropertyChanged("BeforePreBoxNum");
            }
        }

        private Int64? _id;

        /// <summary>
        /// Order id, or null for a new order. Most loaders substitute 0 for a null Id when they
        /// build their queries.
        /// </summary>
        public Int64? Id
        {
            get { return _id; }
            set
            {
                this._id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private DateTime? _checkInBeginDate;

        /// <summary>
        /// Loaded from CREATE_DATE. DateClickCommand1 sets it to the current time.
        /// </summary>
        public DateTime? CheckInBeginDate
        {
            get { return _checkInBeginDate; }
            set
            {
                _checkInBeginDate = value;
                this.RaisePropertyChanged("CheckInBeginDate");
            }
        }

        private string _waybillNumber;

        /// <summary>
        /// Waybill number, which WaybillNumlick can fetch from the server. ParsingBasicInformation
        /// only fills it when it is still null.
        /// </summary>
        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                this._waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
        }

        private string _telrebexNum;

        public string TelrebexNum
        {
            get { return _telrebexNum; }
            set
            {
                this._telrebexNum = value;
                this.RaisePropertyChanged("TelrebexNum");
            }
        }

        private string _telrebexWarehousingCode;

        /// <summary>
        /// Warehouse code that the user typed or chose. It keys WarehouseDic and is the filter text
        /// for SelectWarehousingCode.
        /// </summary>
        public string TelrebexWarehousingCode
        {
            get { return _telrebexWarehousingCode; }
            set
            {
                this._telrebexWarehousingCode = value;
                this.RaisePropertyChanged("TelrebexWarehousingCode");
            }
        }

        private Dictionary<string, Object> _warehouseDic;

        /// <summary>
        /// Warehouse objects keyed by Code, rebuilt by the two warehouse queries.
        /// WarehouseSelectionChanged reads it to fill the consignee address.
        /// </summary>
        public Dictionary<string, Object> WarehouseDic
        {
            get { return _warehouseDic; }
            set
            {
                _warehouseDic = value;
                this.RaisePropertyChanged("_warehouseDic");
            }
        }

        private string _productChannelCode;

        /// <summary>
        /// Selected product channel code. Query loads it from EXPRESS_MODEL_CODE after
        /// DesSelectionChanged has filled ExpressModels.
        /// </summary>
        public string ProductChannelCode
        {
            get { return _productChannelCode; }
            set
            {
                _productChannelCode = value;
                this.RaisePropertyChanged("ProductChannelCode");
            }
        }

        private string _referenceNo;

        public string ReferenceNo
        {
            get { return _referenceNo; }
            set
            {
                _referenceNo = value;
                this.RaisePropertyChanged("ReferenceNo");
            }
        }

        private DateTime? _checkInDate;

        /// <summary>
        /// Loaded from STORAGE_DATE. nomalData sends it as storageDate only when it is set, and
        /// DateClickCommand2 sets it to the current time.
        /// </summary>
        public DateTime? CheckInDate
        {
            get { return _checkInDate; }
            set
            {
                _checkInDate = value;
                this.RaisePropertyChanged("CheckInDate");
            }
        }

        private DateTime? _outDate;

        /// <summary>
        /// Loaded from OUT_DATE. nomalData sends it as outDate only when it is set.
        /// </summary>
        public DateTime? OutDate
        {
            get { return _outDate; }
            set
            {
                _outDate = value;
                this.RaisePropertyChanged("OutDate");
            }
        }

        private string _startStation;

        public string StartStation
        {
            get { return _startStation; }
            set
            {
                _startStation = value;
                this.RaisePropertyChanged("StartStation");
            }
        }

        private int? _orderStatus;

        /// <summary>
        /// Order status from the STATUS column. It is shown only and is not part of the save map.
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

        private int? _pieces1;

        /// <summary>
        /// Pieces1 holds ACTUAL_PIECES and is sent as actualPieces. Pieces2 holds the forecast
        /// PIECES and is sent as pieces. Add requires Pieces2.
        /// </summary>
        public int? Pieces1
        {
            get { return _pieces1; }
            set
            {
                this._pieces1 = value;
                this.RaisePropertyChanged("Pieces1");
            }
        }

        private int? _pieces2;

        public int? Pieces2
        {
            get { return _pieces2; }
            set
            {
                this._pieces2 = value;
                this.RaisePropertyChanged("Pieces2");
            }
        }

        private decimal? _weight1;

        /// <summary>
        /// Weight1, Length1, Width1 and Height1 hold the ACTUAL_* measures. The *2 properties hold
        /// the forecast WEIGHT, LENGTH, WIDTH and HEIGHT.
        /// </summary>
        public decimal? Weight1
        {
            get { return _weight1; }
            set
            {
                this._weight1 = value;
                this.RaisePropertyChanged("Weight1");
            }
        }

        private decimal? _weight2;

        public decimal? Weight2
        {
            get { return _weight2; }
            set
            {
                this._weight2 = value;
                this.RaisePropertyChanged("Weight2");
            }
        }

        private decimal? _realOrderVolume;

        /// <summary>
        /// Loaded from ACTUAL_VOLUME. packgeData later overwrites it with the summed package volume
        /// when packages exist.
        /// </summary>
        public decimal? RealOrderVolume
        {
            get { return _realOrderVolume; }
            set
            {
                this._realOrderVolume = value;
                this.RaisePropertyChanged("RealOrderVolume");
            }
        }

        private decimal? _length1;

        public decimal? Length1
        {
            get { return _length1; }
            set
            {
                this._length1 = value;
                this.RaisePropertyChanged("Length1");
            }
        }

        private decimal? _width1;

        public decimal? Width1
        {
            get { return _width1; }
            set
            {
                this._width1 = value;
                this.RaisePropertyChanged("Width1");
            }
        }

        private decimal? _height1;

        public decimal? Height1
        {
            get { return _height1; }
            set
            {
                this._height1 = value;
                this.RaisePropertyChanged("Height1");
            }
        }

        private decimal? _preOrderVolume;

        /// <summary>
        /// Sent as volume by nomalData. Query does not read the VOLUME column into it.
        /// </summary>
        public decimal? PreOrderVolume
        {
            get { return _preOrderVolume; }
            set
            {
                this._preOrderVolume = value;
                this.RaisePropertyChanged("PreOrderVolume");
            }
        }

        private decimal? _length2;

        public decimal? Length2
        {
            get { return _length2; }
            set
            {
                this._length2 = value;
                this.RaisePropertyChanged("Length2");
            }
        }

        private decimal? _width2;

        public decimal? Width2
        {
            get { return _width2; }
            set
            {
                this._width2 = value;
                this.RaisePropertyChanged("Width2");
            }
        }

        private decimal? _height2;

        public decimal? Height2
        {
            get { return _height2; }
            set
            {
                this._height2 = value;
                this.RaisePropertyChanged("Height2");
            }
        }

        private ObservableCollection<Warehouse> _saveDataWarehouse;

        /// <summary>
        /// Unfiltered warehouse list for the current destination. The warehouse queries point it at
        /// the same collection they build into WarehousingList. SelectWarehousingCode restores
        /// WarehousingList from it when the filter is blank.
        /// </summary>
        public ObservableCollection<Warehouse> SaveDataWarehouse
        {
            get { return _saveDataWarehouse; }
            set
            {
                _saveDataWarehouse = value;
                this.RaisePropertyChanged("SaveDataWarehouse");
            }
        }

        private ObservableCollection<Warehouse> _warehousingList;

        /// <summary>
        /// Warehouses shown in the drop-down. This is either the full list or a filtered copy made
        /// by SelectWarehousingCode.
        /// </summary>
        public ObservableCollection<Warehouse> WarehousingList
        {
            get { return _warehousingList; }
            set
            {
                _warehousingList = value;
                this.RaisePropertyChanged("WarehousingList");
            }
        }

        private ObservableCollection<GoodType> _goodsTypeList;

        /// <summary>
        /// Checkbox items for goods types. Each Code is a single bit, and GoodsType stores the sum
        /// of the ticked codes; see ConverGoodsType.
        /// </summary>
        public ObservableCollection<GoodType> GoodsTypeList
        {
            get { return _goodsTypeList; }
            set
            {
                _goodsTypeList = value;
                this.RaisePropertyChanged("GoodsTypeList");
            }
        }

        private Nullable<int> _goodsType;

        /// <summary>
        /// Bit sum of the ticked goods types. It is loaded from ITEM_TYPE and sent as itemType.
        /// </summary>
        public Nullable<int> GoodsType
        {
            get { return _goodsType; }
            set
            {
                _goodsType = value;
                this.RaisePropertyChanged("GoodsType");
            }
        }

        private ObservableCollection<SpecialProduct> _specialProductsList;

        /// <summary>
        /// Checkbox items for special goods. The bit scheme is the same as for goods types, and
        /// SpecialProducts stores the sum.
        /// </summary>
        public ObservableCollection<SpecialProduct> SpecialProductsList
        {
            get { return this._specialProductsList; }
            set
            {
                this._specialProductsList = value;
                this.RaisePropertyChanged("SpecialProductsList");
            }
        }

        private Nullable<int> _specialProducts;
        /// <summary>
        /// Bit sum of the ticked special goods. It is loaded from SPECIAL_GOODS and sent as
        /// specialGoods.
        /// </summary>
        public Nullable<int> SpecialProducts
        {
            get { return _specialProducts; }
            set
            {
                this._specialProducts = value;
                this.RaisePropertyChanged("SpecialProducts");
            }
        }

        private Nullable<int> _isIncludeTax;

        /// <summary>
        /// Stored tax flag. ConverIsIncludeTax maps 1 to IsIncludeTax1 and any other value to
        /// IsIncludeTax2, and UnConverIsIncludeTax maps the radios back.
        /// </summary>
        public Nullable<int> IsIncludeTax
        {
            get { return _isIncludeTax; }
            set
            {
                _isIncludeTax = value;
                this.RaisePropertyChanged("IsIncludeTax");
            }
        }

        private bool _isIncludeTax1;

        public bool IsIncludeTax1
        {
            // The getter changes other state. Whenever the binding reads a true value, it sets
            // IsIncludeTax to 1, ticks DeliveryClause1 and disables DeliveryClause2. The setter
            // only stores and notifies, so these effects happen on the read that the notification
            // triggers.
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
                this.RaisePropertyChanged("IsIncludeTax1");
            }
        }


        private bool _isIncludeTax2;

        public bool IsIncludeTax2
        {
            // On a true read this getter sets IsIncludeTax to 2, ticks DeliveryClause2 and enables
            // both delivery-term radios.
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
                this.RaisePropertyChanged("IsIncludeTax2");
            }
        }

        private string _deliveryClause;

        /// <summary>
        /// Delivery term sent as terms. It holds the code chosen through DeliveryClause1 or
        /// DeliveryClause2.
        /// </summary>
        public string DeliveryClause
        {
            get { return _deliveryClause; }
            set
            {
                _deliveryClause = value;
                this.RaisePropertyChanged("DeliveryClause");
            }
        }

        private bool _deliveryClause1;

        public bool DeliveryClause1
        {
            // Reading a true value writes "DDP" into DeliveryClause, so the string follows the
            // radio as soon as the view reads it again.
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
                this.RaisePropertyChanged("DeliveryClause1");
            }
        }

        private bool _deliveryClause2;

        public bool DeliveryClause2
        {
            // Reading a true value writes "DDU" into DeliveryClause, mirroring DeliveryClause1.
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
                this.RaisePropertyChanged("DeliveryClause2");
            }
        }

        private bool _deliveryClause1IsEnabled = true;

        /// <summary>
        /// Enable flags for the two delivery-term radios. The tax radios' getters switch them; only
        /// the first starts enabled.
        /// </summary>
        public bool DeliveryClause1IsEnabled
        {
            get { return _deliveryClause1IsEnabled; }
            set
            {
                _deliveryClause1IsEnabled = value;
                this.RaisePropertyChanged("DeliveryClause1IsEnabled");
            }
        }

        private bool _deliveryClause2IsEnabled;

        public bool DeliveryClause2IsEnabled
        {
            get { return _deliveryClause2IsEnabled; }
            set
            {
                _deliveryClause2IsEnabled = value;
                this.RaisePropertyChanged("DeliveryClause2IsEnabled");
            }
        }

        private int? _isInsured;

        public int? IsInsured
        {
            get { return _isInsured; }
            set
            {
                _isInsured = value;
                this.RaisePropertyChanged("IsInsured");
            }
        }

        private int? _isDeclareCustoms;

        /// <summary>
        /// Stored customs flag. Add requires it to be non-null, and ConverIsDeclareCustoms and
        /// UnConverIsDeclareCustoms translate it to and from the radio pair.
        /// </summary>
        public int? IsDeclareCustoms
        {
            get { return _isDeclareCustoms; }
            set
            {
                this._isDeclareCustoms = value;
                this.RaisePropertyChanged("IsDeclareCustoms");
            }
        }

        private string _customsNumber;

        public string CustomsNumber
        {
            get { return _customsNumber; }
            set
            {
                this._customsNumber = value;
                this.RaisePropertyChanged("CustomsNumber");
            }
        }

        private string _isShowCustomsNumber = "Collapsed";

        /// <summary>
        /// Visibility string for the customs-number field. IsDeclareCustoms1's getter drives it,
        /// and Query collapses it for a new order.
        /// </summary>
        public string IsShowCustomsNumber
        {
            get { return _isShowCustomsNumber; }
            set
            {
                _isShowCustomsNumber = value;
                this.RaisePropertyChanged("IsShowCustomsNumber");
            }
        }

        private bool _isDeclareCustoms1;

        public bool IsDeclareCustoms1
        {
            // Every read changes other state. A true value sets IsDeclareCustoms to 1 and shows
            // the customs-number field. A false value clears CustomsNumber and hides the field, so
            // any number entered while this radio is off is blanked on the next read.
            get
            {
                if (_isDeclareCustoms1)
                {
                    IsDeclareCustoms = 1;
                    IsShowCustomsNumber = "Visible";
                }
                else { CustomsNumber = ""; IsShowCustomsNumber = "Collapsed"; }
                return _isDeclareCustoms1;
            }
            set
            {
                this._isDeclareCustoms1 = value;
                this.RaisePropertyChanged("IsDeclareCustoms1");
            }
        }


        private bool _isDeclareCustoms2;

        public bool IsDeclareCustoms2
        {
            // On a true read this getter sets IsDeclareCustoms to 2.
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
                this._isDeclareCustoms2 = value;
                RaisePropertyChanged("IsDeclareCustoms2");
            }
        }

        private string _memo;

        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }

        private string _consigneeDes;

        /// <summary>
        /// Destination country code. It drives DesSelectionChanged, which loads product channels,
        /// and DesTypeSelectionChanged, which loads warehouse lists.
        /// </summary>
        public string ConsigneeDes
        {
            get { return _consigneeDes; }
            set
            {
                _consigneeDes = value;
                this.RaisePropertyChanged("ConsigneeDes");
            }
        }

        private Nullable<int> _consigneeDesType;

        /// <summary>
        /// Destination kind. 1 loads Amazon warehouses and 2 loads overseas warehouses. Any other
        /// value clears the consignee fields; see DesTypeSelectionChanged.
        /// </summary>
        public Nullable<int> ConsigneeDesType
        {
            get { return _consigneeDesType; }
            set
            {
                _consigneeDesType = value;
                this.RaisePropertyChanged("ConsigneeDesType");
            }
        }

        private string _consigneeCompanyNameOrPerson;

        /// <summary>
        /// The consignee fields below are filled by Query, by WarehouseSelectionChanged from the
        /// chosen warehouse, or by ParsingBasicInformation. ReceiverData sends them under receiver*
        /// keys.
        /// </summary>
        public string ConsigneeCompanyNameOrPerson
        {
            get { return _consigneeCompanyNameOrPerson; }
            set
            {
                this._consigneeCompanyNameOrPerson = value;
                this.RaisePropertyChanged("ConsigneeCompanyNameOrPerson");
            }
        }

        private string _consigneeProvince;

        public string ConsigneeProvince
        {
            get { return _consigneeProvince; }
            set
            {
                this._consigneeProvince = value;
                this.RaisePropertyChanged("ConsigneeProvince");
            }
        }

        private string _consigneeContactsUser;

        public string ConsigneeContactsUser
        {
            get { return _consigneeContactsUser; }
            set
            {
                this._consigneeContactsUser = value;
                this.RaisePropertyChanged("ConsigneeContactsUser");
            }
        }

        private string _consigneeCity;

        public string ConsigneeCity
        {
            get { return _consigneeCity; }
            set
            {
                this._consigneeCity = value;
                this.RaisePropertyChanged("ConsigneeCity");
            }
        }

        private string _consigneeContactPhone;

        public string ConsigneeContactPhone
        {
            get { return _consigneeContactPhone; }
            set
            {
                this._consigneeContactPhone = value;
                this.RaisePropertyChanged("ConsigneeContactPhone");
            }
        }

        private string _consigneeZipcode;

        public string ConsigneeZipcode
        {
            get { return _consigneeZipcode; }
            set
            {
                _consigneeZipcode = value;
                this.RaisePropertyChanged("ConsigneeZipcode");
            }
        }

        private string _consigneeAddress;

        public string ConsigneeAddress
        {
            get { return _consigneeAddress; }
            set
            {
                _consigneeAddress = value;
                this.RaisePropertyChanged("ConsigneeAddress");
            }
        }

        private string _senderName;

        /// <summary>
        /// The sender fields are filled by Query or by GetRecipientInformation after a client is
        /// picked. SenderData sends them under sender* keys.
        /// </summary>
        public string SenderName
        {
            get { return _senderName; }
            set
            {
                this._senderName = value;
                this.RaisePropertyChanged("SenderName");
            }
        }

        //发件人公司
        private string _senderUnit;
        public string SenderUnit
        {
            get { return _senderUnit; }
            set
            {
                _senderUnit = value;
                this.RaisePropertyChanged("SenderUnit");
            }
        }

        private string _senderEmail;

        public string SenderEmail
        {
            get { return _senderEmail; }
            set
            {
                _senderEmail = value;
                this.RaisePropertyChanged("SenderEmail");
            }
        }

        private string _senderContactPhone;

        public string SenderContactPhone
        {
            get { return _senderContactPhone; }
            set
            {
                _senderContactPhone = value;
                this.RaisePropertyChanged("SenderContactPhone");
            }
        }

        private string _senderZipcode;

        public string SenderZipcode
        {
            get { return _senderZipcode; }
            set
            {
                this._senderZipcode = value;
                this.RaisePropertyChanged("SenderZipcode");
            }
        }

        private string _senderAddress;

        public string SenderAddress
        {
            get { return _senderAddress; }
            set
            {
                _senderAddress = value;
                this.RaisePropertyChanged("SenderAddress");
            }
        }

        private DataTable _packageDataTable;

        /// <summary>
        /// Package rows from packgeData plus one appended summary row whose CREATE_DATE holds a
        /// marker text. Code that walks these rows either skips that marker or treats the last row
        /// as the total.
        /// </summary>
        public DataTable PackageDataTable
        {
            get { return _packageDataTable; }
            set
            {
                _packageDataTable = value;
                this.RaisePropertyChanged("PackageDataTable");
            }
        }

        private DataTable _packageItemTable;

        /// <summary>
        /// Detail lines of the selected package only. The PackageRow setter rebuilds this table.
        /// </summary>
        public DataTable PackageItemTable
        {
            get { return _packageItemTable; }
            set
            {
                _packageItemTable = value;
                this.RaisePropertyChanged("PackageItemTable");
            }
        }

        private DataTable _packageSaveItemTable;

        /// <summary>
        /// All package detail lines of the order, loaded once by packgeData. PackageRow filters
        /// them per package.
        /// </summary>
        public DataTable PackageSaveItemTable
        {
            get { return _packageSaveItemTable; }
            set
            {
                _packageSaveItemTable = value;
                this.RaisePropertyChanged("PackageSaveItemTable");
            }
        }

        private DataRowView _packageRow;

        public DataRowView PackageRow
        {
            get { return _packageRow; }
            set
            {
                this._packageRow = value;

                // Filters the cached detail lines by PACKAGE_ID instead of querying again. Clone
                // copies only the schema and ItemArray copies the values, so the grid binds to a
                // separate table and never edits the cache. For example, a package whose ID is 7
                // uses the filter PACKAGE_ID='7'. Nothing is filtered until packgeData has loaded
                // the cache.
                if (_packageRow != null && PackageSaveItemTable != null)
                {
                    var filter = string.Format("PACKAGE_ID='{0}'", _packageRow["ID"].ToString());
                    DataRow[] rows = PackageSaveItemTable.Select(filter);
                    PackageItemTable = PackageSaveItemTable.Clone();
                    foreach (var row in rows)
                    {
                        PackageItemTable.Rows.Add(row.ItemArray);
                    }
                }

                this.RaisePropertyChanged("PackageRow");
            }
        }

        private Dictionary<string, Object> _packageDic;

        /// <summary>
        /// Package totals (WEIGHT, VOLUME, VOLUME_WEIGHT, BILLING_WEIGHT) kept beside the summary
        /// row. packgeData creates the dictionary on first use.
        /// </summary>
        public Dictionary<string, Object> PackageDic
        {
            get { return _packageDic; }
            set
            {
                this._packageDic = value;
                this.RaisePropertyChanged("PackageDic");
            }
        }

        private DataRowView _packageItemRow;

        public DataRowView PackageItemRow
        {
            get { return _packageItemRow; }
            set
            {
                this._packageItemRow = value;
                this.RaisePropertyChanged("PackageItemRow");
            }
        }

        private DataTable _itemBoxsData;

        /// <summary>
        /// Actual packing-list boxes from queryBoxItem, excluding status 0. The computed VOLUME,
        /// VOLUME_WEIGHT and BILLING_WEIGHT columns come from the SQL.
        /// </summary>
        public DataTable ItemBoxsData
        {
            get { return _itemBoxsData; }
            set
            {
                _itemBoxsData = value;
                this.RaisePropertyChanged("ItemBoxsData");
            }
        }

        //装箱单
        private DataTable _itemSkuData;

        /// <summary>
        /// Cargo lines of the selected box only. The BoxRow setter and queryBoxItem rebuild it from
        /// ItemSaveSkuData.
        /// </summary>
        public DataTable ItemSkuData
        {
            get { return _itemSkuData; }
            set
            {
                this._itemSkuData = value;
                this.RaisePropertyChanged("ItemSkuData");
            }
        }

        //装箱单（用于保存对应箱子的SKU）
        private DataTable _itemSaveSkuData;

        public DataTable ItemSaveSkuData
        {
            get { return _itemSaveSkuData; }
            set
            {
                _itemSaveSkuData = value;
                this.RaisePropertyChanged("ItemSaveSkuData");
            }
        }

        private DataRowView _boxRow;

        public DataRowView BoxRow
        {
            get { return _boxRow; }
            set
            {
                this._boxRow = value;
                // Uses the same pattern as PackageRow. The cached lines are filtered by
                // packing_list_id, copied into a fresh clone, and the clone is bound. Nothing
                // happens until queryBoxItem has loaded ItemSaveSkuData.
                if (_boxRow != null && ItemSaveSkuData != null)
                {
                    var filter = string.Format("packing_list_id='{0}'", _boxRow["ID"].ToString());
                    DataRow[] rows = ItemSaveSkuData.Select(filter);
                    ItemSkuData = ItemSaveSkuData.Clone();
                    foreach (var row in rows)
                    {
                        ItemSkuData.Rows.Add(row.ItemArray);
                    }
                }

                this.RaisePropertyChanged("BoxRow");
            }
        }

        private decimal? _orderAmount;

        public decimal? OrderAmount
        {
            get { return _orderAmount; }
            set
            {
                _orderAmount = value;
                this.RaisePropertyChanged("OrderAmount");
            }
        }

        private DataTable _itemPreBoxsData;

        /// <summary>
        /// Forecast boxes from queryPreBoxItem. The SQL defaults STATUS to 1 and the three goods
        /// flags to 0.
        /// </summary>
        public DataTable ItemPreBoxsData
        {
            get { return _itemPreBoxsData; }
            set
            {
                _itemPreBoxsData = value;
                this.RaisePropertyChanged("ItemPreBoxsData");
            }
        }

        private DataRowView _preBoxRow;

        /// <summary>
        /// Selected forecast box. ClickBoxLine2 reads it to switch the SKU grid.
        /// </summary>
        public DataRowView PreBoxRow
        {
            get { return _preBoxRow; }
            set
            {
                this._preBoxRow = value;
                this.RaisePropertyChanged("PreBoxRow");
            }
        }

        private DataTable _itemPreSKUData;

        /// <summary>
        /// SKU lines of the forecast box currently shown. Each table carries BOX_NUM and BOX_STATUS
        /// columns added by queryPreSkuByBoxId.
        /// </summary>
        public DataTable ItemPreSKUData
        {
            get { return _itemPreSKUData; }
            set
            {
                this._itemPreSKUData = value;
                this.RaisePropertyChanged("ItemPreSKUData");
            }
        }

        private DataRowView _preSkuRow;

        public DataRowView PreSkuRow
        {
            get { return _preSkuRow; }
            set
            {
                this._preSkuRow = value;
                this.RaisePropertyChanged("PreSkuRow");
            }
        }

        private DataTable _enclosureData;

        /// <summary>
        /// Attachment rows of the order plus a PATH_S column holding the full download URL. addFile
        /// appends to it, and OrderEnclosureData serialises it for saving.
        /// </summary>
        public DataTable EnclosureData
        {
            get { return _enclosureData; }
            set
            {
                _enclosureData = value;
                this.RaisePropertyChanged("EnclosureData");
            }
        }

        private DataRowView _enclosureRow;

        /// <summary>
        /// Selected attachment row, which DownloadEnclosure reads.
        /// </summary>
        public DataRowView EnclosureRow
        {
            get { return _enclosureRow; }
            set
            {
                this._enclosureRow = value;
                this.RaisePropertyChanged("EnclosureRow");
            }
        }


        /// <summary>
        /// Cache of forecast SKU tables keyed by box number. ClickBoxLine2 reuses tables from here
        /// when switching boxes, so edits to a box's lines survive switching away and back.
        /// </summary>
        public Dictionary<string, DataTable> _skuPreMap;

        public Dictionary<string, DataTable> SkuPreMap
        {
            get { return _skuPreMap; }
            set
            {
                this._skuPreMap = value;
                this.RaisePropertyChanged("SkuPreMap");
            }
        }

        #endregion

        #region 是否编辑属性

        /// <summary>
        /// IsShowAdd, IsShowImport and IsShowModify are visibility strings for the add, import and
        /// modify buttons. All start collapsed, and Query opens them according to mode and
        /// permissions.
        /// </summary>
        private string _isShowAdd = "Collapsed";

        public string IsShowAdd
        {
            get { return _isShowAdd; }
            set
            {
                this._isShowAdd = value;
                this.RaisePropertyChanged("IsShowAdd");
            }
        }

        private string _isShowImport = "Collapsed";

        public string IsShowImport
        {
            get { return _isShowImport; }
            set
            {
                this._isShowImport = value;
                this.RaisePropertyChanged("IsShowImport");
            }
        }

        private string _isShowModify = "Collapsed";

        public string IsShowModify
        {
            get { return _isShowModify; }
            set
            {
                this._isShowModify = value;
                this.RaisePropertyChanged("IsShowModify");
            }
        }

        /// <summary>
        /// Visibility of the export button. Query collapses it and shows it only for an existing
        /// order when the user has the export permission.
        /// </summary>
        public string _isExportCommand;

        public string IsExportCommand
        {
            get { return _isExportCommand; }
            set
            {
                this._isExportCommand = value;
                this.RaisePropertyChanged("IsExportCommand");
            }
        }

        /// <summary>
        /// This flag is compared as text. Query sets "True" for a new order and "False" for an
        /// existing one, and WaybillNumlick refuses to fetch a number while it is "False".
        /// </summary>
        private string _isEnabled = "False";

        public string IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                this._isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }
        #endregion

        #region 辅助属性

        #region DataDes 地区

        private IList<DestinationModel> _dataDes;

        /// <summary>
        /// Destination list shown in the drop-down. SelectDes replaces it with a filtered list and
        /// restores it from SaveDataDes when the filter is blank.
        /// </summary>
        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set
            {
                this._dataDes = value;
                this.RaisePropertyChanged("DataDes");
            }
        }

        private bool _isDropDownOpen = false;

        /// <summary>
        /// Bound to the drop-down's open state. Both filter handlers set it to true after
        /// filtering.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                this._isDropDownOpen = value;
                this.RaisePropertyChanged("IsDropDownOpen");
            }
        }

        private IList<DestinationModel> _saveDataDes = null;

        /// <summary>
        /// Master destination list. It comes from its own ProvideValue call in the constructor, so
        /// filtering DataDes never shrinks it.
        /// </summary>
        public IList<DestinationModel> SaveDataDes
        {
            get
            {
                return _saveDataDes;
            }
            set
            {
                _saveDataDes = value;
                this.RaisePropertyChanged("SaveDataDes");
            }
        }

        private string _des;

        /// <summary>
        /// Filter text typed into the destination box and read by SelectDes.
        /// </summary>
        public string Des
        {
            get
            {
                return _des;
            }
            set
            {
                _des = value;
                this.RaisePropertyChanged("Des");
            }
        }

        #endregion

        #endregion

        #region 操作记录 OperLog

        private DataTable _logListData;

        /// <summary>
        /// Operation-log rows for this order, newest id first, loaded by QueryOperLog. Export
        /// writes them out for the log tab.
        /// </summary>
        public DataTable LogListData
        {
            get { return _logListData; }
            set
            {
                _logListData = value;
                this.RaisePropertyChanged("LogListData");
            }
        }

        private DataRowView _logRow;

        public DataRowView LogRow
        {
            get { return _logRow; }
            set
            {
                this._logRow = value;
                this.RaisePropertyChanged("LogRow");
            }
        }


        #endregion




        #region 是否加急
        private Nullable<int> _deliveryType;

        /// <summary>
        /// Loaded from DELIVERY_TYPE and sent back as deliveryType.
        /// </summary>
        public Nullable<int> DeliveryType
        {
            get { return _deliveryType; }
            set
            {
                _deliveryType = value;
                this.RaisePropertyChanged("DeliveryType");
            }
        }
        #endregion

        #region 备注信息

        private string _memo1;

        /// <summary>
        /// Memo1 to Memo5 are five free memo fields. CheckMemoIsEmpty counts the filled ones into
        /// the tab title, and MemoData sends them on update.
        /// </summary>
        public string Memo1
        {
            get { return _memo1; }
            set
            {
                _memo1 = value;
                this.RaisePropertyChanged("Memo1");
            }
        }

        private string _memo2;

        public string Memo2
        {
            get { return _memo2; }
            set
            {
                _memo2 = value;
                this.RaisePropertyChanged("Memo2");
            }
        }

        private string _memo3;

        public string Memo3
        {
            get { return _memo3; }
            set
            {
                _memo3 = value;
                this.RaisePropertyChanged("Memo3");
            }
        }

        private string _memo4;

        public string Memo4
        {
            get { return _memo4; }
            set
            {
                _memo4 = value;
                this.RaisePropertyChanged("Memo4");
            }
        }

        private string _memo5;

        public string Memo5
        {
            get { return _memo5; }
            set
            {
                _memo5 = value;
                this.RaisePropertyChanged("Memo5");
            }
        }

        private string _telrebexReservationNum;

        /// <summary>
        /// Loaded from RESERVATION_NUM, with null becoming an empty string. It is sent as
        /// reservationNum.
        /// </summary>
        public string TelrebexReservationNum
        {
            get { return _telrebexReservationNum; }
            set
            {
                this._telrebexReservationNum = value;
                this.RaisePropertyChanged("TelrebexReservationNum");
            }
        }


        #endregion

        #region  物流信息

        private Nullable<Int64> _orderTrackingId;

        /// <summary>
        /// Id of the joined T_ORDER_TRACKING row, or null when the order has none. The tracking
        /// fields below come from the same joined row.
        /// </summary>
        public Nullable<Int64> OrderTrackingId
        {
            get { return _orderTrackingId; }
            set
            {
                _orderTrackingId = value;
                this.RaisePropertyChanged("OrderTrackingId");
            }
        }

        private string _serviceProviderName;

        /// <summary>
        /// Loaded from SERVICE_PROVIDER and sent back as serviceProvider.
        /// </summary>
        public string ServiceProviderName
        {
            get { return _serviceProviderName; }
            set
            {
                _serviceProviderName = value;
                this.RaisePropertyChanged("ServiceProviderName");
            }
        }

        private string _trackNumber;

        public string TrackNumber
        {
            get { return _trackNumber; }
            set
            {
                this._trackNumber = value;
                this.RaisePropertyChanged("TrackNumber");
            }
        }

        private string _ladingNum;

        public string LadingNum
        {
            get { return _ladingNum; }
            set
            {
                _ladingNum = value;
                this.RaisePropertyChanged("LadingNum");
            }
        }

        private string _containerNum;

        public string ContainerNum
        {
            get { return _containerNum; }
            set
            {
                _containerNum = value;
                this.RaisePropertyChanged("ContainerNum");
            }
        }

        private string _twoCarrier;

        public string TwoCarrier
        {
            get { return _twoCarrier; }
            set
            {
                _twoCarrier = value;
                this.RaisePropertyChanged("TwoCarrier");
            }
        }

        private string _vessel;

        public string Vessel
        {
            get { return _vessel; }
            set
            {
                _vessel = value;
                this.RaisePropertyChanged("Vessel");
            }
        }

        private string _voyage;

        public string Voyage
        {
            get { return _voyage; }
            set
            {
                _voyage = value;
                this.RaisePropertyChanged("Voyage");
            }
        }

        private string _checkLink;

        public string CheckLink
        {
            get { return _checkLink; }
            set
            {
                _checkLink = value;
                this.RaisePropertyChanged("CheckLink");
            }
        }

        private string _orderTrackingMemo;

        public string OrderTrackingMemo
        {
            get { return _orderTrackingMemo; }
            set
            {
                _orderTrackingMemo = value;
                this.RaisePropertyChanged("OrderTrackingMemo");
            }
        }

        private DateTime? _etd;

        public DateTime? Etd
        {
            get { return _etd; }
            set
            {
                _etd = value;
                this.RaisePropertyChanged("Etd");
            }
        }

        private DateTime? _eta;

        public DateTime? Eta
        {
            get { return _eta; }
            set
            {
                _eta = value;
                this.RaisePropertyChanged("Eta");
            }
        }

        private DateTime? _twoEtd;

        public DateTime? TwoEtd
        {
            get { return _twoEtd; }
            set
            {
                _twoEtd = value;
                this.RaisePropertyChanged("TwoEtd");
            }
        }

        private DateTime? _twoEta;

        public DateTime? TwoEta
        {
            get { return _twoEta; }
            set
            {
                _twoEta = value;
                this.RaisePropertyChanged("TwoEta");
            }
        }

        private DateTime? _pickupDate;

        public DateTime? PickupDate
        {
            get { return _pickupDate; }
            set
            {
                _pickupDate = value;
                this.RaisePropertyChanged("PickupDate");
            }
        }

        private DateTime? _demolitionDate;

        public DateTime? DemolitionDate
        {
            get { return _demolitionDate; }
            set
            {
                _demolitionDate = value;
                this.RaisePropertyChanged("DemolitionDate");
            }
        }

        private DateTime? _deliveryDate;

        public DateTime? DeliveryDate
        {
            get { return _deliveryDate; }
            set
            {
                _deliveryDate = value;
                this.RaisePropertyChanged("DeliveryDate");
            }
        }

        private DataTable _ordertrackingData;

        /// <summary>
        /// Tracking events from T_TRACKING_ITEM, newest TIME first.
        /// </summary>
        public DataTable OrdertrackingData
        {
            get { return _ordertrackingData; }
            set
            {
                _ordertrackingData = value;
                this.RaisePropertyChanged("OrdertrackingData");
            }
        }

        private DataRowView _ordertrackingRow;

        public DataRowView OrdertrackingRow
        {
            get { return _ordertrackingRow; }
            set
            {
                this._ordertrackingRow = value;
                this.RaisePropertyChanged("OrdertrackingRow");
            }
        }

        private DateTime? _pod;

        /// <summary>
        /// Proof-of-delivery date. nomalData always sends the pod key, formatted when set and null
        /// otherwise.
        /// </summary>
        public DateTime? Pod
        {
            get { return _pod; }
            set
            {
                this._pod = value;
                this.RaisePropertyChanged("Pod");
            }
        }

        private string _deliveryExpress;

        public string DeliveryExpress
        {
            get { return _deliveryExpress; }
            set
            {
                _deliveryExpress = value;
                this.RaisePropertyChanged("DeliveryExpress");
            }
        }
        #endregion
        #region 明细计算
        private string _managerName;
        /// <summary>
        /// Loaded from MANAGER_NAME and shown only; it is not part of the save map.
        /// </summary>
        public string ManagerName
        {
            get { return _managerName; }
            set
            {
                _managerName = value;
                this.RaisePropertyChanged("ManagerName");
            }
        }
        private Nullable<decimal> _boxsBillWeight = 0;

        /// <summary>
        /// Running totals over ItemBoxsData. They start at 0, and queryBoxItem adds each box's
        /// value onto them.
        /// </summary>
        public Nullable<decimal> BoxsBillWeight
        {
            get { return _boxsBillWeight; }
            set
            {
                _boxsBillWeight = value;
                this.RaisePropertyChanged("BoxsBillWeight");
            }
        }
        private Nullable<decimal> _boxsActualWeight = 0;

        public Nullable<decimal> BoxsActualWeight
        {
            get { return _boxsActualWeight; }
            set
            {
                _boxsActualWeight = value;
                this.RaisePropertyChanged("BoxsActualWeight");
            }
        }

        private object _selectedItem;
        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                // The selected tab must be a TabItem, because its header text decides what
                // SelectTabControl loads. Any other non-null object makes the as-cast null, and
                // the Header access then throws.
                if (_selectedItem != null)
                {
                    SelectTabControl((_selectedItem as TabItem).Header.ToString());
                }
                this.RaisePropertyChanged("SelectedItem");
            }
        }

        private Nullable<decimal> _boxsVolumetricWeight = 0;

        public Nullable<decimal> BoxsVolumetricWeight
        {
            get { return _boxsVolumetricWeight; }
            set
            {
                _boxsVolumetricWeight = value;
                this.RaisePropertyChanged("BoxsVolumetricWeight");
            }
        }


        #endregion

        #endregion

        #region 构造方法

        /// <summary>
        /// Sets defaults and wires commands but loads no order data. The caller is expected to set
        /// Id and run QueryCommand to fill the window.
        /// </summary>
        public OverseasWarehouseOrderDetailWindowViewModel()
        {
            // Fallback ratio used here and again by Query when the stored ratio is null.
            int defaultVolumetricWeightRatio = 100;

            #region 命令初始化

            // Created once so that ClickBoxLine2 and queryPreSkuByBoxId can always read and write
            // the cache without null checks.
            if (SkuPreMap == null) SkuPreMap = new Dictionary<string, DataTable>();

            NoDisplayRestrictedField = VisibilityModel.VISIBLE;
            IsHiddenOrderTrackCommand = VisibilityModel.COLLAPSED;
            // Permission names are looked up through the language table, so the check is made
            // against the localised permission text.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddTracking")))
            {
                IsHiddenOrderTrackCommand = VisibilityModel.VISIBLE;
            }

            #endregion

            // Each command points at the private handler of the same purpose below. Handlers that
            // take a Window use it to close the dialog through DialogResult.
            RemovePackageCommand = new DelegateCommand(RemovePackage);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand<Window>(Add);
            ApplyCommand = new DelegateCommand(Apply);
            ClientCommand = new DelegateCommand(Client);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            DateClickCommand1 = new DelegateCommand(UpdateDate1);
            DateClickCommand2 = new DelegateCommand(UpdateDate2);
            BoxClickCommand = new DelegateCommand(ClickBoxLine2);
            UpdateBasicInformationCommand = new DelegateCommand<Window>(UpdateInformation);
            WaybillNumlickCommand = new DelegateCommand(WaybillNumlick);
            DesTypeSelectionChangedCommand = new DelegateCommand(DesTypeSelectionChanged);
            WarehouseSelectionChangedCommand = new DelegateCommand(WarehouseSelectionChanged);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);

            #region 运单初始化
            // Fills the checkbox lists before Query runs, because ConverGoodsType and
            // ConverSpecialProducts tick items inside these lists.
            InitGoodsType();
            InitSpecialProductsList();
            #endregion

            #region 尾程承运商
            ExpressModels = new ObservableCollection<ExpressModel>();
            #endregion

            #region 附件
            // Attachments can be added three ways: a file dialog, drag and drop, or Ctrl+V. All
            // three end in addFile.
            AddEnclosureCommand = new DelegateCommand(AddEnclosure);
            DelEnclosureCommand = new DelegateCommand(DelEnclosure);
            DownloadEnclosureCommand = new DelegateCommand(DownloadEnclosure);
            FileDragEnterCommand = new DelegateCommand<ExCommandParameter>(AddFileByDragEnter);
            CtrlVCommand = new DelegateCommand(AddFileByCtrlV);
            #endregion

            // PackingListExportCommand runs Export, which exports the log or fee grid. The last
            // three commands fetch server-built workbooks.
            PackingListExportCommand = new DelegateCommand(Export);
            DownloadPackingListTemplateCommand = new DelegateCommand(DownloadPackingListTemplate);
            SelectDesCommand = new DelegateCommand(SelectDes);
            SelectWarehousingCodeCommand = new DelegateCommand(SelectWarehousingCode);
            ExportPackingListWeightCommand = new DelegateCommand(ExportPackingListWeight);
            ExportPrePackingListWeightCommand = new DelegateCommand(ExportPrePackingListWeight);
            ExportCustomListCommand = new DelegateCommand(ExportCustomList);

            // Two separate calls produce two separate lists. DataDes is the one SelectDes filters,
            // and SaveDataDes is the untouched source.
            DataDes = new Destination().ProvideValue();
            SaveDataDes = new Destination().ProvideValue();

            EnclosureTitle = Language.Get("Lang.EnclosureTitle");
            // ARGB black. CheckMemoIsEmpty and QueryEnclosureList switch these colours to red when
            // their tab has content.
            EnclosureTitleForeground = "#FF000000";
            MemoInfoTitle = Language.Get("Lang.MemoInfo");
            MemoInfoTitleForeground = "#FF000000";
            if (UserPermition.HasPermition("No_RestrictedField")) NoDisplayRestrictedField = VisibilityModel.COLLAPSED;
            VolumetricWeightRatio = defaultVolumetricWeightRatio;

        }

        #endregion


        /// <summary>
        /// Maps the clicked tab's header, compared against localised titles, to the loader for that
        /// tab. Each loader gets 0 in place of a null Id, and a header that matches no title loads
        /// nothing. The forecast packing-list title triggers two loads here: the forecast boxes and
        /// the tracking events.
        /// </summary>
        private void SelectTabControl(String item)
        {
            if (item == Language.Get("Lang.PrePackingList"))
                queryPreBoxItem(Id == null ? 0 : Id);
            if (item == Language.Get("Lang.PackingList"))
                queryBoxItem(Id == null ? 0 : Id);
            if (item == Language.Get("Lang.ApackgeList"))
                packgeData(Id == null ? 0 : Id);
            if (item == Language.Get("Lang.PrePackingList"))
                queryOrderTrackinglist(Id == null ? 0 : Id);
            // The attachment title changes once attachments are counted, so the header is compared
            // against the current EnclosureTitle rather than a fixed resource.
            if (item == EnclosureTitle)
                QueryEnclosureList(Id == null ? 0 : Id);

            if (item == Language.Get("Lang.NewOrderTrackingTitle"))
                queryOrderTrackinglist(Id == null ? 0 : Id);

            if (item == Language.Get("Lang.OrderFeeInfo"))
                QueryOrderFeeInfo();

            if (item == Language.Get("Lang.OperLog"))
                QueryOperLog(Id == null ? 0 : Id);

        }

        /// <summary>
        /// Loads the fee tab. One summary row goes into Dic and Amount, then the order's fee lines
        /// go into Data.
        /// </summary>
        public void QueryOrderFeeInfo()
        {
            // A new order has no fee data, so a null Id ends the method before any SQL is built.
            if (string.IsNullOrEmpty(Converter.Convert<String>(Id)))
            {
                return;
            }
            // The listagg subquery gathers the distinct cargo names of all the order's packing
            // lists into one string. The names are sorted and comma-separated, so names B, A, A
            // give "A,B".
            string TOTAL_AMOUNTsql = string.Format(@"
                    SELECT      O.ID,
                        O.IS_PUBLISH,
                        O.WAYBILL_NUM,
                        O.TRACKING_NUM,
                        O.TELREBEX_NUM,
                            o.WEIGHT,
                           o.actual_Weight,
                         cc.cname as DES,
                        O.TELREBEX_WAREHOUSING_CODE,
                        NVL(O.TOTAL_AMOUNT, 0) AS TOTAL_AMOUNT,
                        (select listagg(cc.name, ',') within group(order by cc.name) as name from (
                        select  distinct c.name  from T_CARGO c left join T_PACKING_LIST p on p.id = c.PACKING_LIST_ID where p.ORDER_ID ={0}
                                    ) cc) as goods_names
                        FROM T_ORDER O  left join T_COUNTRY cc on cc.CODE = o.des
                           where o.id='{0}'", Id);
            Dic = DataAccess.DataRequest.QueryDictionary(TOTAL_AMOUNTsql, null, true);
            // A null TOTAL_AMOUNT is converted from "0", so the bound amount shows 0 instead of
            // staying empty.
            Amount = Converter.Convert<decimal?>(Dic["TOTAL_AMOUNT"] == null ? "0" : Dic["TOTAL_AMOUNT"]);
            // Fee lines come back in ID order. The IS_PAYMENT DESC part only breaks ties between
            // rows that share an ID.
            var sql = string.Format(@"SELECT T.ID,T.ORDER_ID,T.UNIT_PRICE,T.TYPE AS ORDER_FEE_TYPE,T.MEMO,T.AMOUNT,T.IS_PAYMENT,T.MODIFY_DATE FROM T_ORDER_FEE T WHERE T.ORDER_ID={0}  ORDER BY T.ID ASC,T.IS_PAYMENT DESC", Id == null ? 0 : Id);
            int IS_UPDATE_PUBLISHED_FEE = 0;
            // Two columns are added to every fee row: IsSelected, starting false for the grid's
            // check boxes, and IS_UPDATE_PUBLISHED_FEE, fixed at 0.
            Data = DataAccess.DataRequest.Query(sql,
                new DataColumn[] {
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("IS_UPDATE_PUBLISHED_FEE", (object)IS_UPDATE_PUBLISHED_FEE) }, true);
        }

        /// <summary>
        /// Downloads the actual packing-list workbook for this order and saves it where the user
        /// chooses. The server returns the file as a Base64 string in result.Data. A new order (Id
        /// null or 0) does nothing, and any exception ends the method without a message.
        /// </summary>
        private void ExportPackingListWeight()
        {
            try
            {
                if (Id == null || Id == 0) return;
                var result = DataAccess.DataRequest.Post<string>("/order/downloadBoxItem/" + Id, "", 300000);
                if (result.Status == "success")
                {
                    // The suggested name is a localised title, a dash, today's date as yyyyMMdd
                    // and .xlsx. The filter text comes from the language table.
                    var save = new System.Windows.Forms.SaveFileDialog
                    {
                        Filter = Language.Get("Lang.characters.3"),
                        RestoreDirectory = true,
                        FileName = Language.Get("Lang.CustomList") + "-" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx"
                    };
                    if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        byte[] bytes = System.Convert.FromBase64String(result.Data);
                        // Any file already at the chosen path is deleted first; then the decoded
                        // bytes are written in one call.
                        if (File.Exists(save.FileName))
                        {
                            File.Delete(save.FileName);
                        }
                        File.WriteAllBytes(save.FileName, bytes);
                        if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"),
                            System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        {
                            // Process.Start with a file path opens the file in the program Windows
                            // associates with its extension.
                            System.Diagnostics.Process.Start(save.FileName);
                        }
                    }
                }
                else
                {
                    // The server's message is appended directly after the localised failure text,
                    // with no separator.
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Same flow as ExportPackingListWeight, against /order/downloadCustomList: post, decode
        /// the Base64 reply, save, and offer to open the file.
        /// </summary>
        private void ExportCustomList()
        {
            try
            {
                if (Id == null || Id == 0) return;
                var result = DataAccess.DataRequest.Post<string>("/order/downloadCustomList/" + Id, "", 300000);
                if (result.Status == "success")
                {
                    var save = new System.Windows.Forms.SaveFileDialog
                    {
                        Filter = Language.Get("Lang.characters.3"),
                        RestoreDirectory = true,
                        FileName = Language.Get("Lang.CustomList") + "-" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx"
                    };
                    if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        byte[] bytes = System.Convert.FromBase64String(result.Data);
                        if (File.Exists(save.FileName))
                        {
                            File.Delete(save.FileName);
                        }
                        File.WriteAllBytes(save.FileName, bytes);
                        if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"),
                            System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        {
                            System.Diagnostics.Process.Start(save.FileName);
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Same flow again, against /order/downloadPreBoxItem, for the forecast packing list. The
        /// suggested file name starts with OrderPreData.
        /// </summary>
        private void ExportPrePackingListWeight()
        {
            try
            {
                if (Id == null || Id == 0) return;
                var result = DataAccess.DataRequest.Post<string>("/order/downloadPreBoxItem/" + Id, "", 300000);
                if (result.Status == "success")
                {
                    var save = new System.Windows.Forms.SaveFileDialog
                    {
                        Filter = Language.Get("Lang.characters.3"),
                        RestoreDirectory = true,
                        FileName = "OrderPreData" + "-" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx"
                    };
                    if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        byte[] bytes = System.Convert.FromBase64String(result.Data);
                        if (File.Exists(save.FileName))
                        {
                            File.Delete(save.FileName);
                        }
                        File.WriteAllBytes(save.FileName, bytes);
                        if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"),
                            System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        {
                            System.Diagnostics.Process.Start(save.FileName);
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            { }
        }

        #region 表头数据解析

        /// <summary>
        /// Merges a dictionary of camel-case order fields into the window; the key names match
        /// those nomalData and ReceiverData write. For most keys a null value leaves the current
        /// property untouched, so a partial source only fills what it carries. Every key read here
        /// must exist in dic, because the Dictionary indexer throws KeyNotFoundException for a
        /// missing key.
        /// </summary>
        private void ParsingBasicInformation(Dictionary<string, Object> dic)
        {
            var waybillNum = Converter.Convert<string>(dic["waybillNum"] == null ? null : dic["waybillNum"]);
            // WaybillNumber is the exception: a number already on the window wins, and dic only
            // fills it when the window has none.
            WaybillNumber = WaybillNumber == null ? waybillNum : WaybillNumber;
            var telrebexNum = Converter.Convert<string>(dic["telrebexNum"] == null ? null : dic["telrebexNum"]);
            TelrebexNum = telrebexNum == null ? TelrebexNum : telrebexNum;
            var trackingNum = Converter.Convert<string>(dic["trackingNum"] == null ? null : dic["trackingNum"]);
            TrackNumber = trackingNum == null ? TrackNumber : trackingNum;
            var receiverName = Converter.Convert<string>(dic["receiverName"] == null ? null : dic["receiverName"]);
            ConsigneeContactsUser = receiverName == null ? ConsigneeContactsUser : receiverName;
            var receiverUnit = Converter.Convert<string>(dic["receiverUnit"] == null ? null : dic["receiverUnit"]);
            ConsigneeCompanyNameOrPerson = receiverUnit == null ? ConsigneeCompanyNameOrPerson : receiverUnit;
            var receiverAddr = Converter.Convert<string>(dic["receiverAddr"] == null ? null : dic["receiverAddr"]);
            ConsigneeAddress = receiverAddr == null ? ConsigneeAddress : receiverAddr;
            var receiverCity = Converter.Convert<string>(dic["receiverCity"] == null ? null : dic["receiverCity"]);
            ConsigneeCity = receiverCity == null ? ConsigneeCity : receiverCity;
            var receiverPostcode = Converter.Convert<string>(dic["receiverPostcode"] == null ? null : dic["receiverPostcode"]);
            ConsigneeZipcode = receiverPostcode == null ? ConsigneeZipcode : receiverPostcode;
            var receiverProvince = Converter.Convert<string>(dic["receiverProvince"] == null ? null : dic["receiverProvince"]);
            ConsigneeProvince = receiverProvince == null ? ConsigneeProvince : receiverProvince;
            var receiverPhone = Converter.Convert<string>(dic["receiverPhone"] == null ? null : dic["receiverPhone"]);
            ConsigneeContactPhone = receiverPhone == null ? ConsigneeContactPhone : receiverPhone;
            var des = Converter.Convert<string>(dic["des"] == null ? null : dic["des"]);
            ConsigneeDes = des == null ? ConsigneeDes : des;
            var desType = Converter.Convert<int?>(dic["desType"] == null ? null : dic["desType"]);
            ConsigneeDesType = desType == null ? ConsigneeDesType : desType;
            // Warehouses are reloaded only when a destination is known and its type is 1 or 2.
            // Other types keep the consignee fields just merged instead of clearing them.
            if (!String.IsNullOrWhiteSpace(ConsigneeDes) && (ConsigneeDesType == 1 || ConsigneeDesType == 2))
                DesTypeSelectionChanged();
            var telrebexWarehousingCode = Converter.Convert<string>(dic["telrebexWarehousingCode"] == null ? null : dic["telrebexWarehousingCode"]);
            TelrebexWarehousingCode = telrebexWarehousingCode == null ? TelrebexWarehousingCode : telrebexWarehousingCode;
            // Refreshes the product channels for the merged destination. It returns at once when
            // ConsigneeDes is empty.
            DesSelectionChanged();
            var memo = Converter.Convert<string>(dic["memo"] == null ? null : dic["memo"]);
            Memo = memo == null ? Memo : memo;
            // Unlike the other keys, a null isCustoms is read as 0 and always overwrites
            // IsDeclareCustoms. ConverIsDeclareCustoms then ticks the matching radio.
            var isCustoms = Converter.Convert<int>(dic["isCustoms"] == null ? (object)0 : dic["isCustoms"]);
            IsDeclareCustoms = new Nullable<int>(isCustoms);
            ConverIsDeclareCustoms();
            // Weight, dimensions and pieces go into the forecast (*2) properties, not the actual
            // ones.
            var weight = Converter.Convert<decimal?>(dic["weight"] == null ? null : dic["weight"]);
            Weight2 = weight == null ? Weight2 : weight;
            var length = Converter.Convert<decimal?>(dic["length"] == null ? null : dic["length"]);
            Length2 = length == null ? Length2 : length;
            var width = Converter.Convert<decimal?>(dic["width"] == null ? null : dic["width"]);
            Width2 = width == null ? Width2 : width;
            var height = Converter.Convert<decimal?>(dic["height"] == null ? null : dic["height"]);
            Height2 = height == null ? Height2 : height;
            var pieces = Converter.Convert<int?>(dic["pieces"] == null ? null : dic["pieces"]);
            Pieces2 = pieces == null ? Pieces2 : pieces;
        }

        #endregion

        #region 表格表头，模板下载
        /// <summary>
        /// The template path comes from the language table and is resolved against the current
        /// working directory. ExportUtils.DownloadTemplate receives both the relative and the full
        /// path.
        /// </summary>
        public void DownloadPackingListTemplate()
        {
            string templatePath = Language.Get("Lang.Template.6");
            string tPath = Directory.GetCurrentDirectory() + string.Format(@"\{0}", templatePath);
            ExportUtils.DownloadTemplate(templatePath, tPath);
        }

        /// <summary>
        /// Builds an empty SKU table with the columns and defaults the cargo grids use. Text
        /// columns default to empty strings, ids and numbers to null, IS_CHARGED to 0, and
        /// IsSelected to false.
        /// </summary>
        private DataTable InitSkuDataTable()
        {
            DataTable data = new DataTable();
            data.Columns.AddRange(new DataColumn[]{
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("ID",null),
                DataColumnUtils.Create("BOX_NUM",""),
                DataColumnUtils.Create("PACKING_LIST_ID",null),
                DataColumnUtils.Create("SKU",""),
                DataColumnUtils.Create("ALIAS",""),
                DataColumnUtils.Create("NAME",""),
                DataColumnUtils.Create("HS_CODE",""),
                DataColumnUtils.Create("IS_CHARGED",0),
                DataColumnUtils.Create("QUANTITY",null),
                DataColumnUtils.Create("UNIT",""),
                DataColumnUtils.Create("VALUE",null),
                DataColumnUtils.Create("ACTUAL_QUANTITY",null),
                DataColumnUtils.Create("MODEL",""),
                DataColumnUtils.Create("BRAND","") ,
                DataColumnUtils.Create("MATERIAL",""),
                DataColumnUtils.Create("MATERIAL_ALIAS",""),
                DataColumnUtils.Create("PURPOSE",""),
                DataColumnUtils.Create("PURPOSE_ALIAS","")
            });

            return data;
        }
        #endregion

        #region 操作记录-数据查询
        /// <summary>
        /// Loads the order's log rows from T_LOG by REF_ID, newest id first. Errors are swallowed,
        /// so a failed query leaves the previous LogListData in place.
        /// </summary>
        private void QueryOperLog(Nullable<Int64> orderId)
        {
            try
            {
                string logsql = string.Format(@" SELECT L.ID,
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
                                            FROM T_LOG L WHERE L.REF_ID = {0} ORDER BY L.ID DESC
                                    ", orderId);
                LogListData = DataAccess.DataRequest.Query(logsql, DataColumnUtils.IsSelectedDefaultFalse);
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region 运单

        /// <summary>
        /// Filters the warehouse drop-down by the typed code and opens it. A blank filter restores
        /// the full list from SaveDataWarehouse. Otherwise each character of the filter is
        /// classified, and every pass rebuilds WarehousingList, so the last character decides which
        /// rule applies. For "DE北" that is the CJK branch.
        /// </summary>
        private void SelectWarehousingCode()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(TelrebexWarehousingCode))
                {
                    WarehousingList = SaveDataWarehouse;
                }
                else
                {
                    char[] array = TelrebexWarehousingCode.ToCharArray();
                    for (int i = 0; i < array.Length; i++)
                    {
                        //19968-40891 字典里汉字的编码取值范围
                        if (array[i] >= 19968 && array[i] <= 40891)
                        {
                            // CJK input is matched against Code as typed, without trimming or
                            // upper-casing.
                            var temp = SaveDataWarehouse.Where(p => p.Code.Contains(TelrebexWarehousingCode)).ToList();
                            WarehousingList = new ObservableCollection<Warehouse>(temp);
                        }
                        else
                        {
                            // Other input is upper-cased and trimmed for the Code match, and only
                            // trimmed for the Name match. Entries with an empty Code are dropped.
                            // For example, "fra" matches Code "FRA1" or any Name containing "fra".
                            var temp = SaveDataWarehouse.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(TelrebexWarehousingCode.ToUpper().Trim()) || P.Name.Contains(TelrebexWarehousingCode.Trim()))).ToList();
                            WarehousingList = new ObservableCollection<Warehouse>(temp);
                        }
                    }
                }
                // The drop-down opens even when the filter matched nothing.
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Uses the same filter scheme as SelectWarehousingCode over the destination list. CJK
        /// input searches Cname; other input searches Code (upper-cased) or Ename. The last
        /// character of the filter decides which rule is used.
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
                    char[] array = Des.ToCharArray();
                    for (int i = 0; i < array.Length; i++)
                    {
                        //19968-40891 字典里汉字的编码取值范围
                        if (array[i] >= 19968 && array[i] <= 40891)
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList();
                        }
                        else
                        {
                            DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.Trim()))).ToList();
                        }
                    }
                }
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Asks the server for a new waybill number and puts it into WaybillNumber. It only works
        /// while the form is editable, which Query allows for new orders.
        /// </summary>
        private void WaybillNumlick()
        {
            // IsEnabled is compared as text, so any value other than "False", null included, lets
            // the call through.
            if (IsEnabled != null && "False".Equals(IsEnabled))
            {
                MessageBox.Show(Language.Get("Lang.Msg.orderMsg2"));
                return;
            }

            try
            {
                // The request carries no payload. On success result.Data is the new number;
                // failures and exceptions both show the localised failure text followed by the
                // reason.
                var result = DataAccess.DataRequest.Post<string>("/order/getWaybillNum", "", 300000);
                if (result.Status == "success")
                    WaybillNumber = result.Data;
                else
                {
                    MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Language.Get("Lang.DoFailed") + " " + ex.Message);
            }
        }
        /// <summary>
        /// Copies the provider's goods types into a fresh observable list for the checkboxes.
        /// Ticked state lives on each item's IsSelected.
        /// </summary>
        private void InitGoodsType()
        {
            GoodsTypeList = new ObservableCollection<GoodType>();
            var ar = new GoodsTypeData().ProvideValue();
            for (int i = 0; i < ar.Count; i++)
            {
                GoodsTypeList.Add(ar[i]);
            }
        }

        /// <summary>
        /// Same copy for special goods, so ConverSpecialProducts can tick items in
        /// SpecialProductsList.
        /// </summary>
        private void InitSpecialProductsList()
        {
            SpecialProductsList = new ObservableCollection<SpecialProduct>();
            IList<SpecialProduct> collection = new SpecialProducts().ProvideValue();
            for (int i = 0; i < collection.Count; i++)
            {
                SpecialProductsList.Add(collection[i]);
            }
        }

        #endregion

        #region  包裹列表
        /// <summary>
        /// Deletes the ticked packages. After confirmation they are posted to
        /// /order/batchUpdatePackage with status 0, and on success the rows are removed locally;
        /// the summary row is then recomputed. Status 0 keeps a package out of later loads, because
        /// packgeData only reads packages whose status is null.
        /// </summary>
        public void RemovePackage()
        {
            try
            {
                if (PackageDataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
                else
                {
                    List<DataRow> data = new List<DataRow>();
                    // bool.Parse reads the IsSelected text. Any value other than True or False
                    // throws, and the outer catch shows the message.
                    data = PackageDataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                    if (MessageBox.Show(Language.Get("Lang.Areyousure"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        Dictionary<String, Object> map = new Dictionary<String, Object>();
                        List<Object> listTemps = new List<object>();
                        foreach (DataRow temp in data)
                        {
                            // The summary row appended by packgeData is recognised by its marker
                            // text and is never sent to the server.
                            if (temp["CREATE_DATE"].ToString() != "总计")
                            {
                                var temp1 = new
                                {
                                    orderId = Id,
                                    packageNo = Converter.Convert<string>(temp["PACKAGE_NO"]),
                                    weight = Converter.Convert<decimal?>(temp["WEIGHT"]),
                                    length = Converter.Convert<decimal?>(temp["LENGTH"]),
                                    width = Converter.Convert<decimal?>(temp["WIDTH"]),
                                    height = Converter.Convert<decimal?>(temp["HEIGHT"]),
                                    memo = Converter.Convert<string>(temp["MEMO"]),
                                    status = 0
                                };
                                listTemps.Add(temp1);
                            }
                        }
                        try
                        {
                            var params1 = JsonConvert.SerializeObject(listTemps);

                            Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/batchUpdatePackage", params1, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                for (int index = 0; index < data.Count; index++)
                                {
                                    PackageDataTable.Rows.Remove(data[index]);
                                }
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception e1)
                        {
                            // A transport error is only written to the console. It ends the method
                            // and skips the total recalculation below.
                            Console.WriteLine(e1);
                            return;
                        }
                    }
                    // This runs whether or not the user confirmed. It sums every row except the
                    // last, treats that last row as the summary row, and writes the totals into
                    // it.
                    if (PackageDataTable.Rows.Count > 0)
                    {
                        Decimal? weight1Sum = 0;
                        Decimal? weight2Sum = 0;
                        Decimal? bilingWeightSum = 0;

                        for (int i = 0; i < PackageDataTable.Rows.Count - 1; i++)
                        {
                            weight1Sum += Converter.Convert<decimal?>(PackageDataTable.Rows[i]["WEIGHT"] == null ? 0 : PackageDataTable.Rows[i]["WEIGHT"]);
                            weight2Sum += Converter.Convert<decimal?>(PackageDataTable.Rows[i]["VOLUME_WEIGHT"] == null ? 0 : PackageDataTable.Rows[i]["VOLUME_WEIGHT"]);
                        }
                        // Billing weight is the larger of the two sums: actual 12.5 and volumetric
                        // 10.2 give 12.5. When the sums are equal, the volumetric sum is used.
                        bilingWeightSum = weight1Sum > weight2Sum ? weight1Sum : weight2Sum;
                        PackageDataTable.Rows[PackageDataTable.Rows.Count - 1]["WEIGHT"] = weight1Sum;
                        PackageDataTable.Rows[PackageDataTable.Rows.Count - 1]["VOLUME_WEIGHT"] = weight2Sum;
                        PackageDataTable.Rows[PackageDataTable.Rows.Count - 1]["BILLING_WEIGHT"] = bilingWeightSum;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion

        #region 装箱单
        /// <summary>
        /// 装箱单删除
        /// </summary>
        public void RemoveSelectedItem()
        {
            // Deletes the ticked actual boxes the same way RemovePackage deletes packages. After
            // confirmation they are posted to /order/batchUpdateBox with status 0, and the rows
            // are dropped locally on success. Status 0 keeps them out of later queryBoxItem
            // results, which only read boxes whose status is not 0. There is no summary row here,
            // so nothing is recomputed.
            try
            {
                if (ItemBoxsData == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
                else
                {
                    if (MessageBox.Show(Language.Get("Lang.Areyousure"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // Ticked rows are collected only after confirmation, so cancelling sends
                        // nothing.
                        List<DataRow> data = ItemBoxsData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                        Dictionary<String, Object> map = new Dictionary<String, Object>();
                        List<Object> listTemps = new List<object>();
                        foreach (DataRow temp in data)
                        {
                            var temp1 = new
                            {
                                orderId = Id,
                                packingNo = Converter.Convert<string>(temp["PACKING_NO"]),
                                actualWeight = Converter.Convert<decimal?>(temp["ACTUAL_WEIGHT"]),
                                actualLength = Converter.Convert<decimal?>(temp["ACTUAL_LENGTH"]),
                                actualWidth = Converter.Convert<decimal?>(temp["ACTUAL_WIDTH"]),
                                actualHeight = Converter.Convert<decimal?>(temp["ACTUAL_HEIGHT"]),
                                status = 0
                            };
                            listTemps.Add(temp1);
                        }
                        try
                        {
                            var params1 = JsonConvert.SerializeObject(listTemps);

                            Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/batchUpdateBox", params1, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                for (int index = 0; index < data.Count; index++)
                                {
                                    ItemBoxsData.Rows.Remove(data[index]);
                                }
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception e1)
                        {
                            // A transport error is only written to the console, and the grid keeps
                            // its rows.
                            Console.WriteLine(e1);
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #endregion

        #region 查询数据

        /// <summary>
        /// 查询数据
        /// </summary>
        private void Query()
        {
            // Loads the order identified by Id into the bound properties and sets the window's
            // mode. With Id null the window becomes an editable new-order form with the add button
            // shown by permission; with an Id it becomes read-only, with modify and export shown
            // by permission. After the main row is read, a BackgroundWorker loads the forecast
            // amount and the operation log. Its completion handler then preloads the forecast SKU
            // lines box by box.
            int defaultVolumetricWeightRatio = 100;
            try
            {
                // Runs before the order row is read, using the destination the window already
                // holds. A new order with a preset destination therefore gets its warehouse list.
                if (!String.IsNullOrEmpty(ConsigneeDes))
                    DesTypeSelectionChanged();
                IsShowAdd = VisibilityModel.COLLAPSED;
                IsShowModify = VisibilityModel.COLLAPSED;
                IsShowImport = VisibilityModel.COLLAPSED;
                IsExportCommand = VisibilityModel.COLLAPSED;
                if (Id != null)
                {
                    if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateOrder")))
                        IsShowModify = VisibilityModel.VISIBLE;
                    if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ExportOrder")))
                        IsExportCommand = VisibilityModel.VISIBLE;
                    IsEnabled = "False";
                    IsUpdate = 2;
                }
                else
                {
                    if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddOrder")))
                        IsShowAdd = VisibilityModel.VISIBLE;
                    IsEnabled = "True";
                    IsUpdate = 1;
                    IsShowCustomsNumber = "Collapsed";
                }

                // Import is visible exactly when add or modify is.
                if (VisibilityModel.VISIBLE.Equals(IsShowModify) || VisibilityModel.VISIBLE.Equals(IsShowAdd))
                    IsShowImport = VisibilityModel.VISIBLE;

                // Returns one row per order, joined with the client name, the product channel name
                // and the order's tracking record. The LEFT JOINs keep the order when any of those
                // is missing, and a null Id becomes 0 in the WHERE clause.
                string sql = string.Format(@" SELECT O.ID,
                                     O.CLIENT_ID,
                                     O.DEPARTURE,
                                     O.REFER_NUM,
                                     O.TELREBEX_WAREHOUSING_CODE,
                                     O.EXPRESS_MODEL_CODE   AS PRODUCT_CHANNEL_CODE,
                                     PC.NAME                AS PRODUCT_CHANNEL_NAME,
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
                                     o.IS_INSURED,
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
                                     O.TELREBEX_NUM,
                                     O.RESERVATION_NUM,
                                     O.DELIVERY_TYPE,
                                     O.MEMO1,
                                     O.MEMO2,
                                     O.MEMO3,
                                     O.MEMO4,
                                     O.MEMO5,
                                     O.STORAGE_DATE,
                                     O.SERVICE_PROVIDER              AS SERVICE_PROVIDER_NAME,
                                     O.POD,
                                     O.DELIVERY_EXPRESS,
                                     O.IS_PICK_UP,
                                     o.SCALE_WEIGHT,
                                     O.VOLUMETRIC_WEIGHT,
                                     O.VOLUMETRIC_WEIGHT_RATIO,
                                     O.VOLUMETRIC_WEIGHT_TYPE,
                                     O.VOLUMETRIC_WEIGHT_MODE,
                                     O.VOLUMETRIC_WEIGHT_DESCRIPTION,
                                     C.NAME                          AS CLIENT_NAME,
                                     OT.ID                           AS ORDER_TRACKING_ID,
                                     OT.LADING_NUM,
                                     OT.CONTAINER_NUM,
                                     OT.ETD,
                                     OT.ETA,
                                     OT.TWO_ETD,
                                     OT.TWO_ETA,
                                     OT.TWO_CARRIER,
                                     OT.PICKUP_DATE,
                                     OT.DEMOLITION_DATE,
                                     OT.DELIVERY_DATE,
                                     OT.CHECK_LINK,
                                     OT.VESSEL,
                                     OT.VOYAGE,
                                     OT.MEMO                         as ORDER_TRACKING_MEMO
                              
                                FROM T_ORDER O
                                LEFT JOIN T_CLIENT C
                                  ON C.ID = O.CLIENT_ID
                                LEFT JOIN T_PRODUCT_CHANNEL PC
                                  ON PC.CODE = O.EXPRESS_MODEL_CODE
                                LEFT JOIN T_ORDER_TRACKING OT
                                  ON OT.ORDER_ID = O.ID
                               WHERE 1 = 1 AND O.ID = {0}", Id == null ? 0 : Id);

                // Nothing below runs when the query returns no row, so a new order keeps its
                // defaults.
                Dictionary<String, Object> dic = DataAccess.DataRequest.QueryDictionary(sql, true);
                if (dic != null && dic.Count > 0)
                {
                    Id = Converter.Convert<Int64?>(dic["ID"] == null ? null : dic["ID"]);
                    ClientName = Converter.Convert<string>(dic["CLIENT_NAME"] == null ? null : dic["CLIENT_NAME"]);
                    Site = Converter.Convert<string>((dic["DEPARTURE"] == null ? null : dic["DEPARTURE"]));
                    ClientId = Converter.Convert<int?>(dic["CLIENT_ID"] == null ? null : dic["CLIENT_ID"]);
                    ManagerName = Converter.Convert<string>((dic["MANAGER_NAME"] == null ? null : dic["MANAGER_NAME"]));
                    CheckInBeginDate = Converter.Convert<DateTime?>(dic["CREATE_DATE"] == null ? null : dic["CREATE_DATE"]);
                    WaybillNumber = Converter.Convert<string>(dic["WAYBILL_NUM"] == null ? null : dic["WAYBILL_NUM"]);
                    CheckInDate = Converter.Convert<DateTime?>(dic["STORAGE_DATE"] == null ? null : dic["STORAGE_DATE"]);
                    OutDate = Converter.Convert<DateTime?>(dic["OUT_DATE"] == null ? null : dic["OUT_DATE"]);
                    StartStation = Converter.Convert<string>(dic["DEPARTURE"] == null ? null : dic["DEPARTURE"]);
                    OrderStatus = Converter.Convert<int?>(dic["STATUS"] == null ? null : dic["STATUS"]);
                    TelrebexWarehousingCode = Converter.Convert<string>(dic["TELREBEX_WAREHOUSING_CODE"] == null ? null : dic["TELREBEX_WAREHOUSING_CODE"]);
                    ConsigneeDes = Converter.Convert<string>(dic["DES"] == null ? null : dic["DES"]);
                    // Loads the destination's product channels before ProductChannelCode is set,
                    // so the channel list is ready when the selected code binds.
                    DesSelectionChanged();
                    ProductChannelCode = Converter.Convert<string>(dic["PRODUCT_CHANNEL_CODE"] == null ? null : dic["PRODUCT_CHANNEL_CODE"]);
                    ReferenceNo = Converter.Convert<string>(dic["REFER_NUM"] == null ? "" : dic["REFER_NUM"]);
                    TelrebexNum = Converter.Convert<string>(dic["TELREBEX_NUM"] == null ? "" : dic["TELREBEX_NUM"]);
                    TelrebexReservationNum = Converter.Convert<string>(dic["RESERVATION_NUM"] == null ? "" : dic["RESERVATION_NUM"]);
                    DeliveryType = Converter.Convert<int?>(dic["DELIVERY_TYPE"] == null ? null : dic["DELIVERY_TYPE"]);
                    Pieces1 = Converter.Convert<int?>(dic["ACTUAL_PIECES"] == null ? null : dic["ACTUAL_PIECES"]);
                    Pieces2 = Converter.Convert<int?>(dic["PIECES"] == null ? null : dic["PIECES"]);
                    ScaleWeight = Converter.Convert<decimal?>(dic["SCALE_WEIGHT"] == null ? null : dic["SCALE_WEIGHT"]);
                    VolumetricWeight = Converter.Convert<decimal?>(dic["VOLUMETRIC_WEIGHT"] == null ? null : dic["VOLUMETRIC_WEIGHT"]);
                    VolumetricWeightRatio = Converter.Convert<decimal?>(dic["VOLUMETRIC_WEIGHT_RATIO"] == null ? null : dic["VOLUMETRIC_WEIGHT_RATIO"]);
                    // A null SCALE_WEIGHT falls back to Weight1, and a null ratio falls back to
                    // the default.
                    if (ScaleWeight == null)
                    {
                        ScaleWeight = Weight1;
                    }
                    if (VolumetricWeightRatio == null)
                    {
                        VolumetricWeightRatio = defaultVolumetricWeightRatio;
                    }
                    VolumetricWeightType = Converter.Convert<int?>(dic["VOLUMETRIC_WEIGHT_TYPE"] == null ? null : dic["VOLUMETRIC_WEIGHT_TYPE"]);
                    VolumetricWeightMode = Converter.Convert<int?>(dic["VOLUMETRIC_WEIGHT_MODE"] == null ? null : dic["VOLUMETRIC_WEIGHT_MODE"]);
                    VolumetricWeightDescription = Converter.Convert<string>(dic["VOLUMETRIC_WEIGHT_DESCRIPTION"] == null ? "" : dic["VOLUMETRIC_WEIGHT_DESCRIPTION"]);
                    Weight1 = Converter.Convert<decimal?>(dic["ACTUAL_WEIGHT"] == null ? null : dic["ACTUAL_WEIGHT"]);
                    Weight2 = Converter.Convert<decimal?>(dic["WEIGHT"] == null ? null : dic["WEIGHT"]);
                    RealOrderVolume = Converter.Convert<decimal?>(dic["ACTUAL_VOLUME"] == null ? null : dic["ACTUAL_VOLUME"]);
                    Length1 = Converter.Convert<decimal?>(dic["ACTUAL_LENGTH"] == null ? null : dic["ACTUAL_LENGTH"]);
                    Width1 = Converter.Convert<decimal?>(dic["ACTUAL_WIDTH"] == null ? null : dic["ACTUAL_WIDTH"]);
                    Height1 = Converter.Convert<decimal?>(dic["ACTUAL_HEIGHT"] == null ? null : dic["ACTUAL_HEIGHT"]);
                    Length2 = Converter.Convert<decimal?>(dic["LENGTH"] == null ? null : dic["LENGTH"]);
                    Width2 = Converter.Convert<decimal?>(dic["WIDTH"] == null ? null : dic["WIDTH"]);
                    Height2 = Converter.Convert<decimal?>(dic["HEIGHT"] == null ? null : dic["HEIGHT"]);
                    GoodsType = Converter.Convert<int?>(dic["ITEM_TYPE"] == null ? null : dic["ITEM_TYPE"]);
                    // Ticks the goods-type checkboxes whose bit is set in GoodsType.
                    ConverGoodsType();
                    SpecialProducts = Converter.Convert<int?>(dic["SPECIAL_GOODS"] == null ? null : dic["SPECIAL_GOODS"]);
                    ConverSpecialProducts();
                    IsIncludeTax = Converter.Convert<int?>(dic["IS_TAX"] == null ? null : dic["IS_TAX"]);
                    DeliveryClause = Converter.Convert<string>(dic["TERMS"] == null ? "" : dic["TERMS"]);
                    IsDeclareCustoms = Converter.Convert<int?>(dic["IS_CUSTOMS"] == null ? null : dic["IS_CUSTOMS"]);
                    var isInsured = Converter.Convert<int?>(dic["IS_INSURED"] == null ? null : dic["IS_INSURED"]);
                    // Exactly one insurance radio ends up true: 1 means insured, and anything
                    // else, null included, means not insured.
                    if (isInsured != null && isInsured == 1)
                    {
                        BuyInsurance2 = false;
                        BuyInsurance1 = true;
                    }
                    else
                    {
                        BuyInsurance2 = true;
                        BuyInsurance1 = false;
                    }
                    CustomsNumber = Converter.Convert<string>(dic["CUSTOMS_NUM"] == null ? null : dic["CUSTOMS_NUM"]);
                    Memo = Converter.Convert<string>(dic["MEMO"] == null ? null : dic["MEMO"]);
                    Memo1 = Converter.Convert<string>(dic["MEMO1"] == null ? null : dic["MEMO1"]);
                    Memo2 = Converter.Convert<string>(dic["MEMO2"] == null ? null : dic["MEMO2"]);
                    Memo3 = Converter.Convert<string>(dic["MEMO3"] == null ? null : dic["MEMO3"]);
                    Memo4 = Converter.Convert<string>(dic["MEMO4"] == null ? null : dic["MEMO4"]);
                    Memo5 = Converter.Convert<string>(dic["MEMO5"] == null ? null : dic["MEMO5"]);
                    // Updates the memo tab title now that all five memos are set.
                    CheckMemoIsEmpty();
                    OrderTrackingId = Converter.Convert<Int64?>(dic["ORDER_TRACKING_ID"] == null ? null : dic["ORDER_TRACKING_ID"]);
                    ServiceProviderName = Converter.Convert<string>(dic["SERVICE_PROVIDER_NAME"] == null ? null : dic["SERVICE_PROVIDER_NAME"]);
                    TrackNumber = Converter.Convert<string>(dic["TRACKING_NUM"] == null ? null : dic["TRACKING_NUM"]);
                    LadingNum = Converter.Convert<string>(dic["LADING_NUM"] == null ? null : dic["LADING_NUM"]);
                    ContainerNum = Converter.Convert<string>(dic["CONTAINER_NUM"] == null ? null : dic["CONTAINER_NUM"]);
                    TwoCarrier = Converter.Convert<string>(dic["TWO_CARRIER"] == null ? null : dic["TWO_CARRIER"]);
                    Vessel = Converter.Convert<string>(dic["VESSEL"] == null ? null : dic["VESSEL"]);
                    Voyage = Converter.Convert<string>(dic["VOYAGE"] == null ? null : dic["VOYAGE"]);
                    CheckLink = Converter.Convert<string>(dic["CHECK_LINK"] == null ? null : dic["CHECK_LINK"]);
                    OrderTrackingMemo = Converter.Convert<string>(dic["ORDER_TRACKING_MEMO"] == null ? null : dic["ORDER_TRACKING_MEMO"]);
                    Etd = Converter.Convert<DateTime?>(dic["ETD"] == null ? null : dic["ETD"]);
                    Eta = Converter.Convert<DateTime?>(dic["ETA"] == null ? null : dic["ETA"]);
                    TwoEtd = Converter.Convert<DateTime?>(dic["TWO_ETD"] == null ? null : dic["TWO_ETD"]);
                    TwoEta = Converter.Convert<DateTime?>(dic["TWO_ETA"] == null ? null : dic["TWO_ETA"]);
                    PickupDate = Converter.Convert<DateTime?>(dic["PICKUP_DATE"] == null ? null : dic["PICKUP_DATE"]);
                    DemolitionDate = Converter.Convert<DateTime?>(dic["DEMOLITION_DATE"] == null ? null : dic["DEMOLITION_DATE"]);
                    DeliveryDate = Converter.Convert<DateTime?>(dic["DELIVERY_DATE"] == null ? null : dic["DELIVERY_DATE"]);
                    Pod = Converter.Convert<DateTime?>(dic["POD"] == null ? null : dic["POD"]);
                    DeliveryExpress = Converter.Convert<string>(dic["DELIVERY_EXPRESS"] == null ? null : dic["DELIVERY_EXPRESS"]);
                    // A null IS_PICK_UP is read as 0, which selects the not-picked-up radio.
                    var IsPickUp = Converter.Convert<int?>(dic["IS_PICK_UP"] == null ? 0 : dic["IS_PICK_UP"]);
                    if (IsPickUp != null && IsPickUp == 1)
                    {
                        IsPickUp2 = false;
                        IsPickUp1 = true;
                    }
                    else
                    {
                        IsPickUp2 = true;
                        IsPickUp1 = false;
                    }
                    // The Conver* calls translate the values set above into radio and checkbox
                    // state. ConverSpecialProducts already ran once above, and running it again
                    // ticks the same items.
                    ConverDeliveryClause();
                    ConverSpecialProducts();
                    ConverIsDeclareCustoms();
                    ConverIsIncludeTax();
                    // DES_TYPE is read only here, after the first DesTypeSelectionChanged at the
                    // top. The warehouse list is reloaded for the stored type before the consignee
                    // fields are filled, so the stored address below overwrites anything that call
                    // wrote or cleared.
                    ConsigneeDesType = Converter.Convert<int?>(dic["DES_TYPE"] == null ? null : dic["DES_TYPE"]);
                    if (!string.IsNullOrWhiteSpace(ConsigneeDes))
                        DesTypeSelectionChanged();
                    ConsigneeCompanyNameOrPerson = Converter.Convert<string>(dic["RECEIVER_UNIT"] == null ? null : dic["RECEIVER_UNIT"]);
                    ConsigneeProvince = Converter.Convert<string>(dic["RECEIVER_PROVINCE"] == null ? null : dic["RECEIVER_PROVINCE"]);
                    ConsigneeContactsUser = Converter.Convert<string>(dic["RECEIVER_NAME"] == null ? null : dic["RECEIVER_NAME"]);
                    ConsigneeCity = Converter.Convert<string>(dic["RECEIVER_CITY"] == null ? null : dic["RECEIVER_CITY"]);
                    ConsigneeContactPhone = Converter.Convert<string>(dic["RECEIVER_PHONE"] == null ? null : dic["RECEIVER_PHONE"]);
                    ConsigneeZipcode = Converter.Convert<string>(dic["RECEIVER_POSTCODE"] == null ? null : dic["RECEIVER_POSTCODE"]);
                    ConsigneeAddress = Converter.Convert<string>(dic["RECEIVER_ADDR"] == null ? null : dic["RECEIVER_ADDR"]);
                    SenderName = Converter.Convert<string>(dic["SENDER_NAME"] == null ? null : dic["SENDER_NAME"]);
                    SenderUnit = Converter.Convert<string>(dic["SENDER_UNIT"] == null ? null : dic["SENDER_UNIT"]);
                    SenderContactPhone = Converter.Convert<string>(dic["SENDER_PHONE"] == null ? null : dic["SENDER_PHONE"]);
                    SenderEmail = Converter.Convert<string>(dic["SENDER_EMAIL"] == null ? null : dic["SENDER_EMAIL"]);
                    SenderAddress = Converter.Convert<string>(dic["SENDER_ADDR"] == null ? null : dic["SENDER_ADDR"]);
                }


                // BackgroundWorker runs DoWork on a pool thread. RunWorkerCompleted runs back on
                // the thread that started it, here the UI thread, so the completion handler can
                // update the grids.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += delegate (object sender, DoWorkEventArgs e)
                {
                    try
                    {
                        QueryPreOrderTotalAmout(Id);
                        QueryOperLog(Id == null ? 0 : Id);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };
                worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                {
                    // ItemPreBoxsData is used only if the forecast tab has already loaded it.
                    // Otherwise the else branch queries box 0 with an empty number; that gives a
                    // SKU table with the extra columns and is not cached, because the number is
                    // empty.
                    if (ItemPreBoxsData != null && ItemPreBoxsData.Rows.Count > 0)
                    {
                        // Walks the forecast boxes backwards so that the last query is for the
                        // first box. ItemPreSKUData is left showing row 0, while every box's lines
                        // land in SkuPreMap. Row 0 is also ticked.
                        for (int i = ItemPreBoxsData.Rows.Count - 1; i >= 0; i--)
                        {
                            var row = ItemPreBoxsData.Rows[i];
                            if (i == 0)
                            {
                                row["IsSelected"] = true;
                            }
                            var boxId = Converter.Convert<int?>(row["ID"] == null ? null : row["ID"]);
                            if (boxId != null)
                            {
                                var boxNum = Converter.Convert<string>(row["PACKING_NO"] == null ? null : row["PACKING_NO"]);
                                // A missing box status is treated as 1, matching the NVL default
                                // in queryPreBoxItem.
                                var boxStatus = Converter.Convert<int?>(row["STATUS"] == null ? (object)1 : row["STATUS"]);
                                queryPreSkuByBoxId(boxId, boxNum, boxStatus);
                            }
                        }
                    }
                    else
                        queryPreSkuByBoxId(0, "", null);

                };
                worker.RunWorkerAsync();

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Loads the package tab. It reads the packages whose status is null and all their detail
        /// lines into PackageSaveItemTable, then appends a summary row. The totals are also copied
        /// into PackageDic and RealOrderVolume. Exceptions are rethrown to the caller.
        /// </summary>
        private void packgeData(Nullable<Int64> id)
        {
            try
            {
                // VOLUME is length × width × height divided by 1000000. VOLUME_WEIGHT is the same
                // product divided by the channel's VOLUMETRIC_METHOD (1 when there is no channel)
                // and rounded to 3 places. For example, 50 × 40 × 30 = 60000 gives VOLUME 0.06
                // and, with a divisor of 6000, VOLUME_WEIGHT 10. BILLING_WEIGHT is blank on each
                // row and only filled on the summary row.
                String wherePackageSql = string.Format(@"
                                            SELECT
                                              P.ID,
                                              P.CREATE_DATE,
                                              P.PACKAGE_NO,
                                              P.MEMO,
                                              P.BOXES,
                                              P.WEIGHT,
                                              P.LENGTH,
                                              P.WIDTH,
                                              P.HEIGHT,
                                               '' AS BILLING_WEIGHT,
                                             -- NVL(P.LENGTH,0) || '*' || NVL(P.WIDTH,0) || '*' || NVL(P.HEIGHT,0) AS S_VOLUME,
                                              (NVL(P.LENGTH,0)*NVL(P.WIDTH,0)*NVL(P.HEIGHT,0)/1000000) AS VOLUME,
                                              ROUND((NVL(P.LENGTH,0)*NVL(P.WIDTH,0)*NVL(P.HEIGHT,0)/NVL(PC.VOLUMETRIC_METHOD,1)),3) AS VOLUME_WEIGHT
                                               FROM T_PACKAGE P
                                                LEFT JOIN T_ORDER O ON O.ID=P.ORDER_ID
                                              LEFT JOIN T_PRODUCT_CHANNEL PC ON PC.CODE =O.EXPRESS_MODEL_CODE
                                            WHERE p.status is null and P.ORDER_ID ={0} ", id);
                PackageDataTable = DataAccess.DataRequest.Query(wherePackageSql, DataColumnUtils.IsSelectedDefaultFalse);

                // CC reduces T_CARGO to one row per SKU, taking the smallest NAME and ALIAS. A SKU
                // that appears in several cargo rows therefore does not multiply the detail lines.
                string whereDetailSql = string.Format(@"  SELECT
                                                  PD.ID AS PACKAGE_DETAIL_ID,
                                                  PD.PACKAGE_ID,
                                                  PD.SKU,
                                                  PD.SEND_QTY AS ACTUAL_QUANTITY,
                                                  PD.MEMO,
                                                  CC.NAME,
                                                  CC.ALIAS,
                                                  P.ORDER_ID
                                                    FROM T_PACKAGE_DETAIL PD,(SELECT C.SKU,MIN(C.NAME) AS NAME,MIN(C.ALIAS) AS ALIAS FROM T_CARGO C GROUP BY C.SKU) CC,
                                                    T_PACKAGE P
                                                    WHERE PD.SKU=CC.SKU AND P.ID=PD.PACKAGE_ID and p.status is null AND P.ORDER_ID ={0}", id);
                PackageSaveItemTable = DataAccess.DataRequest.Query(whereDetailSql, DataColumnUtils.IsSelectedDefaultFalse);

                // The summary row is added only when packages exist. Its CREATE_DATE carries the
                // marker text that RemovePackage and Apply look for.
                if (PackageDataTable.Rows.Count > 0)
                {
                    Decimal? weight1Sum = 0;
                    Decimal? weight2Sum = 0;
                    Decimal? bilingWeightSum = 0;
                    Decimal? volumeSum = 0;
                    foreach (DataRow row in PackageDataTable.Rows)
                    {
                        weight1Sum += Converter.Convert<decimal?>(row["WEIGHT"] == null ? 0 : row["WEIGHT"]);
                        volumeSum += Converter.Convert<decimal?>(row["VOLUME"] == null ? 0 : row["VOLUME"]);
                        weight2Sum += Converter.Convert<decimal?>(row["VOLUME_WEIGHT"] == null ? 0 : row["VOLUME_WEIGHT"]);
                    }
                    // Billing weight is the larger of the total actual weight and the total
                    // volumetric weight.
                    bilingWeightSum = weight1Sum > weight2Sum ? weight1Sum : weight2Sum;
                    if (PackageDic == null)
                        PackageDic = new Dictionary<string, object>();
                    PackageDic["WEIGHT"] = weight1Sum;
                    PackageDic["VOLUME"] = volumeSum;
                    PackageDic["VOLUME_WEIGHT"] = weight2Sum;
                    PackageDic["BILLING_WEIGHT"] = bilingWeightSum;
                    DataRow row1 = PackageDataTable.NewRow();
                    row1["CREATE_DATE"] = "总计";
                    row1["WEIGHT"] = weight1Sum;
                    row1["VOLUME"] = volumeSum;
                    row1["VOLUME_WEIGHT"] = weight2Sum;
                    row1["BILLING_WEIGHT"] = bilingWeightSum;
                    // The order's actual volume on the form is replaced by the package total.
                    RealOrderVolume = volumeSum;
                    PackageDataTable.Rows.Add(row1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        ///  头程装箱单
        /// </summary>
        private void queryBoxItem(Nullable<Int64> id)
        {
            try
            {
                // Loads the actual packing list once. When both the box table and the cargo table
                // are already present it returns at once, so later calls reuse the cached tables.
                if (ItemSaveSkuData != null && ItemBoxsData != null)
                {
                    return;
                }
                //装箱单
                string wherePreBoxsSql = string.Format(@"
                                                SELECT PL.ID,
                                               PL.ORDER_ID,
                                               PL.PACKING_NO,
                                               PL.WEIGHT,
                                               PL.ACTUAL_LENGTH,
                                               PL.ACTUAL_WIDTH,
                                               PL.ACTUAL_HEIGHT,
                                               PL.ACTUAL_WEIGHT,
                                               NVL(PL.STATUS, 1) AS STATUS,
                                                (NVL(PL.ACTUAL_LENGTH,0)*NVL(PL.ACTUAL_WIDTH,0)*NVL(PL.ACTUAL_HEIGHT,0)) AS VOLUME,
                                              ROUND((NVL(PL.ACTUAL_LENGTH,0)*NVL(PL.ACTUAL_WIDTH,0)*NVL(PL.ACTUAL_HEIGHT,0)/NVL(PC.VOLUMETRIC_METHOD,1)),3) AS VOLUME_WEIGHT,
                                             decode(sign(PL.ACTUAL_WEIGHT-ROUND((NVL(PL.ACTUAL_LENGTH, 0) * NVL(PL.ACTUAL_WIDTH, 0) *
                                             NVL(PL.ACTUAL_HEIGHT, 0) / NVL(PC.VOLUMETRIC_METHOD, 1)),
                                             3)),1,PL.ACTUAL_WEIGHT,ROUND((NVL(PL.ACTUAL_LENGTH, 0) * NVL(PL.ACTUAL_WIDTH, 0) *
                                             NVL(PL.ACTUAL_HEIGHT, 0) / NVL(PC.VOLUMETRIC_METHOD, 1)))) as BILLING_WEIGHT
                                          FROM T_PACKING_LIST PL
                                                LEFT JOIN T_ORDER O ON O.ID=PL.ORDER_ID
                                              LEFT JOIN T_PRODUCT_CHANNEL PC ON PC.CODE =O.EXPRESS_MODEL_CODE
                                         WHERE 1 = 1 and pl.status !=0 AND PL.ORDER_ID = {0} ORDER BY PL.PACKING_NO  ", id);
                // VOLUME here is the raw product of the actual dimensions, without the division
                // used for packages. BILLING_WEIGHT compares actual weight with volumetric weight
                // using decode on the sign of their difference. When the actual weight is larger
                // it is used; otherwise the volumetric weight is used, rounded to a whole number
                // because that ROUND has no scale. For example, actual 10 and volumetric 12.345
                // give 12, while actual 15 gives 15. Boxes with status 0 are excluded.
                ItemBoxsData = DataAccess.DataRequest.Query(wherePreBoxsSql, DataColumnUtils.IsSelectedDefaultFalse);

                string wherePreItemSql = string.Format(@"SELECT ID,
                                               PACKING_LIST_ID,
                                               SKU,
                                               NAME,
                                               ALIAS,
                                               HS_CODE,
                                               IS_CHARGED,
                                               ACTUAL_QUANTITY,
                                               UNIT,
                                               VALUE,
                                               STATUS,
                                               CREATE_USER,
                                               CREATE_DATE,
                                               MODIFY_USER,
                                               MODIFY_DATE,
                                               WEIGHT,
                                               MODEL,
                                               BRAND,
                                               MATERIAL,
                                               MATERIAL_ALIAS,
                                               PURPOSE,
                                               PURPOSE_ALIAS
                                          FROM T_CARGO C WHERE C.PACKING_LIST_ID IN (SELECT PL.ID FROM T_PACKING_LIST PL WHERE  pl.status !=0 and PL.ORDER_ID={0}) order by PACKING_LIST_ID", id);
                // All cargo lines of all live boxes are fetched in one query, ordered by box, and
                // kept in ItemSaveSkuData for the BoxRow filter.
                ItemSaveSkuData = DataAccess.DataRequest.Query(wherePreItemSql, DataColumnUtils.IsSelectedDefaultFalse);

                // If a box was selected before the data arrived, its lines are filtered now,
                // repeating the BoxRow setter's work.
                if (_boxRow != null)
                {
                    var filter = string.Format("packing_list_id='{0}'", _boxRow["ID"].ToString());
                    DataRow[] rows = ItemSaveSkuData.Select(filter);
                    ItemSkuData = ItemSaveSkuData.Clone();
                    foreach (var row in rows)
                    {
                        ItemSkuData.Rows.Add(row.ItemArray);
                    }
                }

                // Each box adds to the three running totals without resetting them first. A null
                // value counts as 0.
                if (ItemBoxsData != null)
                {
                    foreach (DataRow row in ItemBoxsData.Rows)
                    {
                        BoxsActualWeight += Converter.Convert<decimal?>(row["ACTUAL_WEIGHT"]) == null ? (decimal?)0 : Converter.Convert<decimal?>(row["ACTUAL_WEIGHT"]);
                        BoxsVolumetricWeight += Converter.Convert<decimal?>(row["VOLUME_WEIGHT"]) == null ? (decimal?)0 : Converter.Convert<decimal?>(row["VOLUME_WEIGHT"]);
                        BoxsBillWeight += Converter.Convert<decimal?>(row["BILLING_WEIGHT"]) == null ? (decimal?)0 : Converter.Convert<decimal?>(row["BILLING_WEIGHT"]);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 预报装箱单
        /// </summary>
        /// <param name="id"></param>
        private void queryPreBoxItem(Nullable<Int64> id)
        {
            try
            {
                // Loads the forecast boxes of the order in box-number order. Unlike queryBoxItem
                // there is no cache check, so every visit to the tab reloads them.
                string wherePreBoxsSql = string.Format(@"SELECT   PL.ID,
                                                       PL.ORDER_ID,
                                                       PL.PACKING_NO,
                                                       PL.WEIGHT,
                                                       PL.LENGTH,
                                                       PL.WIDTH,
                                                       PL.HEIGHT,
                                                       NVL(PL.STATUS,1) AS STATUS,
                                                        PL.RESERVATION_NUM,
                                                        PL.AMAZON_TELREBEX_NUM,
                                                        NVL(PL.IS_CHARGED,0) AS IS_CHARGED,
                                                        NVL(PL.IS_MAGNETIC,0) AS IS_MAGNETIC,
                                                        NVL(PL.IS_DANGEROUS,0) AS IS_DANGEROUS
                                                  FROM T_PACKING_LIST_PRE PL
                                                 WHERE 1=1
                                                   AND PL.ORDER_ID = {0} ORDER BY PL.PACKING_NO ", id);
                ItemPreBoxsData = DataAccess.DataRequest.Query(wherePreBoxsSql, DataColumnUtils.IsSelectedDefaultFalse);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Matches an unsigned decimal number: "12" and "3.50" match, while "-1", ".5" and "1e3" do
        /// not.
        /// </summary>
        private static System.Text.RegularExpressions.Regex REGEX_NUM = new System.Text.RegularExpressions.Regex(@"^\d+(\.\d+)?$");

        /// <summary>
        /// Counts the non-blank memo fields. When at least one is filled, the count is shown in the
        /// memo tab title in red; with none filled, the title and colour stay as they were. For
        /// example, Memo1 and Memo4 filled give the title followed by " +2".
        /// </summary>
        private void CheckMemoIsEmpty()
        {
            var i = 0;
            if (!String.IsNullOrWhiteSpace(Memo1))
            {
                i = i + 1;
            }
            if (!String.IsNullOrWhiteSpace(Memo2))
            {
                i = i + 1;
            }
            if (!String.IsNullOrWhiteSpace(Memo3))
            {
                i = i + 1;
            }
            if (!String.IsNullOrWhiteSpace(Memo4))
            {
                i = i + 1;
            }
            if (!String.IsNullOrWhiteSpace(Memo5))
            {
                i = i + 1;
            }
            if (i > 0)
            {
                MemoInfoTitle = Language.Get("Lang.MemoInfo") + " +" + i.ToString();
                MemoInfoTitleForeground = "Red";
            }
        }

        /// <summary>
        /// Loads tracking events for the order, newest TIME first. A null id becomes 0.
        /// </summary>
        private void queryOrderTrackinglist(Nullable<Int64> orderId)
        {

            if (orderId == null)
                orderId = 0;
            string conditionSql = string.Format(@"SELECT  TI.ID,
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
                                            WHERE TI.ORDER_ID = {0} ORDER BY TI.TIME DESC
                                        ", orderId);
            OrdertrackingData = DataAccess.DataRequest.Query(conditionSql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// Setting DialogResult on a window opened with ShowDialog closes it and returns false to
        /// the caller.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }

        /// <summary>
        /// Builds the full update payload into one map: order fields, consignee, sender, memos and
        /// attachments. It then posts the map through Update. Each helper uses Dictionary.Add, so
        /// their key sets must stay disjoint; otherwise Add throws and the catch shows the message.
        /// </summary>
        public void UpdateInformation(Window win)
        {
            try
            {

                Dictionary<String, Object> map = new Dictionary<String, Object>();

                // nomalData first flushes the radio and checkbox state into the stored codes, so
                // it has to run before anything reads those codes.
                nomalData(map);
                ReceiverData(map);
                SenderData(map);
                MemoData(map);
                map.Add("orderAttachmentList", OrderEnclosureData());
                var order = JsonConvert.SerializeObject(map);
                Update(win, order);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Posts the JSON to /order/update. On success the dialog closes with true so the caller
        /// can refresh. On failure the window stays open and shows the server's message.
        /// </summary>
        private void Update(Window win, String data)
        {
            try
            {
                Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/update", data, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Checks the required fields in a fixed order and stops at the first missing one with a
        /// message naming it. It then posts the order, sender, consignee and attachments to
        /// /order/add and closes the dialog on success.
        /// </summary>
        public void Add(Window win)
        {
            try
            {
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
                if (IsDeclareCustoms == null)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.IsDeclareCustoms"));
                    return;
                }

                if (String.IsNullOrEmpty(ConsigneeProvince))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.Province/State"));
                    return;
                }
                if (String.IsNullOrEmpty(ConsigneeCity))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.City"));
                    return;
                }
                if (String.IsNullOrEmpty(ConsigneeZipcode))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.Zipcode"));
                    return;
                }
                if (String.IsNullOrEmpty(ConsigneeAddress))
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Validate.Required", "Lang.Address"));
                    return;
                }

                // Uses the same payload builders as UpdateInformation except MemoData. Id is null
                // for a new order, so the map's id entry is null.
                Dictionary<String, Object> order = new Dictionary<String, Object>();
                nomalData(order);
                SenderData(order);
                ReceiverData(order);

                var temp = OrderEnclosureData();
                order.Add("orderAttachmentList", temp);

                var params1 = JsonConvert.SerializeObject(order);

                Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/add", params1, 300000);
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
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }
        #region 装箱单 预报装箱单 保存
      

        public void Apply()
        {
            // Saves the grid of the current tab, which must be a TabItem. The actual packing-list
            // tab sends every box row to /order/batchUpdateBox without a status field. The package
            // tab sends every package except the summary row to /order/batchUpdatePackage and then
            // reloads the packages.
            if ((SelectedItem as TabItem).Header.ToString() == Language.Get("Lang.PackingList"))
            {
                Dictionary<String, Object> map = new Dictionary<String, Object>();
                List<Object> listTemps = new List<object>();
                if (ItemBoxsData.Rows.Count > 0)
                {
                    foreach (DataRow temp in ItemBoxsData.Rows)
                    {
                        var temp1 = new
                        {
                            orderId = Id,
                            packingNo = Converter.Convert<string>(temp["PACKING_NO"]),
                            actualWeight = Converter.Convert<decimal?>(temp["ACTUAL_WEIGHT"]),
                            actualLength = Converter.Convert<decimal?>(temp["ACTUAL_LENGTH"]),
                            actualWidth = Converter.Convert<decimal?>(temp["ACTUAL_WIDTH"]),
                            actualHeight = Converter.Convert<decimal?>(temp["ACTUAL_HEIGHT"])
                        };
                        listTemps.Add(temp1);
                    }
                }
                else
                {
                    // With no boxes, a single placeholder carrying only the order id and empty
                    // strings is still sent, so the server call happens even for an empty grid.
                    var temp1 = new
                    {
                        orderId = Id,
                        packingNo = "",
                        actualWeight = "",
                        actualLength = "",
                        actualWidth = "",
                        actualHeight = ""
                    };
                    listTemps.Add(temp1);
                }
                try
                {
                    var params1 = JsonConvert.SerializeObject(listTemps);

                    Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/batchUpdateBox", params1, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                    }
                    // Runs after the post whatever the result. queryBoxItem returns early while
                    // its cached tables exist.
                    queryBoxItem(Id == null ? 0 : Id);
                }
                catch (Exception e1)
                {
                    Console.WriteLine(e1);
                    return;
                }
            }
            else if ((SelectedItem as TabItem).Header.ToString() == Language.Get("Lang.ApackgeList"))
            {
                Dictionary<String, Object> map = new Dictionary<String, Object>();
                List<Object> listTemps = new List<object>();
                if (PackageDataTable.Rows.Count > 0)
                {
                    foreach (DataRow temp in PackageDataTable.Rows)
                    {
                        if (temp["CREATE_DATE"].ToString() != "总计")
                        {
                            var temp1 = new
                            {
                                orderId = Id,
                                packageNo = Converter.Convert<string>(temp["PACKAGE_NO"]),
                                weight = Converter.Convert<decimal?>(temp["WEIGHT"]),
                                length = Converter.Convert<decimal?>(temp["LENGTH"]),
                                width = Converter.Convert<decimal?>(temp["WIDTH"]),
                                height = Converter.Convert<decimal?>(temp["HEIGHT"]),
                                memo = Converter.Convert<string>(temp["MEMO"])
                            };
                            listTemps.Add(temp1);
                        }
                    }
                }
                else
                {
                    // An empty package grid sends nothing and leaves the method.
                    return;
                }

                try
                {
                    var params1 = JsonConvert.SerializeObject(listTemps);

                    Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/batchUpdatePackage", params1, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                    }
                    // packgeData rebuilds the table and a fresh summary row from the database.
                    packgeData(Id == null ? 0 : Id);
                }
                catch (Exception e1)
                {
                    Console.WriteLine(e1);
                }
            }
        }

        #endregion        
        /// <summary>
        /// Opens the client picker as a modal dialog. On OK it takes the chosen client and prefills
        /// the sender fields from that client's record.
        /// </summary>
        public void Client()
        {
            try
            {
                ClientSelectWindow s = new ClientSelectWindow();
                if (s.ShowDialog() == true)
                {
                    ClientId = Converter.Convert<int?>(s.ClientId);
                    ClientName = s.ClientName;

                    GetRecipientInformation(ClientId);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public void UpdateDate1()
        {
            // Stamps the creation date with the current local time.
            CheckInBeginDate = DateTime.Now;
        }

        public void UpdateDate2()
        {
            // Stamps the storage date with the current local time.
            CheckInDate = DateTime.Now;
        }

        private void saveOldSkuItems2()
        {
            // Stores the SKU table currently shown back into SkuPreMap under its box number, read
            // from the BOX_NUM column of its first row. Remove followed by Add replaces any older
            // entry, and Remove on a missing key does nothing. An empty table is not stored,
            // because no row carries its box number.
            if (ItemPreSKUData != null && ItemPreSKUData.Rows.Count > 0)
            {
                BeforePreBoxNum = ItemPreSKUData.Rows[0]["BOX_NUM"].ToString();
                SkuPreMap.Remove(BeforePreBoxNum);
                SkuPreMap.Add(BeforePreBoxNum, ItemPreSKUData);
            }
        }

        public void ClickBoxLine2()
        {
            try
            {
                // Switches the forecast SKU grid to the box in PreBoxRow. The table being left is
                // cached first. The new box's table then comes from SkuPreMap or, when it is
                // absent or empty there, from the database.
                if (PreBoxRow == null) return;
                saveOldSkuItems2();
                var boxNum = Converter.Convert<string>(PreBoxRow.Row["PACKING_NO"]);
                var boxId = Converter.Convert<int?>(PreBoxRow.Row["ID"] == null ? 0 : PreBoxRow.Row["ID"]);
                var boxStatus = Converter.Convert<int?>(PreBoxRow.Row["STATUS"] == null ? (object)1 : PreBoxRow.Row["STATUS"]);
                // A box without a number cannot be cached, so it is always queried with id 0 and
                // the cache is not consulted.
                if (string.IsNullOrEmpty(boxNum))
                {
                    queryPreSkuByBoxId(0, boxNum, boxStatus);
                    return;
                }
                // A cached table with rows is reused as it is, which keeps unsaved edits to that
                // box's lines.
                if (SkuPreMap.ContainsKey(boxNum)) ItemPreSKUData = SkuPreMap[boxNum];
                if (!SkuPreMap.ContainsKey(boxNum) || ItemPreSKUData == null || ItemPreSKUData.Rows.Count == 0)
                {
                    queryPreSkuByBoxId(boxId, boxNum, boxStatus);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void queryPreSkuByBoxId(Nullable<int> boxId, string boxNum, Nullable<int> boxStatus)
        {
            try
            {
                // Loads the forecast cargo lines of one box and adds three constant columns:
                // BOX_NUM and BOX_STATUS with the given values, and IsSelected set to false. The
                // result becomes ItemPreSKUData.
                string preItemSkuSql = string.Format(@"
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
                           
                            WEIGHT,
                            MODEL,
                            BRAND,
                            MATERIAL,
                            MATERIAL_ALIAS,
                            PURPOSE,
                            PURPOSE_ALIAS
                            FROM T_CARGO_PRE
                            WHERE PACKING_LIST_ID = '{0}'
                        ", boxId);
                ItemPreSKUData = DataAccess.DataRequest.Query(preItemSkuSql,
                    DataColumnUtils.Create("BOX_NUM", boxNum),
                    DataColumnUtils.Create("BOX_STATUS", boxStatus),
                    DataColumnUtils.IsSelectedDefaultFalse);
                // When the box has a number, the new table also becomes its cache entry,
                // overwriting any earlier one.
                if (!String.IsNullOrEmpty(boxNum))
                    SkuPreMap[boxNum] = ItemPreSKUData;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #region 头程物流头程单

        private void nomalData(Dictionary<String, Object> map)
        {
            // Writes the order's own fields into the save map under the server's camel-case keys.
            // The UnConver* calls run first so the tax, customs, term, goods and special-goods
            // codes match the radios and checkboxes before they are read.
            UnConverDeliveryClause();
            UnConverSpecialProducts();
            UnConverGoodsType();
            UnConverIsDeclareCustoms();
            UnConverIsIncludeTax();
            map.Add("id", Id);
            map.Add("clientId", ClientId);
            map.Add("departure", StartStation);
            map.Add("referNum", ReferenceNo);
            map.Add("telrebexNum", TelrebexNum);
            map.Add("reservationNum", TelrebexReservationNum);
            map.Add("telrebexWarehousingCode", TelrebexWarehousingCode);
            map.Add("productChannelCode", ProductChannelCode);
            map.Add("des", ConsigneeDes);
            map.Add("trackingNum", TrackNumber);
            map.Add("pieces", Pieces2);
            map.Add("actualPieces", Pieces1);
            map.Add("actualLength", Length1);
            map.Add("actualWidth", Width1);
            map.Add("actualHeight", Height1);
            map.Add("volume", PreOrderVolume);
            map.Add("actualVolume", RealOrderVolume);
            map.Add("weight", Weight2);
            map.Add("actualWeight", Weight1);
            map.Add("isTax", IsIncludeTax);
            map.Add("isCustoms", IsDeclareCustoms);
            // Each pick-up and insurance radio pair becomes 1 when its "yes" radio is true, and 0
            // otherwise, null included.
            map.Add("isPickUp", IsPickUp1 != null && IsPickUp1 == true ? 1 : 0);
            map.Add("isInsured", BuyInsurance1 != null && BuyInsurance1 == true ? 1 : 0);
            map.Add("customsNum", CustomsNumber);
            map.Add("waybillNum", WaybillNumber);
            map.Add("desType", ConsigneeDesType);
            map.Add("specialGoods", SpecialProducts);
            map.Add("terms", DeliveryClause);
            map.Add("itemType", GoodsType);
            map.Add("memo", Memo);
            map.Add("deliveryType", DeliveryType);
            // Dates use the yyyy-MM-dd HH:mm:ss text format. storageDate and outDate are present
            // only when set, while pod is always present and null when empty.
            if (CheckInDate != null)
            {
                map.Add("storageDate", ((DateTime)CheckInDate).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (OutDate != null)
            {
                map.Add("outDate", ((DateTime)OutDate).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            map.Add("serviceProvider", ServiceProviderName);
            map.Add("pod", Pod == null ? null : ((DateTime)Pod).ToString("yyyy-MM-dd HH:mm:ss"));
            map.Add("deliveryExpress", DeliveryExpress);
            map.Add("volumetricWeightDescription", VolumetricWeightDescription);
        }

        private void SenderData(Dictionary<String, Object> map)
        {
            // Sender fields use the sender* keys; GetRecipientInformation prefills them for a
            // picked client.
            map.Add("senderName", SenderName);
            map.Add("senderAddr", SenderAddress);
            map.Add("senderEmail", SenderEmail);
            map.Add("senderPhone", SenderContactPhone);
            map.Add("senderUnit", SenderUnit);
        }

        private void ReceiverData(Dictionary<String, Object> map)
        {
            // Consignee fields use the receiver* keys that ParsingBasicInformation also reads.
            map.Add("receiverName", ConsigneeContactsUser);
            map.Add("receiverUnit", ConsigneeCompanyNameOrPerson);
            map.Add("receiverAddr", ConsigneeAddress);
            map.Add("receiverCity", ConsigneeCity);
            map.Add("receiverPostcode", ConsigneeZipcode);
            map.Add("receiverProvince", ConsigneeProvince);
            map.Add("receiverPhone", ConsigneeContactPhone);
        }

        private void MemoData(Dictionary<String, Object> map)
        {
            // The five memo fields are sent on update only; Add does not call this.
            map.Add("memo1", Memo1);
            map.Add("memo2", Memo2);
            map.Add("memo3", Memo3);
            map.Add("memo4", Memo4);
            map.Add("memo5", Memo5);
        }

        #endregion

        #region 订单附件

        private List<Object> OrderEnclosureData()
        {
            // Turns the attachment rows into anonymous objects for the orderAttachmentList entry.
            // It returns null rather than an empty list when the table is missing or empty, so the
            // key is serialised with a null value. Rows added by addFile have no ID yet.
            if (EnclosureData == null || EnclosureData.Rows.Count == 0)
            {
                return null;
            }

            var data = new List<Object>();
            foreach (DataRow row in EnclosureData.Rows)
            {
                var map = new
                {
                    id = (row["ID"] == null ? null : row["ID"]),
                    orderId = (row["ORDER_ID"] == null ? null : row["ORDER_ID"]),
                    name = (row["NAME"] == null ? "" : row["NAME"]),
                    path = (row["PATH"] == null ? "" : row["PATH"]),
                    memo = (row["MEMO"] == null ? "" : row["MEMO"])
                };
                data.Add(map);
            }
            return data;
        }

        #endregion

        #region 数据解析

        /* 是否包含报关费*/

        private void ConverIsIncludeTax()
        {
            // Maps the stored flag to the radios: 1 ticks IsIncludeTax1, while 0, null and any
            // other value tick IsIncludeTax2. Only one radio is set true, and the other is not
            // cleared here.
            if (IsIncludeTax == 1)
            {
                IsIncludeTax1 = true;
            }
            else if (IsIncludeTax == 0)
            {
                IsIncludeTax2 = true;
            }
            else
            {
                IsIncludeTax2 = true;
            }
        }

        /* 是否包含报关费*/

        private void UnConverIsIncludeTax()
        {
            // Reverse mapping before saving: IsIncludeTax1 gives 1, otherwise IsIncludeTax2 gives
            // 0. With neither ticked, the stored value is left unchanged.
            if (IsIncludeTax1)
            {
                IsIncludeTax = 1;
            }
            else if (IsIncludeTax2)
            {
                IsIncludeTax = 0;
            }
        }

        /* 派送方式 */

        private void ConverDeliveryClause()
        {
            // Ticks the radio that matches the stored term. Any other string, empty included,
            // ticks neither.
            if ("DDP".Equals(DeliveryClause))
            {
                DeliveryClause1 = true;
            }
            else if ("DDU".Equals(DeliveryClause))
            {
                DeliveryClause2 = true;
            }
        }

        /* 派送方式 */

        private void UnConverDeliveryClause()
        {
            // Reads the radios back into DeliveryClause. With neither ticked, DeliveryClause keeps
            // its value.
            if (DeliveryClause1)
            {
                DeliveryClause = "DDP";
            }
            else if (DeliveryClause2)
            {
                DeliveryClause = "DDU";
            }
        }

        /*报关*/

        private void ConverIsDeclareCustoms()
        {
            // 1 ticks IsDeclareCustoms1, and every other value, null included, ticks
            // IsDeclareCustoms2.
            if (IsDeclareCustoms == 1)
            {
                IsDeclareCustoms1 = true;
            }
            else if (IsDeclareCustoms == 0)
            {
                IsDeclareCustoms2 = true;
            }
            else
            {
                IsDeclareCustoms2 = true;
            }
        }

        /*报关*/

        private void UnConverIsDeclareCustoms()
        {
            // The first radio gives 1 and the second gives 0. With neither ticked, the stored
            // value is left unchanged.
            if (IsDeclareCustoms1)
            {
                IsDeclareCustoms = 1;
            }
            else if (IsDeclareCustoms2)
            {
                IsDeclareCustoms = 0;
            }
        }

        /* 特殊货物 */

        private void ConverSpecialProducts()
        {
            // Decodes the bit sum in SpecialProducts into ticked checkboxes. The value is written
            // in binary, and each 1 digit becomes its own power of two by padding the positions
            // after it with zeros. Each power is then matched against the items' Code. For
            // example, 5 is "101", giving "100" and "1", so the items with Code 4 and Code 1 are
            // ticked. Items are only ticked, never unticked, and a bit with no matching item is
            // ignored.
            if (SpecialProducts == null) return;
            String strForms = Convert.ToString((int)SpecialProducts, 2);
            var col = new List<string>();

            for (int i = 0; i < strForms.Length; i++)
            {
                string str2 = "";
                if ("1".Equals(strForms[i].ToString()))
                {
                    str2 = "1";
                    for (int j = i + 1; j < strForms.Length; j++)
                    {
                        str2 += "0";
                    }
                }
                if (!string.IsNullOrEmpty(str2))
                {
                    col.Add(str2);
                }
            }
            if (col.Count > 0)
            {
                foreach (var item in col)
                {
                    int tin = Convert.ToInt32(item, 2);
                    foreach (var temp in SpecialProductsList)
                    {
                        if (tin == temp.Code)
                        {
                            temp.IsSelected = true;
                            break;
                        }
                    }
                }
            }
        }

        /* 货物类型 */

        private void UnConverSpecialProducts()
        {
            // Encodes the ticked checkboxes back into a bit sum: ticked Codes 1 and 4 give 5. A
            // missing or empty list clears SpecialProducts.
            if (SpecialProductsList == null || SpecialProductsList.Count == 0) { SpecialProducts = null; return; }
            var temp = 0;
            foreach (var item in SpecialProductsList)
            {
                if (item.IsSelected)
                {
                    temp = temp + (int)item.Code;
                }
            }
            // When nothing is ticked the sum is 0, and SpecialProducts is cleared.
            SpecialProducts = temp != 0 ? temp : (int?)null;
        }

        /* 货物类型 */

        private void UnConverGoodsType()
        {
            // Same encoding for goods types, with one difference: when nothing is ticked the sum
            // is 0 and GoodsType keeps its previous value.
            if (GoodsTypeList == null || GoodsTypeList.Count == 0) { GoodsType = null; return; }
            var temp = 0;
            foreach (var item in GoodsTypeList)
            {
                if (item.IsSelected)
                {
                    temp = temp + (int)item.Code;
                }
            }
            if (temp != 0)
                GoodsType = temp;
        }

        private void ConverGoodsType()
        {
            // Same bit decoding as ConverSpecialProducts, applied to GoodsType and GoodsTypeList.
            // For example, 6 is "110" and ticks the items with Code 4 and Code 2.
            if (GoodsType == null) return;
            String strForms;
            strForms = Convert.ToString((int)GoodsType, 2);
            var col = new List<string>();

            for (int i = 0; i < strForms.Length; i++)
            {
                string str2 = "";
                if ("1".Equals(strForms[i].ToString()))
                {
                    str2 = "1";
                    for (int j = i + 1; j < strForms.Length; j++)
                    {
                        str2 += "0";
                    }
                }
                if (!string.IsNullOrEmpty(str2))
                {
                    col.Add(str2);
                }
            }
            if (col.Count > 0)
            {
                foreach (var item in col)
                {
                    int tin = Convert.ToInt32(item, 2);
                    foreach (var temp in GoodsTypeList)
                    {
                        if (tin == temp.Code)
                        {
                            temp.IsSelected = true;
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        public void Export()
        {
            // Exports the current tab's grid through a non-modal ExportWindow: either the
            // operation log or the fee lines. Each column pairs a localised header with a source
            // column, and ResourceUtils turns the TYPE and IS_PAYMENT values into display text.
            // Other tabs export nothing.
            if ((SelectedItem as TabItem).Header.ToString() == Language.Get("Lang.OperLog"))
            {
                // A table that is not loaded (null or without columns) shows the empty-result
                // message instead of opening a blank export.
                if (LogListData == null || LogListData.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.QueryEmpty"));

                    return;
                }
                List<ExcelGridTextColumn> cols = new List<ExcelGridTextColumn>();
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Modifier"), "MODIFY_USER"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.ModificationTime"), "MODIFY_DATE"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.OperLogType"), "TYPE", value => ResourceUtils.Enum("LogType", value)));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.OperLogParam"), "PARAM"));

                ExportWindow win = new ExportWindow();
                (win.DataContext as ExportViewModel).DataSouce = LogListData;
                (win.DataContext as ExportViewModel).Columns = cols;
                (win.DataContext as ExportViewModel).Name = Language.Get("Lang.OperLog");
                win.Show();
            }
            if ((SelectedItem as TabItem).Header.ToString() == Language.Get("Lang.OrderFeeInfo"))
            {
                if (Data == null || Data.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.QueryEmpty"));

                    return;
                }
                List<ExcelGridTextColumn> cols = new List<ExcelGridTextColumn>();

                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderFeeType"), "ORDER_FEE_TYPE"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.UnitPrice"), "UNIT_PRICE"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalPrice"), "AMOUNT"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.PaymentStatus"), "IS_PAYMENT", value => ResourceUtils.Status("PaymentStatus", value)));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.ModificationTime"), "MODIFY_DATE"));

                ExportWindow win = new ExportWindow();
                (win.DataContext as ExportViewModel).DataSouce = Data;
                (win.DataContext as ExportViewModel).Columns = cols;
                (win.DataContext as ExportViewModel).Name = Language.Get("Lang.OrderFeeInfo");
                win.Show();
            }

        }

        #region 基础数据查询

        /**
        * 查询海外仓
        */

        private void QueryWarehouseByDes(String des)
        {
            try
            {
                // Loads the overseas warehouses of a country into WarehousingList and
                // WarehouseDic. Single quotes in the code are doubled so the value stays one SQL
                // string literal, and a null code becomes empty. The list is always replaced, so a
                // country without warehouses leaves an empty list.
                string warehouseSql = string.Format(@"select   w.id,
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
                                                 where w.country = '{0}'", (des ?? "").Replace("'", "''"));

                DataTable data = DataAccess.DataRequest.Query(warehouseSql);
                WarehousingList = new ObservableCollection<Warehouse>();
                if (data != null && data.Rows.Count > 0)
                {
                    // WarehouseDic is rebuilt only when rows exist; otherwise the previous
                    // dictionary stays. A later warehouse with the same Code overwrites an earlier
                    // one through the indexer.
                    WarehouseDic = new Dictionary<string, object>();
                    foreach (DataRow temp in data.Rows)
                    {
                        Warehouse T = new Warehouse();
                        T.Id = Converter.Convert<long?>(temp["ID"] == null ? null : temp["ID"]);
                        T.Code = Converter.Convert<string>(temp["CODE"] == null ? "" : temp["CODE"]);
                        T.Name = Converter.Convert<string>(temp["NAME"] == null ? "" : temp["NAME"]);
                        T.Country = Converter.Convert<string>(temp["COUNTRY"] == null ? "" : temp["COUNTRY"]);
                        T.State = Converter.Convert<string>(temp["STATE"] == null ? "" : temp["STATE"]);
                        T.City = Converter.Convert<string>(temp["CITY"] == null ? "" : temp["CITY"]);
                        T.Address = Converter.Convert<string>(temp["ADDRESS"] == null ? "" : temp["ADDRESS"]);
                        T.ZipCode = Converter.Convert<string>(temp["ZIP_CODE"] == null ? "" : temp["ZIP_CODE"]);
                        T.Memo = Converter.Convert<string>(temp["MEMO"] == null ? "" : temp["MEMO"]);
                        T.ContactPerson = Converter.Convert<string>(temp["CONTACT_PERSON"] == null ? "" : temp["CONTACT_PERSON"]);
                        T.ContactPhone = Converter.Convert<string>(temp["CONTACT_PHONE"] == null ? "" : temp["CONTACT_PHONE"]);
                        T.Status = Converter.Convert<int?>(temp["STATUS"] == null ? null : temp["STATUS"]);
                        WarehousingList.Add(T);
                        if (!String.IsNullOrEmpty(T.Code))
                        {
                            WarehouseDic[T.Code] = T;
                        }
                    }
                }
                // SaveDataWarehouse refers to this same collection, which SelectWarehousingCode
                // uses as its unfiltered source.
                SaveDataWarehouse = WarehousingList;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /**
      * 查询亚马逊仓
      */

        private void QueryAmazonWarehouseByDes(String des)
        {
            try
            {
                // Same mapping from the Amazon warehouse table, with two differences. An empty
                // code returns at once, and the list and dictionary are replaced only when rows
                // come back, so otherwise the previous warehouses stay.
                if (String.IsNullOrEmpty(des))
                    return;
                string warehouseSql = string.Format(@"select   w.id,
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
                                                 where w.country = '{0}'", des.Replace("'", "''"));

                DataTable data = DataAccess.DataRequest.Query(warehouseSql);
                if (data != null && data.Rows.Count > 0)
                {
                    WarehousingList = new ObservableCollection<Warehouse>();
                    WarehouseDic = new Dictionary<string, object>();
                    foreach (DataRow temp in data.Rows)
                    {
                        Warehouse T = new Warehouse();
                        T.Id = Converter.Convert<long?>(temp["ID"] == null ? null : temp["ID"]);
                        T.Code = Converter.Convert<string>(temp["CODE"] == null ? "" : temp["CODE"]);
                        T.Name = Converter.Convert<string>(temp["NAME"] == null ? "" : temp["NAME"]);
                        T.Country = Converter.Convert<string>(temp["COUNTRY"] == null ? "" : temp["COUNTRY"]);
                        T.State = Converter.Convert<string>(temp["STATE"] == null ? "" : temp["STATE"]);
                        T.City = Converter.Convert<string>(temp["CITY"] == null ? "" : temp["CITY"]);
                        T.Address = Converter.Convert<string>(temp["ADDRESS"] == null ? "" : temp["ADDRESS"]);
                        T.ZipCode = Converter.Convert<string>(temp["ZIP_CODE"] == null ? "" : temp["ZIP_CODE"]);
                        T.Memo = Converter.Convert<string>(temp["MEMO"] == null ? "" : temp["MEMO"]);
                        T.Status = Converter.Convert<int?>(temp["STATUS"] == null ? null : temp["STATUS"]);
                        T.ContactPerson = Converter.Convert<string>(temp["CONTACT_PERSON"] == null ? "" : temp["CONTACT_PERSON"]);
                        T.ContactPhone = Converter.Convert<string>(temp["CONTACT_PHONE"] == null ? "" : temp["CONTACT_PHONE"]);
                        WarehousingList.Add(T);
                        if (!String.IsNullOrEmpty(T.Code))
                        {
                            WarehouseDic[T.Code] = T;
                        }
                    }
                }
                SaveDataWarehouse = WarehousingList;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }     
        /// <summary>
        /// 仓库变动
        /// </summary>
        private void WarehouseSelectionChanged()
        {
            // Copies the chosen warehouse's name, state, contact, city, phone, zip code and
            // address into the consignee fields. An empty or unknown code, or a dictionary not yet
            // built, changes nothing.
            if (String.IsNullOrEmpty(TelrebexWarehousingCode))
                return;
            if (WarehouseDic != null)
            {
                if (!WarehouseDic.ContainsKey(TelrebexWarehousingCode))
                {
                    return;
                }
                var temp = (Warehouse)WarehouseDic[TelrebexWarehousingCode];
                if (temp == null) return;
                ConsigneeCompanyNameOrPerson = temp.Name;
                ConsigneeProvince = temp.State;
                ConsigneeContactsUser = temp.ContactPerson;
                ConsigneeCity = temp.City;
                ConsigneeContactPhone = temp.ContactPhone;
                ConsigneeZipcode = temp.ZipCode;
                ConsigneeAddress = temp.Address;
            }
        }
        /// <summary>
        /// 类型变动
        /// </summary>
        private void DesTypeSelectionChanged()
        {
            // Reloads the warehouse list for the destination type. An empty destination only shows
            // a message and keeps everything as it is.
            if (String.IsNullOrEmpty(ConsigneeDes))
            {
                MessageBox.Show(Language.Get("Lang.Des") + Language.Get("Lang.Msg.Empty"));
                return;
            }

            if (ConsigneeDesType == 1)
                QueryAmazonWarehouseByDes(ConsigneeDes);
            else if (ConsigneeDesType == 2)
                QueryWarehouseByDes(ConsigneeDes);
            else
            {
                // Any type other than 1 or 2, null included, blanks the consignee fields.
                InitEmptyConsignee();
            }
        }

        private void DesSelectionChanged()
        {
            // Loads the active product channels that have an active link to the destination's
            // country code. An empty result replaces the list with an empty one and warns. A
            // missing DELIVERY_TYPE defaults to 1.
            if (String.IsNullOrEmpty(ConsigneeDes)) return;
            try
            {
                String ExpressModelSql = string.Format(@"SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.DELIVERY_TYPE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS=1 AND T.ID IN
                         (SELECT DISTINCT PC.PRODUCT_CHANNEL_ID FROM T_PRODUCT_CHANNEL_COUNTRY PC
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1 AND  C.CODE = '{0}' ) ", ConsigneeDes.Replace("'", "''"));
                DataTable data = DataAccess.DataRequest.Query(ExpressModelSql);
                if (data != null && data.Rows.Count > 0)
                {
                    ExpressModels = new ObservableCollection<ExpressModel>();

                    foreach (DataRow temp in data.Rows)
                    {
                        ExpressModel T = new ExpressModel();
                        T.Id = Converter.Convert<int?>((temp["ID"] == null ? null : temp["ID"]));
                        T.Code = Converter.Convert<string>((temp["CODE"] == null ? "" : temp["CODE"]));
                        T.Name = Converter.Convert<string>((temp["NAME"] == null ? "" : temp["NAME"]));
                        T.DeliveryType = Converter.Convert<int?>(temp["DELIVERY_TYPE"] == null ? 1 : temp["DELIVERY_TYPE"]);
                        ExpressModels.Add(T);
                    }
                }
                else
                {
                    ExpressModels = new ObservableCollection<ExpressModel>();
                    MessageBox.Show(Language.Get("Lang.Msg.ExpressModelIsEmpty"));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 初始化收件人信息为空
        /// </summary>
        private void InitEmptyConsignee()
        {
            ConsigneeCompanyNameOrPerson = "";
            ConsigneeProvince = "";
            ConsigneeContactsUser = "";
            ConsigneeCity = "";
            ConsigneeContactPhone = "";
            ConsigneeZipcode = "";
            ConsigneeAddress = "";
        }

        private void QueryEnclosureList(Nullable<Int64> orderId)
        {
            try
            {
                // Loads the attachments and adds PATH_S, which is the stored path prefixed with
                // the file-server base URL from the Fs.Server.Url app setting. Rows without a path
                // get an empty PATH_S.
                string sql = string.Format(@"select id,name,path,memo,order_id from T_ORDER_ATTACHMENT where order_id={0}", orderId);
                EnclosureData = DataAccess.DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, DataColumnUtils.Create("PATH_S", ""));
                if (EnclosureData != null && EnclosureData.Rows.Count > 0)
                {
                    foreach (DataRow row in EnclosureData.Rows)
                    {
                        if (row["PATH"] != null && !string.IsNullOrEmpty(row["PATH"].ToString()))
                        {
                            row["PATH_S"] = System.Configuration.ConfigurationManager.AppSettings["Fs.Server.Url"] + Converter.Convert<string>(row["PATH"]);
                        }
                        else
                        {
                            row["PATH_S"] = "";
                        }
                    }

                    // The count goes into the tab title in red. With no attachments the title is
                    // left unchanged.
                    EnclosureTitle = Language.Get("Lang.EnclosureTitle") + " +" + EnclosureData.Rows.Count;
                    EnclosureTitleForeground = "Red";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Reads a whole local file into memory. A missing file gives an empty array and a read
        /// error gives null. The stream is closed in finally in both cases.
        /// </summary>
        private static byte[] File2Bytes(string path)
        {
            if (!File.Exists(path))
            {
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
            catch (Exception ex)
            {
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
        /// 添加附件
        /// </summary>
        /// <param name="fileName"></param>
        private void addFile(String fileName)
        {
            // Uploads one local file as Base64 to /order/attachment/add and, on success, adds a
            // row for it to EnclosureData with the returned path. EnclosureData must already be
            // loaded, because the new row is created from it.
            if (String.IsNullOrEmpty(fileName))
                return;
            // If File2Bytes returns null, ToBase64String throws ArgumentNullException, which
            // reaches the caller's catch.
            string base64 = Convert.ToBase64String(File2Bytes(fileName));
            string name = System.IO.Path.GetFileName(fileName);
            // The limit counts bytes in the system default encoding after trimming. A name of 50
            // single-byte characters passes, while 26 characters of two bytes each (52 bytes) is
            // refused.
            if (System.Text.Encoding.Default.GetByteCount(name.Trim()) > 50)
            {
                MessageBox.Show(Language.Get("Lang.Msg.FileNameLength"));
                return;
            }
            var dic = new { base64 = base64, name = name };
            var params1 = JsonConvert.SerializeObject(dic);

            Result<string> result = DataAccess.DataRequest.Post<string>("/order/attachment/add", params1, 300000);
            if (result.Status == "success")
            {
                // The row gets no ID here, and its order id is null for a new order.
                DataRow row = EnclosureData.NewRow();
                row["NAME"] = name;
                String tempStr = Converter.Convert<string>(result.Data);
                row["PATH"] = tempStr;
                row["ORDER_ID"] = Id;

                if (!string.IsNullOrEmpty(tempStr))
                {
                    row["PATH_S"] = System.Configuration.ConfigurationManager.AppSettings["Fs.Server.Url"] + tempStr;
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
        /// 添加附件
        /// </summary>
        private void AddEnclosure()
        {
            try
            {
                // A cancelled dialog uploads nothing.
                var dialog = new Microsoft.Win32.OpenFileDialog();
                if (dialog.ShowDialog() == true)
                {
                    string fileName = dialog.FileName;
                    addFile(fileName);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void AddFileByDragEnter(ExCommandParameter p)
        {
            try
            {
                // Accepts the drop as a copy and uploads each non-blank dropped path in order. An
                // exception stops the remaining files, while those already uploaded stay.
                DragEventArgs e = p.EventArgs as DragEventArgs;
                e.Effects = DragDropEffects.Copy;
                var path = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                if (path == null || path.Length == 0)
                {
                    return;
                }
                var filePath = path[0];
                foreach (var s in path)
                {
                    if (!String.IsNullOrWhiteSpace(s))
                        addFile(s);
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void AddFileByCtrlV()
        {
            try
            {
                // Uploads every non-blank file path on the clipboard's file-drop list, one addFile
                // call each. An exception stops the remaining files.
                if (Clipboard.GetFileDropList().Count > 0)
                {
                    foreach (string file in Clipboard.GetFileDropList())
                    {
                        if (!String.IsNullOrWhiteSpace(file))
                            addFile(file);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DelEnclosure()
        {
            try
            {
                // Deletes the ticked attachments on the server by id, then removes the ticked rows
                // from the grid. Rows whose ID text is empty are left out of the server list.
                if (EnclosureData == null || EnclosureData.Rows.Count == 0)
                {
                    return;
                }
                // ID values are read as text, so a database null becomes an empty string here.
                var listId = EnclosureData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (listId.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Enclosure"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<Object> data = new List<Object>();
                        foreach (var id in listId)
                        {
                            if (id != null && !String.IsNullOrWhiteSpace(id.ToString()))
                            {
                                Dictionary<String, Int64> temp = new Dictionary<String, Int64>();
                                temp.Add("id", Int64.Parse(id.ToString()));
                                data.Add(temp);
                            }
                        }
                        var params1 = JsonConvert.SerializeObject(data);
                        Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/attachment/delete", params1, 300000);
                        // Local rows are removed before the result is checked, so they leave the
                        // grid even when the server reports failure.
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
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void DeleteFile()
        {
            // Collects the rows first and removes them in a second loop, because removing from
            // Rows while enumerating it throws InvalidOperationException.
            List<DataRow> datatow = new List<DataRow>(); ;
            foreach (DataRow row in EnclosureData.Rows)
            {
                if (row["IsSelected"].Equals("True"))
                {
                    datatow.Add(row);
                }
            }
            foreach (var item in datatow)
            {
                EnclosureData.Rows.Remove(item);
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        private void DownloadEnclosure()
        {
            try
            {
                // Downloads the selected attachment from its PATH_S URL to a location the user
                // picks. The suggested name inserts a dash and today's yyyyMMdd stamp before the
                // first dot, so "report.v2.pdf" becomes "report-<stamp>.v2.pdf". A name without a
                // dot makes Substring throw, and the catch shows the message.
                if (EnclosureRow == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var id = Converter.Convert<Int64?>(EnclosureRow["ID"]);
                if (id == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var filePath = Converter.Convert<string>(EnclosureRow["PATH_S"]); ;
                string name = Converter.Convert<string>(EnclosureRow["NAME"]);
                string subName = name.Substring(name.IndexOf("."));
                string subNameTemp = name.Substring(0, name.IndexOf("."));
                System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog
                {
                    RestoreDirectory = true,
                    FileName = subNameTemp + "-" + DateTime.Now.ToString("yyyyMMdd") + subName
                };
                if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    byte[] bytes = File2Bytes(filePath);
                    if (System.IO.File.Exists(save.FileName))
                    {
                        System.IO.File.Delete(save.FileName);
                    }
                    // WebClient.DownloadFile fetches the URL and writes it straight to the chosen
                    // path.
                    WebClient wc = new WebClient();
                    wc.DownloadFile(filePath, save.FileName);
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"),
                        System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                    {
                        System.Diagnostics.Process.Start(save.FileName);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void GetRecipientInformation(Nullable<Int32> clientId)
        {
            // Prefills the sender fields from the client record of the ClientId property rather
            // than the parameter. The phone comes from SENDER_SMS, and both SenderName and
            // SenderUnit come from SENDER_NAME.
            if (ClientId == null)
            {
                return;
            }

            string sql = string.Format(@"SELECT U.ID,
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
                      FROM T_CLIENT U where U.ID={0}", ClientId);
            // The result of QueryDictionary is indexed directly, so every selected column must be
            // present as a key.
            Dictionary<String, Object> dic = DataAccess.DataRequest.QueryDictionary(sql);

            SenderName = Converter.Convert<string>((dic["SENDER_NAME"] == null ? null : dic["SENDER_NAME"]));
            SenderAddress = Converter.Convert<string>((dic["SENDER_ADDRESS"] == null ? null : dic["SENDER_ADDRESS"]));
            SenderEmail = Converter.Convert<string>((dic["EMAIL"] == null ? null : dic["EMAIL"]));
            SenderContactPhone = Converter.Convert<string>((dic["SENDER_SMS"] == null ? null : dic["SENDER_SMS"]));
            SenderUnit = Converter.Convert<string>((dic["SENDER_NAME"] == null ? null : dic["SENDER_NAME"]));
        }

        private void QueryPreOrderTotalAmout(Nullable<Int64> orderId)
        {
            try
            {
                // Sums quantity times value over all forecast cargo lines of the order, with a
                // null quantity or value counting as 0. A new order returns at once.
                if (orderId == null || orderId == 0)
                {
                    return;
                }
                string sql = string.Format(@"
                        select
                            sum((nvl(c.QUANTITY,0)*nvl(c.VALUE,0))) as amount
                    from T_CARGO_PRE c
                                   left join
                                   T_PACKING_LIST_PRE p on p.id=c.PACKING_LIST_ID
                     where ORDER_ID={0} 
                ", orderId);
                Dictionary<String, Object> dic = DataAccess.DataRequest.QueryDictionary(sql);
                // The sum is formatted with {0:F} (two decimals by default) and converted back, so
                // 1234.567 becomes 1234.57. A null sum stays null.
                PreOrderAmount = Converter.Convert<decimal?>(dic["AMOUNT"] == null ? null : string.Format("{0:F}", dic["AMOUNT"]));
            }
            catch (Exception ex)
            {
                // Errors go to the caller. In Query that caller is the worker's DoWork, which
                // shows them in a message box.
                throw;
            }
        }
    }

}
