using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// The achievements panel: one row per achievement with its title and description in the current
/// language; the achieved ones show their mark.
/// </summary>
public class AchievementsScreen : MonoBehaviour
{
	public GameObject prefabAchievement;
	public UIGrid grid;

	void OnEnable()
	{
		// Rows made on an earlier visit are reused, in the same order.
		int i = 0;
		foreach (AchievementInfo info in AchievementManager.Instance.achievementsInfo.Values)
		{
			Transform row = i < grid.transform.childCount ? grid.transform.GetChild(i) : NGUITools.AddChild(grid.gameObject, prefabAchievement).transform;
			row.Find("labelTitle").GetComponent<UILabel>().text = Localized(info.title);
			row.Find("labelDescription").GetComponent<UILabel>().text = Localized(info.description);
			row.Find("spriteAchieved").gameObject.SetActive(info.achieved);
			i++;
		}
		grid.Reposition();
	}

	string Localized(Dictionary<string, object> text)
	{
		return (text.ContainsKey(LocalizationManager.CurrentLanguage) ? text[LocalizationManager.CurrentLanguage] : text["English"]).ToString();
	}
}
