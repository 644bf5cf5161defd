/*
 * Backs a dialog for creating or editing one pickup record, with every field exposed as a property
 * that raises change notifications for binding. Query treats a null Id as a new record: it only
 * decides whether the save action is shown, from the user's permissions. For an existing Id it
 * also loads that row, joined with its client name, into the properties. ClientCommand and
 * ClickDateCommand fill the client and pickup date from user actions. UpdateCommand checks the
 * fields in a fixed order, posts them as JSON to the pickup addOrUpdate service and closes the
 * window with DialogResult true on success, while CloseCommand closes it with false.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Common.Utils;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using TELREBEX.Base.Data;
using System.Text.RegularExpressions;
using TELREBEX.Base.Include;
using TELREBEX.Base.Include;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// Plain state holder plus command handlers; no field is shared between instances except the
    /// static RGX pattern, so each window gets its own copy of the record being edited.
    /// </summary>
    class PickUpUpdateWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Accepts only one or more ASCII digits with no sign or separator, so Update rejects a
        /// negative piece count such as -3 because its string form starts with '-'.
        /// </summary>
        private static Regex RGX = new Regex(@"^[0-9]+$");
        /// <summary>
        /// 查看修改指令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }
        /// <summary>
        /// 选择客户
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }
        /// <summary>
        /// 更新命令
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        /// <summary>
        /// 点击日期
        /// </summary>
        public DelegateCommand ClickDateCommand { get; private set; }
        /// <summary>
        /// 隐藏或者显示修改操作
        /// </summary>
        private string _isHiddenUpdateCommand;
        /// <summary>
        /// Holds one of the VisibilityModel values, assigned only by Query, so the save or update
        /// action stays at whatever it was last set to until Query runs.
        /// </summary>
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                this.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }


        private long? _Id;
        /// <summary>
        /// Key of the pickup row; null or a value of 0 or less sends Update down the save branch,
        /// and a positive value sends it down the update branch, while Query reads the row for any
        /// non-null value.
        /// </summary>
        public long? Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private DateTime? _PickupDate;
        /// <summary>
        /// Must be non-null before Update will post; it is set either by the bound date control, by
        /// ClickDate or from the loaded row.
        /// </summary>
        public DateTime? PickupDate
        {
            get { return _PickupDate; }
            set
            {
                _PickupDate = value;
                this.RaisePropertyChanged("PickupDate");
            }
        }

        private int? _ClientId;
        /// <summary>
        /// Filled from the client picker or the loaded row; Update refuses to save while it is
        /// null, and it is checked before any other field.
        /// </summary>
        public int? ClientId
        {
            get { return _ClientId; }
            set
            {
                _ClientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        private string _ClientName;
        public string ClientName
        {
            get { return _ClientName; }
            set
            {
                _ClientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }



        private int? _Pieces;
        public int? Pieces
        {
            get { return _Pieces; }
            set
            {
                _Pieces = value;
                this.RaisePropertyChanged("Pieces");
            }
        }
        private decimal? _Weight;
        public decimal? Weight
        {
            get { return _Weight; }
            set
            {
                _Weight = value;
                this.RaisePropertyChanged("Weight");
            }
        }
        private decimal? _Volume;
        public decimal? Volume
        {
            get { return _Volume; }
            set
            {
                _Volume = value;
                this.RaisePropertyChanged("Volume");
            }
        }

        private string _Province;
        public string Province
        {
            get { return _Province; }
            set
            {
                _Province = value;
                this.RaisePropertyChanged("Province");
            }
        }

        private string _City;
        public string City
        {
            get { return _City; }
            set
            {
                _City = value;
                this.RaisePropertyChanged("City");
            }
        }

        private string _Address;
        public string Address
        {
            get { return _Address; }
            set
            {
                _Address = value;
                this.RaisePropertyChanged("Address");
            }
        }

        private string _Contact;
        public string Contact
        {
            get { return _Contact; }
            set
            {
                _Contact = value;
                this.RaisePropertyChanged("Contact");
            }
        }

        private string _Phone;
        public string Phone
        {
            get { return _Phone; }
            set
            {
                _Phone = value;
                this.RaisePropertyChanged("Phone");
            }
        }

        private string _PickupName;
        public string PickupName
        {
            get { return _PickupName; }
            set
            {
                _PickupName = value;
                this.RaisePropertyChanged("PickupName");
            }
        }

        private string _PickupPhone;
        public string PickupPhone
        {
            get { return _PickupPhone; }
            set
            {
                _PickupPhone = value;
                this.RaisePropertyChanged("PickupPhone");
            }
        }

        private string _LicensePlate;
        public string LicensePlate
        {
            get { return _LicensePlate; }
            set
            {
                _LicensePlate = value;
                this.RaisePropertyChanged("LicensePlate");
            }
        }

        private string _CreateUser;
        public string CreateUser
        {
            get { return _CreateUser; }
            set
            {
                _CreateUser = value;
                this.RaisePropertyChanged("CreateUser");
            }
        }

        private DateTime? _CreateDate;
        public DateTime? CreateDate
        {
            get { return _CreateDate; }
            set
            {
                _CreateDate = value;
                this.RaisePropertyChanged("CreateDate");
            }
        }

        private string _ModifyUser;
        public string ModifyUser
        {
            get { return _ModifyUser; }
            set
            {
                _ModifyUser = value;
                this.RaisePropertyChanged("ModifyUser");
            }
        }

        private DateTime? _ModifyDate;
        public DateTime? ModifyDate
        {
            get { return _ModifyDate; }
            set
            {
                _ModifyDate = value;
                this.RaisePropertyChanged("ModifyDate");
            }
        }

        private int? _Status;
        /// <summary>
        /// Loaded from the row and sent back unchanged by Update; nothing in this class edits it.
        /// </summary>
        public int? Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        private string _Memo;
        public string Memo
        {
            get { return _Memo; }
            set
            {
                _Memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }
        /// <summary>
        /// 数量的正则
        /// </summary>
        private Regex NUMREGEX = new Regex(@"^\d+(\.\d+)?$");
        /// <summary>
        /// 构造
        /// </summary>
        public PickUpUpdateWindowViewModel()
        {
            // Each command forwards straight to a method below; the two that take a Window receive
            // it as the command parameter so they can set its DialogResult.
            this.QueryCommand = new DelegateCommand(this.Query);
            this.UpdateCommand = new DelegateCommand<Window>(this.Update);
            this.ClientCommand = new DelegateCommand(this.Client);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            this.ClickDateCommand = new DelegateCommand(this.ClickDate);
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void CloseWindown(Window win)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return false, which the caller can treat as cancelled.
            win.DialogResult = false;
        }

        /// <summary>
        /// 点击日期
        /// </summary>
        private void ClickDate()
        {
            // Overwrites any existing date with the current local time; Update later converts it
            // to UTC before sending.
            PickupDate = DateTime.Now;
        }

        /// <summary>
        /// 选择客户
        /// </summary>
        public void Client()
        {
            try
            {
                var win = new Views.WIN.ClientSelectWindow();
                // ShowDialog returns a nullable bool, so closing the picker any other way than
                // with a true result leaves ClientId and ClientName as they were.
                var isSave = win.ShowDialog();
                if (isSave == true)
                {
                    // The picker's ClientId is converted rather than assigned, so its value is
                    // turned into the nullable int that Update later checks and sends.
                    ClientId = Common.Utils.Converter.Convert<int?>(win.ClientId);
                    ClientName = win.ClientName;
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening the picker or reading its result is shown to the user
                // instead of propagating out of the command.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {
            try
            {
                // Starts hidden on every call, so the action is shown only when one of the
                // permission checks below passes.
                IsHiddenUpdateCommand = Models.VisibilityModel.COLLAPSED;
                // A null Id means a new record: nothing is loaded, and the action becomes visible
                // only with the add permission.
                if (this.Id == null)
                {
                    if (Common.UserPermition.HasPermition(Data.Language.Get("Lang.RolePermissionsSetting.AddPickup")))
                    {
                        IsHiddenUpdateCommand = Models.VisibilityModel.VISIBLE;
                    }
                    // Leaves every field at its current value, so a new record starts from
                    // whatever the caller already assigned.
                    return;
                }
                // A non-null Id of 0 or less still goes on to the query below, but the action
                // stays collapsed because this check needs a positive Id.
                if (this.Id > 0 && Common.UserPermition.HasPermition(Data.Language.Get("Lang.RolePermissionsSetting.UpdatePickup")))
                {
                    IsHiddenUpdateCommand = Models.VisibilityModel.VISIBLE;
                }

                // The left join keeps the pickup row even when its client no longer exists, in
                // which case CLIENT_NAME comes back empty; the dictionary keys read below are the
                // selected column names in upper case.
                var sql = string.Format(@"select p.id,
                                               p.pickup_date,
                                               p.pieces,
                                               p.weight,
                                               p.volume,
                                               p.province,
                                               p.city,
                                               p.address,
                                               p.contact,
                                               p.phone,
                                               p.pickup_name,
                                               p.pickup_phone,
                                               p.license_plate,
                                               p.status,
                                               p.memo,
                                               p.client_id,
                                               c.name as client_name
                                          from t_pickup p
                                          left join t_client c on c.id = p.client_id
                                          where 1 = 1 and p.id={0} ", this.Id);


                /// <summary>
                /// 执行快件查询返回结果集,已转换为字典
                /// </summary>
                var d = DataRequest.QueryDictionary(sql);
                // Each column goes through the shared Converter so that database values become the
                // nullable property types; every assignment raises its own change notification, so
                // the bound view refreshes field by field.
                PickupDate = Converter.Convert<DateTime?>(d["PICKUP_DATE"]);
                ClientId = Converter.Convert<int?>(d["CLIENT_ID"]);
                ClientName = Converter.Convert<string>(d["CLIENT_NAME"]);
                Pieces = Converter.Convert<int?>(d["PIECES"]);
                Weight = Converter.Convert<decimal?>(d["WEIGHT"]);
                Volume = Converter.Convert<decimal?>(d["VOLUME"]);
                Province = Converter.Convert<string>(d["PROVINCE"]);
                City = Converter.Convert<string>(d["CITY"]);
                Address = Converter.Convert<string>(d["ADDRESS"]);
                Contact = Converter.Convert<string>(d["CONTACT"]);
                Phone = Converter.Convert<string>(d["PHONE"]);
                PickupName = Converter.Convert<string>(d["PICKUP_NAME"]);
                PickupPhone = Converter.Convert<string>(d["PICKUP_PHONE"]);
                LicensePlate = Converter.Convert<string>(d["LICENSE_PLATE"]);
                Status = Converter.Convert<int?>(d["STATUS"]);
                Memo = Converter.Convert<string>(d["MEMO"]);
            }
            catch (Exception ex)
            {
                // Covers both a failed query and a missing key when reading the result, so a
                // partly loaded record can remain in the earlier properties if the failure happens
                // midway.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 更新操作
        /// </summary>
        public void Update(Window win)
        {
            try
            {
                /// <summary>
                /// 检查
                /// </summary>
                if (ClientId == null)
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg9"));
                    return;
                }
                // Pieces is required; the null test comes first so ToString is never asked to
                // prove a missing value, and the digit pattern then rules out negatives.
                if (Pieces == null || !RGX.IsMatch(Pieces.ToString()))
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg1"));
                    return;
                }
                // Weight and Volume are optional, but when present their text form must be digits
                // with at most one decimal part, so 2.50 passes while -1.5 fails on its sign.
                if (Weight != null && !NUMREGEX.IsMatch(Weight.ToString()))
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg2"));
                    return;
                }
                if (Volume != null && !NUMREGEX.IsMatch(Volume.ToString()))
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg3"));
                    return;
                }
                // Contact, Phone, City and Address must each be non-empty, checked in that order;
                // only the first failing field is reported because each check returns at once.
                if (string.IsNullOrEmpty(Contact))
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg4"));
                    return;
                }
                if (string.IsNullOrEmpty(Phone))
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg5"));
                    return;
                }
                if (string.IsNullOrEmpty(City))
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg6"));
                    return;
                }
                if (string.IsNullOrEmpty(Address))
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg7"));
                    return;
                }
                // Checked last, so a dialog missing both a client and a date reports only the
                // client.
                if (this.PickupDate == null)
                {
                    MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + Data.Language.Get("Lang.Msg.pickUpMsg8"));
                    return;
                }
                //时间戳的开始时间
                DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                //获取时间戳
                long pickUpDate = (this.PickupDate.Value.ToUniversalTime().Ticks - startTime.Ticks) / 10000;
                // The date sent is milliseconds since 1970-01-01 UTC, computed above from ticks
                // divided by 10000: a PickupDate of 1970-01-01 00:00:01 UTC gives 10,000,000 ticks
                // past the epoch and so 1000. Nullable properties are serialized as they stand,
                // and a null Id goes out as null, which the service receives for a new record.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    id = this.Id,
                    pickup_date = pickUpDate,
                    client_id = this.ClientId,
                    pieces = this.Pieces,
                    weight = this.Weight,
                    volume = this.Volume,
                    province = this.Province,
                    city = this.City,
                    address = this.Address,
                    contact = this.Contact,
                    phone = this.Phone,
                    pickup_name = this.PickupName,
                    pickup_phone = this.PickupPhone,
                    license_plate = this.LicensePlate,
                    status = this.Status,
                    memo = this.Memo
                });

                /// <summary>
                /// 调用服务
                /// </summary>
                var resultModel = DataRequest.Post<int?>("/pickup/addOrUpdate", json, 300000);

                // The same service call handles both cases; only the wording of the result message
                // depends on whether Id is positive, and the outcome is judged solely by the
                // returned Status being the text success.
                if (this.Id != null && this.Id > 0)
                {
                    if (resultModel.Status == "success")
                    {
                        MessageBox.Show(Data.Language.Get("Lang.UpdateSuccess"));
                        // Closing with true lets the opener tell a successful save apart from a
                        // cancel; on failure the window stays open with the user's entries intact
                        // so they can correct and retry.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Data.Language.Get("Lang.UpdateFailed") + " " + resultModel.Message);
                    }
                }
                else
                {
                    if (resultModel.Status == "success")
                    {
                        MessageBox.Show(Data.Language.Get("Lang.SaveSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Data.Language.Get("Lang.SaveFailed") + " " + resultModel.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors from the JSON serialization, the service call and from reading
                // the result, so a failed post leaves the dialog open and shows only the exception
                // message.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
