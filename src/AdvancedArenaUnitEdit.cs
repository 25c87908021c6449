/*
 * Lets the player edit three arena teams. Activate copies the saved teams into edit_TeamData,
 * draws each AdvancedArenaFormation from those copies and lists only heroes that are in no team.
 * Picking a hero in the list, or a cell in a formation, sets the hero and cell fields and puts the
 * formations into click modes. A later cell click runs Swap, which adds, moves or exchanges heroes
 * in the working copies. Leaving compares the copies with the saved teams and may offer a save,
 * which sends adv_pvp_team_edit. The AdvPvPTeamEditOutput event then writes the copies back and
 * leaves, either to a pending shop tab, through an info request, or by closing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvancedArenaUnitEdit : BasePage
{
	private Transform trsf_unitEdit;
	private AdvancedArenaFormation[]		adv_formation;
	private PopupLeaderChange 				popupLeaderChange;
	private HeroNaviPage					heroNaviPage;
	/// <summary>
	/// Holds the hero picked either from the list or from a formation cell, and is null when
	/// nothing is picked.
	/// </summary>
	private HeroData.Hero					hero;
	/// <summary>
	/// Holds the formation cell picked as the source of a move. It is null when the pick came from
	/// the hero list, which is how Swap tells the two cases apart.
	/// </summary>
	private FormationCell					cell;
	/// <summary>
	/// Set by OnSelectAdvFormation and ActivePopupLeaderChange. Swap, OnSelectHeroInEdit and
	/// ChangeLeaderHandler index the formation and team arrays with it, so one of the setters must
	/// run first.
	/// </summary>
	private	int								select_formation_index = -1;
	private TeamData.Team[]					edit_TeamData;
	private static Dictionary<string, int> 	arp;
	/// <summary>
	/// ShopCashPage.Tab.Invalid means a plain close. Any other value is the shop tab to open once
	/// the close flow, which may wait on a message box or a server reply, finishes.
	/// </summary>
	private ShopCashPage.Tab				tab;

    //init ======================================================================================
    public override string GetPageName()
	{
		return "AdvancedArenaUnitEdit";
	}
	
	public override void Init()
	{
		base.Init();

		GameObject go_page = Util.AddUiPage(15, "UiPage/AdvancedArena/UI_AdvancedArena_UnitEdit", true, true, true, true);
		if(go_page != null)
		{

			trsf_unitEdit = go_page.transform;
			// The page root is built hidden, and Activate shows it.
			trsf_unitEdit.gameObject.SetActive(false);

			adv_formation = new AdvancedArenaFormation[3];
			for(int i = 0; i < adv_formation.Length; ++i)
			{
				adv_formation[i] = new AdvancedArenaFormation();
				adv_formation[i].Init(i, trsf_unitEdit, new AdvancedArenaFormation.OnClickHandler(OnSelectAdvFormation), new FormationEdit.OnClickHandler(OnSelectHeroInEdit), null, null);
			}

			popupLeaderChange = new PopupLeaderChange();
            popupLeaderChange.Init(trsf_unitEdit.Find("Anchor/Popup_LeaderChange").gameObject, new PopupLeaderChange.OnChangeHandle(ChangeLeaderHandler));

			heroNaviPage = new HeroNaviPage();
			heroNaviPage.Init(
				new HtHorScrollList.ItemSelectionCb(OnSelectHeroInNavi)
				, UiUtil.LayerName.UI_1_1
				);
			
			// Activate and the edit-output event loop to GetTeamCount over this three-entry array,
			// so the saved team count must not exceed 3.
			edit_TeamData = new TeamData.Team[3];
			for(int i = 0; i < edit_TeamData.Length; ++i)
			{
				edit_TeamData[i] = new TeamData.Team();
			}
		}
		else
		{
			Util.Assert(false, "AdvancedArenaUnitEdit.cs/Init()/go_page ? null");
		}
	}
	
	public override void Uninit()
	{
		base.Uninit();

		edit_TeamData = null;
		if(popupLeaderChange != null)
		{
			popupLeaderChange.Uninit();
		}
		popupLeaderChange = null;
		if(heroNaviPage != null)
		{
			heroNaviPage.Uninit();
		}
		heroNaviPage = null;
		if(adv_formation != null)
		{
			for(int i = 0; i < adv_formation.Length; ++i)
			{
				adv_formation[i].Uninit();
			}
		}
		adv_formation = null;

		if(trsf_unitEdit != null)
		{
			Object.Destroy(trsf_unitEdit.gameObject);
		}
		trsf_unitEdit = null;
	}
	
	public override void Activate()
	{
		Util.FadeIn(1, 0.5f, 0f);

		base.Activate();

		for(int i = 0; i < GameData._advancedArenaData.GetTeamCount; ++i)
		{
			// Edits only touch these working copies. The saved teams change only when the
			// AdvPvPTeamEditOutput event copies the edits back.
			TeamData.Team.Copy(GameData._advancedArenaData.GetTeam(i), edit_TeamData[i]);
		}

		trsf_unitEdit.gameObject.SetActive(true);

		for (int i = 0; i < adv_formation.Length; i++) 
		{
			adv_formation[i].Draw(edit_TeamData[i]);
		}

		// Filter id "0" is the starting filter. ResetHeroList is also called directly with it so
		// the list is filled at once.
		heroNaviPage.Activate(HeroNaviPage.GetFilterDataList(), 0u.ToString(), new HeroNaviFilterList.FilterChangeHandler(ResetHeroList), false);
		ResetHeroList(0u.ToString());

		CommonUi._topUiOfCampPage.Active(trsf_unitEdit.gameObject.layer, TextMacro.TextUI.Text_상급투기장);
        // The top UI's plus button is routed through CloseWarning with a shop tab, so leaving for
        // the shop goes through the same unsaved-change check.
        CommonUi._topUiOfCampPage.SetPlusHandler(CloseWarning);
    }
	
	public override void Deactivate()
	{
		base.Deactivate();

		if(popupLeaderChange != null && popupLeaderChange.IsActive())
		{
			popupLeaderChange.Deactive();
		}
		
		// Deactivation fully uninitializes the page, so Init must run again before the next
		// Activate.
		if(_isInit)
		{
			Uninit();
		}
	}
	
    public override void Update()
	{
		base.Update();

		if(heroNaviPage != null)
		{
			heroNaviPage.Update();
		}
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
	}

    /// <summary>
    /// Handles events only while the page is active. It returns true for the two handled events and
    /// false otherwise.
    /// </summary>
    public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if(IsActive())
		{
			switch(gameEvent)
			{
			    case Pj1.GameEvent.AdvPvPTeamEditOutput:
				{
					// The server has accepted the edit, so the working copies are written back
					// into the saved teams. Then a pending shop tab takes priority. With no
					// previous page the code requests arena info, whose reply is handled in the
					// case below; otherwise the page closes.
					for(int i = 0; i < GameData._advancedArenaData.GetTeamCount; ++i)
					{
						TeamData.Team.Copy(edit_TeamData[i], GameData._advancedArenaData.GetTeam(i));
					}
                    
                    if (this.tab != ShopCashPage.Tab.Invalid)
                    {
                        CommonUi._topUiOfCampPage.SetPlusHandler(null);
                        CommonUi._topUiOfCampPage.GoToShop(this.tab);
                    }
                    else if (UiUtil.PreviousPage == null)
                    {
                        Pj1.RequestWww("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput());
                    }
                    else
                    {
                        Close();
                    }
					break;
				}
                // This is the reply to the info request sent when there is no previous page. It
                // opens the pending shop tab or closes the page.
                case Pj1.GameEvent.AdvPvPInfoOutput:
                {
                    if (this.tab != ShopCashPage.Tab.Invalid)
                    {
                        CommonUi._topUiOfCampPage.SetPlusHandler(null);
                        CommonUi._topUiOfCampPage.GoToShop(this.tab);
                    }
                    else
                    {
                        Close();
                    }
                    break;
                }
			    default:
				{
					return false;
				}
			}
			
			return true;
		}
		
		return false;
	}
	
    public override void OnClick(GameObject uiObj)
	{
		if(IsActive())
		{
			switch(uiObj.name.ToString())
			{
			    case "Bn_Close":
					CloseWarning(ShopCashPage.Tab.Invalid);
				    break;
			    case "Bn_LeaderChange_0":
				    ActivePopupLeaderChange(0);
				    break;
			    case "Bn_LeaderChange_1":
				    ActivePopupLeaderChange(1);
				    break;
			    case "Bn_LeaderChange_2":
				    ActivePopupLeaderChange(2);
				    break;
				default:
				{
					// Clicking outside while a hero is picked from the list cancels that pick and
					// the formations' click modes.
					if(hero != null && uiObj.name.ToString() == "Bn_OutRange")
					{
						if(heroNaviPage.GetSelectionHeroCode() != 0)
						{
							heroNaviPage.ClearSelection();
							
							for(int i = 0; i < adv_formation.Length; ++i)
							{
								adv_formation[i].CanClickClear();
							}
							
							hero = null;
						}
					}
					break;
				}
			}
			
			// Every click, handled above or not, is also passed to all formations and to the
			// leader popup so their own buttons work.
			if(adv_formation != null)
			{
				for(int i = 0; i < adv_formation.Length; ++i)
				{
					if(adv_formation[i] != null)
					{
						adv_formation[i].OnClick(uiObj);
					}
				}
			}

			if(popupLeaderChange != null)
			{
				popupLeaderChange.OnClick(uiObj);
			}
		}
	}

	public override void Close()
	{
		base.Close();
		
		// The page is deactivated, and so uninitialized, only when there is a previous page. The
		// next page is always AdvancedArenaPage.
		if(UiUtil.PreviousPage != null)
		{
			Deactivate();
		}
		SetNextPage("AdvancedArenaPage");
	}

	/// <summary>
	/// Saving is refused if any working team has no heroes.
	/// </summary>
	private bool CanSave()
	{
		bool ret = true;
		
		for(int i = 0; i < edit_TeamData.Length; ++i)
		{
			if(edit_TeamData[i]._dpHeroList.Count == 0)
			{
				ret = false;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns true at the first team whose working copy is not equal, under the != operator, to
	/// the saved team at the same index.
	/// </summary>
	private bool IsChanged()
	{
		bool ret = false;
		
		for(int i =0; i < edit_TeamData.Length; ++i)
		{
			if(edit_TeamData[i] != GameData._advancedArenaData.GetTeam(i))
			{
				ret = true;
				break;
			}
		}
		
		return ret;
	}
	
    public bool CloseWarning(ShopCashPage.Tab _tab)
	{
		bool ret = false;

        this.tab = _tab;
		
		if(IsChanged())
		{
            if (CanSave())
            {
                // The custom ids ride on the message box as data1 and data2, and MsgBoxHandler
                // reads them back to decide what each button does.
                CommonUi._basicMsgBox.Activate(MsgBoxHandler, 211, null, "Cancel", "Save");
            }
            else
            {
                CommonUi._basicMsgBox.Activate(MsgBoxHandler, 212, null, "CannotSave");
            }
		}
		else
		{
            // Unlike the edit-output handler, this branch checks for no previous page before
            // checking the shop tab. In that case the tab is still used later by the
            // AdvPvPInfoOutput handler.
            if (UiUtil.PreviousPage == null)
            {
                Pj1.RequestWww("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput());
            }
            else if (this.tab != ShopCashPage.Tab.Invalid)
            {
                CommonUi._topUiOfCampPage.SetPlusHandler(null);
                CommonUi._topUiOfCampPage.GoToShop(this.tab);
            }
            else
            {
                Close();
            }
		}
		
		return ret;
	}

    /// <summary>
    /// Button01 leaves without saving, either by closing or by opening the pending shop tab and
    /// dropping the edits. Button02 with the "Save" id checks CanSave again before sending the edit
    /// request, whose reply arrives as AdvPvPTeamEditOutput.
    /// </summary>
    private void MsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
    {
        if(btn == BasicMsgBox.Button.Button01)
        {
            if (tab == ShopCashPage.Tab.Invalid)
            {
                string customId = data1 as string;

                if (customId == "Cancel")
                {
                    Close();
                }
                else if(customId == "CannotSave")
                {
                    Close();
                }
            }
			else
			{
                CommonUi._topUiOfCampPage.SetPlusHandler(null);
                CommonUi._topUiOfCampPage.GoToShop(this.tab);
			}
        }
        else if(btn == BasicMsgBox.Button.Button02)
        {
            string customId = data2 as string;

            if (customId == "Save")
            {
                if (CanSave())
                {
                    Pj1.RequestWww("adv_pvp_team_edit", Protocol.AdvancedArenaUnitEdit.MakeInput(edit_TeamData));
                }
            }
        }
    }

    private void ResetHeroList(string newFilterId)
	{
		List<uint> heroCodeList = HeroNaviPage.GetFilteringHeroCodeList(newFilterId);
		// Walks backward so that RemoveAt does not shift entries that are still to be checked. For
		// example, with [a, b, c] where b is in a team, c is kept, b is removed and a is kept.
		for(int i = heroCodeList.Count - 1; i >=0; --i)
		{
			if(IsJoin(heroCodeList[i]))
			{
                heroCodeList.RemoveAt(i);
			}
		}
		heroNaviPage.ResetHeroList(heroCodeList);

		// The list is rebuilt, so any pick and click mode would be stale. They are cleared here,
		// and clicking the selected entry again deselects it.
		heroNaviPage._heroNaviScrollList._htHorScrollList._reselectToDeselect = true;

		for(int i = 0; i < adv_formation.Length; ++i)
		{
			adv_formation[i].CanClickClear();
		}
		hero = null;
	}

    /// <summary>
    /// An index of -1 is a deselection. Clicking the already-picked hero again only clears the
    /// click modes. If a formation cell is the current pick, a list click cancels that cell pick
    /// instead of selecting a hero. Otherwise the hero is picked and every formation switches to
    /// add mode.
    /// </summary>
    private void OnSelectHeroInNavi(int selectIndex)
    {
        if (selectIndex != -1)
        {
            if (hero != null && hero._code == heroNaviPage.GetSelectionHeroCode())
            {
                for (int i = 0; i < adv_formation.Length; i++)
                {
                    adv_formation[i].CanClickClear();
                }
            }
            else
            {
                if (cell != null)
                {
                    heroNaviPage._heroNaviScrollList._htHorScrollList.ClearSelection();
                    cell.IsSelect = false;

                    cell = null;
                    for (int i = 0; i < adv_formation.Length; i++)
                    {
                        adv_formation[i].CanClickClear();
                    }
                }
                else if (heroNaviPage.GetSelectionHeroCode() != 0)
                {
                    hero = GameData._heroData.GetHeroDataFromCode(heroNaviPage.GetSelectionHeroCode());
                    for (int i = 0; i < adv_formation.Length; i++)
                    {
                        adv_formation[i].CanClick(FormationCell.Click.영웅추가);
                    }
                }
            }

        }
        else
        {
            if (hero != null)
            {
                for (int i = 0; i < adv_formation.Length; i++)
                {
                    adv_formation[i].CanClickClear();
                }

                hero = null;
            }
        }

    }


    private void OnSelectAdvFormation(int index)
    {
        select_formation_index = index;
    }

    /// <summary>
    /// Branches on the mode the clicked cell is in. Remove mode returns the hero to the list,
    /// deletes it from the selected formation's team and clears every pick. Leader-change mode only
    /// clears the formation's modes and deselects the cell. In any other mode the click is either
    /// the second step of a move, which runs Swap, or the first step, which picks the cell as the
    /// source.
    /// </summary>
    private void OnSelectHeroInEdit(FormationCell cellHero)
    {
        if (cellHero.CanClick == FormationCell.Click.영웅빼기)
        {
            heroNaviPage.InsertHero(cellHero.Hero._code);
            TeamData.Team curTeam = adv_formation[select_formation_index].GetCurTeam();
            curTeam.DeleteDpHero(cellHero.Hero._id);
            cellHero.Hero = null;

            cell = null;
            hero = null;
            for (int i = 0; i < adv_formation.Length; i++)
            {
                adv_formation[i].CanClickClear();
            }
            adv_formation[select_formation_index].Active(curTeam, FormationEdit.Type.Normal);
        }
        else if (cellHero.CanClick == FormationCell.Click.리더변경)
        {
            HeroData.Hero leader = adv_formation[select_formation_index].GetLeader();
            HeroData.Hero hero = cellHero.Hero;


            adv_formation[select_formation_index].CanClickClear();
            
            cellHero.IsSelect = false;
        }
        else
        {
            if (this.hero != null)
            {
                Swap(cellHero);

                adv_formation[select_formation_index].Draw(edit_TeamData[select_formation_index]);

                for (int j = 0; j < adv_formation.Length; j++)
                {
                    adv_formation[j].CanClickClear();
                }
                this.hero = null;
            
                if (cell != null)
                {
                    cell.IsSelect = false;
                    cell = null;
                }

            }
            else
            {
                // On a first click the cell becomes the source. Its own formation switches to move
                // mode and the other formations to add mode.
                cell = cellHero;
                hero = cellHero.Hero;
                for (int j = 0; j < adv_formation.Length; j++)
                {
                    if (j == select_formation_index)
                    {
                        adv_formation[j].CanClick(FormationCell.Click.위치변경);
                    }
                    else
                    {
                        adv_formation[j].CanClick(FormationCell.Click.영웅추가);
                    }
                }
            }
        }


        // After every branch all three formations refresh their title, leader and power from the
        // working teams.
        for (int i = 0; i < adv_formation.Length; i++)
        {
            adv_formation[i].TitleView();
            adv_formation[i].DrawLeader();
            adv_formation[i].DrawPower(edit_TeamData[i]);
        }
    }

    /// <summary>
    /// selHero is the picked hero, whether it came from the list or from a source cell. decHero is
    /// the hero already in the clicked cell, or null when the cell is empty. myTeam is the team of
    /// the formation containing the clicked cell.
    /// </summary>
    private void Swap(FormationCell cellHero)
    {
        HeroData.Hero selHero = GameData._heroData.GetHeroData(this.hero._id);
        HeroData.Hero decHero = null;
        if (cellHero.Hero != null)
        {
            decHero = GameData._heroData.GetHeroData(cellHero.Hero._id);
        }

        TeamData.Team myTeam = adv_formation[select_formation_index].GetCurTeam();
        TeamData.Team selTeam = GetTeam(selHero._code);
        TeamData.Team.DpHero selDp = null;

        bool isSelTeam = IsJoin(selHero._code);
        if (isSelTeam)
        {
            selDp = selTeam.GetDpHero(selHero._id);
        }
        BtPos myPos;
        myPos = new BtPos();
        if (decHero != null)
        {
            TeamData.Team decTeam = GetTeam(decHero._code);
            TeamData.Team.DpHero decDp = decTeam.GetDpHero(decHero._id);

            // A null cell means the hero came from the list and replaces decHero in place. The new
            // hero takes decHero's position, and the leader role if decHero had it. decHero then
            // goes back to the list.
            if (cell == null)
            {

                if (myTeam._leaderHeroId == decDp._id)
                {
                    myTeam._leaderHeroId = selHero._id;
                }
                
                myTeam.AddDpHero(selHero._id, selHero._code, selHero._clothesIndex, decDp._pos);
                myTeam.DeleteDpHero(decDp._id);

                heroNaviPage.InsertHero(decDp._code);
            }
            else
            {
                // When both heroes are in one team, the copies are exchanged so that each hero is
                // added again with the other's position.
                if (selTeam == decTeam)
				{
					TeamData.Team.DpHero tmp_dp = selDp.Copy();
					selDp = decDp.Copy();
					decDp = tmp_dp.Copy();

					selTeam.AddDpHero(selDp._id, selDp._code, selDp._clothesIndex, decDp._pos);
					selTeam.AddDpHero(decDp._id, decDp._code, decDp._clothesIndex, selDp._pos);
				}
                else
                {
					// When the heroes are in different teams, each is deleted from its own team
					// and added to the other team at the other hero's position.
					selTeam.DeleteDpHero(selDp._id);
					selTeam.AddDpHero(decDp._id, decDp._code, decDp._clothesIndex, selDp._pos);
					decTeam.DeleteDpHero(decDp._id);
					decTeam.AddDpHero(selDp._id, selDp._code, selDp._clothesIndex, decDp._pos);
				}
            }
        }
        else
        {
            // An empty cell takes the hero at that cell's position. The first hero in a team
            // triggers ViewLeader, and a hero coming from another team is deleted there.
            myPos = adv_formation[select_formation_index].GetCellPos(cellHero);
            myTeam.AddDpHero(selHero._id, selHero._code, selHero._clothesIndex, myPos);
            if (myTeam._dpHeroList.Count == 1)
            {
                adv_formation[select_formation_index].ViewLeader();
            }
            
            if (isSelTeam && selTeam != myTeam)
            {
                selTeam.DeleteDpHero(selHero._id);
            }
        }
        cellHero.Hero = selHero;

        // The source cell receives the displaced hero, which is null when the target cell was
        // empty.
        if (cell != null)
        {
            cell.Hero = decHero;
            cell = null;
        }

        // A hero picked from the list now belongs to a team, so it is taken out of the list.
        if (heroNaviPage.GetSelectionHeroCode() != 0)
        {
            heroNaviPage.RemoveHero(cellHero.Hero._code);
        }
    }

	/// <summary>
	/// Returns the first working team holding a hero with this code, matching by code rather than
	/// id, or null when none does.
	/// </summary>
	private TeamData.Team GetTeam(uint heroCode)
	{
		for(int i = 0; i < edit_TeamData.Length; ++i)
		{
			for(int j = 0; j < edit_TeamData[i]._dpHeroList.Count; ++j)
			{
				if(edit_TeamData[i]._dpHeroList[j]._code == heroCode)
				{
					return edit_TeamData[i];
				}
			}
		}
		return null;
	}

	private bool IsJoin(uint heroCode)
	{
		for(int i = 0; i < edit_TeamData.Length; ++i)
		{
			for(int j = 0; j < edit_TeamData[i]._dpHeroList.Count; ++j)
			{
				if(edit_TeamData[i]._dpHeroList[j]._code == heroCode)
				{
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// Applies the leader chosen in the popup to the team whose popup ActivePopupLeaderChange
    /// opened.
    /// </summary>
    private void ChangeLeaderHandler(uint id)
    {
        TeamData.Team curTeam = edit_TeamData[select_formation_index];
        curTeam._leaderHeroId = id;
        adv_formation[select_formation_index].ViewLeader();

        adv_formation[select_formation_index].Active(curTeam, FormationEdit.Type.Normal);
    }

    private void ActivePopupLeaderChange(int index)
    {
        for (int i = 0; i < adv_formation.Length; i++)
        {
            adv_formation[i].CanClickClear();
        }
        select_formation_index = index;
        TeamData.Team curTeam = edit_TeamData[select_formation_index];
        // The popup opens only for a team that has at least one hero.
        if (curTeam._dpHeroList.Count > 0)
        {
            popupLeaderChange.Active(curTeam);
        }
    }
}
