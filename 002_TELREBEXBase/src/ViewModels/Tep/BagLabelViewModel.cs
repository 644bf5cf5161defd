/*
 * Holds a dictionary of bag label values for binding. The constructor starts Dic as an empty
 * dictionary and replaces it with the one passed in, if any.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;

namespace TELREBEX.Base.ViewModels.Tep
{
    class BagLabelViewModel : NotificationObject
    {
        private Dictionary<string, object> _dic;

        public Dictionary<string, object> Dic
        {
            get { return _dic; }
            set { _dic = value; this.RaisePropertyChanged("Dic"); }
        }



        public BagLabelViewModel( Dictionary<string, object> d = null)
        {  Dic = new Dictionary<string, object>();
            if (d!=null)
            {
                Dic = d;
            }

        }

    }
}
