/// <summary>
/// Hero grades and classes as numbers in hero codes and db_hero.
/// </summary>
public class Define
{
	// The last digit of a hero code (1 to 7, see Util.GetHeroGradeSpriteName); SS is the highest.
	public enum Grade
	{
		SS = 7,
	}

	// db_hero class.
	public enum Class
	{
		Knite = 1,
		Archer = 2,
	}
}
