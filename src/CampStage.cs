/*
 * Builds the camp stage's set of pages over several frames behind a loading screen, then hands
 * control to the camp main page. Activate clears the background music, releases any battle player,
 * and registers ProgressLoad with the loading window before sending StartLoading to the game
 * manager's object. ProgressLoad fills the shared _pageTable one page at a time and advances the
 * loading gauge between them. It then makes CampMainPage current and sets _isLoading. Until that
 * flag is set, Update does not forward to the base stage, so no page is updated while the table is
 * still incomplete.
 */
using UnityEngine;
using Protocol;
// using CallbackDef;
using System.Collections;

public class CampStage: BaseStage
{
	/// <summary>
	/// False from Activate until ProgressLoad has finished; Update checks it before letting the
	/// base stage update pages.
	/// </summary>
	private bool _isLoading = false;

	public override BaseStage.Type GetStageType()
	{
		return BaseStage.Type.Camp;
	}

	/** *********************************************************************
	public: <br> 스테이지 활성화시 <br>
	***************************************************************************
	*/
	public override void Activate()
	{
		_isLoading = false;
	
		// Music is cleared and the battle player released before the camp loads, so nothing from a
		// previous battle remains while the pages are built.
		Pj1._soundMgr.ClearBgm ();

		if (Pj1._battlePlayer != null)
		{
			Pj1._battlePlayer.Uninit();
			Pj1._battlePlayer = null;
		}

		// ProgressLoad is registered with the loading window rather than called here, so pages are
		// built only as that enumerator is stepped.
		Pj1._loadingWindow.RegisterLoadEnumeratorFunc(ProgressLoad);
		Pj1._gameMgr.gameObject.SendMessage("StartLoading");
	}
	
	
	/// <summary>
	/// Each yield return null comes right after a gauge update, so the gauge moves from 0 to 1
	/// while pages are constructed across frames. The steps grow by 0.05 at first and by 0.025 near
	/// the end.
	/// </summary>
	private IEnumerator ProgressLoad()
	{
		bool isThessiaPass = true;
	
		CommonItem.CreateCommonItemBuffer(100);

		Pj1._loadingWindow.SetGauge(0f);
		yield return null;

		// The base stage is activated after the first frame and before any page is added to
		// _pageTable.
		base.Activate();

		Pj1._loadingWindow.SetGauge(0.05f);
		yield return null;

		// #1 메인 페이지
		{
			BasePage page = new CampMainPage();
			// Page names are the table keys and must be unique; each block asserts this before
			// Add, and every block below repeats the pattern.
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.1f);
		yield return null;

		// #2 영웅
		{
			BasePage page = new HeroPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			// Only some pages are initialized at load time: this one, the inn, cash shop,
			// blacksmith, unit edit and Episode pages. The rest are added uninitialized;
			// ThessiaPage, for one, calls Init itself on Activate.
			page.Init();
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.2f);
		yield return null;

		// #3 진료실 ==> 교환소
		{
			BasePage page = new StockPage2();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.25f);
		yield return null;

		// #4 두툼한노트
		{
			BasePage page = new BookPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.3f);
		yield return null;

		// #5 출격대
		{
			BasePage page = new DispatchPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.35f);
		yield return null;

		// #6 친구
		{
			BasePage page = new FriendsPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.4f);
		yield return null;

		// #6 친조
		{
			BasePage page = new PvPLobbyPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.425f);
		yield return null;
		
		// #6 창고
		{
			BasePage page = new PvpPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.45f);
		yield return null;

		// #6 여관
		{
			BasePage page = new ShopHeroPicPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			page.Init();
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.5f);
		yield return null;

		// #6 상점
		{
			BasePage page = new ShopCashPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			page.Init();
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.55f);
		yield return null;

		// #6 도박장
		{
			BasePage page = new ShopGamblePage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.6f);
		yield return null;

		// #6 대장간
		{
			BasePage page = new ShopBlacksmithPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			page.Init();
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.65f);
		yield return null;

		// #7 황금색 창고
		{
			BasePage page = new UnitEditPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			page.Init();
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.7f);
		yield return null;

		// #8
		{
			BasePage page = new Episode();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			page.Init();
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.75f);
		yield return null;
		
		// #8 
		{
			BasePage page = new MessagePage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.8f);
		yield return null;
		
		// #9 액자
		{
			BasePage page = new PicturePage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.85f);
		yield return null;

		// #9 스틸레토
		{
			BasePage page = new ThessiaPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.9f);
		yield return null;
		
		// #10 아티팩트&엑스트라달성도
		{
			BasePage page = new ExpeditionPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.95f);
		yield return null;
		// #10 아티팩트&엑스트라달성도
		{
			BasePage page = new ExpeditionWorldMap();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		Pj1._loadingWindow.SetGauge(0.975f);
		yield return null;
		
		// #11 강자의 왕국
		{
			// The five arena pages are added in one step, with no gauge update or yield between
			// them.
			BasePage page = new AdvancedArenaPage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		{
			BasePage page = new AdvancedArenaUnitEdit();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		{
			BasePage page = new AdvancedArenaRevenge();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		{
			BasePage page = new AdvancedArenaBattlePage();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}
		{
			BasePage page = new AdvancedArenaBattleResult();
			Util.Assert(!_pageTable.ContainsKey(page.GetPageName()));
			_pageTable.Add(page.GetPageName(), page);
		}

		CommonUi._waitingPopup.SetActive(false);
		// isThessiaPass is always true here, so this asserts that the main page was registered
		// before it becomes the current page.
		Util.Assert(_pageTable.ContainsKey("CampMainPage") == isThessiaPass);
		_curPage = _pageTable["CampMainPage"] as BasePage;
		
		// The main page becomes current before the gauge reaches 1, but its Init runs only in the
		// frame after this yield.
		Pj1._loadingWindow.SetGauge(1f);
		yield return null;

		// 한번만 맨처음 켜주기 위해추가
		(_pageTable["CampMainPage"] as BasePage).Init();
		
		// Set only after the main page's Init, so Update starts forwarding to the page once the
		// page is fully set up.
		_isLoading = true;
		
		// Unused assets are unloaded and a collection is forced after all pages exist, once, at
		// the end of loading.
		ResourcesBundle.UnloadUnusedAssets();
		System.GC.Collect();
		yield return null;
	}

	/** *********************************************************************
	public: <br> 스테이지 활성화시 <br>
	***************************************************************************
	*/
	public override void Deactivate()
	{
		base.Deactivate();
	}

	/** *********************************************************************
	public: <br> 매프레임 Update() 필요시 페이지로 to_SUB <br>
	***************************************************************************
	*/
	public override void Update()
	{
		// Skips all page updates while ProgressLoad is still filling the page table.
		if (!_isLoading) 
			return;
		base.Update();
	}
	
}
