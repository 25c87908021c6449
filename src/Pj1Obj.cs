/*
 * Base for objects with an Init/Uninit and Activate/Deactivate lifecycle, per-frame Update,
 * game-event and click hooks; every member is an empty default.
 */
using UnityEngine;

public abstract class Pj1Obj {
	protected Pj1Obj() {
	}
	public virtual void Init() {
	}
	public virtual void Uninit() {
	}
	public virtual void Activate() {
	}
	public virtual void Deactivate() {
	}
	public virtual void Update() {
	}
	public virtual bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
		return	false;
	}
	public virtual void OnClick(GameObject uiObj) {
	}
}
