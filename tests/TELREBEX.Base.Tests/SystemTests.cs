/*
 * Runs the non-WPF parts of the system screens. The permission test works in memory: it loads a
 * permission map, then builds the tree from it. The schedule test seeds the configuration table on
 * the server before loading.
 */
using System.Data;
using System.Linq;
using TELREBEX.Base.Include;
using TELREBEX.Base.Utils;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// The basic data and system screens: the parts of their jobs that run without WPF.
    /// </summary>
    public class SystemTests
    {
        [Fact]
        public void RolePermissionTreeTicksTheCodesTheRoleHolds()
        {
            // The map has to be loaded before GetAllpermissionDic2 runs, because the tree is built
            // from it; here there is one group, Country, with two codes.
            PermissionListUtil.InitPermissionListMap2("{\"Country\":[{\"Name\":\"Add\",\"Code\":\"AddCountry\"},{\"Name\":\"Delete\",\"Code\":\"DeleteCountry\"}]}");

            var tree = PermissionListUtil.GetAllpermissionDic2("DeleteCountry,Q_Client");

            var basis = tree[0].ChildrenData.Single();
            Assert.Equal("Country", basis.Name);
            // The role holds DeleteCountry but not AddCountry, so the ticks follow the map's
            // order: false, true.
            Assert.Equal(new[] { false, true }, basis.PermissionListData.Select(p => p.IsSelected));
            var restrictive = tree[1].ChildrenData.Single().PermissionListData;
            Assert.Equal(new[] { "Q_Client" }, restrictive.Where(p => p.IsSelected).Select(p => p.Code));
        }

        [Fact]
        public void ScheduleListsTheJobEntriesOfTheConfiguration()
        {
            // Clearing the test's keys first lets a rerun start from the same rows.
            Server.Execute("delete from t_config where key like 'JOB.SYS%' or key = 'SYS.NOJOB'");
            Server.Execute("insert into t_config (key, value) values ('JOB.SYS1', '0 0 1 * * ?'), ('SYS.NOJOB', 'x')");

            var keys = DataProvider.LoadSchedule().Rows.Cast<DataRow>().Select(r => (string)r["KEY"]).ToList();

            Assert.Contains("JOB.SYS1", keys);
            // SYS.NOJOB lacks the JOB. prefix, so it is left out even though it sits in the same
            // table.
            Assert.DoesNotContain("SYS.NOJOB", keys);
        }
    }
}
