// The start: plays the Unity player. Builds the scenes the code loads, runs frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class HostProgram
{
	/// <summary>
	/// Filled by Boot from settings.json and read there for the seed, hosts and port; it stays null
	/// until Boot has run.
	/// </summary>
	public static JObject Settings;

	public static int Main(string[] args)
	{
		string data = "./data";
		int seed = -1;
		string scene = null;
		// Flags are read in pairs, so a flag in the last position has no value and is skipped. An
		// unrecognised word moves on by one, so the word after it is checked as a flag.
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--seed") seed = int.Parse(args[++i]);
			else if (args[i] == "--scene") scene = args[++i];
		}
		// Boot runs once before the read loop, so the first command already sees the loaded scene
		// after one frame.
		Boot(data, seed, scene);
		string line;
		// The loop stops when the engine reports a quit request or when standard input ends and
		// ReadLine returns null.
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string output = Execute(line);
			// Text that is printed already ends with a newline, so Write is used. Callbacks print
			// straight to the console during the command, so their lines come before this output.
			if (output.Length > 0) Console.Write(output);
		}
		return 0;
	}

	/// Starts the program as the player does: settings, web stand-ins, scenes, then scene 0 (or the tool scene named).
	public static void Boot(string dataDir, int seed = -1, string scene = null)
	{
		// The settings file is read from the executable's directory, not from dataDir, and a
		// missing or malformed file throws out of Boot.
		Settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));
		// A seed of -1 means "not given" and falls back to the settings seed. Any non-negative
		// value wins, so --seed 0 really uses 0.
		Engine.Init(dataDir, seed >= 0 ? seed : (int)Settings["seed"]);
		WWW.Hosts = Settings["hosts"].ToObject<Dictionary<string, string>>();
		WebStandIns.Start((int)Settings["port"]);
		Engine.RegisterScene(0, "LoadingScene", () => new GameObject("LoadingScene").AddComponent<LoadingScene>());
		Engine.RegisterScene(1, "Menu", MenuScene.Build);
		Engine.RegisterScene(2, "UnloadAssets", () => new GameObject("UnloadAssets").AddComponent<UnloadAssets>());
		Engine.RegisterScene(3, "Match", MatchScene.Build);
		ToolScenes.Register();
		// Without a scene name, index 0 loads; a named tool scene is first turned into its index.
		Engine.Load(scene == null ? 0 : ToolScenes.Index(scene));
		Engine.Frame();
	}

	/// Runs one typed command and returns what it prints.
	public static string Execute(string line)
	{
		// The verb is the text up to the first space and the rest is trimmed, so "wait 1.5" gives
		// "wait" and "1.5". An empty line gives the verb "" and prints nothing.
		line = line.Trim();
		string verb = line.Split(' ')[0], rest = line.Substring(verb.Length).Trim();
		try
		{
			switch (verb)
			{
				case "show": return Show();
				// The number is parsed with the invariant culture, so "0.5" works whatever the
				// machine's locale.
				case "wait": Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); return "";
				// After call and type, one frame runs so the handler's effects are applied before
				// the next command.
				case "call": Call(rest); Engine.Frame(); return "";
				case "scene": case "set": case "press": return ToolScenes.Execute(verb, rest);
				case "type": Type(rest); Engine.Frame(); return "";
				case "quit": Engine.Quit(); return "";
				case "": return "";
			}
			return "unknown command: " + verb + "\n";
		}
		catch (Exception e)
		{
			// Reflection wraps exceptions thrown inside the invoked method in
			// TargetInvocationException, so the inner message is reported instead. Any error
			// becomes a printed line and the read loop goes on.
			return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message + "\n";
		}
	}

	/// <summary>
	/// activeInHierarchy holds only when the object and all of its parents are active.
	/// </summary>
	static IEnumerable<GameObject> Active() { return Engine.Objects.Where(g => g.activeInHierarchy); }

	/// Runs a tap's handler: <GameObject name>.<Component>.<Method> [arguments].
	public static void Call(string spec)
	{
		// The lazy first group lets the object name contain dots and spaces, because the last two
		// dotted words before any arguments are taken as component and method. For example
		// "A.B.Comp.Run 1.5" gives object "A.B", component "Comp", method "Run" and the argument
		// "1.5".
		var m = Regex.Match(spec, @"^(.*?)\.(\w+)\.(\w+)(?:\s+(.*))?$");
		if (!m.Success) throw new ArgumentException("use: call <GameObject>.<Component>.<Method> [arguments]");
		string compName = m.Groups[2].Value, method = m.Groups[3].Value;
		Component target = Target(m.Groups[1].Value, compName);
		// Arguments are split on spaces. A quoted run followed by a space or the end is one
		// argument without its quotes. A quoted run reaching the end keeps its inner quotes, so
		// `"a "b" c"` gives a "b" c.
		string[] args = m.Groups[4].Success ? Regex.Matches(m.Groups[4].Value, @"""([^""]*)""(?= |$)|""(.*)""$|([^ ]+)").Select(a => a.Groups[1].Success ? a.Groups[1].Value : a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Value).ToArray() : new string[0];
		MethodInfo mi = null;
		// The search climbs from the concrete type to its base types and stops at the first type
		// that declares the name, so the most derived declaration wins. Among its overloads, the
		// one whose count of non-delegate parameters is nearest the argument count is chosen.
		for (System.Type t = target.GetType(); t != null && mi == null; t = t.BaseType)
			mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(x => x.Name == method).OrderBy(x => Math.Abs(x.GetParameters().Count(p => !IsDelegate(p)) - args.Length)).FirstOrDefault();
		if (mi == null) throw new ArgumentException(compName + " has no " + method);
		ParameterInfo[] ps = mi.GetParameters();
		object[] values = new object[ps.Length];
		// Delegate parameters get a printing callback and use up no argument. Other parameters
		// take the arguments in order, and extra arguments are ignored. Once the arguments run
		// out, a GameObject parameter gets the target's own object, then a declared default is
		// used, else null, which reflection passes as the zero value for value types.
		for (int i = 0, a = 0; i < ps.Length; i++)
			values[i] = IsDelegate(ps[i]) ? Printer(ps[i].ParameterType, method) : a < args.Length ? Convert(args[a++], ps[i].ParameterType)
				: ps[i].ParameterType == typeof(GameObject) ? target.gameObject : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
		object r = mi.Invoke(target, values);
		// A returned IEnumerator is started as a coroutine on the target. If the target is not a
		// MonoBehaviour, the cast throws and Execute reports it as an error.
		if (r is System.Collections.IEnumerator) ((MonoBehaviour)target).StartCoroutine((System.Collections.IEnumerator)r);
	}

	/// The component of that type (or base type) on an active object of that name; of buttons of one name, an enabled one.
	public static Component Target(string goName, string compName)
	{
		// The type name is matched against the component's own type or its immediate base type
		// only. OrderBy puts false first, so enabled buttons and components that are not buttons
		// come before disabled buttons.
		Component target = Active().Where(g => g.name == goName).SelectMany(g => g.GetComponents<Component>())
			.Where(c => c.GetType().Name == compName || c.GetType().BaseType.Name == compName).OrderBy(c => c is UIButton && !((UIButton)c).isEnabled).FirstOrDefault();
		if (target == null) throw new ArgumentException("no active " + goName + " with " + compName);
		return target;
	}

	static bool IsDelegate(ParameterInfo p) { return typeof(Delegate).IsAssignableFrom(p.ParameterType); }

	/// A callback that prints what it is called with.
	static Delegate Printer(System.Type type, string method)
	{
		// Builds a lambda of the exact delegate type whose arguments are boxed into an object
		// array and passed to PrintCallback with the method name. So an Action<int,string> invoked
		// with (3,"ok") for Buy prints "Buy answered: 3 ok".
		MethodInfo invoke = type.GetMethod("Invoke");
		var ps = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
		var print = typeof(HostProgram).GetMethod(nameof(PrintCallback), BindingFlags.NonPublic | BindingFlags.Static);
		var body = System.Linq.Expressions.Expression.Call(print, System.Linq.Expressions.Expression.Constant(method),
			System.Linq.Expressions.Expression.NewArrayInit(typeof(object), ps.Select(p => System.Linq.Expressions.Expression.Convert(p, typeof(object)))));
		return System.Linq.Expressions.Expression.Lambda(type, body, ps).Compile();
	}

	static void PrintCallback(string method, object[] values)
	{
		Console.WriteLine(method + " answered: " + string.Join(" ", values.Select(v => v == null ? "null" : v.ToString())));
	}

	static object Convert(string s, System.Type t)
	{
		// A GameObject is found by name among active objects, and no match gives null rather than
		// an error. Other text goes through Enum.Parse or ChangeType with the invariant culture,
		// and bad text throws.
		if (t == typeof(GameObject)) return Active().FirstOrDefault(g => g.name == s);
		if (t.IsEnum) return Enum.Parse(t, s);
		return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// Types into the UIInput on the named object; its onChange runs.
	public static void Type(string rest)
	{
		// Longest names are tried first, so an object named "Name" does not take text meant for
		// "Name Input". The text must follow the name and one space. The value is cleared first so
		// the typed text replaces the old text instead of adding to it.
		foreach (GameObject g in Active().Where(g => rest.StartsWith(g.name + " ") && g.GetComponent<UIInput>() != null).OrderByDescending(g => g.name.Length))
		{
			UIInput input = g.GetComponent<UIInput>();
			input.value = "";
			input.Insert(rest.Substring(g.name.Length + 1));
			return;
		}
		// When no input matches, the tool scene's GUI fields are tried before the command fails.
		if (ToolScenes.TypeGui(rest)) return;
		throw new ArgumentException("no active input in: " + rest);
	}

	/// The active panels and popups, with each active widget's text, value or sprite.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (CustomPanel p in Active().Select(g => g.GetComponent<CustomPanel>()).Where(p => p != null))
		{
			sb.Append(p is CustomPopUp ? "popup " : "panel ").Append(p.name).Append('\n');
			Widgets(p.transform, sb);
		}
		ToolScenes.ShowGui(sb);
		return sb.ToString();
	}

	static void Widgets(Transform t, StringBuilder sb)
	{
		foreach (Transform c in t)
		{
			// Inactive children are skipped together with everything under them. Child panels are
			// skipped too because Show lists them as panels of their own.
			if (!c.gameObject.activeInHierarchy || c.GetComponent<CustomPanel>() != null) continue;
			string v = Describe(c.gameObject);
			if (v != null) sb.Append("  ").Append(c.name).Append(": ").Append(v).Append('\n');
			// The recursion goes on even when a child has no description, so widgets under plain
			// containers still appear.
			Widgets(c, sb);
		}
	}

	static string Describe(GameObject g)
	{
		// The first component found in this order decides the single line, so an object with both
		// a button and a sprite shows as a button.
		UIInput input = g.GetComponent<UIInput>();
		if (input != null) return "input \"" + input.value + "\"";
		UILabel label = g.GetComponent<UILabel>();
		if (label != null) return "\"" + label.text + "\"" + Tint(label.color);
		UIToggle toggle = g.GetComponent<UIToggle>();
		if (toggle != null) return "toggle " + toggle.value;
		UIProgressBar bar = g.GetComponent<UIProgressBar>();
		// The value is rounded to at most two decimals, so 0.456 prints as 0.46 and 1 prints as 1.
		if (bar != null) return "value " + bar.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
		UIButton button = g.GetComponent<UIButton>();
		if (button != null) return button.isEnabled ? "button" : "button (disabled)";
		UISprite sprite = g.GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) return "sprite " + sprite.spriteName;
		return null;
	}

	/// A label's colour where it is not white (a marked table row, the current week).
	static string Tint(Color32 c)
	{
		// Alpha is ignored and only non-white colours are noted; for example (255,0,0) gives "
		// color #FF0000".
		return c.r == 255 && c.g == 255 && c.b == 255 ? "" : string.Format(" color #{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
	}
}
