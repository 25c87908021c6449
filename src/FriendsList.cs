/*
 * Runs a friends screen made of a page and its tab controllers. FriendsPage loads the page prefab,
 * creates the friend-list, find, request and invite tab controllers, and passes per-frame updates,
 * clicks and server events to the tabs that report themselves active. The list and request tabs
 * fill a VerticalScroll with cells built from the static Friend data, sort them by name or by
 * recent login, and refresh the count and notice labels when server responses arrive as game
 * events. FriendFindListScrollCell is a search-result row that sends friend requests and removes
 * itself after an animation once the server confirms its request.
 */
using UnityEngine;
using System.Xml;

// -------------------------------------------------------------------------------------------------------------
public class FriendsList
{
	private bool _isActive = false;
	public bool IsActive() { return _isActive; }

	private float _dt = 0.0f;
	private float _aniTime = 0.0f;

	/// <summary>
	/// Counts listed friends whose _has_received_point flag is set. RecieveFriendsList rebuilds it,
	/// TakeHandler lowers it by one per take and AllAccept sets it to zero; its value decides
	/// whether the bulk-accept button shows.
	/// </summary>
	private int hasRecievePointCount = 0;

	private GameObject _tabGo = null;
	private GameObject _friendScrollGo = null;

	private GameObject _btn_allAccept = null;//일괄 수락 버튼
	private GameObject _btn_lbl_Notice = null;

	private FriendsPage _friendsPage = null;
	private VerticalScroll _friendScroll = null;
	private ScrollViewFeedBackComponent _scrollViewFeedBackCom = null;


	/// <summary>
	/// Must run after FriendsPage has created _pageGo, because every object here is found by path
	/// under it. The tab, the bulk-accept button and the notice label start hidden. The feedback
	/// component is added only while the field is null, so it is attached once per Init/Uninit
	/// cycle.
	/// </summary>
	public void Init(FriendsPage friendsPage)
	{
		_friendsPage = friendsPage;
		this._tabGo = this._friendsPage._pageGo.transform.Find("Anchor/Tab_FriendsList").gameObject;
		this._tabGo.SetActive(false);

		this._btn_allAccept = this._tabGo.transform.Find("FriendsList/Bn_All_Accept").gameObject;
		this._btn_lbl_Notice = this._tabGo.transform.Find("Label_Notice").gameObject;
		this._btn_allAccept.SetActive(false);
		this._btn_lbl_Notice.SetActive(false);

		this._friendScrollGo = this._tabGo.transform.Find("FriendsList/Scroll_View").gameObject;
		this._friendScroll = new VerticalScroll();
		this._friendScroll.Init(this._friendScrollGo);

		if(this._scrollViewFeedBackCom == null)
		{
			this._scrollViewFeedBackCom = this._friendScrollGo.AddComponent<ScrollViewFeedBackComponent>();
			this._scrollViewFeedBackCom.Init(this._friendScrollGo.GetComponent<UIScrollView>(), this._friendScrollGo.transform.FindChild("scroll_view_item_parent").gameObject);
		}
	}

	
	/// <summary>
	/// Nothing is destroyed here; FriendsPage.Uninit destroys the page object that owns these
	/// children.
	/// </summary>
	public void Uninit()
	{
		this._scrollViewFeedBackCom = null;
		this._friendsPage = null;
		this._friendScroll.Uninit();
		this._friendScroll = null;
		this._btn_allAccept = null;
		this._btn_lbl_Notice = null;
		this._tabGo = null;
	}

	
	/// <summary>
	/// Besides toggling the tab, this swaps the On/Off pair of the game-friend tab button so that
	/// one of the two is visible: true shows Bn_GameFriend_On and hides Bn_GameFriend_Off.
	/// </summary>
	public void SetActive(bool isAct)
	{
		if(isAct == true)
			this.Active();
		else
			this.Deactive();

		this._friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_GameFriend_On").gameObject.SetActive(isAct);
		this._friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_GameFriend_Off").gameObject.SetActive(!isAct);
	}

	
	/// <summary>
	/// Only sends the friend_list request. The scroll is filled later, when the response comes back
	/// as FriendListOutput through OnGameEvent.
	/// </summary>
	public void Active()
	{
		this._isActive = true;

		Pj1.RequestWww("friend_list", Protocol.FriendList.MakeInput(), true);

		this._tabGo.SetActive(this._isActive);
	}

	
	public void Deactive()
	{
		this._isActive = false;
		this._tabGo.SetActive(this._isActive);

		// Because the scroll is cleared here, reopening the tab starts from an empty scroll until
		// the next friend_list response rebuilds it.
		this._friendScroll.ClearItem();
	}

	
	public void Update()
	{
		if(this._friendScroll != null)
			this._friendScroll.Update();
	}

	
	public void LateUpdate()
	{
		if(this._friendScroll != null)
			this._friendScroll.LateUpdate();
	}
	
	
	/// <summary>
	/// Returns true for the events this tab consumes, so FriendsPage can report them handled; other
	/// events return false. A new friend list is re-sorted by name, which also resets the sort
	/// buttons to the name state.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch(gameEvent)
		{
		case Pj1.GameEvent.AnimationTimeSecPass:
			return true;
		case Pj1.GameEvent.FriendListOutput:
			this.RecieveFriendsList(eventData as XmlDocument);
			this.Sort("Bn_Sort_Name_Off");

			return true;
		case Pj1.GameEvent.FriendPointTakeOutput:
			this.RecieveFriendPoint(eventData as XmlDocument);

			return true;
		case Pj1.GameEvent.FriendPointGiveOutput:
			this.RecieveGivePoint(eventData as XmlDocument);
			return true;
		case Pj1.GameEvent.FriendBreakOutput:
			this.FriendCountView();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Ignores clicks while the tab is hidden, since FriendsPage also forwards clicks that belong
	/// to the page itself.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if(this.IsActive() == false) return;

		switch(uiObj.name)
		{
		case "Bn_Sort_Name_Off":
		case "Bn_Sort_Connect_Off":
			this.Sort(uiObj.name);
			break;
		case "Bn_All_Accept":
			this.AllAccept();
			break;
		}
	}

