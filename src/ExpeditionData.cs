/*
 * Holds the client-side state of one expedition run: its Start and Finish flags, the refresh and
 * season timers, the selected heroes, the draft team, the ordered stage list and each hero's
 * starting HP, MP and SP. The flags feed IsPlaying, CanPlay and the cached flag that IsPlay reads,
 * and the timers are checked against the current UTC Unix time. Members are added with no
 * duplicate _id, and stages with no duplicate Id. ApplyHeroDefaultData copies the stored starting
 * values onto matching members. ExpeditionEnd clears the run's id, level, stages, members and
 * team, but leaves Start and the timers as they are.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class ExpeditionData {
	/// <summary>
	/// Raw XML prize node; ExpeditionEnd sets it back to null.
	/// </summary>
	public XmlNode BattlePrize	{ get; set; }
	public bool        _stageStart;

	/// <summary>
	/// A cached value: it is rewritten on every read of IsPlaying and cleared by ExpeditionEnd, and
	/// IsPlay reads it directly.
	/// </summary>
	private bool        _isPlaying;
	private bool        _start;
	private bool        _finish;
	private int         _id;
	private int			_level;
	private int			_lastClearStage;
	private int         _nextRefreshTime;
	private int         _startedPalyTime;
	private long        _nextSeasonTime;

	private TeamData.Team    _curTeam;

	private List<HeroData.Hero>             _selectedHeroList;
	private List<HeroDefaultData>           _heroDefaultDataList;
	private List<ExpeditionStage>           _expeditionStageList;
	
	private Dictionary<Episode.난이도, int> _reqLevel;
	private Dictionary<int, int>            _memberCountMax;

	public ExpeditionData()
	{
		_curTeam = new TeamData.Team();

		_selectedHeroList    = new List<HeroData.Hero>();
		_heroDefaultDataList = new List<HeroDefaultData>();
		_expeditionStageList = new List<ExpeditionStage>();

		// Required hero level for each difficulty: 25, 35 and 45 for the three 난이도 values, looked
		// up by GetReqLevel.
		_reqLevel = new Dictionary<Episode.난이도, int>() { {Episode.난이도.보통,     25},
															{Episode.난이도.어려움,    35},
															{Episode.난이도.매우어려움, 45} };

		// Maximum member count by expedition level: level 1 allows 10, level 2 allows 15 and level
		// 3 allows 20.
		_memberCountMax = new Dictionary<int, int>() { { 1, 10 },
												       { 2, 15 },
													   { 3, 20 } };
	}

	public void ExpeditionEnd()
	{
		// Finish is set only for a run that had started, so ending before Start leaves both flags
		// false and CanPlay still returns true.
		if (_start) {
			_finish = true;
		}
		_isPlaying    = false;
		_id           = 0;
		_level        = 0;
		_lastClearStage = 0;
		BattlePrize = null;

		// A new team replaces the old reference rather than clearing it, so a team handed out
		// earlier by GetCurTeam is not modified here.
		_curTeam = new TeamData.Team();

		_selectedHeroList.Clear();
		_expeditionStageList.Clear();
		_heroDefaultDataList.Clear();
	}

	public int Id
	{
		get { return _id;    }
		set { _id = value; }
	}

	public int Level
	{
		get { return _level;    }
		set { _level = value; }
	}

	public int LastClearStage
	{
		get { return _lastClearStage; }
		set { _lastClearStage = value; }
	}

	public int NextRefreshTime
	{
		get { return _nextRefreshTime; }
		set { _nextRefreshTime = value; }
	}

	public long NextSeasonTime
	{
		get { return _nextSeasonTime; }
		set { _nextSeasonTime = value; }
	}

	public int StartedPlayTime
	{
		get { return _startedPalyTime; }
		set { _startedPalyTime = value; }
	}

	public bool IsPlaying
	{
		get {
			// Derived from Start and Finish on every read, and the result is also stored in
			// _isPlaying for IsPlay.
			_isPlaying = Start && !Finish;
            return _isPlaying;
		}
	}

	public bool Start
	{
		get { return _start;    }
		set { _start = value; }
	}

	public bool Finish
	{
		get { return _finish;    }
		set { _finish = value; }
	}

    public bool IsPlay(int level)
    {
        bool isPlay = false;
        // Uses the cached _isPlaying, so the answer reflects the last IsPlaying read or
        // ExpeditionEnd rather than the current Start and Finish values; the level must also match
        // Level.
        if (_isPlaying && level == _level) {
            isPlay = true;
        }
        return isPlay;
    }

	public bool CanPlay()
	{
		bool canPlay = false;
		// && binds tighter than ||, so this is true when the run never started or has not finished
		// yet; only a finished run has to wait for the refresh time.
		if (!_start || _start && !_finish) {
			canPlay = true;
		} else {
			// Example: with _nextRefreshTime at 5000, a now of 5000 still blocks play and 5001
			// allows it.
			long now = Util.GetUnixTimestampUtcNow(true);
			canPlay = now > _nextRefreshTime;
		}
		return canPlay;
	}

    public bool CanContinueToPlay()
    {
        bool canContinue = false;
        // True when at least one member has HP above zero and its "class" column in the db_hero
        // table is not 4; an empty member list gives false.
        if (GetMembersCount() > 0) {
            for (int i = 0; i < _selectedHeroList.Count; ++i) {
                if (_selectedHeroList[i]._hp > 0 && TableData.GetInt("db_hero", _selectedHeroList[i]._code.ToString(), "class") != 4) {
                    canContinue = true;
                    break;
                }
            }
        }
        return canContinue;
    }

	public bool CompleteExpedition()
	{
		// Relies on stage order: the last stage added counts as the final one, and the run is
		// complete when that stage's Id equals LastClearStage.
		bool complete = _expeditionStageList[GetStageCount() - 1].Id == _lastClearStage;

		return complete;
	}

	public bool GameOverExpedition()
	{
		bool gameOver = true;

		// Checks the hero's own _classType instead of the table: any member with nonzero HP and a
		// class other than 4 keeps the run alive, and an empty list counts as game over.
		for (int i = 0; i < _selectedHeroList.Count; ++i) {
			if (_selectedHeroList[i]._hp != 0 && _selectedHeroList[i]._classType != 4) {
				gameOver = false;
			}
		}

		return gameOver;
	}

	public bool IsNextSeason()
	{
		bool isNextSeason = false;
		// Example: with NextSeasonTime at 1000 and now also 1000, the remaining time is 0, which
		// already counts as the next season.
		long seasonRemainTime = _nextSeasonTime - Util.GetUnixTimestampUtcNow(true);

		if (seasonRemainTime <= 0L) {
			isNextSeason = true;
		}

		return isNextSeason;
	}

	public int MembersMax
	{
		get {
            // A missing level goes to Util.Assert; if execution continues, the dictionary indexer
            // below throws KeyNotFoundException.
            if (!_memberCountMax.ContainsKey(_level)) {
                Util.Assert(false, string.Format("Expedition Max member count data not found ( key {0} )", _level));
            }

            return _memberCountMax[_level];
		}
	}

    public int GetMembersMax(int level)
    {
        // No assert here, so an unknown level throws KeyNotFoundException straight away.
        return _memberCountMax[level];
    }

	public bool IsMember(HeroData.Hero hero)
	{
		bool isMember = false;

		for (int i = 0; i < _selectedHeroList.Count; ++i) {
			// Membership is matched by _id, not by reference, so two Hero objects with the same id
			// count as one member.
			if (_selectedHeroList[i]._id == hero._id) {
				isMember = true;
				break;
			}
		}

		return isMember;
	}

	public void AddMember(HeroData.Hero hero)
	{
		if (IsMember(hero) == false) {
			_selectedHeroList.Add(hero);
		}
	}

	public List<HeroData.Hero> GetMembersList()
	{
		// Returns the live list, so any change the caller makes alters the member set directly.
		return _selectedHeroList;
	}

	public int GetMembersCount()
	{
		return _selectedHeroList.Count;
	}

	public HeroData.Hero GetMember(int index)
	{
		HeroData.Hero hero = null;

		if (index >= 0 && index < _selectedHeroList.Count) {
			hero = _selectedHeroList[index];
		}

		return hero;
	}

	public HeroData.Hero GetMemberFromId(uint heroId)
	{
		HeroData.Hero hero = null;

		for (int i = 0; i < _selectedHeroList.Count; ++i) {
			if (_selectedHeroList[i]._id == heroId) {
				hero = _selectedHeroList[i];
				break;
			}
		}

		return hero;
	}

	public HeroData.Hero GetMemberFromCode(uint heroCode)
	{
		HeroData.Hero hero = null;

		for (int i = 0; i < _selectedHeroList.Count; ++i) {
			if (_selectedHeroList[i]._code == heroCode) {
				hero = _selectedHeroList[i];
				break;
			}
		}

		return hero;
	}

	public void GetMemberIdList(out List<int> list)
	{
		// Builds a new list on each call and casts each member's _id to int.
		list = new List<int>();

		for (int i = 0; i < _selectedHeroList.Count; ++i) {
			list.Add((int)_selectedHeroList[i]._id);
		}
	}

	public void DelMember(int index)
	{
		if (index >= 0 && index < _selectedHeroList.Count) {
			_selectedHeroList.RemoveAt(index);
		}
	}

	public void ClearMember()
	{
		_selectedHeroList.Clear();
	}

	public void DraftPick(HeroData.Hero hero, BtPos pos)
	{
		// Copies the hero's id, code and level at call time into a new draft entry placed at pos,
		// then adds that entry to the current team.
		TeamData.Team.DpHero dp = new TeamData.Team.DpHero();
		dp._id    = hero._id;
		dp._code  = hero._code;
		dp._level = hero._level;
		dp._pos   = pos;
		_curTeam.AddDpHero(dp);
	}

    public void ChangeLeader(uint heroId)
    {
        var dpHero = _curTeam.GetDpHero(heroId);
        // The leader changes only when the id belongs to a hero already drafted into the current
        // team; otherwise the call does nothing.
        if (dpHero != null) {
            _curTeam._leaderHeroId = heroId;
        }
    }

	public void SetCurTeam(TeamData.Team team)
	{
		_curTeam = team;
	}

	public TeamData.Team GetCurTeam()
	{
		return _curTeam;
	}

	public int GetReqLevel(Episode.난이도 difficult)
	{
		if (_reqLevel.ContainsKey(difficult) == false) {
			Util.Assert(false, "Not found expedition reqLevel key");
		}
		return _reqLevel[difficult];
	}

	public void ClearStageInfo()
	{
		_expeditionStageList.Clear();
	}

	public void AddStage(ExpeditionStage stage)
	{
		// Stages are kept unique by Id and stored in insertion order, which CompleteExpedition
		// depends on.
		if (!IsAddedStage(stage.Id)) {
			_expeditionStageList.Add(stage);
		}
	}

	public bool IsAddedStage(int id)
	{
		bool isAdded = false;

		for (int i = 0; i < _expeditionStageList.Count; ++i) {
			if (id == _expeditionStageList[i].Id) {
				isAdded = true;
				break;
			}
		}

		return isAdded;
	}

	public int GetStageCount()
	{
		return _expeditionStageList.Count;
	}

	public ExpeditionStage GetStageFromId(int stageId)
	{
		for (int i = 0; i < _expeditionStageList.Count; ++i) {
			if (_expeditionStageList[i].Id == stageId) {
				return _expeditionStageList[i];
			}
		}

		return null;
	}

	public ExpeditionStage GetStageFromIndex(int stageIndex)
	{
		if (stageIndex >= 0 && stageIndex < _expeditionStageList.Count) {
			return _expeditionStageList[stageIndex];
		}

		return null;
	}

	public void SetHeroDefaultData(HeroDefaultData data)
	{
		// Appends without checking for an existing entry with the same Id; ApplyHeroDefaultData
		// walks the list in order, so a later duplicate overwrites an earlier one.
		_heroDefaultDataList.Add(data);
	}
	
	public void ApplyHeroDefaultData()
	{
		// Each entry is applied to the member with the same id, so the members must already be
		// added before this runs.
		for (int i = 0; i < _heroDefaultDataList.Count; ++i) {
			HeroData.Hero hero = GetMemberFromId(_heroDefaultDataList[i].Id);

			hero._hp = _heroDefaultDataList[i].Hp;
			hero._mp = _heroDefaultDataList[i].Mp;
			hero._sp = _heroDefaultDataList[i].Sp;
		}
	}

	public HeroDefaultData GetHeroDefaultData(int index)
	{
		if (index >= 0 && index < _heroDefaultDataList.Count) {
			return _heroDefaultDataList[index];
		}

		return null;
	}

	public HeroDefaultData GetHeroDefaultDataFromId(uint heroId)
	{
		for (int i = 0; i < _heroDefaultDataList.Count; ++i) {
			if (_heroDefaultDataList[i].Id == heroId) {
				return _heroDefaultDataList[i];
			}
		}

		return null;
	}

	public int GetHeroDefaultDataCount()
	{
		return _heroDefaultDataList.Count;
	}

	public void ClearHeroDefaultData()
	{
		_heroDefaultDataList.Clear();
	}

	/// <summary>
	/// Starting values for one hero, matched by Id; until they are set, HP is -1, MP is 100 and SP
	/// is 0.
	/// </summary>
	public class HeroDefaultData
	{
		private int _hp = -1;
		private int _mp = 100;
		private int _sp;

		public HeroDefaultData()
		{

		}

		public uint Id
		{
			get;
			set;
		}

		public int Hp
		{
			get { return _hp;   }
			set { _hp = value; }
		}

		public int Mp
		{
			get { return _mp;   }
			set { _mp = value; }
		}

		public int Sp
		{
			get { return _sp;   }
			set { _sp = value; }
		}
	}
}
