/*
 * Loads textures by URL for callers, first from a JPG copy under the persistent data path and
 * otherwise by downloading and then writing that copy. At most five coroutine chains run at once
 * on MonoInstance.Instance; extra requests wait in a first-in, first-out queue, and each chain
 * pulls the next queued request itself when it finishes one. Concurrent downloads of one URL share
 * a single WWW request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Utilities;
using Listener;
using Utilities.Custom;

	public class TextureLoader
	{
		/// <summary>
		/// Callbacks waiting on an in-flight download, keyed by the URL's hash code; an entry
		/// exists only from the first download start until NotifyCallbacks.
		/// </summary>
		private static Dictionary<int, HashSet<ObServer>> pendingCallbacks = new Dictionary<int, HashSet<ObServer>>();

		private const string LogTag = "TextureMng";

		public class LoadRequest
		{
			internal string Url;

			internal ObServer Callback;
		}

		private static List<LoadRequest> requestQueue = new List<LoadRequest>();

		/// <summary>
		/// Counts running coroutine chains, not requests; it rises in RequestTexture and only falls
		/// when a chain finds the queue empty.
		/// </summary>
		private static int activeLoads = 0;

		private const int MaxConcurrentLoads = 5;

		public static void RequestTexture(string url, ObServer callback)
		{
			LoadRequest request = new LoadRequest();
			request.Url = url;
			request.Callback = callback;
			if (activeLoads < MaxConcurrentLoads)
			{
				activeLoads++;
				MonoInstance.Instance.StartCoroutine(LoadRoutine(request));
			}
			else
			{
				requestQueue.Add(request);
			}
		}

		private static IEnumerator LoadRoutine(LoadRequest request)
		{
			string fileName = Path.GetFileName(request.Url);
			string cachePath = Application.persistentDataPath + "/" + fileName;
			IEnumerator innerRoutine;
			if (File.Exists(cachePath))
			{
				innerRoutine = LoadLocalFileRoutine(cachePath, request.Callback);
			}
			else
			{
				innerRoutine = DownloadRoutine(request.Url, request.Callback);
			}
			// Yielding the inner routine's values from this coroutine lets Unity wait on each WWW
			// and frame yield as if the inner routine were running directly.
			while (innerRoutine.MoveNext())
			{
				yield return innerRoutine.Current;
			}
			yield return new WaitForEndOfFrame();
		}

		private static IEnumerator DownloadRoutine(string url, ObServer callback)
		{
			int urlHash = url.GetHashCode();
			// A repeat URL only adds its callback and goes straight to queue processing, while the
			// first caller's download delivers the texture to both; the HashSet invokes one
			// observer once.
			if (pendingCallbacks.ContainsKey(urlHash))
			{
				HashSet<ObServer> existingCallbacks = pendingCallbacks[urlHash];
				existingCallbacks.Add(callback);
			}
			else
			{
				HashSet<ObServer> callbacks = new HashSet<ObServer>();
				callbacks.Add(callback);
				pendingCallbacks.Add(urlHash, callbacks);
				WWW download = new WWW(url);
				yield return download;
				Texture2D texture = null;
				// On a download error the callbacks still run, with a null texture, and nothing is
				// cached.
				if (string.IsNullOrEmpty(download.error))
				{
					texture = download.texture;
				}
				NotifyCallbacks(url, texture);
				yield return new WaitForEndOfFrame();
				if (texture != null)
				{
					SaveToCache(url, texture);
				}
			}
			yield return new WaitForEndOfFrame();
			IEnumerator innerRoutine = ProcessQueueRoutine();
			while (innerRoutine.MoveNext())
			{
				yield return innerRoutine.Current;
			}
		}

		private static void NotifyCallbacks(string url, Texture2D texture)
		{
			int urlHash = url.GetHashCode();
			HashSet<ObServer> callbacks = pendingCallbacks[urlHash];
			using (HashSet<ObServer>.Enumerator enumerator = callbacks.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ObServer observer = enumerator.Current;
					observer.Invoke(texture);
				}
			}
			callbacks.Clear();
			pendingCallbacks.Remove(urlHash);
		}

		private static IEnumerator LoadLocalFileRoutine(string filePath, ObServer callback)
		{
			WWW fileDownload = new WWW("file:///" + filePath);
			yield return fileDownload;
			callback.Invoke(fileDownload.texture);
			yield return new WaitForEndOfFrame();
			IEnumerator innerRoutine = ProcessQueueRoutine();
			while (innerRoutine.MoveNext())
			{
				yield return innerRoutine.Current;
			}
		}

		private static void SaveToCache(string url, Texture2D texture)
		{
			// The cache file name is the URL's last path segment, and the texture is re-encoded as
			// JPG whatever its downloaded format.
			string fileName = Path.GetFileName(url);
			
			
			string cachePath = Application.persistentDataPath + "/" + fileName;
			byte[] jpgBytes = texture.EncodeToJPG();
			Logger.LogMessage(LogTag + ": " + "size: " + texture.GetRawTextureData().Length + ", " + jpgBytes.Length);
			File.WriteAllBytes(cachePath, jpgBytes);
		}

		public static void DeleteCachedTexture(string url)
		{
			string fileName = Path.GetFileName(url);
			string cachePath = Application.persistentDataPath + "/" + fileName;
			File.Delete(cachePath);
		}

		private static IEnumerator ProcessQueueRoutine()
		{
			if (requestQueue.Count > 0)
			{
				LoadRequest nextRequest = requestQueue[0];
				requestQueue.Remove(nextRequest);
				IEnumerator innerRoutine = LoadRoutine(nextRequest);
				while (innerRoutine.MoveNext())
				{
					yield return innerRoutine.Current;
				}
			}
			else
			{
				// Queue empty: this chain ends and frees its slot for RequestTexture.
				activeLoads = activeLoads - 1;
			}
		}
	}
