/*
 * Holds two serializable sets of message texts, one for check-weight and one for bagging. Every
 * property follows the same lazy pattern: the getter returns its field unless the field is null,
 * empty or whitespace. In that case it fetches text from Language.Get under a
 * Lang.Speech.CheckWeight or Lang.Speech.Bagging key, stores it in the field and returns it. The
 * setter stores values as given, so a caller can override any message, and assigning a blank value
 * restores the looked-up default on the next read.
 */
using System;

namespace TELREBEX.Base.Models.Settings
{
    [Serializable]
    public class CheckWeight
    {
        /// <summary>
        /// Every field starts null and is filled either by its setter or by the first read of its
        /// property. Under field-based serialization a field not yet read is saved as null and is
        /// filled again on its first read after loading.
        /// </summary>
        private string _orderRequired;
        private string _orderBoxNumRequired;
        private string _orderProcessed;
        private string _orderPackgeProcessed;
        private string _inputSuccess;
        private string _saveSuccess;
        private string _saveFail;
        private string _weightDeviation;
        private string _sizeRequired;
        private string _isAutoAddOrder;
        private string _isAutoAddOrderPackingNo;

        /// <summary>
        /// After the first lookup the cached text is returned without calling Language.Get again,
        /// so a later language change does not show until the field is set blank.
        /// </summary>
        public string OrderRequired
        {
            get
            {
                // This is IsNullOrWhiteSpace, not a null test, so "" or "   " set through the
                // setter counts as unset.
                if (string.IsNullOrWhiteSpace(_orderRequired))
                {
                    this._orderRequired = Base.Data.Language.Get("Lang.Speech.CheckWeight.OrderRequired");
                }

                return this._orderRequired;
            }
            // There is no trimming or checking: a blank value is stored but never returned, since
            // the getter replaces it.
            set { this._orderRequired = value; }
        }

        public string OrderBoxNumRequired
        {
            get
            {
                // If Language.Get itself returns a blank string, the field stays blank and the
                // lookup repeats on each read.
                if (string.IsNullOrWhiteSpace(_orderBoxNumRequired))
                {
                    this._orderBoxNumRequired = Base.Data.Language.Get("Lang.Speech.CheckWeight.OrderBoxNumRequired");
                }

                return this._orderBoxNumRequired;
            }
            set { this._orderBoxNumRequired = value; }
        }

        public string OrderProcessed
        {
            get
            {
                // There is no locking: two threads reading a blank field at once may each call
                // Language.Get, and the later store wins.
                if (string.IsNullOrWhiteSpace(_orderProcessed))
                {
                    this._orderProcessed = Base.Data.Language.Get("Lang.Speech.CheckWeight.OrderProcessed");
                }

                return this._orderProcessed;
            }
            set { this._orderProcessed = value; }
        }


