/*
 * Owns the dispatch info popup shared by the prepare and battle views. Init finds its transforms
 * and builds one DispatchInfoHeroCell per numbered hero slot, plus the specialty preview items.
 * Activate shows the popup with the buttons for the given Type, and ComposeMonsterInfo fills the
 * monster, reward and loot preview from the db_dispatch table. Clicking a preview item opens an
 * item info popup and hides the bottom hero navigation page; closing it restores that page to the
 * visibility recorded at Activate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DispatchInfoFrame
{
	public const string kPrepareHeroSlotNamePrefix = "PrepareHeroSlot_";
	
	public enum Type
	{
		Prepare,
		Battle
	}
	
	bool _isActive;
	DispatchPage _dispatchPage;
	public Transform _dispatchInfoPopupTr;
	public Transform _monsterStatPopupTr;
	public GameObject _monsterSpineModelGo = null;
	public List<DispatchInfoHeroCell> _heroCellList;
	List<CommonItem> _specialtiesPreview;
	List<int> _specialtyItemCodeList = new List<int>();
	PopupSpecialtyItemsInfo _popupSpecialtyItemsInfo;
	bool _bottomHeroNaviUiActive = false;	//전략 사전 페이지가 열리면서 하단 네비게이션을 끄지 않도록..처리
	
	public DispatchInfoFrame() {
		
	}

	public void Init(DispatchPage dispatchPage) {
		_dispatchPage = dispatchPage;
		
		_dispatchInfoPopupTr = _dispatchPage._pageGo.transform.Find("Anchor/Popup_DispatchInfo");
		_monsterStatPopupTr = _dispatchInfoPopupTr.Find("Monster/Popup_MonsterStat");
		
		_heroCellList = new List<DispatchInfoHeroCell>();
		// Scans PrepareHeroSlot_0, _1 and so on under HeroList until the first missing index, so
		// slots must be numbered contiguously from 0. The lookup goes through the page's
		// _dispatchInfoFrame, which must already be this instance for _dispatchInfoPopupTr to be
		// set.
		for (int i = 0; true; ++i)
		{
			Transform prepareHeroSlotTr = _dispatchPage._dispatchInfoFrame._dispatchInfoPopupTr.Find(string.Format("HeroList/{0}{1}", kPrepareHeroSlotNamePrefix, i));
			if (prepareHeroSlotTr != null)
			{
				DispatchInfoHeroCell dispatchInfoHeroCell = new DispatchInfoHeroCell();
				dispatchInfoHeroCell.Init(prepareHeroSlotTr);
				_heroCellList.Add(dispatchInfoHeroCell);
			}
			else
			{
				break;
			}
		}
		
		// 전리품
		_specialtiesPreview = new List<CommonItem>();
		_popupSpecialtyItemsInfo = new PopupSpecialtyItemsInfo();
		// The item info popup is given the popup's layer number plus 3.
		_popupSpecialtyItemsInfo.Init(_dispatchInfoPopupTr.gameObject.layer + 3);
		
		// CreatedItem fills _specialtiesPreview from the Specialties children, and that count sets
		// how many previews ComposeMonsterInfo can show.
		CommonItem.CreatedItem(_dispatchInfoPopupTr.Find("Reward/Specialties").gameObject, _specialtiesPreview, null, this.OnItemClickHandler);
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	
	public void Uninit() {
		// The spine model is handed back through GiveBackHeroModel before the reference is
		// dropped.
		if (_monsterSpineModelGo != null) {
			Pj1._gameMgr.GiveBackHeroModel(_monsterSpineModelGo);
			_monsterSpineModelGo = null;
		}
		
		_dispatchPage = null;
		_dispatchInfoPopupTr = null;
		_monsterStatPopupTr = null;
		
		for (int i = 0; i < _heroCellList.Count; ++i)
		{
			_heroCellList[i].Uninit();
		}
		_heroCellList.Clear();
		
		// 전리품
		for (int i = 0; i < _specialtiesPreview.Count; ++i)
		{
			_specialtiesPreview[i].Uninit();
		}
		_specialtiesPreview.Clear();
		_specialtiesPreview = null;
		
		_popupSpecialtyItemsInfo.Uninit();
		_popupSpecialtyItemsInfo = null;
		
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
	}
	
	public bool IsActive() {
		return _isActive;
	}
	
	public void Activate(Type popupType) {
		_isActive = true;
		// Records whether the navigation page is visible, so closing the item popup restores that
		// state rather than forcing it on.
		_bottomHeroNaviUiActive = _dispatchPage._heroNaviPage._pageGo.activeInHierarchy;
		
		_dispatchInfoPopupTr.gameObject.SetActive(true);
		_monsterStatPopupTr.gameObject.SetActive(false);
		
		ClearAllHeroCell();
		
		// Prepare shows only Bn_Dispatch; Battle shows Bn_Giveup and Bn_TimeCut.
		_dispatchInfoPopupTr.Find("Bn_Dispatch").gameObject.SetActive(popupType == Type.Prepare);	//파견 버튼
		
		_dispatchInfoPopupTr.Find("Bn_Giveup").gameObject.SetActive(popupType == Type.Battle);		//포기 버튼
		
		_dispatchInfoPopupTr.Find("Bn_TimeCut").gameObject.SetActive(popupType == Type.Battle);		//시간단축 버튼
	}
	
	public void Deactivate() {
		_isActive = false;
		
		_popupSpecialtyItemsInfo.CloseItemInfoPopup();
		
		_dispatchInfoPopupTr.gameObject.SetActive(false);
	}
	
	public void ClearAllHeroCell()
	{
		for (int i = 0; i < _heroCellList.Count; ++i)
		{
			_heroCellList[i].Clear();
		}
	}

	public void ComposeMonsterInfo(uint slotId)
	{
		DispatchSlot slot = _dispatchPage._slotDict[slotId];
		string monsterId = slot._monsterId.ToString();
		// The previous model is passed in and the result stored back, so one model object is
		// carried across calls.
		_monsterSpineModelGo = DispatchUtil.ComposeMonsterBasicInfo(_dispatchInfoPopupTr, monsterId, _monsterSpineModelGo);
		
		DispatchUtil.ComposeMonsterStatPopup(_dispatchInfoPopupTr, monsterId);

		//보상
		{
			Transform rewardTr = _dispatchInfoPopupTr.Find("Reward");
			rewardTr.Find("Label_RewardSilver").GetComponent<UILabel>().text = Util.GetComma(TableData.GetStr("db_dispatch", monsterId, "현상금"));
			rewardTr.Find("Label_RewardExp").GetComponent<UILabel>().text = string.Format("{0} [777777]exp", Util.GetComma(TableData.GetInt("db_dispatch", monsterId, "경험치")));
			
			// 전리품
			string itemStep = TableData.GetStr("db_dispatch", monsterId, "prize_item_step");
			List<string> itemSubTypeList = new List<string>();
			itemSubTypeList.Add(TableData.GetStr("db_dispatch", monsterId, "prize_item_subtype1"));
			itemSubTypeList.Add(TableData.GetStr("db_dispatch", monsterId, "prize_item_subtype2"));
			itemSubTypeList.Add(TableData.GetStr("db_dispatch", monsterId, "prize_item_subtype3"));
			itemSubTypeList.Add(TableData.GetStr("db_dispatch", monsterId, "prize_item_subtype4"));
			
			// The full code list is kept in a field because OpenItemInfoPopup is later called with
			// it.
			_specialtyItemCodeList.Clear();
			Util.GetSpecialtyItemCodes(itemStep, itemSubTypeList, ref _specialtyItemCodeList);

			List<int> specialtyPreviewItemCodeList = new List<int>();
			// The preview list is capped at the number of preview cells. A false return is only
			// logged, and the cells are still filled as far as the list goes.
			if (!Util.GetSpecialtyPreviewItemCodes(itemSubTypeList, _specialtyItemCodeList, ref specialtyPreviewItemCodeList, _specialtiesPreview.Count)) {
				UnityEngine.Debug.LogError("GetSpecialtyPreviewItemCodes: preview item count is not enough.");
			}
			
			// With 4 cells and 2 codes, cells 0 and 1 show items and cells 2 and 3 are set to an
			// empty null item.
			for (int i = 0; i < _specialtiesPreview.Count; ++i)
			{
				if (i < specialtyPreviewItemCodeList.Count)
				{
					_specialtiesPreview[i].SetItem((uint)specialtyPreviewItemCodeList[i], false, 0, 0);
				}
				else
				{
					_specialtiesPreview[i].SetItem((ItemData.Item)null, true, 0);
				}
			}
		}
	}

	public void OnClick(GameObject uiObj) {
		if (!IsActive()) {
			return;
		}
		
		switch (uiObj.name) {
			case "Bn_SpecialtyBackground":
			case "Bn_CloseItemInfoPopup":
				_popupSpecialtyItemsInfo.CloseItemInfoPopup();
				_dispatchPage._heroNaviPage._pageGo.SetActive(_bottomHeroNaviUiActive);
				break;
		}
	}
	
	/// <summary>
	/// Clicking an empty preview cell only deselects it.
	/// </summary>
	void OnItemClickHandler(CommonItem selectItem)
	{
		if (selectItem.GetItemData() != null)
		{
			_dispatchPage._heroNaviPage._pageGo.SetActive(false);
			_popupSpecialtyItemsInfo.OpenItemInfoPopup(_specialtyItemCodeList, selectItem.GetItemData()._code);
		}
		else
		{
			selectItem.DonSelete();
		}
	}
}
