/*
 * Serializable speech settings: the voice, volume and speed, an exception prompt, and three nested
 * prompt groups, of which CheckIn is shown here. The nested groups are created on first read, so
 * callers can walk into them without null checks. Unset prompt texts come from Language.Get under
 * fixed keys and are cached in their fields, so later reads do not call Language.Get again and the
 * cached text is saved with the instance.
 */
using TELREBEX.Base.Data;
using System;

namespace TELREBEX.Base.Models.Settings
{
    [Serializable]
    public class SpeechSettingModel
    {
        /// <summary>
        /// 发音人
        /// </summary>
        public string Voice { get; set; }


        private CheckIn _checkIn;
        public CheckIn CheckIn
        {
            // Lazy creation means this getter never returns null. Assigning null makes the next
            // read create a fresh CheckIn whose prompts load from Language.Get.
            get
            {
                if (_checkIn == null)
                    _checkIn = new CheckIn();
                return _checkIn;
            }
            set { _checkIn = value; }
        }

        private CheckWeight _checkWeight;
        public CheckWeight CheckWeight
        {
            // Same lazy pattern: a null CheckWeight is replaced by a new instance on read.
            get
            {
                if (_checkWeight == null)
                    _checkWeight = new CheckWeight();
                return _checkWeight;
            }
            set { _checkWeight = value; }
        }

        private Bagging _bagging;
        public Bagging Bagging
        {
            // Same lazy pattern: a null Bagging is replaced by a new instance on read.
            get
            {
                if (_bagging == null)
                    _bagging = new Bagging();
                return _bagging;
            }
            set { _bagging = value; }
        }


        /// <summary>
        /// 异常提示
        /// </summary>
        private string _exception;
        /// <summary>
        /// 异常提示
        /// </summary>
        public string Exception
        {
            get
            {
                // Only null triggers the lookup here, unlike the CheckIn prompts, which also
                // replace empty or whitespace text, so setting Exception to "" keeps the empty
                // string. If Language.Get returns null, the field stays null and the next read
                // looks it up again.
                if (_exception == null)
                    _exception = Language.Get("Lang.Speech.Exception");
                return _exception;
            }
            set { _exception = value; }
        }


        /// <summary>
        /// Volume defaults to 0, which is inside its range.
        /// </summary>
        private int _volume;
        /// <summary>
        /// 音量大小(0-100)
        /// </summary>
        public int Volume
        {
            get { return _volume; }
            set
            {
                // Out-of-range values are clamped, not rejected: 150 is stored as 100 and -5 as 0.
                if (value < 0)
                    value = 0;
                if (value > 100)
                    value = 100;
                _volume = value;
            }
        }

        /// <summary>
        /// Speed defaults to 0, the middle of its range.
        /// </summary>
        private int _speed;
        /// <summary>
        /// 语速(-10-10)
        /// </summary>
        public int Speed
        {
            get { return _speed; }
            set
            {
                // Clamped the same way: 12 is stored as 10 and -15 as -10.
                if (value < -10)
                    value = -10;
                if (value > 10)
                    value = 10;
                _speed = value;
            }
        }
    }

    /// <summary>
    /// Check-in prompt texts. Every getter follows the same rule: a stored text that is null, empty
    /// or whitespace is replaced by Language.Get under its own key and kept. A user override
    /// therefore survives only while it has a visible character.
    /// </summary>
    [Serializable]
    public class CheckIn
    {
        /// <summary>
        /// 订单件数每收，请输入进件数
        /// </summary>
        private string _orderBoxNumRequired;

