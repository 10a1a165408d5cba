// The developer tools' scenes, which the game never loads: each holds its tool with the inspector fields it reads and the
// Parse start-up; the host starts one instead of scene 0 (--scene <name>) or loads it later (scene <name>).
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class ToolScenes
{
	const int First = 4;
	static readonly string[] Names = { "TestAddFriends", "TestRewardCodes", "TestUpgradeAccount", "PendingMatchTestManager",
		"AutomaticMatchRequests", "MatchmakingManager", "PlayerMasterDataManager", "MergePlayerMasterTempIntoPlayerMaster", "TestMatch" };

	public static void Register()
	{
		Action[] builds = { AddFriends, RewardCodes, () => Tool<TestUpgradeAccount>(), PendingMatches, MatchRequests, () => Tool<MatchmakingManager>(),
			PlayerMasters, () => Tool<MergePlayerMasterTempIntoPlayerMaster>(), TestMatch };
		for (int i = 0; i < Names.Length; i++) Engine.RegisterScene(First + i, Names[i], builds[i]);
	}

	public static int Index(string name)
	{
		int i = Array.IndexOf(Names, name);
		if (i < 0) throw new ArgumentException("no tool scene " + name + "; one of: " + string.Join(" ", Names));
		return First + i;
	}

	/// The tool commands: scene <name>, set <GameObject>.<Component>.<field> <value>, press <IMGUI button text>.
	public static string Execute(string verb, string rest)
	{
		if (verb == "scene") Engine.Load(Index(rest));
		else if (verb == "set") Set(rest);
		else if (!GUI.Press(rest)) throw new ArgumentException("no enabled button \"" + rest + "\" was drawn");
		Engine.Frame();
		return "";
	}

	/// Sets an inspector field: <GameObject>.<Component>.<field> <value>.
	static void Set(string spec)
	{
		int space = spec.IndexOf(' ');
		string[] path = (space < 0 ? spec : spec.Substring(0, space)).Split('.');
		if (space < 0 || path.Length < 3) throw new ArgumentException("use: set <GameObject>.<Component>.<field> <value>");
		Component c = HostProgram.Target(string.Join(".", path.Take(path.Length - 2)), path[path.Length - 2]);
		FieldInfo f = c.GetType().GetField(path[path.Length - 1], BindingFlags.Instance | BindingFlags.Public);
		if (f == null) throw new ArgumentException(c.GetType().Name + " has no field " + path[path.Length - 1]);
		f.SetValue(c, System.Convert.ChangeType(spec.Substring(space + 1), f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
	}

	/// Types into the IMGUI text field the last frame drew with the text the line starts with.
	public static bool TypeGui(string rest)
	{
		string field = GUI.Drawn.Where(d => d.Value.StartsWith("text field ")).Select(d => d.Value.Substring(12, d.Value.Length - 13))
			.Where(t => rest.StartsWith(t + " ")).OrderByDescending(t => t.Length).FirstOrDefault();
		return field != null && GUI.Edit(field, rest.Substring(field.Length + 1));
	}

	/// The IMGUI controls the last frame drew, under the object that drew them.
	public static void ShowGui(StringBuilder sb)
	{
		foreach (var owner in GUI.Drawn.GroupBy(d => d.Key))
		{
			sb.Append("gui ").Append(owner.Key).Append('\n');
			foreach (var d in owner) sb.Append("  ").Append(d.Value).Append('\n');
		}
	}

	/// The tool's root: a panel named after it (so show lists its widgets) holding the tool; beside it the Parse start-up.
	static T Tool<T>() where T : MonoBehaviour
	{
		GameObject parse = SceneTools.Make("Parse");
		parse.AddComponent<Parse.ParseInitializeBehaviour>();
		parse.AddComponent<ParseManager>();
		return SceneTools.Add<CustomPanel>(typeof(T).Name).gameObject.AddComponent<T>();
	}

	/// An NGUI input with its label.
	static UIInput Input(string name, Transform parent)
	{
		UIInput input = SceneTools.Add<UIInput>(name, parent);
		input.label = SceneTools.Add<UILabel>("Label - " + name, input.transform);
		return input;
	}

	static GameObject Label(string name, Transform parent) { return SceneTools.Add<UILabel>(name, parent).gameObject; }

	static void Buttons(MonoBehaviour tool, params string[] methods)
	{
		foreach (string m in methods) SceneTools.Button("Button - " + m, tool.transform, tool, m);
	}

	static void AddFriends()
	{
		TestAddFriends tool = Tool<TestAddFriends>();
		tool.goUserId = Input("UserId", tool.transform).gameObject;
		tool.goFriendName = Input("FriendName", tool.transform).gameObject;
		Buttons(tool, "AddFriendButton", "GetFriends", "GetFriendInfo", "DeleteFriend");
	}

	static void RewardCodes()
	{
		Buttons(Tool<TestRewardCodes>(), "GetCodesWithUser", "GetCodesRedeemed");
	}

	static void PendingMatches()
	{
		PendingMatchTestManager tool = Tool<PendingMatchTestManager>();
		tool.goTeamIdInput = Input("TeamId", tool.transform).label.gameObject;
		tool.goPetitionNumberInput = Input("PetitionNumber", tool.transform).label.gameObject;
		tool.goLoggedAsLabel = Label("LoggedAs", tool.transform);
		tool.goPendingMatchesLabel = Label("PendingMatches", tool.transform);
		tool.goInfoText = Label("Info", tool.transform);
		Buttons(tool, "SelectButton", "SearchButton", "AcceptButton", "RejectButton");
	}

	static void MatchRequests()
	{
		AutomaticMatchRequests tool = Tool<AutomaticMatchRequests>();
		tool.goLoopState = Label("LoopState", tool.transform);
		tool.goLoopFrequency = Label("LoopFrequency", tool.transform);
		Buttons(tool, "Create10MatchRequestsButton", "CreateMatchRequestsLoopButton", "StopCreatingMatchRequestsButton", "IncreaseLoopFreq", "DecreaseLoopFreq");
	}

	static void PlayerMasters()
	{
		PlayerMasterDataManager tool = Tool<PlayerMasterDataManager>();
		tool.pos_x = 10;
		tool.pos_y = 25;
		tool.test_texture = SceneTools.Add<UITexture>("test_texture", tool.transform);
	}

	/// The match scene with GameManager.isTesting set: a local test match, no server; the sounds' manager when the menu's is not there.
	static void TestMatch()
	{
		MenuScene.Sounds(SceneTools.Add<AudioManager>("AudioManager"));
		MatchScene.Build();
		UnityEngine.Object.FindObjectOfType<GameManager>().isTesting = true;
	}
}
