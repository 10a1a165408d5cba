/*
 * Runs debug queries against the RewardCodes Parse class. Three entry points build different
 * filters, run them through ParseManager.DoFindQuery and share one result handler. That handler
 * logs each code's object id, code and redeemed flag, then the elapsed time. t1 is shared, so
 * starting a new query overwrites the start time of one still running.
 */
using UnityEngine;
using System.Collections;
using Parse;
using System.Collections.Generic;

public class TestRewardCodes : MonoBehaviour {

    float t1;

    public void GetCodesForUser(string username)
    {
        var userQuery = ParseUser.Query;

        // Matches users by their nickname field. The next query keeps only codes whose user
        // pointer matches one of those users.
        userQuery = userQuery.WhereEqualTo("nickname", username);

        var userMessagesQuery = ParseObject.GetQuery("RewardCodes").WhereMatchesQuery<ParseUser>("user", userQuery);

        ParseManager.instance.DoFindQuery(userMessagesQuery, OnRewardCodesReceived, false);

        // Recorded as the start time; the handler subtracts it from Time.time to log the duration.
        t1 = Time.time;

        Debug.Log("Starting");
    }

    void OnRewardCodesReceived(IEnumerable<ParseObject> parseObjects)
    {
        foreach (var parseObject in parseObjects)
        {
            string objectId = parseObject.ObjectId;

            string rewardCode = parseObject.Get<string>("code");

            // Expects redeemed to hold a boolean on every returned object.
            string redeemed = parseObject.Get<bool>("redeemed").ToString();

            Debug.Log("ObjectId: " + objectId + ", code: " + rewardCode + ", redeemed: " + redeemed);
        }

        Debug.Log("finished in " + (Time.time - t1));
    }


    public void GetCodesWithUser()
    {
        var query = ParseObject.GetQuery("RewardCodes");

        // Keeps only codes that have any user assigned.
        query = query.WhereExists("user");

        ParseManager.instance.DoFindQuery(query, OnRewardCodesReceived, false);

        t1 = Time.time;

        Debug.Log("Starting");
    }

    public void GetCodesRedeemed()
    {
        var query = ParseObject.GetQuery("RewardCodes");

        // Keeps only codes already marked as redeemed.
        query = query.WhereEqualTo("redeemed", true);

        ParseManager.instance.DoFindQuery(query, OnRewardCodesReceived, false);

        t1 = Time.time;

        Debug.Log("Starting");
    }
}
