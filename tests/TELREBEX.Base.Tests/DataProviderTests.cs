/*
 * Each test clears and inserts the t_config or t_role rows it needs through Server.Execute, then
 * checks what DataProvider's loaders or DataRequest.Query return for them. Role rows are fenced to
 * ids 5000–5999 and filtered to that range when read, so other rows in the database do not change
 * the result.
 */
using System;
using System.Data;
using System.Linq;
using TELREBEX.Base.Include;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// DataProvider's lists, through DataRequest, the stand-in server and MariaDB, on rows the tests insert.
    /// </summary>
    public class DataProviderTests
    {
        [Fact]
        public void ConfigListIsSplitTrimmedWithoutBlanksAndEmptyWithoutItsRow()
        {
            Server.Execute("delete from t_config where key = ?", "ORDER_COST_TYPE");
            Assert.Equal("Name", DataProvider.LoadOrderCostType().Columns.Cast<DataColumn>().Single().ColumnName);
            Assert.Empty(DataProvider.LoadOrderCostType().Rows);

            // Splitting " Freight, Fuel,,Tax ," on commas gives " Freight", " Fuel", "", "Tax "
            // and ""; trimming and dropping the blanks leaves the three names asserted below.
            Server.Execute("insert into t_config (key, value) values (?, ?)", "ORDER_COST_TYPE", " Freight, Fuel,,Tax ,");

            Assert.Equal(new[] { "Freight", "Fuel", "Tax" }, DataProvider.LoadOrderCostType().Rows.Cast<DataRow>().Select(r => r["Name"]));
        }

        [Fact]
        public void AutoTrackRulesReadAMissingStatusAsZeroAndAreNullWithoutTheirRow()
        {
            Server.Execute("delete from t_config where key = ?", "ORDER_AUTO_TRACK");
            Assert.Null(DataProvider.LoadOrderAutoTrack());

            Server.Execute("insert into t_config (key, value) values (?, ?)", "ORDER_AUTO_TRACK",
                "[{\"action\":\"CheckIn\",\"trackingName\":\"In\",\"status\":true},{\"action\":\"Weighing\",\"trackingStatus\":\"20\"}]");

            // The first rule has no trackingStatus and is expected as 0; the second gives it as
            // the string "20"; the JSON "status" is expected back as AutoAdd, null where absent.
            var rules = DataProvider.LoadOrderAutoTrack();
            Assert.Equal(new int?[] { 0, 20 }, rules.Select(r => r.TrackingStatus));
            Assert.Equal(new bool?[] { true, null }, rules.Select(r => r.AutoAdd));
            Assert.Equal("In", rules[0].TrackingName);
        }

        [Fact]
        public void RolesAreTheActiveOnesInPinyinOrder()
        {
            Server.Execute("delete from t_role where id between 5000 and 5999");
            Server.Execute("insert into t_role (id, name, status) values (5001, ?, 1), (5002, ?, 1), (5003, ?, 0)", "张三", "李四", "王五");

            // IDs are read as decimal; the range keeps only the three roles inserted above.
            var names = DataProvider.LoadRole().Rows.Cast<DataRow>().Where(r => (decimal)r["ID"] >= 5000 && (decimal)r["ID"] < 6000).Select(r => r["NAME"]);

            // 王五 is left out by status 0; 李四 (li) sorts before 张三 (zhang) in pinyin.
            Assert.Equal(new[] { "李四", "张三" }, names);
        }

        [Fact]
        public void CopiesOfAQueryTableStoreANullAsDBNull()
        {
            // "Keep selected" shows a Clone() of the queried rows, then refreshes a line with the server's nulls
            Server.Connect();
            var table = DataRequest.Query("select 2.5 as weight from dual", new object[0]);

            foreach (var copy in new[] { table.Clone(), table.Copy() })
            {
                // Rows.Add(1m) fills the single WEIGHT column (the name comes back upper-cased),
                // so the null set next replaces a real value.
                var row = copy.Rows.Add(1m);
                row["WEIGHT"] = null;
                Assert.Equal(DBNull.Value, row["WEIGHT"]);
            }
        }
    }
}
