/*
 * Runs the invite tab of a friends page: it loads invitable Facebook friends (or test data), turns
 * them into `CellData` rows, and shows them in a vertical scroll that reuses a small pool of cell
 * objects. `Init` finds the tab objects, `Active` shows them, fetches a list if none is cached and
 * calls `ComposeFriendList`, and `FeedBackFunc` re-binds pooled cells to other rows as the view
 * scrolls. The static top/bottom row indices are shared by `ComposeFriendList` and `FeedBackFunc`.
 * Tapping an invite button checks limits, sends a Facebook app request, and the result handler
 * either shows a message or sends the invite to the game server. The friend list and scroll state
 * are static, so they outlive one instance until `ClearData` or `Uninit` resets them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

using Facebook;

using VELSABEX;

public class FriendsInvite
{
	/// <summary>
	/// Used in three roles: the number of pooled cell objects `ComposeFriendList` builds, the daily
	/// invite limit in `OnClick`, and the first reward target and gold amount in
	/// `RefreshBasicInfo`.
	/// </summary>
	private const int kCellMaxCount = 10;
	/// <summary>
	/// Vertical step between rows, measured from `_startPos`: row i sits at y = 211 - i*96, so row
	/// 3 is at y = -77.
	/// </summary>
	private const float CELL_HEIGHT = 96f;

	/// <summary>
	/// Cell names are this prefix plus the friend's index in `_facebookFriendInfoList`; `OnClick`
	/// parses that number back, so "FbFriend_7" maps to entry 7.
	/// </summary>
	public const string kFbFriendPrefix = "FbFriend_";

	private GameObject _tabGo;
	/// <summary>
	/// Reward target and gold labels are formatted only while this is 0, because formatting
	/// overwrites the template text held in those labels.
	/// </summary>
	private int _basicInfoRefreshCnt = 0;

	private GameObject _friendListGo;
	private Vector3 _startPos = new Vector3(0, 211, 0);
	private FriendsPage _friendsPage;

	//---------------------------------------------
	private static int _scrollViewTopItemDataIdx = -1;
	/// <summary>
	/// `_scrollViewTopItemDataIdx` through this value is the inclusive range of `_cellDataList`
	/// rows currently bound to pooled cells; both stay -1 while no cell has been built.
	/// </summary>
	private static int _scrollViewBottomItemDataIdx = -1;
	/// <summary>
	/// Checked by the asynchronous Facebook handlers and `IsRequestSnsFriendsProfileImageValid`
	/// before they touch the UI.
	/// </summary>
	private static bool _isActive = false;
	public static GameObject _verticalScrollGo = null;
	public static VerticalScroll _verticalScroll = null;
	private static ScrollViewFeedBackReMakeComponent _scrollFeedBack = null;

	public static List<object> _facebookFriendInfoList = null;
	/// <summary>
	/// A request whose code no longer equals this value is rejected by
	/// `IsRequestSnsFriendsProfileImageValid`.
	/// </summary>
	public static int _requestSnsFriendsProfileImageCode = 0;
	/// <summary>
	/// One entry per list row; only rows inside the top..bottom range have `_go` set, since
	/// `FeedBackFunc` clears `_go` on the row that leaves view.
	/// </summary>
	public static List<CellData> _cellDataList = new List<CellData>();

	/// <summary>
	/// Captured from the label on the first refresh so later refreshes format from the template
	/// instead of from already formatted text.
	/// </summary>
	private static string _invitedFriendsCntSrcStr = null;

	//---------------------------------------------
	private static GameObject _lastBnInviteGo = null;
	/// <summary>
	/// Set together with `_lastBnInviteGo` when an invite is sent, so the result handler can hide
	/// the tapped button and mark this friend as no longer invitable.
	/// </summary>
	private static Dictionary<string, object> _lastInviteInfoDict = null;

	public static FriendListRequestPlatform _friendListRequestPlatform = FriendListRequestPlatform.Facebook;
	public enum FriendListRequestPlatform
	{
		Facebook,
	}
	//---------------------------------------------

	//---------------------------------------------
	public class CellData
	{
		/// <summary>
		/// `_infoDict` is the same dictionary object held in `_facebookFriendInfoList`, so changes
		/// made through either are seen by both.
		/// </summary>
		public FriendInviteListScrollCell.Type _cellType = FriendInviteListScrollCell.Type.FacebookFriend;
		public GameObject _go = null;

		public string _goName = string.Empty;
		public Dictionary<string, object> _infoDict = null;

		public CellData(FriendInviteListScrollCell.Type cellType, string cellName, Dictionary<string, object> infoDict)
		{
			_cellType = cellType;
			_goName = cellName;
			_infoDict = infoDict;
		}
	}
	//---------------------------------------------

	public static bool IsRequestSnsFriendsProfileImageValid(int requestCode)
	{
		// Returns false on any mismatch, so a reply that arrives after the request was superseded,
		// the tab closed or the list cleared is dropped.
		if (requestCode != _requestSnsFriendsProfileImageCode ||
			!_isActive ||
			_verticalScrollGo == null ||
			_facebookFriendInfoList == null)
		{
			return false;
		}

		return true;
	}

	public static void ClearData()
	{
		_isActive = false;

		_verticalScrollGo = null;
		_verticalScroll = null;
		_scrollFeedBack = null;

		// Clearing the cached list makes the next `Active` request friends again.
		_facebookFriendInfoList = null;
	}

	// Use this for initialization
	public void Init(FriendsPage friendsPage)
	{
		_friendsPage = friendsPage;

		_tabGo = _friendsPage._pageGo.transform.Find("Anchor/Tab_SNS_Invite").gameObject;
        _tabGo.transform.Find("HIVE_Login").gameObject.SetActive(false);

		_friendListGo = _tabGo.transform.Find("InviteList").gameObject;
		_verticalScrollGo = _friendListGo.transform.Find("ScrollView").gameObject;
		_verticalScroll = new VerticalScroll();
		_verticalScroll.Init(_verticalScrollGo);

		// This object is the template handed to every `FriendInviteListScrollCell.Init`; it stays
		// hidden itself.
		GameObject origItemGo = _verticalScrollGo.transform.Find("Friend_Sample").gameObject;
		origItemGo.SetActive(false);

		_tabGo.SetActive(false);
		_friendListGo.SetActive(false);
		_basicInfoRefreshCnt = 0;

		_invitedFriendsCntSrcStr = null;

		_isActive = false;
		_lastBnInviteGo = null;
		_lastInviteInfoDict = null;
	}

	public void Uninit()
	{
		// The cached friend list is kept here, unlike in `ClearData`.
		_cellDataList.Clear();

		if (_verticalScroll != null)
		{
			_verticalScroll.Uninit();
			_verticalScroll = null;
		}
		_friendsPage = null;
		_tabGo = null;

		_verticalScrollGo = null;
		_verticalScroll = null;
		_scrollFeedBack = null;

		_isActive = false;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void SetActive(bool isAct)
	{
		if (isAct)
		{
			Active();

		}
		else
		{
			Deactive();
		}

		// Swaps the on and off tab button objects to match the new state.
		_friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_SNS_Invite_On").gameObject.SetActive(isAct);
		_friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_SNS_Invite_Off").gameObject.SetActive(!isAct);
	}

	public void Active()
	{
		// Any pending invite button or info from an earlier activation is forgotten.
		_isActive = true;
		_lastBnInviteGo = null;
		_lastInviteInfoDict = null;

		_tabGo.SetActive(true);
		_friendListGo.SetActive(true);

		Util.Assert(_tabGo.transform.Find("Invite_Value").gameObject.activeInHierarchy);
		Util.Assert(_tabGo.transform.Find("Invite_Reward").gameObject.activeInHierarchy);

		RefreshBasicInfo();

		//-----------------------------------------

		_friendListGo.SetActive(false);
		_friendListGo.SetActive(true);

		// The feedback component is added once and reused; it is added again only after `Uninit`
		// or `ClearData` has nulled the static reference. It receives `FeedBackFunc` as the
		// callback it uses when it recycles a cell.
		if (_scrollFeedBack == null)
		{
			GameObject scrollViewItemParentGo = _verticalScrollGo.transform.Find("scroll_view_item_parent").gameObject;
			Util.Assert(scrollViewItemParentGo.activeInHierarchy);

			_scrollFeedBack = _verticalScrollGo.AddComponent<ScrollViewFeedBackReMakeComponent>();
			if (_scrollFeedBack != null)
			{
				_scrollFeedBack.Init(_verticalScrollGo.GetComponent<UIScrollView>(), scrollViewItemParentGo, FeedBackFunc, 0f, CELL_HEIGHT, 1, 1);
			}
		}

		// A cached list is reused. On the test platform every test friend is marked invitable at
		// once. Otherwise a request is sent only when logged in, and the `ComposeFriendList` call
		// below first shows a login cell or an empty list until
		// `Handle_RequestFacebookFriendList_Result` rebuilds it.
		if (_facebookFriendInfoList == null)
		{
			if (BuildConfig._platform == BuildConfig.Platform.Test)
			{
				_facebookFriendInfoList = FriendsInviteTestData.GetFacebookFriendInfoList();

				for (int i = 0; i < _facebookFriendInfoList.Count; i++)
				{
					Dictionary<string, object> friendInfo = (Dictionary<string, object>)_facebookFriendInfoList[i];
					// `Add` throws on an existing key, so the assert states that fresh test data
					// has no `invite_available` entry yet.
					Util.Assert(!friendInfo.ContainsKey("invite_available"));
					friendInfo.Add("invite_available", true);
				}

			} else
			{
				if (FacebookLogin.IsLoggedIn())
				{
					RequestFacebookFriendList();
				}
			}
		}

		ComposeFriendList();
		//-----------------------------------------
	}
	
	/// <summary>
	/// ScrollView でセルが移動する時、呼ばれる FeedBack 関数
	/// - 移動するセル本体、移動先に表示されるべき情報、移動方向を設定する
	/// </summary>
	/// <param name="moveObjectTr">移動するセルの Transform</param>
	/// <param name="moveSide">移動方向</param>
	private void FeedBackFunc(Transform moveObjectTr, ScrollViewFeedBackReMakeComponent.MOVESIDE moveSide)
	{
		// DOWN brings in the row above the current top. For example, with rows 3..12 shown, row 12
		// loses its cell, the range becomes 2..11, and the moved cell shows row 2 at y = 211 - 192
		// = 19. Once row 0 is shown, no more cells are added on this side.
		if (moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.DOWN)
		{
			// データ位置が負にならないチェック
			Util.Assert(_scrollViewTopItemDataIdx > 0);
			Util.Assert(_scrollViewBottomItemDataIdx > 0);
			// リストの末尾セルには、GameObject の登録がある チェック
			Util.Assert(_cellDataList[_scrollViewBottomItemDataIdx]._go != null);

			// リストの末尾セルへの GameObject の登録をクリア
			_cellDataList[_scrollViewBottomItemDataIdx]._go = null;

			// 先頭、末尾のデータ位置を更新
			_scrollViewTopItemDataIdx--;
			_scrollViewBottomItemDataIdx--;

			CellData cellData = _cellDataList[_scrollViewTopItemDataIdx];

			// ここで、セル本体に情報をセットしないといけない
			FriendInviteListScrollCell.Set(moveObjectTr.gameObject, _scrollViewTopItemDataIdx, cellData);

			Vector3 newPos = Vector3.zero;
			newPos.y = -(_scrollViewTopItemDataIdx * CELL_HEIGHT);
			newPos += _startPos;
			cellData._go.transform.localPosition = newPos;

			// 最上段まで追及したので、下からの付加を止める
			if (_scrollViewTopItemDataIdx == 0)
			{
				_scrollFeedBack.StopAddDownside();
			}

		} else if (moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.UP)
		{
			// UP brings in the row below the current bottom. For example, with 15 rows and rows
			// 0..9 shown, row 0 loses its cell, the range becomes 1..10, and row 10 is placed at y
			// = 211 - 960 = -749. Reaching row 14 stops adding on this side.
			int lastItemIdx = _cellDataList.Count - 1;

			// リストの末尾を超えないチェック
			Util.Assert(_scrollViewBottomItemDataIdx < lastItemIdx);
			// データ位置が負にならないチェック
			Util.Assert(_scrollViewTopItemDataIdx >= 0);
			// リストの先頭セルには、GameObject の登録がある チェック
			Util.Assert(_cellDataList[_scrollViewTopItemDataIdx]._go != null);

			// リストの先頭セルへの GameObject の登録をクリア
			_cellDataList[_scrollViewTopItemDataIdx]._go = null;

			// 先頭、末尾のデータ位置を更新
			_scrollViewTopItemDataIdx++;
			_scrollViewBottomItemDataIdx++;

			CellData cellData = _cellDataList[_scrollViewBottomItemDataIdx];

			// ここで、セル本体に情報をセットしないといけない
			FriendInviteListScrollCell.Set(moveObjectTr.gameObject, _scrollViewBottomItemDataIdx, cellData);

			Vector3 newPos = Vector3.zero;
			newPos.y = -(_scrollViewBottomItemDataIdx * CELL_HEIGHT);
			newPos += _startPos;
			cellData._go.transform.localPosition = newPos;

			// 最下段まで追及したので、上からの付加を止める
			if (_scrollViewBottomItemDataIdx == lastItemIdx)
			{
				_scrollFeedBack.StopAddUpside();
			}
		}
	}

	public void Deactive()
	{
		// The friend list is kept, so reactivating rebuilds rows without a new request.
		_isActive = false;
		_tabGo.SetActive(false);

		_cellDataList.Clear();
		_verticalScroll.ClearItem(true);
	}

	public void RefreshBasicInfo()
	{
		// The total number of invite records is the invited-friends count shown and compared with
		// each reward target.
		int inviteFriendCnt = GameData._externalFriendInviteDataList.Count;


		Transform inviteValueTransform = _tabGo.transform.Find("Invite_Value");
		UILabel inviteValueLabel = inviteValueTransform.Find("Label_Invite_Value").GetComponent<UILabel>();

		if (_invitedFriendsCntSrcStr == null)
		{
			_invitedFriendsCntSrcStr = inviteValueLabel.text;
		}
		inviteValueLabel.text = string.Format(_invitedFriendsCntSrcStr, inviteFriendCnt);


		Transform rewardTransform = _tabGo.transform.Find("Invite_Reward");
		// Five milestones sharing index i with the gold array: targets 10 to 50, gold 10 to 40.
		// The last milestone has no gold amount; its label is filled with "S" and 1 instead.
		int[] targetInviteCntList = {
										kCellMaxCount,
										20,
										30,
										40,
										50,
									};
		int[] rewardGoldCntList = {
										kCellMaxCount,
										20,
										30,
										40,
										0,
									};

		for (int i = 0; i < 5; i++)
		{
			// Milestones at or below the count get a check mark; 23 invites check `Reward_0` and
			// `Reward_1`.
			rewardTransform.Find(string.Format("Reward_{0}/Sprite_Check", i)).gameObject.SetActive(inviteFriendCnt >= targetInviteCntList[i]);

			if (_basicInfoRefreshCnt == 0)
			{
				UILabel rewardTargetNumLabel = rewardTransform.Find(string.Format("Reward_{0}/Label_Invite_Value", i)).GetComponent<UILabel>();
				string targetNumSrcStr = rewardTargetNumLabel.text;
				rewardTargetNumLabel.text = string.Format(targetNumSrcStr, targetInviteCntList[i]);

				if (i < 4)
				{
					UILabel rewardGoldCntLabel = rewardTransform.Find(string.Format("Reward_{0}/Label_Gold", i)).GetComponent<UILabel>();
					string goldCntSrcStr = rewardGoldCntLabel.text;
					// The gold label keeps its own text and gets the amount appended after a
					// space, rather than being formatted.
					rewardGoldCntLabel.text = goldCntSrcStr + " " + rewardGoldCntList[i];
				} else
				{
					UILabel rewardTargetSparkLabel = rewardTransform.Find(string.Format("Reward_{0}/Label_Gold", i)).GetComponent<UILabel>();
					string targetSparkSrcStr = rewardTargetSparkLabel.text;
					rewardTargetSparkLabel.text = string.Format(targetSparkSrcStr, "S", 1);
				}
			}
		}

		_basicInfoRefreshCnt++;

	}

	private static void ComposeFriendList()
	{
		// Rows are rebuilt from scratch on every call.
		_cellDataList.Clear();

		// Outside the test platform, a logged-out user gets a single login row instead of friends.
		if (BuildConfig._platform != BuildConfig.Platform.Test &&
			!FacebookLogin.IsLoggedIn())
		{
			Util.Assert(_facebookFriendInfoList == null);
			_cellDataList.Add(new CellData(FriendInviteListScrollCell.Type.FacebookLogin, "FbLogin", null));

		} else
		{
			if (_facebookFriendInfoList != null)
			{
				for (int i = 0; i < _facebookFriendInfoList.Count; i++)
				{
					Dictionary<string, object> friendInfo = (Dictionary<string, object>)_facebookFriendInfoList[i];
					// Friends missing an id or image URL are skipped, but names keep the list
					// index i, so `OnClick` still maps back correctly. If entry 2 is skipped, row
					// 2 holds "FbFriend_3".
					if (friendInfo.ContainsKey("facebookId") &&
						friendInfo.ContainsKey("profileImageURL"))
					{
						_cellDataList.Add(new CellData(FriendInviteListScrollCell.Type.FacebookFriend, string.Format("{0}{1}", kFbFriendPrefix, i), friendInfo));
					}
				}
			}
		}

		//----------------------------------------
		_verticalScroll.ClearItem(true);

		_scrollViewTopItemDataIdx = -1;
		_scrollViewBottomItemDataIdx = -1;

		GameObject origItemGo = _verticalScrollGo.transform.Find("Friend_Sample").gameObject;

		// The view starts at row 0 with nothing above it, so adding on the downside stays off
		// until scrolling moves the range.
		_scrollFeedBack.StopAddDownside();
		_scrollFeedBack.EnableAddUpside();

		// Builds min(10, row count) pooled cells for rows 0 onward. With 4 rows, 4 cells cover
		// 0..3 and upside adding stops at row 3. With 30 rows, 10 cells cover 0..9 and
		// `FeedBackFunc` serves the rest. With no rows, no cell is built and both indices stay -1.
		for (int i = 0; i < kCellMaxCount && i < _cellDataList.Count; i++)
		{
			if (_scrollViewTopItemDataIdx == -1)
			{
				_scrollViewTopItemDataIdx = 0;
			}
			_scrollViewBottomItemDataIdx = i;

			FriendInviteListScrollCell cell = new FriendInviteListScrollCell();
			cell.Init(_verticalScrollGo, origItemGo);
			CellData cellData = _cellDataList[i];
			FriendInviteListScrollCell.Set(cell._verItemGo, i, cellData);
			_verticalScroll.AddItem(cell);

			if (i == _cellDataList.Count - 1)
			{
				// リスト末尾の時、上からの付加を止める
				_scrollFeedBack.StopAddUpside();
			}
		}

		if (_verticalScroll.GetScrollDataCount() > 0)
		{
			_verticalScroll.Repositioning();
		}
	}

	public void Update()
	{
		if (_verticalScroll != null)
		{
			_verticalScroll.Update();
		}
	}

	public void LateUpdate()
	{
		if (_verticalScroll != null)
		{
			_verticalScroll.LateUpdate();
		}
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		// The event data is an XML root whose `result` child holds a text node. The method returns
		// true for this event whatever the result text is, and false for other events.
		if (gameEvent == Pj1.GameEvent.ExternalFriendInviteOutput)
		{
			XmlNode xmlRoot = (XmlNode)eventData;

			string result = xmlRoot["result"].FirstChild.Value;
			switch (result)
			{
				case "success":
					{
						XmlNodeList xmlMessageList = xmlRoot.SelectNodes("messages");
						if (xmlMessageList.Count > 0)
						{
							// When the reply has a `messages` node, the box carries "Post" as its
							// custom data so that `OnResultMsgBox` can react to it.
							CommonUi._basicMsgBox.Activate(OnResultMsgBox, 125, null, null, "Post");
						} else
						{
							CommonUi._basicMsgBox.Activate(null, 129);
						}

						RefreshBasicInfo();
					}
					break;

				case "daily_invite_limit":
					{
						CommonUi._basicMsgBox.Activate(null, 124);
					}
					break;

				case "total_invite_limit":
					{
						CommonUi._basicMsgBox.Activate(null, 133);
					}
					break;
			}

			return true;
		}

		return false;
	}

	public void OnClick(GameObject uiObj)
	{
		// Clicks are ignored while the tab is inactive.
		if (!IsActive())
		{
			return;
		}

		switch (uiObj.name)
		{
			case "Bn_FACEBOOK_Login":
                //--------------------------
                Util.Assert(_facebookFriendInfoList == null);
                // The waiting popup stays up until `OnLoginResult` fails or the friend-list reply
                // arrives.
                CommonUi._waitingPopup.SetActive(true);
                FacebookLogin.Login(OnLoginResult, null);
                break;

			case "Bn_invite":
				_lastBnInviteGo = null;
				_lastInviteInfoDict = null;

				int todayInviteFriendCnt = 0;
				DateTime today = Util.GetDateTimeNow();

				// Counts invite records whose last invite falls on today's calendar date.
				for (int i = 0; i < GameData._externalFriendInviteDataList.Count; i++)
				{
					Dictionary<string, object> externalFriendInviteData = GameData._externalFriendInviteDataList[i];
					DateTime inviteDt = Util.GetDateTime((string)externalFriendInviteData["last_invite_datetime"]);
					if (inviteDt.Year == today.Year &&
						inviteDt.Month == today.Month &&
						inviteDt.Day == today.Day)
					{
						todayInviteFriendCnt++;
					}
				}

				// The total limit of 100 is checked before the daily limit, so 100 records give
				// the total-limit message even if none were sent today.
				if (GameData._externalFriendInviteDataList.Count >= 100)
				{
					// 累計の上限数を超えました

					CommonUi._basicMsgBox.Activate(null, 133);

				} else if (todayInviteFriendCnt >= kCellMaxCount)
				{
					// 本日の上限数を超えました
					CommonUi._basicMsgBox.Activate(null, 124);

				} else
				{
					// The invite button sits three levels below the cell object whose name carries
					// the prefix and list index.
					string goName = uiObj.transform.parent.parent.parent.gameObject.name;
					if (goName.StartsWith(kFbFriendPrefix))
					{
						int elementStrPos = kFbFriendPrefix.Length;
						int elementNum = Convert.ToInt32(goName.Substring(elementStrPos));

						_lastInviteInfoDict = (Dictionary<string, object>)_facebookFriendInfoList[elementNum];
						InviteFacebookFriend(_lastInviteInfoDict);

					} else
					{
						Util.Assert(false);
					}

					// Remembered so that `Handle_InviteFacebookFriend_Result` can hide this
					// button.
					_lastBnInviteGo = uiObj;
				}
				break;
		}
	}

	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		// Only the "Post" box's second button acts: it switches the current page to the message
		// page and records the friends page as the previous one.
		string customDataStr = customData02 as string;
		if (customDataStr == "Post" &&
			button == BasicMsgBox.Button.Button02)
		{
			MessagePage msgPage = (MessagePage)Pj1._gameMgr._stageMgr._curStage._pageTable[typeof(MessagePage).ToString()];
			msgPage.Activate();

			Pj1._gameMgr._stageMgr._curStage._curPage = msgPage;

			UiUtil.PreviousPage = _friendsPage._pageGo;
		}
	}

	private void OnLoginResult(bool success, string callbackData, string additionalData)
	{
		// On success the fetch keeps the waiting popup up; on failure the popup is simply hidden.
		if (success)
		{
			RequestFacebookFriendList();

		} else
		{
			CommonUi._waitingPopup.SetActive(false);
		}
	}

	public static void RequestFacebookFriendList()
	{
		Util.Assert(_facebookFriendInfoList == null);

		CommonUi._waitingPopup.SetActive(true);
		// Asks the Graph API for up to 256 invitable friends; the handler reads only the `data`
		// array of this one reply.
		string target = "me?fields=invitable_friends.limit(256)";
		_friendListRequestPlatform = FriendListRequestPlatform.Facebook;

		FB.API(target, Facebook.HttpMethod.GET, Handle_RequestFacebookFriendList_Result);
	}

	public static void Handle_RequestFacebookFriendList_Result(FBResult result)
	{
		// Errors are only logged; a non-empty reply text is still parsed.
		CommonUi._waitingPopup.SetActive(false);

		if (result.Error != null &&
			result.Error.Length > 0)
		{
			HtLog.LogError(string.Format("Handle_RequestFacebookFriendList_Result Failed: {0}", result.Error));
		}

		if (result.Text != null &&
			result.Text.Length > 0)
		{
			// Replaces any cached list. Each entry must have `name`, `id` and `picture.data.url`,
			// since a missing key throws in the lookups below. Entries are stored under the keys
			// `ComposeFriendList` checks.
			_facebookFriendInfoList = new List<object>();

			Dictionary<string, object> baseDictionary = (Dictionary<string, object>)MiniJSON.Json.Deserialize(result.Text);

			Dictionary<string, object> baseDictionaryInvitable = (Dictionary<string, object>)baseDictionary["invitable_friends"];
			List<object> friendDataListInvitable = (List<object>)baseDictionaryInvitable["data"];

			List<object> friendDataList = friendDataListInvitable;

			for (int i = 0; i < friendDataList.Count; i++)
			{
				Dictionary<string, object> friendInfoDic = new Dictionary<string, object>();

				Dictionary<string, object> friendDataDict = (Dictionary<string, object>)friendDataList[i];

				string nickName = (string)friendDataDict["name"];
				HtLog.Log(string.Format("name: {0}", nickName));

				string facebookId = (string)friendDataDict["id"];
				HtLog.Log(string.Format("id: {0}", facebookId));

				Dictionary<string, object> pictureDict = (Dictionary<string, object>)friendDataDict["picture"];
				Dictionary<string, object> dataDict = (Dictionary<string, object>)pictureDict["data"];
				string pictureUrl = (string)dataDict["url"];
				HtLog.Log(string.Format("pictureUrl: {0}", pictureUrl));

				friendInfoDic["facebookId"] = facebookId;
				friendInfoDic["nickName"] = nickName;
				friendInfoDic["profileImageURL"] = pictureUrl;

				_facebookFriendInfoList.Add(friendInfoDic);
			}

			if (_facebookFriendInfoList != null)
			{
				for (int i = 0; i < _facebookFriendInfoList.Count; i++)
				{
					Dictionary<string, object> friendInfo = (Dictionary<string, object>)_facebookFriendInfoList[i];
					Util.Assert(!friendInfo.ContainsKey("invite_available"));
					friendInfo.Add("invite_available", true);
				}
			}
		}

		// While the screen is active, rebuilt even when the reply is empty, so a login cell or an
		// empty list replaces the old content.
		if (_isActive && _verticalScrollGo != null && _scrollFeedBack != null)
		{
			ComposeFriendList();
		}
	}

	private static void InviteFacebookFriend(Dictionary<string, object> fbFriendInfo)
	{
		// A single recipient: the friend whose button was tapped.
		string[] to = { (string)fbFriendInfo["facebookId"] };

		string title = HtUILabelTextUtil.GetText("sns_invite_title");
		string message = HtUILabelTextUtil.GetText("snd_invite_message");

		FB.AppRequest(message, to, null, null, 0, string.Empty, title, Handle_InviteFacebookFriend_Result);
	}

	private static void Handle_InviteFacebookFriend_Result(FBResult result)
	{
		if (result.Error != null &&
			result.Error.Length > 0)
		{
			HtLog.LogError(string.Format("Handle_InviteFacebookFriend_Result Failed: {0}", result.Error));
		}

		if (result.Text != null &&
			result.Text.Length > 0)
		{
			// Only the first id in the reply's `to` list is used. A friend already in the invite
			// records gets message 132; otherwise the invite is sent to the game server.
			Dictionary<string, object> baseDictionary = (Dictionary<string, object>)MiniJSON.Json.Deserialize(result.Text);
			List<object> toList = (List<object>)baseDictionary["to"];

			string invitedFbFriendId = (string)toList[0];
			Dictionary<string, object> exFriendInfoDict = GameData.GetExternalFriendInviteData(GameData.ExternalFriendInvitePlatform.facebook, invitedFbFriendId);

			if (exFriendInfoDict != null)
			{
				CommonUi._basicMsgBox.Activate(null, 132);
				
			} else
			{
			    Pj1.RequestWww("external_friend_invite",
			                    Protocol.ExternalFriendInvite.MakeInput(GameData.ExternalFriendInvitePlatform.facebook, invitedFbFriendId),
			                    true);
			}

			// In either branch, the tapped button is hidden and the friend is marked not
			// invitable. Because this dictionary is also the row's `CellData._infoDict`, whatever
			// later reads that row's info sees false.
			if (_lastBnInviteGo != null)
			{
				_lastBnInviteGo.SetActive(false);
				_lastBnInviteGo = null;

				Util.Assert(_lastInviteInfoDict != null);
				_lastInviteInfoDict["invite_available"] = false;
				_lastInviteInfoDict = null;
			}
		}
	}

}