	/// <summary>
	/// Builds one cell per entry of the FRIEND list, in list order, and counts pending point gifts
	/// along the way. Each cell gets TakeHandler to report a single take and the scroll's
	/// DeleteCell to remove itself. Example: five friends, two of them with _has_received_point
	/// set, give a count of 2 and a visible bulk-accept button. Repositioning is skipped when the
	/// list is empty.
	/// </summary>
	private void RecieveFriendsList(XmlDocument outputDoc)
	{

		this._friendScroll.ClearItem();
		this.hasRecievePointCount = 0;
		GameObject scrollCellSample = this._friendScrollGo.transform.Find("Friend_Sample").gameObject;
		for(int i = 0; i < Friend.GetFriendList(Friend.FRIEND_TYPE.FRIEND).Count; i++)
		{
			Friend.FriendData fd = Friend.GetFriendData(i, Friend.FRIEND_TYPE.FRIEND);
			if(fd._has_received_point == true) this.hasRecievePointCount++;
			FriendListScrollCell cell = new FriendListScrollCell();
			cell.Init(this._friendScrollGo, scrollCellSample, fd, this.TakeHandler);
			cell._onDelteHandler = this._friendScroll.DeleteCell;
			this._friendScroll.AddItem(cell);

		}
		this.CheckAllTakeView();
		if(Friend.GetFriendList(Friend.FRIEND_TYPE.FRIEND).Count > 0)
			this._friendScroll.Repositioning();

		this.FriendCountView();
	}

	/// <summary>
	/// A cell calls this after its point is taken. With a count of 1 the count drops to 0 and the
	/// bulk-accept button is hidden.
	/// </summary>
	private void TakeHandler()
	{
		this.hasRecievePointCount--;
		this.CheckAllTakeView();
	}

	/// <summary>
	/// _btn_lbl_Notice is the same Label_Notice object that FriendCountView toggles, and both use
	/// the same test of zero current friends.
	/// </summary>
	private void CheckAllTakeView()
	{
		this._btn_allAccept.SetActive((this.hasRecievePointCount > 0));
		this._btn_lbl_Notice.SetActive(Friend._curFriendCount == 0);
	}

	/// <summary>
	/// Writes the UI text followed by current and maximum friends; for example, 12 current and 50
	/// maximum give "&lt;text&gt; 12/50".
	/// </summary>
	private void FriendCountView()
	{
		this._tabGo.transform.Find("Label_FriendsCount").GetComponent<UILabel>().text = 
			string.Format("{0} {1}/{2}", TextMacro.TextUI.Text_친구, Friend._curFriendCount, Friend._maxFriendCount);

		this._tabGo.transform.Find("Label_Notice").gameObject.SetActive(Friend._curFriendCount == 0);
	}

