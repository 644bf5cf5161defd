/*
 * Holds one client record for binding: each value sits in a private backing field behind a
 * property whose setter stores the value and then calls RaisePropertyChanged with the property's
 * own name. The class adds no validation, defaults or derived values, so whatever a caller
 * assigns, including null, is kept and announced as is. Numeric and date values are nullable, so
 * an unset field stays null rather than zero. Selection state and RaisePropertyChanged come
 * through the Selectable base.
 */
using Common;
using Common.Utils;
using System;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 客户管理
    /// </summary>
    public class ClientModel : Selectable
    {
        /// <summary>
        /// Nullable, so a client not yet stored can carry no ID; the setter raises the notification
        /// even when the new value equals the old one.
        /// </summary>
        private int? _id;
        /// <summary>
        /// ID
        /// </summary>
        public int? Id { get => _id; set { _id = value; RaisePropertyChanged("Id"); } }

        /// <summary>
        /// Stored exactly as assigned; nothing in this class transforms or checks the value before
        /// it is kept and announced.
        /// </summary>
        private string _password;
        /// <summary>
        /// 客户密码
        /// </summary>
        public string Password { get => _password; set { _password = value; RaisePropertyChanged("Password"); } }

        /// <summary>
        /// The notification literal must match the property name Key exactly; renaming the property
        /// without changing the string would leave bindings that listen for Key without updates.
        /// </summary>
        private string _key;
        /// <summary>
        /// 客户代码
        /// </summary>
        public string Key { get => _key; set { _key = value; RaisePropertyChanged("Key"); } }

        /// <summary>
        /// Text fields such as this one accept null and empty strings alike, and neither is
        /// replaced by a default.
        /// </summary>
        private string _name;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string Name { get => _name; set { _name = value; RaisePropertyChanged("Name"); } }

        /// <summary>
        /// Phone and mail values are free text with no format check in this class.
        /// </summary>
        private string _mobilePhone;
        /// <summary>
        /// 手机
        /// </summary>
        public string MobilePhone { get => _mobilePhone; set { _mobilePhone = value; RaisePropertyChanged("MobilePhone"); } }

        private string _email;
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get => _email; set { _email = value; RaisePropertyChanged("Email"); } }

        /// <summary>
        /// ManagerName, ServiceUserName and PickupUserName hold people's names as text, not user
        /// IDs, so nothing here links them to other records.
        /// </summary>
        private string _managerName;
        /// <summary>
        /// 客户经理
        /// </summary>
        public string ManagerName { get => _managerName; set { _managerName = value; RaisePropertyChanged("ManagerName"); } }

        private string _serviceUserName;
        /// <summary>
        /// 客服员
        /// </summary>
        public string ServiceUserName { get => _serviceUserName; set { _serviceUserName = value; RaisePropertyChanged("ServiceUserName"); } }

        private string _pickupUserName;
        /// <summary>
        /// 揽件员
        /// </summary>
        public string PickupUserName { get => _pickupUserName; set { _pickupUserName = value; RaisePropertyChanged("PickupUserName"); } }

        /// <summary>
        /// Source is a nullable int while Type and SettlementMode below are strings, so code that
        /// fills this model has to convert each kind separately.
        /// </summary>
        private int? _source;
        /// <summary>
        /// 客户来源
        /// </summary>
        public int? Source { get => _source; set { _source = value; RaisePropertyChanged("Source"); } }

        private string _type;
        /// <summary>
        /// 客户类型
        /// </summary>
        public string Type { get => _type; set { _type = value; RaisePropertyChanged("Type"); } }

        private string _settlementMode;
        /// <summary>
        /// 结算方式
        /// </summary>
        public string SettlementMode { get => _settlementMode; set { _settlementMode = value; RaisePropertyChanged("SettlementMode"); } }

        private string _settlerName;
        /// <summary>
        /// 结算人
        /// </summary>
        public string SettlerName { get => _settlerName; set { _settlerName = value; RaisePropertyChanged("SettlerName"); } }

        /// <summary>
        /// Has no summary like its neighbours but behaves the same way, storing the value and
        /// notifying under "Country".
        /// </summary>
        private string _country;
        public string Country { get => _country; set { _country = value; RaisePropertyChanged("Country"); } }

        private string _province;
        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get => _province; set { _province = value; RaisePropertyChanged("Province"); } }

        private string _city;
        /// <summary>
        /// 城市
        /// </summary>
        public string City { get => _city; set { _city = value; RaisePropertyChanged("City"); } }

        private string _address;
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get => _address; set { _address = value; RaisePropertyChanged("Address"); } }

        private string _postcode;
        /// <summary>
        /// 邮编
        /// </summary>
        public string Postcode { get => _postcode; set { _postcode = value; RaisePropertyChanged("Postcode"); } }

        /// <summary>
        /// Qq, Wechat, Msn and Skype are free-text account handles; none of them is checked or
        /// normalised here.
        /// </summary>
        private string _qq;
        /// <summary>
        /// QQ
        /// </summary>
        public string Qq { get => _qq; set { _qq = value; RaisePropertyChanged("Qq"); } }

        private string _wechat;
        /// <summary>
        /// 微信
        /// </summary>
        public string Wechat { get => _wechat; set { _wechat = value; RaisePropertyChanged("Wechat"); } }

        private string _msn;
        /// <summary>
        /// MSN
        /// </summary>
        public string Msn { get => _msn; set { _msn = value; RaisePropertyChanged("Msn"); } }

        private string _skype;
        /// <summary>
        /// Skype
        /// </summary>
        public string Skype { get => _skype; set { _skype = value; RaisePropertyChanged("Skype"); } }

        private string _telephone;
        /// <summary>
        /// 电话
        /// </summary>
        public string Telephone { get => _telephone; set { _telephone = value; RaisePropertyChanged("Telephone"); } }

        private string _fax;
        /// <summary>
        /// 传真
        /// </summary>
        public string Fax { get => _fax; set { _fax = value; RaisePropertyChanged("Fax"); } }

        /// <summary>
        /// The Sender group, from SenderName through SenderPhone, holds the client's default sender
        /// details as separate text fields; nothing in this class copies them anywhere else.
        /// </summary>
        private string _senderName;
        /// <summary>
        /// 默认发件人
        /// </summary>
        public string SenderName { get => _senderName; set { _senderName = value; RaisePropertyChanged("SenderName"); } }

        private string _senderCountry;
        /// <summary>
        /// 发件国家
        /// </summary>
        public string SenderCountry { get => _senderCountry; set { _senderCountry = value; RaisePropertyChanged("SenderCountry"); } }

        private string _senderProvince;
        /// <summary>
        /// 发件省份
        /// </summary>
        public string SenderProvince { get => _senderProvince; set { _senderProvince = value; RaisePropertyChanged("SenderProvince"); } }

        private string _senderCity;
        /// <summary>
        /// 发件城市
        /// </summary>
        public string SenderCity { get => _senderCity; set { _senderCity = value; RaisePropertyChanged("SenderCity"); } }

        private string _senderAddress;
        /// <summary>
        /// 发件地址
        /// </summary>
        public string SenderAddress { get => _senderAddress; set { _senderAddress = value; RaisePropertyChanged("SenderAddress"); } }

        private string _senderPostcode;
        /// <summary>
        /// 发件邮编
        /// </summary>
        public string SenderPostcode { get => _senderPostcode; set { _senderPostcode = value; RaisePropertyChanged("SenderPostcode"); } }

        private string _senderSms;
        /// <summary>
        /// 发件短信
        /// </summary>
        public string SenderSms { get => _senderSms; set { _senderSms = value; RaisePropertyChanged("SenderSms"); } }

        private string _senderPhone;
        /// <summary>
        /// 发件电话
        /// </summary>
        public string SenderPhone { get => _senderPhone; set { _senderPhone = value; RaisePropertyChanged("SenderPhone"); } }

        private string _feature;
        /// <summary>
        /// 客户特点
        /// </summary>
        public string Feature { get => _feature; set { _feature = value; RaisePropertyChanged("Feature"); } }

        /// <summary>
        /// A nullable int rather than a bool, so it can carry any integer or null; this class gives
        /// no meaning to particular values.
        /// </summary>
        private int? _creditStatus;
        /// <summary>
        /// 授信开关
        /// </summary>
        public int? CreditStatus { get => _creditStatus; set { _creditStatus = value; RaisePropertyChanged("CreditStatus"); } }

        /// <summary>
        /// decimal keeps the amount exact in base ten, and null means no limit value has been
        /// assigned, which differs from a limit of zero.
        /// </summary>
        private decimal? _creditLimit;
        /// <summary>
        /// 授信额度
        /// </summary>
        public decimal? CreditLimit { get => _creditLimit; set { _creditLimit = value; RaisePropertyChanged("CreditLimit"); } }

        /// <summary>
        /// Any integer is accepted, including zero or negative numbers, since the setter does no
        /// range check.
        /// </summary>
        private int? _paydays;
        /// <summary>
        /// 付款月结日自定义
        /// </summary>
        public int? Paydays { get => _paydays; set { _paydays = value; RaisePropertyChanged("Paydays"); } }

        /// <summary>
        /// The invoice, tax, licence and bank fields that follow have no summaries; each uses the
        /// same store-then-notify setter, with InvoicePrint and InvoiceType as nullable ints and
        /// the rest as strings.
        /// </summary>
        private int? _invoicePrint;
        public int? InvoicePrint { get => _invoicePrint; set { _invoicePrint = value; RaisePropertyChanged("InvoicePrint"); } }

        private int? _invoiceType;
        public int? InvoiceType { get => _invoiceType; set { _invoiceType = value; RaisePropertyChanged("InvoiceType"); } }

        private string _invoiceTitle;
        public string InvoiceTitle { get => _invoiceTitle; set { _invoiceTitle = value; RaisePropertyChanged("InvoiceTitle"); } }

        private string _taxpayerNum;
        public string TaxpayerNum { get => _taxpayerNum; set { _taxpayerNum = value; RaisePropertyChanged("TaxpayerNum"); } }

        private string _taxpayerName;
        public string TaxpayerName { get => _taxpayerName; set { _taxpayerName = value; RaisePropertyChanged("TaxpayerName"); } }

        private string _taxpayerPhone;
        public string TaxpayerPhone { get => _taxpayerPhone; set { _taxpayerPhone = value; RaisePropertyChanged("TaxpayerPhone"); } }

        private string _businessLicense;
        public string BusinessLicense { get => _businessLicense; set { _businessLicense = value; RaisePropertyChanged("BusinessLicense"); } }

        private string _legalPerson;
        public string LegalPerson { get => _legalPerson; set { _legalPerson = value; RaisePropertyChanged("LegalPerson"); } }

        /// <summary>
        /// The property and its notification string both use the spelling LegaoPersonId, so any
        /// binding or mapping has to use that exact name.
        /// </summary>
        private string _legaoPersonId;
        public string LegaoPersonId { get => _legaoPersonId; set { _legaoPersonId = value; RaisePropertyChanged("LegaoPersonId"); } }

        private string _ceoName;
        public string CeoName { get => _ceoName; set { _ceoName = value; RaisePropertyChanged("CeoName"); } }

        private string _bankName;
        public string BankName { get => _bankName; set { _bankName = value; RaisePropertyChanged("BankName"); } }

        private string _bankAccount;
        public string BankAccount { get => _bankAccount; set { _bankAccount = value; RaisePropertyChanged("BankAccount"); } }

        /// <summary>
        /// CreateUser, CreateDate, ModifyUser and ModifyDate are plain settable values; this class
        /// never fills them itself, so they hold only what a caller assigns.
        /// </summary>
        private string _createUser;
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUser { get => _createUser; set { _createUser = value; RaisePropertyChanged("CreateUser"); } }

        private DateTime? _createDate;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get => _createDate; set { _createDate = value; RaisePropertyChanged("CreateDate"); } }

        private string _modifyUser;
        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyUser { get => _modifyUser; set { _modifyUser = value; RaisePropertyChanged("ModifyUser"); } }

        private DateTime? _modifyDate;
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get => _modifyDate; set { _modifyDate = value; RaisePropertyChanged("ModifyDate"); } }

        /// <summary>
        /// A nullable int with no fixed set of allowed values in this class; null and any integer
        /// are kept.
        /// </summary>
        private int? _status;
        /// <summary>
        /// 状态
        /// </summary>
        public int? Status { get => _status; set { _status = value; RaisePropertyChanged("Status"); } }

        /// <summary>
        /// Free text like the other string fields; null is kept rather than turned into an empty
        /// string.
        /// </summary>
        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get => _memo; set { _memo = value; RaisePropertyChanged("Memo"); } }

    }
}
