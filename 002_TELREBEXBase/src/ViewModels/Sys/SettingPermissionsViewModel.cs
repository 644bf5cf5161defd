/*
 * Loads one role's stored permission codes into a three-level tree of Perm, PermChildren and
 * Permission items for the view to tick, and writes the ticked codes back. Query needs Id to be
 * set first. It initialises PermissionListUtil from the application-wide moduleListMap property,
 * reads the role's PERMISSION column, and builds Data from it with GetAllpermissionDic2. Update
 * flattens the ticked leaves of Data into a comma-separated code string and posts it with the role
 * id. A success sets DialogResult true; Cancel sets it false.
 */
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Sys
{
    //权限设置
    public class SettingPermissionsViewModel : NotificationObject
    {
        //初始化
        public SettingPermissionsViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(Update);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        private System.Collections.ObjectModel.ObservableCollection<Perm> _data;
        private long? _id;

        /// <summary>
        /// 查询权限命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// 设置权限命令
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { get; private set; }

        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; private set; }

        /// <summary>
        /// 已有权限集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Perm> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        /// <summary>
        /// 角色Id
        /// </summary>
        public long? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// 查询权限
        /// </summary>
        private void Query()
        {

            // This runs on every query before Id is checked, so the map is refreshed even when no
            // role is loaded.
            PermissionListUtil.InitPermissionListMap2(System.Windows.Application.Current.Properties["moduleListMap"]);

            // With no Id nothing is read, and Data keeps whatever it held before.
            if (Id != null)
            {
                Dictionary<string, object> userInfo;
                string sql = $@"
                                select
	                                t .id,
	                                t .permission
                                from
	                                t_role t where t.id={Id.ToString()}";

                // The single row comes back as a dictionary keyed by upper-case column names,
                // which is why PERMISSION is looked up in capitals below.
                userInfo = DataRequest.QueryDictionary(sql);

                AnalysisData(userInfo);
            }
        }

        /// <summary>
        /// 解析表格数据
        /// </summary>
        /// <param name="data"></param>
        private void AnalysisData(Dictionary<string, object> data)
        {
            // A null PERMISSION column is turned into an empty string, so the tree builder
            // receives empty text rather than null.
            string permissionstr = Common.Utils.Converter.Convert<string>(data["PERMISSION"] == null ? "" : data["PERMISSION"].ToString());
            Data = PermissionListUtil.GetAllpermissionDic2(permissionstr);
        }

        /// <summary>
        /// 修改角色的权限
        /// </summary>
        /// <param name="win"></param>
        public void Update(Window win)
        {
            try
            {
                string permission = GetPermission();
                // This serialises to a body of the form {"id":…,"permission":"A01,B02"}, where the
                // code list comes from GetPermission.
                var items = new
                {
                    id = Id,
                    permission = permission
                };
                string qstr = JsonConvert.SerializeObject(items);

                // Only the status "success" counts as success. Any other status shows the failure
                // text and leaves the dialog open.
                if (DataRequest.Post<int?>("/role/updateRolePermission", qstr, 300000).Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    // Setting DialogResult on a window opened with ShowDialog also closes it.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while building or posting the body, is shown
                // as its message, and the dialog stays open.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 取权限值
        /// </summary>
        private string GetPermission()
        {
            // Walks Data, then each ChildrenData, then each PermissionListData, skipping any level
            // that is null or empty, and collects the Code of every ticked Permission.
            string PERMISSION = "";
            if (this.Data == null || this.Data.Count == 0)
                return PERMISSION;

            foreach (Perm p in this.Data)
            {
                System.Collections.ObjectModel.ObservableCollection<PermChildren> childrens = p.ChildrenData;
                if (childrens == null || childrens.Count == 0)
                {
                    continue;
                }
                foreach (PermChildren children in childrens)
                {
                    System.Collections.ObjectModel.ObservableCollection<Permission> children2s = children.PermissionListData;

                    if (children2s == null || children2s.Count == 0)
                    {
                        continue;
                    }
                    foreach (Permission ch in children2s)
                    {
                        if (ch.IsSelected)
                        {
                            // Each code is added with a leading comma, and the first comma is
                            // removed at the end.
                            PERMISSION += "," + ch.Code;
                        }
                    }
                }
            }

            if (PERMISSION.Length == 0)
                return PERMISSION;

            // For example, ticked codes A01 and B02 build ",A01,B02", and Substring(1) returns
            // "A01,B02". With nothing ticked, the empty string is returned before this line.
            return PERMISSION.Substring(1);
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="win"></param>
        private void Cancel(Window win)
        {
            // The window is closed by setting DialogResult alone, so no role permissions are
            // posted.
            win.DialogResult = false;
        }
    }
}
