using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// First-purchase offer: every gold product is bought at double gold; a pick hands the product
/// index with firstBuy set to the buy handler of the shop that owns the popup.
/// </summary>
public class PopupGoldFirstPurchase
{
	public enum Type
	{
		InGame,
		OutGame,
	}

	bool _isActive = false;
	GameObject _pageGo;
	Action<int, bool> _onBuy;
	List<GoldProduct> _productList = new List<GoldProduct>();

	public void Init(Action<int, bool> onBuy, Type type)
	{
		_onBuy = onBuy;

		// The dungeon cash popup and the camp gold tab each have their own prefab.
		string path = (type == Type.InGame) ? "UiPage/Popup/UI_Shop_CashPopup_First" : "UiPage/Popup/UI_EventPopup_Aira_002";
		_pageGo = Util.AddUiPage(15, path, true, true, true, true);
		_pageGo.SetActive(false);

		// The last gold entry is the supply contract, which has no first-purchase product.
		for (int i = 0; i < GameData._cashData._goldList.Count - 1; ++i)
		{
			GoldProduct product = new FirstBuyGoldProduct();
			product.Init(i, _pageGo.transform.Find(string.Format("contents/Bn_Gold_{0}", i)).gameObject, OnClickProduct);
			_productList.Add(product);
		}
	}

	public void Uninit()
	{
		for (int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Uninit();
		}
		_productList.Clear();
		_onBuy = null;

		GameObject.Destroy(_pageGo);
		_pageGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void SetLayer(int layer)
	{
		NGUITools.SetLayer(_pageGo, layer);
	}

	public void Active()
	{
		_isActive = true;

		for (int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Draw();
		}

		_pageGo.SetActive(true);
	}

	public void Deactive()
	{
		_isActive = false;
		_pageGo.SetActive(false);
	}

	/// <summary>
	/// The close buttons are handled by the owner; this only passes clicks to the products.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
			return;

		for (int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].OnClick(uiObj);
		}
	}

	void OnClickProduct(int index)
	{
		Deactive();

		// The purchase itself goes through the owner's store request.
		if (_onBuy != null)
			_onBuy(index, true);
	}
}
