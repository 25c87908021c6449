/*
 * Shows every skin listed in the db_hero_skin table in a horizontal scroll list, with a preview of
 * the selected skin and buttons to equip or unequip it. The owning ThessiaPage calls Init once,
 * then Active and Deactive as its skin tab opens and closes, and forwards Update, clicks and
 * server events. Active builds a new scroll list with one cell per table row and selects the first
 * cell. Bn_Take and Bn_TakeOff clicks send a request. The matching output event then changes the
 * hero's _clothesIndex locally and redraws the selected cell and the preview buttons.
 * HeroSkinPreview keeps the state of the selected skin given through SetData and draws the name,
 * hero model and buttons from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Protocol;

public class HeroSkinPage
{
	private bool _isActive = false;
	public bool IsActive() { return _isActive; }

	// ui
	private float itemIntervalPixel = 0;
	/// <summary>
	/// Both sizes are read from the sample prefab in Init: the collider width is used as the item
	/// spacing, and this one is the slot sprite width. Both are passed to the scroll list in
	/// Active.
	/// </summary>
	private float spriteBgWidthPixel = 0;
	private Transform trsf_page = null;
	private GameObject go_scroll = null;
	private GameObject go_prefab = null;
	private GameObject go_scrollItem_parent = null;
	private ThessiaPage _thessiaPage = null;

	private HtHorScrollList htHorScroll = null;
	private HeroSkinPreview skinPreview = null;

	// data
	private List<HeroData.ClothesData> skinDataList = null;
	/// <summary>
	/// Index into both skinDataList and the scroll list cells; the two line up because InsertSkin
	/// uses the data index as the cell id. It starts at -1 for no selection.
	/// </summary>
	private int selectedIndex = -1;
		
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public HeroSkinPage()
	{
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Init(ThessiaPage thessiaPage, Transform _trsf_page)
	{
		_thessiaPage = thessiaPage;

		trsf_page = _trsf_page;
		// The page stays hidden until Active.
		trsf_page.gameObject.SetActive(false);
		go_scroll = trsf_page.Find("ScrollPanel/Scroll_View").gameObject;
		go_prefab = go_scroll.transform.Find("Sample").gameObject;
		// The sample item is hidden and only serves as the template that InsertSkin clones for
		// each cell.
		go_prefab.SetActive(false);
		go_scrollItem_parent = go_scroll.transform.Find("scroll_view_item_parent").gameObject;

		// The prefab must carry a BoxCollider and a Sprite_slot child with a UISprite, or Init
		// fails here.
		Vector2 size = go_prefab.GetComponent<BoxCollider>().size;
		itemIntervalPixel = size.x;
		spriteBgWidthPixel 
			= go_prefab.transform.Find("Sprite_slot").GetComponent<UISprite>().width;

		skinPreview = new HeroSkinPreview();
		skinPreview.Init(trsf_page.Find("SkinPreview"));
		
		#region Column

		skinDataList = new List<HeroData.ClothesData>();

		//Col * db_hero_skin

		Table table = TableData.GetTable("db_hero_skin");
		// One ClothesData is made per table row, in the order the rows are enumerated, and only
		// the personcode and skincode columns are read. Both columns must exist and hold integers
		// for Convert.ToInt32 to succeed.
		foreach (KeyValuePair<string, List<string>> row in table._rows)
		{
			List<string> strList = row.Value;

			HeroData.ClothesData data = new HeroData.ClothesData();

			int col_personCode = table._colNames.IndexOf("personcode");
			int col_skincode = table._colNames.IndexOf("skincode");

			data.personCode = Convert.ToInt32(strList[col_personCode]);
			data.skinCode = Convert.ToInt32(strList[col_skincode]);

			skinDataList.Add(data);
		}
	
		#endregion
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Uninit()
	{
		// skinDataList is created in Init, so Init must have run before Uninit.
		skinDataList.Clear();

		if (skinPreview != null)
			skinPreview.Uninit();
		skinPreview = null;

		if (htHorScroll != null)
			htHorScroll.Uninit();
		htHorScroll = null;

		_thessiaPage = null;
		go_scroll = null;
		go_prefab = null;
		go_scrollItem_parent = null;
		trsf_page = null;
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Active()
	{
		_isActive = true;
		// The owner's help button is hidden while the skin tab is shown; Deactive shows it again.
		_thessiaPage.ActBtnHelp(false);

		// A new scroll list is built on every activation and released in Deactive, so cells are
		// recreated each time the tab opens.
		htHorScroll = new HtHorScrollList();
		htHorScroll.Init(go_scroll, null, null, OnClickSkin, 
			itemIntervalPixel, spriteBgWidthPixel, -1, 0.2f, 6);
		
		// DrawScrollItem is also given to the scroll list, so cells it redraws use the same
		// drawing as InsertSkin.
		htHorScroll._activeScrollAttribute = DrawScrollItem;
		htHorScroll._reselectToDeselect = false;
		
		// Each row's index becomes its cell id, which DrawScrollItem parses back to find the row.
		for (int dataIndex = 0; dataIndex < skinDataList.Count; ++dataIndex)
		{
			InsertSkin(dataIndex, skinDataList[dataIndex]);
		}
		
		trsf_page.gameObject.SetActive(true);

		string speach = TableData.GetStr("db_npc", "thessia_heroskin", "text");
		_thessiaPage.SetSpeach(speach);

		// Selects the first skin and draws the preview; skinDataList[0] is read, so the table
		// needs at least one row.
		OnClickSkin(0);
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Deactive()
	{
		_isActive = false;

		// Because this is 0 rather than -1, the next Active's OnClickSkin(0) first clears cell 0's
		// highlight and then sets it again. On the very first Active it is still -1, so that reset
		// is skipped.
		selectedIndex = 0;
		if (htHorScroll != null)
			htHorScroll.Uninit();
		htHorScroll = null;

		// Clear destroys the preview model and zeroes the preview state; the preview object itself
		// stays for the next Active.
		if (skinPreview != null)
			skinPreview.Clear();

		trsf_page.gameObject.SetActive(false);
		_thessiaPage.ActBtnHelp(true);
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Update()
	{
		if (htHorScroll != null)
			htHorScroll.Update();
	}
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		// Returns true only for the two skin outputs while this page is active, so the owner can
		// tell the event was consumed.
		if (!IsActive()) return false;

		switch (gameEvent)
		{
		case Pj1.GameEvent.SkinEquipOutput:
			ReceiveSkinEquip();
			return true;
		case Pj1.GameEvent.SkinUnEquipOutput:
			ReceiveSkinUnEquip();
			return true;
		}

		return false;
	}
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void OnClick(GameObject uiObj)
	{
		// The names match the preview's take and take-off buttons found in HeroSkinPreview.Init.
		if (!_isActive) return;

		switch (uiObj.name)
		{
		case "Bn_Take":
			RequestSkinEquip();
			break;
		case "Bn_TakeOff":
			RequestSkinUnEquip();
			break;
		}
	}

    /** *********************************************************************
    public: <br><br>
    ***************************************************************************
	*/
	private void OnClickSkin(int index)
	{
		// reset 
		if (selectedIndex != -1)
		{
			// Removes the highlight from the previously selected cell, if that cell currently has
			// an object.
			HtHorScrollListItem cell = htHorScroll._uiHeroList[selectedIndex];
			if (cell._go != null)
				cell._go.transform.Find("Sprite_select").gameObject.SetActive(false);
		}

		// set 
		if (index != -1)
		{
			// With index -1 this block is skipped: the old highlight is cleared and the preview is
			// redrawn with its previous data.
			selectedIndex = index;

			HtHorScrollListItem cell = htHorScroll._uiHeroList[selectedIndex];
			cell._go.transform.Find("Sprite_select").gameObject.SetActive(true);
			
			HeroData.ClothesData skinData = skinDataList[index];
			HeroData.Hero hero 
				= GameData._heroData.GetHeroDataFromPersonCode((uint)skinData.personCode, true);
			bool isUsing = IsUse(skinData.personCode, skinData.skinCode);
			bool isHavingSkin = IsHave(skinData.personCode, skinData.skinCode);
				
			// If the player owns the hero, its own code is passed. Otherwise a code from
			// GetMinGrade for the person code is used, with isHavingHero false. For example, an
			// owned skin for an unowned hero makes DrawBtn show only the warning.
			if (hero != null)
			{
				skinPreview.SetData(isUsing, isHavingSkin, true, (int)hero._code, skinData.skinCode);
			}
			else
			{
				int heroCode = TableData.GetMinGrade("db_hero", skinData.personCode.ToString(), true);
				skinPreview.SetData(isUsing, isHavingSkin, false, heroCode, skinData.skinCode);
			}
		}

		// Draw rebuilds both the model and the buttons from the data just set.
		skinPreview.Draw();
	}
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	private void InsertSkin(int dataIndex, HeroData.ClothesData skinData)
	{
		// The cell id is the row index as a string, cloned from the sample under the item parent.
		HtHorScrollListItem uiData = htHorScroll.InsertItem(dataIndex.ToString(), 
			go_prefab, "Sprite_slot", null, false, 0, true, go_scrollItem_parent.transform);

		DrawScrollItem(uiData);
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	private void DrawScrollItem(HtHorScrollListItem cell)
	{
		// Parses the cell id back into the skinDataList index set by InsertSkin.
		int dataIndex = Convert.ToInt32(cell._id);
		HeroData.ClothesData skinData = skinDataList[dataIndex];

		// Cells without an object are skipped, so nothing in them is drawn.
		if (cell._go != null)
		{
			#region Find

			GameObject go_bn_having = cell._go.transform.Find("Having").gameObject;
			GameObject go_bn_using = cell._go.transform.Find("Using").gameObject;
			GameObject go_icon_havenot = cell._go.transform.Find("NotHave").gameObject;
			GameObject go_select = cell._go.transform.Find("Sprite_select").gameObject;
			bool isUsing = IsUse(skinData.personCode, skinData.skinCode);
			bool isHavingSkin = IsHave(skinData.personCode, skinData.skinCode);
			bool isSeleted = (selectedIndex == dataIndex);

			// Badges: Using when the owned hero wears this skin, Having when the skin is owned but
			// not worn, NotHave when it is not owned. For example, owned and worn shows Using
			// alone.
			go_bn_using.SetActive(isUsing);
			go_bn_having.SetActive(isHavingSkin && !isUsing);
			go_icon_havenot.SetActive(!isHavingSkin);
			go_select.SetActive(isSeleted);

			#endregion

			UITexture uiTap_heroThumb
				= cell._go.transform.Find("Sprite_Thumb").GetComponent<UITexture>();
			UILabel uiLabel_heroName
				= cell._go.transform.Find("Label_Name").GetComponent<UILabel>();

			Util.SetHeroSkinPicture(uiTap_heroThumb, skinData.skinCode, skinData.personCode, 
				UIDrawCall.Clipping.SoftClip);

			string key = TableData.MakeKey(skinData.personCode.ToString(), skinData.skinCode.ToString());
			uiLabel_heroName.text = TableData.GetStr("db_hero_skin", key, "text");

			// Scale is reset to one each time the cell is drawn.
			cell._go.transform.localScale = Vector3.one;
		}
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	private bool IsUse(int personCode, int skinCode)
	{
		bool isUsing = false;
		HeroData.Hero hero 
			= GameData._heroData.GetHeroDataFromPersonCode((uint)personCode, true);
		// A skin counts as in use only when the player owns the hero and the hero's _clothesIndex
		// equals the skin code; with no hero it is false.
		if (hero != null && hero._clothesIndex == skinCode)
			isUsing = true;

		return isUsing;
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	private bool IsHave(int personCode, int skinCode)
	{
		return GetHasSkinData(personCode, skinCode) != null;
	}

	/// <summary>
	/// Linear search of the player's owned clothes list; returns the first entry matching both
	/// codes, or null.
	/// </summary>
	private HeroData.ClothesData GetHasSkinData(int personCode, int skinCode)
	{
		for (int i = 0; i < GameData._heroData._clothesList.Count; ++i)
		{
			if (GameData._heroData._clothesList[i].personCode == personCode
				&& GameData._heroData._clothesList[i].skinCode == skinCode)
			{
				return GameData._heroData._clothesList[i];
			}
		}
		return null;
	}
	
	#region Send Get

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	private void RequestSkinEquip()
	{
		// No request is sent without a selection, or when the player does not own the hero for the
		// selected skin.
		if (selectedIndex < 0) return;

		HeroData.ClothesData skinData = skinDataList[selectedIndex];
		HeroData.Hero hero 
			= GameData._heroData.GetHeroDataFromPersonCode((uint)skinData.personCode, true);

		// error 
		if (hero != null)
		{
			// Local state changes only later, when the SkinEquipOutput event reaches
			// ReceiveSkinEquip.
			Pj1.RequestWww("hero_skin_equip",
				SkinEquip.MakeInput(hero._id, skinData.skinCode));
		}
	}

	private void ReceiveSkinEquip()
	{
		// The hero to update is found from the selection at the time the response arrives.
		HeroData.ClothesData skinData = skinDataList[selectedIndex];
		HeroData.Hero hero 
			= GameData._heroData.GetHeroDataFromPersonCode((uint)skinData.personCode, true);
		// Setting _clothesIndex locally makes IsUse below report the selected skin as in use.
		hero._clothesIndex = skinData.skinCode;

		bool isUsing = IsUse(skinData.personCode, skinData.skinCode);
		bool isHavingSkin = IsHave(skinData.personCode, skinData.skinCode);

		if (hero != null)
		{
			skinPreview.SetData(isUsing, isHavingSkin, true, (int)hero._code, skinData.skinCode);
		}
		else
		{
			int heroCode = TableData.GetMinGrade("db_hero", skinData.personCode.ToString(), true);
			skinPreview.SetData(isUsing, isHavingSkin, false, heroCode, skinData.skinCode);
		}

		// Only the selected cell and the preview buttons are redrawn, not the model; the Win
		// animation then plays on the existing model.
		DrawScrollItem(htHorScroll._uiHeroList[selectedIndex]);
		skinPreview.DrawBtn();
		skinPreview.PlayAni("Win");
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	private void RequestSkinUnEquip()
	{
		if (selectedIndex < 0) return;

		HeroData.ClothesData skinData = skinDataList[selectedIndex];
		HeroData.Hero hero 
			= GameData._heroData.GetHeroDataFromPersonCode((uint)skinData.personCode, true);

		// error 
		if (hero != null)
		{
			Pj1.RequestWww("hero_skin_unequip",
				SkinUnEquip.MakeInput(hero._id));
		}
	}

	private void ReceiveSkinUnEquip()
	{
		HeroData.ClothesData skinData = skinDataList[selectedIndex];
		HeroData.Hero hero 
			= GameData._heroData.GetHeroDataFromPersonCode((uint)skinData.personCode, true);
		// With _clothesIndex set to 0, IsUse reports false for the selected skin unless its skin
		// code is 0.
		hero._clothesIndex = 0;

		bool isUsing = IsUse(skinData.personCode, skinData.skinCode);
		bool isHavingSkin = IsHave(skinData.personCode, skinData.skinCode);

		if (hero != null)
		{
			skinPreview.SetData(isUsing, isHavingSkin, true, (int)hero._code, skinData.skinCode);
		}
		else
		{
			int heroCode = TableData.GetMinGrade("db_hero", skinData.personCode.ToString(), true);
			skinPreview.SetData(isUsing, isHavingSkin, false, heroCode, skinData.skinCode);
		}

		DrawScrollItem(htHorScroll._uiHeroList[selectedIndex]);
		// Unlike equipping, no animation is played here.
		skinPreview.DrawBtn();
	}
	
	#endregion
}

/// <summary>
/// Holds the state of one selected skin, given through SetData, and draws the name label, hero
/// model and buttons from it. Draw does both; DrawBtn alone refreshes only the buttons.
/// </summary>
public class HeroSkinPreview
{
	private Transform trsf_preview = null;
	private GameObject go_character_parent = null;
	private GameObject go_character_spotlight = null;
	private GameObject go_character = null;
	private GameObject go_warning = null;
	private GameObject go_btn_take = null;
	private GameObject go_btn_take_off = null;

	private SkeletonAnimation skeletonAni = null;
	private UILabel lbl_name = null;

	/// <summary>
	/// These five values are written only by SetData and reset by Clear; DrawPreview and DrawBtn
	/// read them.
	/// </summary>
	private bool isUsing = false;
	private bool isHavingSkin = false;
	private bool isHavingHero = false;
	private int heroCode = 0;
	private int skinCode = 0;
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public HeroSkinPreview()
	{
	}
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Init(Transform _trsf_preview)
	{
		trsf_preview = _trsf_preview;
		// The preview object is made active at Init and is not hidden by Clear.
		trsf_preview.gameObject.SetActive(true);
		go_character_parent = trsf_preview.Find("Hero/Hero/Character").gameObject;
		go_character_spotlight = trsf_preview.Find("Hero/Hero/Spotlight").gameObject;
		go_warning = trsf_preview.Find("Warning").gameObject;
		go_btn_take = trsf_preview.Find("Bn_Take").gameObject;
		go_btn_take_off = trsf_preview.Find("Bn_TakeOff").gameObject;

		lbl_name = trsf_preview.Find("Hero/Label_Name").GetComponent<UILabel>();
	}
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Uninit()
	{
		lbl_name = null;

		// Destroys the model if one exists before the references are dropped.
		if (go_character != null) 
			GameObject.Destroy(go_character);
		go_character = null;
		go_character_parent = null;
		go_warning = null;
		go_btn_take = null;
		go_btn_take_off = null;
		trsf_preview = null;
	}
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Clear()
	{
		heroCode = 0;
		skinCode = 0;
		isUsing = false;
		isHavingSkin = false;
		isHavingHero = false;
		
		if (go_character != null)
			GameObject.Destroy(go_character);
		go_character = null;
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void SetData(bool _isUsing, bool _isHavingSkin
		, bool _isHavingHero, int _heroCode, int _skinCode)
	{
		isUsing = _isUsing;
		isHavingSkin = _isHavingSkin;
		isHavingHero = _isHavingHero;
		heroCode = _heroCode;
		skinCode = _skinCode;
	}
	
	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void Draw()
	{
		DrawPreview();
		DrawBtn();
	}
	
	public void DrawPreview()
	{
		// name
		uint personCode = Util.GetHeroPersonCode((uint)heroCode);
		string key = TableData.MakeKey(personCode.ToString(), skinCode.ToString());
		string name = TableData.GetStr("db_hero_skin", key, "text");
		lbl_name.text = name;
		
		// The previous model is destroyed before a new one is made, so at most one model exists at
		// a time.
		if (go_character != null)
			GameObject.Destroy(go_character);

		// model
		go_character = Pj1._gameMgr.PopHeroModel(go_character_parent
			, heroCode.ToString(), skinCode, false, false, false, false);

		// The model and spotlight are put on layers offset from the preview's own layer: the model
		// by 2, the spotlight by 1.
		NGUITools.SetLayer(go_character, trsf_preview.gameObject.layer + 2);
		NGUITools.SetLayer(go_character_spotlight, trsf_preview.gameObject.layer + 1);

		// Kept so that PlayAni can animate the current model.
		skeletonAni = go_character.GetComponent<SkeletonAnimation>();
	}

	public void DrawBtn()
	{
		// Skin not owned: everything off. Skin owned but hero not owned: warning only. Both owned:
		// Take when the skin is not in use, TakeOff when it is.
		if (isHavingSkin)
		{
			if (isHavingHero)
			{
				go_warning.SetActive(false);
				go_btn_take.SetActive(isUsing == false);
				go_btn_take_off.SetActive(isUsing == true);
			}
			else
			{
				go_warning.SetActive(true);
				go_btn_take.SetActive(false);
				go_btn_take_off.SetActive(false);
			}
		}
		else
		{
			go_warning.SetActive(false);
			go_btn_take.SetActive(false);
			go_btn_take_off.SetActive(false);
		}
	}

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	public void PlayAni(string aniName)
	{
		if (skeletonAni != null)
		{
			// Passes Idle to Ani.Play along with the requested name; nothing happens when no model
			// has been drawn yet.
			Ani.Play(skeletonAni, aniName, "Idle");
		}
	}
}
