/*
 * Typed accessors over a PvP match ParseObject, each reading one field through the base class Get.
 * Integer codes are cast to the Status and MatchType enums, and team references are wrapped in a
 * new TeamParseClass on every read. The puzzle and combine getters build new collections from the
 * stored lists each time they are read, so changing the returned list or dictionary does not touch
 * the underlying object.
 */
using System;
using System.Collections.Generic;
using Parse;

public class PvPMatchParseClass : ParseClass
{
	/// <summary>
	/// Status values are cast directly from the integer stored in "status", so these numbers must
	/// match the values written to that field.
	/// </summary>
	public enum Status{
		creating=0,
		team1Turn=1,
		team2Turn=2,
		finished=3
	}

	public PvPMatchParseClass(ParseObject parseObject):base(parseObject){}

	public DateTime startDate{
		get{
			return Get<DateTime>("startDate");
		}
		set{}
	}

	public DateTime endDate{
		get{
			return Get<DateTime>("endDate");
		}
		set{}
	}

	public Status status{
		get{
			return (Status) Get<int>("status");
		}
		set{}
	}

	public int movementsLeft{
		get{
			return Get<int>("movementsLeft");
		}
		set{}
	}

	/// <summary>
	/// Each read builds a new TeamParseClass around the stored "team1" object, so two reads give
	/// two distinct wrappers.
	/// </summary>
	public TeamParseClass team1{
		get{
			return new TeamParseClass(Get<ParseObject>("team1"));
		}
		set{}
	}

	public TeamParseClass team2{
		get{
			return new TeamParseClass(Get<ParseObject>("team2"));
		}
		set{}
	}

	/// <summary>
	/// Reads the "user" entry of the team1 object directly instead of going through TeamParseClass;
	/// the as-cast yields null when that entry is not a ParseUser.
	/// </summary>
	public ParseUser user1{
		get{
			return Get<ParseObject>("team1")["user"] as ParseUser;
		}
		set{}
	}

	/// <summary>
	/// Like user1, this reads straight from the team2 object's "user" entry.
	/// </summary>
	public ParseUser user2{
		get{
			return Get<ParseObject>("team2")["user"] as ParseUser;
		}
		set{}
	}

	public Dictionary<string, object> alignmentTeam1{
		get{
			return Get<Dictionary<string, object> >("alignmentTeam1");
		}
		set{}
	}

	public Dictionary<string, object> alignmentTeam2{
		get{
			return Get<Dictionary<string, object> >("alignmentTeam2");
		}
		set{}
	}
	public Dictionary<string, object> alignmentTeam1PT{
		get{
			return Get<Dictionary<string, object> >("alignmentTeam1PT");
		}
		set{}
	}
	
	public Dictionary<string, object> alignmentTeam2PT{
		get{
			return Get<Dictionary<string, object> >("alignmentTeam2PT");
		}
		set{}
	}

	public int pointsTeam1{
		get{
			return Get<int>("pointsTeam1");
		}
		set{}
	}

	public int pointsTeam2{
		get{
			return Get<int>("pointsTeam2");
		}
		set{}
	}

	public int goalsTeam1{
		get{
			return Get<int>("goalsTeam1");
		}
		set{}
	}

	public int goalsTeam2{
		get{
			return Get<int>("goalsTeam2");
		}
		set{}
	}

	public int goalkeeperShieldTeam1{
		get{
			return Get<int>("goalkeeperShieldTeam1");
		}
		set{}
	}

	public int goalkeeperShieldTeam2{
		get{
			return Get<int>("goalkeeperShieldTeam2");
		}
		set{}
	}

	public int fieldLength{
		get{
			return Get<int>("fieldLength");
		}
		set{}
	}

	public int turn{
		get{
			return Get<int>("turn");
		}
		set{}
	}
	//posición de la pieza fútbol
	public int ballPosition{
		get{
			return Get<int>("ballPosition");
		}
		set{}
	}
	//posición de las piezas del puzzle del team1
	public List<int> puzzleTeam1{
		get{
			List<int> puz = new List<int>();
			foreach(var i in Get<List<object>>("puzzleTeam1")){
				puz.Add(int.Parse(i.ToString()));
			}
			return puz;
		}
		set{}
	}
	//posición de las piezas del puzzle del team2
	public List<int> puzzleTeam2{
		get{
			List<int> puz = new List<int>();
			foreach(var i in Get<List<object>>("puzzleTeam2")){
				puz.Add(int.Parse(i.ToString()));
			}
			return puz;
		}
		set{}
	}

