// Stand-in for the game's Parse server database: the rows of every class in process, kept as one JSON file in the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse.Server
{
	public static class ServerStore
	{
		const string FileName = "parse.json";
		static string loadedPath;
		static Dictionary<string, List<ParseObject>> classes = new Dictionary<string, List<ParseObject>>();
		static Dictionary<string, ParseObject> index = new Dictionary<string, ParseObject>();
		static System.Random random;
		static readonly DateTime SeedDate = new DateTime(2015, 8, 1, 0, 0, 0, DateTimeKind.Utc);

		/// The calling user ("me"): the server's row of the session's user, or null when nobody is logged in.
		public static ParseUser CurrentUser
		{
			get { Open(); return ParseUser.CurrentUser == null ? null : Get("_User", ParseUser.CurrentUser.ObjectId) as ParseUser; }
		}

		public static System.Random Random { get { Open(); return random; } }

		public static IEnumerable<ParseObject> All(string className) { Open(); return Rows(className).ToArray(); }

		public static ParseObject Get(string className, string objectId)
		{
			Open();
			ParseObject o;
			return objectId != null && index.TryGetValue(className + "/" + objectId, out o) ? o : null;
		}

		/// Stores a row: assigns objectId/createdAt on first save, updatedAt always; pointers become the stored rows.
		public static void Save(ParseObject o)
		{
			Open();
			ParseObject live = Get(o.ClassName, o.ObjectId);
			if (live != null && live != o)
			{
				foreach (KeyValuePair<string, object> pair in o.fields) live.fields[pair.Key] = pair.Value;
				Save(live);
				o.CreatedAt = live.CreatedAt; o.UpdatedAt = live.UpdatedAt;
				return;
			}
			if (live == null)
			{
				if (o.ObjectId == null) o.ObjectId = NewId();
				o.CreatedAt = o.CreatedAt ?? DateTime.UtcNow;
				Rows(o.ClassName).Add(o);
				index[o.ClassName + "/" + o.ObjectId] = o;
			}
			o.UpdatedAt = DateTime.UtcNow;
			foreach (string key in o.fields.Keys.ToList())
				o.fields[key] = Copy(o.fields[key], p => { if (p.ObjectId == null) Save(p); return Resolve(p); });
			o.dirty.Clear();
			Write();
		}

		public static void Delete(ParseObject o)
		{
			Open();
			if (o == null || Get(o.ClassName, o.ObjectId) == null) throw new ParseException("object not found for delete");
			Rows(o.ClassName).Remove(index[o.ClassName + "/" + o.ObjectId]);
			index.Remove(o.ClassName + "/" + o.ObjectId);
			Write();
		}

		internal static void Open() { if (loadedPath != Engine.DataPath) Load(); }

		static List<ParseObject> Rows(string className)
		{
			List<ParseObject> rows;
			if (!classes.TryGetValue(className, out rows)) classes[className] = rows = new List<ParseObject>();
			return rows;
		}

		static string NewId()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			string id;
			do id = new string(Enumerable.Range(0, 10).Select(i => chars[random.Next(chars.Length)]).ToArray());
			while (index.Keys.Any(k => k.EndsWith("/" + id)));
			return id;
		}

		/// The stored row a pointer names, or the pointer itself when there is none.
		internal static ParseObject Resolve(ParseObject p) { return Get(p.ClassName, p.ObjectId) ?? p; }

		static ParseObject Shell(ParseObject s)
		{
			ParseObject c = ParseObject.CreateWithoutData(s.ClassName, s.ObjectId);
			c.CreatedAt = s.CreatedAt; c.UpdatedAt = s.UpdatedAt;
			return c;
		}

		static IEnumerable<KeyValuePair<string, object>> Public(ParseObject s) { return s.fields.Where(f => !(s is ParseUser && (f.Key == "password" || f.Key == "sessionToken"))); }

		/// A value copied across the client/server boundary: fresh dictionaries and lists, ParseObjects mapped.
		internal static object Copy(object v, Func<ParseObject, ParseObject> map)
		{
			if (v is ParseObject) return map((ParseObject)v);
			if (v == null || v is string) return v;
			if (v is DateTime) return ParseValue.Utc((DateTime)v);
			if (v is IDictionary)
			{
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (DictionaryEntry e in (IDictionary)v) d[e.Key.ToString()] = Copy(e.Value, map);
				return d;
			}
			if (v is IEnumerable) return ((IEnumerable)v).Cast<object>().Select(e => Copy(e, map)).ToList();
			return v;
		}

		/// The client's copy of a stored row: pointers stay pointers, except the included keys, which carry the row.
		internal static ParseObject Pull(ParseObject o, ICollection<string> includes)
		{
			Open();
			ParseObject s = Get(o.ClassName, o.ObjectId);
			if (s == null) throw new ParseException("object not found");
			ParseObject c = Shell(s);
			foreach (KeyValuePair<string, object> f in Public(s))
			{
				ParseObject p = f.Value as ParseObject;
				// Only top-level keys are matched here, so a dotted include path, which Parse
				// Server would follow into a nested pointer, matches no key.
				c.fields[f.Key] = p != null && includes != null && includes.Contains(f.Key) && Get(p.ClassName, p.ObjectId) != null
					? Pull(p, null) : Copy(f.Value, x => ParseObject.CreateWithoutData(x.ClassName, x.ObjectId));
			}
			return Checkpoint(c);
		}

		/// What a client's copy last read or saved of its dictionaries and lists: one changed in place is saved, as the Parse SDK does.
		static ParseObject Checkpoint(ParseObject c)
		{
			c.saved = c.fields.Where(f => IsContainer(f.Value)).ToDictionary(f => f.Key, f => Enc(f.Value).ToString());
			return c;
		}

		static bool IsContainer(object v) { return v is IDictionary || (v is IEnumerable && !(v is string)); }

		static bool Changed(ParseObject c, string key)
		{
			string was;
			return c.dirty.Contains(key) || (IsContainer(c.fields[key]) && !(c.saved.TryGetValue(key, out was) && was == Enc(c.fields[key]).ToString()));
		}

		/// The client's copy of a cloud function's answer: every object it reaches carries its data.
		internal static object Deep(object v, Dictionary<ParseObject, ParseObject> memo)
		{
			return Copy(v, p =>
			{
				ParseObject s = Resolve(p), c;
				if (memo.TryGetValue(s, out c)) return c;
				memo[s] = c = Shell(s);
				foreach (KeyValuePair<string, object> f in Public(s)) c.fields[f.Key] = Deep(f.Value, memo);
				return Checkpoint(c);
			});
		}

		/// The server's copy of a value sent by the client.
		internal static object ToServer(object v)
		{
			return Copy(v, p => p.ObjectId == null ? Push(p) : Get(p.ClassName, p.ObjectId) ?? ParseObject.CreateWithoutData(p.ClassName, p.ObjectId));
		}

		/// Saves what the client changed on an object into its stored row.
		internal static ParseObject Push(ParseObject c)
		{
			Open();
			if (c is ParseUser && (c.ObjectId == null || ParseUser.CurrentUser == null || ParseUser.CurrentUser.ObjectId != c.ObjectId))
				throw new ParseException("a user is created by signing up and saved only by its own session");
			ParseObject s = c.ObjectId == null ? ParseObject.Create(c.ClassName) : Get(c.ClassName, c.ObjectId);
			if (s == null) throw new ParseException("object not found for update");
			return Write(c, s);
		}

		static ParseObject Write(ParseObject c, ParseObject s)
		{
			ParseUser user = c as ParseUser;
			if (user != null && c.dirty.Contains("username") && ByName(user.Username) != null && ByName(user.Username) != s)
				throw new ParseException("Account already exists for this username.");
			foreach (string key in c.fields.Keys.Where(k => c.ObjectId == null || Changed(c, k)).ToList())
				s.fields[key] = ToServer(c.fields[key]);
			if (user != null && user.password != null) { s.fields["password"] = Hash(user.password); user.password = null; }
			Save(s);
			c.dirty.Clear();
			Checkpoint(c);
			c.ObjectId = s.ObjectId; c.CreatedAt = s.CreatedAt; c.UpdatedAt = s.UpdatedAt;
			return s;
		}

		static ParseUser ByName(string username) { return Rows("_User").FirstOrDefault(u => u.fields.ContainsKey("username") && (string)u.fields["username"] == username) as ParseUser; }
		static string Hash(string password) { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))); }

		internal static ParseUser SignUp(ParseUser c)
		{
			Open();
			if (string.IsNullOrEmpty(c.Username)) throw new ParseException("Cannot sign up user with an empty name.");
			if (string.IsNullOrEmpty(c.password)) throw new ParseException("Cannot sign up user with an empty password.");
			if (c.ObjectId != null) throw new ParseException("Cannot sign up a user that already exists.");
			c.dirty.Add("username");
			ParseUser s = new ParseUser();
			Write(c, s);
			foreach (KeyValuePair<string, object> f in Pull(s, null).fields) c.fields[f.Key] = f.Value;
			Checkpoint(c);
			return s;
		}

		internal static ParseUser LogIn(string username, string password)
		{
			Open();
			ParseUser s = ByName(username);
			if (s == null || !s.fields.ContainsKey("password") || (string)s.fields["password"] != Hash(password ?? ""))
				throw new ParseException("invalid login parameters");
			return s;
		}

		/// The user's session token, one a user as Parse's legacy sessions gave, made at its first log-in.
		internal static string SessionOf(ParseUser s)
		{
			// Each user keeps one token from its first log-in onward, whereas Parse Server makes a
			// new session for every log-in.
			if (!s.fields.ContainsKey("sessionToken")) { s.fields["sessionToken"] = "r:" + Guid.NewGuid().ToString("N"); Save(s); }
			return (string)s.fields["sessionToken"];
		}

		internal static ParseUser Become(string sessionToken)
		{
			Open();
			ParseUser s = Rows("_User").Cast<ParseUser>().FirstOrDefault(u => u.fields.ContainsKey("sessionToken") && (string)u.fields["sessionToken"] == sessionToken);
			if (s == null) throw new ParseException("invalid session token");
			return s;
		}

		/// Logs in (user null) or links (user given) the Facebook account with that id; a first log-in creates the user.
		internal static ParseUser FacebookLogIn(ParseUser user, string id, string token, DateTime expiration)
		{
			Open();
			if (string.IsNullOrEmpty(id)) throw new ParseException("no Facebook user id");
			ParseUser s = Rows("_User").Cast<ParseUser>().FirstOrDefault(u => FacebookId(u) == id);
			if (user != null)
			{
				if (ParseUser.CurrentUser == null || ParseUser.CurrentUser.ObjectId != user.ObjectId)
					throw new ParseException("only the logged-in user can be linked");
				if (s != null && s.ObjectId != user.ObjectId) throw new ParseException("this Facebook account is already linked to another user");
				s = (ParseUser)Get("_User", user.ObjectId);
			}
			else if (s == null)
			{
				s = new ParseUser();
				s.fields["username"] = NewId() + NewId();
			}
			s.fields["authData"] = new Dictionary<string, object> { { "facebook", new Dictionary<string, object> { { "id", id }, { "access_token", token }, { "expiration_date", expiration } } } };
			Save(s);
			return s;
		}

		static string FacebookId(ParseObject u)
		{
			object auth, fb;
			return u.fields.TryGetValue("authData", out auth) && ((IDictionary<string, object>)auth).TryGetValue("facebook", out fb) ? ((IDictionary<string, object>)fb)["id"] as string : null;
		}

		// The data file: {"Class": [row, ...]}; a row is {"objectId", "createdAt", "updatedAt", fields...}.
		// The seed file may also give a class as {"columns": [...], "rows": [[...], ...]}; its rows date from SeedDate.
		// Reads the data folder's file (the seed at first start); the session ends only when the folder changes.
		internal static void Load()
		{
			if (loadedPath != Engine.DataPath) ParseUser.CurrentUser = null;
			loadedPath = Engine.DataPath;
			classes.Clear(); index.Clear();
			random = new System.Random(1);
			string file = Path.Combine(loadedPath, FileName);
			bool seed = !File.Exists(file);
			JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(seed ? Path.Combine(AppContext.BaseDirectory, "Parse", "Server", "seed.json") : file)));
			reader.DateParseHandling = DateParseHandling.None;
			foreach (JProperty c in JObject.Load(reader).Properties())
			{
				IEnumerable<JObject> rows = c.Value is JObject
					? c.Value["rows"].Select(r => new JObject(c.Value["columns"].Zip(r, (k, v) => new JProperty((string)k, v))))
					: c.Value.Cast<JObject>();
				foreach (JObject r in rows)
				{
					ParseObject o = ParseObject.Create(c.Name);
					foreach (JProperty f in r.Properties())
					{
						object v = Dec(f.Value);
						if (f.Name == "objectId") o.ObjectId = (string)v;
						else if (f.Name == "createdAt") o.CreatedAt = (DateTime)v;
						else if (f.Name == "updatedAt") o.UpdatedAt = (DateTime)v;
						else o.fields[f.Name] = v;
					}
					if (o.ObjectId == null) o.ObjectId = NewId();
					o.CreatedAt = o.CreatedAt ?? SeedDate;
					o.UpdatedAt = o.UpdatedAt ?? o.CreatedAt;
					Rows(c.Name).Add(o);
					index[c.Name + "/" + o.ObjectId] = o;
				}
			}
			foreach (ParseObject o in index.Values)
				foreach (string key in o.fields.Keys.ToList()) o.fields[key] = Copy(o.fields[key], Resolve);
			if (seed) Write();
		}

		static void Write()
		{
			JObject root = new JObject();
			foreach (KeyValuePair<string, List<ParseObject>> c in classes)
				root[c.Key] = new JArray(c.Value.Select(o =>
				{
					JObject r = new JObject { { "objectId", o.ObjectId }, { "createdAt", Enc(o.CreatedAt.Value) }, { "updatedAt", Enc(o.UpdatedAt.Value) } };
					foreach (KeyValuePair<string, object> f in o.fields) r[f.Key] = Enc(f.Value);
					return r;
				}));
			File.WriteAllText(Path.Combine(loadedPath, FileName), root.ToString(Formatting.Indented));
		}

		static JToken Enc(object v)
		{
			ParseObject p = v as ParseObject;
			ParseFile file = v as ParseFile;
			if (p != null) return new JObject { { "__type", "Pointer" }, { "className", p.ClassName }, { "objectId", p.ObjectId } };
			if (file != null) return new JObject { { "__type", "File" }, { "name", file.Name } };
			if (v is DateTime) return new JObject { { "__type", "Date" }, { "iso", ParseValue.Utc((DateTime)v).ToString("o", CultureInfo.InvariantCulture) } };
			if (v == null || v is string || v is bool || ParseValue.IsNumber(v)) return new JValue(v);
			if (v is IDictionary)
			{
				JObject o = new JObject();
				foreach (DictionaryEntry e in (IDictionary)v) o[e.Key.ToString()] = Enc(e.Value);
				return o;
			}
			if (v is IEnumerable) return new JArray(((IEnumerable)v).Cast<object>().Select(Enc));
			return new JValue(v.ToString());
		}

		static object Dec(JToken t)
		{
			switch (t.Type)
			{
				case JTokenType.Object:
					JObject o = (JObject)t;
					string type = (string)o["__type"];
					if (type == "Pointer") return ParseObject.CreateWithoutData((string)o["className"], (string)o["objectId"]);
					if (type == "Date") return DateTime.Parse((string)o["iso"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
					if (type == "File") return new ParseFile((string)o["name"], null);
					return o.Properties().ToDictionary(f => f.Name, f => Dec(f.Value));
				case JTokenType.Array: return t.Select(Dec).ToList();
				case JTokenType.Integer:
					long l = (long)t;
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
				case JTokenType.Float: return (double)t;
				default: return ((JValue)t).Value;
			}
		}
	}
}
