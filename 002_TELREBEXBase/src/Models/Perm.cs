/*
 * A two-level permission tree for binding: Perm holds a tab title and a collection of PermChildren
 * groups, each holding Permission items. Both setters raise change notification when the value is
 * replaced.
 */
using System.Collections.ObjectModel;

namespace TELREBEX.Base.Models
{
    public class Perm : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private string _tabName;
        public string TabName
        {
            get { return _tabName; }
            set
            {
                _tabName = value;
                this.RaisePropertyChanged("TabName");
            }
        }

        /// <summary>
        /// Writing this public field directly skips the ChildrenData notification. Adding or
        /// removing items raises the collection's own events, not this property's.
        /// </summary>
        public ObservableCollection<PermChildren> _childrenData;
        public ObservableCollection<PermChildren> ChildrenData
        {
            get
            {
                return _childrenData;
            }
            set
            {
                _childrenData = value;
                RaisePropertyChanged("ChildrenData");
            }
        }
    }
}
