/*
 * Shows the season demotion popup. Active calls Init each time, so the page is created fresh,
 * filled with the before and after tier icons and the table texts, shown, and accompanied by a
 * sound. Deactive hides it, and Uninit then destroys it, so each Active and Deactive pair builds
 * and removes the page once. OnClick forwards clicks on the OK and reward buttons to the callbacks
 * passed to Active, but only while isActive is true.
 */
using System;
using UnityEngine;

public class AdvancedArenaDemotion
{
    private AdvancedArenaSeasonResult.OnClickHandler onOkHandler = null;
    private AdvancedArenaSeasonResult.OnClickHandler onRewardHandler = null;

    private Transform trsf_demotion = null;
    private GameObject go_btn_ok = null;
    private GameObject go_btn_prize = null;

    private UISprite sprt_tier_after;
    private UISprite sprt_tier_before;
    private UILabel lbl_notice;
    private UILabel lbl_reward;

    private bool isActive = false;

    public AdvancedArenaDemotion()
    {
        
    }

    public void Init()
    {
        GameObject go = Util.AddUiPage(15, "UiPage/AdvancedArena/UI_AdvancedArena_Demotion", true, true, true, true);
        if (go == null)
        {
            Util.Assert(false, "AdvancedArenaDemotion.cs/Init()/pageGo ? null");
            return;
        }

        trsf_demotion = go.transform;
        trsf_demotion.gameObject.SetActive(false);
        trsf_demotion.Find("Anchor/Demotion").gameObject.SetActive(true);
        go_btn_ok = trsf_demotion.Find("Anchor/Bn_Ok").gameObject;
        go_btn_prize = trsf_demotion.Find("Anchor/Bn_Prize").gameObject;

        sprt_tier_after = trsf_demotion.Find("Anchor/Demotion/IconSprite_002").GetComponent<UISprite>();
        sprt_tier_before = trsf_demotion.Find("Anchor/Demotion/IconSprite_001").GetComponent<UISprite>();
        lbl_notice = trsf_demotion.Find("Anchor/Demotion/Label_text_002").GetComponent<UILabel>();
        lbl_reward = trsf_demotion.Find("Anchor/Bn_Prize/Label_text_003").GetComponent<UILabel>();

        // Puts the demotion effect one layer above the page's own layer.
        Util.SetLayer(trsf_demotion.Find("Anchor/Demotion/Effect"), trsf_demotion.gameObject.layer + 1);
    }

    public void Uninit()
    {
        onOkHandler = null;
        onRewardHandler = null;

        lbl_notice = null;
        lbl_reward = null;
        sprt_tier_after = null;
        sprt_tier_before = null;

        go_btn_ok = null;
        go_btn_prize = null;

        if (trsf_demotion != null)
        {
            UnityEngine.Object.Destroy(trsf_demotion.gameObject);
        }
        trsf_demotion = null;
    }

    /// <summary>
    /// Init runs here, so calling Active again without Deactive creates another page and replaces
    /// the stored references.
    /// </summary>
    public void Active(AdvancedArenaData.Tier beforeTier, AdvancedArenaData.Tier afterTier, AdvancedArenaSeasonResult.OnClickHandler _onOkHandler, AdvancedArenaSeasonResult.OnClickHandler _onRewardHandler)
    {
        Init();

        isActive = true;
        onOkHandler = _onOkHandler;
        onRewardHandler = _onRewardHandler;

        string beforeTierName = string.Format("pvpClass_{0:D3}", (int)beforeTier);
        string afterTierName = string.Format("pvpClass_{0:D3}", (int)afterTier);

        sprt_tier_before.spriteName = beforeTierName;
        sprt_tier_after.spriteName = afterTierName;

        // The tier name key comes from the new tier. For example, tier 3 gives
        // "advanced_arena_tier_3", and its text is put into the notice format string.
        string tierName = string.Format("advanced_arena_tier_{0}", (int)afterTier);
        string tierName_Str = TableData.GetStr("db_text_ui", tierName, "text");
        string noticeText = TableData.GetStr("db_advanced_arena", "advanced_arena_demotion_text", "text");
        noticeText = string.Format(noticeText, tierName_Str);
        string rewardText = TableData.GetStr("db_advanced_arena", "advanced_arena_reward_text", "text");

        lbl_notice.text = noticeText;
        lbl_reward.text = rewardText;
        // Lets the reward label's collider resize to fit the new text.
        lbl_reward.autoResizeBoxCollider = true;

        trsf_demotion.gameObject.SetActive(true);
        Pj1._soundMgr.AddSound("evm_lose", false);
    }

    public void Deactive()
    {
        isActive = false;
        trsf_demotion.gameObject.SetActive(false);
        Uninit();
    }

    public bool IsActive()
    {
        return isActive;
    }

    public void OnClick(GameObject uiObj)
    {
        // Clicks are ignored when the popup is not active.
        if (!isActive)
            return;

        if (uiObj == go_btn_ok)
        {
            if (onOkHandler != null)
                onOkHandler();
        }

        else if (uiObj == go_btn_prize)
        {
            if (onRewardHandler != null)
                onRewardHandler();
        }
    }
}
