/*
 * Panel base that MenuManager shows and hides by setting its GameObject active or inactive.
 */
using UnityEngine;

public class CustomPanel : UIPanel
{
	public virtual void Show()
	{
		NGUITools.SetActive(this.gameObject, true);
	}

	public virtual void Hide()
	{
		NGUITools.SetActive(this.gameObject, false);
	}

}
