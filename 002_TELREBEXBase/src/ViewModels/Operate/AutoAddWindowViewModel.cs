/*
 * Backs a small dialog that splits a scanned box label into a waybill number and a box number.
 * ScanBox splits a "waybill-box" scan into the two fields and moves focus to the size input. Save
 * rejoins the two values and checks them against a stricter pattern. Only on a match does it hand
 * both values to the window and close it with DialogResult true.
 */
using TELREBEX.Base.Views.Operate;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace TELREBEX.Base.ViewModels.Operate
{
    class AutoAddWindowViewModel: NotificationObject
    {
        private string _type;
        private Dictionary<string,object> _orderType;
        /// <summary>
        /// Bound to the size field's focus. ScanBox sets it after a successful split.
        /// </summary>
        private bool _isSizeFocus;
        private string _waybillNumber;
        private string _boxNum;

        public DelegateCommand<Window> CancelCommand { get; private set; }
        public DelegateCommand<AutoAddWindow> SaveCommand { get; private set; }
        public DelegateCommand ScanBoxCommand { get; private set; }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        public Dictionary<string,object> OrderType
        {
            get
            {
                return _orderType;
            }
            set
            {
                _orderType = value;
                RaisePropertyChanged("OrderType");
            }
        }

        public bool IsSizeFocus 
        {
           get
            {
                return _isSizeFocus;
            }
            set
            {
                _isSizeFocus = value;
                RaisePropertyChanged("IsSizeFocus");
            }
        }
        public string WaybillNumber
        {
            get
            {
                return _waybillNumber;
            }
            set
            {
                _waybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }

        public string BoxNum
        {
            get
            {
                return _boxNum;
            }
            set
            {
                _boxNum = value;
                RaisePropertyChanged("BoxNum");
            }
        }

        public AutoAddWindowViewModel()
        {
            this.CancelCommand = new DelegateCommand<Window>(Cancel);
            this.SaveCommand = new DelegateCommand<AutoAddWindow>(Save);
            this.ScanBoxCommand = new DelegateCommand(ScanBox);
        }

        public void Cancel(Window win)
        {
            win.Close();
        }

        public void Save(AutoAddWindow win)
        {
            // Both fields are rejoined with "-" so one pattern can check them as a single label.
            if (!this.checkIsBoxNum(this.WaybillNumber + "-" + this.BoxNum))
            {
                MessageBox.Show("输入错误");
                return;
            }
            win.WaybillNumber = this.WaybillNumber;
            win.BoxNum = this.BoxNum;
            win.DialogResult = true;
        }

        private  Boolean checkIsBoxNum( string boxNum)
        {
            string boxType = boxNum.Split('-')[0];
            try
            {
                // The pattern is two letters, at least two letters or digits, two letters, a dash,
                // then one to four digits, with no end anchor. Example: "AB12CD-7" matches, with
                // backtracking giving "12" to the middle part. "A123BC-7" fails because it starts
                // with only one letter.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[A-Za-z]{2}[A-Za-z0-9]{2,}[A-Za-z]{2}-[0-9]{1,4}");
                if (regex.Matches(boxNum).Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public void ScanBox()
        {
            // Nothing has been scanned yet, so there is nothing to split.
            if (this.WaybillNumber == null)
            {
                return;
            }
            // Only a scan made of letters or digits, a dash and one to four digits is split;
            // anything else stays in the field as typed. Example: "AB12CD-7" becomes WaybillNumber
            // "AB12CD" and BoxNum "7".
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[A-Za-z0-9]{1,}-[0-9]{1,4}");
            if (regex.Matches(this.WaybillNumber).Count > 0)
            {
                String[] parts = System.Text.RegularExpressions.Regex.Split(this.WaybillNumber, "-");
                this.WaybillNumber = parts[0].ToString();
                this.BoxNum = parts[1];
                this.IsSizeFocus = true;
            }
            else
            {
                return;
            }

        }
    }
}
