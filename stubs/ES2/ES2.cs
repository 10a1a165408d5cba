// Stand-in for Easy Save 2: values saved as JSON files in the data folder, in order and by "?tag=", read back with the same types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ES2Settings { }

/// A file is a list of entries {tag (null when written without one), value}; "name?tag=x" names entry x of file "name".
public static class ES2
{
	internal static string FilePath(string path) { return Path.Combine(Application.persistentDataPath, path.Split('?')[0]); }
	internal static string Tag(string path) { int i = path.IndexOf("?tag="); return i < 0 ? null : path.Substring(i + 5); }

	internal static List<JObject> Entries(byte[] data)
	{
		return data == null || data.Length == 0 ? new List<JObject>() : ((JArray)JsonText.Parse(Encoding.UTF8.GetString(data))).Cast<JObject>().ToList();
	}

	internal static List<JObject> Entries(string path) { string file = FilePath(path); return Entries(File.Exists(file) ? File.ReadAllBytes(file) : null); }
	internal static void Write(string path, List<JObject> entries) { File.WriteAllText(FilePath(path), new JArray(entries).ToString(Formatting.None)); }
	internal static JObject Entry(string tag, object value) { return new JObject { ["tag"] = tag, ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value) }; }

	/// With a tag the entry is added or replaced; without one the file holds just this value. A Texture2D is written as PNG.
	public static void Save<T>(T value, string path)
	{
		if (value is Texture2D) { File.WriteAllBytes(FilePath(path), (value as Texture2D).EncodeToPNG()); return; }
		string tag = Tag(path);
		List<JObject> entries = tag == null ? new List<JObject>() : Entries(path);
		entries.RemoveAll(e => tag != null && (string)e["tag"] == tag);
		entries.Add(Entry(tag, value));
		Write(path, entries);
	}

	public static T Load<T>(string path)
	{
		using (ES2Reader reader = ES2Reader.Create(path)) return Tag(path) == null ? reader.Read<T>() : reader.Read<T>(Tag(path));
	}

	public static bool Exists(string path)
	{
		return Tag(path) == null ? File.Exists(FilePath(path)) : Entries(path).Any(e => (string)e["tag"] == Tag(path));
	}

	public static void Delete(string path)
	{
		if (Tag(path) == null) { File.Delete(FilePath(path)); return; }
		List<JObject> entries = Entries(path);
		entries.RemoveAll(e => (string)e["tag"] == Tag(path));
		Write(path, entries);
	}

	/// The file holds PNG bytes.
	public static Texture2D LoadImage(string path)
	{
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(FilePath(path)));
		return texture;
	}
}

/// Collects entries and writes the whole file on Save; Dispose without Save writes nothing.
public class ES2Writer : IDisposable
{
	string path;
	List<JObject> entries = new List<JObject>();

	public static ES2Writer Create(string path) { return new ES2Writer { path = path }; }
	public static ES2Writer Create(string path, ES2Settings settings) { return Create(path); }

	public void Write<T>(T value) { entries.Add(ES2.Entry(null, value)); }
	public void Write<T>(T value, string tag) { entries.RemoveAll(e => (string)e["tag"] == tag); entries.Add(ES2.Entry(tag, value)); }
	public void Save() { ES2.Write(path, entries); }
	public void Save(bool checkForOverwrite) { Save(); }
	public void Dispose() { }
}

/// Read<T>() reads the entries in the order written; Read<T>(tag) finds the tagged one.
public class ES2Reader : IDisposable
{
	List<JObject> entries;
	int next;

	public static ES2Reader Create(string path)
	{
		if (!File.Exists(ES2.FilePath(path))) throw new FileNotFoundException("No Easy Save file " + path);
		return new ES2Reader { entries = ES2.Entries(path) };
	}

	public static ES2Reader Create(string path, ES2Settings settings) { return Create(path); }
	public static ES2Reader Create(byte[] data, ES2Settings settings) { return new ES2Reader { entries = ES2.Entries(data) }; }

	public T Read<T>()
	{
		if (next >= entries.Count) throw new EndOfStreamException("No more data to read");
		return entries[next++]["value"].ToObject<T>();
	}

	public T Read<T>(string tag)
	{
		JObject entry = entries.Find(e => (string)e["tag"] == tag);
		if (entry == null) throw new KeyNotFoundException("No tag " + tag);
		return entry["value"].ToObject<T>();
	}

	public bool TagExists(string tag) { return entries.Any(e => (string)e["tag"] == tag); }
	public void Dispose() { }
}
