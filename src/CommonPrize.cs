/*
 * Describes one reward as a CommonType code plus integer parameters stored in a dictionary keyed
 * by ParamType. It can be built from an XML prize node, whose code, count and param1 attributes
 * become the type and two dictionary entries. The Is* properties classify a reward by numeric
 * ranges of Type, so a new enum value falls into a category only if it lies inside that category's
 * range. GetParam reads amounts back and yields 0 for anything never set.
 */
using System;
using System.Xml;
using System.Collections.Generic;

//-----------------------------------------
// 공통 보상 클래스
//-----------------------------------------
public class CommonPrize 
{
	//-------------------------------------
	// Common_Prize_Type.xml		(*참고 xml이 고쳐질 경우 아래 enum에도 반영해줘야한다.) 
	//-------------------------------------
	public enum CommonType
	{
		Invalid			= 0,

		Gold			= 1,
		Silver			= 2,
		Food			= 3,	// skill pt
		Fpoint			= 4,
		Stone			= 5,
		
		Card			= 6,
		Cherry			= 7,
		
		/// <summary>
		/// The specific Cherry_, Pic_ and Item_ values sit in the 1xx, 2xx and 3xx blocks, and
		/// grade pictures in 4xx. IsItem, IsPicture and IsGradePicture test these numeric ranges,
		/// so each family must stay contiguous.
		/// </summary>
		Cherry_Ran		= 101,
		Cherry_Str		= 111,
		Cherry_Spd		= 112,
		Cherry_Spr		= 113,
		Cherry_Int		= 114,
		Cherry_Vit		= 115,
		
		Cherry_Exp		= 121,
			
		Pic_Fixed		= 201,
		Pic_Ran			= 202,

		Pic_Normal		= 211,
		Pic_Advanced	= 212,
		
		Pic_E			= 221,		
		Pic_D			= 222,
		Pic_C			= 223,
		Pic_B			= 224,
		Pic_A			= 225,
		Pic_S			= 226,		
		
		Item_Fixed			= 301,					// 아이템 Fix		
		Item_Ran			= 302,					// 아이템 Ran		

		Item_하급			= 321,					// 1		
		Item_일반			= 322,					// 11		
		Item_마법			= 323,					// 21		
		Item_희귀			= 324,					// 31		
		Item_전설			= 325,					// 41		
		Item_신물			= 326,					// 51		
		
		Item_하급이상		= 331,					// 1	
		Item_일반이상		= 332,					// 11	
		Item_마법이상		= 333,					// 21	
		Item_희귀이상		= 334,					// 31	
		Item_전설이상		= 335,					// 41	
		Item_신물이상		= 336,					// 51	
		
		Item_하급착렙		= 341,					// 1	free
		Item_일반착렙		= 342,					// 11	
		Item_마법착렙		= 343,					// 21	
		Item_희귀착렙		= 344,					// 31
		Item_전설착렙		= 345,					// 41
		Item_신물착렙		= 346,					// 51
			
		Item_하급무기		= 351,					// 1	free
		Item_일반무기		= 352,					// 11	
		Item_마법무기		= 353,					// 21	
		Item_희귀무기		= 354,					// 31
		Item_전설무기		= 355,					// 41
		Item_신물무기		= 356,					// 51		
	
		Item_하급방어구		= 361,					// 1	free
		Item_일반방어구		= 362,					// 11	
		Item_마법방어구		= 363,					// 21	
		Item_희귀방어구		= 364,					// 31
		Item_전설방어구		= 365,					// 41
		Item_신물방어구		= 366,					// 51		
		
		Item_하급장신구		= 371,					// 1	free
		Item_일반장신구		= 372,					// 11	
		Item_마법장신구		= 373,					// 21	
		Item_희귀장신구		= 374,					// 31
		Item_전설장신구		= 375,					// 41
		Item_신물장신구		= 376,					// 51		
		
