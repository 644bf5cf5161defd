using System;
using System.Collections.Generic;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// Request body for creating an order. The lower-case field names are kept as they are so they
    /// serialize under those names.
    /// </summary>
    public class OrderAddParam
    {
        #region
        // 客户ID
        // 客户ID
        public int? clientId;
        // 物流方式
        // 快捷方式
        public string expressModelCode;
        // 快件类型1-文件2-包裹3-带电
        // 包裹类型（1：文件，2：包裹，3：带电）
        public int? cargoType;
        // 运营点ID
        // 运营点ID
        public int? serviceProviderId;
        // 计费重量
        // 计费重量
        public decimal? weight;
        // 秤重重量
        // 秤重重量
        public decimal? scaleWeight;
        // 体积重量 = length * width * height / volumetric_weight_ratio
        // 体积重量
        public decimal? volumetricWeight;
        // 体积重量比列
        // 体积重量比率
        public decimal? volumetricWeightRatio;
        // 体积重量类型
        // 体积重量类型 1.秤重 2.体积重量
        public int? volumetricWeightType;
        // 体积重量模式
        // 体积重量模式 1.单一 2.优惠
        public int? volumetricWeightMode;
        // 体积重量情况描述
        // 体积重量情况描述
        public string volumetricWeightDescription;
        // 长（CM）
        // 长
        public decimal? length;
        // 宽（CM）
        // 宽
        public decimal? width;
        // 高（CM）
        // 高
        public decimal? height;
        // 体积重量
        // 体积重量
        public decimal? volume;
        // 总金额
        // 总金额
        public decimal? totalAmount;
        // 基本运费
        // 基本运费
        public decimal? baseFee;
        // 燃油费
        // 燃油费
        public decimal? fuelFee;
        // 报关费
        // 报关费
        public decimal? customsFee;
        // 提货费
        // 提货费
        public decimal? pickFee;
        // 尾程派/送费
        // 尾程派费
        public decimal? shipFee;
        // 包装费
        // 包装费
        public decimal? packFee;
        // 验货费
        // 验货费
        public decimal? checkFee;
        // 偏远附加费
        // 偏远附加费
        public decimal? remoteFee;
        // 其他附加费
        // 其他附加费
        public decimal? otherFee;
        // 保价费（保险费）
        // 保险费
        public decimal? insuranceFee;
        // 总折扣
        // 总折扣
        public decimal? discount;
        // 运单备注
        // 运单备注
        public string des;
        // 收件人姓名/公司
        // 收件人
        public string receiverName;
        // 收件人单位
        // 收件人单位
        public string receiverUnit;
        // 收件人地址
        // 收件人地址
        public string receiverAddr;
        // 收件人城市
        // 收件人城市
        public string receiverCity;
        // 收件人邮编
        // 收件人邮编
        public string receiverPostcode;
        // 收件人省份
        // 收件人省份
        public string receiverProvince;
        // 收件人国家
        // 收件人国家
        public string receiverCountry;
        // 收件人手机
        // 收件人手机
        public string receiverPhone;
        // 收件人短信
        // 收件人短信
        public string receiverSms;
        // 收件人邮箱
        // 收件人邮箱
        public string receiverEmail;
        // 收件人身份证号
        // 收件人身份证号
        public string receiverIdNumber;
        // 收件人税号
        // 收件人税号
        public string receiverTaxNumber;

        // 物流单号
        // 物流单号
        public string waybillNum;
        // 客户参考号
        // 客户参考号
        public string referNum;
        // 第三方运单号
        // 第三方运单号
        public string transferNum;
        // 海关运单号(报关单号)
        // 海关运单号(报关单号)
        public string customsNum;

        // 件数
        // 件数
        public int? pieces;
        // 揽件时间
        // 到件时间
        public DateTime? outDate;
        // 签收时间
        // 签收时间
        public DateTime? signDate;
        // 来件方式
        // //1-公司客户2-零散客户
        public string source;
        // 异常备注
        // 异常备注
        public string operMemo;
        // 订单备注
        // 订单备注
        public string memo;
        // 客户经理
        // 客户经理
        public string managerName;
        // 运单跟踪
        // 运单跟踪
        public string trackingNetwork;
        // 物流类型
        // 物流类型
        public int? serviceTypeId;
        // 货物列表
        // 货物列表
        public List<Cargo> cargoList;
        // 报关单列表
        // 报关单列表
        public List<OrderPieces> orderPiecesList;

         // 寄件人姓名/公司
        // 发件人姓名/公司
        public string senderName;
        // 寄件公司名
        // 发件公司名
        public string senderUnit;
        // 寄件地址
        // 发件地址
        public string senderAddr;
        // 寄件人城市
        // 发件人城市
        public string senderCity;
        // 寄件人邮编
        // 发件人邮编
        public string senderPostcode;
        // 寄件人省份
        // 发件人省份
        public string senderProvince;
        // 寄件人国家
        // 发件人国家
        public string senderCountry;
        // 寄件人手机
        // 发件人手机
        public string senderPhone;
        // 寄件人短信
        // 发件人短信
        public string senderSms;
        // 寄件人邮箱
        // 发件人邮箱
        public string senderEmail;
        #endregion
    }
}
