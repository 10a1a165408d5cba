/*
 * Exercises the backend client against a local engine. Each test instance gets its own temporary
 * data directory, boots the engine there, and attaches the initializer and the manager to a fresh
 * game object. It then issues sign-up, login, query and cloud-function calls whose callbacks only
 * fire once Engine.Run advances engine time. Dispose removes the directory and everything stored
 * in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

// The backend rules the game rests on, driven through ParseManager as the game calls it.
public class ParseManagerTests : IDisposable
{
	/// <summary>
	/// A new directory per test instance, so tests do not share stored rows. Dispose deletes it
	/// recursively.
	/// </summary>
	string dir = Path.Combine(Path.GetTempPath(), "parse-tests-" + Guid.NewGuid().ToString("N"));
	ParseManager manager;

	public ParseManagerTests() { Start(); }
	public void Dispose() { Directory.Delete(dir, true); }

	void Start()
	{
		// The engine is set up on dir before any component is added. Calling Start again on the
		// same dir is how SecondStartFindsTheData stands in for a relaunch.
		Engine.Init(dir, 1);
		GameObject go = new GameObject("Parse");
		go.AddComponent<ParseInitializeBehaviour>();
		manager = go.AddComponent<ParseManager>();
	}

	/// <summary>
	/// Returns the cloud function's result. The Assert.Null checks that the callback did not run
	/// synchronously, and half a second of engine time lets it complete. The result stays null if
	/// the callback never fires.
	/// </summary>
	Dictionary<string, object> Call(string function, Dictionary<string, object> parameters)
	{
		Dictionary<string, object> result = null;
		manager.CallTask(function, parameters, r => result = r);
		Assert.Null(result);
		Engine.Run(0.5f);
		return result;
	}

	[Fact]
	public void WrongPasswordAndTakenNameReportFailure()
	{
		// Nullable flags tell a callback that never ran (null) apart from one that reported false.
		bool? signUp = null, login = null, wrong = null, taken = null;
		manager.ParseSignUp("ana", "secret", r => signUp = r);
		Engine.Run(0.5f);
		// The sign-up was resolved by the Run above, so the account exists before these three
		// calls are resolved together by the next Run.
		manager.ParseLogin("ana", "secret", r => login = r);
		manager.ParseLogin("ana", "wrong", r => wrong = r);
		manager.ParseSignUp("ana", "other", r => taken = r);
		Engine.Run(0.5f);
		Assert.True(signUp);
		Assert.True(login);
		Assert.False(wrong);
		Assert.False(taken);
	}

	[Fact]
	public void QueryWithIncludeGivesThePointedObjectsFields()
	{
		manager.ParseSignUp("ben", "pw", null);
		Engine.Run(0.5f);
		Call("SetUserNickname", new Dictionary<string, object> { { "nickname", "benny" } });
		// CreateTeam hands the new Team back under "data". The test expects six PlayerTeam rows
		// for it, as the count below checks.
		ParseObject team = Call("CreateTeam", new Dictionary<string, object> { { "teamname", "Ben FC" }, { "userid", manager.parseUser.ObjectId } })["data"] as ParseObject;

		IEnumerable<ParseObject> plain = null, included = null;
		// CreateWithoutData builds a pointer holding only class and id, which is enough to match
		// the team field.
		ParseQuery<ParseObject> query = manager.GetQueryForClass("PlayerTeam").WhereEqualTo("team", ParseObject.CreateWithoutData("Team", team.ObjectId));
		manager.DoFindQuery(query, r => plain = r);
		manager.DoFindQuery(query.Include("player"), r => included = r);
		List<ParseObject> teams = new List<ParseObject>();
		// The coroutine fills teams in place. Include on user lets the nickname set above be read
		// through the pointer.
		manager.StartCoroutine(manager.DoFindQueryCoroutine(manager.GetQueryForClass("Team").WhereEqualTo("user", ParseObject.CreateWithoutData("_User", manager.parseUser.ObjectId)).Include("user"), teams));
		Engine.Run(0.5f);

		Assert.Equal(6, included.Count());
		Assert.All(included, pt => Assert.False(string.IsNullOrEmpty(pt.Get<ParseObject>("player").Get<string>("playerName"))));
		// Without Include the player pointer comes back without its fields, so playerName is
		// absent.
		Assert.All(plain, pt => Assert.False(pt.Get<ParseObject>("player").ContainsKey("playerName")));
		Assert.Equal("benny", teams.Single().Get<ParseUser>("user").Get<string>("nickname"));
	}

	[Fact]
	public void FaultedCloudCallReachesTheCallback()
	{
		Dictionary<string, object> result = Call("NoSuchFunction", new Dictionary<string, object>());
		Assert.True(bool.Parse(result["faulted"].ToString()));
	}

	[Fact]
	public void SecondStartFindsTheData()
	{
		manager.ParseSignUp("cara", "pw", null);
		Engine.Run(0.5f);
		// The second Start reuses dir, so the login succeeds only if the account was persisted.
		Start();
		bool? login = null;
		manager.ParseLogin("cara", "pw", r => login = r);
		Engine.Run(0.5f);
		Assert.True(login);
		Assert.Equal(23, ServerStore.All("TeamMaster").Count());
	}
}
