// Scene 1, the menu: the managers and the NGUI panels with the inspector references the code reads.
using System.Collections.Generic;
using UnityEngine;

public static class MenuScene
{
	public static void Build()
	{
		GameObject root = SceneTools.Make("UI Root");
		MenuManager menu = SceneTools.Add<MenuManager>("MenuManager", root.transform);
		CustomPanel loading = SceneTools.Add<CustomPanel>("1. Loading", root.transform);
		CustomPanel login = SceneTools.Add<CustomPanel>("2. Login", root.transform);
		CustomPopUp loadingPopup = SceneTools.Add<CustomPopUp>("11. Loading PopUp", root.transform);
		menu.currentPanel = loading;
		menu.panels = new List<CustomPanel> { loading, login, loadingPopup };
	}
}
