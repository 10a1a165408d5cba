using UnityEngine;
using System.Collections;

/// <summary>
/// A piece of the campaign map, painted in order up to the team's current place: deactivate greys
/// it out and fill colours it in over fillTime seconds.
/// </summary>
public class MapChunk : MonoBehaviour
{
	public int order;
	public Color filledColor = Color.white;
	public Color emptyColor = new Color(0.3f, 0.3f, 0.3f, 1f);
	public float fillTime = 0.5f;

	public IEnumerator deactivate()
	{
		GetComponent<UIWidget>().color = emptyColor;
		yield break;
	}

	public IEnumerator fill()
	{
		UIWidget widget = GetComponent<UIWidget>();
		for (float t = 0f; t < fillTime; t += Time.deltaTime)
		{
			widget.color = Color.Lerp(emptyColor, filledColor, t / fillTime);
			yield return null;
		}
		widget.color = filledColor;
	}
}
