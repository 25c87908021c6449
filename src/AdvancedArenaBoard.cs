/*
 * Runs the arena status board: three tabs (전투기록, 랭킹 and 보상), a title showing tier and time, a
 * content panel and a tier popup menu. Clicks and game events go to the popup and panel first,
 * then to the board's own handling. TabManager updates the tab buttons and either redraws from
 * data already held or asks the server for fresh data. The server's output events redraw the panel
 * only if the tab is still the one that asked. The tier picked in the popup is kept in
 * view_tier_rank and drives the ranking request and the reward list.
 */
using System;
using UnityEngine;

public class AdvancedArenaBoard
{
    /// <summary>
    /// Starts as 전투기록, so the first Draw counts as no change and draws from data already held
    /// instead of sending a request.
    /// </summary>
    private AdvancedArenaBoard.Tab tab = AdvancedArenaBoard.Tab.전투기록;
    private Transform trsf_board;
    private GameObject go_btn_rankOff;
    private GameObject go_btn_rankOn;
    private GameObject go_btn_rewardOff;
    private GameObject go_btn_rewardOn;
    private GameObject go_btn_registerOff;
    private GameObject go_btn_registerOn;
    private AdvancedArenaBoardTitle adv_board_title;
    private AdvancedArenaPopupMenu adv_popup_menu;
    private AdvancedArenaBoardPanel adv_panel;
    /// <summary>
    /// Tier whose title, ranking and rewards are shown. Every DrawTitle call sets it, including the
    /// own-tier draw for the battle record.
    /// </summary>
    private AdvancedArenaData.Tier view_tier_rank;

    public void Init(Transform parentPage)
    {
        this.trsf_board = parentPage.Find("Anchor/StatusBoard");
        if (this.trsf_board == null)
        {
            Util.Assert(false, "AdvancedArenaBoard.cs/Init()/trsf_board ? null");
        }
        else
        {
            this.trsf_board.gameObject.SetActive(true);
            this.go_btn_rankOff = this.trsf_board.Find("Tab_Bn/Bn_Ranking_Off").gameObject;
            this.go_btn_rankOn = this.trsf_board.Find("Tab_Bn/Bn_Ranking_On").gameObject;
            this.go_btn_rewardOff = this.trsf_board.Find("Tab_Bn/Bn_Reward_Off").gameObject;
            this.go_btn_rewardOn = this.trsf_board.Find("Tab_Bn/Bn_Reward_On").gameObject;
            this.go_btn_registerOff = this.trsf_board.Find("Tab_Bn/Bn_Rank_Register_Off").gameObject;
            this.go_btn_registerOn = this.trsf_board.Find("Tab_Bn/Bn_Rank_Register_On").gameObject;
            this.adv_board_title = new AdvancedArenaBoardTitle();
            this.adv_board_title.Init(this.trsf_board);
            this.adv_panel = new AdvancedArenaBoardPanel();
            this.adv_panel.Init(this.trsf_board);
            // The popup menu gets no Init here; it receives its parent transform each time Active
            // is called.
            this.adv_popup_menu = new AdvancedArenaPopupMenu();
        }
    }

    public void Uninit()
    {
        // Each child is set to null after Uninit, so a repeat call skips it.
        if (this.adv_popup_menu != null)
            this.adv_popup_menu.Uninit();
        this.adv_popup_menu = null;
        if (this.adv_panel != null)
            this.adv_panel.Uninit();
        this.adv_panel = null;
        if (this.adv_board_title != null)
            this.adv_board_title.Uninit();
        this.adv_board_title = null;
        this.go_btn_rankOff = null;
        this.go_btn_rankOn = null;
        this.go_btn_registerOff = null;
        this.go_btn_registerOn = null;
        this.go_btn_rewardOff = null;
        this.go_btn_rewardOn = null;
        this.trsf_board = null;
    }

