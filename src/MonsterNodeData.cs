/// <summary>
/// Plain data holder for one monster node's flags, level and id.
/// </summary>
public class MonsterNodeData
{
    public MonsterNodeData()
    {
    }

    public bool _isSeige;
    public bool _isBoss;
    public bool _isDaily;
    public bool _isWin;
    public bool _isRetry;
    public bool _isBattleEnd;
    public int _level;
    public uint _id;
}
