/*
 * Shows an event popup that offers a paid package and takes a purchase through to a prompt to
 * check the mailbox. Init registers OnClick with the game manager, and Popup then builds the page
 * and fills its labels. The buy button opens a confirmation box, which leads to a purchase request
 * for the current platform, and a successful result shows a guide box. _pageTr holds the open
 * page. Close destroys it and restores the top camp UI that Popup hid.
 */
using UnityEngine;

public class PopupGechildLoserPack {
  /// <summary>
  /// Root of the instantiated popup page. It is null while no popup is shown, which OnClick and
  /// Uninit both test.
  /// </summary>
  Transform _pageTr;

  public PopupGechildLoserPack() {
  }

  public void Init() {
    // The handler is registered under this instance so Uninit can remove it. It receives clicks
    // from UI buttons in general, not only from this page's buttons.
    Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
  }

  /// <summary>
  /// Closing before unregistering destroys a page that is still open and reactivates the top UI.
  /// </summary>
  public void Uninit() {
    if (_pageTr != null) {
      Close();
    }

    Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
  }

  public void Popup() {
    // The top camp UI stays hidden while the popup is up, and Close reactivates it.
    CommonUi._topUiOfCampPage.Deactive();
    _pageTr = Util.AddUiPage("UiPage/Popup/UI_EventPopup_Gechild_002").transform;
    Util.RaiseLayer(_pageTr, Mathf.Abs(5));
    _pageTr.gameObject.SetActive(true);

    // The remain_count text is a format string, and 1 is its first argument.
    _pageTr.Find("Panel/contents/title/Label_text_001").GetComponent<UILabel>().text
      = string.Format(TableData.GetStr("db_text_ui", "remain_count", "text"), 1);
    _pageTr.Find("Panel/contents/slot_Package002/Label_text_001").GetComponent<UILabel>().text
      = TableData.GetStr("db_text_ui", "term_silver", "text") + " 300,000";
    _pageTr.Find("Panel/contents/slot_Package003/Icon/Card/Label_Name").GetComponent<UILabel>().text
      = CardUtil.GetCardName(12u);
    _pageTr.Find("Panel/contents/slot_Package003/Icon/Card/Label_Text").GetComponent<UILabel>().text
      = CardUtil.GetCardDesc(12u);
    _pageTr.Find("Panel/contents/slot_Package004/Icon/Card/Label_Name").GetComponent<UILabel>().text
      = CardUtil.GetCardName(16u);
    _pageTr.Find("Panel/contents/slot_Package004/Icon/Card/Label_Text").GetComponent<UILabel>().text
      = CardUtil.GetCardDesc(16u);
    // iPhone builds show the localized price from the product info, and other platforms read the
    // price string from CashData.
    if (BuildConfig._platform == BuildConfig.Platform.iPhone) {
      _pageTr.Find("Panel/contents/Bn_buy/Label_price").GetComponent<UILabel>().text
        = HtPID.GetPInfo(HtPID.Name.gechardpackage2).localizedPrice;
    }
    else {
      _pageTr.Find("Panel/contents/Bn_buy/Label_price").GetComponent<UILabel>().text = CashData.GetPriceStr(HtPID.Name.gechardpackage2);
    }

    _pageTr.GetComponent<Animator>().Play("EventPopup_Gechild_002_comfirm");

  }

  public void Close() {
    if (_pageTr != null) {
      GameObject.Destroy(_pageTr.gameObject);
      _pageTr = null;
    }

    CommonUi._topUiOfCampPage.Active_justTopUiGameObjSetActive();
  }

  public void Update() {

  }

  public void OnClick(GameObject uiObj) {
    // Because this handler sees clicks from other UI as well, a click is ignored unless this popup
    // exists and is active in the hierarchy. Buttons are matched by GameObject name.
    if (_pageTr == null || _pageTr.gameObject.activeInHierarchy == false) {
      return;
    }

    switch (uiObj.name) {

      case "Bn_buy": {
          // The confirmation text uses the CashData price on every platform, even though the page
          // label uses the product info price on iPhone.
          string popupMsg = string.Format("{0}\n{1}\n\n({2} : {3})", TableData.GetStr("db_text_ui", "would_you_like_to_buy_product", "text"),
                                  TableData.GetStr("db_text_ui", "aira_proposition_tip", "text"),
                                  TableData.GetStr("db_text_ui", "price_text", "text"),
                                  CashData.GetPriceStr(HtPID.Name.gechardpackage2));
          Util.MsgBox(popupMsg, OnPopupInput_BuyActually, Util.MsgBoxBtnType.Cancel_Purchase);
          break;
        }
      case "Bn_Close_Aira_EventPopup": {
          Close();
          break;
        }
    }
  }

  void OnPopupInput_BuyActually(BasicMsgBox.Button button, object customData01, object customData02) {
    // Only Button02 starts a purchase. Any other button dismisses the box and leaves the popup
    // open.
    if (button == BasicMsgBox.Button.Button02) {
      // Test builds skip the purchase request and show the completion guide directly.
      if (BuildConfig._platform == BuildConfig.Platform.Test) {
        Popup_BuyResultGuide();
      }
      else if (BuildConfig._platform == BuildConfig.Platform.Android) {
        HtPurchase_loser_pack_buy.Request_loser_pack_buy(HtPID.Name.gechardpackage2, OnBuyResult);
      }
      else if (BuildConfig._platform == BuildConfig.Platform.iPhone) {
        // On iPhone the product request is given a delegate of the loser-pack result type, so the
        // same OnBuyResult handles both platforms.
        HtPurchaseIOS.RequestProductBuy(HtPID.Name.gechardpackage2, new HtPurchase_loser_pack_buy.OnBuyResult(OnBuyResult));
      }
    }
  }

  void OnBuyResult(HtPurchase_loser_pack_buy.BuyResult result) {
    // A result other than Success shows nothing and leaves the popup open.
    if (result == HtPurchase_loser_pack_buy.BuyResult.Success) {
      // 잠시후 우편함을 확인해주세요.
      Popup_BuyResultGuide();
    }
  }

  void Popup_BuyResultGuide() {
    string popupMsg = TableData.GetStr("db_text_ui", "complete_buy_aira_proposition", "text");
    Util.MsgBox(popupMsg, OnPopupInput_BuyResultGuide, Util.MsgBoxBtnType.OK_Mailbox);
  }

  void OnPopupInput_BuyResultGuide(BasicMsgBox.Button button, object customData01, object customData02) {
    // The popup closes whichever button was pressed, and Button02 also sends the current page to
    // MessagePage.
    Close();
    if (button == BasicMsgBox.Button.Button02) {
      Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("MessagePage");
    }
  }
}
