// Stand-in for UnityEngine.WWW: file:// (or a plain path) is read from disk, http(s):// goes through
// HttpClient (GET, or POST with bytes and headers). The request runs in the background; isDone turns true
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
        private AssetBundle mAssetBundle;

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
            // Progress jumps from 0 straight to 1 when the task completes, unlike Unity's WWW,
            // which reports the fraction downloaded so far.
            get { return mTask.IsCompleted ? 1f : 0f; }
        }

        public string error
        {
            get
            {
                // Reading error, bytes, text or assetBundle before the request finishes blocks the
                // caller here until it does, unlike Unity's WWW, which gives an empty result until
                // isDone.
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

        /// <summary>
        /// Dispose does nothing in this stub and the background task runs on, unlike Unity's WWW,
        /// which aborts a request still in progress and frees its data.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
