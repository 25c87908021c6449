/*
 * Shows a tier-selection popup over a parent page. Active builds the popup under the parent if it
 * doesn't exist yet, marks the given tier (or the player's own tier) as selected and shows it.
 * Clicks on the eight menu buttons pass the matching tier to the caller's handler. Any other
 * clicked object closes and destroys the popup, so the next Active builds it again.
 */
using UnityEngine;

public class AdvancedArenaPopupMenu
{
    public delegate void ClickHandler(AdvancedArenaData.Tier tier);

    private ClickHandler clickHandler = null;
    private bool _isActive = false;
    private Transform trsf_popup = null;

    public void Init(Transform parentPage)
    {
        GameObject uiObj = ResourcesBundle.Load("UiPage/AdvancedArena/UI_AdvancedArena_Main_PopupMenu") as GameObject;
        trsf_popup = Util.AddChildInButton(parentPage.gameObject, uiObj, true).transform;

        if (trsf_popup == null)
        {
            Util.Assert(false, "AdvancedPopupMenu.cs/Init()/trsf_popup ? null");
            return;
        }

        // The popup is moved one layer up from the layer it was added on.
        Util.SetLayer(trsf_popup, trsf_popup.gameObject.layer + 1);
        Util.SetFont(trsf_popup);
    }

    public void Uninit()
    {
        clickHandler = null;

        if (trsf_popup != null)
            Object.Destroy(trsf_popup.gameObject);

        trsf_popup = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Active(Transform parentPage, ClickHandler _clickHandler, AdvancedArenaData.Tier _tier = AdvancedArenaData.Tier.Invalid)
    {
        _isActive = true;
        clickHandler = _clickHandler;

        // The popup is built here when needed, because Deactive destroys it through Uninit.
        if (trsf_popup == null)
            this.Init(parentPage);

        // DefaultSelect looks inside trsf_popup, so it must run after the Init above.
        DefaultSelect(_tier);

        trsf_popup.gameObject.SetActive(true);
    }

    public void Deactive()
    {
        _isActive = false;

        Uninit();
    }

    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool isRegister = false;

        // The popup claims no game events.
        return isRegister;
    }

    public void OnClick(GameObject uiObj)
    {
        if (_isActive == false)
            return;

        // Button numbers 8 down to 1 map to the tiers 챔피언 down to 젬스톤. Picking one calls the
        // handler but does not itself close the popup.
        switch (uiObj.name)
        {
            case "Bn_Popup_Menu_8":
                clickHandler(AdvancedArenaData.Tier.챔피언);
                break;

            case "Bn_Popup_Menu_7":
                clickHandler(AdvancedArenaData.Tier.마스터);
                break;

            case "Bn_Popup_Menu_6":
                clickHandler(AdvancedArenaData.Tier.다이아);
                break;

            case "Bn_Popup_Menu_5":
                clickHandler(AdvancedArenaData.Tier.플레티넘);
                break;

            case "Bn_Popup_Menu_4":
                clickHandler(AdvancedArenaData.Tier.골드);
                break;

            case "Bn_Popup_Menu_3":
                clickHandler(AdvancedArenaData.Tier.실버);
                break;

            case "Bn_Popup_Menu_2":
                clickHandler(AdvancedArenaData.Tier.브론즈);
                break;

            case "Bn_Popup_Menu_1":
                clickHandler(AdvancedArenaData.Tier.젬스톤);
                break;

            // While the popup is active, any other clicked object closes it.
            default:
                Deactive();
                break;
        }
    }

    private void DefaultSelect(AdvancedArenaData.Tier tier)
    {
        // Invalid means no tier was passed, so the player's own tier is highlighted.
        if (tier == AdvancedArenaData.Tier.Invalid)
            tier = GameData._advancedArenaData.MyTier;

        // The button is found by the tier's integer value, for example 3 gives
        // "MenuList/Bn_Popup_Menu_3/Sprite_Selected". This only works if each tier's value equals
        // its button number in OnClick.
        string path = string.Format("MenuList/Bn_Popup_Menu_{0}/Sprite_Selected", (int)tier);
        trsf_popup.Find(path).gameObject.SetActive(true);
    }
}
