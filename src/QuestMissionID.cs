/// <summary>
/// Daily quest type codes (db_dailyQuest quest_type_code) completed on the map clear screen.
/// </summary>
public static class QuestMissionID
{
	// Adventure family: 10002 is a won node battle, 10001 the cleared map.
	public const int MapClear = 10001;
	// Reward picks; numbers chosen here, apart from the 1xx/3xx codes that the prize replies already
	// count, so one reward is not counted twice.
	public const int MapClear_Normal = 601;
	public const int MapClear_Rare = 602;
	public const int HeroPiece_DayGot = 603;
	public const int HeroPiece_Rare_DayGot = 604;
	public const int HeroPiece_RareMinus_DayGot = 605;
}
