// using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
// using UI;
using UnityEngine;

/// <summary>
/// Shows one item's details inside a tooltip frame with up to four action buttons. Init builds the
/// view and makes it active, OnClick routes button presses to the caller's handlers, and Uninit
/// destroys the frame and the tooltip object.
/// </summary>
public class CommonItemInfo
{
	/// <summary>
	/// Callback for one action button. It receives the owning tooltip so the caller can act on it
	/// or close it.
	/// </summary>
	public delegate void OnClickHandler(CommonTooltip tooltipInfo = null);
	/// <summary>
	/// Handlers 1 to 4 pair by number with _btnGo1 to _btnGo4. OnClick matches the clicked object
	/// against those buttons to pick the handler.
	/// </summary>
	private CommonItemInfo.OnClickHandler _onClickHandler1;
	private CommonItemInfo.OnClickHandler _onClickHandler2;
	private CommonItemInfo.OnClickHandler _onClickHandler3;
	private CommonItemInfo.OnClickHandler _onClickHandler4;
	/// <summary>
	/// Set by Active and cleared by Deactive and Uninit. While false, OnClick ignores every click.
	/// </summary>
	private bool _isActive;
	private CommonTooltip _tooltip;
	private GameObject _tooltipGo;
	private GameObject _itemInfoGo;
	private GameObject _btnGo1;
	private GameObject _btnGo2;
	private GameObject _btnGo3;
	private GameObject _btnGo4;
	private ItemData.Item _itemData;
	/// <summary>
	/// Replaced by the instance that CommonItem.CreatedItem returns through its out parameter in
	/// Init.
	/// </summary>
	private CommonItem _commonItem = new CommonItem();
	/// <summary>
	/// tooltip must be non-null and its frame must contain children Bn_B1 to Bn_B4 and ItemSlot_0.
	/// Transform.Find returns null for a missing child, and the following .gameObject then throws.
	/// A null button name leaves that button hidden, and a null handler makes its button do nothing
	/// when pressed.
	/// </summary>
	public void Init(CommonTooltip tooltip, ItemData.Item itemData, string heroThumb = null, string btnName1 = null, string btnName2 = null, string btnName3 = null, string btnName4 = null, CommonItemInfo.OnClickHandler handler1 = null, CommonItemInfo.OnClickHandler handler2 = null, CommonItemInfo.OnClickHandler handler3 = null, CommonItemInfo.OnClickHandler handler4 = null)
	{
		this._tooltip = tooltip;
		this._tooltipGo = tooltip.GetTooltipGo();
		this._itemInfoGo = CommonUi.SetFrame(this._tooltipGo, CommonUi._iFrameItemInfoGo);
		// Points the tooltip's click callback at OnClick, so every click inside the tooltip
		// reaches this object.
		this._tooltip._onClickMethodHandler = new CommonTooltip.OnClickMethodHandler(this.OnClick);
		this._onClickHandler1 = handler1;
		this._onClickHandler2 = handler2;
		this._onClickHandler3 = handler3;
		this._onClickHandler4 = handler4;
		this._btnGo1 = this._itemInfoGo.transform.Find("Bn_B1").gameObject;
		this._btnGo2 = this._itemInfoGo.transform.Find("Bn_B2").gameObject;
		this._btnGo3 = this._itemInfoGo.transform.Find("Bn_B3").gameObject;
		this._btnGo4 = this._itemInfoGo.transform.Find("Bn_B4").gameObject;
		// All four buttons start hidden. ButtonManager then shows only the ones that were given a
		// name.
		this._btnGo1.SetActive(false);
		this._btnGo2.SetActive(false);
		this._btnGo3.SetActive(false);
		this._btnGo4.SetActive(false);
		// The list layout matches what PostCreateItemData reads: item at index 0, hero thumbnail
		// at 1, button names at 2 to 5.
		ArrayList arrayList = new ArrayList();
		arrayList.Add(itemData);
		arrayList.Add(heroThumb);
		arrayList.Add(btnName1);
		arrayList.Add(btnName2);
		arrayList.Add(btnName3);
		arrayList.Add(btnName4);
		CommonItem.CreatedItem(this._itemInfoGo.transform.Find("ItemSlot_0").gameObject, out this._commonItem, null);
		this._commonItem.DonSelete();
		this._itemData = itemData;
		// Order matters here. The slot must exist before ItemInfoView calls SetItem on it, and
		// Active runs last so the frame appears fully filled.
		this.ItemInfoView(this._itemData, heroThumb);
		this.ButtonManager(btnName1, btnName2, btnName3, btnName4);
		this.Active();
	}
	/// <summary>
	/// Expects the same six-entry layout that Init builds. Entries that are missing or of the wrong
	/// type become null through the "as" casts.
	/// </summary>
	private void PostCreateItemData(ArrayList arrayList)
	{
		this._commonItem.DonSelete();
		this._itemData = (arrayList[0] as ItemData.Item);
		this.ItemInfoView(arrayList[0] as ItemData.Item, arrayList[1] as string);
		this.ButtonManager(arrayList[2] as string, arrayList[3] as string, arrayList[4] as string, arrayList[5] as string);
	}
	/// <summary>
	/// Releases everything that Init set up and destroys both the item-info and tooltip
	/// GameObjects. Afterwards _commonItem is null, so a second call throws at _commonItem.Uninit,
	/// and Active or OnClick can no longer be used.
	/// </summary>
	public void Uninit()
	{
		this._isActive = false;
		this._onClickHandler1 = null;
		this._onClickHandler2 = null;
		this._onClickHandler3 = null;
		this._onClickHandler4 = null;
		this._btnGo1 = null;
		this._btnGo2 = null;
		this._btnGo3 = null;
		this._btnGo4 = null;
		this._itemData = null;
		this._commonItem.Uninit();
		this._commonItem = null;
		UnityEngine.Object.Destroy(this._itemInfoGo);
		this._itemInfoGo = null;
		UnityEngine.Object.Destroy(this._tooltipGo);
		this._tooltipGo = null;
		this._tooltip = null;
	}
	public bool IsActive()
	{
		return this._isActive;
	}
	public void Active()
	{
		this._isActive = true;
		this._tooltipGo.SetActive(true);
		this._itemInfoGo.SetActive(true);
	}
	public void Deactive()
	{
		this._isActive = false;
		this._tooltipGo.SetActive(false);
		this._itemInfoGo.SetActive(false);
	}
	public ItemData.Item GetItem()
	{
		return this._itemData;
	}
	/// <summary>
	/// A click on one of the four buttons runs its paired handler if one is set. A click on
	/// anything else calls Uninit on the tooltip.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if (!this.IsActive())
		{
			return;
		}
		if (uiObj == this._btnGo1)
		{
			if (this._onClickHandler1 != null)
			{
				this._onClickHandler1(this._tooltip);
			}
		}
		else if (uiObj == this._btnGo2)
		{
			if (this._onClickHandler2 != null)
			{
				this._onClickHandler2(this._tooltip);
			}
		}
		else if (uiObj == this._btnGo3)
		{
			if (this._onClickHandler3 != null)
			{
				this._onClickHandler3(this._tooltip);
			}
		}
		else if (uiObj == this._btnGo4)
		{
			if (this._onClickHandler4 != null)
			{
				this._onClickHandler4(this._tooltip);
			}
		}
		else if (this._tooltip != null)
		{
			this._tooltip.Uninit();
		}
	}
	/// <summary>
	/// Fills the labels, price, polish info and hero thumbnail from table lookups keyed by the
	/// item's _code. _heroId picks the thumbnail. A null item returns before anything changes.
	/// </summary>
	private void ItemInfoView(ItemData.Item itemData, string heroThumb = null)
	{
		if (itemData == null)
		{
			return;
		}
		// Each conditional yields the field's own value either way. A zero _heroId sends the
		// method to the branch that hides the thumbnail.
		uint code = (itemData._heroId != 0u) ? itemData._heroId : 0u;
		uint id = (itemData._code != 0u) ? itemData._code : 0u;
		int level = (itemData._level != 0) ? itemData._level : 0;
		// The slot icon is updated before the _itemInfoGo null check, so it changes even when the
		// frame is gone.
		this._commonItem.SetItem(id, false, level, 0);
		if (this._itemInfoGo == null)
		{
			return;
		}
		if (itemData != null)
		{
			// Upgrade values (main, sub and special) come from a key made of both code and level.
			// Base attributes use the code alone, so level changes only the values.
			string upgradeKey = TableData.MakeKey(id.ToString(), level.ToString(), null);
			string itemName = string.Empty;
			string itemType = string.Empty;
			string gradeName = string.Empty;
			string reqLevel = string.Empty;
			string mainType = string.Empty;
			string mainValue = string.Empty;
			string subText = string.Empty;
			string sub1Type = string.Empty;
			string sub1Value = string.Empty;
			string sub2Type = string.Empty;
			string sub2Value = string.Empty;
			string spcText = string.Empty;
			string spc1Type = string.Empty;
			string spc1Value = string.Empty;
			string spc2Type = string.Empty;
			itemName = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.name);
			itemType = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.type);
			gradeName = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.grade);
			gradeName = ItemUtil.GetItemGradeName(gradeName);
			reqLevel = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.reqLv);
			reqLevel = string.Format("Lv {0}", reqLevel);
			mainType = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.mType);
			mainType = ItemUtil.GetAtrbTypeName(mainType);
			mainValue = ItemUtil.GetStrValue(upgradeKey, ItemUtil.DbAtrbUpgrade.main);
			sub1Type = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.sb1Type);
			sub1Type = ItemUtil.GetAtrbTypeName(sub1Type);
			sub1Value = ItemUtil.GetStrValue(upgradeKey, ItemUtil.DbAtrbUpgrade.sb1);
			// A line is added only when the translated type is not "0". The first sub line starts
			// with a space and the second starts with a newline. For example, types ATK and DEF
			// with values 5 and 3 give " ATK +5\n DEF +3".
			if (sub1Type != "0")
			{
				subText = string.Format("{0} {1} +{2}", subText, sub1Type, sub1Value);
			}
			sub2Type = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.sb2Type);
			sub2Type = ItemUtil.GetAtrbTypeName(sub2Type);
			sub2Value = ItemUtil.GetStrValue(upgradeKey, ItemUtil.DbAtrbUpgrade.sb2);
			if (sub2Type != "0")
			{
				subText = string.Format("{0}\n {1} +{2}", subText, sub2Type, sub2Value);
			}
			// The special stats follow the same pattern as the sub stats and build spcText.
			spc1Type = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.sp1Type);
			spc1Type = ItemUtil.GetAtrbTypeName(spc1Type);
			spc1Value = ItemUtil.GetStrValue(upgradeKey, ItemUtil.DbAtrbUpgrade.sp1);
			if (spc1Type != "0")
			{
				spcText = string.Format("{0} {1} +{2}", spcText, spc1Type, spc1Value);
			}
			spc2Type = ItemUtil.GetStrValue(id.ToString(), ItemUtil.DbAtrbBase.sp2Type);
			spc2Type = ItemUtil.GetAtrbTypeName(spc2Type);
			string spc2Value = ItemUtil.GetStrValue(upgradeKey, ItemUtil.DbAtrbUpgrade.sp2);
			if (spc2Type != "0")
			{
				spcText = string.Format("{0}\n {1} +{2}", spcText, spc2Type, spc2Value);
			}
			this._itemInfoGo.transform.FindChild("Label_Name").GetComponent<UILabel>().text = ItemUtil.GetItemNameLevelColor(itemName, level, id);
			this._itemInfoGo.transform.FindChild("Label_MainType").GetComponent<UILabel>().text = mainType;
			this._itemInfoGo.transform.FindChild("Label_MainValue").GetComponent<UILabel>().text = mainValue;
			this._itemInfoGo.transform.FindChild("Label_Sub").GetComponent<UILabel>().text = subText;
			this._itemInfoGo.transform.FindChild("Label_Spc").GetComponent<UILabel>().text = spcText;
			this._itemInfoGo.transform.FindChild("Label_Grade").GetComponent<UILabel>().text = gradeName;
			int sType = ItemUtil.GetIntValue(id.ToString(), ItemUtil.DbAtrbBase.sType);
			// If Label_Type has an HtUILabelText component, only its text id is set from the
			// numeric sType. Otherwise a plain UILabel must exist and gets the subtype name
			// directly.
			if (this._itemInfoGo.transform.FindChild("Label_Type").GetComponent<HtUILabelText>() != null)
			{
				this._itemInfoGo.transform.FindChild("Label_Type").GetComponent<HtUILabelText>()._uiTextId = ItemUtil.GetItemSubTypeNameDbTextUiId(sType);
			}
			else
			{
				Util.Assert(this._itemInfoGo.transform.FindChild("Label_Type").GetComponent<UILabel>() != null, string.Empty);
				this._itemInfoGo.transform.FindChild("Label_Type").GetComponent<UILabel>().text = ItemUtil.GetItemSubTypeName(id.ToString());
			}
			this._itemInfoGo.transform.FindChild("Label_ReqLevel").GetComponent<UILabel>().text = reqLevel;
			// Convert.ToInt32 throws a FormatException when the table's type value is not an
			// integer string.
			long itemTypeValue = Convert.ToInt32(itemType);
			int reqLv = ItemUtil.GetIntValue(id.ToString(), ItemUtil.DbAtrbBase.reqLv);
			int grade = ItemUtil.GetIntValue(id.ToString(), ItemUtil.DbAtrbBase.grade);
			// The price is computed from the required level and grade, not from the item's current
			// level. It is cast to int and passed through Util.GetComma before display.
			string price = Util.GetComma((int)HtCore.EvalItemPrice(reqLv, grade));
			this._itemInfoGo.transform.Find("Label_Price").GetComponent<UILabel>().text = price;
			// Polish info is drawn only if the frame has a Polishing child. When
			// GameData.GetEqItemData finds the item's _id, the id is passed. Otherwise the item's
			// own GetPolish value is used.
			if (this._itemInfoGo.transform.Find("Polishing") != null)
			{
				if (GameData.GetEqItemData(this._itemData._id) != null)
				{
					UiUtil.SetPolishInfo(this._itemInfoGo.transform.Find("Polishing").gameObject, this._itemData._id);
				}
				else
				{
					UiUtil.SetPolishInfo(this._itemInfoGo.transform.Find("Polishing").gameObject, this._itemData.GetPolish());
				}
			}
		}
		// The grade-name color tints both the grade label and the type label, and each is skipped
		// if its child is missing.
		Color itemGradeNameColor = ItemUtil.GetItemGradeNameColor(id, level);
		if (this._itemInfoGo.transform.FindChild("Label_Grade") != null)
		{
			this._itemInfoGo.transform.FindChild("Label_Grade").GetComponent<UILabel>().color = itemGradeNameColor;
		}
		if (this._itemInfoGo.transform.FindChild("Label_Type") != null)
		{
			this._itemInfoGo.transform.FindChild("Label_Type").GetComponent<UILabel>().color = itemGradeNameColor;
		}
		// The thumbnail, its background, the used label and its background are shown together only
		// when _heroId is nonzero and GameData knows that hero. Otherwise all four are hidden.
		if (code != 0u)
		{
			HeroData.Hero heroData = GameData._heroData.GetHeroData(code);
			if (heroData != null)
			{
				// The thumbnail sprite name is "thumb" followed by the hero's three-figure person
				// code string. The hero's clothes index is passed along to choose the skin.
				string threeFiguresHeroPersonCodeStr = Util.GetThreeFiguresHeroPersonCodeStr(heroData._code);
				string spriteName = string.Format("thumb{0}", threeFiguresHeroPersonCodeStr);
				Util.SetHeroThumb(this._itemInfoGo.transform.Find("Sprite_Thumb").GetComponent<UITexture>(), spriteName, heroData._clothesIndex, UIDrawCall.Clipping.AlphaClip);
				this._itemInfoGo.transform.Find("Sprite_Thumb").gameObject.SetActive(true);
				this._itemInfoGo.transform.Find("Sprite_Thumb_Bg").gameObject.SetActive(true);
				this._itemInfoGo.transform.Find("Label_Used").gameObject.SetActive(true);
				this._itemInfoGo.transform.Find("Sprite_Used_Bg").gameObject.SetActive(true);
			}
			else
			{
				this._itemInfoGo.transform.Find("Sprite_Thumb").gameObject.SetActive(false);
				this._itemInfoGo.transform.Find("Sprite_Thumb_Bg").gameObject.SetActive(false);
				this._itemInfoGo.transform.Find("Label_Used").gameObject.SetActive(false);
				this._itemInfoGo.transform.Find("Sprite_Used_Bg").gameObject.SetActive(false);
			}
		}
		else
		{
			this._itemInfoGo.transform.Find("Sprite_Thumb").gameObject.SetActive(false);
			this._itemInfoGo.transform.Find("Sprite_Thumb_Bg").gameObject.SetActive(false);
			this._itemInfoGo.transform.Find("Label_Used").gameObject.SetActive(false);
			this._itemInfoGo.transform.Find("Sprite_Used_Bg").gameObject.SetActive(false);
		}
	}
	private void ButtonManager2(string[] btnName)
	{
	}
	/// <summary>
	/// Final visibility depends only on which names are non-null. The visible buttons are lined up
	/// around x = 0 in the order 1, 2, 3, 4.
	/// </summary>
	private void ButtonManager(string btnName1 = null, string btnName2 = null, string btnName3 = null, string btnName4 = null)
	{
		if (btnName1 == null && btnName2 == null && btnName3 == null && btnName4 == null)
		{
			this._btnGo1.transform.Find("Label").GetComponent<UILabel>().text = "확인";
			this._btnGo1.SetActive(true);
		}
		List<GameObject> list = new List<GameObject>();
		if (btnName1 != null)
		{
			list.Add(this._btnGo1);
		}
		if (btnName2 != null)
		{
			list.Add(this._btnGo2);
		}
		if (btnName3 != null)
		{
			list.Add(this._btnGo3);
		}
		if (btnName4 != null)
		{
			list.Add(this._btnGo4);
		}
		if (list.Count > 0)
		{
			// All buttons are spaced by the first button's Background sprite width plus a 50-unit
			// gap, so they are assumed to share one width.
			this.SortCenterHorizontal(list, this._btnGo1.transform.Find("Background").GetComponent<UISprite>().width, 50f);
		}
		if (btnName1 != null)
		{
			this._btnGo1.transform.Find("Label").GetComponent<UILabel>().text = btnName1;
		}
		if (btnName2 != null)
		{
			this._btnGo2.transform.Find("Label").GetComponent<UILabel>().text = btnName2;
		}
		if (btnName3 != null)
		{
			this._btnGo3.transform.Find("Label").GetComponent<UILabel>().text = btnName3;
		}
		if (btnName4 != null)
		{
			this._btnGo4.transform.Find("Label").GetComponent<UILabel>().text = btnName4;
		}
		this._btnGo1.SetActive(btnName1 != null);
		this._btnGo2.SetActive(btnName2 != null);
		this._btnGo3.SetActive(btnName3 != null);
		this._btnGo4.SetActive(btnName4 != null);
	}
	/// <summary>
	/// Sets each object's local x so the row is centered on 0 and neighbours sit width + gap apart.
	/// Only x changes, while y and z keep their values.
	/// </summary>
	private void SortCenterHorizontal(List<GameObject> objects, float width, float gap = 0f)
	{
		// With an odd count the middle object sits at 0. For example, 3 objects with width 100 and
		// gap 50 land at -150, 0 and 150.
		int half = objects.Count / 2;
		for (int i = 0; i < objects.Count; i++)
		{
			Vector3 localPosition = objects[i].transform.localPosition;
			// With an even count there is no middle object, so each position shifts half a step
			// away from 0. For 2 objects with step 150: i=0 has indexShift 1, so offset 0 and x =
			// -75. i=1 has offset 0 and x = +75. For 4 objects the positions are -225, -75, 75 and
			// 225.
			if (objects.Count % 2 == 0)
			{
				int indexShift = 0;
				float halfStep = (width + gap) / 2f;
				if (i < half)
				{
					indexShift = 1;
					halfStep *= -1f;
				}
				float offset = (float)(i - half + indexShift) * (width + gap);
				localPosition.x = offset + halfStep;
			}
			else
			{
				localPosition.x = (float)(i - half) * (width + gap);
			}
			objects[i].transform.localPosition = localPosition;
		}
	}
}
/// <summary>
/// Shows a hero picture card inside a tooltip with stats, story, skill buttons and grade stepping.
/// It also registers with the game manager for events until Uninit is called.
/// </summary>
public class CommonPictureInfo
{
	/// <summary>
	/// One grade marker cloned from a sample object. The root starts visible, while its arrow,
	/// current-grade highlight and grade sprite start hidden.
	/// </summary>
	private class Grade
	{
		public GameObject go;
		public GameObject arrow;
		public GameObject select;
		public GameObject grade;
		/// <summary>
		/// The hero code shown when this marker is clicked. OtherGradeInfoView reads it.
		/// </summary>
		public string code = string.Empty;
		public Grade(GameObject sampleGo)
		{
			this.go = Util.CreateGameObject(sampleGo, null, true);
			this.arrow = this.go.transform.Find("Sprite_Arrow").gameObject;
			this.select = this.go.transform.Find("Sprite_CurGrade").gameObject;
			this.grade = this.go.transform.Find("Sprite_Grade").gameObject;
			this.go.SetActive(true);
			this.arrow.SetActive(false);
			this.select.SetActive(false);
			this.grade.SetActive(false);
		}
	}
	private bool _isActive;
	private CommonTooltip _tooltip;
	private GameObject _pictureInfoGo;
	private GameObject _popupCallGo;
	private GameObject _heroModelGo;
	private GameObject _popupSkillInfo;
	private XmlNode _heroNode;
	private PictureData.HeroPic _heroPic;
	/// <summary>
	/// The hero code currently on display. NextGrade and PreviousGrade change it by one integer
	/// step.
	/// </summary>
	private string _heroCode = string.Empty;
	private SkeletonAnimation _heroCallAni;
	private float deltaTime;
	private bool _isCall;
	/// <summary>
	/// Filled by PictureInfoView and read by SkillView and SkillInfoView. It is cleared only in
	/// Uninit.
	/// </summary>
	private List<SkillData> _skillDataList = new List<SkillData>();
	private List<CommonPictureInfo.Grade> _gradeInfoList = new List<CommonPictureInfo.Grade>();
	/// <summary>
	/// Maps a clicked grade sprite object to its marker. OtherGradeInfoView looks up the clicked
	/// object here, and that lookup throws if the object is not a key.
	/// </summary>
	private Dictionary<GameObject, CommonPictureInfo.Grade> _btnGradeHeroCodeDic = new Dictionary<GameObject, CommonPictureInfo.Grade>();
	/// <summary>
	/// If heroNode is given, its "code" attribute is the starting hero code. Otherwise heroPic.code
	/// is used, and heroPic must then be non-null. Grade stepping is still bounded by heroPic.code.
	/// </summary>
	public void Init(CommonTooltip tooltip, XmlNode heroNode, PictureData.HeroPic heroPic)
	{
		this._tooltip = tooltip;
		this._pictureInfoGo = CommonUi.SetFrame(this._tooltip.GetTooltipGo(), CommonUi._iFramePictureInfoGo);
		this._popupSkillInfo = this._pictureInfoGo.transform.Find("SkillInfo").gameObject;
		// The skill popup is moved one layer above the frame. The hero model is moved the same way
		// in PictureInfoView.
		NGUITools.SetLayer(this._popupSkillInfo, this._pictureInfoGo.layer + 1);
		this._heroNode = heroNode;
		if (heroNode != null)
		{
			this._heroCode = heroNode.Attributes["code"].Value;
		}
		else
		{
			this._heroCode = heroPic.code;
		}
		this._heroPic = heroPic;
		// PictureInfoView must run before SkillView, because it fills _skillDataList, which
		// SkillView reads.
		this.PictureInfoView(this._heroCode);
		this.DescView(this._heroCode);
		this.SkillView();
		this.Active();
		this._tooltip._onClickMethodHandler = new CommonTooltip.OnClickMethodHandler(this.OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
	}
	/// <summary>
	/// Same as the other Init, but it builds a HeroPic from just a code string with id "0".
	/// </summary>
	public void Init(CommonTooltip tooltip, XmlNode heroNode, string heropicCode)
	{
		this._tooltip = tooltip;
		this._pictureInfoGo = CommonUi.SetFrame(this._tooltip.GetTooltipGo(), CommonUi._iFramePictureInfoGo);
		this._popupSkillInfo = this._pictureInfoGo.transform.Find("SkillInfo").gameObject;
		NGUITools.SetLayer(this._popupSkillInfo, this._pictureInfoGo.layer + 1);
		PictureData.HeroPic heroPic = new PictureData.HeroPic();
		heroPic.code = heropicCode;
		heroPic.id = "0";
		this._heroNode = heroNode;
		if (heroNode != null)
		{
			this._heroCode = heroNode.Attributes["code"].Value;
		}
		else
		{
			this._heroCode = heroPic.code;
		}
		this._heroPic = heroPic;
		this.PictureInfoView(this._heroCode);
		this.DescView(this._heroCode);
		this.SkillView();
		this.Active();
		this._tooltip._onClickMethodHandler = new CommonTooltip.OnClickMethodHandler(this.OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
	}
	public void Uninit()
	{
		// Unregistering comes first, so OnGameEvent is no longer called while the fields are being
		// cleared. Grade clones, the hero model and the frame are destroyed.
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		this._isActive = false;
		this._popupSkillInfo = null;
		this._tooltip = null;
		this._heroNode = null;
		this._heroCode = null;
		this._heroPic = null;
		this._heroCallAni = null;
		foreach (CommonPictureInfo.Grade gradeInfo in this._gradeInfoList)
		{
			UnityEngine.Object.Destroy(gradeInfo.go);
		}
		this._gradeInfoList.Clear();
		this._skillDataList.Clear();
		this._btnGradeHeroCodeDic.Clear();
		this._popupCallGo = null;
		UnityEngine.Object.Destroy(this._heroModelGo);
		this._heroModelGo = null;
		UnityEngine.Object.Destroy(this._pictureInfoGo);
		this._pictureInfoGo = null;
	}
	public bool IsActive()
	{
		return this._isActive;
	}
	public void Active()
	{
		this._isActive = true;
		this._pictureInfoGo.SetActive(true);
	}
	/// <summary>
	/// Also resets deltaTime and _isCall. Active does not touch them, so they stay at these reset
	/// values when the card is shown again.
	/// </summary>
	public void Deactive()
	{
		this._isActive = false;
		this.deltaTime = 0f;
		this._isCall = false;
		this._pictureInfoGo.SetActive(false);
	}
	/// <summary>
	/// Claims the animation-time and hero-picture-use events by returning true without doing
	/// anything else. Every other event returns false.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch (gameEvent)
		{
		case Pj1.GameEvent.AnimationTimeSecPass:
			return true;
		case Pj1.GameEvent.HeroPicUseOutput:
			return true;
		default:
			return false;
		}
	}
	public void OnClick(GameObject uiObj)
	{
		if (!this.IsActive())
		{
			return;
		}
		// While the skill popup is showing, any click is used only to call ShowSkillInfo with code
		// 0 and icon "0", and no button action runs.
		if (this._popupSkillInfo.activeInHierarchy)
		{
			this.ShowSkillInfo(0u, "0");
			return;
		}
		string name = uiObj.name;
		if (name != null)
		{
			if (name == "Bn_Skill_1")
			{
				this.SkillInfoView(0);
				return;
			}
			if (name == "Bn_Skill_2")
			{
				this.SkillInfoView(1);
				return;
			}
			if (name == "Sprite_Grade")
			{
				this.OtherGradeInfoView(uiObj);
				return;
			}
			if (name == "Bn_Next")
			{
				this.NextGrade();
				return;
			}
			if (name == "Bn_Previous")
			{
				this.PreviousGrade();
				return;
			}
		}
	}
	/// <summary>
	/// Hides the current-grade highlight on every marker, highlights the clicked one, and redraws
	/// the card for that marker's hero code.
	/// </summary>
	private void OtherGradeInfoView(GameObject uiObj)
	{
		foreach (KeyValuePair<GameObject, CommonPictureInfo.Grade> pair in this._btnGradeHeroCodeDic)
		{
			pair.Value.select.SetActive(false);
		}
		string heroCode = this._btnGradeHeroCodeDic[uiObj].code;
		this._btnGradeHeroCodeDic[uiObj].select.SetActive(true);
		this.PictureInfoView(heroCode);
	}
	/// <summary>
	/// Table lookups use heroCode, but skills are read at the minimum grade of _heroCode. The hero
	/// model is created only on the first call, so grade changes update labels and sprites but keep
	/// the same model.
	/// </summary>
	private void PictureInfoView(string heroCode)
	{
		string code = heroCode;
		string key = TableData.MakeKey(code, null, null);
		string heroName = TableData.GetStr("db_hero", key, "name");
		string heroClass = TableData.GetStr("db_hero", key, "class");
		string armType = TableData.GetStr("db_hero", key, "arm_type");
		string threeFiguresHeroPersonCodeStr = Util.GetThreeFiguresHeroPersonCodeStr(code, false);
		string spriteName = string.Format("thumb{0}", threeFiguresHeroPersonCodeStr);
		string heroGradeSpriteName = Util.GetHeroGradeSpriteName(code);
		// Convert.ToInt32 throws if the table's class value is not an integer string.
		string heroClassName = Util.GetHeroClassName(Convert.ToInt32(heroClass));
		string heroClassSpriteName = Util.GetHeroClassSpriteName(Convert.ToInt32(heroClass));
		string weaponArmType = ItemUtil.GetWeaponArmType(armType);
		string statStr = TableData.GetStr("db_hero", key, "str");
		string statSpd = TableData.GetStr("db_hero", key, "spd");
		string statSpr = TableData.GetStr("db_hero", key, "spr");
		string statInt = TableData.GetStr("db_hero", key, "int");
		string statVit = TableData.GetStr("db_hero", key, "vit");
		string potential = TableData.GetStr("db_hero", key, "potential");
		string[] skillKeys = new string[]
		{
			"l_skill",
			"u_skill",
			"m_skill"
		};
		string[] skillIconKeys = new string[]
		{
			"l_skillicon",
			"u_skillicon",
			"m_skillicon"
		};
		for (int i = 0; i < skillKeys.Length; i++)
		{
			// Skill columns come from the lowest-grade row of the hero, so every grade shows the
			// same skills.
			int minGrade = TableData.GetMinGrade("db_hero", this._heroCode, false);
			string minGradeCode = minGrade.ToString();
			string skillId = TableData.GetStr("db_hero", minGradeCode, skillKeys[i]);
			string skillIcon = TableData.GetStr("db_hero", minGradeCode, skillIconKeys[i]);
			// A skill is skipped when its id is null, empty or "0". The column it came from
			// decides its type: leader, ultimate or magic.
			if (skillId != null && skillId != "0" && skillId != string.Empty)
			{
				SkillData skillData = new SkillData();
				skillData._id = Convert.ToUInt32(skillId);
				skillData._iconId = skillIcon;
				if (skillKeys[i] == "l_skill")
				{
					skillData._type = "leader";
				}
				else if (skillKeys[i] == "u_skill")
				{
					skillData._type = "ultimate";
				}
				else if (skillKeys[i] == "m_skill")
				{
					skillData._type = "magic";
				}
				else
				{
					Util.Assert(false, string.Empty);
				}
				this._skillDataList.Add(skillData);
			}
		}
		this._pictureInfoGo.transform.Find("HeroInfo/Label_Name").GetComponent<UILabel>().text = heroName;
		this._pictureInfoGo.transform.Find("HeroInfo/Sprite_Grade").GetComponent<UISprite>().spriteName = heroGradeSpriteName;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_Class").GetComponent<UILabel>().text = heroClassName;
		this._pictureInfoGo.transform.Find("HeroInfo/Sprite_Class").GetComponent<UISprite>().spriteName = heroClassSpriteName;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_Type").GetComponent<UILabel>().text = weaponArmType;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_Poten").GetComponent<UILabel>().text = potential;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_stat_str").GetComponent<UILabel>().text = statStr;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_stat_spd").GetComponent<UILabel>().text = statSpd;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_stat_spr").GetComponent<UILabel>().text = statSpr;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_stat_int").GetComponent<UILabel>().text = statInt;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_stat_vit").GetComponent<UILabel>().text = statVit;
		// The model is placed at hero_sample's world position with its local scale. It plays the
		// "Picture" animation and goes on the layer above the frame so it draws over it.
		if (this._heroModelGo == null)
		{
			GameObject sampleGo = this._pictureInfoGo.transform.Find("hero_sample").gameObject;
			GameObject heroModelGo = Pj1._gameMgr.PopHeroModel(this._pictureInfoGo, code, 0, false, false, false, false);
			heroModelGo.name = string.Format("hero_{0}", code);
			heroModelGo.transform.position = sampleGo.transform.position;
			heroModelGo.transform.localScale = sampleGo.transform.localScale;
			heroModelGo.SetActive(true);
			Ani.Play(heroModelGo.GetComponent<SkeletonAnimation>(), "Picture", null, null);
			this._heroModelGo = heroModelGo;
			NGUITools.SetLayer(this._heroModelGo, this._pictureInfoGo.layer + 1);
		}
		this.GradeIconView(heroCode);
	}
	private void GradeIconView(string curHeroCode = null)
	{
		string spriteName = Util.GetHeroGradeSpriteName(curHeroCode);
		this._pictureInfoGo.transform.Find("Grade/Sprite_Grade").GetComponent<UISprite>().spriteName = spriteName;
	}
	/// <summary>
	/// Steps the grade up by one and redraws, stopping at the maximum grade for _heroPic.code. For
	/// example, with a maximum of 1003 and _heroCode "1002", it becomes "1003", and a further call
	/// does nothing.
	/// </summary>
	private void NextGrade()
	{
		int maxGrade = TableData.GetMaxGrade("db_hero", this._heroPic.code);
		int heroCodeValue = Convert.ToInt32(this._heroCode);
		if (heroCodeValue < maxGrade)
		{
			heroCodeValue++;
			this._heroCode = heroCodeValue.ToString();
			this.PictureInfoView(this._heroCode);
		}
	}
	/// <summary>
	/// Mirror of NextGrade. It steps down by one and stops at the minimum grade for _heroPic.code.
	/// </summary>
	private void PreviousGrade()
	{
		int minGrade = TableData.GetMinGrade("db_hero", this._heroPic.code, false);
		int heroCodeValue = Convert.ToInt32(this._heroCode);
		if (heroCodeValue > minGrade)
		{
			heroCodeValue--;
			this._heroCode = heroCodeValue.ToString();
			this.PictureInfoView(this._heroCode);
		}
	}
	/// <summary>
	/// Button 1 shows the first magic or ultimate skill in list order. Button 2 shows the first
	/// leader skill. Each entry checked before a match clears the icon and label, and an empty list
	/// leaves both untouched.
	/// </summary>
	private void SkillView()
	{
		for (int i = 0; i < 2; i++)
		{
			string buttonName = string.Format("Bn_Skill_{0}", i + 1);
			UITexture icon = this._pictureInfoGo.transform.Find(string.Format("{0}/Sprite_Icon", buttonName)).GetComponent<UITexture>();
			UILabel label = this._pictureInfoGo.transform.Find(string.Format("{0}/Label", buttonName)).GetComponent<UILabel>();
			// For example, with the list [leader, ultimate], button 1 clears on the leader entry
			// and then shows "U". Button 2 shows "L" at once.
			for (int j = 0; j < this._skillDataList.Count; j++)
			{
				string type = this._skillDataList[j]._type;
				if (i == 0)
				{
					if (type == "magic")
					{
						Util.SetSkillIcon(icon, this._skillDataList[j]._iconId);
						label.text = "M";
						break;
					}
					if (type == "ultimate")
					{
						Util.SetSkillIcon(icon, this._skillDataList[j]._iconId);
						label.text = "U";
						break;
					}
					Util.ClearSkillIcon(icon);
					label.text = string.Empty;
				}
				else
				{
					if (type == "leader")
					{
						Util.SetSkillIcon(icon, this._skillDataList[j]._iconId);
						label.text = "L";
						break;
					}
					Util.ClearSkillIcon(icon);
					label.text = string.Empty;
				}
			}
		}
	}
	/// <summary>
	/// index is 0 for Bn_Skill_1 and 1 for Bn_Skill_2. The guards check the entry at that position,
	/// but the skill shown is found by type. Index 1 picks the first leader skill and index 0 picks
	/// the first non-leader skill.
	/// </summary>
	private void SkillInfoView(int index)
	{
		if (index >= this._skillDataList.Count)
		{
			return;
		}
		if (this._skillDataList[index]._id == 0u)
		{
			return;
		}
		// If no entry of the wanted type exists, code 0 and an empty icon are passed on.
		uint skillCode = 0u;
		string skillicon = string.Empty;
		for (int i = 0; i < this._skillDataList.Count; i++)
		{
			if (index == 1)
			{
				if (this._skillDataList[i]._type == "leader" || this._skillDataList[i]._type == "l_skill")
				{
					skillCode = this._skillDataList[i]._id;
					skillicon = this._skillDataList[i]._iconId;
					break;
				}
			}
			else if (this._skillDataList[i]._type != "leader" && this._skillDataList[i]._type != "l_skill")
			{
				skillCode = this._skillDataList[i]._id;
				skillicon = this._skillDataList[i]._iconId;
				break;
			}
		}
		this.ShowSkillInfo(skillCode, skillicon);
	}
	private void ShowSkillInfo(uint skillCode, string skillicon)
	{
		GameObject skillInfoGo = this._pictureInfoGo.transform.Find("SkillInfo").gameObject;
		UiUtil.SetSkillInfo(skillInfoGo, skillCode, skillicon);
	}
	/// <summary>
	/// The story is keyed by the hero's person code in db_loading, not by the grade code, so all
	/// grades of one hero share the same title and text.
	/// </summary>
	private void DescView(string heroCode)
	{
		uint heroPersonCode = Util.GetHeroPersonCode(heroCode);
		string storyTitle = TableData.GetStr("db_loading", heroPersonCode.ToString(), "title");
		string storyText = TableData.GetStr("db_loading", heroPersonCode.ToString(), "text");
		this._pictureInfoGo.transform.Find("HeroInfo/Label_Story_Title").GetComponent<UILabel>().text = storyTitle;
		this._pictureInfoGo.transform.Find("HeroInfo/Label_Story").GetComponent<UILabel>().text = storyText;
	}
}
