/*
 * Wraps the board's "Title" child. Init finds the popup-menu button, the title and time labels and
 * the tier sprite, and the other methods fill them in with the title text, the remaining season
 * time and the tier icon, or toggle the button.
 */
using System;
using UnityEngine;

public class AdvancedArenaBoardTitle
{
    private Transform trsf_board_title = null;
    private GameObject go_btn_popupMenu = null;
    private UILabel lbl_title = null;
    private UILabel lbl_remain_time = null;
    private UISprite sprt_tier = null;

    public AdvancedArenaBoardTitle()
    {
        
    }

    public void Init(Transform parentPage)
    {
        trsf_board_title = parentPage.Find("Title");
        if (trsf_board_title == null)
        {
            Util.Assert(false, "AdvancedArenaBoardTitle.cs/Init()/trsf_board_title ? null");
            return;
        }

        trsf_board_title.gameObject.SetActive(true);
        go_btn_popupMenu = trsf_board_title.Find("Bn_PopupMenu").gameObject;
        lbl_title = trsf_board_title.Find("Label_Title").GetComponent<UILabel>();
        lbl_remain_time = trsf_board_title.Find("Label_Time").GetComponent<UILabel>();
        sprt_tier = trsf_board_title.Find("Sprite_Tier").GetComponent<UISprite>();
        return;
    }

    public void Uninit()
    {
        sprt_tier = null;
        lbl_title = null;
        lbl_remain_time = null;
        go_btn_popupMenu = null;
        trsf_board_title = null;
    }

    public void DrawTime()
    {
        TimeSpan span = Util.GetRemainingTimeSpan(GameData._advancedArenaData.SeasonEndTime);
        // Days are not padded but the clock fields are. For example, 1 day 3:05:09 becomes "1",
        // the day text, then " 03:05:09".
        string time = string.Format("{0}{1} {2:D2}:{3:D2}:{4:D2}", span.Days, TextMacro.TextUI.Text_일, span.Hours, span.Minutes, span.Seconds);

        lbl_remain_time.text = time;
    }

    public void DrawTier(int tier)
    {
        // Example: tier 7 gives sprite "pvpClass_007".
        string tierSpriteName = string.Format("pvpClass_{0:D3}", tier);
        sprt_tier.spriteName = tierSpriteName;
    }

    public void DrawTitle(string title)
    {
        lbl_title.text = title;
    }

    /// <summary>
    /// This parameterless overload changes nothing.
    /// </summary>
    public void DrawTitle()
    {
        return;
    }

    public void SetVisiblePopupMenu(bool act)
    {
        go_btn_popupMenu.SetActive(act);
    }
}
