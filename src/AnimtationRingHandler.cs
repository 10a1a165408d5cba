/*
 * Animates a UISprite's width and alpha from start to end values over about 1/speed seconds, using
 * a per-frame coroutine started by Animate or on enable.
 */
using UnityEngine;
using System.Collections;

public class AnimtationRingHandler : MonoBehaviour {
	
	public int startWidth;
	public int endWidth;
	public float startAlpha;
	public float endAlpha;
	public bool animating;
	private UISprite sprite;
	private float lapse;
	public float speed = 1f;
	
	public bool animateOnEnable = false;
	
	public void Start () {
		sprite = GetComponent<UISprite>();
	}
	
	void OnEnable () {
		if (animateOnEnable) {
			// OnEnable can run before Start, so the sprite is fetched here first.
			Start();
			Animate();
		}
	}
	
	void Step () {
		sprite.width = (int)Mathf.Lerp(startWidth, endWidth, lapse);
		sprite.alpha = Mathf.Lerp(startAlpha, endAlpha, lapse);
		// With speed 2, lapse reaches 1 after about half a second.
		lapse += Time.deltaTime * speed;
	}
	
	public void Animate () {
		StartCoroutine(AnimateCoroutine());
	}
	
	IEnumerator AnimateCoroutine () {
		sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		lapse = 0f;
		animating = true;
		
		while (lapse < 1) {
			
			Step();
			
			yield return null;
		}
		// Lerp stops at the end values, so this last step applies them.
		Step();
		
		animating = false;
	}
}