	/// <summary>
	/// btnName is the Off button that was pressed. Its On sprite is shown and its Off sprite
	/// hidden, while the other pair shows Off. Example: "Bn_Sort_Name_Off" shows Bn_Sort_Name_On
	/// and Bn_Sort_Connect_Off and hides the other two.
	/// </summary>
	private void Sort(string btnName)
	{
		this._tabGo.transform.Find("Bn_Sort_Name_On").gameObject.SetActive(btnName == "Bn_Sort_Name_Off");
		this._tabGo.transform.Find("Bn_Sort_Name_Off").gameObject.SetActive(btnName != "Bn_Sort_Name_Off");
		this._tabGo.transform.Find("Bn_Sort_Connect_On").gameObject.SetActive(btnName == "Bn_Sort_Connect_Off");
		this._tabGo.transform.Find("Bn_Sort_Connect_Off").gameObject.SetActive(btnName != "Bn_Sort_Connect_Off");

		if(btnName == "Bn_Sort_Name_Off")
		{
			this._friendScroll.Sort(Friend.FRIEND_TYPE.FRIEND, VerticalScroll.SortOption.이름순);
		}
		else if(btnName == "Bn_Sort_Connect_Off")
		{
			this._friendScroll.Sort(Friend.FRIEND_TYPE.FRIEND, VerticalScroll.SortOption.최근접속);
		}

		this._scrollViewFeedBackCom.UpdatePos();
	}

	/// <summary>
	/// Reads the point totals from user/friend_point under the response root and pushes the current
	/// value to the top bar. A missing node or attribute raises NullReferenceException, and a
	/// non-numeric value makes Convert.ToInt32 throw FormatException.
	/// </summary>
	private void RecieveFriendPoint(XmlDocument outputDoc)
	{
		XmlNode response = outputDoc.DocumentElement;
		XmlNode p = response.SelectSingleNode("user/friend_point");
		Friend._curFriendPoint = System.Convert.ToInt32(p.Attributes["cur"].Value);
		Friend._maxFriendPoint = System.Convert.ToInt32(p.Attributes["max"].Value);
		
		CommonUi._topUiOfCampPage.UpdateFriendPoint(Friend._curFriendPoint);
	}

	//선물하기
	private void RecieveGivePoint(XmlDocument outputDoc)
	{
		// Makes the same point update as RecieveFriendPoint before handling the gift target.
		XmlNode response = outputDoc.DocumentElement;
		XmlNode p = response.SelectSingleNode("user/friend_point");
		Friend._curFriendPoint = System.Convert.ToInt32(p.Attributes["cur"].Value);
		Friend._maxFriendPoint = System.Convert.ToInt32(p.Attributes["max"].Value);

		CommonUi._topUiOfCampPage.UpdateFriendPoint(Friend._curFriendPoint);



		// The response also names the friend who received the gift. The loop maps each scroll
		// cell's Index back to the FRIEND list, updates the first entry whose _nid matches,
		// redraws only that cell and stops. With no match the list stays unchanged.
		XmlNode o = response.SelectSingleNode("friend_point_give/friend");
		string nid = o.Attributes["nid"].Value;
		string last_point_send = o.Attributes["last_point_send"].Value;
		for(int i = 0; i < this._friendScroll.GetScrollDataCount(); i++)
		{
			Friend.FriendData fd = Friend.GetFriendData(this._friendScroll.GetScrollData(i).Index, Friend.FRIEND_TYPE.FRIEND);
			if(fd._nid == nid)
			{
				fd._last_point_send = last_point_send;
				this._friendScroll.GetScrollData(i).ReflashData();
				break;
			}
		}
	}

	/// <summary>
	/// Sends one friend_point_take request, then clears the pending flags locally without waiting
	/// for the reply; the later FriendPointTakeOutput only updates the point totals. Only cells
	/// whose friend had a pending point are redrawn.
	/// </summary>
	private void AllAccept()
	{
		Pj1.RequestWww("friend_point_take", Protocol.FriendPointTake.MakeInput(string.Empty), true);

		for(int i = 0; i < this._friendScroll.GetScrollDataCount(); i++)
		{
			FriendListScrollCell c = this._friendScroll.GetScrollData(i) as FriendListScrollCell;

			Friend.FriendData fd = Friend.GetFriendData(this._friendScroll.GetScrollData(i).Index, Friend.FRIEND_TYPE.FRIEND);
			if(fd._has_received_point == true)
			{
				fd._has_received_point = false;
				c.ReflashData();
			}
		}

		// Setting the counter to zero, rather than lowering it, keeps it matching the flags just
		// cleared, so CheckAllTakeView hides the bulk-accept button.
		this.hasRecievePointCount = 0;
		this.CheckAllTakeView();
	}
}
#region ui page
// -------------------------------------------------------------------------------------------------------------
public class FriendsPage : BasePage
{
	/// <summary>
	/// Root of the page prefab. The tab controllers look up their objects from it, so it must be
	/// set before their Init runs.
	/// </summary>
	public GameObject _pageGo = null;

