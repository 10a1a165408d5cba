/*
 * Colours a row of bar sprites from a team player's rounded fatigue value.
 */
using UnityEngine;
using System.Collections.Generic;

public class TiredBarHandler : MonoBehaviour {
	public UISprite spriteBackground;
	public UIGrid grid;
	private List<UISprite> spriteBars;
	public Color colorBackground;
	public Color colorBarsEmpty;
	public Color colorBarsAlomstEmpty;
	public Color colorBarsHalfEmpty;
	public Color colorBarsNormal;
	
	/// <summary>
	/// The sprite list is built once from the grid's children and reversed, and later calls only
	/// recolour it. With fatigue rounded to 4, bars 0 to 3 get colorBarsHalfEmpty and the rest get
	/// colorBarsEmpty.
	/// </summary>
	public void Init(PlayerTeamParseClass ptpc) {
		if (spriteBars==null) {
			spriteBars = new List<UISprite>();
			foreach(Transform child in grid.transform) {
				spriteBars.Add(child.GetComponent<UISprite>());
			}
			spriteBars.Reverse();
		}
		spriteBackground.color = colorBackground;
		float fatigue = Mathf.Round((float)ptpc.fatigue);
		int i = 0;
		foreach(UISprite sprite in spriteBars) {
			if (fatigue<=i) 
				sprite.color = colorBarsEmpty;
			else if (fatigue<3) 
				sprite.color = colorBarsAlomstEmpty;
			else if (fatigue<5) 
				sprite.color = colorBarsHalfEmpty;
			else sprite.color = colorBarsNormal;
			i++;
		}
	}
}
