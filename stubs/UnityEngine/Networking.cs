// Stand-in for the Unity engine (not Unity's code): a web request for a texture, written from
// the app's camera toolbar. The HTTP GET runs off the main thread and the body is decoded with
// System.Drawing; the coroutine that yields the request resumes when it is done.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
	}

	public class DownloadHandlerTexture : DownloadHandler
	{
		public Texture2D texture { get; internal set; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class UnityWebRequest
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		readonly string mUrl;

		public Result result { get; private set; }
		public string error { get; private set; }
		public DownloadHandler downloadHandler { get; }

		internal UnityWebRequest(string aUrl, DownloadHandler aHandler)
		{
			mUrl = aUrl;
			downloadHandler = aHandler;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			UnityWebRequestAsyncOperation lOperation = new UnityWebRequestAsyncOperation();
			Thread lThread = new Thread(() =>
			{
				Get();
				lOperation.mDone = true;
			});
			lThread.IsBackground = true;
			lThread.Start();
			return lOperation;
		}

		void Get()
		{
			byte[] lBody;
			try
			{
				HttpWebRequest lRequest = (HttpWebRequest)WebRequest.Create(mUrl);
				lRequest.Proxy = null;
				using (WebResponse lResponse = lRequest.GetResponse())
				using (MemoryStream lStream = new MemoryStream())
				{
					lResponse.GetResponseStream().CopyTo(lStream);
					lBody = lStream.ToArray();
				}
			}
			catch (WebException e) when (e.Response is HttpWebResponse lResponse)
			{
				Fail(Result.ProtocolError, "HTTP/1.1 " + (int)lResponse.StatusCode + " " + lResponse.StatusDescription);
				return;
			}
			catch (Exception e)
			{
				Fail(Result.ConnectionError, "Cannot connect to destination host: " + e.Message);
				return;
			}
			try
			{
				using (Bitmap lImage = new Bitmap(new MemoryStream(lBody)))
					((DownloadHandlerTexture)downloadHandler).texture = new Texture2D(lImage.Width, lImage.Height);
				result = Result.Success;
			}
			catch (Exception)
			{
				Fail(Result.DataProcessingError, "Failed to decode the image");
			}
		}

		void Fail(Result aResult, string aError)
		{
			result = aResult;
			error = aError;
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string aUri) { return new UnityWebRequest(aUri, new DownloadHandlerTexture()); }
	}
}
