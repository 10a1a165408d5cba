/*
 * Static events carry match notifications (combines found, match start, swaps, drags, shots,
 * tutorial pop-up closes, animation ends) from whatever raises them to any subscribers. Each Throw
 * method invokes its event only when a handler is attached. The shoot-start, shoot-end and
 * generic-animation-end events are one-shot: their Throw methods clear the event right after
 * invoking it, so listeners must subscribe again before each occurrence. The other events keep
 * their handlers until a Clear method runs. Because the events are static, handlers outlive any
 * single object unless cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchEventManager {

	public static event System.Action<Combine> OnCombineMade;
	public static event System.Action<List<Combine>> OnCombinesChecked; 
	public static event System.Action OnMatchStarted;
	public static event System.Action OnItemSwap;
	public static event System.Action OnItemDragEnded;
	public static event System.Action OnShootStarted;
	public static event System.Action<bool> OnShootEnded;
	public static event System.Action OnGenericAnimationEnded;
	public static event System.Action OnTutorialPopUpClosed;

	public static void ThrowOnCombineMade(Combine c){
		// The null check avoids a NullReferenceException when nothing is subscribed.
		if (OnCombineMade != null) {
			OnCombineMade (c);
		}
	}

	public static void ThrowOnCombinesChecked(List<Combine> c){
		if (OnCombinesChecked != null) {
			OnCombinesChecked (c);
		}
	}

	public static void ThrowOnMatchStarted(){
		if (OnMatchStarted != null) {
			OnMatchStarted ();
		}
	}
	public static void ThrowOnItemSwap(){
		if (OnItemSwap != null) {
			OnItemSwap ();
		}
	}
	public static void ThrowOnItemDragEnded(){
		if (OnItemDragEnded != null) {
			OnItemDragEnded ();
		}
	}
	
	public static void ThrowOnShootStarted(){
		if (OnShootStarted != null) {
			OnShootStarted ();
		}
		// The clear runs after the handlers, so a handler that subscribes again during this call
		// is removed too.
		ClearOnShootStarted ();
	}

	public static void ThrowOnShootEnded(bool b){
		if (OnShootEnded != null) {
			OnShootEnded(b);
		}
		ClearOnShootEnded ();
	}

	public static void ThrowOnTutorialPopUpClosed(){
		if (OnTutorialPopUpClosed != null) {
			OnTutorialPopUpClosed();
		}
	}

	public static void ThrowOnGenericAnimationEnded(){
		if (OnGenericAnimationEnded != null) {
			OnGenericAnimationEnded ();
		}
		ClearOnGenericAnimationEnded ();
	}

	
	/// <summary>
	/// Assigning null drops every handler at once, whereas -= removes only one.
	/// </summary>
	public static void ClearOnCombineMade(){
		OnCombineMade = null;
	}

	public static void ClearOnCombinesChecked(){
		OnCombinesChecked = null;
	}
	
	public static void ClearOnMatchStarted(){
		OnMatchStarted = null;
	}
	public static void ClearOnItemSwap(){
		OnItemSwap = null;
	}
	public static void ClearOnItemDragEnded(){
		OnItemDragEnded = null;
	}
	
	public static void ClearOnShootStarted(){
		OnShootStarted = null;
	}
	
	public static void ClearOnShootEnded(){
		OnShootEnded = null;
	}
	
	public static void ClearOnTutorialPopUpClosed(){
		OnTutorialPopUpClosed = null;
	}

	
	public static void ClearOnGenericAnimationEnded(){
		OnGenericAnimationEnded = null;
	}

	/// <summary>
	/// Clears all match events.
	/// </summary>
	public static void ClearAllMatchEvents()
	{
		Debug.Log ("MatchEventManager - ClearAllMatchEvents");

		// Calls all nine Clear methods, so no handler from an earlier match stays attached.
		ClearOnCombineMade ();
		ClearOnCombinesChecked();
		ClearOnMatchStarted ();
		ClearOnItemSwap ();
		ClearOnItemDragEnded ();
		
		ClearOnShootStarted();
		ClearOnShootEnded ();
		ClearOnTutorialPopUpClosed();
		ClearOnGenericAnimationEnded ();
	}
}
