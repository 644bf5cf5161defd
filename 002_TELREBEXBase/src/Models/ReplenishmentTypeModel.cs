/*
 * A selectable item carrying only a type string, whose setter raises change notification for
 * bindings.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    public class ReplenishmentTypeModel : Selectable
    {
        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                this.RaisePropertyChanged("Type");
            }
        }
    }
}
