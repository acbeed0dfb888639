// Stands in for the iTween tweening asset. Each call adds an iTween component to the target that
// moves it, punches its scale or runs a number over frames, sending "onupdate" and "oncomplete"
// by name through SendMessage (to "onupdatetarget" / "oncompletetarget" if given, else the target).
// Keys read: time (default 1), delay, easetype (default linear), looptype, position, amount, from, to.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad }
	public enum LoopType { none, loop, pingPong }

	string kind;
	Hashtable args;
	float time, delay, elapsed;
	EaseType ease;
	LoopType loop;
	bool started;
	Vector3 start, end;
	float from, to;

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Launch(target, args, "move");
	}

	public static void PunchScale(GameObject target, Hashtable args) {
		Launch(target, args, "punchscale");
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		Launch(target, args, "value");
	}

	static void Launch(GameObject target, Hashtable args, string kind) {
		// A new tween of a kind replaces the one of that kind already running on the target.
		foreach (iTween other in target.GetComponentsInChildren<iTween>(true)) {
			if (other.gameObject == target && other.kind == kind) {
				Destroy(other);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = Convert.ToSingle(args["time"] ?? 1f);
		tween.delay = Convert.ToSingle(args["delay"] ?? 0f);
		tween.ease = (EaseType)(args["easetype"] ?? EaseType.linear);
		tween.loop = (LoopType)(args["looptype"] ?? LoopType.none);
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < delay) {
			return;
		}
		if (!started) {
			started = true;
			if (kind == "move") {
				start = transform.position;
				end = (Vector3)args["position"];
			} else if (kind == "punchscale") {
				start = transform.localScale;
				end = (Vector3)args["amount"];
			} else {
				from = Convert.ToSingle(args["from"]);
				to = Convert.ToSingle(args["to"]);
			}
		}
		float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		float e = Ease(ease, t);
		if (kind == "move") {
			transform.position = Vector3.Lerp(start, end, e);
			Send("onupdate", null);
		} else if (kind == "punchscale") {
			// A swing out and back that dies away, ending on the starting scale.
			transform.localScale = start + end * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
			Send("onupdate", null);
		} else {
			Send("onupdate", from + (to - from) * e);
		}
		if (t < 1f) {
			return;
		}
		if (loop == LoopType.none) {
			Send("oncomplete", null);
			Destroy(this);
			return;
		}
		elapsed = delay;
		if (loop == LoopType.pingPong) {
			Vector3 v = start; start = end; end = v;
			float f = from; from = to; to = f;
		}
	}

	static float Ease(EaseType ease, float t) {
		switch (ease) {
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		}
		return t;
	}

	void Send(string key, object value) {
		string method = (string)args[key];
		if (method == null) {
			return;
		}
		GameObject target = (GameObject)args[key + "target"] ?? gameObject;
		target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}
}
