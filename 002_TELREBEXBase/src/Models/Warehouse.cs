/*
 * A selectable, bindable warehouse record: an id, status, code and name, address parts split into
 * country, city, address, zip code and state, a memo, creation and modification audit fields, and
 * a contact person and phone. Each setter stores the value and raises change notification under
 * the property's own name. There is no equality check, so even an unchanged assignment notifies.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// The class has no access modifier, so it is internal and usable only inside this assembly.
    /// </summary>
    class Warehouse : Selectable
    {
        /// <summary>
        /// Id is a nullable 64-bit integer, wider than the ids of the other models here.
        /// </summary>
        private Int64? _id;
        public Int64? Id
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

        /// <summary>
        /// Status is a nullable Int32 whose values are not defined in this class.
        /// </summary>
        private Int32? _status;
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

        private string _code;
        public string Code
        {
            get
            {
                return _code;
            }

            set
            {
                _code = value;
                this.RaisePropertyChanged("Code");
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

        /// <summary>
        /// The address parts are separate strings. Nothing here joins them or checks that they
        /// agree with each other.
        /// </summary>
        private string _country;
        public string Country
        {
            get
            {
                return _country;
            }

            set
            {
                _country = value;
                this.RaisePropertyChanged("Country");
            }
        }

        private string _city;
        public string City
        {
            get
            {
                return _city;
            }

            set
            {
                _city = value;
                this.RaisePropertyChanged("City");
            }
        }

        private string _address;
        public string Address
        {
            get
            {
                return _address;
            }

            set
            {
                _address = value;
                this.RaisePropertyChanged("Address");
            }
        }

        /// <summary>
        /// ZipCode is a string, so leading zeros and letters are kept.
        /// </summary>
        private string _zipCode;
        public string ZipCode
        {
            get
            {
                return _zipCode;
            }

            set
            {
                _zipCode = value;
                this.RaisePropertyChanged("ZipCode");
            }
        }

        private string _state;
        public string State
        {
            get
            {
                return _state;
            }

            set
            {
                _state = value;
                this.RaisePropertyChanged("State");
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
        /// CreateUser and ModifyUser are plain names, and no setter here fills them in
        /// automatically.
        /// </summary>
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

        /// <summary>
        /// The audit dates stay null until assigned. Nothing here stamps the current time, unlike
        /// UserModel.
        /// </summary>
        private DateTime? _createDate;
        public DateTime? CreateDate
        {
            get
            {
                return _createDate;
            }

            set
            {
                _createDate = value;
                this.RaisePropertyChanged("CreateDate");
            }
        }

        private DateTime? _modifyDate;
        public DateTime? ModifyDate
        {
            get
            {
                return _modifyDate;
            }

            set
            {
                _modifyDate = value;
                this.RaisePropertyChanged("ModifyDate");
            }
        }

        /// <summary>
        /// ContactPerson and ContactPhone are plain text with no format checks.
        /// </summary>
        private string _contactPerson;
        public string ContactPerson
        {
            get
            {
                return _contactPerson;
            }

            set
            {
                _contactPerson = value;
                this.RaisePropertyChanged("ContactPerson");
            }
        }

        private string _contactPhone;
        public string ContactPhone
        {
            get
            {
                return _contactPhone;
            }

            set
            {
                _contactPhone = value;
                // The notification name must match the property name exactly, or bindings to
                // ContactPhone will not refresh.
                this.RaisePropertyChanged("ContactPhone");
            }
        }

      
    }
}
