// Stand-in for UnityEngine.WWW (Unity engine): the old download helper, a yieldable wrapper over the stand-in's UnityWebRequest (real HTTP).
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest m_Request;
        private Texture2D m_Texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Request = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST,
                new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            if (headers != null)
            {
                foreach (var kv in headers) m_Request.SetRequestHeader(kv.Key, kv.Value);
            }
            m_Request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !m_Request.isDone; } }

        // Null while running or on success; the network or HTTP error otherwise.
        public string error
        {
            get
            {
                if (!m_Request.isDone) return null;
                return m_Request.isNetworkError || m_Request.isHttpError ? m_Request.error : null;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!m_Request.isDone || m_Request.downloadHandler == null) return new byte[0];
                return m_Request.downloadHandler.data ?? new byte[0];
            }
        }

        public string text
        {
            get
            {
                if (!m_Request.isDone) return string.Empty;
                return DownloadHandler.DecodeText(bytes);
            }
        }

        // The downloaded image (PNG decoded; JPEG sized only); an 8x8 placeholder if it is not an image.
        public Texture2D texture
        {
            get
            {
                if (!m_Request.isDone) return null;
                if (ReferenceEquals(m_Texture, null))
                {
                    var t = new Texture2D(2, 2);
                    if (!t.LoadImage(bytes)) t.Resize(8, 8);
                    m_Texture = t;
                }
                return m_Texture;
            }
        }

        public void Dispose() { m_Request.Dispose(); }
    }
}
