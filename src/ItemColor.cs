/// <summary>
/// Colour of a board tile and of the alignment slot it scores for; the int value is what a saved
/// puzzle holds. Green is the goalkeeper's.
/// </summary>
public enum ItemColor
{
	red,
	blue,
	green,
	yellow,
	purple
}
