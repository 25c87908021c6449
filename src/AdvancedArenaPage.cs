/*
 * Runs the main arena page. Init loads the page prefab hidden, finds the fight and cooldown
 * buttons, and creates the register, rank, unit-view, board and season-result parts. Activate
 * opens the season result, draws every part from GameData._advancedArenaData and then shows the
 * page. Game events go to the board first, and clicks go to the board and the season result,
 * before the page handles its own cases. Each UnixTimeSecPass event refreshes the fight and
 * cooldown buttons, and a battle request leads to the battle page once AdvPvPBattleOutput arrives.
 * Deactivate hides the page and runs Uninit, so Init has to run again before the next Activate.
 */
using UnityEngine;

public class AdvancedArenaPage : BasePage
{
    /// <summary>
    /// Root of the page prefab. Every lookup in Init is relative to it, and Uninit destroys its
    /// GameObject.
    /// </summary>
    private Transform trsf_page = null;
    private GameObject go_btn_fight = null;
    private GameObject go_btn_cooltime = null;
    private UILabel lbl_cooltime = null;

    private AdvancedArenaRegister adv_register = null;
    private AdvancedArenaRank adv_rank = null;
    private AdvancedArenaUnitView adv_unitView = null;
    private AdvancedArenaBoard adv_status_board = null;
    private AdvancedArenaSeasonResult adv_season_result = null;

    public override string GetPageName()
    {
        return "AdvancedArenaPage";
    }

    public override void Init()
    {
        base.Init();

        // The page is added as UI page 14. If that fails, Init stops after the assert and no part
        // is created.
        GameObject pageGo = Util.AddUiPage(14, "UiPage/AdvancedArena/UI_AdvancedArena_Main", true, true, true, true);

        if (pageGo == null)
        {
            Util.Assert(false, "AdvancedArenaPage.cs/Init()/pageGo ? null");

            return;
        }

        trsf_page = pageGo.transform;
        // Stays hidden until Activate has drawn its contents.
        trsf_page.gameObject.SetActive(false);

        go_btn_fight = trsf_page.Find("Anchor/Frame/Bn_Fight").gameObject;
        go_btn_cooltime = trsf_page.Find("Anchor/Frame/Bn_Cooltime").gameObject;

        // Both buttons start hidden, and CheckPlay decides which one to show.
        go_btn_fight.SetActive(false);
        go_btn_cooltime.SetActive(false);

        lbl_cooltime = trsf_page.Find("Anchor/Frame/Bn_Cooltime/Label_Text").GetComponent<UILabel>();

        // 등록 UI
        adv_register = new AdvancedArenaRegister();
        // The register and board get the page root and find their own children; the rank and unit
        // view get their own subtrees.
        adv_register.Init(trsf_page);

        // 순위 UI
        adv_rank = new AdvancedArenaRank();
        adv_rank.Init(trsf_page.Find("Anchor/MyRank"));

        // 유닛 UI
        adv_unitView = new AdvancedArenaUnitView();
        adv_unitView.Init(trsf_page.Find("Anchor/UnitView"));

        // 게시물
        adv_status_board = new AdvancedArenaBoard();
        adv_status_board.Init(trsf_page);

        // 시즌결과
        adv_season_result = new AdvancedArenaSeasonResult();
    }

    public override void Uninit()
    {
        base.Uninit();

        lbl_cooltime = null;
        adv_season_result = null;
        go_btn_fight = go_btn_cooltime = null;

        // Each part releases its own references and objects before the page root that holds their
        // UI is destroyed below.
        if (adv_status_board != null)
        {
            adv_status_board.Uninit();
            adv_status_board = null;
        }

        if (adv_register != null)
        {
            adv_register.Uninit();
            adv_register = null;
        }

        if (adv_rank != null)
        {
            adv_rank.Uninit();
            adv_rank = null;
        }

        if (adv_unitView != null)
        {
            adv_unitView.Uninit();
            adv_unitView = null;
        }

        if (trsf_page != null)
            Object.Destroy(trsf_page.gameObject);

        trsf_page = null;

        PageMemoryReflash.DirectClear();
    }

    public override void Activate()
    {
        Util.FadeIn(1, 0.5f, 0.0f);

        base.Activate();

        // Both handlers close the season result; the reward handler also switches the board to its
        // reward tab.
        adv_season_result.Active(this.SeasonResultOkHandler, this.SeasonResultRewardHandler);
        // The player's current tier is copied into OptionConfig every time the page is activated.
        OptionConfig.SetAdvancedArenaTier(GameData._advancedArenaData.MyTier);

        // Draw runs before the page object is switched on, so the page is filled before it becomes
        // visible.
        Draw();

        trsf_page.gameObject.SetActive(true);

        CommonUi._topUiOfCampPage.Active(trsf_page.gameObject.layer, TextMacro.TextUI.Text_상급투기장);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        trsf_page.gameObject.SetActive(false);

        CommonUi.TooltipClear();
        CommonUi._topUiOfCampPage.Deactive();

        // Deactivating also runs Uninit when the page was initialised, so no page objects remain
        // after a deactivate.
        if (_isInit == true)
            Uninit();
    }

