/*
 * Exposes one match record from Parse as typed properties, and each read goes straight to the
 * wrapped object through the inherited Get. The league link is resolved through the shared
 * registry of loaded wrappers, so the league wrapper has to be built before it is read. Balance
 * values are stored as one nested dictionary. They are turned into weighted lists of combo counts
 * and combo sizes, rebuilt from fixed key names on every read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Parse;

/// <summary>
/// This class is to have all Match data accessible
/// </summary>
public class MatchParseClass : ParseClass
{

    /// <summary>
    /// Constructor
    /// </summary>
    public MatchParseClass(ParseObject parseObject) : base(parseObject)
    {

    }

    /// <summary>
    /// Looks up the league pointer's ObjectId in the static registry. If no wrapper with that id
    /// has been built yet, the dictionary indexer throws; if the entry is a different subclass, the
    /// cast gives null.
    /// </summary>
    public PvE_LeagueParseClass league { get { return loadedParseObjects[Get<ParseObject>("league").ObjectId] as PvE_LeagueParseClass; } set {; } }

    public enum GameModes
    {
        unknown = 0,
        singlePlayer = 1,
        multiPlayer = 2
    };

    /// <summary>
    /// The mode is stored as its enum name, such as "multiPlayer", and is parsed by name on each
    /// read. Enum.Parse is case-sensitive and throws on a name that matches no member.
    /// </summary>
    public GameModes gameMode { get { return (GameModes)Enum.Parse(typeof(GameModes), Get<string>("gamemode")); } }


    public DateTime startDate { get { return Get<DateTime>("startDate"); } set {; } }
    public DateTime endDate { get { return Get<DateTime>("endDate"); } set {; } }

    public enum Status
    {
        creating = 0,
        myTurn = 1,
        opponentTurn = 2,
        finished = 3
    };

    /// <summary>
    /// Stored as an int and cast without a check, so 2 reads as opponentTurn while 7 gives an
    /// unnamed Status value instead of an error.
    /// </summary>
    public Status status { get { return (Status)Get<int>("status"); } set {; } }

    public Dictionary<string, object> team1 { get { return Get<Dictionary<string, object>>("team1"); } set {; } }
    public Dictionary<string, object> team2 { get { return Get<Dictionary<string, object>>("team2"); } set {; } }

    public Dictionary<string, object> alignmentTeam1 { get { return Get<Dictionary<string, object>>("alignmentTeam1"); } set {; } }
    public Dictionary<string, object> alignmentTeam2 { get { return Get<Dictionary<string, object>>("alignmentTeam2"); } set {; } }

    public int goalsTeam1 { get { return Get<int>("goalsTeam1"); } set {; } }
    public int goalsTeam2 { get { return Get<int>("goalsTeam2"); } set {; } }

    public int pointsTeam1 { get { return Get<int>("pointsTeam1"); } set {; } }
    public int pointsTeam2 { get { return Get<int>("pointsTeam2"); } set {; } }

    public int fieldLength { get { return Get<int>("fieldLength"); } set {; } }
    public int turn { get { return Get<int>("turn"); } set {; } }
    public int ballPosition { get { return Get<int>("ballPosition"); } set {; } }

    /// <summary>
    /// Copies the stored int array into a new list on every read, so changes to the returned list
    /// stay local.
    /// </summary>
    public List<int> puzzleTeam1 { get { return new List<int>(Get<int[]>("puzzleTeam1")); } set {; } }
    public List<int> puzzleTeam2 { get { return new List<int>(Get<int[]>("puzzleTeam2")); } set {; } }

    public int division { get { return Get<int>("division"); } set {; } }

    public int reward { get { return Get<int>("reward"); } set {; } }

    public WeightedList comboNumberProbabilities
    {
        get
        {
            Dictionary<string, object> b = Get<Dictionary<string, object>>("balanceValues");
            // Logs every balance key and value each time this property is read.
            foreach (string key in b.Keys) Debug.Log("Key: " + key + ", Value: " + b[key].ToString());
            WeightedList wL = new WeightedList();
            wL.weightedList = new List<WeightedList.WeightedListElement>();
            // Each weight goes through ToString and float.Parse, so a stored 0.25, whether number
            // or text, becomes 0.25f. The parse follows the current culture, and a missing key
            // throws KeyNotFoundException.
            wL.weightedList.Add(new WeightedList.WeightedListElement(0, float.Parse(b["probComboAmount_0"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(1, float.Parse(b["probComboAmount_1"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(2, float.Parse(b["probComboAmount_2"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(3, float.Parse(b["probComboAmount_3"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(4, float.Parse(b["probComboAmount_4"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(5, float.Parse(b["probComboAmount_5"].ToString())));

            return wL;
        }
        set {; }
    }

    public WeightedList comboSizeProbabilities
    {
        get
        {
            Dictionary<string, object> b = Get<Dictionary<string, object>>("balanceValues");
            WeightedList wL = new WeightedList();
            wL.weightedList = new List<WeightedList.WeightedListElement>();
            // Sizes 3, 4, 5, 6, 7, 10 and 15 match the x3 to x15 buckets that the fast match
            // counts combines into. Their weights come from the probComboSize_xN keys and are
            // parsed the same way as the amounts.
            wL.weightedList.Add(new WeightedList.WeightedListElement(3, float.Parse(b["probComboSize_x3"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(4, float.Parse(b["probComboSize_x4"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(5, float.Parse(b["probComboSize_x5"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(6, float.Parse(b["probComboSize_x6"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(7, float.Parse(b["probComboSize_x7"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(10, float.Parse(b["probComboSize_x10"].ToString())));
            wL.weightedList.Add(new WeightedList.WeightedListElement(15, float.Parse(b["probComboSize_x15"].ToString())));

            return wL;
        }
        set {; }
    }

    public float comboBonusProbability {
        get
        {
            Dictionary<string, object> b = Get<Dictionary<string, object>>("balanceValues");
            // A single weight from the same balanceValues dictionary, parsed like the list
            // weights.
            return float.Parse(b["probComboBonus"].ToString());
        }
        set {; }
    }

}
