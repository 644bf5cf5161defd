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
        public void LanguageListOffersBothCulturesWithTheirCaptions()
        {
            var list = new LanguageType().ProvideValue();

            Assert.Equal(new[] { "zh-cn", "en-us" }, list.Select(e => e.Value));
            Assert.Equal(new[] { "Chinese", "English" }, list.Select(e => e.Name));
        }

        [Fact]
        public void OptionalListPutsTheNoneEntryFirst()
        {
            var list = new Chargeback { Optional = true }.ProvideValue();

            Assert.Equal(new int?[] { null, 1, 0 }, list.Select(e => e.Value).ToArray());
            Assert.Equal("None", list[0].Name);
            Assert.Equal(2, new Chargeback().ProvideValue().Count);
        }

        [Fact]
        public void TextArgumentsThatAreKeysAreTranslated()
        {
            Assert.Equal("Not exist Service provider number", Language.Get("Lang.Alert.NotExist", "Lang.ServiceProviderNumber"));
            Assert.Equal("Not exist 42", Language.Get("Lang.Alert.NotExist", "42"));
            Assert.Equal("Lang.No.Such.Key", Language.Get("Lang.No.Such.Key"));
        }
    }
}
