using System;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// The customer and fee screens: the parts of their jobs that run without WPF.
    /// </summary>
    public class FeeTests
    {
        [Fact]
        public void ReceivableOfAPayTypeIsFoundOncePerOrder()
        {
            // ReceivableWindow's Save/Modify ask IsExist(payType) before posting /fm/orderFee/addReceivable
            Server.Execute("delete from t_order_fee_receivable where id between 8000 and 8999");
            Server.Execute("insert into t_order_fee_receivable (id, order_id, pay_type, amount) values (8001, 8001, 1, 10)");
            var type = typeof(DataProvider).Assembly.GetType("TELREBEX.Base.ViewModels.Finance.ReceivableViewModel");
            var vm = Activator.CreateInstance(type, true);
            type.GetProperty("OrderId").SetValue(vm, 8001);

            Func<int?, bool> isExist = payType => (bool)type.GetMethod("IsExist").Invoke(vm, new object[] { payType });

            Assert.True(isExist(1));
            Assert.False(isExist(0));
            Assert.False(isExist(null));
        }

        [Fact]
        public void ReceivableShowsTheBalanceOfTheClientsPayAccount()
        {
            Server.Execute("delete from t_client_payment where client_id = 8002");
            Server.Execute("delete from t_cache_amount where pay_account = ?", "P8002");
            Server.Execute("insert into t_client_payment (client_id, pay_account) values (8002, ?)", "P8002");
            Server.Execute("insert into t_cache_amount (pay_account, amount) values (?, 12.5)", "P8002");
            var type = typeof(DataProvider).Assembly.GetType("TELREBEX.Base.ViewModels.Finance.ReceivableViewModel");
            var vm = Activator.CreateInstance(type, true);
            type.GetProperty("ClientId").SetValue(vm, 8002);

            // the main wallet's balance, asked of /fm/findPayAccount with the account the client pays from
            Assert.Equal(12.5m, type.GetMethod("GetRemainAmount").Invoke(vm, new object[] { null }));

            // picking the main wallet as pay method, with no line selected, shows that balance
            type.GetProperty("PayMethod").SetValue(vm, 0);
            type.GetMethod("PayMethodChange").Invoke(vm, null);
            Assert.Equal("12.5", type.GetProperty("RemainAmountText").GetValue(vm));
        }
    }
}
