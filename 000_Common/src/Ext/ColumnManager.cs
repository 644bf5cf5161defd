using System.Windows;

namespace Common.Ext
{
    /// <summary>
    /// The attached Id of a DataGrid: the key of its saved column layout in
    /// ColumnSettingModel.Setting.
    /// </summary>
    public static class ColumnManager
    {
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.RegisterAttached("Id", typeof(string), typeof(ColumnManager), new PropertyMetadata(null));

        public static string GetId(DependencyObject element)
        {
            return (string)element.GetValue(IdProperty);
        }

        public static void SetId(DependencyObject element, string value)
        {
            element.SetValue(IdProperty, value);
        }
    }
}
