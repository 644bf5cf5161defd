/*
 * Edits the bag-number rules stored under the "Out" bag type in the shared
 * OrderInputPreSettingModel. Load builds a seven-column grid table and copies in the stored rows
 * whose BagType is "Out". AddLine and DeleteLine edit that table. Add, the save command, turns
 * each row's letter and digit lengths into an anchored regular expression and a localized
 * description, replaces the "Out" rows in the model, and persists it. The site field is set only
 * in Load, so Load has to run before a save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels.OM
{
    public class OutSettingViewModel : NotificationObject
    {
        private DataRowView _row;
        private DataTable _data;
        private string _description;
        private string _name;
        private string _alphabetlength;
        private string _digitLength;
        public bool _isselected;
        /// <summary>
        /// Visibility value for the voice option. While it is anything other than "Collapsed", Add
        /// also writes IsChecked into IsReadOutVoice.
        /// </summary>
        private string _visiIn = "Visible";
        /// <summary>
        /// BagType key shared by Load and Add. It stays an empty string until Load assigns "Out".
        /// </summary>
        private string site = "";
        private string _bagNumber;
        private string _bagRule;
        private bool _isChecked;

        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand LoadCommand { get; private set; }

        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                // Selecting a row copies its Description column into Description. A null row
                // leaves the previous Description in place.
                if (_row != null)
                {
                    Description = Converter.Convert<string>(_row["Description"]);
                }
                this.RaisePropertyChanged("Row");
                this.RaisePropertyChanged("Editable");

            }

        }

        public DataTable Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        public string AlphabetLength
        {
            get
            {
                return _alphabetlength;
            }
            set
            {
                _alphabetlength = value;
                RaisePropertyChanged("AlphabetLength");
            }
        }
        public string DigitLength
        {
            get
            {
                return _digitLength;
            }
            set
            {
                _digitLength = value;
                RaisePropertyChanged("DigitLength");
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isselected;
            }
            set
            {
                _isselected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string VisiIn
        {
            get
            {
                return _visiIn;
            }
            set
            {
                _visiIn = value;
                RaisePropertyChanged("VisiIn");
            }
        }

        public string BagNumber
        {
            get
            {
                return _bagNumber;
            }
            set
            {
                _bagNumber = value;
                RaisePropertyChanged("BagNumber");
            }
        }

        public string BagRule
        {
            get
            {
                return _bagRule;
            }
            set
            {
                _bagRule = value;
                RaisePropertyChanged("BagRule");
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public OutSettingViewModel()
        {
            LoadCommand = new DelegateCommand(Load);
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            Data = new DataTable();
        }

        /// <summary>
        /// 删除行
        /// </summary>
        public void DeleteLine()
        {
            // Selected rows are collected first and removed afterwards, because removing from
            // Data.Rows while enumerating it throws InvalidOperationException.
            List<DataRow> selectedItems = new List<DataRow>();
            foreach (DataRow row in Data.Rows)
            {
                if (Convert.ToBoolean(row["IsSelected"]))
                {
                    selectedItems.Add(row);
                }
            }
            foreach (DataRow row in selectedItems)
            {
                Data.Rows.Remove(row);
            }
        }

        /// <summary>
        /// 增加行
        /// </summary>
        public void AddLine()
        {
            DataRow row = Data.NewRow();
            // New rows start unticked, so the bool conversion in DeleteLine has a value to read.
            row["IsSelected"] = false;
            Data.Rows.Add(row);
            // Replacing Data with a copy of its default view goes through the property setter,
            // which raises the Data change notification for the bound grid.
            Data = Data.DefaultView.ToTable();
        }
        public void Load()
        {
            try
            {
                // Column order matters. Stored rows are added back by position through ItemArray
                // below, and Add writes rows built from this same schema.
                Data = new DataTable();
                Data.Columns.Add("IsSelected", typeof(bool));
                Data.Columns.Add("Name", typeof(string));
                Data.Columns.Add("AlphabetLength", typeof(string));
                Data.Columns.Add("DigitLength", typeof(string));
                Data.Columns.Add("BagType", typeof(string));
                Data.Columns.Add("BagRule", typeof(string));
                Data.Columns.Add("Description", typeof(string));

                OrderInputPreSettingModel model = SerializeUtils.Get<OrderInputPreSettingModel>();
                // IsReadOutVoice from the stored settings drives the voice checkbox.
                IsChecked = model.IsReadOutVoice;

                site = "Out";

                if (model.BagNumData == null)
                {
                    BagNumber = "";
                }
                if (model.BagRuleData == null)
                {
                    BagRule = "";
                }
                else
                {
                    try
                    {

                        // Keeps only the rows tagged with this screen's BagType. Rows for other
                        // sites stay in the model untouched.
                        List<DataRow> jieguo = model.BagRuleData.AsEnumerable().Where(i => i["BagType"].ToString() == site).ToList();
                        if (jieguo.Count > 0)
                        {
                            foreach (DataRow row in jieguo)
                            {
                                Data.Rows.Add(row.ItemArray);
                            }
                        }
                    }
                    catch
                    {
                        // If the stored table cannot be filtered, for example because it has no
                        // BagType column, the in-memory model drops it and the grid stays empty.
                        model.BagRuleData = null;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Removes the stored rows for this site, then rebuilds each grid row with a generated
        /// BagRule and Description and appends it. The model ends up holding exactly the grid's
        /// rows for this site.
        /// </summary>
        public void Add(Window win)
        {
            try
            {
                OrderInputPreSettingModel model = SerializeUtils.Get<OrderInputPreSettingModel>();
                if (model.BagRuleData == null)
                {
                    model.BagRuleData = new DataTable();
                }
                if (model.BagRuleData.Rows.Count > 0)
                {
                    // The Select filter compares BagType with site, the fixed value set in Load.
                    DataRow[] drs = model.BagRuleData.Select($"BagType='{site}'");
                    foreach (DataRow dr in drs)
                    {
                        model.BagRuleData.Rows.Remove(dr);
                    }

                }

                var dtDesc = new DataTable();
                for (int i = 0; i < Data.Rows.Count; i++)
                {
                    // Rows are built from Data's schema, so their ItemArray lines up with the
                    // columns Load declares.
                    DataRow dr = Data.NewRow();
                    dr["IsSelected"] = false;

                    dr["Name"] = Data.Rows[i]["Name"].ToString();
                    dr["AlphabetLength"] = Data.Rows[i]["AlphabetLength"].ToString();
                    dr["DigitLength"] = Data.Rows[i]["DigitLength"].ToString();
                    dr["BagType"] = site;

                    var alpllenTip = "";
                    var dllenTip = "";
                    if (dr["AlphabetLength"].ToString().Length > 0)
                    {
                        // Example: AlphabetLength "2" and DigitLength "3,5" give "[A-Z]{2}\d{3,5}"
                        // before anchoring. The column starts as DBNull, which concatenates as an
                        // empty string. A comma value becomes a regex {min,max} quantifier.
                        dr["BagRule"] += "[A-Z]{" + dr["AlphabetLength"].ToString() + "}";
                        string str = null;
                        if (dr["AlphabetLength"].ToString().IndexOf(",") >= 0)
                        {
                            // For display only, the comma in a range such as "3,5" is replaced by
                            // the localized "to" word. The regex keeps the comma.
                            str = dr["AlphabetLength"].ToString().Replace(",", Language.Get("Lang.Title.To"));
                        }
                        else
                        {
                            str = dr["AlphabetLength"].ToString();
                        }

                        dr["Description"] += string.Format(Language.Get("Lang.Alert.Letterlength"), dr["AlphabetLength"].ToString(), str.ToString()) + "\r\n";
                        alpllenTip += string.Format(Language.Get("Lang.Alert.Letter"), str);
                    }

                    if (dr["DigitLength"].ToString().Length > 0)
                    {
                        // Digit rules are appended after any letter rule, so letters must come
                        // before digits in a matching bag number.
                        dr["BagRule"] += "\\d{" + dr["DigitLength"].ToString() + "}";
                        string strDigit = null;
                        if (dr["DigitLength"].ToString().IndexOf(",") >= 0)
                        {
                            strDigit = dr["DigitLength"].ToString().Replace(",", Language.Get("Lang.Title.To"));
                        }
                        else
                        {
                            strDigit = dr["DigitLength"].ToString();
                        }
                        
                        dr["Description"] += string.Format(Language.Get("Lang.Alert.DigitalLength"), dr["DigitLength"].ToString(), strDigit.ToString()) + "\r\n";
                        dllenTip += string.Format(Language.Get("Lang.Alert.Digital"), strDigit);
                    }

                    

                    // Anchoring forces the whole bag number to match. With both lengths empty, the
                    // rule becomes "^$".
                    dr["BagRule"] = "^" + dr["BagRule"].ToString() + "$";
                    // The Space template receives the row name plus the letter and digit tips.
                    // Each tip is an empty string when its length was left blank.
                    dr["Description"] += string.Format(Language.Get("Lang.Alert.Space"), dr["Name"].ToString(), alpllenTip, dllenTip);
                    if (model.BagRuleData.Rows.Count == 0)
                    {
                        // When the model table has no rows left (new, or every row of this site
                        // just removed), it is replaced by an empty clone of Data. This ensures
                        // the columns exist for the positional ItemArray add.
                        model.BagRuleData = Data.Clone();
                    }
                    model.BagRuleData.Rows.Add(dr.ItemArray);
                }
                if (dtDesc.Rows.Count > 0 && model.BagRuleData.Rows.Count == 0)
                {
                    model.BagRuleData = dtDesc;
                }
                // With the voice option collapsed, the stored IsReadOutVoice keeps its previous
                // value.
                if (this.VisiIn != "Collapsed")
                {
                    model.IsReadOutVoice = this.IsChecked;
                }

                SerializeUtils.Save<OrderInputPreSettingModel>();
                Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));

                // Setting DialogResult closes a window shown with ShowDialog. Any exception from
                // here or earlier appears in a message box instead.
                win.DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }


    }

}
