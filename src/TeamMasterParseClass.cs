/*
 * Wraps a TeamMaster ParseObject, exposing its fields and a shield texture, and mirrors the text
 * fields to local ES2 storage. SaveLocally writes id, name, idequipo and nickTeamName, in that
 * order, under the object's id. LoadLocally must read them back in that same order into an object
 * that has no data yet.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public class TeamMasterParseClass : ParseClass{

	public TeamMasterParseClass (ParseObject parseObject) : base(parseObject){}
	public List<PlayerMasterParseClass> playerMasters = new List<PlayerMasterParseClass>();
	
	// ids que se corresponden con el id del campo teamID en Parse
	public string id{
		get{
			return Get<string>("teamID");
		}
		set{}
	}
	
	public string nickTeamName{
		get{
			return Get<string>("nickTeamName");
		}
		set{}
	}

	public Texture2D _shield;
	/// <summary>
	/// On first read a blank 80x80 RGBA texture is created, then replaced by the saved
	/// "&lt;ObjectId&gt;_shield.png" image when that file exists; later reads reuse the cached
	/// texture.
	/// </summary>
	public Texture2D shield {
		get{
			if(_shield == null){
				_shield = new Texture2D(80,80,TextureFormat.RGBA32, false, false);
				if(ES2.Exists(ObjectId+"_shield.png")){
					_shield = ES2.LoadImage(ObjectId+"_shield.png");
				}
			}
			return _shield;
		}
		set{
			// The given texture is copied into the cached one by encoding it as PNG and loading it
			// back, creating the 80x80 texture first when none is cached.
			if(_shield == null) {
				_shield = new Texture2D(80, 80, TextureFormat.RGBA32, false, false);
			}
			_shield.LoadImage(value.EncodeToPNG());
		}
	}
	
	public string teamName{
		get{
			return Get<string>("name");
		}
		set{
			Set<string>("name",value);
		}
	}

	public string idequipo{
		get{
			return Get<int>("idequipo").ToString();
		}
		set{
			Set<int>("idequipo",int.Parse(value));
		}
	}
	//Con este método se guardan en local los datos del equipo
	public static void SaveLocally(TeamMasterParseClass t){
		using (ES2Writer writer = ES2Writer.Create(t.ObjectId, new ES2Settings())){
			writer.Write<string>(t.id);
			writer.Write<string>(t.teamName);
			writer.Write<string>(t.idequipo);
			writer.Write<string>(t.nickTeamName);
			writer.Save(false);
		}
	}
	//Con este método se cargan desde local los datos del equipo
	public static TeamMasterParseClass LoadLocally(string ObjectId){
		ParseObject po = ParseObject.CreateWithoutData("TeamMaster",ObjectId);
		TeamMasterParseClass t = new TeamMasterParseClass(po);
		try{
			using (ES2Reader reader = ES2Reader.Create(ObjectId, new ES2Settings())){
				t.Set<string>("teamID",reader.Read<string>());
				t.Set<string>("name",reader.Read<string>());
				t.Set<string>("idequipo",reader.Read<string>());
				t.Set<string>("nickTeamName",reader.Read<string>());
			}
		}catch(Exception){
			Debug.Log ("Team Master Load Failed");
			PlayerManager.instance.teamMasterLoadFailed = true;
		}
		return t;
	}

}
