// Stand-in for the Unity engine's web requests (not Unity itself). There is no network here: file:// URLs read
// that file, and https://HOST/PATH reads WEB_ROOT/HOST/PATH, WEB_ROOT being the setting UNITY_WEB_ROOT (the
// content server's files, stubs/cdn). A missing file is an HTTP 404. Requests are done on a later frame.
using System;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class WebContent
    {
        internal static byte[] Fetch(string url, out string error, out bool networkError)
        {
            error = null;
            networkError = false;
            string root = Environment.GetEnvironmentVariable("UNITY_WEB_ROOT");
            string path = null;
            if (url.StartsWith("file://")) path = url.Substring("file://".Length);
            else if (url.StartsWith("https://") && !string.IsNullOrEmpty(root)) path = Path.Combine(root, url.Substring("https://".Length));
            if (path == null)
            {
                error = "Cannot resolve destination host";
                networkError = true;
                return new byte[0];
            }
            if (!File.Exists(path))
            {
                error = "HTTP/1.1 404 Not Found";
                return new byte[0];
            }
            return File.ReadAllBytes(path);
        }

        internal static Texture2D Decode(byte[] data)
        {
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            texture.LoadImage(data);
            return texture;
        }
    }

    public class WWW : AsyncOperation
    {
        private readonly byte[] data;

        public WWW(string url)
        {
            data = WebContent.Fetch(url, out string failure, out bool networkError);
            error = failure;
        }

        public string error { get; private set; }

        public string text { get { return Encoding.UTF8.GetString(data); } }

        public Texture2D texture { get { return WebContent.Decode(data); } }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private readonly string url;

        private UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler = new DownloadHandler();
        }

        public DownloadHandler downloadHandler { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public AsyncOperation SendWebRequest()
        {
            downloadHandler.data = WebContent.Fetch(url, out string failure, out bool networkError);
            error = failure;
            isNetworkError = networkError;
            isHttpError = failure != null && !networkError;
            return new AsyncOperation();
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            return WebContent.Decode(www.downloadHandler.data);
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            // The nonReadable argument is ignored here; in Unity, true makes the texture
            // unreadable from script.
            return UnityWebRequest.Get(uri);
        }
    }
}
