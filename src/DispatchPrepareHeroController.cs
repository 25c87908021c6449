using System.Collections.Generic;

/// <summary>
/// Drives the hero-picking edit flow of the prepare popup: a reserve hero moves into a slot, or a
/// filled slot shows its delete button. Only one selection is pending at a time, tracked by
/// _editState.
/// </summary>
public class DispatchPrepareHeroController {
    DispatchPage _dispatchPage;

    enum EditState {
        None,
        ReserveToPrepare,
        PrepareToReserve,
    }

    bool _isActive;

    EditState _editState;
    int _editSelectedIdx = -1;
    
    //==================================================
    // Interface

    public DispatchPrepareHeroController() {
    }

    public void Init(DispatchPage dispatchPage) {
        _dispatchPage = dispatchPage;
    }

    public void Uninit() {
    }

    public void Activate() {
        _isActive = true;

        _editState = EditState.None;

        List<uint> heroCodeList = HeroNaviPage.GetTeamHeroCodeList(0);
        // Heroes already out on another dispatch slot are dropped so they cannot be offered for a
        // second trip.
        DispatchUtil.RemoveDispatchHeroes(heroCodeList, _dispatchPage._slotDict);

        _dispatchPage._heroNaviPage.SetFilterId("0");
        HeroNaviPage.SortHeroCodeList(heroCodeList, HeroNaviPage.SortType.Level_DescendingOrder);
        _dispatchPage._heroNaviPage.ResetHeroList(heroCodeList, true);

        // Slots start empty on every activation, so the time and food shown right after describe
        // an empty team.
        _dispatchPage._dispatchInfoFrame.ClearAllHeroCell();
        _dispatchPage._dispatchPreparePopup.RefreshDispatchNeeds();
    }

    public void Deactivate() {
        _isActive = false;
    }

    /// <summary>
    /// Empty cells are skipped, so the list holds only the filled slots in slot order and may be
    /// empty.
    /// </summary>
    public List<uint> GetPrepareHeroCodeList() {
        List<DispatchInfoHeroCell> cellList = _dispatchPage._dispatchInfoFrame._heroCellList;
        List<uint> heroCodeList = new List<uint>();
        for (int i = 0; i < cellList.Count; i++) {
            DispatchInfoHeroCell cell = cellList[i];
            if (cell.IsEmpty()) {
                continue;
            }
            heroCodeList.Add(cell.GetHeroCode());
        }
        return heroCodeList;
    }

    /// <summary>
    /// Handles a tap on a prepare slot according to the pending edit state. Tapping an empty slot
    /// with nothing pending does nothing.
    /// </summary>
    public void OnPrepareHeroSlotSelection(int selSlotIdx) {
        Util.Assert(_isActive, "");

        List<DispatchInfoHeroCell> cellList = _dispatchPage._dispatchInfoFrame._heroCellList;
        switch (_editState) {
        case EditState.None:
            //
            // None -> PrepareToReserve
            //
            // cur: 비어있지 않은 슬롯을 선택
            // next: 그에 대해 Delete 버튼 활성화
            //
            DispatchInfoHeroCell prepareSelCell = cellList[selSlotIdx];
            if (!prepareSelCell.IsEmpty()) {
                prepareSelCell.ShowDeleteButton();
                _editState = EditState.PrepareToReserve;
                _editSelectedIdx = selSlotIdx;
            }
            break;
        case EditState.ReserveToPrepare:
            //
            // ReserveToPrepare -> None
            //
            // cur: 슬롯 선택
            // next: 해당 슬롯에 용사 카드를 놓고 ReserveHeroList에서 제거, 편집 완료
            //
            uint heroCode = _dispatchPage._heroNaviPage.GetSelectionHeroCode();
            // A code of 0 means no reserve hero is selected; the placement below still goes ahead
            // with that code.
            if (heroCode != 0) {
                _dispatchPage._heroNaviPage.RemoveHero(heroCode);
            }

            DispatchInfoHeroCell reserveSelCell = cellList[selSlotIdx];
            // An empty target slot is not filled directly: the hero goes to the first empty slot,
            // keeping filled slots packed to the left.
            if (reserveSelCell.IsEmpty()) {
                for (int i = 0; i < cellList.Count; i++) {
                    if (cellList[i].IsEmpty()) {
                        cellList[i].SetHero(heroCode);
                        break;
                    }
                }
            }
            else {
                // Swap: the slot's current hero goes back to the reserve list before the new one
                // takes its place.
                _dispatchPage._heroNaviPage.InsertHero(reserveSelCell.GetHeroCode());
                reserveSelCell.SetHero(heroCode);
            }

            _dispatchPage._dispatchPreparePopup.RefreshDispatchNeeds();
            _editState = EditState.None;
            for (int i = 0; i < cellList.Count; i++) {
                cellList[i].HidePlaceableHighlight();
            }
            break;
        case EditState.PrepareToReserve:
            //
            // PrepareToReserve 
            //
            // cur: deletebuton이 활성화돼 있는 상태에서 다른 슬롯을 선택
            // next (다른 슬롯을 선택했는데 해당 슬롯이 비어 있으면): 이전에 활성화됐던 deletebutton 비활성화 -> None
            // next (다른 슬롯을 선택했는데 해당 슬롯이 비어 있지 않으면): 이전에 활성화됐던 deletebutton 비활성화, 클릭된 슬롯 쪽 deletebutton 활성화 -> PrepareToReserve
            //
            int preSelectedIdx = _editSelectedIdx;
            // The previous delete button is hidden first so at most one shows at a time, even when
            // the same slot is tapped again.
            cellList[preSelectedIdx].HideDeleteButton();

            DispatchInfoHeroCell prepareSelCell2 = cellList[selSlotIdx];
            if (!prepareSelCell2.IsEmpty()) {
                prepareSelCell2.ShowDeleteButton();
                _editSelectedIdx = selSlotIdx;
            }
            else {
                _editState = EditState.None;
            }
            break;
        default:
            Util.Assert(false, "");
            break;
        }
    }

