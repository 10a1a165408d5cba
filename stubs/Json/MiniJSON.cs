// Stand-in for Facebook.MiniJSON: Json.Deserialize to dictionaries, lists, long, double, string, bool; Json.Serialize; over Newtonsoft.Json.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// Text that is not JSON gives null.
		public static object Deserialize(string json)
		{
			try { return Plain(JsonText.Parse(json)); }
			catch (Exception) { return null; }
		}

		static object Plain(JToken t)
		{
			if (t is JObject) return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
			if (t is JArray) return t.Select(Plain).ToList();
			return ((JValue)t).Value;
		}

		public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj); }
	}
}

/// Reads JSON text keeping date-like strings as strings (shared by the JSON stand-ins).
static class JsonText
{
	public static JToken Parse(string text)
	{
		using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
			return JToken.ReadFrom(reader);
	}
}
