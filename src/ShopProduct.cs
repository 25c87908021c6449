/*
 * Wraps one shop entry's UI object for currency products. Init finds optional child labels and
 * buttons by path and stores the slot index and click callback. OnClick forwards buy-button
 * presses as that index, and each subclass's Draw fills the labels from the entry at Index in its
 * GameData._cashData list. Active and Deactive toggle both the object and a flag. Uninit drops the
 * UI and callback references, so Init must run again before the product is used.
 */
using UnityEngine;
using System;

/// <summary>
/// 상점 제품 (기본형) -은화, 식량, 금화, 연마석 등
/// </summary>
public class ShopProduct
{
	/// <summary>
	/// Receives the product's slot index, which is also its index into the matching
	/// GameData._cashData list.
	/// </summary>
	public delegate void OnClickEvent(int index);

	// ui
	protected GameObject _go = null;
	protected GameObject _btn_buy = null;
	protected Transform _btn_cooltime = null;
	protected UILabel lbl_product = null;
	protected UILabel lbl_price = null;
	protected UILabel lbl_bonus = null;
	protected UILabel lbl_cooltime = null;

	/// <summary>
	/// Stays -1 until Init; Draw overrides use it as the list index.
	/// </summary>
	private int _index = -1;
	public int Index { get { return _index; } }
	private bool _isActive = false;
	private OnClickEvent _onClickEvent = null;

	public void Init(int index, GameObject go, OnClickEvent onClickEvent)
	{
		_index = index;
		_onClickEvent = onClickEvent;

		_go = go;
		// Puts the icon's effect object on the layer numbered one above the product object's
		// layer.
		if (_go.transform.Find("Icon/shop_effect") != null)
			NGUITools.SetLayer(_go.transform.Find("Icon/shop_effect").gameObject, _go.layer + 1);

		// Every lookup here is optional, and a missing child leaves its field null.
		if (_go.transform.Find("Label_Num") != null)
			lbl_product = _go.transform.Find("Label_Num").GetComponent<UILabel>();

		if (_go.transform.Find("Icon/Label_Bonusnum/Label_BonusNum_002") != null)
			lbl_bonus = _go.transform.Find("Icon/Label_Bonusnum/Label_BonusNum_002").GetComponent<UILabel>();

		if (_go.transform.Find("Bn_Buy") != null)
			_btn_buy = _go.transform.Find("Bn_Buy").gameObject;

		// The price label sits under the buy button, so it is looked up only when the button
		// exists.
		if (_btn_buy != null && _btn_buy.transform.Find("Label_buy") != null)
			lbl_price = _btn_buy.transform.Find("Label_buy").GetComponent<UILabel>();

		if (_go.transform.Find("Bn_Cooltime") != null)
			_btn_cooltime = _go.transform.Find("Bn_Cooltime");

		if (_btn_cooltime != null && _btn_cooltime.Find("Label") != null)
			lbl_cooltime = _btn_cooltime.Find("Label").GetComponent<UILabel>();
	}

	public void Uninit()
	{
		_onClickEvent = null;
		lbl_price = null;
		lbl_bonus = null;
		lbl_product = null;
		lbl_cooltime = null;
		_btn_cooltime = null;
		_btn_buy = null;
		_go = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Active()
	{
		_isActive = true;
		_go.SetActive(_isActive);
	}

	public void Deactive()
	{
		_isActive = false;
		_go.SetActive(_isActive);
	}

	public void OnClick(GameObject uiObj)
	{
		// Pages pass every click to every product, so only a press on this product's own buy
		// button is forwarded.
		if (_btn_buy != null && uiObj == _btn_buy)
		{
			if (_onClickEvent != null)
				_onClickEvent(_index);
		}
	}

	/// <summary>
	/// The base does nothing; each subclass fills the labels from its own data list.
	/// </summary>
	public virtual void Draw()
	{
	}
};


/// <summary>
/// 은화
/// </summary>
public class SilverProduct : ShopProduct
{
	// 풀링에서 new로 생성
	public SilverProduct()
		: base()
	{
	}

