/*
 * Describes a service provider connection: a name, a code, a type and a dictionary of required
 * property names with their notes. Assigning Properties rebuilds PropertyList, the bindable list,
 * with one entry per dictionary pair. Only PropertyList raises change notification; the other
 * setters store silently.
 */
using System;
using System.Collections.Generic;

namespace TELREBEX.Base.Models
{
    public class ServiceProviderConnectionMessage : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        /// <summary>
        /// 服务商名称
        /// </summary>
        private string _name;

        /// <summary>
        /// 服务商名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 服务商代码
        /// </summary>
        private string _code;

        /// <summary>
        /// 服务商代码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }


        /// <summary>
        /// 平台类型，电商平台或API服务
        /// </summary>
        private string _type;

        /// <summary>
        /// 平台类型，电商平台或API服务
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// 所需属性列
        /// </summary>
        private Dictionary<string, string> _properties;

        /// <summary>
        /// 所需属性列
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get { return _properties; }
            set
            {
                // The field is stored before the loop, so a null dictionary is kept even though
                // the loop then throws NullReferenceException.
                _properties = value;
                // Each assignment builds a fresh list, so any Values held in the previous
                // PropertyList are dropped. For {"Token": "required"} the list holds one entry
                // with Name Token, an empty Value and Memo required, in dictionary enumeration
                // order.
                List<ServiceProviderConnectionProperty> lst = new List<ServiceProviderConnectionProperty>();
                foreach (KeyValuePair<string, string> pair in _properties)
                {
                    ServiceProviderConnectionProperty temp = new ServiceProviderConnectionProperty();
                    temp.Name = pair.Key;
                    temp.Value = "";
                    temp.Memo = pair.Value;
                    lst.Add(temp);
                }
                this.PropertyList = lst;
            }
        }

        private List<ServiceProviderConnectionProperty> _propertyList;

        public List<ServiceProviderConnectionProperty> PropertyList
        {
            get { return _propertyList; }
            set
            {
                _propertyList = value;
                RaisePropertyChanged("PropertyList");
            }
        }
    }
}
