/*
 * Fades a turn light's sprite in with a scale punch, or fades it out. state_on guards both calls,
 * so repeated calls do not restart the tween.
 */
using UnityEngine;

public class TurnLight : MonoBehaviour
{
	public bool state_on;
	public int turn_number;
	
	public UISprite lightsSprite;
	
	void Start ()
	{

	}
	
	void Update ()
	{	
	}

	public void SetOn ()
	{
		if (!state_on) {
			lightsSprite.alpha = 0f;
			TweenAlpha.Begin (lightsSprite.gameObject, 0.6f, 1f);
			iTween.PunchScale(lightsSprite.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.3f);
			state_on = true;
		}
	}
	
	public void SetOff ()
	{
		if (state_on) {
			TweenAlpha.Begin (lightsSprite.gameObject, 0.6f, 0f);
			state_on = false;
		}
	}
}