    /// <summary>
    /// Only valid while a delete button is showing. Empties the slot, packs the rest to the left
    /// and returns the hero to the end of the reserve list.
    /// </summary>
    public void OnPrepareHeroSlotDelete(int slotIdx) {
        Util.Assert(_editState == EditState.PrepareToReserve, "");

        List<DispatchInfoHeroCell> cellList = _dispatchPage._dispatchInfoFrame._heroCellList;

        //
        // PrepareToReserve -> None
        //
        // cur: deletebutton이 활성화돼 있는 상태에서 delete button을 클릭
        // next: 해당 슬롯을 비우고 해당 슬롯의 용사로 ReserveHeroList의 맨 뒤를 채우고, 편집 완료
        //

        // 해당 슬롯을 비운다
        DispatchInfoHeroCell slotCell = cellList[slotIdx];
        uint heroCode = slotCell.GetHeroCode();
        slotCell.Clear();

        // 좌측 정렬한다
        for (int i = 0; i < cellList.Count - 1; i++) {
            DispatchInfoHeroCell curCell = cellList[i];
            DispatchInfoHeroCell nextCell = cellList[i + 1];
            if (curCell.IsEmpty() &&
                !nextCell.IsEmpty()) {
                curCell.SetHero(nextCell.GetHeroCode());
                nextCell.Clear();
            }
        }

        // 해당 슬롯의 용사로 ReserveHeroList의 맨 뒤를 채운다
        _dispatchPage._heroNaviPage.InsertHero(heroCode);

        // 완료
        _dispatchPage._dispatchPreparePopup.RefreshDispatchNeeds();
        _editState = EditState.None;
    }

    /// <summary>
    /// Ignored while the popup is inactive so reserve taps from other screens do not start an edit.
    /// </summary>
    public void OnNaviHeroSelection(int selItemIdx) {
        if (!_isActive) {
            return;
        }

        //
        // sound
        //
        uint heroCode = _dispatchPage._heroNaviPage.GetSelectionHeroCode();
        if (heroCode != 0) {
            // Only the character value from the hero table decides the sound; an empty name means
            // there is no sound to play.
            string soundName = Util.ComposeHeroCharacterSoundName("mlv_yes", TableData.GetStr("db_hero", heroCode.ToString(), "character"));
            if (soundName.Length > 0) {
                Pj1._soundMgr.AddSound(soundName, false);
            }
        }

        List<DispatchInfoHeroCell> cellList = _dispatchPage._dispatchInfoFrame._heroCellList;
        switch (_editState) {
        case EditState.None:
            //
            // None -> ReserveToPrepare
            //
            // cur: Reserve 카드를 선택
            // next: PreapreSlot 전체에 highlight
            //
            _editState = EditState.ReserveToPrepare;
            _editSelectedIdx = selItemIdx;
            for (int i = 0; i < cellList.Count; i++) {
                cellList[i].ShowPlaceableHighlight();
            }
            break;
        case EditState.ReserveToPrepare:
            //
            // ReserveToPrepare 
            //
            // cur: highlight용으로 돼 있는 상태에서 다른 Reserve 카드를 선택
            // next: 선택한 Reserve 카드로 바꿈 -> ReserveToPrepare
            //
            _editSelectedIdx = selItemIdx;
            break;
        // While a delete button is showing, reserve taps are ignored; the user must tap a slot to
        // leave this state.
        case EditState.PrepareToReserve:
            //
            // PrepareToReserve 
            //
            // cur: deletebutton이 활성화돼 있는 상태에서 Reserve 카드를 선택
            // doNothing
            //
            break;
        default:
            Util.Assert(false, "");
            break;
        }
    }
}
