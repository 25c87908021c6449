/*
 * Shows the outcome of an arena battle or replay, using the winner, battle type, points, action
 * count and team lists that AdvancedArenaBattlePage left in GameData._advancedArenaData. Activate
 * loads the UI prefab if needed, then draws the win or lose title, the total action count and a 3
 * by 5 grid of hero statistics slots for the team being viewed. The team buttons switch which side
 * the grid shows. The OK button requests adv_pvp_info, and the page moves to AdvancedArenaPage
 * when that request's output event arrives. Deactivate destroys the UI, so every activation
 * rebuilds it.
 */
using System;
using UnityEngine;

public class AdvancedArenaBattleResult : BasePage
{
    /// <summary>
    /// Side whose heroes the grid shows; each Activate resets it to the player's own team.
    /// </summary>
    private BattlePlayer.Team viewTeam;
    private Transform trsf_result;
    private GameObject go_result_win;
    private GameObject go_replay_win;
    private GameObject go_result_lose;
    private GameObject go_replay_lose;
    private GameObject go_rating;
    private GameObject go_replay_end;
    private UILabel lbl_battle_time;
    private AdvancedArenaStatisticsCompnent comp_rating;
    /// <summary>
    /// Indexed [team, slot]: three teams with up to five heroes each.
    /// </summary>
    private AdvancedArenaStatisticsSlot[,] adv_statistics_slot_unit;

    public override string GetPageName()
    {
        return "AdvancedArenaBattleResult";
    }

    public override void Init()
    {
        base.Init();
        GameObject uiPage = Util.AddUiPage(14, "UiPage/AdvancedArena/UI_AdvancedArena_BattleResult", true, true, true, true);
        if (uiPage == null)
        {
            Util.Assert(false, "AdvancedArenaBattleResult.cs/Init()/pageGo ? null");
        }
        else
        {
            this.trsf_result = uiPage.transform;
            this.trsf_result.gameObject.SetActive(true);
            this.go_result_win = this.trsf_result.Find("Anchor/Result_Win").gameObject;
            this.go_replay_win = this.trsf_result.Find("Anchor/Replay_Win").gameObject;
            this.go_result_lose = this.trsf_result.Find("Anchor/Result_Lose").gameObject;
            this.go_replay_lose = this.trsf_result.Find("Anchor/Replay_Lose").gameObject;
            this.go_rating = this.trsf_result.Find("Anchor/Rating").gameObject;
            this.go_replay_end = this.trsf_result.Find("Anchor/Label_Replay_End").gameObject;
            // All title variants start hidden; DrawResultTitle turns on the ones that match the
            // battle type and result.
            this.go_replay_lose.SetActive(false);
            this.go_result_lose.SetActive(false);
            this.go_replay_win.SetActive(false);
            this.go_result_win.SetActive(false);
            this.go_rating.SetActive(false);
            this.go_replay_end.SetActive(false);
            this.comp_rating = this.trsf_result.Find("Anchor/Rating").GetComponent<AdvancedArenaStatisticsCompnent>();
            this.lbl_battle_time = this.trsf_result.Find("Anchor/Label_Battle_Time").GetComponent<UILabel>();
            this.adv_statistics_slot_unit = new AdvancedArenaStatisticsSlot[3, 5];
            for (int team = 0; team < this.adv_statistics_slot_unit.GetLength(0); ++team)
            {
                for (int slot = 0; slot < this.adv_statistics_slot_unit.GetLength(1); ++slot)
                {
                    this.adv_statistics_slot_unit[team, slot] = new AdvancedArenaStatisticsSlot();
                    // Each slot binds to the child at Anchor/Members/Unit_{team}/{slot}; for
                    // example, team 1 slot 4 uses Anchor/Members/Unit_1/4.
                    string path = string.Format("Anchor/Members/Unit_{0}/{1}", team, slot);
                    this.adv_statistics_slot_unit[team, slot].Init(this.trsf_result.Find(path));
                }
            }
        }
    }

    public override void Uninit()
    {
        base.Uninit();
        this.comp_rating = null;
        // The slots exist only if Init got a UI page, hence the null check.
        if (this.adv_statistics_slot_unit != null)
        {
            for (int team = 0; team < this.adv_statistics_slot_unit.GetLength(0); ++team)
            {
                for (int slot = 0; slot < this.adv_statistics_slot_unit.GetLength(1); ++slot)
                    this.adv_statistics_slot_unit[team, slot].Uninit();
            }
        }
        this.adv_statistics_slot_unit = null;
        this.lbl_battle_time = null;
        this.go_rating = null;
        this.go_replay_end = null;
        this.go_replay_lose = null;
        this.go_result_lose = null;
        this.go_replay_win = null;
        this.go_result_win = null;
        // Destroying the page object means the next Activate's Init loads the prefab again.
        if (this.trsf_result != null)
            UnityEngine.Object.Destroy(this.trsf_result.gameObject);
        this.trsf_result = null;
    }

