/*
 * Holds the keywords for four scan actions together with their action numbers. Each keyword getter
 * falls back to a fixed default when its stored text is null, empty or whitespace, and stores that
 * default. The class is serializable and has no change notification, so only the keyword fields
 * are saved and no binding is told when they change.
 */
using System;

namespace TELREBEX.Base.Models
{
    [Serializable]
    public class ScanKeyCode
    {
        /// <summary>
        /// The action numbers ScanKeyCodeUtils.AnalysisScanKeycode returns (constants, so they are not saved).
        /// </summary>
        public const int SAVE = 1;
        public const int PRINTLABEL = 2;
        public const int BAGGIN = 3;
        public const int PUSH = 4;

        private string _save;
        public string Save
        {
            get
            {
                // The fallback is written back: after setting Save to "  ", the next read returns
                // "SAVE" and keeps it in the field.
                if (string.IsNullOrWhiteSpace(_save))
                {
                    _save = "SAVE";
                }
                return _save;
            }
            set
            {
                _save = value;
            }
        }

        private string _print;
        public string Print
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_print))
                {
                    _print = "PRINT";
                }
                return _print;
            }
            set
            {
                _print = value;
            }
        }

        private string _confirm;
        public string Confirm
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_confirm))
                {
                    _confirm = "CONFIRM";
                }
                return _confirm;
            }
            set
            {
                _confirm = value;
            }
        }

        private string _push;
        public string Push
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_push))
                {
                    _push = "PUSH";
                }
                return _push;
            }
            set
            {
                _push = value;
            }
        }
    }
}
