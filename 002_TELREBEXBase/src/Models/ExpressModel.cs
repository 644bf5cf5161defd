/*
 * Holds one logistics method for binding, with each property storing into its backing field and
 * then calling RaisePropertyChanged under its own name. The integer codes are nullable and are not
 * checked against the values listed in their summaries, so any integer or null is accepted. Dates
 * use nullable DateTime, so an unset date stays null rather than becoming a default date.
 */
using Common;
using Common.Utils;
using System;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 物流方式
    /// </summary>
    public class ExpressModel : Selectable
    {
        private int? _id;
        /// <summary>
        /// ID
        /// </summary>
        public int? Id { get => _id; set { _id = value; RaisePropertyChanged("Id"); } }

        private string _code;
        /// <summary>
        /// 物流代码  
        /// </summary>
        public string Code { get => _code; set { _code = value; RaisePropertyChanged("Code"); } }

        /// <summary>
        /// Any integer is kept as given; the setter does not restrict the value to the two codes
        /// listed above.
        /// </summary>
        private int? _deliveryType;
        /// <summary>
        /// 报关类型 1-行邮 2-海关
        /// </summary>
        public int? DeliveryType { get => _deliveryType; set { _deliveryType = value; RaisePropertyChanged("DeliveryType"); } }

        private string _name;
        /// <summary>
        /// 物流名称 
        /// </summary>
        public string Name { get => _name; set { _name = value; RaisePropertyChanged("Name"); } }

        /// <summary>
        /// Holds only the numeric key of the linked country, not the country's name or code.
        /// </summary>
        private int? _countryId;
        /// <summary>
        /// 关联国家-D0国家ID 
        /// </summary>
        public int? CountryId { get => _countryId; set { _countryId = value; RaisePropertyChanged("CountryId"); } }

        private string _description;
        /// <summary>
        /// 物流描述
        /// </summary>
        public string Description { get => _description; set { _description = value; RaisePropertyChanged("Description"); } }

        /// <summary>
        /// Nullable, so a method without a handover time keeps null rather than a default date.
        /// </summary>
        private DateTime? _extractionTime;
        /// <summary>
        /// 揽件退出交接时间 
        /// </summary>
        public DateTime? ExtractionTime { get => _extractionTime; set { _extractionTime = value; RaisePropertyChanged("ExtractionTime"); } }

        private int? _isCharged;
        
        private int? _status;
        /// <summary>
        /// 物流状态（1：可用，0：失效） 
        /// </summary>
        public int? Status { get => _status; set { _status = value; RaisePropertyChanged("Status"); } }

        private string _memo;
        /// <summary>
        /// 备注 
        /// </summary>
        public string Memo { get => _memo; set { _memo = value; RaisePropertyChanged("Memo"); } }

        /// <summary>
        /// Like DeliveryType, it accepts any integer or null; turning the numbers into kinds of
        /// shipment is left to the code that reads it.
        /// </summary>
        private int? _type;
        /// <summary>
        /// 快件类型： 1-文件 2-包裹 3-带电
        /// </summary>
        public int? Type { get => _type; set { _type = value; RaisePropertyChanged("Type"); } }

        /// <summary>
        /// The four audit properties below are set by callers only; nothing in this class fills
        /// them.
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
    }
}
