/*
 * Backs the dialog for adding or editing one country record. The opener assigns Id first: null
 * means a new country, any other value an existing one. Query then makes at most one of the two
 * button-visibility strings visible, based on the user's permissions. For an existing Id it also
 * fills the three name fields from t_country. Update checks the three fields, serializes them with
 * Id as a cw object and posts them to the add or update endpoint. On success it sets the window's
 * DialogResult to true, so the opener knows to reload.
 */
using Common;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Sys
{
    class CountryManagementAddWindowViewModel : NotificationObject
    {
        #region  Commmand

        /// <summary>
        /// Query runs only through this command; the constructor does not call it, so the fields
        /// stay empty until something runs it after Id is set.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        #endregion

        #region 属性

        /// <summary>
        /// Update treats both null and 0 as a new country; Query treats only null as new, so an Id
        /// of 0 would be looked up in t_country.
        /// </summary>
        private int? _id;              //ID
        private string _cnName;        //中文名
        private string _enName;        //英文名
        private string _code;          //代码
        /// <summary>
        /// These two fields hold VisibilityModel strings rather than booleans; Btn1 is the one made
        /// visible for a new country, Btn2 for an existing one.
        /// </summary>
        private string _isShowBtn1;          //显示按钮1
        private string _isShowBtn2;          //显示按钮2
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        public string CnName
        {
            get { return _cnName; }
            set
            {
                _cnName = value;
                RaisePropertyChanged("CnName");
            }
        }
        public string EnName
        {
            get { return _enName; }
            set
            {
                _enName = value;
                RaisePropertyChanged("EnName");
            }
        }
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }
        public string IsShowBtn1
        {
            get { return _isShowBtn1; }
            set
            {
                _isShowBtn1 = value;
                RaisePropertyChanged("IsShowBtn1");
            }
        }
        public string IsShowBtn2
        {
            get { return _isShowBtn2; }
            set
            {
                _isShowBtn2 = value;
                RaisePropertyChanged("IsShowBtn2");
            }
        }
        #endregion

        #region 构造，函数

        public CountryManagementAddWindowViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.UpdateCommand = new DelegateCommand<Window>(Update);
            // SaveCommand and UpdateCommand both run Update, which picks insert or update from Id
            // alone, so either button gives the same result.
            this.SaveCommand = new DelegateCommand<Window>(Update);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="win"></param>
        public void CloseWindown(Window win)
        {
            // Closing this way leaves DialogResult unset, so ShowDialog in the opener returns
            // false and no reload follows.
            win.Close();
        }

        /// <summary>
        /// 更新/保存
        /// </summary>
        /// <param name="win"></param>
        private void Update(Window win)
        {
            try
            {
                // The checks run in the order Chinese name, English name, code; only the first
                // empty one is reported and nothing is sent. Text made only of spaces passes,
                // since only null and empty are caught.
                if (string.IsNullOrEmpty(CnName))
                {
                    MessageBox.Show(Language.Get("Lang.CountryName.Cnname") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                if (string.IsNullOrEmpty(EnName))
                {
                    MessageBox.Show(Language.Get("Lang.CountryName.EnName") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                if (string.IsNullOrEmpty(Code))
                {
                    MessageBox.Show(Language.Get("Lang.CountryName.Code") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                // Newtonsoft writes the cw properties under their lower-case names; for Id 12 the
                // body has the shape {"id":12,"cname":...,"ename":...,"code":...}, and for a new
                // country id is written as null.
                var data = JsonConvert.SerializeObject(new cw<int?, string, string, string>(Id, CnName, EnName, Code));

                Result<int?> o = null;

                // The same body goes out in both branches; only the endpoint path and the
                // localized messages differ.
                if (Id == null
                 || Id == 0)
                {
                    //新增(INSERT)

                    o = DataRequest.Post<int?>("/country/add", data);

                    if (o.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                        // Setting DialogResult closes a window opened with ShowDialog and makes
                        // that call return true, which is the opener's signal to run its query
                        // again.
                        win.DialogResult = true;
                    }
                    else
                    {

                        // On failure the window stays open with the typed values, so the user can
                        // correct them and submit again; the server's Message is appended to the
                        // localized prefix.
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + o.Message);
                    }
                }
                else
                {

                    //更新(UPDATE)

                    o = DataRequest.Post<int?>("/country/update", data);

                    if (o.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {

                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + o.Message);
                    }

                }


            }
            catch (Exception ex)
            {
                // Any exception, from the request or from setting DialogResult, is shown in a
                // message box and the window stays open.
                MessageBox.Show(ex.Message);
            }

        }


        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            try
            {
                // Both buttons are collapsed first, so a user without the matching permission sees
                // neither; at most one of them is then made visible.
                IsShowBtn1 = VisibilityModel.COLLAPSED;
                IsShowBtn2 = VisibilityModel.COLLAPSED;
                if (Id == null)
                {
                    if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddCountry")))
                    {
                        //新增
                        IsShowBtn1 = VisibilityModel.VISIBLE;
                    }
                }
                else
                {
                    if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateCountry")))
                    {
                        IsShowBtn2 = VisibilityModel.VISIBLE;
                    }

                    // Id is formatted straight into the SQL text as a number; the lookup returns
                    // one dictionary for the row.
                    string sql = string.Format(@"select c.id,c.cname,c.ename,c.code from t_country c where c.id = {0}", Id);
                    Dictionary<string, object> dict = DataRequest.QueryDictionary(sql);
                    // A null or empty result leaves the three fields as they were. Keys are read
                    // in upper case, and a missing key hands an empty string to Converter.Convert.
                    if (dict != null && dict.Count > 0)
                    {
                        object t = null;
                        CnName = Common.Utils.Converter.Convert<string>(dict.TryGetValue("CNAME", out t) ? dict["CNAME"] : "");
                        EnName = Common.Utils.Converter.Convert<string>(dict.TryGetValue("ENAME", out t) ? dict["ENAME"] : "");
                        Code = Common.Utils.Converter.Convert<string>(dict.TryGetValue("CODE", out t) ? dict["CODE"] : "");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion
    }

    /// <summary>
    /// Body of /country/add and /country/update: one country, named as the t_country columns.
    /// </summary>
    public class cw<TId, TCname, TEname, TCode>
    {
        public cw(TId id, TCname cname, TEname ename, TCode code)
        {
            this.id = id;
            this.cname = cname;
            this.ename = ename;
            this.code = code;
        }

        /// <summary>
        /// These getter-only properties are set once in the constructor; Newtonsoft still writes
        /// them when serializing.
        /// </summary>
        public TId id { get; }
        public TCname cname { get; }
        public TEname ename { get; }
        public TCode code { get; }
    }
}
