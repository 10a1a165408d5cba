/*
 * Holds one achievement's database id, unique identifier, title and description dictionaries, and
 * an achieved flag. The parameterless constructor gives empty defaults, and the other constructor
 * copies these fields from a Parse object.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

[System.Serializable]
public class AchievementInfo
{
	public string databaseId;
	public string uniqueId;
	public Dictionary<string, object> title;
	public Dictionary<string, object> description;
	public bool achieved;

	public AchievementInfo()
	{
		databaseId = string.Empty;
		uniqueId = string.Empty;
		title = new Dictionary<string, object>();
		description = new Dictionary<string, object>();
		achieved = false;
	}

	public AchievementInfo( ParseObject databaseObject )
	{
		databaseId = databaseObject.ObjectId;
		uniqueId = databaseObject.Get<string>( "uniqueIdentifier" );
		title = databaseObject.Get<Dictionary<string, object>>( "title" );
		description = databaseObject.Get<Dictionary<string, object>>( "description" );
		// The achieved flag is not read from the database object, so every instance built here
		// starts as not achieved.
		achieved = false;
	}
}
