/*
 * Serializable printer choice: a printer name and a page size. Both are plain strings that stay
 * null until set and raise no change notification.
 */
using System;

namespace TELREBEX.Base.Models.Settings
{
    [Serializable]
    public class PrinterSetting
    {
        private string _printerName;
        public string PrinterName
        {
            get { return _printerName; }
            set { _printerName = value; }
        }

        private string _pageSize;


        public string PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }
    }
}
