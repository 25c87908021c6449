/*
 * Shows up to two helper users after a wanted battle, with any friend prizes and an add-friend
 * button. Active copies the non-empty entries of _helperInfo into the Helper rows in order. It
 * then matches friend_prize elements in FriendPrizeNode to rows by user id and fills their prize
 * boxes. The add-friend button sends a friend request for that row's id, and the
 * FriendRequestOutput reply picks a message box. Bn_Ok hides this panel and the battle result and
 * activates the current page again. _helperInfo must be set before Active.
 */
using UnityEngine;
using System.Xml;

public class WantedBattleHelper {

	/// <summary>
	/// One helper row: name, unit level, PvP class sprite, thumbnail, add-friend button and the
	/// prize boxes Prize_0 and Prize_1.
	/// </summary>
	public class Helper {
		public GameObject go;
		public int id;

		public Helper() {
		}

		/// <summary>
		/// Hides the row and both prize boxes. Deactive calls it again to reset each row.
		/// </summary>
		public void Init(GameObject _go) {
			go = _go;
			go.SetActive(false);

			go.transform.Find("Prize_0").gameObject.SetActive(false);
			go.transform.Find("Prize_1").gameObject.SetActive(false);
		}

		public void Uninit() {
			go = null;
		}

		/// <summary>
		/// An id of 0 only stores the id and changes nothing on screen. The PvP sprite name is
		/// padded to three digits; for example, tier 7 gives "pvpClass_007".
		/// </summary>
		public void SetHelper(int _id, string name, int level, int unitLevel, int thumbCode, int clothesIndex, int advPvPTier) {
			id = _id;

			if (_id != 0) {
				string userName = string.Format("Lv{0} {1}", level, name);
				string unitLvS = string.Format("{0} : Lv{1}", TextMacro.TextUI.Text_부대레벨, unitLevel);
				string pvpTier = string.Format("pvpClass_{0:D3}", advPvPTier);

				go.transform.Find("Label_Name").GetComponent<UILabel>().text = userName;
				go.transform.Find("Label_Unit_Lv").GetComponent<UILabel>().text = unitLvS;
				go.transform.Find("Sprite_PvpClass").GetComponent<UISprite>().spriteName = pvpTier;

				UITexture imgThumb = go.transform.Find ("Sprite_Thumb").GetComponent<UITexture>();
				Util.SetHeroThumb(imgThumb, (uint)thumbCode, clothesIndex, true, UIDrawCall.Clipping.AlphaClip);
				// The texture's UV rectangle runs from 0.35 to 1.0 vertically, so only the upper
				// 65% of the thumbnail is drawn.
				Rect imgThumbUvRect = imgThumb.uvRect;
				imgThumbUvRect.y = 0.35f;
				imgThumbUvRect.height = 0.65f;
				imgThumb.uvRect = imgThumbUvRect;
				
				// The row is shown only when a name is given. The add-friend button is hidden when
				// the user is already a friend.
				go.SetActive(name != null);

				bool isFriend = name != null && Friend.IsFriend(id);
				go.transform.Find("Bn_Add_Friend").gameObject.SetActive(!isFriend);
			}
		}

		/// <summary>
		/// Prize boxes are found by index, so more than two prizes would look for Prize_2, which
		/// the row does not contain. A count is shown only for prizes that are neither an item nor
		/// a picture.
		/// </summary>
		public void SetPrize(XmlNodeList prizeNodeList) {
			for (int i = 0; i < prizeNodeList.Count; i++) {
				XmlNode prizeNode = prizeNodeList[i];
				CommonPrize commonPrize = new CommonPrize(prizeNode);

				GameObject boxGo = go.transform.Find(string.Format ("Prize_{0}", i)).gameObject;
				UILabel lbl_count = boxGo.transform.Find ("Label_Count").GetComponent<UILabel> ();
				if (commonPrize.IsItem == false && commonPrize.IsPicture == false) {
					lbl_count.text = commonPrize.GetParam(CommonPrize.ParamType.count).ToString ();
				}
				else {
					lbl_count.text = string.Empty;
				}

				boxGo.SetActive(true);
			}
		}
	}

	private bool _isActive = false;
	
	private GameObject _go = null;

	public WantedUnit[] _helperInfo = null;
	private Helper[] _helper = null;

	public XmlNode FriendPrizeNode { get; set; } 

