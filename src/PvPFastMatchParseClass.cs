/*
 * Exposes one fast PvP match as typed properties read straight from the wrapped Parse object.
 * Nested data arrives as untyped lists and dictionaries, so puzzles are converted entry by entry
 * and each team's combines are tallied into size buckets named x3 to x15. The team properties
 * build a fresh TeamParseClass on each read, and the base constructor then replaces the registry
 * entry for that team's id with the new wrapper. Turn counters and durations are read as they are
 * stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Parse;

/// <summary>
/// This class is to have all PvPFastMatch data accessible
/// </summary>
public class PvPFastMatchParseClass : ParseClass
{

    /// <summary>
    /// Constructor
    /// </summary>
    public PvPFastMatchParseClass(ParseObject parseObject) : base(parseObject)
    {
        
    }

    public DateTime startDate { get { return Get<DateTime>("startDate"); } set {; } }
    public DateTime endDate { get { return Get<DateTime>("endDate"); } set {; } }

    public enum Status
    {
        creating = 0,
        team1Turn = 1,
        team2Turn = 2,
        finished = 3
    };

    /// <summary>
    /// Stored as an int, where 1 means team1 is to move and 2 means team2; the cast has no range
    /// check.
    /// </summary>
    public Status status { get { return (Status)Get<int>("status"); } set {; } }

    public int movementsLeft { get { return Get<int>("movementsLeft"); } set {; } }
    /// <summary>
    /// Each read constructs and re-registers a new wrapper, so two reads give two distinct objects
    /// that still compare equal by ObjectId.
    /// </summary>
    public TeamParseClass team1 { get { return new TeamParseClass(Get<ParseObject>("team1")); } set {; } }
    public TeamParseClass team2 { get { return new TeamParseClass(Get<ParseObject>("team2")); } set { ; } }

    /// <summary>
    /// Reads the user field of the nested team1 object; the cast gives null when the stored value
    /// is not a ParseUser.
    /// </summary>
    public ParseUser user1 { get { return Get<ParseObject>("team1")["user"] as ParseUser; } set {; } }
    public ParseUser user2 { get { return Get<ParseObject>("team2")["user"] as ParseUser; } set {; } }

    public Dictionary<string, object> alignmentTeam1 { get { return Get<Dictionary<string, object>>("alignmentTeam1"); } set {; } }
    public Dictionary<string, object> alignmentTeam2 { get { return Get<Dictionary<string, object>>("alignmentTeam2"); } set {; } }
    /// <summary>
    /// A second pair of alignments, stored under the PT-suffixed keys and read separately from the
    /// plain ones.
    /// </summary>
    public Dictionary<string, object> alignmentTeam1PT { get { return Get<Dictionary<string, object>>("alignmentTeam1PT"); } set {; } }
    public Dictionary<string, object> alignmentTeam2PT { get { return Get<Dictionary<string, object>>("alignmentTeam2PT"); } set {; } }


    public int pointsTeam1 { get { return Get<int>("pointsTeam1"); } set {; } }
    public int pointsTeam2 { get { return Get<int>("pointsTeam2"); } set {; } }

    public int goalsTeam1 { get { return Get<int>("goalsTeam1"); } set {; } }
    public int goalsTeam2 { get { return Get<int>("goalsTeam2"); } set {; } }

    public int goalkeeperShieldTeam1 { get { return Get<int>("goalkeeperShieldTeam1"); } set {; } }
    public int goalkeeperShieldTeam2 { get { return Get<int>("goalkeeperShieldTeam2"); } set {; } }

    public int fieldLength { get { return Get<int>("fieldLength"); } set {; } }
    public int turn { get { return Get<int>("turn"); } set {; } }
    public int ballPosition { get { return Get<int>("ballPosition"); } set {; } }
    
    public List<int> puzzleTeam1
    {
        get
        {
            List<int> puzzle = new List<int>();
            // Entries are parsed from their text form, so a 3 stored as a long or as a string both
            // become 3. A non-numeric entry throws FormatException.
            foreach (object b in Get<List<object>>("puzzleTeam1")) puzzle.Add(int.Parse(b.ToString()));
            return puzzle;
        }
        set {; }
    }
    
    public List<int> puzzleTeam2
    {
        get
        {
            List<int> puzzle = new List<int>();
            foreach (object b in Get<List<object>>("puzzleTeam2")) puzzle.Add(int.Parse(b.ToString()));
            return puzzle; }
        set {; }
    }

    /// <summary>
    /// Counts every combine of every turn into size buckets, e.g. two horizontal3 and one square2
    /// give x3=2 and x4=1. Types that match no case are ignored.
    /// </summary>
    public Dictionary<string, int> combinesTeam1 {
        get {
            // The stored list holds one list per turn, and each of those is a list of dictionaries
            // whose type field is a Combine.CombineType number.
            List<object> listCombines = Get<List<object>>("combinesTeam1");
            // All seven buckets start at zero, so every key is present even when no combine was
            // made.
            Dictionary<string, int> dic = new Dictionary<string, int>()
            {
                {"x3", 0},
                {"x4", 0},
                {"x5", 0},
                {"x6", 0},
                {"x7", 0},
                {"x10", 0},
                {"x15", 0}
            };

            // Turns are walked in stored order, and the counts are totals over the whole match,
            // not per turn.
            for (int i = 0; i < listCombines.Count; i++)
            {
                // An entry that is not a List<object> becomes null here, and the foreach then
                // throws NullReferenceException.
                foreach (var item in (listCombines[i] as List<object>))
                {
                    int type = int.Parse((item as Dictionary<string, object>)["type"].ToString());
                    // Bucket names match the combo sizes in
                    // MatchParseClass.comboSizeProbabilities. Here square2 counts with the
                    // four-long lines in x4, and square3 goes into x15.
                    switch ((Combine.CombineType)type)
                    {
                        case Combine.CombineType.horizontal3:
                        case Combine.CombineType.vertical3:
                            dic["x3"] += 1;
                            break;
                        case Combine.CombineType.horizontal4:
                        case Combine.CombineType.vertical4:
                        case Combine.CombineType.square2:
                            dic["x4"] += 1;
                            break;
                        case Combine.CombineType.horizontal5:
                        case Combine.CombineType.vertical5:
                            dic["x5"] += 1;
                            break;
                        case Combine.CombineType.horizontal6:
                            dic["x6"] += 1;
                            break;
                        case Combine.CombineType.lcombine1:
                        case Combine.CombineType.tcombine1:
                            dic["x7"] += 1;
                            break;
                        case Combine.CombineType.laligacombine:
                            dic["x10"] += 1;
                            break;
                        case Combine.CombineType.square3:
                            dic["x15"] += 1;
                            break;
                    }
                }
            }

            return dic;
        }
        set {; } }
    /// <summary>
    /// Same tally as combinesTeam1, read from combinesTeam2, so a change to the bucket mapping has
    /// to be made in both.
    /// </summary>
    public Dictionary<string, int> combinesTeam2 {
        get
        {
            List<object> listCombines = Get<List<object>>("combinesTeam2");
            Dictionary<string, int> dic = new Dictionary<string, int>()
            {
                {"x3", 0},
                {"x4", 0},
                {"x5", 0},
                {"x6", 0},
                {"x7", 0},
                {"x10", 0},
                {"x15", 0}
            };

            for (int i = 0; i < listCombines.Count; i++)
            {
                foreach (var item in (listCombines[i] as List<object>))
                {
                    int type = int.Parse((item as Dictionary<string, object>)["type"].ToString());
                    switch ((Combine.CombineType)type)
                    {
                        case Combine.CombineType.horizontal3:
                        case Combine.CombineType.vertical3:
                            dic["x3"] += 1;
                            break;
                        case Combine.CombineType.horizontal4:
                        case Combine.CombineType.vertical4:
                        case Combine.CombineType.square2:
                            dic["x4"] += 1;
                            break;
                        case Combine.CombineType.horizontal5:
                        case Combine.CombineType.vertical5:
                            dic["x5"] += 1;
                            break;
                        case Combine.CombineType.horizontal6:
                            dic["x6"] += 1;
                            break;
                        case Combine.CombineType.lcombine1:
                        case Combine.CombineType.tcombine1:
                            dic["x7"] += 1;
                            break;
                        case Combine.CombineType.laligacombine:
                            dic["x10"] += 1;
                            break;
                        case Combine.CombineType.square3:
                            dic["x15"] += 1;
                            break;
                    }
                }
            }

            return dic;
        }
        set {; }
    }

    /// <summary>
    /// Stored as an int and cast to MatchManager.MatchType without a check.
    /// </summary>
    public MatchManager.MatchType matchType { get { return (MatchManager.MatchType)Get<int>("matchType"); } set {; } }
    public int elapsedTimeTeam1 { get { return Get<int>("elapsedTimeTeam1"); } set {; } }
    public int elapsedTimeTeam2 { get { return Get<int>("elapsedTimeTeam2"); } set {; } }
    public DateTime lastTurnDate { get { return Get<DateTime>("lastTurnDate"); } set {; } }
    public Dictionary<string, object> lastTurnInfo { get { return Get<Dictionary<string, object>>("lastTurnInfo"); } set {; } }
    public bool lastInfoReady { get { return Get<bool>("lastInfoReady"); } set {; } }
    public int pvpReward { get { return Get<int>("pvpReward"); } set {; } }
    /// <summary>
    /// Read as a nullable int, unlike the other counters.
    /// </summary>
    public int? endingType { get { return Get<int?>("endingType"); } set {; } }

    /// <summary>
    /// These five properties have no setter, so they can only be read.
    /// </summary>
    public int team1TurnsLeft { get { return Get<int>("team1TurnsLeft"); } }
    public int team2TurnsLeft { get { return Get<int>("team2TurnsLeft"); } }
    public string teamToRead { get { return Get<string>("teamToRead"); } }
    public float matchTurnSecondsDuration { get { return Get<float>("matchTurnSecondsDuration"); } }
    public float matchTimeoutSecondsDuration { get { return Get<float>("matchTimeoutSecondsDuration"); } }
}
