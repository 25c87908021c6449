/// <summary>
/// Codes of the master data that the client names.
/// </summary>
public static class MasterDataTable
{
	// Daily quest type codes (db_dailyQuest quest_type_code).
	public static class HeroDailyQuestCondition
	{
		// Hero family 2xx (202 stat-up effect, 203, 204 grade-up); 205 is the one no literal uses.
		public const int WildernessReinforceCount = 205;
	}
}
