// Stand-in for iTween: a tween waits its delay and time, jumps to its end values, then sends onupdate (end value) and oncomplete by name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Ease types are only listed and never read, since every tween here jumps to its end, while
	/// iTween offers many more and uses them to shape motion.
	/// </summary>
	public enum EaseType { easeOutQuad, easeInOutQuad, easeInOutCubic, easeInOutSine, easeOutExpo }

	float end;
	Action finish;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, () => target.transform.Rotate((Vector3)args["amount"] * 360f)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, () => target.transform.Translate((Vector3)args["amount"])); }
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, () => {
			if (args["islocal"] is bool && (bool)args["islocal"]) target.transform.localEulerAngles = (Vector3)args["rotation"];
			else target.transform.eulerAngles = (Vector3)args["rotation"];
		});
	}

	/// onupdate gets only the "to" value.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, () => {
			if (args.ContainsKey("onupdate")) target.SendMessage((string)args["onupdate"], args["to"], SendMessageOptions.DontRequireReceiver);
		});
	}

	/// A punch ends where it started.
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, () => { }); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), () => { }); }

	static void Launch(GameObject target, Hashtable args, Action apply)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.end = Time.time + (args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f) + (args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f);
		tween.finish = () => {
			apply();
			if (!args.ContainsKey("oncomplete")) return;
			GameObject receiver = args["oncompletetarget"] as GameObject ?? target;
			if (args.ContainsKey("oncompleteparams")) receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
			else receiver.SendMessage((string)args["oncomplete"], SendMessageOptions.DontRequireReceiver);
		};
	}

	void Update()
	{
		if (finish == null || Time.time < end) return;
		Action done = finish;
		finish = null;
		Destroy(this);
		done();
	}
}
