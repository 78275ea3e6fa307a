// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        readonly int startFrame = EngineHost.frameCount;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        AudioClip m_AudioClip;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        // A request with post data is a POST, otherwise a GET; it starts at once and isDone turns true when it ends.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            EngineHost.Track(Task.Run(() => Send(request)));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    m_Headers = headers;
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is OperationCanceledException ? "aborted" : e.Message;
            }
            finally
            {
                request.Dispose();
                done = true;
            }
        }

        public string url { get; private set; }
        // As in Unity, a request is never seen finished in the frame it started, however fast the answer came.
        public bool isDone { get { return done && EngineHost.frameCount > startFrame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? m_Error : null; } }
        public byte[] bytes { get { return m_Bytes; } }
        public Dictionary<string, string> responseHeaders { get { return m_Headers; } }

        public string text
        {
            get
            {
                // Always decoded as UTF-8 here; Unity uses the charset named in the response's
                // Content-Type header when there is one.
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // PCM (8/16/24/32-bit integer) or 32-bit float WAV; anything else gives an empty clip.
        public AudioClip audioClip
        {
            get
            {
                if (m_AudioClip == null) m_AudioClip = ReadWav(m_Bytes, Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath));
                return m_AudioClip;
            }
        }

        static AudioClip ReadWav(byte[] b, string name)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                AudioClip blank = new AudioClip();
                blank.name = name;
                return blank;
            }
            int format = 1, channels = 1, frequency = 44100, bits = 16, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, body);
                    channels = BitConverter.ToInt16(b, body + 2);
                    frequency = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToInt16(b, body + 14);
                }
                else if (id == "data")
                {
                    int bytesPer = bits / 8;
                    int count = Math.Min(size, b.Length - body) / bytesPer;
                    float[] data = new float[count - count % channels];
                    for (int i = 0; i < data.Length; i++)
                    {
                        int p = body + i * bytesPer;
                        if (format == 3 && bits == 32) data[i] = BitConverter.ToSingle(b, p);
                        else if (bits == 8) data[i] = (b[p] - 128) / 128f;
                        else if (bits == 16) data[i] = BitConverter.ToInt16(b, p) / 32768f;
                        else if (bits == 24) data[i] = ((b[p] << 8 | b[p + 1] << 16 | b[p + 2] << 24) >> 8) / 8388608f;
                        else data[i] = BitConverter.ToInt32(b, p) / 2147483648f;
                    }
                    AudioClip clip = AudioClip.Create(name, data.Length / channels, channels, frequency, false);
                    clip.SetData(data, 0);
                    return clip;
                }
                pos = body + size + (size & 1);
            }
            AudioClip empty = new AudioClip();
            empty.name = name;
            return empty;
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
