/*
 * Manages a 3x3 formation editor. Init builds nine FormationCell objects from children named
 * Hero_{0}_{1}. Active or the unit-switching calls bind a team and redraw it through View, which
 * clears every cell and places each hero of the team's list by its grid position, reading heroes
 * from the normal hero data or the expedition data according to _type. CanClick and CanClickClear
 * put the cells into an editing mode and back. OnClickCell turns clicks on slots, the delete
 * button or the out-of-range area into click-handler callbacks, and tells the edit handler whether
 * editing is off.
 */
using UnityEngine;
using System.Collections.Generic;
using static Pj1;

public class FormationEdit
{
    /// <summary>
    /// Set by Active; chooses normal hero data or expedition data in View and GetLeader.
    /// </summary>
    public Type _type;
    public OnViewHandler _onViewHandler;
    OnClickHandler _onClickHandler;
    OnEditHandler _onEditHandler;

    bool _isActive = false;
    /// <summary>
    /// Index into the global team list used by the unit-switching methods; Active does not change
    /// it.
    /// </summary>
    int   _curUnitIndex = 0;
	/// <summary>
	/// True between CanClick and CanClickClear; the edit handler always receives its negation.
	/// </summary>
	public bool _isEditing = false;
    GameObject _go;
    protected UILabel lbl_unit_value;
    TeamData.Team _team;
    List<FormationCell> _cellList;
    /// <summary>
    /// The last cell picked by OnClickCell. The delete and out-of-range buttons act on it, and
    /// CanClickClear drops it.
    /// </summary>
    FormationCell _selectCell;

    public enum Type
    {
        Normal,
        Expedition,
    }
    public virtual void Init(GameObject go, OnClickHandler onClickHandler, OnEditHandler onEditHandler, OnViewHandler onViewHandler = null)
    {
        _go = go;
        _go.SetActive(false);
        _onClickHandler = onClickHandler;
        _onEditHandler = onEditHandler;
        _onViewHandler = onViewHandler;

        if (_go.transform.Find("Label_Unit_Value") != null)
            lbl_unit_value = _go.transform.Find("Label_Unit_Value").GetComponent<UILabel>();

        _cellList = new List<FormationCell>();
        // Row-major order: with y in the outer loop, Hero_1_2 lands at list index 1*3+2 = 5.
        for (int y = 0; y < 3; y++)
        {
            for (int x = 0; x < 3; x++)
            {
                string trans = string.Format("Hero_{0}_{1}", y, x);
                FormationCell f = new FormationCell();
                f.Init(_go.transform.Find(trans).gameObject);
                _cellList.Add(f);
            }
        }

        // Gives _team a value until Active or a unit switch binds a real team.
        _team = new TeamData.Team();
    }

