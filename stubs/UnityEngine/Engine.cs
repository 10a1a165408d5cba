// Stand-in for the Unity player loop: frames, life cycle, scenes, Instantiate; the control surface of the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances Time.time and Time.deltaTime by exactly this fixed step, whereas in
		/// Unity deltaTime follows the real duration of each frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		internal class Invocation { public MonoBehaviour owner; public string method; public Action action; public float at, repeat; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<Action> posted = new List<Action>();
		static Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		static int building;
		static AsyncOperation pendingLoad;
		public static List<Exception> Errors = new List<Exception>();
		public static string DataPath = "data";
		public static bool QuitRequested;
		public static int FrameCount;
		public static int LoadedLevel = -1;
		public static Action<string> Log = Console.WriteLine;
		public static GameObject[] Objects { get { return objects.ToArray(); } }

		public static void Init(string dataPath, int seed)
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); posted.Clear(); Errors.Clear();
			pendingLoad = null; building = 0; QuitRequested = false; FrameCount = 0; LoadedLevel = -1;
			Time.time = 0f;
			DataPath = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(DataPath);
			PlayerPrefs.Load();
			Random.InitState(seed);
		}

		public static void RegisterScene(int index, string name, Action build) { scenes[index] = new KeyValuePair<string, Action>(name, build); }
		public static void Post(Action a) { lock (posted) posted.Add(a); }
		internal static void Timer(float t, Action a) { invokes.Add(new Invocation { action = a, at = Time.time + t }); }

		/// Runs build with Awake deferred until it returns, as a scene load does.
		public static void Build(Action build)
		{
			int first = objects.Count;
			building++;
			try { build(); }
			finally { building--; }
			if (building == 0)
				foreach (GameObject go in objects.Skip(first).ToArray())
					if (go.transform.parent == null && go.activeInHierarchy) Activate(go);
		}

		/// Marks an object tree as an asset (a prefab): never woken, only cloned.
		public static GameObject Prefab(GameObject go) { go.isAsset = true; return go; }

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		/// Ends the program as the player does: every live behaviour gets OnApplicationQuit first.
		public static void Quit()
		{
			if (QuitRequested) return;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.enabledState && !mb.destroyed) Call(mb, "OnApplicationQuit");
			QuitRequested = true;
		}

		/// <summary>
		/// Frame never calls FixedUpdate, which Unity runs at its own fixed rate alongside Update,
		/// so a behaviour that relies on FixedUpdate does nothing under this stub.
		/// </summary>
		public static void Frame()
		{
			Time.deltaTime = FrameTime;
			Action[] actions;
			lock (posted) { actions = posted.ToArray(); posted.Clear(); }
			foreach (Action a in actions) Guard(a);
			StartPending();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.enabledState && !mb.destroyed) Call(mb, "Update");
			RunCoroutines(false);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.enabledState && !mb.destroyed) Call(mb, "LateUpdate");
			GUI.Drawn.Clear();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.enabledState && !mb.destroyed && Find(mb.GetType(), "OnGUI", 0) != null) { GUI.enabled = true; GUI.owner = mb.name; Call(mb, "OnGUI"); }
			GUI.EndFrame();
			RunCoroutines(true);
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.at > Time.time + 0.0001f || !invokes.Contains(i)) continue;
				if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
				if (i.action != null) Guard(i.action);
				else if (!i.owner.destroyed) Invoke(i.owner, i.method, null);
			}
			DestroyQueued();
			coroutines.RemoveAll(c => c.done);
			if (pendingLoad != null)
			{
				pendingLoad.progress = 0.9f;
				if (pendingLoad.allowSceneActivation) { AsyncOperation op = pendingLoad; pendingLoad = null; Load(op.level); op.progress = 1f; op.isDone = true; }
			}
			FrameCount++;
			Time.time += FrameTime;
		}

		static void StartPending()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.started && mb.enabledState && !mb.destroyed)
					{
						mb.started = true; any = true;
						Call(mb, "Start");
					}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.Ready(endOfFrame)) c.Step();
			}
		}

		internal static AsyncOperation LoadLevel(int index)
		{
			if (!scenes.ContainsKey(index)) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return new AsyncOperation(); }
			pendingLoad = new AsyncOperation { level = index };
			return pendingLoad;
		}

		/// Loads a scene now: destroys what was not kept, builds the new one and tells everyone.
		public static void Load(int index)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.persistent) DestroyNow(go);
			LoadedLevel = index;
			Build(scenes[index].Value);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.enabledState && !mb.destroyed) Call(mb, "OnLevelWasLoaded", index);
			DestroyQueued();
		}

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			if (building == 0 && c.gameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabledFlag && !mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enabledState = true;
				Call(mb, "OnEnable");
			}
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.children.ToArray())
				foreach (GameObject g in Tree(t.gameObject)) yield return g;
		}

		internal static void Activate(GameObject go)
		{
			if (building > 0) return;
			foreach (GameObject g in Tree(go))
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (g.activeInHierarchy) Wake(c);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (GameObject g in Tree(go))
				foreach (Component c in g.components.ToArray())
					Disable(c as MonoBehaviour);
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb == null || !mb.enabledState) return;
			mb.enabledState = false;
			Call(mb, "OnDisable");
		}

		internal static void EnableChanged(Behaviour b, bool value)
		{
			if (value) Wake(b);
			else Disable(b as MonoBehaviour);
		}

		static void DestroyQueued()
		{
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				GameObject[] tree = Tree(go).Reverse().ToArray();
				// As Unity: every behaviour of the tree gets OnDestroy while its siblings still exist.
				foreach (MonoBehaviour b in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
				{
					Disable(b);
					if (b.awoken) { b.awoken = false; Call(b, "OnDestroy"); }
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray()) DestroyNow(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component comp = o as Component;
			if (comp == null) { o.destroyed = true; return; }
			MonoBehaviour mb = comp as MonoBehaviour;
			if (mb != null)
			{
				Disable(mb);
				if (mb.awoken) Call(mb, "OnDestroy");
				behaviours.Remove(mb);
				invokes.RemoveAll(i => i.owner == mb);
				foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
			}
			comp.destroyed = true;
			if (!(comp is Transform)) comp.gameObject.components.Remove(comp);
		}

		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && (x.GetParameters().Length == args || (args == 1 && x.GetParameters().Length == 0)));
			return methods[key] = m;
		}

		/// Calls a life-cycle method by name, as Unity does; an IEnumerator result runs as a coroutine.
		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = Find(mb.GetType(), name, args.Length);
			if (m == null) return;
			object r = Invoke(mb, m, args);
			if (r is IEnumerator && mb.gameObject.activeInHierarchy) mb.StartCoroutine((IEnumerator)r);
		}

		internal static object Invoke(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Find(mb.GetType(), name, value == null ? 0 : 1) ?? Find(mb.GetType(), name, 1);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return null; }
			return Invoke(mb, m, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
		}

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, m.GetParameters().Length == args.Length ? args : new object[0]); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}

		internal static bool CallMessage(Component c, string name, object value)
		{
			MethodInfo m = Find(c.GetType(), name, 1);
			if (m == null) return false;
			object r = Invoke(c, m, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
			if (r is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			return true;
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// Instantiate: a deep copy of the object tree, references inside the tree pointing at the copies.
		internal static Object Clone(Object original, Transform parent)
		{
			GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			building++;
			try
			{
				root = CloneTree(srcRoot, null, map);
				root.name = srcRoot.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map.ToArray())
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			}
			finally { building--; }
			if (parent != null) root.transform.SetParent(parent, false);
			if (building == 0 && root.activeInHierarchy) Activate(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			if (parent != null) t.SetParent(parent, false);
			t.localPosition = src.transform.localPosition; t.localScale = src.transform.localScale; t.localRotation = src.transform.localRotation;
			foreach (Component c in src.components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(go);
					go.components.Add(copy);
					if (c is Behaviour) ((Behaviour)copy).enabledFlag = ((Behaviour)c).enabledFlag;
					map[c] = copy;
					Added(copy);
				}
			foreach (Transform child in src.transform.children.ToArray())
				CloneTree(child.gameObject, t, map);
			return go;
		}

		static readonly object Skip = new object();

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every instance field is copied, private ones included unless marked
					// NonSerialized, whereas Unity's Instantiate copies only serialized fields, so
					// a private field without SerializeField keeps the original's value here but
					// not in Unity.
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					object v = CloneValue(f.GetValue(src), map);
					if (v != Skip) f.SetValue(dst, v);
				}
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			Type type = v.GetType();
			if (v is Array)
			{
				Array a = (Array)v, copy = Array.CreateInstance(type.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) { object e = CloneValue(a.GetValue(i), map); copy.SetValue(e == Skip ? null : e, i); }
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[v] = list;
				foreach (object e in (IList)v) { object c = CloneValue(e, map); list.Add(c == Skip ? null : c); }
				return list;
			}
			if (type.IsSerializable && !(v is IDictionary) && !(v is Delegate))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[v] = copy;
				CopyFields(v, copy, type, map);
				return copy;
			}
			return Skip;
		}
	}
}
