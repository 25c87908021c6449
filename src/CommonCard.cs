/*
 * Builds and drives one card widget in a slot. Init copies the card template found under
 * CommonUi._commonGo into a slot, sizes and layers it to match, and registers OnClick with
 * Pj1._gameMgr; Uninit reverses that. CreatedCard fills each CardSlot_N child of a parent with a
 * new card in index order and appends it to the caller's list. SetCard fills the art and labels
 * from CardUtil by card code, where code 0 means an empty slot. Clicks toggle the selection
 * highlight and report the card to _onSelectEventHandler.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonCard
{
	// 카드 선택 Delegate ---------------------------------------
	public delegate void OnSelectEventHandler(CommonCard selectCard);
	public OnSelectEventHandler _onSelectEventHandler;

	/// <summary>
	/// Shared by all cards. Init names the card with it and then increments it, and CreatedCard
	/// resets it to 0, so the Nth card CreatedCard builds is both named Card_N and placed in
	/// CardSlot_N.
	/// </summary>
	static int _commonCardInstanceId = 0;
	
	GameObject _cardGo;
	/// <summary>
	/// 0 means an empty slot; IsEmpty tests for it and OnClick ignores empty cards.
	/// </summary>
	uint _cardCode;
	bool _isSelected = false;
	/// <summary>
	/// When true, clicks on other objects leave this card's selection in place; set from Init's
	/// keepSelected.
	/// </summary>
	bool _keepSelected = false;

	/// <summary>
	/// Slot 위치에 Card GO를 설정합니다.(초기 상태)
	/// </summary>
	public void Init(GameObject posSlot,
		bool keepSelected = false)
	{
		// The template is looked up at Anchor/Card on every call; the copy is then moved under the
		// slot itself and snapped to the slot's position.
		_cardGo = Util.AddUiObj(posSlot.transform.parent.gameObject,
			CommonUi._commonGo.transform.Find("Anchor/Card").gameObject,
			true);

		_cardGo.name = string.Format("Card_{0}", _commonCardInstanceId);
		// Tag and layer are taken from the slot, so the card is handled like the slot it sits in.
		_cardGo.tag = posSlot.tag;
		_cardGo.transform.parent = posSlot.transform;
		_cardGo.transform.position = posSlot.transform.position;
		_cardGo.transform.localScale = Vector3.one;
		UiUtil.SetUiLayer(_cardGo.transform, _cardGo.transform.parent.gameObject.layer);

		// SetCard( default )
		SetCard();

		// Sprite Depth 재설정
		DepthReadjustments(posSlot);

		// 활성화 상태
		_cardGo.SetActive(true);

		// etc
		_keepSelected = keepSelected;

		// This instance is the registration key, which lets Uninit remove exactly this card's
		// handler.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);

		// Incremented last, so the name set above uses the value from before this call.
		++_commonCardInstanceId;
	}

	/// <summary>
	/// 카드가 사라진 후 Uninit 처리
	/// </summary>
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		GameObject.Destroy(_cardGo);

		// Clearing the code makes IsEmpty true, and nulling _cardGo makes any later OnClick return
		// at once; the instance counter is not decremented.
		_cardCode = 0;
		_cardGo = null;
		_onSelectEventHandler = null;
	}

	/// <summary>
	/// Slot 부모위치에 Slot에 맞게 카드를 생성합니다.(처음 초기화 제외)
	/// </summary>
	public static void CreatedCard(GameObject slotParent,
		List<CommonCard> cardList,
		OnSelectEventHandler onSelectEventHandler,
		bool keepSelected = false)
	{
		// The loop index is not used for the slot name. Each Init increments the counter, so with
		// three children the passes look up CardSlot_0, CardSlot_1 and CardSlot_2, and each child
		// must be named that way.
		_commonCardInstanceId = 0;
		for (int i = 0; i < slotParent.transform.childCount; i++)
		{
			GameObject slot = slotParent.transform.Find(string.Format("CardSlot_{0}", _commonCardInstanceId)).gameObject;

			CommonCard createdCard = new CommonCard();
			createdCard.Init(slot, keepSelected);
			// The handler is attached after Init, so it is not set while Init runs.
			createdCard._onSelectEventHandler = onSelectEventHandler;
			cardList.Add(createdCard);
		}
	}

	/// <summary>
	/// Sprite Depth 재설정
	/// </summary>
	void DepthReadjustments(GameObject slot)
	{
		UISprite slotSprite = slot.GetComponent<UISprite>();
		UISprite cardSprite = _cardGo.transform.Find("Sprite_Card").GetComponent<UISprite>();
		UISprite slotCardSprite = _cardGo.transform.Find("Sprite_Slot").GetComponent<UISprite>();
		UISprite selectSprite = _cardGo.transform.Find("Sprite_Select").GetComponent<UISprite>();
		UILabel nameLabel = _cardGo.transform.Find("Label_Name").GetComponent<UILabel>();
		UILabel textLabel = _cardGo.transform.Find("Label_Text").GetComponent<UILabel>();

		// Depth Setting
		int depth = slotSprite.depth;
		// Stacks the card around the slot's depth: with a slot depth of 10, the card art draws at
		// 9, the card frame and both labels at 10, and the selection highlight on top at 11.
		cardSprite.depth = depth - 1;
		slotCardSprite.depth = depth;
		selectSprite.depth = depth + 1;
		nameLabel.depth = depth;
		textLabel.depth = depth;

		// Sprite Size Setting
		cardSprite.width = slotSprite.width;
		cardSprite.height = slotSprite.height;
		slotCardSprite.width = slotSprite.width;
		slotCardSprite.height = slotSprite.height;
		// The highlight is 20 larger than the slot in each dimension, so a 100 by 140 slot gets a
		// 120 by 160 highlight.
		selectSprite.width = slotSprite.width + 20;
		selectSprite.height = slotSprite.height + 20;
	}

	/// <summary>
	/// 카드 갱신
	/// </summary>
	public void SetCard(uint cardCode = 0)
	{
		_cardCode = cardCode;
		_isSelected = false;

		UISprite cardSprite = _cardGo.transform.Find("Sprite_Card").GetComponent<UISprite>();
		UILabel nameLabel = _cardGo.transform.Find("Label_Name").GetComponent<UILabel>();
		UILabel textLabel = _cardGo.transform.Find("Label_Text").GetComponent<UILabel>();
		// A code of 0, which is the default and what Init passes, shows sprite "0" with a blank
		// name and text.
		if (_cardCode != 0)
		{
			cardSprite.spriteName = CardUtil.GetCardSpriteName(_cardCode);
			nameLabel.text = CardUtil.GetCardName(_cardCode);
			textLabel.text = CardUtil.GetCardDesc(cardCode);
		}
		else
		{
			cardSprite.spriteName = "0";
			nameLabel.text = "";
			textLabel.text = "";
		}
	}

	public bool IsActive()
	{
		// activeInHierarchy is false when the card or any parent is inactive, including a slot
		// turned off by Deactive.
		return _cardGo.activeInHierarchy;
	}

	public void Active()
	{
		// Active and Deactive switch the slot that holds the card, not the card object itself, so
		// the slot's graphics hide along with it.
		_cardGo.transform.parent.gameObject.SetActive(true);
	}

	public void Deactive()
	{
		_cardGo.transform.parent.gameObject.SetActive(false);
	}

	public bool IsEmpty()
	{
		return _cardCode == 0;
	}

	public uint GetCardCode()
	{
		return _cardCode;
	}

	public GameObject GetCardObject()
	{
		return _cardGo;
	}

	public void OwnCard()
	{
		// Sprite Card Setting
		var cardSprite = _cardGo.transform.Find("Sprite_Card").GetComponent<UISprite>();
		// Owned cards draw at full colour; NonOwnCard greys the art and lowers its alpha to 0.75.
		cardSprite.color = Color.white;
		cardSprite.alpha = 1.0f;
	}

	public void NonOwnCard()
	{
		// Sprite Card Setting
		var cardSprite = _cardGo.transform.Find("Sprite_Card").GetComponent<UISprite>();
		cardSprite.color = Color.gray;
		cardSprite.alpha = 0.75f;
	}

	public void SelectedCard()
	{
		// The flag guard makes repeated calls do nothing, so the highlight object is switched only
		// when the state actually changes.
		if (_isSelected == true)
		{
			return;
		}

		_isSelected = true;
		_cardGo.transform.Find("Sprite_Select").gameObject.SetActive(true);
	}

	public void DeselectedCard()
	{
		if (_isSelected == false)
		{
			return;
		}

		_isSelected = false;
		_cardGo.transform.Find("Sprite_Select").gameObject.SetActive(false);
	}

	void OnClick(GameObject obj)
	{
		// Receives the clicked UI object. Nothing happens after Uninit, for an empty code, or
		// while the card or its slot is hidden.
		if (GetCardObject() == null)
		{
			return;
		}

		if (IsEmpty() == true || IsActive() == false)
		{
			return;
		}

		// By default, a click on any other object clears this card's highlight; with _keepSelected
		// the highlight stays.
		if (obj != _cardGo)
		{
			if (_keepSelected == false)
			{
				DeselectedCard();
			}
			return;
		}

		SelectCard();
	}

	void SelectCard()
	{
		if (_isSelected == true)
		{
			DeselectedCard();
		}
		else
		{
			SelectedCard();
		}
		// Runs after the toggle, both when the card is selected and when it is deselected, so the
		// listener must read the new state from the card.
		_onSelectEventHandler(this);
	}
}
