/*
 * Gives read-only typed access to a PvE league record: division, week, standing, reward and the
 * list of teams. The team is resolved through the shared registry of loaded wrappers, so it must
 * already be loaded.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;

/// <summary>
/// This class is to have all PvE.Cup and PvE.Individual data accessible
/// </summary>
public class PvE_LeagueParseClass : ParseClass
{

    /// <summary>
    /// Constructor
    /// </summary>
    public PvE_LeagueParseClass(ParseObject parseObject) : base(parseObject)
    {
        
    }

    /// <summary>
    /// Throws if the team's id is not registered yet.
    /// </summary>
    public TeamParseClass team { get { return loadedParseObjects[Get<ParseObject>("team").ObjectId] as TeamParseClass; } set {; } }
    public int division { get { return Get<int>("division"); } set {; } }
    public int divisionLevel { get { return Get<int>("divisionLevel"); } set {; } }
    public int maxDivisionLevel { get { return Get<int>("maxDivisionLevel"); } set {; } }
    public int currentWeek { get { return Get<int>("currentWeek"); } set {; } }
    public int totalWeeks { get { return Get<int>("totalWeeks"); } set {; } }
    public int teamCount { get { return Get<int>("teamCount"); } set {; } }
    public int position { get { return Get<int>("position"); } set {; } }

    public Dictionary<string, object> reward { get { return Get<Dictionary<string, object>>("reward"); } set {; } }

    /// <summary>
    /// Entries stay untyped objects, in the form Parse stored them.
    /// </summary>
    public IList teams { get { return Get<List<object>>("teams"); } set {; } }
    public string nextRival { get { return Get<string>("nextRival"); } set {; } }
    public bool completed { get { return Get<bool>("completed"); } set {; } }
}
