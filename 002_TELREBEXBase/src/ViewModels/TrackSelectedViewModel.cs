/*
 * Backs a dialog for picking one tracking configuration. Query loads up to 5000 of the newest
 * t_tracking_config rows on a BackgroundWorker and stores the result in both DataTable, which is
 * displayed, and SaveData, which caches the full list. SelectTrack queries again by code or name,
 * or restores the cache when its text is null. OK copies the ticked row into TrackingStatus, Info,
 * LocalInfo, StandardInfo and DataRow and closes the window with DialogResult true, so the caller
 * reads these properties after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels
{
    public class TrackSelectedViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public DelegateCommand SelectTrackCommand { get; private set; }

        /// <summary>
        /// Filled by OK from the chosen row: LocalInfo gets NAME, while both Info and StandardInfo
        /// get ALIAS.
        /// </summary>
        private string _localInfo;

        public string LocalInfo
        {
            set
            {
                _localInfo = value;
                this.RaisePropertyChanged("LocalInfo");
            }
            get { return _localInfo; }
        }

        private string _info;

        public string Info
        {
            set
            {
                _info = value;
                this.RaisePropertyChanged("Info");
            }
            get { return _info; }
        }

        private string _standardInfo;

        public string StandardInfo
        {
            set
            {
                _standardInfo = value;
                this.RaisePropertyChanged("StandardInfo");
            }
            get { return _standardInfo; }
        }

        private string _trackText;

        public string TrackText
        {
            set
            {
                _trackText = value;
                this.RaisePropertyChanged("TrackText");
            }
            get { return _trackText; }
        }

        /// <summary>
        /// Set by OK from the chosen row's TRACKING_STATUS column.
        /// </summary>
        private string _trackingStatus;
        public string TrackingStatus
        {
            get { return _trackingStatus; }
            set
            {
                _trackingStatus = value;
                this.RaisePropertyChanged("TrackingStatus");
            }
        }

        private string _trackingName;

        public string TrackingName
        {
            get { return _trackingName; }
            set
            {
                _trackingName = value;
                this.RaisePropertyChanged("TrackingName");
            }
        }

        /// <summary>
        /// Holds the row chosen in OK, giving access to all of its columns.
        /// </summary>
        private DataRow _dataRow;

        public DataRow DataRow
        {
            get { return _dataRow; }
            set
            {
                _dataRow = value;
                this.RaisePropertyChanged("DataRow");
            }
        }

        /// <summary>
        /// Cache of the last full Query result. SelectTrack restores it when the search text is
        /// null instead of querying again.
        /// </summary>
        private DataTable _saveData;
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                this.RaisePropertyChanged("SaveData");
            }
        }

        private Dictionary<string, object> _data = new Dictionary<string, object>();
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// The table shown in the grid: either the full list from Query or a filtered result from
        /// SelectTrack.
        /// </summary>
        private DataTable _dataTable;

        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// Nothing is loaded here. Query must run before OK has a table to read; otherwise
        /// DataTable is null and OK shows the resulting error from its catch.
        /// </summary>
        public TrackSelectedViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            OKCommand = new DelegateCommand<Window>(OK);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            SelectTrackCommand = new DelegateCommand(SelectTrack);
        }
        private void SelectTrack()
        {
            try
            {
                // A null text restores the cached full list without a database query.
                if (TrackText == null)
                {
                    this.DataTable = SaveData;
                    return;
                }
                if (string.IsNullOrWhiteSpace(TrackText.ToString().Trim()))
                {
                    this.DataTable = SaveData;
                }

                // Single quotes are doubled so the text stays inside the literals, and the same
                // text is matched against both code and name.
                var text = TrackText.Replace("'", "''");
                var where = string.Format(@"and t .code like '%{0}%' or t .name like '%{1}%' or t .name like '%{2}%'",
        text, text, text);
                // The inner query orders by create_date descending, and the outer rownum limit
                // keeps the first 5000 rows of that order, which are the newest configurations.
                var sql = string.Format(@"select * from
                                            (
                                select
	                                t .id,
	                                t .code,
	                                t .name,
	                                t .alias,
	                                t .tracking_status
                                from
	                                t_tracking_config t
                             where 1 = 1 {0} order by t.create_date desc
                                            ) where rownum <= 5000 ", where);
                this.DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        public void Query()
        {
            try
            {
                var sql = @"select * from
                                            (
                                select
	                                t .id,
	                                t .code,
	                                t .name,
	                                t .alias,
	                                t .TRACKING_STATUS
                                from
	                                t_tracking_config t
                             where 1 = 1 order by t.create_date desc
                                            ) where rownum <= 5000 ";

                if (!string.IsNullOrEmpty(sql))
                {
                    // The database query runs on the worker thread, and RunWorkerCompleted
                    // receives the table through e.Result.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            this.DataTable = null;
                            var table =  TELREBEX.Base.Include.DataAccess.DataRequest.Query(sql,Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
                            // If the query throws, the message is shown and e.Result stays null,
                            // so the completed handler sets both tables to null.
                            e.Result = table;
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        // DataTable and SaveData point at the same table object, so ticks made in
                        // the grid also appear in the cached copy that SelectTrack may restore
                        // later.
                        this.DataTable = (DataTable)e.Result;
                        this.SaveData = (DataTable)e.Result;
                    };
                    // 开始
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);

            }
        }

        /// <summary>
        /// Reads ticks from the IsSelected column. When several rows are ticked, each pass
        /// overwrites the properties, so the last ticked row in table order becomes the result.
        /// </summary>
        public void OK(Window win)
        {
            try
            {
                var rows = this.DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));

                if (rows.Any())
                {
                    foreach (var row in rows)
                    {
                        TrackingStatus = row["TRACKING_STATUS"].Convert<string>();
                        Info = row["ALIAS"].Convert<string>();
                        LocalInfo = row["NAME"].Convert<string>();
                        StandardInfo = row["ALIAS"].Convert<string>();
                        DataRow = row;
                    }
                    // DialogResult true tells the caller of ShowDialog that a selection was made;
                    // it is set only when at least one row was ticked.
                    if (win != null)
                    {
                        win.DialogResult = true;
                        win.Close();
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false to the caller, just as
        /// when the window is closed directly.
        /// </summary>
        public void Cancel(Window win)
        {
            try
            {
                if (win != null)
                {
                    win.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
