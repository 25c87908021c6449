/// <summary>
/// Constants of the battle code.
/// </summary>
public class CommonConstants
{
	// Hero class (db_hero class): 1 and 2 fight on sp, 3 and 4 on mp; 4 is the supporter.
	public enum EN_CLASS_TYPE
	{
		WARRIOR = 1,
		ASSASSIN = 2,
		ARCHER = 3,
		ARROGANCE_BATTER = 4,
	}
}
