/*
 * Drives the shared top bar of a page: resource counters (food or battle point, gold, silver,
 * friend point or scoch stone), five stat counters, a camp panel with level and experience, and
 * shortcut buttons into the cash shop. Init must run first, since it loads the bar object, caches
 * its parts and registers OnClick and OnGameEvent with the game manager; Uninit undoes this and
 * destroys the object. Active shows and resets the bar for a page layer, after which the
 * Active/Deactive pairs swap which panels are shown. The UnixTimeSecPass event ticks the food and
 * battle point timers, and Update closes the experience popup after seven seconds.
 */
using System;
using UnityEngine;

public class CommonTopUI
{
	public delegate void OnClickHandler();

	/// <summary>
	/// Called by GoToShop with the requested tab; returning false cancels opening the shop.
	/// </summary>
	public delegate bool OnPlusHandler(ShopCashPage.Tab t);

	/// <summary>
	/// Invoked when a Bn_Close button is clicked, if set.
	/// </summary>
	private OnClickHandler _onCloseHandler;

	private OnPlusHandler _onPlusHandler;

	public AnimatorPlayer _aniCash;

	public AnimatorPlayer _aniCherry;

	private GameObject _topUi;

	private GameObject _popupExpValue;

	/// <summary>
	/// Seconds the experience popup has stayed open; Update hides it past 7 and DrawExpPopup(false)
	/// resets it to 0.
	/// </summary>
	private float _dt;

	private UIProgressBar _expProgressBar;

	/// <summary>
	/// Gate for OnClick: while false, no top bar button reacts. Active sets it true.
	/// </summary>
	public bool OnClickEvent { get; set; }

	public CommonTopUI()
	{
	}

	/// <summary>
	/// Food and BattlePoint share one slot; only the shown one has its timer run by FoodTime or
	/// PvpTicketTime.
	/// </summary>
	public void ActiveBattlePoint()
	{
		_topUi.transform.Find("Anchor/Cash/Food").gameObject.SetActive(false);
		_topUi.transform.Find("Anchor/Cash/BattlePoint").gameObject.SetActive(true);
	}

	public void ActiveCampUserInfo()
	{
		// Example: level 12 gives "Lv12 " followed by the user sid. The page title frame is hidden
		// while the camp panel shows.
		_topUi.transform.Find("Anchor/Camp/Label").GetComponent<UILabel>().text = string.Format("Lv{0} {1}", GameData._userData._level, GameData._userData._userSid);
		_topUi.transform.Find("Anchor/Frame").gameObject.SetActive(false);
		_topUi.transform.Find("Anchor/Camp").gameObject.SetActive(true);
		// DrawExpProgressBar also stores _nextExp, which the popup's percentage later divides by.
		DrawExpProgressBar();
		DrawExpPopup(false);
	}

	public void ActiveCashInfo()
	{
		_topUi.transform.Find("Anchor/Cash").gameObject.SetActive(true);
		_topUi.transform.Find("Anchor/Cherry").gameObject.SetActive(false);
	}

	public void ActiveCherryInfo()
	{
		_topUi.transform.Find("Anchor/Cash").gameObject.SetActive(false);
		_topUi.transform.Find("Anchor/Cherry").gameObject.SetActive(true);
	}

	/// <summary>
	/// FriendPoint and ScochStone take turns in one slot: true shows friend points, false shows
	/// scoch stones.
	/// </summary>
	public void ActiveFriendPoint(bool act)
	{
		_topUi.transform.Find("Anchor/Cash/FriendPoint").gameObject.SetActive(act);
		_topUi.transform.Find("Anchor/Cash/ScochStone").gameObject.SetActive(!act);
	}

