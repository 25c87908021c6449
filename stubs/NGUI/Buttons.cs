// Stands in for NGUI's buttons and event plumbing (EventDelegate, UIButton, UIImageButton, UIButtonMessage, UIEventListener).
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate {
	readonly Action mCallback;

	public EventDelegate(Action call) { mCallback = call; }

	public void Execute() { if (mCallback != null) mCallback(); }

	// Runs every delegate of the list; a copy is walked so a callback may change the list.
	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray()) del.Execute();
	}
}

public class UIWidgetContainer : MonoBehaviour {
}

public class UIButtonColor : UIWidgetContainer {
}

[UnityEngine.NotMadeOnQuery]
public class UIButton : UIButtonColor {
	// A disabled button turns its colliders off, so touches no longer reach it.
	public bool isEnabled { get { return Enabled(this); } set { Enable(this, value); } }

	internal static bool Enabled(MonoBehaviour b) {
		foreach (Collider c in b.gameObject.GetComponents<Collider>()) if (!c.enabled) return false;
		return b.enabled;
	}

	// A button on a placeholder prefab gets the BoxCollider a real button carries.
	internal static void Enable(MonoBehaviour b, bool on) {
		Collider[] cs = b.gameObject.GetComponents<Collider>();
		if (cs.Length == 0 && b.GetComponent<BoxCollider>() != null) cs = b.gameObject.GetComponents<Collider>();
		foreach (Collider c in cs) c.enabled = on;
	}
}

[UnityEngine.NotMadeOnQuery]
public class UIImageButton : MonoBehaviour {
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public bool isEnabled {
		get { return UIButton.Enabled(this); }
		set { UIButton.Enable(this, value); SetSprite(value ? normalSprite : disabledSprite); }
	}

	void SetSprite(string name) {
		UISprite s = GetComponentInChildren<UISprite>();
		if (s != null && !string.IsNullOrEmpty(name)) s.spriteName = name;
	}

	void OnPress(bool pressed) {
		if (isEnabled) SetSprite(pressed ? pressedSprite : normalSprite);
	}
}

[UnityEngine.NotMadeOnQuery]
public class UIButtonMessage : MonoBehaviour {
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	bool mPressed;

	public bool GetIsPress() { return mPressed; }

	void OnPress(bool isPressed) {
		mPressed = isPressed;
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
	}

	void OnClick() {
		if (trigger == Trigger.OnClick) Send();
	}

	// Sends functionName to the target (or this object) with the clicked object as argument.
	void Send() {
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIEventListener : MonoBehaviour {
	public Action<GameObject, bool> onSelect;

	public static UIEventListener Get(GameObject go) {
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}

	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
}