	//recuento de combos del team1 agrupados por tipo
	public Dictionary<string, int> combinesTeam1{
		get{
			List<object> combines = Get<List<object>>("combinesTeam1");
			// All seven buckets start at zero, so every key is present even when no combines are
			// stored.
			Dictionary<string, int> combs = new Dictionary<string, int>(){
				{"x3",0},
				{"x4",0},
				{"x5",0},
				{"x6",0},
				{"x7",0},
				{"x10",0},
				{"x15",0},
			};
			for(int i = 0; i < combines.Count; i++){
				foreach(var combine in (combines[i] as List<object>)){
					// The "type" value is parsed from its text form before the cast to
					// Combine.CombineType, so its text must be a plain integer.
					int type = int.Parse((combine as Dictionary<string, object>)["type"].ToString());
					// Combine types not named in any case fall out of the switch without being
					// counted.
					switch((Combine.CombineType)type){
					case Combine.CombineType.horizontal3:
					case Combine.CombineType.vertical3:
						combs["x3"]+=1;
						break;
					case Combine.CombineType.horizontal4:
					case Combine.CombineType.vertical4:
					case Combine.CombineType.square2:
						combs["x4"]+=1;
						break;
					case Combine.CombineType.horizontal5:
					case Combine.CombineType.vertical5:
						combs["x5"]+=1;
						break;
					case Combine.CombineType.horizontal6:
						combs["x6"]+=1;
						break;
					case Combine.CombineType.lcombine1:
					case Combine.CombineType.tcombine1:
						combs["x7"]+=1;
						break;
					case Combine.CombineType.laligacombine:
						combs["x10"]+=1;
						break;
					case Combine.CombineType.square3:
						combs["x15"]+=1;
						break;
					}
				}
			}
			return combs;
		}
		set{}
	}

	//recuento de combos del team2 agrupados por tipo
	public Dictionary<string, int> combinesTeam2{
		get{
			List<object> combines = Get<List<object>>("combinesTeam2");
			Dictionary<string, int> combs = new Dictionary<string, int>(){
				{"x3",0},
				{"x4",0},
				{"x5",0},
				{"x6",0},
				{"x7",0},
				{"x10",0},
				{"x15",0},
			};
			for(int i = 0; i < combines.Count; i++){
				foreach(var combine in (combines[i] as List<object>)){
					int type = int.Parse((combine as Dictionary<string, object>)["type"].ToString());
					switch((Combine.CombineType)type){
					case Combine.CombineType.horizontal3:
					case Combine.CombineType.vertical3:
						combs["x3"]+=1;
						break;
					case Combine.CombineType.horizontal4:
					case Combine.CombineType.vertical4:
					case Combine.CombineType.square2:
						combs["x4"]+=1;
						break;
					case Combine.CombineType.horizontal5:
					case Combine.CombineType.vertical5:
						combs["x5"]+=1;
						break;
					case Combine.CombineType.horizontal6:
						combs["x6"]+=1;
						break;
					case Combine.CombineType.lcombine1:
					case Combine.CombineType.tcombine1:
						combs["x7"]+=1;
						break;
					case Combine.CombineType.laligacombine:
						combs["x10"]+=1;
						break;
					case Combine.CombineType.square3:
						combs["x15"]+=1;
						break;
					}
				}
			}
			return combs;
		}
		set{}
	}
	//tipo del partido
	public MatchManager.MatchType matchType{
		get{
			return (MatchManager.MatchType) Get<int>("matchType");
		}
		set{}
	}
	//tiempo empleado en los turnos para el team1
	public int elapsedTimeTeam1{
		get{
			return Get<int>("elapsedTimeTeam1");
		}
		set{}
	}
	//tiempo empleado en los turnos para el team2
	public int elapsedTimeTeam2{
		get{
			return Get<int>("elapsedTimeTeam2");
		}
		set{}
	}
	public DateTime lastTurnDate {
		get{
			return Get<DateTime>("lastTurnDate");
		}
		set{}
	}
	public Dictionary<string, object> lastTurnInfo {
		get{
			return Get<Dictionary<string, object>>("lastTurnInfo");
		}
		set{}
	}
	public bool lastInfoReady {
		get{
			return Get<bool>("lastInfoReady");
		}
		set{}
	}
	//puntuación asignada por el partido PvP
	public int pvpReward{
		get{
			return Get<int>("pvpReward");
		}
		set{}
	}
	public int? endingType{
		get{
			return Get<int?>("endingType");
		}
		set{}
	}
	public int team1TurnsLeft{
		get{
			return Get<int>("team1TurnsLeft");
		}
	}
	public int team2TurnsLeft{
		get{
			return Get<int>("team2TurnsLeft");
		}
	}
	public string teamToRead{
		get{
			return Get<string>("teamToRead");
		}
	}
	public float matchTurnSecondsDuration{
		get{
			return Get<float>("matchTurnSecondsDuration");
		}
	}
}
