/*
 * Drives the camp formation screen. Activate copies every team into _teamDataForRevert, opens
 * FormationEdit with a hero navigation list, and routes clicks to the edit view and two
 * leader-change popups. Heroes move between the list and formation cells through
 * OnSelectHeroInNavi, OnSelectHeroInEdit and Swap, which share the _hero and _cellHero selection
 * fields. Cancel restores teams from the copy, while Save sends team_edit only when a team differs
 * from it. Deactivate ends by calling Uninit, and Activate calls Init whenever _isInit is false.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitEditPage : BasePage
{
	private GameObject _pageGo;

	private GameObject _btn_UnitEdit;
	private GameObject _btn_UnitSave;
	private GameObject _btn_LeaderChange;
	private GameObject _btn_EditCancel;
	private GameObject _btn_SelectCancel;

	private GameObject _leaderGo;
	private Leader _leader;

	private FormationEdit _formationEdit;

	/// <summary>
	/// Opened from a formation cell in leader-change mode with the old and new leader.
	/// _popupLeaderChange2 is opened from the Bn_Leader_Change button instead, and both report to
	/// ChangeLeaderHandler.
	/// </summary>
	private LeaderChange _popupLeaderChange;
	private PopupLeaderChange _popupLeaderChange2;

	private HeroNaviPage _heroNaviPage;

	/// <summary>
	/// Hero currently picked, either from the navigation list or from a formation cell. It is null
	/// when nothing is picked.
	/// </summary>
	private HeroData.Hero _hero;
	/// <summary>
	/// Formation cell the picked hero came from. It is null for a list pick, and Swap uses that
	/// difference to choose between replacing and exchanging.
	/// </summary>
	private FormationCell _cellHero;

	/// <summary>
	/// Per-team copies taken on Activate. Cancel rebuilds GameData from them, and Save compares by
	/// index against them. RecieveAddTeam appends to them so indexes stay aligned with GameData's
	/// team list.
	/// </summary>
	private List<TeamData.Team> _teamDataForRevert;
	/// <summary>
	/// Set by OnResultMsgBox when gold is short. Update opens the gold-purchase box on the next
	/// frame and clears the flag.
	/// </summary>
	private bool _activateGoldBuyPopup = false;

	/// <summary>
	/// Switches the edit view to a team, writes its 1-based number into the label, and reloads the
	/// list with filter "0". For example, index 2 shows 3.
	/// </summary>
	public void SetUnitIndex(int unitIndex)
	{
		_formationEdit.SetUnitView(unitIndex);
		_pageGo.transform.Find("Anchor/Frame/Label_Unit").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_filter_team", "text"), _formationEdit.GetSelectTeamIndex() + 1);

		ResetHeroList("0");
	}

	public override string GetPageName()
	{
		return "UnitEditPage";
	}

	public override void Init()
	{
		base.Init();

		_pageGo = Util.AddUiPage(14, "UiPage/UI_Camp_HeroDeployPage", true, true, true, true);
		_pageGo.SetActive(false);

		_btn_UnitEdit = _pageGo.transform.Find("Anchor/Bn_EditMenu/Bn_Unit_Edit").gameObject;
		_btn_UnitSave = _pageGo.transform.Find("Anchor/Bn_EditMenu/Bn_Unit_Save").gameObject;
		_btn_LeaderChange = _pageGo.transform.Find("Anchor/Bn_EditMenu/Bn_Leader_Change").gameObject;
		_btn_EditCancel = _pageGo.transform.Find("Anchor/Bn_EditMenu/Bn_Edit_Cancel").gameObject;
		_btn_SelectCancel = _pageGo.transform.Find("Anchor/Bn_EditMenu/Bn_Select_Cancel").gameObject;

		_leaderGo = _pageGo.transform.Find("Anchor/Leader").gameObject;
		_leader = new Leader();
		_leader.Init(_pageGo.transform.Find("Anchor/Leader").gameObject);

		_formationEdit = new FormationEdit();
		// The edit view is given this page's Leader.View, so the page's leader display follows
		// changes made inside the edit view.
		_formationEdit.Init(_pageGo.transform.Find("Anchor/EditView").gameObject, OnSelectHeroInEdit, ShowMenu, _leader.View);

		_popupLeaderChange = new LeaderChange();
		_popupLeaderChange.Init(_pageGo.transform.Find("Anchor/Popup_LeaderChange").gameObject, ChangeLeaderHandler);

		_popupLeaderChange2 = new PopupLeaderChange();
		_popupLeaderChange2.Init(_pageGo.transform.Find("Anchor/Popup_LeaderChange_New").gameObject, ChangeLeaderHandler);

		_heroNaviPage = new HeroNaviPage();
		_heroNaviPage.Init(OnSelectHeroInNavi, UiUtil.LayerName.UI_1_0);
		NGUITools.SetLayer(_heroNaviPage._pageGo, 19);
	}

	/// <summary>
	/// The _isInit guard keeps Uninit from releasing members that Init never created.
	/// </summary>
	public override void Uninit()
	{
		if (_isInit == false)
		{
			return;
		}

		base.Uninit();

		_teamDataForRevert = null;

		_hero = null;
		if (_cellHero != null)
		{
			_cellHero.Uninit();
		}
		_cellHero = null;

		_btn_UnitEdit = null;
		_btn_UnitSave = null;
		_btn_LeaderChange = null;
		_btn_EditCancel = null;
		_btn_SelectCancel = null;

		_formationEdit.Uninit();
		_formationEdit = null;

		_popupLeaderChange.Uninit();
		_popupLeaderChange = null;

		_popupLeaderChange2.Uninit();
		_popupLeaderChange2 = null;

		_heroNaviPage.Uninit();
		_heroNaviPage = null;

		Object.Destroy(_pageGo);
		_pageGo = null;
	}

	public override void Activate()
	{
		if (_isInit == false)
		{
			Init();
		}

		base.Activate();

		// teamData 복사
		_teamDataForRevert = new List<TeamData.Team>();
		for (var i = 0; i < GameData._teamData._teamList.Count; ++i)
		{
			TeamData.Team tempTeam = new TeamData.Team();
			TeamData.Team.Copy(GameData._teamData._teamList[i], tempTeam);
			_teamDataForRevert.Add(tempTeam);
		}

		// 편성 활성화
		Edit();

		// The add-team button is shown only while there are fewer than five teams.
		_pageGo.transform.Find("Anchor/Frame/Bn_Add_Unit").gameObject.SetActive(GameData._teamData._teamList.Count < 5);

		_pageGo.SetActive(true);

		_pageGo.transform.Find("Anchor/Frame/Label_Unit").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_filter_team", "text"), _formationEdit.GetSelectTeamIndex() + 1);

		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_진형);
		CommonUi._topUiOfCampPage.SetPlusHandler(PlusHandler);

		// 튜토리얼
		if (Pj1._tutorialMgr != null && MapUtil.lastClearMapId == "1031" && TutorialGlobalData._outGame_Tutorial_Server_Step == 5)
		{
			// Skipped when team 0 already holds five heroes, or as many heroes as the regular hero
			// list has.
			if (GameData._teamData._teamList[0]._dpHeroList.Count < 5 && GameData._teamData._teamList[0]._dpHeroList.Count < GameData._heroData._regularHeroDataList.Count)
			{
				for (var i = 0; i < GameData._heroData._regularHeroDataList.Count; ++i)
				{
					var listing = GameData._heroData._regularHeroDataList[i];
					if (listing.GetUnit() == -1)
					{
						var heroItem = _heroNaviPage._heroNaviScrollList.GetItem(listing._code);
						if (heroItem != null && heroItem._go != null)
						{
							TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", heroItem._go);
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Children are deactivated and the selection is dropped before Uninit, which runs last and
	/// destroys the page object.
	/// </summary>
	public override void Deactivate()
	{
		base.Deactivate();

		_hero = null;
		_cellHero = null;
		_formationEdit.Deactive();
		_heroNaviPage.Deactivate();

		_popupLeaderChange.Deactive();
		_popupLeaderChange2.Deactive();

		_pageGo.SetActive(false);

		CommonUi._topUiOfCampPage.Deactive();
		CommonUi._topUiOfCampPage.SetPlusHandler(null);
		CommonUi.TooltipClear();

		Uninit();
	}

	public override void Update()
	{
		if (IsActive() == false)
		{
			return;
		}

		base.Update();
		_heroNaviPage.Update();

		if (_activateGoldBuyPopup == true) // Deactivate에서 다른 페이지로 넘어갈 수 없어서 Update에서하고 위치 바꿈
		{
			_activateGoldBuyPopup = false;
			CommonUi._basicMsgBox.Activate(OnResultMsgBox, 75, null, null, "BuyGold");
		}
	}

	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (IsActive() == false)
		{
			return false;
		}

		switch (gameEvent)
		{
		// Server reply to team_add. RecieveAddTeam extends the copy, and the add button is
		// rechecked against the new team count.
		case Pj1.GameEvent.TeamAddOutput:
			RecieveAddTeam();
			_pageGo.transform.Find("Anchor/Frame/Bn_Add_Unit").gameObject.SetActive(GameData._teamData._teamList.Count < 5);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Named buttons are handled first. Only Bn_Close returns early, so every other click also
	/// reaches the edit view and both popups.
	/// </summary>
	public override void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}

		switch (uiObj.name)
		{
		case "Bn_Close":
			Close();
			return;
		case "Bn_Right":
			// Switching teams is blocked while a hero is being placed, but the label refresh and
			// filter reset still run.
			if (_formationEdit._isEditing == false)
			{
				_formationEdit.UnitViewRight();
			}

			_pageGo.transform.Find("Anchor/Frame/Label_Unit").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_filter_team", "text"), _formationEdit.GetSelectTeamIndex() + 1);
			_heroNaviPage.SetFilterId("0");
			break;
		case "Bn_Left":
			if (_formationEdit._isEditing == false)
			{
				_formationEdit.UnitViewLeft();
			}

			_pageGo.transform.Find("Anchor/Frame/Label_Unit").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_filter_team", "text"), _formationEdit.GetSelectTeamIndex() + 1);
			_heroNaviPage.SetFilterId("0");
			break;
		case "Bn_Add_Unit":
			AddTeam();
			break;
		case "Bn_Unit_Edit":
			Edit();
			break;
		case "Bn_Unit_Save":
			Save();
			break;
		case "Bn_Leader_Change":
			// A team with no deployed heroes has no leader to change, so a message box is shown
			// instead.
			if (_formationEdit.GetCurTeam()._dpHeroList.Count == 0)
			{
				// 리더 정해지지 않음 메세지.
				CommonUi._basicMsgBox.Activate(OnResultMsgBox, 32);
			}
			else
			{
				ChangeLeader();
			}
			break;
		case "Bn_Edit_Cancel":
		case "Bn_Select_Cancel":
			Cancel();
			break;
		case "Bn_Unit_Add":
			if (!_formationEdit._isEditing) // 편성 수정 중일 경우는 막음
			{
				AddTeam();
			}
			break;
		case "Bn_Delete":
			break;
		case "Bn_Help":
			CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.부대관리);
			break;
		default:
			// Bn_OutRange cancels a pending list pick, and only when a list hero is actually
			// selected.
			if (_hero != null && uiObj.name == "Bn_OutRange" && _heroNaviPage.GetSelectionHeroCode() != 0)
			{
				CommonUi.TooltipClear();
				_heroNaviPage.ClearSelection();
				_formationEdit.CanClickClear();
				_hero = null;
			}
			break;
		}

		_formationEdit.OnClick(uiObj);
		_popupLeaderChange.OnClick(uiObj);
		_popupLeaderChange2.OnClick(uiObj);
	}

	/// <summary>
	/// Leaves only when Save succeeds. If team 0 is empty, Save shows a message and the page stays
	/// open. Deactivate runs only when UiUtil.PreviousPage is set, but SetNextPage runs either way.
	/// </summary>
	public override void Close()
	{
		base.Close();

		if (Save())
		{
			if (UiUtil.PreviousPage != null)
			{
				Deactivate();
			}
			SetNextPage("CampMainPage");
		}
	}

	/// <summary>
	/// Leader change and the left/right arrows show only while the edit view is active and not
	/// placing a hero. The add button additionally needs the tutorial shop flag and fewer than five
	/// teams, and is hidden otherwise.
	/// </summary>
	public void ShowMenu(bool show = true)
	{
		_btn_LeaderChange.SetActive(_formationEdit.IsActive() && _formationEdit._isEditing == false);
		_pageGo.transform.Find("Anchor/Frame/Bn_Left").gameObject.SetActive(_formationEdit.IsActive() && _formationEdit._isEditing == false);
		_pageGo.transform.Find("Anchor/Frame/Bn_Right").gameObject.SetActive(_formationEdit.IsActive() && _formationEdit._isEditing == false);
		if (TutorialGlobalData._activeShopPage == true) // 튜토리얼 Add_Unit에서만 Add_Unit 버튼 활성화
		{
			_pageGo.transform.Find("Anchor/Frame/Bn_Add_Unit").gameObject.SetActive(_formationEdit.IsActive() && _formationEdit._isEditing == false && GameData._teamData._teamList.Count < 5);
		}
		else
		{
			_pageGo.transform.Find("Anchor/Frame/Bn_Add_Unit").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reopens the edit view on the selected team, activates navigation with filter "0" and reloads
	/// the list. _reselectToDeselect is set again after the reload.
	/// </summary>
	private void Edit()
	{
		_formationEdit.Active(_formationEdit.GetSelectTeam(), FormationEdit.Type.Normal);

		_heroNaviPage.Activate(HeroNaviPage.GetFilterDataList(), 0.ToString(), ResetHeroList);
		ResetHeroList("0");
		_heroNaviPage._heroNaviScrollList._htHorScrollList._reselectToDeselect = true;
	}

	/// <summary>
	/// Team 0 must have at least one deployed hero. Otherwise the box's Button01 result, tagged
	/// Edit_1_Unit, makes OnResultMsgBox jump back to team 0.
	/// </summary>
	private bool Save()
	{
		if (GameData._teamData._teamList[0]._dpHeroList.Count <= 0)
		{
			// 1명 이상의 제대가 필요합니다.
			CommonUi._basicMsgBox.Activate(OnResultMsgBox, 71, null, "Edit_1_Unit");
			return false;
		}

		_heroNaviPage.Deactivate();

		// 변경된 것이 없으면 서버에 전송하지 않음
		bool isChange = false;
		// Compares each current team with the copy at the same index and stops at the first
		// difference. For example, with three teams where only index 1 differs, the loop stops
		// after two comparisons.
		for (var i = 0; i < GameData._teamData._teamList.Count; ++i)
		{
			if (GameData._teamData._teamList[i] != _teamDataForRevert[i])
			{
				isChange = true;
				break;
			}
		}

		if (isChange == true)
		{
			Pj1.RequestWww("team_edit", Protocol.TeamEdit.MakeInput(-1), true);
		}

		return true;
	}

	/// <summary>
	/// Saves before the top bar's plus action, and returns Save's result to the top bar.
	/// </summary>
	private bool PlusHandler(ShopCashPage.Tab tab)
	{
		bool ret = Save();
		return ret;
	}

	/// <summary>
	/// Makes sure the edit view is active before the popup reads its selected team.
	/// </summary>
	private void ChangeLeader()
	{
		if (_formationEdit.IsActive() == false)
		{
			Edit();
		}
		_popupLeaderChange2.Active(_formationEdit.GetSelectTeam());
	}

	/// <summary>
	/// Cancel works on two levels. While placing a hero it only drops the pick and cell highlight.
	/// Otherwise it discards all edits by rebuilding GameData's team list from fresh copies,
	/// leaving the saved copy intact for a later Cancel or Save.
	/// </summary>
	private void Cancel()
	{
		if (_formationEdit._isEditing == true)
		{
			_heroNaviPage._heroNaviScrollList._htHorScrollList.ClearSelection();
			_formationEdit.CanClickClear();
			_hero = null;

			if (_cellHero != null)
			{
				_cellHero.IsSelect = false;
			}
			_cellHero = null;
		}
		else
		{
			GameData._teamData._teamList = new List<TeamData.Team>();
			for (var i = 0; i < _teamDataForRevert.Count; ++i)
			{
				TeamData.Team tempTeam = new TeamData.Team();
				TeamData.Team.Copy(_teamDataForRevert[i], tempTeam);
				GameData._teamData._teamList.Add(tempTeam);
			}

			_hero = null;
			_cellHero = null;
			_heroNaviPage.Deactivate();
			_formationEdit.SetUnitView(_formationEdit.GetSelectTeamIndex());
		}
	}

	/// <summary>
	/// Rebuilds the list for a filter, then marks each item as deployed if the selected team holds
	/// that hero. heroCodeList is indexed by the item count, so it must have at least as many
	/// entries as the item list. It ends by clearing any placement pick.
	/// </summary>
	private void ResetHeroList(string newFilterId)
	{
		List<uint> heroCodeList = HeroNaviPage.GetFilteringHeroCodeList(newFilterId);
		_heroNaviPage.ResetHeroList(heroCodeList, true, null);
		_heroNaviPage._heroNaviScrollList.UpdateCanSelect(_formationEdit.GetSelectTeamIndex());
		for (var i = 0; i < _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList.Count; ++i)
		{
			uint code = (uint)heroCodeList[i];
			HeroData.Hero listingHeroData = GameData._heroData.GetHeroDataFromCode(code);
			HtHorScrollListItem item = _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[i];
			bool isDep = (GameData._teamData._teamList[_formationEdit.GetSelectTeamIndex()].GetDpHero(listingHeroData._id) == null ? false : true);
			item.SetDeploy(isDep);
		}
		_heroNaviPage._heroNaviScrollList._htHorScrollList._reselectToDeselect = true;
		_formationEdit.CanClickClear();
		_hero = null;
	}

	/// <summary>
	/// Closing the tooltip cancels the pick that opened it. A cell pick loses its cell highlight,
	/// and a list pick loses its list selection.
	/// </summary>
	private void CloseTooltipHandler(CommonTooltip tooltip)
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
			if (_heroNaviPage.GetSelectionHeroCode() != 0)
			{
				_heroNaviPage.ClearSelection();
			}
		}
	}

	/// <summary>
	/// A selectIndex of -1 means the list selection was cleared. Picking the already-picked hero
	/// again only clears cell modes. A pick while a formation cell is selected cancels both picks.
	/// A fresh pick stores the hero, puts cells in add mode and opens its tooltip.
	/// </summary>
	private void OnSelectHeroInNavi(int selectIndex)
	{
		CommonUi.TooltipClear();

		if (selectIndex != -1)
		{
			if (_hero != null && _hero._code == _heroNaviPage.GetSelectionHeroCode())
			{
				_formationEdit.CanClickClear();
			}
			else if (_cellHero != null)
			{
				_heroNaviPage._heroNaviScrollList._htHorScrollList.ClearSelection();
				_cellHero.IsSelect = false;
				_cellHero = null;

				_formationEdit.CanClickClear();
			}
			else if (_heroNaviPage.GetSelectionHeroCode() != 0)
			{
				_hero = GameData._heroData.GetHeroDataFromCode(_heroNaviPage.GetSelectionHeroCode());
				_formationEdit.CanClick(FormationCell.Click.영웅추가);
				CommonUi._layerOffset = 1;
				CommonTooltip toolTip = new CommonTooltip();
				toolTip._onCloseHandler = CloseTooltipHandler;
				toolTip.Init(_pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipRightPos + new Vector3(0, 70, 0), /*closeMsgBox :*/ true, /*isSetLocalPos:*/ false);
				toolTip.SetFrameHeroInfo(new CommonHeroInfo(), _hero, /*setStatus :*/ true);
			}
		}
		else if (_hero != null)
		{
			_formationEdit.CanClickClear();
			_hero = null;
		}
	}

	/// <summary>
	/// The branch is chosen by the cell's current click mode. Removal deletes the cell's hero from
	/// the team. Leader-change opens the compare popup only for a different hero. With a hero
	/// already picked, the cell becomes the Swap target. Otherwise the cell's hero becomes the pick
	/// and cells enter move mode.
	/// </summary>
	private void OnSelectHeroInEdit(FormationCell cellHero)
	{
		if (cellHero.CanClick == FormationCell.Click.영웅빼기)
		{
			_formationEdit.GetSelectTeam().DeleteDpHero(cellHero.Hero._id);
			cellHero.Hero = null;
			_cellHero = null;
			_hero = null;
			_formationEdit.ViewLeader();
			_formationEdit.CanClickClear();
			// Activating the edit view again redraws the team after the removal.
			_formationEdit.Active(_formationEdit.GetSelectTeam(), FormationEdit.Type.Normal);
			UpdateTroopsDelployed();
			CommonUi.TooltipClear();
		}
		else if (cellHero.CanClick == FormationCell.Click.리더변경)
		{
			HeroData.Hero origin = _formationEdit.GetLeader();
			HeroData.Hero target = cellHero.Hero;
			if (origin._id != target._id)
			{
				_popupLeaderChange.Active(origin, target);
			}

			_formationEdit.CanClickClear();
			cellHero.IsSelect = false;
		}
		else if (_hero != null)
		{
			Swap(cellHero);
			_formationEdit.Active(_formationEdit.GetSelectTeam(), FormationEdit.Type.Normal);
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
			_cellHero = cellHero;
			_hero = cellHero.Hero;

			_formationEdit.CanClick(FormationCell.Click.위치변경);
			CommonUi._layerOffset = 1;
			CommonTooltip toolTip = new CommonTooltip();
			toolTip._onCloseHandler = CloseTooltipHandler;
			toolTip.Init(_pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipRightPos + new Vector3(0, 70, 0), true, false);
			toolTip.SetFrameHeroInfo(new CommonHeroInfo(), _hero, /*setStatus :*/ true);
		}

		_formationEdit.TitleView();
	}

	/// <summary>
	/// Places _hero into cellHero, with three cases. An empty target adds the hero at that cell's
	/// position. An occupied target with a list pick replaces the occupant and takes over
	/// leadership if the occupant led. An occupied target with a cell pick exchanges the two
	/// heroes' positions.
	/// </summary>
	private void Swap(FormationCell cellHero)
	{
		HeroData.Hero originHero = GameData._heroData.GetHeroData(_hero._id);
		HeroData.Hero targetHero = null;
		if (cellHero.Hero != null)
		{
			targetHero = GameData._heroData.GetHeroData(cellHero.Hero._id);
		}

		TeamData.Team team = _formationEdit.GetSelectTeam();
		BtPos radSel = new BtPos();
		if (targetHero != null)
		{
			TeamData.Team.DpHero originDpHero = team.GetDpHero(originHero._id);
			TeamData.Team.DpHero targetDpHero = team.GetDpHero(targetHero._id);
			if (_cellHero == null)
			{
				if (team._leaderHeroId == targetDpHero._id)
				{
					team._leaderHeroId = originHero._id;
					_leader.View(originHero);
				}
				// The picked hero takes the occupant's position before the occupant is deleted
				// from the team.
				team.AddDpHero(originHero._id, originHero._code, originHero._clothesIndex, targetDpHero._pos);
				team.DeleteDpHero(targetDpHero._id);
			}
			else
			{
				// Copies let each AddDpHero receive the other hero's position. For example, A at
				// p1 and B at p2 lead to calls that pass B with p1 and A with p2.
				TeamData.Team.DpHero swapDpHero = originDpHero.Copy();
				originDpHero = targetDpHero.Copy();
				targetDpHero = swapDpHero.Copy();

				team.AddDpHero(originDpHero._id, originDpHero._code, originDpHero._clothesIndex, targetDpHero._pos);
				team.AddDpHero(targetDpHero._id, targetDpHero._code, targetDpHero._clothesIndex, originDpHero._pos);
			}
		}
		else
		{
			radSel = _formationEdit.GetCellPos(cellHero);
			team.AddDpHero(originHero._id, originHero._code, originHero._clothesIndex, radSel);
			// When the placed hero is the team's only one, the leader view is refreshed.
			if (team._dpHeroList.Count == 1)
			{
				_formationEdit.ViewLeader();
			}
		}

		// Cell contents are set directly. The source cell receives the former occupant, or null
		// when the target was empty.
		cellHero.Hero = originHero;
		if (_cellHero != null)
		{
			_cellHero.Hero = targetHero;
			_cellHero = null;
		}
		_heroNaviPage.ClearSelection();

		UpdateTroopsDelployed();
	}

	/// <summary>
	/// Same deployed marking as ResetHeroList, but codes come from the scroll list's own
	/// _heroCodeList, and the selectable state is refreshed afterward.
	/// </summary>
	private void UpdateTroopsDelployed()
	{
		for (int i = 0; i < _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList.Count; ++i)
		{
			uint code = (uint)_heroNaviPage._heroNaviScrollList._heroCodeList[i];
			HeroData.Hero listingHeroData = GameData._heroData.GetHeroDataFromCode(code);
			HtHorScrollListItem item = _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[i];
			bool isDep = (GameData._teamData._teamList[_formationEdit.GetSelectTeamIndex()].GetDpHero(listingHeroData._id) == null ? false : true);
			item.SetDeploy(isDep);
		}
		_heroNaviPage._heroNaviScrollList.UpdateCanSelect(_formationEdit.GetSelectTeamIndex());
	}

	/// <summary>
	/// Called by both popups. Activating the edit view again redraws the team with the new leader.
	/// </summary>
	private void ChangeLeaderHandler(uint id)
	{
		TeamData.Team team = _formationEdit.GetSelectTeam();
		team._leaderHeroId = id;
		_formationEdit.ViewLeader();
		_formationEdit.Active(team, FormationEdit.Type.Normal);
	}

	private void AddTeam()
	{
		CommonUi._basicMsgBox.Activate(OnResultMsgBox, 74, null, null, "AddTeam", BasicMsgBox.Icon.Gold, GameData._teamData.GetCurTeamAddGold().ToString());
	}

	/// <summary>
	/// Button02 results are told apart by the string in data2, and Button01 results by data1.
	/// AddTeam requests team_add when gold suffices and otherwise flags the gold box for Update.
	/// BuyGold makes the shop's gold tab the current page and records this page as the previous
	/// one. Edit_1_Unit returns the view to team 0.
	/// </summary>
	private void OnResultMsgBox(BasicMsgBox.Button btn, object data1, object data2)
	{
		if (btn == BasicMsgBox.Button.Button02)
		{
			string str = data2 as string;
			if (str == "AddTeam")
			{
				if (GameData._userData._gold >= GameData._teamData.GetCurTeamAddGold())
				{
					Pj1.RequestWww("team_add", Protocol.TeamAdd.MakeInput(), true);
				}
				else
				{
					_activateGoldBuyPopup = true;
				}
			}
			else if (str == "BuyGold")
			{
				ShopCashPage popup = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
				popup._tabPage = ShopCashPage.Tab.Gold;
				popup.Activate();
				Pj1._gameMgr._stageMgr._curStage._curPage = popup;
				UiUtil.PreviousPage = _pageGo;
				_heroNaviPage.Deactivate();
			}
		}
		else if ((int)btn == (int)BasicMsgBox.Button.Button01)
		{
			string str = data1 as string;
			if (str == "Edit_1_Unit")
			{
				_formationEdit.SetUnitView(0);
				_pageGo.transform.Find("Anchor/Frame/Label_Unit").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_filter_team", "text"), _formationEdit.GetSelectTeamIndex() + 1);
			}
		}
	}

	/// <summary>
	/// Appends a new Team holding only the id of the last team in GameData's list. This keeps one
	/// copy entry per team, so the Save comparison finds the added team at its own index.
	/// </summary>
	private void RecieveAddTeam()
	{
		// 제대를 추가하였습니다.
		CommonUi._basicMsgBox.Activate(null, 72);
		TeamData.Team team = new TeamData.Team();
		team._id = GameData._teamData._teamList[GameData._teamData._teamList.Count - 1]._id;
		_teamDataForRevert.Add(team);
	}
}
