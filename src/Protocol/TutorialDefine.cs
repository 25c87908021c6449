namespace Protocol
{
    public class TutorialDefine
    {
        // Outgame tutorial server steps (TutorialGlobalData._outGame_Tutorial_Server_Step): 0 equip,
        // 1 picture use, 2 team edit, 3 first picture draw, 4 grade-up, 5 extract, 6 training, 7 polish.
        public enum Outgame
        {
            HERO_PIC_START_1 = 3,
        }
    }
}
