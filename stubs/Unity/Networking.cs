// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest makes a real HTTP request with
// HttpClient; Send() returns an operation that is done once the answer (or the failure) is in.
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

        public override bool isDone {
            get { return task.IsCompleted; }
        }
    }

    public class UnityWebRequest {
        private static readonly HttpClient client = new HttpClient();
        private readonly HttpRequestMessage request;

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
            return new UnityWebRequestAsyncOperation(run());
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