    public virtual void Uninit()
    {
        for (int i = 0; i < _cellList.Count; i++)
            _cellList[i].Uninit();
        _cellList.Clear();
        if (_selectCell != null)
            _selectCell.Uninit();
        _selectCell = null;
        _onEditHandler = null;
        _onClickHandler = null;
        lbl_unit_value = null;
        _team = null;
        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// type defaults to 0, which is Type.Normal. The team is bound without touching _curUnitIndex,
    /// so a later unit switch steps from the last stored index.
    /// </summary>
    public void Active(TeamData.Team team, Type type = 0)
    {
        _isActive = true;
        _type = type;
        _team = team;
        
        // View runs before the object is shown, so the cells are already filled when it appears.
        View();
        _go.SetActive(true);
    }

    public void Deactive()
    {
        _isActive = false;
        _go.SetActive(false);
    }

    public int GetHeroCount()
    {
        return _team._dpHeroList.Count;
    }

    public int GetSelectTeamIndex()
    {
        return _curUnitIndex;
    }

    public TeamData.Team GetCurTeam()
    {
        return _team;
    }

    public TeamData.Team GetSelectTeam()
    {
        // Reads the global normal team list, whatever _type is.
        return GameData._teamData._teamList[_curUnitIndex];
    }

    // leader == hero.
    public HeroData.Hero GetLeader()
    {
        if (_type == Type.Expedition)
            return GameData._expeditionData.GetMemberFromId(_team._leaderHeroId);
        return GameData._heroData.GetHeroData(_team._leaderHeroId);
    }

    public void SetUnitView(int unitIndex)
    {
        // An index past the end of the global team list is ignored and nothing changes.
        if (unitIndex < GameData._teamData._teamList.Count)
        {
            _curUnitIndex = unitIndex;
            _team = GetSelectTeam();
            View();
        }
    }

    public void UnitViewLeft()
    {
        // Stops at the first team; there is no wrap-around.
        if (_curUnitIndex > 0)
        {
            _curUnitIndex--;
            _team = GetSelectTeam();
            View();
        }
    }

    public void UnitViewRight()
    {
        // Stops at the last team; with 3 teams, for example, index 2 stays put.
        if (_curUnitIndex < GameData._teamData._teamList.Count - 1)
        {
            _curUnitIndex++;
            _team = GetSelectTeam();
            View();
        }
    }

    public void ViewLeader()
    {

        // Sends the current team's leader to the view handler, if one is set.
        if (_onViewHandler != null)
            _onViewHandler(GetLeader());
    }

    public bool OnGameEvent(GameEvent gameEvent, object eventData)
    {
        return false;
    }

    public virtual void OnClick(GameObject uiObj)
    {
        if (!IsActive())
            return;

        // Every object name goes to OnClickCell, which tells slots, delete and out-of-range apart.
        switch (uiObj.name)
        {
            default:
                OnClickCell(uiObj);
                break;
        }
    }

    public void CanClick(FormationCell.Click clickType)
    {
        // Editing starts here, so the edit handler receives false.
        _isEditing = true;
        if (_onEditHandler != null)
            _onEditHandler(!_isEditing);

        for (int i = 0; i < _cellList.Count; i++)
        {
            // Adding with fewer than five heroes, or moving, opens all nine cells, empty ones
            // included. With five heroes already placed, 영웅추가 falls to the branch below and only
            // occupied cells change mode.
            if ((_team._dpHeroList.Count < 5 && clickType == FormationCell.Click.영웅추가) ||
                clickType == FormationCell.Click.위치변경)
            {
                _cellList[i].CanClick = clickType;
            }
            else
            {
                // Only cells holding a hero from the team list are updated; the rest keep their
                // previous mode.
                foreach (TeamData.Team.DpHero d in _team._dpHeroList)
                {
                    if (_cellList[i].Hero != null && _cellList[i].Hero._id == d._id)
                    {
                        if (clickType != FormationCell.Click.리더변경)
                            _cellList[i].CanClick = clickType;
                        else
                        {
                            // The current leader is locked during a leader change, so it cannot be
                            // picked as its own replacement.
                            if (_cellList[i].Hero._id != _team._leaderHeroId)
                                _cellList[i].CanClick = clickType;
                            else
                                _cellList[i].CanClick = FormationCell.Click.선택불가;
                        }
                    }
                    else if(_cellList[i] == null)
                    {
                        _cellList[i].CanClick = FormationCell.Click.선택불가;
                    }
                }
            }
        }
    }

    public void CanClickClear()
    {
        _isEditing = false;
        if (_onEditHandler != null)
            _onEditHandler(!_isEditing);

        for (int i = 0; i < _cellList.Count; i++)
        {
            // Restores the state the Hero setter gives: empty cells locked, filled ones Invalid.
            _cellList[i].CanClick = (_cellList[i].Hero == null) ? FormationCell.Click.선택불가 : FormationCell.Click.Invalid;
        }
        _selectCell = null;
    }

    public BtPos GetCellPos(FormationCell cell)
    {
        return GetCellPos(_cellList.IndexOf(cell));
    }

    public BtPos GetCellPos(int cellIndex)
    {
        BtPos pos = new BtPos();
        // Inverse of GetIndexToPos: index 5 gives _x 1 and _y 2, and 1*3+2 is 5 again.
        pos._x = cellIndex / 3;
        pos._y = cellIndex % 3;
        return pos;
    }

    public virtual void TitleView()
    {
        if (lbl_unit_value != null)
            lbl_unit_value.text = string.Format(TableData.GetStr("db_text_ui", "title_team_members", "text"), _team._dpHeroList.Count);
    }

    public void DrawLeader()
    {
        for (int i = 0; i < _cellList.Count; i++)
        {
            if (_cellList[i].Hero != null)
            {
                // Moves the crown after the leader id changes, without rebuilding the cells.
                bool leader = _team._leaderHeroId == _cellList[i].Hero._id;
                _cellList[i].IsLeader = leader;
            }
        }
        ViewLeader();
    }

    void View()
    {
        // Clearing first empties cells whose heroes left the team, since only listed heroes are
        // written back.
        CellClear();
        foreach (TeamData.Team.DpHero hero in _team._dpHeroList)
        {
            HeroData.Hero uitHero = new HeroData.Hero();
            if (_type == Type.Normal)
                uitHero = GameData._heroData.GetHeroData(hero._id);
            else if (_type == Type.Expedition)
                uitHero = GameData._expeditionData.GetMemberFromId(hero._id);

            // Assigning Hero resets IsLeader, so the leader flag is set on the next line.
            _cellList[GetIndexToPos(hero._pos._x, hero._pos._y)].Hero = uitHero;
            _cellList[GetIndexToPos(hero._pos._x, hero._pos._y)].IsLeader = _team._leaderHeroId == hero._id;
        }

        TitleView();
        ViewLeader();
    }

    int GetIndexToPos(int x, int y)
    {
        // For example, x 1 and y 2 give 1*3+2 = 5.
        int index = x * 3 + y;
        return index;
    }

    void CellClear()
    {
        for (int i = 0; i < _cellList.Count; i++)
        {
            _cellList[i].Hero = null;
        }
    }

    public FormationCell GetCell(GameObject go)
    {
        for (int i = 0; i < _cellList.Count; i++)
        {
            // Locked cells never match, so clicks on them fall through to the delete and
            // out-of-range branch.
            if (_cellList[i].GetCanClick() && _cellList[i].BnCellGo == go)
                return _cellList[i];
        }
        return null;
    }

    public void OnClickCell(GameObject go)
    {
        FormationCell cell = GetCell(go);
        if (cell != null)
        {
            _selectCell = cell;
            // Always true here, since GetCell returns only clickable cells; each click toggles the
            // selection.
            if (cell.GetCanClick())
                cell.IsSelect = !cell.IsSelect;
            if (_onClickHandler != null)
                _onClickHandler(cell);
            if (_onEditHandler != null)
                _onEditHandler(!_isEditing);
        }
        else if (_selectCell != null)
        {
            // Delete switches the selected cell to 영웅빼기 and reports it through the click handler.
            if (go.name == "Bn_Delete")
            {
                _selectCell.CanClick = FormationCell.Click.영웅빼기;
                if (_onClickHandler != null)
                    _onClickHandler(_selectCell);
            }
            else if (go.name == "Bn_OutRange")
            {
                // Out-of-range switches the selected cell to 위치변경 and replays a click on its own
                // slot, which toggles its selection and fires both handlers.
                _selectCell.CanClick = FormationCell.Click.위치변경;
                OnClickCell(_selectCell.BnCellGo);
                return;
            }
        }
    }

    public void ShowHp(bool act)
    {
        // Stored per cell; it only shows when heroes are next assigned, e.g. on the next View.
        for (int i = 0; i < _cellList.Count; i++)
            _cellList[i].ShowHp = act;
    }

    public delegate void OnViewHandler(HeroData.Hero hero);
    public delegate void OnClickHandler(FormationCell cellHero);
    public delegate void OnEditHandler(bool show);
}
