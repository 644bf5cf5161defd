/*
 * Resolves localized strings from one static LanguageResource built over the executing assembly.
 * It does this both as a XAML markup extension bound to a single key and through the static Get
 * helpers that the list providers call. The overloads pack one to three arguments into an array
 * for the resource's two-parameter indexer.
 */
using System.Windows.Markup;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class Language : MarkupExtension
    {
        /// <summary>
        /// The field is static and created once for the type, so every Language instance and every
        /// Get call share the same resource.
        /// </summary>
        private static LanguageResource _languageResource = new LanguageResource(System.Reflection.Assembly.GetExecutingAssembly());

        private string _key;

        public Language(string key)
        {
            _key = key;
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _languageResource[_key];
        }
        public static string Get(string key)
        {
            return _languageResource[key];
        }
        public static string Get(string key, string arg)
        {
            return _languageResource[key, new string[] {arg}];
        }
        public static string Get(string key, string arg1, string arg2)
        {
            return _languageResource[key, new string[] {arg1, arg2}];
        }
        public static string Get(string key, string arg1, string arg2, string arg3)
        {
            return _languageResource[key, new string[] {arg1, arg2, arg3}];
        }

        /// <summary>
        /// Unlike the other Get overloads, this one is an instance method, so a Language object is
        /// needed to call it.
        /// </summary>
        public string Get(string key, string[] args)
        {
            return _languageResource[key, args];
        }
    }
}
