/*
 * Backs a warehouse list page: it filters and loads warehouse rows from the database into
 * DataTable, opens an edit dialog to add or change one row, and posts a batch delete for the
 * checked rows. Permission checks in the constructor decide which action buttons are shown, and
 * the constructor then runs an initial Query. Add, Update and a successful Delete each end by
 * calling Query again, so the grid reloads after a change. The destination drop-down keeps the
 * full list in SaveDataDes and shows a filtered copy in DataDes, which SelectDes rebuilds from the
 * typed Country text.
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
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Sys;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace TELREBEX.Base.ViewModels.Sys
{
	internal class AmazonWarehouseManagementPageViewModel : NotificationObject
	{
		public DelegateCommand QueryCommand { get; private set; }

		public DelegateCommand AddCommand { get; private set; }

		public DelegateCommand UpdateCommand { get; private set; }

		public DelegateCommand DeleteCommand { get; private set; }

		public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

		public DelegateCommand SelectDesCommand { get; private set; }

		/// <summary>
		/// Visibility strings bound by the view; each holds a VisibilityModel value and starts
		/// collapsed until the constructor's permission checks run.
		/// </summary>
		private string _isHiddenAddCommand;

		private string _isHiddenUpdateCommand;

		private string _isHiddenExportCommand;

		private string _isHiddenDeleteCommand;

		private bool _isLoading;

		private string _name;

		private string _code;

		private string _city;

		/// <summary>
		/// Null means no status filter, in which case Query hides rows with status 0.
		/// </summary>
		private int? _status;

		private string _country;

		/// <summary>
		/// Text matched against the warehouse country column in Query.
		/// </summary>
		private string _des;

		private DataTable _dataTable;

		/// <summary>
		/// Grid row under the cursor; Update and the double-click command read its ID column.
		/// </summary>
		private DataRowView _row;

		private IList<DestinationModel> _dataDes;

		private bool _isDropDownOpen;

		/// <summary>
		/// Unfiltered destination list that SelectDes filters from; DataDes is what the drop-down
		/// shows.
		/// </summary>
		private IList<DestinationModel> _saveDataDes;

		public string IsHiddenAddCommand
		{
			get
			{
				return _isHiddenAddCommand;
			}
			set
			{
				_isHiddenAddCommand = value;
				RaisePropertyChanged("IsHiddenAddCommand");
			}
		}

		public string IsHiddenUpdateCommand
		{
			get
			{
				return _isHiddenUpdateCommand;
			}
			set
			{
				_isHiddenUpdateCommand = value;
				RaisePropertyChanged("IsHiddenUpdateCommand");
			}
		}

		public string IsHiddenExportCommand
		{
			get
			{
				return _isHiddenExportCommand;
			}
			set
			{
				_isHiddenExportCommand = value;
				RaisePropertyChanged("IsHiddenExportCommand");
			}
		}

		public string IsHiddenDeleteCommand
		{
			get
			{
				return _isHiddenDeleteCommand;
			}
			set
			{
				_isHiddenDeleteCommand = value;
				RaisePropertyChanged("IsHiddenDeleteCommand");
			}
		}

		public bool IsLoading
		{
			get
			{
				return _isLoading;
			}
			set
			{
				_isLoading = value;
				RaisePropertyChanged("IsLoading");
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

		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				_code = value;
				RaisePropertyChanged("Code");
			}
		}

		public string City
		{
			get
			{
				return _city;
			}
			set
			{
				_city = value;
				RaisePropertyChanged("City");
			}
		}

		public int? Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
				RaisePropertyChanged("Status");
			}
		}

		public string Country
		{
			get
			{
				return _country;
			}
			set
			{
				_country = value;
				RaisePropertyChanged("Country");
			}
		}

		public string Des
		{
			get
			{
				return _des;
			}
			set
			{
				_des = value;
				RaisePropertyChanged("Des");
			}
		}

		public DataTable DataTable
		{
			get
			{
				return _dataTable;
			}
			set
			{
				_dataTable = value;
				RaisePropertyChanged("DataTable");
			}
		}

		public DataRowView Row
		{
			get
			{
				return _row;
			}
			set
			{
				_row = value;
				RaisePropertyChanged("Row");
			}
		}

		public IList<DestinationModel> DataDes
		{
			get
			{
				return _dataDes;
			}
			set
			{
				_dataDes = value;
				RaisePropertyChanged("DataDes");
			}
		}

		public bool IsDropDownOpen
		{
			get
			{
				return _isDropDownOpen;
			}
			set
			{
				_isDropDownOpen = value;
				RaisePropertyChanged("IsDropDownOpen");
			}
		}

		public IList<DestinationModel> SaveDataDes
		{
			get
			{
				return _saveDataDes;
			}
			set
			{
				_saveDataDes = value;
				RaisePropertyChanged("SaveDataDes");
			}
		}

		public AmazonWarehouseManagementPageViewModel()
		{
			// Every button starts collapsed and each check below can only switch its own button to
			// visible, so a user without a permission never sees that button.
			IsHiddenAddCommand = VisibilityModel.COLLAPSED;
			IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
			IsHiddenExportCommand = VisibilityModel.COLLAPSED;
			IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
			if (UserPermition.HasPermition(global::TELREBEX.Base.Data.Language.Get("Lang.RolePermissionsSetting.AddWarehouse")))
			{
				IsHiddenAddCommand = VisibilityModel.VISIBLE;
			}
			if (UserPermition.HasPermition(global::TELREBEX.Base.Data.Language.Get("Lang.RolePermissionsSetting.UpdateWarehouse")))
			{
				IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
			}
			if (UserPermition.HasPermition(global::TELREBEX.Base.Data.Language.Get("Lang.RolePermissionsSetting.DeleteWarehouse")))
			{
				IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
			}
			QueryCommand = new DelegateCommand(Query);
			AddCommand = new DelegateCommand(Add);
			UpdateCommand = new DelegateCommand(Update);
			DeleteCommand = new DelegateCommand(Delete);
			// Double-click reuses Update, so it edits the current Row exactly as the update button
			// does.
			MouseDoubleClickModifyCommand = new DelegateCommand(Update);
			SelectDesCommand = new DelegateCommand(SelectDes);
			// Two separate calls, so DataDes can be replaced by filtered lists while SaveDataDes
			// keeps the full set.
			DataDes = new Destination().ProvideValue();
			SaveDataDes = new Destination().ProvideValue();
			// Loads the grid at once with the default filter, which hides status 0 rows.
			Query();
		}

		/// <summary>
		/// Filters the destination drop-down by the Country text and opens it; blank text restores
		/// the full list. Otherwise the filter is rebuilt once per character and the last character
		/// decides the kind of match: a CJK ideograph (U+4E00 to U+9FCF) matches on Cname, anything
		/// else matches Code against the upper-cased text or Ename against the trimmed text. For
		/// example "de" keeps entries whose Code contains "DE" or whose Ename contains "de", and
		/// entries with no Code are dropped.
		/// </summary>
		private void SelectDes()
		{
			try
			{
				if (string.IsNullOrWhiteSpace(Country))
				{
					DataDes = SaveDataDes;
				}
				else
				{
					char[] array = Country.ToCharArray();
					foreach (char c in array)
					{
						if (c >= '一' && c <= '鿏')
						{
							DataDes =
								(from p in SaveDataDes
								 where p.Cname.Contains(Country)
								 select p).ToList();
						}
						else
						{
							DataDes =
								(from P in SaveDataDes
								 where !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Country.ToUpper().Trim()) || P.Ename.Contains(Country.Trim()))
								 select P).ToList();
						}
					}
				}
				IsDropDownOpen = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Builds the WHERE fragment and its positional parameters side by side, so each '?' lines
		/// up with the value added just before it; reordering these blocks must keep that pairing.
		/// Every text filter is a substring match, with Code compared case-insensitively. The query
		/// runs on a BackgroundWorker, returns at most 5000 rows sorted by the pinyin order of the
		/// name, and shows the country's CNAME from T_COUNTRY instead of its code.
		/// </summary>
		public void Query()
		{
			try
			{
				List<object> list = new List<object>();
				string text = "";
				if (!string.IsNullOrEmpty(Name))
				{
					list.Add(Name);
					text += " and w.name like '%' || ? ||'%' ";
				}
				if (!string.IsNullOrEmpty(Code))
				{
					list.Add(Code);
					text += " and upper(w.code) like upper('%' || ?  ||'%') ";
				}
				if (!string.IsNullOrEmpty(Des))
				{
					list.Add(Des);
					text += " and w.country like  '%' || ? ||'%' ";
				}
				if (!string.IsNullOrEmpty(City))
				{
					list.Add(City);
					text += " and w.city like  '%' || ? || '%' ";
				}
				// An explicit Status, including 0, matches exactly; no Status hides status 0 rows.
				if (Status.HasValue)
				{
					list.Add(Status);
					text += " and w.status = ? ";
				}
				else
				{
					text += " and w.status <> 0  ";
				}
				// ROWNUM is applied to the outer select, so the 5000-row cap keeps the first rows
				// after sorting, not before.
				string sql = $"SELECT * FROM ( SELECT W.ID,\r\n                                                    W.CODE,\r\n                                                    W.NAME,\r\n                                                    (SELECT C.CNAME FROM T_COUNTRY C WHERE C.CODE = W.COUNTRY AND ROWNUM =1 ) AS COUNTRY,\r\n                                                    W.STATE,\r\n                                                    W.CITY,\r\n                                                    W.ADDRESS,\r\n                                                    W.ZIP_CODE,\r\n                                                    W.CONTACT_PERSON,\r\n                                                    W.CONTACT_PHONE,\r\n                                                    W.STATUS,\r\n                                                    W.CREATE_USER,\r\n                                                     TO_CHAR(W.CREATE_DATE,'YYYY-MM-DD HH24:MI') AS CREATE_DATE,\r\n                                                    W.MODIFY_USER,\r\n                                                    W.MODIFY_DATE,\r\n                                                    W.MEMO\r\n                                               FROM T_AMAZON_WAREHOUSE W WHERE 1=1 {text} ORDER BY nlssort(W.NAME,'NLS_SORT=SCHINESE_PINYIN_M')) WHERE ROWNUM <= 5000";
				if (!string.IsNullOrEmpty(sql))
				{
					BackgroundWorker backgroundWorker = new BackgroundWorker();
					backgroundWorker.DoWork += delegate(object sender, DoWorkEventArgs e)
					{
						try
						{
							// Clears the grid and shows the loading state while the query runs.
							DataTable = null;
							IsLoading = true;
							DataTable result = DataRequest.Query(sql, list.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
							e.Result = result;
						}
						catch (Exception ex3)
						{
							MessageBox.Show(ex3.Message);
						}
					};
					// RunWorkerCompleted is raised back on the thread that started the worker, so
					// the grid assignment and the loading reset happen there.
					backgroundWorker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
					{
						DataTable = (DataTable)e.Result;
						IsLoading = false;
					};
					backgroundWorker.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Opens the edit dialog with a null Id, which the dialog treats as a new record, and
		/// reloads the grid only when the dialog returns true.
		/// </summary>
		public void Add()
		{
			try
			{
				AmazonWarehouseManagementUpdateWindow amazonWarehouseManagementUpdateWindow = new AmazonWarehouseManagementUpdateWindow();
				((AmazonWarehouseManagementUpdateWindowViewModel)amazonWarehouseManagementUpdateWindow.DataContext).Id = null;
				if (amazonWarehouseManagementUpdateWindow.ShowDialog() == true)
				{
					Query();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Opens the edit dialog for the selected Row, passing its ID so the dialog loads and saves
		/// that record; with no row selected it shows a prompt instead. The grid reloads only when
		/// the dialog returns true.
		/// </summary>
		public void Update()
		{
			int? num = null;
			if (Row != null)
			{
				// The ID arrives as int? and is widened to the dialog's long? Id, with null
				// staying null.
				num = Converter.Convert<int?>(Row["ID"]);
				AmazonWarehouseManagementUpdateWindow amazonWarehouseManagementUpdateWindow = new AmazonWarehouseManagementUpdateWindow();
				int? num2 = num;
				((AmazonWarehouseManagementUpdateWindowViewModel)amazonWarehouseManagementUpdateWindow.DataContext).Id = ((!num2.HasValue) ? ((long?)null) : new long?(num2.GetValueOrDefault()));
				if (amazonWarehouseManagementUpdateWindow.ShowDialog() == true)
				{
					Query();
				}
			}
			else
			{
				MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
			}
		}

		/// <summary>
		/// Deletes every row whose IsSelected column is true, not the single Row, after a
		/// confirmation. The IDs are parsed to long and posted as a JSON array, e.g. [12,15], to
		/// the batch delete endpoint; on success the grid reloads, and on failure the server
		/// message is appended to the failure text. Any exception, such as a null DataTable or an
		/// IsSelected value that is not a boolean, is caught and shown as a message.
		/// </summary>
		public void Delete()
		{
			try
			{
				List<string> list = (from i in DataTable.AsEnumerable()
									 where bool.Parse(i["IsSelected"].ToString())
									 select i["ID"].ToString()).ToList();
				// No checked rows shows the same prompt that Update shows when nothing is
				// selected.
				if (list.Count > 0)
				{
					// Cancelling the confirmation returns before anything is posted.
					if (MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.ConfirmDeleteSelected", "Lang.MainMenuItem.AmazonWarehouse"), global::TELREBEX.Base.Data.Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
					{
						return;
					}
					List<long> list2 = new List<long>();
					foreach (string item in list)
					{
						list2.Add(long.Parse(item.ToString()));
					}
					string parametersJson = JsonConvert.SerializeObject(list2);
					Result<int?> result = DataRequest.Post<int?>("/amazonWarehouse/batchDel", parametersJson, 300000);
					if (result.Status == "success")
					{
						MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.DeleteSuccess"));
						Query();
					}
					else
					{
						MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.DeleteFailed") + " " + result.Message);
					}
				}
				else
				{
					MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