	public void Init(GameObject go) {
		_go = go;
		_go.SetActive(false);		
		
		// Moves the panel one layer above its parent object.
		NGUITools.SetLayer(_go, _go.layer + 1);

		_helper = new Helper[2];
		for (int i = 0; i < _helper.Length; i++) {
			_helper[i] = new Helper();
			_helper[i].Init(_go.transform.Find(string.Format("Helper_{0}", i)).gameObject);
		}
	}
	
	public void Uninit() {
		for (int i = 0; i < _helper.Length; i++) {
			_helper[i].Uninit();
		}
		_helper = null;
		
		_helperInfo = null;
		_go = null;
	}
	
	public bool IsActive() {
		return _isActive;
	}
	
	public void Active() {
		_isActive = true;
		
		// i walks the info slots, and index advances only on non-empty entries, so filled entries
		// pack into the first rows. For example, an empty slot 0 and a filled slot 1 fill row 0.
		// The loop bound means _helperInfo needs at least as many entries as there are rows.
		int i = 0;
		int index = 0;
		for (; i < _helper.Length; i++) {
			if (_helperInfo[i].IsEmpty() == false) {
				_helper[index].SetHelper(_helperInfo[i].Id, _helperInfo[i].UserName, _helperInfo[i].UserLevel, _helperInfo[i].UnitLevel, _helperInfo[i].Code, _helperInfo[i].ClothesIndex, _helperInfo[i].AdvPvPTier);
				++index;
			}
		}

		// 잡은 상위 보스 정보
		if (FriendPrizeNode != null) {
			// Each friend_prize user_id is compared with every row id. A matching row gets that
			// element's prizes/prize children.
			XmlNodeList friendPrizeNodeList = FriendPrizeNode.SelectNodes("friend_prize");
			for (int k = 0; k < friendPrizeNodeList.Count; ++k) {
				XmlNode friendPrizeNode = friendPrizeNodeList[k];
				int id = System.Convert.ToInt32(friendPrizeNode.Attributes["user_id"].Value);

				for (int j = 0; j < _helper.Length; ++j) {
					if (_helper[j].id == id) {
						// 커먼 aip prize에서 뽑아서 보여줘야됨.
						XmlNodeList prizeNodeList = friendPrizeNode.SelectNodes("prizes/prize");
						_helper[j].SetPrize(prizeNodeList);
					}
				}
			}
		}

		_go.SetActive(true);
	}
	
	public void Deactive() {
		_isActive = false;
		
		for (int i = 0; i < _helper.Length; i++) {
			// Passes id 0, which only resets the stored id; the row and its prize boxes are then
			// hidden.
			_helper[i].SetHelper(0, null, 0, 0, 0, 0, 0);
			// Init hides the row and its prize boxes again.
			_helper[i].Init(_helper[i].go);
		}
		_helperInfo = null;
		
		_go.SetActive(false);
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData) {
		if (IsActive() == false) {
			return false;
		}
		
		switch (gameEvent) {
		case Pj1.GameEvent.FriendRequestOutput:
			ReiceveFriendAsk (eventData as XmlDocument);
			return true;
		}
		
		return false;
	}
	
	public void OnClick(GameObject uiObj) {
		if (IsActive() == false) {
			return;
		}
		
		switch (uiObj.name) {
		case "Bn_Ok":
			Deactive();
			Wanted._wanted._wantedBattleResult.Deactive ();
			Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
			break;
			
		case "Bn_Add_Friend":
			RequestFriendAsk(uiObj);
			break;
		}
	}

	/// <summary>
	/// Finds the row whose add-friend button was clicked; if none matches, friendID stays 0. Hiding
	/// the button afterwards means the same row cannot send a second request.
	/// </summary>
	private void RequestFriendAsk(GameObject uiOjb){
		int friendID = 0;
		for (int i = 0; i < _helper.Length; ++i) {
			if (uiOjb == _helper[i].go.transform.Find("Bn_Add_Friend").gameObject) {
				friendID = _helper[i].id;
				break;
			}
		}

		Pj1.RequestWww("friend_request", Protocol.FriendRequest.MakeInput(friendID.ToString()));
		
		uiOjb.SetActive(false);
	}
	
	private void ReiceveFriendAsk(XmlDocument outputDoc) {
		XmlNode root = outputDoc.DocumentElement;
		// The reply's text is taken from the root's result element. A text containing
		// "already_request" and an exact "success" each open a different message box, and any
		// other result shows nothing.
		string result = ((XmlNode)root["result"]).FirstChild.Value;

		if (result.Contains("already_request")) {
			CommonUi._basicMsgBox.Activate(null, 22);
		}
		else if (result == "success") {
			CommonUi._basicMsgBox.Activate(null, 44);
		}
	}

}
