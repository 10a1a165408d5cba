/*
 * Keeps the game's catalogues of master player and team records, plus the user's own team and
 * players, as a single Unity component. It fills them from Parse queries and cloud functions and
 * caches them on the device in ES2 files and PlayerPrefs. UpdateMasters takes the local route when
 * a saved bundle file and timestamp exist, and otherwise fetches everything from the server. After
 * any fetch it rewrites numbered ObjectId index files, so that the next local load reads the
 * records back in the same order. UpdatePlayers rebuilds the user's roster, reusing objects
 * already registered in ParseClass.loadedParseObjects, and then asks the server to recover rested
 * players. Steps run in sequence through yield return StartCoroutine, so each one sees the lists
 * filled by the step before, and SpriteCache must report is_ready_ before textures are requested.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Parse;

public class PlayerManager : MonoBehaviour {

	/// <summary>
	/// Keys of ES2 files. A "?tag=" form addresses one tag inside the file of the base key, so a
	/// count and the numbered ids share one file. PLAYER_MASTER_KEY is also the key of the player
	/// id list in cloud function data and replies.
	/// </summary>
	public const string PLAYER_MASTER_KEY = "players";
	public const string PLAYER_MASTER_COUNT_KEY = "players?tag=count";
	public const string TEAM_MASTER_KEY = "teams";
	public const string TEAM_MASTER_COUNT_KEY = "teams?tag=count";
	public const string USER_PLAYERS_KEY = "userplayers";
	public const string USER_PLAYERS_COUNT_KEY = "userplayers?tag=count";
	public const string USER_TEAM_KEY = "userteam";

	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static PlayerManager instance;

	public TeamParseClass userTeam;
	/// <summary>
	/// Rebuilt by CheckTeamAndPlayerTeams and _RetrievePlayerTeams. Where an object with the same
	/// ObjectId was already registered in ParseClass.loadedParseObjects, that same object is stored
	/// here rather than a new one.
	/// </summary>
	public List<PlayerTeamParseClass> userPlayers = new List<PlayerTeamParseClass>();

	public Texture2D _userTeamTexture;

	/// <summary>
	/// Generated from userTeam.shield on first read, so userTeam must be set by then. Later reads
	/// return the cached texture until _userTeamTexture is set back to null.
	/// </summary>
	public Texture2D userTeamTexture
	{
		get
		{
			if( _userTeamTexture == null )
			{
				_userTeamTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield( userTeam.shield );
			}

			return _userTeamTexture;
		}
	}

	public List<PlayerMasterParseClass> playerMasters = new List<PlayerMasterParseClass>();
	public List<TeamMasterParseClass> teamMasters = new List<TeamMasterParseClass>();
	public Dictionary<string, object> pveTeamPlayersPT;

	private System.Action UpdateCallback;
	/// <summary>
	/// Set by RecoverPlayer and run by OnRecoverPlayerCallback. Passing null clears any callback
	/// stored by an earlier call.
	/// </summary>
	private System.Action SuccessCallback;
	private System.Action FailCallback;
	private List<bool>	  operations = new List<bool>();

	/// <summary>
	/// Each flag is cleared at the start of a local load and set once a local load or full fetch
	/// completes; _UpdateMasters fetches from the server any catalogue whose flag is still false.
	/// </summary>
	private bool _teamMastersLoaded;
	private bool _playerMastersLoaded;

	/// <summary>
	/// Read by _UpdateMasters: true forces a full server fetch of that catalogue even after a local
	/// load.
	/// </summary>
	public bool teamMasterLoadFailed = false;
	public bool playerMasterLoadFailed = false;

	public float secondsToTimeOut = 15f;
	
	public bool playersLoaded = false;

	public AlbumScreen album_ = null;

	/// <summary>
	/// Stored in PlayerPrefs with ToString and read back with DateTime.Parse. The update queries
	/// take it as the lower bound on updatedAt.
	/// </summary>
	public DateTime lastMasterUpdate;
	public DateTime lastPlayerUpdate;
	
	public float current_downloads_ = 0;
	public float maximum_downloads_ = 10;
	public int max_players_;

	/// <summary>
	/// Set by OnPlayerRested and cleared by _UpdatePlayers once the roster has been refreshed.
	/// </summary>
	public bool playersChanged;
	
	/// <summary>
	/// Both the bundle file in persistentDataPath and the LastMasterUpdate key must exist; if
	/// either is missing, _UpdateMasters takes the full remote path.
	/// </summary>
	public bool HasMasterLocalSave
	{
		get
		{
			return ( System.IO.File.Exists( Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + "LigaPuzzle_android.unity3d" ) &&
					 PlayerPrefs.HasKey("LastMasterUpdate") );
		}
	}

	/// <summary>
	/// Checks only the PlayerPrefs key, not any file.
	/// </summary>
	public bool HasPlayersLocalSave
	{
		get
		{
			return ( PlayerPrefs.HasKey("LastPlayersUpdate"));
		}
	}

	/// <summary>
	/// Removing the whole GameObject also removes any other components attached to a duplicate
	/// manager.
	/// </summary>
	private void Awake()
	{
		if( instance != null )
		{
			Destroy( this.gameObject );
			return;
		}
		else
		{
			instance = this;
		}
	}

	public PlayerMasterParseClass GetPlayerMaster( string ObjectId )
	{
		// Linear search; returns null when no master has that ObjectId.
		return playerMasters.Find( x => x.ObjectId == ObjectId );
	}

	/// <summary>
	/// Returns the master id of each owned player in roster order, so a master owned twice appears
	/// twice.
	/// </summary>
	public List<string> GetPlayerMasterIDsInPlayerTeam()
	{
		List<string> player_master_ids = new List<string>();
		foreach( PlayerTeamParseClass player_team in userPlayers )
		{
			player_master_ids.Add(player_team.player.ObjectId);
		}
		return player_master_ids;
	}



	/// <summary>
	/// Swaps each roster entry for the object registered under its ObjectId; because of the "as"
	/// cast, an entry registered as another type becomes null.
	/// </summary>
	public void RefreshPlayerTeams()
	{
		Debug.Log( "RefreshPlayerTeams" );
		for( int i = 0; i < userPlayers.Count; i++ )
		{
			userPlayers[i] = ParseClass.loadedParseObjects[userPlayers[i].ObjectId] as PlayerTeamParseClass;
		}
	}

	/// <summary>
	/// Returns at once; the callback runs after the whole sequence ends, whether or not the fetches
	/// returned records.
	/// </summary>
	public void UpdateMasters( System.Action callback )
	{
		StartCoroutine( _UpdateMasters( callback ) );
	}

	/// <summary>
	/// Local route: loads team masters from disk. If VersionManager.playerMasterDelete is set, it
	/// clears the alignment prefs, reinitialises the sprite cache and refetches all player masters.
	/// Otherwise it loads player masters from disk and, when flagged, fetches only the changed
	/// ones. Remote route: takes the timestamp before fetching, so records changed during the fetch
	/// are still newer than it next time.
	/// </summary>
	public IEnumerator _UpdateMasters( System.Action callback = null )
	{
		if( HasMasterLocalSave )
		{
			lastMasterUpdate = DateTime.Parse( PlayerPrefs.GetString("LastMasterUpdate") );
			IEnumerator load = _LoadTeamMasters();
			while( load.MoveNext() ) yield return null;
			if( VersionManager.playerMasterDelete )
			{
				PlayerPrefs.DeleteKey( "alignmentRed" );
				PlayerPrefs.DeleteKey( "alignmentBlue" );
				PlayerPrefs.DeleteKey( "alignmentPurple" );
				PlayerPrefs.DeleteKey( "alignmentYellow" );
				PlayerPrefs.DeleteKey( "alignmentGreen" );
				Singleton<SpriteCache>.Instance.Init( -1 );
				// Waits with no timeout; the refetch below starts only once the cache is ready.
				while ( !Singleton<SpriteCache>.Instance.is_ready_ ) {
					yield return null;
				}
				yield return StartCoroutine( _RetrievePlayerMasters() );

			}
			else
			{
				yield return StartCoroutine( _LoadPlayerMasters() );
				if( VersionManager.playerMasterUpdate )
				{
					yield return StartCoroutine( _CheckPlayerMastersUpdated() );
				}
			}

			// Covers a local load that never set its flag or was marked failed; a full fetch then
			// fills that catalogue.
			if( !_teamMastersLoaded || teamMasterLoadFailed )
			{
				yield return StartCoroutine( _RetrieveTeamMasters() );
			}
			if( !_playerMastersLoaded || playerMasterLoadFailed )
			{
				yield return StartCoroutine( _RetrievePlayerMasters() );
			}

		}
		else
		{
			lastMasterUpdate = DateTime.UtcNow;
			// The sprite bundle is ready before the catalogues are fetched.
			yield return StartCoroutine( _LoadRemoteBundle() );
			yield return StartCoroutine( _RetrieveTeamMasters() );
			yield return StartCoroutine( _RetrievePlayerMasters() );
			
			// Stored only after both catalogues are fetched; HasMasterLocalSave needs this key, so
			// an interrupted or failed first load is retried from scratch.
			if( _playerMastersLoaded )
			{
				PlayerPrefs.SetString("LastMasterUpdate", lastMasterUpdate.ToString());
			}
		}	

		if( callback != null ) callback();
	}

	/// <summary>
	/// Starts the sprite cache with the current bundle version and yields each frame until it
	/// reports ready; there is no timeout.
	/// </summary>
	public IEnumerator _LoadLocalBundle()
	{
		Singleton<SpriteCache>.Instance.Init( VersionManager.bundleVersion );
		while ( !Singleton<SpriteCache>.Instance.is_ready_ ) {
			yield return null;
		}
	}	

	/// <summary>
	/// Same steps as _LoadLocalBundle.
	/// </summary>
	public IEnumerator _LoadRemoteBundle()
	{
		Singleton<SpriteCache>.Instance.Init( VersionManager.bundleVersion );
		while( !Singleton<SpriteCache>.Instance.is_ready_ ) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Fetches team masters with updatedAt after lastMasterUpdate. Each one replaces the entry with
	/// the same ObjectId or is appended, and is saved on its own, one per frame. The index is
	/// rewritten at the end so a later _LoadTeamMasters sees the new order.
	/// </summary>
	public IEnumerator _CheckTeamMastersUpdated()
	{
		ParseQuery<ParseObject> query = ParseManager.instance.GetQueryForClass("TeamMaster");
		query = query.WhereGreaterThan( "updatedAt", lastMasterUpdate );
		List<ParseObject> results = new List<ParseObject>();
		yield return StartCoroutine( ParseManager.instance.DoFindQueryCoroutine( query, results, false ));

		TeamMasterParseClass team_master;
		foreach( ParseObject parse_obj in results )
		{
			team_master = new TeamMasterParseClass(parse_obj);
			int index = teamMasters.FindIndex( x => x.ObjectId == team_master.ObjectId );
			if( index == -1 )
			{
				teamMasters.Add(team_master);
			}
			else
			{
				teamMasters[index] = team_master;
			}

			TeamMasterParseClass.SaveLocally( team_master );
			yield return null;
		}

		RebuildTeamMasterIndex();
	}

	/// <summary>
	/// Appends every fetched record to teamMasters and saves each one. Unlike
	/// _RetrievePlayerMasters, an empty result still sets the loaded flag and rewrites the index.
	/// </summary>
	public IEnumerator _RetrieveTeamMasters()
	{
		ParseQuery<ParseObject> query = ParseManager.instance.GetQueryForClass("TeamMaster");
		List<ParseObject> results = new List<ParseObject>();
		yield return StartCoroutine( ParseManager.instance.DoFindQueryCoroutine( query, results, false ));
		foreach( ParseObject parse_obj in results )
		{
			TeamMasterParseClass team_master = new TeamMasterParseClass( parse_obj );
			teamMasters.Add(team_master);
			TeamMasterParseClass.SaveLocally( team_master );
			yield return null;
		}
		_teamMastersLoaded = true;
		RebuildTeamMasterIndex();
	}


	/// <summary>
	/// Fetches only records changed since lastMasterUpdate, capped at 1000, and replaces or adds
	/// each one by ObjectId. The player info file is rewritten with the whole catalogue, in the order
	/// of the rebuilt index.
	/// </summary>
	public IEnumerator _CheckPlayerMastersUpdated()
	{
		ParseQuery<ParseObject> query = ParseManager.instance.GetQueryForClass("PlayerMaster");
		query = query.WhereGreaterThan( "updatedAt", lastMasterUpdate );
		query = query.Limit( 1000 );
		List<ParseObject> results = new List<ParseObject>();
		yield return StartCoroutine( ParseManager.instance.DoFindQueryCoroutine( query, results, false ));

		ES2Writer writer = ES2Writer.Create("players_info");
		PlayerMasterParseClass player_master;

		foreach( ParseObject parse_obj in results )
		{
			player_master = new PlayerMasterParseClass(parse_obj);
			int index = playerMasters.FindIndex( x => x.ObjectId == player_master.ObjectId );
			if( index == -1 )
			{
				playerMasters.Add(player_master);
			}
			else
			{
				playerMasters[index] = player_master;
			}

			yield return null;
		}
		// A fresh writer replaces players_info, so every record is written out, not only the
		// changed ones.
		foreach( PlayerMasterParseClass pmpc in playerMasters )
		{
			PlayerMasterParseClass.SaveLocally( pmpc, writer );
		}
		writer.Save(false);
		writer.Dispose();

		// Rebuilt after the info file so the index ids match records saved in it.
		RebuildPlayerMasterIndex();
	}

	/// <summary>
	/// A failed query leaves results empty; then the catalogue, its saved files and the loaded flag
	/// are kept as they were.
	/// </summary>
	public IEnumerator _RetrievePlayerMasters()
	{
		ParseQuery<ParseObject> query = ParseManager.instance.GetQueryForClass("PlayerMaster");
		query = query.Limit( 1000 );
		List<ParseObject> results = new List<ParseObject>();
		yield return StartCoroutine( ParseManager.instance.DoFindQueryCoroutine( query, results, false ));
		if( results.Count == 0 )
		{
			yield break;
		}
		playerMasters.Clear();
		// All records go through one shared writer with a single Save at the end, rather than one
		// save per record.
		ES2Writer writer = ES2Writer.Create("players_info");
		foreach( ParseObject parse_obj in results )
		{
			PlayerMasterParseClass player_master = new PlayerMasterParseClass(parse_obj);
			playerMasters.Add(player_master);
			PlayerMasterParseClass.SaveLocally( player_master, writer );
			yield return null;
		}
		writer.Save(false);
		writer.Dispose();

		// The flag is set only on a non-empty result; _UpdateMasters stores LastMasterUpdate only
		// when it is set.
		_playerMastersLoaded = true;
		RebuildPlayerMasterIndex();
	}



	/// <summary>
	/// Only marks the roster stale; the data is refreshed on the next UpdatePlayers.
	/// </summary>
	public void OnPlayerRested()
	{
		playersChanged = true;
	}

	public void UpdatePlayers( System.Action callback )
	{
		StartCoroutine( _UpdatePlayers( callback ) );
	}

	/// <summary>
	/// The stale flag is cleared before the callback runs, so the callback sees it false.
	/// </summary>
	public IEnumerator _UpdatePlayers(System.Action callback = null)
	{
		yield return StartCoroutine(CheckTeamAndPlayerTeams());
		playersChanged = false;

		if( callback != null )
		{
			callback();
		}
	}

	/// <summary>
	/// Starts the sprite cache before the cloud call, so the bundle loads while the network request
	/// is pending, then waits for it before requesting textures. Players with zero fatigue whose
	/// recovery time has run out are sent to CheckRecoveryOfPlayer. Example: fatigue 0, 2, 0 with
	/// timeToRecover -5 s and 30 s for the zero ones sends only the first id. The call is made even
	/// when the list is empty.
	/// </summary>
	public IEnumerator CheckTeamAndPlayerTeams()
	{
		Debug.Log("CheckTeamAndPlayerTeams");
		Dictionary<string, object> cloudParams = new Dictionary<string, object>();
		Dictionary<string, object> cloudResponse = new Dictionary<string, object>();

		if ( !Singleton<SpriteCache>.Instance.is_ready_ ) {
			Singleton<SpriteCache>.Instance.Init(-1);
		}
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("RetrievePlayerTeams", cloudParams, cloudResponse, false, 5 ) );
		while( !Singleton<SpriteCache>.Instance.is_ready_ ) {
			yield return null;	
		}

		// The reply holds a "data" dictionary with the player list under PLAYER_MASTER_KEY and the
		// team object under "team".
		List<object> player_objects = (cloudResponse["data"] as Dictionary<string, object>)[PLAYER_MASTER_KEY] as List<object>;
		ParseObject teamParseObject = (cloudResponse["data"]as Dictionary<string, object>)["team"] as ParseObject;

		// An existing userTeam keeps its identity and only gets the new ParseObject, so other
		// holders of it see the update.
		if( userTeam == null )
		{
			userTeam = new TeamParseClass(teamParseObject);
		}
		else
		{
			userTeam.parseObject = teamParseObject;
		}
		List<string> playerIdsToRecover = new List<string>();

		userPlayers.Clear();
		foreach( object player_object in player_objects )
		{
			ParseObject player_parseObject = player_object as ParseObject;
			PlayerTeamParseClass player_team;
			if( ParseClass.loadedParseObjects.ContainsKey(player_parseObject.ObjectId) )
			{
				player_team = ParseClass.loadedParseObjects[player_parseObject.ObjectId] as PlayerTeamParseClass;
				player_team.parseObject = player_parseObject;
			}
			else
			{
				player_team = new PlayerTeamParseClass(player_parseObject);
			}

			if( player_team.fatigue == 0 ) // fatigue level of zero
			{
				player_team.CheckFatigue();
				if( player_team.timeToRecover.TotalSeconds <= 0 )
				{
					playerIdsToRecover.Add(player_team.ObjectId);
				}
			}
			// Each player's texture is requested while the bundle is loaded; the bundle is
			// unloaded once, after the loop.
			Singleton<SpriteCache>.Instance.GetTexture( player_team.player.id, true );
			userPlayers.Add(player_team);
		}
		Singleton<SpriteCache>.Instance.UnloadBundle( false );


		Dictionary<string, object> data = new Dictionary<string, object>();
		Dictionary<string, object> cloudResults = new Dictionary<string, object>();
		data.Add(PLAYER_MASTER_KEY, playerIdsToRecover);
		data.Add("forceRecovery", false);
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("CheckRecoveryOfPlayer", data, cloudResults, false, 5));

		// On success, each returned player replaces the data of its registered object in place,
		// which also updates the roster, since the roster holds those same objects.
		bool success = Boolean.Parse(cloudResults["success"].ToString());
		if( success )
		{
			List<object> recoverResults = cloudResults[PLAYER_MASTER_KEY] as List<object>;
			foreach( object recoverResult in recoverResults )
			{
				ParseObject po = (recoverResult as Dictionary<string, object>)["player"] as ParseObject;
				ParseClass.loadedParseObjects[po.ObjectId].parseObject = po;
			}
		}



	}

	/// <summary>
	/// Finds Teams whose user pointer is the logged-in user, including the
	/// pendingSeasonCompensation field. With several results the last one wins; with none, userTeam
	/// is left unchanged.
	/// </summary>
	public IEnumerator _RetrieveUserTeam()
	{
		ParseQuery<ParseObject> query = ParseManager.instance.GetQueryForClass("Team");
		query = query.WhereEqualTo( "user", ParseObject.CreateWithoutData("_User", ParseManager.instance.parseUser.ObjectId )).Include( "pendingSeasonCompensation" ) ;

		List<ParseObject> results = new List<ParseObject>();
		yield return StartCoroutine( ParseManager.instance.DoFindQueryCoroutine( query, results, false ));
		foreach( ParseObject parse_obj in results )
		{
			userTeam = new TeamParseClass( parse_obj );
		}
	}

	/// <summary>
	/// Does the same roster rebuild and recovery check as CheckTeamAndPlayerTeams, but through a
	/// direct PlayerTeam query filtered by userTeam, capped at 1000. userTeam must already be set,
	/// for instance by _RetrieveUserTeam.
	/// </summary>
	public IEnumerator _RetrievePlayerTeams()
	{
		ParseQuery<ParseObject> query = ParseManager.instance.GetQueryForClass("PlayerTeam");

		query = query.WhereEqualTo("team", ParseObject.CreateWithoutData("Team", userTeam.ObjectId));
		query = query.Limit( 1000 );
		List<ParseObject> results = new List<ParseObject>();

		if ( !Singleton<SpriteCache>.Instance.is_ready_ ) {
			Singleton<SpriteCache>.Instance.Init(VersionManager.bundleVersion);
		}

		yield return StartCoroutine( ParseManager.instance.DoFindQueryCoroutine( query, results, false ));

		while( !Singleton<SpriteCache>.Instance.is_ready_ ) {
			yield return null;	
		}

		userPlayers.Clear();

		List<string> playerIdsToRecover = new List<string>();
		foreach( ParseObject parse_obj in results )
		{
			PlayerTeamParseClass player_team;
			if( ParseClass.loadedParseObjects.ContainsKey(parse_obj.ObjectId) )
			{
				ParseClass.loadedParseObjects[parse_obj.ObjectId].parseObject = parse_obj;
				player_team = ParseClass.loadedParseObjects[parse_obj.ObjectId] as PlayerTeamParseClass;
			}
			else
			{
				player_team = new PlayerTeamParseClass( parse_obj );
			}

			if( player_team.fatigue == 0 ) // fatigue level of zero
			{
				player_team.CheckFatigue();
				if( player_team.timeToRecover.TotalSeconds <= 0 )
				{
					playerIdsToRecover.Add(player_team.ObjectId);
				}
			}

			Singleton<SpriteCache>.Instance.GetTexture( player_team.player.id, true );
			userPlayers.Add(player_team);
		}

		Singleton<SpriteCache>.Instance.UnloadBundle( false );

		Dictionary<string, object> data = new Dictionary<string, object>();
		Dictionary<string, object> cloudResults = new Dictionary<string, object>();
		data.Add(PLAYER_MASTER_KEY, playerIdsToRecover);
		data.Add("forceRecovery", false);
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("CheckRecoveryOfPlayer", data, cloudResults, false, 5));

		bool success = Boolean.Parse(cloudResults["success"].ToString());
		if( success )
		{
			List<object> recoverResults = cloudResults[PLAYER_MASTER_KEY] as List<object>;
			foreach( object recoverResult in recoverResults )
			{
				ParseObject po = (recoverResult as Dictionary<string, object>)["player"] as ParseObject;
				ParseClass.loadedParseObjects[po.ObjectId].parseObject = po;
			}
		}
	}




	/// <summary>
	/// Reads the "count" tag, then tags "0" to count-1 from the teams file, the same tags
	/// RebuildTeamMasterIndex writes. It loads the team record for each id and yields one frame per
	/// record. Records are appended to teamMasters, which is not cleared first.
	/// </summary>
	private IEnumerator _LoadTeamMasters()
	{
		_teamMastersLoaded = false;
		int count = 0;


		using( ES2Reader team_index = ES2Reader.Create( TEAM_MASTER_KEY, new ES2Settings() ) ) 
		{
			count = team_index.Read<int>("count");
			for( int i=0; i < count; i++ ) 
			{
				TeamMasterParseClass t = TeamMasterParseClass.LoadLocally( team_index.Read<string>(i.ToString()) );
				teamMasters.Add(t);
				yield return null;
			}
		}
		
		_teamMastersLoaded = true;	
	}
	
	private IEnumerator _LoadPlayerMasters()
	{
		_playerMastersLoaded = false;

		string path_info = System.IO.Path.Combine(Application.persistentDataPath, "players_info");

		WWW www_info = new WWW("file://" + path_info); 
		
		while (!www_info.isDone) {
			yield return null;
		}

		string path_index = System.IO.Path.Combine(Application.persistentDataPath, PLAYER_MASTER_KEY);
		WWW www_index = new WWW("file://" + path_index); 
		while (!www_index.isDone) {
			yield return null;
		}
	

		using( ES2Reader info_reader = ES2Reader.Create(www_info.bytes, new ES2Settings()) ) {
			using( ES2Reader index_reader = ES2Reader.Create(www_index.bytes, new ES2Settings() ) ) {
				int count = index_reader.Read<int>("count");
				for( int i=0; i < count; i++ ) {
					string key = index_reader.Read<string>(i.ToString());
					PlayerMasterParseClass pmpc = PlayerMasterParseClass.LoadLocally( key, info_reader );
					playerMasters.Add(pmpc);
				}
			}
		}


		_playerMastersLoaded = true;			
	}

	/// <summary>
	/// Sends the ids without waiting; CheckRecoveryOfPlayerCallback handles the reply.
	/// </summary>
	private void CheckIfPlayersHaveRested( List<string> playerid )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add(PLAYER_MASTER_KEY, playerid);
		ParseManager.instance.CallTask( "CheckRecoveryOfPlayer", data, CheckRecoveryOfPlayerCallback, true, 5);
	}

	/// <summary>
	/// Stores the callbacks, then asks the RecoverPlayer cloud function to recover the given player
	/// id.
	/// </summary>
	public void RecoverPlayer( string playerid, System.Action successCallback, System.Action failCallback )
	{
		if( successCallback != null )
		{
			SuccessCallback = successCallback;
		}
		else
		{
			SuccessCallback = null;
		}

		if( failCallback != null )
		{
			FailCallback = failCallback;
		}
		else
		{
			FailCallback = null;
		}
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("playerid", playerid);
		ParseManager.instance.CallTask("RecoverPlayer", data, OnRecoverPlayerCallback, true, 5);
	}

	/// <summary>
	/// A faulted call runs the fail callback. Success and fail callbacks are held in fields, so a
	/// second RecoverPlayer call before the reply replaces the first call's callbacks.
	/// </summary>
	private void OnRecoverPlayerCallback( Dictionary<string, object> dic )
	{
		bool faulted = Boolean.Parse( dic["faulted"].ToString() );
		
		if( faulted == false )
		{
			bool success = Boolean.Parse( dic["success"].ToString() );
			if( success )
			{
				ParseObject player = dic["player"] as ParseObject;
				// Updates the registered object in place and then makes sure it is in the roster,
				// replacing the entry with the same ObjectId or appending it.
				ParseClass.loadedParseObjects[player.ObjectId].parseObject = player;
				PlayerTeamParseClass ptpc = ParseClass.loadedParseObjects[player.ObjectId] as PlayerTeamParseClass;
				int index = userPlayers.FindIndex( x => x.ObjectId == ptpc.ObjectId );
				
				if( index != -1 )
				{
					userPlayers[index] = ptpc;
				}
				else
				{
					userPlayers.Add( ptpc );
				}
				
				if( SuccessCallback != null ) SuccessCallback();
			}
			else
			{
				if( FailCallback != null ) FailCallback();
			}
		}
		else
		{
			if( FailCallback != null ) FailCallback();
		}
	}

	public void FetchPlayer(string playerID, System.Action successCallback, System.Action failCallback)
	{
		StartCoroutine( _FetchPlayer( playerID, successCallback, failCallback ) );
	}
	
	/// <summary>
	/// Polls the fetch task once a frame. playerID must already be a key of
	/// ParseClass.loadedParseObjects, since its ParseObject is the one fetched. A fetched object
	/// that is not registered gets a new PlayerTeamParseClass, but it is not added to userPlayers
	/// here.
	/// </summary>
	private IEnumerator _FetchPlayer(string playerID, System.Action successCallback, System.Action failCallback)
	{
		var t = (ParseClass.loadedParseObjects[playerID].parseObject).FetchAsync();
		while (!t.IsCompleted)
		{
			yield return null;
		}
		
		if (t.IsCanceled)
		{
			
		}
		else if (t.IsFaulted)
		{
			if( failCallback != null ) failCallback();
		}
		else
		{
			if( ParseClass.loadedParseObjects.ContainsKey(t.Result.ObjectId) )
			{
				ParseClass.loadedParseObjects[t.Result.ObjectId].parseObject = t.Result;
			}
			else
			{
				new PlayerTeamParseClass( t.Result );
			}
			if( successCallback != null ) successCallback();
		}
	}

	/// <summary>
	/// Does nothing when the id is absent. Only the roster changes; the registry and saved files
	/// are left as they are.
	/// </summary>
	public void RemoveUserPlayer( string object_id )
	{
		int index = userPlayers.FindIndex( x => x.ObjectId == object_id );

		if( index != -1 )
		{
			userPlayers.RemoveAt(index);
		}
	}

	/// <summary>
	/// A player already registered gets its data updated but is not added to userPlayers; a new one
	/// is appended. Either way it is saved locally.
	/// </summary>
	public void AddPlayer(ParseObject playerParseObject)
	{
		PlayerTeamParseClass player_team;
		if( ParseClass.loadedParseObjects.ContainsKey(playerParseObject.ObjectId) ) {
			ParseClass.loadedParseObjects[playerParseObject.ObjectId].parseObject = playerParseObject;
			player_team = ParseClass.loadedParseObjects[playerParseObject.ObjectId] as PlayerTeamParseClass;
		} else {
			player_team = new PlayerTeamParseClass ( playerParseObject );
			userPlayers.Add( player_team );
		}
		PlayerTeamParseClass.SaveLocally( player_team );
	}

	/// <summary>
	/// Adds Time.deltaTime after each end of frame until the total reaches seconds; 15 seconds at
	/// 60 frames per second is about 900 frames.
	/// </summary>
	private IEnumerator TimeOutIn( float seconds )
	{
		float time = 0f;
		while( time < seconds )
		{
			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Only players already registered are updated. MenuManager.instance.Back() runs whether or not
	/// the call succeeded.
	/// </summary>
	private void CheckRecoveryOfPlayerCallback(Dictionary<string, object> data)
	{
		bool success = Boolean.Parse( data["success"].ToString() );
		if( success )
		{
			ParseObject player = data["player"] as ParseObject;
			if( ParseClass.loadedParseObjects.ContainsKey( player.ObjectId ) )
			{
				ParseClass.loadedParseObjects[player.ObjectId].parseObject = player;
			}
		}
		MenuManager.instance.Back();
	}

	/// <summary>
	/// Deletes the players index, then writes each master's ObjectId under tags "0", "1" and so on,
	/// with the total under "count", in one Save. Example: three masters give tags 0 to 2 and count
	/// 3, the layout _LoadPlayerMasters reads.
	/// </summary>
	public void RebuildPlayerMasterIndex()
	{
		if( ES2.Exists(PLAYER_MASTER_KEY) ) {
			ES2.Delete(PLAYER_MASTER_KEY);
		}

		using( ES2Writer writer = ES2Writer.Create(PLAYER_MASTER_KEY) ) {
			int count = 0;
			foreach( PlayerMasterParseClass pmpc in playerMasters ) {
				writer.Write<string>(pmpc.ObjectId, count.ToString() );
				count++;
			}
			writer.Write<int>( count, "count" );
			writer.Save(false);
		}
	}

	/// <summary>
	/// Uses the same numbering as the player index, but each tag such as "teams?tag=0" is written
	/// by a separate ES2.Save call.
	/// </summary>
	public void RebuildTeamMasterIndex()
	{
		if( ES2.Exists(TEAM_MASTER_KEY) ) {
			ES2.Delete(TEAM_MASTER_KEY);
		}

		int count = 0;
		foreach( TeamMasterParseClass tmpc in teamMasters ) {
			ES2.Save<string>(tmpc.ObjectId, TEAM_MASTER_KEY + "?tag=" + count);
			count++;
		}
		ES2.Save<int>( count, TEAM_MASTER_COUNT_KEY );
	}

	/// <summary>
	/// Writes the roster's ObjectIds under numbered "userplayers" tags, plus a count.
	/// </summary>
	public void RebuildPlayerTeamIndex()
	{
		if( ES2.Exists(USER_PLAYERS_KEY) ) {
			ES2.Delete(USER_PLAYERS_KEY);
		}

		int count = 0;
		foreach( PlayerTeamParseClass ptpc in userPlayers ) {
			ES2.Save<string>(ptpc.ObjectId, USER_PLAYERS_KEY + "?tag=" + count);
			count++;
		}
		ES2.Save<int>( count, USER_PLAYERS_COUNT_KEY );
	}

	/// <summary>
	/// Removes the player from the roster, the registry and its ES2 entry, then rewrites the index
	/// so the numbering has no gap. Example: deleting b from a, b, c leaves 0=a, 1=c and count 2.
	/// </summary>
	public void DeletePlayer( string ObjectId )
	{
		userPlayers.RemoveAt( userPlayers.FindIndex( x => x.ObjectId == ObjectId ));
		ParseClass.loadedParseObjects.Remove( ObjectId );
		ES2.Delete( ObjectId );
		RebuildPlayerTeamIndex();
	}
}
