/*
 * Loads and saves the exchange rate of each currency. Query runs once from the constructor and
 * again after every successful save. It reads the local currency code from t_config and the name
 * and rate of every t_Currency row into Data, and it shows the update control only to users with
 * the system-setting permission. Save turns every row of Data, including rates edited in the grid,
 * into one JSON list and posts it to /currency/update in a single request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Sys;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace TELREBEX.Base.ViewModels.CF
{
    public  class ExchangeRateSettingPageViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }

        /// <summary>
        /// Holds a VisibilityModel value as a string. Query resets it to collapsed before checking
        /// the permission, so a refresh leaves it visible only for users who have the right.
        /// </summary>
        private string _isHiddenUpdateCommand;

        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                this.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }
        private DataTable _data;

        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }
        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        private string _currency;

        public string Currency
        {
            get { return _currency; }
            set { _currency = value; this.RaisePropertyChanged("Currency"); }
        }


        /// <summary>
        /// Loads at once, so the page shows the current rates as soon as it is built.
        /// </summary>
        public ExchangeRateSettingPageViewModel()
        {
            Query();
            SaveCommand = new DelegateCommand(Save);
        }

        public void Query()
        {
            try
            {
                IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
                if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateSystemSetting")))
                {
                    IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
                }
                var sql = "select t.value from  t_config t where t.key = 'currency.local'";
                Dictionary<string, object> dic = DataRequest.QueryDictionary(sql); 
                // When dic is null, Currency keeps its previous value.
                if (dic != null)
                {
                    Currency  = dic["VALUE"].Convert<string>();
                }
                var athSql = "select t.name,t.exchange_rate from t_Currency t";
                var dt = DataRequest.Query(athSql, DataColumnUtils.IsSelectedDefaultFalse, true);
                // An empty currency table leaves Data as it was, so a refresh that finds no rows
                // does not clear the grid.
                if (dt.Rows.Count > 0)
                {
                    Data = dt;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        /// <summary>
        /// Sends the whole table rather than only the changed rows, so the server receives every
        /// currency in one request.
        /// </summary>
        public void Save()
        {


            try
            {

                if (Data.Rows.Count > 0)
                {
                    List<object> models = new List<object>();
                    foreach (DataRow r in Data.Rows)
                    {
                        // Each row becomes a name/exchangeRate pair. For example, a row with NAME
                        // USD and EXCHANGE_RATE 7.1 gives {"name":"USD","exchangeRate":7.1}.
                        Dictionary<string, object> model = new Dictionary<string, object>();
                        model.Add("name", r["NAME"].ToString().Convert<string>());
                        model.Add("exchangeRate", r["EXCHANGE_RATE"].Convert<decimal?>());
                        models.Add(model);
                    }

                    try
                    {
                        var json = Newtonsoft.Json.JsonConvert.SerializeObject(models);
                        var result = DataRequest.Post<int?>("/currency/update", json);
                        // Only a "success" status counts. Query then reloads the table so the grid
                        // shows the stored values; any other status appends the server message to
                        // the failure text.
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.SaveSuccess"));
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                        return;
                    }
                }
                else
                {
                    // Reached when Data has no rows, so there is nothing to send.
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);

            }
        }

    }
}
