/*
 * A single team slot view. It stores a unit's identity and levels and, when bound to a GameObject,
 * shows a hero model and labels under the IsAdd child, or shows the Empty child instead. Code 0
 * means the slot is empty, and SetJoin and Clear both go through HeroCodeReset, which spawns the
 * model and switches the two children. The UserName, UserLevel and UnitLevel setters update labels
 * at once. Without Init, _go is null, so these setters and HeroCodeReset only store values.
 */
using UnityEngine;

public class WantedUnit
{
    int id = 0;
    int code = 0;
	int advPvPTier = 0;

	GameObject _go = null;
	GameObject _character = null;

	int clothes_index = 0;
    int userLevel = 0;
    int unitLevel = 0;
    string userName = string.Empty;
    bool enemy = false;

	bool isPersonCode = false;
	bool isFriend = false;
	
	public WantedUnit ()
	{
	}

	public void Init(GameObject go)
	{
        _go = go;
        _go.SetActive(true);

        // The Empty child is optional. IsAdd starts visible only when there is no Empty child.
        if (_go.transform.Find("Empty") != null)
        {
            _go.transform.Find("Empty").gameObject.SetActive(true);
        }
        _go.transform.Find("IsAdd").gameObject.SetActive(_go.transform.Find("Empty") == null);
    }

    public void Uninit()
    {
        GameObject.Destroy(_character);
        _character = null;

        _go = null;
    }

	/// <summary>
	/// All values are assigned before HeroCodeReset so the spawned model uses the new code, clothes
	/// and enemy facing.
	/// </summary>
	public void SetJoin(int _id, int _code, int _clothesIndex, int _userLv, int _unitLv, string _userName, bool _enemy = false, int _advPvPTier = 0)
	{
        enemy = _enemy;

		Id = _id;
		Code = _code;
		ClothesIndex = _clothesIndex;
        UserLevel = _userLv;
		UnitLevel = _unitLv;
		UserName = _userName;
        AdvPvPTier = _advPvPTier;

		HeroCodeReset();
    }

	/// <summary>
	/// The copy is never bound to a GameObject, so no model or labels are created. IsPersonCode and
	/// IsFriend are not carried over.
	/// </summary>
	public WantedUnit Copy()
	{
		WantedUnit wantedUnit = new WantedUnit();
        wantedUnit.SetJoin(Id, Code, ClothesIndex, UserLevel, UnitLevel, UserName, enemy, AdvPvPTier);
		return wantedUnit;
	}

	/// <summary>
	/// Code is zeroed before HeroCodeReset, so that call hides IsAdd and shows Empty; the model is
	/// destroyed afterwards. UserName and ClothesIndex keep their values.
	/// </summary>
	public void Clear()
	{
		Code = 0;
		HeroCodeReset();
		enemy = false;
		isFriend = false;
        id = 0;
        userLevel = 0;
        unitLevel = 0;

		GameObject.Destroy(_character);
		_character = null;
	}

	public bool IsEmpty()
	{
		bool result = Code == 0;
		return result;
	}

	public bool IsPersonCode
	{
		set
		{
			this.isPersonCode = value;
		}
		get
		{
			return this.isPersonCode;
		}
	}

	public bool IsFriend
	{
		set
		{
			this.isFriend = value;
		}
		get
		{
			return this.isFriend;
		}
	}

	public string UserName
	{
		set
		{
			this.userName = value;
            ViewName();
        }
		get
		{
			return this.userName;
		}
	}

	public int Id
	{
		set
		{
			this.id = value;
		}
		get
		{
			return this.id;
		}
	}

	public int ClothesIndex
	{
		set
		{
			this.clothes_index = value;
		}
		get
		{
			return this.clothes_index;
		}
	}

	public int UserLevel
	{
		set
		{
			this.userLevel = value;
			ViewName();
		}
		get
		{
			return this.userLevel;
		}
	}

