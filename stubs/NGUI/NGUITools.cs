// Stand-in for NGUI's NGUITools: activation, adding children, bringing a panel to the front.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

	public static GameObject AddChild(GameObject parent) { return Attach(new GameObject(), parent); }

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		return Attach(go, parent);
	}

	static GameObject Attach(GameObject go, GameObject parent)
	{
		if (parent == null) return go;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	// Raises the panels of go (keeping their order) above every other active panel.
	public static void BringForward(GameObject go)
	{
		UIPanel[] mine = go.GetComponentsInChildren<UIPanel>(true);
		if (mine.Length == 0) return;
		int top = int.MinValue, low = int.MaxValue;
		foreach (UIPanel p in Object.FindObjectsOfType<UIPanel>())
			if (!p.transform.IsChildOf(go.transform)) top = Mathf.Max(top, p.depth);
		foreach (UIPanel p in mine) low = Mathf.Min(low, p.depth);
		if (top != int.MinValue && low <= top)
			foreach (UIPanel p in mine) p.depth += top + 1 - low;
	}
}
