/*
 * Runs the in-game gold shop popup. Init builds the page, one product entry per button and a
 * first-purchase popup, and Active shows them on a given layer. Clicks are routed through OnClick.
 * Choosing a product opens a confirm box, and confirming sends a purchase of that entry's gold
 * through ReqeustGold, which the first-purchase popup also calls directly. Uninit releases the
 * handlers, entries and page that Init created.
 */
using UnityEngine;
using System.Collections.Generic;

//================================================================================
// Shop
//================================================================================
public class PopupCashShop
{
	private bool _isActive;
	/// <summary>
	/// Index of the product awaiting confirmation, or -1 when none; Deactive resets it.
	/// </summary>
	private int _selectIndex = -1;
	
	private List<GoldProduct> _productList = new List<GoldProduct>();
	
	private GameObject _pageGo;
	
	/// <summary>
	/// Gold amount of the last purchase request, doubled for a first buy; Deactive resets it.
	/// </summary>
	private int _buy_gold_count = 0;
	
	private PopupGoldFirstPurchase _popupGoldFirstPurchase;

	public void Init()
	{		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(this.OnClick));
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
		
		_pageGo = Util.AddUiPage(14, "UiPage/Popup/UI_Shop_CashPopup", true, true, true, true);
		_pageGo.SetActive(false);

		for (int i = 0; i < GameData._cashData._goldList.Count - 1; i++)
		{
			string path = string.Format("contents/Bn_Gold_{0}",i);
			GoldProduct data = new GoldProduct();
			// Each entry binds to the child contents/Bn_Gold_{i}. The page must have that child
			// for every index the loop reaches, or Find returns null and .gameObject throws.
			data.Init(i, _pageGo.transform.Find(path).gameObject, OnClickProduct);
			
			_productList.Add(data);
		}
		
		_popupGoldFirstPurchase = new PopupGoldFirstPurchase();
		_popupGoldFirstPurchase.Init(ReqeustGold, PopupGoldFirstPurchase.Type.InGame);
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		for (int i = 0; i < _productList.Count; i++)
		{
			_productList[i].Uninit();
		}
		_productList.Clear();

		_popupGoldFirstPurchase.Uninit();
		_popupGoldFirstPurchase = null;
		GameObject.Destroy(_pageGo);
		_pageGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}
	
	
	public void Active(int layer)
	{
		_isActive = true;

		GoldListView();
		
		NGUITools.SetLayer(_pageGo, layer);
		_pageGo.SetActive(_isActive);


		
		// The first-purchase popup opens over the shop, one layer above the page, only while the
		// user's first-buy flag is set.
		if (GameData._userData.FirstGoldBuy)
		{
			_popupGoldFirstPurchase.Active();
			_popupGoldFirstPurchase.SetLayer(_pageGo.layer+1);
		}
	}

	public void Deactive()
	{
		_isActive = false;
		_selectIndex = -1;
		_buy_gold_count = 0;
		
		_pageGo.SetActive(_isActive);
	}

	//==========================================================
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!IsActive()) return false;
		
		return false;
	}

	public void OnClick(GameObject uiObj)
	{
		if (!IsActive())
			return;

		// search self ui
		switch (uiObj.name)
		{
		case "Bn_Close_Shop_CashPopup":
			Deactive();
			break;
			
		case "Bn_Close_Shop_CashPopup_First":
			_popupGoldFirstPurchase.Deactive();
			break;
		}


		for (int i = 0; i < _productList.Count; i++)
		{
			_productList[i].OnClick(uiObj);
		}

		_popupGoldFirstPurchase.OnClick(uiObj);
	}

	//****************************************

	private void GoldListView()
	{
		for (int i = 0; i < _productList.Count; i++)
		{
			_productList[i].Draw();
		}
	}
	//============================================================

	private void OnClickProduct(int index)
	{
		_selectIndex = index;
		
		// The string "buy" is passed as the box's second data value, which OnMsgBoxHandler checks
		// before buying.
		CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(this.OnMsgBoxHandler), 55, null, null, "buy");
	}



	private void ReqeustGold(int index, bool firstBuy)
	{
		int buyGoldSrcCnt = GameData._cashData._goldList[index].gold;
		
		HtPID.Name buyProductName = HtPID.GetGoldProductName(buyGoldSrcCnt, firstBuy);
		// An unknown product name stops the purchase after an assert, leaving _buy_gold_count
		// unchanged.
		if (buyProductName == HtPID.Name.kInvalid)
		{
			Util.Assert(false, string.Format("invalid GetGoldProductName result. buyGoldSrcCnt:{0}, buyProductName:{1}", buyGoldSrcCnt, buyProductName));
			return;
		}
		
		// A first buy requests double gold, e.g. 100 becomes 200, and sends "1" as the first-buy
		// flag; otherwise it sends "0".
		_buy_gold_count = buyGoldSrcCnt;
		if (firstBuy)
			_buy_gold_count *= 2;
		
		
		// The iPhone build buys from its own store, as the shop's gold tab does (the Google billing is not set up there).
		if (BuildConfig._platform == BuildConfig.Platform.iPhone)
			HtPurchaseIOS.RequestProductBuy(buyProductName, new HtPurchaseIOS.GoldStruct(_buy_gold_count.ToString(), firstBuy?"1":"0"), OnGoldBuyResult);
		else
			HtPurchase_gold_buy.Request_gold_buy(buyProductName, _buy_gold_count.ToString(), firstBuy?"1":"0", OnGoldBuyResult);
	}
	
	private void OnGoldBuyResult(HtPurchase_gold_buy.GoldBuyResult result)
	{

	}

	//============================================================
	// event
	//============================================================
	private void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
	{
		if (btn == BasicMsgBox.Button.Button01) {
		} 
		else if(btn == BasicMsgBox.Button.Button02)
		{
			string type = data2 as string;
			
			// Only Button02 with the "buy" tag makes a purchase, and it is always a normal,
			// non-first buy of the selected entry.
			if (type == "buy")
			{
				ReqeustGold(_selectIndex, false);
			}
		}
	}
}
