/*
 * View model for a dialog that asks the server to generate SKU barcode label data. Print splits
 * the typed SKUs on whitespace, posts them with the label memo and paper size to
 * /label/barcode/generator, and on success stores the reply in PrintSkuData and closes with
 * DialogResult true. The caller reads PrintSkuData afterwards.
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
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;

    /// <summary>
    /// 打印sku前置页面
    /// </summary>
    internal class PrintSkuWindowViewModel:NotificationObject
    {
        private string _sku;
        /// <summary>
        /// 打印比例
        /// </summary>
        private string _labelPaperRatio;
        private string _labelPaperMemo;
        private string _printSkuData;
        /// <summary>
        /// 保存打印命令
        /// </summary>
        public DelegateCommand<PrintSkuWindow> SaveCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }
        
        public string Sku
        {
            get { return _sku; }
            set { _sku = value; RaisePropertyChanged("Sku"); }
        }
        public string  LabelPaperRatio
        {
            get { return _labelPaperRatio; }
            set { _labelPaperRatio = value; RaisePropertyChanged("LabelPaperRatio"); }
        }
        public string LabelPaperMemo
        {
            get { return _labelPaperMemo; }
            set { _labelPaperMemo = value; RaisePropertyChanged("LabelPaperMemo"); }
        }
        public string PrintSkuData
        {
            get { return _printSkuData; }
            set { _printSkuData = value; RaisePropertyChanged("PrintSkuData"); }
        }

        public PrintSkuWindowViewModel() {
            // SaveCommand runs Print, which reports success through the window's DialogResult.
            SaveCommand = new DelegateCommand<PrintSkuWindow>(this.Print);
            CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public  void CloseWindown(Window win)
        {
            win.Close();
        }

        private void Print(PrintSkuWindow win)
        {
            try
            {
                // A blank or whitespace-only entry stops before any request is made.
                if (String.IsNullOrWhiteSpace(Sku))
                {
                    MessageBox.Show(Language.Get("Lang.SKU") + Language.Get("Lang.Msg.Empty"));
                    return;
                }
                string skus = "";
                // Splits on runs of whitespace, drops empty pieces, and joins them with a trailing
                // comma. For example, "A1  B2\nC3" becomes "A1,B2,C3,".
                foreach(string str in Regex.Split(Sku, @"\s+", RegexOptions.IgnoreCase).ToList().Where(s=>!String.IsNullOrEmpty(s)))
                {
                    skus = skus + str + ",";
                }
                // Sends the joined string as skus, with LabelPaperMemo as memo and LabelPaperRatio
                // as size. Either of the last two may be null.
                string parm = JsonConvert.SerializeObject(new { skus, memo=LabelPaperMemo, size= LabelPaperRatio });
                Common.Result<string> res = DataRequest.Post<string>("/label/barcode/generator", parm, 300000);
                if (res.Status == "success")
                {
                    // PrintSkuData must be set before DialogResult, which closes the window and
                    // hands control back to the caller.
                    PrintSkuData = res.Data;
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PrintFail")+res.Message);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
