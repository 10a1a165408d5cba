using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The crest editor: the pickers change customizeShield in place and SaveShield stores it as the
/// team's custom shield. The first crest of a new team leads to the welcome envelope.
/// </summary>
public class CustomizeShieldScreen : MonoBehaviour
{
	public static CustomizeShieldScreen instance;

	public Shield customizeShield;

	public CustomPanel firstEnvelopPanel;

	private bool isFirstShield;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		Dictionary<string, object> shield = PlayerManager.instance.userTeam.shield;
		isFirstShield = shield == null;
		customizeShield.Init(isFirstShield ? DefaultShield() : shield);
	}

	/// <summary>
	/// The first element of every picker and the club colours blue and white.
	/// </summary>
	static Dictionary<string, object> DefaultShield()
	{
		string[] textures = { "ShapeUp1", "PatternUp1", "ShapeDown1", "PatternDown1", "OutlineUp1", "OutlineDown1", "Crown1", "Detail1" };
		float[] colors = { 0.1f, 0.3f, 0.8f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 0.1f, 0.3f, 0.8f, 1f };
		Dictionary<string, object> shield = new Dictionary<string, object>();
		for (int i = 0; i < Shield.keys.Length; i++)
		{
			shield[Shield.keys[i]] = i < textures.Length ? (object)textures[i] : colors[i - textures.Length];
		}
		return shield;
	}

	/// <summary>
	/// Lays out the grid and centres it on the element whose texture is the selected one.
	/// </summary>
	public void PrepareShieldElementsGrid(GameObject grid, string selectedTextureName)
	{
		UIGrid uiGrid = grid.GetComponent<UIGrid>();
		if (uiGrid != null)
		{
			uiGrid.Reposition();
		}
		foreach (Transform element in grid.transform)
		{
			UITexture texture = element.GetComponent<UITexture>();
			if (texture != null && texture.mainTexture != null && texture.mainTexture.name == selectedTextureName)
			{
				grid.GetComponent<UICenterOnChild>().CenterOn(element);
				return;
			}
		}
	}

	public void SaveShield()
	{
		GenericStoreManager.instance.EquipCustomShield(Shield.ShieldToDictionary(customizeShield), OnShieldSaved);
	}

	void OnShieldSaved(Dictionary<string, object> result)
	{
		GenericStoreManager.instance.ShieldSavedCallback(result);
		if (!bool.Parse(result["faulted"].ToString()))
		{
			if (isFirstShield)
			{
				MenuManager.instance.MoveToPanel(firstEnvelopPanel);
			}
			else
			{
				MenuManager.instance.Back();
			}
		}
	}
}
