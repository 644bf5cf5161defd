/*
 * Resolves keys against the Resource.xaml dictionary of the TELREBEX.Base assembly, which the
 * first constructed instance loads once into a static field.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// Looks up values in TELREBEX.Base's Resource.xaml and falls back to the key itself.
    /// </summary>
    public class LocalResource : MarkupExtension
    {
        private string _key;
        private static ResourceDictionary _resource;

        public LocalResource(string key)
        {
            _key = key;
            if (_resource == null)
            {
                // Loading is lazy and static, so FindResource works only after at least one
                // LocalResource has been constructed; before that, _resource is null.
                _resource = new ResourceDictionary() { Source = new Uri("pack://application:,,,/TELREBEX.Base;component/Resource.xaml") };
            }
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (_resource.Contains(_key))
            {
                return _resource[_key];
            }
            return _key;
        }


        public static object FindResource(string key)
        {
            // Unlike ProvideValue, this method has no fallback to the key; it returns whatever the
            // dictionary indexer gives.
            return _resource[key];
        }
    }
}
