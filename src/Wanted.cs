/*
 * Builds the shared wanted UI page and its parts: the public widget, the appear view, the wanted
 * page, the battle page and the battle result. The parts are exposed through the static _wanted.
 * Clicks and game events are forwarded only to the battle result. Uninit unregisters the handlers,
 * uninitialises the parts and destroys the page object.
 */
using UnityEngine;

public class Wanted {

	public static Wanted _wanted = null;

	public GameObject _tooltipGo = null;
	public PublicWanted _puclibWanted = null;
	public WantedAppear _wantedAppear = null;
	public WantedPage _pageWanted = null;

	public WantedBattlePage _wantedBattlePage = null;
	public WantedBattleResult _wantedBattleResult = null;

	private GameObject _wantedGo = null;

	public void Init() {
		// The static reference is set before any part is created.
		_wanted = this;

		_wantedGo = Util.AddUiPage (19, "UiPage/UI_Wanted");

		_wantedGo.SetActive(true);

		_tooltipGo = _wantedGo.transform.Find ("Anchor/Tooltips").gameObject;
		_tooltipGo.SetActive (true);

		_puclibWanted = new PublicWanted ();
		_puclibWanted.Init (_wantedGo.transform.Find ("Anchor/Wanted").gameObject);

		_wantedAppear = new WantedAppear ();
		_wantedAppear.Init ();

		_pageWanted = new WantedPage ();
		_pageWanted.Init (_wantedGo.transform.Find ("Anchor/Page_Wanted").gameObject);

		_wantedBattlePage = new WantedBattlePage();
		_wantedBattlePage.Init();

		_wantedBattleResult = new WantedBattleResult ();
		_wantedBattleResult.Init (_wantedGo.transform.Find ("Anchor/Popup_Lose").gameObject, 
		                          _wantedGo.transform.Find ("Anchor/Popup_Friend_Reward").gameObject);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	public void Uninit() {
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_wantedBattlePage.Uninit();
		_pageWanted.Uninit();
		_wantedAppear.Uninit ();
		_puclibWanted.Uninit ();

		_wantedBattlePage = null;
		_pageWanted = null;
		_wantedAppear = null;
		_puclibWanted = null;

		_tooltipGo = null;
		
		GameObject.Destroy(_wantedGo);
		_wantedGo = null;

		_wanted = null;
	}

	public GameObject GetWantedGo()	{
		return _wantedGo;
	}

	public void Update() {
		_pageWanted.Update ();
		_wantedBattlePage.Update();
	}

	/// <summary>
	/// Deactivates only the parts that are currently active.
	/// </summary>
	public void Deactive() {
		if (_puclibWanted.IsActive() == true) {
			_puclibWanted.Deactive ();
		}

		if (_wantedAppear.IsActive() == true) {
			_wantedAppear.Deactive ();
		}

		if (_pageWanted.IsActive() == true) {
			_pageWanted.Deactivate();
		}
	}
	
	public void LateUpdate() {
		_wantedBattlePage.LateUpdate();
	}

	/// <summary>
	/// Returns false whatever the battle result does with the event.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData) {
		_wantedBattleResult.OnGameEvent (gameEvent, eventData);
		return false;
	}
	
	public void OnClick(GameObject uiObj) {
		_wantedBattleResult.OnClick (uiObj);
	}
}
