/*
 * A selectable, bindable user record: identity and login fields, organization and role ids,
 * personal and contact details, audit fields, a status, a memo and several messenger handles. Each
 * setter stores the value and raises change notification under its property name. The two audit
 * date getters differ from the rest: when empty, they stamp the current local time on first read,
 * so a new user reports creation and modification times even if none was ever set.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    public class UserModel : Selectable
    {
        /// <summary>
        /// Id is a string here, while OrganizationId and Roleid are nullable integers.
        /// </summary>
        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private string _account;
        public string Account
        {
            get
            {
                return _account;
            }

            set
            {
                _account = value;
                this.RaisePropertyChanged("Account");
            }
        }

        /// <summary>
        /// Password is stored exactly as assigned, with no hashing, masking or validation in this
        /// class.
        /// </summary>
        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                _password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private Int32? _organizationId;
        public Int32? OrganizationId
        {
            get
            {
                return _organizationId;
            }

            set
            {
                _organizationId = value;
                this.RaisePropertyChanged("OrganizationId");
            }
        }

        private Int32? _roleId;
        /// <summary>
        /// The property is spelt Roleid with a lowercase i, and the notification string matches
        /// that spelling, so bindings must use Roleid.
        /// </summary>
        public Int32? Roleid
        {
            get
            {
                return _roleId;
            }

            set
            {
                _roleId = value;
                this.RaisePropertyChanged("Roleid");
            }
        }

        private string _kind;
        public string Kind
        {
            get
            {
                return _kind;
            }

            set
            {
                _kind = value;
                this.RaisePropertyChanged("Kind");
            }
        }

        /// <summary>
        /// Gender is a nullable integer, and this class gives its values no meaning.
        /// </summary>
        private Int32? _gender;
        public Int32? Gender
        {
            get
            {
                return _gender;
            }

            set
            {
                _gender = value;
                this.RaisePropertyChanged("Gender");
            }
        }
        /// <summary>
        /// Birthday is a string, so no date parsing or validation happens here.
        /// </summary>
        private string _birthday;
        public string Birthday
        {
            get
            {
                return _birthday;
            }

            set
            {
                _birthday = value;
                this.RaisePropertyChanged("Birthday");
            }
        }

        private string _phone;
        public string Phone
        {
            get
            {
                return _phone;
            }

            set
            {
                _phone = value;
                this.RaisePropertyChanged("Phone");
            }
        }

        private string _email;
        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                _email = value;
                this.RaisePropertyChanged("Email");
            }
        }

        private string _departmant;
        /// <summary>
        /// Departmant is spelt this way in both the property and its notification name, so bindings
        /// must use the same spelling.
        /// </summary>
        public string Departmant
        {
            get
            {
                return _departmant;
            }

            set
            {
                _departmant = value;
                this.RaisePropertyChanged("Departmant");
            }
        }

        private string _createUser;
        public string CreateUser
        {
            get
            {
                return _createUser;
            }

            set
            {
                _createUser = value;
                this.RaisePropertyChanged("CreateUser");
            }
        }

        private DateTime? _createDate;
        public DateTime? CreateDate
        {
            get
            {
                // The first read of a null CreateDate stores DateTime.Now, so the value is the
                // time of first read, not of construction. A user built and first shown five
                // minutes later reports the later time.
                if (_createDate == null)
                {
                    // This write goes straight to the field, so no change notification is raised
                    // for the stamped time. The reader still sees it, because the getter returns
                    // it.
                    _createDate = System.DateTime.Now;
                }
                return _createDate;
            }

            set
            {
                // Assigning null clears the value, and the next read stamps a new current time.
                _createDate = value;
                this.RaisePropertyChanged("CreateDate");
            }
        }


        private string _modifyUser;
        public string ModifyUser
        {
            get
            {
                return _modifyUser;
            }

            set
            {
                _modifyUser = value;
                this.RaisePropertyChanged("ModifyUser");
            }
        }

        private DateTime? _modifyDate;
        public DateTime? ModifyDate
        {
            get
            {
                if (_modifyDate == null)
                {
                    // ModifyDate follows the same rule: a null value becomes the time of the next
                    // read. It is not updated when other fields are edited.
                    _modifyDate = System.DateTime.Now;
                }
                return _modifyDate;
            }

            set
            {
                _modifyDate = value;
                this.RaisePropertyChanged("ModifyDate");
            }
        }

        private Int32? _status;
        /// <summary>
        /// Status here is a nullable Int32, wider than the Int16 status of PriceModel and the other
        /// models, so values copied between them need a cast.
        /// </summary>
        public Int32? Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        private string _memo;
        public string Memo
        {
            get
            {
                return _memo;
            }

            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }

        /// <summary>
        /// This and the three messenger handle properties below are free text with no format
        /// checks.
        /// </summary>
        private string _qq;
        public string Qq
        {
            get
            {
                return _qq;
            }

            set
            {
                _qq = value;
                this.RaisePropertyChanged("Qq");
            }
        }

        private string _wechat;
        public string Wechat
        {
            get
            {
                return _wechat;
            }

            set
            {
                _wechat = value;
                this.RaisePropertyChanged("Wechat");
            }
        }

        private string _skype;
        public string Skype
        {
            get
            {
                return _skype;
            }

            set
            {
                _skype = value;
                this.RaisePropertyChanged("Skype");
            }
        }

        private string _msn;
        public string Msn
        {
            get
            {
                return _msn;
            }

            set
            {
                _msn = value;
                this.RaisePropertyChanged("Msn");
            }
        }
    }
}