	public void ActiveScochStonePoint()
	{
		_topUi.transform.Find("Anchor/Cash/ScochStone").gameObject.SetActive(true);
		_topUi.transform.Find("Anchor/Cash/FriendPoint").gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets the bar for a page: it goes on the layer just above the page's, a non-null topUiName
	/// shows the title frame with that text, and all counters reload from game data. It also clears
	/// any plus handler, so SetPlusHandler must be called after Active to take effect.
	/// </summary>
	public void Active(int pageLayer, string topUiName = null)
	{
		NGUITools.SetLayer(_topUi, pageLayer + 1);
		_topUi.SetActive(true);
		if (topUiName != null)
		{
			_topUi.transform.Find("Anchor/Frame/Label_PageName").GetComponent<UILabel>().text = topUiName;
		}
		_topUi.transform.Find("Anchor/Frame").gameObject.SetActive((topUiName != null ? true : false));
		UpdateCash(null, null, null);
		UpdateStatCherry(null, null, null, null, null);
		UpdateFriendPoint(-1);
		ActiveCashInfo();
		ActiveFriendPoint(true);
		OnClickEvent = true;
		_onPlusHandler = null;
	}

	/// <summary>
	/// Shows the bar without Active's reset: layer, title, counters, click gate and plus handler
	/// stay as they were.
	/// </summary>
	public void Active_justTopUiGameObjSetActive()
	{
		_topUi.SetActive(true);
	}

	private void CashPlus()
	{
	}

	/// <summary>
	/// Showing fills the text from current exp and _nextExp; e.g. 1500 of 4000 gives ratio 0.375,
	/// shown as 1,500 / 4,000 with 37.5 percent. Hiding resets _dt so the next showing gets a full
	/// seven seconds.
	/// </summary>
	private void DrawExpPopup(bool active = false)
	{
		if (active)
		{
			float nextExp = (float)GameData._userData._exp / (float)GameData._userData._nextExp;
			string expText = string.Format("{0:N0} / {1:N0} ({2:P1})", GameData._userData._exp, GameData._userData._nextExp, nextExp);
			_popupExpValue.transform.Find("Label_Text").GetComponent<UILabel>().text = expText;
		}
		else
		{
			_dt = 0f;
		}
		_popupExpValue.SetActive(active);
	}

	private void DrawExpProgressBar()
	{
		// Recomputes the level-up threshold from the current level and writes it back to user
		// data, so the bar and the popup use the same value.
		GameData._userData._nextExp = (int)HtCore.eval_user_levelup_exp(GameData._userData._level);
		_expProgressBar.value = (float)GameData._userData._exp / (float)GameData._userData._nextExp;
	}

	/// <summary>
	/// Animator end callback: returns the cash panel to its idle clip once an UpdateCashFx clip
	/// finishes.
	/// </summary>
	private void EndUpdateCashFx()
	{
		_aniCash.AnimatorPlay("TopUI_input_Idle");
	}

	private void EndUpdateCherryFx()
	{
		_aniCherry.AnimatorPlay("TopUI_input_Idle");
	}

	private void FoodTime()
	{
		// Only runs while the Food slot is shown, so swapping in BattlePoint stops both refill and
		// countdown here.
		if (!_topUi.transform.Find("Anchor/Cash/Food").gameObject.activeInHierarchy)
		{
			return;
		}
		// Stays empty, clearing the timer label, when food is full.
		string empty = string.Empty;
		if (GameData._userData._food < GameData._userData._foodMax)
		{
			long unixTimestampUtcNow = Util.GetUnixTimestampUtcNow(true);
			// Seconds until the next scheduled refill; negative means the due time has passed.
			long fVarDTime = GameData._userData._foodUpdateTime - unixTimestampUtcNow;
			if (fVarDTime < 0)
			{
				fVarDTime = -fVarDTime;
				// One unit for the missed due time plus one per full interval since. Example:
				// interval 300 and due 650 seconds ago gives 650/300 + 1 = 3, capped at _foodMax.
				int refilled = (int)(fVarDTime / GameData._userData._foodUpdateInterval) + 1;
				if (GameData._userData._food + refilled <= GameData._userData._foodMax)
				{
					GameData._userData._food = GameData._userData._food + refilled;
				}
				else
				{
					GameData._userData._food = GameData._userData._foodMax;
				}
				// Keeps the schedule instead of restarting it: 300 - 650 % 300 = 250 seconds left,
				// so the next refill is due at now + 250. For a positive interval this lies
				// between 1 and the interval, so the countdown branch below runs.
				fVarDTime = GameData._userData._foodUpdateInterval - fVarDTime % GameData._userData._foodUpdateInterval;
				GameData._userData._foodUpdateTime = fVarDTime + unixTimestampUtcNow;
				UpdateCash(null, null, null);
			}
			// Zero only when the due time equals now exactly: one unit is added, the next is
			// scheduled a full interval ahead, and the label stays empty this tick.
			if (fVarDTime <= 0)
			{
				if (GameData._userData._food < GameData._userData._foodMax)
				{
					UserData food = GameData._userData;
					food._food = food._food + 1;
					if (GameData._userData._food > GameData._userData._foodMax)
					{
						GameData._userData._food = GameData._userData._foodMax;
					}
					GameData._userData._foodUpdateTime = unixTimestampUtcNow + GameData._userData._foodUpdateInterval;
					UpdateCash(null, null, null);
				}
			}
			else
			{
				// Example: 250 seconds shows "04:10".
				int minutes = (int)(fVarDTime / 60);
				int seconds = (int)(fVarDTime % 60);
				empty = string.Format("{0:00}:{1:00}", minutes, seconds);
			}
		}
		_topUi.transform.Find("Anchor/Cash/Food/Label_Time").GetComponent<UILabel>().text = empty;
	}

	public bool IsActive()
	{
		return _topUi.activeInHierarchy;
	}

	/// <summary>
	/// Runs only while the BattlePoint slot is shown. Unlike food, at most one ticket is added per
	/// call, and the next interval counts from now rather than from the missed due time.
	/// </summary>
	private void PvpTicketTime()
	{
		if (!_topUi.transform.Find("Anchor/Cash/BattlePoint").gameObject.activeInHierarchy)
		{
			return;
		}
		string empty = string.Empty;
		if (PvpData._curTicket < PvpData._maxTicket)
		{
			TimeSpan remainingTimeSpan = Util.GetRemainingTimeSpan((long)(PvpData._lastUpdate + PvpData._interval));
			double totalSeconds = remainingTimeSpan.TotalSeconds;
			if (totalSeconds <= 0)
			{
				PvpData._curTicket = PvpData._curTicket + 1;
				if (PvpData._curTicket > PvpData._maxTicket)
				{
					PvpData._curTicket = PvpData._maxTicket;
				}
				PvpData._lastUpdate = Util.GetUnixTimestampUtcNow(true);
				// Both -1 makes the label re-read PvpData._curTicket.
				UpdatePvpTicket(-1, -1);
			}
			else
			{
				empty = string.Format("{0:00}:{1:00}", remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
			}
		}
		_topUi.transform.Find("Anchor/Cash/BattlePoint/Label_Time").GetComponent<UILabel>().text = empty;
	}

	/// <summary>
	/// Takes effect only until the next Active, which clears it.
	/// </summary>
	public void SetPlusHandler(OnPlusHandler onPlusHandler)
	{
		_onPlusHandler = onPlusHandler;
	}

	/// <summary>
	/// Returns true when the event was handled; a tick while the bar is hidden falls through to
	/// false and runs no timers.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch (gameEvent)
		{
			case Pj1.GameEvent.UnixTimeSecPass:
			{
				if (!IsActive())
				{
					break;
				}
				FoodTime();
				PvpTicketTime();
				return true;
			}
			case Pj1.GameEvent.CommonUpdateUserInfo:
			{
				UpdateCash(null, null, null);
				return true;
			}
			case Pj1.GameEvent.UpdateHero:
			{
				UpdateStatCherry(null, null, null, null, null);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Close works whenever clicks are enabled and the bar is shown; the shop buttons and the
	/// experience popup toggle also need TutorialGlobalData._activeShopPage, and the scoch stone
	/// shop further needs _activePolishPage.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if (!OnClickEvent)
		{
			return;
		}
		if (!IsActive())
		{
			return;
		}
		string buttonName = uiObj.name;
		if (buttonName != null)
		{
			if (buttonName == "Bn_Close" && _onCloseHandler != null)
			{
				_onCloseHandler();
			}
		}
		if (!TutorialGlobalData._activeShopPage)
		{
			return;
		}
		buttonName = uiObj.name;
		if (buttonName != null)
		{
			if (buttonName == "Bn_FoodPlus")
			{
				GoToShop(ShopCashPage.Tab.Food);
				return;
			}
			if (buttonName == "Bn_GoldPlus")
			{
				GoToShop(ShopCashPage.Tab.Gold);
				return;
			}
			if (buttonName == "Bn_SilverPlus")
			{
				GoToShop(ShopCashPage.Tab.Silver);
				return;
			}
			if (buttonName == "Bn_ScochStonePlus")
			{
				if (TutorialGlobalData._activePolishPage)
				{
					GoToShop(ShopCashPage.Tab.ScochStone);
				}
				return;
			}
			else
			{
				if (buttonName != "Bn_Popup_Exp")
				{
					return;
				}
				else
				{
					// Toggles: opens when hidden, closes when shown.
					DrawExpPopup(!_popupExpValue.activeInHierarchy);
					return;
				}
			}
		}
	}

	/// <summary>
	/// A set plus handler may veto by returning false; with none the shop page is looked up
	/// directly.
	/// </summary>
	public void GoToShop(ShopCashPage.Tab tab = ShopCashPage.Tab.Food)
	{
		if (_onPlusHandler == null || _onPlusHandler(tab))
		{
			// Looked up by name in the current stage's page table; if the entry is not a
			// ShopCashPage nothing happens.
			ShopCashPage item = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
			if (item != null)
			{
				// Other pages are closed before the shop is made current, given its tab and
				// activated; Init runs only once per page, tracked by _isInit.
				UiUtil.ClearPreviousPage();
				Pj1._gameMgr._stageMgr._curStage.AllPageClose();
				if (Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName() != item.GetPageName())
				{
					Pj1._gameMgr._stageMgr._curStage._curPage = item;
				}
				item._tabPage = tab;
				if (!item._isInit)
				{
					item.Init();
				}
				item.Activate();
			}
		}
	}

	/// <summary>
	/// Must run before any other member, since every method reaches through _topUi. The bar and the
	/// experience popup start hidden until Active.
	/// </summary>
	public void Init()
	{
		_topUi = Util.AddUiPage(14, "UiPage/UI_Top_CampPage", true, true, true, true);
		Transform transforms = _topUi.transform;
		_topUi.SetActive(false);
		_popupExpValue = transforms.FindChild("Anchor/Camp/UserLevel_Exp/User_Exp_Value").gameObject;
		_popupExpValue.SetActive(false);
		_expProgressBar = transforms.FindChild("Anchor/Camp/UserLevel_Exp/ProgressBar").GetComponent<UIProgressBar>();
		_aniCash = transforms.FindChild("Anchor/Cash").GetComponent<AnimatorPlayer>();
		_aniCherry = transforms.FindChild("Anchor/Cherry").GetComponent<AnimatorPlayer>();
		// Handlers are registered only after the parts they use are cached.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(OnGameEvent));
	}

	/// <summary>
	/// Unregisters before destroying the bar so no click or event reaches the destroyed object; the
	/// instance then needs Init again before use.
	/// </summary>
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		_onCloseHandler = null;
		_onPlusHandler = null;
		_aniCash = null;
		_aniCherry = null;
		_expProgressBar = null;
		_popupExpValue = null;
		UnityEngine.Object.Destroy(_topUi);
		_topUi = null;
	}

	/// <summary>
	/// Each null argument reads the value from user data instead. Only gold is stored back
	/// (Convert.ToInt32 throws on a non-numeric string); food and silver strings are display-only.
	/// The max food label always comes from user data.
	/// </summary>
	public void UpdateCash(string food = null, string gold = null, string silver = null)
	{
		if (food != null)
		{
			_topUi.transform.Find("Anchor/Cash/Food/Label_Count").GetComponent<UILabel>().text = Util.GetComma(food);
		}
		else
		{
			_topUi.transform.Find("Anchor/Cash/Food/Label_Count").GetComponent<UILabel>().text = Util.GetComma(GameData._userData._food);
		}
		_topUi.transform.Find("Anchor/Cash/Food/Label_Max_Count").GetComponent<UILabel>().text = string.Format("/{0}", Util.GetComma(GameData._userData._foodMax));
		if (gold != null)
		{
			GameData._userData._gold = Convert.ToInt32(gold);
			_topUi.transform.Find("Anchor/Cash/Gold/Label_Count").GetComponent<UILabel>().text = Util.GetComma(gold);
		}
		else
		{
			_topUi.transform.Find("Anchor/Cash/Gold/Label_Count").GetComponent<UILabel>().text = Util.GetComma(GameData._userData._gold);
		}
		if (silver != null)
		{
			_topUi.transform.Find("Anchor/Cash/Silver/Label_Count").GetComponent<UILabel>().text = Util.GetComma(silver);
			return;
		}
		_topUi.transform.Find("Anchor/Cash/Silver/Label_Count").GetComponent<UILabel>().text = Util.GetComma(GameData._userData._silver);
	}

	/// <summary>
	/// Same pattern for all five stats: a string is shown as given, null falls back to the count in
	/// _cherryCntDict.
	/// </summary>
	public void UpdateStatCherry(string str = null, string spd = null, string spr = null, string intg = null, string vit = null)
	{
		Transform cherry = _topUi.transform.Find("Anchor/Cherry");
		UILabel strLabel = cherry.Find("str/Label_Count").GetComponent<UILabel>();
		if (str != null)
		{
			strLabel.text = Util.GetComma(str);
		}
		else
		{
			strLabel.text = Util.GetComma((int)GameData._userData._cherryCntDict[GameData.Cherry.Str]);
		}
		UILabel spdLabel = cherry.Find("spd/Label_Count").GetComponent<UILabel>();
		if (spd != null)
		{
			spdLabel.text = Util.GetComma(spd);
		}
		else
		{
			spdLabel.text = Util.GetComma((int)GameData._userData._cherryCntDict[GameData.Cherry.Spd]);
		}
		UILabel sprLabel = cherry.Find("spr/Label_Count").GetComponent<UILabel>();
		if (spr != null)
		{
			sprLabel.text = Util.GetComma(spr);
		}
		else
		{
			sprLabel.text = Util.GetComma((int)GameData._userData._cherryCntDict[GameData.Cherry.Spr]);
		}
		UILabel intLabel = cherry.Find("int/Label_Count").GetComponent<UILabel>();
		if (intg != null)
		{
			intLabel.text = Util.GetComma(intg);
		}
		else
		{
			intLabel.text = Util.GetComma((int)GameData._userData._cherryCntDict[GameData.Cherry.Int]);
		}
		UILabel vitLabel = cherry.Find("vit/Label_Count").GetComponent<UILabel>();
		if (vit != null)
		{
			vitLabel.text = Util.GetComma(vit);
		}
		else
		{
			vitLabel.text = Util.GetComma((int)GameData._userData._cherryCntDict[GameData.Cherry.Vit]);
		}
	}

	public void DeactiveBattlePoint()
	{
		_topUi.transform.Find("Anchor/Cash/Food").gameObject.SetActive(true);
		_topUi.transform.Find("Anchor/Cash/BattlePoint").gameObject.SetActive(false);
	}

	public void DeactiveCampUserInfo()
	{
		_topUi.transform.Find("Anchor/Frame").gameObject.SetActive(true);
		_topUi.transform.Find("Anchor/Camp").gameObject.SetActive(false);
		DrawExpPopup(false);
	}

	public void Deactive()
	{
		_topUi.SetActive(false);
	}

	public void DeactiveCashInfo()
	{
		_topUi.transform.Find("Anchor/Cash").gameObject.SetActive(false);
	}

	public void DeactiveCherryInfo()
	{
		_topUi.transform.Find("Anchor/Cherry").gameObject.SetActive(false);
	}

	public void DeactiveScochStonePoint()
	{
		_topUi.transform.Find("Anchor/Cash/ScochStone").gameObject.SetActive(false);
		_topUi.transform.Find("Anchor/Cash/FriendPoint").gameObject.SetActive(true);
	}

	/// <summary>
	/// Counts frame time while the experience popup is open and closes it after 7 seconds; nothing
	/// ticks while the bar is hidden.
	/// </summary>
	public void Update()
	{
		if (!IsActive())
		{
			return;
		}
		if (_popupExpValue.activeInHierarchy)
		{
			_dt += UnityEngine.Time.deltaTime;
			if (_dt > 7f)
			{
				DrawExpPopup(false);
			}
		}
	}

	/// <summary>
	/// Plays a one-off clip only if the bar and its cash panel are visible, then EndUpdateCashFx
	/// returns it to idle.
	/// </summary>
	public void UpdateCashFx(string aniName)
	{
		if (!IsActive() || !_topUi.transform.Find("Anchor/Cash").gameObject.activeInHierarchy)
		{
			return;
		}
		_aniCash.AnimatorPlayCallback(aniName, new AnimatorPlayer.EndHandler(EndUpdateCashFx), true, AnimatorPlayer.Loop.Invalid);
	}

	public void UpdateCherryFx(string aniName)
	{
		if (!IsActive() || !_topUi.transform.Find("Anchor/Cherry").gameObject.activeInHierarchy)
		{
			return;
		}
		_aniCherry.AnimatorPlayCallback(aniName, new AnimatorPlayer.EndHandler(EndUpdateCherryFx), true, AnimatorPlayer.Loop.Invalid);
	}

	/// <summary>
	/// -1 keeps the stored friend point; any other value is stored in Friend._curFriendPoint before
	/// both labels are redrawn.
	/// </summary>
	public void UpdateFriendPoint(int friendPoint = -1)
	{
		if (friendPoint != -1)
		{
			Friend._curFriendPoint = friendPoint;
		}
		_topUi.transform.Find("Anchor/Cash/FriendPoint/Label_Count").GetComponent<UILabel>().text = Util.GetComma(Friend._curFriendPoint);
		_topUi.transform.Find("Anchor/Cash/FriendPoint/Label_Max_Count").GetComponent<UILabel>().text = string.Format("/{0}", Util.GetComma(Friend._maxFriendPoint));
	}

	/// <summary>
	/// Either argument at -1 shows PvpData._curTicket, otherwise cur is shown. The max label always
	/// comes from PvpData._maxTicket, so max only matters for the -1 check.
	/// </summary>
	public void UpdatePvpTicket(int cur = -1, int max = -1)
	{
		string comma = string.Empty;
		if (cur == -1 || max == -1)
		{
			comma = Util.GetComma(PvpData._curTicket);
		}
		else
		{
			comma = Util.GetComma(cur);
		}
		_topUi.transform.Find("Anchor/Cash/BattlePoint/Label_Count").GetComponent<UILabel>().text = comma;
		_topUi.transform.Find("Anchor/Cash/BattlePoint/Label_Max_Count").GetComponent<UILabel>().text = string.Format("/{0}", Util.GetComma(PvpData._maxTicket));
	}

	public void UpdateScochStone()
	{
		_topUi.transform.Find("Anchor/Cash/ScochStone/Label_Count").GetComponent<UILabel>().text = Util.GetComma(GameData._userData.ScochStone);
	}
}
