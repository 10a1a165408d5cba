/*
 * Plays the first envelope opening with the user's first five players, polling each frame until
 * the animation reports it has ended. It then raises the envelope-opened event and moves to the
 * home panel.
 */
using UnityEngine;
using System.Collections;

public class FirstEnvelopScreen : MonoBehaviour {

	public CustomPanel home_panel_;
	public GameObject loading_panel_;

	void OnEnable()
	{
        StartCoroutine(_StartAnimation());
	}


    System.Collections.IEnumerator _StartAnimation()
    {
	    loading_panel_.SetActive(false);
	    EnvelopAnimationManager.Instance.StartAnimation(
	    	PlayerManager.instance.userPlayers[0].player.ObjectId, 
	    	PlayerManager.instance.userPlayers[1].player.ObjectId, 
	    	PlayerManager.instance.userPlayers[2].player.ObjectId, 
	    	PlayerManager.instance.userPlayers[3].player.ObjectId, 
	    	PlayerManager.instance.userPlayers[4].player.ObjectId, false,
            0);

	    // Yielding null waits one frame per check, so this stays here until the flag is set.
	    while (!EnvelopAnimationManager.Instance.animation_ended_)
	    {
	        yield return null;
	    }

	    EnvelopAnimationManager.ThrowOnEnvelopOpened();
	    MenuManager.instance.MoveToPanel(home_panel_);
    }

}
