// Stand-in for the game's Parse Cloud Code: the dispatcher finds each function by name; the functions are in the *Functions.cs files beside it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		/// Runs a cloud function as the server would: parameters copied in, the answer copied out with its objects' data.
		internal static object Call(string name, IDictionary<string, object> parameters)
		{
			MethodInfo m = typeof(CloudFunctions).GetMethod(name, BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(IDictionary<string, object>) }, null);
			if (m == null || m.ReturnType != typeof(object)) throw new ParseException("Invalid function: \"" + name + "\"");
			object p = ServerStore.ToServer(parameters ?? new Dictionary<string, object>());
			object result;
			try { result = m.Invoke(null, new[] { p }); }
			catch (TargetInvocationException e) { throw new ParseException(e.InnerException.Message, e.InnerException); }
			return ServerStore.Deep(result, new Dictionary<ParseObject, ParseObject>());
		}

		/// The calling user; a function called without a session fails.
		public static ParseUser Me()
		{
			ParseUser me = ServerStore.CurrentUser;
			if (me == null) throw new ParseException("no user is logged in");
			return me;
		}

		/// The calling user's team, or null when there is none yet.
		public static ParseObject FindMyTeam()
		{
			ParseUser me = Me();
			return ServerStore.All("Team").FirstOrDefault(t => Points(t, "user", me));
		}

		public static ParseObject MyTeam()
		{
			ParseObject team = FindMyTeam();
			if (team == null) throw new ParseException("the user has no team");
			return team;
		}

		/// Whether the row's field is a pointer to target.
		public static bool Points(ParseObject row, string key, ParseObject target)
		{
			object v;
			return row.fields.TryGetValue(key, out v) && ParseValue.Same(v, target);
		}

		public static T Param<T>(IDictionary<string, object> parameters, string key)
		{
			object v;
			if (!parameters.TryGetValue(key, out v)) throw new ArgumentException("missing parameter " + key);
			return (T)ParseValue.To(v, typeof(T));
		}
	}
}
