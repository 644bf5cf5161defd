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
        public void RefundSearchTakesTheReturnNumberOfA34CharacterWaybill()
        {
            // each line of the refund page's number boxes is replaced by its return number when there is one
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXYZ", WaybillNumberRule.ReturnNo("12345678ABCDEFGHIJKLMNOPQRSTUVWXYZ"));
            Assert.Equal("", WaybillNumberRule.ReturnNo("JNTF123456789"));
        }
    }
}
