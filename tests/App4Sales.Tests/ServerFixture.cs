using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace App4Sales.Tests
{
    /// <summary>
    /// The server stand-in, run in this process on a free loopback port; Url is its administration Demo.
    /// </summary>
    public class ServerFixture
    {
        private static readonly Lazy<string> Root = new Lazy<string>(Start);

        public string Url => Root.Value + "/Demo";

        private static string Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var root = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            new Thread(() => typeof(Server.Data).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--urls", root, "--Logging:LogLevel:Default=Warning" } })) { IsBackground = true }.Start();
            using (var client = new HttpClient())
            {
                for (var i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetAsync(root + "/Demo/Authenticate").Wait();
                        return root;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            throw new InvalidOperationException("The server stand-in did not start");
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
