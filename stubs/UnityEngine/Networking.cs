// Stand-in for the Unity engine's web requests that the scripts use, sent for real with .NET's HttpClient.
using System.Text;

namespace UnityEngine
{
    // What a coroutine yields while a request is on its way; it resumes once isDone.
    public class AsyncOperation
    {
        readonly Task task;

        internal AsyncOperation(Task task) => this.task = task;

        public bool isDone => task.IsCompleted;
    }

    public class WWWForm
    {
        internal readonly List<string> fields = new List<string>();

        public void AddField(string name, string value) => fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;

        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class DownloadHandlerBuffer
    {
        public string text;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient();
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler = new DownloadHandlerBuffer();
        public Result result;
        public string error;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(string.Join("&", form.fields)));
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return request;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public AsyncOperation SendWebRequest() => new AsyncOperation(Send());

        async Task Send()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
                message.Content = new ByteArrayContent(uploadHandler.data);
            foreach (KeyValuePair<string, string> header in headers)
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
            try
            {
                using HttpResponseMessage response = await client.SendAsync(message);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result == Result.ProtocolError)
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (HttpRequestException exception)
            {
                result = Result.ConnectionError;
                error = exception.Message;
            }
        }

        /// <summary>
        /// Unity's Dispose frees the request and its handlers; here the body is empty, so disposing
        /// changes nothing and the fields can still be read.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
