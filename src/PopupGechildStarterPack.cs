/*
 * Shows an event popup for a starter package and takes a purchase through to a prompt to check the
 * mailbox. Init registers OnClick for button clicks. Popup builds the page, fills the package
 * slots and plays the open animation. A confirm button plays the confirm animation, and the buy
 * button asks for confirmation before a purchase request is sent for the current platform. _pageTr
 * is the open page, and Close destroys it and restores the top camp UI that Popup hid.
 */
using UnityEngine;

public class PopupGechildStarterPack {
  /// <summary>
  /// Root of the instantiated popup page. It is null while nothing is shown, and OnClick and Uninit
  /// check for that.
  /// </summary>
  Transform _pageTr;

  public PopupGechildStarterPack() {
  }

  public void Init() {
    // Keyed by this instance so Uninit can unregister it. The handler receives clicks from UI
    // buttons beyond this page.
    Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
  }

  public void Uninit() {
    // Closing first destroys a page that is still open and restores the top UI before the handler
    // is removed.
    if (_pageTr != null) {
      Close();
    }

    Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
  }

  public void Popup() {
    // Hidden for as long as the popup is up; Close reactivates it.
    CommonUi._topUiOfCampPage.Deactive();
    _pageTr = Util.AddUiPage("UiPage/Popup/UI_EventPopup_Gechild_001").transform;
    Util.RaiseLayer(_pageTr, Mathf.Abs(5));
    _pageTr.gameObject.SetActive(true);

    // The remain_count format string receives 1 as its first argument.
    _pageTr.Find("Panel/contents/title/Label_text_001").GetComponent<UILabel>().text
      = string.Format(TableData.GetStr("db_text_ui", "remain_count", "text"), 1);
    {
      // The description is built from the func1 and func2 columns of marker 104. func2 is appended
      // on a new line only when it is not empty, so a single-line entry stays on one line.
      string markerID = "104";
      string desc = TableData.GetStr("db_marker", markerID, "func1");
      string secondLine = TableData.GetStr("db_marker", markerID, "func2");
      if (secondLine != string.Empty) {
        desc = string.Format("{0}\n{1}", desc, secondLine);
      }

      _pageTr.Find("Panel/contents/slot_Package001/Label_Desc").GetComponent<UILabel>().text = desc;
    }
    // The preminum_picture_count format string receives 5, and the following slot appends x300 to
    // the exp title.
    _pageTr.Find("Panel/contents/slot_Package002/Label_text_001").GetComponent<UILabel>().text
      = string.Format(TableData.GetStr("db_text_ui", "preminum_picture_count", "text"), 5);
    _pageTr.Find("Panel/contents/slot_Package003/Label_text_001").GetComponent<UILabel>().text
      = TableData.GetStr("db_cherry", "exp", "title") + " x300";
    // iPhone builds use the localized price from the product info, and other platforms use the
    // CashData price string.
    if (BuildConfig._platform == BuildConfig.Platform.iPhone) {
      _pageTr.Find("Panel/contents/Bn_buy/Label_price").GetComponent<UILabel>().text
        = HtPID.GetPInfo(HtPID.Name.gechardpackage1).localizedPrice;
    }
    else {
      _pageTr.Find("Panel/contents/Bn_buy/Label_price").GetComponent<UILabel>().text = CashData.GetPriceStr(HtPID.Name.gechardpackage1);
    }

    // The page opens with the open animation, and the confirm animation is played later from
    // Bn_Buy_Popup_Confirm.
    _pageTr.GetComponent<Animator>().Play("EventPopup_Gechild_001_open");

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
    // Clicks are ignored unless this popup exists and is active in the hierarchy, because the
    // handler also sees other buttons.
    if (_pageTr == null || _pageTr.gameObject.activeInHierarchy == false) {
      return;
    }

    switch (uiObj.name) {

      // Only plays the confirm animation; no purchase starts here.
      case "Bn_Buy_Popup_Confirm": {
          _pageTr.GetComponent<Animator>().Play("EventPopup_Gechild_001_comfirm");
          break;
        }
      // Cancel closes the popup outright.
      case "Bn_Buy_Popup_Cancle": {
          Close();
          break;
        }
      case "Bn_buy": {
          // The confirmation adds two starter-pack guide lines before the price. The price comes
          // from CashData on every platform.
          string popupMsg = string.Format("{0}\n{1}\n{2}\n\n({3} : {4})", TableData.GetStr("db_text_ui", "would_you_like_to_buy_product", "text"),
                                TableData.GetStr("db_text_ui", "gechild_starterpack_guide1", "text"),
                                TableData.GetStr("db_text_ui", "gechild_starterpack_guide2", "text"),
                                TableData.GetStr("db_text_ui", "price_text", "text"),
                                CashData.GetPriceStr(HtPID.Name.gechardpackage1));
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
    // Only Button02 proceeds. Any other button dismisses the box and leaves the popup open.
    if (button == BasicMsgBox.Button.Button02) {
      // Test builds skip the purchase request and show the completion guide at once.
      if (BuildConfig._platform == BuildConfig.Platform.Test) {
        Popup_BuyResultGuide();
      }
      else if (BuildConfig._platform == BuildConfig.Platform.Android) {
        HtPurchase_starter_pack_buy.Request_starter_pack_buy(HtPID.Name.gechardpackage1, OnBuyResult);
      }
      else if (BuildConfig._platform == BuildConfig.Platform.iPhone) {
        // On iPhone the product request is given a starter-pack result delegate, so OnBuyResult
        // serves both platforms.
        HtPurchaseIOS.RequestProductBuy(HtPID.Name.gechardpackage1, new HtPurchase_starter_pack_buy.OnBuyResult(OnBuyResult));
      }
    }
  }

  void OnBuyResult(HtPurchase_starter_pack_buy.BuyResult result) {
    // A result other than Success shows nothing and leaves the popup open.
    if (result == HtPurchase_starter_pack_buy.BuyResult.Success) {
      // 잠시후 우편함을 확인해주세요.
      Popup_BuyResultGuide();
    }
  }

  void Popup_BuyResultGuide() {
    // Combines the completion text with a third guide line that belongs to the starter pack.
    string popupMsg = string.Format("{0}\n{1}", TableData.GetStr("db_text_ui", "complete_buy_aira_proposition", "text"),
                         TableData.GetStr("db_text_ui", "gechild_starterpack_guide3", "text"));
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
