using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Common.Models
{
    /// <summary>
    /// The language texts embedded in an assembly: resources whose manifest name ends with
    /// ".Languages.&lt;culture&gt;.txt" (e.g. Languages/zh-cn.txt), UTF-8, one "key=value" per line,
    /// split at the first '='; empty lines and lines starting with '#' are skipped. The culture is
    /// the current UI culture (lower case) when the assembly has it, else "en-us".
    /// </summary>
    public class LanguageResource
    {
        private const string DefaultCulture = "en-us";

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public LanguageResource(Assembly assembly)
        {
            string[] names = assembly.GetManifestResourceNames();
            string culture = CultureInfo.CurrentUICulture.Name.ToLowerInvariant();
            if (!names.Any(n => IsCulture(n, culture)))
            {
                culture = DefaultCulture;
            }
            foreach (string name in names.Where(n => IsCulture(n, culture)))
            {
                using (Stream stream = assembly.GetManifestResourceStream(name))
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int split = line.IndexOf('=');
                        if (line.Trim().Length == 0 || line.StartsWith("#") || split < 0)
                        {
                            continue;
                        }
                        _texts[line.Substring(0, split).Trim()] = line.Substring(split + 1);
                    }
                }
            }
        }

        private static bool IsCulture(string resourceName, string culture)
        {
            return resourceName.EndsWith(".Languages." + culture + ".txt", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The text of the key, or the key itself when it has none.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string text;
                return key != null && _texts.TryGetValue(key, out text) ? text : key;
            }
        }

        /// <summary>
        /// The text of the key formatted with the arguments; an argument that is itself a key
        /// ("Lang.…") is translated first.
        /// </summary>
        public string this[string key, string[] args]
        {
            get
            {
                object[] values = args.Select(a => a != null && a.StartsWith("Lang.") ? this[a] : a).ToArray<object>();
                return string.Format(this[key], values);
            }
        }
    }
}
