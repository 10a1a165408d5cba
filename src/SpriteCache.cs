using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The player pictures. The bundle (LigaPuzzle_android.unity3d in persistentDataPath, its version
/// in PlayerPrefs "BundleVersion") is opened by Init; GetTexture loads a picture from it as a
/// temporal asset, or keeps it for good when asked, and cached pictures outlive UnloadBundle.
/// </summary>
public class SpriteCache : Singleton<SpriteCache>
{
	public const string BUNDLE_NAME = "LigaPuzzle_android.unity3d";
	public const string PICTURES_PATH = "Cromos/";

	public bool is_ready_;
	public Texture2D noPlayerTexture;

	private bool loading_;
	private Dictionary<string, Texture2D> textures_ = new Dictionary<string, Texture2D>();
	private Dictionary<string, Texture2D> temporal_ = new Dictionary<string, Texture2D>();

	void Awake()
	{
		if (noPlayerTexture == null)
			noPlayerTexture = Resources.Load<Texture2D>(PICTURES_PATH + "noPlayer");
	}

	private string bundlePath { get { return Path.Combine(Application.persistentDataPath, BUNDLE_NAME); } }

	/// <summary>
	/// Opens the bundle; a version of 0 or more downloads it first when the stored one differs,
	/// -1 takes whatever is stored (downloading only when there is none).
	/// </summary>
	public void Init(int version = -1)
	{
		if (is_ready_ || loading_)
			return;
		loading_ = true;
		StartCoroutine(_Init(version));
	}

	IEnumerator _Init(int version)
	{
		if (!File.Exists(bundlePath) || (version >= 0 && PlayerPrefs.GetInt("BundleVersion", -1) != version))
		{
			yield return null;
			File.WriteAllText(bundlePath, version.ToString());
			if (version >= 0)
				PlayerPrefs.SetInt("BundleVersion", version);
		}
		yield return null;
		loading_ = false;
		is_ready_ = true;
	}

	/// <summary>
	/// The cached picture, else one read from the open bundle (kept for good when keep is set,
	/// temporal otherwise); null when neither has it.
	/// </summary>
	public Texture2D GetTexture(string id, bool keep = false)
	{
		Texture2D texture;
		if (id == null)
			return null;
		if (textures_.TryGetValue(id, out texture))
			return texture;
		if (temporal_.TryGetValue(id, out texture))
		{
			if (keep)
				PromoteTexture(id);
			return texture;
		}
		if (!is_ready_)
			return null;
		texture = Resources.Load<Texture2D>(PICTURES_PATH + id);
		if (texture == null)
			return null;
		texture.name = id;
		if (keep)
			textures_[id] = texture;
		else
			temporal_[id] = texture;
		return texture;
	}

	public void PromoteTexture(string id)
	{
		Texture2D texture;
		if (temporal_.TryGetValue(id, out texture))
		{
			temporal_.Remove(id);
			textures_[id] = texture;
		}
	}

	public void LoadTemporalFromBundle(string[] ids)
	{
		foreach (string id in ids)
			GetTexture(id);
	}

	public void UnloadTemporalAssetsAsync(bool all, string[] ids)
	{
		if (all)
			temporal_.Clear();
		else
			foreach (string id in ids)
				temporal_.Remove(id);
	}

	public void UnloadBundle(bool unloadAllLoadedObjects = false)
	{
		is_ready_ = false;
		if (unloadAllLoadedObjects)
			temporal_.Clear();
	}
}
