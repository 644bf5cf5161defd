/*
 * Maps a scanned command code to a number by comparing it with the saved scan key settings.
 */
using Common.Utils;
using TELREBEX.Base.Models;
using System;

namespace TELREBEX.Base.Utils
{
    public class ScanKeyCodeUtils
    {
        public static int? AnalysisScanKeycode(string keycode)
        {
            ScanKeyCode scanKeyCode = SerializeUtils.Get<ScanKeyCode>();
            if (scanKeyCode == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(keycode))
            {
                return null;
            }
            // Only the input is trimmed and uppercased, so " save " becomes "SAVE" and matches
            // only a stored code written that way.
            keycode = keycode.Trim().ToUpper();
            // Checked in order: Save gives 1, Print 2, Confirm 3, Push 4; no match or no stored
            // settings gives null.
            if (scanKeyCode.Save.Equals(keycode))
            {
                return 1;
            }
            else if (scanKeyCode.Print.Equals(keycode))
            {
                return 2;
            }
            else if (scanKeyCode.Confirm.Equals(keycode))
            {
                return 3;
            }
            else if (scanKeyCode.Push.Equals(keycode))
            {
                return 4;
            }
            return null;
        }
    }
}
