using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Markup;

namespace Common
{
    /// <summary>
    /// XAML source of a fixed list; Optional asks for a "None"/"All" entry at the top.
    /// </summary>
    public abstract class CollectionMarkupExtension<T> : MarkupExtension
    {
        public bool Optional { get; set; }

        public abstract IList<T> ProvideValue();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue();
        }
    }

    /// <summary>
    /// XAML source of a table.
    /// </summary>
    public abstract class DataTableMarkupExtension : MarkupExtension
    {
        public bool Optional { get; set; }

        public abstract DataTable ProvideValue();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue();
        }
    }
}
