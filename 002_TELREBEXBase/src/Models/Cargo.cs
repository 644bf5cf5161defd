using System;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// Declared goods line of an order. Public fields with lower-case names, kept as they are so
    /// serialization uses these names.
    /// </summary>
    public class Cargo
    {
        #region
        // 报关单件数ID
        //报关单件数ID 
        public int? id;
        // 订单号
        //订单ID 
        public int? orderId;
        // 申报货物名称
        //申报货物名称 
        public string name;
        // 中文俗名
        //中文俗名 
        public string alias;
        //HS编码 
        public string hsCode;
        //SKU编码 
        public string sku;
        // 申报货物价值 
        public decimal? declareValue;
        // 单件申报重量
        public decimal? weight;
        // 数量
        public int? quantity;
        // 购物网站
        //产品URL 
        public string url;
        // 创建人
        //创建人 
        public string createUser;
        // 创建时间
        //创建时间 
        public DateTime? createDate;
        // 修改人
        //修改人 
        public string modifyUser;
        // 修改时间
        //修改时间 
        public DateTime? modifyDate;
        // 状态
        //状态（1：可用；0：失效） 
        public int? status;
        // 备注
        //备注 
        public string memo;
        /// <summary>
        /// unit and attribute are plain text with no format enforced here.
        /// </summary>
        public string unit; // 单位
        public string attribute; // 商品属性
        #endregion
    }
}
