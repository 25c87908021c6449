/*
 * Plays an arena PvP battle or replay from a server battle XML document through the shared
 * Pj1._battlePlayer. Callers hand over the document and type with SetBattleDoc, and for replays
 * the opponent and their own tier and level with SetInfo, before Activate. Activate then runs
 * Battle or Replay, which build a new battle player, fill in both sides' user info and show the
 * start UI. Update steps the player each frame and moves through the rounds; after the last round
 * it stores the winner and statistics in GameData._advancedArenaData and switches to
 * AdvancedArenaBattleResult. Deactivate tears the battle player down and sets it back to null.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using UnityEngine;

public class AdvancedArenaBattlePage : BasePage
{
    /// <summary>
    /// Opponent id. It comes from SetInfo, and Battle replaces it with the document's opponent node
    /// when that node exists.
    /// </summary>
    private string userId = string.Empty;
    /// <summary>
    /// Activate uses this to choose between Battle and Replay; only SetBattleDoc changes it.
    /// </summary>
    private BattlePlayer.BattleType _battleType = BattlePlayer.BattleType.AdvPvPBattle;
    /// <summary>
    /// Opponent display info for the start UI. It comes from SetInfo, or Battle rebuilds it when
    /// the document has an opponent node.
    /// </summary>
    private AdvancedArenaData.BaseInfo matchUserInfo;
    private BattlePlayer.UserInfo _leftUserInfo;
    private BattlePlayer.UserInfo _rightUserInfo;
    private XmlDocument _battleDoc;
    /// <summary>
    /// Own tier and level at the time of the replayed battle. These are used instead of the current
    /// values when _battleType is AdvPvPReplay.
    /// </summary>
    private AdvancedArenaData.Tier replayMyTier;
    private int replayMyLevel;

    public override string GetPageName()
    {
        return "AdvancedArenaBattlePage";
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Uninit()
    {
        base.Uninit();
        this.matchUserInfo = null;
        this._leftUserInfo = null;
        this._rightUserInfo = null;
        this._battleDoc = null;
    }

    public override void Activate()
    {
        if (!this._isInit)
            this.Init();
        base.Activate();
        // Hides the camp main page as a background while the battle is shown, if that page is in
        // the current stage's table.
        CampMainPage campMainPage = Pj1._gameMgr._stageMgr._curStage._pageTable["CampMainPage"] as CampMainPage;
        if (campMainPage != null)
        {
            campMainPage.SetVisibleAsBackground(false);
        }
        // Any type other than these two starts no battle.
        if (this._battleType == BattlePlayer.BattleType.AdvPvPBattle)
            this.Battle();
        else if (this._battleType == BattlePlayer.BattleType.AdvPvPReplay)
            this.Replay();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Teardown is needed because Battle and Replay assert that Pj1._battlePlayer is null
        // before creating one. These calls don't check the player for null, so the page expects to
        // have been activated with a battle.
        if (Pj1._battlePlayer.IsActiveBattleSeq())
            Pj1._battlePlayer.DeactivateBattleSeq();
        Pj1._battlePlayer.DeactivateBattleEnv();
        Pj1._battlePlayer.Uninit();
        Pj1._battlePlayer = null;
        ResourcesBundle.UnloadAllMemoryData(false, true);
        ResourcesBundle.UnloadUnusedAssets();
        if (!this._isInit)
            return;
        this.Uninit();
    }

    public override void Update()
    {
        base.Update();
        // Nothing is stepped until a battle sequence is active.
        if (Pj1._battlePlayer == null || !Pj1._battlePlayer.IsActiveBattleSeq())
            return;
        if (!Pj1._battlePlayer.IsEnd())
            Pj1._battlePlayer.Update();
        // IsEnd is checked again after the step, so a round that finishes during this frame is
        // handled in the same frame.
        if (!Pj1._battlePlayer.IsEnd())
            return;
        BattlePlayer.Team winTeam = Pj1._battlePlayer.GetWinTeam();
        Pj1._battlePlayer.DeactivateBattleSeq();
        // Rounds are numbered from 0. With _totalBattleCount 3, the end of round 0 gives nextRound
        // 1, which starts. The end of round 2 gives 3, which falls through to the results branch.
        int nextRound = Pj1._battlePlayer._curBattleSeqIdx + 1;
        if (nextRound < Pj1._battlePlayer._totalBattleCount)
        {
            Pj1._battlePlayer.ActivateBattleSeq_ForSimResultPlay(nextRound);
            // The next round starts paused while the round-end UI is shown. The side passed is
            // "left" only when the left team won, and "right" for any other winner value.
            Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;
            string type = winTeam != BattlePlayer.Team.left ? "right" : "left";
            Pj1._battlePlayer._newBattleUi.ActiveForAdvPvPDefeat(type);
        }
        else
        {
            // AdvancedArenaBattleResult reads these values for its title and its team toggle.
            GameData._advancedArenaData.BattleType = Pj1._battlePlayer._battleType;
            GameData._advancedArenaData.BattleWinTeam = winTeam;
            XmlNode documentElement = this._battleDoc.DocumentElement;
            XmlNodeList nodeList = null;
            // The root element of the fin_stat path differs between battle and replay documents.
            // For any other type, nodeList stays null when it is passed on.
            if (Pj1._battlePlayer._battleType == BattlePlayer.BattleType.AdvPvPBattle)
                nodeList = documentElement.SelectNodes("adv_pvp_battle/battle_list/battle/fin_stat");
            else if (Pj1._battlePlayer._battleType == BattlePlayer.BattleType.AdvPvPReplay)
                nodeList = documentElement.SelectNodes("adv_pvp_battle_replay/battle_list/battle/fin_stat");
            GameData._advancedArenaData.SetStatistics(nodeList);
            this.SetNextPage("AdvancedArenaBattleResult");
        }
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
        // LateUpdate reaches the player only while a sequence is active and not yet ended.
        if (!this.IsActive() || (Pj1._battlePlayer == null || !Pj1._battlePlayer.IsActiveBattleSeq()) || Pj1._battlePlayer.IsEnd())
            return;
        Pj1._battlePlayer.LateUpdate();
    }

    public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        if (!this.IsActive())
            return false;
        // While this page is active, it claims the info output event without taking any action.
        if (gameEvent == Pj1.GameEvent.AdvPvPInfoOutput)
            return true;
        return false;
    }

    public override void OnClick(GameObject uiObj)
    {
        if (!this.IsActive())
            return;
    }

    /// <summary>
    /// Stores the opponent data and own replay data that Replay and BattleUi read. _userLevel goes
    /// through Convert.ToInt32, which throws on non-numeric text. The team is written to
    /// GameData._advancedArenaData.BattleMyTeam, which Battle, Replay, BattleUi and the result page
    /// all read.
    /// </summary>
    public void SetInfo(AdvancedArenaData.Tier tier, string _userId, string _userName, string _userLevel, int old_point, int old_best_point, AdvancedArenaData.Tier myReplayTier, int myReplayLevel, BattlePlayer.Team _myTeam)
    {
        this.userId = _userId;
        this.matchUserInfo = new AdvancedArenaData.BaseInfo();
        this.matchUserInfo.CurTier = tier;
        this.matchUserInfo.UserName = _userName;
        this.matchUserInfo.UserLevel = Convert.ToInt32(_userLevel);
        this.matchUserInfo.Point = old_point;
        this.matchUserInfo.BestPoint = old_best_point;
        this.replayMyTier = myReplayTier;
        this.replayMyLevel = myReplayLevel;
        GameData._advancedArenaData.BattleMyTeam = _myTeam;
    }

    /// <summary>
    /// Must be called before Activate. Battle, Replay and Update read the document, and the type
    /// picks which path Activate takes.
    /// </summary>
    public void SetBattleDoc(XmlDocument battleDoc, BattlePlayer.BattleType battleType)
    {
        this._battleDoc = battleDoc;
        this._battleType = battleType;
    }

    public XmlDocument GetBattleDoc()
    {
        return this._battleDoc;
    }

    private void Battle()
    {
        // When the document has an adv_pvp_battle/opponent node, its attributes replace any
        // opponent data from SetInfo, and league is cast straight to a Tier value. Without that
        // node, matchUserInfo and userId must already be set.
        XmlNode documentElement = this._battleDoc.DocumentElement;
        XmlNode xmlNode = documentElement.SelectSingleNode("adv_pvp_battle/opponent");
        if (xmlNode != null)
        {
            this.userId = xmlNode.Attributes["user_id"].Value;
            this.matchUserInfo = new AdvancedArenaData.BaseInfo();
            this.matchUserInfo.UserName = xmlNode.Attributes["username"].Value;
            this.matchUserInfo.UserLevel = Convert.ToInt32(xmlNode.Attributes["level"].Value);
            this.matchUserInfo.Point = Convert.ToInt32(xmlNode.Attributes["old_pvp_score"].Value);
            this.matchUserInfo.BestPoint = Convert.ToInt32(xmlNode.Attributes["old_max_pvp_score"].Value);
            this.matchUserInfo.CurTier = (AdvancedArenaData.Tier) Convert.ToInt32(xmlNode.Attributes["league"].Value);
        }
        // The opponent goes on the side opposite BattleMyTeam. Own info uses the current level,
        // with _userNid and _userSid in the id and name positions.
        if (GameData._advancedArenaData.BattleMyTeam == BattlePlayer.Team.left)
        {
            this._rightUserInfo = new BattlePlayer.UserInfo(this.matchUserInfo.UserLevel.ToString(), this.userId, this.matchUserInfo.UserName);
            this._leftUserInfo = new BattlePlayer.UserInfo(GameData._userData._level.ToString(), GameData._userData._userNid, GameData._userData._userSid);
        }
        else
        {
            this._leftUserInfo = new BattlePlayer.UserInfo(this.matchUserInfo.UserLevel.ToString(), this.userId, this.matchUserInfo.UserName);
            this._rightUserInfo = new BattlePlayer.UserInfo(GameData._userData._level.ToString(), GameData._userData._userNid, GameData._userData._userSid);
        }
        // Only one battle player may exist at a time; Deactivate resets it to null.
        Util.Assert(Pj1._battlePlayer == null, string.Empty);
        Pj1._battlePlayer = BattlePlayer.New();
        Pj1._battlePlayer.Init(false);
        Pj1._battlePlayer._battleType = this._battleType;
        Util.Assert(!Pj1._battlePlayer.IsActiveBattleSeq(), string.Empty);
        // Battle passes Team.left as the last argument, while Replay passes BattleMyTeam. Round 0
        // is then activated and the start UI is drawn.
        Pj1._battlePlayer.ActivateBattleEnv_ForSimResultPlay(this._battleDoc, documentElement.SelectSingleNode("./adv_pvp_battle/battle_list"), this._leftUserInfo, this._rightUserInfo, BattlePlayer.Team.left);
        Pj1._battlePlayer.ActivateBattleSeq_ForSimResultPlay(0);
        this.BattleUi();
    }

    private void Replay()
    {
        XmlNode documentElement = this._battleDoc.DocumentElement;
        // Unlike Battle, opponent data comes only from SetInfo, and own level is replayMyLevel
        // rather than the current level.
        if (GameData._advancedArenaData.BattleMyTeam == BattlePlayer.Team.left)
        {
            this._rightUserInfo = new BattlePlayer.UserInfo(this.matchUserInfo.UserLevel.ToString(), this.userId, this.matchUserInfo.UserName);
            this._leftUserInfo = new BattlePlayer.UserInfo(this.replayMyLevel.ToString(), GameData._userData._userNid, GameData._userData._userSid);
        }
        else
        {
            this._leftUserInfo = new BattlePlayer.UserInfo(this.matchUserInfo.UserLevel.ToString(), this.userId, this.matchUserInfo.UserName);
            this._rightUserInfo = new BattlePlayer.UserInfo(this.replayMyLevel.ToString(), GameData._userData._userNid, GameData._userData._userSid);
        }
        Util.Assert(Pj1._battlePlayer == null, string.Empty);
        Pj1._battlePlayer = BattlePlayer.New();
        Pj1._battlePlayer.Init(false);
        Pj1._battlePlayer._battleType = this._battleType;
        Util.Assert(!Pj1._battlePlayer.IsActiveBattleSeq(), string.Empty);
        // Reads the battle list under adv_pvp_battle_replay rather than adv_pvp_battle.
        Pj1._battlePlayer.ActivateBattleEnv_ForSimResultPlay(this._battleDoc, documentElement.SelectSingleNode("./adv_pvp_battle_replay/battle_list"), this._leftUserInfo, this._rightUserInfo, GameData._advancedArenaData.BattleMyTeam);
        Pj1._battlePlayer.ActivateBattleSeq_ForSimResultPlay(0);
        this.BattleUi();
    }

    private void BattleUi()
    {
        // Three thumbnails per side, one per team, each taken from that team's leader hero code
        // and clothes index. GetBattleTeamArr must return at least three teams for each side.
        BattleUi.AdvThumbInfo[] battleLeftThumbInfo = new BattleUi.AdvThumbInfo[3];
        BattleUi.AdvThumbInfo[] battleRightThumbInfo = new BattleUi.AdvThumbInfo[3];
        TeamData.Team[] leftTeams = GameData._advancedArenaData.GetBattleTeamArr("left");
        TeamData.Team[] rightTeams = GameData._advancedArenaData.GetBattleTeamArr("right");
        for (int index = 0; index < battleLeftThumbInfo.Length; ++index)
        {
            uint leaderHeroId = leftTeams[index]._leaderHeroId;
            TeamData.Team.DpHero dpHero = leftTeams[index].GetDpHero(leaderHeroId);
            battleLeftThumbInfo[index] = new BattleUi.AdvThumbInfo();
            battleLeftThumbInfo[index].HeroCode = (int) dpHero._code;
            battleLeftThumbInfo[index].SkinCode = dpHero._clothesIndex;
        }
        for (int index = 0; index < battleRightThumbInfo.Length; ++index)
        {
            uint leaderHeroId = rightTeams[index]._leaderHeroId;
            TeamData.Team.DpHero dpHero = rightTeams[index].GetDpHero(leaderHeroId);
            battleRightThumbInfo[index] = new BattleUi.AdvThumbInfo();
            battleRightThumbInfo[index].HeroCode = (int) dpHero._code;
            battleRightThumbInfo[index].SkinCode = dpHero._clothesIndex;
        }
        // Own info for the start UI. Points and name come from current data; tier and level come
        // from the replay values when replaying, and from current ones otherwise.
        AdvancedArenaData.BaseInfo result = new AdvancedArenaData.BaseInfo();
        result.Point = GameData._advancedArenaData.OldPoint;
        result.BestPoint = GameData._advancedArenaData.BestPoint;
        result.UserName = GameData._userData._userSid;
        if (this._battleType == BattlePlayer.BattleType.AdvPvPReplay)
        {
            result.CurTier = this.replayMyTier;
            result.UserLevel = this.replayMyLevel;
        }
        else
        {
            result.CurTier = GameData._advancedArenaData.MyTier;
            result.UserLevel = GameData._userData._level;
        }
        // Playback stays paused while the start UI is shown.
        Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;
        Pj1._battlePlayer._newBattleUi.SetAdvancedArenaThumbUi(battleLeftThumbInfo, battleRightThumbInfo);
        // ActiveForAdvancedArenaBattleStart takes the left side first, so own info goes first only
        // when BattleMyTeam is left.
        if (GameData._advancedArenaData.BattleMyTeam == BattlePlayer.Team.left)
            Pj1._battlePlayer._newBattleUi.ActiveForAdvancedArenaBattleStart(result, this.matchUserInfo);
        else
            Pj1._battlePlayer._newBattleUi.ActiveForAdvancedArenaBattleStart(this.matchUserInfo, result);
        Pj1._battlePlayer._newBattleUi.SetActReplayText(Pj1._battlePlayer._battleType == BattlePlayer.BattleType.AdvPvPReplay);
    }
}
