/*
 * Internal holder of three visibility names as static strings, which callers can still reassign
 * because they are not constants.
 */
namespace TELREBEX.Base.Models
{
    class VisibilityModel
    {
        public static string VISIBLE = "Visible";//可视的

        public static string COLLAPSED = "Collapsed";//不可见并不占用布局空间

        public static string HIDDEN = "Hidden";//不可见但是占用布局空间

    }
}
