/// <summary>
/// Value that identifies a skill effect by attacker, target and skill code, plus an icon string.
/// </summary>
public struct StateSkillId
{
	public int _attackerIid;
	public int _targetIid;
	public int _skillCode;
	public string _skillicon;
	public StateSkillId(int attackerIid, int targetIid, int skillCode, string skillicon)
	{
		_attackerIid = attackerIid;
		_targetIid = targetIid;
		_skillCode = skillCode;
		_skillicon = skillicon;
	}
	public static bool operator ==(StateSkillId a, StateSkillId b)
	{
		// _skillicon is not compared, so two ids that differ only in icon are equal.
		if(a._attackerIid == b._attackerIid && a._targetIid == b._targetIid && a._skillCode == b._skillCode)
		{
			return true;
		}
		return false;
	}
	
	public static bool operator !=(StateSkillId a, StateSkillId b)
	{
		return !(a == b);
	}
}
