/*
 * Builds the user's side of a timed, turn-based match from a Parse match record. Init finds which
 * of the two server teams belongs to the user. It then copies scores, goals, goalkeeper shields,
 * ball position, timers, puzzle and combines into the "my" and "opponent" fields of GenericMatch,
 * mirroring the ball position for team 2. When the opponent's last turn is still unread, Init
 * loads the pre-turn "old_" values instead and marks the opponent as acting, so that turn can be
 * replayed. The two remaining-time properties derive live countdowns from fields that Init sets,
 * so they only make sense after Init has run.
 */
using System;
using UnityEngine;
using Parse;
using System.Collections.Generic;

[Serializable]
public class PvpFastMatch : GenericMatch
{
	public bool isMyTurn;
	public bool isOpponentTurn;
	public bool ended;
	public int myTeamPos;
	public int movementsLeft;
	public List<int> myTeamPuzzle;
	public List<Combine> lastTurnOpponentCombines;
	public DateTime lastTurnDate;
	public bool lastTurnOpponentShoot;
	public bool lastTurnOpponentScored;
	public bool lastTurnOpponentQuickShootBonus;
	public int lastTurnOpponentQuickShootBonusPoints;
	public bool hasToRead;
	public List<Combine> myTurnCombines = new List<Combine>();
	public float myElapsedTime;
	public float opponentElapsedTime;
	public DateTime expirationTurnDate;
	/// <summary>
	/// Cache for deviceLock; it stays null until the property is first read.
	/// </summary>
	private int? _deviceLock;
	
	public float totalTurnSeconds;

	public int deviceLock
	{
		get
		{
			if ( _deviceLock.HasValue == false )
			{
				// Read from PlayerPrefs only once per instance, so a later change to the pref is
				// not seen here. Unity returns 0 when the "DeviceNumber" key was never set.
				_deviceLock = PlayerPrefs.GetInt( "DeviceNumber" );
			}

			return _deviceLock.Value;
		}
	}

	public TimeSpan myRemainingTime
	{
		get
		{
			// The clock only runs while the user is acting or replaying the opponent's turn and
			// the match is not over; otherwise the stored budget is returned as is. Example: 60
			// total seconds, 20 elapsed and 15 s since lastTurnDate give 25 s. The result can go
			// below zero once the budget is spent. DateTime subtraction ignores Kind, so
			// lastTurnDate has to be UTC to line up with DateTime.UtcNow.
			if ( ( isMyTurn || hasToRead ) && ended == false )
			{
				return TimeSpan.FromSeconds( totalTurnSeconds - myElapsedTime ) - ( DateTime.UtcNow - lastTurnDate );
			}

			return TimeSpan.FromSeconds( totalTurnSeconds - myElapsedTime );
		}
	}

	public TimeSpan opponentRemainingTime
	{
		get
		{
			// While hasToRead is true, Init sets isOpponentTurn even though the server turn is the
			// user's. This test keeps the opponent's clock frozen during that replay, so only the
			// user's clock runs.
			if ( isOpponentTurn && hasToRead == false )
			{
				return TimeSpan.FromSeconds( totalTurnSeconds - opponentElapsedTime ) - ( DateTime.UtcNow - lastTurnDate );
			}

			return TimeSpan.FromSeconds( totalTurnSeconds - opponentElapsedTime );
		}
	}

