/*
 * Backs a price-query page where the user filters a destination list, picks a consignee country,
 * and requests prices for a parcel. SelectDes narrows DataDes from the full SaveDataDes list and
 * opens the drop-down. DesSelectionChanged runs a database query keyed on ConsigneeDes to rebuild
 * ExpressModels. Query serializes the form fields to JSON, posts them on a BackgroundWorker, and
 * stores the returned rows in Data. IsLoading is raised just before the request is sent and
 * lowered in the completion handler.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.ViewModels.Finance
{
    class QueryPricePageViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand DesSelectionChangedCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }
        /// <summary>
        /// Set true in the worker just before the request and back to false in RunWorkerCompleted,
        /// whatever the outcome.
        /// </summary>
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }

        private string _modelCode;

        public string ModelCode
        {
            get { return _modelCode; }
            set { _modelCode = value; RaisePropertyChanged("ModelCode"); }
        }

        private int? _isTaxRefundFee;

        public int? IsTaxRefundFee
        {
            get { return _isTaxRefundFee; }
            set { _isTaxRefundFee = value; RaisePropertyChanged("IsTaxRefundFee"); }
        }

        private int? _isInsurance;

        public int? IsInsurance
        {
            get { return _isInsurance; }
            set { _isInsurance = value; RaisePropertyChanged("IsInsurance"); }
        }

        private decimal? _preOrderAmount;

        public decimal? PreOrderAmount
        {
            get { return _preOrderAmount; }
            set { _preOrderAmount = value; RaisePropertyChanged("PreOrderAmount"); }
        }

        private decimal? _weight;

        public decimal? Weight
        {
            get { return _weight; }
            set { _weight = value; RaisePropertyChanged("Weight"); }
        }

        /// <summary>
        /// Rows returned by the price query; set to null before each request so earlier prices
        /// disappear while the new request runs.
        /// </summary>
        private List<object> _data;

        public List<object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        /// <summary>
        /// Channels for the current ConsigneeDes, rebuilt by DesSelectionChanged with a placeholder
        /// entry in first place.
        /// </summary>
        private ObservableCollection<ExpressModel> _expressModels;

        public ObservableCollection<ExpressModel> ExpressModels
        {
            get { return _expressModels; }
            set { _expressModels = value; RaisePropertyChanged("ExpressModels"); }
        }

        /// <summary>
        /// DataDes is the list shown to the user and is replaced by filtered lists; SaveDataDes is
        /// the unfiltered source that SelectDes filters from and restores.
        /// </summary>
        private IList<DestinationModel> _dataDes;

        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set { _dataDes = value; RaisePropertyChanged("DataDes"); }
        }

        /// <summary>
        /// Used both as the country CODE in the channel SQL and as consigneeCountry in the price
        /// request.
        /// </summary>
        private string _consigneeDes;

        public string ConsigneeDes
        {
            get { return _consigneeDes; }
            set { _consigneeDes = value; RaisePropertyChanged("ConsigneeDes"); }
        }

        /// <summary>
        /// Search text that SelectDes matches against Cname, Code or Ename.
        /// </summary>
        private string _des;

        public string Des
        {
            get { return _des; }
            set { _des = value; RaisePropertyChanged("Des"); }
        }
        private IList<DestinationModel> _saveDataDes;

        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set { _saveDataDes = value; RaisePropertyChanged("SaveDataDes"); }
        }
        private bool _isDropDownOpen;

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); }
        }

        public QueryPricePageViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);
            SelectDesCommand = new DelegateCommand(SelectDes);


            // Both lists start full, so the first blank search restores the same content that is
            // shown initially.
            DataDes = new Destination().ProvideValue();
            SaveDataDes = new Destination().ProvideValue();
        }

        public void Query()
        {
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (sender, e) =>
                {
                    try
                    {

                        // The anonymous property names become the JSON keys. The values are read
                        // when DoWork runs, not when the command fires.
                        var pricePageModel = new
                        {
                            modelCode = ModelCode,
                            weight = Weight,
                            preOrderAmount = PreOrderAmount,
                            isTaxRefundFee = IsTaxRefundFee,
                            isInsurance = IsInsurance,
                            consigneeCountry = ConsigneeDes
                        };

                        // Weight is the only field checked. Returning here leaves e.Result null,
                        // so the completion handler only clears IsLoading.
                        if (!pricePageModel.weight.HasValue)
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.PriceWeight"));
                            return;
                        }

                        var postData = JsonConvert.SerializeObject(pricePageModel);
                        Data = null;
                        IsLoading = true;
                        // e.Result carries the response to RunWorkerCompleted. The last argument
                        // is passed through to DataRequest.Post unchanged.
                        e.Result = DataRequest.Post<List<object>>("/calculationOrder/price/query", postData, 300000);

                    }
                    catch (Exception ex)
                    {
                        // The exception is handled inside DoWork, so e.Result stays null and the
                        // completion handler sees an empty result rather than an error.
                        MessageBox.Show(ex.Message);
                    }
                };
                bw.RunWorkerCompleted += (sender, e) =>
                {
                    // The as-cast yields null for a missing result or any other type, and the
                    // handler then stops after lowering IsLoading.
                    var result = e.Result as Result<List<object>>;
                    IsLoading = false;
                    if (result == null)
                    {
                        return;
                    }
                    // Only the exact status "success" fills Data. Any other status shows the
                    // server message and leaves Data null as set in DoWork.
                    if (result.Status == "success")
                    {
                        Data = result.Data;
                    }
                    else
                    {
                        MessageBox.Show("请求报错：" + result.Message);
                    }
                };
                // RunWorkerAsync returns at once, so the surrounding try only covers setting up
                // the worker.
                bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void SelectDes()
        {
            try
            {
                // A blank or whitespace-only search restores the full list.
                if (string.IsNullOrWhiteSpace(Des))
                {
                    DataDes = SaveDataDes;
                }
                else
                {
                    char[] cArray = Des.ToCharArray();
                    // Every character reassigns DataDes, so the filter chosen by the last
                    // character is the one that stays. For example, text ending in a Latin letter
                    // ends with the Code/Ename filter.
                    for (int i = 0; i < cArray.Length; i++)
                    {
                        // A character inside this code range selects a Cname substring match on
                        // the untrimmed input.
                        if (cArray[i] >= 0x4E00 && cArray[i] <= 0x9fbb)
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList();
                        }
                        else
                        { 
                        // Entries with an empty Code are skipped. Code is matched against the
                        // upper-cased trimmed input and Ename against the trimmed input as typed,
                        // both case-sensitively. For example, " fr " looks for "FR" in Code or
                        // "fr" in Ename.
                        DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.Trim()))).ToList();
                        }
                    }
                }
                // The drop-down opens even when the filter leaves no entries.
                IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DesSelectionChanged()
        {
            // With no country chosen, the method returns and the previous ExpressModels stay in
            // place.
            if (string.IsNullOrEmpty(ConsigneeDes)) { return; }
            try
            {
                // Selects channels with STATUS=1 that are linked through active country rows to
                // the country whose CODE equals ConsigneeDes. Single quotes are doubled so the
                // value stays inside the string literal.
                string dataSource = string.Format(@"SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.DELIVERY_TYPE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS=1 AND T.ID IN
                         (SELECT DISTINCT PC.PRODUCT_CHANNEL_ID FROM T_PRODUCT_CHANNEL_COUNTRY PC
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1 AND  C.CODE = '{0}' ) ", ConsigneeDes.Replace("'", "''"));

                DataTable dt = DataRequest.Query(dataSource);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // A new collection replaces the old one instead of clearing it, so channels of
                    // a previous country never mix in.
                    ExpressModels = new ObservableCollection<ExpressModel>();
                    foreach (DataRow row in dt.Rows)
                    {
                        // The null checks give Code and Name an empty default and DeliveryType a
                        // default of 1.
                        ExpressModel model = new ExpressModel()
                        {
                            Id = Converter.Convert<int?>(row["ID"] == null ? null : row["ID"]),
                            Code = Converter.Convert<string>(row["CODE"] == null ? "" : row["CODE"]),
                            Name = Converter.Convert<string>(row["NAME"] == null ? "" : row["NAME"]),
                            DeliveryType = Converter.Convert<int?>(row["DELIVERY_TYPE"] == null ? 1 : row["DELIVERY_TYPE"]),
                        };
                        ExpressModels.Add(model);
                    }

                    // The placeholder carries only a localized Name, with no Id or Code, and is
                    // inserted at index 0 so it is the first choice.
                    var NoneExpressModel = new ExpressModel()
                    {
                        Name = Language.Get("Lang.None")
                    };
                    ExpressModels.Insert(0, NoneExpressModel);
                }
                else
                {
                    // When no channels are found the list is emptied before the message, so the
                    // channels of an earlier country do not remain.
                    ExpressModels = new ObservableCollection<ExpressModel>();
                    MessageBox.Show(Language.Get("Lang.Msg.ExpressModelIsEmpty"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
