/*
 * Shows a table of roles in which the view ticks rows through each row's IsSelected column. On OK,
 * the ticked rows become two comma-joined strings, RoleName and RoleId, and the dialog closes with
 * a true result; Cancel closes it with false. Both strings are built from the same rows in the
 * same order, so the nth name belongs to the nth id. Callers read RoleName and RoleId once the
 * dialog has returned true.
 */
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Sys
{
    public class SelectRoleViewModel : NotificationObject
    {

        #region 属性
        /// <summary>
        /// Both commands take the window to close as their command parameter.
        /// </summary>
        public DelegateCommand<Window> OKCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }

        public SelectRoleViewModel()
        {
            OKCommand = new DelegateCommand<Window>(OK);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            // The table is loaded once, at construction, from Role().ProvideValue(). OK expects it
            // to have IsSelected, NAME and ID columns.
            DataTable = new Role().ProvideValue();
        }

        public System.Collections.Generic.Dictionary<string, object> Data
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
        private System.Collections.Generic.Dictionary<string, object> _data = new System.Collections.Generic.Dictionary<string, object>();


        /// <summary>
        /// 关闭的窗体
        /// </summary>
        public Window Win { get; set; }

        /// <summary>
        /// 确定方法
        /// </summary>
        public void OK(Window window)
        {
            // Each row's IsSelected value is turned to text and passed to bool.Parse, so every row
            // must hold a value that reads as True or False for this filter to succeed.
            var selectedRoles = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList<DataRow>();
            if (selectedRoles != null)
            {
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
                foreach (DataRow r in selectedRoles)
                {
                    // A row whose name equals the localized Lang.None text is left out of both
                    // lists. Ticking only that row therefore gives empty RoleName and RoleId.
                    if (r["NAME"].ToString() != Language.Get("Lang.None"))
                    {
                        names.Add(r["NAME"].ToString());
                        ids.Add(r["ID"].ToString());
                    }
                }

                // For example, ticked rows (ID 1, Admin) and (ID 3, Clerk) give RoleName
                // "Admin,Clerk" and RoleId "1,3".
                RoleName = String.Join(",", names);
                RoleId = String.Join(",", ids);
                
                // With no window passed, RoleName and RoleId are still set, but nothing is closed.
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel(Window window)
        {
            if (window != null)
            {
                // A false DialogResult lets the caller tell a cancel apart from a confirmed
                // selection.
                window.DialogResult = false;
                window.Close();
            }
        }

        /// <summary>
        /// 数据集
        /// </summary>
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
        private DataTable _dataTable;

        /// <summary>
        /// 选中数据行
        /// </summary>
        public DataRow Row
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
        private DataRow _row;

        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName
        {
            get
            {
                return _roleName;
            }
            set
            {
                _roleName = value;
                RaisePropertyChanged("RoleName");
            }
        }
        private string _roleName;

        /// <summary>
        /// 角色ID
        /// </summary>
        public string RoleId
        {
            get
            {
                return _roleId;
            }
            set
            {
                _roleId = value;
                RaisePropertyChanged("RoleId");
            }
        }
        private string _roleId;


        #endregion
    }

}
