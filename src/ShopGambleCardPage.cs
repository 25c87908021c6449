/*
 * Lists card offers in a shop tab and runs each purchase from button click to shown result.
 * Activate builds one entry per offer from a hidden sample. A Buy click selects the entry through
 * its button and opens a shared message box. Confirming there sends a card_gamble request for code
 * 0 or a card_buy request otherwise. The response event stores the returned card node, which
 * either goes straight to a result box or to a timed effect sequence that ends in Complete.
 * _selectGambleCard and _cardNode carry state between these asynchronous steps.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ShopGambleCardPage {

	/// <summary>
	/// One cloned UI entry bound to one offer; the clone is parented next to the sample, so it
	/// shares the sample's scroll view.
	/// </summary>
	public class Card {
		public GameObject go;
		GambleData.GambleCard gambleCard;
		
		public Card(GameObject sample, GambleData.GambleCard _gambleCard) {
			go = Util.AddUiObj(sample.transform.parent.gameObject, sample, true);
			go.SetActive(true);
			GambleCard = _gambleCard;
		}
		
		public void Uninit() {
			GameObject.Destroy(go);
			go = null;
		}
		
		public void OnClick() {
		}
		
		/// <summary>
		/// The setter redraws the sprite and price; it needs go to exist, which is why the
		/// constructor clones before assigning. For code 0 the name and description labels keep the
		/// sample's text.
		/// </summary>
		public GambleData.GambleCard GambleCard {
			get {
				return gambleCard;
			}
			set {
				gambleCard = value;
				string spriteName = CardUtil.GetCardSpriteName(gambleCard.code);
				go.transform.Find("Sprite_Card").GetComponent<UISprite>().spriteName = spriteName;
				
				go.transform.Find("Bn_Buy/Label").GetComponent<UILabel>().text = Util.GetComma(gambleCard.cost);
				if(gambleCard.code != 0) {
					go.transform.Find("Label_Name").GetComponent<UILabel>().text = CardUtil.GetCardName(gambleCard.code);
					go.transform.Find("Label_Text").GetComponent<UILabel>().text = CardUtil.GetCardDesc(gambleCard.code);
				}
			}
		}
	}
	
	bool _isActive;
	GameObject _tabCardGo;
	ShopGamblePage _shopGameblePage;
	/// <summary>
	/// Keyed by each entry's Bn_Buy button, so a clicked button object resolves directly to its
	/// offer.
	/// </summary>
	Dictionary<GameObject, Card> _gambleCardDic = new Dictionary<GameObject, Card>();
	Card _selectGambleCard;
	AnimatorPlayer _aniPlayer;
	XmlNode _cardNode;
	GameObject fxGo;
	static Dictionary<string, int> aus;
	
	public ShopGambleCardPage() {
	}
	
	public void Init(ShopGamblePage shopGamblePage, GameObject tabCardGo) {
		_shopGameblePage = shopGamblePage;
		_tabCardGo = tabCardGo;
		_tabCardGo.SetActive(false);
		
		// The handlers stay registered while the tab is hidden, so OnClick checks IsActive itself.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, this.OnGameEvent);
	}
	
	public void Uninit() {
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		_shopGameblePage = null;
		// Entries are children of ScrollView under _tabCardGo, so destroying the tab also destroys
		// their objects.
		_gambleCardDic.Clear();
		
		GameObject.Destroy(_tabCardGo);
		_tabCardGo = null;
	}
	
	public bool IsActive() {
		return _isActive;
	}
	
	public void Activate() {
		_isActive = true;
		Vector4 vec4 = _tabCardGo.transform.Find("ScrollView").GetComponent<UIPanel>().clipRange;
		// Resetting the clip offset and scroll position starts each visit at the beginning of the
		// list.
		vec4.x = 112;
		_tabCardGo.transform.Find("ScrollView").GetComponent<UIPanel>().clipRange = vec4;
		_tabCardGo.transform.Find("ScrollView").transform.localPosition = Vector3.zero;
		
		GambleCardListView();
		_tabCardGo.SetActive(true);
	}
	
	public void Deactivate() {
		_isActive = false;
		_tabCardGo.SetActive(false);
	}
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData) {
		switch(gameEvent) {
			case Pj1.GameEvent.CardGambleOutput :
			case Pj1.GameEvent.CardBuyOutput :
				RecieveGambleCard(eventData as XmlDocument);
				return true;
		}
		return false;
	}
	
	public void OnClick(GameObject uiObj) {
		if(IsActive() == false) {
			return;
		}
		switch (uiObj.name) {
		case "Bn_Buy":
			BuyGambleCard(uiObj);
			break;
		}
	}
	
	void GambleCardListView() {
		// Entries are built on the first activation only and reused afterwards.
		if(_gambleCardDic.Count > 0) {
			return;
		}
		
		for(int index = 0; index < GameData._gambleData._gambleCardList.Count; index++) {
			Card card = new Card(_tabCardGo.transform.Find("ScrollView/Card_Sample").gameObject, GameData._gambleData._gambleCardList[index]);
			// Spacing is 250 units: index 0 sits at x = -220, index 1 at 30, index 2 at 280.
			card.go.transform.localPosition = new Vector3(index * 250 - 220, 0, 0);
			_gambleCardDic[card.go.transform.Find("Bn_Buy").gameObject] = card;
		}
	}
	
	void BuyGambleCard(GameObject uiObj) {
		if(_gambleCardDic.ContainsKey(uiObj)) {
			_selectGambleCard = _gambleCardDic[uiObj];
		}
		else {
			Util.Assert(false);
		}

		// With enough silver a purchase prompt tagged "Buy" opens; otherwise a shortage prompt
		// tagged "Silver_Buy" opens.
		if(GameData._userData._silver >= _selectGambleCard.GambleCard.cost) {  // 비용이 충분하면.
			int textNo = 0;
			string[] strParam = new string[1];
			
			string cardName = CardUtil.GetCardName(_selectGambleCard.GambleCard.code);
			
			if(_selectGambleCard.GambleCard.code == 3
				|| _selectGambleCard.GambleCard.code == 5 || _selectGambleCard.GambleCard.code == 8) {
				textNo = 58;
				strParam[0] = cardName;
			}
			else if(_selectGambleCard.GambleCard.code == 4 || _selectGambleCard.GambleCard.code == 6 || _selectGambleCard.GambleCard.code == 7) {
				textNo = 59;
				strParam[0] = cardName;
			}
			else if(_selectGambleCard.GambleCard.code > 0) {
				textNo = 58;
				strParam[0] = cardName;
			}
			else {
				textNo = 60;
				strParam[0] = cardName;
			}
			
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 58, strParam, null, "Buy", BasicMsgBox.Icon.Silver, _selectGambleCard.GambleCard.cost.ToString());
		}
		else {
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 35, null, null, "Silver_Buy", BasicMsgBox.Icon.Silver, _selectGambleCard.GambleCard.cost.ToString());
		}
	}
	
	/// <summary>
	/// Button02 is the confirming button, and data2 carries the tag passed to Activate.
	/// ResultConfirm opens its box with this handler and the "Buy" tag, so Button02 there follows
	/// the same purchase path.
	/// </summary>
	void OnMsgBoxHandler(BasicMsgBox.Button btn, System.Object data1, System.Object data2) {
		if(btn == BasicMsgBox.Button.Button00) {
			
		}
		else if(btn == BasicMsgBox.Button.Button02) {
			string process = data2 as string;
			if(process == "Buy") {
				// Silver is checked again at confirmation; if it is short, the box switches to the
				// shortage prompt.
				if(GameData._userData._silver >= _selectGambleCard.GambleCard.cost) {  // 비용이 충분하면.
					CommonUi._basicMsgBox.Msg = null;
					RequestGambleCard();
				}
				else {
					CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 35, null, null, "Silver_Buy", BasicMsgBox.Icon.None, null);
				}
			}
			else if(process == "Silver_Buy") {
				_shopGameblePage.GoToShop(ShopCashPage.Tab.Silver);
			}
		}
	}
	
	void RequestGambleCard() {
		// Code 0 sends only the cost; any other code also sends which card to buy.
		if(_selectGambleCard.GambleCard.code == 0) {
			Pj1.RequestWww("card_gamble", Protocol.CardGamble.MakeInput(_selectGambleCard.GambleCard.cost), true);
		}
		else {
			Pj1.RequestWww("card_buy", Protocol.CardBuy.MakeInput(_selectGambleCard.GambleCard.code, _selectGambleCard.GambleCard.cost), true);
		}
	}
	
	/// <summary>
	/// Both response events arrive here; the card node is looked for under card_gamble first, then
	/// under card_buy.
	/// </summary>
	void RecieveGambleCard(XmlDocument outputDoc) {
		CommonUi._topUiOfCampPage.UpdateCash(null, null, null);

		XmlNode rowNode = outputDoc.DocumentElement;
		
		// 결과 저장.
		XmlNode cardNode = null;
		if(rowNode.SelectSingleNode("card_gamble/card") != null) {
			cardNode = rowNode.SelectSingleNode("card_gamble/card");
		}
		else if(rowNode.SelectSingleNode("card_buy/card") != null) {
			cardNode = rowNode.SelectSingleNode("card_buy/card");
		}
		else {
			Util.Assert(false);
		}
		
		_cardNode = cardNode;
		
		// 결과 출력.
		if(_selectGambleCard.GambleCard.code > 0) {
			ResultConfirm();
		}
		else {
			ShowResult();
		}
	}
	
	void ShowResult() {
		if(_cardNode == null) {
			return;
		}
		
		List<FxCallBack> fxCallBackList = new List<FxCallBack>();
		// Times are seconds into the "BuyCard" sequence. The result box opens first, the effect
		// spawns at 0.3, and the drawn card is revealed at 1.8.
		fxCallBackList.Add(new FxCallBack(0.0f, ResultConfirm));
		fxCallBackList.Add(new FxCallBack(0.3f, OpenFxStart));
		fxCallBackList.Add(new FxCallBack(1.8f, OpenFxEnd));
		
		// Escape stays disabled until Complete, so the sequence cannot be dismissed halfway.
		_shopGameblePage.AvailableEsc = false;
		
		Pj1._gameMgr.FxCallbackPlay("BuyCard", fxCallBackList);
	}
	
	void ResultConfirm() {
		// The name comes from the server's code. The prize item uses the selected offer's code,
		// which is 0 for a draw, so OpenFxEnd fills in the real card later.
		uint code = System.Convert.ToUInt32(_cardNode.Attributes["code"].Value);
		string cardName = CardUtil.GetCardName(code);
		cardName = string.Format(TableData.GetStr("db_text_ui", "get_tactical_card", "text"), cardName);
		string[] strParam = new string[1];
		strParam[0] = cardName;
		CommonPrize item = new CommonPrize();
		item.Type = CommonPrize.CommonType.Card;
		item.Param1 = (int)_selectGambleCard.GambleCard.code;
		
		CommonUi._basicMsgBox.ActiveResultConfirm(OnMsgBoxHandler, 85, strParam, null, "Buy", null, item, BasicMsgBox.Icon.Silver, _selectGambleCard.GambleCard.cost.ToString(), BasicMsgBox.Type.ResultConfirm);
		// For a draw the result controls stay hidden until Complete turns them on.
		CommonUi._basicMsgBox.SetActResultConfirmUI(_selectGambleCard.GambleCard.code != 0);
		if(_selectGambleCard.GambleCard.code > 0) {
			CommonUi._basicMsgBox.SetResultConfirmDesc(item, null);
		}
	}
	
	void OpenFxStart() {
		GameObject fxPrefab = ResourcesBundle.Load("Effect/Fx_Get_Card_gamble") as GameObject;
		fxGo = Util.CreateGameObject(fxPrefab, null, false);
		fxGo.transform.localScale = Vector3.one;
		// The effect is placed on the box's Card child and one layer above the box page, so it
		// draws over it.
		fxGo.transform.position = CommonUi._basicMsgBox.GetConfirmObject().transform.Find("Card").position;
		
		UiUtil.SetUiLayer(fxGo.transform, CommonUi._basicMsgBox.GetPageGo().layer + 1);
	}
	
	void OpenFxEnd() {
		CommonPrize item = new CommonPrize();
		item.Type = CommonPrize.CommonType.Card;
		// The server's code, not the offer's, decides which card the reveal shows.
		item.Param1 = System.Convert.ToInt32(_cardNode.Attributes["code"].Value);
		UiUtil.SetPrize(CommonUi._basicMsgBox.GetConfirmObject(), item);
		CommonUi._basicMsgBox.SetResultConfirmDesc(item, null);
		
		Complete();
	}
	
	void Complete() {
		// Clears the sequence and the effect and sets _cardNode to null, so ShowResult does
		// nothing until a new response stores a node.
		Pj1._gameMgr.FxCallbackClear("BuyCard", false);
		CommonUi._basicMsgBox.SetActResultConfirmUI(true);
		GameObject.Destroy(fxGo);
		fxGo = null;
		_cardNode = null;
		
		Pj1._soundMgr.AddSound("evm_satisfied", false);
		
		_shopGameblePage.AvailableEsc = true;
	}
}
