// Stand-in for UnityEngine.WWW and WWWForm: file:// (or a plain path) is read from disk, http(s):// goes through
// HttpClient (GET, or POST with a form or bytes and headers). The request runs in the background; isDone turns true
// when it has finished, and coroutines that yield the WWW resume on the first frame after that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient();

        private readonly string mUrl;
        private readonly Task mTask;
        private byte[] mBytes = new byte[0];
        private string mError;
        private string mText;
        private Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();
        private AssetBundle mAssetBundle;
        private Texture2D mTexture;

        public WWW(string url) : this(url, (byte[])null, (IDictionary)null)
        {
        }

        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, (IDictionary)headers)
        {
        }

        private WWW(string url, byte[] postData, IDictionary headers)
        {
            mUrl = url;
            Dictionary<string, string> copy = new Dictionary<string, string>();
            if (headers != null)
            {
                foreach (DictionaryEntry e in headers)
                {
                    copy[e.Key.ToString()] = e.Value == null ? string.Empty : e.Value.ToString();
                }
            }
            mTask = Task.Run(() => Fetch(url, postData, copy));
        }

        private async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    await FetchHttp(url, postData, headers);
                }
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                    if (File.Exists(path))
                    {
                        mBytes = File.ReadAllBytes(path);
                    }
                    else
                    {
                        mError = "Couldn't open file " + path;
                    }
                }
            }
            catch (Exception e)
            {
                mError = e.GetBaseException().Message;
            }
        }

        private async Task FetchHttp(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            ByteArrayContent content = postData == null ? null : new ByteArrayContent(postData);
            foreach (KeyValuePair<string, string> h in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && content != null)
                {
                    content.Headers.Remove(h.Key);
                    content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (content != null)
            {
                if (content.Headers.ContentType == null)
                {
                    content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                request.Content = content;
            }
            using (HttpResponseMessage response = await sClient.SendAsync(request))
            {
                mBytes = await response.Content.ReadAsByteArrayAsync();
                Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
                responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                {
                    responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                }
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                {
                    responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                }
                mResponseHeaders = responseHeaders;
                if (!response.IsSuccessStatusCode)
                {
                    mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }

        private void Wait()
        {
            if (!mTask.IsCompleted)
            {
                mTask.Wait();
            }
        }

        public bool isDone
        {
            get { return mTask.IsCompleted; }
        }

        public float progress
        {
            get { return mTask.IsCompleted ? 1f : 0f; }
        }

        public int bytesDownloaded
        {
            get { return isDone ? mBytes.Length : 0; }
        }

        public string error
        {
            get
            {
                Wait();
                return mError;
            }
        }

        public byte[] bytes
        {
            get
            {
                Wait();
                return mBytes;
            }
        }

        public string text
        {
            get
            {
                Wait();
                if (mText == null)
                {
                    mText = Resources.DecodeText(mBytes);
                }
                return mText;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                Wait();
                if (mAssetBundle == null && mError == null)
                {
                    mAssetBundle = AssetBundle.CreateFromBytes(mBytes, mUrl);
                }
                return mAssetBundle;
            }
        }

        public Texture2D texture
        {
            get
            {
                Wait();
                if (mTexture == null)
                {
                    mTexture = (Texture2D)AssetFiles.CreateAsset("download.png", mBytes);
                }
                return mTexture;
            }
        }

        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace("+", " "));
        }
    }

    public sealed class WWWForm
    {
        private class Field
        {
            public string mName;
            public byte[] mData;
            public string mFileName;
            public string mMimeType;
        }

        private readonly List<Field> mFields = new List<Field>();
        private readonly string mBoundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        private bool mMultipart;

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            mFields.Add(new Field { mName = fieldName, mData = e.GetBytes(value ?? string.Empty) });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            mMultipart = true;
            mFields.Add(new Field { mName = fieldName, mData = contents, mFileName = fileName ?? fieldName + ".dat", mMimeType = mimeType ?? "application/octet-stream" });
        }

        public Hashtable headers
        {
            get
            {
                Hashtable h = new Hashtable();
                h["Content-Type"] = mMultipart ? "multipart/form-data; boundary=" + mBoundary : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                if (!mMultipart)
                {
                    for (int i = 0; i < mFields.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : string.Empty) + Uri.EscapeDataString(mFields[i].mName) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(mFields[i].mData));
                        byte[] b = Encoding.UTF8.GetBytes(pair);
                        ms.Write(b, 0, b.Length);
                    }
                    return ms.ToArray();
                }
                foreach (Field f in mFields)
                {
                    StringBuilder head = new StringBuilder();
                    head.Append("--").Append(mBoundary).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(f.mName).Append('"');
                    if (f.mFileName != null)
                    {
                        head.Append("; filename=\"").Append(f.mFileName).Append("\"\r\nContent-Type: ").Append(f.mMimeType);
                    }
                    head.Append("\r\n\r\n");
                    byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
                    ms.Write(hb, 0, hb.Length);
                    ms.Write(f.mData, 0, f.mData.Length);
                    ms.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                }
                byte[] tail = Encoding.UTF8.GetBytes("--" + mBoundary + "--\r\n");
                ms.Write(tail, 0, tail.Length);
                return ms.ToArray();
            }
        }
    }
}
