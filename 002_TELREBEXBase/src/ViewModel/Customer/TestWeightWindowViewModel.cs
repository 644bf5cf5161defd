/*
 * Lets a user try a weight rule against a sample weight. The window binds WeightRule and Weight,
 * SaveCommand sends both to the server's price test endpoint and shows the number it returns, and
 * CloseCommand closes the window passed in.
 */
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Windows;

namespace TELREBEX.Base.ViewModel.Customer
{
    class TestWeightWindowViewModel : NotificationObject
    {
        private string _weightRule;
        private decimal? _weight;

        public DelegateCommand<Window> SaveCommand
        {
            get;
            private set;
        }

        public DelegateCommand<Window> CloseCommand
        {
            get;
            private set;
        }

        public string WeightRule
        {
            get
            {
                return _weightRule;
            }
            set
            {
                _weightRule = value;
                this.RaisePropertyChanged("WeightRule");
            }
        }

        public decimal? Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
                this.RaisePropertyChanged("Weight");
            }
        }

        public TestWeightWindowViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Both inputs are required: an empty rule or a missing weight returns silently, with no
        /// message shown. The body is a JSON object with priceJs and weight, so a rule text with
        /// weight 12.5 becomes {"priceJs":"…","weight":12.5}.
        /// </summary>
        private void Update(Window win)
        {
            try
            {
                if (string.IsNullOrEmpty(WeightRule))
                {
                    return;
                }
                if (!Weight.HasValue)
                {
                    return;
                }
                string str = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    priceJs = WeightRule,
                    weight = Weight
                });
                var result = DataRequest.Post<int?>("/client/priceJsTest", str, 300000);
                // Only Status "success" carries a usable Data value, which is a nullable int. Any
                // other status shows the localized run-failed text followed by the server message.
                if (result.Status == "success")
                {
                    MessageBox.Show("测试结果： "+ result.Data);
                }
                else {
                    MessageBox.Show(Data.Language.Get("Lang.RunFailed")+result.Message);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
   
}
