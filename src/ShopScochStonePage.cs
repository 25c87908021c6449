/*
 * Runs the grindstone tab of the cash shop. Init binds product i to child Bn_Polish_i for each
 * entry of _scochStoneList and registers click and game-event handlers. A product click checks the
 * user's gold and opens a confirm box; the second button either sends a scoch_stone_buy request or
 * switches the owning ShopCashPage to its gold tab. The ScochStoneBuyOutput reply shows a notice
 * for the entry saved in _selectIndex. Uninit unregisters the handlers, releases the products and
 * destroys the tab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

#region 연마석 상점
/// <summary>
/// 상점-연마석 페이지
/// </summary>
public class ShopScochStonePage
{
	private bool _isActive = false;

	// 연마석 구매 목록
	private List<ScochStoneProduct> _productList = new List<ScochStoneProduct>();

	// 상품
	private GameObject _tabGo = null;

	private ShopCashPage _shopCashPage = null;

	private int _selectIndex = -1; // 선택된 상품

	// 생성자
	public void Init(ShopCashPage shopCashPage, GameObject tabGo)
	{
		_shopCashPage = shopCashPage;
		_tabGo = tabGo;
		_tabGo.SetActive(false);

		// UI 연결
		for (int i = 0; i < GameData._cashData._scochStoneList.Count; ++i)
		{
			// The tab needs a child Bn_Polish_i for each list entry; product i maps to list index
			// i.
			string btn = string.Format("Bn_Polish_{0}", i);

			ScochStoneProduct product = new ScochStoneProduct();
			product.Init(i, _tabGo.transform.Find(btn).gameObject, OnClickProduct);
			_productList.Add(product);
		}

		// 이벤트 연결
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	// 종료자
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		// product 해제
		for (int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Uninit();
		}
		_productList.Clear();
		_shopCashPage = null;

		GameObject.Destroy(_tabGo);
		_tabGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Activate()
	{
		_isActive = true;
		ScochStoneListView();
		_tabGo.SetActive(true);

		// Also shows the grindstone counter in the camp page's top UI; Deactivate hides it again.
		CommonUi._topUiOfCampPage.ActiveScochStonePoint();
	}

	public void Deactivate()
	{
		_isActive = false;
		_tabGo.SetActive(false);

		CommonUi._topUiOfCampPage.DeactiveScochStonePoint();
	}

	// 이벤트 핸들러. 서버와 통신한 결과를 받음
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch (gameEvent)
		{
			// 일반 연마석
			case Pj1.GameEvent.ScochStoneBuyOutput:
				{
					RecieveScochStoneBuy(eventData as XmlDocument);
				}
				break;

			default:
				// Returns false for events this page does not handle and true once one is handled.
				return false;
		}

		return true;
	}

	public void OnClick(GameObject uiObj)
	{
		// Clicks reach every registered page, so a hidden tab ignores them.
		if (!IsActive())
		{
			return;
		}

		switch (uiObj.name)
		{
			default:
				break;
		}

		for (int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].OnClick(uiObj);
		}
	}

	private void ScochStoneListView()
	{
		for (int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Draw();
		}
	}

	// 구입요청
	private void OnClickProduct(int index)
	{
		// Gold equal to the price is enough. Only this affordable path stores _selectIndex.
		if (GameData._userData._gold >= GameData._cashData._scochStoneList[index].gold)
		{
			_selectIndex = index;
			// ResultMsgBox tells the two dialogs apart by the "buy" and "Gold_Buy" strings passed
			// here.
			CommonUi._basicMsgBox.Activate(ResultMsgBox, (int)TextMacro.TextUI.EnvetoryUi.ScochStoneBuyEnsure, null, null, "buy", BasicMsgBox.Icon.Gold, GameData._cashData._scochStoneList[index].gold.ToString());
		}
		else
		{
			CommonUi._basicMsgBox.Activate(ResultMsgBox, (int)TextMacro.TextUI.EnvetoryUi.GoldBuyEnsure, null, null, "Gold_Buy");
		}
	}

	private void ResultMsgBox(BasicMsgBox.Button btn, object data1, object data2)
	{
		// Only the second button acts; any other button closes the box without a request.
		if (btn == BasicMsgBox.Button.Button02)
		{
			string str = data2 as string;
			if (str == "buy")
			{
				RequestScochStoneBuy();
			}
			else if (str == "Gold_Buy")
			{
				GoToBuyGold();
			}
		}
	}

	// 연마석 구입요청
	private void RequestScochStoneBuy()
	{
		string type = GameData._cashData._scochStoneList[_selectIndex].type.ToString();
		string gold = GameData._cashData._scochStoneList[_selectIndex].gold.ToString();
		// Sends the type and price as strings; the result returns through OnGameEvent.
		Pj1.RequestWww("scoch_stone_buy", Protocol.ScochStoneBuy.MakeInput(type, gold), true);
	}

	// 특정 연마석 구입결과 받음-서버통신
	private void RecieveScochStoneBuy(XmlDocument outputDoc)
	{
		XmlNode root = outputDoc.DocumentElement;
		XmlNode userXml = root["user"];
		
		// Reads the entry still selected at reply time and shows its number without the bonus.
		int scochStoneNumber = GameData._cashData._scochStoneList[_selectIndex].number;

		// Popup string 98 is used as a format string filled with the comma-grouped amount.
		string strNotice = TableData.GetStr("db_popupString", "98", "text");
		strNotice = String.Format(strNotice, Util.GetComma(scochStoneNumber));
		_shopCashPage.NoticeView(strNotice);
	}

	// 금화 구입페이지로 넘어감
	private void GoToBuyGold()
	{
		// Hides this tab before the cash page switches to its gold tab.
		Deactivate();
		_shopCashPage.ActiveGold();
	}
};
#endregion
