// Stand-in for Unity's legacy WWW and WWWForm: real HTTP (GET, or a form POST) through one HttpClient, hosts mapped by Engine.HostMap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Responses arrive on a background task through one shared HttpClient; the result shows only
    /// once the request is done, and until then bytes, text, error and assetBundle read as empty or
    /// null. progress is either 0 or 1, unlike Unity, which reports a fraction of the download as
    /// it goes. Each request sent is counted in Engine.RequestsInFlight until isDone has been read,
    /// or until a second after the request finished.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false });
        private static CancellationTokenSource s_Reset = new CancellationTokenSource();

        static WWW()
        {
            // A reset engine aborts the requests still in flight.
            Engine.Resetting += () => Interlocked.Exchange(ref s_Reset, new CancellationTokenSource()).Cancel();
        }

        private readonly string _url;
        private readonly CancellationTokenSource _cancel = CancellationTokenSource.CreateLinkedTokenSource(s_Reset.Token);
        private volatile bool _done;
        private byte[] _bytes = Array.Empty<byte>();
        private string _error;
        private AssetBundle _assetBundle;
        private int _counted;

        public WWW(string url) : this(url, null, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }

        private WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            _url = url;
            Uri target;
            try
            {
                target = MapHost(new Uri(url));
            }
            catch (UriFormatException)
            {
                _error = "Invalid URL";
                _done = true;
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
            {
                foreach (var h in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            _counted = 1;
            Interlocked.Increment(ref Engine.RequestsInFlight);
            Task.Run(() => Send(request, cacheFile));
        }

        /// <summary>A finished WWW holding bytes already at hand (an asset bundle found in the cache).</summary>
        private WWW(string url, byte[] bytes)
        {
            _url = url;
            _bytes = bytes;
            _done = true;
        }

        private static Uri MapHost(Uri uri)
        {
            string mapped;
            if (!Engine.HostMap.TryGetValue(uri.Authority, out mapped) && !Engine.HostMap.TryGetValue(uri.Host, out mapped)) return uri;
            return new Uri(uri.Scheme + "://" + mapped + uri.PathAndQuery + uri.Fragment);
        }

        private async Task Send(HttpRequestMessage request, string cacheFile)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await Client.SendAsync(request, _cancel.Token))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else if (cacheFile != null) Caching.Store(cacheFile, _bytes);
                }
            }
            catch (OperationCanceledException) when (_cancel.IsCancellationRequested)
            {
                _error = "Aborted";
            }
            catch (Exception)
            {
                _error = "Cannot connect to destination host";
            }
            finally
            {
                _done = true;
                // Counted as in flight until the game has seen it done (or a moment later), so the frame loop runs the frame that reads it.
                _ = Task.Delay(1000).ContinueWith(_ => Release());
            }
        }

        private void Release()
        {
            if (Interlocked.Exchange(ref _counted, 0) == 0) return;
            int n;
            do
            {
                n = Volatile.Read(ref Engine.RequestsInFlight);
                if (n <= 0) return; // the engine was reset meanwhile
            }
            while (Interlocked.CompareExchange(ref Engine.RequestsInFlight, n - 1, n) != n);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => LoadFromCacheOrDownload(url, version, 0);

        /// <summary>
        /// The crc argument is ignored here, unlike Unity, which checks a nonzero CRC against the
        /// bundle and fails the load on a mismatch.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            string file = Caching.PathFor(url, version);
            if (File.Exists(file)) return new WWW(url, File.ReadAllBytes(file));
            return new WWW(url, null, null, file);
        }

        public string url => _url;

        public bool isDone
        {
            get
            {
                if (!_done) return false;
                Release();
                return true;
            }
        }

        public override bool keepWaiting => !isDone;

        public float progress => _done ? 1f : 0f;

        public string error => _done ? _error : null;

        public byte[] bytes => _done ? _bytes : Array.Empty<byte>();

        public string text => _done ? Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF') : string.Empty;

        public AssetBundle assetBundle
        {
            get
            {
                if (!_done || _error != null) return null;
                if (_assetBundle == null) _assetBundle = AssetBundle.FromBytes(_url, _bytes);
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            if (!_done) _cancel.Cancel();
            Release();
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in _fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
