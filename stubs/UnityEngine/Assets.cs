// Stand-in for Unity's assets and built-in components: textures with real pixels, materials, renderers,
// animator, audio, camera, colliders, immediate-mode GUI. Nothing is drawn or played; the GUI keeps what it would draw.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		/// <summary>
		/// The format, mipmap and linear arguments are ignored: every texture keeps one level of
		/// 32-bit RGBA pixels, which start as fully transparent black.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.width = width; this.height = height;
			pixels = new Color32[width * height];
		}
		void Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; }
		/// <summary>
		/// Coordinates outside the texture are always clamped to the edge, whereas Unity clamps or
		/// repeats them by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() { return pixels.Select(p => (Color)p).ToArray(); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++)
				for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
		}
		/// <summary>
		/// Does nothing, unlike Unity's upload to the graphics card; pixels set here can be read
		/// back at once without it.
		/// </summary>
		public void Apply() { }

		/// PNG, 8-bit RGBA, rows bottom-up as Unity stores them.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) { Color32 p = pixels[y * width + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }, 0, 4); }
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, width); BigEndian(header, 4, height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public bool LoadImage(byte[] data)
		{
			// Only non-palette 8-bit PNG is decoded; JPG, 16-bit or palette PNG gives false and
			// leaves the texture as it was, whereas Unity also loads JPG.
			if (data == null || data.Length < 33 || data[1] != 'P') return false;
			int w = 0, h = 0, bitDepth = 0, colorType = 0;
			MemoryStream idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= data.Length;)
			{
				int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR")
				{
					w = (data[pos + 8] << 24) | (data[pos + 9] << 16) | (data[pos + 10] << 8) | data[pos + 11];
					h = (data[pos + 12] << 24) | (data[pos + 13] << 16) | (data[pos + 14] << 8) | data[pos + 15];
					bitDepth = data[pos + 16]; colorType = data[pos + 17];
				}
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				pos += len + 12;
			}
			int channels = colorType == 6 ? 4 : colorType == 2 ? 3 : colorType == 4 ? 2 : 1;
			if (bitDepth != 8 || colorType == 3) return false;
			MemoryStream raw = new MemoryStream();
			idat.Position = 0;
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] b = raw.ToArray();
			int stride = w * channels;
			byte[] prev = new byte[stride], row = new byte[stride];
			Resize(w, h);
			for (int y = 0; y < h; y++)
			{
				int f = b[y * (stride + 1)];
				Array.Copy(b, y * (stride + 1) + 1, row, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? row[i - channels] : 0, up = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
					int add = f == 1 ? a : f == 2 ? up : f == 3 ? (a + up) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? up : c) : 0;
					row[i] = (byte)(row[i] + add);
				}
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					byte r = row[o], g = channels >= 3 ? row[o + 1] : r, bl = channels >= 3 ? row[o + 2] : r;
					byte al = channels == 4 ? row[o + 3] : channels == 2 ? row[o + 1] : (byte)255;
					pixels[(h - 1 - y) * w + x] = new Color32(r, g, bl, al);
				}
				byte[] t = prev; prev = row; row = t;
			}
			return true;
		}

		static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			BigEndian(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in body)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(len, 0, (int)~crc);
			s.Write(len, 0, 4);
		}
	}

	public class Sprite : Object { public Texture2D texture; }

	public class TextAsset : Object
	{
		byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with that name, never null, whereas Unity gives null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; values = new Dictionary<string, object>(source.values); }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture GetTexture(string name) { object v; return values.TryGetValue(name, out v) ? (Texture)v : null; }
		public void SetTexture(string name, Texture t) { values[name] = t; }
		public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) ? (Color)v : Color.white; }
		public void SetColor(string name, Color c) { values[name] = c; }
		public void SetFloat(string name, float f) { values[name] = f; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial = new Material((Shader)null);
		Material instanceMaterial;
		public bool enabled = true;
		/// Unity gives each renderer its own copy of the shared material on first access.
		public Material material
		{
			get { return instanceMaterial ?? (instanceMaterial = sharedMaterial = new Material(sharedMaterial)); }
			set { instanceMaterial = sharedMaterial = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Color color = Color.white; public Sprite sprite; }

	public struct AnimatorStateInfo
	{
		public int nameHash;
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		public int currentState;
		/// <summary>
		/// A plain polynomial hash of the characters, so its values need not equal Unity's for the
		/// same name.
		/// </summary>
		public static int StringToHash(string name) { int h = 0; foreach (char c in name) h = h * 31 + c; return h; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		// No controller: a trigger takes the Animator out of its state (the scene sets the entry state) on the next frame.
		public void SetTrigger(string name) { Engine.Post(() => currentState = 0); }
		public void SetTrigger(int id) { SetTrigger(id.ToString()); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { nameHash = currentState }; }
	}

	public class AudioClip : Object { public float length = 1f; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, since nothing plays; in Unity it turns false when a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f, depth;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// With no camera tagged MainCamera this falls back to any camera, where Unity gives null.
		/// </summary>
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Object.FindObjectOfType<Camera>(); } }
	}

	public class Collider2D : Behaviour { }
	public class Collision { public GameObject gameObject; }

	// Immediate-mode GUI: each frame's OnGUI draws its controls again. What was drawn is kept for the host, which presses a
	// button by its text or changes a text field's text; the control answers on the next OnGUI.
	public static class GUI
	{
		public static bool enabled = true;
		public static List<KeyValuePair<string, string>> Drawn = new List<KeyValuePair<string, string>>();
		internal static string owner;
		static string press, editFrom, editTo;

		public static void Label(Rect r, string text) { Draw("label \"" + text + "\""); }
		public static string TextField(Rect r, string text)
		{
			if (editFrom != null && text == editFrom) { text = editTo; editFrom = null; }
			Draw("text field \"" + text + "\"");
			return text;
		}
		public static bool Button(Rect r, string text)
		{
			Draw("button \"" + text + "\"" + (enabled ? "" : " (disabled)"));
			if (!enabled || press != text) return false;
			press = null;
			return true;
		}
		static void Draw(string control) { Drawn.Add(new KeyValuePair<string, string>(owner, control)); }

		/// A click on the button with that text, if the last frame drew it enabled; it answers true on the next OnGUI.
		public static bool Press(string text) { press = Drawn.Any(d => d.Value == "button \"" + text + "\"") ? text : null; return press != null; }
		/// Types text into the field the last frame drew with that text.
		public static bool Edit(string from, string to) { editFrom = Drawn.Any(d => d.Value == "text field \"" + from + "\"") ? from : null; editTo = to; return editFrom != null; }
		internal static void EndFrame() { press = null; editFrom = null; }
	}
	public class GUILayoutOption { }
	public static class GUILayout
	{
		public static void BeginArea(Rect r) { }
		public static void EndArea() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(new Rect(), text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(new Rect(), text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(new Rect(), text); }
	}
}
