/*
 * Drives a card-selling popup. Active fills in the card's sprite, name, description and owned
 * count and shows the page. While the popup is active, Update turns the slider position into a
 * sell count and a price every frame, and the sell button sends a card_sell request with that
 * count. Init must run before any other call, because every other method uses the objects it looks
 * up; Deactive resets the count and the slider, and Uninit drops the references.
 */
using System;
using UnityEngine;

public class PopupCardSellPage
{
	private UnityEngine.GameObject _pageGo;
	
	private UISlider	_slider;

	private int _cardSellCount;
	private int _cardTotalCount;

	private bool _isActive;
	
	private uint _cardCode;
	
	//스트링.
	private string _stringCount;
	
	//라벨.
	private UILabel	lbl_count;
	private UILabel lbl_price;
	
	public void Init(UnityEngine.GameObject pageGo)
	{
		_pageGo = pageGo;
		_pageGo.SetActive(false);
		
		NGUITools.SetLayer(_pageGo, _pageGo.layer + 2);
		
		_slider = _pageGo.transform.Find("Slide/Slider").GetComponent<UISlider>();
		
		lbl_count = _pageGo.transform.Find("Label_Count_String").GetComponent<UILabel>();
		lbl_price = _pageGo.transform.Find("Label_Price").GetComponent<UILabel>();
		
		_stringCount = TableData.GetStr("db_text_ui", "text_count_cards", "text");
	}

	public void Uninit()
	{
		_stringCount = null;
		
		lbl_price = null;
		lbl_count = null;
		
		_slider = null;
		_pageGo = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Active(uint cardCode)
	{
		_isActive = true;
		_cardCode = cardCode;
		// The owned count for this card sets both the slider's range and the Max label.
		_cardTotalCount = Convert.ToInt32(GameData._itemData._cardCntTable[cardCode]);
		
		//이미지.
		(_pageGo.transform.Find("Sprite_Card").GetComponent<UISprite>() as UISprite).spriteName = CardUtil.GetCardSpriteName(cardCode);
		//테이블 갯수.
		(_pageGo.transform.Find("Slide/Label_Max").GetComponent<UILabel>() as UILabel).text = _cardTotalCount.ToString();
		//카드 이름.
		(_pageGo.transform.Find("Label_Name").GetComponent<UILabel>() as UILabel).text = CardUtil.GetCardName(cardCode);
		//카드 설명.
		(_pageGo.transform.Find("Label_Text").GetComponent<UILabel>() as UILabel).text = CardUtil.GetCardDesc(cardCode);
		
		_pageGo.SetActive(_isActive);
	}

	public void Deactive()
	{
		//리셋.
		_isActive = false;
		_cardSellCount = 0;
		_cardTotalCount = 0;
		// Puts the slider back at its right end, so the next Active starts at the largest count.
		_slider.value = 1.0f;
		
		_pageGo.SetActive(_isActive);
	}

	public void Update()
	{
		if(IsActive() == false)
			return;
		
		//카드 1장일 경우, slider 조심해줘야됨.
		_slider.numberOfSteps = ((_cardTotalCount == 1) ? _cardTotalCount + 1 : _cardTotalCount);
		
		float sliderValue = _slider.value;
		// Maps the slider value to 1..total: with 5 cards the step is 1/4, so 0.5 gives 0.5/0.25+1
		// = 3 and 1.0 gives 5. With 1 card the divisor is 1/0, which is infinity in float math, so
		// any value gives 1.
		_cardSellCount = (int)(sliderValue / (1.0f / (_cardTotalCount - 1)) + 1.0f);
		
		if(_cardSellCount == 0)
		{
			//최소 하나는 선택.
			_cardSellCount = 1;
		}
		
		//판매가는 1/5.
		int sellPrice = (_cardSellCount * CardUtil.GetCardPrice(_cardCode)) / 5;

		//갯수.
		lbl_count.text = string.Format(_stringCount,_cardSellCount);
		//가격.
		lbl_price.text = sellPrice.ToString();
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if(IsActive() == false)
			return false;
		
		// While the popup is active, CardSellOutput is reported as handled, but nothing else is
		// done with it here.
		switch(gameEvent)
		{
		case Pj1.GameEvent.CardSellOutput:
			return true;
		}
		
		return false;
	}
	
	public void OnClick(UnityEngine.GameObject uiObj)
	{
		if(IsActive() == false)
			return;
		
		switch(uiObj.name)
		{
		case "Bn_Sell_Cancel":
			Deactive();
			break;
		case "Bn_Sell_Card":
			RequestCardSell();
			break;
		}
	}
	
	private void RequestCardSell()
	{
		// Sends the current card code and the count that Update last computed.
		Pj1.RequestWww("card_sell", Protocol.CardSell.MakeInput(_cardCode, _cardSellCount));
	}
}
