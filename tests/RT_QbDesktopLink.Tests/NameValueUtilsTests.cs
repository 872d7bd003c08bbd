using System.Collections.Specialized;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    public class NameValueUtilsTests
    {
        [Fact]
        public void GetValue_WithCleanup_TurnsEscapedAmpersandsIntoPlainOnes()
        {
            var nvc = new NameValueCollection { { "Name", "Smith &amp;amp; Sons" } };
            Assert.Equal("Smith & Sons", NameValueUtils.GetValue_WithCleanup(nvc, "Name"));
            Assert.Equal(string.Empty, NameValueUtils.GetValue(nvc, "Missing"));
        }
    }
}
