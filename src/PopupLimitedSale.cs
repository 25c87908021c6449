using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Popup that sells limited packages from one of two merchants; the page is built lazily on the
/// first Active call and torn down again by Deactive.
/// </summary>
public class PopupLimitedSale
{
	public enum ActiveType
	{
		Aira = 0,
		Gechard = 1,
	}

	private bool _isActive;
	private bool _rejection;
	/// <summary>
	/// Set once a page exists; the first Active overload called decides which prefab is built, and
	/// the flag stays set until Uninit.
	/// </summary>
	private bool _init;

	private AiraEventIcon	_eventAiraIcon;
	private GechardEventIcon	_eventGechildIcon;
	private List<LimitedSaleProduct> _productAiraList = new List<LimitedSaleProduct>();
	private List<LimitedSaleProduct> _productGechardList = new List<LimitedSaleProduct>();
	private GameObject	_pageGo;
	private GameObject	_check_rejection;

	private UILabel		lbl_time;

	// NPC 말풍선
	private Balloon		_balloon;

	// 구매 확인 팝업
	private PopupConfirmLimitedSale _popupConfirmLimitedSale;

	// 현재 활성화된 팝업 종류
	private ActiveType _activeType;

	// 선택한 상품 구매 ID
	private int _selectedId;

	public void Init ()
	{
	}

	/// <summary>
	/// 제한판매 팝업 생성
	/// </summary>
	private void CreateLimitedSaleAiraPage ()
	{
		// 페이지 생성
		_pageGo = Util.AddUiPage(15, "UiPage/Popup/UI_EventPopup_Aira_001", true, true, true, true);

		// 페이지 비활성화
		_pageGo.SetActive(false);

		// 아이라 캐릭터 NGUI Layer 수정
		NGUITools.SetLayer(_pageGo.transform.Find("character").gameObject, _pageGo.layer + 1);


		// 거부체크버튼
		_check_rejection = _pageGo.transform.Find("contents/Bn_Rejection/Sprite_check").gameObject;
		// The check mark starts hidden; DrawRejectionCheck shows it from the saved option once
		// Active runs.
		_check_rejection.SetActive(false);

		// 텍스트
		lbl_time	= _pageGo.transform.Find("contents/title/Label_text_001").GetComponent<UILabel>();


		_balloon	= _pageGo.transform.Find("character/NPC_Talk").GetComponent<Balloon>();


		// 상품 인스턴스를 생성한다.
		for (int i = 0; i < 3; i++)
		{
			// Slot names are three-digit and one-based: i = 0 gives "contents/slot_Package001".
			string path = string.Format("contents/slot_Package{0:000}", i + 1);
			LimitedSaleProduct product = new LimitedSaleProduct();
			product.Init(i, _pageGo.transform.Find(path).gameObject, new LimitedSaleProduct.OnClickEvent(OnClickProduct));
			_productAiraList.Add(product);
		}

		// 구매 확인 팝업
		_popupConfirmLimitedSale = new PopupConfirmLimitedSale();
		_popupConfirmLimitedSale.Init(ActiveType.Aira, _pageGo.transform.Find("popup_confirm").gameObject);
	}

	/// <summary>
	/// 겨쳐드 팝업 생성
	/// </summary>
	private void CreateLimitedSaleGechardPage ()
	{
		// 페이지 생성
		_pageGo = Util.AddUiPage(15, "UiPage/Popup/UI_EventPopup_Gechild", true, true, true, true);

		// 페이지 비활성화
		_pageGo.SetActive(false);

		// 캐릭터 NGUI Layer 수정
		NGUITools.SetLayer(_pageGo.transform.Find("character").gameObject, _pageGo.layer + 1);

		// 텍스트
		lbl_time	= _pageGo.transform.Find("contents/title/Label_text_001").GetComponent<UILabel>();

		// This page never assigns _check_rejection, so DrawRejectionCheck does nothing here unless
		// a value remains from an earlier page.
		_balloon	= _pageGo.transform.Find("character/NPC_Talk").GetComponent<Balloon>();

		// 상품 인스턴스를 생성한다.
		for (int i = 0; i < 3; i++)
		{
			string path = string.Format("contents/slot_Package{0:000}", i + 1);
			GameObject slotGo = _pageGo.transform.Find(path).gameObject;
			LimitedSaleProduct product = new LimitedSaleProduct();
			product.Init(i, slotGo, new LimitedSaleProduct.OnClickEvent(OnClickProduct));
			_productGechardList.Add(product);
		}

		// 구매 확인 팝업
		_popupConfirmLimitedSale = new PopupConfirmLimitedSale();
		_popupConfirmLimitedSale.Init(ActiveType.Gechard, _pageGo.transform.Find("popup_confirm").gameObject);
	}

