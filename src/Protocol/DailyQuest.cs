namespace Protocol
{
    public class DailyQuest
    {
        // Daily quest type codes (db_dailyQuest quest_type_code) credited for a mail's prize; the same
        // codes the other prize replies count (101/102 items, 301 heroes, 302/304 by star).
        public enum Type
        {
            OBTAIN_ITEM = 101,
            OBTAIN_EPIC_ITEM = 102,
            OBTAIN_CHARACTER = 301,
            OBTAIN_MAGICCHARACTER = 302,
            OBTAIN_CREATURECHARACTER = 304,
        }
    }
}
