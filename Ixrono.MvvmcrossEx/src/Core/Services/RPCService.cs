/*
 * Keeps one SignalR hub connection through which the server invokes a callback with a command name
 * and arguments. Start builds and opens the connection with automatic reconnect; Stop detaches it
 * and starts its disposal.
 */
using System;
using System.Threading.Tasks;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Microsoft.AspNetCore.SignalR.Client;

namespace Ixrono.MvvmcrossEx.Core.Services
{
    /// <summary>
    /// A SignalR connection to {url}/{hubName}?username={username}; the server calls
    /// ExecuteCommand(command, parameters) on it.
    /// </summary>
    public class RPCService : IRPCService
    {
        private HubConnection _connection;

        public async Task Start(string hubName, string url, string username, Action<string, object[]> executeCommand)
        {
            var connection = new HubConnectionBuilder()
                .WithUrl($"{url.TrimEnd('/')}/{hubName}?username={Uri.EscapeDataString(username ?? string.Empty)}")
                .WithAutomaticReconnect()
                .Build();
            // The handler is attached before StartAsync so that calls arriving right after
            // connecting are received.
            connection.On<string, object[]>("ExecuteCommand", executeCommand);
            // The field is set before the connection starts, so Stop can reach a connection that
            // is still connecting.
            _connection = connection;
            await connection.StartAsync();
        }

        public void Stop()
        {
            var connection = _connection;
            _connection = null;
            // DisposeAsync is not awaited, so Stop returns before the connection has finished
            // closing.
            connection?.DisposeAsync();
        }
    }
}
