/*
 * Manages the row of party slots and the ordered list of chosen hero codes. Init creates one
 * AdvancePartyMember per child of the root. Choices live only in _heroCodeList: SetMembers appends
 * to it and DelMembers removes by position, so the list stays packed. After DrawMembers rebuilds
 * each slot from hero data, slot i shows the i-th code. IsEmpty reads the slot objects, so it only
 * reflects list changes once DrawMembers or Clear has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvancePartyPage
{
    List<AdvancePartyMember> _memberList;
    List<int> _heroCodeList;
    GameObject _go;

    bool _isActive=false;

    public void Init(GameObject go, AdvancePartyMember.OnClickHandler onClickHandler)
    {
        _go = go;
        _memberList = new List<AdvancePartyMember>();
        // Each child must be named Members_0, Members_1 and so on up to childCount-1, or the Find
        // call fails.
        for (int i = 0; i < _go.transform.childCount; ++i)
        {
            AdvancePartyMember member = new AdvancePartyMember();
            member.Init(i, _go.transform.Find(string.Format("Members_{0}", i)).gameObject, onClickHandler);
            _memberList.Add(member);
        }
        _heroCodeList = new List<int>();
    }
    public void Uninit()
    {
        for (int i = 0; i < _memberList.Count; ++i)
        {
            _memberList[i].Uninit();
        }
        _memberList.Clear();
        _heroCodeList.Clear();
        _go = null;
    }
    public bool IsActive()
    {
        return _isActive;
    }
    public void Active()
    {
        _isActive = true;
    }
    public void Deactive()
    {
        _isActive = false;
    }
    public void Clear()
    {
        for (int i = 0; i < _memberList.Count; ++i)
        {
            // Empties every slot immediately, because SetData redraws at once for code 0.
            _memberList[i].SetData(0, 0, 0, 0);
        }
        _heroCodeList.Clear();
    }

    public bool IsEmpty(int index) {
        bool _isEmpty = _memberList[index].IsEmpty();
        return _isEmpty;
    }
    public int GetMemberSlotCount() {
        return _memberList.Count;
    }

    public void SetMembers(int index, int heroCode, int level, int classType) {
        // The code goes to the end of the list. Its slot is set by its position there on the next
        // DrawMembers.
        _heroCodeList.Add(heroCode);
    }
    public int GetHeroCode(int index) {
        // Takes a list position, not a slot object. An index past the end throws
        // ArgumentOutOfRangeException.
        return _heroCodeList[index];
    }
    public List<int> GetHeroCodeList() {
        // Returns the live list, so callers see every later Add or RemoveAt.
        return _heroCodeList;
    }

    public bool IsAddedMember(int heroCode) {
        bool _added = false;
        _added = _heroCodeList.Contains(heroCode);
        return _added;
    }

    public void DelMembers(int index) {
        // An out-of-range index is ignored. Removing shifts later codes down: removing 1 from
        // [10,20,30] leaves [10,30], so slot 1 shows 30 after the next redraw.
        if (index >= 0 && index < _heroCodeList.Count) {
            _heroCodeList.RemoveAt(index);
        }
    }

    public void DrawMembers(int index = -1) {
        // An index other than -1 redraws that one slot with its current data. The default reloads
        // every slot from the list and hero data, and clears slots past the list's end.
        if (index != -1) {
            _memberList[index].Draw();
        } else {
            for (int _i = 0; _i < _memberList.Count; ++_i) {
                if (_i < _heroCodeList.Count) {
                    HeroData.Hero hero = GameData._heroData.GetHeroDataFromCode((uint)_heroCodeList[_i]);
                    _memberList[_i].SetData((int)hero._code, hero._level, hero._classType, hero._clothesIndex);
                } else {
                    _memberList[_i].SetData(0, 0, 0, 0);
                }
                _memberList[_i].Draw();
            }
        }
    }

    public void ActiveClickArrow(bool active = false) {
        // The loop is bounded by both the member maximum and the real slot count.
        for (int _i = 0; _i < GameData._expeditionData.MembersMax; ++_i) {
            if (_i < _memberList.Count) {
                _memberList[_i].ActiveClickArrow(active);
            }
        }
    }
    public void OnClick(GameObject uiObj) {
        for (int _i = 0; _i < _memberList.Count; ++_i) {
            _memberList[_i].OnClick(uiObj);
        }
    }

    void OnMemberSelect(int index) {
        if (!_memberList[index].IsEmpty()) {
            _memberList[index].ActiveDeleteButton(true);
        } else {

        }
    }
}
