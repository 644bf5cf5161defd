/*
 * Groups permission items under a name. The Permission collection is replaced through a setter
 * that notifies bindings.
 */
using System.Collections.ObjectModel;

namespace TELREBEX.Base.Models
{
    public class PermChildren : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Writing this public field directly skips the PermissionListData notification. Edits
        /// inside the collection raise its own collection events instead.
        /// </summary>
        public ObservableCollection<Permission> _PermissionListData;
        public ObservableCollection<Permission> PermissionListData
        {
            get
            {
                return _PermissionListData;
            }
            set
            {
                _PermissionListData = value;
                RaisePropertyChanged("PermissionListData");
            }
        }
    }
}
