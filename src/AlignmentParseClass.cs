/*
 * Wraps a Parse record holding a team reference and an integer position.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class AlignmentParseClass : ParseClass {

	public PlayerTeamParseClass team {
		get {
			// Reads the "team" field as a ParseObject and looks its ObjectId up in
			// loadedParseObjects, so the team must already be loaded there.
			return loadedParseObjects [(Get <IDictionary<string, object>>("team") as ParseObject).ObjectId] as PlayerTeamParseClass; } 
		set {}
	}
	public int position {
		get { return Get<int> ("position"); }
		set {}
	}

	#region Constructor
	public AlignmentParseClass (ParseObject parseObject): base(parseObject) {

	}
	#endregion
}
