// Stand-in for NGUI's UICamera (touch count only: no touches here) and UISpriteAnimation (no frames are drawn).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static int touchCount;
}

public class UISpriteAnimation : MonoBehaviour
{
	public void Reset() { }
}