	public override void Draw()
	{
		// The shown amount is number plus bonus, grouped by the current culture; number 1000 and
		// bonus 200 show as 1,200 in en-US.
		string strName = String.Format("{0} {1:N0}", TextMacro.TextUI.Text_은화, GameData._cashData._silverList[Index].number + GameData._cashData._silverList[Index].bonus);
		string strPrice = String.Format("{0:N0}", GameData._cashData._silverList[Index].gold);
		string strBonus = String.Format("{0:N0}", GameData._cashData._silverList[Index].bonus);
		lbl_product.text = strName;
		lbl_price.text = strPrice;
		lbl_bonus.text = strBonus;
		// Hides the bonus badge, which is the label's parent, when the bonus is zero.
		lbl_bonus.transform.parent.gameObject.SetActive(GameData._cashData._silverList[Index].bonus != 0);
	}
};


/// <summary>
/// 연마석
/// </summary>
public class ScochStoneProduct : ShopProduct
{
	// 풀링에서 new로 생성
	public ScochStoneProduct()
		: base()
	{
	}

	public override void Draw()
	{
		string strName = String.Format("{0} {1:N0}", TextMacro.TextUI.Text_연마석, GameData._cashData._scochStoneList[Index].number + GameData._cashData._scochStoneList[Index].bonus);
		string strPrice = String.Format("{0:N0}", GameData._cashData._scochStoneList[Index].gold);
		string strBonus = String.Format("{0:N0}", GameData._cashData._scochStoneList[Index].bonus);
		lbl_product.text = strName;
		lbl_price.text = strPrice;
		lbl_bonus.text = strBonus;
		lbl_bonus.transform.parent.gameObject.SetActive(GameData._cashData._scochStoneList[Index].bonus != 0);
	}
};


/// <summary>
/// 식량
/// </summary>
public class FoodProduct : ShopProduct
{
	// 풀링에서 new로 생성
    public FoodProduct()
        : base()
    {
    }

	public override void Draw()
	{
		string strName = String.Format("{0} {1:N0}", TextMacro.TextUI.Text_식량, GameData._cashData._foodList[Index].number + GameData._cashData._foodList[Index].bonus);
		string strPrice = String.Format("{0:N0}", GameData._cashData._foodList[Index].gold);
		string strBonus = String.Format("{0:N0}", GameData._cashData._foodList[Index].bonus);
		lbl_product.text = strName;
		lbl_price.text = strPrice;
		lbl_bonus.text = strBonus;
		lbl_bonus.transform.parent.gameObject.SetActive(GameData._cashData._foodList[Index].bonus != 0);

		// Food also shows a purchase cooldown after the price labels are written.
		DrawCooltime();
	}

	public void DrawCooltime()
	{
		if (_btn_cooltime != null)
		{
			// The cooldown ends at the last buy time plus the interval; the remaining seconds are
			// that end minus the current timestamp.
			long lastTime = GameData._cashData.FoodBuyLastTime + GameData._cashData.FoodBuyInterval;
			long now = Util.GetUnixTimestampUtcNow(true);
			long time = lastTime - now;
			// While time remains, the countdown button replaces the buy button; at zero or below,
			// the buy button returns.
			if (time > 0)
			{
				// Splits the seconds into h:m:s, so 3725 gives 01:02:05; hours are not wrapped at
				// 24.
				long hour = time / 3600;
				long min = (time % 3600) / 60;
				long sec = (time % 3600) % 60;
				string cooltimeStr = String.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
				lbl_cooltime.text = cooltimeStr;
				_btn_cooltime.gameObject.SetActive(true);
				_btn_buy.SetActive(false);
			}
			else
			{
				_btn_cooltime.gameObject.SetActive(false);
				_btn_buy.SetActive(true);
			}			
		}
	}
};


/// <summary>
/// 금화
/// </summary>
public class GoldProduct : ShopProduct
{
	// 풀링에서 new로 생성
	public GoldProduct()
		: base()
	{
	}

