using System.Data;
using System.Linq;
using Common.Utils;
using Newtonsoft.Json;
using TELREBEX.Base.Include;
using TELREBEX.Base.Utils;
using TELREBEX.Base.ViewModels.Sys;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// The basic data and system screens: the parts of their jobs that run without WPF (their view
    /// models show MessageBoxes, so their SQL and request bodies are run here as they send them).
    /// </summary>
    public class SystemTests
    {
        [Fact]
        public void ProductChannelsOfACountryAreListedWithoutTheClosedOnes()
        {
            Server.Execute("delete from t_product_channel where id between 10000 and 10999");
            Server.Execute("delete from t_product_channel_country where product_channel_id between 10000 and 10999");
            Server.Execute("delete from t_country where id = 10001");
            Server.Execute("insert into t_country (id, code, cname, ename) values (10001, 'XA', ?, 'X')", "甲");
            Server.Execute("insert into t_product_channel (id, code, name, status, type) values (10001, 'PC1', 'B', 1, 1), (10002, 'PC2', 'A', 0, 1), (10003, 'PC3', 'C', 1, 2)");
            Server.Execute("insert into t_product_channel_country (product_channel_id, country_id, status) values (10001, 10001, 1), (10002, 10001, 1)");

            // the page's query with its country filter and no status chosen
            var rows = DataRequest.Query(@" select p.id, p.code, p.name, p.description, p.extraction_time, p.is_charged, p.status, p.create_user,
                to_char(p.create_date,'yyyy-mm-dd hh24:mi') as create_date, p.modify_user, p.modify_date, p.type, p.DELIVERY_TYPE, p.memo
                from t_product_channel p where 1=1  and exists
                (SELECT 1 FROM T_PRODUCT_CHANNEL_COUNTRY PC LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID
                WHERE PC.STATUS=1 AND PC.PRODUCT_CHANNEL_ID=P.ID AND  C.ID  = ? ) and p.status <> 0
                order by nlssort(p.name,'NLS_SORT=SCHINESE_PINYIN_M')", new object[] { 10001 }, DataColumnUtils.IsSelectedDefaultFalse, true).Rows.Cast<DataRow>();

            Assert.Equal(new object[] { "PC1" }, rows.Select(r => r["CODE"]));
        }

        [Fact]
        public void AmazonWarehousesShowTheChineseNameOfTheirCountryCode()
        {
            Server.Execute("delete from t_amazon_warehouse where id between 10000 and 10999");
            Server.Execute("delete from t_country where id = 10002");
            Server.Execute("insert into t_country (id, code, cname, ename) values (10002, 'XB', ?, 'Y')", "乙");
            Server.Execute("insert into t_amazon_warehouse (id, code, name, country, city, status) values (10001, 'AW1', 'W1', 'XB', 'Z', 1)");

            // the page's query, filtered by the picked country code
            var row = DataRequest.Query(@"SELECT * FROM ( SELECT W.ID, W.CODE, W.NAME,
                (SELECT C.CNAME FROM T_COUNTRY C WHERE C.CODE = W.COUNTRY AND ROWNUM =1 ) AS COUNTRY,
                W.STATE, W.CITY, W.ADDRESS, W.ZIP_CODE, W.CONTACT_PERSON, W.CONTACT_PHONE, W.STATUS, W.CREATE_USER,
                TO_CHAR(W.CREATE_DATE,'YYYY-MM-DD HH24:MI') AS CREATE_DATE, W.MODIFY_USER, W.MODIFY_DATE, W.MEMO
                FROM T_AMAZON_WAREHOUSE W WHERE 1=1  and w.country like  '%' || ? ||'%'  and w.status <> 0
                ORDER BY nlssort(W.NAME,'NLS_SORT=SCHINESE_PINYIN_M')) WHERE ROWNUM <= 5000",
                new object[] { "XB" }, DataColumnUtils.IsSelectedDefaultFalse, true).Rows.Cast<DataRow>().Single();

            Assert.Equal("AW1", row["CODE"]);
            Assert.Equal("乙", row["COUNTRY"]);
        }

        [Fact]
        public void CountryAddSendsTheCountryNamedAsTheTableColumns()
        {
            Server.Execute("delete from t_rest_call where path = ?", "/country/add");

            var result = DataRequest.Post<int?>("/country/add", JsonConvert.SerializeObject(new cw<int?, string, string, string>(null, "中国", "China", "CN")));

            Assert.Equal("success", result.Status);
            var body = DataRequest.QueryOne<string>("select request_body from t_rest_call where path = ?", new object[] { "/country/add" });
            Assert.Equal("{\"id\":null,\"cname\":\"中国\",\"ename\":\"China\",\"code\":\"CN\"}", body);
        }

        [Fact]
        public void ServiceProviderBalanceDetailListsItsTransactions()
        {
            Server.Execute("delete from t_service_provider_transaction where service_provider_id between 10000 and 10999");
            Server.Execute("insert into t_service_provider_transaction (service_provider_id, amount, transfer_date, reference_no) values (10001, 300, TO_DATE('2026-03-01','yyyy-mm-dd'), 'R1'), (10001, 200, null, 'R2'), (10002, 50, null, 'R3')");

            // the detail window's query for provider 10001
            var dt = DataRequest.Query(@"SELECT t.amount, t.create_user, to_char(t.create_date,'yyyy-mm-dd hh24:mi:ss')create_date, t.memo,
                t.reference_no, t.system_account, t.other_account, to_char(t.transfer_date,'yyyy-mm-dd')transfer_date
                FROM T_SERVICE_PROVIDER_TRANSACTION t where t.service_provider_id =10001 order by t.reference_no", DataColumnUtils.IsSelectedDefaultFalse, true);

            Assert.Equal(new object[] { "R1", "R2" }, dt.Rows.Cast<DataRow>().Select(r => r["REFERENCE_NO"]));
            Assert.Equal("2026-03-01", dt.Rows[0]["TRANSFER_DATE"]);
            // the window's PreChage is this sum
            Assert.Equal(500m, dt.Compute("sum(amount)", "true"));
        }

        [Fact]
        public void RolePermissionTreeTicksTheCodesTheRoleHolds()
        {
            PermissionListUtil.InitPermissionListMap2("{\"Country\":[{\"Name\":\"Add\",\"Code\":\"AddCountry\"},{\"Name\":\"Delete\",\"Code\":\"DeleteCountry\"}]}");

            var tree = PermissionListUtil.GetAllpermissionDic2("DeleteCountry,Q_Client");

            var basis = tree[0].ChildrenData.Single();
            Assert.Equal("Country", basis.Name);
            Assert.Equal(new[] { false, true }, basis.PermissionListData.Select(p => p.IsSelected));
            var restrictive = tree[1].ChildrenData.Single().PermissionListData;
            Assert.Equal(new[] { "Q_Client" }, restrictive.Where(p => p.IsSelected).Select(p => p.Code));
        }

        [Fact]
        public void ScheduleListsTheJobEntriesOfTheConfiguration()
        {
            Server.Execute("delete from t_config where key like 'JOB.SYS%' or key = 'SYS.NOJOB'");
            Server.Execute("insert into t_config (key, value) values ('JOB.SYS1', '0 0 1 * * ?'), ('SYS.NOJOB', 'x')");

            var keys = DataProvider.LoadSchedule().Rows.Cast<DataRow>().Select(r => (string)r["KEY"]).ToList();

            Assert.Contains("JOB.SYS1", keys);
            Assert.DoesNotContain("SYS.NOJOB", keys);
        }
    }
}
