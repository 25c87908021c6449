/*
 * Confirmation popup for a leader change. Init hides it, raises its layer by two and builds two
 * Leader panels for the old and new leader. Active fills both panels and titles the popup with the
 * new leader's name. On Bn_Ok it hides itself and passes the new leader's id to the change
 * handler; Bn_Cancel only hides it.
 */
using UnityEngine;
using static Pj1;

public class LeaderChange
{
    public delegate void OnChangeHandle(uint id);

    OnChangeHandle _onChangeHandler;
    bool _isActive = false;
    GameObject go;

    Leader _before;
    Leader _after;

    UILabel lbl_title;

    public void Init(GameObject _go, OnChangeHandle onChangeHandler)
    {
        go = _go;
        go.SetActive(false);
        // NGUITools.SetLayer applies the layer to the whole hierarchy, so every child sits two
        // layers above the original.
        NGUITools.SetLayer(go, go.layer + 2);
        _onChangeHandler = onChangeHandler;

        lbl_title = go.transform.Find("Label_Title").GetComponent<UILabel>();

        _before = new Leader();
        _before.Init(go.transform.Find("Leader_Before").gameObject);
        _after = new Leader();
        _after.Init(go.transform.Find("Leader_After").gameObject);
    }

    public void Uninit()
    {
        _before.Uninit();
        _after.Uninit();

        _before = null;
        _after = null;
        lbl_title = null;
        go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Active(HeroData.Hero leader_before, HeroData.Hero leader_after)
    {
        _isActive = true;

        _before.View(leader_before);
        _after.View(leader_after);

        // leader_after must be non-null because its code is read here for the title; leader_before
        // may be null, which empties its panel.
        string leaderName = TableData.GetStr("db_hero", leader_after._code.ToString(), "name");
        string title = string.Format(TableData.GetStr("db_text_ui", "msg_leader_change", "text"), leaderName);

        lbl_title.text = title;

        go.SetActive(true);
    }

    public void Deactive()
    {
        _isActive = false;
        go.SetActive(false);
    }

    public bool OnGameEvent(GameEvent gameEvent, object eventData)
    {
        return false;
    }

    public void OnClick(GameObject uiObj)
    {
        if (!IsActive())
            return;

        switch (uiObj.name)
        {
            case "Bn_Cancel":
                Deactive();
                break;
            case "Bn_Ok":
                // Hides before the callback; the id comes from the after-panel filled by Active.
                Deactive();
                if (_onChangeHandler != null)
                    _onChangeHandler(_after.Hero._id);
                break;
            default:
                break;
        }
    }
}
