/*
 * Holds the player's equipment state: Item records with their Polish entries, the equipment list
 * and stock slot count, per-slot gold costs loaded from XML, and upgrade pricing in
 * ItemUpgradeConfig. Item.Sort reorders a list so that equipped items come first, and
 * IsBoostAvailable checks the upgrade table for the next level. IsFullStock and
 * GetCurStockSlotGold read the shared GameData._itemData instance rather than the object they are
 * called on.
 */
using UnityEngine;

using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class Polish
{
	/// <summary>
	/// All three fields start at -1 until they are assigned.
	/// </summary>
	int _type = -1;
	public int Type {
		set { _type = value; }
		get { return _type; }		
	}
	
	int _value = -1;
	public int Value {
		set { _value = value; }
		get { return _value; }		
	}
	
	int _grade = -1;
	public int Grade {
		set { _grade = value; }
		get { return _grade; }		
	}
}

public class ItemData
{
	// db_itemBase "type": the block of the item code (item_subtype_11 is 1, _170 is 17); both bows share block 5, so the crossbow (52) takes the free 4.
	public enum Type { 한손검 = 1, 두손검 = 2, 방패 = 3, 석궁 = 4, 활 = 5, 투창 = 6, 완드 = 7, 지팡이 = 8, 수정 = 9, 판금투구 = 10, 가죽투구 = 11, 천투구 = 12, 판금갑옷 = 13, 가죽갑옷 = 14, 천갑옷 = 15, 망토 = 16, 장신구 = 17, 전술카드 = 18 }
	public class Item
	{
		public enum ItemCategory
		{
			Equip = 0,
			Card,
			Cherry,
		}
		
		/// <summary>
		/// new ItemCategory() is the zero value, which is Equip.
		/// </summary>
		public ItemCategory _itemCategory	= new ItemCategory();
		
		public uint		_id 		= 0;
		public uint		_code		= 0;
 		public int		_level		= 0;
		public int		_price 		= 0; 		 		
		public int		_grade 		= 0;
		public uint		_heroId		= 0;		
		public Boolean	_isLocked 	= false;
		public Boolean	_isInvalid 	= false;		
		
		public string	_part 		= "";

		private List< Polish >	_polishList	= new List< Polish >();
		
 		public Item()
		{
		}
		
		public Item( uint itemCode, int itemLevel )
		{
			_code = itemCode;
			_level = itemLevel;
		}
		
		public Item( uint itemId, uint itemCode, int itemLevel )
		{
			_id = itemId;
			_code = itemCode;
			_level = itemLevel;
			
		}
		public Boolean IsBoostAvailable()
		{
			// Looks up the db_item_upgrade row keyed by code and level+1. For example, level 3
			// checks for a level-4 row, so false means no row exists for the next level.
			int nextLevel = _level+1;
			if( TableData.IsExist( "db_item_upgrade", TableData.MakeKey( _code.ToString(), nextLevel.ToString() ) ) == true )
				return true;
			
			return false;
		}
		
		public void AddPolish( Polish polish )
		{
			_polishList.Add( polish );	
		}
		
		public void SetPolish( List< Polish > polishList )
		{
			// Stores the caller's list itself, so later changes to that list show up here.
			_polishList = polishList;
		}
		
		public Polish GetPolish( int index )
		{
			// For an index at or past Count, this asserts and returns null.
			if( index < _polishList.Count )
				return _polishList[index];
			
			Util.Assert( false, string.Format( "Polish List Count {0} / Get Index {1}", _polishList.Count, index ) );		
			return null;
		}
		
		public List< Polish >  GetPolish()
		{
			return _polishList;
		}
				
		/// <summary>
		/// A pairwise pass swaps whenever the later item is equipped (_heroId nonzero) and the
		/// earlier one is not, so equipped items end up first. Order within each group is not
		/// preserved. Example: [A(0), B(5), C(7)] becomes [B, A, C] and then [B, C, A].
		/// </summary>
		public static void Sort( ArrayList itemDataList )
		{
			for( int i = 0; i < itemDataList.Count; i++ )
			{
				for( int j = (i+1); j < itemDataList.Count; j++ )
				{
					Item item1 = itemDataList[i] as Item;
					Item item2 = itemDataList[j] as Item;

					Util.Assert( !item1._isInvalid && !item2._isInvalid, "" );
					
					Boolean swap = false;
					
					if( item1._heroId != 0 || item2._heroId != 0 )  // 둘다 0일 경우는 무시.
					{
						if( item2._heroId != 0 && item1._heroId == 0 )
						{
							swap = true;
						}
					}
					
					if( swap == true )
					{
						itemDataList[i] = item2;
						itemDataList[j] = item1;
					}
				}
			}
		}	
	}	
	
