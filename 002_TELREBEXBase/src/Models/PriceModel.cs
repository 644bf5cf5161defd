/*
 * A selectable, bindable price scheme record: an id and name, customs fee, fuel fee and discount,
 * creation and modification audit fields, a status and a memo. Each setter stores the value and
 * then calls RaisePropertyChanged with the property's name, so bound views refresh on every
 * assignment.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    public class PriceModel : Selectable
    {
        /// <summary>
        /// Id is nullable, so a record can exist with no id assigned.
        /// </summary>
        private int? _id;
        public int? Id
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
        /// The fees and the discount are nullable decimals. Nothing here checks their sign or range
        /// or combines them, so any value the caller sets is kept as is.
        /// </summary>
        private decimal? _customsFee;
        public decimal? CustomsFee
        {
            get
            {
                return _customsFee;
            }

            set
            {
                _customsFee = value;
                this.RaisePropertyChanged("CustomsFee");
            }
        }

        private decimal? _fuelFee;
        public decimal? FuelFee
        {
            get
            {
                return _fuelFee;
            }

            set
            {
                _fuelFee = value;
                this.RaisePropertyChanged("FuelFee");
            }
        }

        private decimal? _discount;
        public decimal? Discount
        {
            get
            {
                return _discount;
            }

            set
            {
                _discount = value;
                this.RaisePropertyChanged("Discount");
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

        /// <summary>
        /// The audit dates stay null until set. Unlike UserModel, these getters do not fill in the
        /// current time.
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
                return _modifyDate;
            }

            set
            {
                _modifyDate = value;
                this.RaisePropertyChanged("ModifyDate");
            }
        }

        /// <summary>
        /// Status is a nullable 16-bit integer, and this class gives its values no meaning.
        /// </summary>
        private Int16? _status;
        public Int16? Status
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
    }
}
