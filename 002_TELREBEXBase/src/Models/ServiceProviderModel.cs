/*
 * A selectable, bindable service provider record with an id, name, address, contact, phone,
 * account, status and memo. Each setter stores the value and then raises change notification under
 * the matching property name, so views bound to it refresh.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    public class ServiceProviderModel : Selectable
    {
        /// <summary>
        /// The backing fields here lack the underscore prefix used in the other models. The
        /// notification string must still name the property, not the field.
        /// </summary>
        private int? id;

        public int? Id
        {
            get { return id; }
            set
            {
                id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private string address;

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                this.RaisePropertyChanged("Address");
            }
        }

        private string contact;

        public string Contact
        {
            get { return contact; }
            set
            {
                contact = value;
                this.RaisePropertyChanged("Contact");
            }
        }

        private string phone;

        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                this.RaisePropertyChanged("Phone");
            }
        }

        /// <summary>
        /// Account is a plain string, and this class does no validation or formatting on it or on
        /// Phone.
        /// </summary>
        private string account;

        public string Account
        {
            get { return account; }
            set
            {
                account = value;
                this.RaisePropertyChanged("Account");
            }
        }

        /// <summary>
        /// Status is a nullable 16-bit integer, as in PriceModel and SortingRuleModel, and its
        /// values are given no meaning here.
        /// </summary>
        private Int16? status;

        public Int16? Status
        {
            get { return status; }
            set
            {
                status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        private string memo;

        public string Memo
        {
            get { return memo; }
            set
            {
                memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }
    }
}
