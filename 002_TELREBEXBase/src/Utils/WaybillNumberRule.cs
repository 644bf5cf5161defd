/*
 * Derives a return number from a waybill number by its length.
 */
namespace TELREBEX.Base.Utils
{
    public class WaybillNumberRule
    {
        /// <summary>
        /// 若面单号为34位，则返回第8个字符之后的字符串作为返回单号
        /// 否则返回空字符串
        /// </summary>
        /// <returns></returns>
        public static string ReturnNo(string WaybillNumber)
        {
            int WaybillNumberLength = 34;
            string returnStr = "";
            if (WaybillNumber.Length == WaybillNumberLength)
            {
                // Substring(8) drops indices 0 to 7, so a 34-character number yields its last 26
                // characters.
                returnStr = WaybillNumber.Substring(8);
            }
            return returnStr;
        }
    }
}
