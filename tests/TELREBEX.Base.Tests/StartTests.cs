/*
 * Checks three start-up pieces of the plug-in that run without WPF: finding PluginImpl through MEF
 * by its contract name, removing repeated menu names with DistinctMenu, and building Oracle IN
 * clauses with SqlUtils.getOracleSQLIn. None of the tests touch the server or share state.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using PluginAPI;
using TELREBEX.Base.Include;
using Xunit;

namespace TELREBEX.Base.Tests
{
    public class StartTests
    {
        [Fact]
        public void ThePlugInIsFoundThroughMefByItsExportName()
        {
            // MainWindow asks its catalog of this assembly the same way (WPF types cannot be loaded here).
            var container = new CompositionContainer(new TypeCatalog(typeof(PluginImpl)));

            // Single throws unless exactly one export matches the "IPlugin" contract, so a missing
            // or doubled export fails here.
            Assert.IsType<PluginImpl>(container.GetExportedValues<IPlugin>("IPlugin").Single());
        }

        [Fact]
        public void DistinctMenuKeepsTheFirstOfEachNameInOrder()
        {
            var menu = new Menu { Items = new List<Menu> { new Menu { Name = "A", Runner = new Runner { Link = "1" } }, new Menu { Name = "B" }, new Menu { Name = "A", Runner = new Runner { Link = "2" } }, new Menu { Name = "C" } } };

            // The second "A" (Link "2") is dropped, so three items remain and the first "A" keeps
            // Link "1".
            var result = new PluginImpl().DistinctMenu(menu);

            Assert.Equal(new[] { "A", "B", "C" }, result.Items.Select(m => m.Name));
            Assert.Equal("1", result.Items[0].Runner.Link);
        }

        [Fact]
        public void OracleInListIsSplitIntoGroupsOf1000JoinedByOr()
        {
            var ids = Enumerable.Range(1, 2001).ToList();

            string sql = SqlUtils.getOracleSQLIn(ids, "t.id");

            var groups = sql.Split(new[] { " or " }, System.StringSplitOptions.None);
            // The 2001 ids make groups 1-1000, 1001-2000 and 2001, so splitting on " or " gives
            // three parts, each ending in a space.
            Assert.Equal(3, groups.Length);
            Assert.StartsWith("t.id in (1,2,", groups[0]);
            Assert.EndsWith(",1000) ", groups[0]);
            Assert.Equal("t.id in (2001) ", groups[2]);
            // An empty list yields no clause at all.
            Assert.Equal("", SqlUtils.getOracleSQLIn(new List<int>(), "t.id"));
        }
    }
}
