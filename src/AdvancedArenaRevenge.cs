/*
 * A page shown before fighting back against an opponent taken from an arena battle record. Init
 * loads the page prefab and builds a unit view and a rank view for both the player and the enemy;
 * Activate draws them and shows the page. While active, a once-per-second time event keeps the
 * fight and cooldown buttons current. Pressing fight sends an "adv_pvp_battle" request with the
 * record's id, and the battle-output event then moves to the battle page. SetRecordIndex must be
 * called before fighting or opening the right-hand unit popup, since both read the record at that
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Protocol;

public class AdvancedArenaRevenge : BasePage
{
	#region VARIABLE
	/// <summary>
	/// Layer index handed to Util.AddUiPage when the page prefab is created.
	/// </summary>
	private const int PAGE_LAYER = 14;
	private Transform trsf_revenge = null;
	
	private GameObject go_btn_fight = null;
	private GameObject go_btn_cooltime = null;
	
	private GameObject go_tooltip_parent = null;
	
	private UILabel lbl_cooltime = null;
	
	/// <summary>
	/// Index of the opponent's arena record; -1 until SetRecordIndex is called, and reset to -1 by
	/// Deactivate.
	/// </summary>
	private int recordIndex = -1;
	
	private AdvancedArenaUnitView adv_user_unit = null;
	private AdvancedArenaUnitView adv_enemy_unit = null;
	
	private AdvancedArenaRank adv_user_rank = null;
	private AdvancedArenaRank adv_enemy_rank = null;
	#endregion
	
	
	public override string GetPageName()
	{
		return "AdvancedArenaRevenge";
	}
	
	public override void Init()
	{
		base.Init();
		
		GameObject go_page = Util.AddUiPage(PAGE_LAYER, "UiPage/AdvancedArena/UI_AdvancedArena_Revenge");
		if(go_page == null){
			Util.Assert(false, "AdvancedArenaRevenge.cs/Init()/go_page ? null");
			return;
		}

		this.trsf_revenge = go_page.transform;
		// The page starts hidden; Activate and Appear show it.
		this.trsf_revenge.gameObject.SetActive(false);
		
		this.go_btn_fight = this.trsf_revenge.Find("Anchor/Frame/Bn_Fight").gameObject;
		this.go_btn_cooltime = this.trsf_revenge.Find("Anchor/Frame/Bn_Cooltime").gameObject;
		
		// Both buttons start hidden, and CheckPlay then shows exactly one of them depending on the
		// cooldown.
		this.go_btn_fight.SetActive(false);
		this.go_btn_cooltime.SetActive(false);
		
		this.go_tooltip_parent = this.trsf_revenge.Find("Anchor/Tooltips").gameObject;
		this.go_tooltip_parent.SetActive(true);
		this.lbl_cooltime = this.trsf_revenge.Find("Anchor/Frame/Bn_Cooltime/Label_Text").GetComponent<UILabel>();
		
		// Enemy and player each get a unit view and a rank view under Anchor/Enemy and
		// Anchor/User, which Draw fills later.
		this.adv_enemy_unit = new AdvancedArenaUnitView();
		this.adv_enemy_unit.Init(this.trsf_revenge.Find("Anchor/Enemy/UnitView"));
			
		this.adv_user_unit = new AdvancedArenaUnitView();
		this.adv_user_unit.Init(this.trsf_revenge.Find("Anchor/User/UnitView"));
			
		this.adv_enemy_rank = new AdvancedArenaRank();
		this.adv_enemy_rank.Init(this.trsf_revenge.Find("Anchor/Enemy/MyRank"));
			
		this.adv_user_rank = new AdvancedArenaRank();
		this.adv_user_rank.Init(this.trsf_revenge.Find("Anchor/User/MyRank"));
	}

	public override void Uninit()
	{
		base.Uninit();
		
		this.go_btn_fight = null;
		this.go_btn_cooltime = null;
		this.go_tooltip_parent = null;
		
		// Each child view is uninitialised before its reference is dropped, and the page object
		// itself is destroyed last.
		if(this.adv_enemy_rank != null){
			this.adv_enemy_rank.Uninit();
		}
		this.adv_enemy_rank = null;
		
		if(this.adv_user_rank != null){
			this.adv_user_rank.Uninit();
		}
		this.adv_user_rank = null;
		
		if(this.adv_enemy_unit != null){
			this.adv_enemy_unit.Uninit();
		}
		this.adv_enemy_unit = null;
		
		if(this.adv_user_unit != null){
			this.adv_user_unit.Uninit();
		}
		this.adv_user_unit = null;
		
		if (this.trsf_revenge != null) {
			GameObject.Destroy(this.trsf_revenge.gameObject);
		}
		this.trsf_revenge = null;
		
		PageMemoryReflash.DirectClear();
	}
	
	public override void Activate()
	{
		Util.FadeIn(1, 0.5f, 0.0f);
		
		base.Activate();
		// Draw runs before the page object is switched on, so labels and buttons are already
		// filled when it appears.
		Draw();
		
		this.trsf_revenge.gameObject.SetActive(true);
		
		CommonUi._topUiOfCampPage.Active(this.trsf_revenge.gameObject.layer, TextMacro.TextUI.Text_상급투기장);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		// Cleared so the next opening needs a fresh SetRecordIndex.
		recordIndex = -1;
		this.trsf_revenge.gameObject.SetActive(false);
		
		CommonUi.TooltipClear();
		CommonUi._topUiOfCampPage.Deactive();
		
		// The page is also torn down here, so the next visit must run Init again.
		if(_isInit){
			Uninit();
		}
	}
	
	public override void Appear()
	{
		base.Appear();
		this.trsf_revenge.gameObject.SetActive(true);
	}

	public override void Hide()
	{
		base.Hide();
		this.trsf_revenge.gameObject.SetActive(false);
	}

	public override void Update()
	{
		base.Update();
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
	}
	
	/// <summary>
	/// Events are ignored and return false while the page is inactive. Only the per-second tick and
	/// the battle-output reply are consumed, and those return true.
	/// </summary>
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (IsActive() == false)
		{
			return false;
		}
		
		bool ret = false;
		
		switch(gameEvent){
		// Runs every second, so the cooldown countdown and the button swap stay current.
		case Pj1.GameEvent.UnixTimeSecPass:
			CheckPlay();
			ret = true;
			break;
		case Pj1.GameEvent.AdvPvPBattleOutput:
			ReceiveRevenge();
			ret = true;
			break;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Buttons are dispatched by GameObject name. Right buttons show the enemy's teams and Left
	/// buttons the player's, with the name suffix used as team index 0 to 2.
	/// </summary>
	public override void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}
		
		switch(uiObj.name)
		{
		case "Bn_Fight":
			RequestRevenge();
			break;
		case "Bn_UnitEdit":
			UnitEdit();
			break;
		case "Bn_Close":
			this.Close();
			break;
		case "Bn_UnitInfo_Right_0":
			PopupRightUnitInfo(0);
			break;
		case "Bn_UnitInfo_Right_1":
			PopupRightUnitInfo(1);
			break;
		case "Bn_UnitInfo_Right_2":
			PopupRightUnitInfo(2);
			break;
		case "Bn_UnitInfo_Left_0":
			PopupLeftUnitInfo(0);
			break;
		case "Bn_UnitInfo_Left_1":
			PopupLeftUnitInfo(1);
			break;
		case "Bn_UnitInfo_Left_2":
			PopupLeftUnitInfo(2);
			break;
		}
	}
	
	
	/// <summary>
	/// Deactivate, and with it the teardown, runs only when a previous page is recorded; the next
	/// page is set to AdvancedArenaPage in every case.
	/// </summary>
	public override void Close()
	{
		base.Close();
		CommonUi.TooltipClear();
		
		if(UiUtil.PreviousPage != null){
			Deactivate();
		}
		
		SetNextPage("AdvancedArenaPage");
	}
	
	/// <summary>
	/// Selects which arena record is the revenge target; RequestRevenge and PopupRightUnitInfo both
	/// read it.
	/// </summary>
	public void SetRecordIndex(int index)
	{
		this.recordIndex = index;
	}
	
	/// <summary>
	/// The player's side is drawn from the player's own data, while the enemy side comes from
	/// GetOtherInfo and GetOtherTeam.
	/// </summary>
	private void Draw()
	{
		CheckPlay();
		
		this.adv_user_rank.Draw();
		this.adv_user_unit.Draw();
		
		AdvancedArenaData.BaseInfo info = GameData._advancedArenaData.GetOtherInfo();
		this.adv_enemy_rank.Draw((int)info.CurTier, info.Rank, info.Point, info.BestPoint);
		this.adv_enemy_unit.DrawOtherTeam(GameData._advancedArenaData.GetOtherTeam());
	}
	
	/// <summary>
	/// Switches the current stage page to AdvancedArenaUnitEdit directly instead of through
	/// SetNextPage, recording this page object as UiUtil.PreviousPage. Nothing happens when the
	/// table entry is not an AdvancedArenaUnitEdit.
	/// </summary>
	private void UnitEdit()
	{
		AdvancedArenaUnitEdit unit_edit_page = Pj1._gameMgr._stageMgr._curStage._pageTable["AdvancedArenaUnitEdit"] as AdvancedArenaUnitEdit;
		if (unit_edit_page != null) {
			Pj1._gameMgr._stageMgr._curStage._curPage = unit_edit_page;
			UiUtil.PreviousPage = this.trsf_revenge.gameObject;

			// unit edit 창은 이전 page에 대한 정보를 가지고 있어야 하므로 hide
			this.Hide();

			// The edit page is initialised only on first use, then activated.
			if (unit_edit_page._isInit == false) {
				unit_edit_page.Init();
			}
			unit_edit_page.Activate();
		}
	}
	
	/// <summary>
	/// Only sends the request. The page changes when the AdvPvPBattleOutput event arrives and
	/// OnGameEvent calls ReceiveRevenge.
	/// </summary>
	private void RequestRevenge()
	{
		AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(recordIndex);
		
		Pj1.RequestWww(
			"adv_pvp_battle",
			Protocol.AdvancedArenaBattle.MakeInput(record.Id),
			true);
	}
	
	private void ReceiveRevenge()
	{
		// Puts the player on the left team for the coming battle before switching to the battle
		// page.
		GameData._advancedArenaData.BattleMyTeam = BattlePlayer.Team.left;
		
		SetNextPage("AdvancedArenaBattlePage");
	}
	
	/// <summary>
	/// Exactly one of the fight and cooldown buttons ends up active. The label shows the remaining
	/// minutes and seconds, each padded to two digits, so 4 min 7 s remaining shows as 04:07.
	/// </summary>
	private void CheckPlay()
	{
		bool isCooltimne = GameData._advancedArenaData.IsCooltime;
		
		this.go_btn_cooltime.SetActive(isCooltimne);
		this.go_btn_fight.SetActive(!isCooltimne);
		
		if(isCooltimne){
			TimeSpan timeSpan = Util.GetRemainingTimeSpan(GameData._advancedArenaData.NextPlayTime);
			string cooltimeText = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
			
			this.lbl_cooltime.text = cooltimeText;
		}
	}

	/// <summary>
	/// Builds the tooltip for the player's own team at index. Heroes are looked up by the ids in
	/// _dpHeroList, and an equipped item is kept only when its _heroId belongs to a hero in that
	/// team.
	/// </summary>
	private void PopupLeftUnitInfo(int index)
	{
		//오른쪽 팝업시 쓰이는 유저의 레벨을 얻어오는 함수가 달라서 따로 작성
		string name = string.Format("Lv{0} {1}", GameData._userData._level, GameData._userData._userSid);
		// The table key is 1-based, so index 0 reads advanced_arena_unit_1; the text is passed as
		// the guild name.
		string str_key = string.Format("advanced_arena_unit_{0}", index+1);
		string guild_name = TableData.GetStr("db_text_ui", str_key, "text");
		
		TeamData.Team team = GameData._advancedArenaData.GetTeam(index);
		
		List<HeroData.Hero> hero_list = new List<HeroData.Hero>();
		for(int i=0; i<team._dpHeroList.Count; i++){
			HeroData.Hero hero = GameData._heroData.GetHeroData(team._dpHeroList[i]._id);
			hero_list.Add(hero);
		}
		
		List<ItemData.Item> item_list = new List<ItemData.Item>();
		foreach(ItemData.Item item in GameData._itemData._eqItemDataList){
			if(team.GetDpHero(item._heroId) != null){
				item_list.Add(item);
			}
		}
		
		CommonTooltip tooltip = new CommonTooltip();
		tooltip.Init(this.go_tooltip_parent, CommonUi._tooltipLeftPos, false, false);
		tooltip.SetFrameUnitInfoParameterData(new CommonUnit(), index, team, hero_list, item_list, name, guild_name, false, true, true);
	}

	/// <summary>
	/// Builds the same tooltip for the opponent's team at index, taking heroes and items from the
	/// opponent data by hero id. Heroes that are not found are left out, while the item list is
	/// appended for every id.
	/// </summary>
	private void PopupRightUnitInfo(int index)
	{
		AdvancedArenaData.BaseInfo info = GameData._advancedArenaData.GetOtherInfo();
		// When the opponent info has no name, the name from the selected record is used, which
		// depends on recordIndex.
		if(info.UserName == null || info.UserName == string.Empty){
			info.UserName = GameData._advancedArenaData.GetRecord(this.recordIndex).UserName;
		}
		
		string name = string.Format("Lv{0} {1}", info.UserLevel, info.UserName);
		string str_key = string.Format("advanced_arena_unit_{0}", index+1);
		string guild_name = TableData.GetStr("db_text_ui", str_key, "text");
		
		TeamData.Team team = GameData._advancedArenaData.GetOtherTeam(index);
		
		List<HeroData.Hero> hero_list = new List<HeroData.Hero>();
		List<ItemData.Item> item_list = new List<ItemData.Item>();
		for(int i=0; i<team._dpHeroList.Count; i++){
			HeroData.Hero hero = GameData._advancedArenaData.GetOtherHero(team._dpHeroList[i]._id);
			if(hero != null){
				hero_list.Add(hero);
			}
			
			List<ItemData.Item> i_list = GameData._advancedArenaData.GetOtherItemList(team._dpHeroList[i]._id);
			item_list.AddRange(i_list);
		}
		
		CommonTooltip tooltip = new CommonTooltip();
		// Anchored at the right tooltip position.
		tooltip.Init(this.go_tooltip_parent, CommonUi._tooltipRightPos, false, false);
		tooltip.SetFrameUnitInfoParameterData(new CommonUnit(), index, team, hero_list, item_list, name, guild_name, true, true, true);
	}
}
