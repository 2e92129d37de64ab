// Stand-in for UnityEngine's WWW and WWWForm (engine module, see README). A WWW really fetches
// its URL with HttpClient in the background (GET, or POST when given a form or bytes) and is a
// CustomYieldInstruction, so a coroutine that yields it resumes once the answer is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        /// <summary>
        /// Always url-encoded, and data drops file names and MIME types; Unity's WWWForm switches
        /// to multipart/form-data once binary data is added.
        /// </summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) => fields.Add((fieldName, contents, fileName ?? fieldName, mimeType));

        /// <summary>The fields url-encoded (name=value&amp;...), as posted.</summary>
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.data)))));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    string type = headers != null && headers.TryGetValue("Content-Type", out string t) ? t : "application/x-www-form-urlencoded";
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                if (headers != null)
                    foreach (var h in headers.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false);
                m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                hs["STATUS"] = $"HTTP/{resp.Version} {(int)resp.StatusCode} {resp.ReasonPhrase}";
                m_Headers = hs;
                if (!resp.IsSuccessStatusCode) m_Error = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (Exception e)
            {
                m_Error = e.InnerException?.Message ?? e.Message;
            }
            done = true;
        }

        public string url { get; }
        public bool isDone => done;
        /// <summary>
        /// Jumps from 0 to 1 with nothing in between; Unity reports partial download progress.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public override bool keepWaiting => !done;
        public string error => done ? m_Error : null;
        public byte[] bytes => done ? m_Bytes : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(m_Bytes) : "";
        /// <summary>Response headers, names in upper case as the engine gives them.</summary>
        public Dictionary<string, string> responseHeaders => done ? m_Headers : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A new texture from the bytes; data that is no image gives an 8x8 blank, as the engine's "?" image.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(bytes)) t = new Texture2D(8, 8);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        /// <summary>
        /// Empty here; Unity's Dispose aborts a running request and frees it.
        /// </summary>
        public void Dispose() { }

        /// <summary>Url-encoding with '+' for spaces, as the engine's.</summary>
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace("+", " "));
    }
}
