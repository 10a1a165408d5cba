/*
 * Keeps one shared map of achievement definitions, keyed by unique identifier, each with an
 * achieved flag, and fills it from Parse. UpdateAchievements starts a full download of
 * AchievementMaster rows. Its callback rebuilds the map and then queries the current user's
 * achieved AchievementUser rows, marking the matching entries. That last callback sets
 * isAchievementsInfoUpdated, which ends the coroutine's per-frame wait and runs the caller's
 * callback. The incremental queries fetch only rows changed since the stored UTC timestamps, while
 * server unlocks and push messages set flags on entries already in the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using UnityEngine.UI;

public class AchievementManager : MonoBehaviour {

    public const string INFO_SAVE_KEY = "achievements_info";
    public const string ACHIEVED_SAVE_KEY = "achievements";
    /// <summary>
    /// Set by the first instance to wake; any later duplicate destroys itself in Awake.
    /// </summary>
    public static AchievementManager Instance = null;
    public System.Action updateCallback;
    public Dictionary<string, AchievementInfo> achievementsInfo = new Dictionary<string, AchievementInfo>();
    /// <summary>
    /// Set only by the final callback of a download chain; UpdateAchievements polls it and resets
    /// it.
    /// </summary>
    private bool isAchievementsInfoUpdated = false;
    public bool mastersLoaded = false;
    /// <summary>
    /// UTC time of the last master fetch, used as the updatedAt lower bound; while it is MinValue,
    /// the incremental query returns every row.
    /// </summary>
    public DateTime lastAchievementMasterUpdate = DateTime.MinValue;
    public DateTime lastAchievementUserUpdate = DateTime.MinValue;


    public void Awake()
    {
        if(AchievementManager.Instance != null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        AchievementManager.Instance = this;
    }

    public void Start()
    {
        PushManager.OnAchievementPushReceived += UnlockAchievementFromPush;
    }

	void OnDestroy()
    {
        // Removes the handler subscribed in Start, so the static event stops calling into a
        // destroyed instance.
        PushManager.OnAchievementPushReceived -= UnlockAchievementFromPush;
    }

    public IEnumerator UpdateAchievements(System.Action callback = null)
    {
        // Held in a field, so a second call made before the first finishes replaces the first
        // caller's callback.
        this.updateCallback = callback;

        DownloadAchievementsInfo();

        // Waits one frame per check and never ends if no download callback arrives.
        while (isAchievementsInfoUpdated == false)
            yield return null;

        // Cleared so that the next call waits for its own download.
        isAchievementsInfoUpdated = false;

        if(updateCallback != null)
            updateCallback();
    }

	void DownloadAchievementsInfo()
    {
        ParseManager.instance.GetParseClass("AchievementMaster", OnAchievementInfoRetrieved);
	}

    void DownloadAchieved()
    {
        var p = ParseManager.instance.GetQueryForClass("AchievementUser");
        // Limits the query to the logged-in user through a pointer built from its ObjectId;
        // Include fetches the master row so that its uniqueIdentifier can be read.
        p = p.WhereEqualTo("user", ParseObject.CreateWithoutData("_User", ParseManager.instance.parseUser.ObjectId));
        p = p.WhereEqualTo("achieved", true);
        p = p.Include("achievementMaster");
        ParseManager.instance.DoFindQuery(p, OnAchievedReceived);
    }

    void UpdateAchievementsInfo()
    {
        var p = ParseManager.instance.GetQueryForClass("AchievementMaster");
        p = p.WhereGreaterThan("updatedAt", lastAchievementMasterUpdate);
        ParseManager.instance.DoFindQuery(p, OnAchievementInfoUpdated);
    }
    void UpdateAchieved()
    {
        var p = ParseManager.instance.GetQueryForClass("AchievementUser");
        p = p.WhereEqualTo("user", ParseObject.CreateWithoutData("_User", ParseManager.instance.parseUser.ObjectId));
        p = p.WhereEqualTo("achieved", true);
        p = p.WhereGreaterThan("updatedAt", lastAchievementUserUpdate);
        p = p.Include("achievementMaster");
        ParseManager.instance.DoFindQuery(p, OnAchievedUpdate);
    }

    void LoadMasters()
    {
    }

    void Save()
    {

    }
    
    public void UnlockAchievement(string uniqueIdentifier)
    {

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("achievementCode", uniqueIdentifier);
        ParseManager.instance.CallTask("UnlockAchievement", parameters, OnAchievementUnlocked);
    }

    /// <summary>
    /// A push that arrives before the definitions are downloaded changes nothing here; the unlock
    /// is read from the server with them.
    /// </summary>
    void UnlockAchievementFromPush(Dictionary<string,object> d)
    {
        // Throws KeyNotFoundException if the payload has no achievementId.
        string achievementId = d["achievementId"].ToString();
        if (achievementsInfo.ContainsKey(achievementId))
        {
            achievementsInfo[achievementId].achieved = true;
        }
    }
    
    void OnAchievementUnlocked(Dictionary<string, object> result)
    {
        // Only a non-faulted result changes state; the flag then takes the completed value, and an
        // unknown code throws.
        if (!bool.Parse(result["faulted"].ToString()))
        {
            achievementsInfo[result["achievementCode"].ToString()].achieved = bool.Parse(result["completed"].ToString());
        }
    }

    void OnAchievementInfoRetrieved(IEnumerable<ParseObject> objects)
    {
        // The map is emptied before the refill; Add throws on a duplicate uniqueId.
        achievementsInfo.Clear();
        AchievementInfo info;
        foreach (var item in objects)
        {
            info = new AchievementInfo(item);
            achievementsInfo.Add(info.uniqueId, info);
        }

        lastAchievementMasterUpdate = System.DateTime.UtcNow;
        // The flag is not set here, so UpdateAchievements keeps waiting until the user rows
        // arrive.
        DownloadAchieved();
    }

    void OnAchievedReceived(IEnumerable<ParseObject> objects)
    {
        foreach (var item in objects)
        {
            // Throws KeyNotFoundException if a user row points at a master that is not in the map.
            achievementsInfo[item.Get<ParseObject>("achievementMaster").Get<string>("uniqueIdentifier")].achieved = true;
        }
        lastAchievementUserUpdate = System.DateTime.UtcNow;

        isAchievementsInfoUpdated = true;
    }

    void OnAchievementInfoUpdated(IEnumerable<ParseObject> objects)
    {
        AchievementInfo info;

        foreach (var item in objects)
        {
            info = new AchievementInfo(item);
            // The indexer adds new ids and replaces the stored object for ids already present.
            achievementsInfo[info.uniqueId] = info;
        }

        lastAchievementMasterUpdate = System.DateTime.UtcNow;
        isAchievementsInfoUpdated = true;
    }
    
    void OnAchievedUpdate(IEnumerable<ParseObject> objects)
    {
        foreach (var item in objects)
        {
            ParseObject master = item.Get<ParseObject>("achievementMaster");

            achievementsInfo[master.Get<string>("uniqueIdentifier")].achieved = true;
        }
        lastAchievementUserUpdate = System.DateTime.UtcNow;
        isAchievementsInfoUpdated = true;
    }
}
