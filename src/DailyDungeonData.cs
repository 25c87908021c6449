public class DailyDungeonData
{
    /// <summary>
    /// -1 means not set; 0 to 4 map to str, spd, spr, int, vit.
    /// </summary>
    public static int _prize_cherry_type = -1; // -1:notset 0:str 1:spd 2:spr 3:int 4:vit
    public static int _week = 0;
    public static int _expired_date = 0;
    public static int _today_try_count = 0;
}
