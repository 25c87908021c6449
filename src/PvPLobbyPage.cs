/*
 * Builds and runs the arena lobby page, which has a normal PvP button and an advanced-arena
 * button. The advanced button's prefab and label are chosen in Init from the arena data and the
 * stored "opened" option. Deactivate always calls Uninit and Activate calls Init when the page is
 * not initialised, so each visit rebuilds the button from the current state. While a season is
 * being calculated, per-second events refresh a countdown. When the countdown runs out, the page
 * asks the server to check, and a check reply that ends the calculation rebuilds the page.
 */
using UnityEngine;
// using Holoville.HOTween.Core;
// using Holoville.HOTween;


public class PvPLobbyPage : BasePage
{
	GameObject _go;
	GameObject _btn_advancedPvP;
	Animator _ani_btnAdvancedPvP_lock;
	UILabel lbl_text;
	
	public override string GetPageName() { return "PvPLobbyPage"; }
	
	
	public override void Init()
	{
		base.Init();
		
		_go = Util.AddUiPage((int)CommonUi.PageSection.Popup, "UiPage/UI_PvP_Lobby", true, true, true, true);
		_go.SetActive(false);
		
		string str = string.Empty;

		// A locked arena or a season under calculation gets the lock prefab. Otherwise the first
		// visit gets the "Open" prefab with a sound, and later visits get the plain one.
		if (GameData._advancedArenaData.IsLockAdvancedArena || GameData._advancedArenaData.CalculatingSeason)
		{
			str = "Bn_PvP_Advanced_Lock";
		}
		else
		{
			if (OptionConfig.GetOpenedAdvancedArena()) str = "Bn_PvP_Advanced";
			else 
			{
				str = "Bn_PvP_Advanced_Open";
				
				Pj1._soundMgr.AddSound("sfx_portrait_draw", false);
			}
			// Records the first opening, so the next rebuild picks "Bn_PvP_Advanced" instead of
			// the "Open" variant.
			OptionConfig.SetOpenedAdvancedArena(true);
		}
				
		GameObject parentObj = _go.transform.Find("Anchor/AdvancedPvPIcon").gameObject;
		GameObject button = ResourcesBundle.Load(string.Format("UiPage/AdvancedArena/{0}", str)) as GameObject;
		_btn_advancedPvP = Util.AddChildInButton(parentObj, button, true);
		_btn_advancedPvP.SetActive(true);		
		// The instance is renamed to the prefab name because OnClick dispatches on the GameObject
		// name.
		_btn_advancedPvP.name = str;
		Util.SetFont(_btn_advancedPvP.transform);
		_ani_btnAdvancedPvP_lock = _btn_advancedPvP.GetComponent<Animator>();
		
		// Effects are raised one layer above the page. The advanced-button effects are looked up
		// first because each prefab variant may or may not contain them.
		NGUITools.SetLayer(_go.transform.Find("Anchor/Bn_PvP_Normal/Effect").gameObject, _go.layer + 1);			
		if (_btn_advancedPvP.transform.Find("Open/Effect") != null)
		{
			NGUITools.SetLayer(_btn_advancedPvP.transform.Find("Open/Effect").gameObject, _go.layer + 1);
		}
		if (_btn_advancedPvP.transform.Find("Open/Icon/Effect") != null)
		{
			NGUITools.SetLayer(_btn_advancedPvP.transform.Find("Open/Icon/Effect").gameObject, _go.layer + 1);
		}
		
		lbl_text = null;
		
		if (_btn_advancedPvP.transform.Find("Open/Label_text_lock") != null)
		{
			lbl_text = _btn_advancedPvP.transform.Find("Open/Label_text_lock").GetComponent<UILabel>();		
		}
		else if (_btn_advancedPvP.transform.Find("Lock/Label_text_lock") != null)
		{
			lbl_text = _btn_advancedPvP.transform.Find("Lock/Label_text_lock").GetComponent<UILabel>();
		}
		
		// The label is looked up under Open first, then under Lock; if neither variant has it, no
		// text is set. The plain "Bn_PvP_Advanced" button keeps its label text unchanged.
		if (lbl_text != null)
		{
			if (GameData._advancedArenaData.CalculatingSeason)
			{
				DrawCalculationSeasonTime();
			}
			else if (GameData._advancedArenaData.IsLockAdvancedArena)
			{
				// 준비중입니다.
				lbl_text.text = TableData.GetStr("db_advanced_arena", "lock_warning_1", TableData.DB_AdvancedArenaFormat.text);
			}
			else if(!GameData._advancedArenaData.IsLockAdvancedArena)
			{
				if (str == "Bn_PvP_Advanced_Open")
				{
					// 준비중입니다.
					lbl_text.text = TableData.GetStr("db_advanced_arena", "lock_warning_1", TableData.DB_AdvancedArenaFormat.text);
				}	
			}
			else
			{
				lbl_text.text = string.Empty;
			}
		}
	}
	

	
	public override void Uninit()
	{
		base.Uninit();
		
		lbl_text = null;
		_ani_btnAdvancedPvP_lock = null;
		if (_btn_advancedPvP != null) Object.Destroy(_btn_advancedPvP);
		_btn_advancedPvP = null;
		
		if (_go != null) GameObject.Destroy(_go);
		_go = null;
	}
	
	
	public override void Activate()
	{
		Util.FadeIn((int)CommonUi.FadeLayer.Message_0, 0.5f);
		
		// Deactivate leaves the page uninitialised, so this runs again on every visit.
		if (!_isInit) Init();
		
		base.Activate();
		_go.SetActive(true);
		CommonUi._topUiOfCampPage.Active(_go.layer, TextMacro.TextUI.Text_투기장);
		
		Pj1._soundMgr.AddBgm("bgm_camp");

	}
	public override void Deactivate()
	{
		base.Deactivate();
		_go.SetActive(false);
		CommonUi._topUiOfCampPage.Deactive();
		// Uninit runs after the page is hidden, and then the arena atlases are unloaded; the next
		// Activate reloads everything through Init.
		Uninit();
		
		ResourcesBundle.UnloadTexture("UiAtlas_PvpArena");
		ResourcesBundle.UnloadTexture("UiAtlas_PvpArena_alpha");
	}
	
	
	public override void LateUpdate()
	{
		base.LateUpdate();
		
		// Clears the LockClick flag that AdvancedPvPLock set, so each lock-button click leaves it
		// raised only until the page's next LateUpdate.
		if (_ani_btnAdvancedPvP_lock != null && _ani_btnAdvancedPvP_lock.GetBool("LockClick"))
		{
			_ani_btnAdvancedPvP_lock.SetBool("LockClick", false);
		}
	}
	
		
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData)
	{
		if (!IsActive()) return false;
		
		switch (gameEvent)
		{
		case Pj1.GameEvent.UnixTimeSecPass :
			if (GameData._advancedArenaData.CalculatingSeason)
			{
				DrawCalculationSeasonTime();
			}
			return true;
		case Pj1.GameEvent.AdvPvPCheckOutput :
			if (!GameData._advancedArenaData.CalculatingSeason)
			{
				// Rebuilds the page so that Init swaps the lock button for the open one once the
				// calculation has ended.
				Deactivate();
				Activate();
			}
			return true;
		case Pj1.GameEvent.AdvPvPInfoOutput :
			ReceiveAdvPvPInfo();
			return true;
		}
			
		return false;
	}
	

    public override void OnClick(GameObject uiObj)
    {
        if (!IsActive()) return;
		base.OnClick(uiObj);
		
        switch (uiObj.name)
        {
        case "Bn_PvP_Normal":
			NormalPvP();
			break;
		case "Bn_PvP_Advanced_Lock":
			AdvancedPvPLock();
			break;
        case "Bn_PvP_Advanced":
		case "Bn_PvP_Advanced_Open":
			AdvancedPvPOpen();
			break;
		case "Bn_Close":
			Close();
			break;
        }
    }
    public override void Close()
    {
    	base.Close();
		SetNextPage("CampMainPage");
    }
	
	void NormalPvP()
	{
		SetNextPage("PvpPage");
	}
	void AdvancedPvPLock()
	{
		if (_ani_btnAdvancedPvP_lock != null)
		{
			_ani_btnAdvancedPvP_lock.SetBool("LockClick", true);
			
			Pj1._soundMgr.AddSound("sfx_Arena_Lock", false);
		}
	}
	
	void AdvancedPvPOpen()
	{
		RequestAdvPvPInfo();
	}
	
	
	void RequestAdvPvPInfo()
	{
		Pj1.RequestWww("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput());
	}
	
	void ReceiveAdvPvPInfo()
	{
		SetNextPage("AdvancedArenaPage");
	}
	
	void DrawCalculationSeasonTime()
	{
		System.TimeSpan ts = Util.GetRemainingTimeSpan(GameData._advancedArenaData.NextSeasonStartTime);
		 
		// Only the Minutes and Seconds parts are formatted. For example, 1 h 5 min 30 s left shows
		// as 5 and 30.
		if (ts.TotalSeconds > 0)
		{
			if(lbl_text != null) 
			{
				string str = TableData.GetStr("db_advanced_arena", "lock_warning_2", TableData.DB_AdvancedArenaFormat.text);
				str = string.Format(str, ts.Minutes, ts.Seconds);
				lbl_text.text = str;
			}
		}
		else
		{	
			// The countdown has run out, so the page asks the server. Its reply comes back as
			// AdvPvPCheckOutput in OnGameEvent.
			Pj1.RequestWww("adv_pvp_check", Protocol.AdvancedArenaCheck.MakeInput());
		}
	
	}
}
