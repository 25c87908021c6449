/*
 * Drives a scrolling board that shows arena battle records, rankings or a tier reward list, with
 * record and ranking data read from GameData._advancedArenaData. Record and ranking lists create
 * at most 10 cells and then reuse them. When the view scrolls, the
 * ScrollViewFeedBackReMakeComponent calls FeedBackFunc, which takes the cell at one end of the
 * visible window, unlinks it from its data item, shifts the top/bottom index pair by one and links
 * it to the item at the other end. Click handlers store the selection and send server requests,
 * and OnGameEvent routes the replies to a tooltip, the revenge page or the battle replay page.
 * Init must run first, because every Draw method uses the transforms it finds.
 */
using System;
using System.Xml;
using UnityEngine;

public class AdvancedArenaBoardPanel
{
    private enum ScrollType : int
    {
        AdvancedArenaRecordCell = 0,
        AdvancedArenaRankingCell = 1,
    }

    private Transform trsf_scrollPanel = null;
    private Transform trsf_listParent = null;
    private GameObject go_tooltips_parent = null;
    private GameObject go_empty_record = null;
    private GameObject go_empty_ranking = null;

    private GameObject _scrollViewGo = null;
    private VerticalScroll verticalScroll = null;
    /// <summary>
    /// Inclusive data indexes of the first and last items that currently own a cell. Both are -1
    /// until a record or ranking list is drawn, and both always move together, so the window size
    /// stays fixed.
    /// </summary>
    private int _scrollViewTopItemDataIdx = -1;
    private int _scrollViewBottomItemDataIdx = -1;
    /// <summary>
    /// Added to the scroll view by the first DrawBattleRecord or DrawRankingList call and destroyed
    /// by DrawRewardList.
    /// </summary>
    private ScrollViewFeedBackReMakeComponent _scrollFeedBack = null;

    /// <summary>
    /// Shared between the click handlers and the reply processing. Requests do not carry the
    /// selection, so each reply uses whatever the most recent click stored here.
    /// </summary>
    private int selectedCellIndex = -1;
    private string selectedUserId = string.Empty;
    private string selectedUserName = string.Empty;

    /// <summary>
    /// Set by the record, ranking and revenge click handlers before they request team info.
    /// OnGameEvent reads it to decide how to handle the team info reply.
    /// </summary>
    private bool isRevenge = false;
    /// <summary>
    /// Y origin of row 0. Row i sits at 155 - 70*i, so row 3 is at y = -55.
    /// </summary>
    private Vector3 _startPos = new Vector3(0, 155f, 0);
    private ScrollType _currentScrollType = ScrollType.AdvancedArenaRecordCell;


    public AdvancedArenaBoardPanel()
    {
    }

    public void Init(Transform trsf_board)
    {
        trsf_scrollPanel = trsf_board.Find("ScrollPanel");
        if (trsf_scrollPanel == null)
        {
            Util.Assert(false, "AdvancedArenaScrollPanel.cs/Init()/trsf_scrollPanel ? null");
            return;
        }

        trsf_scrollPanel.gameObject.SetActive(true);
        go_tooltips_parent = trsf_board.Find("Tooltips").gameObject;
        _scrollViewGo = trsf_scrollPanel.Find("ScrollView").gameObject;
        trsf_listParent = _scrollViewGo.transform.Find("scroll_view_item_parent");
        go_empty_record = trsf_scrollPanel.Find("Label_Empty_Record").gameObject;
        go_empty_record.SetActive(false);
        go_empty_ranking = trsf_scrollPanel.Find("Label_Empty_Ranking").gameObject;
        go_empty_ranking.SetActive(false);

        verticalScroll = new VerticalScroll();
        verticalScroll.Init(trsf_scrollPanel.Find("ScrollView").gameObject);
    }

