using System.Data;
using System.Linq;
using TELREBEX.Base.Data;
using TELREBEX.Base.Utils;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// The cost and service-provider finance screens: the parts of their jobs that run without WPF.
    /// </summary>
    public class CostTests
    {
        [Fact]
        public void CostPagesFilterOnTheActiveProductChannelsById()
        {
            // the channel box of both cost pages: its Id is the ModelId the query compares with p.id / express_id
            Server.Execute("delete from t_product_channel where id between 9000 and 9999");
            Server.Execute("insert into t_product_channel (id, code, name, status) values (9001, 'C1', 'Sea', 1), (9002, 'C2', 'Old', 0)");

            var channels = new ExpressProduct().ProvideValue().Where(c => c.Id >= 9000 && c.Id < 10000).ToList();

            Assert.Equal(new int?[] { 9001 }, channels.Select(c => c.Id));
            Assert.Equal("Sea", channels[0].Name);
        }

        [Fact]
        public void ProviderBoxesListTheServiceProvidersInPinyinOrder()
        {
            // the service provider box of the bill, payment and refund pages and their windows (ID/NAME)
            Server.Execute("delete from t_service_provider where id between 9000 and 9999");
            Server.Execute("insert into t_service_provider (id, name, status) values (9001, ?, 1), (9002, ?, 1)", "顺丰", "德邦");

            var names = DataProvider.LoadServiceProvider().Rows.Cast<DataRow>().Where(r => (decimal)r["ID"] >= 9000 && (decimal)r["ID"] < 10000).Select(r => r["NAME"]);

            Assert.Equal(new[] { "德邦", "顺丰" }, names);
        }

        [Fact]
        public void BillCurrenciesCarryTheirExchangeRate()
        {
            // the currency box of the bill and bill-sheet windows
            Server.Execute("delete from t_currency where name like 'C9%'");
            Server.Execute("insert into t_currency (name, exchange_rate) values ('C9001', 7.1)");

            var currency = new Currency().ProvideValue().Single(c => c.Name == "C9001");

            Assert.Equal(7.1m, currency.ExchangeRate);
        }

        [Fact]
        public void AreaSettingMarksUnknownDestinationsAndSearchesTheWholeList()
        {
            Server.Execute("delete from t_area where price_id = 9001");
            Server.Execute("delete from t_country where id between 9000 and 9999");
            Server.Execute("insert into t_country (id, status, code, cname) values (9001, 1, 'XQ', ?)", "新区");
            Server.Execute("insert into t_area (area_id, price_id, name) values (1, 9001, ?), (2, 9001, ?)", "新区", "火星");
            var type = typeof(DataProvider).Assembly.GetType("TELREBEX.Base.ViewModels.FC.SupplierCostAreaSettingViewModel");
            var vm = System.Activator.CreateInstance(type, true);
            type.GetProperty("Id").SetValue(vm, 9001);
            System.Func<DataTable> data = () => (DataTable)type.GetProperty("Data").GetValue(vm);

            type.GetMethod("Query").Invoke(vm, null);
            Assert.Equal(new[] { 1m, 0m }, data().Rows.Cast<DataRow>().OrderBy(r => r["AREA_ID"]).Select(r => (decimal)r["IS_VALID"]));

            // a shorter search text finds again what a longer one left out
            type.GetMethod("Search").Invoke(vm, new object[] { "新区x" });
            type.GetMethod("Search").Invoke(vm, new object[] { "新" });
            Assert.Equal(1, data().Rows.Count);
        }

        [Fact]
        public void RefundSearchTakesTheReturnNumberOfA34CharacterWaybill()
        {
            // each line of the refund page's number boxes is replaced by its return number when there is one
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXYZ", WaybillNumberRule.ReturnNo("12345678ABCDEFGHIJKLMNOPQRSTUVWXYZ"));
            Assert.Equal("", WaybillNumberRule.ReturnNo("JNTF123456789"));
        }
    }
}
