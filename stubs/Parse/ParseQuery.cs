// Stand-in for the Parse SDK's ParseQuery<T>: the filters, Include, Limit, Skip and Or the game uses, run over the in-process server's rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse.Server;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		internal string className;
		List<Func<ParseObject, bool>> conditions = new List<Func<ParseObject, bool>>();
		internal List<string> includes = new List<string>();
		int limit = 100;
		int skip = 0;

		public ParseQuery(string className) { this.className = className; }

		ParseQuery<T> With(Func<ParseObject, bool> condition)
		{
			ParseQuery<T> q = new ParseQuery<T>(className) { limit = limit, skip = skip };
			q.conditions.AddRange(conditions);
			q.includes.AddRange(includes);
			if (condition != null) q.conditions.Add(condition);
			return q;
		}

		static bool Field(ParseObject o, string key, out object v)
		{
			v = key == "objectId" ? o.ObjectId : key == "createdAt" ? (object)o.CreatedAt : key == "updatedAt" ? (object)o.UpdatedAt : null;
			return v != null || o.fields.TryGetValue(key, out v);
		}

		static Func<ParseObject, bool> Compared(string key, object value, Func<int, bool> test)
		{
			return o => { object v; int? c; return Field(o, key, out v) && (c = ParseValue.Compare(v, value)).HasValue && test(c.Value); };
		}

		public ParseQuery<T> WhereEqualTo(string key, object value) { return With(o => { object v; return Field(o, key, out v) && ParseValue.Same(v, value); }); }
		public ParseQuery<T> WhereNotEqualTo(string key, object value) { return With(o => { object v; return !Field(o, key, out v) || !ParseValue.Same(v, value); }); }
		public ParseQuery<T> WhereGreaterThan(string key, object value) { return With(Compared(key, value, c => c > 0)); }
		public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value) { return With(Compared(key, value, c => c >= 0)); }
		public ParseQuery<T> WhereLessThan(string key, object value) { return With(Compared(key, value, c => c < 0)); }
		public ParseQuery<T> WhereExists(string key) { return With(o => { object v; return Field(o, key, out v); }); }
		public ParseQuery<T> WhereDoesNotExist(string key) { return With(o => { object v; return !Field(o, key, out v); }); }

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			List<object> set = values.Cast<object>().ToList();
			return With(o => { object v; return Field(o, key, out v) && set.Any(x => ParseValue.Same(v, x)); });
		}

		public ParseQuery<T> WhereMatchesQuery<TOther>(string key, ParseQuery<TOther> query) where TOther : ParseObject
		{
			return With(o => { object v; return Field(o, key, out v) && v is ParseObject && query.Matches(ServerStore.Resolve((ParseObject)v)); });
		}

		/// <summary>
		/// Runs any delegate against the stored rows, unlike the Parse SDK, where a LINQ Where is
		/// turned into server constraints and only supported expressions work.
		/// </summary>
		public ParseQuery<T> Where(Func<T, bool> predicate) { return With(o => predicate((T)o)); }
		public ParseQuery<T> Include(string key) { ParseQuery<T> q = With(null); q.includes.Add(key); return q; }
		public ParseQuery<T> Limit(int count) { ParseQuery<T> q = With(null); q.limit = Math.Min(count, 1000); return q; }
		public ParseQuery<T> Skip(int count) { ParseQuery<T> q = With(null); q.skip = count; return q; }

		/// <summary>
		/// An instance method here; in the Parse SDK, Or is a static method of ParseQuery that
		/// takes the queries to join.
		/// </summary>
		public ParseQuery<T> Or(params ParseQuery<T>[] queries)
		{
			ParseQuery<T> self = this;
			ParseQuery<T> q = new ParseQuery<T>(className) { limit = limit };
			q.includes.AddRange(includes);
			q.conditions.Add(o => self.Matches(o) || queries.Any(x => x.Matches(o)));
			return q;
		}

		internal bool Matches(ParseObject o) { return o != null && o.ClassName == className && conditions.All(c => c(o)); }

		IEnumerable<ParseObject> Rows() { return ServerStore.All(className).Where(Matches); }

		public Task<IEnumerable<T>> FindAsync()
		{
			return ParseTasks.Later(() => (IEnumerable<T>)Rows().Skip(skip).Take(limit).Select(o => (T)ServerStore.Pull(o, includes)).ToList());
		}

		public Task<int> CountAsync() { return ParseTasks.Later(() => Rows().Count()); }

		public Task<T> GetAsync(string objectId)
		{
			return ParseTasks.Later(() =>
			{
				ParseObject o = Rows().FirstOrDefault(r => r.ObjectId == objectId);
				if (o == null) throw new ParseException("no results found for query");
				return (T)ServerStore.Pull(o, includes);
			});
		}
	}
}
