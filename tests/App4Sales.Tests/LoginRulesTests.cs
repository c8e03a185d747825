using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Services;
using Xunit;

namespace App4Sales.Tests
{
    [Collection("Server")]
    public class LoginRulesTests
    {
        private readonly ServerFixture _server;

        public LoginRulesTests(ServerFixture server)
        {
            _server = server;
        }

        [Theory]
        [InlineData("Acme", "", "Acme")]
        [InlineData(" Acme ", "", "Acme")]
        [InlineData("https://host:8443/api/Acme", "https://host:8443/api/", "Acme")]
        [InlineData("HTTP://127.0.0.1:5080/Demo", "HTTP://127.0.0.1:5080/", "Demo")]
        [InlineData("ACC/Acme", "", "ACC/Acme")]
        public void TheAdministrationFieldSplitsIntoServerUrlAndName(string typed, string url, string name)
        {
            Assert.Equal(url, typed.GetUrlFromAdministrationName());
            Assert.Equal(name, typed.GetNameFromAdministrationName());
        }

        [Fact]
        public async Task TheServerAcceptsItsUserAndRefusesAWrongPasswordWithItsOwnMessage()
        {
            var rest = new RestService();
            await rest.Authenticate(_server.Url, Routes.Authenticate, "rep", "secret", "App4Sales");

            var refused = await Assert.ThrowsAsync<RestException>(() => rest.Authenticate(_server.Url, Routes.Authenticate, "rep", "wrong", "App4Sales"));
            Assert.Equal("Invalid username or password", refused.GetErrorMessage());
        }
    }
}
