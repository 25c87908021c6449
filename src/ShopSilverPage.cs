/*
 * Runs the silver tab of the cash shop with the same flow as the grindstone tab. Products bind to
 * children Bn_Silver_i, and clicks go through a gold check and a confirm box. The second button
 * either sends a silver_buy request or moves to the gold tab. The SilverBuyOutput reply overwrites
 * the user's silver and gold with the server's values and shows a notice for the bought amount,
 * number plus bonus. Deactivate also clears _selectIndex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

#region 은화 상점
/// <summary>
/// 상점-은화 페이지
/// </summary>
public class ShopSilverPage
{
	private bool _isActive = false;

	// 은화 구매 목록
	private List<SilverProduct> _productList = new List<SilverProduct>();

	// 상품
	private GameObject _tabSilverGo = null;

	private ShopCashPage _shopCashPage = null;

	private int _selectIndex = -1; // 선택된 상품

	// 생성자
	public void Init(ShopCashPage shopCashPage, GameObject tabSilverGo)
	{
		_shopCashPage = shopCashPage;
		_tabSilverGo = tabSilverGo;
		_tabSilverGo.SetActive(false);

		// UI 연결
		for (int i = 0; i < GameData._cashData._silverList.Count; ++i)
		{
			// Child Bn_Silver_i binds to list index i, so the tab needs one such child for each
			// entry.
			string btn = string.Format("Bn_Silver_{0}", i);

			SilverProduct product = new SilverProduct();
			product.Init(i, _tabSilverGo.transform.Find(btn).gameObject, OnClickProduct);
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

		GameObject.Destroy(_tabSilverGo);
		_tabSilverGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Activate()
	{
		_isActive = true;
		SilverListView();
		_tabSilverGo.SetActive(true);
	}

	public void Deactivate()
	{
		_isActive = false;
		// Clears the selection when leaving the tab; RecieveSilverBuy reads it, so it must still
		// be set when the reply arrives.
		_selectIndex = -1;
		_tabSilverGo.SetActive(false);
	}

	// 이벤트 핸들러. 서버와 통신한 결과를 받음
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch (gameEvent)
		{
			// 은화구입
			case Pj1.GameEvent.SilverBuyOutput:
				{
					RecieveSilverBuy(eventData as XmlDocument);
				}
				break;

			default:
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

	private void SilverListView()
	{
		for (int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Draw();
		}
	}

	// 구입요청
	private void OnClickProduct(int index)
	{
		// Gold equal to the price is enough; only this path stores _selectIndex for the later
		// request and reply.
		if (GameData._userData._gold >= GameData._cashData._silverList[index].gold)
		{
			_selectIndex = index;
			CommonUi._basicMsgBox.Activate(ResultMsgBox, (int)TextMacro.TextUI.EnvetoryUi.SilverBuyEnsure, null, null, "buy", BasicMsgBox.Icon.Gold, GameData._cashData._silverList[index].gold.ToString());
		}
		else
		{
			CommonUi._basicMsgBox.Activate(ResultMsgBox, (int)TextMacro.TextUI.EnvetoryUi.GoldBuyEnsure, null, null, "Gold_Buy");
		}
	}

	private void ResultMsgBox(BasicMsgBox.Button btn, object data1, object data2)
	{
		// Only the second button acts; data2 carries "buy" or "Gold_Buy" to choose the action.
		if (btn == BasicMsgBox.Button.Button02)
		{
			string str = data2 as string;
			if (str == "buy")
			{
				RequestSilverBuy();
			}
			else if (str == "Gold_Buy")
			{
				GoToBuyGold();
			}
		}
	}

	// 은화 구입요청
	private void RequestSilverBuy()
	{
		string type = GameData._cashData._silverList[_selectIndex].type.ToString();
		string gold = GameData._cashData._silverList[_selectIndex].gold.ToString();
		// Sends the type and price as strings; the result returns through OnGameEvent as
		// SilverBuyOutput.
		Pj1.RequestWww("silver_buy", Protocol.SilverBuy.MakeInput(type, gold), true);
	}

	// 은화 구입결과 받음-서버통신
	private void RecieveSilverBuy(XmlDocument outputDoc)
	{
		XmlNode root = outputDoc.DocumentElement;
		XmlNode userXml = root["user"];
		// Overwrites the user's silver and gold with the server's totals instead of adjusting them
		// locally.
		GameData._userData._silver = Convert.ToInt32(userXml["silver"].InnerText);
		GameData._userData._gold = Convert.ToInt32(userXml["gold"].InnerText);

		// 공용 포상 구조로 변경
		CommonPrize commonPrize = new CommonPrize();
		commonPrize.Type = CommonPrize.CommonType.Silver;
		// Param1 is number plus bonus for the selected entry, so 1000 and 100 give 1100, shown as
		// 1,100.
		commonPrize.Param1 = GameData._cashData._silverList[_selectIndex].number + GameData._cashData._silverList[_selectIndex].bonus;

		// Popup string 92 is used as a format string filled with the comma-grouped amount.
		string strNotice = TableData.GetStr("db_popupString", "92", "text");
		strNotice = String.Format(strNotice, Util.GetComma(commonPrize.Param1));
		_shopCashPage.NoticeView(strNotice);
	}

	// 금화 구입페이지로 넘어감
	private void GoToBuyGold()
	{
		// Hides this tab, clearing the selection, before the cash page switches to its gold tab.
		Deactivate();
		_shopCashPage.ActiveGold();
	}
}

#endregion