	private FriendsList _friendsList = null;
	private FriendsFind _friendsFind = null;
	private FriendsRequest _friendsRequest = null;
	private FriendsInvite _friendsInvite = null;

	public override string GetPageName() { return "FriendsPage"; }
	
	/// <summary>
	/// Creates the page object hidden, then the four tab controllers. Each controller finds its
	/// objects under _pageGo, so they must be created after it.
	/// </summary>
	public override void Init()
	{
		base.Init();
		this._pageGo = Util.AddUiPage(19, "UiPage/UI_FriendPage");
		this._pageGo.SetActive(false);

		this._friendsList = new FriendsList();
		this._friendsList.Init(this);

		this._friendsFind = new FriendsFind();
		this._friendsFind.Init(this);

		this._friendsRequest = new FriendsRequest();
		this._friendsRequest.Init(this);

		this._friendsInvite = new FriendsInvite();
		this._friendsInvite.Init(this);
	}

	/// <summary>
	/// Does nothing for a page that was never initialized. The tab controllers are torn down before
	/// _pageGo is destroyed, because they hold references into its hierarchy.
	/// </summary>
	public override void Uninit()
	{
		if(this._isInit == false) return;

		base.Uninit();

		this._friendsList.Uninit();
		this._friendsList = null;

		this._friendsFind.Uninit();
		this._friendsFind = null;

		this._friendsRequest.Uninit();
		this._friendsRequest = null;

		if(this._friendsInvite != null)
		{
			this._friendsInvite.Uninit();
			this._friendsInvite = null;
		}		

		UnityEngine.Object.Destroy(this._pageGo);
		this._pageGo = null;
	}

	/// <summary>
	/// Initializes on first activation. The simulated click on Bn_GameFriend_Off opens the
	/// friend-list tab each time the page is shown. It is only handled if IsActive() already
	/// returns true at this point, so it comes after base.Activate.
	/// </summary>
	public override void Activate()
	{
		if(this._isInit == false)
		{
			this.Init();
		}

		base.Activate();

		this.OnClick(this._pageGo.transform.Find("Anchor/Tab_Bn/Bn_GameFriend_Off").gameObject);

		this._pageGo.SetActive(true);

		CommonUi._topUiOfCampPage.Active(this._pageGo.layer, TextMacro.TextUI.Text_친구);
	}
	
	public override void Deactivate()
	{
		base.Deactivate();

		this._pageGo.SetActive(false);
		CommonUi._topUiOfCampPage.Deactive();
		CommonUi._basicMsgBox.Deactivate();
		CommonUi.TooltipClear();
	}
	
	/// <summary>
	/// base.Update depends on the page being active, while each tab's update depends only on that
	/// tab's own flag.
	/// </summary>
	public override void Update()
	{
		if(this.IsActive() == true)
			base.Update();

		if(this._friendsList.IsActive() == true)
			this._friendsList.Update();

		if(this._friendsFind.IsActive() == true)
			this._friendsFind.Update();

		if(this._friendsRequest.IsActive() == true)
			this._friendsRequest.Update();

		if(this._friendsInvite.IsActive() == true)
			this._friendsInvite.Update();
	}
	
	public override void LateUpdate()
	{
		if(this._friendsList.IsActive() == true)
			this._friendsList.LateUpdate();

		if(this._friendsFind.IsActive() == true)
			this._friendsFind.LateUpdate();

		if(this._friendsRequest.IsActive() == true)
			this._friendsRequest.LateUpdate();

		if(this._friendsInvite.IsActive() == true)
			this._friendsInvite.LateUpdate();
	}

	/// <summary>
	/// Events go to the first active tab in list, find, request, invite order, and that tab's
	/// return value is final, so later tabs never see the event.
	/// </summary>
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if(this._friendsList.IsActive() == true)
			return this._friendsList.OnGameEvent(gameEvent, eventData);

		if(this._friendsFind.IsActive() == true)
			return this._friendsFind.OnGameEvent(gameEvent, eventData);

