/*
 * Typed view over a Team ParseObject whose getters and setters go through the base Get and Set,
 * plus local ES2 save and load helpers. Several getters check ContainsKey first and fall back to
 * false, 0, null or an empty dictionary when a field is missing. SaveLocally and LoadLocally pair
 * up through tag keys built from the object id. Shield entries are stored one tag per key in
 * Shield.keys.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public class TeamParseClass : ParseClass{
	public enum TeamTypes{
		IA = 0,
		Player = 1
	}
	
	public TeamParseClass(ParseObject parseObject):base(parseObject){}
	public TeamParseClass():base(){}
	
	public UserParseClass user{
		get{
			// Looks the user up by object id in ParseClass.loadedParseObjects instead of wrapping
			// the stored pointer, so that user must already be present there. The as-cast gives
			// null if the cached entry is not a UserParseClass.
			return ParseClass.loadedParseObjects [Get<ParseObject>("user").ObjectId] as UserParseClass;
		}
	}
	public ParseObject pendingSeasonCompensation{
		get{
			if(parseObject.ContainsKey("pendingSeasonCompensation")){
				return Get<ParseObject>("pendingSeasonCompensation");
			}
			return null;
		}
		set {}
	}


	
	public string teamName{
		get{
			return Get<string>("name");
		}
		set{
			Set<string>("name",value);
		}
	}
	
	public Dictionary<string, object> shield{
		get{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			// A shield that is stored but empty is reported as null, the same as a missing field.
			if(parseObject.TryGetValue<Dictionary<string, object> >("shield",out dic)) {
				if(dic.Keys.Count > 0){
					return dic;
				}
				return null;
			}
			else{
				Debug.Log("Shield does not exists");
				return null;
			}
		}
			
		set{
			parseObject["shield"] = value;
		}
	}
	
	public string equippedShield{
		get{
			return Get<string>("equippedShield");
		}
		set{
			Set<string>("equippedShield",value);
		}
	}
	
	public int money{
		get{
			return Get<int>("money");
		}
		set{
			Set<int>("money",value);
		}
	}
	
	public int ligaPoints{
		get{
			return Get<int>("ligaPoints");
		}
		set{
			Set<int>("ligaPoints",value);
		}
	}
	
	public int PvE_CurrentDivision{
		get{
			return Get<int>("PvE_CurrentDivision");
		}
		set{
			Set<int>("PvE_CurrentDivision",value);
		}
	}
	
	public int PvE_CurrentDivisionLevel{
		get{
			return Get<int>("PvE_CurrentDivisionLevel");
		}
		set{
			Set<int>("PvE_CurrentDivisionLevel",value);
		}
	}
	
	public int PvE_CurrentDivisionWonLeagues{
		get{
			return Get<int>("PvE_CurrentDivisionWonLeagues");
		}
		set{
			Set<int>("PvE_CurrentDivisionWonLeagues",value);
		}
	}
	//PvP rank actual
	public int PvP_CurrentDivision{
		get{
			return Get<int>("PvP_CurrentDivision");
		}
		set{
			Set<int>("PvP_CurrentDivision",value);
		}
	}
	
	public bool showAndroidPromotion{
		get{
			if(parseObject.ContainsKey("showAndroidPromotion")){
				return Get<bool>("showAndroidPromotion");
			}
			return false;
		}
		set{
			Set<bool>("showAndroidPromotion",value);
		}
	}
	
	public Dictionary<string, int> inventory{
		get{
			Dictionary<string, int> inv = new Dictionary<string, int>();
			// A missing inventory yields an empty dictionary. Otherwise each value is parsed from
			// its text form, so a stored 5 becomes the int 5.
			if(!this.inventoryIsUndefined){
				Dictionary<string, object> jsonInv = parseObject.Get<Dictionary<string, object>>("inventory");
				foreach(KeyValuePair<string, object> i in jsonInv){
					inv.Add(i.Key, int.Parse(i.Value.ToString()));
				}
			}
			return inv;
		}
		set{
			Set<Dictionary<string, int>>("inventory", value);
		}
	}
	
	//Has the inventory not been initialized yet?
	public bool inventoryIsUndefined{
		get{
			return !parseObject.ContainsKey("inventory");
		}
		set{}
	}

	public Dictionary<string, object> teamPromotions{
		get{
			return parseObject.Get<Dictionary<string,object>>("teamPromotions");
		}
		set {}
	}
	
	public bool CanShowPromotion(string promotionName){
		// True only when the promotion entry exists, has a "showPromotion" key, and that value's
		// text parses as true. The && chain stops at the first key that is missing.
		return  teamPromotions.ContainsKey(promotionName) && (teamPromotions[promotionName] as Dictionary<string, object>).ContainsKey("showPromotion") && bool.Parse((teamPromotions[promotionName] as Dictionary<string, object>)["showPromotion"].ToString());
	}
	
	public int todayRemainingFBReplies{
		get{
			return parseObject.ContainsKey("todayRemainingFBReplies")? parseObject.Get<int>("todayRemainingFBReplies") : 0;
		}
	}

	public TeamTypes teamType{
		get{
			// The stored "type" text is parsed by enum name, so "Player" gives TeamTypes.Player;
			// the setter writes the name back.
			return (TeamTypes) Enum.Parse(typeof(TeamTypes),Get<string>("type"));
		}
		set{
			Set<string>("type",value.ToString());
		}
	}
	
	/// <summary>
	/// Saves only name, PvE_CurrentDivision, PvE_CurrentDivisionWonLeagues, money and ligaPoints,
	/// each under "&lt;ObjectId&gt;?tag=&lt;field&gt;".
	/// </summary>
	public static void SaveLocally(TeamParseClass t){
		ES2.Save<string>(t.teamName,t.ObjectId+"?tag=name");
		ES2.Save<int>(t.PvE_CurrentDivision,t.ObjectId+"?tag=PvE_CurrentDivision");
		ES2.Save<int>(t.PvE_CurrentDivisionWonLeagues,t.ObjectId+"?tag=PvE_CurrentDivisionWonLeagues");
		ES2.Save<int>(t.money,t.ObjectId+"?tag=money");
		ES2.Save<int>(t.ligaPoints,t.ObjectId+"?tag=ligaPoints");
	}
	
	public static void SaveShieldLocally(TeamParseClass t){
		Dictionary<string, object> shield = t.Get<Dictionary<string, object> >("shield");
		// Every key in Shield.keys must be present in the stored shield, because each one is read
		// by index and converted to text.
		foreach(string key in Shield.keys){
			ES2.Save<string>((shield[key]).ToString(),t.ObjectId+"_shield"+"?tag="+key);
		}
	}
	
	public static TeamParseClass LoadLocally(string ObjectId){
		ParseObject po = ParseObject.CreateWithoutData("Team",ObjectId);
		TeamParseClass t = new TeamParseClass(po);
		t.Set<string>("name",ES2.Load<string>(ObjectId+"?tag=name"));
		// The shield is restored only when an "<ObjectId>_shield" entry exists, while the other
		// fields are loaded unconditionally.
		if(ES2.Exists(ObjectId+"_shield")){
			Dictionary<string, object> shieldKeys = new Dictionary<string, object>();
			foreach(string key in Shield.keys)
				shieldKeys.Add(key,ES2.Load<string>(ObjectId+"_shield"+"?tag="+key));
			t.Set<Dictionary<string, object>>("shield",shieldKeys);
		}
		
		t.Set<int>("PvE_CurrentDivision",ES2.Load<int>(ObjectId+"?tag=PvE_CurrentDivision"));
		t.Set<int>("PvE_CurrentDivisionWonLeagues",ES2.Load<int>(ObjectId+"?tag=PvE_CurrentDivisionWonLeagues"));
		t.Set<int>("money",ES2.Load<int>(ObjectId+"?tag=money"));
		t.Set<int>("ligaPoints",ES2.Load<int>(ObjectId+"?tag=ligaPoints"));
		
		return t;
	}

}
