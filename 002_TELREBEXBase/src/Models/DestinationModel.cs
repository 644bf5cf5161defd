/*
 * Holds one destination with an ID, a code, Cname and Ename, each setter storing the value and
 * then notifying under its property name.
 */
using Common;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 目的地数据模型
    /// </summary>
    public class DestinationModel : Selectable
    {
        /// <summary>
        /// Id is long? here, wider than the int? IDs used by the other models.
        /// </summary>
        private long? _id;
        public long? Id { get => _id; set { _id = value; RaisePropertyChanged("Id"); } }

        private string _code;
        public string Code { get => _code; set { _code = value; RaisePropertyChanged("Code"); } }
        private string _cname;
        public string Cname { get => _cname; set { _cname = value; RaisePropertyChanged("Cname"); } }
        private string _ename;
        public string Ename { get => _ename; set { _ename = value; RaisePropertyChanged("Ename"); } }

    }
}
