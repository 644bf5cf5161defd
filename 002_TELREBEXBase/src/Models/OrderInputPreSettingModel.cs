/*
 * Carries the order-entry station's preset switches, tolerances and bag data as plain
 * auto-properties with no change notification, so bound views are not told when a value changes.
 * The Serializable attribute lets serializers that honor it write the whole object, including both
 * DataTable values.
 */
using System;
using System.Data;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 下单台-预设参数模型
    /// </summary>
    [Serializable]
    public class OrderInputPreSettingModel
    {
        /// <summary>
        /// 读取重量的开关（true：开启，false：关闭）
        /// </summary>
        public bool IsReadWeight
        {
            // Every bool switch here defaults to false, so a new instance starts with all features
            // off until set.
            get;
            set;
        }

        /// <summary>
        /// 读取物流方式的开关（true：开启，false：关闭）
        /// </summary>
        public bool IsReadExpressModel
        {
            get;
            set;
        }

        /// <summary>
        /// 读取服务类型的开关（true：开启，false：关闭）
        /// </summary>
        public bool IsReadServiceType
        {
            get;
            set;
        }

        /// <summary>
        /// 读取备注的开关（true：开启，false：关闭）
        /// </summary>
        public bool IsReadDes
        {
            get;
            set;
        }

        /// <summary>
        /// 读取取消的开关（true：开启，false：关闭）
        /// </summary>
        public bool IsReadCancel
        {
            get;
            set;
        }

        /// <summary>
        /// 读取消息的开关（true：开启，false：关闭）
        /// </summary>
        public bool IsReadMsg
        {
            get;
            set;
        }

        /// <summary>
        /// 自动打印面单的开关（true：开启，false：关闭）
        /// </summary>
        public bool IsAutoPrint
        {
            get;
            set;
        }

        /// <summary>
        /// 重量误差
        /// </summary>
        public decimal? WeightError
        {
            // The tolerances are nullable decimals; null means no tolerance has been set, which
            // differs from a tolerance of zero.
            get;
            set;
        }

        /// <summary>
        /// 费用误差
        /// </summary>
        public decimal? CostError
        {
            get;
            set;
        }

        /// <summary>
        /// 袋号数据
        /// </summary>
        public DataTable BagNumData
        {
            // BagNumData and BagRuleData hold whatever table reference is assigned; the class
            // neither copies the table nor checks its columns.
            get;
            set;
        }

        /// <summary>
        /// 袋号规则数据
        /// </summary>
        public DataTable BagRuleData
        {
            get;
            set;
        }

        /// <summary>
        /// 录入重量开关（true：开启，false：关闭）
        /// </summary>
        public bool IsElectronicBalanceWeight
        {
            get;
            set;
        }

        /// <summary>
        /// 出库读取语音开关（true：开启，false：关闭）
        /// </summary>
        public bool IsReadOutVoice
        {
            get;
            set;
        }

        /// <summary>
        /// 下单时录入重量误差
        /// </summary>
        public decimal? OrderInWeightError
        {
            // Kept apart from WeightError, so the two tolerances can hold different values.
            get;
            set;
        }
    }
}
