/*
 * Runs the raid ("wanted") lineup page: the player's three team slots against up to three enemy
 * teams, a reward preview and a team bonus, and the start of the battle. Init builds the child
 * widgets and registers click and event handlers with the game manager. Activate picks a
 * background from the raid's Ep and Type, puts the player's ace team leader in the last slot and
 * requests raid_info; RecieveRaidInfo then fills the enemy data and shows the page. The other
 * slots are filled through WantedFriendSelect: Bn_Select records the slot in _selectIndex, and
 * OnClickCellHandler places the chosen helper there. Bn_Fight checks food and team size before
 * sending raid_battle_start, whose reply opens the wanted battle page with both teams.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class WantedPage : BasePage
{
    private GameObject _go = null;
    /// <summary>
    /// Created in Activate. Both Deactivate and Uninit destroy it and set it to null.
    /// </summary>
    private GameObject _bg = null;

    private WantedTeam _userTeam = null;
    private WantedTeam _enemyTeam = null;
    /// <summary>
    /// Three slots each. In the user array only the last index (2) is filled, with the player's ace
    /// team. The enemy arrays follow the order of the team nodes in the reply.
    /// </summary>
    private TeamData.Team[] _userTeamData = null;
    private TeamData.Team[] _enemyTeamData = null;
    /// <summary>
    /// Keeps each enemy team's raw XML so ViewEnemyUintInfo can pass it to the tooltip.
    /// </summary>
    private XmlNode[] _enemyNode = null;

    private RewardPreview _rewardPreview = null;
    private UnitBenefit _unitBenefit = null;
    private WantedFriendSelect _popupFriendSelect = null;
    private RaidInfo _raid;

    /// <summary>
    /// Set when RequestBattleStart finds no raid. Update clears it and shows a message box on its
    /// next run.
    /// </summary>
    private bool _isCoolTimeOver = false;

    /// <summary>
    /// The slot picked by the last unit button. -1 means none, and while it is -1
    /// OnClickCellHandler ignores popup picks.
    /// </summary>
    private int _selectIndex = -1;

    /// <summary>
    /// The value passed to the battle page. The switch in Activate sets it, and Deactivate resets
    /// it to -1.
    /// </summary>
    private int _battleBg = -1;

    public override string GetPageName()
    {
        return "WantedPage";
    }

    public void Init( GameObject go )
    {
        base.Init();
        _go = go;
        // The page stays hidden until RecieveRaidInfo shows it.
        _go.SetActive( false );

        _userTeam = new WantedTeam();
        _userTeam.Init( _go.transform.Find( "User_Team" ).gameObject, false );

        _enemyTeam = new WantedTeam();
        _enemyTeam.Init( _go.transform.Find( "Enemy_Team" ).gameObject, true );

        _userTeamData = new TeamData.Team[3];
        _enemyTeamData = new TeamData.Team[3];
        _enemyNode = new XmlNode[3];

        _rewardPreview = new RewardPreview();
        _rewardPreview.Init( _go.transform.Find( "Reward" ).gameObject );

        _unitBenefit = new UnitBenefit();
        _unitBenefit.Init( _go.transform.Find( "Unit_Benefit" ).gameObject );

        _popupFriendSelect = new WantedFriendSelect();
        // The popup's root is found under the page root's parent, so it sits beside this page
        // rather than inside it.
        _popupFriendSelect.Init( _go.transform.parent.Find( "Popup_Select_Friend" ).gameObject, new EventHandler( OnClickCellHandler ) );

        Pj1._gameMgr.RegisterUiBtnOnClickHandler( this, OnClick );
        // Uninit undoes both registrations, so Init must run before Uninit.
        Pj1._gameMgr.RegisterGameEventHandler( this, OnGameEvent );
    }

    public override void Uninit()
    {
        if( !_isInit )
        {
            return;
        }

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler( this );
        Pj1._gameMgr.UnregisterGameEventHandler( this );
        base.Uninit();

        _rewardPreview.Uninit();
        _unitBenefit.Uninit();
        _userTeam.Uninit();
        _enemyTeam.Uninit();
        _rewardPreview = null;
        _unitBenefit = null;
        _userTeam = null;
        _enemyTeam = null;
        _userTeamData = null;
        _enemyTeamData = null;

        if( _bg != null ) { GameObject.Destroy( _bg ); }
        _bg = null;
        _go = null;
    }

    public override void Activate()
    {
        if( !_isInit )
        {
            // This runs the inherited parameterless Init, which does not assign _go. That path is
            // covered by the null check below.
            Init();
        }
        base.Activate();

        if( _go == null )
        {
            Util._customErrorLog = "WantedPage.cs/Activate()/_go ? null";
            ErrorReport.SendErrorReportBugSnap( new Exception() );

            // With no usable page object, the episode page is closed instead of showing a broken
            // lineup.
            if( Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"] != null )
            {
                Episode pageEpisode = ( Episode )Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"];
                pageEpisode.Close();
            }
            return;
        }

        _raid = Wanted._wanted._puclibWanted.GetRaidInfo();

        if( _raid == null )
        {
            Util._customErrorLog = "WantedPage.cs/Activate()/_raid ? null";
            ErrorReport.SendErrorReportBugSnap( new Exception() );

            if( Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"] != null )
            {
                Episode pageEpisode = ( Episode )Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"];
                pageEpisode.Close();
            }
            return;
        }

        string prefabName = string.Empty;

        // The key is "Ep_Type". For example, Ep 2 and Type 3 give "2_3", which selects WantedBg_02
        // and sets _battleBg to 4. Any other key leaves prefabName empty and _battleBg at -1.
        switch( string.Format( "{0}_{1}", _raid.Ep, _raid.Type ) )
        {
            case ("1_1"):
            case ("2_1"):
            case ("2_2"):
            case ("3_1"):
            case ("4_1"):
                prefabName = string.Format( "BattleBg/WantedBg_03" );
                _battleBg = 5;
                break;
            case ("1_2"):
            case ("1_3"):
            case ("3_2"):
            case ("4_2"):
                prefabName = string.Format( "BattleBg/WantedBg_01" );
                _battleBg = 1;
                break;
            case ("2_3"):
            case ("3_3"):
            case ("4_3"):
                prefabName = string.Format( "BattleBg/WantedBg_02" );
                _battleBg = 4;
                break;
        }

        _bg = Util.AddChild( _go.transform.Find("Frame").gameObject, ResourcesBundle.Load(prefabName) as GameObject, true );
        _bg.transform.localPosition = new Vector3( 0, 0, 500 );
        _bg.transform.localScale = new Vector3( 1300, 800, 0 );

        // The wanted list is hidden while this page is open. Close shows it again.
        Wanted._wanted._puclibWanted.Deactive();

        _userTeamData[_userTeamData.Length - 1] = GameData.GetTeam( GameData._teamData._aceTeamId );
        // The player's own team always goes in the last slot, index 2, leaving 0 and 1 for
        // helpers.
        int index = _userTeamData.Length - 1;
        TeamData.Team.DpHero leaderHero = _userTeamData[index].GetDpHero( _userTeamData[index]._leaderHeroId );

        _userTeam.AddUnit( index, Convert.ToInt32( GameData._userData._userNid ), ( int )leaderHero._code, leaderHero._clothesIndex, GameData._userData._level, GetUnitLevel( _userTeamData[index] ), GameData._userData._userSid, false, false, 0 );
        // The bonus view is recomputed from the friend count every time the team changes.
        _unitBenefit.View( _userTeam.GetFriendCount() );

        // The reply comes back as RaidInfoOutput and is handled by RecieveRaidInfo.
        Pj1.RequestWww( "raid_info", Protocol.RaidInfoProtocol.MakeInput( _raid.Ep, _raid.Lv, _raid.Type ) );

        CommonUi._topUiOfCampPage.Active( _go.layer, TextMacro.TextUI.Text_현상수배 );

        _isCoolTimeOver = false;
    }

    public override void Deactivate()
    {
        _isCoolTimeOver = false;
        base.Deactivate();
        _battleBg = -1;
        _raid = null;

        if( _bg != null ) { GameObject.Destroy( _bg ); }
        _bg = null;

        // All three slots of both teams are cleared, including the player's own; Activate adds it
        // back.
        for( var i = 0; i < 3; i++ )
        {
            _userTeam.DelUnit( i );
            _enemyTeam.DelUnit( i );
        }
        _go.SetActive( false );
        _popupFriendSelect.Deactive();
        _rewardPreview.ClosePopupSpecialtyItemInfo();
        CommonUi._topUiOfCampPage.Deactive();
        CommonUi._basicMsgBox.Deactivate();
        CommonUi.TooltipClear();
    }

    public override void Update()
    {
        // base.Update runs only while active, but the timeout check below runs every frame.
        if( IsActive() ) { base.Update(); }

        if( _isCoolTimeOver )
        {
            _isCoolTimeOver = false;
            // When the box is answered, OnMsgBoxTimeOver closes the episode page.
            CommonUi._basicMsgBox.Activate( OnMsgBoxTimeOver, 138, null, "Ok" );
        }
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
    }

    public override bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData )
    {
        if( !IsActive() )
        {
            return false;
        }

        switch( gameEvent )
        {
            // These two replies are consumed here. Every other event is offered to the popup, but
            // this method still returns false for them.
            case (Pj1.GameEvent.RaidInfoOutput):
                RecieveRaidInfo( eventData as XmlDocument );
                return true;
            case (Pj1.GameEvent.RaidBattleStartOutput):
                RecieveBattleStart( eventData as XmlDocument );
                return true;
        }

        _popupFriendSelect.OnGameEvent( gameEvent, eventData );

        return false;
    }

    public override void OnClick( GameObject uiObj )
    {
        if( !IsActive() )
        {
            return;
        }

        switch( uiObj.name )
        {
            case ("Bn_Select"):
                // The slot index is parsed from the grandparent's name after "Unit_", so a button
                // under "Unit_1" yields 1. A name with no number there throws.
                _selectIndex = Convert.ToInt32( uiObj.transform.parent.parent.name.Substring( "Unit_".Length ) );
                _popupFriendSelect.Active( GetSelectedIdList() );
                break;
            case ("Bn_Delete"):
                _selectIndex = Convert.ToInt32( uiObj.transform.parent.parent.name.Substring( "Unit_".Length ) );
                _userTeam.DelUnit( _selectIndex );
                _unitBenefit.View( _userTeam.GetFriendCount() );
                break;
            case ("Bn_User_UnitInfo"):
                _selectIndex = Convert.ToInt32( uiObj.transform.parent.parent.name.Substring( "Unit_".Length ) );
                ViewUserUintInfo( _selectIndex );
                // The index is reset after the tooltip so a later popup pick is not placed into
                // this slot.
                _selectIndex = -1;
                break;
            case ("Bn_Enemy_UnitInfo"):
                _selectIndex = Convert.ToInt32( uiObj.transform.parent.parent.name.Substring( "Unit_".Length ) );
                ViewEnemyUintInfo( _selectIndex );
                _selectIndex = -1;

                break;
            case ("Bn_Fight"):
                AttackWanted();
                break;
            case ("Bn_SpecialtyBackground"):
            case ("Bn_CloseItemInfoPopup"):
                _rewardPreview.ClosePopupSpecialtyItemInfo();
                break;
            case ("Bn_Close"):
                // This button takes no action here. Like every click, it is still forwarded to the
                // popup below.
                break;
            case ("Bn_FoodPlus"):
            case ("Bn_GoldPlus"):
            case ("Bn_SilverPlus"):
            case ("Bn_ScochStonePlus"):
                // Deactivate turns the top UI off, so it is turned back on with the shop title.
                // _go is still assigned after Deactivate, so its layer can be read.
                Deactivate();
                CommonUi._topUiOfCampPage.Active( _go.layer, TextMacro.TextUI.Text_상점 );
                break;
        }

        // Every click is forwarded. The popup returns at once while it is inactive.
        _popupFriendSelect.OnClick( uiObj );
    }

    public override void Close()
    {
        Deactivate();
        Wanted._wanted._puclibWanted.Active();
    }
    public void SetHierarchy( bool act )
    {
        _go.SetActive( act );
    }

    /// <summary>
    /// Builds a list only when GetUnitCount reports more than one unit, adding the ids found in
    /// non-empty slots 0 and 1. Otherwise it returns null and the popup filters nothing.
    /// </summary>
    private List<int> GetSelectedIdList()
    {
        List<int> idList = null;

        if( _userTeam.GetUnitCount() > 1 )
        {
            idList = new List<int>();
            for( int i = 0; i < 2; i++ )
            {
                if( _userTeam.GetUnit( i ).IsEmpty() == false )
                {
                    idList.Add( _userTeam.GetUnit( i ).Id );
                }
            }
        }

        return idList;
    }

    private void RecieveRaidInfo( XmlDocument outputDoc )
    {
        XmlNode responseNode = outputDoc.DocumentElement;

        uint id = 0;
        // The old arrays are cleared first so teams from an earlier reply don't carry over. Teams
        // are indexed in document order, and a fourth team node would exceed the three-element
        // arrays.
        Array.Clear( _enemyTeamData, 0, _enemyTeamData.Length );
        Array.Clear( _enemyNode, 0, _enemyNode.Length );
        XmlNodeList teamNodeList = responseNode.SelectNodes( "raid_info/monster_teams/team" );
        foreach( XmlNode teamNode in teamNodeList )
        {
            TeamData.Team team = new TeamData.Team();
            team._leaderHeroId = Convert.ToUInt32( teamNode.Attributes["leader_hero_id"].Value );
            team._id = id;
            _enemyNode[id] = teamNode;

            XmlNodeList heroNodeList = teamNode.SelectNodes( "hero" );
            foreach( XmlNode heroNode in heroNodeList )
            {
                ExpeditionEnemy enemy = new ExpeditionEnemy();
                enemy._id = Convert.ToUInt32( heroNode.Attributes["id"].Value );
                enemy._code = Convert.ToUInt32( heroNode.Attributes["code"].Value );
                enemy._level = Convert.ToInt32( heroNode.Attributes["level"].Value );
                enemy._pos._x = Convert.ToInt32( heroNode.Attributes["x"].Value );
                enemy._pos._y = Convert.ToInt32( heroNode.Attributes["y"].Value );

                // These stat bonus attributes are optional; any that are missing are skipped.
                string[] statsIndex = { "phy_atk_r", "mag_atk_r", "spr_atk_r", "phy_def_r", "mag_def_r", "spr_def_r", "hp_max_r" };
                for( int i = 0; i < statsIndex.Length; i++ )
                {
                    if( heroNode.Attributes[statsIndex[i]] != null )
                    {
                        enemy.SetFinalStatsBonus( statsIndex[i], Convert.ToInt32( heroNode.Attributes[statsIndex[i]].Value ) );
                    }
                }

                team.AddDpHero( enemy );
            }

            _enemyTeamData[id] = team;
            id++;
        }

        ViewEnemy();

        _rewardPreview.ViewPrize( _raid.Ep, _raid.Lv, _raid.Type );

        // The page root becomes visible only after the enemy and reward views are filled, and only
        // if the page is still active.
        if( IsActive() ) { _go.SetActive( true ); }
    }

    private void ViewEnemy()
    {
        for( var i = 0; i < _enemyTeamData.Length; i++ )
        {
            // An empty slot has a null team, which throws and is swallowed here, so fewer than
            // three teams leaves the remaining enemy slots empty.
            try
            {
                TeamData.Team.DpHero leaderHero = _enemyTeamData[i].GetDpHero( _enemyTeamData[i]._leaderHeroId );
                string leaderName = TableData.GetStr( "db_hero", leaderHero._code.ToString(), "name" );
                _enemyTeam.AddUnit( i, ( int )leaderHero._id, ( int )leaderHero._code, leaderHero._clothesIndex, leaderHero._level, GetUnitLevel( _enemyTeamData[i], true ), leaderName, false, false, 0 );
            }
            catch( Exception )
            {
            }
        }
    }

    private void ViewUser()
    {

        for( var i = 0; i < _userTeamData.Length; i++ )
        {
            // A slot with no team data throws and is skipped, in the same way as in ViewEnemy.
            try
            {
                TeamData.Team.DpHero leaderHero = _userTeamData[i].GetDpHero( _userTeamData[i]._leaderHeroId );
                _userTeam.AddUnit( i, Convert.ToInt32( GameData._userData._userNid ), ( int )leaderHero._code, leaderHero._clothesIndex, GameData._userData._level, GetUnitLevel( _userTeamData[i] ), GameData._userData._userSid, false, false, 0 );
            }
            catch( Exception )
            {
            }
        }
    }

    /// <summary>
    /// Sums the heroes' levels, taking the player's own hero data by id when it exists and the
    /// team's stored level otherwise. Player teams divide the sum by 5, enemy teams by their hero
    /// count. Example: five heroes at 12, 10, 9, 9 and 8 sum to 48, and 48 / 5 gives 9. A result of
    /// 0 becomes 1.
    /// </summary>
    private int GetUnitLevel( TeamData.Team teamData, bool enemy = false )
    {
        int level = 0;

        for( int i = 0; i < teamData._dpHeroList.Count; i++ )
        {
            HeroData.Hero heroData = GameData._heroData.GetHeroData( teamData._dpHeroList[i]._id );

            if( heroData == null )
            {
                level += teamData._dpHeroList[i]._level;
            }
            else
            {
                level += heroData._level;
            }
        }

        if( !enemy ) { level = level / 5; }
        else { level = level / teamData._dpHeroList.Count; }

        if( level == 0 ) { level = 1; }

        return level;
    }

    private void ViewUserUintInfo( int selectIndex )
    {
        // Reads the _selectIndex field, not the parameter. OnClick sets both to the same value
        // before calling.
        WantedUnit user = _userTeam.GetUnit( _selectIndex );

        CommonUi.TooltipClear();
        CommonTooltip ct = new CommonTooltip();
        ct.Init( Wanted._wanted._tooltipGo, CommonUi._tooltipCenterPos, true, false );
        ct.SetFrame( new CommonUnit(), user.Id.ToString(), user.UserName, user.UserLevel.ToString(), false, false, true );

    }

    private void ViewEnemyUintInfo( int selectIndex )
    {
        CommonUi.TooltipClear();
        CommonTooltip ct = new CommonTooltip();
        ct.Init( Wanted._wanted._tooltipGo, CommonUi._tooltipCenterPos, true, false );
        ct.SetFrame( new CommonUnit(), _enemyTeamData[_selectIndex], _enemyNode[_selectIndex], true, false, true );
    }

    /// <summary>
    /// A pick already in the team only brings up a message box. Otherwise the helper goes into the
    /// recorded slot, the popup closes, the bonus refreshes and the slot index is cleared.
    /// </summary>
    private void OnClickCellHandler( object sender, EventArgs e )
    {
        if( e.GetType().Equals( typeof( WantedCellArgs ) ) )
        {
            if( _selectIndex != -1 )
            {
                WantedCellArgs wcargs = e as WantedCellArgs;

                if( _userTeam.IsAdd( wcargs.id ) )
                {
                    CommonUi._basicMsgBox.Activate( null, 73 );
                }
                else
                {
                    _userTeam.AddUnit( _selectIndex, wcargs.id, wcargs.code, wcargs.clothesIndex, wcargs.level, wcargs.unitLv, wcargs.name, true, wcargs.isFriend, wcargs.advPvPTier );
                    _popupFriendSelect.Deactive();
                    _unitBenefit.View( _userTeam.GetFriendCount() );
                    _selectIndex = -1;
                }
            }
        }
    }

    /// <summary>
    /// Food is checked before team size. The data2 tag, "Warning" or "Buy_Food", tells
    /// OnMsgBoxHandler what its confirm button should do.
    /// </summary>
    private void AttackWanted()
    {
        if( GameData._userData._food >= GameData._wantedData.Cost )
        {
            if( _userTeam.GetUnitCount() < 3 )
            {
                // With fewer than three units the player is warned, but confirming the warning
                // still starts the battle.
                CommonUi._basicMsgBox.Activate( OnMsgBoxHandler, 96, null, null, "Warning" );
            }
            else
            {
                RequestBattleStart();
            }
        }
        else
        {
            CommonUi._basicMsgBox.Activate( OnMsgBoxHandler, 78, null, null, "Buy_Food" );
        }
    }

    private void RequestBattleStart()
    {
        // With no raid, nothing is sent; the flag makes Update show the timeout message instead.
        if( _raid == null )
        {
            _isCoolTimeOver = true;
            return;
        }

        WantedUnit[] userUnitArr = _userTeam.GetUnits();

        // The reply returns as RaidBattleStartOutput and is handled by RecieveBattleStart.
        Pj1.RequestWww( "raid_battle_start", Protocol.RaidBattleStart.MakeInput( GameData._wantedData.Cost, _raid.Ep, _raid.Lv, userUnitArr ) );
    }

    private void RecieveBattleStart( XmlDocument outputDoc )
    {
        //SET LAST_PLAY_RAID
        GameData._wantedData.SetLastPlayRaid( _raid );

        XmlNode responseNode = outputDoc.DocumentElement;

        // Ep and lv are kept in static fields on RaidBattleEnd, where they stay after this page is
        // left.
        Protocol.RaidBattleEnd.ep = _raid.Ep;
        Protocol.RaidBattleEnd.lv = _raid.Lv;
        Wanted._wanted._wantedBattlePage.Activate( PvpBattlePage.BattleType.WinStreak, outputDoc, _userTeam.GetUnits(), _enemyTeam.GetUnits(), _battleBg );
    }

    /// <summary>
    /// Button01 does nothing. Button02 acts according to the tag passed as data2.
    /// </summary>
    private void OnMsgBoxHandler( BasicMsgBox.Button btn, object data1, object data2 )
    {
        if( btn == BasicMsgBox.Button.Button01 )
        {
            return;
        }
        else if( btn == BasicMsgBox.Button.Button02 )
        {
            string btnType = data2 as string;

            if( btnType == "Buy_Food" )
            {
                // Switches to the shop's food tab, makes it the current page, records this page
                // root as the previous page and hides this page.
                ShopCashPage shopCash = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
                shopCash._tabPage = ShopCashPage.Tab.Food;
                Pj1._gameMgr._stageMgr._curStage._curPage = shopCash;
                shopCash.Activate();
                UiUtil.PreviousPage = _go;
                Hide();
            }
            else if( btnType == "Warning" )
            {
                RequestBattleStart();
            }
        }
    }

    /// <summary>
    /// Whichever button is pressed, the episode page is closed if it exists.
    /// </summary>
    private void OnMsgBoxTimeOver( BasicMsgBox.Button btn, object data1, object data2 )
    {
        if( Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"] != null )
        {
            Episode pageEpisode = ( Episode )Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"];
            pageEpisode.Close();
        }
    }

    public override void Hide()
    {
        base.Hide();
        _go.SetActive( false );
    }

    /// <summary>
    /// Appear shows the top UI again, because Deactivate or the shop may have replaced or hidden
    /// it.
    /// </summary>
    public override void Appear()
    {
        base.Appear();
        _go.SetActive( true );
        CommonUi._topUiOfCampPage.Active( _go.layer, TextMacro.TextUI.Text_현상수배 );
    }

}
