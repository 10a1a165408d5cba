/*
 * Highlights one week label and dims all the others: the last label when the league has ended,
 * otherwise the one at currentWeek - 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeekBarHandler : MonoBehaviour {

	public Color selectedNumberColor;
	public Color disabledNumberColor;
	public List<UILabel> weekNumbers = new List<UILabel>();

	void OnEnable () 
	{
		if(LeagueManager.instance.leagueEnded){
			for(int i = 0; i < weekNumbers.Count; i++){
				if (i < weekNumbers.Count - 1) {
					weekNumbers[i].color = disabledNumberColor;
				}else{
					weekNumbers[i].color = selectedNumberColor;
				}
			}
		}else{
			for(int i = 0; i < weekNumbers.Count; i++){
				// currentWeek is counted from 1, so week 3 highlights index 2; a value outside the
				// list leaves every label dimmed.
				if (i != LeagueManager.instance.newPvELeague.currentWeek - 1) {
					weekNumbers[i].color = disabledNumberColor;
				}else{
					weekNumbers[i].color = selectedNumberColor;
				}
			}
		}

	}
}