    /// <summary>
    /// When a panel exists, its return value replaces the handled value set above.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool handled = false;
        switch (gameEvent)
        {
            case Pj1.GameEvent.UnixTimeSecPass:
                // The title's time display is refreshed on each UnixTimeSecPass event.
                if (this.adv_board_title != null)
                    this.adv_board_title.DrawTime();
                handled = true;
                break;
            case Pj1.GameEvent.AdvPvPInfoOutput:
                this.ReceiveAdvPvPInfo();
                handled = true;
                break;
            case Pj1.GameEvent.AdvPvPRankingListOutput:
                this.ReceiveAdvRankingList();
                handled = true;
                break;
        }
        if (this.adv_panel != null)
            handled = this.adv_panel.OnGameEvent(gameEvent, eventData);
        return handled;
    }

    public void OnClick(GameObject uiObj)
    {
        // The popup and panel see every click before the board's own switch, whatever the button.
        if (this.adv_popup_menu != null)
            this.adv_popup_menu.OnClick(uiObj);
        if (this.adv_panel != null)
            this.adv_panel.OnClick(uiObj);
        switch (uiObj.name)
        {
            case "Bn_PopupMenu":
                // The handler receives the tier picked in the popup; the tier currently shown is
                // passed along to the popup.
                this.adv_popup_menu.Active(this.trsf_board, new AdvancedArenaPopupMenu.ClickHandler(this.PopupMenuHandler), this.view_tier_rank);
                break;
            // Bn_Rank_Register_Off selects the 전투기록 tab.
            case "Bn_Rank_Register_Off":
                this.TabManager(AdvancedArenaBoard.Tab.전투기록);
                break;
            case "Bn_Ranking_Off":
                this.TabManager(AdvancedArenaBoard.Tab.랭킹);
                break;
            case "Bn_Reward_Off":
                this.TabManager(AdvancedArenaBoard.Tab.보상);
                break;
        }
    }

    public void Draw()
    {
        this.TabManager(AdvancedArenaBoard.Tab.전투기록);
        this.adv_board_title.DrawTime();
    }

    public void DrawTitle(AdvancedArenaData.Tier tier)
    {
        this.view_tier_rank = tier;
        // The title text key uses the tier's integer value; a tier with value 2, for example,
        // reads advanced_arena_league_2 from db_text_ui. Drawing a title also closes the popup
        // menu.
        string key = string.Format("advanced_arena_league_{0}", (int)tier);
        string title = TableData.GetStr("db_text_ui", key, "text");
        this.adv_board_title.DrawTitle(title);
        this.adv_board_title.DrawTier((int)this.view_tier_rank);
        this.adv_popup_menu.Deactive();
    }

    /// <summary>
    /// tabChanged means the tab changed. Re-selecting the current tab redraws from cached data. Switching
    /// tabs requests fresh data from the server, except 보상, which is drawn directly.
    /// </summary>
    public void TabManager(AdvancedArenaBoard.Tab clickTab)
    {
        bool tabChanged = this.tab != clickTab;
        this.tab = clickTab;
        // Each tab has an Off and an On button, and only the selected tab shows its On button.
        this.go_btn_rankOff.SetActive(this.tab != AdvancedArenaBoard.Tab.랭킹);
        this.go_btn_rankOn.SetActive(this.tab == AdvancedArenaBoard.Tab.랭킹);
        this.go_btn_registerOff.SetActive(this.tab != AdvancedArenaBoard.Tab.전투기록);
        this.go_btn_registerOn.SetActive(this.tab == AdvancedArenaBoard.Tab.전투기록);
        this.go_btn_rewardOff.SetActive(this.tab != AdvancedArenaBoard.Tab.보상);
        this.go_btn_rewardOn.SetActive(this.tab == AdvancedArenaBoard.Tab.보상);
        // The tier popup is offered only on 랭킹 and 보상, since 전투기록 always shows the player's own
        // tier.
        bool isActive = this.tab != AdvancedArenaBoard.Tab.전투기록;
        this.adv_board_title.SetVisiblePopupMenu(isActive);
        if (!tabChanged)
        {
            // Re-selecting 보상 changes only the button states.
            switch (this.tab)
            {
                case AdvancedArenaBoard.Tab.전투기록:
                    this.DrawBattleRecord();
                    break;
                case AdvancedArenaBoard.Tab.랭킹:
                    this.DrawRankingList();
                    break;
            }
        }
        else
        {
            // If view_tier_rank still holds the enum's default value, 젬스톤 is drawn first, so
            // ranking and reward work with a set tier.
            if (this.view_tier_rank == default(AdvancedArenaData.Tier))
            {
                this.DrawTitle(AdvancedArenaData.Tier.젬스톤);
            }
            switch (this.tab)
            {
                case AdvancedArenaBoard.Tab.전투기록:
                    this.RequestAdvPvPInfo();
                    break;
                case AdvancedArenaBoard.Tab.랭킹:
                    this.RequestAdvRankingList();
                    break;
                case AdvancedArenaBoard.Tab.보상:
                    this.DrawRewardList();
                    break;
            }
        }
    }

    private void DrawBattleRecord()
    {
        // Uses own tier, which also becomes view_tier_rank, so switching to 랭킹 afterwards requests
        // that tier's ranking.
        this.DrawTitle(GameData._advancedArenaData.MyTier);
        this.adv_panel.DrawBattleRecord();
    }

    private void DrawRankingList()
    {
        this.DrawTitle(this.view_tier_rank);
        this.adv_panel.DrawRankingList();
    }

    private void DrawRewardList()
    {
        this.DrawTitle(this.view_tier_rank);
        this.adv_panel.DrawRewardList(this.view_tier_rank);
    }

    private void RequestAdvPvPInfo()
    {
        Pj1.RequestWww("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput(), true);
    }

    private void RequestAdvRankingList()
    {
        // The ranking request is for whatever tier view_tier_rank holds at the time.
        Pj1.RequestWww("adv_pvp_ranking", Protocol.AdvancedArenaRankingList.MakeInput(this.view_tier_rank), true);
    }

    private void ReceiveAdvPvPInfo()
    {
        // A reply that arrives after the user has moved to another tab is ignored.
        if (this.tab != AdvancedArenaBoard.Tab.전투기록)
        {
            return;
        }
        this.DrawBattleRecord();
    }

    private void ReceiveAdvRankingList()
    {
        if (this.tab != AdvancedArenaBoard.Tab.랭킹)
        {
            return;
        }
        this.DrawRankingList();
    }

    private void PopupMenuHandler(AdvancedArenaData.Tier tier)
    {
        this.DrawTitle(tier);
        switch (this.tab)
        {
            case AdvancedArenaBoard.Tab.랭킹:
                this.RequestAdvRankingList();
                break;
            case AdvancedArenaBoard.Tab.보상:
                this.DrawRewardList();
                break;
        }
    }

    public enum Tab
    {
        Invalid,
        전투기록,
        랭킹,
        보상,
    }
}
