/*
 * Shows a card's detail popup inside a tooltip and handles up to two buttons on it. Init takes the
 * tooltip's object, builds the card-info frame into it with CommonUi.SetFrame, routes the
 * tooltip's clicks to OnClick, lays out the buttons with ButtonView and fills the texts with
 * CardInfoView. Any click while the popup is active, whether on a button or anywhere else, ends in
 * Uninit. Uninit destroys both the frame and the tooltip object, so each instance serves one
 * showing.
 */
using UnityEngine;

public class CommonCardInfo
{
	public delegate void OnBtnHandler();
	public OnBtnHandler _btnFstHandler;
	public OnBtnHandler _btnScdHandler;

	/// <summary>
	/// Gates OnClick; Active, Deactive and Uninit keep it in step with the frame.
	/// </summary>
	bool _isActive;
	CommonTooltip _tooltip;
	GameObject _tooltipGo;
	GameObject _cardInfoGo;
	GameObject _btnFstGo;
	GameObject _btnScdGo;
	uint _cardCode;

	public void Init(CommonTooltip tooltip,
		uint cardCode,
		string btnFst = null,
		string btnScd = null,
		OnBtnHandler btnFstHandler = null,
		OnBtnHandler btnScdHandler = null)
	{
		// Init
		_tooltip = tooltip;
		_tooltipGo = tooltip.GetTooltipGo();
		_cardInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameCardInfoGo);
		_btnFstGo = _cardInfoGo.transform.Find("Bn_First").gameObject;
		_btnScdGo = _cardInfoGo.transform.Find("Bn_Second").gameObject;
		// From here on the tooltip reports its clicks to this instance.
		_tooltip._onClickMethodHandler = OnClick;
		_btnFstHandler = btnFstHandler;
		_btnScdHandler = btnScdHandler;
		_cardCode = cardCode;

		// Button Set
		ButtonView(btnFst, btnScd);

		// Card Info Set
		CardInfoView();

		// Active
		Active();
	}

	/// <summary>
	/// 카드 정보에서 나갈 때 Uninit 처리
	/// </summary>
	public void Uninit()
	{
		_btnFstHandler =
		_btnScdHandler = null;

		_isActive = false;
		_btnFstGo =
		_btnScdGo = null;
		// Destroys the frame and then the tooltip object that holds it; showing the popup again
		// needs a new Init.
		GameObject.Destroy(_cardInfoGo);
		_cardInfoGo = null;
		GameObject.Destroy(_tooltipGo);
		_tooltipGo = null;
		_tooltip = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Active()
	{
		_isActive = true;
		_cardInfoGo.SetActive(true);
	}

	public void Deactive()
	{
		_isActive = false;
		_cardInfoGo.SetActive(false);
	}

	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}

		if (uiObj == _btnFstGo)
		{
			if (_btnFstHandler != null)
			{
				_btnFstHandler();
			}
			// The handler runs before Uninit, while the popup still exists; Uninit then clears
			// both handlers.
			Uninit();
		}
		else if (uiObj == _btnScdGo)
		{
			if (_btnScdHandler != null)
			{
				_btnScdHandler();
			}
			Uninit();
		}
		else
		{
			// A click on anything other than the two buttons closes the popup without calling a
			// handler.
			Uninit();
		}
	}

	
	void ButtonView(string btnFst = null, string btnScd = null)
	{
		// With a single label, the visible button is centred at x 0 and keeps its y.
		if (btnFst == null && btnScd != null)
		{
			_btnScdGo.SetActive(true);
			_btnScdGo.transform.localPosition = new Vector3(0, _btnScdGo.transform.localPosition.y, 0);
			_btnScdGo.transform.Find("Label").GetComponent<UILabel>().text = btnScd;
			_btnFstGo.SetActive(false);
		}
		else if (btnFst != null && btnScd == null)
		{
			_btnFstGo.SetActive(true);
			_btnFstGo.transform.localPosition = new Vector3(0, _btnFstGo.transform.localPosition.y, 0);
			_btnFstGo.transform.Find("Label").GetComponent<UILabel>().text = btnFst;
			_btnScdGo.SetActive(false);
		}
		else if (btnFst != null && btnScd != null)
		{
			// With both labels, each button moves out by half its own background width plus 25:
			// with 150-wide backgrounds, the first goes to x -100 and the second to x 100.
			Vector3 btnPos = Vector3.zero;
			btnPos.x = -_btnFstGo.transform.Find("Background").GetComponent<UISprite>().width / 2.0f - 25.0f;
			btnPos.y = _btnFstGo.transform.localPosition.y;
			_btnFstGo.transform.localPosition = btnPos;
			_btnFstGo.transform.Find("Label").GetComponent<UILabel>().text = btnFst;
			_btnFstGo.SetActive(true);
			btnPos.x = _btnScdGo.transform.Find("Background").GetComponent<UISprite>().width / 2.0f + 25.0f;
			btnPos.y = _btnScdGo.transform.localPosition.y;
			_btnScdGo.transform.localPosition = btnPos;
			_btnScdGo.transform.Find("Label").GetComponent<UILabel>().text = btnScd;
			_btnScdGo.SetActive(true);
		}
		else
		{
			// With no labels, both buttons are hidden.
			_btnFstGo.SetActive(false);
			_btnScdGo.SetActive(false);
		}
	}

	void CardInfoView()
	{
		// The name and the description each fill two labels.
		_cardInfoGo.transform.Find("Sprite_Card").GetComponent<UISprite>().spriteName = CardUtil.GetCardSpriteName(_cardCode);
		_cardInfoGo.transform.Find("Label_Title").GetComponent<UILabel>().text = CardUtil.GetCardName(_cardCode);
		_cardInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = CardUtil.GetCardName(_cardCode);
		_cardInfoGo.transform.Find("Label_Text").GetComponent<UILabel>().text = CardUtil.GetCardDesc(_cardCode);
		_cardInfoGo.transform.Find("Label_Desc").GetComponent<UILabel>().text = CardUtil.GetCardDesc(_cardCode);
		// The count line formats db_text_ui's text_count_cards string with this card's entry in
		// GameData._itemData._cardCntTable.
		_cardInfoGo.transform.Find("Label_Count").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_count_cards", "text"), GameData._itemData._cardCntTable[_cardCode]);
	}
}
