/*
 * Loads TeamMaster and PlayerMaster records from Parse at startup and uploads player master data
 * read from an XML listing plus portrait textures. Start runs three retrieval coroutines in order,
 * filling teamMasters before playerMasters because later steps look teams up by name or id. An
 * OnGUI panel lists the teams, saves one team's players on request through SaveOneTeam, SaveOne
 * and the _SaveOne or _UpdateOne coroutines, and asks the CheckIATeam server function for a team
 * whose five players are shown with their market values. Network work is done by polling Parse
 * tasks once per frame inside coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// One player entry of the XML listing; element names map onto these fields, and every value stays
/// text until it is parsed while saving.
/// </summary>
public class ROW
{
		[XmlElement("Equipo")]
		public string Equipo;
		
		[XmlElement("id")]
		public string id;
		
		[XmlElement("id_equipo")]
		public string id_equipo;
		
		[XmlElement("nombre")]
		public string nombre;

		[XmlElement("nickname")]
		public string nickname;

		[XmlElement("fecha_nacimiento")]
		public string fecha_nacimiento;

		[XmlElement("lugar_nacimiento")]
		public string lugar_nacimiento;

		[XmlElement("altura")]
		public string altura;

		[XmlElement("peso")]
		public string peso;

		[XmlElement("dorsal")]
		public string dorsal;

		[XmlElement("id_posicion")]
		public string id_posicion;
		
		[XmlElement("slug_posicion")]
		public string slug_posicion;
}



	public class PlayerMasterDataManager : MonoBehaviour
	{
	public static PlayerMasterDataManager instance;
	/// <summary>
	/// Relative path of the XML listing that DATA.Load reads each time a team is saved.
	/// </summary>
	public string file_path = "..\\..\\Players\\ListadojugadoresLigaBBVA.xml";
	public List<TeamMasterParseClass> teamMasters = new List<TeamMasterParseClass>();
	public List<PlayerMasterParseClass> playerMasters = new List<PlayerMasterParseClass>();
	/// <summary>
	/// Becomes true only when OnPlayerMastersReceived finishes reloading players after a team save,
	/// not after the startup retrieval.
	/// </summary>
	public bool ready;
	/// <summary>
	/// When a row's id already exists in playerMasters, SaveOne overwrites that record only if this
	/// is set; otherwise the row is skipped.
	/// </summary>
	public bool force_update;
	/// <summary>
	/// Screen offsets for the OnGUI panel; pos_y is also the row height of the team list.
	/// </summary>
	public int pos_x;
	public int pos_y;
	public UITexture test_texture;

	private DATA data;
	private string text_field_team_id;
	private string text_field_ia_team;
	private string ia_team;

//==========//
// INIT DATA
//==========//

	private IEnumerator Start()
    {
		instance = this;
		yield return StartCoroutine (RetrieveData());
	}

	/// <summary>
	/// Each step waits for the previous one; a failed step logs and ends only itself, and the next
	/// step still runs.
	/// </summary>
	private IEnumerator RetrieveData()
	{
		yield return StartCoroutine (RetrieveTeamMasters ());
		yield return StartCoroutine (RetrievePlayerMasters ());
		yield return StartCoroutine (RetrievePlayerMasterTest ());
	}

//=========//
// RETRIEVE
//=========//
	private IEnumerator RetrieveTeamMasters()
	{
		// The query is capped at 1000 results, so TeamMaster rows beyond that are not loaded.
		var query = ParseManager.instance.GetQueryForClass ("TeamMaster").Limit (1000);
		Task<IEnumerable<ParseObject>> task = query.FindAsync();
		while(!task.IsCompleted)
		{
			yield return null;
		}
		// On failure the exception is logged and the list keeps whatever it held before.
		if (task.IsFaulted)
		{
			Debug.Log(task.Exception);
			yield break;
		}
		
		foreach (var parse_obj in task.Result)
		{
			teamMasters.Add(new TeamMasterParseClass(parse_obj));
		}
	}
	

	private IEnumerator RetrievePlayerMasters()
	{
		var query = ParseManager.instance.GetQueryForClass ("PlayerMaster").Limit (1000);
		Task<IEnumerable<ParseObject>> task = query.FindAsync();
		while(!task.IsCompleted)
		{
			yield return null;
		}
		if (task.IsFaulted)
		{
			Debug.Log(task.Exception);
			yield break;
		}
		
		foreach (var parse_obj in task.Result)
		{
			playerMasters.Add(new PlayerMasterParseClass(parse_obj));
		}
	}

	private IEnumerator RetrievePlayerMasterTest()
	{
		var query = ParseManager.instance.GetQueryForClass ("PlayerMaster").Where(player => player.Get<string>("playerID") == "sample-player");
		Task<IEnumerable<ParseObject>> task = query.FindAsync();
		while(!task.IsCompleted)
		{
			yield return null;
		}
		if (task.IsFaulted)
		{
			Debug.Log(task.Exception);
			yield break;
		}
		
		foreach (ParseObject parse_obj in task.Result)
		{
			// Rows whose playerID is already cached are skipped; only new ones get an affinity
			// list holding one fixed PlayerMaster pointer, are saved, and are added to the cache.
			if(playerMasters.Find(x => x.id == parse_obj.Get<string>("playerID")) != null)
					continue;
			List<ParseObject> affinities = new List<ParseObject>();
			affinities.Add(ParseObject.CreateWithoutData("PlayerMaster","odBfFQPEMC"));
			parse_obj["affinity"] = affinities;
			Task save = parse_obj.SaveAsync();
			while(!save.IsCompleted)
			{
				yield return null;
			}
			Debug.Log(parse_obj.Get<List<ParseObject>>("affinity"));
			playerMasters.Add(new PlayerMasterParseClass(parse_obj));
			// The new player is also added to its team, found by comparing idequipo as a string;
			// removing and re-adding the team moves it to the end of teamMasters, which is the
			// order OnGUI lists teams in.
			TeamMasterParseClass tmpc = teamMasters.Find(x => x.idequipo == parse_obj.Get<int>("idequipo").ToString());
			tmpc.playerMasters.Add(new PlayerMasterParseClass(parse_obj));
			teamMasters.Remove(tmpc);
			teamMasters.Add(tmpc);
		}
	}
	
	
//========//
// CONTROL
//========//
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	

//=======//
// SAVING
//=======//


	public IEnumerator SaveOne(ROW row, Texture2D player_picture)
	{
		// Players are matched by the listing's id against cached ids, e.g. a row with id 1234 and
		// no cached player 1234 is created, while a cached one is rewritten only under
		// force_update.
		var temp = playerMasters.Find (x => x.id == row.id);
		if (temp == null)
		{
			yield return StartCoroutine (_SaveOne (row, player_picture));
		}
		else if (force_update) 
		{
			yield return StartCoroutine (_UpdateOne (temp, row, player_picture));
		}
	}


//========//
// DISPLAY
//========//
	
	void OnGUI()
	{
		// Print masters
		int i = 0;
		// Team labels stack at y = pos_y * i; with 3 teams and pos_y 25 they sit at 0, 25 and 50,
		// the team id field at 85 and, after i becomes 4, the IA division field at 150 and its
		// result text at 200.
		foreach (var player_master in teamMasters)
		{ 
			GUI.Label(new Rect(pos_x, pos_y * i, 200, 25), player_master.teamName + " - " +  player_master.idequipo);
			i++;
		}
		
		// Save players
		if (string.IsNullOrEmpty (text_field_team_id)) 
		{
			text_field_team_id = "Team id";
		}
		text_field_team_id = GUI.TextField(new Rect(pos_x, pos_y * i + 10, 100, 25), text_field_team_id);
		if (GUI.Button (new Rect(100 + pos_x, pos_y * i + 10, 100, 25), "Save team") && !string.IsNullOrEmpty (text_field_team_id)) 
		{
			int value = int.Parse(text_field_team_id);
			Debug.Log(value);
			StartCoroutine(SaveOneTeam(value));
		}
		i++;

		// Get IA team
		if (string.IsNullOrEmpty (text_field_ia_team)) 
		{
			text_field_ia_team = "IA team division";
		}
		int posy = pos_y * i + 50;
		text_field_ia_team = GUI.TextField(new Rect(pos_x, posy, 100, 25), text_field_ia_team);
		if (GUI.Button (new Rect(100, posy, 100, 25), "Get IA Team"))
		{
			// The division is parsed from the field and sent as an int; OnNewIATeam formats the
			// reply.
			ParseManager.instance.CallTask("CheckIATeam", new Dictionary<string,object> {{"division", int.Parse(text_field_ia_team)}}, OnNewIATeam, false, 5);
		}
		i++;
		posy += 50;
		GUI.Label(new Rect(pos_x, posy, 700, 500), ia_team);
	}

	/// <summary>
	/// Expects "players" to map the keys red, blue, purple, green and yellow to PlayerMaster object
	/// ids, each looked up in playerMasters. Values are shown in millions: a market value of
	/// 1000000 prints as 1 M, and five such players give a team value of 5 M.
	/// </summary>
	private void OnNewIATeam(Dictionary<string, object> dic)
	{
		Debug.Log ("New IA Team");
		ia_team = string.Empty;
		float team_value = 0;
		var players = dic ["players"] as Dictionary<string, object>;
		var loop_str = "red";
		var playerMaster = playerMasters.Find (x => x.ObjectId == players [loop_str].ToString ());
		team_value += playerMaster.marketValue;
		ia_team += loop_str + " " + playerMaster.playerName + " value " + playerMaster.marketValue/(float)(1000000) + " M  type " + playerMaster.type + "\n";
		loop_str = "blue";
		playerMaster = playerMasters.Find (x => x.ObjectId == players [loop_str].ToString ());
		team_value += playerMaster.marketValue;
		ia_team += loop_str + " " + playerMaster.playerName + " value " + playerMaster.marketValue/(float)(1000000) + " M  type " + playerMaster.type + "\n";
		loop_str = "purple";
		playerMaster = playerMasters.Find (x => x.ObjectId == players [loop_str].ToString ());
		team_value += playerMaster.marketValue;
		ia_team += loop_str + " " + playerMaster.playerName + " value " + playerMaster.marketValue/(float)(1000000) + " M  type " + playerMaster.type + "\n";
		loop_str = "green";
		playerMaster = playerMasters.Find (x => x.ObjectId == players [loop_str].ToString ());
		team_value += playerMaster.marketValue;
		ia_team += loop_str + " " + playerMaster.playerName + " value " + playerMaster.marketValue/(float)(1000000) + " M  type " + playerMaster.type + "\n";
		loop_str = "yellow";
		playerMaster = playerMasters.Find (x => x.ObjectId == players [loop_str].ToString ());
		team_value += playerMaster.marketValue;
		ia_team += loop_str + " " + playerMaster.playerName + " value " + playerMaster.marketValue/(float)(1000000) + " M  type " + playerMaster.type + "\n";
		ia_team += "Team value: " + team_value /(float)(1000000) + " M\n";
	}

	private IEnumerator _SaveOne(ROW row, Texture2D player_picture)
	{
		Debug.Log(row.id + ": nick: " +  row.nickname + " - " + row.nombre);
		// The portrait upload is awaited first so the new record can reference the file; a failed
		// upload is only logged and the record is still saved with it.
		var data = player_picture.EncodeToPNG();
		var file = new ParseFile(player_picture.name + ".png", data);
		Task t = file.SaveAsync();
		while(!t.IsCompleted)
		{
			yield return null;
		}
		if (t.IsFaulted)
		{
			Debug.Log(t.Exception);
		}
		var temp = new ParseObject ("PlayerMaster");
		temp ["teamName"] = row.Equipo;
		// The TeamMaster pointer is found by team name, which SaveOneTeam copies into row.Equipo,
		// so the team must already be in teamMasters.
		temp ["team"] = ParseObject.CreateWithoutData("TeamMaster", teamMasters.Find(x => x.teamName == row.Equipo).ObjectId);
		temp ["idequipo"] = int.Parse(row.id_equipo);
		temp ["playerID"] = row.id;
		UTF8Encoding utf8 = new UTF8Encoding();
		// Encodes the name to UTF-8 bytes and decodes it back before storing it.
		byte[] utfBytes = utf8.GetBytes (row.nombre);
		temp ["name"] = utf8.GetString (utfBytes, 0, utfBytes.Length);
		temp ["nickname"] = row.nickname;
		temp ["birthdate"] = row.fecha_nacimiento;
		temp ["birthplace"] = row.lugar_nacimiento;
		if (!string.IsNullOrEmpty (row.altura))
		{
			// Height text like "1,85 m" keeps the first word and swaps the comma for a dot, giving
			// 1.85 in any culture.
			temp ["altura"] = float.Parse (row.altura.Split (' ') [0].Replace (',', '.').Replace ('m',' '), System.Globalization.CultureInfo.InvariantCulture);
		}
		// Weight keeps its first word and turns a trailing kg into a space, so "78 kg" and "78kg"
		// both parse to 78.
		if (!string.IsNullOrEmpty (row.peso))
		{
			temp ["peso"] = int.Parse (row.peso.Split (' ') [0].Replace ("kg", " "));
		}
		if (!string.IsNullOrEmpty (row.dorsal))
		{
			temp ["dorsal"] = int.Parse (row.dorsal);
		}
		// Listing positions start at 1 and are stored from 0, so id_posicion 1 becomes 0.
		temp ["position"] = int.Parse (row.id_posicion) - 1;
		temp ["positionName"] = row.slug_posicion;
		temp ["picture"] = file;
		// Every new player starts with the same attack, defense, market value, type and rank.
		temp ["attack"] = 50;
		temp ["defense"] = 50;
		temp ["marketValue"] = 1000000;
		temp ["type"] = (int)PlayerType.Normal;
		temp ["rank"] = (int)Rank.None;
		Debug.Log("Saving...");
		t = temp.SaveAsync ();
		while(!t.IsCompleted)
		{
			yield return null;
		}
		if (t.IsFaulted)
		{
			Debug.Log(t.Exception);
		}
	}

	/// <summary>
	/// Same field mapping as _SaveOne, but written through the cached wrapper's Set and saved
	/// through its parseObject, so the existing record is overwritten, including with a newly
	/// uploaded picture.
	/// </summary>
	private IEnumerator _UpdateOne(PlayerMasterParseClass temp, ROW row, Texture2D player_picture)
	{
		Debug.Log(row.id + ": nick: " +  row.nickname + " - " + row.nombre);
		var data = player_picture.EncodeToPNG();
		var file = new ParseFile(player_picture.name + ".png", data);
		Task t = file.SaveAsync();
		while(!t.IsCompleted)
		{
			yield return null;
		}
		if (t.IsFaulted)
		{
			Debug.Log(t.Exception);
		}
		temp.Set<string>("teamName", row.Equipo);
		temp.Set<ParseObject>("team", ParseObject.CreateWithoutData("TeamMaster", teamMasters.Find(x => x.teamName == row.Equipo).ObjectId));
		temp.Set<int>("idequipo", int.Parse(row.id_equipo));
		temp.Set<string>("playerID", row.id);
		UTF8Encoding utf8 = new UTF8Encoding();
		byte[] utfBytes = utf8.GetBytes (row.nombre);
		temp.Set<string>("name", utf8.GetString (utfBytes, 0, utfBytes.Length));
		temp.Set<string>("nickname", row.nickname);
		temp.Set<string>("birthdate", row.fecha_nacimiento);
		temp.Set<string>("birthplace", row.lugar_nacimiento);
		if (!string.IsNullOrEmpty (row.altura))
		{
			temp.Set<float>("altura", float.Parse (row.altura.Split (' ') [0].Replace (',', '.').Replace ('m',' '), System.Globalization.CultureInfo.InvariantCulture));
		}
		if (!string.IsNullOrEmpty (row.peso))
		{
			temp.Set<int>("peso", int.Parse (row.peso.Split (' ') [0].Replace ("kg", " ")));
		}
		if (!string.IsNullOrEmpty (row.dorsal))
		{
			temp.Set<int>("dorsal", int.Parse (row.dorsal));
		}
		temp.Set<int>("position", int.Parse (row.id_posicion) - 1);
		temp.Set<string>("positionName", row.slug_posicion);
		temp.Set<ParseFile>("picture", file);
		temp.Set<int>("attack", 50);
		temp.Set<int>("defense", 50);
		temp.Set<int>("marketValue", 1000000);
		temp.Set<int>("type", (int)PlayerType.Normal);
		temp.Set<int>("rank", (int)Rank.None);
		Debug.Log("Updating...");
		t = temp.parseObject.SaveAsync();
		while(!t.IsCompleted)
		{
			yield return null;
		}
		if (t.IsFaulted)
		{
			Debug.Log(t.Exception);
		}
	}

	/// <summary>
	/// Variant without a picture: altura, peso and dorsal are parsed without empty checks, and
	/// weight must start with a plain number such as "78 kg".
	/// </summary>
	private IEnumerator _UpdateOne(PlayerMasterParseClass temp, ROW row)
	{
		temp.Set<string>("teamName", row.Equipo);
		temp.Set<ParseObject>("team", ParseObject.CreateWithoutData("TeamMaster", teamMasters.Find(x => x.teamName == row.Equipo).ObjectId));
		temp.Set<int>("idequipo", int.Parse(row.id_equipo));
		temp.Set<string>("playerID", row.id);
		temp.Set<string>("name", row.nombre);
		temp.Set<string>("nickname", row.nickname);
		temp.Set<string>("birthdate", row.fecha_nacimiento);
		temp.Set<string>("birthplace", row.lugar_nacimiento);
		temp.Set<float>("altura", float.Parse (row.altura.Split (' ') [0].Replace (',', '.'), System.Globalization.CultureInfo.InvariantCulture));
		Debug.Log(row.peso.Split (' ') [0]);
		temp.Set<int>("peso", int.Parse (row.peso.Split (' ') [0]));
		temp.Set<int>("dorsal", int.Parse (row.dorsal));
		temp.Set<int>("position", int.Parse (row.id_posicion) - 1);
		temp.Set<string>("positionName", row.slug_posicion);
		temp.Set<int>("attack", 50);
		temp.Set<int>("defense", 50);
		temp.Set<int>("marketValue", 1000000);
		temp.Set<int>("type", (int)PlayerType.Normal);
		temp.Set<int>("rank", (int)Rank.None);
		Debug.Log("Saving...");
		Task t = temp.parseObject.SaveAsync();
		while(!t.IsCompleted)
		{
			yield return null;
		}
		if (t.IsFaulted)
		{
			Debug.Log(t.Exception);
		}
	}

	/// <summary>
	/// Portraits are loaded from Resources under Cromos/&lt;id&gt;, and a row is saved only when
	/// some portrait's name up to the first underscore equals its id, e.g. 1234_a for row 1234;
	/// rows without one are skipped.
	/// </summary>
	public IEnumerator SaveOneTeam(int id)
	{
		var tmpc = teamMasters.Find (x => x.idequipo == id.ToString());
		if (tmpc != null)
		{
			Debug.Log(tmpc.teamName);
			Texture2D[] player_pictures = Resources.LoadAll<Texture2D>("Cromos/" + id);
			// The rows come from the XML listing at file_path, read again for each team saved.
			data = new DATA();
			data.Load(file_path);
			foreach (var row in data.rows) 
			{
				if(int.Parse(row.id_equipo) == id)
				{
					row.Equipo = tmpc.teamName;
					for(int i = 0; i < player_pictures.Length; i++)
					{
						if(player_pictures[i].name.Split('_')[0] == row.id)
						{
							test_texture.mainTexture = player_pictures[i];
							test_texture.MakePixelPerfect();
							// Saves run one at a time; the loop waits for each before checking the
							// next row.
							yield return StartCoroutine (SaveOne (row, player_pictures [i]));
							break;
						}
					}
				}
			}
			// After every row is handled, all PlayerMaster records are fetched again to replace
			// the cache.
			ParseManager.instance.GetParseClass ("PlayerMaster", OnPlayerMastersReceived);
		}
	}

	/// <summary>
	/// Appends to teamMasters without clearing it, unlike OnPlayerMastersReceived, which replaces
	/// its list.
	/// </summary>
	private void OnTeamMastersReceived(IEnumerable<ParseObject> objects)
	{
		foreach(ParseObject po in objects)
		{
			teamMasters.Add(new TeamMasterParseClass(po));
		}
	}
	
	private void OnPlayerMastersReceived(IEnumerable<ParseObject> objects)
	{
		playerMasters = new List<PlayerMasterParseClass>();
		foreach(ParseObject po in objects)
		{
			playerMasters.Add(new PlayerMasterParseClass(po));
		}
		ready = true;
	}
}
