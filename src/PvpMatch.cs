/*
 * Builds the user's side of a turn-based match from a Parse match record, in the same way as
 * PvpFastMatch. Init picks the user's team by id, maps the server's team1/team2 data onto the "my"
 * and "opponent" fields, and mirrors the ball position when the user is team 2. An unread opponent
 * turn makes Init load the pre-turn "old_" state and flip the turn flags so that turn can be
 * replayed. It differs from PvpFastMatch in three ways: it maps friendly and official matches to
 * Pvp and PvpRanked, it takes ended from turn alone, and it keeps the turn budget in totalSeconds.
 */
using System;
using UnityEngine;
using Parse;
using System.Collections.Generic;

[Serializable]
public class PvpMatch : GenericMatch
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
	/// Holds the device number once deviceLock has been read; null before that.
	/// </summary>
	private int? _deviceLock;
	
	public float totalSeconds;

	public int deviceLock
	{
		get
		{
			if ( _deviceLock.HasValue == false )
			{
				// The PlayerPrefs value is cached after the first read. Unity returns 0 if
				// "DeviceNumber" was never stored.
				_deviceLock = PlayerPrefs.GetInt( "DeviceNumber" );
			}

			return _deviceLock.Value;
		}
	}

	public TimeSpan myRemainingTime
	{
		get
		{
			// The user's countdown only moves while acting or reading, and only before the match
			// ends. Example: totalSeconds 90, myElapsedTime 30 and 20 s since lastTurnDate leave
			// 40 s; once the budget is used up the result turns negative. lastTurnDate has to be
			// UTC, because DateTime subtraction does not account for Kind.
			if ( ( isMyTurn || hasToRead ) && ended == false )
			{
				return TimeSpan.FromSeconds( totalSeconds - myElapsedTime ) - ( DateTime.UtcNow - lastTurnDate );
			}

			return TimeSpan.FromSeconds( totalSeconds - myElapsedTime );
		}
	}

	public TimeSpan opponentRemainingTime
	{
		get
		{
			// This is frozen during a replay, because Init sets isOpponentTurn whenever hasToRead
			// is true; only the user's clock advances then.
			if ( isOpponentTurn && hasToRead == false )
			{
				return TimeSpan.FromSeconds( totalSeconds - opponentElapsedTime ) - ( DateTime.UtcNow - lastTurnDate );
			}

			return TimeSpan.FromSeconds( totalSeconds - opponentElapsedTime );
		}
	}

	public void Init( PvPMatchParseClass match )
	{
		parseObject = match.parseObject;

		// If matchType matches none of these cases, the inherited type keeps its previous value.
		switch ( match.matchType )
		{
			case MatchManager.MatchType.singleplayer:
				type = MatchType.Pve;
				break;

			case MatchManager.MatchType.multiplayer_friendly:
				type = MatchType.Pvp;
				break;

			case MatchManager.MatchType.multiplayer_official:
				type = MatchType.PvpRanked;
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
		// hasToRead compares teamToRead with this id, so this assignment must come first.
		myTeam.objectId = PlayerManager.instance.userTeam.ObjectId;

		lastTurnDate = match.lastTurnDate;

		totalSeconds = match.matchTurnSecondsDuration;

		// Info sobre el último turno recibido por parse.
		lastTurnOpponentCombines = new List<Combine>();

		// If "lastMovements" is not a List<object>, the cast gives null and Count throws; the same
		// holds for "lastState" and ContainsKey below.
		List<object> lastMovements = ( match.lastTurnInfo[ "lastMovements" ] as List<object> );

		for ( int i = 0; i < lastMovements.Count; i++ )
		{
			lastTurnOpponentCombines.Add( new Combine( lastMovements[ i ] as Dictionary<string, object> ) );
		}

		Dictionary<string, object> lastState = ( match.lastTurnInfo[ "lastState" ] as Dictionary<string, object> );

		// This flag only records that the key exists. The scored and bonus values are parsed
		// further down, and only while reading.
		lastTurnOpponentShoot = lastState.ContainsKey( "opHasScored" );

		turn = match.turn;

		// Here a match counts as ended only when turn is 0; the status is not consulted.
		ended = ( turn == 0 );

		TeamParseClass myParseTeam, opponentParseTeam;
		Dictionary<string, object> myAlignment, opponentAlignment;

		// The user is team 1 only when the ids match; any other result takes the team 2 branch.
		if ( PlayerManager.instance.userTeam.ObjectId == match.team1.ObjectId )
		{
			isMyTurn = ( match.status == PvPMatchParseClass.Status.team1Turn );
			isOpponentTurn = ( match.status == PvPMatchParseClass.Status.team2Turn );
			// This needs all three: the user is acting or the match is over, the server names this
			// team as reader, and the last-turn info is ready.
			hasToRead = ( ( isMyTurn || ended ) && match.teamToRead == myTeam.objectId && match.lastInfoReady );
			if ( lastTurnOpponentShoot && hasToRead )
			{
				lastTurnOpponentScored = bool.Parse(lastState["opHasScored"].ToString());
				// The bonus fields are parsed as text from "lastBonus". A missing key, a null
				// entry or unparsable text throws.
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

			// In read mode, scores, goals, shields and the ball come from the "old_" snapshot
			// taken before the opponent's move, and the opponent is marked as acting. Otherwise
			// the current server values are used.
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

			myCombinesDic = match.combinesTeam1;
			opponentCombinesDic = match.combinesTeam2;
		}
		else
		{
			isMyTurn = ( match.status == PvPMatchParseClass.Status.team2Turn );
			isOpponentTurn = ( match.status == PvPMatchParseClass.Status.team1Turn );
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

				// The stored ball position is measured from team 1's end, so team 2 subtracts it
				// from fieldLength. For example, 2000 − 1200 = 800.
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

				isMyTurn = ( match.status == PvPMatchParseClass.Status.team2Turn );
				isOpponentTurn = ( match.status == PvPMatchParseClass.Status.team1Turn );

				ballPosition = match.fieldLength - match.ballPosition;
			}

			myElapsedTime = match.elapsedTimeTeam2;
			opponentElapsedTime = match.elapsedTimeTeam1;
			myTeamPuzzle = match.puzzleTeam2;

			myLeftMatchTurns = match.team2TurnsLeft;
			opponentLeftMatchTurns = match.team1TurnsLeft;

			myCombinesDic = match.combinesTeam2;
			opponentCombinesDic = match.combinesTeam1;
		}

		opponentTeam.name = opponentParseTeam.teamName;
		opponentTeam.shield = opponentParseTeam.shield;
		opponentTeam.equippedShield = opponentParseTeam.equippedShield;
		opponentTeam.objectId = opponentParseTeam.ObjectId;

		// The user's alignment uses alignmentTeamN, and the opponent's uses the …PT variant with
		// false as the second argument.
		myTeamAlignment = new TeamAlignment( myAlignment, true, true );
		opponentTeamAlignment = new TeamAlignment( opponentAlignment, false, true );

		fieldLength = match.fieldLength;
		// Copied for both sides without mirroring.
		movementsLeft = match.movementsLeft;
		moneyReward = match.pvpReward;
	}
}
