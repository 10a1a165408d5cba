// Stand-in for NGUI's UIScrollView, UIDragScrollView, UICenterOnChild and SpringPanel: scrolling moves the panel's transform at once.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UIPanel panel;
	Vector3 mStart;

	// A scroll view always comes with its panel (NGUI requires one on the same object).
	public void Awake()
	{
		panel = GetComponent<UIPanel>();
		if (panel == null) panel = gameObject.AddComponent<UIPanel>();
		mStart = transform.localPosition;
	}

	public void ResetPosition() { transform.localPosition = mStart; }

	public void MoveRelative(Vector3 relative) { transform.localPosition += relative; }

	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 s = transform.lossyScale;
		MoveRelative(new Vector3(s.x == 0 ? 0 : absolute.x / s.x, s.y == 0 ? 0 : absolute.y / s.y, s.z == 0 ? 0 : absolute.z / s.z));
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public OnCenterCallback onCenter;
	GameObject mCentered;
	public GameObject centeredObject { get { return mCentered; } }

	public void CenterOn(Transform target)
	{
		mCentered = target.gameObject;
		if (onCenter != null) onCenter(mCentered);
	}
}

public class SpringPanel : MonoBehaviour
{
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		go.transform.localPosition = pos;
		return sp;
	}
}
