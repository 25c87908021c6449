/*
 * Runs the food tab of the cash shop: it creates one FoodProduct per food-list entry, passes
 * button clicks to them, and turns a product click into a price check and a confirmation box.
 * Confirming sends a food_buy request, and the FoodBuyOutput game event later brings the reply,
 * which is announced through the owning ShopCashPage. Init must run before Activate. Uninit
 * destroys the tab object, so the page cannot be shown again afterwards. The chosen entry is kept
 * in _selectIndex from the confirm box until the reply.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Food tab of the cash shop; one FoodProduct per food-list entry, bound to buttons named
/// Bn_Food_0, Bn_Food_1 and so on.
/// </summary>
public class ShopFoodPage
{
	private bool _isActive = false;
	/// <summary>
	/// Index into the food list of the product awaiting confirmation or a server reply, or -1 when
	/// none. It is set only in the affordable branch of OnClickProduct.
	/// </summary>
	private int _selectIndex = -1;
	private GameObject _tabFoodGo;

	private ShopCashPage _shopCashPage;

	List<FoodProduct> _productList = new List<FoodProduct>();

	public void Init(ShopCashPage shopCashPage, GameObject tabFoodGo)
	{
		_shopCashPage = shopCashPage;
		_tabFoodGo = tabFoodGo;

		_tabFoodGo.SetActive(false);

		// The button count comes from the food list, and prices and flags are read from the food
		// list by the same index.
		for(int i = 0; i < GameData._cashData._foodList.Count; ++i)
		{
			string targetPath = string.Format("Bn_Food_{0}", i);
			FoodProduct product = new FoodProduct();
			// Transform.Find returns null for a missing child, so a food list longer than the
			// Bn_Food_N buttons under the tab fails here with a null reference.
			product.Init(i, _tabFoodGo.transform.Find(targetPath).gameObject, new ShopProduct.OnClickEvent(OnClickProduct));
			_productList.Add(product);			
		}

		// Handlers are registered last here and removed first in Uninit, so events never reach a
		// half-built or torn-down page.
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

		_shopCashPage = null;

		Object.Destroy(_tabFoodGo);
		_tabFoodGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Activate()
	{
		_isActive = true;

		FoodListView();
		
		_tabFoodGo.SetActive(true);
	}
	
	public void Deactivate()
	{
		_isActive = false;

		_selectIndex = -1;

		_tabFoodGo.SetActive(false);
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch(gameEvent)
		{ 
		case Pj1.GameEvent.UnixTimeSecPass:
			if(_isActive)
			{
				// Only the first product's cooldown is redrawn on each second tick or server time
				// reply; other products are refreshed only by a full FoodListView.
				_productList[0].DrawCooltime();
			}
			return true;
		case Pj1.GameEvent.FoodBuyOutput:
			// Handled even while the tab is inactive, unlike the cooldown redraws.
			RecieveFoodBuy(eventData as XmlDocument);
			return true;
		case Pj1.GameEvent.ServerTimeInfoOutput:
			if(_isActive)
			{
				_productList[0].DrawCooltime();
			}
			return true;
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

		}

		// Every click on an active page is passed to every product.
		for(int i = 0; i < _productList.Count; i++)
		{
			_productList[i].OnClick(uiObj);
		}
	}

	void FoodListView()
	{
		for(int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Draw();  
		}
	}

	void OnClickProduct(int index)
	{
		int price =  GameData._cashData._foodList[index].gold;

		BasicMsgBox.Icon icon = BasicMsgBox.Icon.Gold;
		if(GameData._cashData._foodList[index].fpoint == true)
		{
			icon = BasicMsgBox.Icon.FriendPoint;
		}

		// Friend-point items are checked against the friend-point balance and gold items against
		// gold. For example, price 500 with 300 gold opens box 36 tagged Gold_Buy, whose confirm
		// button switches to the gold tab.
		if((GameData._cashData._foodList[index].fpoint && price > Friend._curFriendPoint))
		{
			// No handler is given, so this box only informs.
			CommonUi._basicMsgBox.Activate(null, 66);
		}
		else if((!GameData._cashData._foodList[index].fpoint && price > GameData._userData._gold))
		{
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 36, null, null,  "Gold_Buy", BasicMsgBox.Icon.None, null);		
		}
		else
		{
			// Recorded only when the purchase can proceed, so RequestFoodBuy and RecieveFoodBuy
			// read this entry.
			_selectIndex = index;
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 53, null, null, "buy", icon, price.ToString());	
		}
		
	}

	void RequestFoodBuy()
	{
		string key = GameData._cashData._foodList[_selectIndex].type.ToString();
		string price = GameData._cashData._foodList[_selectIndex].gold.ToString();
		bool isFriendPoint = GameData._cashData._foodList[_selectIndex].fpoint;
		// The gold value is sent as the price for friend-point items too, and isFriendPoint tells
		// the two kinds apart.
		Pj1.RequestWww("food_buy", Protocol.FoodBuy.MakeInput(key, price, isFriendPoint), true);
	}

	void RecieveFoodBuy(XmlDocument outputDoc)
	{
		CommonPrize prize = new CommonPrize();
		prize.Type = CommonPrize.CommonType.Food;
		// The announced amount is base plus bonus: number 10 with bonus 5 gives 15, shown through
		// popup string 93 with thousands separators.
		prize.Param1 = GameData._cashData._foodList[_selectIndex].number + GameData._cashData._foodList[_selectIndex].bonus;
		prize.Param2 = GameData._cashData._foodList[_selectIndex].bonus;

		string str = TableData.GetStr("db_popupString", "93", "text");
		str = string.Format(str, Util.GetComma(prize.Param1));
		_shopCashPage.NoticeView(str);

		FoodListView();
	}

	void GoToBuyGold()
	{
		// Hides this tab, which also clears the selection, before the shell switches to the gold
		// tab.
		Deactivate();
		_shopCashPage.ActiveGold();
	}

	void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
	{
		if(btn == BasicMsgBox.Button.Button01)
		{
		}
		else if(btn == BasicMsgBox.Button.Button02)
		{
			// The string is matched against the tags given in the Activate calls of
			// OnClickProduct; Button01 does nothing here.
			string eventName = data2 as string;
			if(eventName == "buy")
			{
				RequestFoodBuy();
			}
			else if(eventName == "Gold_Buy")
			{
				GoToBuyGold();
			}
		}
	}
}
