using UnityEngine;

/*use [System.Serializable] to avoid Unity Editor Exception*/
/*Check this: http://answers.unity3d.com/questions/628248/unityengineevent-argument-of-type-s-is-not-assigna.html*/

[System.Serializable]
public class UniWebViewEdgeInsets {
	public int top;
	public int left;
	public int bottom;
	public int right;
	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) {
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}

	/// <summary>
	/// Sums the four sides, so equal insets hash alike, while (1,0,0,0) and (0,1,0,0) collide.
	/// </summary>
	public override int GetHashCode ()
	{
		return (top + left + bottom + right).GetHashCode();
	}
	
	public override bool Equals (object obj)
	{
		if(obj == null || GetType() != obj.GetType()) {
			return false;
		}
		UniWebViewEdgeInsets inset = (UniWebViewEdgeInsets)obj;
		return (top == inset.top && left == inset.left && bottom == inset.bottom && right == inset.right);
	}

	/// <summary>
	/// Two nulls are equal and a null is unequal to any insets; otherwise Equals decides.
	/// </summary>
	public static bool operator == (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2 ) {
		return object.Equals(inset1, inset2);
	}

	public static bool operator != (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2 ) {
		return !object.Equals(inset1, inset2);
	}
}
