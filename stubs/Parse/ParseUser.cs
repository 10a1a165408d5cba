// Stand-in for the Parse SDK's ParseUser and ParseFacebookUtils: sign-up, log-in with a checked password, the current user, Facebook log-in and link.
using System;
using System.Threading.Tasks;
using Parse.Server;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		internal string password;

		public ParseUser() : base("_User") { }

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

		public Task SignUpAsync() { return ParseTasks.Later(() => ServerStore.SignUp(this), u => CurrentUser = this); }

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return ParseTasks.Later(() => (ParseUser)ServerStore.Pull(ServerStore.LogIn(username, password), null), u => CurrentUser = u);
		}
	}

	public static class ParseFacebookUtils
	{
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			return ParseTasks.Later(() => (ParseUser)ServerStore.Pull(ServerStore.FacebookLogIn(null, userId, accessToken, expiration), null), u => ParseUser.CurrentUser = u);
		}

		public static Task LinkAsync(ParseUser user, string userId, string accessToken, DateTime expiration)
		{
			return ParseTasks.Later(() => ServerStore.FacebookLogIn(user ?? throw new ParseException("no user to link"), userId, accessToken, expiration));
		}
	}
}
