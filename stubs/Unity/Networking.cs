// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest makes a real HTTP request with
// HttpClient; Send() returns an operation that is done once the answer (or the failure) is in.
// A request sent before the app quits still goes out (at most 2 s): nobody reads its answer.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
    public class DownloadHandler {
        public string text { get; internal set; } = string.Empty;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation {
        private readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task) {
            this.task = task;
        }

        internal override bool isDone {
            get { return task.IsCompleted; }
        }
    }

    public class UnityWebRequest : IDisposable {
        private static readonly HttpClient client = new HttpClient();
        private static readonly ConcurrentDictionary<Task, bool> inFlight = new ConcurrentDictionary<Task, bool>();
        private readonly HttpRequestMessage request;

        static UnityWebRequest() {
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Task.WaitAll(inFlight.Keys.ToArray(), 2000);
        }

        public bool isNetworkError { get; private set; }
        /// <summary>Null on success; the failure's message, or "HTTP code reason" for 4xx/5xx.</summary>
        public string error { get; private set; }
        /// <summary>The HTTP status, 0 when no answer came.</summary>
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(HttpRequestMessage request) {
            this.request = request;
        }

        public static UnityWebRequest Get(string uri) {
            return new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));
        }

        /// <summary>Sends postData as the body, as is (UTF-8).</summary>
        public static UnityWebRequest Post(string uri, string postData) {
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, uri);
            message.Content = new StringContent(postData, Encoding.UTF8, "application/json");
            return new UnityWebRequest(message);
        }

        public UnityWebRequestAsyncOperation Send() {
            Task task = run();
            inFlight[task] = true;
            task.ContinueWith(t => inFlight.TryRemove(t, out _));
            return new UnityWebRequestAsyncOperation(task);
        }

        /// <summary>Releases the request once its answer has been read.</summary>
        public void Dispose() {
            request.Dispose();
        }

        private async Task run() {
            try {
                using (HttpResponseMessage response = await client.SendAsync(request)) {
                    responseCode = (long) response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (responseCode >= 400) {
                        error = "HTTP " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            } catch (System.Exception e) {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}
