namespace Protocol
{
    public class DefaultData
    {
        // Grade from which an item counts as epic (the grade >= 4 test of the other item prizes).
        public enum HeroGrade
        {
            EPIC = 4,
        }
    }
}
