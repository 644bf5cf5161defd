/*
 * Loads one role by id into a key-value dictionary that the form binds to, and saves it through
 * the role add or update endpoint. Query must run after Id is set: it shows the save button only
 * when the user has the add or update role permission, and a null Id becomes 0 for a new role. Add
 * reads ID, NAME, DESCRIPTION and STATUS back out of Data, requires a name, and uses the ID from
 * Data to choose between the two endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using TELREBEX.Base.Data;
using Newtonsoft.Json;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.ViewModels.Sys
{
    public class RolePermissionsAddViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { private set; get; }
        public DelegateCommand<Window> SaveCommand { private set; get; }
        public DelegateCommand<Window> CloseCommand { private set; get; }

        /// <summary>
        /// Despite its name, this holds the save button's visibility string: visible only when the
        /// user holds the add or update role permission.
        /// </summary>
        private string _isHiddenSaveCommand;
        /// <summary>
        /// 添加、修改按钮隐藏
        /// </summary>
        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set
            {
                _isHiddenSaveCommand = value;
                RaisePropertyChanged("IsHiddenSaveCommand");
            }
        }

        /// <summary>
        /// Row from t_role keyed by upper-case column names; Add reads ID, NAME, DESCRIPTION and
        /// STATUS from it.
        /// </summary>
        private Dictionary<string, object> _data = new Dictionary<string, object>();
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        public RolePermissionsAddViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        public void Query()
        {
            try
            {
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                // A null Id is treated as a new role; the permission checked depends on whether
                // the role is new or existing.
                if (Id == null)
                {
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddRole")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                    Id = 0;
                }
                else
                {
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateRole")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                }
                string sql =
                @"
                                select
	                                t.id,
	                                t.name,
	                                t.description,
	                                t.permission,
	                                t.status
                                from
	                                t_role t where t.id=?";



                // Id is passed as a parameter for the placeholder in the query, and Data is
                // replaced by whatever row comes back.
                this.Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // The error is shown and then rethrown, so the caller of Query also receives it.
                throw;
            }
        }


        /// <summary>
        /// Validates the role name and posts the role as a single JSON object, not an array, to add
        /// or update.
        /// </summary>
        public void Add(Window win)
        {
            // With no loaded data there is nothing to save, so the method returns silently.
            if (this.Data == null)
            {
                return;
            }
            try
            {
                 // The endpoint is chosen from the ID held in Data, not the Id property. A missing
                 // ID key throws and is reported by the catch.
                 int? id = Common.Utils.Converter.Convert<int?>(this.Data["ID"]);
               
                var data = new
                {
                    id =    Common.Utils.Converter.Convert<int?>(this.Data["ID"]),
                    name = Common.Utils.Converter.Convert<string>(this.Data["NAME"]),
                    description = Common.Utils.Converter.Convert<string>(this.Data["DESCRIPTION"]),
                    status = Common.Utils.Converter.Convert<int?>(this.Data["STATUS"])
                    
                };
                if (string.IsNullOrWhiteSpace(data.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RoleName"));
                    return;
                }

                // A null, zero or negative ID means a new role and posts to the add endpoint; a
                // positive ID posts to the update endpoint.
                if (id == null || id <= 0)
                {

                    string json = JsonConvert.SerializeObject(data);
                    Common.Result<int?> result = DataRequest.Post<int?>("/role/add", json, 300000);



                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.AddSuccess"));
                        // A true DialogResult closes the dialog and tells the caller the save
                        // succeeded; the failure messages do not include the server's reason.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed"));
                    }
                }
                else
                {
                    if (data.id == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RoleId"));
                        return;
                    }

                    string json = JsonConvert.SerializeObject(data);
                    Common.Result<int?> result = DataRequest.Post<int?>("/role/update", json, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                    }

                }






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
