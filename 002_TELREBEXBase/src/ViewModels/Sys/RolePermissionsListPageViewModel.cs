/*
 * Backs the role and user lists of the permission page and opens dialogs that work on a chosen
 * row. Query reloads both tables, and Add, Update and Permission call it again when their dialog
 * returns true, so the lists show saved changes. Each dialog gets its target through the Id of its
 * view model, set before ShowDialog.
 */
using System;
using System.Data;
using System.Windows;
using TELREBEX.Base.Data;
using TELREBEX.Base.Views.Sys;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels.Sys
{
    /// <summary>
    /// Role permission page: lists the roles and the users, and opens the role, permission and
    /// password dialogs on the current row.
    /// </summary>
    public class RolePermissionsListPageViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand PermissionCommand { get; private set; }
        public DelegateCommand PasswordCommand { get; private set; }

        private DataTable _data;
        /// <summary>
        /// 角色
        /// </summary>
        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        /// <summary>
        /// Row is the role row that Update and Permission act on, and UserRow is the user row for
        /// Password; each is read through its ID column.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        private DataTable _userData;
        /// <summary>
        /// 用户
        /// </summary>
        public DataTable UserData
        {
            get { return _userData; }
            set { _userData = value; RaisePropertyChanged("UserData"); }
        }

        private DataRowView _userRow;
        public DataRowView UserRow
        {
            get { return _userRow; }
            set { _userRow = value; RaisePropertyChanged("UserRow"); }
        }

        public RolePermissionsListPageViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            PermissionCommand = new DelegateCommand(Permission);
            PasswordCommand = new DelegateCommand(Password);
        }

        public void Query()
        {
            try
            {
                // Roles load before users; if the role load throws, the user table is not reloaded
                // either and the message is shown.
                Data = DataProvider.LoadRole();
                UserData = DataProvider.LoadUser();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Add()
        {
            // Id is set to null here, unlike Update, which passes the role row's ID to the same
            // dialog.
            RolePermissionsAddWindow window = new RolePermissionsAddWindow();
            (window.DataContext as RolePermissionsAddViewModel).Id = null;
            if (window.ShowDialog() == true)
            {
                Query();
            }
        }

        private void Update()
        {
            // Update and Permission both need a role row; Password needs a user row instead.
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            RolePermissionsAddWindow window = new RolePermissionsAddWindow();
            (window.DataContext as RolePermissionsAddViewModel).Id = Common.Utils.Converter.Convert<int?>(Row["ID"]);
            if (window.ShowDialog() == true)
            {
                Query();
            }
        }

        private void Permission()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            // The permission dialog takes the role ID as long?, while the role dialog takes it as
            // int?.
            SettingPermissionsWindow window = new SettingPermissionsWindow();
            (window.DataContext as SettingPermissionsViewModel).Id = Common.Utils.Converter.Convert<long?>(Row["ID"]);
            if (window.ShowDialog() == true)
            {
                Query();
            }
        }

        private void Password()
        {
            if (UserRow == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            UserSettingPasswordWindow window = new UserSettingPasswordWindow();
            (window.DataContext as UserSettingPpasswordViewModel).Id = Common.Utils.Converter.Convert<int?>(UserRow["ID"]);
            // The result is not checked, and the lists are not reloaded after a password change.
            window.ShowDialog();
        }
    }
}
