/*
 * Checks how the typed administration field splits: a full URL gives its prefix as server URL and
 * its last segment as name; otherwise the URL is empty and the trimmed text, slash included, is
 * the name.
 */
using Ixrono.App4Sales.Client.Core.Extensions;
using Xunit;

namespace App4Sales.Tests
{
    public class LoginRulesTests
    {
        [Theory]
        [InlineData(" Acme ", "", "Acme")]
        [InlineData("https://host:8443/api/Acme", "https://host:8443/api/", "Acme")]
        [InlineData("ACC/Acme", "", "ACC/Acme")]
        public void TheAdministrationFieldSplitsIntoServerUrlAndName(string typed, string url, string name)
        {
            Assert.Equal(url, typed.GetUrlFromAdministrationName());
            Assert.Equal(name, typed.GetNameFromAdministrationName());
        }
    }
}
