using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.MvvmcrossEx.Core.Models;
using Ixrono.MvvmcrossEx.Models;
using Newtonsoft.Json;

namespace Ixrono.MvvmcrossEx.Core.Services
{
    /// <summary>
    /// The wire contract: a route is a path under the administration's base URL
    /// ({url}/{route}, e.g. http://host/Acme/Items, http://host/Acme/Items/Count). Every call carries
    /// HTTP Basic credentials (username:password) and the header AppId. Get sends the RestParams as
    /// query string (name=value, invariant culture); Post sends the request as a JSON body; answers
    /// are JSON. DownloadData with a request POSTs it and returns the body's bytes; with a callback it
    /// GETs the route. Authenticate is a GET of the route with the given credentials. A status other
    /// than 2xx raises RestException with the status text, the body and, when the body is
    /// {"Message", "ExceptionMessage"}, that error.
    /// </summary>
    public class RestService : IRestService
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly SemaphoreSlim Callbacks = new SemaphoreSlim(1);
        private string _url;
        private string _username;
        private string _password;
        private string _appName;

        public int RequestTimeout { get; set; } = 100000;

        public void Setup(string url, string username, string password, string appName)
        {
            _url = url;
            _username = username;
            _password = password;
            _appName = appName;
        }

        public async Task Authenticate(string url, string route, string username, string password, string appName)
        {
            await Send(HttpMethod.Get, Combine(url, route), null, username, password, appName);
        }

        public async Task Get(string route, List<RestParam> parameters = null)
        {
            await Send(HttpMethod.Get, Uri(route, parameters), null);
        }

        public async Task<T> Get<T>(string route, List<RestParam> parameters = null)
        {
            return Deserialize<T>(await Send(HttpMethod.Get, Uri(route, parameters), null));
        }

        public async Task Post(string route, object request)
        {
            await Send(HttpMethod.Post, Uri(route), request);
        }

        public async Task<TResponse> Post<TResponse>(string route, object request)
        {
            return Deserialize<TResponse>(await Send(HttpMethod.Post, Uri(route), request));
        }

        public async Task<byte[]> DownloadData(string route, object request)
        {
            return await Send(HttpMethod.Post, Uri(route), request);
        }

        public async Task DownloadData(string route, Func<string, DownloadResult, Task> onDownloaded)
        {
            var result = new DownloadResult();
            try
            {
                result.Result = await Send(HttpMethod.Get, Uri(route), null);
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }

            // The callbacks run one at a time, as on the app's main thread, whatever thread the download ends on:
            // callers count them without a lock.
            await Callbacks.WaitAsync();
            try
            {
                await onDownloaded(route, result);
            }
            finally
            {
                Callbacks.Release();
            }
        }

        private static string Combine(string url, string route)
        {
            return url.TrimEnd('/') + "/" + route.TrimStart('/');
        }

        private string Uri(string route, List<RestParam> parameters = null)
        {
            var uri = Combine(_url, route);
            if (parameters?.Count > 0)
            {
                uri += "?" + string.Join("&", parameters.Select(p =>
                    $"{System.Uri.EscapeDataString(p.Name)}={System.Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture) ?? string.Empty)}"));
            }

            return uri;
        }

        private static T Deserialize<T>(byte[] body)
        {
            var json = Encoding.UTF8.GetString(body);
            return string.IsNullOrWhiteSpace(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }

        private Task<byte[]> Send(HttpMethod method, string uri, object request)
        {
            return Send(method, uri, request, _username, _password, _appName);
        }

        private async Task<byte[]> Send(HttpMethod method, string uri, object request, string username, string password, string appName)
        {
            using (var message = new HttpRequestMessage(method, uri))
            using (var timeout = new CancellationTokenSource(RequestTimeout))
            {
                message.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}")));
                message.Headers.Add("AppId", appName);
                if (request != null)
                {
                    message.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                }

                HttpResponseMessage response;
                try
                {
                    response = await Client.SendAsync(message, timeout.Token);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    throw new RestException(ex.Message, ex) { StatusDescription = ex.Message };
                }

                using (response)
                {
                    var body = await response.Content.ReadAsByteArrayAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return body;
                    }

                    var content = Encoding.UTF8.GetString(body);
                    throw new RestException($"{(int)response.StatusCode} {response.ReasonPhrase}")
                    {
                        StatusDescription = response.ReasonPhrase,
                        Content = content,
                        ErrorResponse = ReadError(content)
                    };
                }
            }
        }

        private static RestErrorResponse ReadError(string content)
        {
            try
            {
                var error = JsonConvert.DeserializeObject<RestErrorResponse>(content);
                return error?.Message != null || error?.ExceptionMessage != null ? error : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
