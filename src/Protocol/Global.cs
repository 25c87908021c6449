namespace Protocol
{
    public class Global
    {
        // Last digit of a hero code: from 3 the 304 quest counts, from 4 also the 302 quest.
        public enum HeroJobType
        {
            Creature = 3,
            Magic = 4,
        }
    }
}
