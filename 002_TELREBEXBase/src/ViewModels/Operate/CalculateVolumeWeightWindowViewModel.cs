/*
 * Backs a dialog that works out an order's chargeable weight. CalculatedBillingWeight checks the
 * inputs and computes a volumetric weight as volume × 1,000,000 × ratio/100 ÷ mode, rounded to 3
 * decimals. It keeps a text form of the formula and takes the larger of the volumetric and scale
 * weights as BillWeight. Update posts these values for OrderId to the server and closes the dialog
 * on success, so Calculate has to run before Save.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Operate
{
    public class CalculateVolumeWeightWindowViewModel : NotificationObject
    {
        /// <summary>
        /// 运单ID
        /// </summary>
        private long? _orderId;
        /// <summary>
        /// 转换为CM,计算出的重量；
        /// </summary>
        private decimal? _realOrderVolume;

        /// <summary>
        ///  初始秤重重量
        /// </summary>
        private decimal? _scaleWeight;

        /// <summary>
        ///  体积重
        /// </summary>
        private decimal? _volumetricWeight;

        /// <summary>
        ///  体积重占比
        /// </summary>
        private decimal? _volumetricWeightRatio;

        /// <summary>
        ///  体积重类型（0-体积重,1-尺寸重）
        /// </summary>
        private int? _volumetricWeightType;

        /// <summary>
        ///  体积重模式（6000，8000）
        /// </summary>
        private int? _volumetricWeightMode;

        /// <summary>
        ///  体积重计算描述
        /// </summary>
        private string _volumetricWeightDescription;

        /// <summary>
        ///  计费重量
        /// </summary>
        private decimal? _billweight;

        public DelegateCommand CalculateCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// 运单ID
        /// </summary>
        public long? OrderId
        {
            get
            {
                return _orderId;
            }

            set
            {
                _orderId = value;
                RaisePropertyChanged(() => this.OrderId);
            }
        }

        /// <summary>
        ///  转换为CM,计算出的重量；
        /// </summary>
        public decimal? RealOrderVolume
        {
            get
            {
                return _realOrderVolume;
            }

            set
            {
                _realOrderVolume = value;
                RaisePropertyChanged(() => this.RealOrderVolume);
            }
        }

        /// <summary>
        ///  初始秤重重量
        /// </summary>
        public decimal? ScaleWeight
        {
            get
            {
                return _scaleWeight;
            }

            set
            {
                _scaleWeight = value;
                RaisePropertyChanged(() => this.ScaleWeight);
            }
        }

        /// <summary>
        ///  体积重
        /// </summary>
        public decimal? VolumetricWeight
        {
            get
            {
                return _volumetricWeight;
            }

            set
            {
                _volumetricWeight = value;
                RaisePropertyChanged(() => this.VolumetricWeight);
            }
        }

        /// <summary>
        ///  体积重占比
        /// </summary>
        public decimal? VolumetricWeightRatio
        {
            get
            {
                return _volumetricWeightRatio;
            }

            set
            {
                _volumetricWeightRatio = value;
                RaisePropertyChanged(() => this.VolumetricWeightRatio);
            }
        }

        /// <summary>
        /// 体积重类型（0-体积重,1-尺寸重）
        /// </summary>
        public int? VolumetricWeightType
        {
            get
            {
                return _volumetricWeightType;
            }

            set
            {
                _volumetricWeightType = value;
                RaisePropertyChanged(() => this.VolumetricWeightType);
            }
        }

        /// <summary>
        /// 体积重模式（6000，8000）
        /// </summary>
        public int? VolumetricWeightMode
        {
            get
            {
                return _volumetricWeightMode;
            }

            set
            {
                _volumetricWeightMode = value;
                RaisePropertyChanged(() => this.VolumetricWeightMode);
            }
        }

        /// <summary>
        ///  体积重计算描述
        /// </summary>
        public string VolumetricWeightDescription
        {
            get
            {
                return _volumetricWeightDescription;
            }

            set
            {
                _volumetricWeightDescription = value;
                RaisePropertyChanged(() => this.VolumetricWeightDescription);
            }
        }

        /// <summary>
        ///  计费重量
        /// </summary>
        public decimal? BillWeight
        {
            get
            {
                return _billweight;
            }

            set
            {
                _billweight = value;
                RaisePropertyChanged(() => this.BillWeight);
            }
        }

        public CalculateVolumeWeightWindowViewModel()
        {
            // 100 means the whole computed volume counts, since the formula divides the ratio by
            // 100.
            const int ratio = 100;
            this.CalculateCommand = new DelegateCommand(this.CalculatedBillingWeight);
            this.SaveCommand = new DelegateCommand<Window>(this.Update);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            this.VolumetricWeightRatio = ratio;
        }
        public void CalculatedBillingWeight()
        {
            try
            {
                // A null weight compares false here, so it gets past this check; the same holds
                // for a null volume below.
                if (this.ScaleWeight <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.1"));
                    return;
                }

                if (this.RealOrderVolume <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.2"));
                    return;
                }

                if (this.VolumetricWeightRatio == null)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.3"));
                    return;
                }

                // The type only has to be set; it is not part of the formula and is just sent with
                // the save.
                if (this.VolumetricWeightType == null)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.4"));
                    return;
                }

                if (this.VolumetricWeightMode == null)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.order.5"));
                    return;
                }

                // A null RealOrderVolume makes this cast throw, and a mode of 0 makes the division
                // below throw. Both end in the catch, which shows the message. Example: volume
                // 0.12, ratio 100, mode 6000 gives 0.12*1000000 = 120000, times 100/100, divided
                // by 6000 = 20.000.
                decimal m = (decimal)this.RealOrderVolume * 1000000;
                this.VolumetricWeight = decimal.Round(m * ((decimal)this.VolumetricWeightRatio / 100) / ((decimal)this.VolumetricWeightMode.Value), 3);
                // Records the same arithmetic as text, e.g. "=((0.12*1000000)*(100/100))/6000".
                this.VolumetricWeightDescription = string.Format("=(({0}*1000000)*({1}/{2}))/{3}", this.RealOrderVolume, this.VolumetricWeightRatio, 100, this.VolumetricWeightMode);
                // The heavier of the two values is billed: with scale weight 15 and volumetric
                // weight 20.000, BillWeight is 20.000. If the two are equal, the scale weight is
                // used. If ScaleWeight is null the comparison is false and BillWeight becomes
                // null, which Update rejects.
                if (this.VolumetricWeight > this.ScaleWeight)
                {
                    this.BillWeight = this.VolumetricWeight;
                }
                else
                {
                    this.BillWeight = this.ScaleWeight;
                }
            }
            catch (System.Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }

        private void Update(Window win)
        {
            try
            {
                // Saving needs a positive BillWeight, so saving without a successful calculation
                // stops here.
                if (this.BillWeight == null || this.BillWeight <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.Weight") + Language.Get("Lang.Msg.Empty"));
                    return;
                }

                // The JSON field names come from the property names (OrderId, BillWeight, ...).
                // Renaming a property changes the request body the server receives.
                var postJson = JsonConvert.SerializeObject(new
                {
                    this.OrderId,
                    this.BillWeight,//计费重量
                    this.ScaleWeight,//初始秤重重量
                    this.VolumetricWeight,//体积重
                    this.VolumetricWeightRatio,//体积重占比
                    this.VolumetricWeightType,//体积重类型（0-体积重,1-尺寸重）
                    this.VolumetricWeightMode,//体积重模式（6000，8000）
                    this.VolumetricWeightDescription,//体积重计算描述
                });
                Result<int?> resultOrder = DataRequest.Post<int?>("/order/update", postJson, 300000);

                if (resultOrder.Status == "success")
                {
                    Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult closes the window and returns true to the ShowDialog
                    // caller; this works only when the window was opened with ShowDialog.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + resultOrder.Message);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
