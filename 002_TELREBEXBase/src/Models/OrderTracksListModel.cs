/*
 * Holds one order tracking status for binding, with ID, code, name, alias and a status value, each
 * setter notifying under its property name. The constructor sets all five through the properties
 * and then builds Msg as a display label from Code and Name.
 */
using Common;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 订单跟踪状态模型
    /// </summary>
    public class OrderTracksListModel : Selectable
    {
        private int? _id; /* 跟踪状态ID */

        /// <summary>
        /// 跟踪状态ID
        /// </summary>
        public int? Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string _code;/* 跟踪状态（数据字典:UNI005） */

        /// <summary>
        /// 跟踪状态（数据字典:UNI005）
        /// </summary>
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        private string _name;/* 跟踪状态名称 */

        /// <summary>
        /// 跟踪状态名称
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        private string _alias;/* 跟踪别名 */

        /// <summary>
        /// 跟踪别名
        /// </summary>
        public string Alias
        {
            get => _alias;
            set
            {
                _alias = value;
                RaisePropertyChanged("Alias");
            }
        }

        private int? _trackingStatus;

        /// <summary>
        /// 跟踪速率
        /// </summary>
        public int? TrackingStatus
        {
            get
            {
                return _trackingStatus;
            }
            set
            {
                _trackingStatus = value;
                RaisePropertyChanged("TrackingStatus");
            }
        }

        /// <summary>
        /// Settable on its own, so a caller may replace the composed label with any text.
        /// </summary>
        private string _Msg;
        public string Msg
        {
            get => _Msg;
            set
            {
                _Msg = value;
                RaisePropertyChanged("Msg");
            }
        }

        /// <summary>
        /// Assigns through the properties, so each assignment raises its notification, five in all
        /// plus one more for Msg.
        /// </summary>
        public OrderTracksListModel(int? id,
                                    string code,
                                    string name,
                                    string alias,
                                    int? trackingStatus)
        {
            this.Id = id;
            this.Code = code;
            this.Name = name;
            this.Alias = alias;
            this.TrackingStatus = trackingStatus;
            // Msg is built only here: code A1 and name Sent give A1(Sent), a null part becomes
            // empty so code A1 with a null name gives A1(), and later changes to Code or Name
            // leave Msg unchanged.
            Msg = Code + "(" + Name + ")";
        }
    }
}
