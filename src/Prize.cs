/*
 * Describes one prize: an item, a hero picture, silver and counts of eight cherry kinds. Load
 * fills it from a prize XML node, or the Set methods fill it field by field. SetCherry, GetCherry,
 * GetCherryName and GetCherryTypeStr address the cherry kinds by short string keys.
 * DungeonData.AddAcqPrize reads GetTotalCherryCount and GetCherry to build its totals.
 */
using System;
using System.Xml;

public class Prize
{
	/// <summary>
	/// Set only through SetItemId; Load does not touch it.
	/// </summary>
	public uint _itemId;
	public uint _itemCode;
    public int _itemLevel;
    public uint _heroPicCode;
    public int _itemPrice;
    public bool _itemSelled;

	public int _silver;
	public int _cherryStrCount;
	public int _cherrySpdCount;
	public int _cherrySprCount;
	public int _cherryIntCount;
	public int _cherryVitCount;
    public int _cherryExp1Count;
    public int _cherryExp2Count;
    public int _cherryExp3Count;

	/// <summary>
	/// Starts true for every new prize, and nothing here changes it.
	/// </summary>
	public bool _isLocked = true;

    /// <summary>
    /// Checks str through exp1 only, so a prize holding only exp2 or exp3 cherries returns false
    /// here even though GetTotalCherryCount is above zero.
    /// </summary>
    public bool isCherry()
    {
        if (_cherryStrCount > 0 || 
            _cherrySpdCount > 0 || 
            _cherrySprCount > 0 || 
            _cherryIntCount > 0 || 
            _cherryVitCount > 0 || 
            _cherryExp1Count > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads only the parts that are present; fields for absent parts keep their current values
    /// instead of being reset.
    /// </summary>
    public void Load(XmlNode prizeNode)
    {
        XmlNode itemNode = prizeNode.SelectSingleNode("./item");
        if (itemNode != null) {
            // An item node must carry code, level and price attributes.
            _itemCode = Convert.ToUInt32(itemNode.Attributes["code"].Value);
            _itemLevel = Convert.ToInt32(itemNode.Attributes["level"].Value);
            _itemPrice = Convert.ToInt32(itemNode.Attributes["price"].Value);
        }

        XmlNode silverNode = prizeNode.SelectSingleNode("./silver");
        if (silverNode != null) {
            // The amount is the text of the silver node's first child.
            _silver = Convert.ToInt32(silverNode.FirstChild.Value);
        }

        XmlNode cherryNode = prizeNode.SelectSingleNode("./cherry");
        if (cherryNode != null) {
            _cherryStrCount = cherryNode.Attributes["str"] != null ? Convert.ToInt32(cherryNode.Attributes["str"].Value) : 0;
            _cherrySpdCount = cherryNode.Attributes["spd"] != null ? Convert.ToInt32(cherryNode.Attributes["spd"].Value) : 0;
            _cherrySprCount = cherryNode.Attributes["spr"] != null ? Convert.ToInt32(cherryNode.Attributes["spr"].Value) : 0;
            _cherryIntCount = cherryNode.Attributes["int"] != null ? Convert.ToInt32(cherryNode.Attributes["int"].Value) : 0;
            _cherryVitCount = cherryNode.Attributes["vit"] != null ? Convert.ToInt32(cherryNode.Attributes["vit"].Value) : 0;
            // The XML uses the key exp1 for this count, while SetCherry and GetCherry use exp.
            _cherryExp1Count = cherryNode.Attributes["exp1"] != null ? Convert.ToInt32(cherryNode.Attributes["exp1"].Value) : 0;
            _cherryExp2Count = cherryNode.Attributes["exp2"] != null ? Convert.ToInt32(cherryNode.Attributes["exp2"].Value) : 0;
            _cherryExp3Count = cherryNode.Attributes["exp3"] != null ? Convert.ToInt32(cherryNode.Attributes["exp3"].Value) : 0;
        }
    }

	public void SetItemId(uint code)
	{
		_itemId = code;
	}

	public void SetItem(uint code)
	{
		_itemCode = code;
	}

	public void SetSilver(int silver)
	{
		_silver = silver;
	}
    
    public void SetHeroPic(uint code)
    {
        _heroPicCode = code;
    }

	public void SetCherry(string type, int count)
	{
		// Unknown keys are ignored and change no count.
		switch(type)
		{
		case "str": _cherryStrCount = count; break;
		case "spd": _cherrySpdCount = count; break;
		case "spr": _cherrySprCount = count; break;
		case "int": _cherryIntCount = count; break;
		case "vit": _cherryVitCount = count; break;
        case "exp": _cherryExp1Count = count; break;
        case "exp2": _cherryExp2Count = count; break;
        case "exp3": _cherryExp3Count = count; break;
		}
	}

	public int GetCherry(string type)
	{
		switch(type)
		{
		case "str": return _cherryStrCount;
		case "spd": return _cherrySpdCount;
		case "spr": return _cherrySprCount;
		case "int": return _cherryIntCount;
		case "vit": return _cherryVitCount;
		case "exp": return _cherryExp1Count;
		case "exp2": return _cherryExp2Count;
		case "exp3": return _cherryExp3Count;
		}
		// Unknown keys give 0.
		return 0;
	}

	/// <summary>
	/// Returns the first kind with a positive count in the order str, spd, spr, int, vit, exp. Exp2
	/// and exp3 are not checked, so prizes holding only those give an empty string.
	/// </summary>
	public string GetCherryName()
	{
		if(_cherryStrCount > 0)
		{
			return "str";
		}
		else if(_cherrySpdCount > 0)
		{
			return "spd";
		}
		else if(_cherrySprCount > 0)
		{
			return "spr";
		}
		else if(_cherryIntCount > 0)
		{
			return "int";
		}
		else if(_cherryVitCount > 0)
		{
			return "vit";
		}
		else if(_cherryExp1Count > 0)
		{
			return "exp";
		}
		return string.Empty;
	}

    public int GetTotalCherryCount()
    {
        // Sums all eight kinds, exp2 and exp3 included.
        return _cherryStrCount + 
            _cherrySpdCount + 
            _cherrySprCount + 
            _cherryIntCount + 
            _cherryVitCount + 
            _cherryExp1Count +
            _cherryExp2Count +
            _cherryExp3Count;
    }
		
	public string GetCherryTypeStr()
	{
        // A cherry prize must hold only one kind. With str 3 and nothing else, the total is 3 and
        // "str" is returned; str 3 plus spd 2 gives a total of 5 and fails the assert.
        Util.Assert(GetTotalCherryCount() > 0);

        if (_cherryStrCount > 0) {
            Util.Assert(_cherryStrCount == GetTotalCherryCount());
			return "str";
        }
        else if (_cherrySpdCount > 0) {
            Util.Assert(_cherrySpdCount == GetTotalCherryCount());
			return "spd";
        }
        else if (_cherrySprCount > 0) {
            Util.Assert(_cherrySprCount == GetTotalCherryCount());
			return "spr";
        }
        else if (_cherryIntCount > 0) {
            Util.Assert(_cherryIntCount == GetTotalCherryCount());
			return "int";
        }
        else if (_cherryVitCount > 0) {
            Util.Assert(_cherryVitCount == GetTotalCherryCount());
			return "vit";
        }
        else if (_cherryExp1Count > 0) {
            Util.Assert(_cherryExp1Count == GetTotalCherryCount());
			return "exp";
        }
        else if (_cherryExp2Count > 0) {
            Util.Assert(_cherryExp2Count == GetTotalCherryCount());
            return "exp2";
        }
        else if (_cherryExp3Count > 0) {
            Util.Assert(_cherryExp3Count == GetTotalCherryCount());
            return "exp3";
        }

        // Reached only when no count is positive.
        Util.Assert(false);
		return string.Empty;
	}
}
