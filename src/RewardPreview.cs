/*
 * Fills a reward preview panel for one wanted row. ViewPrize reads the step and three specialty
 * types from the db_wanted table row for an episode, level and type. It then collects every
 * matching specialty item code, puts preview codes into the fixed item slots and sets the wanted
 * name. The full code list is kept so that clicking a preview slot opens a popup that lists all of
 * those items. Init must run first, because it creates the popup and the slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RewardPreview {

	private bool _isActive = false;
	
	private GameObject _go = null;

	private PopupSpecialtyItemsInfo _popupSpecialtyItemsInfo = null;

	private List<int> _specialtyItemCodeList = new List<int>();		// 전체 아이템리스트(popup 출력용)
	/// <summary>
	/// Slots created by CommonItem.CreatedItem in Init. Their count caps how many previews are
	/// requested.
	/// </summary>
	private List<CommonItem> _specialtiesPreview = new List<CommonItem>();

	public void Init(GameObject go) {
		_go = go;
		_go.SetActive(true);

		// special item popup
		_popupSpecialtyItemsInfo = new PopupSpecialtyItemsInfo();
		// The popup is placed two layers above the panel.
		_popupSpecialtyItemsInfo.Init(_go.layer + 2);

		// rewardPreview
		CommonItem.CreatedItem(_go.transform.FindChild("Item").gameObject, _specialtiesPreview,
		                       null,
		                       OnItemClickHandler);
	}
	
	public void Uninit() {
		_popupSpecialtyItemsInfo.Uninit();
		_popupSpecialtyItemsInfo = null;
		_specialtyItemCodeList.Clear();
		_specialtiesPreview.Clear();
		
		_go = null;
	}
	
	public bool IsActive() {
		return _isActive;
	}
	
	public void Active() {
		_isActive = true;
		_go.SetActive(true);
	}
	
	public void Deactive() {
		_isActive = false;
		_popupSpecialtyItemsInfo.CloseItemInfoPopup();
		
		_go.SetActive(false);
	}

	public void ViewPrize(int ep, int lv, int type) {
		// 리셋
		for (int i = 0; i < _specialtiesPreview.Count; i++) {
			_specialtiesPreview[i].SetItem(null, true);
		}
		_specialtyItemCodeList.Clear();

		string key = TableData.MakeKey(ep.ToString(), lv.ToString(), type.ToString());
		string step = TableData.GetStr("db_wanted", key, "step");

		// 프리뷰 아이템에 등급 추출할 특화 리스트
		List<string> specialtiesList = new List<string>();
		specialtiesList.Add (TableData.GetStr("db_wanted", key, "sType1"));
		specialtiesList.Add (TableData.GetStr("db_wanted", key, "sType2"));
		specialtiesList.Add (TableData.GetStr("db_wanted", key, "sType3"));

		// 특화아이템 스텝에서 등급별로 아이템 모음
		Util.GetSpecialtyItemCodes(step, specialtiesList, ref _specialtyItemCodeList);
		if (_specialtyItemCodeList.Count == 0) {
			Util.Assert(false, "Not found SpecialtiesList");
		}

		// 프리뷰에 노출할 3개 아이템 구함
		List<int> previews = new List<int>();
		// Asks for at most one code per slot. A false return is only logged, and whatever codes
		// were returned are still shown.
		if (Util.GetSpecialtyPreviewItemCodes(specialtiesList, _specialtyItemCodeList, ref previews, _specialtiesPreview.Count) == false) {
			Debug.LogError("GetSpecialtyPreviewItemCodes: preview item count is not enough.");
		}

		// rewardPreview
		for (int i = 0; i < previews.Count; i++) {
			_specialtiesPreview[i].SetItem((uint)previews[i], false);
		}

		// 현상금 이름 변경.
		string wantedName = GameData._wantedData.GetWantedName(ep, lv, type);
		_go.transform.Find ("Label_Wanted").GetComponent<UILabel> ().text = wantedName;
	}

	public void ClosePopupSpecialtyItemInfo() {
		_popupSpecialtyItemsInfo.CloseItemInfoPopup();
	}

	/// <summary>
	/// Clicking an empty slot deselects it instead of opening the popup.
	/// </summary>
	private void OnItemClickHandler(CommonItem selectItem) {
		if (selectItem.GetItemData() != null) {
			_popupSpecialtyItemsInfo.OpenItemInfoPopup(_specialtyItemCodeList, selectItem.GetItemData()._code);
		}
		else {
			selectItem.DonSelete();
		}
	}

}
