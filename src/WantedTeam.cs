/*
 * Holds a three-slot team of WantedUnit views under a GameObject whose children are named Unit_0
 * to Unit_2; each slot method forwards to the unit at that index. The enemy flag set in Init is
 * passed to every unit on AddUnit and chooses the title source in ViewTitle. Init must come before
 * the other calls, because it creates _units and Uninit sets it to null.
 */
using UnityEngine;

public class WantedTeam
{
    GameObject _go = null; 
    WantedUnit[] _units = null;
    bool _enemy = false;

    public WantedTeam ()
    {

    }

    public void Init(GameObject go, bool enemy = false)
    {
        _go = go;
        _go.SetActive(true);

        _enemy = enemy;

        // Slot count is fixed at three. Each child Unit_0 to Unit_2 must exist, since .gameObject
        // is read from Find's result.
        _units = new WantedUnit[3];
        for (int i = 0; i < _units.Length; ++i)
        {
            _units[i] = new WantedUnit();
            _units[i].Init(_go.transform.Find(string.Format("Unit_{0}", i)).gameObject);
        }
    }

    public void Uninit()
    {
        for (int i = 0; i < _units.Length; ++i)
        {
            _units[i].Uninit();
        }
        _units = null;

        _go = null;
    }

    public void AddUnit(int index, int id, int code, int clothesIndex, int userLv, int unitLv, string name, bool isPersonCode = false, bool isFriend = false, int advPvPTier = 0)
    {
        // Only the upper bound is checked; a negative index reaches the array and throws
        // IndexOutOfRangeException.
        if (index >= _units.Length)
        {
            Util.Assert(false, string.Empty);
            return;
        }
		_units[index].IsPersonCode = isPersonCode;
		_units[index].IsFriend = isFriend;
		_units[index].SetJoin(id, code, clothesIndex, userLv, unitLv, name, _enemy, advPvPTier);
	}

    public void DelUnit(int index)
    {
        if (index >= _units.Length)
        {
            Util.Assert(false, string.Empty);
            return;
        }
        _units[index].Clear();
    }

    public WantedUnit GetUnit(int index)
    {
        if (index >= _units.Length)
        {
            Util.Assert(false, string.Empty);
            return null;
        }
        return _units[index];
    }

    public WantedUnit[] GetUnits()
    {
        return _units;
    }

    /// <summary>
    /// Matches on Id, so IsAdd(0) is true whenever any slot is cleared or was never filled.
    /// </summary>
    public bool IsAdd(int id)
    {
        for (int i = 0; i < _units.Length; ++i)
        {
            if (_units[i].Id == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts slots with a non-zero Code, the same test WantedUnit.IsEmpty uses.
    /// </summary>
    public int GetUnitCount()
    {
        int count = 0;

        for (int i = 0; i < _units.Length; ++i)
        {
            if (_units[i].Code != 0)
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Friend flags set by AddUnit are reset by DelUnit through WantedUnit.Clear.
    /// </summary>
    public int GetFriendCount()
    {
        int count = 0;

        for (int i = 0; i < _units.Length; ++i)
        {
            if (_units[i].IsFriend)
            {
                ++count;
            }
        }

        return count;
    }

    public void ViewTitle()
    {
        string title = string.Empty;
        if (_enemy)
        {
            // Enemy teams take their title from the current raid's episode, level and type; the
            // user's team formats a table string with the user's sid.
            RaidInfo raidInfo = Wanted._wanted._puclibWanted.GetRaidInfo();
            title = GameData._wantedData.GetWantedName(raidInfo.Ep, raidInfo.Lv, raidInfo.Type);
        }
        else
        {
     		title = string.Format(TableData.GetStr("db_text_ui", "title_user_squad", "text"), GameData._userData._userSid);
        }

        _go.transform.Find("Title/Label").GetComponent<UILabel>().text = title;
    }
}
