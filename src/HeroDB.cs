/// <summary>
/// Values of db_hero columns.
/// </summary>
public class HeroDB
{
	// db_hero arm_type, numbered as the hand icons of HeroPage/CommonHeroInfo and the arm cases of
	// Formula show them (knights 1-3, rogues 4-6, sorcerers 7-8, dark knight 9).
	public enum ArmType
	{
		기사_경 = 1,		// one-handed sword and shield
		기사_암흑 = 2,	// two swords
		기사_양손 = 3,	// two-handed sword
		도적_중 = 4,		// crossbow
		도적_장 = 5,		// bow
		도적_투 = 6,		// javelin
		마법사_원 = 7,	// wand and crystal
		마법사_봉 = 8,	// staff
		암흑기사_방패 = 9,	// wand and shield
	}
}