		if(this._friendsRequest.IsActive() == true)
			return this._friendsRequest.OnGameEvent(gameEvent, eventData);

		if(this._friendsInvite.IsActive() == true)
			return this._friendsInvite.OnGameEvent(gameEvent, eventData);

		return false;
	}

	/// <summary>
	/// Page-level buttons are handled first, so a tab-button click activates the new tab before the
	/// same click is forwarded. The newly active tab then receives the tab-button name, which its
	/// own switch ignores.
	/// </summary>
	public override void OnClick(GameObject uiObj)
	{
		if(this.IsActive() == false) return;

		switch(uiObj.name)
		{
		case "Bn_Find_Off":
		case "Bn_GameFriend_Off":
		case "Bn_ReqFriend_Off":
		case "Bn_SNS_Friend_Off":
		case "Bn_SNS_Invite_Off":
			this.ActiveTabPage(uiObj);
			break;
		case "Bn_Close":
			this.Close();
			break;
		case "Bn_Help":
			CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.친구);
			break;
		default:
			break;
		}

		if(this._friendsList.IsActive() == true)
			this._friendsList.OnClick(uiObj);

		if(this._friendsFind.IsActive() == true)
			this._friendsFind.OnClick(uiObj);
		
		if(this._friendsRequest.IsActive() == true)
			this._friendsRequest.OnClick(uiObj);

		if(this._friendsInvite.IsActive() == true)
			this._friendsInvite.OnClick(uiObj);
	}

	/// <summary>
	/// Each tab is set from a name comparison, so a matching name activates one tab and deactivates
	/// the other three. Each of them also updates its own On/Off tab button.
	/// </summary>
	private void ActiveTabPage(GameObject uiObj)
	{
		this._friendsList.SetActive(uiObj.name == "Bn_GameFriend_Off");
		this._friendsFind.SetActive(uiObj.name == "Bn_Find_Off");
		this._friendsRequest.SetActive(uiObj.name == "Bn_ReqFriend_Off");
		this._friendsInvite.SetActive(uiObj.name == "Bn_SNS_Invite_Off");
	}

	/// <summary>
	/// Tooltips are cleared before Deactivate, and then CampMainPage is named as the next page.
	/// </summary>
	public override void Close()
	{
		CommonUi.TooltipClear();
		this.Deactivate();
		this.SetNextPage("CampMainPage");
	}
}
#endregion

#region
// -------------------------------------------------------------------------------------------------------------
public class FriendsRequest
{
	private bool _isActive = false;

	private GameObject _tabGo = null;
	private GameObject _requestScrollGo = null;

	private FriendsPage _friendsPage = null;
	private VerticalScroll _requestScroll = null;
	private ScrollViewFeedBackComponent _scrollViewFeedBackCom = null;

	/// <summary>
	/// Same setup as FriendsList.Init, done for the request tab under Anchor/Tab_FriendsRequest.
	/// </summary>
	public void Init(FriendsPage friendsPage)
	{
		_friendsPage = friendsPage;
		this._tabGo = this._friendsPage._pageGo.transform.Find("Anchor/Tab_FriendsRequest").gameObject;
		this._tabGo.SetActive(false);

		this._requestScrollGo = this._tabGo.transform.Find("RequestList/ScrollView").gameObject;
		this._requestScroll = new VerticalScroll();
		this._requestScroll.Init(this._requestScrollGo);

		if(this._scrollViewFeedBackCom == null)
		{
			this._scrollViewFeedBackCom = this._requestScrollGo.AddComponent<ScrollViewFeedBackComponent>();
			this._scrollViewFeedBackCom.Init(this._requestScrollGo.GetComponent<UIScrollView>(), this._requestScrollGo.transform.FindChild("scroll_view_item_parent").gameObject);
		}
	}

	public void Uninit()
	{
		this._scrollViewFeedBackCom = null;
		this._friendsPage = null;
		this._tabGo = null;
	}

	public bool IsActive()
	{
		return this._isActive;
	}

	public void SetActive(bool isAct)
	{
		if(isAct == true)
			this.Active();
		else
			this.Deactive();

		this._friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_ReqFriend_On").gameObject.SetActive(isAct);
		this._friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_ReqFriend_Off").gameObject.SetActive(!isAct);
	}
	
