using System;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// One piece of an order. Unlike OrderAddParam, id, orderId and status are non-nullable ints,
    /// so they default to 0 when absent.
    /// </summary>
    public class OrderPieces
    {
        #region
        // 报关单ID
        // 报关单ID
        public int id;
        // 订单ID
        // 订单ID
        public int orderId;
        // 单件长度（cm）
        // 长
        public decimal? length;
        // 单件宽度（cm）
        // 宽
        public decimal? width;
        // 单件高度（cm）
        // 高
        public decimal? height;
        // 单件申报重量
        // 重量
        public decimal? weight;
        // 单件秤重重量
        // 秤重重量
        public decimal? scaleWeight;
        // 单件体积重量 = length * width * height / weight / volumetric_weight_ratio
        // 体积重量
        public decimal? volumetricWeight;
        // 体积重量情况描述
        // 体积重量情况描述
        public string volumetricWeightDescription;
        // 创建人
        // 创建人
        public string createUser;
        // 创建时间
        // 创建时间
        public DateTime? createDate;
        // 修改人
        // 修改人
        public string modifyUser;
        // 修改时间
        // 修改时间
        public DateTime? modifyDate;
        // 状态
        //状态（1：可用，0：失效） 
        public int status;
        // 备注
        // 备注
        public string memo;
        #endregion
    }
}
