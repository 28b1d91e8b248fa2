// Stand-in for Unity's web access: UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest, making real HTTP GETs through one HttpClient (no automatic decompression).
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal sealed class HttpGet
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        public byte[] body = Array.Empty<byte>();
        public string error;
        public long code;
        public bool networkError;

        public HttpGet(string url)
        {
            task = Task.Run(() => Fetch(url));
        }

        async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    code = (long)response.StatusCode;
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                networkError = true;
                error = e.Message;
            }
        }

        public bool Done
        {
            get { return task.IsCompleted; }
        }

        public void Wait()
        {
            task.Wait(TimeSpan.FromSeconds(35));
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpGet request;
        Texture2D tex;

        public WWW(string url)
        {
            request = new HttpGet(url);
        }

        public override bool keepWaiting
        {
            get { return !request.Done; }
        }

        public byte[] bytes
        {
            get
            {
                request.Wait();
                return request.body;
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public string error
        {
            get
            {
                request.Wait();
                return request.error;
            }
        }

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        public void Dispose()
        {
        }

        internal override void Block()
        {
            request.Wait();
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        internal HttpGet request;

        public string url { get; set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            request = new HttpGet(url);
            downloadHandler.request = request;
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone
        {
            get { return request != null && request.Done; }
        }

        public bool isNetworkError
        {
            get { return isDone && request.networkError; }
        }

        public bool isHttpError
        {
            get { return isDone && !request.networkError && request.code >= 400; }
        }

        public string error
        {
            get { return isDone ? request.error : null; }
        }

        /// <summary>
        /// Does nothing in this stub; Unity's UnityWebRequest.Dispose frees the resources the
        /// request holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DownloadHandler
    {
        internal HttpGet request;

        public byte[] data
        {
            get { return request != null && request.Done ? request.body : null; }
        }

        public string text
        {
            get
            {
                byte[] d = data;
                return d == null ? "" : Encoding.UTF8.GetString(d);
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        public override bool isDone
        {
            get { return webRequest.isDone; }
        }

        internal override void Block()
        {
            webRequest.request.Wait();
        }
    }
}
