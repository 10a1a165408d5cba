/*
 * Cycles a UISprite through spriteNames, showing the next name whenever accumulated frame time
 * exceeds timeToSwap and wrapping back to the first.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallSwap : MonoBehaviour
{
	public UISprite sprite;

	public List<string> spriteNames = new List<string> ();

	public float timeToSwap;

	private float timePassed;

	private int lastIndex = 0;

	void Update ()
	{
		timePassed += Time.deltaTime;

		if (timePassed > timeToSwap) {
			timePassed = 0;

			lastIndex ++;
			if (lastIndex >= spriteNames.Count) {
				lastIndex = 0;
			}

			sprite.spriteName = spriteNames [lastIndex];
		}
	}

	void OnEnable ()
	{
		if (sprite == null) {
			// Falls back to a UISprite on the same object when none is assigned.
			sprite = GetComponent<UISprite> ();
		}

		sprite.spriteName = spriteNames [lastIndex];
		timePassed = 0;
	}
}
