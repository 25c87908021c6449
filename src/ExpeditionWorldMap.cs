/*
 * Shows the expedition world map. Each stage node is built from a hidden sample and then drawn as
 * cleared or with its first prize, one node per frame. A user marker sits on the last cleared
 * node, and after a won battle it plays a disappear/appear Spine sequence to move to the new node.
 * Ending or waiving the expedition sends expedition_end, then expedition_info, then closes the
 * page. Hero and enemy max HP are worked out again on each activation. ExpeditionWorldMapNode
 * draws a single node, MarkerChangePage handles the marker selection panel, and FullCinemaCaption
 * picks timed captions from a language table.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExpeditionWorldMap : BasePage 
{
	// 이동 시 활성화(이동하지 못하도록 막기)
	private bool _isPlayAni = false;
	// 마지막 스테이지 완료 후 추가 요청이 있을 경우 이후 액션 방지
	private bool _isRequestEnd = false;
	// 탈주 시 퀘스트 리스트 요청 후 최종 
	private bool _isWaive = false;
	private GameObject _pageGo          = null;
	private GameObject _titleGo         = null;
	private GameObject _nodeSample      = null;
	private List<ExpeditionWorldMapNode> _nodeList = new List<ExpeditionWorldMapNode>();
	/// <summary>
	/// Nodes waiting for Update to draw them; a null value, or a stage whose Id is not past
	/// LastClearStage, draws the node as cleared.
	/// </summary>
	private Dictionary<ExpeditionWorldMapNode, ExpeditionStage> _nodeDrawList = new Dictionary<ExpeditionWorldMapNode,ExpeditionStage>();
	/// <summary>
	/// Created once per activation and subscribed to Spine events there; Deactivate and Uninit
	/// release it.
	/// </summary>
	private MarkerData _marker                       = null;
	private HeroNaviExpedition _heroNaviExpedition = null;
	private ExpeditionBattle _expeditionBattle = null;
	private GameObject _nodePicture = null;
	private GameObject _nodeBox = null;
	private GameObject _markerObject = null;
    public override string GetPageName()
    {
        return "ExpeditionWorldMap";
    }
    /// <summary>
    /// Loads the page and hides its title and node sample. It creates the hero navi and battle
    /// helpers and loads the marker and prize prefabs that later node draws clone.
    /// </summary>
    public override void Init()
    {
        base.Init();

		// The title is set two layers above the page, and SetMarkerParent puts the marker on that
		// same layer.
		_pageGo               = Util.AddUiPage(14, "UiPage/UI_Expedition_WorldMap");
		_pageGo.SetActive(false);

		_titleGo           = _pageGo.transform.FindChild("Anchor/Chapter_title").gameObject;
		_titleGo.SetActive(false);
		NGUITools.SetLayer(_titleGo, _pageGo.layer + 2);

		_nodeSample        = _pageGo.transform.FindChild("Anchor/Node").gameObject;
		_nodeSample.SetActive(false);

		_heroNaviExpedition = new HeroNaviExpedition();
		_heroNaviExpedition.Init(_pageGo.transform.FindChild("Anchor/HeroNavi_Expedition").gameObject, null);

		_expeditionBattle = new ExpeditionBattle();
		_expeditionBattle.Init();

		_markerObject = ResourcesBundle.Load("Marker/Marker_001", typeof(GameObject)) as GameObject;
		_nodePicture = ResourcesBundle.Load("Dungeon/Node_picture", typeof(GameObject)) as GameObject;
		_nodeBox = ResourcesBundle.Load("Dungeon/Node_nomal_boxUi", typeof(GameObject)) as GameObject;
    }
    /// <summary>
    /// The IsInit guard lets Deactivate and an outer teardown both call this without releasing
    /// things twice.
    /// </summary>
    public override void Uninit()
    {
		if( IsInit() == false )
			return;

        base.Uninit();

		for( int i = 0; i < _nodeList.Count; ++i )
			_nodeList[i].Uninit();

		_nodeList.Clear();

		_expeditionBattle.Uninit();
		_expeditionBattle = null;

		_heroNaviExpedition.Uninit();
		_heroNaviExpedition = null;

		if( _marker != null )
			_marker.Uninit();

		_marker             = null;

		_titleGo = null;

		_nodeSample = null;

		Object.Destroy(_pageGo);
		_pageGo = null;
    }
    /// <summary>
    /// The order matters. The end check runs first, the flags are reset, and stats are rebuilt. The
    /// marker must be placed on a node before SetScrollView reads its world position. The clear
    /// animation starts last, only when a battle prize is pending.
    /// </summary>
    public override void Activate()
    {
		if( IsInit() == false )
			Init();

		// A finished or failed expedition raises a message box tagged "ExpeditionEnd", and
		// OnMsgBoxHandler turns that into the expedition_end request.
		CheckExpeditionEnd();

        base.Activate();

		_isRequestEnd = false;
		_isWaive = false;

		SetHeroFinalStats();

		// The Spine event hook is added only when the marker is created, so each new marker object
		// is subscribed once.
		if( _marker == null )
		{
			_marker = new MarkerData(MarkerData.Type.User);
			_marker._marker = Util.CreateGameObject(_markerObject, null, false);
			_marker._marker.GetComponent<SkeletonAnimation>().state.Event += state_Event;
		}

		// Indices whose Node_ transform is not found are skipped, so a list position matches a
		// node index only when every transform from 0 upward exists.
		for( int i = 0; i <= GameData._expeditionData.GetStageCount(); ++i )
		{
			string path = string.Format("Anchor/Scroll_Map/scroll_view_item_parent/Stage_001/NodeMap/Node_{1}", GameData._expeditionData.Level, i);
			Transform traParent = _pageGo.transform.Find(path);
			if( traParent != null )
			{
				ExpeditionWorldMapNode node = new ExpeditionWorldMapNode();
				node.Init(i, traParent.gameObject, _nodeSample, new ExpeditionWorldMapNode.OnClickHandler(OnClickNode), _nodePicture, _nodeBox);
				node.Active();
				_nodeList.Add(node);

				// With no pending prize the marker goes straight to LastClearStage. With a prize
				// it starts one node earlier, and state_Event moves it forward.
				if( GameData._expeditionData.BattlePrize == null )
				{
					if( i == GameData._expeditionData.LastClearStage )
					{
						SetMarkerParent(traParent);

						_nodeDrawList.Add(node, null);
					}
				}
				else
				{
					if( i == GameData._expeditionData.LastClearStage - 1 )
						SetMarkerParent(traParent);
				}

				// Example with LastClearStage 3 and no prize: nodes 0 to 3 are queued with null
				// and draw as cleared. Nodes 4 and up are queued with their stage, so they show
				// prizes.
				if( i < GameData._expeditionData.LastClearStage )
				{
					if( _nodeDrawList.ContainsKey(node) == false )
						_nodeDrawList.Add(node, null);
				}
				else
				{
					if( _nodeDrawList.ContainsKey(node) == false )
						_nodeDrawList.Add(node, GameData._expeditionData.GetStageFromId(i));
				}
			}
		}

		// 마커 세팅
		UserData.Marker marker = GameData._userData.GetActiveMarker();
		// Without an active user marker the marker object keeps its default look and active state.
		if( marker != null )
		{
			string parts = TableData.GetStr("db_marker", marker._code, "partscode");
			_marker.ChangeMarker(System.Convert.ToInt32(parts));
			_marker._marker.SetActive(true);
		}

		SetScrollView();

		_pageGo.SetActive(true);
		
		ShowTitle();

		_heroNaviExpedition.Active(true);
		_heroNaviExpedition.SetPossibleSelect(false);

		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_원정);
		CommonUi._topUiOfCampPage.ActiveScochStonePoint();

		// 보상이 있을 경우 마커 이동 및 표시
		if( GameData._expeditionData.BattlePrize != null )
		{
			// 마커 이동 연출 (100, 0, 0 떨굴 곳에 마이너스/ 아이템 나올 곳에 보상 세팅)
			PlayClearStageAni();
		}
    }
	/// <summary>
	/// Snaps the marker to the node's origin at a fixed 232 scale in idle pose, on the same layer
	/// as the title.
	/// </summary>
	void SetMarkerParent(Transform parent)
	{
		_marker._marker.transform.parent = parent;
		_marker._marker.transform.localPosition = Vector3.zero;
		_marker._marker.transform.localScale = new Vector3(232, 232, 0);
		Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(), "Idle");
		NGUITools.SetLayer(_marker._marker, _pageGo.layer + 2);
	}
    /// <summary>
    /// Clears BattlePrize so the next Activate does not replay the clear animation.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();

		_isRequestEnd = false;
		_isWaive = false;

		GameData._expeditionData.BattlePrize = null;

		if( _marker != null )
			_marker.Uninit();

		_marker             = null;

		for( int i = 0; i < _nodeList.Count; ++i )
			_nodeList[i].Uninit();

		_nodeList.Clear();

		_heroNaviExpedition.Deactive();

		_pageGo.SetActive(false);

		_nodeDrawList.Clear();

		// StartBattle activates the battle before calling this, so the page stays initialised
		// while a battle runs and is fully torn down only otherwise.
		if( _expeditionBattle.IsActive() == false )
			Uninit();
    }
    /// <summary>
    /// Draws at most one queued node per frame and removes it. A map of N nodes therefore finishes
    /// drawing after N frames.
    /// </summary>
    public override void Update()
    {
		if( _nodeDrawList.Count > 0 )
		{
			Dictionary<ExpeditionWorldMapNode, ExpeditionStage>.Enumerator e = _nodeDrawList.GetEnumerator();
			e.MoveNext();

			if( e.Current.Value != null )
			{
				if( e.Current.Value.Id > GameData._expeditionData.LastClearStage )
					e.Current.Key.Draw(e.Current.Value);
				else
					e.Current.Key.Draw(null);
			}
			else
				e.Current.Key.Draw(null);

			_nodeDrawList.Remove(e.Current.Key);
		}

		_expeditionBattle.Update();

        base.Update();

		_heroNaviExpedition.Update();
    }
    public override void LateUpdate()
    {
        base.LateUpdate();

		_expeditionBattle.LateUpdate();
    }

    /// <summary>
    /// The waive and end flow is an expedition_end request, then ExpeditionEndOutput asks for
    /// expedition_info, then ExpeditionInfoOutput closes the page. After a waive it first shows a
    /// confirmation box whose "Waive_Ok" tag leads to Close.
    /// </summary>
    public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        var eventProcessed = false;

		switch( gameEvent )
		{
		case Pj1.GameEvent.ExpeditionEndOutput :
			Pj1.RequestWww("expedition_info", Protocol.ExpeditionInfo.MakeInput(), true);
			eventProcessed = true;
			break;
		case Pj1.GameEvent.ExpeditionInfoOutput :
			{
				if( _isWaive == true )
					CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 101, null, "Waive_Ok", null, BasicMsgBox.Icon.None);
				else
					Close();
			}
			eventProcessed = true;
			break;
		}
        return eventProcessed;
    }

    /// <summary>
    /// Clicks are ignored while the marker animation plays and once an end request has been sent,
    /// so the map cannot be used during those states.
    /// </summary>
    public override void OnClick(GameObject uiObj)
    {
		if( IsActive() == false )
			return;

		if( _isPlayAni == true )
			return;

		if( _isRequestEnd == true )
			return;

		base.OnClick(uiObj);

		switch( uiObj.name )
		{
		case "Bn_Close"	:
			Close();
			break;
		case "Bn_BattleStart"	:
			StartBattle();
			break;
		case "Bn_Waive"	:
			// The "Waive" tag is passed in the second data slot, so OnMsgBoxHandler reads it from
			// d2 for Button02.
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 106, null, (object)null, "Waive", BasicMsgBox.Icon.None);
			break;
		}
    }

	/// <summary>
	/// After the base close it sets EpisodePage as the next page and stops any battle still active.
	/// </summary>
	public override void Close()
	{
		base.Close();

		SetNextPage("EpisodePage");

		if( _expeditionBattle.IsActive() == true )
			_expeditionBattle.Deactive();
	}

	void OnClickNode(int index)
	{
	}

	/// <summary>
	/// Completion is checked before game over. Both boxes carry the same "ExpeditionEnd" tag, so
	/// either one ends the expedition.
	/// </summary>
	void CheckExpeditionEnd()
	{
		if( GameData._expeditionData.CompleteExpedition() == true )
		{
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 103, null, "ExpeditionEnd", null, BasicMsgBox.Icon.None);
		}
		else if( GameData._expeditionData.GameOverExpedition() == true )
		{
			CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 104, null, "ExpeditionEnd", null, BasicMsgBox.Icon.None);
		}
	}

	/// <summary>
	/// The battle must be activated before Deactivate, because Deactivate checks it to decide
	/// whether to Uninit.
	/// </summary>
	void StartBattle()
	{
		// 페이드 인/아웃
		Util.FadeIn(1, 0.5F);
		
		_expeditionBattle.Active();

		Deactivate();
	}

	/// <summary>
	/// Rebuilds max HP for party members and for enemies on stages not yet cleared, before any node
	/// or battle reads them.
	/// </summary>
	void SetHeroFinalStats()
	{
		// 캐릭터 기본 정보 설정(레벨, HP, MP, SP...)
		GameData._expeditionData.ApplyHeroDefaultData();

		for( int i = 0; i < GameData._expeditionData.GetMembersCount(); ++i )
		{
			HeroData.Hero hero = GameData._expeditionData.GetMember(i);

			// HP
			var mapOut = Formula.GetHtCoreFinalStat(hero, null, true, true, true);
			hero._hpMax = System.Convert.ToInt32(mapOut[ItemUtil.Atrb.생명]);

			Dictionary<ItemUtil.Atrb, int> item_bonus_hash = GameData._userData.GetMarkerBonus();
			var bonus = item_bonus_hash[ItemUtil.Atrb.생명];
			// Marker bonus example: with bonus 20 and base max HP 1000, uprate is 1.2 and _hpMax
			// becomes 1200. An unset HP of -1 is filled only inside this branch.
			if (bonus > 0)
			{
				float uprate = (100 + bonus) / 100f;
				float uphp = uprate * hero._hpMax;
				hero._hpMax = (int)uphp;
				
				if (hero._hp == -1)
				{
					hero._hp = hero._hpMax;
				}
			}

			mapOut.Clear();
		}

		for( int i = 0; i < GameData._expeditionData.GetStageCount(); ++i )
		{
			ExpeditionStage stage = GameData._expeditionData.GetStageFromIndex(i);
			// Only stages past LastClearStage are processed; enemies of cleared stages keep their
			// values.
			if( stage.Id > GameData._expeditionData.LastClearStage )
			{
				for( int j = 0; j < stage.Team._dpHeroList.Count; ++j )
				{
					ExpeditionEnemy dp = stage.Team._dpHeroList[j] as ExpeditionEnemy;
					if( dp != null )
					{
						// 더미 타입의 HP계산
						// HP는 최대값 100%로 한다.

						HeroData.Hero heroDummy = new HeroData.Hero();
						heroDummy._id				= dp._id;
						heroDummy._code				= dp._code;
						heroDummy._level			= dp._level;
						heroDummy._hp				= dp.Hp;
						heroDummy._mp				= dp.Mp;
						heroDummy._sp				= dp.Sp;

						var mapOutDp = Formula.GetHtCoreFinalStat(heroDummy, null, false, false, true);

						dp.HpMax = System.Convert.ToInt32(mapOutDp[ItemUtil.Atrb.생명]);
						var bonusDp = dp.GetFinalStatsBonus("hp_max_r");
						// Example: with a hp_max_r bonus of 10 and a base of 500, HpMax becomes
						// 550. A bonus of 0 leaves it unchanged, and HP of -1 then becomes full.
						dp.HpMax = (int)(((float)(100f + bonusDp) / 100f) * dp.HpMax);

						if( dp.Hp == -1 )
							dp.Hp = dp.HpMax;
					}
				}
			}
		}
	}

	/// <summary>
	/// Centres the map on the marker, then clamps the scroll between 0 and the last offset and
	/// moves the clip region to match.
	/// </summary>
	void SetScrollView()
	{
		UIPanel panel = _pageGo.transform.Find("Anchor/Scroll_Map").GetComponent<UIPanel>();
		panel.clipRange = new Vector4(0, 0, panel.clipRange.z, panel.clipRange.w);
		panel.transform.localPosition = Vector3.zero;
		float current = _marker._marker.transform.position.x;
		float width = _pageGo.transform.Find("Anchor/Scroll_Map/scroll_view_item_parent/Sprite_Bg").GetComponent<UISprite>().width;
		// Example: with a background width of 2000 and a clip width of 800, last is 1200. A local
		// x of -1500 is clamped to -1200, and clip x becomes 1200.
		float last = width - panel.clipRange.z;

		panel.transform.position = new Vector3(-current, 0, 0);

		if( panel.transform.localPosition.x > 0 )
		{
			panel.transform.localPosition = Vector3.zero;
			Vector4 c = panel.clipRange;
			c.x = 0;
			panel.clipRange = c;
		}
		else if( panel.transform.localPosition.x < -last )
		{
			panel.transform.localPosition = new Vector3(-last, 0, 0);
			Vector4 c = panel.clipRange;
			c.x = last;
			panel.clipRange = c;
		}
		else
		{
			Vector4 c = panel.clipRange;
			c.x = -panel.transform.localPosition.x;
			panel.clipRange = c;
		}
	}

	/// <summary>
	/// Any button other than Button02 is handled like Button01, so dismissing an end box still
	/// sends expedition_end.
	/// </summary>
	void OnMsgBoxHandler(BasicMsgBox.Button btn, object d1, object d2)
	{
		// 퇴각과 모두 처치 보상 확인완료했을 때는 추가 이동/진행은 못하게 해야함(!)
		if( btn == BasicMsgBox.Button.Button01 )
		{
			string str = d1 as string;
			if( str == "ExpeditionEnd" )
			{
				_isRequestEnd = true;
				Pj1.RequestWww("expedition_end", Protocol.ExpeditionEnd.MakeInput(), true);
			}
			else if( str == "Waive_Ok" )
				Close();
		}
		else if( btn == BasicMsgBox.Button.Button02 )
		{
			// Only Button02 of the waive box starts a waive; it sets both flags before the
			// request.
			string str = d2 as string;
			if( str == "Waive" )
			{
				_isRequestEnd = true;
				_isWaive = true;
				Pj1.RequestWww("expedition_end", Protocol.ExpeditionEnd.MakeInput(), true);
			}
		}
		else
		{
			string str = d1 as string;
			if( str == "ExpeditionEnd" )
			{
				_isRequestEnd = true;
				Pj1.RequestWww("expedition_end", Protocol.ExpeditionEnd.MakeInput(), true);
			}
			else if( str == "Waive_Ok" )
				Close();
		}
	}

	void ShowTitle()
	{
		_titleGo.SetActive(false);

		// Example: expedition Level 3 looks up the chapter key "ep6ch3".
		string text = TableData.GetStr("db_text_chapter_title", string.Format("ep6ch{0}", GameData._expeditionData.Level), "text");
		
		UILabel lb = _titleGo.transform.Find("Chapter_title/Chapter_name").GetComponent<UILabel>();
		lb.text = text;

		lb = _titleGo.transform.Find("Chapter_title/Chapter_Num").GetComponent<UILabel>();
		lb.text = string.Empty;

		_titleGo.GetComponent<FeedBackComponent>()._bActive = true;
		
		_titleGo.SetActive(true);
	}

	/// <summary>
	/// Locks the page and the top UI until the AppearEnd Spine event releases them.
	/// </summary>
	void PlayClearStageAni()
	{
		_isPlayAni = true;
		CommonUi._topUiOfCampPage.OnClickEvent = false;
		Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(),
				"Marker_Disapeear",
				"Idle");
	}

	/// <summary>
	/// Spine events drive the move. DisAppearEnd reparents the marker to the LastClearStage node
	/// and plays its appear clip. AppearEnd plays the node's reward animation, unlocks input and
	/// checks again for the expedition end.
	/// </summary>
	void state_Event(object sender, Spine.EventTriggeredArgs e)
	{
		if( e.Event.Data.String == "DisAppearEnd" )
		{
			string path = string.Format("Anchor/Scroll_Map/scroll_view_item_parent/Stage_001/NodeMap/Node_{1}", GameData._expeditionData.Level, GameData._expeditionData.LastClearStage);
			Transform traParent = _pageGo.transform.Find(path);
			SetMarkerParent(traParent);
			Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(),
					"Marker_Apeear",
					"Idle");
		}
		else if( e.Event.Data.String == "AppearEnd" )
		{
			// This indexes by list position, which equals the stage index only when no node before
			// it was skipped in Activate.
			_nodeList[GameData._expeditionData.LastClearStage].PlayGetItemAni();

			_isPlayAni = false;
			CommonUi._topUiOfCampPage.OnClickEvent = true;

			CheckExpeditionEnd();
		}
	}
}

/// <summary>
/// One map node cloned from the sample. Draw switches it between cleared and prize display, and
/// PlayGetItemAni shows up to three reward icons and then marks it cleared.
/// </summary>
public class ExpeditionWorldMapNode
{
	public delegate void OnClickHandler(int index);

	private OnClickHandler _onClickHandler = null;

	private int			_index = -1;
	private bool		_isActive = false;

	private GameObject  _nodeGo		= null;
	private Transform   _nodeTr		= null;

	private GameObject  _getAniGo	= null;
	private GameObject  _nodePicture = null;
	private GameObject  _nodeBox = null;

	public ExpeditionWorldMapNode()
	{
	}

	/// <summary>
	/// The sample and its Prize parts are switched on while it is cloned and the sample is switched
	/// off again afterwards. The clone's Prize parts stay hidden until Draw.
	/// </summary>
	public void Init(int index, GameObject parent, GameObject sample, OnClickHandler onClickHandler, GameObject pictureGo, GameObject boxGo)
	{
		_index            = index;
		_onClickHandler   = onClickHandler;

		sample.SetActive(true);
		sample.transform.Find("Prize").gameObject.SetActive(true);
		sample.transform.Find("Prize/Item_Box").gameObject.SetActive(true);
		_nodeGo           = Util.AddChild(parent, sample);
		_nodeTr           = _nodeGo.transform;
		_nodeGo.SetActive(false);
		// Prize pictures, boxes and the three effect sprites sit one layer above the node.
		NGUITools.SetLayer(_nodeGo.transform.Find("Prize/Item_Box").gameObject, _nodeGo.layer + 1);
		NGUITools.SetLayer(_nodeGo.transform.Find("Prize/Picture").gameObject, _nodeGo.layer + 1);
		_nodeTr.FindChild("Prize").gameObject.SetActive(false);
		_nodeTr.FindChild("Prize/Picture").gameObject.SetActive(false);
		_nodeTr.FindChild("Prize/Item_Box").gameObject.SetActive(false);
		sample.SetActive(false);

		_getAniGo = _nodeGo.transform.Find("Item").gameObject;
		_getAniGo.SetActive(false);
		NGUITools.SetLayer(_nodeTr.FindChild("Sprite_SilverEffect").gameObject, _nodeGo.layer + 1);
		NGUITools.SetLayer(_nodeTr.FindChild("Sprite_GoldEffect").gameObject, _nodeGo.layer + 1);
		NGUITools.SetLayer(_nodeTr.FindChild("Sprite_PolishEffect").gameObject, _nodeGo.layer + 1);

		_nodePicture = pictureGo;
		_nodeBox = boxGo;
	}

	public void Uninit()
	{
		_onClickHandler   = null;
		_getAniGo      = null;

		Object.Destroy(_nodeGo);
		_nodeGo           = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Active()
	{
		_isActive         = true;
		_nodeGo.SetActive(_isActive);
	}

	public void Deactive()
	{
		_isActive         = false;
		_nodeTr.FindChild("Sprite_SilverEffect").gameObject.SetActive(false);
		_nodeTr.FindChild("Sprite_GoldEffect").gameObject.SetActive(false);
		_nodeTr.FindChild("Sprite_PolishEffect").gameObject.SetActive(false);
		_nodeGo.SetActive(_isActive);
	}

	/// <summary>
	/// The handler fires only for an active node and only when the clicked object is the node root
	/// itself.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if( IsActive() == false )
			return;

		if( uiObj != _nodeGo )
			return;

		if( _onClickHandler != null )
			_onClickHandler(_index);
	}

	/// <summary>
	/// Passing null marks the node cleared and hides all prize art and effects. Otherwise only the
	/// stage's first prize sets the art.
	/// </summary>
	public void Draw(ExpeditionStage stage)
	{
		if( stage == null )
		{
			_nodeTr.FindChild("Sprite_Clear").gameObject.SetActive(true);
			_nodeTr.FindChild("Prize").gameObject.SetActive(false);
			_nodeTr.FindChild("Node").gameObject.SetActive(false);
			_nodeTr.FindChild("Sprite_Next").gameObject.SetActive(false);
			_nodeTr.FindChild("Sprite_SilverEffect").gameObject.SetActive(false);
			_nodeTr.FindChild("Sprite_GoldEffect").gameObject.SetActive(false);
			_nodeTr.FindChild("Sprite_PolishEffect").gameObject.SetActive(false);
		}
		else
		{
			CommonPrize prize = stage.GetPrize(0);
			if( prize.IsItem == true )
			{
				GameObject boxGo = _nodeTr.FindChild("Prize/Item_Box").gameObject;
				boxGo.SetActive(true);

				GameObject temp = Util.AddUiObj(boxGo, _nodeBox, true);
				SkeletonAnimation ani = temp.GetComponent<SkeletonAnimation>();
				// Example: index 6 gives 6 / 14 * 7 = 3.0, which plays "Idle3".
				Ani.Play(ani, string.Format("Idle{0:D0}", (int)((float)_index / 14.0F * 7)));
			}
			else if( prize.IsPicture == true )
			{
				GameObject pictureGo = _nodeTr.FindChild("Prize/Picture").gameObject;
				pictureGo.SetActive(true);

				Util.AddUiObj(pictureGo, _nodePicture, true);
			}
			else if( prize.Type == CommonPrize.CommonType.Stone )
			{
				// Example: a count of 7 gives 7 / 2 + 1 = 4, so "polish_stone4". Any count of 8 or
				// more is capped at 5.
				int quotient = (prize.GetParam(CommonPrize.ParamType.count) / 2) + 1;
				if( quotient > 5 )
					quotient = 5;
				string temp = string.Format("polish_stone{0}", quotient);
				_nodeTr.FindChild("Prize/Sprite_ScochStone").GetComponent<UISprite>().spriteName = temp;
				_nodeTr.FindChild("Prize/Sprite_ScochStone").GetComponent<UISprite>().MakePixelPerfect();
				_nodeTr.FindChild("Prize/Sprite_ScochStone").gameObject.SetActive(true);
				_nodeTr.FindChild("Sprite_PolishEffect").gameObject.SetActive(true);
			}
			else if( prize.Type == CommonPrize.CommonType.Gold )
			{
				// Example: a count of 12 gives 12 / 5 + 1 = 3, so "icon_goldcoin3".
				int quotient = (prize.GetParam(CommonPrize.ParamType.count) / 5) + 1;
				if( quotient > 5 )
					quotient = 5;
				string temp = string.Format("icon_goldcoin{0}", quotient);
				_nodeTr.FindChild("Prize/Sprite_Gold").GetComponent<UISprite>().spriteName = temp;
				_nodeTr.FindChild("Prize/Sprite_Gold").GetComponent<UISprite>().MakePixelPerfect();
				_nodeTr.FindChild("Prize/Sprite_Gold").gameObject.SetActive(true);
				_nodeTr.FindChild("Sprite_GoldEffect").gameObject.SetActive(true);
			}
			else if( prize.Type == CommonPrize.CommonType.Silver )
			{
				// Example: a count of 3000 gives 3000 / 1500 + 1 = 3, so "icon_silvercoin3".
				int quotient = (prize.GetParam(CommonPrize.ParamType.count) / 1500) + 1;
				if( quotient > 5 )
					quotient = 5;
				string temp = string.Format("icon_silvercoin{0}", quotient);
				_nodeTr.FindChild("Prize/Sprite_Silver").GetComponent<UISprite>().spriteName = temp;
				_nodeTr.FindChild("Prize/Sprite_Silver").GetComponent<UISprite>().MakePixelPerfect();
				_nodeTr.FindChild("Prize/Sprite_Silver").gameObject.SetActive(true);
				_nodeTr.FindChild("Sprite_SilverEffect").gameObject.SetActive(true);
			}

			// The next marker appears only on the stage right after the last cleared one.
			bool b = stage.Id == GameData._expeditionData.LastClearStage + 1;
			_nodeTr.FindChild("Sprite_Next").gameObject.SetActive(b);
			_nodeTr.FindChild("Node").gameObject.SetActive(true);
			_nodeTr.FindChild("Prize").gameObject.SetActive(true);
			_nodeTr.FindChild("Sprite_Clear").gameObject.SetActive(false);
		}
	}

	public void PlayGetItemAni()
	{
		ExpeditionStage stage = GameData._expeditionData.GetStageFromId(_index);
		// Slots "001" to "003" take prizes in order. With a PrizeCount of 2, slot 003 is hidden.
		for( int i = 0; i < 3; ++i )
		{
			string path = string.Format("{0:000}", i + 1);
			GameObject go = _getAniGo.transform.Find(path).gameObject;
			if( i < stage.PrizeCount )
			{
				string spriteName = string.Empty;
				if( stage.GetPrize(i).Type == CommonPrize.CommonType.Silver )
					spriteName = "icon_silvercoin";
				else if( stage.GetPrize(i).Type == CommonPrize.CommonType.Gold )
					spriteName = "icon_goldcoin";
				else if( stage.GetPrize(i).Type == CommonPrize.CommonType.Stone )
					spriteName = "polish_stone1";
				else if( stage.GetPrize(i).IsItem == true )
					spriteName = "icon_weaponbox";
				else if( stage.GetPrize(i).IsPicture == true )
					spriteName = "Icon_pic";
				go.transform.Find("Sprite").GetComponent<UISprite>().spriteName = spriteName;
				go.SetActive(true);
			}
			else
				go.SetActive(false);
		}

		// Turning the group off and then on gives its children a new enable even if it was already
		// shown.
		_getAniGo.SetActive(false);
		_getAniGo.SetActive(true);

		Draw(null);
	}
}

/// <summary>
/// Holds the selected marker code and renders its name, sprite and effect text. Its popup scroll
/// reports a choice through MarkerSelect.
/// </summary>
public class MarkerChangePage
{
	private bool				_isActive			= false;
	private int					_markerCode			= 0;
	private GameObject			_go					= null;
	private ExpeditionPage		_expeditionPage		= null;
	private PopupMarkerScroll   _popupMarkerScroll	= null;

	public MarkerChangePage()
	{
	}

	public void Init(GameObject go, ExpeditionPage expeditionPage)
	{
		_expeditionPage = expeditionPage;

		_go             = go;
		_popupMarkerScroll = new PopupMarkerScroll();
		_popupMarkerScroll.Init(MarkerSelect);
	}

	public void Uninit()
	{
		_popupMarkerScroll.Uninit();
		_popupMarkerScroll = null;


		_expeditionPage = null;
		_go             = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Active()
	{
		_isActive = true;
	}

	public void Deactive()
	{
		_isActive = false;
	}

	public void Clear()
	{
		_popupMarkerScroll.Clear();
	}

	public void SetMarkerCode(int markerCode)
	{
		_markerCode = markerCode;
	}

	/// <summary>
	/// Example: code 7 uses sprite "marker007". The second effect line is added and the arrow shown
	/// only when func2 is not empty.
	/// </summary>
	public void Draw()
	{
		_go.transform.Find("Name/Label").GetComponent<UILabel>().text = TableData.GetStr("db_marker", _markerCode.ToString(), "name");
		_go.transform.Find("Sprite_Marker").GetComponent<UISprite>().spriteName = string.Format("marker{0:000}",_markerCode);

		string text_func1 = TableData.GetStr("db_marker", _markerCode.ToString(), "func1");
		string text_func2 = TableData.GetStr("db_marker", _markerCode.ToString(), "func2");

		string out_text = text_func1;

		if (text_func2 != string.Empty && text_func2.Length > 0)
		{
			out_text = string.Format("{0}\n{1}", out_text, text_func2);
		}

		_go.transform.Find("Sprite_Arrow_1").gameObject.SetActive(text_func2 != string.Empty);
		_go.transform.Find("Label_Option").GetComponent<UILabel>().text = out_text;
	}

	public void OnClick(GameObject uiObj)
	{
		if( uiObj.name == "Bn_Marker_Change" )
		{
			_expeditionPage.DeselectHeroNavi();
			_popupMarkerScroll.Active(_markerCode);
		}
		else
			_popupMarkerScroll.OnClick(uiObj);
	}

	/// <summary>
	/// A request is sent only when the selection differs from the active marker, and local data is
	/// updated right away without waiting for a reply.
	/// </summary>
	public void RequsetMarkerActive()
	{
		string markerCode = _markerCode.ToString();
		UserData.Marker activeMarker = GameData._userData.GetActiveMarker();
		if( activeMarker == null || markerCode != activeMarker._code )
		{
			Pj1.RequestWww("marker_active", Protocol.MarkerActive.MakeInput(markerCode), true);
			GameData._userData.ActiveMarker(markerCode);
		}
	}

	/// <summary>
	/// A code of 0 from the popup opens the cash shop instead of selecting a marker. The popup
	/// closes in both cases.
	/// </summary>
	void MarkerSelect(int markerCode)
	{
		if( markerCode != 0 )
		{
			_markerCode = markerCode;
			Draw();
		}
		else
			GoToCashShop();
		
		_popupMarkerScroll.Deactive();
	}

	/// <summary>
	/// Swaps the current page to the cash shop and records the expedition page as the page to
	/// return to.
	/// </summary>
	void GoToCashShop()
	{
		ShopCashPage page = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
		page.Activate();
		Pj1._gameMgr._stageMgr._curStage._curPage = page;
		UiUtil.PreviousPage = _expeditionPage.GetPageGo();

		_expeditionPage.HeroNaviDeactive();
	}
}

/// <summary>
/// Reads a per-movie caption table and returns the caption whose start time has most recently
/// passed, along with its screen offsets.
/// </summary>
public class FullCinemaCaption
{
    class TIMETABLE
    {
        public float _time;
        public float _offsetx;
		public float _offsety;
        public string _caption = string.Empty;
    }

    private float _curOffsetX;
	private float _curOffsetY;

    private List<TIMETABLE> _captionDic = new List<TIMETABLE>();
    private int _timeIdIndexOf = -1;
    
    private float _curCaptionTime = -1.0F;
    private string _curCaptionString = string.Empty;

    public float GetOffsetX()
    {
        return _curOffsetX;
    }
	public float GetOffsetY()
	{
		return _curOffsetY;
	}

    // 캡쳐 리스트를 로드 
    public void LoadCaption(string fileName)
    {
        fileName = string.Format("db_movie_{0}",fileName);
        
        string path = string.Empty;
        path = TableData.GetLangaugeDbPath(fileName);
        Table table = new Table();
        BinaryDBParser.BinaryKeyDBParser(fileName, path, table);

        // Each row key is the start time, and value columns 1, 2 and 3 hold the x offset, the y
        // offset and the caption text.
        foreach (var cap in table._rows)
        {
            TIMETABLE temp = new TIMETABLE();
            temp._time = System.Convert.ToSingle(cap.Key);
            temp._offsetx = System.Convert.ToSingle(cap.Value[1]);
			temp._offsety = System.Convert.ToSingle(cap.Value[2]);
            temp._caption = cap.Value[3];
            _captionDic.Add(temp);
        }
        
        table.Clear();
        table = null;

        _timeIdIndexOf = 0;
    }
    
    /// <summary>
    /// Times earlier than the current caption's time return it unchanged. Otherwise the scan starts
    /// at the stored index and takes the first entry whose time is below duration. The index then
    /// grows by one.
    /// </summary>
    public string GetDurationCaption(float duration)
    {        
        // 이전 캡션 아직 사용된다.
        if (duration < _curCaptionTime)
            return _curCaptionString;

        for (int i = _timeIdIndexOf; i < _captionDic.Count; i++)
        {
            if (duration > _captionDic[i]._time)
            {
                _curCaptionTime = _captionDic[i]._time;
                _curCaptionString = _captionDic[i]._caption;
                _curOffsetX = _captionDic[i]._offsetx;
				_curOffsetY = _captionDic[i]._offsety;

                // Example with times 0.5 and 2.0: a duration of 1.0 takes entry 0, and the index
                // becomes 1. A duration of 1.5 matches nothing and keeps the old caption. A
                // duration of 2.5 takes entry 1.
                _timeIdIndexOf += 1;

                break;
            }
        }

        return _curCaptionString;
    }

    /// <summary>
    /// Resets the list and current caption, so LoadCaption must run again before captions are read.
    /// </summary>
    public void Clear()
    {
        _captionDic.Clear();
        _timeIdIndexOf = -1;
        _curCaptionTime = -1.0F;
        _curCaptionString = string.Empty;
    }
}