    /// <summary>
    /// Moves one cell to keep the fixed-size window of cells over the data. DOWN brings in the item
    /// above the current top, and UP brings in the item below the current bottom.
    /// </summary>
    private void FeedBackFunc(Transform moveObjectTr, ScrollViewFeedBackReMakeComponent.MOVESIDE moveSide)
    {
        if (moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.DOWN)
        {
            // Index 0 is already shown at the top, so there is nothing earlier to bring in.
            if (0 >= _scrollViewTopItemDataIdx)
            {
                _scrollFeedBack.StopAddDownside();
                return;
            }

            VerticalScrollCell item = null;
            switch (_currentScrollType)
            {
            case ScrollType.AdvancedArenaRecordCell:
                // 트루 호라이즌 기록의 가장 아랫쪽 cell의 인덱스를 저장합니다.
                AdvancedArenaData.Record bottom_record = GameData._advancedArenaData.GetRecord(_scrollViewBottomItemDataIdx);
                item = bottom_record._currentCell;
                // 기존 자료에 등록된 cell객체를 해제 합니다. (다른 위치로 보낼 것이기에)
                bottom_record._currentCell = null;

                // Example: a window of 5..14 becomes 4..13. The cell taken from item 14 moves to y
                // = -(4*70) + 155 = -125.
                _scrollViewTopItemDataIdx--;
                _scrollViewBottomItemDataIdx--;

                Vector3 recordPos = Vector3.zero;
                recordPos.y = -(_scrollViewTopItemDataIdx * 70);
                recordPos = recordPos + _startPos;

                AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(_scrollViewTopItemDataIdx);
                record._currentCell = item;
                // The reused cell is linked, moved and re-indexed before Draw, so it renders in
                // its new row.
                record._currentCell.GetGameObject().transform.localPosition = recordPos;
                record._currentCell.Index = _scrollViewTopItemDataIdx;
                AdvancedArenaRecordCell recordCell = record._currentCell as AdvancedArenaRecordCell;
                recordCell.Draw();
                break;

            case ScrollType.AdvancedArenaRankingCell:
                // 트루 호라이즌 랭킹의 가장 아랫쪽 cell의 인덱스를 저장합니다.
                AdvancedArenaData.Ranking bottom_ranking = GameData._advancedArenaData.GetRanking(_scrollViewBottomItemDataIdx);
                item = bottom_ranking._currentCell;
                // 기존 자료에 등록된 cell객체를 해제 합니다. (다른 위치로 보낼 것이기에)
                bottom_ranking._currentCell = null;

                _scrollViewTopItemDataIdx--;
                _scrollViewBottomItemDataIdx--;

                Vector3 rankingPos = Vector3.zero;
                rankingPos.y = -(_scrollViewTopItemDataIdx * 70);
                rankingPos = rankingPos + _startPos;

                AdvancedArenaData.Ranking ranking = GameData._advancedArenaData.GetRanking(_scrollViewTopItemDataIdx);
                ranking._currentCell = item;
                ranking._currentCell.GetGameObject().transform.localPosition = rankingPos;
                ranking._currentCell.Index = _scrollViewTopItemDataIdx;
                AdvancedArenaRankingCell rankingCell = ranking._currentCell as AdvancedArenaRankingCell;
                rankingCell.Draw();
                break;
            }

            // Recycling stops as soon as item 0 comes into view, without waiting for the next call
            // to reach the guard above.
            if (0 == _scrollViewTopItemDataIdx)
            {
                _scrollFeedBack.StopAddDownside();
            }
        }
        else if (moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.UP)
        { 
            int itemCount = 0;
            // 맨 마지막 아이템으로 도달하면
            VerticalScrollCell item = null;
            switch (_currentScrollType)
            {
            case ScrollType.AdvancedArenaRecordCell:
                // itemCount holds the last valid data index, not the count. With 25 records it is
                // 24.
                itemCount = GameData._advancedArenaData.RecordCount - 1;
                if (_scrollViewBottomItemDataIdx >= itemCount)
                {
                    _scrollFeedBack.StopAddUpside();
                    return;
                }

                // 트루 호라이즌 기록의 가장 윗쪽 cell의 인덱스를 저장합니다.
                AdvancedArenaData.Record top_record = GameData._advancedArenaData.GetRecord(_scrollViewTopItemDataIdx);
                item = top_record._currentCell;
                // 기존 자료에 등록된 cell객체를 해제 합니다. (다른 위치로 보낼 것이기에)
                top_record._currentCell = null;

                _scrollViewTopItemDataIdx++;
                _scrollViewBottomItemDataIdx++;

                Vector3 recordPos = Vector3.zero;
                // Example: with 25 records, a window of 0..9 becomes 1..10. The cell taken from
                // item 0 moves to y = -(10*70) + 155 = -545.
                recordPos.y = -(_scrollViewBottomItemDataIdx * 70);
                recordPos = recordPos + _startPos;

                AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(_scrollViewBottomItemDataIdx);
                record._currentCell = item;
                record._currentCell.GetGameObject().transform.localPosition = recordPos;
                record._currentCell.Index = _scrollViewBottomItemDataIdx;
                AdvancedArenaRecordCell recordCell = record._currentCell as AdvancedArenaRecordCell;
                recordCell.Draw();
                break;

            case ScrollType.AdvancedArenaRankingCell:
                itemCount = GameData._advancedArenaData.RankingCount - 1;
                if (_scrollViewBottomItemDataIdx >= itemCount)
                {
                    _scrollFeedBack.StopAddUpside();
                    return;
                }

                // 트루 호라이즌 랭킹의 가장 윗쪽 cell의 인덱스를 저장합니다.
                AdvancedArenaData.Ranking top_ranking = GameData._advancedArenaData.GetRanking(_scrollViewTopItemDataIdx);
                item = top_ranking._currentCell;
                // 기존 자료에 등록된 cell객체를 해제 합니다. (다른 위치로 보낼 것이기에)
                top_ranking._currentCell = null;

                _scrollViewTopItemDataIdx++;
                _scrollViewBottomItemDataIdx++;

                Vector3 rankingPos = Vector3.zero;
                rankingPos.y = -(_scrollViewBottomItemDataIdx * 70);
                rankingPos = rankingPos + _startPos;

                AdvancedArenaData.Ranking ranking = GameData._advancedArenaData.GetRanking(_scrollViewBottomItemDataIdx);
                ranking._currentCell = item;
                ranking._currentCell.GetGameObject().transform.localPosition = rankingPos;
                ranking._currentCell.Index = _scrollViewBottomItemDataIdx;
                AdvancedArenaRankingCell rankingCell = ranking._currentCell as AdvancedArenaRankingCell;
                rankingCell.Draw();
                break;
            }

            // Upward recycling stops once the last item has a cell.
            if (_scrollViewBottomItemDataIdx == itemCount)
            {
                _scrollFeedBack.StopAddUpside();
            }
        }
    }

