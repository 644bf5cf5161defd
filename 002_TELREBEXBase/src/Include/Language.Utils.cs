/*
 * Gathers unrelated helpers: a static DataRequest slot, NumberLabel, a Label whose NumberType
 * steps through a fixed cycle on mouse-up, and SqlUtils, which builds Oracle SQL text. The SQL
 * methods split long IN lists into chunks of at most 1000 joined with OR, build a parameterised
 * prefix LIKE chain, and wrap a query for rownum paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common;
using Common.Models;
using Common.Config;

namespace TELREBEX.Base.Include
{
    public class DataAccess
    {
        /// <summary>
        /// Static and settable, so one value is shared by every user of DataAccess.
        /// </summary>
        public static Common.DataRequest DataRequest { get; set; }
    }

    public partial class NumberLabel : System.Windows.Controls.Label
    {
        public NumberLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is NumberType.Default as an int, so the first click moves the label to
        /// Value.
        /// </summary>
        public static readonly DependencyProperty NumberTypeProperty =
            DependencyProperty.Register("NumberType", typeof(int), typeof(NumberLabel), new PropertyMetadata(ConvertCommon.ToInt32(Enum.NumberType.Default)));

        /// <summary>
        /// 类型
        /// </summary>
        public int NumberType
        {
            get { return (int)GetValue(NumberTypeProperty); }
            set { SetValue(NumberTypeProperty,value); }
        }

        /// <summary>
        /// 点击时切换显示类型 0->1->2->3->4
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseUp(object sender = null, System.Windows.Input.MouseButtonEventArgs e = null)
        {
            // The order is Value, Code, NumberCode, CodeNumber, Default, then back to Value; a
            // number outside these five is left unchanged.
            if (NumberType == (int)Enum.NumberType.Value)
            {
                NumberType = (int)Enum.NumberType.Code;
            }
            else if (NumberType == (int)Enum.NumberType.Code)
            {
                NumberType = (int)Enum.NumberType.NumberCode;
            }
            else if (NumberType == (int)Enum.NumberType.NumberCode)
            {
                NumberType = (int)Enum.NumberType.CodeNumber;
            }
            else if (NumberType == (int)Enum.NumberType.CodeNumber)
            {
                NumberType = (int)Enum.NumberType.Default;
            }
            else if (NumberType == (int)Enum.NumberType.Default)
            {
                NumberType = (int)Enum.NumberType.Value;
            }
        }
    }

    public class SqlUtils
    {
        /// <summary>
        /// Chunks of 1000 keep each IN list within Oracle's 1000-expression limit. For 2500 ids,
        /// 2500 % 1000 is 500, so subCount is 3 and the ranges are 0–1000, 1000–2000 and 2000–2500,
        /// joined by " or " with no outer parentheses. An empty list gives an empty string.
        /// </summary>
        public static string getOracleSQLIn(List<int> ids, string field)
        {
            int size = 1000;
            int totalSize = ids.Count;
            int subCount = totalSize % size;
            if (subCount == 0)
            {
                subCount = totalSize / size;
            }
            else
            {
                subCount = (totalSize / size) + 1;
            }
            string sql = "";
            for (int i = 0; i < subCount; i++)
            {
                int start = i * size;
                int end = Math.Min(start + size, totalSize);
                var list = string.Join(",", ids.GetRange(start, end - start).ToArray());
                if (i != 0)
                {
                    sql += " or ";
                }
                sql += field + " in (" + list + ") ";
            }
            return sql;
        }

        /// <summary>
        /// For two terms this yields, apart from line breaks, "( f like ? || '%' or f like ? || '%'
        /// )", adding one parameter per term in list order; an empty list returns an empty string
        /// and adds nothing.
        /// </summary>
        internal static object getOracleSQLLike(List<string> list, string field, List<object> parameters)
        {
            string condition = "";
            for (int i = 0, n = list.Count; i < n; i++)
            {
                if (i == 0)
                {
                    condition = condition + " \n(\n " + field + "\n like ";
                }
                else
                {
                    condition = condition + field + "\n like ";
                }
                // Each term is bound as the next parameter, so the caller adds the condition to
                // its SQL in the order it adds its parameters. The trailing % makes each term a
                // prefix match.
                parameters.Add(list[i]);
                condition = condition + "? || '%'";
                if (i != n - 1)
                {
                    condition += " \n or \n ";
                }
                else
                {
                    condition += " )";
                }
            }
            return condition;
        }

        /// <summary>
        /// Each value is mapped from null to empty and has its single quotes doubled before
        /// joining, so ["a", "O'B"] yields f in ('a','O''B'). Chunking and the empty-list result
        /// match the int overload.
        /// </summary>
        internal static object getOracleSQLIn(List<string> list, string field)
        {
            int size = 1000;
            int totalSize = list.Count;
            int subCount = totalSize % size;
            if (subCount == 0)
            {
                subCount = totalSize / size;
            }
            else
            {
                subCount = (totalSize / size) + 1;
            }
            string sql = "";

            for (int i = 0; i < subCount; i++)
            {
                int start = i * size;
                int end = Math.Min(start + size, totalSize);
                var tempList = string.Join("','", list.GetRange(start, end - start).Select(item => (item ?? "").Replace("'", "''")).ToArray());
                if (i != 0)
                {
                    sql += " or ";
                }
                sql += field + " in ('" + tempList + "') ";
            }
            return sql;
        }

        /// <summary>
        /// 以下是oracle才有的方法，把一个SQL转化为可以直接查询第几条数据到第几条数据的SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="rowsStart"></param>
        /// <param name="rowsEnd"></param>
        /// <returns></returns>
        public static string ConvertSql(String sql, Int32 rowsStart, Int32 rowsEnd)
        {
            // rowsStart becomes the upper rownum bound and rowsEnd the lower RN bound, so
            // ConvertSql(q, 20, 10) returns rows 11 to 20 of q.
            return String.Format("select * from (select i.*, rownum rn from ({0}) i where rownum <= {1}) where RN >{2}", sql, rowsStart, rowsEnd);
        }
    }

}
