/*
 * Public methods that each play one AudioManager sound effect; ReturnToNormalMusic instead sets
 * music volume to 0.3 and stops the base ambient track, unless music is muted.
 */
using UnityEngine;

public class OpenEnvelopAudioHandler : MonoBehaviour {

	public void ReturnToNormalMusic()
	{
		if(!AudioManager.instance.musicMute)
		{
			AudioManager.instance.SetMusicVolume(0.3f);
			AudioManager.instance.M_BaseAmbientMusic.stop();
		}
	}			

	public void PlayFlashAudio()
	{
		AudioManager.instance.fieldRotating.FXPlay();
	}

	public void PlayBallsExpodeAudio()
	{
		AudioManager.instance.powerUpShot.FXPlay();
	}

	public void PlayEnvelopRotatesAudio()
	{
		AudioManager.instance.airMovementInverted.FXPlay();
	}

	public void PlayEnvelopMovesAudio()
	{
		AudioManager.instance.cardZooming.FXPlay();
	}	
}
