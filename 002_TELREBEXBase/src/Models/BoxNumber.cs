/*
 * Holds a selectable box number whose setter stores the value and then calls RaisePropertyChanged
 * with "BoxNo".
 */
using Common;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 箱号
    /// </summary>
    class BoxNumber : Selectable
    {
        // 箱号
        private string _boxNo;
        public string BoxNo { get => _boxNo; set { _boxNo = value; RaisePropertyChanged("BoxNo"); } }

    }
}
