/*
 * Handles a raid that has just appeared. Active takes the pending appear raid from the wanted
 * data, clears that pending slot and starts the open animation on the public wanted widget.
 * Bn_Cancel and Bn_Attack close this view, and Bn_Attack also opens the wanted page when it is not
 * already active. The popup buttons close the item popup. The private helpers show a countdown, an
 * enemy team, a prize preview and the silver reward read from a raid_info reply.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class WantedAppear {

	private bool _isActive = false;
	
	private GameObject _go = null;
	private GameObject _wantedGo = null;

	private UILabel lbl_time = null;

	private RaidInfo _raid = null;
	
	private PopupSpecialtyItemsInfo _popupSpecialtyItemsInfo = null;

	private List<int> _specialtyItemCodeList = new List<int>();		// 전체 아이템리스트(popup 출력용)
	private List<CommonItem> _specialtiesPreview = new List<CommonItem>();

	public void Init() {
		return;
	}
	
	public void Uninit() {
		// The popup may never have been created, so it is checked before Uninit.
		if (_popupSpecialtyItemsInfo != null) {
			_popupSpecialtyItemsInfo.Uninit();
		}
		_popupSpecialtyItemsInfo = null;
		_specialtyItemCodeList.Clear();
		_specialtiesPreview.Clear();

		_raid = null;

		// This destroys the enemy team object created by ViewWanted.
		GameObject.Destroy(_wantedGo);
		_wantedGo = null;

		_go = null;
	}

	public bool IsActive() {
		return _isActive;
	}

	public void Active() {
		// The appear raid is read before it is deleted; swapping the two calls would leave _raid
		// without that raid.
		_raid = GameData._wantedData.GetAppearRaid ();
		GameData._wantedData.DelAppearRaid ();

		Wanted._wanted._puclibWanted.PlayAppear ();
	}

	public void Deactive() {
		_isActive = false;
		
		GameObject.Destroy(_wantedGo);
		_wantedGo = null;

		_raid = null;
		
		_go.SetActive(false);
	}
	
	/// <summary>
	/// Returns true for AnimationTimeSecPass and RaidInfoOutput while the view is active. All other
	/// cases return false, and none of them do any other work.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData) {
		if (IsActive() == false) {
			return false;
		}

		switch (gameEvent) {
		case Pj1.GameEvent.AnimationTimeSecPass:
			return true;

		case Pj1.GameEvent.RaidInfoOutput:
			return true;
		}
		
		return false;
	}

	public void OnClick(GameObject uiObj) {
		if (IsActive() == false) {
			return;
		}

		switch (uiObj.name) {
		case "Bn_Cancel":	
			Deactive();
			break;

		case "Bn_Attack":
			Deactive();
			if (Wanted._wanted._pageWanted.IsActive() == false) {
				Wanted._wanted._pageWanted.Activate();
			}
			break;
			
		case "Bn_SpecialtyBackground":
		case "Bn_CloseItemInfoPopup":
			_popupSpecialtyItemsInfo.CloseItemInfoPopup();
			break;
		}
	}

	/// <summary>
	/// Uses the same hh:mm:ss countdown as PublicWanted. While time remains and the view is
	/// inactive, it calls Active, which takes the pending appear raid into _raid. When time is up,
	/// the raid is deleted from the wanted data and the view is deactivated if it is active.
	/// </summary>
	private void CoolTime() {
		if (_raid == null) {
			return;
		}

		TimeSpan time = Util.GetRemainingTimeSpan((long)_raid.date);

		if (time.TotalSeconds > 0) {
			string coolTime = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
			lbl_time.text = coolTime;
			
			if (IsActive() == false) {
				Active();
			}
		}
		else {
			// 유효시간 끝남 --> 삭제
			GameData._wantedData.DelRaid(_raid.Ep, _raid.Lv);
			_raid = null;

			if (IsActive() == true) {
				Deactive();
			}
		}
	}


	/// <summary>
	/// Reads each prize element under raid_info/prizes, with param1 defaulting to 0 when the
	/// attribute is absent. Only type "2" changes the view: it sets the silver coin icon and a
	/// count formatted by Util.GetComma. A later type "2" prize overwrites an earlier one.
	/// </summary>
	private void RecieveRaidInfo(XmlDocument outputDoc) {
		XmlNode root = outputDoc.DocumentElement;

		XmlNode prizesNode = root.SelectSingleNode("raid_info/prizes");
		XmlNodeList prizeNodeList = prizesNode.SelectNodes("prize");

		foreach (XmlNode prizeNode in prizeNodeList) {
			string type = prizeNode.Attributes["type"].Value;
			int param1 = 0;
			if (prizeNode.Attributes["param1"] != null) {
				param1 = System.Convert.ToInt32(prizeNode.Attributes["param1"].Value);
			}

			if (type == "2") {
				_go.transform.Find("Contents/Sprite_Icon").GetComponent<UISprite>().spriteName = "icon_silvercoin";
				_go.transform.Find("Contents/Label_Count").GetComponent<UILabel>().text = Util.GetComma(param1);
			}
		}

		if (IsActive() == true) {
			_go.SetActive(true);
		}
	}

	private void ViewWanted() {
		// The team is built under the Enemy child from the raid's episode and type. It is kept so
		// that Deactive and Uninit can destroy it.
		_wantedGo = GameData._wantedData.CreateWantedTeam(_go.transform.Find("Enemy").gameObject, _raid.Ep, _raid.Type);
	}

	private void ViewPrize(int ep, int lv, int type) {
		// 리셋
		for (int i = 0; i < _specialtiesPreview.Count; i++) {
			_specialtiesPreview[i].SetItem(null, true);
		}
		_specialtyItemCodeList.Clear();
		
		// Same lookup as RewardPreview.ViewPrize, plus the silver amount from the same table row.
		string key = TableData.MakeKey(ep.ToString(), lv.ToString(), type.ToString());
		string step = TableData.GetStr("db_wanted", key, "step");
		string silver = Util.GetComma(TableData.GetInt("db_wanted", key, "silver"));
		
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

		// reward silver
		_go.transform.Find("Contents/Label_Count").GetComponent<UILabel>().text = silver;
	}

	public void ClosePopupSpecialtyItemInfo() {
		_popupSpecialtyItemsInfo.CloseItemInfoPopup();
	}

	private void OnItemClickHandler(CommonItem selectItem) {
		if (selectItem.GetItemData() != null) {
			_popupSpecialtyItemsInfo.OpenItemInfoPopup(_specialtyItemCodeList, selectItem.GetItemData()._code);
		}
		else {
			selectItem.DonSelete();
		}
	}

}