	/// <summary>
	/// 제한판매 팝업 해제
	/// </summary>
	public void Uninit ()
	{
		// Clearing _init makes the next Active rebuild the page from the prefab.
		_init = false;
		_eventAiraIcon = null;

		// UI 변수 초기화
		lbl_time			= null;

		_balloon		= null;

		// 상품 삭제
		for (int i = 0; i < _productAiraList.Count; ++i)
		{
			_productAiraList[i].Uninit();
		}
		_productAiraList.Clear();

		for (int i = 0; i < _productGechardList.Count; ++i)
		{
			_productGechardList[i].Uninit();
		}
		_productGechardList.Clear();

		// 구매 확인 팝업
		if (_popupConfirmLimitedSale != null)
		{
			_popupConfirmLimitedSale.Uninit();
			_popupConfirmLimitedSale = null;
		}

		// 페이지 오브젝트 삭제
		if (_pageGo != null)
		{
			UnityEngine.Object.Destroy(_pageGo);
			_pageGo = null;
		}
	}

	/// <summary>
	/// 활성화
	/// </summary>
	public bool IsActive ()
	{
		return _isActive;
	}

	/// <summary>
	/// 제한판매 팝업 활성화
	/// </summary>
	public void Active (AiraEventIcon eventAiraIcon)
	{
		if (_init == false)
		{
			_init = true;

			// Must run before the balloon and products are used below, since they are looked up
			// from the new page.
			CreateLimitedSaleAiraPage();
		}

		_eventAiraIcon	= eventAiraIcon;

		_isActive = true;
		CampMainPage.dragLock		= true;

		// 거부체크 상태 로드
		_rejection = OptionConfig.GetRejectionLimitedSale();
		DrawRejectionCheck();

		// 아이라 텍스트
		string str = TableData.GetStr("db_text_ui", "aira_proposition_speech", "text");
		_balloon.SetSpeach(str);

		// 경고 텍스트
		string warning = TableData.GetStr("db_text_ui", "aira_proposition_warning", "text");


		// 상품 그리기
		ProductAiraDraw();

		// 활성화
		_pageGo.SetActive(_isActive);

		// ngui 버그 임시 해결
		Pj1._chatMgr.SetVisibleInstantly(false);

		// Set last; Update and Deactive branch on this value.
		_activeType = ActiveType.Aira;
	}

	/// <summary>
	/// 겨쳐드 팝업 활성화
	/// </summary>
	public void Active(GechardEventIcon eventGechildIcon)
	{
		if (_init == false)
		{
			_init = true;

			CreateLimitedSaleGechardPage();
		}

		_eventGechildIcon = eventGechildIcon;

		_isActive = true;

		CampMainPage.dragLock = true;

		// The Gechard popup always counts as rejected and does not read the saved option.
		_rejection = true;

		// 겨쳐드 텍스트
		string str = TableData.GetStr("db_text_ui", "gechild_shady_deals_speech", "text");
		_balloon.SetSpeach(str);

		// 상품 그리기
		ProductGechildDraw();

		// 활성화
		_pageGo.SetActive(_isActive);

		// ngui 버그 임시 해결
		Pj1._chatMgr.SetVisibleInstantly(false);

		_activeType = ActiveType.Gechard;
	}

	/// <summary>
	/// 제한판매 팝업 비활성화
	/// </summary>
	public void Deactive ()
	{
		if(_init == false)
		{
			return;
		}

		// Deactive always destroys the page through Uninit, so each Active builds it anew.
		_isActive		= false;
		_selectedId		= 0;

		CampMainPage.dragLock = false;

		// 거부체크 상태 저장
		if (_activeType == ActiveType.Aira)
		{
			// Only the Aira choice is saved; the Gechard popup leaves the option untouched.
			OptionConfig.SetRejectionLimitedSale(_rejection);
		}

		// 비활성화
		_pageGo.SetActive(_isActive);

		// 구매 확인 팝업 비활성화
		_popupConfirmLimitedSale.Deactive();

		// 애니메이션
		if (_eventAiraIcon != null && _rejection == true)
		{
			_eventAiraIcon.Deactive();
		}

		// ngui 버그 임시 해결
		Pj1._chatMgr.SetVisibleInstantly(true);

		// Must follow the SetActive and confirm-popup calls above, because Uninit nulls and
		// destroys the objects they use.
		Uninit();

		// Runs after the page is destroyed so its assets are no longer referenced and can be
		// freed.
		ResourcesBundle.UnloadUnusedAssets();
	}