    public void Uninit()
    {
        // Drops references for teardown and sets the selected strings to null rather than to
        // empty. Only verticalScroll gets its own Uninit call here.
        selectedUserId = null;
        selectedUserName = null;
        if (verticalScroll != null)
            verticalScroll.Uninit();
        verticalScroll = null;
        go_tooltips_parent = null;
        go_empty_record = null;
        go_empty_ranking = null;
        _scrollViewGo = null;
        trsf_listParent = null;
        trsf_scrollPanel = null;
    }

    /// <summary>
    /// Returns true for the two arena reply events it handles and false for any other event.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        switch (gameEvent)
        {
        case Pj1.GameEvent.AdvPvPTeamInfoOutput:
            // The revenge path ignores eventData and only uses selectedCellIndex.
            if (isRevenge == true)
                ReceiveAdvTeamInfo();
            else
                ReceiveAdvTeamInfo(eventData as XmlDocument);
            return true;

        case Pj1.GameEvent.AdvPvPReplayOutput:
            ReceiveAdvReplay();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Passes the clicked object to every cell in the scroll, and each cell decides whether the
    /// object is one of its own controls.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        for (int i = 0; i < verticalScroll.GetScrollDataCount(); ++i)
        {
            VerticalScrollCell data = verticalScroll.GetScrollData(i);
            data.OnClick(uiObj);
        }
        return;
    }

    //----------------------------------------------------
    // 스크롤 리스트 

    public void DrawBattleRecord()
    {
        // The feedback component is added to the scroll view once, with FeedBackFunc as its
        // callback, and is reused on later draws.
        if (_scrollFeedBack == null)
        {
            _scrollFeedBack = _scrollViewGo.AddComponent<ScrollViewFeedBackReMakeComponent>();
            if (_scrollFeedBack != null)
            {
                _scrollFeedBack.Init(_scrollViewGo.GetComponent<UIScrollView>(), trsf_listParent.gameObject, FeedBackFunc, 0, 70, 1, 1);
            }
        }

        _currentScrollType = ScrollType.AdvancedArenaRecordCell;
        // A fresh list starts at index 0, so there is nothing above it to load.
        _scrollFeedBack.StopAddDownside();
        _scrollFeedBack.EnableAddUpside();
        int recordCount = GameData._advancedArenaData.RecordCount;
        // Cells are capped at 10. With 25 records, 10 cells cover window 0..9 and upward recycling
        // stays on. With fewer than 10, everything fits and upward recycling is stopped. With 0
        // records, the window is 0..-1, no cells are made and the empty label shows.
        if ( recordCount > 10 )
        {
            recordCount = 10;
        }
        else if ( recordCount < 10 )
        {
            _scrollFeedBack.StopAddUpside();
        }

        _scrollViewTopItemDataIdx = 0;
        _scrollViewBottomItemDataIdx = recordCount - 1;

        // Clears the cells of whatever list was shown before.
        verticalScroll.ClearItem(true);
        for (int i = 0; i < recordCount; ++i)
        {
            AdvancedArenaRecordCell item = new AdvancedArenaRecordCell();
            item.Init(i, trsf_listParent, OnClickRecordHandler, OnReplayHandler, OnRevengeHandler);
            item.Draw();
            verticalScroll.AddItem(item);
        }
        verticalScroll.DirectRepositioning(0, 0);

        // The empty label checks the real record count, not the capped cell count.
        go_empty_record.SetActive(GameData._advancedArenaData.RecordCount == 0);
        go_empty_ranking.SetActive(false);
        return;
    }

