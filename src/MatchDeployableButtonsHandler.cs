/*
 * Flips the Animator's "isDeployed" bool on each call, switching between its two states.
 */
using UnityEngine;

public class MatchDeployableButtonsHandler : MonoBehaviour
{
	public Animator myAnimator;

	public void ToggleButtons ()
	{
		if (myAnimator.GetBool ("isDeployed")) {
			myAnimator.SetBool ("isDeployed",false);
		} else {
			myAnimator.SetBool ("isDeployed",true);
		}
	}
}
