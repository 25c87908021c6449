/*
 * Shows one shared pop-up page that holds five box variants: basic, buy-confirm, help,
 * basic-confirm and result-confirm. Init must run first, because it creates the page, looks up
 * every variant and registers OnClick with the game manager. An Activate call reads a
 * db_popupString row for the message and button labels, shows one variant through the MsgBox
 * setter, lays out the buttons and icon, and stores a result handler with two custom objects. A
 * click on a box button reaches OnClick, which closes the box or hides its buttons and then calls
 * that handler once. The help box is filled separately from db_help by AtiveHelp.
 */
using System.Collections;
using System;
using UnityEngine;
// using LORSANIA.Extensions;
// using FxPacket;

public class BasicMsgBox
{
	/// <summary>
	/// Picks the sprite Activate puts in the box's Icon child; None hides the Icon object instead.
	/// </summary>
	public enum Icon
	{
		None,
		Food,
		Silver,
		Gold,
		FriendPoint,
	}

	/// <summary>
	/// Reported to the ResultHandler: Button01 for a click on Bn_MsgBox_01, Button02 for
	/// Bn_MsgBox_02, and Close for the close button or the black background.
	/// </summary>
	public enum Button
	{
		Button01,
		Button02,
		Close,
		// Other names callers use: the left button is Button01, the right (accept) one Button02; ButtonClosed is the left one,
		// which closes the box (a result box's only button, as PopupHeroCall's "Ok").
		Button00 = Button01, Left = Button01, No = Button01, Cancel = Button01, Yes = Button02, YES = Button02, ButtonClosed = Button01,
	}
	/// <summary>
	/// Each value matches one variant object; the MsgBox setter shows that one and hides the other
	/// four.
	/// </summary>
	public enum Type
	{
		Basic,
		Confirm,
		Help,
		BasicConfirm,
		ResultConfirm,
	}
	/// <summary>
	/// The numeric value is used as the db_help row key by AtiveHelp, so members keep explicit
	/// numbers and the gaps between them have no page.
	/// </summary>
	public enum Page
	{
		Invalid,
		영웅정보 = 2,
		영웅장비 = 3,
		등급강화 = 4,
		속성강화 = 5,
		레벨강화 = 6,
		그림 = 7,
		창고 = 10,
		부대관리 = 12,
		진형편집 = 13,
		친구 = 14,
		투기장 = 15,
		쪽지 = 16,
		모험선택 = 17,
		신전 = 18,
		상점 = 19,
		그림상점 = 20,
		떠돌이상인 = 21,
		대장간 = 22,
		도감 = 23,
		파견 = 24,
		테시아 = 25,
		원정 = 26,
		원정선발 = 27,
		상급투기장 = 28,
	}

	// db_popupString rows named by some callers: the row other callers pass for the same message, else (9, 17, 18, 20, 21) a row no other caller uses.
	public static class Kind { public const int Dispatch_07 = 17, SystemCommon_StockCleanUp = 19, Normal_NotEnoughGold = 7, Dispatch_RefreshUsingGold = 18; }
	public static class PopupType { public const int PopularType_BasicMsg = 8, PopupType_GoodsLackSilver = 13, PopupType_GoodsLackGold = 7, PopupType_GoodsLackGold_EnchantMissing = 42, PopupType_RemoveCooltimeReset = 9, PopupType_NoMoreEnchant = 20, PopupType_NotExistItem = 21; }
	public static class StrKind { public const int Gold = 7; }

	/// <summary>
	/// Called at most once per activation, with the clicked button and the two custom objects given
	/// to Activate.
	/// </summary>
	public delegate void ResultHandler(Button button, object customData01, object customData02);

