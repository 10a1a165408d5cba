/*
 * Runs a step-by-step data migration on a Parse backend from an in-game IMGUI panel, where each
 * button starts one coroutine that reads, rewrites, saves or deletes rows. The intended flow loads
 * PlayerMaster and PlayerMasterTemp rows into lists, matches them by playerID to find masters
 * missing from the temp set, and merges temp fields onto the masters. It then cleans up offers,
 * match requests, PvP matches and PvE league rewards. It deletes the discharged masters'
 * PlayerTeam rows, tallying them into SeasonCompensation objects that a later button saves. The
 * lists and the seasonCompensations map are shared between coroutines, so the order of button
 * presses matters. Every coroutine waits on Parse tasks by yielding one frame at a time until
 * IsCompleted.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using System.Threading.Tasks;

public partial class MergePlayerMasterTempIntoPlayerMaster : MonoBehaviour
{
    public bool merge = false;
    /// <summary>
    /// Set true at the start of every coroutine the panel starts and false at its end; while true,
    /// OnGUI shows MakeStep and greys out the action buttons.
    /// </summary>
    public bool working = false;    
    public bool step = false;
    /// <summary>
    /// Filled in place by GetPlayerMaster through ExecuteQuery; CheckDiferences, Merge and
    /// CheckPvELeagues look masters up in it by playerID or ObjectId.
    /// </summary>
    private List<ParseObject> playerMasters = new List<ParseObject>();
    /// <summary>
    /// Rebuilt by Merge as every merged master followed by every discharged one; SelectNewMaster
    /// picks replacements from its non-discharged entries.
    /// </summary>
    private List<ParseObject> finalPlayerMasters = new List<ParseObject>();    
    /// <summary>
    /// Masters whose playerID matches no temp row, computed by CheckDiferences; Merge flags them
    /// and CheckPlayerTeams deletes their teams.
    /// </summary>
    private List<ParseObject> dischargedPlayerMasters = new List<ParseObject>();
    private List<ParseObject> playerMastersTemp = new List<ParseObject>();
    /// <summary>
    /// Pending batch for Save; Merge sends whatever is left after its loops.
    /// </summary>
    private List<ParseObject> objectsToSave = new List<ParseObject>();
    /// <summary>
    /// Keyed by Team ObjectId, so each team has one SeasonCompensation; RemovePlayerTeams
    /// accumulates into it across calls, and SaveSeasonCompensations writes it out.
    /// </summary>
    private Dictionary<string, ParseObject> seasonCompensations = new Dictionary<string, ParseObject>();
    /// <summary>
    /// Left false as initialised, SaveParameters refreshes updatePlayerMaster and writes
    /// dumpPlayerMaster only when that key is absent.
    /// </summary>
    private bool hasToRemovePlayerMaster = false;


    /// <summary>
    /// Draws two columns every frame: action buttons on the left, list counts on the right.
    /// </summary>
    private void OnGUI()
    {
        float x = 0;
        float y = 30;
        float w = 200;

        // Both the left and top of the area come from x, so the column sits at 0,0 and is 200 wide
        // and 300 high (30 * 10).
        GUILayout.BeginArea( new Rect(x, x, w, y * 10) );
        if( working )
        {
            if( GUILayout.Button("MakeStep"))
            {               
                step = true;
            }
        }
        // Set after MakeStep so that button stays clickable while a coroutine runs, while every
        // button below is disabled until working is false again.
        GUI.enabled = !working;

        if( GUILayout.Button("GetPlayerMasters") )
        {
            StartCoroutine(GetPlayerMaster());
        }

        if( GUILayout.Button("GetPlayerMasterTemp") )
        {
            StartCoroutine(GetPlayerMasterTemp());
        }

        if( GUILayout.Button("CheckDifferences") )
        {
            StartCoroutine(CheckDiferences());
        }

        if( GUILayout.Button("Merge") )
        {
            StartCoroutine(Merge());
        }

        if( GUILayout.Button("RemoveOffers") )
        {
            StartCoroutine(RemovePlayerOffers());
        }

        if( GUILayout.Button("RemoveRequests") )
        {
            StartCoroutine(RemoveRequests());
        }

        if( GUILayout.Button("CheckPvELeagues") )
        {
            StartCoroutine(CheckPvELeagues());
        }
        if( GUILayout.Button("RemovePvPMatches") )
        {
            StartCoroutine(RemovePvPMatches());
        }

        if( GUILayout.Button("RemovePlayerTeams") )
        {
            StartCoroutine(CheckPlayerTeams());
        }        

        if( GUILayout.Button("RestPlayerTeams") )
        {
            StartCoroutine(RestPlayerTeams());
        }      

        if( GUILayout.Button("SaveSeasonCompensations") )
        {
            StartCoroutine(SaveSeasonCompensations());
        }

        if( GUILayout.Button("DeletePlayerMasterTemp") )
        {
            StartCoroutine(DeletePlayerMasterTemp());
        }
        
        if( GUILayout.Button("SaveParameters") )
        {
            StartCoroutine(SaveParameters());
        }    
        GUILayout.EndArea();
        // The second column starts at x = w, directly right of the buttons.
        GUILayout.BeginArea( new Rect(w, 0, w, y * 10) );
        GUILayout.Label("PlayerMaster count       : " + playerMasters.Count );
        GUILayout.Label("Final PlayerMaster count : " + finalPlayerMasters.Count );
        GUILayout.Label("PlayerMasterTemp count   : " + playerMastersTemp.Count );
        GUILayout.Label("DischargedPlayers count  : " + dischargedPlayerMasters.Count );
        GUILayout.EndArea();
    }

    /// <summary>
    /// Does all its work in the first frame; the single yield only makes it startable like the
    /// other steps.
    /// </summary>
    private System.Collections.IEnumerator CheckDiferences()
    {
        working = true;
        // Nested scan over both lists: masters with playerIDs A, B, C and temp rows A, C give
        // discharged [B].
        dischargedPlayerMasters = playerMasters.FindAll( x =>                
                playerMastersTemp.Find( y => x.Get<string>("playerID") == y.Get<string>("playerID") ) == null
            );
        
        foreach( ParseObject po in dischargedPlayerMasters )
        {
            Debug.Log("\tDischarged | objectId: " + po.ObjectId + " / playerID: " + po.Get<string>("playerID") );
        }
        Debug.Log("End CheckingDiferences");
        yield return null;
        working = false;
    }

    /// <summary>
    /// Copies each PlayerMasterTemp row onto the PlayerMaster with its playerID (a new PlayerMaster
    /// when there is none) and marks the discharged masters; finalPlayerMasters gets them all. Run
    /// after GetPlayerMasters, GetPlayerMasterTemp and CheckDifferences.
    /// </summary>
    private System.Collections.IEnumerator Merge()
    {
        working = true;
        finalPlayerMasters = new List<ParseObject>();
        foreach( ParseObject temp in playerMastersTemp )
        {
            // A temp row without a matching master creates a new PlayerMaster, which has no
            // ObjectId until it is saved.
            ParseObject master = playerMasters.Find( x => x.Get<string>("playerID") == temp.Get<string>("playerID") ) ?? ParseObject.Create("PlayerMaster");
            // Every key of the temp row overwrites the master's value; keys only the master has
            // keep their values.
            foreach( string key in temp.Keys )
            {
                master[key] = temp[key];
            }
            // Set after the copy so that a discharged value carried in the temp row is overridden.
            master["discharged"] = false;
            finalPlayerMasters.Add( master );
            // Save queues the object and sends each full group of 50 as one batch.
            Save( master );
        }
        // This list stays empty when CheckDifferences was not run, and then no master is flagged.
        foreach( ParseObject discharged in dischargedPlayerMasters )
        {
            discharged["discharged"] = true;
            finalPlayerMasters.Add( discharged );
            Save( discharged );
        }

        // The last batch, under 50 objects, is sent here and waited for.
        Task t = ParseObject.SaveAllAsync( objectsToSave );
        objectsToSave = new List<ParseObject>();
        while( t.IsCompleted == false )
        {
            yield return null;
        }
        Debug.Log("Merged " + playerMastersTemp.Count + " masters, " + dischargedPlayerMasters.Count + " discharged");
        working = false;
    }



    /// <summary>
    /// Deletes offers that are neither accepted nor rejected and have not expired, one at a time,
    /// rerunning the query until it returns nothing.
    /// </summary>
    private System.Collections.IEnumerator RemovePlayerOffers()
    {
        working = true;
        bool completed = false;
        int removed = 0;

        // UtcNow is read once here, so every pass filters against the same instant.
        ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerOffer").Limit(1000).WhereEqualTo("accept", false).WhereEqualTo("rejected", false).WhereGreaterThanOrEqualTo("expirationDate", System.DateTime.UtcNow); 
        Debug.Log("Removing pending player offers");
        
        do
        {
            // Each pass fetches from the start without Skip, because rows deleted in the previous
            // pass no longer match.
            removed = 0;

            Task<IEnumerable<ParseObject>> t1 = query.FindAsync();

            while (t1.IsCompleted == false)
            {
                yield return null;
            }

            List<ParseObject> playerOffers = new List<ParseObject>(t1.Result);
            // An empty page ends the loop; any non-empty page leads to another pass.
            completed = playerOffers.Count == 0;

            foreach (ParseObject po in playerOffers)
            {
                // Each delete is awaited before the next starts, so at most one request is in
                // flight.
                Task t2 = po.DeleteAsync();
                removed++;
                Debug.Log("Deleting (" + removed + "/" + playerOffers.Count + ")");

                while(t2.IsCompleted == false)
                {
                    yield return null;
                }
                // A failed delete ends the loop after this pass, as the same rows would come back.
                if (t2.IsFaulted)
                {
                    Debug.LogError("Delete failed: " + t2.Exception);
                    completed = true;
                }
            }    

            Debug.Log("Removed " + removed + " player offers");
        }
        while( completed == false );

        working = false;
    }

    /// <summary>
    /// Resets every PlayerTeam marked inUse by clearing inUse and activePowerUps, and saves each
    /// page with one batch call.
    /// </summary>
    private System.Collections.IEnumerator RestPlayerTeams()
    {
        working = true;
        bool completed = false;
        int removed = 0;

        ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerTeam").Limit(1000).WhereEqualTo("inUse", true); 
        Debug.Log("Resting playerTeams");
        
        // Saved teams get inUse false and drop out of the query, so repeated passes walk through
        // every used team. A failed save ends the loop, as the same teams would come back.
        do
        {
            removed = 0;

            Task<IEnumerable<ParseObject>> t1 = query.FindAsync();

            while (t1.IsCompleted == false)
            {
                yield return null;
            }

            List<ParseObject> playerTeams = new List<ParseObject>(t1.Result);
            completed = playerTeams.Count == 0;

            foreach (ParseObject po in playerTeams)
            {
                po["inUse"] = false;             
                // An empty dictionary replaces whatever power-ups the team held.
                po["activePowerUps"] = new Dictionary<string, object>();
                removed++;
                Debug.Log("Changed (" + removed + "/" + playerTeams.Count + ")");
                // Yields a frame per team so the log and panel keep updating on pages of up to
                // 1000 rows.
                yield return null;
            }

            // An empty page skips the save and ends the loop through completed.
            if (playerTeams.Count > 0)
            {
                Task t2 = playerTeams.SaveAllAsync();
                while(t2.IsCompleted == false)
                {
                    yield return null;
                }
                if (t2.IsFaulted)
                {
                    Debug.LogError("Save failed: " + t2.Exception);
                    completed = true;
                }
            }    

            Debug.Log( removed + " Player Teams rested");
        }
        while( completed == false );

        working = false;
    }

    /// <summary>
    /// Deletes every MatchRequest and then every FriendMatchRequest using the page-and-delete loop
    /// of RemovePlayerOffers; neither query has a filter, so both classes are emptied.
    /// </summary>
    private System.Collections.IEnumerator RemoveRequests()
    {
        working = true;
        bool completed = false;
        int removed = 0;

        ParseQuery<ParseObject> query = ParseObject.GetQuery("MatchRequest").Limit(1000); 
        Debug.Log("Removing pending match requests");
        
        do
        {
            removed = 0;

            Task<IEnumerable<ParseObject>> t1 = query.FindAsync();

            while (t1.IsCompleted == false)
            {
                yield return null;
            }

            List<ParseObject> requests = new List<ParseObject>(t1.Result);
            completed = requests.Count == 0;

            foreach (ParseObject po in requests)
            {
                Task t2 = po.DeleteAsync();
                removed++;
                while(t2.IsCompleted == false)
                {
                    yield return null;
                }
                if (t2.IsFaulted)
                {
                    Debug.LogError("Delete failed: " + t2.Exception);
                    completed = true;
                }
            }    

            Debug.Log("Removed " + removed + " match requests");
        }
        while( completed == false );


        // The flag is reset here, so the friend phase runs even when a delete failure ended the
        // first phase.
        completed = false;
        removed = 0;

        query = ParseObject.GetQuery("FriendMatchRequest").Limit(1000); 
        Debug.Log("Removing pending friend match requests");
        
        do
        {
            removed = 0;

            Task<IEnumerable<ParseObject>> t1 = query.FindAsync();

            while (t1.IsCompleted == false)
            {
                yield return null;
            }

            List<ParseObject> requests = new List<ParseObject>(t1.Result);
            completed = requests.Count == 0;

            foreach (ParseObject po in requests)
            {
                Task t2 = po.DeleteAsync();
                removed++;
                while(t2.IsCompleted == false)
                {
                    yield return null;
                }
                if (t2.IsFaulted)
                {
                    Debug.LogError("Delete failed: " + t2.Exception);
                    completed = true;
                }
            }    

            Debug.Log("Removed " + removed + " friend match requests");
        }
        while( completed == false );

        working = false;
    }

    /// <summary>
    /// Marks matching PvP matches as finished with status 3 and an empty teamToRead, saving each
    /// page with one batch call.
    /// </summary>
    private System.Collections.IEnumerator RemovePvPMatches()
    {
        working = true;
        bool completed = false;
        int removed = 0;

        // The combined query picks matches whose status is not 3, or whose status is 3 but still
        // carry a teamToRead value. Once the loop below resets both, a match fits neither branch, so each
        // pass shrinks the set until it is empty.
        ParseQuery<ParseObject> query1 = ParseObject.GetQuery("PvP_Match").WhereEqualTo("status", 3).WhereNotEqualTo("teamToRead", string.Empty);
        ParseQuery<ParseObject> query = ParseObject.GetQuery("PvP_Match").WhereNotEqualTo("status", 3).Or( query1 ).Limit(1000); 
        Debug.Log("Removing pending pvp matches");
        
        do
        {
            removed = 0;

            Task<IEnumerable<ParseObject>> t1 = query.FindAsync();

            while (t1.IsCompleted == false)
            {
                yield return null;
            }

            List<ParseObject> matches = new List<ParseObject>(t1.Result);
            completed = matches.Count == 0;

            foreach (ParseObject po in matches)
            {
                po["teamToRead"] = string.Empty;
                // Together with the line above, this takes the match out of both branches of the
                // combined query.
                po["status"] = 3;
                removed++;
                Debug.Log("Changed (" + removed + "/" + matches.Count + ")");
                yield return null;
            }

            // Also runs for the final empty page before the loop ends.
            Task t2 = matches.SaveAllAsync();
            while(t2.IsCompleted == false)
            {
                yield return null;
            }
            if (t2.IsFaulted)
            {
                Debug.LogError("Save failed: " + t2.Exception);
                completed = true;
            }

            Debug.Log("Finished " + removed + " pvp matches");
        }
        while( completed == false );

        working = false;
    }

    /// <summary>
    /// In each selected league's reward data list, swaps every entry that names a loaded master for
    /// the closest-valued master from SelectNewMaster. It then sets processed to 2 and saves each
    /// page. It needs playerMasters and the finalPlayerMasters built by Merge.
    /// </summary>
    private System.Collections.IEnumerator CheckPvELeagues()
    {
        working = true;
        bool completed = false;
        int removed = 0;

        ParseQuery<ParseObject> query = ParseObject.GetQuery("PvE_League").WhereDoesNotExist("reward").Limit(1000);
        ParseQuery<ParseObject> query1 = ParseObject.GetQuery("PvE_League").WhereLessThan("processed", 2).WhereEqualTo("completed", false);
        // The query built above is replaced here and never used. Leagues are picked when
        // they are unfinished and either have a reward and were never processed, or have a
        // processed value below 2. Setting processed to 2 below removes a league from both
        // branches.
        query = ParseObject.GetQuery("PvE_League").WhereDoesNotExist("processed").WhereEqualTo("completed", false).WhereExists("reward").  Or( query1 ).Limit(1000);
        
        Debug.Log("Checking pve leagues");
        
        do
        {
            removed = 0;

            Task<IEnumerable<ParseObject>> t1 = query.FindAsync();

            while (t1.IsCompleted == false)
            {
                yield return null;
            }

            List<ParseObject> leagues = new List<ParseObject>(t1.Result);
            completed = leagues.Count == 0;

            foreach (ParseObject league in leagues)
            {
                
                // Leagues from the second branch may lack a reward; they have no player to replace.
                Dictionary<string, object> reward = league.ContainsKey("reward") ? league["reward"] as Dictionary<string, object> : null; 
                // data is the list stored in the reward dictionary, so writing data[i] changes
                // that dictionary's contents; without a reward, an empty list makes the loop below
                // a no-op.
                List<object> data = reward != null ? reward["data"] as List<object> : new List<object>();

                // An index loop rather than foreach, because entries are replaced in place.
                for( int i =0; i < data.Count; i++ )
                {

                    // Entries are matched against every loaded master, discharged or not, so each
                    // entry naming any master is swapped.
                    ParseObject master = playerMasters.Find( x => x.ObjectId == data[i].ToString() );
                    if( master != null )
                    {
                        // data is passed so that a master already in this league, including one
                        // written earlier in this loop, is not chosen again; with no candidate
                        // left, the entry becomes an empty string.
                        string newMaster = SelectNewMaster( master, data );
                        data[i] = newMaster;
                    }
                }
                // A value of 2 fails both branches of the combined query, so the league is not
                // picked again.
                league["processed"] = 2;
                
                removed++;
                Debug.Log("Changed (" + removed + "/" + leagues.Count + ")");
            }

            Task t2 = leagues.SaveAllAsync();
            while(t2.IsCompleted == false)
            {
                yield return null;
            }
            Debug.Log("Changed " + removed + " leagues");
        }
        while( completed == false );

        working = false;
    }

    /// <summary>
    /// For each discharged master, repeatedly loads its PlayerTeam rows with team and player
    /// included and hands them to RemovePlayerTeams, which tallies compensations and deletes the
    /// rows.
    /// </summary>
    private System.Collections.IEnumerator CheckPlayerTeams()
    {    
        working = true;
        Debug.Log("Checking Player Teams");
        Debug.Log(dischargedPlayerMasters.Count + " player masters were not included in temp");

        foreach( ParseObject discharged in dischargedPlayerMasters )
        {
            bool completed = false;
            
            do
            {
                List<ParseObject> results = new List<ParseObject>();
                // The query asks for this master's teams; RemovePlayerTeams deletes them, so the
                // loop repeats until none remain.
                ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerTeam").Limit(1000).WhereEqualTo("player", ParseObject.CreateWithoutData("PlayerMaster", discharged.ObjectId) ).Include("team").Include("player");
                // yield return StartCoroutine waits until ExecuteQuery has read every page into
                // results.
                yield return StartCoroutine( ExecuteQuery(query, results) );
                completed = results.Count == 0;
                Debug.Log("Checking Player Teams for master " + discharged.Get<string>("nickname"));
                yield return StartCoroutine( RemovePlayerTeams(results) );
                // RemovePlayerTeams empties results when a delete fails, which ends the loop.
                completed = results.Count == 0;
            }
            while (completed == false);             
        }
        working = false;
    }

    /// <summary>
    /// Run after CheckPlayerTeams has filled seasonCompensations; afterwards each compensation
    /// holds money, llp and a team pointer, and each team points back to its compensation.
    /// </summary>
    private System.Collections.IEnumerator SaveSeasonCompensations()
    {
        working = true;
        Debug.Log("Saving SeasonCompensations Masters");

        // The compensations are saved first so each gets an ObjectId; the team pointer set below
        // needs it.
        Task t = ParseObject.SaveAllAsync( seasonCompensations.Values );
        while( t.IsCompleted == false )
        {
            yield return null;
        }

        // The keys are Team ObjectIds, so a pointer to each team can be built without fetching it
        // first.
        foreach( string str in seasonCompensations.Keys )
        {
            ParseObject team = ParseObject.CreateWithoutData("Team", str);
            seasonCompensations[str]["team"] = team;


            // Money and llp come from the medal tallies: bronze 2 and silver 1 give money 2 *
            // 250000 + 1 * 1250000 = 1750000, and gold 1 with platinum 1 give llp 20 + 40 = 60.
            float bronzeMoneyValue = 250000f;
            float silverMoneyValue = 1250000f;
            float goldMoneyValue = 0f;
            float platinumMoneyValue = 0f;

            float bronzeLLPValue = 0f;            
            float silverLLPValue = 0f;
            float goldLLPValue = 20f;
            float platinumLLPValue = 40f;

            seasonCompensations[str].Increment("money", bronzeMoneyValue * seasonCompensations[str].Get<int>("bronze") );
            seasonCompensations[str].Increment("money", silverMoneyValue * seasonCompensations[str].Get<int>("silver") );
            seasonCompensations[str].Increment("money", goldMoneyValue * seasonCompensations[str].Get<int>("gold") );
            seasonCompensations[str].Increment("money", platinumMoneyValue * seasonCompensations[str].Get<int>("platinum") );

            seasonCompensations[str].Increment("llp", bronzeLLPValue * seasonCompensations[str].Get<int>("bronze") );
            seasonCompensations[str].Increment("llp", silverLLPValue * seasonCompensations[str].Get<int>("silver") );
            seasonCompensations[str].Increment("llp", goldLLPValue * seasonCompensations[str].Get<int>("gold") );
            seasonCompensations[str].Increment("llp", platinumLLPValue * seasonCompensations[str].Get<int>("platinum") );

            // The team is fetched so that the save below sends a full row rather than a bare
            // pointer.
            Task<ParseObject> t1 = team.FetchAsync();
            
            while( t1.IsCompleted == false )
            {
                yield return null;
            }

            team = t1.Result;
            // team.ObjectId equals the key str, so this is the compensation updated above, and it
            // already has the ObjectId from the first batch save.
            team["pendingSeasonCompensation"] = ParseObject.CreateWithoutData("SeasonCompensation", seasonCompensations[team.ObjectId].ObjectId);
            t = team.SaveAsync();

            while( t.IsCompleted == false )
            {
                yield return null;
            }
        }

        Debug.Log("Saving Team Pointers in SeasonCompensations Masters");
        // The second batch stores the team pointers and the money and llp increments added in the
        // loop.
        t = ParseObject.SaveAllAsync( seasonCompensations.Values );

        while( t.IsCompleted == false )
        {
            yield return null;
        }
        working = false;
    }

    /// <summary>
    /// Returns the ObjectId of the non-discharged final master whose marketValue is closest to
    /// master's, skipping ids already in others. For a master of 100 with candidates 90 and 115,
    /// the diffs are 10 and 15, so the 90 one wins. Ties keep the first found, and no candidates
    /// gives an empty string.
    /// </summary>
    private string SelectNewMaster( ParseObject master, List<object> others )
    {
        string finalMaster = string.Empty;
        float previousMarketValue = master.Get<float>("marketValue"); 
        float minDiff = float.MaxValue;
        float candidateMarketValue = float.MaxValue;
        float diff = float.MaxValue;

        // others is compared through ToString, so its entries may be any objects whose text is an
        // ObjectId.
        List<ParseObject> candidates = finalPlayerMasters.FindAll( x => x.Get<bool>("discharged") == false && others.Find( y => y.ToString() == x.ObjectId ) == null ); 

        foreach( ParseObject candidate in candidates )
        {
            candidateMarketValue = candidate.Get<float>("marketValue");
            diff = Mathf.Abs( previousMarketValue - candidateMarketValue );

            if( diff < minDiff )
            {
                minDiff = diff;
                finalMaster = candidate.ObjectId;
            }
        }

        return finalMaster;
    }

    /// <summary>
    /// Updates the first Parameters row, or creates one when none exists, setting timestamps and
    /// bundleVersion before saving.
    /// </summary>
    private System.Collections.IEnumerator SaveParameters()
    {
        working = true;
        Debug.Log("Saving parameters");

        ParseQuery<ParseObject> query = ParseObject.GetQuery("Parameters").Limit(1); 
        Task<IEnumerable<ParseObject>> t1 = query.FindAsync();

        while (t1.IsCompleted == false)
        {
            yield return null;
        }
        List<ParseObject> parametersList = new List<ParseObject>(t1.Result);
        
        ParseObject parameters = ParseObject.Create("Parameters");
        if( parametersList.Count > 0 )
        {
            parameters = parametersList[0];
        }

        // With the flag false, an existing row keeps its dumpPlayerMaster time and gets a new
        // updatePlayerMaster time; a new row gets both.
        if( parameters.ContainsKey("dumpPlayerMaster") == false || hasToRemovePlayerMaster == true )
        {
            parameters["dumpPlayerMaster"] = System.DateTime.UtcNow;
        }

        if( parameters.ContainsKey("updatePlayerMaster") == false || hasToRemovePlayerMaster == false )
        {
            parameters["updatePlayerMaster"] = System.DateTime.UtcNow;
        }
        // bundleVersion is reset to 0 on every run.
        parameters["bundleVersion"] = 0;

        Task t = parameters.SaveAsync();
        while( t.IsCompleted == false )
        {
            yield return null;
        }
        working = false;
    }

    /// <summary>
    /// Starts a delete for every loaded temp row at once, then waits until none of those tasks is
    /// still running.
    /// </summary>
    private System.Collections.IEnumerator DeletePlayerMasterTemp()
    {
        working = true;
        Debug.Log("Deleting parameters");
        List<Task> tasks = new List<Task>();
        foreach( ParseObject temp in playerMastersTemp )
        {
            tasks.Add( temp.DeleteAsync() );
        }

        // Find returns the first unfinished task, or null once all have completed.
        while( tasks.Find( x => x.IsCompleted == false ) != null )
        {
            yield return null;
        }

        Debug.Log("Finished");
        working = false;        
    }


    /// <summary>
    /// Deletes each given PlayerTeam in turn, awaiting each delete. Before deleting a row that has
    /// a team pointer, it adds the row's units to that team's SeasonCompensation in the medal
    /// column chosen by the player's type.
    /// </summary>
    private System.Collections.IEnumerator RemovePlayerTeams(List<ParseObject> playerTeams)
    {
        foreach( ParseObject playerTeam in playerTeams )
        {      
            if( playerTeam.ContainsKey("team") )
            {
                // The team's name is readable because the calling query includes team.
                ParseObject team = playerTeam.Get<ParseObject>("team");
                ParseObject seasonCompensation;
                // TryGetValue leaves seasonCompensation null when the team has no entry yet.
                seasonCompensations.TryGetValue( team.ObjectId, out seasonCompensation );
                if( seasonCompensation == null )
                {
                    Debug.Log("  Creating new SeasonCompensation for team " + team.Get<string>("name") );
                    seasonCompensation = ParseObject.Create("SeasonCompensation");
                    // The new object stays in memory until SaveSeasonCompensations saves it.
                    seasonCompensations.Add( team.ObjectId, seasonCompensation );

                    seasonCompensation["money"] = 0;
                    seasonCompensation["llp"] = 0;
                    seasonCompensation["bronze"] = 0;
                    seasonCompensation["silver"] = 0;
                    seasonCompensation["gold"] = 0;
                    seasonCompensation["platinum"] = 0;                        
                }
                else
                {
                    Debug.Log("  Adding to SeasonCompensation for team " + team.Get<string>("name") );
                }

                // money and llp stay 0 here, so their increments add nothing;
                // SaveSeasonCompensations derives them from the medal counts.
                int money = 0;
                int llp = 0;
                int bronze = 0;
                int silver = 0;
                int gold = 0;
                int platinum = 0;

                // Type 0 maps to bronze, 1 to silver, 2 to gold and 3 to platinum, and any other
                // type adds nothing; a type-1 player with 3 units adds 3 to silver.
                switch( playerTeam.Get<ParseObject>("player").Get<int>("type") )
                {
                    case 0: bronze = playerTeam.Get<int>("units"); break;
                    case 1: silver = playerTeam.Get<int>("units");break;
                    case 2: gold = playerTeam.Get<int>("units");break;
                    case 3: platinum = playerTeam.Get<int>("units");break;
                }

                seasonCompensation.Increment("money", money);
                seasonCompensation.Increment("llp", llp);
                seasonCompensation.Increment("bronze", bronze);
                seasonCompensation.Increment("silver", silver);
                seasonCompensation.Increment("gold", gold);
                seasonCompensation.Increment("platinum", platinum);
            }    
            
            // Rows without a team pointer are deleted with no tally.
            Task t = playerTeam.DeleteAsync();
            while( t.IsCompleted == false)
            {
                yield return null;
            }
            // The rows left are not counted again in a later pass.
            if( t.IsFaulted )
            {
                Debug.LogError("Delete failed: " + t.Exception);
                playerTeams.Clear();
                yield break;
            }

        }
    }


    /// <summary>
    /// Queues an object and, at 50 queued, starts a batch save without waiting and begins a new
    /// list; 120 calls send two batches of 50 and leave 20 for Merge to send.
    /// </summary>
    private void Save( ParseObject po )
    {
        objectsToSave.Add( po );
        if( objectsToSave.Count >= 50 )
        {
            ParseObject.SaveAllAsync( objectsToSave );
            objectsToSave = new List<ParseObject>();
        }
    }

    /// <summary>
    /// Replaces the list reference, whereas ExecuteQuery refills the existing list in place.
    /// </summary>
    private void SetPlayerMaster( List<ParseObject> l )
    {
        playerMasters = l;
    }

    private void SetPlayerMasterTemp( List<ParseObject> l )
    {
        playerMastersTemp = l;
    }

    /// <summary>
    /// Loads all PlayerMasterTemp rows into playerMastersTemp; a given callback receives that same
    /// list.
    /// </summary>
    private System.Collections.IEnumerator GetPlayerMasterTemp( System.Action<List<ParseObject>> callback = null )
    {
        working = true;
          
        ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerMasterTemp").Limit(1000); 

        yield return StartCoroutine( ExecuteQuery(query, playerMastersTemp, callback) );
        working = false;
    }

    private System.Collections.IEnumerator GetPlayerMaster( System.Action<List<ParseObject>> callback = null )
    {
        working = true;
        
        // Includes team so each master's team row arrives with it.
        ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerMaster").Limit(1000).Include("team"); 
        
        yield return StartCoroutine( ExecuteQuery(query, playerMasters, callback) );
        working = false;
    }

    /// <summary>
    /// Starts the per-master PlayerTeam query used by CheckPlayerTeams without waiting, so results
    /// reach the caller only through callback after every page is read.
    /// </summary>
    private void GetPlayerTeamsForPlayerMaster(ParseObject playerMaster, System.Action<List<ParseObject>> callback)
    {
        List<ParseObject> results = new List<ParseObject>();
        ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerTeam").Limit(1000).WhereEqualTo("player", ParseObject.CreateWithoutData("PlayerMaster", playerMaster.ObjectId) ).Include("team").Include("player");
        StartCoroutine( ExecuteQuery(query, results, callback) );        
    }

    private System.Collections.IEnumerator ExecuteQuery( ParseQuery<ParseObject> query, List<ParseObject> results, System.Action<List<ParseObject>> callback = null )
    {           
        // The results list is cleared in place, so callers holding it, such as playerMasters, see
        // the new contents. Pages of 1000 rows are read until a shorter one comes.
        results.Clear();
        int count = 0;
        do
        {
            count = results.Count;
            // Skip(count) offsets by the rows already read; with Limit(1000), 2300 rows give pages
            // of 1000, 1000 and 300, and the short last page stops the loop.
            Task<IEnumerable<ParseObject>> t = query.Skip(count).FindAsync();

            while (t.IsCompleted == false)
            {
                yield return null;
            }

            // A faulted query is logged as an error and leaves results empty.
            if (t.IsFaulted == false)
            {
                foreach (ParseObject p in t.Result)
                {
                    results.Add(p);
                }
            }
            else
            {
                Debug.LogError("Query failed: " + t.Exception);
                results.Clear();
            }
        }
        while (results.Count == count + 1000);

        // The callback runs once after the last page, or after a failure with an empty list.
        if( callback != null )
        {
            callback.Invoke( results );
        }
    }
}
