/*
 * Holds the logged-in player's account tokens, level, currencies, cherry counts, battle play modes
 * and marker choice. The setters for food, silver, gold and ScochStone refresh the top camp UI
 * only when the value actually changes, while SetCherry plays an effect on every call. Those
 * currencies start at -1, so the first assignment of any other value triggers a refresh.
 * ActiveMarker decides which markers in _markerDic are active, and GetMarkerBonus reads the active
 * marker's stat bonuses from the db_marker table.
 */
using System;
using System.Collections.Generic;

public class UserData
{
    private Int64 timeOffset = 0;
    public void SetTimeOffset(Int64 serverTime)
    {
        // The offset is server time minus the local Unix time from Util.GetUnixTimestampUtcNow: a
        // server time of 1000 and a local time of 990 give 10.
        timeOffset = serverTime - Util.GetUnixTimestampUtcNow(true);
    }
    public Int64 TimeOffset
    {
        get
        {
            return timeOffset;
        }
    }

    // login
    public class Marker
    {
        public string _id = string.Empty;
        public string _code = string.Empty;
        public bool _isActive = false;
        public double _expiredData = 0;
    }    

    public string _account = string.Empty; // id for login
    public string _sha1pwd = string.Empty; // pwd for login
    public string _tokenNid = string.Empty; // for cloudox
    public string _tokenSid = string.Empty; // for cloudox
    public string _userNid = string.Empty; // for cloudox
    public string _userSid = string.Empty; // for cloudox
    public string _userCSCode = string.Empty; // user customer_service code for server log
    public int _symbolIndex = -1; // 대표마크
    public bool _firstStart = false;

