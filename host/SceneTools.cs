// Helpers of the scene builders: objects, components and the inspector fields that only need to exist.
using System;
using System.Reflection;
using UnityEngine;

public static class SceneTools
{
	public static GameObject Make(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Make(name, parent, active).AddComponent<T>();
	}

	/// A button whose inspector onClick calls method on target.
	public static UIButton Button(string name, Transform parent, MonoBehaviour target, string method)
	{
		UIButton button = Add<UIButton>(name, parent);
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	/// Fills every null inspector field that holds an engine or widget object (not the game's own scripts)
	/// with a fresh child object of that name, so widget fields that only need to exist do.
	public static T Fill<T>(T component) where T : Component
	{
		for (Type t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(component) as UnityEngine.Object != null) continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(component, Make(f.Name, component.transform));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(GameObject).Assembly && !f.FieldType.IsAbstract)
					f.SetValue(component, f.FieldType == typeof(Transform) ? Make(f.Name, component.transform).transform : Make(f.Name, component.transform).AddComponent(f.FieldType));
			}
		return component;
	}
}
