/*
 * Base for the dungeon states: each one names its Type, is polled with Update, LateUpdate and
 * IsEnd, and takes paired Activate and Deactivate calls.
 */
using System;
using UnityEngine;

public abstract class DgState
{
	public enum Type
	{
		Invalid,
		DiceCastWaiting,
		DiceRolling,
		MarkerMoving,
		NodeEvent,
		MapClear
	}

	public abstract DgState.Type GetStateType();

	public virtual void Init()
	{
	}

	public virtual void Uninit()
	{
	}

	public virtual void Activate()
	{
		// Activate and Deactivate must alternate, so overrides call the base to keep this flag in
		// step.
		Util.Assert(!this._isActive);
		this._isActive = true;
	}

	public virtual void Deactivate()
	{
		bool isActive = true;
		Util.Assert(this._isActive == isActive);
		this._isActive = false;
	}

	public bool IsActive()
	{
		return this._isActive;
	}

	public abstract void Update();

	public abstract void LateUpdate();

	public abstract bool IsEnd();

	private bool _isActive;
}
