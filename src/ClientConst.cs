/*
 * Static lookup helpers for tactical cards and cherries. Card names and descriptions come from the
 * db_tactical_card table, and cherry titles and attributes come from db_cherry via TableData. Card
 * prices are fixed switch tables, as are the mappings between cherry name strings, numeric types 1
 * to 6 and 10, and stat sprite names.
 */
using UnityEngine;
using System.Collections.Generic;

#region enum
public class CardUtil
{
	public static string GetCardSpriteName( uint cardCode )
	{
		return string.Format ("card_{0}", Util.GetThreeFiguresNoStr (cardCode.ToString ()));
	}

	public static string GetCardName( uint cardCode )
	{
		string name = TableData.GetStr ("db_tactical_card", cardCode.ToString (), "name");
		
		// A missing text only asserts; null is still returned to the caller.
		if (name == null) 
		{
			Util.Assert (false, string.Format("not found card text : cardCode_{0}", cardCode) );
		}
		
		return name;
	}

	public static string GetCardDesc( uint cardCode )
	{
		string desc = TableData.GetStr ("db_tactical_card", cardCode.ToString (), "text");

		if (desc == null) 
		{
			Util.Assert (false, string.Format("not found card text : cardCode_{0}", cardCode) );
		}
		
		return desc;
	}

	public static int GetCardPrice(uint cardCode)
	{
		// Prices are tiered by code: 1–2 cost 550, 3–8 cost 850, 9–12 cost 1500 and 13–16 cost
		// 2000, and any other code falls back to 1500.
		switch( cardCode )
		{
		case 1: 	return 550;
		case 2: 	return 550;
		case 3: 	return 850;
		case 4: 	return 850;
		case 5: 	return 850;
		case 6: 	return 850;
		case 7: 	return 850;
		case 8: 	return 850;
		case 9: 	return 1500;
		case 10:	return 1500;
		case 11:	return 1500;
		case 12:	return 1500;
		case 13:	return 2000;
		case 14:	return 2000;
		case 15:	return 2000;
		case 16:	return 2000;
		default:
			return 1500;
		}
	}
}

public class CherryUtil
{
	public enum CherryIndex { STR = 1, SPD, SPR, INT, VIT, EXP, RANDOM = 10 }	// the types GetCherryIndexSpriteName knows
	public static string GetStrValue(string cherryType, string attributeName)
	{
		string data = TableData.GetStr ("db_cherry", cherryType, attributeName);
		
		return data;
	}
	
	/// <summary>
	/// Unknown names yield the literal "error" instead of asserting, unlike the numeric mappings
	/// below.
	/// </summary>
	public static string GetCherrySpriteName(string cherryName)
	{
		switch(cherryName)
		{
		case "str": 	return "stat_1";
		case "spd": 	return "stat_2";
		case "spr": 	return "stat_3";
		case "int": 	return "stat_4";
		case "vit": 	return "stat_5";
		case "exp": 	return "stat_6";
		case "random":	return "stat_0";
		default: 		return "error";
		}
	}
	
	public static string GetCherryIndexSpriteName(int type)
	{
		switch(type)
		{
		case 1:	return "stat_1";
		case 2: return "stat_2";
		case 3: return "stat_3";
		case 4: return "stat_4";
		case 5: return "stat_5";
		case 6: return "stat_6";
		case 10: return "stat_0";
		default: Util.Assert( false, string.Empty ); return string.Empty;
		}			
	}

	public static string GetCherryTypeName(int type)
	{
		switch(type)
		{
		case 1:	return "str";
		case 2: return "spd";
		case 3: return "spr";
		case 4: return "int";		
		case 5: return "vit";
		case 6: return "exp";
		case 10: return "random";
		default: Util.Assert( false, string.Empty ); return string.Empty;
		}			
	}
	
	/// <summary>
	/// Inverse of GetCherryTypeName; unknown strings assert and return -1.
	/// </summary>
	public static int GetCherryType(string str)
	{
		switch(str)
		{
		case "str":	return 1;
		case "spd": return 2;
		case "spr": return 3;
		case "int": return 4;
		case "vit": return 5;
		case "exp": return 6;
		case "random": return 10;
		default: Util.Assert( false, string.Empty ); return -1;
		}			
	}	
	
	public static string GetCherryName(string type)
	{
		return TableData.GetStr ("db_cherry", type, "title");
	}
	
	/// <summary>
	/// Goes from number to type name to db_cherry title, so 10 reads the "random" row; an unknown
	/// number asserts first.
	/// </summary>
	public static string GetCherryName(int type)
	{
		string typeName = GetCherryTypeName( type );
		return GetCherryName( typeName );
	}
	
	/// <summary>
	/// Maps a week id string to a numeric cherry type. For example, "3" gives 1, which
	/// GetCherryTypeName turns into "str", and an unlisted id asserts and falls through to -1.
	/// </summary>
	public static int GetCherryTypeDayOfTheWeek(string weekId)
	{
		// db_event주차 세편 때 하나씩 들어가면 힘드니까 차라리 따로 두자 //
		// 주차가 추가될 경우 아래 목록을 추가해줘야 함 //
		switch(weekId)
		{
		case "1": return 0;
		case "2": return 4; // 2: spd,  4: int
		case "3": return 1;
		case "4": return 5; // 4: int,  5: vit
		case "5": return 3; // 3: spr,  5: vit
		case "6": return 2; // 3: spr,	6: exp
		case "7": return 6;
		default: Util.Assert(false, string.Format("not found weekId : {0}", weekId) ); break;
		}
		
		return -1;
	}

	static Dictionary<string, int> strToType;
	static Dictionary<string, int> spdToType;
	static Dictionary<string, int> intToType;
}
#endregion
