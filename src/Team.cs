/*
 * Holds a team's identity, progression counters and shield appearance, and builds two fixed teams
 * for local use. The constructor sets user and every division, level and league field to -1, while
 * objectId, name, shield and equippedShield stay null. The factory methods fill a player team and
 * an IA team with a localized name and a full shield dictionary. The tutorial variants just
 * delegate to them, so they return identical data.
 */
using System.Collections.Generic;
using I2.Loc;

[System.Serializable]
public class Team
{
    /// <summary>
    /// teamType is set to IA by CreateIATeam and to Player by CreateTestTeam.
    /// </summary>
    public enum TeamTypes
    {
        IA,
        Player
    }


    public int user;
    public string objectId;
    public string name;

    public int currentDivision;
    public int currentLevel;
    public int currentPveLeague;
    public int currentPvpLeague;

    /// <summary>
    /// Keys name a shield part plus a colour channel (r, g, b, a) or a piece; values are boxed int,
    /// boxed double or string, so readers must convert rather than unbox to one numeric type, e.g.
    /// "TopColor1 a" holds int 1 while "TopColor1 b" holds double 0.003622408, and unboxing either
    /// as float throws InvalidCastException.
    /// </summary>
    public Dictionary<string, object> shield;

    public string equippedShield;

    public TeamTypes teamType;

    /// <summary>
    /// -1 marks an unset value; shield is left null here, so code reading it from a plain new Team
    /// must check for null.
    /// </summary>
    public Team()
    {
        user = -1;
        currentDivision = -1;
        currentLevel = -1;
        currentPveLeague = -1;
        currentPvpLeague = -1;
    }

    public static Team CreateTutorialTeam()
    {
        // Each call builds a new object, so tutorial code can change it without affecting other
        // teams.
        return CreateTestTeam();
    }

    public static Team CreateTestTeam()
    {
        Team testTeam = new Team();
        // user is 0 for this team and 99 for the IA team, both distinct from the -1 default.
        testTeam.user = 0;
        testTeam.name = ScriptLocalization.Get("AMIGOS DE RONALDO", false);
        testTeam.teamType = TeamTypes.Player;
        testTeam.shield = new Dictionary<string, object>();
        // Dictionary.Add throws on a duplicate key, so each key may appear only once per shield.
        testTeam.shield.Add("BotColor1 a", 1);
        testTeam.shield.Add("BotColor1 b", 1);
        testTeam.shield.Add("BotColor1 g", 1);
        testTeam.shield.Add("BotColor1 r", 1);
        testTeam.shield.Add("BotColor2 a", 1);
        testTeam.shield.Add("BotColor2 b", 1);
        testTeam.shield.Add("BotColor2 g", 1);
        testTeam.shield.Add("BotColor2 r", 1);
        // String values name shield pieces; all Bot colour channels here are 1, while the Top
        // colours use fractional doubles between 0 and 1.
        testTeam.shield.Add("BotOutline", "OutlineDown7");
        testTeam.shield.Add("BotPattern", "PatternDown4");
        testTeam.shield.Add("BotPatternBase", "ShapeDown7");
        testTeam.shield.Add("MidSymbol", "Detail13");
        testTeam.shield.Add("TopColor1 a", 1);
        testTeam.shield.Add("TopColor1 b", 0.003622408);
        testTeam.shield.Add("TopColor1 g", 0.4926471);
        testTeam.shield.Add("TopColor1 r", 0.02048525);
        testTeam.shield.Add("TopColor2 a", 1);
        testTeam.shield.Add("TopColor2 b", 0.003622408);
        testTeam.shield.Add("TopColor2 g", 0.4926471);
        testTeam.shield.Add("TopColor2 r", 0.02048525);
        testTeam.shield.Add("TopOutline", "OutlineUp1");
        testTeam.shield.Add("TopPattern", "PatternUp1");
        testTeam.shield.Add("TopPatternBase", "ShapeUp1");
        testTeam.shield.Add("TopSymbol", "Crown10");
        return testTeam;
    }

    public static Team CreateTutorialIATeam()
    {
        return CreateIATeam();
    }

    public static Team CreateIATeam()
    {
        Team team = new Team();
        team.user = 99;
        team.name = ScriptLocalization.Get("AMIGOS DE MESSI", false);
        team.teamType = TeamTypes.IA;
        team.shield = new Dictionary<string, object>();
        team.shield.Add("BotColor1 a", 1);
        // Uses different piece numbers and colours from the test team but the same 24 keys, so
        // consumers see one shape for both teams.
        team.shield.Add("BotColor1 b", 0.003622408);
        team.shield.Add("BotColor1 g", 0.4926471);
        team.shield.Add("BotColor1 r", 0.02048525);
        team.shield.Add("BotColor2 a", 1);
        team.shield.Add("BotColor2 b", 0.4039216);
        team.shield.Add("BotColor2 g", 0.9960784);
        team.shield.Add("BotColor2 r", 0.6156863);
        team.shield.Add("BotOutline", "OutlineDown3");
        team.shield.Add("BotPattern", "PatternDown3");
        team.shield.Add("BotPatternBase", "ShapeDown3");
        team.shield.Add("MidSymbol", "Detail4");
        team.shield.Add("TopColor1 a", 1);
        team.shield.Add("TopColor1 b", 0.01102942);
        team.shield.Add("TopColor1 g", 0.01102942);
        team.shield.Add("TopColor1 r", 0.375);
        team.shield.Add("TopColor2 a", 1);
        team.shield.Add("TopColor2 b", 0.01102942);
        team.shield.Add("TopColor2 g", 0.01102942);
        team.shield.Add("TopColor2 r", 0.375);
        team.shield.Add("TopOutline", "OutlineUp3");
        team.shield.Add("TopPattern", "PatternUp3");
        team.shield.Add("TopPatternBase", "ShapeUp3");
        team.shield.Add("TopSymbol", "Crown2");
        return team;
    }
}
