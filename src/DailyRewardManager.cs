/*
 * Fetches and keeps the player's daily login rewards. A daily-reward push is acted on only while
 * scene 0 is loaded: it shows a loading popup and calls the server task RegisterLoginDate. The
 * reply callback closes the popup. Only when the task completed without fault does it replace the
 * reward state, the user and the team, and then show the daily reward panel. DailyReward builds
 * one entry from a dictionary in that reply.
 */
using UnityEngine;
using Parse;
using System.Collections.Generic;

public class DailyRewardManager : MonoBehaviour
{
	public static DailyRewardManager instance;

	public bool hasDailyRewardToCollect = false;
	public int rewardsCollected = 0;
	public System.DateTime lastTimeRequested; 

	public List<DailyReward> rewards = new List<DailyReward>();

	/// <summary>
	/// Keeps the first instance; any later copy destroys its own GameObject.
	/// </summary>
	void Awake ()
	{
		if ( instance != null )
		{
			Destroy( gameObject );
		}
		else
		{
			instance = this;
		}
	}
	
	/// <summary>
	/// Asks PushManager to clear its daily-reward handlers before subscribing this one.
	/// </summary>
	void Start()
	{
		PushManager.instance.ClearOnDailyRewardPushReceived();
		PushManager.OnDailyRewardPushReceived += ManageDailyRewardPush;
	}

	void ManageDailyRewardPush()
	{
		if ( Application.loadedLevel == 0 )
		{
			MenuManager.instance.MoveToPanel( MenuManager.instance.GetPanel( "11. LoadingPopUp" ) as CustomPopUp );
			ParseManager.instance.CallTask( "RegisterLoginDate", new Dictionary<string, object>(), OnDailyRewardAsked, false, 5 );
		}
	}

	/// <summary>
	/// Back runs first, so the loading popup closes on failure as well. Flags go through ToString
	/// before parsing, so they may arrive either as bools or as the strings true/false.
	/// </summary>
	void OnDailyRewardAsked( Dictionary<string, object> d )
	{
		MenuManager.instance.Back();

		if ( !bool.Parse( d[ "faulted" ].ToString() ) && bool.Parse( d[ "completed" ].ToString() ) )
		{
			instance.CheckDailyReward( d[ "rewards" ] as Dictionary<string, object> );

			ParseManager.instance.parseUser = d[ "user" ] as ParseUser;
			PlayerManager.instance.userTeam.parseObject = d[ "team" ] as ParseObject;
			MenuManager.instance.MoveToPanel( MenuManager.instance.GetPanel( "19. DailyRewardCode" ) );
		}
	}

	/// <summary>
	/// Refreshes only when the stored request time's day of year differs from today's. The rewards
	/// list is then rebuilt from the first count entries of the reply's list, with count bounding
	/// the loop rather than the list length.
	/// </summary>
	public void CheckDailyReward( Dictionary<string,object> serverResponse )
	{
		if ( lastTimeRequested.DayOfYear != System.DateTime.Now.DayOfYear )
		{
			lastTimeRequested = System.DateTime.Now;
			hasDailyRewardToCollect = bool.Parse( serverResponse[ "hasDailyRewardToCollect" ].ToString() );
			rewardsCollected = int.Parse( serverResponse[ "rewardsCollected" ].ToString() );

			int rewardsCount = int.Parse( serverResponse[ "count" ].ToString() );
			List<object> serverRewards = serverResponse[ "rewards" ] as List<object>; //rewards come in list
			rewards = new List<DailyReward>(); //clear current ones, since we don't know if we'll be receiving same amount
			
			for ( int i = 0; i < rewardsCount; i++ )
			{
				Dictionary<string,object> serverReward = serverRewards[ i ] as Dictionary<string,object>;
				rewards.Add( new DailyReward( serverReward ) ); //so just create each reward
			}
		}
	}
}

[System.Serializable]
public class DailyReward
{
	public enum Type
	{
		Bills,
		LLP
	}

	public enum Status
	{
		Collected,
		CollectedToday,
		CollectTomorrow,
		NotCollected
	}

	public Type type;
	public Status status;
	public int day;
	public int amount;

	/// <summary>
	/// Both enums are cast from integers in declaration order. For type, 0 is Bills and 1 is LLP;
	/// for status, 0 is Collected through 3, NotCollected.
	/// </summary>
	public DailyReward( Dictionary<string, object> serverResponse )
	{
		type = (Type) ( int.Parse( serverResponse[ "type" ].ToString() ) );
		status = (Status) ( int.Parse( serverResponse[ "status" ].ToString() ) );
		day = int.Parse( serverResponse[ "day" ].ToString() );
		amount = int.Parse( serverResponse[ "amount" ].ToString() );
	}
}
