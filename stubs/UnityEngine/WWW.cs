// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, doing real HTTP through .NET's
// HttpClient. A coroutine that yields a WWW waits until it is done, as in Unity.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        private readonly Task task;

        public WWW(string url) : this(url, new HttpRequestMessage(HttpMethod.Get, url))
        {
        }

        public WWW(string url, byte[] postData) : this(url, new HttpRequestMessage(HttpMethod.Post, url) {Content = new ByteArrayContent(postData)})
        {
        }

        public WWW(string url, WWWForm form) : this(url, new HttpRequestMessage(HttpMethod.Post, url) {Content = form.Content()})
        {
        }

        private WWW(string url, HttpRequestMessage request)
        {
            this.url = url;
            task = Send(request);
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await client.SendAsync(request))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int) response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException e)
            {
                error = e.Message;
                bytes = new byte[0];
            }
        }

        public string url { get; }
        public bool isDone => task.IsCompleted;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text => bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// A fresh 1x1 texture on each read, whatever came back; Unity decodes the downloaded image
        /// bytes.
        /// </summary>
        public Texture2D texture => new Texture2D(1, 1);
        public override bool keepWaiting => !isDone;
    }

    /// <summary>Fields and files sent as multipart/form-data.</summary>
    public class WWWForm
    {
        private readonly List<System.Action<MultipartFormDataContent>> parts = new List<System.Action<MultipartFormDataContent>>();

        /// <summary>
        /// The mimeType argument is ignored here, so no Content-Type is set on the part, unlike
        /// Unity, which uses it.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            parts.Add(c => c.Add(new ByteArrayContent(contents), fieldName, fileName ?? fieldName + ".dat"));

        internal HttpContent Content()
        {
            var content = new MultipartFormDataContent();
            foreach (var part in parts) part(content);
            return content;
        }
    }
}
