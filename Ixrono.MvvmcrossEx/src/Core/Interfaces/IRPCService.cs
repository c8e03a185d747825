using System;
using System.Threading.Tasks;

namespace Ixrono.MvvmcrossEx.Core.Interfaces
{
    /// <summary>
    /// The push channel from the server: commands it sends to this device.
    /// </summary>
    public interface IRPCService
    {
        Task Start(string hubName, string url, string username, Action<string, object[]> executeCommand);
        void Stop();
    }
}
