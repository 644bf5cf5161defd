/*
 * Returns the connected service providers from DataProvider.LoadConnectedServiceProvider, with an
 * optional "none" placeholder in front.
 */
using System.Collections.Generic;
using Common;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.Data
{
    public class ConnectedServiceProvider : CollectionMarkupExtension<ServiceProviderConnectionMessage>
    {
        public override IList<ServiceProviderConnectionMessage> ProvideValue()
        {
            var list = DataProvider.LoadConnectedServiceProvider();
            if (this.Optional)
            {
                // The placeholder sets only Name, and its other fields keep their defaults.
                list.Insert(0, new ServiceProviderConnectionMessage() {Name = Language.Get("Lang.None")});
            }
            return list;
        }
    }
}