        public string OrderPackgeProcessed
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_orderPackgeProcessed))
                {
                    this._orderPackgeProcessed = Base.Data.Language.Get("Lang.Speech.CheckWeight.OrderPackgeProcessed");
                }

                return this._orderPackgeProcessed;
            }
            set { this._orderPackgeProcessed = value; }
        }

        /// <summary>
        /// The setter takes any non-blank text as it is; e.g. setting InputSuccess to "OK" makes
        /// every read return "OK" with no lookup.
        /// </summary>
        public string InputSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_inputSuccess))
                {
                    this._inputSuccess = Base.Data.Language.Get("Lang.Speech.CheckWeight.InputSuccess");
                }

                return this._inputSuccess;
            }
            set { this._inputSuccess = value; }
        }

        public string SaveSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_saveSuccess))
                {
                    this._saveSuccess = Base.Data.Language.Get("Lang.Speech.CheckWeight.SaveSuccess");
                }

                return this._saveSuccess;
            }
            set { this._saveSuccess = value; }
        }

        /// <summary>
        /// SaveFail and SaveSuccess use separate fields and keys, so overriding one leaves the
        /// other on its looked-up text.
        /// </summary>
        public string SaveFail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_saveFail))
                {
                    this._saveFail = Base.Data.Language.Get("Lang.Speech.CheckWeight.SaveFail");
                }

                return this._saveFail;
            }
            set { this._saveFail = value; }
        }


        public string WeightDeviation
        {
            get
            {
                // The text is returned as looked up; no deviation figure is inserted into it here.
                if (string.IsNullOrWhiteSpace(_weightDeviation))
                {
                    this._weightDeviation = Base.Data.Language.Get("Lang.Speech.CheckWeight.WeightDeviation");
                }

                return this._weightDeviation;
            }
            set { this._weightDeviation = value; }
        }

        public string SizeRequired
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_sizeRequired))
                {
                    this._sizeRequired = Base.Data.Language.Get("Lang.Speech.CheckWeight.SizeRequired");
                }

                return this._sizeRequired;
            }
            set { this._sizeRequired = value; }
        }

        /// <summary>
        /// This is message text, read and cached like the other properties, not a flag.
        /// </summary>
        public string IsAutoAddOrder
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_isAutoAddOrder))
                {
                    this._isAutoAddOrder = Base.Data.Language.Get("Lang.Speech.CheckWeight.IsAutoAddOrder");
                }

                return this._isAutoAddOrder;
            }
            set { this._isAutoAddOrder = value; }
        }

        public string IsAutoAddOrderPackingNo
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_isAutoAddOrderPackingNo))
                {
                    this._isAutoAddOrderPackingNo = Base.Data.Language.Get("Lang.Speech.CheckWeight.IsAutoAddOrderPackingNo");
                }

                return this._isAutoAddOrderPackingNo;
            }
            set { this._isAutoAddOrderPackingNo = value; }
        }
    }

    /// <summary>
    /// Same lazy pattern with keys under Lang.Speech.Bagging; its fields are separate from
    /// CheckWeight's, so Bagging.SaveFail and CheckWeight.SaveFail are cached and overridden
    /// independently.
    /// </summary>
    [Serializable]
    public class Bagging
    {
        /// <summary>
        /// As in CheckWeight, these fields start null and only hold text after a set or a first
        /// read.
        /// </summary>
        private string _orderBoxNumRequired;
        private string _orderProcessed;
        private string _inputSuccess;
        private string _saveSuccess;
        private string _saveFail;
        private string _forwardSuccess;
        private string _forwardFail;
        private string _baggingSuccess;
        private string _baggingFail;
        private string _cancelBaggingFail;
        private string _printSuccess;
        private string _printFail;

        public string OrderBoxNumRequired
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_orderBoxNumRequired))
                {
                    this._orderBoxNumRequired = Base.Data.Language.Get("Lang.Speech.Bagging.OrderBoxNumRequired");
                }

                return this._orderBoxNumRequired;
            }
            set { this._orderBoxNumRequired = value; }
        }

        public string OrderProcessed
        {
            get
            {
                // The Lang.Speech.Bagging key prefix is what separates this text from
                // CheckWeight.OrderProcessed, which reads a different key.
                if (string.IsNullOrWhiteSpace(_orderProcessed))
                {
                    this._orderProcessed = Base.Data.Language.Get("Lang.Speech.Bagging.OrderProcessed");
                }

                return this._orderProcessed;
            }
            set { this._orderProcessed = value; }
        }

        public string InputSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_inputSuccess))
                {
                    this._inputSuccess = Base.Data.Language.Get("Lang.Speech.Bagging.InputSuccess");
                }

                return this._inputSuccess;
            }
            set { this._inputSuccess = value; }
        }

        public string SaveSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_saveSuccess))
                {
                    this._saveSuccess = Base.Data.Language.Get("Lang.Speech.Bagging.SaveSuccess");
                }

                return this._saveSuccess;
            }
            set { this._saveSuccess = value; }
        }

        public string SaveFail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_saveFail))
                {
                    this._saveFail = Base.Data.Language.Get("Lang.Speech.Bagging.SaveFail");
                }

                return this._saveFail;
            }
            set { this._saveFail = value; }
        }

        /// <summary>
        /// ForwardSuccess and ForwardFail each cache their own lookup; reading one does not fill
        /// the other.
        /// </summary>
        public string ForwardSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_forwardSuccess))
                {
                    this._forwardSuccess = Base.Data.Language.Get("Lang.Speech.Bagging.ForwardSuccess");
                }

                return this._forwardSuccess;
            }
            set { this._forwardSuccess = value; }
        }

        public string ForwardFail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_forwardFail))
                {
                    this._forwardFail = Base.Data.Language.Get("Lang.Speech.Bagging.ForwardFail");
                }

                return this._forwardFail;
            }
            set { this._forwardFail = value; }
        }

        public string BaggingSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_baggingSuccess))
                {
                    this._baggingSuccess = Base.Data.Language.Get("Lang.Speech.Bagging.BaggingSuccess");
                }

                return this._baggingSuccess;
            }
            set { this._baggingSuccess = value; }
        }

        /// <summary>
        /// This is declared before BaggingFail; the order of properties has no effect, since each
        /// reads only its own field.
        /// </summary>
        public string CancelBaggingFail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_cancelBaggingFail))
                {
                    this._cancelBaggingFail = Base.Data.Language.Get("Lang.Speech.Bagging.CancelBaggingFail");
                }

                return this._cancelBaggingFail;
            }
            set { this._cancelBaggingFail = value; }
        }

        public string BaggingFail
        {
            get
            {
                // Assigning null through the setter behaves the same as never setting it: the next
                // read fetches this key.
                if (string.IsNullOrWhiteSpace(_baggingFail))
                {
                    this._baggingFail = Base.Data.Language.Get("Lang.Speech.Bagging.BaggingFail");
                }

                return this._baggingFail;
            }
            set { this._baggingFail = value; }
        }

        public string PrintSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_printSuccess))
                {
                    // Once set to non-blank text, PrintSuccess keeps it for this object's lifetime
                    // unless it is replaced through the setter.
                    this._printSuccess = Base.Data.Language.Get("Lang.Speech.Bagging.PrintSuccess");
                }

                return this._printSuccess;
            }
            set { this._printSuccess = value; }
        }

        public string PrintFail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_printFail))
                {
                    // As with every getter here, a read may call Language.Get, so the first read
                    // of each property costs a lookup while later reads do not.
                    this._printFail = Base.Data.Language.Get("Lang.Speech.Bagging.PrintFail");
                }

                return this._printFail;
            }
            set { this._printFail = value; }
        }
    }
}
