using System.Linq;
using TELREBEX.Base.Data;
using Xunit;

namespace TELREBEX.Base.Tests
{
    /// <summary>
    /// The plug-in's own lists and texts, resting on Common's markup extensions and language resource.
    /// </summary>
    public class CommonTests
    {
        [Fact]
        public void OptionalListPutsTheNoneEntryFirst()
        {
            var list = new Chargeback { Optional = true }.ProvideValue();

            Assert.Equal(new int?[] { null, 1, 0 }, list.Select(e => e.Value).ToArray());
            Assert.Equal("None", list[0].Name);
            Assert.Equal(2, new Chargeback().ProvideValue().Count);
        }
    }
}
