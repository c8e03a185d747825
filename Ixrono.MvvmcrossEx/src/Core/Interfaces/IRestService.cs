using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixrono.MvvmcrossEx.Core.Models;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.MvvmcrossEx.Core.Interfaces
{
    /// <summary>
    /// JSON over HTTP to the administration's base URL; see RestService for the wire contract.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Milliseconds a call may take.
        /// </summary>
        int RequestTimeout { get; set; }

        void Setup(string url, string username, string password, string appName);
        Task Authenticate(string url, string route, string username, string password, string appName);
        Task Get(string route, List<RestParam> parameters = null);
        Task<T> Get<T>(string route, List<RestParam> parameters = null);
        Task Post(string route, object request);
        Task<TResponse> Post<TResponse>(string route, object request);
        Task<byte[]> DownloadData(string route, object request);
        Task DownloadData(string route, Func<string, DownloadResult, Task> onDownloaded);
    }
}
