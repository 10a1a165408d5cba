/*
 * Typed view over a user ParseObject that reads each field through the base Get. Username,
 * loginType, name and email can also be written through Set. The accountname property maps to the
 * stored "name" field.
 */
using System;
using Parse;
using UnityEngine;

public class UserParseClass : ParseClass{
	
	public UserParseClass (ParseObject parseObject) : base(parseObject){}
	
	public string username{
		get{
			return Get<string>("username");
		}
		set{
			Set<string>("username",value);
		}
	}
	
	public string loginType{
		get{
			return Get<string>("loginType");
		}
		set{
			Set<string>("loginType",value);
		}
	}
	
	
	public string accountname{
		get{
			return Get<string>("name");
		}
		set{
			Set<string>("name",value);
		}
	}
	
	public DateTime registrationDate{
		get{
			return Get<DateTime>("registrationDate");
		}
		set{}
	}
	
	public string email{
		get{
			return Get<string>("email");
		}
		set{
			Set<string>("email",value);
		}
	}
	
	public bool emailVerified{
		get{
			return Get<bool>("emailVerified");
		}
		set{}
	}
	
	public string facebookID{
		get{
			return Get<string>("facebookID");
		}
		set{}
	}
}
