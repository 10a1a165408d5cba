// Stand-in for the web servers the game calls by fixed URL (version file, accounts service, Facebook pictures): one HttpListener on 127.0.0.1, routed by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public static class WebStandIns
{
	// Client version 1.51 is not newer than Prod, so VersionManager picks Prod.
	public const string VersionFile = "{\"Prod\":1.51,\"Pre\":1.52,\"Dev\":1.53}";
	static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR42mP4//8/AAX+Av4zEpUUAAAAAElFTkSuQmCC");
	static HttpListener listener;

	public static void Start(int port)
	{
		Stop();
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		var l = listener;
		Task.Run(async () => {
			while (true)
			{
				HttpListenerContext c;
				try { c = await l.GetContextAsync(); } catch { return; }
				Answer(c);
			}
		});
	}

	public static void Stop()
	{
		if (listener != null) listener.Close();
		listener = null;
	}

	static void Answer(HttpListenerContext c)
	{
		string path = c.Request.Url.AbsolutePath, type = "text/plain; charset=utf-8";
		byte[] body;
		try
		{
			if (path == "/version") { body = Encoding.UTF8.GetBytes(VersionFile); type = "application/json"; }
			else if (path == "/api/service.php") body = Encoding.UTF8.GetBytes(AccountsService.Answer(ReadForm(c.Request)));
			else if (path.EndsWith("/picture")) { body = blankPng; type = "image/png"; }
			else { c.Response.StatusCode = 404; body = Encoding.UTF8.GetBytes("Not found"); }
		}
		catch (Exception e) { c.Response.StatusCode = 500; body = Encoding.UTF8.GetBytes(e.Message); }
		c.Response.ContentType = type;
		c.Response.ContentLength64 = body.Length;
		c.Response.OutputStream.Write(body, 0, body.Length);
		c.Response.Close();
	}

	// Form fields in the order sent (WWWForm posts them url-encoded).
	static List<KeyValuePair<string, string>> ReadForm(HttpListenerRequest r)
	{
		var f = new List<KeyValuePair<string, string>>();
		foreach (var p in new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			var kv = p.Split('=', 2);
			f.Add(new(WebUtility.UrlDecode(kv[0]), kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : ""));
		}
		return f;
	}
}
