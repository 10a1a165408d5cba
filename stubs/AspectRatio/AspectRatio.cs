// Stand-in for the AspectRatio helper script: a width and height reduced by their greatest common divisor.
using UnityEngine;

public static class AspectRatio
{
	public static Vector2 GetAspectRatio(int x, int y, bool debug)
	{
		int a = Mathf.Abs(x), b = Mathf.Abs(y);
		while (b != 0) { int t = a % b; a = b; b = t; }
		Vector2 ratio = a == 0 ? Vector2.zero : new Vector2(x / a, y / a);
		if (debug) Debug.Log("Aspect ratio of " + x + "x" + y + " is " + ratio.x + ":" + ratio.y);
		return ratio;
	}
}