	/// <summary>
	/// Opening the tab clears Friend.IsNewFriendReq. When CanRequestFreqList returns false for this
	/// page name, the list is built at once from the data Friend already holds. Null is passed
	/// because RequestListView never reads the document, and in this path no sort is applied.
	/// </summary>
	public void Active()
	{
		this._isActive = true;

		Friend.IsNewFriendReq = false;
		if(Friend.CanRequestFreqList(this._friendsPage.GetPageName()) == false)
		{
			this.RequestListView(null);
		}

		this._tabGo.SetActive(this._isActive);
	}

	public void Deactive()
	{
		this._isActive = false;
		this._tabGo.SetActive(this._isActive);
		this._requestScroll.ClearItem();
	}

	public void Update()
	{
		if(this._requestScroll != null)
			this._requestScroll.Update();
	}
	
	public void LateUpdate()
	{
		if(this._requestScroll != null)
			this._requestScroll.LateUpdate();
	}
	
	/// <summary>
	/// FriendRequestListOutput rebuilds the list and re-sorts it by name. Accept responses and
	/// friend-list responses only refresh the count label, and friend-list responses do so only
	/// while this tab is active.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch(gameEvent)
		{
		case Pj1.GameEvent.FriendAcceptOutput:
			this.FriendCountView();
			return true;
		case Pj1.GameEvent.FriendRequestListOutput:
			this.RequestListView(eventData as XmlDocument);
			this.Sort("Bn_Sort_Name_Off");
			return true;
		case Pj1.GameEvent.FriendListOutput:
			if(this.IsActive() == true)
			{
				this.FriendCountView();
			}
			return true;
		}

		return false;
	}

	public void OnClick(GameObject uiObj)
	{
		if(this.IsActive() == false) return;

		switch(uiObj.name)
		{
		case "Bn_Sort_Name_Off":
		case "Bn_Sort_Connect_Off":
			this.Sort(uiObj.name);
			break;
		}
	}

	/// <summary>
	/// Builds one cell per FRIEND_REQ entry. Each cell gets its Index before Init, the scroll's
	/// Repositioning as its callback, and DeleteCell for removal. Friend._curFriendCount is
	/// recomputed from the FRIEND list before the count label is drawn, and the notice shows only
	/// when there are no request cells.
	/// </summary>
	private void RequestListView(XmlDocument outputDoc)
	{
		this._requestScroll.ClearItem();
		GameObject scrollCellSample = this._requestScrollGo.transform.Find("Friend_Sample").gameObject;
		for(int i = 0; i < Friend.GetFriendCount(Friend.FRIEND_TYPE.FRIEND_REQ); i++)
		{
			FriendReqListScrollCell cell = new FriendReqListScrollCell();

			cell.Index = i;
			cell.Init(this._requestScrollGo, scrollCellSample, Friend.GetFriendData(i, Friend.FRIEND_TYPE.FRIEND_REQ), this._requestScroll.Repositioning);
			cell._onDelteHandler = this._requestScroll.DeleteCell;
			this._requestScroll.AddItem(cell);
		}
		
		if(this._requestScroll.GetScrollDataCount() > 0)
			this._requestScroll.Repositioning();

		Friend._curFriendCount = Friend.GetFriendCount(Friend.FRIEND_TYPE.FRIEND);
		this._tabGo.transform.Find("Label_Notice").gameObject.SetActive(this._requestScroll.GetScrollDataCount() == 0);
		this.FriendCountView();
	}
	
	private void FriendCountView()
	{
		this._tabGo.transform.Find("Label_FriendsCount").GetComponent<UILabel>().text = 
			string.Format("{0} {1}/{2}", TextMacro.TextUI.Text_친구, Friend._curFriendCount, Friend._maxFriendCount);
	}

	/// <summary>
	/// Same button and sort logic as FriendsList.Sort, applied to the FRIEND_REQ list.
	/// </summary>
	private void Sort(string btnName)
	{
		this._tabGo.transform.Find("Bn_Sort_Name_On").gameObject.SetActive(btnName == "Bn_Sort_Name_Off");
		this._tabGo.transform.Find("Bn_Sort_Name_Off").gameObject.SetActive(btnName != "Bn_Sort_Name_Off");
		this._tabGo.transform.Find("Bn_Sort_Connect_On").gameObject.SetActive(btnName == "Bn_Sort_Connect_Off");
		this._tabGo.transform.Find("Bn_Sort_Connect_Off").gameObject.SetActive(btnName != "Bn_Sort_Connect_Off");

		if(btnName == "Bn_Sort_Name_Off")
		{
			this._requestScroll.Sort(Friend.FRIEND_TYPE.FRIEND_REQ, VerticalScroll.SortOption.이름순);
		}
		else if(btnName == "Bn_Sort_Connect_Off")
		{
			this._requestScroll.Sort(Friend.FRIEND_TYPE.FRIEND_REQ, VerticalScroll.SortOption.최근접속);
		}

		this._scrollViewFeedBackCom.UpdatePos();
	}
}
#endregion

