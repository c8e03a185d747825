/*
 * Tells whether the device has any network interface up and whether a given host can be reached,
 * using the .NET network information and socket classes. Availability changes reach
 * ConnectionStateChanged only between Register and Unregister. Ping and IsAlive block the caller
 * for up to three seconds each.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Ixrono.MvvmcrossEx.Plugins.Droid
{
    /// <summary>
    /// The device's network: whether it is up, and whether a host answers a ping or a connection.
    /// </summary>
    public class ConnectivityPlugin : IConnectivityPlugin
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// This is a property, not an event, so assigning with = replaces any handler already set.
        /// </summary>
        public EventHandler<bool> ConnectionStateChanged { get; set; }

        public void Register()
        {
            // Calling Register twice subscribes twice, so each change is raised twice until
            // Unregister has also run twice.
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        public void Unregister()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            ConnectionStateChanged?.Invoke(this, e.IsAvailable);
        }

        public bool Ping(string hostNameOrAddress)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // The timeout is 3000 ms; a timeout or any other non-success status gives
                    // false, as does a PingException, for example when the name cannot be
                    // resolved.
                    return ping.Send(hostNameOrAddress, 3000).Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
        }

        public bool IsAlive(string hostNameOrAddress, int port = 443)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    // Wait gives false if the connection has not completed within 3000 ms, and the
                    // using block then disposes the client. A refused connection surfaces from
                    // Wait as an AggregateException, which is caught below.
                    return client.ConnectAsync(hostNameOrAddress, port).Wait(3000) && client.Connected;
                }
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }
}
