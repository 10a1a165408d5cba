// Stand-in for SimpleJSON: JSON.Parse and JSONNode (string and int indexers, Value, AsInt, AsFloat, Count) over Newtonsoft.Json.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text) { return new JSONNode(JsonText.Parse(text)); }
	}

	/// A missing key or index gives an empty node (Value "", AsInt 0) that converts to a null string.
	public class JSONNode
	{
		readonly JToken token;
		public JSONNode() { token = new JObject(); }
		internal JSONNode(JToken token) { this.token = token; }
		public JSONNode this[string key] { get { JObject o = token as JObject; return new JSONNode(o == null ? null : o[key]); } }
		public JSONNode this[int index] { get { JArray a = token as JArray; return new JSONNode(a != null && index >= 0 && index < a.Count ? a[index] : null); } }
		public int Count { get { JContainer c = token as JContainer; return c == null ? 0 : c.Count; } }
		public string Value
		{
			get
			{
				JValue v = token as JValue;
				if (v == null || v.Value == null) return "";
				return v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None);
			}
		}
		public float AsFloat { get { float f; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f; } }
		public int AsInt { get { return (int)AsFloat; } }
		public override string ToString() { return token == null ? "" : token.ToString(Formatting.None); }
		public static implicit operator string(JSONNode node) { return node == null || node.token == null ? null : node.Value; }
	}
}
