/*
 * Drives a dialog that creates an order automatically from a typed or scanned number.
 * QueryOrderbyNum looks for an existing order whose reference, waybill, Telrebex or tracking
 * number equals TelrebexNum, and fills the client, destination, reference and product channel from
 * it. SelectDes filters the destination list as the user types. DesSelectionChanged loads the
 * active product channels for the chosen country code, and Client picks a client through a
 * separate dialog. Add checks the required fields, posts them through AutoAddTelrebexOrder, stores
 * the outcome on the window and closes it.
 */
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Operate;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Operate
{
    class AutoAddOrderWindowViewModel: NotificationObject
    {
        /// <summary>
        /// Null until the first lookup. It becomes true after a matching order is found and false
        /// otherwise.
        /// </summary>
        private bool? _isUpdate;
        private string _clientName;
        private long? _orderId;
        private int? _clientId;
        private string _consigneeDes;
        private string _productChannelCode;
        private string _referenceNo;
        private string _telrebexNum;
        private string _packingListNum;

        /// <summary>
        /// Destinations currently offered in the drop-down. SelectDes narrows this list from
        /// SaveDataDes.
        /// </summary>
        private IList<Models.DestinationModel> _dataDes;
        private bool _isDropDownOpen;
        /// <summary>
        /// Full, unfiltered destination list used as the source for every search.
        /// </summary>
        private IList<Models.DestinationModel> _saveDataDes;
        private ObservableCollection<ExpressModel> _expressModels;
        private string _des;

        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand DesSelectionChangedCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }
        public DelegateCommand<AutoAddOrderWindow> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public bool? IsUpdate
        {
            get
            {
                return _isUpdate;
            }
            set
            {
                _isUpdate = value;
                RaisePropertyChanged("IsUpdate");
            }
        }

        public string ClientName
        {
            get
            {
                return _clientName;
            }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        public long? OrderId
        {
            get
            {
                return _orderId;
            }
            set
            {
                _orderId = value;
                RaisePropertyChanged("OrderId");
            }
        }
        public int? ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        public string ConsigneeDes
        {
            get
            {
                return _consigneeDes;
            }
            set
            {
                _consigneeDes = value;
                RaisePropertyChanged("ConsigneeDes");
            }
        }
        public string ProductChannelCode
        {
            get
            {
                return _productChannelCode;
            }
            set
            {
                _productChannelCode = value;
                RaisePropertyChanged("ProductChannelCode");
            }
        }
        public string ReferenceNo
        {
            get
            {
                return _referenceNo;
            }
            set
            {
                _referenceNo = value;
                RaisePropertyChanged("ReferenceNo");
            }
        }
        public string TelrebexNum
        {
            get
            {
                return _telrebexNum;
            }
            set
            {
                _telrebexNum = value;
                RaisePropertyChanged("TelrebexNum");
            }
        }
        public string PackingListNum
        {
            get
            {
                return _packingListNum;
            }
            set
            {
                _packingListNum = value;
                RaisePropertyChanged("PackingListNum");
            }
        }
        public IList<Models.DestinationModel> DataDes
        {
            get
            {
                return _dataDes;
            }
            set
            {
                _dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }

        public bool IsDropDownOpen
        {
            get
            {
                return _isDropDownOpen;
            }
            set
            {
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }

        public IList<Models.DestinationModel> SaveDataDes
        {
            get
            {
                return _saveDataDes;
            }
            set
            {
                _saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
            }
        }

        public ObservableCollection<ExpressModel> ExpressModels
        {
            get
            {
                return _expressModels;
            }
            set
            {
                _expressModels = value;
                RaisePropertyChanged("ExpressModels");
            }
        }

        public string Des
        {
            get
            {
                return _des;
            }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }
        public AutoAddOrderWindowViewModel()
        {
            this.SelectDesCommand = new DelegateCommand(SelectDes);
            this.DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);
            this.SaveCommand = new DelegateCommand<AutoAddOrderWindow>(Add);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
            this.ClientCommand = new DelegateCommand(Client);

            // Two separate ProvideValue calls fill the shown list and the full list. A blank
            // search later makes DataDes the same list object as SaveDataDes.
            this.DataDes = new Destination().ProvideValue();
            this.SaveDataDes = new Destination().ProvideValue();

            this.QueryCommand = new DelegateCommand(this.QueryOrderbyNum);
        }

        public void Client()
        {
            try
            {
                var dialog = new ClientSelectWindow();
                var res = dialog.ShowDialog();
                // The client fields change only when the dialog returns true. Cancelling keeps the
                // current client.
                if (res == true)
                {
                    ClientId = Converter.Convert<int?>(dialog.ClientId);
                    ClientName = dialog.ClientName;
                }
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
                // A blank search restores the full list.
                if (string.IsNullOrWhiteSpace(Des))
                {
                    this.DataDes = this.SaveDataDes;
                }
                else
                {
                    char[] arr = Des.ToCharArray();
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // A character in the range 0x4E00–0x9FBB filters on Cname containing the
                        // whole search text. Any other character filters on Code containing the
                        // text upper-cased and trimmed, or on Ename containing it trimmed. Entries
                        // without a Code are skipped.
                        if ((arr[i] >= 0x4E00) && (arr[i] <= 0x9FBB))
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList();
                        }
                        else
                        {
                            DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.Trim()))).ToList();
                        }
                    }
                }

                // The drop-down opens after every search, even when nothing matched.
                IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DesSelectionChanged()
        {
            // With no destination code selected, the channel list keeps its current contents.
            if (string.IsNullOrEmpty(ConsigneeDes)) return;
            try
            {
                // Single quotes in the code are doubled so it stays inside the SQL string literal.
                // Only channels with STATUS 1 that have an active link to a country with this CODE
                // are returned.
                string sql = string.Format(@"SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.DELIVERY_TYPE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS=1 AND T.ID IN
                         (SELECT DISTINCT PC.PRODUCT_CHANNEL_ID FROM T_PRODUCT_CHANNEL_COUNTRY PC
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1 AND  C.CODE = '{0}' ) ", ConsigneeDes.Replace("'", "''"));
                var table = DataRequest.Query(sql);
                if (table != null && table.Rows.Count > 0)
                {
                    ExpressModels = new ObservableCollection<ExpressModel>();
                    foreach (System.Data.DataRow row in table.Rows)
                    {
                        // If a value is null, CODE and NAME fall back to empty strings and
                        // DELIVERY_TYPE falls back to 1.
                        var model = new ExpressModel()
                        {
                            Id = Converter.Convert<int?>(row["ID"] == null ? null : row["ID"]),
                            Code = Converter.Convert<string>(row["CODE"] == null ? "" : row["CODE"]),
                            Name = Converter.Convert<string>(row["NAME"] == null ? "" : row["NAME"]),
                            DeliveryType = Converter.Convert<int?>(row["DELIVERY_TYPE"] == null ? 1 : row["DELIVERY_TYPE"])
                        };
                        ExpressModels.Add(model);
                    }
                }
                else
                {
                    // An empty result still replaces the list, so channels from a previously
                    // chosen country are not left behind.
                    ExpressModels = new ObservableCollection<ExpressModel>();
                    MessageBox.Show(Language.Get("Lang.Msg.ExpressModelIsEmpty"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }

        private void Add(AutoAddOrderWindow win)
        {
            try
            {
                // Destination, Telrebex number and packing list number are required and checked in
                // that order. The first blank one stops the save with a message.
                if (string.IsNullOrWhiteSpace(Des))
                {
                    MessageBox.Show(Language.Get("Lang.Des") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                if (string.IsNullOrWhiteSpace(TelrebexNum))
                {
                    MessageBox.Show(Language.Get("Lang.TelrebexNum") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                if (string.IsNullOrWhiteSpace(PackingListNum))
                {
                    MessageBox.Show(Language.Get("Lang.Msg.CheckOrderMsg2"));
                    return;
                }
                // The window records whether the server call succeeded and closes with
                // DialogResult true in both cases. A failure shows up only through IsAutoAdd.
                win.IsAutoAdd = AutoAddTelrebexOrder(OrderId, ClientId, ProductChannelCode, TelrebexNum, ConsigneeDes, ReferenceNo, PackingListNum);
                win.DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //查询
        public void QueryOrderbyNum()
        {
            // A blank number marks the form as not an update, without clearing any fields.
            if (string.IsNullOrWhiteSpace(TelrebexNum))
            {
                this.IsUpdate = false;
                return;
            }
            try
            {
                // Single quotes are doubled as in DesSelectionChanged. The number is compared
                // against the order's reference, waybill, Telrebex and tracking numbers, each
                // upper-cased in SQL.
                var sql = string.Format(@"SELECT O.ID,
                                                    C.NAME AS CLIENT_NAME,
                                                    O.CLIENT_ID,
                                                    O.REFER_NUM,
                                                    O.DES,
                                                    O.TELREBEX_WAREHOUSING_CODE,
                                                    O.EXPRESS_MODEL_CODE AS PRODUCT_CHANNEL_CODE
                                                    FROM T_ORDER O
                                                    LEFT JOIN T_CLIENT C ON C.ID=O.CLIENT_ID
                                                    WHERE 1 = 1
                                                   AND(UPPER(O.REFER_NUM) = '{0}'
                                                        OR UPPER(O.WAYBILL_NUM) = '{0}'
                                                        OR UPPER(O.TELREBEX_NUM) = '{0}'
                                                        OR UPPER(O.TRACKING_NUM) = '{0}' )", TelrebexNum.Replace("'", "''"));
                var dict = DataRequest.QueryDictionary(sql, null, true);
                // A result counts as a match only when its ID converts to a number.
                if (dict != null && Converter.Convert<long?>(dict["ID"]).HasValue)
                {
                    OrderId = Converter.Convert<long?>(dict["ID"] == null ? null : dict["ID"]);

                    ClientName = Converter.Convert<string>(dict["CLIENT_NAME"] == null ? null : dict["CLIENT_NAME"]);

                    ClientId = Converter.Convert<int?>(dict["CLIENT_ID"] == null ? null : dict["CLIENT_ID"]);

                    ConsigneeDes = Converter.Convert<string>(dict["DES"] == null ? null : dict["DES"]);

                    ReferenceNo = Converter.Convert<string>(dict["REFER_NUM"] == null ? "" : dict["REFER_NUM"]);

                    ProductChannelCode = Converter.Convert<string>(dict["PRODUCT_CHANNEL_CODE"] == null ? null : dict["PRODUCT_CHANNEL_CODE"]);
                    this.IsUpdate = true;
                }
                else
                {
                    // When there is no match after an earlier hit, the order, client, destination
                    // and channel from that hit are cleared so they are not sent with the new
                    // number.
                    if (OrderId.HasValue)
                    {
                        OrderId = null;
                        ClientId = null;
                        ClientName = null;
                        ConsigneeDes = null;
                        ProductChannelCode = null;
                    }
                    this.IsUpdate = false;
                }
            }
            catch (Exception)
            {
                // Any lookup failure is treated as no match, and no message is shown.
                this.IsUpdate = false;
            }

        }


        /// <summary>
        /// FBA头程异常订单自动新增
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="clientId"></param>
        /// <param name="productChannelCode"></param>
        /// <param name="telrebexNum"></param>
        /// <param name="consigneeDes"></param>
        /// <param name="referenceNo"></param>
        /// <param name="packingListNum"></param>
        /// <returns></returns>
        public static bool AutoAddTelrebexOrder(long? orderId, int? clientId, string productChannelCode, string telrebexNum, string consigneeDes, string referenceNo, string packingListNum)
        {
            try
            {
                // The fields are sent as one JSON object with the keys orderId, clientId,
                // productChannelCode, telrebexNum, des, referNum and packingListNum. Null ids
                // serialize as JSON null.
                var dict = new Dictionary<string, object>();
                dict.Add("orderId", orderId);
                dict.Add("clientId", clientId);
                dict.Add("productChannelCode", productChannelCode);
                dict.Add("telrebexNum", telrebexNum);
                dict.Add("des", consigneeDes);
                dict.Add("referNum", referenceNo);
                dict["packingListNum"] = packingListNum;
                var data = JsonConvert.SerializeObject(dict);
                var res = DataRequest.Post<int?>("/order/autoAddOrder", data, 300000);

                // The call counts as a success only when the response Status is exactly "success".
                if (res.Status == "success")
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception becomes false, so the caller receives no error text.
                return false;
            }


        }

    }
}
