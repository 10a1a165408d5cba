using System;
using System.Collections.Generic;

/// <summary>
/// Values with weights; GetRandom picks one value with a chance proportional to its weight.
/// </summary>
[Serializable]
public class WeightedList
{
	[Serializable]
	public class WeightedListElement
	{
		public int value;
		public float weight;

		public WeightedListElement(int value, float weight)
		{
			this.value = value;
			this.weight = weight;
		}
	}

	public List<WeightedListElement> weightedList = new List<WeightedListElement>();

	/// <summary>
	/// Elements of weight 0 are never picked; an empty list (or all weights 0) gives 0.
	/// </summary>
	public int GetRandom()
	{
		float total = 0f;
		WeightedListElement last = null;

		foreach(WeightedListElement e in weightedList)
		{
			if(e.weight > 0f)
			{
				total += e.weight;
				last = e;
			}
		}

		if(last == null)
			return 0;

		float r = UnityEngine.Random.Range(0f, total);

		foreach(WeightedListElement e in weightedList)
		{
			if(e.weight <= 0f)
				continue;
			if(r < e.weight)
				return e.value;
			r -= e.weight;
		}

		return last.value;
	}
}
