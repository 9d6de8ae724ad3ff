// Stand-in for UnityEngine.Networking.UnityWebRequest, its handlers and UnityWebRequestAsyncOperation (Unity engine): real HTTP (and file://) through System.Net.Http, finished on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        internal bool m_IsDone;

        // True once the whole response body has arrived (not after a network error).
        public bool isDone { get { return m_IsDone; } }

        public byte[] data { get { return GetData(); } }

        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return m_Data; }

        protected virtual string GetText()
        {
            byte[] d = GetData();
            if (d == null) return null;
            return DecodeText(d);
        }

        internal static string DecodeText(byte[] d)
        {
            // Skips a UTF-8 byte order mark.
            if (d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF) return Encoding.UTF8.GetString(d, 3, d.Length - 3);
            return Encoding.UTF8.GetString(d);
        }

        // Receives the body on the main thread when the request completes.
        internal virtual void Complete(byte[] body)
        {
            m_Data = body;
            m_IsDone = true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public abstract class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }

        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; internal set; }

        // Polled by the engine loop at the start of each frame; done once the transfer has ended.
        protected internal override bool Poll()
        {
            return webRequest.PollTransfer(true);
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
        }

        private static readonly TimeSpan FrameWait = TimeSpan.FromMilliseconds(1000.0 / 60.0);

        private static HttpClient s_Client;
        private static readonly object s_ClientLock = new object();

        // Filled by the transfer thread, read on the main thread once the task has finished.
        private sealed class Transfer
        {
            public long ResponseCode;
            public string ReasonPhrase;
            public byte[] Body;
            public string NetworkError;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public long Received;
            public long Expected = -1;
            public long Sent;
        }

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Transfer m_Transfer;
        private Task m_Task;
        private CancellationTokenSource m_Cancel;
        private UnityWebRequestAsyncOperation m_Operation;
        private bool m_Done;
        private bool m_Disposed;
        private Result m_Result = Result.InProgress;
        private string m_Error;

        public UnityWebRequest() : this(null, kHttpVerbGET, null, null) { }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET, null, null) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method ?? kHttpVerbGET;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
            disposeDownloadHandlerOnDispose = true;
            disposeUploadHandlerOnDispose = true;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public string url { get; set; }
        public string method { get; set; }
        // Seconds; 0 = no time limit.
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; }
        public bool disposeUploadHandlerOnDispose { get; set; }

        public bool isDone { get { return m_Done; } }
        public bool isNetworkError { get { return m_Result == Result.ConnectionError; } }
        public bool isHttpError { get { return m_Result == Result.ProtocolError; } }
        public string error { get { return m_Error; } }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a request header with a null value");
            if (m_Task != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            // No header name is reserved here. Unity refuses headers it sets itself, such as Host
            // or Content-Length.
            m_RequestHeaders[name] = value;
        }

        // Starts the transfer on a worker thread; the returned operation finishes on the first frame
        // after the transfer has ended (never on the frame it was sent).
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Disposed) throw new ObjectDisposedException("UnityWebRequest");
            if (m_Task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Transfer = new Transfer();
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            string requestUrl = url;
            string requestMethod = method;
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            string contentType = uploadHandler != null ? uploadHandler.contentType : null;
            var headers = new Dictionary<string, string>(m_RequestHeaders, StringComparer.OrdinalIgnoreCase);
            Transfer transfer = m_Transfer;
            CancellationToken token = m_Cancel.Token;
            bool wantsBody = downloadHandler != null;
            m_Task = Task.Run(() => Run(requestUrl, requestMethod, body, contentType, headers, wantsBody, transfer, token));
            m_Operation.Schedule(1);
            return m_Operation;
        }

        public void Abort()
        {
            if (m_Cancel != null && !m_Done) m_Cancel.Cancel();
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
            if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
        }

        // Main thread: applies a finished transfer. Returns true once done. A frame of the simulated
        // clock stands for 1/60 s, so while a transfer is running each frame gives it up to that much
        // real time; a test running frames in a tight loop then sees the network at its real pace.
        internal bool PollTransfer(bool waitFrameTime)
        {
            if (m_Done) return true;
            if (m_Task == null) return false;
            // Unlike Unity, whose requests never hold up the frame that polls them, this blocks
            // the main thread for up to FrameWait, about 16.7 ms (1000 / 60), per poll.
            if (!m_Task.IsCompleted && waitFrameTime) m_Task.Wait(FrameWait);
            if (!m_Task.IsCompleted) return false;
            Transfer t = m_Transfer;
            if (t.NetworkError != null)
            {
                m_Result = Result.ConnectionError;
                m_Error = t.NetworkError;
            }
            else
            {
                if (downloadHandler != null) downloadHandler.Complete(t.Body ?? new byte[0]);
                if (t.ResponseCode >= 400)
                {
                    m_Result = Result.ProtocolError;
                    m_Error = "HTTP/1.1 " + t.ResponseCode + " " + (t.ReasonPhrase ?? string.Empty);
                }
                else
                {
                    m_Result = Result.Success;
                }
            }
            m_Done = true;
            return true;
        }

        private static HttpClient Client
        {
            get
            {
                lock (s_ClientLock)
                {
                    if (s_Client == null)
                    {
                        s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });
                        s_Client.Timeout = Timeout.InfiniteTimeSpan;
                    }
                    return s_Client;
                }
            }
        }

        private static void Run(string requestUrl, string requestMethod, byte[] body, string contentType, Dictionary<string, string> headers,
            bool wantsBody, Transfer t, CancellationToken token)
        {
            try
            {
                Uri target;
                if (string.IsNullOrEmpty(requestUrl) || !Uri.TryCreate(requestUrl, UriKind.Absolute, out target))
                {
                    t.NetworkError = "Cannot resolve destination host";
                    return;
                }
                if (target.IsFile)
                {
                    RunFile(target, t);
                    return;
                }
                if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
                {
                    t.NetworkError = "Unsupported Protocol";
                    return;
                }
                using (var message = new HttpRequestMessage(new HttpMethod(requestMethod), target))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType)) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var kv in headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                        {
                            if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                            message.Content.Headers.Remove(kv.Key);
                            message.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    }
                    using (HttpResponseMessage response = Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).GetAwaiter().GetResult())
                    {
                        Interlocked.Exchange(ref t.Sent, body == null ? 0 : body.Length);
                        t.ResponseCode = (long)response.StatusCode;
                        t.ReasonPhrase = response.ReasonPhrase;
                        foreach (var h in response.Headers) t.Headers[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers) t.Headers[h.Key] = string.Join(", ", h.Value);
                        long? length = response.Content.Headers.ContentLength;
                        if (length.HasValue) Interlocked.Exchange(ref t.Expected, length.Value);
                        using (Stream stream = response.Content.ReadAsStreamAsync(token).GetAwaiter().GetResult())
                        using (var buffer = new MemoryStream())
                        {
                            var chunk = new byte[16384];
                            int read;
                            while ((read = stream.ReadAsync(chunk, 0, chunk.Length, token).GetAwaiter().GetResult()) > 0)
                            {
                                if (wantsBody) buffer.Write(chunk, 0, read);
                                Interlocked.Add(ref t.Received, read);
                            }
                            t.Body = wantsBody ? buffer.ToArray() : null;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                t.NetworkError = token.IsCancellationRequested ? "Request timeout" : "Request aborted";
            }
            catch (HttpRequestException e)
            {
                t.NetworkError = "Cannot connect to destination host (" + e.Message + ")";
            }
            catch (Exception e)
            {
                t.NetworkError = e.Message;
            }
        }

        private static void RunFile(Uri target, Transfer t)
        {
            string path = target.LocalPath;
            if (!File.Exists(path))
            {
                t.NetworkError = "Cannot connect to destination host";
                return;
            }
            byte[] data = File.ReadAllBytes(path);
            Interlocked.Exchange(ref t.Expected, data.Length);
            Interlocked.Exchange(ref t.Received, data.Length);
            t.Body = data;
            t.ResponseCode = 200;
        }
    }
}
