// Stand-in for the Parse SDK's ParseUser and ParseFacebookUtils: sign-up, log-in with a checked password or a session token, the current user, Facebook log-in and link.
using System;
using System.Threading.Tasks;
using Parse.Server;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		internal string password;

		public ParseUser() : base("_User") { }

		/// <summary>
		/// Held only in memory here, unlike the Parse SDK, which keeps the current user on disk
		/// across restarts.
		/// </summary>
		public static ParseUser CurrentUser { get; internal set; }
		public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>("_User"); } }

		public string Username
		{
			get { return ContainsKey("username") ? Get<string>("username") : null; }
			set { this["username"] = value; }
		}
		public string Password { set { password = value; } }
		public string Email
		{
			get { return ContainsKey("email") ? Get<string>("email") : null; }
			set { this["email"] = value; }
		}

		/// The session a log-in or sign-up gave; BecomeAsync logs in with it.
		public string SessionToken { get; internal set; }

		public Task SignUpAsync() { return ParseTasks.Later(() => { ParseUser s = ServerStore.SignUp(this); SessionToken = ServerStore.SessionOf(s); return s; }, u => CurrentUser = this); }

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return ParseTasks.Later(() => LoggedIn(ServerStore.LogIn(username, password)), u => CurrentUser = u);
		}

		public static Task<ParseUser> BecomeAsync(string sessionToken)
		{
			return ParseTasks.Later(() => LoggedIn(ServerStore.Become(sessionToken)), u => CurrentUser = u);
		}

		internal static ParseUser LoggedIn(ParseUser s)
		{
			ParseUser c = (ParseUser)ServerStore.Pull(s, null);
			c.SessionToken = ServerStore.SessionOf(s);
			return c;
		}
	}

	public static class ParseFacebookUtils
	{
		/// <summary>
		/// The access token is stored but never checked, unlike Parse, which verifies it with
		/// Facebook.
		/// </summary>
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			return ParseTasks.Later(() => ParseUser.LoggedIn(ServerStore.FacebookLogIn(null, userId, accessToken, expiration)), u => ParseUser.CurrentUser = u);
		}

		public static Task LinkAsync(ParseUser user, string userId, string accessToken, DateTime expiration)
		{
			return ParseTasks.Later(() => ServerStore.FacebookLogIn(user ?? throw new ParseException("no user to link"), userId, accessToken, expiration));
		}
	}
}
