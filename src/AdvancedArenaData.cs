/*
 * Holds one player's state for an arena mode and the data from its last battle. It keeps the
 * player's own rank, points, tier and three teams, plus battle records, rankings, and the
 * opponent's info, teams, heroes and items. SetBattleOutputData reads a battle-result XML node
 * into left and right team arrays and updates rank and points. SetStatistics reads per-hero battle
 * figures, merges them by hero code for each side, and then records the highest value of each
 * figure across both sides. Clear resets own data, records, opponent data and statistics, but the
 * ranking list is emptied only by ClearRanking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class AdvancedArenaData{
	public enum Result
	{
		Invalid = 0,
		승,
		패,
		복수승,
		복수패,
	}

	public enum Tier
	{
		Invalid = 0,
		젬스톤,
		브론즈,
		실버,
		골드,
		플레티넘,
		다이아,
		마스터,
		챔피언,
	}

	public class BaseInfo
	{
		public int UserLevel
		{
			set;
			get;
		}
		public int Rank
		{
			set;
			get;
		}

		public int Point
		{
			set;
			get;
		}

		public int BestPoint
		{
			set;
			get;
		}

		public Tier CurTier
		{
			set;
			get;
		}
		public string UserName
		{
			set;
			get;
		}
	}

	public class Cell
	{
		/// <summary>
		/// Reference to the scroll-list cell currently showing this entry, if any; null until a
		/// caller assigns one.
		/// </summary>
		public VerticalScrollCell _currentCell = null; 

		public Tier Tier
		{
			set;
			get;
		}
		public int PersonCode
		{
			set;
			get;
		}
		public int SkinCode
		{
			set;
			get;
		}
		public string UserId
		{
			set;
			get;
		}
		public string UserName
		{
			set;
			get;
		}
		public string UserLevel
		{
			set;
			get;
		}
	}

	public class Record : Cell
	{
		public Result BattleResult
		{
			set;
			get;
		}
		
		public bool IsDirectPlay
		{
			set;
			get;
		}

		public bool PossibleRevenge
		{
			set;
			get;
		}
		
		public bool SameBattleVersion
		{
			set;
			get;
		}
		
		/// <summary>
		/// The My_ and Other_ pairs keep the point values this record carries for each side.
		/// </summary>
		public int My_OldPoint
		{
			set;
			get;
		}

		public int My_OldBestPoint
		{
			set;
			get;
		}
		
		public int Other_OldPoint
		{
			set;
			get;
		}
		
		public int Other_OldBestPoint
		{
			set;
			get;
		}
		
		public long BattleTime
		{
			set;
			get;
		}

		public string Id
		{
			set;
			get;
		}
		
		public string BattleId
		{	
			set;
			get;
		}

		public int MyLevel
		{
			set;
			get;
		}

		public Tier MyTier
		{	
			set;
			get;
		}
	}

	public class Ranking : Cell
	{
		public int Rank
		{
			set;
			get;
		}
		public int Point
		{
			set;
			get;
		}
	}

	/// <summary>
	/// The counters and times below are reset by Clear; the three time fields compare against
	/// Util.GetUnixTimestampUtcNow.
	/// </summary>
	private bool calculating_season = false;
	private int win = 0;
	private int lose = 0;
	private int revenge = 0;

	private long seasonEndTime = 0;
	private long nextSeasonStartTime = 0;
	private long nextPlayTime = 0;
	
	private BaseInfo baseInfo = new BaseInfo();
	/// <summary>
	/// Always three slots: the constructor and Clear fill every slot with an empty team, so the
	/// loops below never meet a null own team.
	/// </summary>
	private TeamData.Team[] teamArr = new TeamData.Team[3];
	private List<Record> recordList = new List<Record>();
	private List<Ranking> rankingList = new List<Ranking>();
	

	private BaseInfo otherInfo = new BaseInfo();
	/// <summary>
	/// Unlike teamArr, the constructor leaves these slots null; they are only filled by
	/// AddOtherTeam or ClearOtherTeam (called from ClearOtherData).
	/// </summary>
	private TeamData.Team[] otherTeamArr = new TeamData.Team[3];
	private TeamData teamData = new TeamData();
	private	HeroData otherHeroData = new HeroData();
	private List<ItemData.Item> otherItemList = new List<ItemData.Item>();
	
	public AdvancedArenaData()
	{
		for(int j=0; j<teamArr.Length; j++){ teamArr[j] = new TeamData.Team(); }
	}

	public void Clear()
	{
		calculating_season = false;
		win = 0;
		lose = 0;
		revenge = 0;
		seasonEndTime = 0;
		nextSeasonStartTime = 0;
		nextPlayTime = 0;
		
		baseInfo = new BaseInfo();
		for(int j=0; j<teamArr.Length; j++){ teamArr[j] = new TeamData.Team(); }
		
		ClearRecord();
		ClearOtherData();
		ClearStatistics();
	}

	#region Basic
	public bool CalculatingSeason
	{
		get{ return calculating_season; }
		set{ calculating_season = value; }
	}

	public int Win
	{
		get{ return win; }
		set{ win = value; }
	}
	public int Lose
	{
		get{ return lose; }
		set{ lose = value; }
	}
	public int Revenge
	{
		get{ return revenge; }
		set{ revenge = value; }
	}
	
	public int Rank
	{
		get{ return baseInfo.Rank; }
		set{ baseInfo.Rank = value; }
	}

	public int NewRank
	{
		get{ return newRank; }
		set{ newRank = value; }
	}

	public int Point
	{
		get{ return baseInfo.Point; }
		// Negative values are stored as 0, so setting -5 yields a Point of 0; SetBattleOutputData
		// goes through this setter.
		set{ baseInfo.Point = value; if(baseInfo.Point < 0)baseInfo.Point = 0; }
	}

	public int OldPoint
	{
		get{ return old_point; }
		set{ old_point = value; }
	}

	public int OldBestPoint
	{
		get{ return old_best_point; }
		set{ old_best_point = value; }
	}
	
	public int BestPoint
	{
		get{ return baseInfo.BestPoint; }
		// Same clamping as Point: any negative best point becomes 0.
		set{ baseInfo.BestPoint = value; if(baseInfo.BestPoint < 0)baseInfo.BestPoint = 0;}
	}

	int old_best_point = 0;
	int old_point = 0;
	int newRank = 0;
	public long SeasonEndTime
	{
		get{ return seasonEndTime; }
		set{ seasonEndTime = value; }
	}

	public long NextSeasonStartTime
	{
		get{ return nextSeasonStartTime; }
		set{ nextSeasonStartTime = value; }
	}

	public long NextPlayTime
	{
		get{ return nextPlayTime; }
		// The stored time is 600 above the value given, so setting 1000 makes NextPlayTime read
		// back as 1600; Clear writes the field directly and leaves it 0.
		set{ nextPlayTime = value + 600; }
	}

	/// <summary>
	/// True while the current Unix timestamp is still below nextPlayTime, including the 600 added
	/// by the setter; a value of 0 means no cooldown.
	/// </summary>
	public bool IsCooltime
	{
		get{
			bool res = false;

			long time = Util.GetUnixTimestampUtcNow();
			if(nextPlayTime > time)
			{
				res = true;
			}

			return res;
		}
	}

	/// <summary>
	/// True only when none of the three own teams has any hero; one hero in any team makes it
	/// false.
	/// </summary>
	public bool Empty
	{
		get{
			bool res = true;
			for(int j=0; j<teamArr.Length; j++)
			{
				if(teamArr[j]._dpHeroList.Count > 0){ res = false; break;}
			}

			return res;
		}
	}

	public bool IsLockAdvancedArena
	{
		get
		{
			// Locked for any level up to 36; level 37 and above is unlocked.
			return GameData._userData._level < 37;
		}
	}

	public Tier MyTier
	{
		get{ return baseInfo.CurTier; }
		set{ baseInfo.CurTier = value; }
	}

	public void AddTeam(int index, TeamData.Team team)
	{
		// No bounds check: an index outside 0 to 2 throws IndexOutOfRangeException, unlike
		// GetTeam(int) which returns null.
		teamArr[index] = team;
	}
	public TeamData.Team GetTeam(int index)
	{
		if(index >=0 && index < teamArr.Length)
		{
			return teamArr[index];
		}

		return null;
	}

	/// <summary>
	/// Returns the first own team whose hero list holds this hero code, or null. An int argument
	/// binds to GetTeam(int) instead, so pass a uint to search by code.
	/// </summary>
	public TeamData.Team GetTeam(uint heroCode)
	{
		for(int i=0; i<teamArr.Length; i++)
		{
			var hero = teamArr[i]._dpHeroList;
			for(int j=0; j<hero.Count; j++)
			{
				if(hero[j]._code == heroCode)
				{
					return teamArr[i];
				}
			}
		}

		return null;
	}

	public int GetTeamCount
	{
		get
		{
			return teamArr.Length;
		}
	}

	/// <summary>
	/// Same search as GetTeam(uint) but only reports whether any own team contains the hero code.
	/// </summary>
	public bool IsJoin(uint heroCode)
	{
		for(int i=0; i<teamArr.Length; i++)
		{
			var hero = teamArr[i]._dpHeroList;
			for(int j=0; j<hero.Count; j++)
			{
				if(hero[j]._code == heroCode)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	#endregion

	#region Record
	public void AddRecord(Record record)
	{
		recordList.Add(record);
	}
	public void ClearRecord()
	{
		recordList.Clear();
	}
	public Record GetRecord(int index)
	{
		// Throws ArgumentOutOfRangeException when index is not below RecordCount; GetRanking
		// behaves the same way against RankingCount.
		return recordList[index];
	}
	public int RecordCount
	{
		get
		{
			return recordList.Count;
		}
	}
	#endregion

	#region Ranking
	public void AddRanking(Ranking ranking)
	{
		rankingList.Add(ranking);
	}
	
	public void ClearRanking()
	{
		rankingList.Clear();
	}

	public Ranking GetRanking(int index)
	{
		return rankingList[index];
	}
	
	public int RankingCount
	{
		get
		{
			return rankingList.Count;
		}
	}
	#endregion

	#region 상대편 정보
	public void ClearOtherData()
	{
		otherInfo = new BaseInfo();
		otherHeroData = new HeroData();
		otherItemList.Clear();
		ClearOtherTeam();
	}

	public void AddOtherTeam(int index, TeamData.Team team)
	{
		// No bounds check; an index outside the three slots throws.
		otherTeamArr[index] = team;
	}

	/// <summary>
	/// Returns the live array, so callers' changes affect this object; slots may be null if
	/// ClearOtherData has not run.
	/// </summary>
	public TeamData.Team[] GetOtherTeam()
	{
		return otherTeamArr;
	}
	
	public TeamData.Team GetOtherTeam(int index)
	{
		// The range check uses teamArr's length; both arrays hold three slots.
		if(index >=0 && index < teamArr.Length)
		{
			return otherTeamArr[index];
		}
		
		return null;
	}
	
	public void ClearOtherTeam()
	{
		for(int i=0; i<otherTeamArr.Length; i++)
		{
			otherTeamArr[i] = new TeamData.Team();
		}
	}

	public void SetOtherInfo(int level, int rank, int point, int bestPoint, Tier tier)
	{
		// UserName is not set here and keeps whatever otherInfo already holds.
		otherInfo.UserLevel = level;
		otherInfo.Rank = rank;
		otherInfo.Point = point;
		otherInfo.BestPoint = bestPoint;
		otherInfo.CurTier = tier;
	}
	
	public BaseInfo GetOtherInfo()
	{
		return otherInfo;
	}
	
	public void AddOtherHeroData(HeroData.Hero hero)
	{
		otherHeroData.AddHeroData(hero);
	}
	
	public void AddOtherItemData(ItemData.Item item)
	{
		otherItemList.Add(item);
	}
	
	public HeroData GetOtherHeroData()
	{
		return otherHeroData;
	}
	
	public HeroData.Hero GetOtherHero(uint heroId)
	{
		return otherHeroData.GetHeroData(heroId);
	}
	
	public List<ItemData.Item> GetOtherItemList()
	{
		// The live list; GetOtherItemList(uint) returns a new filtered list instead.
		return otherItemList;
	}
	
	/// <summary>
	/// Collects every opponent item whose _heroId matches; returns an empty list when none match.
	/// </summary>
	public List<ItemData.Item> GetOtherItemList(uint heroId)
	{
		List<ItemData.Item> res = new List<ItemData.Item>();
		for(int i=0; i<otherItemList.Count; i++)
		{
			if(otherItemList[i]._heroId == heroId)
			{
				res.Add(otherItemList[i]);
			}
		}

		return res;
	}
	
	#endregion

	#region 대전결과 통계
	public void ClearStatistics()
	{
		old_best_point = 0;
		old_point = 0;
		newRank = 0;
		total_action_count = 0;
		battleType = BattlePlayer.BattleType.AdvPvPBattle;
		// The new arrays hold null slots until SetBattleOutputData fills them by team order.
		leftTeamArr = new TeamData.Team[3];
		rightTeamArr = new TeamData.Team[3];
		leftTeamStatistics.Clear();
		rightTeamStatistics.Clear();
		bestStatisticsData.Clear();
	}
	
	/// <summary>
	/// Each child of a node must carry a "team" attribute and each hero needs "iid" and "code", or
	/// a NullReferenceException follows. Missing figure attributes stay 0. total_action_count keeps
	/// growing across calls until ClearStatistics, and SetBestCount runs only when the list is not
	/// null.
	/// </summary>
	public void SetStatistics(XmlNodeList fin_stat_node_list)
	{
		if(fin_stat_node_list != null)
		{
			foreach (XmlNode device in fin_stat_node_list)
			{
				XmlNode winner = device.SelectSingleNode("winner");
				XmlNode loser = device.SelectSingleNode("loser");
				XmlNodeList teamNodeList = device.ChildNodes;
				foreach (XmlNode team in teamNodeList)
				{
					string teamSide = team.Attributes["team"].Value;
					XmlNodeList heroList = team.SelectNodes ("hero");
					foreach (XmlNode hero in heroList)
					{
						BattleResultStatistics statistics = new BattleResultStatistics();
						statistics.HeroId = Convert.ToInt32(hero.Attributes["iid"].Value);
						statistics.HeroCode = Convert.ToInt32(hero.Attributes["code"].Value);
						
						if(hero.Attributes["kill_count"] != null)
						{
							statistics.statisticsData[StatisticsKeys.KillCount] = Convert.ToInt32(hero.Attributes["kill_count"].Value);
						}
						if(hero.Attributes["total_deal"] != null)
						{
							statistics.statisticsData[StatisticsKeys.InflictedDamage] = Convert.ToInt32(hero.Attributes["total_deal"].Value);
						}
						if(hero.Attributes["total_damage"] != null)
						{
							statistics.statisticsData[StatisticsKeys.ReceivedDamage] = Convert.ToInt32(hero.Attributes["total_damage"].Value);
						}
						if(hero.Attributes["total_heal"] != null)
						{
							statistics.statisticsData[StatisticsKeys.TotalHeal] = Convert.ToInt32(hero.Attributes["total_heal"].Value);
						}
						if(hero.Attributes["action_count"] != null)
						{
							statistics.statisticsData[StatisticsKeys.ActionCount] = Convert.ToInt32(hero.Attributes["action_count"].Value);
						}
						total_action_count += statistics.statisticsData[StatisticsKeys.ActionCount];
						
						AddStatistics(teamSide, statistics);
					}
				}
				
			}
			
			SetBestCount();
		}
	}

	void AddStatistics(string team, BattleResultStatistics statistics)
	{
		// Any side other than "left" goes to the right team. A second entry with the same hero
		// code is added onto the first, e.g. kills 2 and 3 give 5, and the first entry's HeroId is
		// kept.
		if (team == "left")
		{
			var code = statistics.HeroCode.ToString();
			if (leftTeamStatistics.ContainsKey(code))
			{
				leftTeamStatistics[code].SetIncreasingData(statistics);
			}
			else
			{
				leftTeamStatistics[code] = statistics;
			}
		}
		else
		{
			var code = statistics.HeroCode.ToString();
			if (rightTeamStatistics.ContainsKey(code))
			{
				rightTeamStatistics[code].SetIncreasingData(statistics);
			}
			else
			{
				rightTeamStatistics[code] = statistics;
			}
		}
	}

	/// <summary>
	/// Looks up by the hero code as a string, the same key AddStatistics builds with ToString;
	/// returns null when absent.
	/// </summary>
	public BattleResultStatistics GetStatistics(string team, string heroCode)
	{
		var codeStr = heroCode;
		if (team == "left")
		{
			if (leftTeamStatistics.ContainsKey(codeStr))
			{
				return leftTeamStatistics[codeStr];
			}
		}
		else
		{
			if (rightTeamStatistics.ContainsKey(codeStr))
			{
				return rightTeamStatistics[codeStr];
			}
		}

		return null;
	}

	
	/// <summary>
	/// SetBestCount walks these keys from KillCount to ActionCount by incrementing, so values must
	/// stay consecutive and a new last key must also become the loop's upper bound.
	/// </summary>
	public enum StatisticsKeys
	{
		KillCount = 0,
		InflictedDamage,
		ReceivedDamage,
		TotalHeal,
		ActionCount,
	}

	

	public class BattleResultStatistics
	{
		public int HeroId { get; set; }
		public int HeroCode { get; set; }
		public Dictionary<StatisticsKeys, int> statisticsData;
		public BattleResultStatistics()
		{
			// Every key starts at 0 so that SetIncreasingData's += and SetStatistics' reads of
			// ActionCount never miss a key.
			var data = new Dictionary<StatisticsKeys, int>();
			data.Add(StatisticsKeys.KillCount, 0);
			data.Add(StatisticsKeys.InflictedDamage, 0);
			data.Add(StatisticsKeys.ReceivedDamage, 0);
			data.Add(StatisticsKeys.TotalHeal, 0);
			data.Add(StatisticsKeys.ActionCount, 0);
			statisticsData = data;
		}

		public void SetIncreasingData(BattleResultStatistics statistics)
		{
			foreach(var temp in statistics.statisticsData)
			{
				statisticsData[temp.Key] += temp.Value;
			}
		}
	}

	Dictionary <string, BattleResultStatistics> leftTeamStatistics = new Dictionary<string, BattleResultStatistics>();
	Dictionary <string, BattleResultStatistics> rightTeamStatistics = new Dictionary<string, BattleResultStatistics>();

	/// <summary>
	/// For each key, keeps the highest per-hero value over both sides. For example, left kills 2
	/// and 5 with right kills 4 give a best of 5. Old maxima are not cleared here, so they survive
	/// until ClearStatistics. With no statistics on either side, no key is written.
	/// </summary>
	public void SetBestCount()
	{
		for (var key = StatisticsKeys.KillCount; key <= StatisticsKeys.ActionCount; key++)
		{
			foreach (var temp in leftTeamStatistics)
			{
				var count = temp.Value.statisticsData[key];
				if (bestStatisticsData.ContainsKey(key))
				{
					var bestValue = bestStatisticsData[key];
					if (count > bestValue)
					{
						bestStatisticsData[key] = count;
					}
				}
				else
				{
					bestStatisticsData[key] = count;
				}
			}
			foreach (var temp in rightTeamStatistics)
			{
				var count = temp.Value.statisticsData[key];
				if (bestStatisticsData.ContainsKey(key))
				{
					var bestValue = bestStatisticsData[key];
					if (count > bestValue)
					{
						bestStatisticsData[key] = count;
					}
				}
				else
				{
					bestStatisticsData[key] = count;
				}
			}
		}
		
	}

	Dictionary <StatisticsKeys, int> bestStatisticsData = new Dictionary<StatisticsKeys, int>();
	public int GetBestCount(StatisticsKeys key)
	{
		// Throws KeyNotFoundException when SetBestCount has added nothing for the key, for example
		// after ClearStatistics with no later statistics.
		var val = bestStatisticsData[key];
		return val;
	}
	#endregion

	#region 대전 결과

	int total_action_count = 0;
	public int GetTotalActionCount()
	{
		return total_action_count;
	}

	/// <summary>
	/// Only the default path reads rank and scores: old_point is stored as given, while Point goes
	/// through its clamping setter. A missing node throws a NullReferenceException. Each team's
	/// "order" is both its _id and its array slot, so it must be 0 to 2. Slots not named in this
	/// result keep earlier values.
	/// </summary>
	public void SetBattleOutputData(XmlNode resNode, string battlePath = "adv_pvp_battle")
	{
		XmlNode arena_node = resNode.SelectSingleNode( battlePath );

		if(battlePath == "adv_pvp_battle")
		{
			newRank = Convert.ToInt32(arena_node.Attributes["rank"].Value);
			old_point = Convert.ToInt32( arena_node.Attributes["old_pvp_score"].Value );
			Point = Convert.ToInt32( arena_node.Attributes["pvp_score"].Value );
		}
		
		XmlNode info = arena_node.SelectSingleNode("node_battle_start/init_stat");
		XmlNodeList teamList = info.SelectNodes("team");
		
		foreach(XmlNode team in teamList)
		{
			string side = team.Attributes["side"].Value;
			int order = Convert.ToInt32(team.Attributes["order"].Value);			
			
			TeamData.Team path_team = new TeamData.Team ();
			
			path_team._id = (uint)order;
			
			XmlNodeList heroList = team.SelectNodes("hero");
			foreach(XmlNode hero in heroList)
			{
				TeamData.Team.DpHero battleHero = new TeamData.Team.DpHero();
				battleHero._id = Convert.ToUInt32(hero.Attributes["hero_id"].Value);
				battleHero._code = Convert.ToUInt32(hero.Attributes["hero_code"].Value);
				battleHero._level = Convert.ToInt32(hero.Attributes["level"].Value);
				battleHero._clothesIndex = Convert.ToInt32(hero.Attributes["skin_code"].Value);
				
				// Only the literal "1" marks the leader; the attribute must exist or the access
				// throws.
				if (hero.Attributes["leader"].Value == "1")
				{
					path_team._leaderHeroId = battleHero._id;
				}
				
				path_team.AddDpHero(battleHero);
			}
			
			if (side == "left")
			{
				leftTeamArr[order] = path_team;
			}
			else
			{
				rightTeamArr[order] = path_team;
			}
		}

	}

	TeamData.Team[] leftTeamArr = new TeamData.Team[3];
	TeamData.Team[] rightTeamArr = new TeamData.Team[3];
	
	/// <summary>
	/// Any value other than "left" returns the right array; the live array is returned.
	/// </summary>
	public TeamData.Team[] GetBattleTeamArr(string team)
	{
		if (team == "left")
		{
			return leftTeamArr;
		}
		else
		{
			return rightTeamArr;
		}
	}
	
	/// <summary>
	/// Returns the first hero with this code on the given side, or null when no team holds it.
	/// </summary>
	public TeamData.Team.DpHero GetDpHero(string team, uint heroCode)
	{
		if (team == "left")
		{
			for (int i = 0; i < leftTeamArr.Length; i ++)
			{
				for (int j = 0; j < leftTeamArr[i]._dpHeroList.Count; j ++)
				{
					uint code = leftTeamArr[i]._dpHeroList[j]._code;
					if (code == heroCode)
					{
						return leftTeamArr[i]._dpHeroList[j];
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < rightTeamArr.Length; i ++)
			{
				for (int j = 0; j < rightTeamArr[i]._dpHeroList.Count; j ++)
				{
					uint code = rightTeamArr[i]._dpHeroList[j]._code;
					if (code == heroCode)
					{
						return rightTeamArr[i]._dpHeroList[j];
					}
				}
			}
		}

		return null;
	}

	
	BattlePlayer.Team battleMyTeam;
	public BattlePlayer.Team BattleMyTeam
	{
		get
		{
			return battleMyTeam;
		}

		set
		{
			battleMyTeam = value;
		}
	}

	BattlePlayer.Team battleWinTeam; 
	public BattlePlayer.Team BattleWinTeam
	{
		get
		{
			return battleWinTeam;
		}
		
		set
		{
			battleWinTeam = value;
		}
	}

	BattlePlayer.BattleType battleType = BattlePlayer.BattleType.AdvPvPBattle;
	public BattlePlayer.BattleType BattleType {
		get {
			return battleType;
		}
		set {
			battleType = value;
		}
	}

	#endregion

};
