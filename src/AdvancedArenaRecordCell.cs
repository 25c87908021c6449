/*
 * Provides one row of a vertical scroll list of arena battle records. Init creates the cell
 * prefab, caches its buttons, sprites and labels, and takes its size from the prefab's
 * BoxCollider. Draw reads the record at Index from GameData._advancedArenaData, links it back to
 * this cell, and sets the icon, tier, thumbnail, name and a win or loss label. The result also
 * picks the buttons: a plain loss gets the small replay button plus revenge, and any other result
 * gets the big replay button. Clicks on the row, either enabled replay button or the enabled
 * revenge button pass Index to the matching handler.
 */
using UnityEngine;

public class AdvancedArenaRecordCell : VerticalScrollCell
{
    public delegate void OnClickHandler(int index);

    private OnClickHandler clickHandler = null;
    private OnClickHandler replayHandler = null;
    private OnClickHandler revengeHandler = null;

    private Transform trsf_cell = null;

    /// <summary>
    /// Each replay size has an enabled and a disabled object. Draw leaves exactly one of these four
    /// replay objects visible.
    /// </summary>
    private GameObject go_btn_replay_big = null;
    private GameObject go_btn_replay_small = null;
    private GameObject go_btn_replay_big_disalbe = null;
    private GameObject go_btn_replay_small_disalbe = null;
    /// <summary>
    /// Only the enabled revenge object reacts in OnClick; the disabled one is display only.
    /// </summary>
    private GameObject go_btn_revenge_enable = null;
    private GameObject go_btn_revenge_disable = null;

    private UISprite sprt_icon = null;
    private UISprite sprt_tier = null;

    private UILabel lbl_win = null;
    private UILabel lbl_lose = null;
    private UILabel lbl_name = null;

    private UITexture txur_thumb = null;

    public void Init(int index, Transform parent, OnClickHandler _clickHandler, OnClickHandler _replayHandler, OnClickHandler _revegeHandler)
    {
        Index = index;
        clickHandler = _clickHandler;
        replayHandler = _replayHandler;
        revengeHandler = _revegeHandler;

        GameObject uiObj = ResourcesBundle.Load("UiPage/AdvancedArena/AdvancedArenaBattleRecordCell") as GameObject;
        trsf_cell = Util.AddChildInButton(parent.gameObject, uiObj, true).transform;

        go_btn_replay_big = trsf_cell.Find("Bn_Replay_Big").gameObject;
        go_btn_replay_small = trsf_cell.Find("Bn_Replay_Small").gameObject;

        go_btn_replay_big_disalbe = trsf_cell.Find("Bn_Replay_Big_Disable").gameObject;
        go_btn_replay_small_disalbe = trsf_cell.Find("Bn_Replay_Small_Disable").gameObject;

        go_btn_revenge_enable = trsf_cell.Find("Bn_Revenge_Enable").gameObject;
        go_btn_revenge_disable = trsf_cell.Find("Bn_Revenge_Disable").gameObject;

        sprt_icon = trsf_cell.Find("Sprite_Icon").GetComponent<UISprite>();
        sprt_tier = trsf_cell.Find("Sprite_Tier").GetComponent<UISprite>();

        lbl_win = trsf_cell.Find("Label_Win").GetComponent<UILabel>();
        lbl_lose = trsf_cell.Find("Label_Lose").GetComponent<UILabel>();
        lbl_name = trsf_cell.Find("Label_Name").GetComponent<UILabel>();

        txur_thumb = trsf_cell.Find("Texture_Thumb").GetComponent<UITexture>();

        BoxCollider boxCollider = trsf_cell.GetComponent<BoxCollider>();

        if (boxCollider != null)
        {
            width = boxCollider.size.x;
            height = boxCollider.size.y;
        }

        Util.SetFont(trsf_cell);
    }

    public override void Uninit()
    {
        base.Uninit();

        clickHandler = replayHandler = revengeHandler = null;

        sprt_icon = null;
        sprt_tier = null;

        lbl_win = null;
        lbl_lose = null;
        lbl_name = null;

        txur_thumb = null;

        go_btn_replay_big = go_btn_replay_small = go_btn_replay_big_disalbe =
        go_btn_replay_small_disalbe = go_btn_revenge_enable = go_btn_revenge_disable = null;

        if (trsf_cell != null)
            Object.Destroy(trsf_cell.gameObject);

        trsf_cell = null;
    }