		GradePic_GradeE  	= 421,
		GradePic_GradeD   	= 422,
		GradePic_GradeC   	= 423,
		GradePic_GradeB   	= 424,
		GradePic_GradeA   	= 425, 
		GradePic_GradeS   	= 426, 
		Heropack		  	= 427,
		Hero			  	= 428,
		Etc					= 429,		
 	
	}
	/// <summary>
	/// These are keys for _paramDic. The XML constructor fills only count and param1.
	/// </summary>
	public enum ParamType
	{
		count 	= 0,
		code 	= 1,
		id 		= 2,

		param1 	= 3,
	}
		
	//--------------------------------------------------
	Dictionary< ParamType, int > _paramDic = new Dictionary<ParamType, int>();
	//--------------------------------------------------

	//------------------------------------------
	// prop C# style
	//------------------------------------------
	public CommonPrize.CommonType Type { get; set; }	
	/// <summary>
	/// True for every value from Item_Fixed (301) through Item_신물장신구 (376), which spans all Item_
	/// members. A cast integer inside that span with no enum name, such as 310, also counts.
	/// </summary>
	public bool IsItem
	{
		get 
		{
			bool isItem = false;
			
			if( Type >= CommonType.Item_Fixed && Type <= CommonType.Item_신물장신구 )
			{
				isItem = true;
			}
			
			return isItem;
		}
	}
	/// <summary>
	/// The range 201–226 takes in Pic_Fixed through Pic_S, so Pic_Normal (211) and Pic_E (221) both
	/// qualify.
	/// </summary>
	public bool IsPicture
	{
		get 
		{
			bool isPicture = false;
			
			if( Type >= CommonType.Pic_Fixed && Type <= CommonType.Pic_S )
			{
				isPicture = true;
			}
			
			return isPicture;
		}
	}
	/// <summary>
	/// Covers 421–426 only; Heropack (427), Hero and Etc are excluded.
	/// </summary>
	public bool IsGradePicture
	{
		get 
		{
			bool isGradePicture = false;
			
			if( Type >= CommonType.GradePic_GradeE && Type <= CommonType.GradePic_GradeS)
			{
				isGradePicture = true;
			}
			
			return isGradePicture;
		}
	}
	
	/// <summary>
	/// Returns false for every Type.
	/// </summary>
	public bool IsSkin
	{
		get 
		{
			return false;
		}
	}	
	
	//------------------------------------------
	// method 
	//------------------------------------------
	public void AddParam( ParamType pType, int value )
	{
		// The indexer assignment overwrites, so adding the same ParamType twice keeps the last
		// value instead of throwing.
		_paramDic[pType] = value;
	}
	
	public int GetParam( ParamType pType )
	{
		// A missing key yields 0, so an unset count cannot be told apart from an explicit count of
		// 0.
		int	 value = 0;
		
		if(_paramDic.ContainsKey( pType ))
		{
			value = _paramDic[pType];
		}
		return value;
	}
	
	/// <summary>
	/// These properties are separate from _paramDic. The XML constructor leaves them at 0, so a
	/// param1 read from XML is reachable only through GetParam(ParamType.param1).
	/// </summary>
	public int Param1 { get; set; }
	public int Param2 { get; set; }
	public int Param3 { get; set; }
	
	//------------------------------------------
	// ctor
	//------------------------------------------
	public CommonPrize()
	{

	}
	
	public CommonPrize( XmlNode prizeNode )
	{
		// Each attribute is optional and falls back to 0, so a missing code gives
		// CommonType.Invalid. An attribute that is present must be integer text, or
		// Convert.ToInt32 throws. Example: code="3" count="50" gives Type Food, count 50 and
		// param1 0.
		int rewardType = 0;
		int rewardCount = 0;
		int rewardParam = 0;
		
		if( prizeNode.Attributes["code"] != null )
		{
			rewardType = Convert.ToInt32(prizeNode.Attributes["code"].Value);
		}
		if( prizeNode.Attributes["count"] != null )
		{
			rewardCount = Convert.ToInt32(prizeNode.Attributes["count"].Value);
		}
		if( prizeNode.Attributes["param1"] != null )
		{
			rewardParam = Convert.ToInt32(prizeNode.Attributes["param1"].Value);
		}
		
		Type = (CommonType)rewardType;
		AddParam( ParamType.count, rewardCount );
		AddParam( ParamType.param1, rewardParam );			
	}
}