    public override void Activate()
    {
        Util.FadeIn(1, 0.5f, 0.0f);
        if (!this._isInit)
            this.Init();
        base.Activate();
        this.viewTeam = GameData._advancedArenaData.BattleMyTeam;
        this.trsf_result.gameObject.SetActive(true);
        this.DrawResultTitle();
        this.DrawBattleTime();
        this.DrawStatisticsSlot();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if (!this._isInit)
            return;
        this.Uninit();
    }

    public override void Update()
    {
        base.Update();
    }

    public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        if (!this.IsActive())
            return false;
        switch (gameEvent)
        {
            case Pj1.GameEvent.AdvPvPInfoOutput:
                this.SetNextPage("AdvancedArenaPage");
                return true;
            default:
                return false;
        }
    }

    public override void OnClick(GameObject uiObj)
    {
        if (!this.IsActive())
            return;
        switch (uiObj.name)
        {
            case "Bn_BattleResult_Ok":
                // Pressing OK doesn't leave the page by itself; the page change happens in
                // OnGameEvent when AdvPvPInfoOutput arrives.
                Pj1.RequestWww("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput(), true);
                break;
            case "Bn_MyTeam":
                this.viewTeam = GameData._advancedArenaData.BattleMyTeam;
                this.DrawStatisticsSlot();
                break;
            case "Bn_OtherTeam":
                // The other side is left whenever own team is anything but left, and right
                // otherwise.
                this.viewTeam = GameData._advancedArenaData.BattleMyTeam != BattlePlayer.Team.left ? BattlePlayer.Team.left : BattlePlayer.Team.right;
                this.DrawStatisticsSlot();
                break;
        }
    }

    private void DrawResultTitle()
    {
        // The player won when BattleWinTeam equals BattleMyTeam.
        bool isMyWin = GameData._advancedArenaData.BattleWinTeam == GameData._advancedArenaData.BattleMyTeam;
        if (GameData._advancedArenaData.BattleType == BattlePlayer.BattleType.AdvPvPBattle)
        {
            this.go_result_win.SetActive(isMyWin);
            this.go_result_lose.SetActive(!isMyWin);
            this.go_rating.SetActive(true);
            this.go_replay_end.SetActive(false);
            // DrawRankResultInfo is subscribed to onVariationEnd, then the point animation from
            // OldPoint to Point is set and played.
            this.comp_rating.onVariationEnd += new AdvancedArenaStatisticsCompnent.OnVariationEnd(this.comp_rating.DrawRankResultInfo);
            this.comp_rating.SetValue(GameData._advancedArenaData.OldPoint, GameData._advancedArenaData.Point, 0);
            this.comp_rating.PlayVariationValue();
        }
        else
        {
            // Types other than battle and replay leave every title hidden.
            if (GameData._advancedArenaData.BattleType != BattlePlayer.BattleType.AdvPvPReplay)
            {
                return;
            }
            this.go_replay_win.SetActive(isMyWin);
            this.go_replay_lose.SetActive(!isMyWin);
            this.go_rating.SetActive(false);
            this.go_replay_end.SetActive(true);
        }
    }

    private void DrawBattleTime()
    {
        // N0 adds group separators and drops decimals; for example, 12345 becomes 12,345 under a
        // culture that groups with commas. The result fills the format slot of the table text.
        string actionCount = string.Format("{0:N0}", GameData._advancedArenaData.GetTotalActionCount());
        string format = TableData.GetStr("db_advanced_arena", "advanced_arena_total_actor_count", "text");
        this.lbl_battle_time.text = string.Format(format, actionCount);
    }

    private void DrawStatisticsSlot()
    {
        // The enum name gives the key "left" or "right" that GetBattleTeamArr expects.
        string teamKey = this.viewTeam.ToString();
        TeamData.Team[] battleTeamArr = GameData._advancedArenaData.GetBattleTeamArr(teamKey);
        for (int team = 0; team < this.adv_statistics_slot_unit.GetLength(0); ++team)
        {
            for (int slot = 0; slot < this.adv_statistics_slot_unit.GetLength(1); ++slot)
            {
                // Slots past the team's hero count are drawn empty; a team of three fills slots 0
                // to 2 and clears slots 3 and 4.
                if (slot < battleTeamArr[team]._dpHeroList.Count)
                {
                    TeamData.Team.DpHero dpHero = battleTeamArr[team]._dpHeroList[slot];
                    this.adv_statistics_slot_unit[team, slot].Draw(teamKey, dpHero);
                }
                else
                    this.adv_statistics_slot_unit[team, slot].DrawEmpty();
            }
        }
    }
}
