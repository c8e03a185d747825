/*
 * Runs the server's entry point inside the test process on a free loopback port and gives tests
 * its address. Lazy starts it on the first read of Url, so one server serves the whole process,
 * and the Server collection shares this fixture among its tests. Start polls until the server
 * answers, and retries on another port if the server throws or never answers.
 */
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
        /// <summary>
        /// Lazy's default thread-safe mode runs Start only once, even when several tests read Url
        /// at the same time.
        /// </summary>
        private static readonly Lazy<string> Root = new Lazy<string>(Start);

        public string Url => Root.Value + "/Demo";

        /// <summary>Starts the server on a free port, and on another if that one was taken before the server bound it.</summary>
        private static string Start()
        {
            for (var attempt = 0; attempt < 3; attempt++)
            {
                // Port 0 makes the OS pick a free port, which is released again so the server can
                // bind it.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var root = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
                listener.Stop();
                var failed = false;
                new Thread(() =>
                {
                    try
                    {
                        typeof(Server.Data).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--urls", root, "--Logging:LogLevel:Default=Warning" } });
                    }
                    catch (Exception)
                    {
                        failed = true;
                    }
                }) { IsBackground = true }.Start();
                using (var client = new HttpClient())
                {
                    // This gives about 30 seconds of polls. Any HTTP response, even an error
                    // status, counts as started, since only connection failures throw.
                    for (var i = 0; i < 300 && !failed; i++)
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
            }

            throw new InvalidOperationException("The server stand-in did not start");
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
