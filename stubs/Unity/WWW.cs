// Stand-in for the Unity engine (not rebuilt): WWW and WWWForm over real HTTP (and file://).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private volatile bool done;
		private byte[] data = new byte[0];
		private string errorText;
		private Texture2D tex;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Task.Run(() => Fetch(url, form));
		}

		public string url { get; }
		public bool isDone => done;
		public float progress => done ? 1f : 0f;
		public string error => done ? errorText : null;
		public byte[] bytes => done ? data : new byte[0];
		public string text => done ? System.Text.Encoding.UTF8.GetString(data) : "";
		/// <summary>
		/// This stub never decodes the downloaded bytes and returns a blank texture, unlike Unity,
		/// which loads the image from them.
		/// </summary>
		public Texture2D texture => tex ?? (tex = new Texture2D(done && errorText == null ? 8 : 1, done && errorText == null ? 8 : 1));
		public override bool keepWaiting => !done;

		private async Task Fetch(string address, WWWForm form)
		{
			try
			{
				if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					data = File.ReadAllBytes(new Uri(address).LocalPath);
				else
				{
					HttpResponseMessage response = form == null
						? await client.GetAsync(address)
						: await client.PostAsync(address, new FormUrlEncodedContent(form.fields));
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				errorText = e.InnerException?.Message ?? e.Message;
			}
			done = true;
		}

		public void Dispose() { }
	}
}
