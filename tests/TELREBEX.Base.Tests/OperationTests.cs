using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// The operation screens (check, weighing, bagging): the parts of their jobs that run without WPF.
    /// </summary>
    public class OperationTests
    {
        [Fact]
        public void ScannedCommandCodesPickTheBaggingActions()
        {
            // the bagging page compares the result with (int)ScanKeyCode.X (the check and weighing pages with 1 and 3);
            // the codes are the defaults of the saved ScanKeyCode settings
            Assert.Equal(ScanKeyCode.SAVE, ScanKeyCodeUtils.AnalysisScanKeycode(" save"));
            Assert.Equal(ScanKeyCode.PRINTLABEL, ScanKeyCodeUtils.AnalysisScanKeycode("PRINT"));
            Assert.Equal(ScanKeyCode.BAGGIN, ScanKeyCodeUtils.AnalysisScanKeycode("Confirm"));
            Assert.Equal(ScanKeyCode.PUSH, ScanKeyCodeUtils.AnalysisScanKeycode("push "));
            Assert.Null(ScanKeyCodeUtils.AnalysisScanKeycode("JNTF123456789-1"));
        }

        [Fact]
        public void AutoAddOrderDestinationsAreTheCountriesInPinyinOrder()
        {
            Server.Execute("delete from t_country where id between 6000 and 6999");
            Server.Execute("insert into t_country (id, code, cname, ename) values (6001, 'US', ?, 'United States'), (6002, 'DE', ?, 'Germany'), (6003, 'GB', ?, 'United Kingdom')", "美国", "德国", "英国");

            var des = new Destination().ProvideValue().Where(d => d.Id >= 6000 && d.Id < 7000).ToList();

            Assert.Equal(new[] { "DE", "US", "GB" }, des.Select(d => d.Code));
            Assert.Equal("Germany", des[0].Ename);
        }

        [Fact]
        public void BaggingAddsAScannedBoxWithoutWeightToTheBagsQueriedBoxes()
        {
            Server.Execute("delete from t_package where id between 6000 and 6999");
            Server.Execute("insert into t_package (id, order_id, weight, boxes) values (6001, 6001, 1.5, 'B1')");
            // the box scan of BaggingOffPageViewModel: its queried boxes, then the new box with no size yet
            var type = typeof(DataProvider).Assembly.GetType("TELREBEX.Base.ViewModels.Operate.BaggingOffPageViewModel");
            var vm = FormatterServices.GetUninitializedObject(type);
            Invoke(vm, "QueryIsScanBoxNum", 6001L);
            Invoke(vm, "AddDataTable", null, null, "W6001", 6001L, "P1", "B2", null, null, null, null, "");

            var boxes = (DataTable)type.GetProperty("DataTable").GetValue(vm);
            Assert.Equal(new object[] { 1.5m, DBNull.Value }, boxes.Rows.Cast<DataRow>().Select(r => r["WEIGHT"]));
        }

        private static void Invoke(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }
}
