/*
 * Runs the marker tab of the cash shop. Rows are filled from the db_marker table. Each row's buy
 * button opens a popup where a slider picks a 1, 7 or 30 day period and a checkbox chooses
 * immediate use, and BuyMarker checks gold or silver before sending a marker_buy request. A put-on
 * button sends marker_active for a marker. Server replies arrive as MarkerBuyOutput and
 * MarkerActiveOutput events, update GameData's user data and redraw the list. The popup methods
 * share the selected marker, period and checkbox state through fields, and _markerDic links row
 * buttons to marker codes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class ShopMarkerPage
{
	bool _isActive = false;
	GameObject _tabMarkerGo;
	GameObject _popupBuyGo;

	ShopCashPage _shopCashPage;
	/// <summary>
	/// Marker whose popup is open, or null when it is closed. DaysCostView, BuyMarker and
	/// RequestMarkerBuy read its code, so they need the popup open.
	/// </summary>
	CashData.Marker _selectedMarker;

	/// <summary>
	/// Checkbox state. PopupBuyOpen sets it to false and then toggles it, so every popup starts
	/// checked.
	/// </summary>
	bool _immediatelyUse = true;
	/// <summary>
	/// Period in days as a string (1, 7 or 30); together with the marker code it builds
	/// db_marker_price keys.
	/// </summary>
	string _period = string.Empty;

	/// <summary>
	/// Maps each row's Bn_Buy_N button to the marker code shown in that row. An entry is added the
	/// first time a row is drawn and is never replaced.
	/// </summary>
	Dictionary<GameObject, CashData.Marker> _markerDic = new Dictionary<GameObject, CashData.Marker>();

	/// <summary>
	/// Scroll position and clip range are captured in Init and restored in Deactivate, so the list
	/// reopens at its starting scroll.
	/// </summary>
	private Vector3 _defaultScrollPos = Vector3.zero;
	private Vector4 _defaultScrollRange = Vector4.zero;

	public void Init(ShopCashPage shopCashPage, GameObject tabMarkerGo)
	{
		_shopCashPage = shopCashPage;
		_tabMarkerGo = tabMarkerGo;

		_tabMarkerGo.SetActive(false);

		_defaultScrollPos = _tabMarkerGo.transform.Find("Scroll").localPosition;
		_defaultScrollRange = _tabMarkerGo.transform.Find("Scroll").GetComponent<UIPanel>().clipRange;
	
		_popupBuyGo = _tabMarkerGo.transform.Find("Popup_Buy").gameObject;
		_popupBuyGo.SetActive(false);
		// Puts the popup and its children on the layer two above the tab's layer.
		NGUITools.SetLayer(_popupBuyGo, _tabMarkerGo.layer + 2);
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(OnGameEvent));
	}
	
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_markerDic.Clear();
		
		_shopCashPage = null;
		
		_popupBuyGo = null;
		
		GameObject.Destroy (_tabMarkerGo);
		_tabMarkerGo = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Activate()
	{
		_isActive = true;

		// The slider is moved to its end here, but PopupBuyOpen sets it back to 0 before the popup
		// shows.
		_popupBuyGo.transform.Find("Days/Slider").GetComponent<UISlider>().value = 1;

		MarkerListView();
		MarkerRemainingTimeView();
		
		_tabMarkerGo.SetActive(true);
	}
	
	public void Deactivate()
	{
		_isActive = false;

		_tabMarkerGo.transform.Find("Scroll").localPosition = _defaultScrollPos;
		_tabMarkerGo.transform.Find("Scroll").GetComponent<UIPanel>().clipRange = _defaultScrollRange;

		_tabMarkerGo.SetActive(false);

		// Closing the popup also clears the selected marker, and the hidden popup stops Update
		// from redrawing costs.
		PopupBuyClose();
	}
	
	public void Update()
	{
		if(IsActive() == false)
		{
			return;
		}
		
		// While the popup is shown, the cost view is redrawn each frame, so moving the slider
		// updates period, bonus and price without any event.
		if(_popupBuyGo.activeInHierarchy)
		{
			DaysCostView();
		}
	}
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch(gameEvent)
		{
			case Pj1.GameEvent.AnimationTimeSecPass:
				// Remaining times refresh on every tick, even while the tab is inactive.
				MarkerRemainingTimeView();
				return true;
			case Pj1.GameEvent.MarkerBuyOutput:
				RecieveMarkerBuy(eventData as XmlDocument);
				// The list is redrawn after each reply so the Used flags follow the new marker
				// state.
				MarkerListView();
                return true;
			case Pj1.GameEvent.MarkerActiveOutput:
				RecieveMarkerActive(eventData as XmlDocument);
				MarkerListView();
				return true;
		}
		
		return false;
	}
	
	public void OnClick(GameObject uiObj)
	{
		if(IsActive() == false)
		{
			return;
		}
		
		switch(uiObj.name)
		{
			//Marker List
			case "Bn_Buy_0":
			// Nine row buttons are routed, Bn_Buy_0 to Bn_Buy_8; a row beyond those cannot open
			// the popup.
			case "Bn_Buy_1":
			case "Bn_Buy_2":
			case "Bn_Buy_3":
			case "Bn_Buy_4":
			case "Bn_Buy_5":
			case "Bn_Buy_6":
			case "Bn_Buy_7":
			case "Bn_Buy_8":
				PopupBuyOpen(uiObj);
				break;
			//Buy Popup
			case "Bn_Cancel":
				PopupBuyClose();
				break;
			case "CheckBox":
				ImmediatelyUse();
				break;
			case "Bn_Buy":
				BuyMarker();
				break;
			case "Bn_Gold": //금화부족
				GoToBuyGold();
				break;
			case "Bn_PutOn":
				// The put-on button passes itself, and the marker is found from the name of its
				// parent row.
				RequsetMarkerActive(uiObj);
				break;
		}
	}
	
	void MarkerListView()
	{
		Table table = TableData.GetTable("db_marker");
		// Rows are walked in the dictionary's enumeration order, with one MoveNext per loop pass.
		Dictionary<string, List<string>>.Enumerator rowIter = table._rows.GetEnumerator();
		int markerClassCount = 0;
		
		for(int row = 0; row < table._rows.Count; ++row)
		{
			rowIter.MoveNext();
			List<string> cell = rowIter.Current.Value;
			
			int idIdx = table._colNames.IndexOf("code");

			// Codes of two characters or fewer are skipped, and markerClassCount grows only for
			// kept rows, so slots stay consecutive: codes 1, 101 and 102 fill Marker_0 with 101
			// and Marker_1 with 102.
			if(cell[idIdx].Length <= 2)
				continue;

			string markerClass = string.Format("Scroll/Marker_{0}", markerClassCount);
			
			string markerId = cell[idIdx];
			string name = TableData.GetStr("db_marker", markerId, "name");
			string desc1 = TableData.GetStr("db_marker", markerId, "func1");
			string desc2 = TableData.GetStr("db_marker", markerId, "func2");
			
			if(desc2 != string.Empty)
			{
				desc1 = string.Format("{0}\n{1}", desc1, desc2);
			}
			
			_tabMarkerGo.transform.Find(string.Format("{0}/Label_Name", markerClass)).GetComponent<UILabel>().text = name;
			// The list shows the one-day price, read with key (code, 1) from db_marker_price and
			// comma-formatted.
			_tabMarkerGo.transform.Find(string.Format("{0}/Bn_Buy_{1}/Label_Cost", markerClass, markerClassCount)).GetComponent<UILabel>().text = Util.GetComma(TableData.GetStr("db_marker_price", TableData.MakeKey(markerId, "1"), "price"));
			_tabMarkerGo.transform.Find(string.Format("{0}/Label_Day", markerClass)).GetComponent<UILabel>().text = string.Empty;
			_tabMarkerGo.transform.Find(string.Format("{0}/Label_Desc", markerClass)).GetComponent<UILabel>().text = desc1;
			// The code is parsed as an integer and zero-padded to three digits, so code 0042
			// selects sprite marker042.
			_tabMarkerGo.transform.Find(string.Format("{0}/Sprite_Marker", markerClass)).GetComponent<UISprite>().spriteName = string.Format("marker{0:000}", Convert.ToInt32(markerId));

			// Used is shown only for owned markers whose stored record is active.
			if(GameData._userData._markerDic.ContainsKey(markerId) == true)
			{
				UserData.Marker marker = GameData._userData._markerDic[markerId];
				_tabMarkerGo.transform.Find(string.Format("{0}/Used", markerClass)).gameObject.SetActive(marker._isActive);
			}
			else
			{
				_tabMarkerGo.transform.Find(string.Format("{0}/Used", markerClass)).gameObject.SetActive(false);
			}

			// A button is bound to a code only once; later redraws keep the first binding.
			if(_markerDic.ContainsKey(_tabMarkerGo.transform.Find(string.Format("{0}/Bn_Buy_{1}", markerClass, markerClassCount)).gameObject) == false)
			{
				CashData.Marker marker = new CashData.Marker();
				marker.code = markerId;
				_markerDic.Add(_tabMarkerGo.transform.Find(string.Format("{0}/Bn_Buy_{1}", markerClass, markerClassCount)).gameObject, marker);
			}

			++markerClassCount;
		}
	}
	
	void MarkerRemainingTimeView()
	{
		//보유 중으로 활성화/비활성화 및 마커 현황 보유시간 업데이트
		try
		{
			Table table = TableData.GetTable("db_marker");
			Dictionary<string, List<string>>.Enumerator rowIter = table._rows.GetEnumerator();
			int markerClassCount = 0;
			
			for(int row = 0; row < table._rows.Count; ++row)
			{
				rowIter.MoveNext();
				List<string> cell = rowIter.Current.Value;

				int idIdx = table._colNames.IndexOf("code");
				
				if(cell[idIdx].Length <= 2)
					continue; 
				
				string markerClass = string.Format("Scroll/Marker_{0}", markerClassCount);
				
				string markerId = cell[idIdx];
				
				if(GameData._userData._markerDic.ContainsKey(markerId) == true)
				{
					// An owned marker shows the time left until its stored expiry plus a suffix
					// text, with the background sprite on. An unowned row hides the background and
					// keeps the empty label set by MarkerListView.
					string remainingTimeStr = Util.GetRemainingTime(GameData._userData._markerDic[markerId]._expiredData.ToString());
					
					_tabMarkerGo.transform.Find(string.Format("{0}/Label_Day", markerClass)).GetComponent<UILabel>().text = 
						string.Format("{0} {1}", remainingTimeStr, TextMacro.TextUI.Text_남음);
					
					_tabMarkerGo.transform.Find(string.Format("{0}/Label_Day/Sprite_Used_Bg", markerClass)).gameObject.SetActive(true);
				}
				else
				{
					_tabMarkerGo.transform.Find(string.Format("{0}/Label_Day/Sprite_Used_Bg", markerClass)).gameObject.SetActive(false);
				}
				
				++markerClassCount;
			}
		}
		catch
		{
		}
	}
	
	void PopupBuyOpen(GameObject uiObj)
	{
		// Throws if the button has not been bound yet; MarkerListView binds buttons when the tab
		// is activated.
		CashData.Marker marker = _markerDic[uiObj];
		_selectedMarker = marker;
		
		string key = TableData.MakeKey(marker.code, "1");
		string name = TableData.GetStr("db_marker", marker.code, "name");
		string desc = string.Format("{0}, {1}", 
		    TableData.GetStr("db_marker", marker.code, "func1"), 
		    TableData.GetStr("db_marker", marker.code, "func2"));
		
		_popupBuyGo.transform.Find("Marker/Sprite_Marker").GetComponent<UISprite>().spriteName = string.Format("marker{0:000}", Convert.ToInt32(marker.code));
		_popupBuyGo.transform.Find("Marker/Label_Name").GetComponent<UILabel>().text = name;
		
		_popupBuyGo.transform.Find("Description/Label_Description").GetComponent<UILabel>().text = desc;
		
		// Each popup opens at the one-day period.
		_popupBuyGo.transform.Find("Days/Slider").GetComponent<UISlider>().value = 0;
		
		_popupBuyGo.SetActive(true);
		
		DaysCostView();
		
		// Set to false and then toggled, so the checkbox always starts checked.
		_immediatelyUse = false;
		ImmediatelyUse();
	}
	
	void DaysCostView()
	{
		float sliderValue = _popupBuyGo.transform.Find("Days/Slider").GetComponent<UISlider>().value;
		string priceType = string.Empty;
		
		Transform bonusLabelTransform = _popupBuyGo.transform.Find("Cost/Label_Bonusnum");
		
		// Only the exact values 0, 0.5 and 1 change the period, to 1, 7 and 30 days, with 28% and
		// 50% bonus labels for the longer two. Any other value keeps the previous _period.
		if(sliderValue == 0f)
		{
			_period = "1";
			bonusLabelTransform.gameObject.SetActive(false);
		}
		else if(sliderValue == 0.5f)
		{
			_period = "7";
			bonusLabelTransform.Find("Label_BonusNum_002").GetComponent<UILabel>().text = "28%";
			bonusLabelTransform.gameObject.SetActive(true);
		}
		else if(sliderValue == 1)
		{
			_period = "30";
			bonusLabelTransform.Find("Label_BonusNum_002").GetComponent<UILabel>().text = "50%";
			bonusLabelTransform.gameObject.SetActive(true);
		}
		
		string priceTypeIcon = string.Empty;
		
		priceType = TableData.GetStr("db_marker_price", TableData.MakeKey(_selectedMarker.code, _period), "price_type");
		// Price type 1 is gold and 2 is silver; any other type leaves the icon name empty.
		if(priceType == "1") // Gold
		{
			priceTypeIcon = "icon_goldcoin";
		}
		else if(priceType == "2") // Silver
		{
			priceTypeIcon = "icon_silvercoin";
		}
		
		_popupBuyGo.transform.Find("Cost/Sprite_Icon").GetComponent<UISprite>().spriteName = priceTypeIcon;
		// The period label colors the day count and appends the day suffix text.
		_popupBuyGo.transform.Find("Period/Label_Period").GetComponent<UILabel>().text = string.Format("[4abc1d]{0}[ffffff]{1}", _period, TextMacro.TextUI.Text_일);
		_popupBuyGo.transform.Find("Cost/Label_Cost").GetComponent<UILabel>().text = Util.GetComma(TableData.GetInt("db_marker_price", TableData.MakeKey(_selectedMarker.code, _period), "price"));
	}
	
	void PopupBuyClose()
	{
		_selectedMarker = null;
		_popupBuyGo.SetActive(false);
	}
	
	void ImmediatelyUse()
	{
		_immediatelyUse = !_immediatelyUse;
		_popupBuyGo.transform.Find("CheckBox/Sprite_Check").gameObject.SetActive(_immediatelyUse);
	}
	
	void BuyMarker()
	{
		// Price and currency come from the same (code, period) row. For example, a 30-day price of
		// 900 gold with 1000 gold in hand sends the request, while 800 gold opens box 36 tagged
		// Gold_Buy.
		int price = TableData.GetInt("db_marker_price", TableData.MakeKey(_selectedMarker.code, _period), "price");
		string priceType = TableData.GetStr("db_marker_price", TableData.MakeKey(_selectedMarker.code, _period), "price_type");
		if(priceType == "1") // Gold
		{
			if(GameData._userData._gold >= price)
			{
				RequestMarkerBuy();
			}
			else
			{
				CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 36, null, null,  "Gold_Buy", BasicMsgBox.Icon.None, null);
			}
		}
		else if(priceType == "2") // Silver
		{
			if(GameData._userData._silver >= price)
			{
				RequestMarkerBuy();
			}
			else
			{
				CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 35, null, null,  "Silver_Buy", BasicMsgBox.Icon.None, null);
			}
		}
	}
	
	void RequestMarkerBuy()
	{
		// Sends the selected code, the period in days and the immediate-use choice; the reply
		// comes back as MarkerBuyOutput.
		Pj1.RequestWww("marker_buy", Protocol.MarkerBuy.MakeInput(_selectedMarker.code, _period, _immediatelyUse), true);
	}
	
	void RecieveMarkerBuy(XmlDocument outputDoc)
	{
		XmlNode commonNode = outputDoc.DocumentElement;
		XmlNode userNode = commonNode["user"];
		
		XmlNode goldNode = userNode["gold"];
		XmlNode silverNode = userNode["silver"];
		// Balances are updated only for nodes present in the reply, and then the top bar redraws.
		if(goldNode != null)
		{
			string goldStr = goldNode.InnerText;
			GameData._userData._gold = Convert.ToInt32(goldStr);
		}
		if(silverNode != null)
		{
			string silverStr = silverNode.InnerText;
			GameData._userData._silver = Convert.ToInt32(silverStr);
		}
		
		CommonUi._topUiOfCampPage.UpdateCash();
		
		//marker_buy
		XmlNode markerBuyNode = commonNode["marker_buy"];
		XmlNode markerNode = markerBuyNode["marker"];
		
		// A new record replaces any stored one for this code, so the reply's active flag and
		// expiry overwrite earlier values.
		UserData.Marker marker = new UserData.Marker();
		marker._code = markerNode.Attributes["code"].Value;
		marker._isActive = (markerNode.Attributes["active"].Value == "1") ? true : false;
		marker._expiredData = Convert.ToDouble(markerNode.Attributes["expired_date"].Value);
		
        GameData._userData._markerDic[marker._code] = marker;

		// ActiveMarker is called only if the bought marker is active.
		if(marker._isActive == true)
		{
			GameData._userData.ActiveMarker(marker._code);

		}
		
		PopupBuyClose();
	}
	
	void GoToBuyGold()
	{
		// Hides this tab and its popup before asking the shell for the gold tab.
		Deactivate();
		_shopCashPage.ActiveGold();
	}
	
	void GoToBuySilver()
	{
		Deactivate();
		_shopCashPage.ActiveSilver();
	}
	
	void RequsetMarkerActive(GameObject uiObj)
	{
		// The parent row's name gives the slot: Marker_3 yields 3, then sibling Bn_Buy_3, whose
		// bound code is sent.
		int classNumber = Convert.ToInt32(uiObj.transform.parent.name.Substring("Marker_".Length));
		string markerCode = _markerDic[uiObj.transform.parent.Find(string.Format("Bn_Buy_{0}", classNumber)).gameObject].code;
		Pj1.RequestWww("marker_active", Protocol.MarkerActive.MakeInput(markerCode), true);
	}
	
	void RecieveMarkerActive(XmlDocument outputDoc)
	{
		XmlNode commonNode = outputDoc.DocumentElement;
		XmlNode markerActiveNode = commonNode.SelectSingleNode("marker_active/marker");
		
		string markerCode = markerActiveNode.Attributes["code"].Value;
		// The code must already be in the user's marker dictionary, or the lookup throws.
		// ActiveMarker is then called whatever the active flag says.
		GameData._userData._markerDic[markerCode]._code = markerCode;
		GameData._userData._markerDic[markerCode]._isActive = (markerActiveNode.Attributes["active"].Value == "1") ? true : false;
		GameData._userData._markerDic[markerCode]._expiredData = Convert.ToInt64(markerActiveNode.Attributes["expired_date"].Value);

		GameData._userData.ActiveMarker(markerCode);
	}

	#region MessageBox Event Handler
	void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
	{
		if(btn == BasicMsgBox.Button.Button01)
		{
		}
		else if(btn == BasicMsgBox.Button.Button02)
		{
			// The tags compared here are those given with boxes 36 and 35 in BuyMarker; Button01
			// does nothing here.
			string eventName = data2 as string;
			if(eventName == "Gold_Buy")
			{
				GoToBuyGold();
			}
			else if(eventName == "Silver_Buy")
			{
				GoToBuySilver();
			}
		}
	}
	#endregion MessageBox Event Handler

	public class Days : MonoBehaviour
	{
		public delegate void OnSliderChange();

		public OnSliderChange _onSliderChange;

		void OnValueChange()
		{
		}
	}
}
