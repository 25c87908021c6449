using UnityEngine;

/// <summary>
/// Confirmation popup of the daily gold supply contract inside the gold tab; its buttons are
/// handled by ShopGoldPage.
/// </summary>
public class PopupGoldSupplyContract
{
	bool _isActive = false;
	GameObject _popupGo;

	public void Init(GameObject tabGoldGo)
	{
		_popupGo = tabGoldGo.transform.Find("ContractPopup").gameObject;
		// Two layers above the tab so the popup draws over the product list.
		NGUITools.SetLayer(_popupGo, tabGoldGo.layer + 2);
		_popupGo.SetActive(false);
	}

	public void Uninit()
	{
		_popupGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	/// <summary>
	/// index is the contract's row in the gold list, which holds its store price.
	/// </summary>
	public void Active(int index)
	{
		_isActive = true;

		_popupGo.transform.Find("Bn_Buy_Gold_Supply/Label_buy").GetComponent<UILabel>().text = GameData._cashData._goldList[index].price;
		_popupGo.transform.Find("Bn_Buy_Gold_Supply").gameObject.SetActive(!GameData._goldSupplyContractData.IsContract);

		_popupGo.SetActive(true);
	}

	public void Deactive()
	{
		_isActive = false;
		_popupGo.SetActive(false);
	}
}
