/*
 * Stores the player's teams and the gold price of adding another team, keyed by how many teams
 * already exist. Each Team holds deployed heroes (DpHero) with positions, plus a leader id that
 * the add and delete methods keep pointing at a member. Team equality compares id, leader, hero
 * count, and each hero's id and position, matching heroes by id rather than by list order.
 * Team.Copy asserts that the copy equals its source under this rule.
 */
using System;
using System.Xml;
using System.Collections.Generic;

public class TeamData
{
	public uint _aceTeamId = 0;

	public List< Team > _teamList = new List<Team>();

	Dictionary<int,int> _teamAddGoldDic = new Dictionary<int,int>(); // por key team add button number, value add gole
	
	public TeamData()
	{
		
	}
	
	//서버 셋팅 Constants.xml	
	public void SetTeamAddGold( XmlNode node ) 	// add team 버튼 숫자 별 골드			
	{				
		
		XmlNodeList slotList = node.SelectNodes("team_add");
		foreach( XmlNode slot in slotList )
		{
			// A missing number or gold attribute throws; a repeated number overwrites the earlier
			// value.
			int key = Convert.ToInt32( slot.Attributes["number"].Value ); 
			int value  = Convert.ToInt32( slot.Attributes["gold"].Value );	
			_teamAddGoldDic[key] = value;
		}
	}
	
	public void SetTeamAddGold(int key , int value)  
	{
		_teamAddGoldDic[key] = value;
	}

	// key: 현재 제작되어있는 팀 개수가 key 번째 팀을 추가하는데 필요한 값
	public int GetTeamAddGold( int key ) 
	{
		if(_teamAddGoldDic.ContainsKey( key ))
		{
			return _teamAddGoldDic[key];
		}
				
		return 0;
	}
	
	public int GetCurTeamAddGold()
	{
		// The current team count is the key. With 3 teams, the price of the next add is the entry
		// under 3, or 0 when no such entry exists.
		return GetTeamAddGold(_teamList.Count);
		
	}
	
	public class Team
	{
		public uint _id;
		public uint _leaderHeroId;
		public List< DpHero > _dpHeroList = new List<DpHero>();
		
		public class DpHero
		{
			public uint	_id = 0;
			public uint _code = 0;
			public int _clothesIndex = 0;
			public int _level = 0;

			public BtPos _pos;
			
			/// <summary>
			/// Calls BtPos.Copy so that the copy does not share the position object.
			/// </summary>
			public DpHero Copy()
			{
				return new DpHero()
				{
					_id		= this._id,
					_code	= this._code,
					_clothesIndex = this._clothesIndex,
					_level = this._level,
					_pos	= this._pos.Copy(),
				};
			}
		}
		
		public DpHero GetDpHero( uint id )
		{
			foreach( DpHero hero in _dpHeroList )
			{
				if( hero == null )
					continue;	

				if( hero._id == id )
					return hero;
			}
			return null;
		}
		
		public DpHero GetDpHeroFromCode( uint code )
		{
			foreach( DpHero hero in _dpHeroList )
			{
				if( hero._code == code )
					return hero;	
			}
			return null;
		}
		
		public void DeleteDpHero( uint id )
		{
			// If id is not present, target is null and Remove does nothing.
			DpHero target = GetDpHero( id );
			
			_dpHeroList.Remove( target );
			
			// When the leader leaves, the first remaining hero takes over; for example, leader 5
			// in [5,8] leaves [8] with leader 8. When no hero remains, the next check still
			// matches and sets the leader to 0.
			if( id == _leaderHeroId && _dpHeroList.Count > 0 )
				_leaderHeroId = _dpHeroList[0]._id;
			
			if( id == _leaderHeroId )
				_leaderHeroId = 0;
		}
		
		public void AddDpHero( DpHero _dh )
		{
			DpHero target = GetDpHero( _dh._id );
			
			// Replacing in place keeps the hero's position in the list.
			if( target == null )
				_dpHeroList.Add( _dh );
			else
				_dpHeroList[_dpHeroList.IndexOf( target )] = _dh;
		}
		
		public void AddDpHero( uint id, uint code, int clothesIndex, BtPos pos )
		{
			// The level comes from the hero record in GameData._heroData, not from the caller.
			HeroData.Hero hero = GameData._heroData.GetHeroData( id );
			DpHero target = GetDpHero( id );	
			if( target == null )
			{
				target = new DpHero();
				target._id = id;
				target._code = code;
				target._clothesIndex = clothesIndex;
				target._pos = pos;
				target._level = hero._level;
				_dpHeroList.Add( target );
			} 
			else 
			{
				target._id = id;
				target._code = code;
				target._clothesIndex = clothesIndex;
				target._pos = pos;
				target._level = hero._level;
			}
			
			// Together, the two checks make the sole hero the leader whenever the list holds
			// exactly one entry after this call, whatever id is.
			if( id == 0 && _dpHeroList.Count == 1 )
			{
				_leaderHeroId = _dpHeroList[0]._id;		
			}
			
			if( id != 0 && _dpHeroList.Count == 1 )
			{
				_leaderHeroId = _dpHeroList[0]._id;		
			}
		}
	
		public static void Copy(Team src, Team des)
		{
			des._id = src._id;
			des._leaderHeroId = src._leaderHeroId;
			
			des._dpHeroList.Clear();
			foreach (DpHero heroSrc in src._dpHeroList)
			{
				DpHero hero = new DpHero();
				hero._id = heroSrc._id;
				hero._code = heroSrc._code;
				hero._clothesIndex = heroSrc._clothesIndex;
		        // Unlike DpHero.Copy, this shares the source's BtPos object.
		        hero._pos = heroSrc._pos;
	            hero._level = heroSrc._level;
				des._dpHeroList.Add(hero);
			}
			// Compares the copy with the source through the custom != operator below.
			Util.Assert(des == src, "");
		}		
		
		public static bool operator == (Team a, Team b)
		{
			// Defined through != so that both operators always agree.
			return !(a != b);
		}
		
		public static bool operator != (Team src, Team des)
		{
			// A null on either side is equal only to another null.
			if (object.ReferenceEquals(src, des)) return false;
			if ((object)src == null || (object)des == null) return true;
			if (des._id != src._id) return true;
			if (des._leaderHeroId != src._leaderHeroId) return true;
			if (des._dpHeroList.Count != src._dpHeroList.Count) return true;
			// Loops over des in order and finds each hero in src by id, so the same heroes in a
			// different order compare equal. _code, _clothesIndex and _level are not compared.
			for (int i = 0; i < des._dpHeroList.Count; i++)
			{
				DpHero heroa = des._dpHeroList[i];
				DpHero heroSrc = src.GetDpHero(heroa._id);
				if (heroSrc == null) return true;	// NULL이라는건 뭔가 이상하다는 의미
				if (heroa._id != heroSrc._id) return true;
				// Positions are compared with BtPos's own != operator.
				if (heroa._pos != heroSrc._pos) return true;
			}

			return false;
		}
	}		
}