	private bool _isActive;
	/// <summary>
	/// When true, a click on a button whose custom data is non-null leaves the box open and only
	/// hides its buttons and icon (see OnClick).
	/// </summary>
	private bool _autoDeactive;
	private Type _msgBox;
	private GameObject _pageUi;
	private GameObject _baseBox;
	private GameObject _buyConfirm;
	private GameObject _helpBox;
	private GameObject _basicConfirm;
	private GameObject _resultConfirm;
	/// <summary>
	/// The item shown in a confirm box; Deactivate and Uninit destroy whatever object this holds,
	/// including a caller's object moved here by ActiveConfirm.
	/// </summary>
	private GameObject _itemGo = null;
	private string _msg = null;
	/// <summary>
	/// db_popupString row of the open message, reset to -1 by Deactivate.
	/// </summary>
	public int _msgIndex = -1;
	private object _customData01 = null;
	private object _customData02 = null;
	private ResultHandler _resultHandler = null;

	/// <summary>
	/// Does nothing if either argument is null; the added child becomes _itemGo, so it is destroyed
	/// on the next Deactivate.
	/// </summary>
	public void SetObject(GameObject parent, GameObject prefab)
	{
		if (parent == null || prefab == null) return;
		_itemGo = Util.AddChild(parent, prefab);
	}

	public GameObject GetPageGo() { return _pageUi; }
	public GameObject GetObject() { return _itemGo; }

	/// <summary>
	/// Maps the current MsgBox to its variant object, with Basic falling through to _baseBox.
	/// </summary>
	public GameObject GetBoxGo()
	{
		if (MsgBox == Type.Confirm) { return _buyConfirm; }
		else if (MsgBox == Type.BasicConfirm) { return _basicConfirm; }
		else if (MsgBox == Type.ResultConfirm) { return _resultConfirm; }
		else if (MsgBox == Type.Help) { return _helpBox; }
		else return _baseBox;
	}

	/// <summary>
	/// Returns null when the current variant has no ItemObject child; result-confirm callers rely
	/// on MsgBox still being ResultConfirm here.
	/// </summary>
	public GameObject GetConfirmObject()
	{
		GameObject box = GetBoxGo();
		if (box.transform.Find("ItemObject") != null) { return box.transform.Find("ItemObject").gameObject; }
		return null;
	}

	public Type MsgBox
	{
		get
		{
			return _msgBox;
		}
		// Only the variants are toggled, not the page itself, so Activate sets _pageUi active
		// separately.
		set
		{
			_msgBox = value;
			_baseBox.SetActive(_msgBox == Type.Basic);
			_buyConfirm.SetActive(_msgBox == Type.Confirm);
			_helpBox.SetActive(_msgBox == Type.Help);
			_basicConfirm.SetActive(_msgBox == Type.BasicConfirm);
			_resultConfirm.SetActive(_msgBox == Type.ResultConfirm);

		}
	}

	public string Msg
	{
		// Writes the raw text with no particle or "\n" handling; only Confirm and BasicConfirm
		// have their own label here, and every other type writes into the basic box's Label_Msg.
		set
		{
			_msg = value;
			Transform t = null;
			if (MsgBox == Type.Confirm)
				t = _buyConfirm.transform;
			else if (MsgBox == Type.BasicConfirm)
				t = _basicConfirm.transform;
			else
				t = _baseBox.transform;
			(t.Find("Label_Msg")).GetComponent<UILabel>().text = _msg;
		}
		get { return _msg; }
	}

