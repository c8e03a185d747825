/*
 * Connection state and host reachability checks; ConnectionStateChanged is a settable delegate
 * property, not an event, so assigning it replaces any existing handlers.
 */
using System;

namespace Ixrono.MvvmcrossEx.Plugins
{
    public interface IConnectivityPlugin
    {
        bool IsConnected { get; }

        EventHandler<bool> ConnectionStateChanged { get; set; }

        void Register();

        void Unregister();

        bool Ping(string hostNameOrAddress);

        bool IsAlive(string hostNameOrAddress, int port = 443);
    }
}