    /// <summary>
    /// Same windowed setup as DrawBattleRecord, but over ranking data, with only a click handler
    /// for each cell.
    /// </summary>
    public void DrawRankingList()
    {
        if (_scrollFeedBack == null)
        {
            _scrollFeedBack = _scrollViewGo.AddComponent<ScrollViewFeedBackReMakeComponent>();
            if (_scrollFeedBack != null)
            {
                _scrollFeedBack.Init(_scrollViewGo.GetComponent<UIScrollView>(), trsf_listParent.gameObject, FeedBackFunc, 0, 70, 1, 1);
            }
        }

        _currentScrollType = ScrollType.AdvancedArenaRankingCell;
        _scrollFeedBack.StopAddDownside();
        _scrollFeedBack.EnableAddUpside();
        // With exactly 10 rankings, upward recycling stays enabled, and FeedBackFunc stops it on
        // its first call because the bottom index is already the last one.
        int rankingCount = GameData._advancedArenaData.RankingCount;
        if (rankingCount > 10)
        {
            rankingCount = 10;
        }
        else if (rankingCount < 10)
        {
            _scrollFeedBack.StopAddUpside();
        }

        _scrollViewTopItemDataIdx = 0;
        _scrollViewBottomItemDataIdx = rankingCount - 1;

        verticalScroll.ClearItem(true);
        for (int i = 0; i < rankingCount; ++i)
        {
            AdvancedArenaRankingCell item = new AdvancedArenaRankingCell();
            item.Init(i, trsf_listParent, OnClickRankingHandler);
            item.Draw();
            verticalScroll.AddItem(item);
        }
        verticalScroll.DirectRepositioning(0, 0);

        go_empty_ranking.SetActive(GameData._advancedArenaData.RankingCount == 0);
        go_empty_record.SetActive(false);
        return;
    }

    public void DrawRewardList(AdvancedArenaData.Tier tier)
    {
        // The reward list is fixed, so the recycling component is destroyed and FeedBackFunc no
        // longer runs against record or ranking data. The next record or ranking draw adds a new
        // one.
        if (_scrollFeedBack != null)
        {
            UnityEngine.Object.Destroy(_scrollFeedBack);
            _scrollFeedBack = null;
        }

        verticalScroll.ClearItem(true);

        // The icon for the given tier comes first, followed by one reward cell for each tier from
        // the given tier down to 2.
        AdvancedArenaRewardIcon item = new AdvancedArenaRewardIcon();
        item.Init(1, trsf_listParent);
        item.Draw(tier);
        verticalScroll.AddItem(item);

        // Example: tier 4 adds cells for tiers 4, 3 and 2. Tier 1 adds only the icon.
        for (AdvancedArenaData.Tier j = tier; j > (AdvancedArenaData.Tier)1; --j)
        {
            AdvancedArenaRewardCell item2 = new AdvancedArenaRewardCell();
            item2.Init((int)j, trsf_listParent);
            item2.Active();
            verticalScroll.AddItem(item2);
        }
        verticalScroll.DirectRepositioning(0, 0);

        go_empty_ranking.SetActive(false);
        go_empty_record.SetActive(false);
    }

    //----------------------------------------------------
    // 이벤트 핸들러

    private void OnClickRecordHandler(int index)
    {
        // Clears any open tooltip before a new one is requested. The ranking handler does not do
        // this.
        CommonUi.TooltipClear();

        isRevenge = false;
        selectedCellIndex = index;

        AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(selectedCellIndex);
        // The user id and name are kept because the team info reply does not carry them, and
        // ReceiveAdvTeamInfo(XmlDocument) passes them to the tooltip.
        selectedUserId = record.UserId;
        selectedUserName = record.UserName;

        Pj1.RequestWww("adv_pvp_team_info", Protocol.AdvancedArenaTeamInfo.MakeInput(record.UserId), true);
    }

