/*
 * Builds timestamped, coloured status messages tied to a number, and orders them newest first. The
 * factory methods pick "Green" for success and "Red" for errors and stamp the local current time,
 * while DateTimeCom hands out one shared comparer for sorting such messages. Each setter notifies
 * under its property's name.
 */
using Common;
using System;
using System.Collections.Generic;

namespace TELREBEX.Base.Models
{
    /// <summary>
    /// 操作消息
    /// </summary>
    class OperationMessage : Selectable
    {
        // 消息内容
        private string _message;
        public string Message { get => _message; set { _message = value; RaisePropertyChanged("Message"); } }

        // 消息颜色
        private string _colour;
        public string Colour { get => _colour; set { _colour = value; RaisePropertyChanged("Colour"); } }

        // 单号
        private string _num;
        public string Num { get => _num; set { _num = value; RaisePropertyChanged("Num"); } }

        // 日期时间
        private DateTime _dateTime;
        public DateTime DateTime { get => _dateTime; set { _dateTime = value; RaisePropertyChanged("DateTime"); } }


        private static DateTimeComparer _dateTimeCom;
        /// <summary>
        /// Compares y to x rather than x to y, so sorting puts later times first: a 10:05 message
        /// sorts before a 10:00 one.
        /// </summary>
        private class DateTimeComparer : IComparer<OperationMessage>
        {
            public int Compare(OperationMessage x, OperationMessage y)
            {
                return y._dateTime.CompareTo(x._dateTime);
            }
        }

        /// <summary>
        /// Leaves every field at its default, meaning null strings and DateTime.MinValue for the
        /// time.
        /// </summary>
        public OperationMessage()
        {

        }

        public OperationMessage(string Num, string Message)
        {
            this.Num = Num;
            this.Message = Message;
            this.Colour = "Green";
            this.DateTime = System.DateTime.Now;
        }

        public OperationMessage(string Num, string Message, string Colour)
        {
            this.Num = Num;
            this.Message = Message;
            this.Colour = Colour;
            this.DateTime = System.DateTime.Now;
        }
        /// <summary>
        /// Here DateTime names the nullable parameter, so DateTime.Value reads it; passing null
        /// makes Value throw InvalidOperationException.
        /// </summary>
        public OperationMessage(string Num, string Message, string Colour, DateTime? DateTime)
        {
            this.Num = Num;
            this.Message = Message;
            this.Colour = Colour;
            this.DateTime = DateTime.Value;
        }

        /// <summary>
        /// SuccessMsg and ErrorMsg go through the three-argument constructor, which stamps the
        /// current time itself.
        /// </summary>
        public static OperationMessage SuccessMsg(string Num, string Message)
        {
            return new OperationMessage(Num, Message, "Green");
        }
        public static OperationMessage ErrorMsg(string Num, string Message)
        {
            return new OperationMessage(Num, Message, "Red");
        }
        public static OperationMessage SuccessOperationMessage(string num, string message)
        {
            return new OperationMessage(num, message, "Green", System.DateTime.Now);
        }

        public static OperationMessage ErrorOperationMessage(string num, string message)
        {
            return new OperationMessage(num, message, "Red", System.DateTime.Now);
        }
        /// <summary>
        /// These one-argument overloads pass an empty string as the number.
        /// </summary>
        public static OperationMessage SuccessOperationMessage(string message)
        {
            return new OperationMessage("", message, "Green", System.DateTime.Now);
        }

        public static OperationMessage ErrorOperationMessage(string message)
        {
            return new OperationMessage("", message, "Red", System.DateTime.Now);
        }

        /// <summary>
        /// Created on first read and then reused, so every caller sorting messages gets the same
        /// comparer instance.
        /// </summary>
        public static IComparer<OperationMessage> DateTimeCom
        {
            get
            {
                if (_dateTimeCom == null)
                {
                    _dateTimeCom = new DateTimeComparer();
                }
                return _dateTimeCom;
            }
        }
    }
}
