using Common.Ext.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TELREBEX.Base.Views.WIN
{
    /// <summary>
    /// ColumnSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ColumnSettingWindow : Window
    {
        public ObservableCollection<Column> ColumnSource { get; set; }

        public List<Column> SelectedColumns { get; set; }

        public ColumnSettingWindow(List<Column> columns)
        {
            // Sorts the caller's list in place with Column's default comparer before copying, so
            // the caller also sees the new order.
            columns.Sort();
            ColumnSource = new ObservableCollection<Column>();
            foreach (var item in columns)
            {
                ColumnSource.Add(item);
            }

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both lists get the same collection instance, so a move or flag change in one is seen
            // by the other.
            lbx_fields_display.ItemsSource = ColumnSource;
            lbx_fields_available.ItemsSource = ColumnSource;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            SelectedColumns = new List<Column>();
            // Only selected columns advance the counter, e.g. A (selected), B (not), C (selected)
            // gives A index 0 and C index 1.
            int disindex = 0;
            foreach (var item in ColumnSource)
            {
                if (item.IsSelected)
                {
                    item.DisplayIndex = disindex++;
                    SelectedColumns.Add(item);
                }

            }

            // Setting DialogResult closes the modal window and tells the caller to read
            // SelectedColumns.
            this.DialogResult = true;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private ListBox _listbox;

        /// <summary>
        /// Searches back for the nearest column with the same IsSelected value and takes its slot:
        /// with [A*, B, C*] (* selected) moving C*, B is skipped, A* matches at 0, giving [C*, A*,
        /// B]; with no match newIndex stays 0 and the item goes to the front.
        /// </summary>
        private void ToUp(object sender, RoutedEventArgs e)
        {
            if (_listbox == null)
                return;
            Column item = _listbox.SelectedItem as Column;

            if (item == null)
                return;

            // Covers the first item and the -1 returned for an item not in the collection.
            int itemIndex = ColumnSource.IndexOf(item);
            if (itemIndex <= 0)
                return;
            int newIndex = 0;
            for (int i = itemIndex - 1; i >= 0; i--)
            {
                if (ColumnSource[i].IsSelected == item.IsSelected)
                {
                    newIndex = i;
                    break;
                }
            }
            if (newIndex >= 0)
            {
                ColumnSource.Remove(item);
                ColumnSource.Insert(newIndex, item);
            }

        }
        /// <summary>
        /// Searches forward for the nearest column with the same IsSelected value; removing first
        /// shifts later items, so inserting at that index puts the item just after the match: [A*,
        /// B, C*] moving A* gives [B, C*, A*].
        /// </summary>
        private void ToDown(object sender, RoutedEventArgs e)
        {
            if (_listbox == null)
                return;

            Column item = _listbox.SelectedItem as Column;

            if (item == null)
                return;

            int itemIndex = ColumnSource.IndexOf(item);
            if (itemIndex >= this.ColumnSource.Count - 1)
                return;
            int newIndex = this.ColumnSource.Count - 1;
            for (int i = itemIndex + 1; i < this.ColumnSource.Count; i++)
            {
                if (this.ColumnSource[i].IsSelected == item.IsSelected)
                {
                    newIndex = i;
                    break;
                }
            }
            if (newIndex <= this.ColumnSource.Count - 1)
            {
                // Remove item
                this.ColumnSource.Remove(item);

                // Insert item
                this.ColumnSource.Insert(newIndex, item);
            }
        }

        /// <summary>
        /// Turns each column marked IsSelected2 and not yet IsSelected into a selected column,
        /// clearing both IsSelected1 and IsSelected2.
        /// </summary>
        private void ToLeft(object sender, RoutedEventArgs e)
        {
            foreach (Column col in this.ColumnSource)
            {
                if (col.IsSelected2 && col.IsSelected == false)
                {
                    col.IsSelected = true;
                    col.IsSelected1 = false;
                    col.IsSelected2 = false;
                }
            }
        }

        /// <summary>
        /// Turns each selected column marked IsSelected1 back into an unselected one, clearing both
        /// IsSelected1 and IsSelected2.
        /// </summary>
        private void ToRight(object sender, RoutedEventArgs e)
        {
            foreach (Column col in this.ColumnSource)
            {
                if (col.IsSelected1 && col.IsSelected == true)
                {
                    col.IsSelected = false;
                    col.IsSelected1 = false;
                    col.IsSelected2 = false;
                }
            }
        }

        private void lbx_GotFocus(object sender, RoutedEventArgs e)
        {

            _listbox = sender as ListBox;
        }
    }
}
