/*
 * Backs a dialog that sets a new password for one user. The caller sets Id and runs QueryCommand.
 * It shows the save button only when the current user holds the update-password permission, then
 * loads the user's id, account, name and stored password from t_user. Update posts the loaded id,
 * that stored password and the typed PassWord to the server and sets DialogResult true on success.
 * CloseWindown sets DialogResult to false.
 */
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Sys
{
    public class UserSettingPpasswordViewModel : NotificationObject
    {
        #region 属性
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 保存修改命令
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// 控制保存按钮可见性
        /// </summary>
        public string IsHiddenSaveCommand { get { return _isHiddenSaveCommand; } set { _isHiddenSaveCommand = value; RaisePropertyChanged("IsHiddenSaveCommand"); } }
        /// <summary>
        /// Holds one of the VisibilityModel strings that the view binds the save button's
        /// visibility to.
        /// </summary>
        private string _isHiddenSaveCommand;

        /// <summary>
        /// ID
        /// </summary>
        public Int32? Id { get { return _id; } set { _id = value; RaisePropertyChanged("Id"); } }
        private Int32? _id;

        /// <summary>
        /// 行数据
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> Data { get { return _data; } set { _data = value; RaisePropertyChanged("Data"); } }
        private System.Collections.Generic.Dictionary<string, object> _data;

        /// <summary>
        /// 客户端Id
        /// </summary>
        public int ClientId { get { return _clientId; } set { _clientId = value; RaisePropertyChanged("ClientId"); } }
        /// <summary>
        /// This is the ID read back from t_user, and it is the id that Update sends.
        /// </summary>
        private int _clientId;

        /// <summary>
        /// 账户
        /// </summary>
        public string Account { get { return _account; } set { _account = value; RaisePropertyChanged("Account"); } }
        private string _account;

        /// <summary>
        /// 当前密码
        /// </summary>
        public string OldPass { get { return _oldPass; } set { _oldPass = value; RaisePropertyChanged("OldPass"); } }
        /// <summary>
        /// Filled from the password column by Query rather than typed by the user, and sent
        /// unchanged as OldPass.
        /// </summary>
        private string _oldPass;

        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string Name { get { return _name; } set { _name = value; RaisePropertyChanged("Name"); } }
        private string _name;

        /// <summary>
        /// 新密码
        /// </summary>
        public string PassWord { get { return _passWord; } set { _passWord = value; RaisePropertyChanged("PassWord"); } }
        private string _passWord;


        #endregion

        public UserSettingPpasswordViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            try
            {
                // The button is collapsed first on every query, so it stays hidden when Id is
                // missing or the permission check fails.
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                // Without an Id nothing is loaded. Data keeps its earlier value, which is null on
                // a fresh view model, so Update then does nothing.
                if (!Id.HasValue)
                {
                    return;
                }
                else
                {
                    //修改用户
                    if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdatePassword")))
                    {
                        // The permission check is given the localized text of
                        // Lang.RolePermissionsSetting.UpdatePassword.
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                }

                string sql = @" select s.id, s.password, s.name,s.account from t_user s where s.id=?";

                // Id is bound to the single ? placeholder, and the returned row is keyed by
                // upper-case column names.
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);

                if (Data != null)
                {
                    // A null account, password or name column becomes an empty string.
                    ClientId = Common.Utils.Converter.Convert<int>(Data["ID"].ToString());
                    Account = Data["ACCOUNT"] == null ? "" : Data["ACCOUNT"].ToString();
                    OldPass = Data["PASSWORD"] == null ? "" : Data["PASSWORD"].ToString();
                    Name = Data["NAME"] == null ? "" : Data["NAME"].ToString();

                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 更新用户密码
        /// </summary>
        public void Update(Window win)
        {
            // Update does nothing at all until Query has loaded a row into Data.
            if (Data != null)
            {
                try
                {
                    // Only a null or empty password is rejected. A password made only of spaces
                    // passes this check.
                    if (string.IsNullOrEmpty(PassWord))
                    {
                        MessageBox.Show(Language.Get("Lang.InputPassWord"));
                        return;
                    }


                    // This serialises to {"Id":…,"OldPass":…,"PassWord":…}, using ClientId as the
                    // Id value.
                    var items = new
                    {
                        Id = ClientId,
                        OldPass = OldPass,
                        PassWord = PassWord
                    };

                    string qstr = JsonConvert.SerializeObject(items);

                    var result = DataRequest.Post<Int32?>("/user/updatePasswd", qstr, 300000);
                    if (result.Status == "success")
                    {

                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        // Setting DialogResult closes a window that was opened with ShowDialog.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are shown as their message, and the dialog stays open for another
                    // try.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void CloseWindown(Window win)
        {
            // A false DialogResult closes the modal window and tells the caller nothing was saved.
            win.DialogResult = false;
        }
    }
}
