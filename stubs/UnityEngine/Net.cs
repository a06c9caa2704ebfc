// Stand-in for Unity's WWW, AssetBundle and Caching (the Unity engine is not here): WWW makes a real HTTP request
// with HttpClient; the frame loop waits for requests in flight, so a request sent in one frame is done by the
// next. Asset bundles hold no art: LoadAsset gives a blank asset of the asked kind with the asked name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> pending = new List<WWW>();
        readonly string url;
        readonly Task task;
        readonly int cacheVersion = -1;
        byte[] body;
        string failure;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                failure = "<url> malformed";
                task = Task.CompletedTask;
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            task = Send(request);
            lock (pending) pending.Add(this);
        }

        WWW(string url, int version) : this(url, null, null) { cacheVersion = version; }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0.5f; } }
        public string error { get { return isDone ? failure : null; } }
        public string text { get { return isDone && body != null ? System.Text.Encoding.UTF8.GetString(body) : ""; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || failure != null) return null;
                if (cacheVersion >= 0) Caching.cached.Add(url + "#" + cacheVersion);
                return new AssetBundle(url.Substring(url.LastIndexOf('/') + 1));
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            if (Caching.cached.Contains(url + "#" + version)) return new WWW(url, version, true);
            return new WWW(url, version);
        }

        WWW(string url, int version, bool fromCache)
        {
            this.url = url;
            cacheVersion = version;
            task = Task.CompletedTask;
        }

        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

        // The frame loop holds each frame until the requests in flight are answered: simulated time never outruns them.
        internal static void WaitForPending()
        {
            WWW[] waiting;
            lock (pending)
            {
                waiting = pending.ToArray();
                pending.Clear();
            }
            if (waiting.Length > 0) Task.WaitAll(waiting.Select(w => w.task).ToArray(), TimeSpan.FromSeconds(60));
        }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal AssetBundle(string name) { this.name = name; }

        public Object mainAsset { get { return LoadAsset(name, typeof(GameObject)); } }

        // Untyped loads are the card art, which the game takes as sprites.
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Sprite)); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            string key = type.Name + ":" + name;
            Object asset;
            if (assets.TryGetValue(key, out asset)) return asset;
            if (type == typeof(GameObject) || type == typeof(Object))
                asset = new GameObject(name, true);
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            assets[key] = asset;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Caching
    {
        internal static readonly HashSet<string> cached = new HashSet<string>();
        public static bool ready { get { return true; } }
        public static bool CleanCache() { cached.Clear(); return true; }
    }
}
