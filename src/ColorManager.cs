/*
 * Fixed, fully opaque colours built from 8-bit channel values, created once when the class is
 * first used and never changed afterwards.
 */
using UnityEngine;

/// <summary>
/// The UI palette: section colours, tab states, sticker tiers, tile colours and stat colours.
/// </summary>
public static class ColorManager
{
	/// <summary>
	/// Each Color32 converts implicitly to Color, so a channel becomes its byte value divided by
	/// 255; for example 128 becomes about 0.502.
	/// </summary>
	public static readonly Color UIBlue = new Color32(33, 117, 201, 255);
	public static readonly Color UIOrange = new Color32(242, 133, 24, 255);
	public static readonly Color UIRed = new Color32(214, 45, 45, 255);
	public static readonly Color UIYellow = new Color32(245, 196, 26, 255);

	/// <summary>
	/// Selected tabs use the same plain white as baseLabelWhite, the one label colour the host's
	/// Show prints without a tint note.
	/// </summary>
	public static readonly Color UITabButtonSelected = Color.white;
	public static readonly Color UITabButtonDeselected = new Color32(150, 160, 175, 255);

	public static readonly Color bronzeColor = new Color32(205, 127, 50, 255);
	public static readonly Color silverColor = new Color32(192, 192, 192, 255);
	public static readonly Color goldColor = new Color32(255, 204, 51, 255);
	public static readonly Color platinumColor = new Color32(160, 215, 230, 255);

	/// <summary>
	/// These general colours are separate fields from the UI section colours and the stat colours
	/// below, so changing one set leaves the others as they are.
	/// </summary>
	public static readonly Color blueColor = new Color32(41, 128, 230, 255);
	public static readonly Color redColor = new Color32(225, 40, 40, 255);
	public static readonly Color greenColor = new Color32(60, 180, 60, 255);
	public static readonly Color yellowColor = new Color32(250, 210, 30, 255);
	public static readonly Color purpleColor = new Color32(150, 60, 200, 255);
	public static readonly Color lightGrey = new Color32(200, 200, 200, 255);
	public static readonly Color baseGray = new Color32(128, 128, 128, 255);
	public static readonly Color baseLabelWhite = Color.white;

	public static readonly Color attackRed = new Color32(230, 60, 50, 255);
	public static readonly Color defenseBlue = new Color32(50, 120, 230, 255);
	public static readonly Color goalkeeperGreen = new Color32(60, 190, 90, 255);
}
