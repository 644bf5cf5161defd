/*
 * Edits a client's special discount list, held as a JSON array string in Special, through an
 * editable DataTable. Query builds the table's columns, and DataGridInit fills one row per array
 * element, turning stored discount fractions into percentages. AddLine and DeleteLine change the
 * rows. Save validates every row, converts percentages back to fractions, serializes the rows into
 * Special using the same property names DataGridInit reads, and sets the window's DialogResult to
 * true. Special must be set before Query, and Query must run before the row commands have a table
 * to act on.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using System.Windows;

using System.Collections.Generic;
using System;
using System.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Data;
using Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELREBEX.Base.ViewModel.Customer
{
    public class CustomerDiscountSpecialViewModel : NotificationObject
    {

        private DataRowView _row;

        private DataTable _dataList;

        private DataTable _dataTable;

        private int? _id;

        private IList<Models.DestinationModel> _dataDes;

        /// <summary>
        /// JSON array text exchanged with the caller: DataGridInit reads it and Save rewrites it;
        /// an empty string means no entries.
        /// </summary>
        private string _special;

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand DetailCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand AddLineCommand { get; private set; }

        public DelegateCommand DeleteLineCommand { get; private set; }
        
        public DelegateCommand ClientCommand { get; private set; }

        /// <summary>
        /// Setting Row also notifies IsReadOnly, because that property is computed from Row.
        /// </summary>
        public DataRowView Row { get => _row; set { _row = value; RaisePropertyChanged(nameof(Row)); RaisePropertyChanged(nameof(IsReadOnly)); } }

        public DataTable DataList { get => _dataList; set { _dataList = value; RaisePropertyChanged(nameof(DataList)); } }

        public DataTable DataTable { get => _dataTable; set { _dataTable = value; RaisePropertyChanged(nameof(DataTable)); } }

        public int? Id { get => _id; set { _id = value; RaisePropertyChanged(nameof(Id)); } }

        public IList<Models.DestinationModel> DataDes { get => _dataDes; set { _dataDes = value; RaisePropertyChanged(nameof(DataDes)); } }

        /// <summary>
        /// True while no row is selected, false once Row holds one.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (Row != null)
                {
                    return false;
                }
                return true;
            }
        }
        public string Special { get => _special; set { _special = value; RaisePropertyChanged(nameof(Special)); } }

        public CustomerDiscountSpecialViewModel()
        {
            // DataDes is filled once here from Data.Destination.
            DataDes = new Data.Destination().ProvideValue();

            QueryCommand = new DelegateCommand(Query);

            SaveCommand = new DelegateCommand<Window>(Save);

            CloseCommand = new DelegateCommand<Window>(Close);

            AddLineCommand = new DelegateCommand(AddLine);

            DeleteLineCommand = new DelegateCommand(DeleteLine);
        }



        /// <summary>
        /// Builds a fresh table on each call, so edits not yet saved into Special are dropped; rows
        /// are then rebuilt from Special.
        /// </summary>
        public void Query()
        {
         
            DataTable = new DataTable();
            DataTable.Columns.Add("DES", typeof(string));
            // These columns are added without a type, so they are string columns and hold whatever
            // the grid enters until Save converts them.
            DataTable.Columns.Add("WEIGHTBEGIN");
            DataTable.Columns.Add("WEIGHTEND");
            DataTable.Columns.Add("FILEDISCOUNT");
            DataTable.Columns.Add("PAKAGEDISCOUNT");
            DataTable.Columns.Add("WATERBAGDISCOUNT");
            // Selection flag column, defaulting to false, which DeleteLine reads.
            DataTable.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
            DataGridInit();
        }

        private void DataGridInit()
        {
       
            var ss = Special;
            // A null or empty Special leaves the table with its columns but no rows.
            if (string.IsNullOrEmpty(ss))
            {
                return;
            }
            DataRow dr = null;

            // Special must hold a JSON array for this cast; each element is an object with des,
            // weightBegin, weightEnd and the three discount keys.
            JArray deserialized = (JArray)JsonConvert.DeserializeObject(ss);

            if (deserialized != null)
            {
                foreach (var item in deserialized)
                {
                    dr = DataTable.NewRow();
                    dr["DES"] = Common.Utils.Converter.Convert<string>(item["des"]);
                    // Casting to double? gives null when the key is missing or null, and a boxed
                    // null falls through ?? to DBNull.Value, the value a DataRow uses for an empty
                    // cell.
                    dr["WEIGHTBEGIN"] = (object)(double?)item["weightBegin"] ?? DBNull.Value;
                    dr["WEIGHTEND"] = (object)(double?)item["weightEnd"] ?? DBNull.Value;
                    var f = (double?)item["fileDiscount"];
                    var p = (double?)item["pakageDiscount"];
                    var w = (double?)item["waterbagDiscount"];
                    // Stored fractions are shown as percentages, so 0.85 becomes 85; a missing
                    // value stays null through the multiply and ends as DBNull.
                    dr["FILEDISCOUNT"] = (object)(f * 100) ?? DBNull.Value;
                    dr["PAKAGEDISCOUNT"] = (object)(p * 100) ?? DBNull.Value;
                    dr["WATERBAGDISCOUNT"] = (object)(w * 100) ?? DBNull.Value;
                    DataTable.Rows.Add(dr);
                }
            }
        }

        public void Close(Window win)
        {
            win.Close();
        }
        /// <summary>
        /// Appends an empty row; DataTable must already exist from Query.
        /// </summary>
        public void AddLine()
        {

            DataRow dr = DataTable.NewRow();
            DataTable.Rows.Add(dr);
        }

        /// <summary>
        /// Removes every row whose IsSelected cell reads True.
        /// </summary>
        public void DeleteLine()
        {
            List<DataRow> dataRows = new List<DataRow>();
            foreach (DataRow dr in DataTable.Rows)
            {
                if (dr["IsSelected"].ToString().Equals("True"))
                {
                    dataRows.Add(dr);
                }
            }

            // Rows are collected first and removed afterwards so the Rows collection is not
            // changed while it is being enumerated.
            foreach (DataRow dr in dataRows)
            {
                DataTable.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// Validates rows in order; the first invalid row shows a message and returns, leaving
        /// Special unchanged and the window open.
        /// </summary>
        public void Save(Window win)
        {
            if (DataTable == null)
            {
                MessageBox.Show(Language.Get("Lang.NoData"));
                return;
            }
           
            var list = new List<object>();
            foreach (DataRow dr in DataTable.Rows)
            {
                var es = Common.Utils.Converter.Convert<string>(dr["DES"]);
                var Begin = Common.Utils.Converter.Convert<double?>(dr["WEIGHTBEGIN"]);
                var End = Common.Utils.Converter.Convert<double?>(dr["WEIGHTEND"]);

                var f = Common.Utils.Converter.Convert<double?>(dr["FILEDISCOUNT"]);
                var p = Common.Utils.Converter.Convert<double?>(dr["PAKAGEDISCOUNT"]);
                var w = Common.Utils.Converter.Convert<double?>(dr["WATERBAGDISCOUNT"]);

                if (string.IsNullOrEmpty(es))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Des"));
                    return;
                }
                // A row needs at least one weight bound and at least one of the three discounts;
                // the others may stay empty.
                if (Begin == null && End == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Weight"));
                    return;
                }
                if (f == null && p == null && w == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Discount"));
                    return;
                }
                // Reverses the percentage display of DataGridInit: 85 is saved as 0.85, and an
                // empty value stays null.
                f = f==null? null: f / 100;
                p = p == null ? null : p / 100;
                w = w == null ? null : w / 100;
                // The property names match the keys DataGridInit reads, so saved text loads back
                // into the same columns.
                var item = new { des = es, weightBegin = Begin, weightEnd = End, fileDiscount = f, pakageDiscount = p, waterbagDiscount = w };
                list.Add(item);
            }
            var ser = JsonConvert.SerializeObject(list);
            // An empty table serializes to [], which is stored as an empty string so that
            // DataGridInit skips parsing it next time.
            Special = ser=="[]" ?"" :ser;
            win.DialogResult = true;
        }
    }
}
