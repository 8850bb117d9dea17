// Stand-in for Unity's web requests: a real HTTP GET through HttpClient. The setting
// WEB_REQUEST_BASE_URL, when set, replaces the URL's scheme, host and port (the path is kept),
// so that runs and tests reach a server on this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private string url;
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string url)
        {
            var baseUrl = Environment.GetEnvironmentVariable("WEB_REQUEST_BASE_URL");
            if (!string.IsNullOrEmpty(baseUrl))
                url = new Uri(new Uri(baseUrl), new Uri(url).PathAndQuery).ToString();
            return new UnityWebRequest { url = url };
        }

        // Nothing native is held here: Send releases the response itself.
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { Task = Send() };

        private async Task Send()
        {
            try
            {
                using var response = await client.GetAsync(url);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                    result = Result.Success;
                else
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
