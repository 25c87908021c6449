// Stands in for NGUI's scrolling parts (UIScrollView, UIDragScrollView, UICenterOnChild, UICenterOnClick, SpringPanel, SpringPosition).
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	public enum Movement { Horizontal, Vertical }

	public Movement movement = Movement.Horizontal;
	public Vector3 currentMomentum;
	public float momentumAmount = 35f;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public void DisableSpring() {
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}
}

public class UIDragScrollView : MonoBehaviour {
	public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour {
	void OnEnable() { Recenter(); }

	// Centres the panel on the child of this object nearest to the panel's view centre.
	public void Recenter() {
		UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
		if (p == null) return;
		Vector3 centre = p.transform.TransformPoint(new Vector3(p.clipRange.x, p.clipRange.y, 0f));
		Transform best = null;
		float bestDist = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - centre).magnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		if (best != null) CenterOn(p, best);
	}

	// Springs the panel so that the view centre lands on t.
	internal static void CenterOn(UIPanel p, Transform t) {
		Vector3 local = p.transform.InverseTransformPoint(t.position);
		Vector3 offset = new Vector3(local.x - p.clipRange.x, local.y - p.clipRange.y, 0f);
		SpringPanel.Begin(p.gameObject, p.transform.localPosition - offset, 8f);
	}
}

public class UICenterOnClick : MonoBehaviour {
	void OnClick() {
		UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
		if (p != null) UICenterOnChild.CenterOn(p, transform);
	}
}

// Moves its panel towards target, shifting the clip range the other way so the content scrolls;
// it stops on the target.
public class SpringPanel : MonoBehaviour {
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength) {
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update() {
		Vector3 before = transform.localPosition;
		bool done;
		Vector3 after = SpringPosition.Step(before, target, strength, out done);
		transform.localPosition = after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) {
			Vector4 c = p.clipRange;
			c.x -= after.x - before.x;
			c.y -= after.y - before.y;
			p.clipRange = c;
		}
		if (done) enabled = false;
	}
}

// Moves its object's local position towards target, then stops and calls onFinished.
public class SpringPosition : MonoBehaviour {
	public Vector3 target;
	public float strength = 10f;
	public Action<SpringPosition> onFinished;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength) {
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update() {
		bool done;
		transform.localPosition = Step(transform.localPosition, target, strength, out done);
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
	}

	// One frame of the spring: closes the gap by a share that grows with strength and frame
	// time, landing on the target once within a tenth of a pixel.
	internal static Vector3 Step(Vector3 from, Vector3 to, float strength, out bool done) {
		float k = 1f - (float)Math.Exp(-strength * Time.deltaTime);
		Vector3 v = from + (to - from) * k;
		done = (to - v).magnitude < 0.1f;
		return done ? to : v;
	}
}
