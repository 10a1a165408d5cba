using UnityEngine;

/// <summary>
/// A stop of the campaign map: the division and level it stands for, as division * 10 + level.
/// </summary>
public class MapPlace : MapChunk
{
	public int divisionCode;
}
