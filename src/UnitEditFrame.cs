/*
 * Runs the expedition deployment page: Init builds the page with its formation editor, hero navi
 * list, leader-change popup and enemy unit view, wiring their callbacks back here, and Uninit
 * tears all of it down. Active picks a battle background from the expedition level, removes
 * deployed members with zero hp from the current team and shows the next stage's enemy team;
 * Deactive undoes that per-visit state. Placing heroes takes two clicks, held in _hero and
 * _cellHero: the first click, on a navi entry or a formation cell, picks a hero, and the second,
 * on a cell, adds, replaces or swaps through Swap. The fight button checks the team and sends a
 * battle-start request, whose response arrives as a game event and is passed to
 * _expeditionBattleStartHandler.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class UnitEditFrame
{
	/// <summary>
	/// Invoked with the response document when the ExpeditionBattleStartOutput event arrives while
	/// the page is active; if it is unset, the response is dropped.
	/// </summary>
	public delegate void ExpeditionBattleStartHandler(XmlDocument outputDoc);
	public ExpeditionBattleStartHandler _expeditionBattleStartHandler;
	
	/// <summary>
	/// Invoked when a message box opened by this page, either pause or the empty-team leader
	/// warning, closes with Button02.
	/// </summary>
	public delegate void ExpeditionBattleCancelHandler();
	public ExpeditionBattleCancelHandler _expeditionBattleCancelHandler;
	
	private bool _isActive = false;
	
	private GameObject _pageGo;
	private GameObject _mapGo;
	
	private GameObject _tooltipParentGo;
	
	private FormationEdit _formationEdit;
	
	private HeroNaviExpedition _heroNaviForExpedition;
	
	/// <summary>
	/// The hero picked by a first click and waiting for a target cell; null when nothing is picked.
	/// </summary>
	private HeroData.Hero _hero;
	/// <summary>
	/// Set only when the pick came from a formation cell, and null when it came from the navi list;
	/// Swap and CloseTooltipHandler branch on this.
	/// </summary>
	private FormationCell _cellHero;
	
	private PopupLeaderChange _popupLeaderChange;
	
	/// <summary>
	/// The stage after the last cleared one, set in Active and cleared in Deactive; the enemy info
	/// tooltip and the battle request read it.
	/// </summary>
	private ExpeditionStage _curStage = null;
	
	private UnitView _unitView;
	
	public void Init()
	{
		// Both registrations are keyed by this instance, which is how Uninit removes them.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
		// The page starts hidden and is shown only by Active.
		_pageGo = Util.AddUiPage(19, "UiPage/UI_Hero_Deploy_Expedition", true, true, true, true);
		_pageGo.SetActive(false);
		
		_tooltipParentGo = _pageGo.transform.Find("Anchor/tooltips").gameObject;
		_tooltipParentGo.SetActive(true);
		
		_formationEdit = new FormationEdit();
		// Clicks on formation cells come back through OnSelectHeroEdit.
		_formationEdit.Init(_pageGo.transform.Find("Anchor/EditView").gameObject, OnSelectHeroEdit, null, null);
		_formationEdit.ShowHp(true);
		
		_heroNaviForExpedition = new HeroNaviExpedition();
		_heroNaviForExpedition.Init(_pageGo.transform.Find("Anchor/HeroNavi_Expedition").gameObject, OnSelectHeroNavi);
		
		_popupLeaderChange = new PopupLeaderChange();
		_popupLeaderChange.Init(_pageGo.transform.Find("Anchor/Popup_LeaderChange_New").gameObject, ChangeLeaderHandler);
		
		_unitView = new UnitView();
		_unitView.Init(_pageGo.transform.Find("Anchor/UnitView_Monster").gameObject, null);
	}
	
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		
		_formationEdit.Uninit();
		_formationEdit = null;
		
		_heroNaviForExpedition.Uninit();
		_heroNaviForExpedition = null;
		
		_popupLeaderChange.Uninit();
		_popupLeaderChange = null;
		
		_unitView.Uninit();
		_unitView = null;
		
		_hero = null;
		_cellHero = null;
		_curStage = null;
		
		_tooltipParentGo = null;
		
		GameObject.Destroy(_pageGo);
		_pageGo = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Active()
	{
		_isActive = true;
		
		int bgId = 0;
		
		// Levels other than 1, 2 and 3 leave bgId at 0.
		if (GameData._expeditionData.Level == 1)
		{
			bgId = 1;
		}
		else if (GameData._expeditionData.Level == 2)
		{
			bgId = 6;
		}
		else if (GameData._expeditionData.Level == 3)
		{
			bgId = 3;
		}
		
		// The id is zero-padded to two digits, so bgId 6 loads BattleBg/BattleBg_06.
		string mapPath = string.Format("BattleBg/BattleBg_{0:00}", bgId);
		Pj1._battlePlayer.wantedBattleBg = bgId;
		
		_mapGo = Util.CreateGameObject(ResourcesBundle.Load(mapPath), null, false);
		
		Camera uiCamBase = Camera.main;
		
		_mapGo.transform.position = uiCamBase.transform.position;
		
		_pageGo.SetActive(true);
		
		// The target stage is the one after the last cleared: LastClearStage 4 gives stage id 5.
		_curStage = GameData._expeditionData.GetStageFromId(GameData._expeditionData.LastClearStage+1);
		// Members whose hp is exactly 0 are removed from the current team's deployment, but only
		// while that team has at least one deployed hero; this runs before the formation is drawn,
		// so the formation shows the pruned team.
		for (int i = 0; i < GameData._expeditionData.GetMembersCount(); i++)
		{
			HeroData.Hero heroData = GameData._expeditionData.GetMember(i);
			TeamData.Team team = GameData._expeditionData.GetCurTeam();
			if (team._dpHeroList.Count > 0)
			{
				if (heroData._hp == 0)
				{
					team.DeleteDpHero(heroData._id);
				}
			}
		}
		
		_formationEdit.Active(GameData._expeditionData.GetCurTeam(), FormationEdit.Type.Expedition);
		
		_heroNaviForExpedition.Active(false);
		_unitView.View(_curStage.Team, true);
		
		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_원정);
		CommonUi._topUiOfCampPage.ActiveScochStonePoint();
		// Deactive resets this offset to 0.
		CommonUi._layerOffset = 2;
	}
	
	/// <summary>
	/// Clears the pick and the stage, destroys the background created by Active and hides the page;
	/// the page and its sub-widgets stay alive for the next Active.
	/// </summary>
	public void Deactive()
	{
		_isActive = false;
		
		_hero = null;
		_cellHero = null;
		_curStage = null;
		
		if (_mapGo != null)
		{
			GameObject.Destroy(_mapGo);
		}
		_mapGo = null;
		
		_pageGo.SetActive(false);
		
		_unitView.Clear();
		
		_heroNaviForExpedition.Deactive();
		
		_popupLeaderChange.Deactive();
		
		CommonUi._layerOffset = 0;
		CommonUi.TooltipClear();
	}
	
	public void Update()
	{
		_heroNaviForExpedition.Update();
	}
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		// While the page is inactive every event is ignored; the method returns true only for
		// ExpeditionBattleStartOutput.
		if (IsActive() == false)
		{
			return false;
		}
		
		switch (gameEvent)
		{
		case Pj1.GameEvent.ExpeditionBattleStartOutput:
			RecieveExpeditionBattleStart(eventData as XmlDocument);
			return true;
		}
		
		return false;
	}
	
	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}
		
		// Buttons are told apart by their GameObject name.
		switch (uiObj.name)
		{
		case "Bn_Fight":
			StartExpeditionBattle();
			break;
			
		case "Bn_Leader_Change":
			// With no deployed hero the leader popup is not opened; message 32 is shown instead,
			// and its result goes to OnResultMsgBox.
			if (_formationEdit.GetCurTeam()._dpHeroList.Count == 0)
			{
				CommonUi._basicMsgBox.Activate(OnResultMsgBox, 32, null);
			}
			else
			{
				ChangeLeader();
			}
			break;
			
		case "Bn_Pause":
			// Closing this box with Button02 fires the cancel handler through OnResultMsgBox.
			CommonUi._basicMsgBox.Activate(OnResultMsgBox, 48, null, null, "ok");
			break;
			
		case "Bn_enemyInfo":
			{
				CommonUi._layerOffset = 2;
				CommonTooltip tooltip = new CommonTooltip();
				tooltip.Init(_tooltipParentGo, CommonUi._tooltipRightPos + new Vector3(0, 70, 0), true, false);
				tooltip.SetFrame(new CommonUnit(), _curStage.Team);
			}
			break;
			
		default :
			// Bn_OutRange cancels a pending pick from the navi list, but only when a hero is
			// picked and the navi still has a selection.
			if (_hero != null && uiObj.name == "Bn_OutRange" && _heroNaviForExpedition.GetSelectedHeroCode() != 0)
			{
				CommonUi.TooltipClear();
				CommonUi._layerOffset = 0;
				
				_heroNaviForExpedition.ClearSelection();
				_formationEdit.CanClickClear();
				_hero = null;
			}
			break;
		}
		
		// Every click on the active page is also forwarded to the formation editor and the leader
		// popup, whichever case above ran.
		_formationEdit.OnClick(uiObj);
		_popupLeaderChange.OnClick(uiObj);
	}
	
	/// <summary>
	/// Runs when a hero tooltip closes. A pick from a cell deselects that cell, a pick from the
	/// navi clears the navi selection, and both cases drop the pick and the clickable-cell marks.
	/// </summary>
	void CloseTooltipHandler(CommonTooltip tooltip)
	{
		if (_hero != null && _cellHero != null)
		{
			_formationEdit.CanClickClear();
			_hero = null;
			
			_cellHero.IsSelect = false;
			_cellHero = null;
		}
		else if (_hero != null)
		{
			_formationEdit.CanClickClear();
			_hero = null;
			
			if (_heroNaviForExpedition.GetSelectedHeroCode() != 0)
			{
				_heroNaviForExpedition.ClearSelection();
			}
		}
	}
	
	/// <summary>
	/// Receives the navi index, where -1 drops any pick. Otherwise, re-selecting the picked hero
	/// only clears the cell marks, and a pending cell pick is cancelled. In any other case the navi
	/// hero is loaded by code, cells are marked for 영웅추가 and the hero's tooltip opens.
	/// </summary>
	void OnSelectHeroNavi(int index)
	{
		// Any open tooltip is closed before the new selection is handled.
		CommonUi.TooltipClear();
		
		if (index != -1)
		{
			if (_hero != null && _hero._code == _heroNaviForExpedition.GetSelectedHeroCode())
			{
				_formationEdit.CanClickClear();
			}
			else if (_cellHero != null)
			{
				_heroNaviForExpedition.ClearSelection();
				
				_cellHero.IsSelect = false;
				_cellHero = null;
				
				_formationEdit.CanClickClear();
			
			}
			else if (_heroNaviForExpedition.GetSelectedHeroCode() != 0)
			{
				_hero = GameData._heroData.GetHeroDataFromCode(_heroNaviForExpedition.GetSelectedHeroCode());
				_formationEdit.CanClick(FormationCell.Click.영웅추가);
				
				CommonUi._layerOffset = 2;
				CommonTooltip tooltip = new CommonTooltip();
				tooltip._onCloseHandler = CloseTooltipHandler;
				tooltip.Init(_tooltipParentGo, CommonUi._tooltipRightPos + new Vector3(0, 70, 0), true, false);
				tooltip.SetFrameHeroInfo(new CommonHeroInfo(), _hero, true);
			}
		}
		else
		{
			if (_hero != null)
			{
				_formationEdit.CanClickClear();
				_hero = null;
			}
		}
	}
	
	/// <summary>
	/// A cell click has three outcomes. A cell marked 영웅빼기 sends its hero back to the navi list. A
	/// click while a hero is picked completes the move through Swap. Otherwise the cell's hero
	/// becomes the pick.
	/// </summary>
	void OnSelectHeroEdit(FormationCell heroCell)
	{
		if (heroCell.CanClick == FormationCell.Click.영웅빼기)
		{
			// The list is copied, so the navi changes only through InsertHero or UpdateHeroList.
			List<uint> tempList = new List<uint>();
			tempList.InsertRange(0, _heroNaviForExpedition._heroNaviScrollList._heroCodeList);
			
			int aliveIndex = -1;
			
			// Finds the first listed member with hp at or below 0, and the returned hero goes just
			// before it, so [A hp 50, B hp 0] becomes [A, X, B]; when no such member exists,
			// InsertHero decides the place.
			for (int i = 0; i < tempList.Count; i++)
			{
				HeroData.Hero h = GameData._expeditionData.GetMemberFromCode(tempList[i]);
				if (h._hp <= 0)
				{
					aliveIndex = i;
					break;
				}
			}
			
			if (aliveIndex == -1)
			{
				_heroNaviForExpedition.InsertHero(heroCell.Hero._code);
			}
			else
			{
				tempList.Insert(aliveIndex, heroCell.Hero._code);
				_heroNaviForExpedition.UpdateHeroList(tempList);
			}
			
			// The hero leaves the team's deployment, and the editor is redrawn from the team.
			_formationEdit.GetCurTeam().DeleteDpHero(heroCell.Hero._id);
			heroCell.Hero = null;
			
			_cellHero = null;
			_hero = null;
			_formationEdit.CanClickClear();
			
			_formationEdit.Active(_formationEdit.GetCurTeam(), FormationEdit.Type.Expedition);
			
			CommonUi.TooltipClear();
		}
		else if (_hero != null)
		{
			Swap(heroCell);
			_formationEdit.Active(GameData._expeditionData.GetCurTeam(), FormationEdit.Type.Expedition);
			
			_formationEdit.CanClickClear();
			_hero = null;
			
			if (_cellHero != null)
			{
				_cellHero.IsSelect = false;
				_cellHero = null;
			}
			
			CommonUi.TooltipClear();
		}
		else
		{
			// First click on a cell: remember the cell and its hero, mark cells for 위치변경 and show
			// the hero's tooltip.
			_cellHero = heroCell;
			_hero = heroCell.Hero;
			_formationEdit.CanClick(FormationCell.Click.위치변경);
			
			CommonUi._layerOffset = 2;
			CommonTooltip tooltip = new CommonTooltip();
			tooltip._onCloseHandler = CloseTooltipHandler;
			tooltip.Init(_tooltipParentGo, CommonUi._tooltipRightPos + new Vector3(0, 70, 0), true, false);
			tooltip.SetFrameHeroInfo(new CommonHeroInfo(), _hero, true);
		}
	}
	
	/// <summary>
	/// Completes a move of the picked hero onto cellHero, where target is the hero already in that
	/// cell, or null. A pick from the navi onto an occupied cell replaces target in place. A pick
	/// from another cell exchanges the two positions. A move onto an empty cell adds the hero at
	/// that cell's position.
	/// </summary>
	void Swap(FormationCell cellHero)
	{
		HeroData.Hero select = GameData._expeditionData.GetMemberFromCode(_hero._code);
		HeroData.Hero target = null;
		if (cellHero.Hero != null)
		{
			target = GameData._expeditionData.GetMemberFromCode(cellHero.Hero._code);
		}
		
		TeamData.Team team = _formationEdit.GetCurTeam();
		BtPos pos = new BtPos();
		if (target != null)
		{
			TeamData.Team.DpHero sd = team.GetDpHero(select._id);
			TeamData.Team.DpHero td = team.GetDpHero(target._id);
			
			if (_cellHero == null)
			{
				// When the replaced hero led the team, leadership passes to the incoming hero.
				if (team._leaderHeroId == td._id)
				{
					team._leaderHeroId = select._id;
				}
				
				team.AddDpHero(select._id, select._code, select._clothesIndex, td._pos);
				team.DeleteDpHero(td._id);
			}
			else
			{
				// After these copies sd holds the target's entry and td holds the picked hero's.
				// The first call therefore puts the target at the picked hero's old position, and
				// the second puts the picked hero at the target's: picked at P1 and target at P2
				// end as target at P1 and picked at P2.
				TeamData.Team.DpHero tempSd = sd.Copy();
				sd = td.Copy();
				td = tempSd.Copy();
				
				team.AddDpHero(sd._id, sd._code, sd._clothesIndex, td._pos);
				team.AddDpHero(td._id, td._code, td._clothesIndex, sd._pos);
			}
		}
		else
		{
			pos = _formationEdit.GetCellPos(cellHero);
			team.AddDpHero(select._id, select._code, select._clothesIndex, pos);
			// The first hero deployed onto an empty team gets the leader mark shown.
			if(team._dpHeroList.Count == 1)
			{
				_formationEdit.ViewLeader();
			}
		}
		
		// Cell views are updated directly; the source cell, if any, now shows target, which is
		// null when the destination was empty.
		cellHero.Hero = select;
		if (_cellHero != null)
		{
			_cellHero.Hero = target;
			_cellHero = null;
		}
		else
		{
			// For a pick from the navi, the picked hero leaves the list, and a displaced target
			// rejoins it before the first member with hp at or below 0, or at the end.
			List<uint> tempList = new List<uint>();
			tempList.InsertRange(0, _heroNaviForExpedition._heroNaviScrollList._heroCodeList);
			
			if (target != null)
			{
				int aliveIndex = -1;
				
				for (int i = 0; i < tempList.Count; i++)
				{
					HeroData.Hero h = GameData._expeditionData.GetMemberFromCode(tempList[i]);
					if (h._hp <= 0)
					{
						aliveIndex = i;
						break;
					}
				}
				
				if (aliveIndex == -1)
				{
					tempList.Add(target._code);
				}
				else
				{
					tempList.Insert(aliveIndex, target._code);
				}
			}
			
			tempList.Remove(select._code);
			_heroNaviForExpedition.UpdateHeroList(tempList);
		}
	}
	
	void StartExpeditionBattle()
	{
		TeamData.Team team = _formationEdit.GetCurTeam();
		
		// isGhost stays true only when every deployed hero's db_hero class is 4.
		bool isGhost = true;
		foreach(TeamData.Team.DpHero dpHero in team._dpHeroList)
		{
			if(TableData.GetInt("db_hero", dpHero._code.ToString(), "class") != 4)
			{
				isGhost = false;
				break;
			}
		}
		
		// The checks run in order: an empty team shows message 47, an all-class-4 team shows 59,
		// and only otherwise is the request sent.
		if (team._dpHeroList.Count == 0)
		{
			CommonUi._basicMsgBox.Activate(null, 47, null);
		}
		else if(isGhost == true)
		{
			CommonUi._basicMsgBox.Activate(null, 59, null);
		}
		else
		{	
			RequestExpeditionBattleStart();
		}
	}
	
	void RequestExpeditionBattleStart()
	{
		// The edited team is saved to the expedition data before the request goes out.
		GameData._expeditionData.SetCurTeam(_formationEdit.GetCurTeam());
		
		Pj1.RequestWww("expedition_battle_start", Protocol.ExpeditionBattleStart.MakeInput(_curStage.Id, _formationEdit.GetCurTeam()), true);
		// The stage id is kept on ExpeditionBattleEnd as well.
		Protocol.ExpeditionBattleEnd.StageId = _curStage.Id;
	}
	
	void RecieveExpeditionBattleStart(XmlDocument outputDoc)
	{
		if (_expeditionBattleStartHandler != null)
		{
			_expeditionBattleStartHandler(outputDoc);
		}
	}
	
	void ChangeLeader()
	{
		_popupLeaderChange.Active(_formationEdit.GetCurTeam());
	}
	
	/// <summary>
	/// Receives the id chosen in the leader popup, sets it as leader and redraws the formation.
	/// </summary>
	void ChangeLeaderHandler(uint id)
	{
		TeamData.Team team = _formationEdit.GetCurTeam();
		team._leaderHeroId = id;
		
		_formationEdit.Active(team, FormationEdit.Type.Expedition);
	}
	
	void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		// Only Button02 acts here; other buttons do nothing in this handler.
		if (button == BasicMsgBox.Button.Button02)
		{
			_expeditionBattleCancelHandler();
		}
	}
}
