/*
 * Sets a UISprite's width from one of four inspector values, chosen by
 * GlobalManager.instance.currentAspectRatio each time the object is enabled. Awake fills
 * currentSprite from the same GameObject when none is assigned, so the sprite is known before
 * OnEnable reads it.
 */
using UnityEngine;


public class ModifyUISpriteSizePerScreen : MonoBehaviour {
	public UISprite currentSprite;
	public int width16_9;
	public int width16_10;
	public int width4_3;
	public int width3_2;
	
	void Awake() {
		if (currentSprite == null) {
			currentSprite = gameObject.GetComponent<UISprite>();
		}
	}
	
	void OnEnable () {
		SetSpriteSize();
	}
	
	
// This method set the sprite size. If it is done after intiialization, objects must be enabled.
	public void SetSpriteSize() {
		switch (GlobalManager.instance.currentAspectRatio) {
		case GlobalManager.DeviceAspectRatio.Aspect16_9:
			currentSprite.width = width16_9;
			break;
		case GlobalManager.DeviceAspectRatio.Aspect16_10:
			currentSprite.width = width16_10;
			break;
		case GlobalManager.DeviceAspectRatio.Aspect3_2:
			currentSprite.width = width3_2;
			break;
		case GlobalManager.DeviceAspectRatio.Aspect4_3:
			currentSprite.width = width4_3;
			break;
		// An undetected aspect ratio falls back to the 16:9 width.
		case GlobalManager.DeviceAspectRatio.None:
			currentSprite.width = width16_9;
			break;
		}
	}

}
