/*
 * Backs the dialog that creates or edits a single warehouse record. The caller sets Id before the
 * dialog runs: null means a new record, a value means an existing one, and Query then shows the
 * matching save button by permission and, for an existing record, loads its fields from
 * T_AMAZON_WAREHOUSE. Both save commands run Update, which checks the required fields, posts the
 * record as JSON to the add or update endpoint, and on success sets the window's DialogResult to
 * true so the opening page reloads its grid. The destination drop-down is filtered by SelectDes
 * from the full list kept in SaveDataDes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace TELREBEX.Base.ViewModels.Sys
{
	internal class AmazonWarehouseManagementUpdateWindowViewModel : NotificationObject
	{
		public DelegateCommand QueryCommand { get; private set; }

		public DelegateCommand<Window> UpdateCommand { get; private set; }

		public DelegateCommand<Window> SaveCommand { get; private set; }

		public DelegateCommand<Window> CloseCommand { get; private set; }

		public DelegateCommand SelectDesCommand { get; private set; }

		/// <summary>
		/// Key of the record being edited; null or 0 makes Update add a new record, and null makes
		/// Query skip loading.
		/// </summary>
		private long? _id;

		private string _code;

		private string _name;

		private string _country;

		private string _city;

		private string _address;

		private string _zipCode;

		private string _state;

		private string _memo;

		private int? _status;

		private string _createUser;

		private string _modifyUser;

		private DateTime? _createDate;

		private DateTime? _modifyDate;

		/// <summary>
		/// Visibility strings for the add-mode and edit-mode save buttons; Query sets at most one
		/// of them to visible.
		/// </summary>
		private string _isShowBtn1;

		private string _isShowBtn2;

		/// <summary>
		/// SelectDes filters on this text, while Country is the value that Update validates and
		/// posts.
		/// </summary>
		private string _des;

		private IList<DestinationModel> _dataDes;

		private bool _isDropDownOpen;

		/// <summary>
		/// Full destination list that SelectDes filters; DataDes holds the shown subset.
		/// </summary>
		private IList<DestinationModel> _saveDataDes;

		private string _contactPerson;

		private string _contactPhone;

		public long? Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
				RaisePropertyChanged("Id");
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

		public string Address
		{
			get
			{
				return _address;
			}
			set
			{
				_address = value;
				RaisePropertyChanged("Address");
			}
		}

		public string ZipCode
		{
			get
			{
				return _zipCode;
			}
			set
			{
				_zipCode = value;
				RaisePropertyChanged("ZipCode");
			}
		}

		public string State
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
				RaisePropertyChanged("State");
			}
		}

		public string Memo
		{
			get
			{
				return _memo;
			}
			set
			{
				_memo = value;
				RaisePropertyChanged("Memo");
			}
		}

		public string CreateUser
		{
			get
			{
				return _createUser;
			}
			set
			{
				_createUser = value;
				RaisePropertyChanged("CreateUser");
			}
		}

		public string ModifyUser
		{
			get
			{
				return _modifyUser;
			}
			set
			{
				_modifyUser = value;
				RaisePropertyChanged("ModifyUser");
			}
		}

		public DateTime? CreateDate
		{
			get
			{
				return _createDate;
			}
			set
			{
				_createDate = value;
				RaisePropertyChanged("CreateDate");
			}
		}

		public DateTime? ModifyDate
		{
			get
			{
				return _modifyDate;
			}
			set
			{
				_modifyDate = value;
				RaisePropertyChanged("ModifyDate");
			}
		}

		public string IsShowBtn1
		{
			get
			{
				return _isShowBtn1;
			}
			set
			{
				_isShowBtn1 = value;
				RaisePropertyChanged("IsShowBtn1");
			}
		}

		public string IsShowBtn2
		{
			get
			{
				return _isShowBtn2;
			}
			set
			{
				_isShowBtn2 = value;
				RaisePropertyChanged("IsShowBtn2");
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

		public string ContactPerson
		{
			get
			{
				return _contactPerson;
			}
			set
			{
				_contactPerson = value;
				RaisePropertyChanged("ContactPerson");
			}
		}

		public string ContactPhone
		{
			get
			{
				return _contactPhone;
			}
			set
			{
				_contactPhone = value;
				RaisePropertyChanged("ContactPhone");
			}
		}

		/// <summary>
		/// Query is not called here, so it has to run after Id is set for the buttons and fields to
		/// match the record.
		/// </summary>
		public AmazonWarehouseManagementUpdateWindowViewModel()
		{
			QueryCommand = new DelegateCommand(Query);
			UpdateCommand = new DelegateCommand<Window>(Update);
			// Save and update share one handler, which chooses add or update from Id.
			SaveCommand = new DelegateCommand<Window>(Update);
			CloseCommand = new DelegateCommand<Window>(CloseWindown);
			SelectDesCommand = new DelegateCommand(SelectDes);
			// Separate calls, so filtering DataDes leaves SaveDataDes whole.
			DataDes = new Destination().ProvideValue();
			SaveDataDes = new Destination().ProvideValue();
		}

		/// <summary>
		/// Filters the destination list by Des, with the last character deciding the match: a CJK
		/// ideograph (U+4E00 to U+9FCF) matches Cname, otherwise Code or Ename is matched against
		/// the upper-cased, trimmed text, so "de" looks for "DE" in both. Unlike the page's filter,
		/// Ename is compared upper-cased here too. Entries with no Code are dropped in that case,
		/// and blank text restores the full list.
		/// </summary>
		private void SelectDes()
		{
			try
			{
				if (string.IsNullOrWhiteSpace(Des))
				{
					DataDes = SaveDataDes;
				}
				else
				{
					char[] array = Des.ToCharArray();
					foreach (char c in array)
					{
						if (c >= '一' && c <= '鿏')
						{
							DataDes =
								(from p in SaveDataDes
								 where p.Cname.Contains(Des)
								 select p).ToList();
						}
						else
						{
							DataDes =
								(from P in SaveDataDes
								 where !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.ToUpper().Trim()))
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
		/// Closes without setting DialogResult, so the caller's ShowDialog does not return true and
		/// no reload follows.
		/// </summary>
		public void CloseWindown(Window win)
		{
			win.Close();
		}

		/// <summary>
		/// Validates Code, Name and Country in that order and stops at the first empty one with a
		/// required-field message. Otherwise the fields are wrapped in a one-element list and
		/// serialized, e.g. [{"Id":null,"Code":"A1",...}], then posted to the add endpoint when Id
		/// is null or 0, or to the update endpoint otherwise. On failure the window stays open and
		/// the server message is appended to the failure text.
		/// </summary>
		private void Update(Window win)
		{
			try
			{
				if (string.IsNullOrEmpty(Code))
				{
					MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.Validate.Required", global::TELREBEX.Base.Data.Language.Get("Lang.Code")));
				}
				else if (string.IsNullOrEmpty(Name))
				{
					MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.Validate.Required", global::TELREBEX.Base.Data.Language.Get("Lang.Name")));
				}
				else if (string.IsNullOrEmpty(Country))
				{
					MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.Validate.Required", global::TELREBEX.Base.Data.Language.Get("Lang.Country")));
				}
				else
				{
					List<object> list = new List<object>();
					// The property names of this anonymous object become the JSON keys the
					// endpoint receives, so renaming one changes the payload.
					var item = new
					{
						Id,
						Code,
						Name,
						Country,
						State,
						City,
						ZipCode,
						ContactPerson,
						ContactPhone,
						Address,
						Status,
						Memo
					};
					list.Add(item);
					string parametersJson = JsonConvert.SerializeObject(list);
					Result<int?> result = null;
					if (!Id.HasValue || Id == 0)
					{
						result = DataRequest.Post<int?>("/amazonWarehouse/add", parametersJson, 300000);
						if (result.Status == "success")
						{
							MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.SaveSuccess"));
							// Setting DialogResult closes a window shown with ShowDialog and makes
							// that call return true, which is what triggers the page's reload.
							win.DialogResult = true;
						}
						else
						{
							MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.SaveFailed") + result.Message);
						}
					}
					else
					{
						result = DataRequest.Post<int?>("/amazonWarehouse/update", parametersJson, 300000);
						if (result.Status == "success")
						{
							MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.UpdateSuccess"));
							win.DialogResult = true;
						}
						else
						{
							MessageBox.Show(global::TELREBEX.Base.Data.Language.Get("Lang.UpdateFailed") + result.Message);
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Resets both save buttons to collapsed, then shows the add button in new-record mode or
		/// the update button in edit mode when the user holds the matching permission. New-record
		/// mode returns before any database read. Edit mode loads the row with this Id: null string
		/// columns become empty strings, and null Id, Status and dates stay null. If no row comes
		/// back, the fields keep their current values.
		/// </summary>
		public void Query()
		{
			try
			{
				IsShowBtn1 = VisibilityModel.COLLAPSED;
				IsShowBtn2 = VisibilityModel.COLLAPSED;
				if (!Id.HasValue)
				{
					if (UserPermition.HasPermition(global::TELREBEX.Base.Data.Language.Get("Lang.RolePermissionsSetting.AddWarehouse")))
					{
						IsShowBtn1 = VisibilityModel.VISIBLE;
					}
					return;
				}
				if (UserPermition.HasPermition(global::TELREBEX.Base.Data.Language.Get("Lang.RolePermissionsSetting.UpdateWarehouse")))
				{
					IsShowBtn2 = VisibilityModel.VISIBLE;
				}
				// Unlike the page's list query, COUNTRY comes back as the stored code, not the
				// country name.
				string sql = $"SELECT W.ID,\r\n                                                    W.CODE,\r\n                                                    W.NAME,\r\n                                                    W.COUNTRY,\r\n                                                    W.STATE,\r\n                                                    W.CITY,\r\n                                                    W.ADDRESS,\r\n                                                    W.ZIP_CODE,\r\n                                                    W.CONTACT_PERSON,\r\n                                                    W.CONTACT_PHONE,\r\n                                                    W.STATUS,\r\n                                                    W.CREATE_USER,\r\n                                                    W.CREATE_DATE,\r\n                                                    W.MODIFY_USER,\r\n                                                    W.MODIFY_DATE,\r\n                                                    W.MEMO\r\n                                               FROM T_AMAZON_WAREHOUSE W WHERE 1=1 AND W.ID = {Id}";
				Dictionary<string, object> dictionary = DataRequest.QueryDictionary(sql);
				if (dictionary != null && dictionary.Count > 0)
				{
					// Id is reassigned from the row, which raises a change notification for it as
					// well.
					Id = Converter.Convert<long?>((dictionary["ID"] == null) ? null : dictionary["ID"]);
					Code = Converter.Convert<string>((dictionary["CODE"] == null) ? "" : dictionary["CODE"]);
					Name = Converter.Convert<string>((dictionary["NAME"] == null) ? "" : dictionary["NAME"]);
					Country = Converter.Convert<string>((dictionary["COUNTRY"] == null) ? "" : dictionary["COUNTRY"]);
					State = Converter.Convert<string>((dictionary["STATE"] == null) ? "" : dictionary["STATE"]);
					City = Converter.Convert<string>((dictionary["CITY"] == null) ? "" : dictionary["CITY"]);
					Address = Converter.Convert<string>((dictionary["ADDRESS"] == null) ? "" : dictionary["ADDRESS"]);
					ZipCode = Converter.Convert<string>((dictionary["ZIP_CODE"] == null) ? "" : dictionary["ZIP_CODE"]);
					ContactPerson = Converter.Convert<string>((dictionary["CONTACT_PERSON"] == null) ? "" : dictionary["CONTACT_PERSON"]);
					ContactPhone = Converter.Convert<string>((dictionary["CONTACT_PHONE"] == null) ? "" : dictionary["CONTACT_PHONE"]);
					Memo = Converter.Convert<string>((dictionary["MEMO"] == null) ? "" : dictionary["MEMO"]);
					Status = Converter.Convert<int?>((dictionary["STATUS"] == null) ? null : dictionary["STATUS"]);
					CreateUser = Converter.Convert<string>((dictionary["CREATE_USER"] == null) ? "" : dictionary["CREATE_USER"]);
					ModifyUser = Converter.Convert<string>((dictionary["MODIFY_USER"] == null) ? "" : dictionary["MODIFY_USER"]);
					CreateDate = Converter.Convert<DateTime?>((dictionary["CREATE_DATE"] == null) ? null : dictionary["CREATE_DATE"]);
					ModifyDate = Converter.Convert<DateTime?>((dictionary["MODIFY_DATE"] == null) ? null : dictionary["MODIFY_DATE"]);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
