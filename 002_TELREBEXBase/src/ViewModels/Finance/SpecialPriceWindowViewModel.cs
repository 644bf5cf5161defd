/*
 * Backs a dialog that applies one special unit price to the order fees listed in Ids. The opener
 * fills Ids, IsPaymentCompleted and the price fields before showing it. SaveCommand checks the
 * input, posts the change and, on success, sets DialogResult to true; CloseCommand closes without
 * setting a result.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using TELREBEX.Base.Data;

namespace TELREBEX.Base.ViewModels.Finance
{
    internal class SpecialPriceWindowViewModel : NotificationObject
    {
        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }

        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private decimal? _realWeight;
        /// <summary>
        /// 重量
        /// </summary>
        public decimal? RealWeight { get => _realWeight; set { _realWeight = value; RaisePropertyChanged("RealWeight"); } }

        private int? _isPaymentCompleted;
        /// <summary>
        /// 是否已结算
        /// </summary>
        public int? IsPaymentCompleted { get => _isPaymentCompleted; set { _isPaymentCompleted = value; RaisePropertyChanged("IsPaymentCompleted"); } }

        private decimal? _unitPrice;
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? UnitPrice { get => _unitPrice; set { _unitPrice = value; RaisePropertyChanged("UnitPrice"); } }

        private decimal? _specialPrice;
        /// <summary>
        /// 特殊计费的单价
        /// </summary>
        public decimal? SpecialPrice { get => _specialPrice; set { _specialPrice = value; RaisePropertyChanged("SpecialPrice"); } }

        /// <summary>
        /// Sent to the server as given, as the ids array of the update request.
        /// </summary>
        private List<long?> _ids;
        /// <summary>
        /// 要更改费用的ID
        /// </summary>
        public List<long?> Ids { get => _ids; set { _ids = value; RaisePropertyChanged("Ids"); } }

        public SpecialPriceWindowViewModel()
        {
            // Both commands take the window as their parameter, so the view must bind the window
            // as CommandParameter for Close and DialogResult to work.
            SaveCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        /// <summary>
        ///关闭弹窗
        /// </summary>
        /// <param name="win"></param>
        public void CloseWindown(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// 保存-添加
        /// </summary>
        private void Update(Window win)
        {

            try
            {
                // Null, zero and negative prices are all rejected before anything is sent.
                if (!SpecialPrice.HasValue || SpecialPrice <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.SpecialPrice") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                if (IsPaymentCompleted == 1)//已结算状态的需求单不能进行任何修改
                {
                    MessageBox.Show(Language.Get("Lang.OrderSettlNotModified"));
                    return;
                }
                // Serialized as {"specialPrice":…,"billState":1,"ids":[…]}, with the property
                // names exactly as written here.
                var UpdateArray = new
                {
                    specialPrice = this.SpecialPrice,
                    billState = 1,
                    ids = this.Ids
                };
                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(UpdateArray);
                Common.Result<int?> resutl = DataRequest.Post<int?>("/fm/orderFee/updateReOrderFeeBySpecialUnitPrice", jsonString, 300000);
                if ((String)resutl.Status == "success")
                {
                    Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult closes the window and makes the opener's ShowDialog
                    // return true.
                    win.DialogResult = true;
                }
                else
                {
                    // On failure the server's message is appended to the localized text, and the
                    // dialog stays open for another try.
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + resutl.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
