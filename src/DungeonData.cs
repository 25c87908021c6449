/*
 * Holds the state of one dungeon run: the episode and chapter being played, the deck, the node
 * path and the prizes picked up. Running totals are updated as each prize is added. The
 * constructor calls Clear, which resets the run results but leaves the episode, chapter, team,
 * movie and revive gold fields as they are.
 */
using System.Collections;
using System.Xml;

public class DungeonData
{
    public DungeonData()
    {
        // Field initializers run before this body, so the lists already exist when Clear empties
        // them.
        Clear();
    }

    public void AddAcqPrize(Prize prize)
    {
        // Item and hero picture prizes count once per prize, not by quantity, while silver and
        // cherries add their amounts.
        if (prize._itemCode != 0) {
            ++_totalItemCount;                  
        }

        if (prize._heroPicCode != 0) {
            ++_totalHeroPicCount;
        }

        _totalCherryCount += prize.GetTotalCherryCount();

        _totalSilver += prize._silver;

        _totalcherryStrCount += prize.GetCherry("str");
        _totalcherrySpdCount += prize.GetCherry("spd");
        _totalcherrySprCount += prize.GetCherry("spr");
        _totalcherryIntCount += prize.GetCherry("int");
        _totalcherryVitCount += prize.GetCherry("vit");
        // The "exp" key reads the prize's first experience cherry count.
        _totalcherryExp1Count += prize.GetCherry("exp");
        _totalcherryExp2Count += prize.GetCherry("exp2");
        _totalcherryExp3Count += prize.GetCherry("exp3");

        _acqPrizeList.Add(prize);
    }

    /// <summary>
    /// Returns the list itself, so changes made by the caller show up here.
    /// </summary>
    public ArrayList GetAcqPrizeList()
    {
        return _acqPrizeList;
    }

    public void Clear()
    {
        _dailyDungeon = false;
        _level = -1;
        
        _cardDeck.Clear();
        _nodeTrace.Clear();
        // Puts _nodeTraceIdxForSendToSv back at the start of the node trace.
        _nodeTraceIdxForSendToSv = 0;
        _acqPrizeList.Clear();
        _mapClearPrizeList.Clear();

        _totalSilver = 0;
        _totalItemCount = 0;
        _totalCherryCount = 0;
        _totalHeroPicCount = 0;
        _totalcherryStrCount = 0;
        _totalcherrySpdCount = 0;
        _totalcherrySprCount = 0;
        _totalcherryIntCount = 0;
        _totalcherryVitCount = 0;
        _totalcherryExp1Count = 0;
        _totalcherryExp2Count = 0;
        _totalcherryExp3Count = 0;

        _mapClearPrizeAddGold = 0;
        _mapClearPrizeIndex = 0;
    }

    public XmlDocument _mapInitXmlData;

    public bool _dailyDungeon;
    public string _epName = string.Empty;
    public string _epTitle = string.Empty;
    public uint _epId;
    public uint _chId;
    public int _level = -1;

    public bool _replayStory;

    public uint _teamId;
    public ArrayList _cardDeck = new ArrayList();
    public ArrayList _nodeTrace = new ArrayList();
    public int _nodeTraceIdxForSendToSv;
    public bool _customNodeTrace;

    private ArrayList _acqPrizeList = new ArrayList();
    public ArrayList _mapClearPrizeList = new ArrayList();
    public int _totalSilver;
    public int _totalItemCount;
    public int _totalCherryCount;
    public int _totalHeroPicCount;
    public int _totalcherryStrCount;
    public int _totalcherrySpdCount;
    public int _totalcherrySprCount;
    public int _totalcherryIntCount;
    public int _totalcherryVitCount;
    public int _totalcherryExp1Count;
    public int _totalcherryExp2Count;
    public int _totalcherryExp3Count;

    public int _mapClearPrizeAddGold;
    public int _mapClearPrizeIndex;

    public string _endPlayMovie = string.Empty;

    public int _heroReviveGold;
    public int _battleReviveGold;
}
