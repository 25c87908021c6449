// Stands in for NGUI's input controls (UIInput, UIProgressBar, UISlider, UIPopupList).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour {
	string mValue = "";
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public string value {
		get { return mValue; }
		set {
			value = value ?? "";
			if (value == mValue) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	// What NGUI does on the Enter key; the Player or a test sends it as a message.
	public void Submit() { EventDelegate.Execute(onSubmit); }
}

public class UIProgressBar : UIWidgetContainer {
	float mValue = 1f;
	public int numberOfSteps;
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public Action onDragFinished;

	// Kept in 0..1 and snapped to the steps when there are any.
	public float value {
		get { return mValue; }
		set {
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = System.MathF.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			mValue = v;
		}
	}
}

public class UISlider : UIProgressBar {
	// Releasing the slider ends a drag.
	void OnPress(bool pressed) {
		if (!pressed && onDragFinished != null) onDragFinished();
	}
}

public class UIPopupList : UIWidgetContainer {
	string mValue;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public Font trueTypeFont;

	// As NGUI starts a popup list: its value (the first item when none is set) is set again, which announces it.
	void Start() {
		value = string.IsNullOrEmpty(mValue) ? (items.Count > 0 ? items[0] : null) : mValue;
	}

	// Every value set is announced, the same one too, as NGUI's list does.
	public string value {
		get { return mValue; }
		set {
			mValue = value;
			if (value != null) EventDelegate.Execute(onChange);
		}
	}
}
