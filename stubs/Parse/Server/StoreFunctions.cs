// Stand-in for the game's Parse Cloud Code: the team's shield functions.
using System.Collections.Generic;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		public static object SaveShield(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			team["shield"] = Param<Dictionary<string, object>>(parameters, "shield");
			team["equippedShield"] = "custom";
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "userTeam", team } };
		}

		public static object SetOfficialShield(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			string shield = Param<string>(parameters, "officialShield");
			team["equippedShield"] = shield;
			ServerStore.Save(team);
			return shield;
		}
	}
}
