/// <summary>
/// One step of the battle sequence that BattlePlayer runs (Prepare, LeaderSkill, Turn,
/// BattleEndProtocolState, Finale, Result). Activate and Deactivate must alternate.
/// </summary>
public abstract class BtBaseState
{
	public enum Type
	{
		Invalid,
		Prepare,
		LeaderSkill,
		Turn,
		BattleEndProtocolState,
		Finale,
		Result
	}

	protected BattlePlayer _battle;

	private bool _isActive;

	protected BtBaseState(BattlePlayer battle)
	{
		_battle = battle;
	}

	public abstract BtBaseState.Type GetStateType();

	public virtual void Uninit()
	{
	}

	public virtual void Activate()
	{
		Util.Assert(!_isActive);
		_isActive = true;
	}

	public virtual void Deactivate()
	{
		Util.Assert(_isActive);
		_isActive = false;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public abstract void Update();

	public abstract bool IsEnd();
}