#region list item
// -------------------------------------------------------------------------------------------------------------
public class FriendFindListScrollCell : VerticalScrollCell
{
	public OnDeleteHandler _onDelteHandler = null;
	private OnClickHandler _onClickHandler = null;
	private GameObject _verItemGo = null;

	private Animator _ani = null;
	private float _aniTime = 0.0f;
	private float _deltaTime = 0.0f;

	private int _friendFindIndex = -1;
	public int GetFriendFindIndex() { return this._friendFindIndex; }

	/// <summary>
	/// Renaming the row object keeps it in step with Index, because OnClick finds its row by
	/// comparing an ancestor's name with Index.ToString(). Before Init there is no object to
	/// rename, so Init names it instead.
	/// </summary>
	public override int Index
	{
		get { return base.Index; }
		set 
		{ 
			base.Index = value;
			if(this._verItemGo != null)
			{
				this._verItemGo.name = this.Index.ToString();
			}
		}
	}
	/// <summary>
	/// The getter casts to Friend.FriendData, so it throws InvalidCastException if a different type
	/// was stored.
	/// </summary>
	public override object Data
	{
		get { return (Friend.FriendData)base.Data; }
		set { base.Data = value; }
	}


	/// <summary>
	/// The row object goes under scroll_view_item_parent when the scroll has one, otherwise
	/// directly under the scroll. Its size comes from its BoxCollider, and it keeps an 8-unit gap
	/// on every axis. Click and event handlers are registered with the game manager here and
	/// removed in Uninit.
	/// </summary>
	public void Init(GameObject scrollView, GameObject addCellItem, Friend.FriendData friendData, OnClickHandler clickHandler)
	{
		this._onClickHandler = clickHandler;
		this.Data = friendData;

		if(scrollView.transform.Find("scroll_view_item_parent") != null)
		{
			this._verItemGo = Util.AddUiObj(scrollView.transform.Find("scroll_view_item_parent").gameObject, addCellItem);
		}
		else
		{
			this._verItemGo = Util.AddUiObj(scrollView, addCellItem);
		}

		this.width = this._verItemGo.GetComponent<BoxCollider>().size.x;
		this.height = this._verItemGo.GetComponent<BoxCollider>().size.y;
		this.Gap = Vector3.one * 8.0f;

		this._verItemGo.name = this.Index.ToString();

		this._ani = this._verItemGo.transform.Find("friends_ani").GetComponent<Animator>();
		this.ReflashData();

		this._verItemGo.SetActive(true);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	/// <summary>
	/// Reads the FRIEND_FIND entry at Index, not the Data stored in Init. When Index is -1 the
	/// method returns before drawing or activating the row.
	/// </summary>
	private void ReflashData()
	{
		if(this.Index == -1) return;

		Friend.FriendData fd = Friend.GetFriendData(Index, Friend.FRIEND_TYPE.FRIEND_FIND);

		UISprite ui_sprite_pvpClass = this._verItemGo.transform.Find("friends_ani/Sprite_PvpClass").GetComponent<UISprite>();
		// D3 pads the tier to three digits; for example, tier 5 gives "pvpClass_005".
		string pvpClass = string.Format("pvpClass_{0:D3}", fd._adv_pvp_tier);
		ui_sprite_pvpClass.spriteName = pvpClass;

		UITexture ui_sprite_profile = this._verItemGo.transform.Find("friends_ani/Sprite_Profile").GetComponent<UITexture>();
		string heroThumbCode = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(fd._person_code.ToString()));
		Util.SetHeroThumb(ui_sprite_profile, heroThumbCode, fd._clothes_index, UIDrawCall.Clipping.AlphaClip);
		// Keeps only the texture from v = 0.35 up to 1.0, which is the upper 0.65 of its height.
		Rect uvRect = ui_sprite_profile.uvRect;
		uvRect.y = 0.35f;
		uvRect.height = 1 - uvRect.y;
		ui_sprite_profile.uvRect = uvRect;

		// For example, level 7 and sid "abc" give "Lv7. abc".
		string sidStr = string.Format("Lv{0}. {1}", fd._level, fd._sid);
		this._verItemGo.transform.Find("friends_ani/Label_Name").GetComponent<UILabel>().text = sidStr;

		this._verItemGo.transform.Find("friends_ani/Label_ConnectTime").GetComponent<UILabel>().text = 
			string.Format(TableData.GetStr("db_text_ui", "text_recent_login", "text"), Util.GetTimeString(fd._last_login_date));

		this.Active();
	}

