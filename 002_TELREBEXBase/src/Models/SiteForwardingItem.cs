using System;
using System.Windows.Controls;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// A forwarding row with public fields rather than properties. WPF binding ignores fields, and
    /// no change notice is raised.
    /// </summary>
    public class SiteForwardingItem
    {
        /// <summary>
        /// The counts are nullable, so null means not yet counted rather than zero.
        /// </summary>
        public Int32? id;

        /// <summary>
        /// 托运号
        /// </summary>
        public string bagNum;

        /// <summary>
        /// 包裹条码号
        /// </summary>
        public string waybillNum;

        /// <summary>
        /// 计划件数
        /// </summary>
        public int? sendPieces;

        /// <summary>
        /// 实收件数
        /// </summary>
        public int? receivePieces;

        /// <summary>
        /// 匹配
        /// </summary>
        public int? match;
    }
}
