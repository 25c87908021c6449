/*
 * Manages a popup where the player picks up to three cards from those they own. Init builds the
 * card slots under ScrollView/UISlot with SelectCard as their callback and registers OnClick.
 * Active redraws and shows the popup, CardListView fills the slots from the owned-card counts, and
 * SelectCard toggles codes in _selectCardList. A Bn_Ok click passes that list to _onHandler and
 * hides the popup. Uninit undoes Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupCardSelect
{
	private List<CommonCard> _commonCardList = new List<CommonCard>();
	private List<int> _selectCardList = new List<int>();

	public delegate void OnHandler(List<int> selectList);
	public OnHandler _onHandler;

	private bool _isActive = false;

	private GameObject _popupGo;
	
	public void Init(GameObject popupGo, OnHandler onHandler)
	{
		_popupGo = popupGo;
		_popupGo.SetActive(false);
		NGUITools.SetLayer(_popupGo, 27);
		CommonCard.CreatedCard(_popupGo.transform.Find("ScrollView/UISlot").gameObject, _commonCardList, SelectCard);
		for (int i = 0; i < _commonCardList.Count; i++)
		{
			_commonCardList[i].GetCardObject().AddComponent<UIDragScrollView>().scrollView = _popupGo.transform.Find("ScrollView").GetComponent<UIScrollView>();
			_commonCardList[i].GetCardObject().AddComponent<UICenterOnClick>();
			
			Vector3 colliderSize = new Vector3(200, 250, 1);
			_commonCardList[i].GetCardObject().GetComponent<BoxCollider>().size = colliderSize;
		}
		_onHandler = onHandler;

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		_onHandler = null;
		for (int i = _commonCardList.Count - 1; i >= 0; --i)
		{
			_commonCardList[i].Uninit();
		}
		_commonCardList.Clear();
		_selectCardList.Clear();
		_popupGo = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}

	public void Active(List<int> selectedList = null)
	{
		_isActive = true;

		if (selectedList != null)
		{
			// The caller's list is kept by reference, so later toggles change it directly, and
			// that same list object is passed back to _onHandler.
			_selectCardList = selectedList;
		}

		_popupGo.transform.Find("Label_Count").GetComponent<UILabel>().text = string.Format("({0}/3)", _selectCardList.Count);

		CardListView();

		_popupGo.SetActive(true);
	}
	
	public void Deactive()
	{
		_isActive = false;
		_popupGo.SetActive(false);
	}
	
	public void OnClick(GameObject uiObj)
	{
		if (!IsActive())
			return;
		
		// Any button other than Bn_Ok redraws the list, which reapplies the selected marks from
		// _selectCardList.
		switch (uiObj.name)
		{
		case "Bn_Ok":
			CompleteSelect();
			break;
		default:
			CardListView();
			break;
		}
	}

	private void CardListView()
	{
		List<uint> cardList = new List<uint>();

		//開放されているカードのみ
		for (int i = 0; i < _commonCardList.Count; i++)
		{
			// Formatting as three digits and parsing back gives plain i + 1 (slot 0 gives "001",
			// which is code 1), so slot index i reads the count of card code i + 1.
			uint cardCode = Convert.ToUInt16((i + 1).ToString("D3"));
			int cardNum = (int)GameData._itemData._cardCntTable[cardCode];
			if (cardNum == 0 )
				continue;

			cardList.Add(cardCode);
		}

		//解放済みのカードから順番に表示
		for (int i = 0; i < _commonCardList.Count; i++)
		{
			_commonCardList[i].DeselectedCard();

			// Owned cards fill the first slots in code order. For example, with owned codes 2 and
			// 5, slot 0 shows 2, slot 1 shows 5, and every later slot is hidden.
			if (i < cardList.Count)
			{
				//モンスターズカード表示
				_commonCardList[i].SetCard(cardList[i]);
				_commonCardList[i].Active();

				//もう選択しているならrayをする
				foreach (int value in _selectCardList)
				{
					if (cardList[i] == value)
					{
						_commonCardList[i].SelectedCard();
					}
				}

			}
			else
			{
				//開放されていないモンスターズカードは非表示　
				_commonCardList[i].Deactive();
			}
		}
	}

	private void SelectCard(CommonCard selectCard)
	{
		//選択数は３つまで
		if (_selectCardList.Count >= 3)
		{
			selectCard.DeselectedCard();
		}

		int cardCode = (int)selectCard.GetCardCode();
		if (!_selectCardList.Contains(cardCode) && _selectCardList.Count < 3)
		{
			_selectCardList.Add(cardCode);
		}
		else if(_selectCardList.Contains(cardCode))
		{
			_selectCardList.Remove(cardCode);
		}

		_popupGo.transform.Find("Label_Count").GetComponent<UILabel>().text = string.Format("({0}/3)", _selectCardList.Count);
	}

	private void CompleteSelect()
	{
		_onHandler(_selectCardList);
		Deactive();
	}
}
