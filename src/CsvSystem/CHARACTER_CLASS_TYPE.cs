namespace CsvSystem
{
	// Hero class, the db_hero class numbers.
	public enum CHARACTER_CLASS_TYPE
	{
		KNIGHT = 1,
		ARCHER = 2,
		SORCERER = 3,
		SUPPORT = 4,
	}
}