	/// <summary>
	/// Every variant field is filled here, so each other member that touches a box needs Init to
	/// have run. The page and all variants start hidden, on layer 27, the same layer SetPopupLayer
	/// applies on each activation.
	/// </summary>
	public void Init()
	{
		var layer = 27;
		_pageUi = Util.AddUiPage(layer, "UiPage/UI_MsgBox_Basic");
		Transform anchorTf = _pageUi.transform;
		_baseBox = anchorTf.FindChild("Anchor/MsgBox_Basic").gameObject;
		_buyConfirm = anchorTf.FindChild("Anchor/MsgBox_BuyConfirm").gameObject;
		_helpBox = anchorTf.FindChild("Anchor/MsgBox_Help").gameObject;
		_basicConfirm = anchorTf.FindChild("Anchor/MsgBox_Basic_Confirm").gameObject;
		_resultConfirm = anchorTf.FindChild("Anchor/MsgBox_Result_Confirm").gameObject;
		_pageUi.SetActive(false);
		_baseBox.SetActive(false);
		_buyConfirm.SetActive(false);
		_helpBox.SetActive(false);
		_basicConfirm.SetActive(false);
		_resultConfirm.SetActive(false);
		// Routes UI button clicks to OnClick, which filters them by object name.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	public void Uninit()
	{
		// Unregistered before the fields are cleared, so no click reaches OnClick with null boxes.
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		_baseBox = null;
		_buyConfirm = null;
		_helpBox = null;
		_basicConfirm = null;
		_resultConfirm = null;
		_customData01 = null;
		_customData02 = null;
		GameObject.Destroy(_itemGo); _itemGo = null;
		GameObject.Destroy(_pageUi); _pageUi = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	/// <summary>
	/// In Korean mode, the last "\s[A/B]" marker is resolved by the character before it. A final
	/// consonant picks A, otherwise B, and every copy of that one bracket pattern gets the same
	/// choice. For "\s[을/를]", A is the character at idx+3 (after the backslash, s and opening
	/// bracket) and B the one at idx+5 (after the slash). In any other language, or with no marker,
	/// every "\s" is simply removed.
	/// </summary>
	public static string replace을를은는이가(string msg)
	{
		if (Pj1._languageCode == "ko" && msg.Contains("\\s"))
		{
			var idx = msg.LastIndexOf("\\s");
			var preChar = msg.Substring(idx - 1, 1);
			// If a ']' precedes the marker, it reads nine characters back, which skips an
			// eight-character tag such as the [dbe3e3] color codes AtiveHelp writes.
			if (preChar == "]") preChar = msg.Substring(idx - 9, 1);
			
			var feminine = msg.Substring(idx + 3, 1);
			var neuterGender = msg.Substring(idx + 5, 1);


			// Hangul.HasJongseong decides between the two forms; only the first matching bracket
			// kind is replaced, checked in the order 을/를, 은/는, 이/가.
			if (Hangul.HasJongseong(preChar[0]))
			{
				if (msg.Contains("\\s[을/를]")) msg = msg.Replace("\\s[을/를]", feminine);
				else if (msg.Contains("\\s[은/는]")) msg = msg.Replace("\\s[은/는]", feminine);
				else if (msg.Contains("\\s[이/가]")) msg = msg.Replace("\\s[이/가]", feminine);
			}
			else
			{
				if (msg.Contains("\\s[을/를]")) msg = msg.Replace("\\s[을/를]", neuterGender);
				else if (msg.Contains("\\s[은/는]")) msg = msg.Replace("\\s[은/는]", neuterGender);
				else if (msg.Contains("\\s[이/가]")) msg = msg.Replace("\\s[이/가]", neuterGender);
			}
		}
		else
			msg = msg.Replace("\\s", string.Empty);


		return msg;
	}

	/// <summary>
	/// The _msgBox parameter shadows the field and is applied through the MsgBox setter, which
	/// shows the matching variant. Column 0 of the row is the message, column 1 the left button
	/// label (required) and column 2 the optional right label.
	/// </summary>
	public void Activate(ResultHandler resultHandler, int index, string[] plusString = null, object customData01 = null, object customData02 = null, Icon icon = Icon.None, string iconText = null, Type _msgBox = Type.Basic, string additionalInfoForReport = null)
	{
		string msg = null;
		string btn01 = null;
		string btn02 = null;

		_msgIndex = index;
		ArrayList tableList;
		// The row is looked up by the index's decimal text, for example index 7 reads row "7".
		TableData.GetTableList("db_popupString", index.ToString(), out tableList);
		if (tableList.Count == 0)
			Util.Assert(false, "tableList.Count == 0");
		msg = tableList[0] as string;
		if (tableList.Count > 1) btn01 = tableList[1] as string;
		if (tableList.Count > 2) btn02 = tableList[2] as string;
		if (plusString != null)
		{
			// plusString fills the {0}, {1}… slots; a message "{0} gold" with { "100" } becomes
			// "100 gold".
			msg = string.Format(msg, plusString);
		}

		// Appended after formatting, so braces in the extra text are not parsed as format slots,
		// but it still goes through the particle and "\n" handling below.
		if (additionalInfoForReport != null && additionalInfoForReport.Length > 0)
		{
			msg += "\n" + additionalInfoForReport;
		}

		_isActive = true;
		_pageUi.SetActive(true);
		// Must come before the transform lookup below, which branches on MsgBox.
		MsgBox = _msgBox;

		_resultHandler = resultHandler;

		Transform t = null;
		// The result-confirm variant keeps its label, buttons and icon under a "UI" child, so that
		// child becomes the root.
		if (MsgBox == Type.Confirm)
			t = _buyConfirm.transform;
		else if (MsgBox == Type.BasicConfirm)
			t = _basicConfirm.transform;
		else if (MsgBox == Type.ResultConfirm)
			t = _resultConfirm.transform.Find("UI");
		else
			t = _baseBox.transform;

		// Literal "\n" sequences from the table become real line breaks only after the particle
		// step.
		if (t.Find("Label_Msg") != null)
		{
			msg = replace을를은는이가(msg);


			(t.Find("Label_Msg")).GetComponent<UILabel>().text = msg.Replace("\\n", "\n");
		}

		var trBtnOk = t.transform.Find("Bn_MsgBox_01");
		var trBtnCancel = t.transform.Find("Bn_MsgBox_02");
		Util.Assert(btn01 != null);
		// One-button layout: the right button is hidden and the left one centered at x = 0.
		if (btn02 == null || btn02 == string.Empty || btn02 == string.Empty)
		{
			trBtnOk.gameObject.SetActive(true);
			trBtnCancel.gameObject.SetActive(false);

			var posBtnOk = trBtnOk.localPosition;
			posBtnOk.x = 0;
			trBtnOk.localPosition = posBtnOk;

			(trBtnOk.Find("Label")).GetComponent<UILabel>().text = btn01;
		}
		else
		{
			trBtnOk.gameObject.SetActive(true);
			trBtnCancel.gameObject.SetActive(true);

			// Two-button layout: the buttons sit 1.5 background widths apart, centered; a width of
			// 200 gives x = -150 and x = 150. The icon is then moved over the right button.
			var width = trBtnOk.Find("Background").GetComponent<UISprite>().width;
			var distance = width * 1.5f;
			var pos = trBtnOk.localPosition;
			pos.x = -(distance / 2f);
			trBtnOk.localPosition = pos;
			pos.x = distance / 2f;
			trBtnCancel.localPosition = pos;

			(trBtnOk.Find("Label")).GetComponent<UILabel>().text = btn01;
			(trBtnCancel.Find("Label")).GetComponent<UILabel>().text = btn02;

			var pos3 = t.transform.Find("Icon").localPosition;
			pos3.x = trBtnCancel.localPosition.x;
			t.transform.Find("Icon").localPosition = pos3;
		}

		// Stored only now and handed back unchanged to the result handler on a click.
		_customData01 = customData01;
		_customData02 = customData02;	

		// Text passes through Util.GetComma, and a null iconText leaves the label empty.
		Transform iconTf = t.transform.Find("Icon");
		if (icon != Icon.None)
		{
			iconTf.gameObject.SetActive(true);
			UISprite spriteIcon = iconTf.Find("Sprite_Icon").GetComponent<UISprite>();
			switch (icon)
			{
				case Icon.Food: spriteIcon.spriteName = "icon_food"; break;
				case Icon.Silver: spriteIcon.spriteName = "icon_silvercoin"; break;
				case Icon.Gold: spriteIcon.spriteName = "icon_goldcoin"; break;
				case Icon.FriendPoint: spriteIcon.spriteName = "icon_fspoint"; break;
				default:
					Util.Assert(false);
					break;
			}
			(iconTf.Find("Label")).GetComponent<UILabel>().text = iconText != null ? Util.GetComma(iconText) : string.Empty;
		}
		else
		{
			(iconTf).gameObject.SetActive(false);
		}
		// Applied on each activation so the page and its children share layer 27.
		SetPopupLayer(27);

	}
	public void SetPopupLayer(int layer)
	{
		UiUtil.SetUiLayer(_pageUi.transform, layer);
	}



	/// <summary>
	/// Runs the base Activate without extra report text, then adds the item under the buy-confirm
	/// ItemObject and hides its Sprite_Bg_s. Both the item and the hidden Discount use _buyConfirm
	/// whatever _msgBox is passed.
	/// </summary>
	public void Activate(ResultHandler resultHandler, int index, string[] plusstr, GameObject item, object customData01, object customData02,
	Icon icon = Icon.None, string iconText = null, Type _msgBox = Type.Confirm, bool autoDeactive = false)
	{
		_autoDeactive = autoDeactive;
		Activate(resultHandler, index, plusstr, customData01, customData02, icon, iconText, _msgBox);


		if (item != null)
		{
			_itemGo = Util.AddChild(_buyConfirm.transform.Find("ItemObject").gameObject, item, false);
			_itemGo.SetActive(true);
			if (_itemGo.transform.Find("Sprite_Bg_s") != null)
				_itemGo.transform.Find("Sprite_Bg_s").gameObject.SetActive(false);
		}
		//Discount false
		_buyConfirm.transform.Find("Discount").gameObject.SetActive(false);
	}

	/// <summary>
	/// Unlike the overload above, it moves the caller's own object into the box and resets its
	/// position, scale and layer. Since it becomes _itemGo, the next Deactivate destroys it.
	/// </summary>
	public void ActiveConfirm(ResultHandler resultHandler, int index, string[] plusstr, GameObject item, object customData01, object customData02,
		Icon icon = Icon.None, string iconText = null, Type _msgBox = Type.Confirm, bool autoDeactive = false)
	{
		_autoDeactive = autoDeactive;
		Activate(resultHandler, index, plusstr, customData01, customData02, icon, iconText, _msgBox);

		if (item != null)
		{
			_itemGo = item;
			_itemGo.transform.parent = _buyConfirm.transform.Find("ItemObject");
			_itemGo.transform.localPosition = Vector3.zero;
			_itemGo.transform.localScale = Vector3.one;
			_itemGo.layer = _buyConfirm.layer;
			_itemGo.SetActive(true);
			if (_itemGo.transform.Find("Sprite_Bg_s") != null)
				_itemGo.transform.Find("Sprite_Bg_s").gameObject.SetActive(false);
		}
		//Discount false
		_buyConfirm.transform.Find("Discount").gameObject.SetActive(false);
	}

	/// <summary>
	/// Wraps db_help text in color tags: the text starts as [dbe3e3], each "{" switches to [ff840d]
	/// and each "}" switches back, so "Tap {Start}" becomes "[dbe3e3]Tap [ff840d]Start[dbe3e3]".
	/// The clip offset and panel position are zeroed so the scroll starts at its origin. The help
	/// box is shown directly, so MsgBox and the stored handler keep their earlier values.
	/// </summary>
	public void AtiveHelp(Page page)
	{
		UIPanel panel = _helpBox.transform.Find("Sprite_Help_Bg/TextScroll").GetComponent<UIPanel>();
		UILabel label = _helpBox.transform.Find("Sprite_Help_Bg/TextScroll/scroll_view_item_parent/Label_Help").GetComponent<UILabel>();

		string tableId = "db_help";
		int rkey = (int)page;
		string helpText = TableData.GetStr(tableId, rkey.ToString());
		helpText = string.Format("[dbe3e3]{0}", helpText);
		helpText = helpText.Replace("{", "[ff840d]");
		helpText = helpText.Replace("}", "[dbe3e3]");
		var clipRange = panel.clipRange;
		clipRange.x = 0;
		clipRange.y = 0;
		panel.clipRange = clipRange;
		panel.transform.localPosition = Vector3.zero;
		label.text = helpText;

		// The collider is sized to the label and offset by half its width and height, so the whole
		// text area catches drags.
		BoxCollider boxCollider = label.GetComponent<BoxCollider>();
		boxCollider.size = new Vector3(label.width, label.height, 0);
		boxCollider.center = new Vector3(label.width / 2, -label.height / 2, 0);

		_isActive = true;
		_autoDeactive = false;
		_helpBox.SetActive(true);
		_pageUi.SetActive(true);
		SetPopupLayer(27);
	}

	/// <summary>
	/// The go argument is ignored and replaced by the basic-confirm ItemObject, where
	/// UiUtil.SetPrize draws the prize.
	/// </summary>
	public void ActiveBasicConfirm(ResultHandler resultHandler, int index, string[] plusString, object customData01, object customData02, GameObject go, CommonPrize common,
		Icon icon = Icon.None, string iconText = null)
	{
		Activate(resultHandler, index, plusString, customData01, customData02, icon, iconText, Type.BasicConfirm);

		go = _basicConfirm.transform.Find("ItemObject").gameObject;
		UiUtil.SetPrize(go, common);
	}

	/// <summary>
	/// All three effect backgrounds and the discount panel start hidden; SetResultConfirmDesc and
	/// SetDiscount turn on the ones that apply.
	/// </summary>
	public void ActiveResultConfirm(ResultHandler resultHandler, int index, string[] plusstr, object customData01, object customData02, GameObject go, CommonPrize common,
		Icon icon = Icon.None, string iconText = null, Type _msgBox = Type.ResultConfirm)
	{
		Activate(resultHandler, index, plusstr, customData01, customData02, icon, iconText, _msgBox);


		_resultConfirm.transform.Find("UI/Discount").gameObject.SetActive(false);
		go = _resultConfirm.transform.Find("ItemObject").gameObject;
		UiUtil.SetPrize(go, common);
		go.transform.Find("Cash/Sprite_EffectBG").gameObject.SetActive(false);
		go.transform.Find("Card/Sprite_EffectBG").gameObject.SetActive(false);
		go.transform.Find("Item/Sprite_EffectBG").gameObject.SetActive(false);
	}

	public void SetActResultConfirmUI(bool act)
	{
		_resultConfirm.transform.Find("UI").gameObject.SetActive(act);
	}

	/// <summary>
	/// Hides every description part first, so a null prize leaves only the title. Prize type
	/// ordinals up to 7 show a value with an icon: 4 or less shows Param1 with commas, 5 to 7 shows
	/// a name looked up from Param1, then ×Param2. Card shows only its effect. Item and picture
	/// prizes show a name line, and Hero only shows the description label. A non-null title
	/// replaces each default heading. Call it after ActiveResultConfirm, since GetConfirmObject
	/// follows the current MsgBox.
	/// </summary>
	public void SetResultConfirmDesc(CommonPrize common = null, string title = null)
	{
		GameObject commonDescItem = _resultConfirm.transform.Find("UI/ItemObject_Desc").gameObject;

		UISprite spriteToolIcon = _resultConfirm.transform.Find("UI/ItemObject_Desc/Sprite_Icon").GetComponent<UISprite>();
		UILabel labelTitle = _resultConfirm.transform.Find("UI/Label_Title").GetComponent<UILabel>();
		UILabel labelValue = commonDescItem.transform.Find("Label_Value").GetComponent<UILabel>();
		UILabel labelDesc = commonDescItem.transform.Find("Label_Desc").GetComponent<UILabel>();

		commonDescItem.SetActive(false);
		spriteToolIcon.gameObject.SetActive(false);
		labelValue.gameObject.SetActive(false);
		labelDesc.gameObject.SetActive(false);

		if (common == null) return;
		if ((int)common.Type <= 7)
		{
			if ((int)common.Type <= 4)
			{
				labelValue.text = Util.GetComma(common.Param1);
			}
			else
			{
				labelValue.text = string.Format("{0} ×{1}", CherryUtil.GetStrValue(CherryUtil.GetCherryTypeName(common.Param1), "title"), Util.GetComma(common.Param2));
			}
			labelValue.gameObject.SetActive(true);
			commonDescItem.SetActive(true);

			if (common.Type == CommonPrize.CommonType.Gold)
			{
				spriteToolIcon.spriteName = "icon_goldcoin";
			}
			else if (common.Type == CommonPrize.CommonType.Silver)
			{
				spriteToolIcon.spriteName = "icon_silvercoin";
			}
			else if (common.Type == CommonPrize.CommonType.Food)
			{
				spriteToolIcon.spriteName = "icon_food";
			}
			else if (common.Type == CommonPrize.CommonType.Fpoint)
			{
				spriteToolIcon.spriteName = "icon_fspoint";
			}
			else if (common.Type == CommonPrize.CommonType.Cherry)
			{
				spriteToolIcon.spriteName = string.Format("stat_{0}", common.Param1);
			}
			else
			{
				spriteToolIcon.spriteName = string.Empty;
			}

			spriteToolIcon.gameObject.SetActive(true);
			// The Cash effect background is turned on for every value-style prize.
			GetConfirmObject().transform.Find("Cash/Sprite_EffectBG").gameObject.SetActive(true);
			if (title == null)
			{
				labelTitle.text = TextMacro.TextUI.Text_보상확인;
			}
			else
			{
				labelTitle.text = title;
			}
			// Runs after the value text is set, because the icon offset depends on the label
			// width.
			RepositionIcon();
		}
		else if (common.Type == CommonPrize.CommonType.Card)
		{
			GetConfirmObject().transform.Find("Card/Sprite_EffectBG").gameObject.SetActive(true);
			if (title == null)
			{
				labelTitle.text = TextMacro.TextUI.Text_카드확인;
			}
			else
			{
				labelTitle.text = title;
			}
		}
		else if (common.IsItem)
		{
			labelDesc.text = ItemUtil.GetStrValue(common.Param1.ToString(), ItemUtil.DbAtrbBase.name);
			labelDesc.gameObject.SetActive(true);
			commonDescItem.SetActive(true);
			GetConfirmObject().transform.Find("Item/Sprite_EffectBG").gameObject.SetActive(true);
			if (title == null)
			{
				labelTitle.text = TableData.GetStr("db_text_ui", "title_item_open", "text");
			}
			else
			{
				labelTitle.text = title;
			}
		}
		else if (common.IsPicture)
		{
			string name = TableData.GetStr("db_hero", common.Param2.ToString(), "name");
			// The hero name looked up by Param2 fills the {0} of db_popupString row 401.
			labelDesc.text = string.Format(TableData.GetStr("db_popupString", "401", "text"), name);
			labelDesc.gameObject.SetActive(true);
			commonDescItem.SetActive(true);
			if (title == null)
			{
				labelTitle.text = TableData.GetStr("db_text_ui", "title_picture_open", "text");
			}
			else
			{
				labelTitle.text = title;
			}
		}
		else if (common.Type == CommonPrize.CommonType.Hero)
		{
			labelDesc.gameObject.SetActive(true);
			if (title == null)
			{
				labelTitle.text = TableData.GetStr("db_text_ui", "title_hero_recall", "text");
			}
			else
			{
				labelTitle.text = title;
			}
		}
	}

	/// <summary>
	/// Places the icon just left of the centered value label: label width 100 and icon width 40
	/// give 50 + 20 + 5 = 75, so x = -75.
	/// </summary>
	private void RepositionIcon()
	{
		UISprite spriteIcon = _resultConfirm.transform.Find("UI/ItemObject_Desc/Sprite_Icon").GetComponent<UISprite>();
		UILabel labelValue = _resultConfirm.transform.Find("UI/ItemObject_Desc/Label_Value").GetComponent<UILabel>();
		float w = (labelValue.width / 2) + (spriteIcon.width / 2) + 5;
		spriteIcon.transform.localPosition = new Vector3(-w, 0, 0);
	}

	/// <summary>
	/// The panel is shown only while time remains, and its text is updated only for a positive
	/// rate. Only the minutes and seconds parts are printed, so 1 h 2 min 3 s reads "02:03".
	/// </summary>
	public void SetDiscount(int discountRate, TimeSpan sp)
	{
		Transform discount = _resultConfirm.transform.Find("UI/Discount");
		discount.gameObject.SetActive(sp.TotalSeconds > 0);

		if (discountRate > 0)
		{
			string disRate = string.Format("{0}%", discountRate);
			string timeLeft = string.Format("{0:00}:{1:00}", sp.Minutes, sp.Seconds);

			(discount.Find("Label_Msg")).GetComponent<UILabel>().text = disRate;
			(discount.Find("Label_Time")).GetComponent<UILabel>().text = timeLeft;
		}
	}

	/// <summary>
	/// Needs _itemGo to be set by SetObject or a confirm activation first.
	/// </summary>
	public void SetItemObject(Vector3 pos, Vector3 rot, Vector3 scale)
	{
		_itemGo.transform.localPosition = pos;
		_itemGo.transform.localEulerAngles = rot;
		_itemGo.transform.localScale = scale;
	}

	/// <summary>
	/// Does nothing when inactive. It keeps the result handler and custom data, because OnClick
	/// calls the handler after closing.
	/// </summary>
	public void Deactivate()
	{
		if (IsActive() == false) return;
		if (_itemGo != null) UnityEngine.Object.Destroy(_itemGo);
		_itemGo = null;
		_msg = null;
		_msgIndex = -1;
		_isActive = false;
		_autoDeactive = false;

		_pageUi.SetActive(false);
		_baseBox.SetActive(false);
		_buyConfirm.SetActive(false);
		_helpBox.SetActive(false);
		_basicConfirm.SetActive(false);
		_resultConfirm.SetActive(false);
	}

	/// <summary>
	/// Each handler is copied and cleared before the call, so it runs once, and a handler that
	/// opens a new box keeps its new handler. Deactivate runs before the handler, so a box the
	/// handler opens is not closed afterwards.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false) return;
		switch (uiObj.name)
		{
			case "Bn_MsgBox_01":
				// With auto-deactivate on and non-null data, the box stays open with its buttons
				// hidden. With null data, Deactivate clears _autoDeactive first, so the next check
				// fails.
				if (_customData01 == null || _autoDeactive == false)
					Deactivate();
				if (_autoDeactive == true)
					ButtonMgr(false);
				if (_resultHandler != null)
				{
					ResultHandler tempHandler = _resultHandler;
					_resultHandler = null;
					tempHandler(Button.Button01, _customData01, _customData02);
				}
				break;
			case "Bn_MsgBox_02":
				if (_customData02 == null || _autoDeactive == false)
					Deactivate();
				if (_autoDeactive == true)
					ButtonMgr(false);
				if (_resultHandler != null)
				{
					ResultHandler tempHandler = _resultHandler;
					_resultHandler = null;
					tempHandler(Button.Button02, _customData01, _customData02);
				}
				break;
			// Both close targets always close the box and report Close.
			case "Bn_MsgBox_Close":
			case "Bn_MsgBox_BlackBg":
				Deactivate();
				if (_resultHandler != null)
				{
					ResultHandler tempHandler = _resultHandler;
					_resultHandler = null;
					tempHandler(Button.Close, _customData01, _customData02);
				}
				break;
		}
	}
	/// <summary>
	/// Only the buy-confirm variant is handled by name; every other type hides the basic box's
	/// buttons and icon.
	/// </summary>
	void ButtonMgr(bool active)
	{
			Transform t = null;
			if (MsgBox == Type.Confirm)
				t = _buyConfirm.transform;
			else
				t = _baseBox.transform;

			(t.transform.Find("Bn_MsgBox_01")).gameObject.SetActive(active);
			(t.transform.Find("Bn_MsgBox_02")).gameObject.SetActive(active);
			(t.transform.Find("Icon")).gameObject.SetActive(active);
	}
}
