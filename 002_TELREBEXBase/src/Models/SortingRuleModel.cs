/*
 * A selectable, bindable sorting rule record: an id, name, description, the rule text, a status,
 * and creation and modification audit fields. Each setter stores the value and raises change
 * notification under the property's name, so bound lists and forms refresh when it changes.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    public class SortingRuleModel : Selectable
    {
        /// <summary>
        /// Id is nullable, so a rule can exist before one is assigned.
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

        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Rule is kept as an opaque string. This class neither parses nor checks it, so any text
        /// is accepted.
        /// </summary>
        private string _rule;
        public string Rule
        {
            get
            {
                return _rule;
            }

            set
            {
                _rule = value;
                this.RaisePropertyChanged("Rule");
            }
        }
        /// <summary>
        /// Status is a nullable 16-bit integer with no values defined in this class.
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
        /// The audit dates stay null until set. Unlike in UserModel, nothing here stamps the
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
    }
}
