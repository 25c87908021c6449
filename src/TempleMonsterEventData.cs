/*
 * Settings and live state of a temple monster event: the node and turn where it appears, a dice
 * number list with a current index (-1 before any), and its own monster marker. Clear empties only
 * the dice list.
 */
using System.Collections.Generic;

public class TempleMonsterEventData
{
    public DgNode.NodeId _appearNodeId;
    public bool _isActive;
    public MarkerData _monsterMarkerData = new MarkerData(MarkerData.Type.Monster);

    // 設定データ
    public int _appearTurn = -1;
    public List<int> _diceNoList = new List<int>();
    public int _curDiceNoIdx = -1;

    public void Clear()
    {
        _diceNoList.Clear();
    }

    public TempleMonsterEventData()
    {
    }
}
