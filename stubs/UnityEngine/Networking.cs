// Stand-in for UnityEngine.Networking.UnityWebRequest (no rendering): SendWebRequest starts a real HTTP
// request with HttpClient and returns an AsyncOperation that a coroutine can yield on; the result,
// error and downloaded text read as Unity reports them.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);

        public void Dispose()
        {
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        private static readonly HttpClient s_Client = new HttpClient();
        private readonly HttpRequestMessage m_Message = new HttpRequestMessage();
        private UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url, string method = "GET")
        {
            this.url = url;
            this.method = method;
            // Unlike Unity, whose constructor taking a url and method attaches no DownloadHandler,
            // this stub always attaches one, so text can be read after any request made this way.
            downloadHandler = new DownloadHandler();
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s ?? string.Empty);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again.");
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Message.Method = new HttpMethod(method);
            Task.Run(Run);
            return m_Operation;
        }

        private async Task Run()
        {
            try
            {
                m_Message.RequestUri = new Uri(url);
                using (var cts = new System.Threading.CancellationTokenSource(100_000))
                using (HttpResponseMessage response = await s_Client.SendAsync(m_Message, cts.Token))
                {
                    responseCode = (long)response.StatusCode;
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    if (downloadHandler != null)
                        downloadHandler.m_Data = body;
                    if (responseCode >= 400)
                    {
                        error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                        result = Result.ProtocolError;
                    }
                    else
                    {
                        result = Result.Success;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException)
            {
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
                result = Result.ConnectionError;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
            m_Operation.isDone = true;
        }

        public void Dispose() => m_Message.Dispose();
    }
}