    public override void Appear()
    {
        base.Appear();

        // Appear and Hide only toggle visibility and the top bar. Unlike Activate and Deactivate,
        // they neither redraw nor tear anything down.
        trsf_page.gameObject.SetActive(true);

        CommonUi._topUiOfCampPage.Active(trsf_page.gameObject.layer, TextMacro.TextUI.Text_상급투기장);
    }

    public override void Hide()
    {
        base.Hide();

        trsf_page.gameObject.SetActive(false);
        CommonUi._topUiOfCampPage.Deactive();
    }

    public override void Close()
    {
        base.Close();

        // Closing always leads to "PvPLobbyPage".
        SetNextPage("PvPLobbyPage");
    }

    public override void Update()
    {
        base.Update();
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
    }

    public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        // The board sees every event first and its answer is kept, unless one of the page's own
        // cases below also claims the event and forces true.
        bool isRegister = false;

        if (adv_status_board != null)
            isRegister = adv_status_board.OnGameEvent(gameEvent, eventData);

        switch (gameEvent)
        {

            // Re-checking on every tick keeps the remaining-time label and the fight/cooldown swap
            // current while the page is open.
            case Pj1.GameEvent.UnixTimeSecPass:
                CheckPlay();
                isRegister = true;
                break;

            // This is the reply to the request sent by RequestBattle; only then does the page move
            // to the battle page.
            case Pj1.GameEvent.AdvPvPBattleOutput:
                ReceiveBattle();
                isRegister = true;
                break;
        }

        return isRegister;
    }

    // 클릭 처리
    public override void OnClick(GameObject uiObj)
    {
        // Clicks are ignored while the page is inactive. The board and the season result receive
        // each click before the page's own switch.
        if (IsActive() == false)
            return;

        base.OnClick(uiObj);

        if (adv_status_board != null)
            adv_status_board.OnClick(uiObj);

        if (adv_season_result != null)
            adv_season_result.OnClick(uiObj);

        // Buttons are matched by GameObject name, so any clicked object under this page with one
        // of these names triggers the action.
        switch (uiObj.name)
        {
            case "Bn_UnitEdit":
                SetNextPage("AdvancedArenaUnitEdit");
                break;

            case "Bn_Fight":
                RequestBattle();
                break;

            case "Bn_Close":
                Close();
                break;

            case "Bn_Help":
                CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.상급투기장);
                break;
        }
    }


//  상급 투기장 일반 배틀
    private void RequestBattle()
    {
        // The result arrives later as the AdvPvPBattleOutput event, which is handled by
        // ReceiveBattle.
        Pj1.RequestWww("adv_pvp_battle", Protocol.AdvancedArenaBattle.MakeInput("0"), true);
    }

    // 배틀 입장 처리
    private void ReceiveBattle()
    {
        // The team side is stored in the shared arena data before the battle page opens.
        GameData._advancedArenaData.BattleMyTeam = BattlePlayer.Team.left;
        SetNextPage("AdvancedArenaBattlePage");
    }


// UI 출력

    private void Draw()
    {
        // CheckPlay sets the button state first, and then each part redraws itself.
        CheckPlay();

        adv_rank.Draw();
        adv_register.Draw();
        adv_unitView.Draw();
        adv_status_board.Draw();
    }

    private void SeasonResultOkHandler()
    {
        adv_season_result.Deactive();
    }

    private void SeasonResultRewardHandler()
    {
        adv_season_result.Deactive();

        // After closing the result popup, the board jumps to the AdvancedArenaBoard.Tab.보상 tab.
        adv_status_board.TabManager(AdvancedArenaBoard.Tab.보상);
    }

    private void CheckPlay()
    {
        // With no arena data both buttons stay hidden; otherwise exactly one of fight and cooldown
        // is shown.
        if (GameData._advancedArenaData.Empty)
        {
            go_btn_cooltime.SetActive(false);
            go_btn_fight.SetActive(false);
        }
        else
        {
            bool isCool = GameData._advancedArenaData.IsCooltime;
            go_btn_cooltime.SetActive(isCool);
            go_btn_fight.SetActive(!isCool);

            // 남은 시간 보여주기
            if (isCool)
            {
                // Only minutes and seconds of the remaining span are printed, so 1h 02m 05s shows
                // "02:05" and 7 seconds shows "00:07".
                System.TimeSpan span = Util.GetRemainingTimeSpan(GameData._advancedArenaData.NextPlayTime);
                string time = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);

                lbl_cooltime.text = time;
            }
        }
    }
}