        /// <summary>
        /// 订单件数每收，请输入进件数
        /// </summary>
        public string OrderBoxNumRequired
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_orderBoxNumRequired))
                {
                    // Example: if OrderBoxNumRequired is set to "   ", it reads back as the
                    // Language.Get text for its key, and the blank override is lost from the
                    // field.
                    _orderBoxNumRequired = Language.Get("Lang.Speech.CheckIn.OrderBoxNumRequired");
                }
                return _orderBoxNumRequired;
            }
            set { _orderBoxNumRequired = value; }
        }


        /// <summary>
        /// 订单件数已处理
        /// </summary>
        private string _orderProcessed;

        /// <summary>
        /// 订单件数已处理
        /// </summary>
        public string OrderProcessed
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_orderProcessed))
                {
                    _orderProcessed = Language.Get("Lang.Speech.CheckIn.OrderProcessed");
                }
                return _orderProcessed;
            }
            set { _orderProcessed = value; }
        }

        /// <summary>
        /// package订单件数已处理
        /// </summary>
        private string _orderPackgeProcessed;

        /// <summary>
        /// package订单件数已处理
        /// </summary>
        public string OrderPackgeProcessed
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_orderPackgeProcessed))
                {
                    // The key repeats the property's spelling, so a lookup under a corrected
                    // spelling would be a different key.
                    _orderPackgeProcessed = Language.Get("Lang.Speech.CheckIn.OrderPackgeProcessed");
                }
                return _orderPackgeProcessed;
            }
            set { _orderPackgeProcessed = value; }
        }
        /// <summary>
        /// 新增虚拟图片
        /// </summary>
        private string _newSku;

        /// <summary>
        /// 新增虚拟图片
        /// </summary>
        public string NewSku
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_newSku))
                {
                    _newSku = Language.Get("Lang.Speech.CheckIn.NewSku");
                }
                return _newSku;
            }
            set { _newSku = value; }
        }

        /// <summary>
        /// 是否需要切换数量收货,0:默认数量为1，不需要切换;1:需要切换控件状态
        /// </summary>
        public string _isSwitchingNumber;
        /// <summary>
        /// 是否需要切换数量收货,0:默认数量为1，不需要切换;1:需要切换控件状态
        /// </summary>
        public string IsSwitchingNumber
        {
            get
            {
                // Reading the public field _isSwitchingNumber directly skips this fallback and can
                // yield null.
                if (string.IsNullOrWhiteSpace(_isSwitchingNumber))
                {
                    // This key sits outside the Lang.Speech.CheckIn prefix that the other check-in
                    // prompts use, so its default comes from a different entry. The value is
                    // stored as text, so callers compare strings, not numbers.
                    _isSwitchingNumber = Language.Get("Lang.IsSwitchingNumber");
                }
                return _isSwitchingNumber;
            }

            set { _isSwitchingNumber = value; }
        }

        /// <summary>
        /// 录入成功
        /// </summary>
        private string _inputSuccess;

        /// <summary>
        /// 录入成功
        /// </summary>
        public string InputSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_inputSuccess))
                {
                    _inputSuccess = Language.Get("Lang.Speech.CheckIn.InputSuccess");
                }
                return _inputSuccess;
            }
            set { _inputSuccess = value; }

        }


        /// <summary>
        /// 保存成功
        /// </summary>
        private string _saveSuccess;

        /// <summary>
        /// 保存成功
        /// </summary>
        public string SaveSuccess
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_saveSuccess))
                {
                    _saveSuccess = Language.Get("Lang.Speech.CheckIn.SaveSuccess");
                }
                return _saveSuccess;
            }
            set { _saveSuccess = value; }
        }

        /// <summary>
        /// 保存失败！请重新录入
        /// </summary>
        private string _saveFail;

        /// <summary>
        /// 保存失败！请重新录入
        /// </summary>
        public string SaveFail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_saveFail))
                {
                    // An override counts only if it has a non-whitespace character. Otherwise the
                    // looked-up text replaces it on the next read.
                    _saveFail = Language.Get("Lang.Speech.CheckIn.SaveFail");
                }
                return _saveFail;
            }
            set { _saveFail = value; }
        }

        /// <summary>
        /// 该SKU已不存在
        /// </summary>
        private string _skuNoExist;

        /// <summary>
        /// 该SKU已不存在
        /// </summary>
        public string SkuNoExist
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_skuNoExist))
                {
                    _skuNoExist = Language.Get("Lang.Speech.CheckIn.SkuNoExist");
                }
                return _skuNoExist;
            }
            set { _skuNoExist = value; }
        }

        private string _skuWeight;

        /// <summary>
        /// SKU {0}重量为{1}KG，请核对重量后录入，2秒后自动关闭改窗口
        /// </summary>
        public string SkuWeight
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_skuWeight))
                {
                    // The getter returns the text unformatted, so any placeholders in it are left
                    // for the caller to fill.
                    _skuWeight = Language.Get("Lang.Speech.CheckIn.SkuWeight");
                }
                return _skuWeight;
            }
            set { _skuWeight = value; }
        }

        private string _isAutoAddOrder;

        /// <summary>
        /// 新增收货订单
        /// </summary>
        public string IsAutoAddOrder
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_isAutoAddOrder))
                {
                    // Despite the Is prefix, this holds prompt text, not a flag, and follows the
                    // same blank-to-default rule.
                    _isAutoAddOrder = Language.Get("Lang.Speech.CheckIn.IsAutoAddOrder");
                }
                return _isAutoAddOrder;
            }
            set { _isAutoAddOrder = value; }
        }

        private string _isAutoAddOrderPackingNo;

        /// <summary>
        /// 新增工单PackingNo
        /// </summary>
        public string IsAutoAddOrderPackingNo
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_isAutoAddOrderPackingNo))
                {
                    // Same blank-to-default rule, under its own key.
                    _isAutoAddOrderPackingNo = Language.Get("Lang.Speech.CheckIn.IsAutoAddOrderPackingNo");
                }
                return _isAutoAddOrderPackingNo;
            }
            set { _isAutoAddOrderPackingNo = value; }
        }
    }
}