	public void Init( PvPFastMatchParseClass match )
	{
		parseObject = match.parseObject;

		// A match type with no case here leaves the inherited type unchanged.
		switch ( match.matchType )
		{
			case MatchManager.MatchType.singleplayer:
				type = MatchType.Pve;
				break;

			case MatchManager.MatchType.multiplayer_friendly:
				type = MatchType.PvpFast;
				break;

			case MatchManager.MatchType.multiplayer_official:
				type = MatchType.PvpFastRanked;
				break;

			case MatchManager.MatchType.tutorial:
				type = MatchType.Tutorial;
				break;
		}

		myTeam = new Team();
		opponentTeam = new Team();

		myTeam.name = PlayerManager.instance.userTeam.teamName;
		myTeam.shield = PlayerManager.instance.userTeam.shield;
		myTeam.equippedShield = PlayerManager.instance.userTeam.equippedShield;
		// This must be set before hasToRead is computed, because that test compares teamToRead
		// with myTeam.objectId.
		myTeam.objectId = PlayerManager.instance.userTeam.ObjectId;

		lastTurnDate = match.lastTurnDate;

		totalTurnSeconds = match.matchTurnSecondsDuration;

		// Info sobre el último turno recibido por parse.
		lastTurnOpponentCombines = new List<Combine>();

		// lastTurnInfo must hold a List<object> under "lastMovements" and a dictionary under
		// "lastState". If either cast fails, "as" yields null and the following Count or
		// ContainsKey throws. An empty list simply leaves no opponent combines.
		List<object> lastMovements = ( match.lastTurnInfo[ "lastMovements" ] as List<object> );

		for ( int i = 0; i < lastMovements.Count; i++ )
		{
			lastTurnOpponentCombines.Add( new Combine( lastMovements[ i ] as Dictionary<string, object> ) );
		}

		Dictionary<string, object> lastState = ( match.lastTurnInfo[ "lastState" ] as Dictionary<string, object> );

		// Only the presence of the key is checked here; its value is parsed later, and only when
		// the turn is being read.
		lastTurnOpponentShoot = lastState.ContainsKey( "opHasScored" );

		turn = match.turn;

		// A turn value of 0 counts as ended even when the status is not finished.
		ended = ( turn == 0 || match.status == PvPFastMatchParseClass.Status.finished );

		TeamParseClass myParseTeam, opponentParseTeam;
		Dictionary<string, object> myAlignment, opponentAlignment;

		// The side is chosen by comparing the user's team id with team1's; every other case is
		// handled as team 2.
		if ( PlayerManager.instance.userTeam.ObjectId == match.team1.ObjectId )
		{
			isMyTurn = ( match.status == PvPFastMatchParseClass.Status.team1Turn );
			isOpponentTurn = ( match.status == PvPFastMatchParseClass.Status.team2Turn );
			// True only when the server holds an unread last turn for this user. That needs three
			// things: it is the user's turn or the match has ended, teamToRead names this team,
			// and lastInfoReady is set.
			hasToRead = ( ( isMyTurn || ended ) && match.teamToRead == myTeam.objectId && match.lastInfoReady );
			if ( lastTurnOpponentShoot && hasToRead )
			{
				lastTurnOpponentScored = bool.Parse(lastState["opHasScored"].ToString());
				// Both bonus values come from the "lastBonus" dictionary and are parsed through
				// ToString, so a missing key or non-numeric text throws here.
				lastTurnOpponentQuickShootBonus = bool.Parse(((match.lastTurnInfo["lastBonus"] as Dictionary<string, object>))["shootBonusAchieved"].ToString() );
				lastTurnOpponentQuickShootBonusPoints = int.Parse(((match.lastTurnInfo["lastBonus"] as Dictionary<string, object>))["shootBonusPoints"].ToString() );
			}
			else
			{
				lastTurnOpponentScored = false;
				lastTurnOpponentQuickShootBonus = false;
				lastTurnOpponentQuickShootBonusPoints = 0;
			}
			myTeamPos = 1;
			myParseTeam = match.team1;
			opponentParseTeam = match.team2;
			myAlignment = match.alignmentTeam1;
			opponentAlignment = match.alignmentTeam2PT;

			// Reading a turn restores the "old_" values saved before the opponent moved, so the
			// board starts from the state the opponent saw. The turn flags are flipped so the
			// opponent is treated as the one acting while that turn replays.
			if ( hasToRead )
			{
				myTeamPoints = int.Parse( lastState[ "old_pointsTeam1" ].ToString() );
				opponentTeamPoints = int.Parse( lastState[ "old_pointsTeam2" ].ToString() );

				myTeamGoals = int.Parse( lastState[ "old_goalsTeam1" ].ToString() );
				opponentTeamGoals = int.Parse( lastState[ "old_goalsTeam2" ].ToString() );

				myTeamGoalkeeperShield = int.Parse( lastState[ "old_goalkeeperShieldTeam1" ].ToString() );
				opponentTeamGoalkeeperShield = int.Parse( lastState[ "old_goalkeeperShieldTeam2" ].ToString() );

				isMyTurn = false;
				isOpponentTurn = true;

				ballPosition = int.Parse( lastState[ "old_ballPosition" ].ToString() );
			}
			else
			{
				myTeamPoints = match.pointsTeam1;
				opponentTeamPoints = match.pointsTeam2;

				myTeamGoals = match.goalsTeam1;
				opponentTeamGoals = match.goalsTeam2;

				myTeamGoalkeeperShield = match.goalkeeperShieldTeam1;
				opponentTeamGoalkeeperShield = match.goalkeeperShieldTeam2;

				ballPosition = match.ballPosition;
			}

			myElapsedTime = match.elapsedTimeTeam1;
			opponentElapsedTime = match.elapsedTimeTeam2;

			myTeamPuzzle = match.puzzleTeam1;

			myLeftMatchTurns = match.team1TurnsLeft;
			opponentLeftMatchTurns = match.team2TurnsLeft;

			myCombinesDic = ( match.combinesTeam1 );
			opponentCombinesDic = ( match.combinesTeam2 );
		}
		else
		{
			isMyTurn = ( match.status == PvPFastMatchParseClass.Status.team2Turn );
			isOpponentTurn = ( match.status == PvPFastMatchParseClass.Status.team1Turn );
			hasToRead = ( ( isMyTurn || ended ) && match.teamToRead == myTeam.objectId && match.lastInfoReady );
			if ( lastTurnOpponentShoot && hasToRead )
			{
				lastTurnOpponentScored = bool.Parse(lastState["opHasScored"].ToString());
				lastTurnOpponentQuickShootBonus = bool.Parse(((match.lastTurnInfo["lastBonus"] as Dictionary<string, object>))["shootBonusAchieved"].ToString() );
				lastTurnOpponentQuickShootBonusPoints = int.Parse(((match.lastTurnInfo["lastBonus"] as Dictionary<string, object>))["shootBonusPoints"].ToString() );
			}
			else
			{
				lastTurnOpponentScored = false;
				lastTurnOpponentQuickShootBonus = false;
				lastTurnOpponentQuickShootBonusPoints = 0;
			}


			myTeamPos = 2;
			myParseTeam = match.team2;
			opponentParseTeam = match.team1;
			myAlignment = match.alignmentTeam2;
			opponentAlignment = match.alignmentTeam1PT;

			if ( hasToRead )
			{
				myTeamPoints = int.Parse( lastState[ "old_pointsTeam2" ].ToString() );
				opponentTeamPoints = int.Parse( lastState[ "old_pointsTeam1" ].ToString() );

				myTeamGoals = int.Parse( lastState[ "old_goalsTeam2" ].ToString() );
				opponentTeamGoals = int.Parse( lastState[ "old_goalsTeam1" ].ToString() );

				myTeamGoalkeeperShield = int.Parse( lastState[ "old_goalkeeperShieldTeam2" ].ToString() );
				opponentTeamGoalkeeperShield = int.Parse( lastState[ "old_goalkeeperShieldTeam1" ].ToString() );

				isMyTurn = false;
				isOpponentTurn = true;

				// Team 2 sees the field from the other end, so the ball is mirrored. With
				// fieldLength 2000 and a stored value of 700, the user's ball position is 1300.
				ballPosition = match.fieldLength - int.Parse( lastState[ "old_ballPosition" ].ToString() );
			}
			else
			{
				myTeamPoints = match.pointsTeam2;
				opponentTeamPoints = match.pointsTeam1;

				myTeamGoals = match.goalsTeam2;
				opponentTeamGoals = match.goalsTeam1;

				myTeamGoalkeeperShield = match.goalkeeperShieldTeam2;
				opponentTeamGoalkeeperShield = match.goalkeeperShieldTeam1;

				isMyTurn = ( match.status == PvPFastMatchParseClass.Status.team2Turn );
				isOpponentTurn = ( match.status == PvPFastMatchParseClass.Status.team1Turn );

				ballPosition = match.fieldLength - match.ballPosition;
			}

			myElapsedTime = match.elapsedTimeTeam2;
			opponentElapsedTime = match.elapsedTimeTeam1;
			myTeamPuzzle = match.puzzleTeam2;

			myLeftMatchTurns = match.team2TurnsLeft;
			opponentLeftMatchTurns = match.team1TurnsLeft;

			myCombinesDic = ( match.combinesTeam2 );
			opponentCombinesDic = ( match.combinesTeam1 );
		}

		opponentTeam.name = opponentParseTeam.teamName;
		opponentTeam.shield = opponentParseTeam.shield;
		opponentTeam.equippedShield = opponentParseTeam.equippedShield;
		opponentTeam.objectId = opponentParseTeam.ObjectId;

		myTeamAlignment = new TeamAlignment( myAlignment, true, true );
		// Unlike the user's alignment, the opponent's is built from the alignmentTeam…PT field and
		// gets false as the second argument.
		opponentTeamAlignment = new TeamAlignment( opponentAlignment, false, true );

		// These values are the same for both sides. fieldLength here is the value used above to
		// mirror the ball position for team 2.
		fieldLength = match.fieldLength;
		movementsLeft = match.movementsLeft;
		moneyReward = match.pvpReward;
	}
}
