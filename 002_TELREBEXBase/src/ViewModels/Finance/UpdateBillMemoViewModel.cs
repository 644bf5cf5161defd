/*
 * Backs a dialog that reads and updates the memo of one order. The opener sets OrderId and then
 * runs QueryCommand to load the order's memo3 value into Memo. SaveCommand posts OrderId with the
 * edited Memo and, on success, closes the dialog with a true result.
 */
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// 费用录入明细 - 更新备注
    /// </summary>
    public class UpdateBillMemoViewModel : NotificationObject
    {
        private string _memo;
        private long? _orderId;
        private Dictionary<String, Object> _data;
        #region 命令属性

        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }

        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        #endregion
        /// <summary>
        /// 备注
        /// </summary>
        public String Memo { get => _memo; set { _memo = value; RaisePropertyChanged("Memo"); } }
        /// <summary>
        /// 需求订单ID
        /// </summary>
        public long? OrderId { get => _orderId; set { _orderId = value; RaisePropertyChanged("OrderId"); } }

        /// <summary>
        /// 数据
        /// </summary>
        public Dictionary<String, Object> Data { get => _data; set { _data = value; RaisePropertyChanged("Data"); } }

        /// <summary>
        /// The constructor runs no query, so OrderId must be set before QueryCommand executes.
        /// </summary>
        public UpdateBillMemoViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        private void Query()
        {
            try
            {
                // Reads memo3 under the alias memo. The lookup below uses the upper-case key MEMO,
                // the form Oracle gives an unquoted alias.
                String sql = String.Format(
                    @"select o.memo3 as memo from t_order o where o.id = {0}",
                    OrderId);
                Dictionary<String, Object> data = DataRequest.QueryDictionary(sql);
                // When no row comes back, data is null and Memo keeps its current value.
                if (data != null)
                {
                    Memo = Common.Utils.Converter.Convert<String>(data["MEMO"]);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so any failure reaches whoever executed QueryCommand.
                throw;
            }
        }

        /// <summary>
        /// 保存-添加
        /// </summary>
        public void Save(Window win)
        {
            // This local named Data hides the Data property. Only this anonymous object is
            // serialized, as {"Id":…,"memo3":…}.
            var Data = new
            {
                Id = OrderId,
                memo3 = Memo
            };


            // Blank or whitespace-only memos are rejected, so this dialog cannot clear a memo.
            if (string.IsNullOrWhiteSpace(Data.memo3))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.UpdateMemo"));
                return;
            }


            string jsonString = JsonConvert.SerializeObject(Data);
            Common.Result<String> resutl = DataRequest.Post<String>("/order/update", jsonString, 300000);
            if (resutl.Status == "success")
            {
                Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));
                // Setting DialogResult closes the window and makes ShowDialog return true to the
                // opener.
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.SaveFailed") + ":" + resutl.Message);
            }
        }
        /// <summary>
        ///关闭弹窗
        /// </summary>
        /// <param name="win"></param>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
