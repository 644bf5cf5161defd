/*
 * Loads one product channel record into bindable properties and edits it in a dialog, then posts
 * it back to the server as either a new channel or an update. Query must run first, once Id has
 * been set: it decides which save button is visible, fills the scalar fields from
 * t_product_channel and builds DataTable from the channel's active countries. The search box
 * (SelectDes) filters SaveDataDes into DataDes, and choosing a country (DesSelectionChanged)
 * appends it to DataTable. DeleteCountry removes the ticked rows. Update validates the form and
 * sends the fields plus every country ID in DataTable as a one-element JSON array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Sys;
using Common.Views;
using System.Data;
using Newtonsoft.Json;
using Common.Utils;

namespace TELREBEX.Base.ViewModels.Sys
{
    /// <summary>
    /// Holds the edit form's state; every property raises PropertyChanged with its own name so the
    /// bound window refreshes.
    /// </summary>
    class ProductChannelManagementUpdateWindowViewModel : NotificationObject
    {

        #region Command

        public DelegateCommand PriceRuleCommand { private set; get; }
        public DelegateCommand QueryCommand { private set; get; }
        /// <summary>
        /// UpdateCommand and SaveCommand both run Update, which picks the add or update endpoint
        /// from Id.
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { private set; get; }
        public DelegateCommand<Window> SaveCommand { private set; get; }
        public DelegateCommand<Window> CloseCommand { private set; get; }
        public DelegateCommand SelectDesCommand { private set; get; }
        public DelegateCommand DeleteCountryCommand { private set; get; }

        /// <summary>
        /// Fired when a country is picked in the dropdown; it copies the pick from CountryId into
        /// DataTable.
        /// </summary>
        public DelegateCommand DesSelectionChangedCommand { private set; get; }
        public DelegateCommand OrderValidatedCommand { private set; get; }




        #endregion

        #region 参数


        /// <summary>
        /// Loaded from the VALIDATED column, which defaults to "0" when that column is null.
        /// </summary>
        private int? _validated;
        public int? Validated
        {
            get { return _validated; }
            set
            {
                _validated = value;
                RaisePropertyChanged("Validated");
            }
        }

        /// <summary>
        /// Null or 0 means a new channel: Query turns null into 0, and Update then posts to the add
        /// endpoint.
        /// </summary>
        private long? _id;
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }


        private int? _status;
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        private string _code;
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        private int? _type;
        public int? Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        private int? _deliveryType;
        public int? DeliveryType
        {
            get { return _deliveryType; }
            set
            {
                _deliveryType = value;
                RaisePropertyChanged("DeliveryType");
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Bound to the dropdown's selected country and read by DesSelectionChanged; Update also
        /// sends it as countryId, separate from the ids list.
        /// </summary>
        private long? _countryId;
        public long? CountryId
        {
            get { return _countryId; }
            set
            {
                _countryId = value;
                RaisePropertyChanged("CountryId");
            }
        }

        private int? _isCharge;
        public int? IsCharge
        {
            get { return _isCharge; }
            set
            {
                _isCharge = value;
                RaisePropertyChanged("IsCharge");
            }
        }

        private string _instructions;
        public string Instructions
        {
            get { return _instructions; }
            set
            {
                _instructions = value;
                RaisePropertyChanged("Instructions");
            }
        }

        private string _extractionTime;
        public string ExtractionTime
        {
            get { return _extractionTime; }
            set
            {
                _extractionTime = value;
                RaisePropertyChanged("ExtractionTime");
            }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }

        private string _createUser;
        public string CreateUser
        {
            get { return _createUser; }
            set
            {
                _createUser = value;
                RaisePropertyChanged("CreateUser");
            }
        }

        private string _modifyUser;
        public string ModifyUser
        {
            get { return _modifyUser; }
            set
            {
                _modifyUser = value;
                RaisePropertyChanged("ModifyUser");
            }
        }

        private DateTime? _createDate;
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                RaisePropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// Script text edited in the JavaScript editor that OrderValidated opens.
        /// </summary>
        private string _validateRule;
        public string ValidateRule
        {
            get { return _validateRule; }
            set
            {
                _validateRule = value;
                RaisePropertyChanged("ValidateRule");
            }
        }

        private DateTime? _modifyDate;
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                RaisePropertyChanged("ModifyDate");
            }
        }

        /// <summary>
        /// Visibility string for the add button; Query makes it visible only for a new record when
        /// the user has the add-channel permission.
        /// </summary>
        private string _isShowBtn1;
        public string IsShowBtn1
        {
            get { return _isShowBtn1; }
            set
            {
                _isShowBtn1 = value;
                RaisePropertyChanged("IsShowBtn1");
            }
        }

        /// <summary>
        /// Visibility string for the update button; Query makes it visible only for an existing
        /// record when the user has the update-channel permission.
        /// </summary>
        private string _isShowBtn2;
        public string IsShowBtn2
        {
            get { return _isShowBtn2; }
            set
            {
                _isShowBtn2 = value;
                RaisePropertyChanged("IsShowBtn2");
            }
        }

        /// <summary>
        /// Search text typed into the country box; SelectDes filters on it.
        /// </summary>
        private string _des;
        public string Des
        {
            get { return _des; }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }

        /// <summary>
        /// Countries currently offered in the dropdown, a filtered subset of SaveDataDes (or
        /// SaveDataDes itself when the search is blank).
        /// </summary>
        private IList<DestinationModel> _dataDes;
        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set
            {
                _dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }
        /// <summary>
        /// Set to true after each search so the filtered dropdown opens.
        /// </summary>
        private bool _isDropDownOpen;
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }
        /// <summary>
        /// Full country list kept as the source that every search filters from, so clearing the
        /// search restores all entries.
        /// </summary>
        private IList<DestinationModel> _saveDataDes;
        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set
            {
                _saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
            }
        }
        /// <summary>
        /// Countries attached to the channel, with ID, CODE, NAME and IsSelected columns; Update
        /// sends its ID column as ids.
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        private string _priceRule;
        public string PriceRule
        {
            get { return _priceRule; }
            set
            {
                _priceRule = value;
                RaisePropertyChanged("PriceRule");
            }
        }

        /// <summary>
        /// Loaded from the CLEARANCE_FEE_RULE column and sent back as tariffFeeRule.
        /// </summary>
        private string _tariffFeeRule;
        public string TariffFeeRule
        {
            get { return _tariffFeeRule; }
            set
            {
                _tariffFeeRule = value;
                RaisePropertyChanged("TariffFeeRule");
            }
        }

        private string _taxRefundFeeRule;

        public string TaxRefundFeeRule
        {
            get { return _taxRefundFeeRule; }
            set
            {
                _taxRefundFeeRule = value;
                RaisePropertyChanged("TaxRefundFeeRule");
            }
        }

        private int? _volumetricMethod;
        public int? VolumetricMethod
        {
            get { return _volumetricMethod; }
            set
            {
                _volumetricMethod = value;
                RaisePropertyChanged("VolumetricMethod");
            }
        }


        private decimal? _volumetricRatio;
        public decimal? VolumetricRatio
        {
            get { return _volumetricRatio; }
            set
            {
                _volumetricRatio = value;
                RaisePropertyChanged("VolumetricRatio");
            }
        }

        private int? _volumetricType;
        public int? VolumetricType
        {
            get { return _volumetricType; }
            set
            {
                _volumetricType = value;
                RaisePropertyChanged("VolumetricType");
            }
        }

        private int? _volumetricValidated;
        public int? VolumetricValidated
        {
            get { return _volumetricValidated; }
            set
            {
                _volumetricValidated = value;
                RaisePropertyChanged("VolumetricValidated");
            }
        }

        private int? _insured;
        public int? Insured
        {
            get { return _insured; }
            set
            {
                _insured = value;
                RaisePropertyChanged("Insured");
            }
        }



        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化窗口类ProductChannelManagementUpdateWindowViewModel
        /// </summary>
        public ProductChannelManagementUpdateWindowViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(Update);
            SaveCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            SelectDesCommand = new DelegateCommand(SelectDes);
            DeleteCountryCommand = new DelegateCommand(DeleteCountry);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);
            PriceRuleCommand = new DelegateCommand(PriceRuleCommd);
            OrderValidatedCommand = new DelegateCommand(OrderValidated);
            // Each list comes from its own ProvideValue call: DataDes is later replaced by search
            // results, while SaveDataDes stays the full list.
            DataDes = new Destination().ProvideValue();
            SaveDataDes = new Destination().ProvideValue();


        }
        #endregion

        #region 命令方法
        /// <summary>
        /// 事件  运费计价规则
        /// </summary>
        public void PriceRuleCommd()
        {
            try
            {


                // The rule editor is seeded with the three current rules, with null turned into an
                // empty string so the documents never receive null.
                PriceRuleWindow priceRuleWindow = new PriceRuleWindow();
                (priceRuleWindow.DataContext as PriceRuleWindowViewModel).OrderPirceRuleDocument.Text = PriceRule == null ? "" : PriceRule;
                (priceRuleWindow.DataContext as PriceRuleWindowViewModel).TariffFeeRuleDocument.Text = TariffFeeRule == null ? "" : TariffFeeRule;
                (priceRuleWindow.DataContext as PriceRuleWindowViewModel).TaxRefundFeeRuleDocument.Text = TaxRefundFeeRule == null ? "" : TaxRefundFeeRule;
                var result = priceRuleWindow.ShowDialog();
                // The rules are copied back only when the dialog returns true; cancelling leaves
                // PriceRule, TariffFeeRule and TaxRefundFeeRule as they were.
                if (result == true)
                {
                    PriceRule = (priceRuleWindow.DataContext as PriceRuleWindowViewModel).OrderPirceRuleDocument.Text;
                    TariffFeeRule = (priceRuleWindow.DataContext as PriceRuleWindowViewModel).TariffFeeRuleDocument.Text;
                    TaxRefundFeeRule = (priceRuleWindow.DataContext as PriceRuleWindowViewModel).TaxRefundFeeRuleDocument.Text;
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens an editable JavaScript editor at 800 by 500 holding ValidateRule, and stores the
        /// edited text only when the dialog returns true.
        /// </summary>
        public void OrderValidated()
        {
            TextWindow textWindow = new TextWindow();
            textWindow.TextLanguage = "JavaScript";
            textWindow.ShowLineNumbers = true;
            textWindow.Width = 800;
            textWindow.Height = 500;
            textWindow.IsEditable = true;
            textWindow.Text = ValidateRule;
            var result = textWindow.ShowDialog();
            if (result == true)
            {
                ValidateRule = textWindow.Text;
            }
        }


        /// <summary>
        /// 事件  选中可选国家选项触发
        /// </summary>
        private void DesSelectionChanged()
        {

            // Only countries in the current DataDes are searched. A country hidden by the active
            // search filter cannot be added.
            if (CountryId != null)
            {
                foreach (var item in DataDes)
                {
                    if (item.Id == CountryId)
                    {

                        // IDs are compared as strings. A country already in the table makes the
                        // method return without adding it, so each country appears at most once.
                        foreach (DataRow dataRow in DataTable.Rows)
                        {
                            if (CountryId.ToString().Equals(dataRow["ID"].ToString()))
                            {
                                return;
                            }
                        }
                        // NAME takes the entry's Cname, which matches the query that aliases
                        // C.CNAME AS NAME when the table is loaded.
                        var row = DataTable.NewRow();
                        row["CODE"] = item.Code;
                        row["ID"] = item.Id;
                        row["NAME"] = item.Cname;
                        DataTable.Rows.Add(row);

                    }
                }
            }


        }

        /// <summary>
        /// 事件  删除选中的行
        /// </summary>
        private void DeleteCountry()
        {
            try
            {
                // Ticked rows are gathered first and removed in a second loop because removing
                // from DataTable.Rows while enumerating it throws.
                List<DataRow> dataRows = new List<DataRow>();
                foreach (DataRow dataRow in DataTable.Rows)
                {
                    // IsSelected must parse as a Boolean; a row that fails to parse throws, and
                    // the catch below ends the method.
                    if (Boolean.Parse(dataRow["IsSelected"].ToString()))
                    {
                        dataRows.Add(dataRow);
                    }
                }

                foreach (var dataRow in dataRows)
                {
                    this.DataTable.Rows.Remove(dataRow);
                }
            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// 事件  搜索框中发生输入
        /// </summary>
        private void SelectDes()
        {
            try
            {
                // A blank or whitespace search restores the full list instead of filtering.
                if (string.IsNullOrWhiteSpace(this.Des))
                {
                    this.DataDes = SaveDataDes;
                }
                else
                {

                    // Each pass overwrites DataDes, so the last character decides which filter is
                    // kept. For example, "abc中" ends with a Chinese-name match, and "中a" ends with
                    // a code or English-name match.
                    char[] ch = this.Des.ToCharArray();
                    for (int i = 0; i < ch.Length; i++)
                    {
                        // A character in the CJK Unified Ideographs range switches to a substring
                        // match on the Chinese name, using the untrimmed search text.
                        if (ch[i] >= 0x4e00 && ch[i] <= 0x9fbb)
                        {
                            this.DataDes = (from p in this.SaveDataDes where p.Cname.Contains(this.Des) select p).ToList();
                        }
                        else
                        {
                            // Other text is trimmed and upper-cased, then matched against Code or
                            // Ename. Entries with an empty Code are left out.
                            this.DataDes = (from P in this.SaveDataDes where (!string.IsNullOrEmpty(P.Code) && (P.Code.Contains(this.Des.ToUpper().Trim()) || P.Ename.Contains(this.Des.ToUpper().Trim()))) select P).ToList();
                        }

                    }
                }
                // The dropdown opens after any search, including a blank one.
                this.IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 事件  关闭窗口
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
        /// <summary>
        /// 事件  更新
        /// </summary>
        private void Update(Window win)
        {
            try
            {
                // Required fields are checked in order: code, name, type, then at least one
                // country. The first one missing shows its message and stops the save.
                if (string.IsNullOrEmpty(Code))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Code"));
                    return;
                }
                if (string.IsNullOrEmpty(Name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                    return;
                }
                if (Type == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.ProductChannel.Type"));
                    return;
                }

                // Country IDs are read from DataTable, so Query must have loaded it; countries
                // added or removed in the grid are reflected here.
                List<string> ids = DataTable.AsEnumerable().Select(i => i["ID"].ToString()).ToList();

                if (ids.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Country"));
                    return;
                }

                List<object> objects = new List<object>();
                // Property names here form the JSON field names the server receives, so renaming
                // one changes the payload.
                var data = new
                {
                    id = Id,
                    code = Code,
                    name = Name,
                    countryId = CountryId,
                    extractionTime = ExtractionTime,
                    instructions = Instructions,
                    isCharge = IsCharge,
                    status = Status,
                    type = Type,
                    deliveryType = DeliveryType,
                    memo = Memo,
                    validated = Validated,
                    validateRule = ValidateRule,
                    ids = ids,
                    volumetricMethod = VolumetricMethod,
                    volumetricRatio = VolumetricRatio,
                    volumetricValidated = VolumetricValidated,
                    insured = Insured,
                    volumetricType = VolumetricType,
                    priceRule = PriceRule,
                    tariffFeeRule = TariffFeeRule,
                    taxRefundFeeRule = TaxRefundFeeRule
                };


                // The record is wrapped in a list, so the body is a JSON array holding one object.
                objects.Add(data);
                string json = JsonConvert.SerializeObject(objects);


                Common.Result<int?> result = null;
                // A null or 0 Id posts to the add endpoint; any other value posts to the update
                // endpoint with the same payload.
                if (Id == null || Id == 0)
                {

                    result = DataRequest.Post<int?>("/productChannel/add", json, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                        // Setting DialogResult on the window shown with ShowDialog closes it and
                        // returns true to the caller. On failure the window stays open with the
                        // server's message.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                    }
                }
                else
                {
                    result = DataRequest.Post<int?>("/productChannel/update", json, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                    }

                }






            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }

        }

        /// <summary>
        /// Must run after the caller sets Id: it sets button visibility, loads the channel row,
        /// then loads the attached countries.
        /// </summary>
        public void Query()
        {
            try
            {
                // Both buttons start collapsed, so a user without the matching permission sees
                // neither.
                IsShowBtn1 = VisibilityModel.COLLAPSED;
                IsShowBtn2 = VisibilityModel.COLLAPSED;
                if (Id == null)
                {
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddProductChannel")))
                    {
                        IsShowBtn1 = VisibilityModel.VISIBLE;
                    }
                    // A new record gets Id 0, so both queries below look up id 0 and Update later
                    // posts to the add endpoint.
                    Id = 0;
                }
                else
                {
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateProductChannel")))
                    {
                        IsShowBtn2 = VisibilityModel.VISIBLE;
                    }
                }
                string sql = string.Format(
                @"select p.id,
                                                       p.code,
                                                       p.name,
                                                       p.country_id,
                                                       p.description,
                                                       p.extraction_time,
                                                       p.is_charged,
                                                       p.status,
                                                       p.create_user,
                                                       p.create_date,
                                                       p.modify_user,
                                                       p.modify_date,
                                                       p.type,
                                                       p.DELIVERY_TYPE,
                                                       p.VALIDATED,
                                                        p.VALIDATE_RULE,
    
                                                        p.VOLUMETRIC_METHOD,
                                                                                                   
                                                        p.VOLUMETRIC_RATIO,
                                                        p.PUBLISHED,
                                                        p.POSITION,
                                                        p.EXPRESS_MODEL_GROUP,
                                                        p.MANAGER,
                                                        p.PRICE_RULE,
                                                        p.VOLUMETRIC_VALIDATED,
                                                        p.INSURED,
                                                        p.VOLUMETRIC_TYPE,
                                                        p.VOLUMETRIC_RULE,
                                                        p.CLEARANCE_FEE_RULE,
                                                        p.TAX_REFUND_FEE_RULE,
                                                       p.memo
                                                  from t_product_channel p where 1=1 and p.id = {0}",
                Id);
                // The fields are filled only when a row comes back; otherwise they keep their
                // current values.
                var dict = DataRequest.QueryDictionary(sql);
                if (dict != null && dict.Count > 0)
                {


                    // Null string columns become empty strings. Null numeric columns are passed to
                    // Converter as an empty string, except STATUS, which passes null, and
                    // VALIDATED, which passes "0".
                    Id = Converter.Convert<long?>(dict["ID"] == null ? null : dict["ID"]);
                    Code = Converter.Convert<string>(dict["CODE"] == null ? "" : dict["CODE"]);
                    Name = Converter.Convert<string>(dict["NAME"] == null ? "" : dict["NAME"]);
                    ExtractionTime = Converter.Convert<string>(dict["EXTRACTION_TIME"] == null ? "" : dict["EXTRACTION_TIME"]);

                    IsCharge = Converter.Convert<int?>(dict["IS_CHARGED"] == null ? "" : dict["IS_CHARGED"]);

                    Instructions = Converter.Convert<string>(dict["DESCRIPTION"] == null ? "" : dict["DESCRIPTION"]);
                    Memo = Converter.Convert<string>(dict["MEMO"] == null ? "" : dict["MEMO"]);
                    Type = Converter.Convert<int?>(dict["TYPE"] == null ? "" : dict["TYPE"]);
                    ValidateRule = Converter.Convert<string>(dict["VALIDATE_RULE"] == null ? "" : dict["VALIDATE_RULE"]);
                    PriceRule = Converter.Convert<string>(dict["PRICE_RULE"] == null ? "" : dict["PRICE_RULE"]);
                    TariffFeeRule = Converter.Convert<string>(dict["CLEARANCE_FEE_RULE"] == null ? "" : dict["CLEARANCE_FEE_RULE"]);
                    TaxRefundFeeRule = Converter.Convert<string>(dict["TAX_REFUND_FEE_RULE"] == null ? "" : dict["TAX_REFUND_FEE_RULE"]);

                    Validated = Converter.Convert<int?>(dict["VALIDATED"] == null ? "0" : dict["VALIDATED"]);
                    DeliveryType = Converter.Convert<int?>(dict["DELIVERY_TYPE"] == null ? "" : dict["DELIVERY_TYPE"]);
                    Status = Converter.Convert<int?>(dict["STATUS"] == null ? null : dict["STATUS"]);
                    CreateUser = Converter.Convert<string>(dict["CREATE_USER"] == null ? "" : dict["CREATE_USER"]);
                    ModifyUser = Converter.Convert<string>(dict["MODIFY_USER"] == null ? "" : dict["MODIFY_USER"]);
                    CreateDate = Converter.Convert<DateTime?>(dict["CREATE_DATE"] == null ? null : dict["CREATE_DATE"]);
                    ModifyDate = Converter.Convert<DateTime?>(dict["MODIFY_DATE"] == null ? null : dict["MODIFY_DATE"]);
                    VolumetricMethod = Converter.Convert<int?>(dict["VOLUMETRIC_METHOD"] == null ? "" : dict["VOLUMETRIC_METHOD"]);
                    VolumetricRatio = Converter.Convert<decimal?>(dict["VOLUMETRIC_RATIO"] == null ? "" : dict["VOLUMETRIC_RATIO"]);
                    VolumetricValidated = Converter.Convert<int?>(dict["VOLUMETRIC_VALIDATED"] == null ? "" : dict["VOLUMETRIC_VALIDATED"]);
                    Insured = Converter.Convert<int?>(dict["INSURED"] == null ? "" : dict["INSURED"]);
                    VolumetricType = Converter.Convert<int?>(dict["VOLUMETRIC_TYPE"] == null ? "" : dict["VOLUMETRIC_TYPE"]);
                }


                // Only links with STATUS 1 for this channel are returned. The WHERE condition on
                // PCC turns the LEFT JOIN into a match on linked countries only.
                string countrieySql = string.Format(@"SELECT C.CNAME AS NAME,C.CODE,C.ID FROM T_COUNTRY C 
                LEFT JOIN T_PRODUCT_CHANNEL_COUNTRY  PCC ON PCC.COUNTRY_ID = C.ID WHERE PCC.STATUS=1  AND PCC.PRODUCT_CHANNEL_ID = {0}", Id == null ? 0 : Id);

                // The table replaces any earlier one, so rows added before a re-query are dropped.
                this.DataTable = DataRequest.Query(countrieySql, DataColumnUtils.IsSelectedDefaultFalse, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        #endregion
    }
}
