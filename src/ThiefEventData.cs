/*
 * Settings and live state of a thief event: the node and turn where it appears, hit points, grade,
 * a dice number list with a current index, prizes keyed by int, and its own thief marker. Clear
 * empties the dice list and the prizes but keeps hit points, turn, index and active flag.
 */
using System.Collections;
using System.Collections.Generic;

public class ThiefEventData
{
    public DgNode.NodeId _appearNodeId;
    public int _hp;
    public int _hpMax;
    public int _prizeIndex;             // 入手アイテムリスト
    public string _grade = string.Empty;

    public bool _isActive;
    public MarkerData _thiefMarkerData = new MarkerData(MarkerData.Type.Thief);

    // 設定データ
    public int _appearTurn = -1;
    public ArrayList _diceNoList = new ArrayList();
    public int _curDiceNoIdx = -1;
    public Dictionary<int,Prize> _prizes = new Dictionary<int,Prize>();

    public void Clear()
    {
        _diceNoList.Clear();
        _prizes.Clear();
    }

    public ThiefEventData()
    {
    }
}