	public override void Draw()
	{
		// Gold entries show only the gold amount, and the price is taken as a ready-made string
		// from the data.
		string strName = String.Format("{0} {1:N0}", TextMacro.TextUI.Text_금화, GameData._cashData._goldList[this.Index].gold);
		string strPrice = GameData._cashData._goldList[this.Index].price;
		lbl_product.text = strName;
		lbl_price.text = strPrice;
		// The bonus label is written only when a bonus exists and the label was found; otherwise
		// it keeps its earlier text.
		if (GameData._cashData._goldList[this.Index].bonus > 0 && lbl_bonus != null)
		{
			string strBonus = String.Format("{0:N0}", GameData._cashData._goldList[this.Index].bonus);
			lbl_bonus.text = strBonus;
		}
	}
};


/// <summary>
/// 금화-무한의 비늘갑옷
/// </summary>
public class GoldSupplyConractProduct : GoldProduct
{
	// 풀링에서 new로 생성
	public GoldSupplyConractProduct()
		: base()
	{
	}

	public override void Draw()
	{
		// Looks up the contract day label by path on every draw rather than in Init.
		UILabel lb_day = _go.transform.Find("Contract/Label_Text").GetComponent<UILabel>();
		// The name uses a fixed 600 rather than the entry's gold value.
		string strName = String.Format("{0} 600", TextMacro.TextUI.Text_금화); // gold명
		string strPrice = GameData._cashData._goldList[this.Index].price; // 원화 ex 1,800
		float time = (float)GameData._goldSupplyContractData.GetRemainTime().TotalDays;
		// Rounds the remaining days up, so 2.1 days shows as 3.
		int day = Mathf.CeilToInt(time);
		string strDay = String.Format("{0}{1} {2}", day, TextMacro.TextUI.Text_일, TextMacro.TextUI.Text_남음);
		lbl_product.text = strName;
		lbl_price.text = strPrice;

		lb_day.text = strDay;

		// While a contract is active, the contract panel shows and the buy button and product name
		// hide; otherwise the reverse. The bonus badge is hidden in both cases.
		_go.transform.Find("Contract").gameObject.SetActive(GameData._goldSupplyContractData.IsContract);
		_go.transform.Find("Bn_Buy").gameObject.SetActive(!GameData._goldSupplyContractData.IsContract);

		lbl_product.gameObject.SetActive(!GameData._goldSupplyContractData.IsContract);
		if (lbl_bonus != null)
			lbl_bonus.transform.parent.gameObject.SetActive(false);
	}
};


/// <summary>
/// 최초 결제용 금화-앗! 뜨거라
/// </summary>
public class FirstBuyGoldProduct : GoldProduct
{
	// 풀링에서 new로 생성
	public FirstBuyGoldProduct()
		: base()
	{
	}

	public override void Draw()
	{
		// Both placeholders take the same argument, so gold 500 shows "500 + 500" with no currency
		// name.
		string strName = String.Format("{0:N0} + {0:N0}", GameData._cashData._goldList[this.Index].gold);
		string strPrice = GameData._cashData._goldList[this.Index].price;
		lbl_product.text = strName;// base
		if (lbl_price != null) lbl_price.text = strPrice;// base
	}
};


/// <summary>
/// 무료금화 상품(게임내 판매아님)
/// </summary>
public class FreeGoldProduct : GoldProduct
{
	// 풀링에서 new로 생성
	public FreeGoldProduct()
		: base()
	{
	}

	/// <summary>
	/// Left empty, so this product never writes its labels.
	/// </summary>
	public override void Draw()
	{
		// 게임내에서 무료 금화 판매 리스트에 올릴 필요 없음.
	}
};
