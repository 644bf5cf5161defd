using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common.Export
{
    /// <summary>
    /// Turns a cell value into the text written to Excel, e.g. a status code into its caption.
    /// </summary>
    public delegate string ExcelGridConverter(object value);

    /// <summary>
    /// A column of an export: the caption, the DataTable column (field) and an optional converter.
    /// As a grid column it shows the field through the converter.
    /// </summary>
    public class ExcelGridTextColumn : DataGridTextColumn
    {
        public ExcelGridTextColumn(string header, string path)
            : this(header, path, null)
        {
        }

        public ExcelGridTextColumn(string header, string path, ExcelGridConverter converter)
        {
            Caption = header;
            Field = path;
            Converter = converter;
            Header = header;
            IsReadOnly = true;
            Binding = new Binding("[" + path + "]") { Converter = converter == null ? null : new ValueConverter(converter) };
        }

        public string Caption { get; private set; }

        public string Field { get; private set; }

        public ExcelGridConverter Converter { get; private set; }

        /// <summary>
        /// The cell text of the row's field: through the converter when there is one.
        /// </summary>
        internal object ValueOf(System.Data.DataRow row)
        {
            object value = row.Table.Columns.Contains(Field) ? row[Field] : null;
            return Converter == null ? value : Converter(value);
        }

        private class ValueConverter : IValueConverter
        {
            private readonly ExcelGridConverter _converter;

            public ValueConverter(ExcelGridConverter converter)
            {
                _converter = converter;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _converter(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }
}