	/// <summary>
	/// 제한판매 Product 영역을 그린다.
	/// </summary>
	public void ProductAiraDraw ()
	{
		for (int i = 0; i < _productAiraList.Count; i++)
		{
			_productAiraList[i].DrawAira();
		}
	}

	/// <summary>
	/// 겨쳐드 Product 영역을 그린다.
	/// </summary>
	public void ProductGechildDraw ()
	{
		for (int i = 0; i < _productGechardList.Count; i++)
		{
			_productGechardList[i].DrawGechard(false);
		}
	}

	/// <summary>
	/// 제한판매 팝업 업데이트
	/// </summary>
	public void Update ()
	{
		if (IsActive() == false)
		{
			return;
		}

		// 남은 시간 계산
		string strTime = TableData.GetStr("db_text_ui", "available_period", "text");
		TimeSpan remainTime = new TimeSpan();
		switch (_activeType)
		{
			case ActiveType.Aira:
				remainTime = Util.GetRemainingTimeSpan(GameData._limitedSaleData.EndDate);
				break;

			case ActiveType.Gechard:
				remainTime = Util.GetRemainingTimeSpan(GameData._limitedSaleDataGechard.EndDate);
				break;
		}

		// Under one day the hours, minutes and seconds are shown; Gechard shows only minutes and
		// seconds, e.g. 5 min 7 s gives "5 : 07".
		if (remainTime.Days < 1)
		{
			string strHourMinSecTime = string.Empty;
			if (_activeType == ActiveType.Aira)
			{
				strHourMinSecTime = string.Format(TableData.GetStr("db_text_ui", "remain_time_hour_min_sec", "text"), remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
			}
			else if (remainTime.Seconds < 10)
			{
				strHourMinSecTime = string.Format("{0} : 0{1}", remainTime.Minutes, remainTime.Seconds);
			}
			else
			{
				strHourMinSecTime = string.Format("{0} : {1}", remainTime.Minutes, remainTime.Seconds);
			}
			strTime = string.Format("{0} : {1}", strTime, strHourMinSecTime);
		}
		else
		{
			// Always reads the Aira end date, whichever merchant is active.
			DateTime date = Util.GetDateTime(GameData._limitedSaleData.EndDate);
			string str_month_day = string.Empty;
			if (_activeType == ActiveType.Aira)
			{
				str_month_day = string.Format(TableData.GetStr("db_text_ui", "limited_date_month_day_hour", "text"), date.Month, date.Day, date.Hour);
			}
			else if (_activeType == ActiveType.Gechard)
			{
				if (remainTime.Seconds < 10)
				{
					str_month_day = string.Format("{0} : 0{1}", remainTime.Minutes, remainTime.Seconds);
				}
				else
				{
					str_month_day = string.Format("{0} : {1}", remainTime.Minutes, remainTime.Seconds);
				}
			}
			strTime = string.Format("{0} : ({1})", strTime, str_month_day);
		}

		// The label only changes while the active merchant's end date is not yet past.
		long remainSeconds = (_activeType == ActiveType.Aira ? GameData._limitedSaleData.EndDate : GameData._limitedSaleDataGechard.EndDate) - Util.GetUnixTimestampUtcNow(true);
		if (lbl_time.text != strTime && remainSeconds >= 0)
		{
			lbl_time.text = strTime;
		}
	}

	// 클릭 판정 처리
	public void OnClick (GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}

		// 확인 팝업 클릭 판정 처리
		_popupConfirmLimitedSale.OnClick(uiObj);

		switch (uiObj.name)
		{
			// 닫기 버튼
			case "Bn_Close_EventPopup":
				Deactive();
				break;

			// 거부체크 버튼
			case "Bn_Rejection":
				// Toggling the opt-out also closes the popup, and Deactive then saves the new
				// value for Aira.
				_rejection = !_rejection;
				DrawRejectionCheck();
				Deactive();
				break;
		}

		// Product 버튼
		for (int i = 0; i < _productAiraList.Count; ++i)
		{
			_productAiraList[i].OnClick(uiObj);
		}

		for (int i = 0; i < _productGechardList.Count; ++i)
		{
			_productGechardList[i].OnClick(uiObj);
		}
	}

	/// <summary>
	/// 상품 클릭 이벤트
	/// </summary>
	private void OnClickProduct (int index)
	{
		// 구매 확인 팝업 보여주기
		_popupConfirmLimitedSale.Active(index);
	}

	private void DrawRejectionCheck ()
	{
		if (_check_rejection != null)
		{
			_check_rejection.SetActive(_rejection);
		}
	}
}
