/// <summary>
/// Values named by the db text tables.
/// </summary>
public class DBTextUI
{
	// db_hero class, the numbers of HeroData.ClassType.
	public enum ClassType
	{
		기사 = 1,
		도적 = 2,
		마법사 = 3,
		암흑기사 = 4,
	}
}
