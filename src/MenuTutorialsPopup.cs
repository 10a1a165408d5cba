using System;
using UnityEngine;

/// <summary>
/// Step-by-step overlay for the menu tutorials: the tour of the home screen after the tutorial
/// match, and the line-up explanation the first time the prematch screen opens. Each tap on the
/// overlay moves to the next step; after the last one it closes and, for the line-up, remembers
/// it was seen.
/// </summary>
public class MenuTutorialsPopup : MonoBehaviour
{
	public GameObject[] menuSteps = new GameObject[0];
	public GameObject[] alignmentSteps = new GameObject[0];

	private GameObject[] steps = new GameObject[0];
	private int currentStep;
	private string completedKey;
	private Action onFinished;

	public void InitMenuTutorial(Action callback)
	{
		steps = menuSteps;
		completedKey = null;
		onFinished = callback;
	}

	public void InitAlignmentTutorial()
	{
		steps = alignmentSteps;
		completedKey = "alignmentTutorialMade";
		onFinished = null;
	}

	public void Enable()
	{
		foreach (GameObject step in menuSteps)
			step.SetActive(false);
		foreach (GameObject step in alignmentSteps)
			step.SetActive(false);

		currentStep = 0;
		if (steps.Length > 0)
			steps[0].SetActive(true);
		gameObject.SetActive(true);
	}

	public void OnNextStepClicked()
	{
		if (currentStep < steps.Length)
			steps[currentStep].SetActive(false);
		currentStep++;

		if (currentStep < steps.Length)
		{
			steps[currentStep].SetActive(true);
			return;
		}

		if (completedKey != null)
			PlayerPrefs.SetInt(completedKey, 1);
		gameObject.SetActive(false);
		if (onFinished != null)
			onFinished();
	}
}
