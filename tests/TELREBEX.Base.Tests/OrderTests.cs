using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Common.Utils;
using Newtonsoft.Json;
using NPOI.XSSF.UserModel;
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
        }

        [Fact]
        public void OrderStatusChosenByItsNameIsPostedAsItsCode()
        {
            Server.Execute("delete from t_rest_call where path = ?", "/tracking/addByOrderStatus");
            string name = Language.Get("Lang.Status.Order.30");

            // As OrderDetailWindowViewModel's UpdateOrderStatusCommand does with the chosen name.
            int? status = new OrderStatus().ProvideValue().Where(i => name.Equals(i.Name)).Select(i => i.Value).First();
            var result = DataRequest.Post<int?>("/tracking/addByOrderStatus", JsonConvert.SerializeObject(new { orderId = 7001L, orderStatus = status }));

            Assert.Equal("success", result.Status);
            Assert.Equal("{\"orderId\":7001,\"orderStatus\":30}",
                DataRequest.QueryOne<string>("select request_body from t_rest_call where path = ?", new object[] { "/tracking/addByOrderStatus" }));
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

        [Fact]
        public void SupplierListImportReadsTheTemplateColumnsByTheirHeaders()
        {
            string file = Path.Combine(Path.GetTempPath(), "supplier-list-7000.xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet();
            var header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue(Language.Get("Lang.BoxNum"));
            header.CreateCell(1).SetCellValue(Language.Get("Lang.WaybillNumber/TransportNumber"));
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue("B7001");
            row.CreateCell(1).SetCellValue("W7001");
            sheet.CreateRow(2).CreateCell(0).SetCellValue("B7002");
            using (var stream = File.Create(file))
            {
                book.Write(stream);
            }

            // The header map of SupplierListPageViewModel.Import.
            var map = new Dictionary<string, string>
            {
                { Language.Get("Lang.WaybillNumber/TransportNumber"), "waybillNum" },
                { Language.Get("Lang.BoxNum"), "BoxNum" },
                { Language.Get("Lang.Weight2"), "Weight" }
            };
            DataTable table = ExcelHelper.ExcelToTable(file, map, "");

            Assert.Equal("W7001", table.Rows[0]["waybillNum"]);
            Assert.Equal("B7001", table.Rows[0]["BoxNum"]);
            Assert.Equal("", table.Rows[0]["Weight"]);
            // an empty waybill cell reaches the import's "waybill number required" check
            Assert.Equal("", Converter.Convert<string>(table.Rows[1]["waybillNum"]));
        }
    }
}
