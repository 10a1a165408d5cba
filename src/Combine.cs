using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// One combination of same-coloured tiles: its shape, colour and base value, its power-ups, and
/// the scoring outcome GameManager.GetComboValue writes back. The numeric CombineType is what the
/// server stores, so new types go at the end.
/// </summary>
public class Combine
{
	public enum CombineType
	{
		horizontal3, vertical3, horizontal4, vertical4, square2, horizontal5, vertical5, horizontal6,
		lcombine1, lcombine2, lcombine3, lcombine4, tcombine1, tcombine2, tcombine3, tcombine4,
		laligacombine, square3, squarecombine
	}

	public enum TypeOfScore { attack, defense, goalkeeper, both }

	public CombineType combineType;
	public ItemColor color;
	public int value;
	public int size;
	public List<Item> myCombine = new List<Item>();

	public bool hasAttackPower;
	public bool hasDefensePower;
	public bool hasGoalkeeperPower;
	public bool hasPowerUpActive;

	public TypeOfScore typeOfScore;
	public int baseValueBeforeMultiply;

	public Combine(CombineType type, ItemColor color, List<Item> items)
	{
		combineType = type;
		this.color = color;
		myCombine = items;
		size = items.Count;
		value = GetTypeValue(type, size);
	}

	/// <summary>
	/// Rebuilds a combine saved with ToDictionary (the opponent's moves of a PvP turn); it has no
	/// tiles.
	/// </summary>
	public Combine(Dictionary<string, object> d)
	{
		combineType = (CombineType)Read(d, "type", 0);
		color = (ItemColor)Read(d, "color", 0);
		size = Read(d, "size", 3);
		value = Read(d, "value", GetTypeValue(combineType, size));
		hasAttackPower = Read(d, "attackPower", 0) != 0;
		hasDefensePower = Read(d, "defensePower", 0) != 0;
		hasGoalkeeperPower = Read(d, "goalkeeperPower", 0) != 0;
	}

	static int Read(Dictionary<string, object> d, string key, int defaultValue)
	{
		if(!d.ContainsKey(key) || d[key] == null)
			return defaultValue;
		if(d[key] is bool)
			return (bool)d[key] ? 1 : 0;
		return int.Parse(d[key].ToString());
	}

	/// <summary>
	/// The multiplier of each shape, the same sizes the x3..x15 tallies group them by. The
	/// computer's generated combines are worth their size.
	/// </summary>
	public static int GetTypeValue(CombineType type, int size)
	{
		switch(type)
		{
		case CombineType.horizontal3: case CombineType.vertical3: return 3;
		case CombineType.horizontal4: case CombineType.vertical4: case CombineType.square2: return 4;
		case CombineType.horizontal5: case CombineType.vertical5: return 5;
		case CombineType.horizontal6: return 6;
		case CombineType.laligacombine: return size > 10 ? size : 10;
		case CombineType.square3: return 15;
		case CombineType.squarecombine: return size;
		default: return 7;
		}
	}

	public Dictionary<string, object> ToDictionary()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		d.Add("type", (int)combineType);
		d.Add("color", (int)color);
		d.Add("value", value);
		d.Add("size", size);
		d.Add("attackPower", hasAttackPower);
		d.Add("defensePower", hasDefensePower);
		d.Add("goalkeeperPower", hasGoalkeeperPower);
		return d;
	}

	public string ToJSON()
	{
		return "{\"type\":\"" + combineType + "\",\"color\":\"" + color + "\",\"value\":" + value + ",\"size\":" + size
			+ ",\"attackPower\":" + (hasAttackPower ? "true" : "false") + ",\"defensePower\":" + (hasDefensePower ? "true" : "false")
			+ ",\"goalkeeperPower\":" + (hasGoalkeeperPower ? "true" : "false") + "}";
	}

	public string GetDescription()
	{
		return ScriptLocalization.Get("COMBO DE") + " " + size;
	}

	public Color getCombineStaticColor()
	{
		switch(color)
		{
		case ItemColor.red: return ColorManager.redColor;
		case ItemColor.blue: return ColorManager.blueColor;
		case ItemColor.green: return ColorManager.greenColor;
		case ItemColor.yellow: return ColorManager.yellowColor;
		default: return ColorManager.purpleColor;
		}
	}

	/// <summary>
	/// The player of the combine's colour in the scoring side's alignment.
	/// </summary>
	public Player GetScoringPlayer(bool myTeam)
	{
		GenericMatch m = GameManager.Instance.currentMatch;
		return (myTeam ? m.myTeamAlignment : m.opponentTeamAlignment).positions[color];
	}

	/// <summary>
	/// Shrinks the tiles away; the board refills them once the combine has been scored.
	/// </summary>
	public IEnumerator Collapse(float time)
	{
		AudioManager.instance.combinationCollapse.FXPlay();
		foreach(Item item in myCombine)
		{
			item.collapsed = true;
			TweenScale.Begin(item.gameObject, time, Vector3.zero);
		}
		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// A ring over the collapsed tiles; the first of the staggered halos plays the reward sound.
	/// </summary>
	public IEnumerator PlayHalo(float time, float delay, bool playSound)
	{
		yield return new WaitForSeconds(delay);
		if(playSound)
			AudioManager.instance.combinationReward.FXPlay();
		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// One ball per tile flies to the scoring player's card.
	/// </summary>
	public IEnumerator SendItemsToPlayer(Player player, PlayerMatchCard card)
	{
		foreach(Item item in myCombine)
		{
			AudioManager.instance.eachMiniBallTowardsPlayer.FXPlay();
			yield return new WaitForSeconds(0.05f);
		}
	}
}
