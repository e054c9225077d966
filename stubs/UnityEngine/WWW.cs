// Stand-in for the Unity engine: WWW, a download (real HTTP for http(s), the disk for file://) polled by isDone.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private readonly object m_Lock = new object();
        private readonly string m_Url;
        private bool m_Done;
        private byte[] m_Bytes;
        private string m_Error;
        private string m_Text;
        private AssetBundle m_Bundle;
        private readonly bool m_WantBundle;
        private readonly string m_CacheFile;

        public WWW(string url) : this(url, false, null)
        {
        }

        private WWW(string url, bool wantBundle, string cacheFile)
        {
            m_Url = url;
            m_WantBundle = wantBundle;
            m_CacheFile = cacheFile;
            if (cacheFile != null && File.Exists(cacheFile))
            {
                Complete(File.ReadAllBytes(cacheFile), null);
            }
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                EngineLoop.DownloadStarted();
                Task.Run(() => Download());
            }
            else
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                if (File.Exists(path))
                {
                    Complete(File.ReadAllBytes(path), null);
                }
                else
                {
                    Complete(null, "Couldn't open file " + path);
                }
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, true, CacheFile(url, hash.ToString()));
        }

        private static string CacheFile(string url, string version)
        {
            string name = Path.GetFileName(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url);
            return Path.Combine(Caching.Folder, name + "_" + version);
        }

        private async Task Download()
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(m_Url).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Complete(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                Complete(null, e.InnerException != null ? e.InnerException.Message : e.Message);
            }
            EngineLoop.DownloadEnded();
        }

        private void Complete(byte[] bytes, string error)
        {
            if (error == null && m_WantBundle && m_CacheFile != null && bytes != null && !File.Exists(m_CacheFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_CacheFile));
                File.WriteAllBytes(m_CacheFile, bytes);
            }
            lock (m_Lock)
            {
                m_Bytes = bytes ?? new byte[0];
                m_Error = error;
                m_Done = true;
            }
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { lock (m_Lock) { return m_Done; } }
        }

        public float progress
        {
            // Progress jumps straight from 0 to 1 here, whereas Unity reports the fraction
            // downloaded so far.
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { lock (m_Lock) { return m_Error; } }
        }

        public byte[] bytes
        {
            get { lock (m_Lock) { return m_Bytes ?? new byte[0]; } }
        }

        public string text
        {
            get
            {
                if (m_Text == null && isDone)
                {
                    using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
                    {
                        m_Text = reader.ReadToEnd();
                    }
                }
                return m_Text ?? "";
            }
        }

        // A downloaded bundle; its assets are looked up as Resources are.
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && isDone && error == null)
                {
                    m_Bundle = new AssetBundle(Path.GetFileName(m_Url));
                }
                return m_Bundle;
            }
        }

        /// <summary>
        /// Disposing does nothing here, so a running download goes on and its data stays; Unity's
        /// Dispose aborts an unfinished download and releases it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
