/*
 * Holds one automatic tracking entry for binding: action, tracking name and alias as text, a
 * nullable status code and a nullable auto-add flag, each setter storing the value and then
 * notifying under its property name.
 */
using Common;

namespace TELREBEX.Base.Models
{
    public class OrderAutoTrack : Selectable
    {
        //文本
        private string _action;
        //文本
        private string _trackingName;
        //bool(可为空)
        private bool? _autoAdd;
        //int(可为空)
        private int? _trackingStatus;
        //文本
        private string _trackingAlias;

        public string Action { get => _action; set { _action = value; RaisePropertyChanged("Action"); } }
        public string TrackingName { get => _trackingName; set { _trackingName = value; RaisePropertyChanged("TrackingName"); } }
        /// <summary>
        /// bool? gives three states, so null can stand for not set alongside true and false.
        /// </summary>
        public bool? AutoAdd { get => _autoAdd; set { _autoAdd = value; RaisePropertyChanged("AutoAdd"); } }
        public int? TrackingStatus { get => _trackingStatus; set { _trackingStatus = value; RaisePropertyChanged("TrackingStatus"); } }
        public string TrackingAlias { get => _trackingAlias; set { _trackingAlias = value; RaisePropertyChanged("TrackingAlias"); } }
    }
}
