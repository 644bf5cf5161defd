/*
 * A selectable, bindable service type record: an id and name, creation and modification audit
 * fields, a status, a memo and an API platform code. Each setter stores the value and raises
 * change notification under the property's own name, with no equality check.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    public class ServiceTypeModel : Selectable
    {
        /// <summary>
        /// Id is a nullable Int32 and stays null until assigned.
        /// </summary>
        private Int32? _id;

        public Int32? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private string _createUser;

        public string CreateUser
        {
            get { return _createUser; }
            set
            {
                _createUser = value;
                this.RaisePropertyChanged("CreateUser");
            }
        }

        private DateTime? _createDate;

        public DateTime? CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                this.RaisePropertyChanged("CreateDate");
            }
        }

        private string _modifyUser;

        public string ModifyUser
        {
            get { return _modifyUser; }
            set
            {
                _modifyUser = value;
                this.RaisePropertyChanged("ModifyUser");
            }
        }

        /// <summary>
        /// ModifyDate is a string, while CreateDate is a nullable DateTime. It holds whatever text
        /// the caller supplies, and this class never parses it as a date.
        /// </summary>
        private string _modifyDate;

        public string ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                this.RaisePropertyChanged("ModifyDate");
            }
        }

        private Int16? _status;

        public Int16? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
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
        /// <summary>
        /// API平台代码
        /// </summary>
        private string _apiCode;

        /// <summary>
        /// API平台代码
        /// </summary>
        public string ApiCode
        {
            get { return _apiCode; }
            set
            {
                // ApiCode has no default, so null means no code was set.
                _apiCode = value;
                this.RaisePropertyChanged("ApiCode");
            }
        }
    }
}