    // level
    private int level = -1;
    public int _level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
        }
    }
    public int _exp = 0;
    public int _nextExp = 0;
    public bool _loseEnd = false;
    public int _firstPrizeGold = 0;
    // mapclear
    public List<CommonPrize> _mapClearPrize = new List<CommonPrize>();

    // cash
    public int _foodMax = -1;
    public Int64 _foodUpdateInterval = -1;
    public Int64 _foodUpdateTime = -1;
    private int food = -1;
    public int _food
    {
        get
        {
            return food;
        }
        set
        {
            int old = food;
            food = value;
            // The UI is touched only on a real change, so CommonUi._topUiOfCampPage must exist
            // whenever a changed value is assigned.
            if (food != old)
            {
                CommonUi._topUiOfCampPage.UpdateCash();
                CommonUi._topUiOfCampPage.UpdateCashFx("Input_Food");
            }
        }
    }
    private int silver = -1;
    public int _silver
    {
        get
        {
            return silver;
        }
        set
        {
            int old = silver;
            silver = value;
            if (silver != old)
            {
                CommonUi._topUiOfCampPage.UpdateCash();
                CommonUi._topUiOfCampPage.UpdateCashFx("Input_Silver");
            }
        }
    }
    private int gold = -1;
    public int _gold
    {
        get
        {
            return gold;
        }
        set
        {
            int old = gold;
            gold = value;
            if (gold != old)
            {
                CommonUi._topUiOfCampPage.UpdateCash();
                CommonUi._topUiOfCampPage.UpdateCashFx("Input_Gold");
            }
        }
    }

    public int friendPoint = -1;
    public int friendPointMax = -1;

    private int scoch_stone = -1;
    public int ScochStone
    {
        set
        {
            int old = scoch_stone;
            scoch_stone = value;
            if (scoch_stone != old)
            {
                // Unlike the cash setters, only the stone display is refreshed and no effect is
                // played.
                CommonUi._topUiOfCampPage.UpdateScochStone();
            }
        }
        get
        {
            return scoch_stone;
        }
    }
    // cherry
    public Dictionary<GameData.Cherry, uint> _cherryCntDict =
        new Dictionary<GameData.Cherry, uint>()
        {
            {GameData.Cherry.Str, 0},
            {GameData.Cherry.Spd, 0},
            {GameData.Cherry.Spr, 0},
            {GameData.Cherry.Int, 0},
            {GameData.Cherry.Vit, 0},
            {GameData.Cherry.Exp1, 0},
            {GameData.Cherry.Exp2, 0},
            {GameData.Cherry.Exp3, 0}
        };

    public void SetCherry(GameData.Cherry key, uint value)
    {
        // Overwrites without comparing to the old value. The dictionary starts with all eight keys
        // at 0, so reading any of them never throws.
        _cherryCntDict[key] = value;

        string fxStr = string.Empty;
        switch (key)
        {
            case GameData.Cherry.Str:
                fxStr = "Input_Cstr";
                break;
            case GameData.Cherry.Spr:
                fxStr = "Input_Cspr";
                break;
            case GameData.Cherry.Spd:
                fxStr = "Input_Cspd";
                break;
            case GameData.Cherry.Int:
                fxStr = "Input_Cint";
                break;
            case GameData.Cherry.Vit:
                fxStr = "Input_Cvit";
                break;
        }

        // Exp1 to Exp3 match no case, so fxStr stays empty and is still passed to UpdateCherryFx.
        CommonUi._topUiOfCampPage.UpdateCherryFx(fxStr);
    }

    public enum BtPlayMode
    {
        Manual,
        Auto
    }

    public enum BtAutoMode
    {
        X1,
        FastPlay,
    }

    public BtPlayMode _btPlayMode = BtPlayMode.Manual;
    public BtAutoMode _btAutoMode = BtAutoMode.X1;

    // auto play
    public bool _autoPlay = false;
    public Dictionary<string, Marker> _markerDic = new Dictionary<string, Marker>();
    public Marker GetActiveMarker()
    {
        foreach (Marker marker in _markerDic.Values)
        {
            if (marker._isActive)
            {
                // Returns the first active marker in dictionary enumeration order, or null when
                // none is active.
                return marker;
            }
        }
        return null;
    }
    public void ActiveMarker(string code)
    {
        foreach (var marker in _markerDic.Values)
        {
            // Activates every marker whose code equals the argument and deactivates the rest; an
            // unknown code leaves all of them inactive.
            marker._isActive = (marker._code == code);
        }
    }

    /// <summary>
    /// With no active marker, every bonus is zero.
    /// </summary>
    public Dictionary<ItemUtil.Atrb, int> GetMarkerBonus()
    {
        Dictionary<ItemUtil.Atrb, int> bonusDic = new Dictionary<ItemUtil.Atrb, int>();

        Marker marker = GetActiveMarker();
        // The two arrays are read in step by index, so dbKey[i] must name the db_marker column for
        // atrb[i], and both must keep the same length.
        string[] dbKey = new string[] { "hp_max_r", "phy_atk_r", "mag_atk_r", "spr_atk_r" };
        ItemUtil.Atrb[] atrb = new ItemUtil.Atrb[] { ItemUtil.Atrb.생명, ItemUtil.Atrb.물공, ItemUtil.Atrb.마공, ItemUtil.Atrb.필공 };

        for (int i = 0; i < dbKey.Length; i++)
        {
            // Each bonus is an int from the db_marker row keyed by the marker's code. A missing
            // row or column gives 0 after the failed assertion in GetObj, if Util.Assert returns.
            bonusDic[atrb[i]] = marker == null ? 0 : TableData.GetInt("db_marker", marker._code.ToString(), dbKey[i]);
        }

        return bonusDic;
    }


    public bool _showDispatchCompleteMark = false;
    public bool _cpiDisable = false;

	public bool FirstGoldBuy
	{
		get;
		set;
	}

	public int _starter_pack_purchase_count = 0; // 초급자패키지 누적구매횟수
	public int _loser_pack_purchase_count = 0; // 패자패키지 누적구매횟수
	public bool _isLoserPackShowed = false; //	패자패키지를 무료로 제공한적 있는지
}