    private void OnClickRankingHandler(int index)
    {
        isRevenge = false;
        selectedCellIndex = index;

        AdvancedArenaData.Ranking ranking = GameData._advancedArenaData.GetRanking(selectedCellIndex);
        selectedUserId = ranking.UserId;
        selectedUserName = ranking.UserName;

        Pj1.RequestWww("adv_pvp_team_info", Protocol.AdvancedArenaTeamInfo.MakeInput(ranking.UserId), true);
    }

    /// <summary>
    /// Opens a confirmation box instead of sending the request. "ReplayOk" is the id that
    /// MsgBoxHandler checks before it requests the replay.
    /// </summary>
    private void OnReplayHandler(int index)
    {
        selectedCellIndex = index;

        AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(selectedCellIndex);

        string[] texts = new string[1];
        texts[0] = record.UserName;
        CommonUi._basicMsgBox.Activate(
            MsgBoxHandler, 214, texts, null, "ReplayOk"
        );
    }

    /// <summary>
    /// Only the index is stored, because the revenge reply path reads nothing else.
    /// </summary>
    private void OnRevengeHandler(int index)
    {
        isRevenge = true;
        selectedCellIndex = index;

        AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(selectedCellIndex);
        Pj1.RequestWww("adv_pvp_team_info", Protocol.AdvancedArenaTeamInfo.MakeInput(record.UserId), true);
    }

    //----------------------------------------------------
    // 서버 응답 처리 

    // 상대방 정보 요청
    private void ReceiveAdvTeamInfo(XmlDocument outputDoc)
    {
        // The level from GetOtherInfo() is passed to the tooltip as a string, together with the
        // stored id and name.
        int selfUserLevel = GameData._advancedArenaData.GetOtherInfo().UserLevel;
        CommonTooltip tooltip = new CommonTooltip();
        tooltip.Init(go_tooltips_parent, CommonUi._tooltipRightPos, true, false);
        tooltip.SetFrameTroopInfo(new CommonTroopInfoR(), outputDoc, selectedUserId, selectedUserName, selfUserLevel.ToString(), true);
    }

    // '잊힌 지구의 기사단' 상대방 정보 요청 (리벤지)
    private void ReceiveAdvTeamInfo()
    {
        // Looks up the revenge page by key and hands it the record index if it exists. SetNextPage
        // is called even when the lookup fails.
        AdvancedArenaRevenge currentPage = Pj1._gameMgr._stageMgr._curStage._pageTable["AdvancedArenaRevenge"] as AdvancedArenaRevenge;
        if (currentPage != null) 
        {
            currentPage.SetRecordIndex(selectedCellIndex);
        }
        Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("AdvancedArenaRevenge");
    }

    // '잊힌 지구의 기사단' Replay
    private void ReceiveAdvReplay()
    {
        // The replay battle page gets the opponent data from the selected record. IsDirectPlay
        // true puts the player on the left team, false on the right.
        AdvancedArenaBattlePage currentPage = Pj1._gameMgr._stageMgr._curStage._pageTable["AdvancedArenaBattlePage"] as AdvancedArenaBattlePage;
        if (currentPage != null)
        {
            AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(selectedCellIndex);
            BattlePlayer.Team team = BattlePlayer.Team.left;
            if( false == record.IsDirectPlay )
            {
                team = BattlePlayer.Team.right;
            }
            currentPage.SetInfo(record.Tier, record.Id, record.UserName, record.UserLevel, record.Other_OldPoint, record.Other_OldBestPoint, record.MyTier, record.MyLevel, team);
            // Copies the player's old points from the record onto the shared arena data before the
            // page switch.
            GameData._advancedArenaData.OldPoint = record.My_OldPoint;
            GameData._advancedArenaData.OldBestPoint = record.My_OldBestPoint;
        }
        Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("AdvancedArenaBattlePage");
    }

    //----------------------------------------------------
    // 이벤트 핸들러

    private void MsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
    {
        // Only Button02 on the "ReplayOk" box sends a replay request. Its reply arrives as
        // AdvPvPReplayOutput through OnGameEvent, and uses the index stored when the box was
        // opened.
        if (btn == BasicMsgBox.Button.Button02)
        {
            string customId = data2 as string;
            if (customId == "ReplayOk")
            {
                AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(selectedCellIndex);
                Pj1.RequestWww("adv_pvp_battle_replay", Protocol.AdvancedArenaReplay.MakeInput(record.Id), true);
            }
        }
    }
}
