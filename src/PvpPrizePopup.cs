/*
 * Shows one arena prize in a popup. Activate hides every icon under Anchor/icons, then reads the
 * reply's prize element and reveals the silver icon, an equipment slot, or one of five cherry
 * icons, each with a matching description line. Init registers the click and game-event handlers
 * and Uninit removes them; the only button it acts on is Bn_prize_ok, which closes the popup.
 */
using System;
using System.Xml;
using UnityEngine;


public class PvpPrizePopup {
	/// <summary>
	/// Set by Activate and cleared by Deactivate; OnClick and OnGameEvent do nothing while it is
	/// false.
	/// </summary>
	private bool _isActive = false;

	private GameObject _pageGo = null;
	private SlotItemWidget _slotItemWidget = null;

  public PvpPrizePopup() { }

  public void Init() {
		_pageGo = Util.AddUiPage(20, "UiPage/UI_pvp_prize");
		_pageGo.SetActive(false);

		_slotItemWidget = new SlotItemWidget();
		_slotItemWidget.Init(_pageGo.transform.Find("Anchor/icons/icon_item_sample"));

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	public void Uninit() {
		// UI.
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_slotItemWidget.Uninit();
		_slotItemWidget = null;

		GameObject.Destroy(_pageGo);
		_pageGo = null;
	}

	public bool IsActive() {
		return _isActive;
	}

	public void Activate(XmlDocument pvpPrizeOutputDoc) {
		_isActive = true;
		_pageGo.SetActive(true);
		_slotItemWidget.SetVisible(false);

		Transform iconsTransform = _pageGo.transform.Find("Anchor/icons");
		// Every icon starts hidden, so only the one chosen below is shown.
		for (int i = 0; i < iconsTransform.childCount; ++i) {
			iconsTransform.GetChild(i).gameObject.SetActive(false);
		}

		UILabel labelDesc = _pageGo.transform.Find("Anchor/Label_itemDesc").GetComponent<UILabel>();

		XmlNode root = pvpPrizeOutputDoc.DocumentElement;
		XmlNode prize = root["prize"];
		// Prize kinds are checked in the order silver, item, cherry, and the first one present is
		// shown; a prize with none of them hits the assert.
		if (prize["silver"] != null) {
			_pageGo.transform.Find("Anchor/icons/icon_silver").gameObject.SetActive(true);

			string silverValue = prize["silver"].FirstChild.Value;

			labelDesc.text = string.Format("+{0}", silverValue);
		} else if (prize["item"] != null){
			string itemCode = prize["item"].Attributes["code"].Value;
			string lotLevel = prize["item"].Attributes["level"].Value;

			// The slot item is built with only its category (Equip) and code set.
			ItemData.Item item = new ItemData.Item();
			item._itemCategory = ItemData.Item.ItemCategory.Equip;
			item._code = Convert.ToUInt32(itemCode);
			_slotItemWidget.SetVisible(true);
			_slotItemWidget.SetItem(item);

			labelDesc.text = ItemUtil.GetStrValue(itemCode, ItemUtil.DbAtrbBase.name); 
		} else if (prize["cherry"] != null) {
			XmlNode cherry = prize["cherry"];

			string cherryType = string.Empty;
			string statusText = string.Empty;
			// The first stat attribute present, in the order str, spd, spr, int, vit, picks the
			// icon suffix, the label text and the attribute holding the count.
			if (cherry.Attributes["str"] != null) { cherryType = "str"; statusText = "검"; }
			else if (cherry.Attributes["spd"] != null) { cherryType = "spd"; statusText = "속"; }
			else if (cherry.Attributes["spr"] != null) { cherryType = "spr"; statusText = "기"; }
			else if (cherry.Attributes["int"] != null) { cherryType = "int"; statusText = "지"; }
			else if (cherry.Attributes["vit"] != null) { cherryType = "vit"; statusText = "체"; }
			else Util.Assert(false);

			_pageGo.transform.Find(string.Format("Anchor/icons/icon_cherry_{0}", cherryType)).gameObject.SetActive(true);

			string value = cherry.Attributes[cherryType].Value;
			labelDesc.text = string.Format("{0}의 열매 x {1}", statusText, value);
		} else {
			Util.Assert(false);
		}
	}

	public void Deactivate() {
		_isActive = false;
		_pageGo.SetActive(false);
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
		// Returns false in every case, so events always pass on to other handlers.
		if (!IsActive()) return false;

		return false;
	}

	public void OnClick(GameObject uiObj) {
		if (!IsActive()) return;

		switch (uiObj.name) {
		// Popup.
		case "Bn_prize_ok":
			Deactivate();
			break;
		}
	}

	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02) {
		switch (button) {
		case BasicMsgBox.Button.YES :
			string stringCustomData01 = customData01 as string;
			if (stringCustomData01 == "BreakFriend") {

			}
			break;
		}
	}
}
