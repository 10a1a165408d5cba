// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient; the hosts table sends named hosts to this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		/// As in Unity, a fresh copy each time: adding to it changes nothing.
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }
	}

	public class WWW : IDisposable
	{
		/// Host name -> "127.0.0.1:port", set by the host from its settings.
		public static Dictionary<string, string> Hosts = new Dictionary<string, string>();
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public string url;
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
		public float progress { get { return isDone ? 1f : 0f; } }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			byte[] result = null;
			string failure = null;
			try
			{
				if (url.StartsWith("file://"))
				{
					string path = url.Substring(7);
					if (File.Exists(path)) result = File.ReadAllBytes(path); else failure = "Couldn't open file " + path;
				}
				else
				{
					HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Route(url));
					if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
					HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult();
					result = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { failure = e.Message; }
			Engine.Post(() => { bytes = result; error = failure; isDone = true; });
		}

		/// Only hosts named in the table are reached, on this machine; any other host fails as if offline.
		static Uri Route(string url)
		{
			UriBuilder b = new UriBuilder(url);
			string target;
			if (!Hosts.TryGetValue(b.Host, out target)) throw new HttpRequestException("Cannot resolve destination host " + b.Host);
			string[] parts = target.Split(':');
			b.Scheme = "http"; b.Host = parts[0]; b.Port = int.Parse(parts[1]);
			return b.Uri;
		}

		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }
		public void LoadImageIntoTexture(Texture2D tex) { if (bytes != null) tex.LoadImage(bytes); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
		public void Dispose() { }
	}
}
