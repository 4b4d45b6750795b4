/*
 * Keeps a list of pending requests matched by url, with at most one WWW active at a time. Update
 * must be polled, for example once a frame. Each Update either starts the best eligible request or
 * checks the active one. So a finished download's callback runs on the Update that sees it done,
 * and the next download starts on a later Update.
 */
using System.Collections.Generic;
using UnityEngine;

// Downloads the content cache's files one at a time through WWW, lowest priority value first.
// A finished download leaves the queue before its callback runs; a failed one stays queued and
// is tried again after a pause unless its callback removes it.
public class FileDownloadManager
{
	public abstract class Callback
	{
		public abstract void OnDownloaded(string url, byte[] data, int dataSize);
		public abstract void OnFailed(string url);
	}

	private class Request
	{
		public string mUrl;
		public int mPriority;
		public int mSize;
		public Callback mCallback;
		/// <summary>
		/// Realtime before which StartNext skips this request. It is zero for a new request, so the
		/// request is eligible at once.
		/// </summary>
		public float mRetryTime;
	}

	private const float kRetryDelaySeconds = 5.0f;

	private List<Request> mRequests = new List<Request>();
	private Request mActive;
	private WWW mWWW;

	public void AddRequest(string url, int priority, int size, Callback callback)
	{
		// A url that is already queued only takes the new priority. Its size and callback stay
		// those of the first request.
		Request request = Find(url);
		if (request != null)
		{
			request.mPriority = priority;
			return;
		}
		request = new Request();
		request.mUrl = url;
		request.mPriority = priority;
		request.mSize = size;
		request.mCallback = callback;
		mRequests.Add(request);
	}

	public void RemoveRequest(string url)
	{
		Request request = Find(url);
		if (request == null)
		{
			return;
		}
		// Disposing the active WWW first keeps Update from polling a download whose request is
		// gone.
		if (request == mActive)
		{
			StopActive();
		}
		mRequests.Remove(request);
	}

	public void SetPriority(string url, int priority)
	{
		Request request = Find(url);
		if (request != null)
		{
			request.mPriority = priority;
		}
	}

	public bool RequestExists(string url)
	{
		return Find(url) != null;
	}

	public void InterruptDownloads()
	{
		StopActive();
	}

	public int GetTotalJobCount()
	{
		return mRequests.Count;
	}

	public int GetDownloadSizeRemainingBytes()
	{
		int total = 0;
		foreach (Request request in mRequests)
		{
			total += RemainingBytes(request);
		}
		return total;
	}

	public int GetDownloadSizeRemainingBytesForFiles(List<string> urls)
	{
		int total = 0;
		foreach (string url in urls)
		{
			Request request = Find(url);
			if (request != null)
			{
				total += RemainingBytes(request);
			}
		}
		return total;
	}

	public void Update()
	{
		if (mActive == null)
		{
			StartNext();
			return;
		}
		if (!mWWW.isDone)
		{
			return;
		}
		Request done = mActive;
		WWW www = mWWW;
		// The active request is cleared before the callbacks run. Because of this, a RemoveRequest
		// made from a callback only drops the list entry and does not stop this WWW a second time.
		mActive = null;
		mWWW = null;
		if (string.IsNullOrEmpty(www.error) && www.bytes != null)
		{
			byte[] data = www.bytes;
			mRequests.Remove(done);
			www.Dispose();
			done.mCallback.OnDownloaded(done.mUrl, data, data.Length);
		}
		else
		{
			HdDebug.Warning(string.Format("FileDownloadManager: {0} failed: {1}", done.mUrl, www.error));
			www.Dispose();
			done.mRetryTime = Time.realtimeSinceStartup + kRetryDelaySeconds;
			done.mCallback.OnFailed(done.mUrl);
		}
	}

	private void StartNext()
	{
		Request next = null;
		float now = Time.realtimeSinceStartup;
		foreach (Request request in mRequests)
		{
			// The strict less-than keeps the earliest added request among equal priorities.
			// Requests still waiting out a retry pause are passed over.
			if (request.mRetryTime <= now && (next == null || request.mPriority < next.mPriority))
			{
				next = request;
			}
		}
		if (next != null)
		{
			mActive = next;
			mWWW = new WWW(next.mUrl);
		}
	}

	private void StopActive()
	{
		if (mWWW != null)
		{
			mWWW.Dispose();
		}
		mWWW = null;
		mActive = null;
	}

	private int RemainingBytes(Request request)
	{
		if (request == mActive && mWWW != null)
		{
			// Example: a 1000-byte file at progress 0.25 counts as 750 bytes remaining.
			return (int)(request.mSize * (1.0f - mWWW.progress));
		}
		return request.mSize;
	}

	private Request Find(string url)
	{
		return mRequests.Find(x => x.mUrl == url);
	}
}
