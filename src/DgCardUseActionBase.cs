/*
 * Base for card-use actions: holds the active flag that subclasses set in Activate and clear
 * through Deactivate.
 */
using UnityEngine;

public abstract class DgCardUseActionBase
{
	protected bool _isActive;

	public abstract void Init();
	public abstract void Uninit();
	public abstract void Activate(int useCardIdx, Vector3 position);
	public abstract void Update();

	protected DgCardUseActionBase()
	{
	}

	public bool IsActive()
	{
		return _isActive;
	}

	protected void Deactivate()
	{
		_isActive = false;
	}
}
