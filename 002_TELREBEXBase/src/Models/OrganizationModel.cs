/*
 * Holds one organization record for binding; each setter stores the value and then calls
 * RaisePropertyChanged under the property's own name. Type and Status use Int16? rather than int?,
 * so values copied from int sources need a cast and must fit between -32768 and 32767.
 */
using Common;
using System;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// Organization（组织机构）
    /// </summary>
    public class OrganizationModel : Selectable
    {
        /// <summary>
        /// Nullable, so an organization not yet saved can carry no ID.
        /// </summary>
        private int? _id;
        /// <summary>
        /// ID
        /// </summary>
        public int? Id { get => _id; set { _id = value; RaisePropertyChanged("Id"); } }

        /// <summary>
        /// Name and Alias are stored separately; nothing here derives one from the other.
        /// </summary>
        private string _name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get => _name; set { _name = value; RaisePropertyChanged("Name"); } }

        private string _alias;
        /// <summary>
        /// 简称
        /// </summary>
        public string Alias { get => _alias; set { _alias = value; RaisePropertyChanged("Alias"); } }

        /// <summary>
        /// A short integer code; this class gives no meaning to specific values and accepts null.
        /// </summary>
        private Int16? _type;
        /// <summary>
        /// 类型
        /// </summary>
        public Int16? Type { get => _type; set { _type = value; RaisePropertyChanged("Type"); } }

        private string _address;
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get => _address; set { _address = value; RaisePropertyChanged("Address"); } }

        /// <summary>
        /// Contact and Phone are free text with no format check.
        /// </summary>
        private string _contact;
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contact { get => _contact; set { _contact = value; RaisePropertyChanged("Contact"); } }

        private string _phone;
        /// <summary>
        /// 联系电话
        /// </summary>
        public string Phone { get => _phone; set { _phone = value; RaisePropertyChanged("Phone"); } }

        /// <summary>
        /// The audit properties are assigned by callers only; the class fills none of them.
        /// </summary>
        private string _createUser;
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUser { get => _createUser; set { _createUser = value; RaisePropertyChanged("CreateUser"); } }

        private DateTime? _createDate;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get => _createDate; set { _createDate = value; RaisePropertyChanged("CreateDate"); } }

        private string _modifyUser;
        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyUser { get => _modifyUser; set { _modifyUser = value; RaisePropertyChanged("ModifyUser"); } }

        private DateTime? _modifyDate;
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get => _modifyDate; set { _modifyDate = value; RaisePropertyChanged("ModifyDate"); } }

        /// <summary>
        /// Same Int16? type as Type, so it carries the same range.
        /// </summary>
        private Int16? _status;
        /// <summary>
        /// 状态
        /// </summary>
        public Int16? Status { get => _status; set { _status = value; RaisePropertyChanged("Status"); } }

        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get => _memo; set { _memo = value; RaisePropertyChanged("Memo"); } }

    }
}
