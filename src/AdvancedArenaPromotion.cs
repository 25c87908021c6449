/*
 * Shows a promotion popup on its own UI page. Active builds the page on every call, sets the
 * before and after tier icons, and fills the announcement with the new tier's name and the reward
 * text from tables. It then shows the page and plays a sound. Clicks on the OK and prize buttons
 * are forwarded to handlers supplied by the caller. Deactive hides and destroys the page, so each
 * showing starts from a fresh Init.
 */
using UnityEngine;

public class AdvancedArenaPromotion
{
    private AdvancedArenaSeasonResult.OnClickHandler onOkHandler = null;
    private AdvancedArenaSeasonResult.OnClickHandler onRewardHandler = null;

    private Transform trsf_promotion;

    private GameObject go_btn_ok;
    private GameObject go_btn_prize;

    private UISprite sprt_tier_after;
    private UISprite sprt_tier_before;

    private UILabel lbl_notice;
    private UILabel lbl_reward;

    private bool isActive = false;

    public void Init()
    {
        // The popup is added as UI page 15; the main arena page uses 14.
        GameObject pageGo = Util.AddUiPage(15, "UiPage/AdvancedArena/UI_AdvancedArena_Promotion", true, true, true, true);

        if (pageGo == null)
        {
            Util.Assert(false, "AdvancedArenaPromotion.cs/Init()/pageGo ? null");
            return;
        }

        trsf_promotion = pageGo.transform;
        trsf_promotion.gameObject.SetActive(false);

        // The Promotion group is switched on here, while the page root stays hidden until Active
        // has filled it.
        trsf_promotion.Find("Anchor/Promotion").gameObject.SetActive(true);

        go_btn_ok = trsf_promotion.Find("Anchor/Bn_Ok").gameObject;
        go_btn_prize = trsf_promotion.Find("Anchor/Bn_Prize").gameObject;

        sprt_tier_after = trsf_promotion.Find("Anchor/Promotion/IconSprite_002").GetComponent<UISprite>();
        sprt_tier_before = trsf_promotion.Find("Anchor/Promotion/IconSprite_001").GetComponent<UISprite>();

        lbl_notice = trsf_promotion.Find("Anchor/Promotion/Label_text_002").GetComponent<UILabel>();
        lbl_reward = trsf_promotion.Find("Anchor/Bn_Prize/Label_text_003").GetComponent<UILabel>();

        // 승급 Effect에 레이어 설정
        Util.SetLayer(trsf_promotion.Find("Anchor/Promotion/Effect"), trsf_promotion.gameObject.layer + 1);
    }

    public void Uninit()
    {
        onOkHandler = null;
        onRewardHandler = null;

        lbl_notice = null;
        lbl_reward = null;

        sprt_tier_after = null;
        sprt_tier_before = null;

        go_btn_ok = go_btn_prize = null;

        if (trsf_promotion != null)
            Object.Destroy(trsf_promotion.gameObject);

        trsf_promotion = null;
    }

    public void Active(AdvancedArenaData.Tier beforeTier, AdvancedArenaData.Tier afterTier, AdvancedArenaSeasonResult.OnClickHandler _onOkHandler, AdvancedArenaSeasonResult.OnClickHandler _onRewardHandler)
    {
        // Init runs on every Active, because Deactive destroys the page.
        Init();

        isActive = true;

        onOkHandler = _onOkHandler;
        onRewardHandler = _onRewardHandler;

        // Icon names are the tier's integer padded to three digits, so a tier with value 5 gives
        // "pvpClass_005".
        string tierBefore = string.Format("pvpClass_{0:D3}", (int)beforeTier);
        string tierAfter = string.Format("pvpClass_{0:D3}", (int)afterTier);

        sprt_tier_before.spriteName = tierBefore;
        sprt_tier_after.spriteName = tierAfter;

        // The new tier's name comes from db_text_ui key "advanced_arena_tier_N" and fills the {0}
        // placeholder of the promotion text.
        string tierKey = string.Format("advanced_arena_tier_{0}", (int)afterTier);
        string tierName = TableData.GetStr("db_text_ui", tierKey, "text");

        string announce = TableData.GetStr("db_advanced_arena", "advanced_arena_promotion_text", "text");
        announce = string.Format(announce, tierName);

        string reward = TableData.GetStr("db_advanced_arena", "advanced_arena_reward_text", "text");

        lbl_notice.text = announce;
        lbl_reward.text = reward;
        // The prize label's collider follows the text size, so the whole reward text can be
        // clicked.
        lbl_reward.autoResizeBoxCollider = true;

        trsf_promotion.gameObject.SetActive(true);

        Pj1._soundMgr.AddSound("evm_win", false); // 승급 사운드
    }

    public void Deactive()
    {
        isActive = false;

        // The page is hidden first and then destroyed by Uninit.
        trsf_promotion.gameObject.SetActive(false);

        Uninit();
    }

    public bool IsActive()
    {
        return isActive;
    }

    public void OnClick(GameObject uiObj)
    {
        if (isActive == false)
            return;

        // Buttons are compared by object identity, not by name, so only this popup's own buttons
        // reach the handlers.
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
