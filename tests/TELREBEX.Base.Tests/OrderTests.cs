using System;
using System.Data;
using System.Linq;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// The order screens' non-WPF parts (paging, order-status lookup, tracking choices, supplier-list
    /// import), through DataRequest and the stand-in server where they reach it. Rows use ids 7000-7999.
    /// </summary>
    public class OrderTests
    {
        [Fact]
        public void OrderListQueriesFetchOneBlockAfterAnother()
        {
            Server.Execute("delete from t_order where id between 7000 and 7999");
            Server.Execute("insert into t_order (id, waybill_num) values (7001, ?), (7002, ?), (7003, ?)", "W7001", "W7002", "W7003");
            string sql = "select o.id from t_order o where o.id between 7000 and 7999 order by o.id desc";

            // Query("1") sets RowsStart = PageCount, RowsEnd = 0; Query("2") moves both on by one block.
            var first = DataRequest.Query(SqlUtils.ConvertSql(sql, 2, 0), new object[0]);
            var next = DataRequest.Query(SqlUtils.ConvertSql(sql, 4, 2), new object[0]);

            Assert.Equal(new[] { 7003m, 7002m }, first.Rows.Cast<DataRow>().Select(r => (decimal)r["ID"]));
            Assert.Equal(new[] { 7001m }, next.Rows.Cast<DataRow>().Select(r => (decimal)r["ID"]));

            // the number box: each typed number is a prefix bound as a parameter, so a quote in it stays text
            var parameters = new System.Collections.Generic.List<object>();
            var getLike = typeof(SqlUtils).GetMethod("getOracleSQLLike", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var like = getLike.Invoke(null, new object[] { new System.Collections.Generic.List<string> { "W7002", "x' or 1=1 -- " }, "o.waybill_num", parameters });
            var found = DataRequest.Query("select o.id from t_order o where o.id between 7000 and 7999 and (" + like + ")", parameters.ToArray());
            Assert.Equal(new[] { 7002m }, found.Rows.Cast<DataRow>().Select(r => (decimal)r["ID"]));
        }

        [Fact]
        public void TrackChoicesStartWithNoneThenTheConfigsInPinyinOrder()
        {
            Server.Execute("delete from t_tracking_config where id between 7000 and 7999");
            Server.Execute("insert into t_tracking_config (id, code, name, alias) values (7001, ?, ?, ?), (7002, ?, ?, ?)", "T7001", "张三", "Z", "T7002", "李四", "L");

            DataTable tracks = new OrderTracks().ProvideValue();

            Assert.Equal("None", tracks.Rows[0]["NAME"]);
            Assert.Equal(DBNull.Value, tracks.Rows[0]["CODE"]);
            Assert.Equal(new[] { "T7002", "T7001" }, tracks.Rows.Cast<DataRow>().Select(r => r["CODE"] as string).Where(c => c != null && c.StartsWith("T70")));
        }
    }
}