	public int UnitLevel
	{
		set
		{
			this.unitLevel = value;
            // The unit level label is written only while the unit is bound to a GameObject.
            if (_go != null)
            {
                _go.transform.Find("IsAdd/Label_Unit_Level").GetComponent<UILabel>().text = string.Format("{0} Lv{1}", TextMacro.TextUI.Text_부대, unitLevel);
            }
		}
		get
		{
			return this.unitLevel;
		}
	}

	public int Code
	{
		set
		{
			this.code = value;
		}
		get
		{
			return this.code;
		}
	}

	public int AdvPvPTier
	{
		set
		{
			this.advPvPTier = value;
		}
		get
		{
			return this.advPvPTier;
		}
	}

	public void HeroCodeReset()
	{
        if (_go == null)
        {
            return;
        }


		// The model is parented under IsAdd, and enemy units are turned 180 degrees around Y.
		if (code != 0)
		{
			_character = Pj1._gameMgr.PopHeroModel(_go.transform.Find("IsAdd").gameObject, code.ToString(), clothes_index, false, false, false, isPersonCode);
			_character.transform.localPosition = SetPos(code);
			_character.transform.localScale = SetScale(code);
			_character.transform.localEulerAngles = new Vector3(0f, enemy ? 180 : 0, 0);
        }

		_go.transform.Find("IsAdd").gameObject.SetActive(!(code == 0));

		if (_go.transform.Find("Empty") != null)
		{
			_go.transform.Find("Empty").gameObject.SetActive(code == 0);
		}
	}

	private Vector3 SetPos(int code)
	{
		Vector3 pos = Vector3.zero;

		// A code that is not already a person code is converted with Util.GetHeroPersonCode,
		// because the offset table is keyed on person codes.
		if (isPersonCode == false)
		{
			code = (int)Util.GetHeroPersonCode((uint)code);
		}

		// Listed codes get fixed offsets, and code 535 also depends on id 0 or 1. Every other id
		// or code stays at Vector3.zero.
		if ( code == 535)
		{
			if ( id == 0)
			{
				pos = new Vector3(28f, -27f, 0f);
			}
			else if ( id == 1)
			{
				pos = new Vector3(11f, -57f, -1f);
			}
		}
		else if (code == 533)
		{
			pos = new Vector3(-40f, -69f, -2f);
		}
		else if (code == 532)
		{
			pos = new Vector3(-27f, -31f, -2f);
		}
		else if (code == 534)
		{
			pos = new Vector3(-50f, -18f, -2f);
		}
		else if (code == 543)
		{
			pos = new Vector3(-12f, -49f, -2f);
		}
		else if (code == 545)
		{
			pos = new Vector3(-8f, -45f, -2f);
		}

		return pos;
	}
	
	private Vector3 SetScale(int code)
	{
		// Default scale is 210 on X and Y, and listed codes override it; for example, 543 gives
		// 260.
		Vector3 scale = new Vector3(210f, 210f, 1f);
		if (isPersonCode == false)
		{
			code = (int)Util.GetHeroPersonCode((uint)code);
		}

		if (code == 535)
		{
			scale = new Vector3(190f, 190f, 1f);
		}
		else if (code == 533)
		{
			scale = new Vector3(160f, 160f, 1f);
		}
		else if (code == 532)
		{
			scale = new Vector3(160f, 160f, 1f);
		}
		else if (code == 534)
		{
			scale = new Vector3(160f, 160f, 1f);
		}
		else if (code == 543)
		{
			scale = new Vector3(260f, 260f, 1f);
		}
		else if (code == 545)
		{
			scale = new Vector3(170f, 170f, 1f);
		}

		return scale;
	}

	/// <summary>
	/// Only UserName reaches the Label_Name label.
	/// </summary>
	private void ViewName()
	{
        if (_go == null)
        {
            return;
        }

        string text = string.Format("Lv{0}\n{1}", UserLevel, UserName);
        _go.transform.Find("IsAdd/Label_Name").GetComponent<UILabel>().text = UserName;
    }
}