	/// <summary>
	/// Unregistering comes first, so a destroyed row no longer receives clicks or events. The
	/// delete handler is called only when the removal animation has run past its length. A direct
	/// Uninit with both timers at 0 fails the 0 &gt; 0 test and skips it.
	/// </summary>
	public override void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		this._onClickHandler = null;
		UnityEngine.Object.Destroy(this._verItemGo);
		this._verItemGo = null;

		if(this._onDelteHandler != null && this._deltaTime > this._aniTime)
		{
			this._onDelteHandler(this);
		}
		this._onDelteHandler = null;
	}

	/// <summary>
	/// Timing starts only once LateUpdate has read a positive animation length. Example: with a 0.5
	/// s clip, Uninit runs on the first frame where the summed delta exceeds 0.5.
	/// </summary>
	public override void Update()
	{
		base.Update();

		if(this._ani != null && this._aniTime > 0)
		{
			this._deltaTime += Time.deltaTime;
			if(this._deltaTime > this._aniTime)
			{
				this.Uninit();
			}
		}
	}

	/// <summary>
	/// Only a successful request in OnGameEvent enables the animator, so this reads the length of
	/// the clip then playing on layer 0.
	/// </summary>
	public override void LateUpdate()
	{
		base.LateUpdate();

		if(this._ani != null && this._ani.enabled == true)
		{
			this._aniTime = this._ani.GetCurrentAnimatorStateInfo(0).length;
		}
	}

	public override GameObject GetGameObject()
	{
		return this._verItemGo;
	}




	/// <summary>
	/// On a success result, only the row whose friend _nid matches the nid in friend_request/friend
	/// is marked for deletion and starts its animation, which Update and LateUpdate then time. A
	/// result containing already_request shows message box 22 instead. Every active row returns
	/// true for this event.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if(this.IsActive() == false) return false;

		switch(gameEvent)
		{
		case Pj1.GameEvent.FriendRequestOutput:
			XmlDocument outputDoc = eventData as XmlDocument;
			XmlNode response = outputDoc.DocumentElement;
			string result = response["result"].FirstChild.Value;

			if(result == "success")
			{
				Friend.FriendData fd = Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND_FIND);

				if(fd._nid == response.SelectSingleNode("friend_request/friend").Attributes["nid"].Value)
				{
					this._isDelete = true;

					this._ani.enabled = true;
				}
			}
			else if(result.Contains("already_request"))
			{
				CommonUi._basicMsgBox.Activate(null, 22);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Clicks are filtered to this row: the button's grandparent must carry this row's Index as its
	/// name.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if(this.Index == -1) return;

		if(uiObj.transform.parent.parent.name != this.Index.ToString())
			return;

		switch(uiObj.name)
		{
		case "Bn_Request":
			{
				// Capacity is checked first; for example, 50 of 50 friends shows message 24 and
				// sends nothing. A friend who is already listed shows message 23. Otherwise a
				// friend_request is sent with the friend's nid.
				if(Friend._curFriendCount < Friend._maxFriendCount)
				{
					Friend.FriendData fd = Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND_FIND);
					if(Friend.IsFriend(fd._nid) == true)
					{
						CommonUi._basicMsgBox.Activate(null, 23);
					}
					else
					{
						Pj1.RequestWww("friend_request", Protocol.FriendRequest.MakeInput(fd._nid), true);
					}
				}
				else
				{
					CommonUi._basicMsgBox.Activate(null, 24);
				}
			}
			break;
		case "Bn_UnitInfo":
			{
				Friend.FriendData fd = Friend.GetFriendData(this.Index, Friend.FRIEND_TYPE.FRIEND_FIND);
				CommonTooltip tooltip = new CommonTooltip();
				// The tooltip is parented to a Tooltips object found five levels above the row
				// object.
				tooltip.Init(this._verItemGo.transform.parent.parent.parent.parent.parent.Find("Tooltips").gameObject, CommonUi._tooltipRightPos, true, false);
				tooltip.SetFrame(new CommonUnit(), fd._nid, fd._sid, fd._level.ToString(), false, false, true);
			}
			break;
		}
	}

	public delegate void OnClickHandler();
	public delegate void OnDeleteHandler(VerticalScrollCell cell);
}
#endregion
