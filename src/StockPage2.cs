/*
 * Storage page with an item tab and a card tab. Init loads the UI page, finds the tab buttons and
 * builds the item and card sub-pages. Activate initialises lazily, shows the top bar and opens the
 * tab held in TabPage. Clicks are handled here for close, help and tab switching, then passed to
 * both sub-pages, and game events also go to both sub-pages. When a multi-sell is pending, Close
 * requests it first, and the sell-result event calls Close again because _isClose is set.
 */
using UnityEngine;
using static Pj1;

public class StockPage2 : BasePage
{
    public GameObject	_pageGo;
    GameObject _btn_item_on;
    GameObject _btn_item_off;
    GameObject _btn_card_on;
    GameObject _btn_card_off;
    StockItemPage _stockItemPage;
    StockCardPage _stockCardPage;

    /// <summary>
    /// Set by Close and checked by the ItemSellOutput event to resume closing once the sale result
    /// arrives.
    /// </summary>
    bool _isClose;

    /// <summary>
    /// Invalid after Init and Deactivate, which TabPageMgr treats as the item tab.
    /// </summary>
    public Tab TabPage { get; set; }

    public enum Tab { Invalid, Item, Card }

    public override string GetPageName() { return "StockPage2"; }

    public override void Init()
    {
        base.Init();

        _pageGo = Util.AddUiPage (14, "UiPage/UI_Stock", true, true);
        _pageGo.SetActive (false);

        _btn_item_on = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_item_On").gameObject;
        _btn_item_off = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_item_Off").gameObject;
        _btn_card_on = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_card_On").gameObject;
        _btn_card_off = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_card_Off").gameObject;

        _stockItemPage = new StockItemPage();
        _stockItemPage.Init (_pageGo);
        _stockCardPage = new StockCardPage();
        _stockCardPage.Init(_pageGo.transform.Find("Anchor/card").gameObject);

        TabPage = Tab.Invalid;
    }

    public override void Uninit()
    {
        // Skips teardown when Init never ran.
        if (!_isInit)
            return ;

        base.Uninit ();

        _stockItemPage.Uninit ();
        _stockItemPage = null;
        _stockCardPage.Uninit();
        _stockCardPage = null;

        _btn_item_on = null;
        _btn_item_off = null;
        _btn_card_on = null;
        _btn_card_off = null;

        Object.Destroy (_pageGo);
        _pageGo = null;
    }

    public override void Activate()
    {
        if (!_isInit)
            Init ();

        base.Activate ();

        _isClose = false;

        CommonUi._topUiOfCampPage.Active (_pageGo.layer, TextMacro.TextUI.Text_창고);
        CommonUi._topUiOfCampPage.ActiveCashInfo ();

        _pageGo.SetActive (true);
        // Any value but Card opens the item tab, so an activation starts on items unless TabPage
        // was set to Card beforehand.
        TabPageMgr(TabPage);
    }

    public override void Deactivate()
    {
        base.Deactivate ();

        _isClose = false;
        // Resetting here makes the next activation start on the item tab by default.
        TabPage = Tab.Invalid;

        if (_pageGo != null)
            _pageGo.SetActive (false);

        if (_stockItemPage != null)
            _stockItemPage.Deactive ();
        if (_stockCardPage != null)
            _stockCardPage.Deactive();

        CommonUi._topUiOfCampPage.Deactive ();
        CommonUi.TooltipClear();
    }

    public override void Update()
    {
        if (IsActive ())
            base.Update ();

        // The card page updates even while this page is inactive.
        _stockCardPage.Update();
    }

    public override bool OnGameEvent(GameEvent gameEvent, object eventData)
    {
        bool ret = false;

        switch (gameEvent) {
        //	판매 아이템 수령 갱신...
        case GameEvent.ItemSellOutput :
            // The sale requested by Close has finished, so closing continues.
            if (_isClose) {
                Close ();
            }
            ret = true;
            break;
        }

        ret = _stockItemPage.OnGameEvent (gameEvent, eventData);
        ret = _stockCardPage.OnGameEvent(gameEvent, eventData);

        return ret;
    }

    public override void OnClick(GameObject uiObj)
    {
        if (!IsActive ())
            return;

        base.OnClick (uiObj);

        switch (uiObj.name) {
        case "Bn_Close":
            Close ();
            break;
        case "Bn_Help":
            CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.창고);
            break;
        // Only the Off buttons switch tabs; the lit On button of the current tab does nothing
        // here.
        case "Bn_item_Off":
                TabPageMgr(Tab.Item);
            break;
        case "Bn_card_Off":
                TabPageMgr(Tab.Card);
            break;
        default:
            break;
        }

        // Both sub-pages see every click after this page's own handling, tab buttons included.
        if (_stockItemPage != null)
            _stockItemPage.OnClick(uiObj);
        if (_stockCardPage != null)
            _stockCardPage.OnClick(uiObj);
    }

    public override void Close()
    {
        base.Close ();
        _isClose = true;

        // A pending multi-sell is sent first, and the page stays open until ItemSellOutput calls
        // Close again.
        if(_stockItemPage.IsEnableMultiSell())
            _stockItemPage.RequestItemSell();
        else
        {
            // prev page check...
            if (UiUtil.PreviousPage != null)
                Deactivate();

            // Navigates to CampMainPage whether or not Deactivate ran above.
            SetNextPage("CampMainPage");
        }
    }

    void TabButtonMgr(GameObject uiObj)
    {
        // The chosen tab's Off button hides and its On button shows, and the other tab gets the
        // reverse. Passing _btn_card_off, for example, shows item Off and card On.
        bool item_off = uiObj == _btn_item_off;
        bool card_off = uiObj == _btn_card_off;

        _btn_item_off.SetActive(!item_off);
        _btn_item_on.SetActive(item_off);
        _btn_card_off.SetActive(!card_off);
        _btn_card_on.SetActive(card_off);
    }

    void TabPageMgr(Tab tab)
    {
        if (tab == Tab.Card)
        {
            // The other sub-page is deactivated before the chosen one is activated.
            _stockItemPage.Deactive();
            _stockCardPage.Active();
            TabButtonMgr(_btn_card_off);
        }
        else
        {
            _stockCardPage.Deactive();
            _stockItemPage.Active();
            TabButtonMgr(_btn_item_off);
        }
    }
}