	// cool time
	public long 			_itemUpgradeCoolTimeTargetTime;	
	
	public Boolean _itemUpgradeDisabled = false;

	// Item Equip
	public Boolean 			_eqItemDataListReceived;
	public ArrayList		_eqItemDataList = new ArrayList();	
	
	public int				_eqItemStockSlotCount = 10;
	Dictionary<int,int>		_stockSlotGoldDic = new Dictionary<int,int>();
	
	// Lost Item
	public ArrayList		_lostItemDataList = new ArrayList();
	
	//	Item Upgrade Config
	public ItemUpgradeConfig	_itemUpgradeConfig = new ItemUpgradeConfig();
		
	// Card
	public Hashtable 		_cardCntTable = new Hashtable();

	public ItemData()
	{
	
	}
	
	public void SetStockSlotGold( XmlNode node ) 				
	{				
		
		XmlNodeList slotList = node.SelectNodes("item_stock");
		foreach( XmlNode slot in slotList )
		{
			// A later entry with the same number overwrites an earlier one. A missing attribute
			// makes .Value throw a NullReferenceException.
			int key = Convert.ToInt32( slot.Attributes["number"].Value ); 
			int value  = Convert.ToInt32( slot.Attributes["gold"].Value );	
			_stockSlotGoldDic[key] = value;
		}
	}
	
	public void SetStockSlotGold(int key , int value)  
	{
		_stockSlotGoldDic[key] = value;
	}

	public int GetStockSlotGold( int key ) 
	{
		if(_stockSlotGoldDic.ContainsKey( key ))
		{
			return _stockSlotGoldDic[key];
		}
				
		return 0;
	}
	
	public int GetCurStockSlotGold()
	{
		// The key is (count-20)/5+1, so 20 slots give key 1 and 25 give key 2. With the initial 10
		// slots the key is -1, which returns 0 unless that key was set.
		int stockAddCount = (GameData._itemData._eqItemStockSlotCount - 20)/5 ;
		return GetStockSlotGold( stockAddCount+1);
	}
	
	public Boolean IsFullStock()
	{
		int freeSoltCnt = 0;
		// Only items with _heroId 0 count toward the stock; items held by a hero do not.
		foreach( Item item in GameData._itemData._eqItemDataList )
		{
			if(item._heroId == 0)
			{
				freeSoltCnt++;
			}
		}
		
		return ( freeSoltCnt >= GameData._itemData._eqItemStockSlotCount );	
	}		
	
	public void Add( Item item )
	{
		_eqItemDataList.Add( item );
	}		
}


public class ItemUpgradeConfig
{
	public int				_pray1Gold; 
	public int				_pray2Gold; 
	public int				_pray3Gold; 
	public int				_protectGold;		
	
	public ArrayList		_coolTimeResetConfigList 	= new ArrayList();	// cool Time Reset	
	public class CoolTimeResetConfig
	{
		public int	_sec;
		public int	_gold;		
	}
	
	public ArrayList		_upgradeConfigList	= new ArrayList();			// upgrade cost	
	public class UpgradeConfig
	{
		public int	_level;
		public int	_grade;
		public int	_silver;
		public int	_prob;
	}
	
	public ArrayList		_costWeightConfigList	= new ArrayList();		// Equip Grade
	public class CostWeightConfig
	{
		public int	_grade;
		public int	_weight;
	}
	
	//-----------------------------------
	// method
	//-----------------------------------
	public UpgradeConfig GetUpgradeConfig( int level, int grade )
	{
		// The first entry matching both level and grade wins; the result is null when none match.
		foreach( UpgradeConfig config in _upgradeConfigList )
		{
			if(config._level ==level && config._grade == grade)
				return config;
			
		}
		
		return null;
	}
}
