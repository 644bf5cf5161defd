/*
 * View model for a dialog that pushes a new weight for one SKU. Update rejects a missing or
 * non-positive weight, posts sku and sku_weight to /good/pushSkuWeight, and on success copies the
 * weight onto the window's Weight property and closes with DialogResult true.
 */
namespace TELREBEX.Base.ViewModels.Operate
{
    using Common;
    using Common.Utils;
    using TELREBEX.Base.Data;
    using DataRequest = TELREBEX.Base.DataRequest;
    using TELREBEX.Base.Views.Operate;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Newtonsoft.Json;
    using System;
    using System.Windows;

    internal class UpdateSkuWeightWindowViewModel:NotificationObject
    {
        private string _sku;
        private decimal? _weight;

        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand<UpdateSkuWeightWindow> SaveCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }
        
        /// <summary>
        /// Sku
        /// </summary>
        public string Sku
        {
            get { return _sku; }
            set { _sku = value; RaisePropertyChanged("Sku"); }
        }
        public decimal? Weight
        {
            get { return _weight; }
            set { _weight = value; RaisePropertyChanged("Weight"); }
        }

        public UpdateSkuWeightWindowViewModel()
        {
            // SaveCommand runs Update; CloseCommand closes the window without setting a result.
            SaveCommand = new DelegateCommand<UpdateSkuWeightWindow>(this.Update);
            CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }

        private  void Update(UpdateSkuWeightWindow win)
        {
            try
            {
                // Null, zero and negative weights are all refused. For example, 0 or -1.5 shows
                // the empty-weight message. Sku itself is not checked.
                if(Weight == null||Weight<=0)
                {
                    MessageBox.Show(Language.Get("Lang.Weight") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
       

                // The server payload uses the key sku_weight for the weight.
                string parm = JsonConvert.SerializeObject(new { sku = Sku, sku_weight = Weight });
                Common.Result<int?> res = DataRequest.Post<int?>("/good/pushSkuWeight", parm, 300000);
                if (res.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Copies the saved weight onto the window before closing, so the caller can
                    // read it after the dialog returns true.
                    win.Weight = Weight;
                    win.DialogResult = true;
                }
                else
                {
                    // The window stays open on failure, showing the server message after the
                    // localized prefix.
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + res.Message);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }    
        }
    }
}
