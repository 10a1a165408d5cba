// Stand-in for the Parse SDK's ParseObject: fields kept in memory, saved to and fetched from the in-process server (Parse.Server.ServerStore).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Parse.Server;

namespace Parse
{
	public class ParseObject : INotifyPropertyChanged
	{
		internal Dictionary<string, object> fields = new Dictionary<string, object>();
		internal HashSet<string> dirty = new HashSet<string>();
		internal Dictionary<string, string> saved = new Dictionary<string, string>();
		public event PropertyChangedEventHandler PropertyChanged;

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; internal set; }
		public string ObjectId { get; set; }
		public DateTime? CreatedAt { get; internal set; }
		public DateTime? UpdatedAt { get; internal set; }
		public ICollection<string> Keys { get { return fields.Keys; } }

		public static ParseObject Create(string className) { return className == "_User" ? new ParseUser() : new ParseObject(className); }

		public static ParseObject CreateWithoutData(string className, string objectId)
		{
			ParseObject o = Create(className);
			o.ObjectId = objectId;
			return o;
		}

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; Changed(key); }
		}

		public void Add(string key, object value) { fields.Add(key, value); Changed(key); }
		public bool ContainsKey(string key) { return fields.ContainsKey(key); }
		public T Get<T>(string key) { return (T)ParseValue.To(fields[key], typeof(T)); }

		public bool TryGetValue<T>(string key, out T result)
		{
			result = default(T);
			object v;
			if (!fields.TryGetValue(key, out v)) return false;
			try { result = (T)ParseValue.To(v, typeof(T)); return true; }
			catch (Exception) { return false; }
		}

		/// <summary>
		/// Adds locally and saves the sum as a plain value, unlike the Parse SDK, which sends an
		/// atomic increment to the server.
		/// </summary>
		public void Increment(string key, long amount) { this[key] = fields.ContainsKey(key) ? (object)(Get<long>(key) + amount) : amount; }
		public void Increment(string key, double amount) { this[key] = (fields.ContainsKey(key) ? Get<double>(key) : 0) + amount; }

		void Changed(string key)
		{
			dirty.Add(key);
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(key));
		}

		public Task SaveAsync() { return ParseTasks.Later(() => ServerStore.Push(this)); }
		public Task DeleteAsync() { return ParseTasks.Later(() => { ServerStore.Delete(ServerStore.Get(ClassName, ObjectId)); return true; }); }

		public Task<ParseObject> FetchAsync()
		{
			ParseObject copy = null;
			return ParseTasks.Later(() => { copy = ServerStore.Pull(this, null); return this; },
				r => { fields = copy.fields; saved = copy.saved; CreatedAt = copy.CreatedAt; UpdatedAt = copy.UpdatedAt; dirty.Clear(); });
		}

		public static Task SaveAllAsync<T>(IEnumerable<T> objects) where T : ParseObject
		{
			return ParseTasks.Later(() => { foreach (T o in objects.ToList()) ServerStore.Push(o); return true; });
		}
	}

	public static class ParseExtensions
	{
		public static Task SaveAllAsync<T>(this IEnumerable<T> objects) where T : ParseObject { return ParseObject.SaveAllAsync(objects); }
	}

	/// <summary>
	/// Empty in this stub, unlike the Parse SDK's ParseRelation, which has Add, Remove and Query.
	/// </summary>
	public class ParseRelation<T> where T : ParseObject { }

	// Conversions of stored values to the type a Get<T> asks for.
	internal static class ParseValue
	{
		internal static object To(object v, Type t)
		{
			if (v == null)
			{
				if (t.IsValueType && Nullable.GetUnderlyingType(t) == null) throw new InvalidCastException("null is not a " + t.Name);
				return null;
			}
			if (t.IsInstanceOfType(v)) return v;
			Type u = Nullable.GetUnderlyingType(t);
			if (u != null) return To(v, u);
			if ((t.IsPrimitive || t == typeof(decimal)) && v.GetType().IsPrimitive) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			IList list = v as IList;
			if (t.IsArray && list != null)
			{
				Array a = Array.CreateInstance(t.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++) a.SetValue(To(list[i], t.GetElementType()), i);
				return a;
			}
			if (t.IsGenericType)
			{
				Type def = t.GetGenericTypeDefinition();
				Type[] args = t.GetGenericArguments();
				if (list != null && (def == typeof(List<>) || def == typeof(IList<>) || def == typeof(IEnumerable<>)))
				{
					IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
					foreach (object e in list) l.Add(To(e, args[0]));
					return l;
				}
				IDictionary d = v as IDictionary;
				if (d != null && (def == typeof(Dictionary<,>) || def == typeof(IDictionary<,>)))
				{
					IDictionary r = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
					foreach (DictionaryEntry e in d) r[e.Key] = To(e.Value, args[1]);
					return r;
				}
			}
			throw new InvalidCastException("Unable to cast " + v.GetType().Name + " to " + t.Name);
		}

		internal static bool IsNumber(object v) { return v != null && v.GetType().IsPrimitive && !(v is bool) && !(v is char); }

		internal static bool Same(object a, object b)
		{
			ParseObject pa = a as ParseObject, pb = b as ParseObject;
			if (pa != null || pb != null) return pa != null && pb != null && pa.ClassName == pb.ClassName && pa.ObjectId == pb.ObjectId;
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
			if (a is DateTime && b is DateTime) return Utc((DateTime)a) == Utc((DateTime)b);
			return Equals(a, b);
		}

		internal static int? Compare(object a, object b)
		{
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (a is DateTime && b is DateTime) return Utc((DateTime)a).CompareTo(Utc((DateTime)b));
			if (a is string && b is string) return string.CompareOrdinal((string)a, (string)b);
			return null;
		}

		internal static DateTime Utc(DateTime d) { return d.Kind == DateTimeKind.Utc ? d : d.ToUniversalTime(); }
	}

	// Tasks that end on a later frame, as a network call would: the work runs now, the answer arrives next frame.
	internal static class ParseTasks
	{
		/// <summary>
		/// The work runs synchronously inside the call and only the result waits a frame, unlike
		/// the Parse SDK, whose calls run in the background; the caller therefore waits for the
		/// store here.
		/// </summary>
		internal static Task<T> Later<T>(Func<T> work, Action<T> done = null)
		{
			TaskCompletionSource<T> source = new TaskCompletionSource<T>();
			try
			{
				T result = work();
				UnityEngine.Engine.Post(() =>
				{
					try { if (done != null) done(result); source.SetResult(result); }
					catch (Exception e) { source.SetException(e); }
				});
			}
			catch (Exception e)
			{
				Exception error = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				UnityEngine.Engine.Post(() => source.SetException(error));
			}
			return source.Task;
		}
	}
}
