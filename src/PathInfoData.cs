/// <summary>
/// Records one map path: its id, the path and node it starts from and leads to, its length and a
/// hidden flag, with -1 for unset values.
/// </summary>
public class PathInfoData
{
    public const int RootPathId = 0;   // この値使う場合は、マップデータ側での0番パス使用禁止

    public const int Invalid = -1;
    public bool _isHidden = false;
    public int _pathId = Invalid;
    public int _fromPathId = Invalid;
    public int _fromNodeNo = Invalid;
    public int _length = Invalid;
    public int _toPathId = Invalid;
    public int _toNodeNo = Invalid;
}
