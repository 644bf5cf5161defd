/*
 * Backs an add-or-edit dialog for a single row of t_tracking_config. The caller sets Id and runs
 * QueryCommand, which loads the row and copies its columns into the bound properties. update then
 * chooses between two requests: an edit request when Id is set and non-zero, or an add request
 * otherwise. Both are sent to the server as JSON, and a success sets DialogResult true so the
 * opening list can reload. CloseWindown closes the window without setting a result.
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
    public class TrackSettingInputViewModel : NotificationObject
    {
        #region 属性
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; set; }
        /// <summary>
        /// 保存修改命令
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// ID
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        private int? _id;

        /// <summary>
        /// 编码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }
        private string _code;

        /// <summary>
        /// 名称
        /// </summary>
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
        private string _name;

        /// <summary>
        /// 别名
        /// </summary>
        public string Alias
        {
            get { return _alias; }
            set
            {
                _alias = value;
                RaisePropertyChanged("Alias");
            }
        }
        private string _alias;

        /// <summary>
        /// 跟踪状态
        /// </summary>
        public int? TrackStatus
        {
            get { return _trackStatus; }
            set
            {
                _trackStatus = value;
                RaisePropertyChanged("TrackStatus");
            }
        }
        private int? _trackStatus;

        /// <summary>
        /// 状态
        /// </summary>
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
        private int? _status;

        /// <summary>
        /// 备注
        /// </summary>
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
        private string _memo;

        /// <summary>
        /// 行数据
        /// </summary>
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
        private System.Collections.Generic.Dictionary<string, object> _data;
        #endregion

        public TrackSettingInputViewModel()
        {
            // The method names Quety, update and CloseWindown are used as they stand.
            QueryCommand = new DelegateCommand(Quety);
            UpdateCommand = new DelegateCommand<Window>(update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        /// <summary>
        /// 根据ID查询
        /// </summary>
        public void Quety()
        {
            try
            {
                string sql = @"
                                select t.id,
                                       t.code,
                                       t.name,
                                       t.alias,
                                       t.status,
                                       t.memo,
                                       t.create_user,
                                       t.create_date,
                                       t.modify_user,
                                       t.modify_date,
                                       t.tracking_status
                                  from t_tracking_config t
                                 where 1 = 1  
                                   and t.id = ?";

                // Id is bound to the query's single ? placeholder. The returned dictionary uses
                // upper-case column names as its keys.
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);

                // Each column is converted to the type of its property: TRACKING_STATUS feeds
                // TrackStatus, and STATUS feeds Status. Any failure during the query or the
                // conversions is shown as a message by the catch below.
                Code = Common.Utils.Converter.Convert<string>(Data["CODE"]);
                Name = Common.Utils.Converter.Convert<string>(Data["NAME"]);
                Alias = Common.Utils.Converter.Convert<string>(Data["ALIAS"]);
                Memo = Common.Utils.Converter.Convert<string>(Data["MEMO"]);
                Status = Common.Utils.Converter.Convert<int?>(Data["STATUS"]);
                TrackStatus = Common.Utils.Converter.Convert<int?>(Data["TRACKING_STATUS"]);  

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 更新
        /// </summary>
        public void update(Window win)
        {
            // An Id of 0 is treated like null, so it takes the add branch below.
            if (Id != null && Id != 0)
            {
                try
                {
                    // The edit body includes Id, and every property name is serialised in
                    // PascalCase. Each value is converted to the type it already has.
                    var items = new
                    {
                        Id = Common.Utils.Converter.Convert<int?>(Id),
                        Code = Common.Utils.Converter.Convert<string>(Code),
                        Name = Common.Utils.Converter.Convert<string>(Name),
                        Alias = Common.Utils.Converter.Convert<string>(Alias),
                        TrackStatus = Common.Utils.Converter.Convert<int?>(TrackStatus),
                        Status = Common.Utils.Converter.Convert<int?>(Status),
                        Memo = Common.Utils.Converter.Convert<string>(Memo)
                    };

                    string qstr = JsonConvert.SerializeObject(items);

                    // The third argument is passed unchanged to the request, and it is the same
                    // value used by the add call.
                    var result = DataRequest.Post<int?>("/tracking/updateTrackingConfig", qstr, 300000);
                    if (result.Status == "success")
                    {

                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        // The server's message is appended to the localized failure text, and the
                        // dialog stays open.
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                try
                {
                    // The add body has no Id. Code is serialised under the lower-case name code,
                    // and the other fields keep their PascalCase names.
                    var items = new
                    {
                        code = Code,
                        Name = Name,
                        Alias = Alias,
                        TrackStatus = TrackStatus,
                        Status = Status,
                        Memo = Memo
                    };

                    // A code is required only when adding. A null, empty or whitespace-only code
                    // stops the save with a required-field message for Lang.TrackCode, and the
                    // edit branch has no such check.
                    if (string.IsNullOrWhiteSpace(items.code))
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.TrackCode"));
                        return;
                    }

                    string qstr = JsonConvert.SerializeObject(items);
                    var result = DataRequest.Post<int?>("/tracking/addTrackingConfig", qstr, 300000);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                        // A true result is what makes TrackSettingViewModel re-query after the
                        // dialog closes.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void CloseWindown(Window win)
        {
            // DialogResult is left unset here, so ShowDialog does not return true, and the list is
            // not reloaded.
            win.Close();
        }
    }
}
