/*
 * Runs the screen where the player prepares an adventure by choosing a team, up to three cards and
 * a marker. Init builds the page and both popups and registers OnClick, and Uninit undoes that.
 * Active shows the page and restores the last team index and saved cards from OptionConfig.
 * OnClick routes button presses to team paging, card and marker popups, unit editing or starting,
 * and the popups call back into CardSelect and MarkerSelect. AdventureStart saves the choices,
 * fills the dungeon card deck, activates the marker and reports through the handler that Active
 * stored; _curUnitIndex, _selectedCardList and _markerCode carry the choices between these steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdventurePrepare
{
	public AdventurePrepare()
		: base()
	{
	}


	public delegate void DeactiveHandler(bool isOk, uint teamId, int selectedDgLevel);


	public bool IsStart
	{
		get
		{
			return this._isStart;
		}
		set
		{
			this._isStart = value;
			// The top camp UI's OnClickEvent is the inverse of IsStart, so it is false while a
			// start sequence is running.
			CommonUi._topUiOfCampPage.OnClickEvent = (this._isStart ? false : true);
		}
	}


	public void Init()
	{
		this._pageGo = Util.AddUiPage((int)GameMenu.EPage.AdventurePrepare, "UiPage/UI_adventure_prepare", true, true, true, true);
		this._pageGo.SetActive(false);
		this._popupCardScroll = new PopupCardScroll();
		this._popupCardScroll.Init(new PopupCardScroll.OnClickHandler(this.CardSelect));
		this._popupMarkerScroll = new PopupMarkerScroll();
		this._popupMarkerScroll.Init(new PopupMarkerScroll.OnClickHandler(this.MarkerSelect));
		this._costAni = this._pageGo.transform.Find("Anchor/Frame/CostAni").GetComponent<AnimatorPlayer>();
		// {0:00} pads the number to two digits, so this loads BattleBg/BattleBg_01_1.
		this._map = ResourcesBundle.Load(string.Format("BattleBg/BattleBg_{0:00}_1", 1));
		if (this._map == null) this._map = ResourcesBundle.Load(string.Format("BattleBg/BattleBg_{0:00}_1", (int)1));
		// OnClick receives UI button presses from here on until Uninit unregisters it.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(this.OnClick));
	}


	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		this._popupMarkerScroll.Uninit();
		this._popupMarkerScroll = null;
		this._popupCardScroll.Uninit();
		this._popupCardScroll = null;
		UnityEngine.Object.Destroy(this._mapGo);
		this._mapGo = null;
		this._map = null;
		foreach (GameObject heroGo in this._heroGoList)
		{
			UnityEngine.Object.Destroy(heroGo);
		}
		this._heroGoList.Clear();
		this._markerCodeList.Clear();
		this._team = null;
		UnityEngine.Object.Destroy(this._pageGo);
		this._pageGo = null;
	}


	public bool IsActive()
	{
		return this._isActive;
	}


	/// <summary>
	/// icon replaces the start button and cost animation sprites; count 0 shows the temple button
	/// instead of Bn_Start, -1 leaves the count labels as they are, and any other value is written
	/// to both labels through Util.GetComma.
	/// </summary>
	public void Active(AdventurePrepare.DeactiveHandler deactiveHandler, string icon = null, int count = -1)
	{
		// Clears a start left over from a previous visit, which also turns the top UI's
		// OnClickEvent back on.
		this.IsStart = false;
		this._deactiveHandler = deactiveHandler;
		this._costAni.gameObject.SetActive(false);
		if (icon != null) {
			this._pageGo.transform.FindChild("Anchor/Frame/Bn_Start/Sprite").GetComponent<UISprite>().spriteName = icon;
			this._costAni.gameObject.transform.FindChild("Sprite_Food").GetComponent<UISprite>().spriteName = icon;
		}
		if (count == 0)
		{
			this._pageGo.transform.FindChild("Anchor/Frame/Bn_Start").gameObject.SetActive(false);
			this._pageGo.transform.FindChild("Anchor/Frame/Bn_Start_Temple").gameObject.SetActive(true);
		}
		else
		{
			this._pageGo.transform.FindChild("Anchor/Frame/Bn_Start").gameObject.SetActive(true);
			this._pageGo.transform.FindChild("Anchor/Frame/Bn_Start_Temple").gameObject.SetActive(false);
			if (count != -1) {
				this._uiCountLabel = this._pageGo.transform.FindChild("Anchor/Frame/Bn_Start/Label_count").GetComponent<UILabel>();
				this._uiCountLabel.text = Util.GetComma(count);
				this._aniCountLabel = this._costAni.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
				this._aniCountLabel.text = Util.GetComma(count);
			}
		}
		Camera camera = Camera.main;
		camera.transform.localPosition = Vector3.zero;
		// The map is only instantiated when absent; DestroyUi destroys and nulls it, so the next
		// Active creates it again.
		if (this._mapGo == null) this._mapGo = Util.CreateGameObject(this._map, null, false);
		this._isActive = true;
		// The saved index is not checked here; UnitView falls back to team 0 when it is out of
		// range.
		this._curUnitIndex = this.LastPlayUnitLoad();
		this.UnitView(this._curUnitIndex);
		// CardView keeps the loaded list itself as _selectedCardList, so later edits change this
		// list.
		CardView(this.UsedCardLoad());
		this._markerCodeList.Clear();
		foreach (KeyValuePair<string, UserData.Marker> i in GameData._userData._markerDic)
		{
			this._markerCodeList.Add(i.Value._code);
		}
		// _curMarkerIndex counts the markers enumerated before the first active one; if none is
		// active, it ends at the marker count and _markerCode keeps its previous value.
		this._curMarkerIndex = 0;
		foreach (UserData.Marker i in GameData._userData._markerDic.Values)
		{
			if (i._isActive)
			{
				this._markerCode = Convert.ToInt32(i._code);
				break;
			}
			this._curMarkerIndex++;
		}
		this.MarkerView();
		this._pageGo.SetActive(true);
		Wanted._wanted._puclibWanted.Deactive();
		CommonUi._topUiOfCampPage.Active(this._pageGo.layer, TextMacro.TextUI.Text_모험준비);
		// The unit edit button is highlighted only during this tutorial step and only while the
		// first team can still take more heroes: fewer than five placed and fewer than the regular
		// heroes owned.
		if (Pj1._tutorialMgr != null && MapUtil.lastClearMapId == "1031" && TutorialGlobalData._outGame_Tutorial_Server_Step == (int)(TutorialGlobalData.OutGameTutorialnServerStep.STEP_FIVE) && (GameData._teamData._teamList[0]._dpHeroList.Count < 5 && GameData._teamData._teamList[0]._dpHeroList.Count < GameData._heroData._regularHeroDataList.Count)) {
			GameObject bnUnitEdit = GameObject.Find("UnitView/Bn_UnitEdit");
			if(bnUnitEdit != null) TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", bnUnitEdit);
		}
	}


	/// <summary>
	/// The handler fires at most once per Active because it is cleared after the call; it reports
	/// the id of _team, which AdventureStart fills, and always passes 0 as the dungeon level.
	/// </summary>
	public void Deactive(bool isOk = false)
	{
		if (this._deactiveHandler != null) {
			this._deactiveHandler(isOk, this._team._id, 0);
			this._deactiveHandler = null;
		}
	}


	/// <summary>
	/// Tears down only what each visit creates; the click handler stays registered, and OnClick
	/// ignores input because _isActive becomes false. The selected list is cleared in place rather
	/// than replaced.
	/// </summary>
	public void DestroyUi()
	{
		this._isActive = false;
		this._curUnitIndex = 0;
		foreach (GameObject heroGo in this._heroGoList)
		{
			UnityEngine.Object.Destroy(heroGo);
		}
		this._heroGoList.Clear();
		if (this._selectedCardList != null) {
			this._selectedCardList.Clear();
		}
		UnityEngine.Object.Destroy(this._mapGo);
		this._mapGo = null;
		this._pageGo.SetActive(false);
		this._popupCardScroll.Clear();
		this._popupMarkerScroll.Clear();
		this._popupCardScroll.Deactive();
		this._popupMarkerScroll.Deactive();
	}


	/// <summary>
	/// Redraws the team, cards and markers from the current fields without reloading from
	/// OptionConfig or picking the marker again.
	/// </summary>
	public void RefreshPage()
	{
		CommonUi._topUiOfCampPage.Active(this._pageGo.layer, TextMacro.TextUI.Text_모험준비);
		this.UnitView(this._curUnitIndex);
		this.CardView(this._selectedCardList);
		this._markerCodeList.Clear();
		foreach (KeyValuePair<string, UserData.Marker> i in GameData._userData._markerDic)
		{
			this._markerCodeList.Add(i.Value._code);
		}
		this.MarkerView();
	}


	/// <summary>
	/// Only the marker popup receives game events, and nothing is consumed while the page is
	/// inactive.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!this.IsActive()) {
			return false;
		}
		bool result = false;
		result = this._popupMarkerScroll.OnGameEvent(gameEvent, eventData);
		return result;
	}


	/// <summary>
	/// Does nothing until Active has looked up the labels, which happens only for a count other
	/// than 0 or -1; after that they stay set.
	/// </summary>
	public void Update(string count)
	{
		if (this._uiCountLabel != null) {
			this._uiCountLabel.text = count;
		}
		if (this._aniCountLabel != null) {
			this._aniCountLabel.text = count;
		}
	}


	/// <summary>
	/// Input is ignored while the page is inactive or while the cost animation of a start is
	/// playing.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if (!this.IsActive()) {
			return;
		}
		if (this.IsStart) {
			return;
		}
		switch(uiObj.name)
		{
		case "Bn_Left":
			this.UnitViewLeft();
			break;
		case "Bn_Right":
			this.UnitViewRight();
			break;
		case "Bn_Card_Add":
			this._popupMarkerScroll.Clear();
			// The slot number comes from the parent's name, for example "Card_2" gives 2;
			// CardSelect later fills that slot.
			this._curCardIndex = Convert.ToInt32(uiObj.transform.parent.name.Substring("Card_".Length));
			this._popupCardScroll.Active(this._selectedCardList);
			break;
		case "Bn_Card_Delete":
			this.RemoveCard(uiObj);
			break;
		case "Bn_Start":
			// A team with no placed heroes cannot start; message 95 is shown instead.
			if(GameData._teamData._teamList[this._curUnitIndex]._dpHeroList.Count == 0) {
				CommonUi._basicMsgBox.Activate(null, 95);
			}
			else {
				this.IsStart = true;
				this._costAni.gameObject.SetActive(true);
				// AdventureStart runs as the end callback of the cost animation.
				this._costAni.AnimatorPlayCallback("Food_Consume", new AnimatorPlayer.EndHandler(this.AdventureStart), false, AnimatorPlayer.Loop.Invalid);
			}
			break;
		case "Bn_Start_Temple":
			if(GameData._teamData._teamList[this._curUnitIndex]._dpHeroList.Count == 0) {
				CommonUi._basicMsgBox.Activate(null, 95);
			}
			else {
				// The temple button starts at once without the cost animation.
				this.AdventureStart();
			}
			break;
		case "Bn_Close":
			break;
		case "Bn_UnitEdit":
		{
			UnitEditPage unitEditPage = Pj1._gameMgr._stageMgr._curStage._pageTable["UnitEditPage"] as UnitEditPage;
			unitEditPage.Activate();
			unitEditPage.SetUnitIndex(this._curUnitIndex);
			Pj1._gameMgr._stageMgr._curStage._curPage = unitEditPage;
			// Marks this page as the one to return to.
			UiUtil.PreviousPage = this._pageGo;
			break;
		}
		case "Bn_Marker_Change":
			this._popupCardScroll.Clear();
			this._popupMarkerScroll.Active(this._markerCode);
			break;
		}
		// Every click is also passed to both popups, including clicks already handled by the
		// switch above.
		this._popupCardScroll.OnClick(uiObj);
		this._popupMarkerScroll.OnClick(uiObj);
	}


	private void UnitViewLeft()
	{
		// Paging stops at the first and last team and does not wrap.
		if (this._curUnitIndex > 0) {
			this._curUnitIndex--;
			this.UnitView(this._curUnitIndex);
		}
	}


	private void UnitViewRight()
	{
		if (this._curUnitIndex < GameData._teamData._teamList.Count - 1) {
			this._curUnitIndex++;
			this.UnitView(this._curUnitIndex);
		}
	}


	private void UnitView(int index)
	{
		// An out-of-range index resets both the field and the argument to 0; for example, a saved
		// index of 4 with three teams shows team 0.
		if (index >= GameData._teamData._teamList.Count || index < 0) {
			this._curUnitIndex = 0;
			index = 0;
		}
		// The label shows a 1-based team number.
		this._pageGo.transform.Find("Anchor/UnitView/Label_Unit").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "text_filter_team", "text"), index + 1);
		// All nine grid slots are hidden first, and only the slots that hold a hero are shown
		// again below.
		for (int i = 0; i < 3; i++) {
			for (int j = 0; j < 3; j++) {
				string heroViewName = string.Format("Anchor/UnitView/Hero_{0}_{1}", i, j);
				this._pageGo.transform.Find(heroViewName).gameObject.SetActive(false);
			}
		}
		// Models from the previously shown team are destroyed before new ones are created.
		foreach (GameObject heroGo in this._heroGoList) {
			UnityEngine.Object.Destroy(heroGo);
		}
		this._heroGoList.Clear();
		TeamData.Team team = GameData._teamData._teamList[index];
		foreach (TeamData.Team.DpHero dpHero in team._dpHeroList) {
			HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
			string heroViewName = string.Format("Anchor/UnitView/Hero_{0}_{1}", dpHero._pos._x, dpHero._pos._y);
			this._pageGo.transform.Find(string.Format("{0}/Label_Level", heroViewName)).GetComponent<UILabel>().text = string.Format("Lv {0}", hero._level);
			this._pageGo.transform.Find(string.Format("{0}/Sprite_Class", heroViewName)).GetComponent<UISprite>().spriteName = Util.GetHeroClassSpriteName(hero._classType);
			this._pageGo.transform.FindChild(string.Format("{0}/Sprite_Grade", heroViewName)).GetComponent<UISprite>().spriteName = Util.GetHeroGradeSpriteName(hero._code.ToString());
			this._pageGo.transform.Find(string.Format("{0}/Sprite_Leader", heroViewName)).gameObject.SetActive(team._leaderHeroId == dpHero._id);
			GameObject sampleGo = this._pageGo.transform.Find(string.Format("{0}/Hero_Sample", heroViewName)).gameObject;
			GameObject virginGo = this._pageGo.transform.Find(string.Format("{0}", heroViewName)).gameObject;
			GameObject heroGo = Pj1._gameMgr.PopHeroModel(virginGo, dpHero._code.ToString(), hero._clothesIndex, false, false, false, false);
			// The model takes the sample's position, moved along z by minus its row; for example,
			// y = 2 gives a z offset of -2, so rows sit at different depths.
			heroGo.transform.localPosition = sampleGo.transform.localPosition + new Vector3(0f, 0f, (float)(-dpHero._pos._y));
			heroGo.transform.localScale = sampleGo.transform.localScale;
			heroGo.transform.parent = sampleGo.transform.parent;
			// NGUITools.SetLayer sets the slot and all its children, including the reparented
			// model, to layer +2; the next line then moves the model's root to +1, so these two
			// lines must stay in this order.
			NGUITools.SetLayer(this._pageGo.transform.Find(string.Format("{0}", heroViewName)).gameObject, this._pageGo.layer + 2);
			heroGo.layer = this._pageGo.layer + 1;
			this._heroGoList.Add(heroGo);
			sampleGo.SetActive(false);
			heroGo.SetActive(true);
			this._pageGo.transform.Find(heroViewName).gameObject.SetActive(true);
		}
	}


	/// <summary>
	/// Shows slot i only when the list has an i-th entry; a null list hides all three slots.
	/// </summary>
	private void CardView(List<int> selectedList)
	{
        this._selectedCardList = selectedList;
		for (int i = 0; i < 3; i++) {
			string cardViewPath = string.Format("Anchor/Card/Card_{0}/Card", i);
			GameObject cardGo = this._pageGo.transform.Find(cardViewPath).gameObject;
			if (this._selectedCardList != null && i < this._selectedCardList.Count) {
				cardGo.transform.Find("Sprite_Card").GetComponent<UISprite>().spriteName = CardUtil.GetCardSpriteName((uint)this._selectedCardList[i]);
				cardGo.transform.Find("Label_Name").GetComponent<UILabel>().text = CardUtil.GetCardName((uint)this._selectedCardList[i]);
				cardGo.transform.Find("Label_Text").GetComponent<UILabel>().text = CardUtil.GetCardDesc((uint)this._selectedCardList[i]);
				cardGo.SetActive(true);
			}
			else {
				cardGo.SetActive(false);
			}
		}
	}


	private void CardSelect(int cardCode)
	{
		// A card code of 0 from the popup means "go to the gamble shop" instead of a card.
		if (cardCode == 0) {
			this.GoToGambleShop();
		}
		else {
			// Replaces the card in the chosen slot, or appends when the slot is past the end; for
			// example, with one card, picking slot 2 appends at index 1, so the list never has
			// gaps.
			if (this._selectedCardList.Count > this._curCardIndex) {
                this._selectedCardList[this._curCardIndex] = cardCode;
			}
			else {
                this._selectedCardList.Add(cardCode);
			}
            this.CardView(this._selectedCardList);
		}
		this._popupCardScroll.Deactive();
	}
	
	
	private void RemoveCard(GameObject uiObj)
	{
		int index = Convert.ToInt32(uiObj.transform.parent.parent.name.Substring("Card_".Length));
		// Later cards shift down one position, and the redraw shows them packed toward slot 0.
		this._selectedCardList.RemoveAt(index);
		this.CardView(this._selectedCardList);
	}


	private void MarkerSelect(int markerCode)
	{
		// A marker code of 0 from the popup means "go to the cash shop".
		if (markerCode == 0) {
			this.GoToCashShop();
		}
		else {
			this._markerCode = markerCode;	
			this.MarkerView();
		}
		this._popupMarkerScroll.Deactive();		
	}


	private void MarkerView()
	{
		int code = this._markerCode;
		this._pageGo.transform.Find("Anchor/Marker/Name/Label").GetComponent<UILabel>().text = TableData.GetStr("db_marker", code.ToString(), "name");
		// The code is padded to three digits, for example 7 gives "marker007".
		this._pageGo.transform.Find("Anchor/Marker/Sprite_Marker").GetComponent<UISprite>().spriteName = string.Format("marker{0:000}", code);
		string opt1 = TableData.GetStr("db_marker", code.ToString(), "func1");
		string opt2 = TableData.GetStr("db_marker", code.ToString(), "func2");
		string optStr = opt1;
		// The second option line and its arrow appear only when func2 is not empty.
		if (opt2 != string.Empty && opt2.Length > 0) {
			optStr = string.Format("{0}\n{1}", optStr, opt2);
		}
		this._pageGo.transform.Find("Anchor/Marker/Sprite_Arrow_1").gameObject.SetActive(opt2 != string.Empty);
		this._pageGo.transform.Find("Anchor/Marker/Label_Option").GetComponent<UILabel>().text = optStr;
	}

	
	private void GoToCashShop()
	{
		ShopCashPage shopCashPage = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
		shopCashPage.Activate();
		Pj1._gameMgr._stageMgr._curStage._curPage = shopCashPage;
		UiUtil.PreviousPage = this._pageGo;
	}


	private void GoToGambleShop()
	{
		ShopGamblePage shopGamblePage = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopGamblePage"] as ShopGamblePage;
		// The tab is set before Activate so that the shop opens on the card tab.
		shopGamblePage._tabPage = ShopGamblePage.TabPage.Card;
		shopGamblePage.Activate();
		Pj1._gameMgr._stageMgr._curStage._curPage = shopGamblePage;
		UiUtil.PreviousPage = this._pageGo;
	}


	private void AdventureStart()
	{
		this._costAni.gameObject.SetActive(false);
		this.LastPlayUnitSave();
		this.UsedCardSave();
		// The dungeon deck is rebuilt only when cards are selected; otherwise the existing
		// _cardDeck is left as it is.
		if (this._selectedCardList != null && this._selectedCardList.Count > 0) {
			GameData._dungeonData._cardDeck.Clear();
			foreach (int code in this._selectedCardList) {
				ItemData.Item item = new ItemData.Item();
				item._itemCategory = ItemData.Item.ItemCategory.Card;
				item._code = (uint)code;
				GameData._dungeonData._cardDeck.Add(item);
			}
		}
		// Only markers the user owns are activated.
		if (GameData._userData._markerDic.ContainsKey(this._markerCode.ToString())) {
			this.RequsetMarkerActive(this._markerCode.ToString());
		}
		TeamData.Team team = GameData._teamData._teamList[this._curUnitIndex];
		// Copy receives the chosen team and _team, whose _id Deactive then reports.
		TeamData.Team.Copy(team, this._team);
		this.Deactive(true);
	}


	private void RequsetMarkerActive(string code)
	{
		UserData.Marker activeMarker = GameData._userData.GetActiveMarker();
		// A request is sent only when the marker differs from the active one or none is active;
		// local data is switched right after the request call.
		if (activeMarker == null || code != activeMarker._code) {
			Pj1.RequestWww("marker_active", Protocol.MarkerActive.MakeInput(code), true);
			GameData._userData.ActiveMarker(code);
		}
	}


	private void LastPlayUnitSave()
	{
		OptionConfig.SetLastPlayUnit(this._curUnitIndex);
	}

	
	private int LastPlayUnitLoad()
	{
		int index = OptionConfig.GetLastPlayUnit();
		return index;
	}


	/// <summary>
	/// Saves a fixed three-slot array in which 0 marks an empty slot; for example, cards [12, 40]
	/// are stored as [12, 40, 0]. A null list saves nothing.
	/// </summary>
	private void UsedCardSave()
	{
		if (this._selectedCardList == null) {
			return;
		}
		int[] cards = new int[3];
		for (int i = 0; i < cards.Length; i++) {
			cards[i] = 0;
		}
		int index = 0;
		for (int i = 0; i < this._selectedCardList.Count; i++) {
			cards[index] = this._selectedCardList[i];
			index++;
		}
		OptionConfig.SetUseCard(cards);
	}


	/// <summary>
	/// Restores saved cards that the user still owns, counting copies, and skips 0 entries. For
	/// example, a saved [5, 5, 5] with two copies of card 5 owned gives [5, 5]; the dictionary
	/// tracks how many copies remain.
	/// </summary>
	private List<int> UsedCardLoad()
	{
		int[] cards = OptionConfig.GetUseCard();
		List<int> resultList = new List<int>();
		Dictionary<uint, int> tmp_buff_dictionary = new Dictionary<uint, int>();
		for (int i = 0; i < cards.Length; i++) {
			if (cards[i] != 0) {
				if (tmp_buff_dictionary.ContainsKey((uint)cards[i]) == false) {
					int origin_card_count = (int)GameData._itemData._cardCntTable[(uint)cards[i]];
					if (origin_card_count > 0) {
						resultList.Add(cards[i]);
						tmp_buff_dictionary.Add((uint)cards[i], origin_card_count - 1);
					}
				}
				else {
					int left_card_count = (int)tmp_buff_dictionary[(uint)cards[i]];
					if (left_card_count > 0) {
						resultList.Add(cards[i]);
						tmp_buff_dictionary[(uint)cards[i]] = tmp_buff_dictionary[(uint)cards[i]] - 1;
					}
				}
			}
		}
		return resultList;
	}


	private DeactiveHandler _deactiveHandler;

	
	private bool _isActive;

    
    private bool _isStart;

    
    /// <summary>
    /// Position of the active marker in the marker dictionary's enumeration order, set by Active.
    /// </summary>
    private int _curMarkerIndex;
	

    private int _markerCode;

    
    private int _curUnitIndex;


	/// <summary>
	/// The loaded asset is in _map; _mapGo is its instance in the scene.
	/// </summary>
	public GameObject _pageGo;


	private UnityEngine.Object _map;


	private GameObject _mapGo;


	private PopupCardScroll _popupCardScroll;
	
	
	private PopupMarkerScroll _popupMarkerScroll;
	
	
	private AnimatorPlayer _costAni;
	
	
	/// <summary>
	/// Count labels found by Active; they remain null until a count other than 0 or -1 is passed.
	/// </summary>
	private UILabel _aniCountLabel;

	
	private UILabel _uiCountLabel;


	private List<string> _markerCodeList = new List<string>();
	
	
	/// <summary>
	/// Filled by AdventureStart from the chosen team; its _id is what the deactive handler
	/// receives.
	/// </summary>
	private TeamData.Team _team = new TeamData.Team();


	/// <summary>
	/// Hero models created by UnitView and destroyed here on every redraw, DestroyUi and Uninit.
	/// </summary>
	private List<GameObject> _heroGoList = new List<GameObject>();


	private List<int> _selectedCardList = new List<int>();


	/// <summary>
	/// Card slot being filled through the card popup; -1 until an add button is pressed.
	/// </summary>
	private int _curCardIndex = -1;
}
