using System;
using System.Linq;
using System.Windows;

namespace Common
{
    public static class UserPermition
    {
        /// <summary>
        /// True when code is one of the comma-separated permission codes the host put in
        /// Application.Current.Properties["Permission"]; exact, case-sensitive match.
        /// </summary>
        public static bool HasPermition(string code)
        {
            return Convert.ToString(Application.Current.Properties["Permission"]).Split(',').Contains(code);
        }
    }
}