    public override void Active()
    {
        base.Active();

        trsf_cell.gameObject.SetActive(true);
    }

    public override void Deactive()
    {
        base.Deactive();

        trsf_cell.gameObject.SetActive(false);
    }

    public override GameObject GetGameObject()
    {
        return trsf_cell.gameObject;
    }

    public override void OnClick(GameObject uiObj)
    {
        base.OnClick(uiObj);

        // Only the cell root counts as a row click. The disabled buttons have no branch, so
        // clicking them does nothing. Both replay sizes share replayHandler.
        if (uiObj == trsf_cell.gameObject)
        {
            if (clickHandler != null)
                clickHandler(Index);
        }
        else if (uiObj == go_btn_replay_big)
        {
            if (replayHandler != null)
                replayHandler(Index);
        }
        else if (uiObj == go_btn_replay_small)
        {
            if (replayHandler != null)
                replayHandler(Index);
        }
        else if (uiObj == go_btn_revenge_enable)
        {
            if (revengeHandler != null)
                revengeHandler(Index);
        }
    }

    public void Draw()
    {
        // The record keeps a reference to the cell that is now showing it.
        AdvancedArenaData.Record record = GameData._advancedArenaData.GetRecord(Index);
        record._currentCell = this;

        // 기록 유형구분(사용자 입장/ 방어입장)
        if (record.IsDirectPlay)
            sprt_icon.spriteName = "pvp_Offence";
        else
            sprt_icon.spriteName = "pvpDefence";

        // Tier image
        string tierKey = string.Format("pvpClass_{0:D3}", (int)record.Tier);
        sprt_tier.spriteName = tierKey;

        // Thumbnail
        Util.SetHeroThumb(txur_thumb, (uint)record.PersonCode, 0, true, UIDrawCall.Clipping.AlphaClip);

        // User name
        lbl_name.text = record.UserName;

        // result(승/패)
        string recordText = string.Format("record_{0}", (int)record.BattleResult);
        // The result text is looked up in db_advanced_arena by the result's integer value, so a
        // value of 2 reads key "record_2".
        string recordName = TableData.GetStr("db_advanced_arena", recordText, "text");

        // Both 승 and 복수승 count as wins and use lbl_win. Every other result, including 패, uses
        // lbl_lose.
        bool isWin = record.BattleResult == AdvancedArenaData.Result.승 || record.BattleResult == AdvancedArenaData.Result.복수승;

        // 승리/패배 설정
        if (isWin == true)
            lbl_win.text = recordName;
        else
            lbl_lose.text = recordName;

        // Only the label for the current outcome is shown; the hidden one keeps whatever text it
        // had.
        lbl_win.gameObject.SetActive(isWin);
        lbl_lose.gameObject.SetActive(isWin == false);

        // 승/패에 따른 버튼 disable 시키기
        if (record.BattleResult == AdvancedArenaData.Result.패)
        { // 리벤지/재경기 버튼 출력
            // Only a plain 패 gets the revenge choice. Any other non-win result falls to the else
            // branch, where revenge is hidden.
            go_btn_replay_big.SetActive(false);
            go_btn_replay_big_disalbe.SetActive(false);

            // 재경기 버튼
            go_btn_replay_small.SetActive(record.SameBattleVersion);
            // SameBattleVersion chooses between the enabled and disabled replay object. When it is
            // false, only the disabled one shows and replay can't be clicked.
            go_btn_replay_small_disalbe.SetActive(!record.SameBattleVersion);

            // 리벤지 버튼
            go_btn_revenge_enable.gameObject.SetActive(record.PossibleRevenge);
            // PossibleRevenge chooses the same way between the clickable and the disabled revenge
            // button.
            go_btn_revenge_disable.gameObject.SetActive(!record.PossibleRevenge);
        }
        else
        { // 재경기 버튼 출력
            go_btn_replay_small.SetActive(false);
            go_btn_replay_small_disalbe.SetActive(false);

            go_btn_replay_big.SetActive(record.SameBattleVersion);
            go_btn_replay_big_disalbe.SetActive(!record.SameBattleVersion);

            // 리벤지 버튼
            go_btn_revenge_enable.gameObject.SetActive(false);
            go_btn_revenge_disable.gameObject.SetActive(false);
        }

        // Draw ends by showing the cell, as it does in the ranking cell.
        Active();
    }
}
