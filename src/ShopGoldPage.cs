/*
 * Runs the gold tab of the cash shop. It builds GoldProduct objects for the gold-list buttons plus
 * two extra buttons in the on_CPI group, shows or hides those extras by the offerwall state, and
 * routes clicks to products, a supply-contract popup and a first-purchase popup. Ordinary packs go
 * through a confirmation box to ReqeustGold, which picks a store product id and starts an Android
 * or iPhone purchase; the asynchronous result is announced through ShopCashPage. The supply
 * contract uses its own purchase call and, on success, offers a jump to the message page.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopGoldPage
{
	/// <summary>
	/// Gold amount of the purchase in flight, kept so OnGoldBuyResult can report it after the store
	/// answers; Deactivate resets it to 0.
	/// </summary>
	int _buy_gold_count;

	bool _isActive = false;
	int _selectIndex = -1;
	
	GameObject _tabGoldGo;
	
	ShopCashPage _shopCashPage;
	
	PopupGoldSupplyContract _popupGoldSupplyContract;

	PopupGoldFirstPurchase _popupGoldFirstPurchase;
	
	List<GoldProduct> _productList = new List<GoldProduct>();
	
	public void Init(ShopCashPage shopCashPage, GameObject tabGoldGo)
	{
		_shopCashPage = shopCashPage;
		_tabGoldGo = tabGoldGo;

		_tabGoldGo.SetActive(false);

		for(int i = 0; i < GameData._cashData._goldList.Count; ++i)
		{
			string targetPath = string.Format("Bn_Gold_{0}", i);
			GoldProduct product = null;

			// A gold-list entry whose name_id matches the specialpackage30 product gets the
			// supply-contract behavior instead of a plain purchase.
			if(HtPID.Name.specialpackage30.ToString() == GameData._cashData._goldList[i].name_id)
			{
				product = new GoldSupplyConractProduct();
			}
			else
			{
				product = new GoldProduct();
			}

			product.Init(i, _tabGoldGo.transform.Find(targetPath).gameObject, new ShopProduct.OnClickEvent(OnClickProduct));
			_productList.Add(product);			
		}
		// Appends the two on_CPI buttons after the gold-list products. At i = 6 a supply-contract
		// product is bound to Bn_Gold_6. At i = 7 the increment in the else branch makes i 8, so a
		// FreeGoldProduct is bound to Bn_Gold_8 with index 8, and the loop then ends.
		for(int i = 6; i <= 7; ++i)
		{
			string targetPath = string.Format("on_CPI/Bn_Gold_{0}", i );
			GoldProduct product = null;

			if(i <= 6)
			{
				product = new GoldSupplyConractProduct();
			}
			else
			{
				++i;
				product = new FreeGoldProduct();
			}

			product.Init(i, _tabGoldGo.transform.Find(targetPath).gameObject, new ShopProduct.OnClickEvent(OnClickProduct));
			_productList.Add(product);			
		}

		_popupGoldSupplyContract = new PopupGoldSupplyContract();
		_popupGoldSupplyContract.Init(_tabGoldGo);

		_popupGoldFirstPurchase = new PopupGoldFirstPurchase();
		// The first-purchase popup buys through ReqeustGold, which receives the pack index and the
		// first-buy flag.
		_popupGoldFirstPurchase.Init(ReqeustGold, PopupGoldFirstPurchase.Type.OutGame);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(OnGameEvent));
	}
	
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		for(int i = 0; i < _productList.Count; i++)
		{
			_productList[i].Uninit();
		}

		_productList.Clear();

		_popupGoldFirstPurchase.Uninit();
		_popupGoldFirstPurchase = null;

		_popupGoldSupplyContract.Uninit();
		_popupGoldSupplyContract = null;
		
		_shopCashPage = null;
		
		Object.Destroy(_tabGoldGo);
		_tabGoldGo = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Activate()
	{
		_isActive = true;
		
		GoldListView();

		_tabGoldGo.SetActive(true);
		// The first-purchase offer opens over the tab on every activation while FirstGoldBuy is
		// set.
		if(GameData._userData.FirstGoldBuy == true)
		{
			_popupGoldFirstPurchase.Active();
		}

	}
	
	public void Deactivate()
	{
		_isActive = false;
		
		_selectIndex = -1;
		_buy_gold_count = 0;

		// Each popup is closed only if it is open, so no popup stays over the hidden tab.
		if(_popupGoldSupplyContract.IsActive() == true)
		{
			_popupGoldSupplyContract.Deactive();
		}

		if(_popupGoldFirstPurchase.IsActive() == true)
		{
			_popupGoldFirstPurchase.Deactive();
		}

		_tabGoldGo.SetActive(false);
	}
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		// No game events are handled, so false is returned for all of them.
		switch(gameEvent)
		{ 

		}
		
		return false;
	}
	
	public void OnClick(GameObject uiObj)
	{
		if(IsActive() == false)
		{
			return;
		}
		
		switch(uiObj.name)
		{
			case "Bn_Close_ContractPopup":
			case "Bn_Cancel_Gold_Supply":
				_popupGoldSupplyContract.Deactive();
				break;
			case "Bn_Close_Aira_EventPopup_2":
				_popupGoldFirstPurchase.Deactive();
				break;
			// The contract request starts before the popup closes; its result arrives later in
			// OnBuyResult.
			case "Bn_Buy_Gold_Supply":
				RequestGoldSupplyContract();
				_popupGoldSupplyContract.Deactive();
				break;
			default:
				break;
		}

		// Every click also reaches every product and the first-purchase popup, including clicks
		// already handled by the switch.
		for(int i = 0; i < _productList.Count; i++)
		{
			_productList[i].OnClick(uiObj);
		}

		_popupGoldFirstPurchase.OnClick(uiObj);
	}
	
	void GoldListView()
	{ 
		for(int i = 0; i < _productList.Count; ++i)
		{
			// Positions 0 to 5 are always drawn. Position 6 shows only while the offerwall state
			// is false, and later positions only while it is true, so position 6 and the ones
			// after it are never shown together.
			if(i < 6)
			{
				_productList[i].Draw();  
			}
			else if(i == 6)
			{
				if(HtHive.Promotion_GetOfferwallState() == true)
				{
					_productList[i].Deactive();
				}
				else
				{
					_productList[i].Draw();  
					_productList[i].Active();
				}
			}
			else
			{
				if(HtHive.Promotion_GetOfferwallState() == true)
				{
					_productList[i].Draw();
					_productList[i].Active();
				}
				else
				{
					_productList[i].Deactive();
				}
			}
		}
	}

	void OnClickProduct(int index)
	{
		_selectIndex = index;

		GoldSupplyConractProduct supplyConractGoldProduct =  _productList[index] as GoldSupplyConractProduct;
		FreeGoldProduct freeGoldProduct =_productList[index] as FreeGoldProduct;

		// The product type decides the route: a supply-contract product opens its popup, a
		// free-gold product opens the offerwall, and any other product asks for confirmation with
		// the tag buy.
		if(supplyConractGoldProduct != null && index < _productList.Count)
		{
			_popupGoldSupplyContract.Active(index);
		}
		else if(freeGoldProduct != null)
		{
			HtHive.PromotionShow(HtHive.PromotionShowType.Offerwall);
		}
		else
		{
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 55, null, null, "buy", BasicMsgBox.Icon.None, null);
		}

	}
	
	void ReqeustGold(int index, bool firstBuy)
	{
		int buyGoldSrcCnt = GameData._cashData._goldList[index].gold;

		// The store product id depends on the gold amount and the first-buy flag. kInvalid means
		// no id fits, and the purchase is abandoned after an assert.
		HtPID.Name buyProductName = HtPID.GetGoldProductName(buyGoldSrcCnt, firstBuy);
		if(buyProductName == HtPID.Name.kInvalid)
		{
			Util.Assert(false, string.Format("invalid GetGoldProductName result. buyGoldSrcCnt:{0}, buyProductName:{1}", buyGoldSrcCnt, buyProductName));
			return;
		}

		_buy_gold_count = buyGoldSrcCnt;
		if(firstBuy == true)
		{
			// A first purchase reports double gold: a 100-gold pack is sent and announced as 200.
			_buy_gold_count *= 2;
		}

		// Only Android and iPhone builds start a purchase; other platforms do nothing here.
		if(BuildConfig._platform == BuildConfig.Platform.Android)
		{
			HtPurchase_gold_buy.Request_gold_buy(buyProductName, _buy_gold_count.ToString(), firstBuy ? "1" : "0", OnGoldBuyResult);
		}
		else if(BuildConfig._platform == BuildConfig.Platform.iPhone)
		{
			HtPurchaseIOS.RequestProductBuy(buyProductName, new HtPurchaseIOS.GoldStruct(_buy_gold_count.ToString(), firstBuy ? "1" : "0"), OnGoldBuyResult);
		}
	}
	
	void OnGoldBuyResult(HtPurchase_gold_buy.GoldBuyResult result)
	{
		// Only success is announced; other results leave the page unchanged.
		if(result == HtPurchase_gold_buy.GoldBuyResult.Success)
		{
			string str = TableData.GetStr("db_popupString", "91", "text");
			str = string.Format(str, Util.GetComma(_buy_gold_count));
			_shopCashPage.NoticeView(str);
		}
	}

	void RequestGoldSupplyContract()
	{
		if(BuildConfig._platform == BuildConfig.Platform.Android)
		{
			HtPurchase_daily_gold_buy.Request_daily_gold_buy(HtPID.Name.specialpackage30, OnBuyResult);
		}
		else if(BuildConfig._platform == BuildConfig.Platform.iPhone)
		{
			HtPurchaseIOS.RequestProductBuy(HtPID.Name.specialpackage30, OnBuyResult);
		}
	}

	void OnBuyResult(HtPurchase_daily_gold_buy.BuyResult result)
	{
		if(result == HtPurchase_daily_gold_buy.BuyResult.Success)
		{
			// Message 112 is tagged Post, and its confirm button sends the user to the message
			// page. The list is redrawn right away.
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 112, null, null, "Post", BasicMsgBox.Icon.None, null);
			GoldListView();
		}
	}

	#region MessageBox Event Handler
	void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
	{
		if(btn == BasicMsgBox.Button.Button01)
		{

		}
		else if(btn == BasicMsgBox.Button.Button02)
		{
			string eventName = data2 as string;

			if(eventName == "buy")
			{
				// Confirming a plain pack buys the entry chosen in OnClickProduct, without
				// first-buy doubling.
				ReqeustGold(_selectIndex, false);
			}
			else if(eventName == "Post")
			{
				_shopCashPage.GoToMessagePage();
			}
		}
	}
	#endregion MessageBox Event Handler

}	
