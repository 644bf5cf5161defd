/*
 * View model for a dialog that fetches packing-list print data for one waybill. Print checks that
 * WaybillNum and PrintCount are filled, looks up the order id for the waybill in t_order, posts it
 * with the count and a fixed box type to /label/wlms/packing, and on success stores the reply in
 * PrintData and closes with DialogResult true.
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

    internal class PrintWlmsPackingWindowViewModel:NotificationObject
    {
        private string _waybillNum;
        private int? _printCount;
        private long? _orderId;
        private string _printData;
        /// <summary>
        /// 保存打印命令
        /// </summary>
        public DelegateCommand<PrintWlmsPackingWindow> SaveCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        public string WaybillNum
        {
            get { return _waybillNum; }
            set { _waybillNum = value; RaisePropertyChanged("WaybillNum"); }
        }
        public int? PrintCount
        {
            get { return _printCount; }
            set { _printCount = value; RaisePropertyChanged("PrintCount"); }
        }
        public long? OrderId
        {
            get { return _orderId; }
            set { _orderId = value; RaisePropertyChanged("OrderId"); }
        }
        public string PrintData
        {
            get { return _printData; }
            set { _printData = value; RaisePropertyChanged("PrintData"); }
        }

        public PrintWlmsPackingWindowViewModel()
        {
            SaveCommand = new DelegateCommand<PrintWlmsPackingWindow>(this.Print);
            CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }

        private void Print(PrintWlmsPackingWindow win)
        {
            try
            {
                // Each failure path below shows a message and returns without any request.
                if (String.IsNullOrWhiteSpace(WaybillNum))
                {
                    MessageBox.Show(Language.Get("Lang.WaybillNumber") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                if(!PrintCount.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.PrintCount") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                // The waybill is upper-cased and trimmed, and single quotes are doubled to fit the
                // SQL literal. For example, " ab'c " becomes AB''C.
                string sql = string.Format("select id from t_order where waybill_num= '{0}'", WaybillNum.ToUpper().Trim().Replace("'", "''"));
                var dicOrder= DataRequest.QueryDictionary(sql);
                // A waybill with no matching order shows the same empty-waybill message as a blank
                // entry.
                if(dicOrder == null)
                {
                    MessageBox.Show(Language.Get("Lang.WaybillNumber") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                // The looked-up id is kept on the view model as well as being sent in the payload
                // below.
                OrderId = Common.Utils.Converter.Convert<long?>(dicOrder["ID"]);
                if (!OrderId.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.WaybillNumber") + Language.Get("Lang.Msg.Empty"));
                    return;
                }

                // boxType is a fixed value in every request.
                string parm = JsonConvert.SerializeObject(new { orderId=OrderId, printCount=PrintCount, boxType="头程箱单" });
                Common.Result<string> res = DataRequest.Post<string>("/label/wlms/packing", parm, 300000);
                if (res.Status == "success")
                {
                    // PrintData is set before DialogResult so the caller can read it once the
                    // dialog returns true.
                    PrintData = res.Data;
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PrintFail")+ res.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
