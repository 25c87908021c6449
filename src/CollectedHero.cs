/*
 * Runs the hero collection page of the book: a left scroll with one entry per named episode,
 * showing collected/total and reward state, and a right grid of hero thumbnails for the selected
 * entry. Active rebuilds the left list and selects its first entry; each selection rebuilds the
 * grid and resets _txur_drawIndex, after which Update draws one thumbnail texture per call.
 * OnClick routes clicks to episode selection, tooltips or a prize request, and OnGameEvent hands
 * server replies to RecievePrize, which marks the episode acquired, reselects it and shows the
 * gold popup.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
/// <summary>
/// 모은 히어로 도감
/// </summary>
public class CollectedHero
{
	private bool					_isActive;					/// <summary>활성화여부</summary>
    /// <summary>
    /// The next grid cell for Update to draw; SelectContent resets it to 0, and Update advances it
    /// until it reaches the grid's count.
    /// </summary>
    private int _txur_drawIndex = 0;

	private BookPage				_bookPage;					/// <summary>북페이지</summary>
	private GameObject				_pageGo;					/// <summary>페이지 게임오브젝트</summary>
	private VerticalScroll			_contentScroll;				/// <summary>왼쪽 컨텐츠 스크롤</summary>
	private VerticalScroll			_collectScroll;				/// <summary>오른쪽 수집 스크롤</summary>

	/// <summary>
	/// Init replaces this with the loaded table; rows are matched to an episode through their "id"
	/// column, so one episode spans many rows.
	/// </summary>
	private Table					_heroBookTable = new Table();	/// <summary>테이블(히어로도감)</summary>
													
	private BookContentsCell		_selectContent;				/// <summary>선택된 왼쪽 컨텐츠</summary>
	/// <summary>
	/// RequestPictureInfo shows a tooltip only for a button found as a key here; Clear empties both
	/// maps.
	/// </summary>
	private Dictionary<GameObject, XmlNode>			_heroBookDic = new Dictionary<GameObject, System.Xml.XmlNode>();	/// <summary>히어로 도감 게임오브젝트-xml노드</summary>
	private Dictionary<GameObject, PictureData.HeroPic>
													_btnHeroPicInfoDic = new Dictionary<GameObject, PictureData.HeroPic>(); // 게임오브젝트(히어로 버튼)-히어로_그림대사_정보
	private List<GameObject> _episodeGoList = new List<GameObject>();				/// <summary>에피소드 게임오브젝트 리스트</summary>
	private List<GameObject> _heroPicGoList = new List<GameObject>();				/// <summary>히어로 그림 게임오브젝트 리스트</summary>

	/// <summary>
	/// Set on a prize request and cleared by the HeroBookPrizeOutput reply; while it is set, reward
	/// clicks are ignored.
	/// </summary>
	private bool					_rewardSend;				/// <summary>리워드보냈는지(아직받지 않았으면true)</summary>

	/// <summary>
	/// 초기화(북페이지,페이지게임오브젝트)
	/// </summary>
	/// <param name="bookPage">북페이지</param>
	/// <param name="pageGo">페이지 게임오브젝트</param>
	public void Init(BookPage bookPage, GameObject pageGo)
	{
		_bookPage = bookPage;
		_pageGo = pageGo;
		// The page stays hidden until Active.
		_pageGo.SetActive(false);

		_heroBookTable = TableData.GetTable("db_book_hero_collection");

		_contentScroll = new VerticalScroll();
		_contentScroll.Init(_pageGo.transform.Find("ContentsList/ScrollView").gameObject);
		_collectScroll = new VerticalScroll();
		_collectScroll.Init(_pageGo.transform.Find("CollectionList/ScrollView").gameObject);
		// The right grid lays out five thumbnails per line.
		_collectScroll.maxPerLine = 5;
	}

	/// <summary>
	/// 해제
	/// </summary>
	public void Uninit()
	{
		// The scrolls are released before their references are nulled; Clear then destroys the
		// episode and picture objects and empties both maps.
		_contentScroll.Uninit();
		_collectScroll.Uninit();

		_selectContent = null;
		_contentScroll = null;
		_collectScroll = null;

		Clear();

		_pageGo = null;
	}

	/// <summary>
	/// 클리어
	/// </summary>
	public void Clear()
	{
		foreach (GameObject go in _heroPicGoList)
		{
			GameObject.Destroy(go);
		}
		_heroPicGoList.Clear();

		foreach (GameObject go in _episodeGoList)
		{
			GameObject.Destroy(go);
		}
		_episodeGoList.Clear();

		_heroBookDic.Clear();
		_btnHeroPicInfoDic.Clear();
	}

	/// <summary>
	/// 활성화여부 체크
	/// </summary>
	/// <returns>_isActive</returns>
	public bool IsActive()
	{
		return _isActive;
	}

	/// <summary>
	/// 활성화여부 설정(셋)
	/// </summary>
	/// <param name="active">활성화여부</param>
	public void SetActive(bool active)
	{
		// Active and Deactive set the flag themselves too, so calling them directly keeps it in
		// step.
		_isActive = active;

		// 활성화되었으면, 액티브를 호출
		if (active == true)
		{
			Active();
		}
			// 활성화되지 않았으면, 디액티브를 호출
		else
		{
			Deactive();
		}
	}

	/// <summary>
	/// 활성화
	/// </summary>
	public void Active()
	{
		_isActive = true;

		// The lists are rebuilt before the page is shown, so it appears with current entries.
		CollectedHeroInfo();
		
		_pageGo.SetActive(true);
	}
	
	/// <summary>
	/// 비활성화
	/// </summary>
	public void Deactive()
	{
		_isActive = false;

		// Dropping the selection keeps the next SelectContent from unselecting and redrawing a
		// cell of the previous list.
		_selectContent = null;

		_pageGo.SetActive(false);
	}

	/// <summary>
	/// 갱신
	/// </summary>
	public void Update()
    {
		if (IsActive() == false)
		{
			return;
        }

        // Drawing one texture per call spreads loading over frames: with 12 thumbnails, the last
        // one is drawn on the twelfth active Update after a selection. The cast relies on
        // SelectContent adding only BookThumbCell items.
        if( _txur_drawIndex < _collectScroll.GetScrollDataCount() )
        {
            BookThumbCell thumbCell = _collectScroll.GetScrollData(_txur_drawIndex) as BookThumbCell;
            thumbCell.DrawTexture();
            _txur_drawIndex++;
        }
	}

	/// <summary>
	/// 게임이벤트(게임이벤트,이벤트데이터)
	/// </summary>
	/// <param name="gameEvent">게임이벤트</param>
	/// <param name="eventData">이벤트데이터(object->xml로 캐스팅)</param>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		// Returns true only for the two events handled here, so the caller can tell handled events
		// apart.
		switch (gameEvent)
		{
			// 히어로북 페이지 리워드 응답
			case Pj1.GameEvent.HeroBookPrizeOutput:
				// The flag is cleared before the reply is read, so a failed reply still allows a
				// new request.
				_rewardSend = false;
				RecievePrize(eventData as XmlDocument);
				return true;
		// 히어로사진 정보 응답
				case Pj1.GameEvent.HeroBasicInfoOutput:
				ReceivePictureInfo(eventData as XmlDocument);
				return true;
		}

		return false;
	}

	/// <summary>
	/// 클릭(유아이게임오브젝트)
	/// </summary>
	/// <param name="uiObj">유아이게임오브젝트</param>
	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}

		switch (uiObj.name)
		{
			// 수집도감 ON버튼,업적 ON버튼
			case "Bn_Collection_Off":
			case "Bn_Achievement_Off":
				break;


				
			// 리워드 버튼
			case "Bn_Collected_Reward":
			{
				// No request is sent while the waiting popup is shown.
				if (CommonUi._waitingPopup.activeSelf == true)
				{
					break;
				}

				// 이미 리워드정보를 보냈으면, 무시
				if (_rewardSend == true)
				{
					break;
				}

				// 선택된 컨텐츠가 있으면, 
				if (_selectContent != null)
				{
					// 리워드정보 보냈음 true
					_rewardSend = true;
					// Prize 요청
					RequestPrize(_selectContent.PageId);
				}
					// 선택된 컨텐츠가 없으면,
				else
				{
					// Reaching here without a selection is reported through Util.Assert and sends
					// nothing.
					Util.Assert(false, "Don't selected content");
				}
			}
				break;

			case "Bn_Content_Reward":
				break;

			// 이미지 버튼
			case "HeroCell(Clone)":
			{
				// Objects with this clone name open the picture tooltip.
				RequestPictureInfo(uiObj);
			}

				break;
			// Any other object is compared with each cell's object in both scrolls: a match on the
			// left selects that episode, and a match on the right opens that hero's tooltip.
			// Thumbnail objects land here because the PersonCode setter renames them.
			default:
				// 컨텐츠 스크롤 돌면서,
				for (int i = 0; i < _contentScroll.GetScrollDataCount(); i++)
				{
					// 라벨_컨텐츠? 을 캐스팅해서 넣었을 때,
					BookContentsCell cell = _contentScroll.GetScrollData(i) as BookContentsCell;
					if (_contentScroll.GetScrollData(i).GetGameObject() == uiObj && cell != null)
					{
						SelectContent(cell);
					}
				}

				// 수집 스크롤 돌면서,
				for (int i = 0; i < _collectScroll.GetScrollDataCount(); i++)
				{
					if (_collectScroll.GetScrollData(i).GetGameObject() == uiObj)
					{
						BookThumbCell cell = _collectScroll.GetScrollData(i) as BookThumbCell;
						if (cell != null)
						{
							SelectThumb(cell);
						}
					}
				}

				break;
		}
	}

	/// <summary>
	/// 히어로 수집현황
	/// </summary>
	private void CollectedHeroInfo()
	{
		// 스크롤 아이템 아웃
		_contentScroll.ClearItem(true);

		// The template and the item parent are children of the scroll object, found by name.
		GameObject sample = _contentScroll.GetScrollGo().transform.Find("Sample").gameObject;
		GameObject par = _contentScroll.GetScrollGo().transform.Find("scroll_view_item_parent").gameObject;

		// 에피소드 코드 다뿌림
		Dictionary<string, Dictionary<string, int>> heroCollect = GameData._bookData.GetCollectedHeroInEpisode();
		// The enumerator is advanced once per entry, visiting each episode code once; only the
		// keys are used.
		Dictionary<string, Dictionary<string, int>>.Enumerator itr = heroCollect.GetEnumerator();
		for (int i = 0; i < heroCollect.Count; i++)
		{
			itr.MoveNext();

			// 에피소드 코드
			string episodeCode = itr.Current.Key;

			// 획득하면 True
			bool acquired	= GameData._bookData.GetCollectedEpisodeInfo(episodeCode, "prize_acquired") == 1 ? true : false;
			// 골드 보상
			int goldReward	= GameData._bookData.GetCollectedEpisodeInfo(episodeCode, "prize_gold");

			// 에피소드 코드에 따른 hero코드 리스트 구함
			List<int> heroCodeList = new List<int>();
			string episodeName = (string) TableData.GetStr("db_book_hero_collection_info", episodeCode, "episode");
			// Every table row is scanned; rows whose "id" equals the episode code give its hero
			// codes, parsed with Convert.ToInt32, which throws on non-numeric text.
			foreach (KeyValuePair<string, List<string>> iter in _heroBookTable._rows)
			{
				List<string> row = iter.Value;
				if (episodeCode == row[_heroBookTable._colNames.IndexOf("id")])
				{
					heroCodeList.Add(Convert.ToInt32(row[_heroBookTable._colNames.IndexOf("hero_code")]));
				}
			}
				
			// 에피소드코드에 따른 이름이 있으면
			if (episodeName != string.Empty)
			{
				int collectedCount		= CollectedCount(heroCodeList);
				bool complete			= collectedCount == heroCodeList.Count;
				// Counts use two digits: 3 of 12 collected gives "03/12". An episode with no hero
				// rows shows "00/00" and counts as complete, since 0 equals 0.
				string count			= string.Format("{0:00}/{1:00}", collectedCount, heroCodeList.Count);

				BookContentsCell cell = new BookContentsCell();
				cell.Init(sample, par);
				cell.Name				= episodeName;
				cell.Count				= count;
				cell.PageId				= episodeCode;
				cell.Complete			= complete;
				cell.Acquired			= acquired;
				cell.Active();

				_contentScroll.AddItem(cell);
			}
				
		}

		_contentScroll.Repositioning();

		// 왼쪽 컨텐츠의 0번째 인덱스를 선택
		BookContentsCell firstCell = _contentScroll.GetScrollDataCount() > 0 ? _contentScroll.GetScrollData(0) as BookContentsCell : null;
		if (firstCell != null)
		{
			SelectContent(firstCell);
		}
	}

	/// <summary>
	/// 수집완료 여부
	/// </summary>
	/// <param name="episodeGo">에피소드 게임오브젝트</param>
	/// <returns>true/false</returns>
	private bool IsCompleteCollection(GameObject episodeGo)
	{
		XmlNodeList heroNodeList = _heroBookDic[episodeGo].SelectNodes("hero");

		return false;
	}

	/// <summary>
	/// 컬렉티드 카운트(리스트)
	/// </summary>
	/// <param name="heroCodeList"></param>
	/// <returns>획득한 히어로수</returns>
	private int CollectedCount(List<int> heroCodeList)
	{
		// Counts the list entries that are collected; a code listed twice counts twice.
		int collectedCount = 0;

		foreach (int heroCode in heroCodeList)
		{
			if (CheckCollected(heroCode) == true)
			{
				++collectedCount;
			}
		}

		return collectedCount;
	}

	/// <summary>
	/// 히어로북 정보 새로고침
	/// </summary>
	private void RefreshHeroBookInfo()
	{
		// For each episode object, the reward button shows when the episode is complete with
		// prize_acquired "0", and the completed marker shows only when it is complete with "1".
		for (int i = 0; i < _episodeGoList.Count; i++)
		{
			// 에피소드 게임오브젝트의 _히어로북딕에
			string collected = _heroBookDic[_episodeGoList[i]].Attributes["prize_acquired"].Value;
			bool complete = IsCompleteCollection(_episodeGoList[i]);

			// 컴플리트가트루면, 바로 리워드 온,
			_episodeGoList[i].transform.Find("Bn_Content_Reward").gameObject.SetActive(IsCompleteCollection(_episodeGoList[i]) && collected == "0");

			// 컴플리트&&컬렉티드, 바로 컴플리트 온
			if (complete == true && collected == "1")
			{
				_episodeGoList[i].transform.Find("Sprite_Completed").gameObject.SetActive(true);
			}
			else
			{
				_episodeGoList[i].transform.Find("Sprite_Completed").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 왼쪽 컨텐츠 선택(선택컨텐츠)
	/// </summary>
	/// <param name="selectContent">선택 컨텐츠</param>
	private void SelectContent(BookContentsCell selectContent)
	{
		// 이전에 선택된 컨텐츠가 있으면, 선택 해제 후 다시 그리기
		if (_selectContent != null)
		{
			// The old cell is unselected and redrawn first, so only one entry is highlighted;
			// reselecting the same cell leaves it selected.
			_selectContent.Select = false;
			_selectContent.Draw();
		}

		// 선택된 게 true!
		selectContent.Select = true;

		// 컨텐츠 그리기
		selectContent.Draw();

		// 선택된 컨텐츠 저장
		_selectContent = selectContent;

		// 스크롤 아이템 아웃
		_collectScroll.ClearItem(true);

		// 인자에 페이지id 가 있으면,
		if (selectContent.PageId != null)
		{
			// With a page id, each table row of that episode becomes a thumbnail, with its grade
			// taken from the "hero_grade" column.
			foreach (KeyValuePair<string, List<string>> iter in _heroBookTable._rows)
			{
				List<string> row = iter.Value;
				if (selectContent.PageId == row[_heroBookTable._colNames.IndexOf("id")])
				{
					string heroCode = row[_heroBookTable._colNames.IndexOf("hero_code")];

					BookThumbCell cell = new BookThumbCell();
					cell.Init(_collectScroll.GetScrollGo().transform.Find("Sample").gameObject,
						_collectScroll.GetScrollGo().transform.Find("scroll_view_item_parent").gameObject);
					cell.PersonCode = heroCode;
					cell.Grade = row[_heroBookTable._colNames.IndexOf("hero_grade")];
					cell.Collected = CheckCollected(System.Convert.ToInt32(heroCode)); // "hero_code" == "person_code"
					cell.Active();

					_collectScroll.AddItem(cell);
				}
			}
		}
		// 페이지 id 없으면,
		else
		{
			// 히어로 테이블
			Table heroTable = TableData.GetTable("db_hero");
			// Without a page id, every db_hero row is listed; the inner scan skips a person code
			// already in the grid, so duplicates appear once, at the cost of one pass over the
			// grid per row.
			foreach (KeyValuePair<string, List<string>> iter in heroTable._rows)
			{
				// 히어로테이블 테이블로우를 순회해서, 넣는다~
				List<string> heroRow = iter.Value;

				string heroCode = heroRow[heroTable._colNames.IndexOf("person_code")];
				
				bool exist = false;
				for (int i = 0; i < _collectScroll.GetScrollDataCount(); i++)
				{
					BookThumbCell cell = _collectScroll.GetScrollData(i) as BookThumbCell;
					if (cell.PersonCode == heroCode)
					{
						exist = true;
						break;
					}
				}
				
				if (exist == false)
				{
					BookThumbCell cell = new BookThumbCell();
					cell.Init(_collectScroll.GetScrollGo().transform.Find("Sample").gameObject,
						_collectScroll.GetScrollGo().transform.Find("scroll_view_item_parent").gameObject);
					cell.PersonCode = heroCode;
					cell.Grade = heroRow[heroTable._colNames.IndexOf("grade")];
					cell.Collected = CheckCollected(System.Convert.ToInt32(heroCode));
					cell.Active();
					
					_collectScroll.AddItem(cell);
				}
			}
		}

		// After layout, the labels and buttons are filled from the selected cell: the reward
		// button shows when the episode is complete and not acquired, the disabled one shows when
		// it is not complete, and neither shows once the prize is taken.
		_collectScroll.Repositioning();

		// 라벨_컨텐츠 의 텍스트!
		_pageGo.transform.Find("CollectionList/Label_Contents").GetComponent<UILabel>().text = (string)TableData.GetStr("db_book_hero_collection_info", selectContent.PageId, "text");
		// 보상 골드 라벨
		_pageGo.transform.Find("CollectionList/Reward/Label").GetComponent<UILabel>().text =
			Util.GetComma(GameData._bookData.GetCollectedEpisodeInfo(selectContent.PageId, "prize_gold"));
			// 콤플리트&&!억쿼얼드면, Bn_Collected_Reward 온!
		_pageGo.transform.Find("CollectionList/Reward/Bn_Collected_Reward").gameObject.SetActive(selectContent.Complete && !selectContent.Acquired);
		// 콤플리트가 아니면, Bn_Collected_Reward_Disable 온!
		_pageGo.transform.Find("CollectionList/Reward/Bn_Collected_Reward_Disable").gameObject.SetActive(!selectContent.Complete);
		_pageGo.transform.Find("CollectionList/Label_Title").GetComponent<UILabel>().text = selectContent.Name;

		// Restarting at 0 makes Update draw the new grid's textures from the first cell.
		_txur_drawIndex = 0;
	}

	/// <summary>
	/// (히어로)획득여부 체크
	/// </summary>
	/// <param name="code">히어로코드</param>
	/// <returns>bool</returns>
	private bool CheckCollected(int code)
	{
		bool found = GameData._bookData.IsCollected(code);

		return found;
	}
	
	/// <summary>
	/// 수집 썸네일 셀 선택
	/// </summary>
	/// <param name="selectThumb">선택된 썸네일</param>
	private void SelectThumb(BookThumbCell selectThumb)
	{
		// Unlike DrawTexture, this defaults to 0, so an unlisted grade ends the code in "00";
		// "1203" with grade "S" gives "120306".
		int grade = 0;

		switch (selectThumb.Grade)
		{
			case "E":
				grade = 1;
				break;
			case "D":
				grade = 2;
				break;
			case "C":
				grade = 3;
				break;
			case "B":
				grade = 4;
				break;
			case "A":
				grade = 5;
				break;
			case "S":
				grade = 6;
				break;
			case "SS":
				grade = 7;
				break;
		}

		string heroPicCode = String.Format("{0}0{1}", selectThumb.PersonCode, grade);
		// Existing tooltips are cleared before the new one opens at zero offset.
		CommonUi.TooltipClear();
		CommonTooltip tooltip = new CommonTooltip();
		tooltip.Init(_bookPage.GetUIObject().transform.Find("Anchor/Tooltips").gameObject, Vector3.zero, true, true);
		tooltip.SetFramePictureInfo(new CommonPictureInfo(), null, heroPicCode);
	}

	/// <summary>
	/// 프라이즈 리퀘스트(페이지id)
	/// </summary>
	/// <param name="pageId">페이지id</param>
	private void RequestPrize(string pageId)
	{
		// The reply arrives later as HeroBookPrizeOutput and is handled by RecievePrize.
		Pj1.RequestWww("herobook_page_prize", Protocol.HeroBookPrize.MakeInput(pageId), true);
	}

	/// <summary>
	/// 프라이즈 받기(출력xml문서)
	/// </summary>
	/// <param name="outputDoc">출력xml문서</param>
	private void RecievePrize(XmlDocument outputDoc)
	{
		XmlNode outputNode	= outputDoc.DocumentElement;
		// Only a "success" result changes anything; other results leave the page as it was.
		string result		= outputNode["result"].FirstChild.Value;
		if (result == "success")
		{
			XmlNode bookNode	= outputNode["herobook_page_prize"];
			XmlNode pageNode	= bookNode["page"];

			for (int i = 0; i < _contentScroll.GetScrollDataCount(); i++)
			{
				BookContentsCell cell = _contentScroll.GetScrollData(i) as BookContentsCell;
				// The matching entry is marked complete and acquired, redrawn, then reselected so
				// the right side hides the reward button.
				if (cell.PageId == pageNode.Attributes["id"].Value)
				{
					cell.Complete = true;
					cell.Acquired = true;
					cell.Draw();

					SelectContent(cell);
					break;
				}
			}

			CommonPrize prize = new CommonPrize();
			prize.Type = CommonPrize.CommonType.Gold;
			// The gold shown in the popup comes from the reply's page attributes, not from the
			// client's book data.
			int goldPrize = Convert.ToInt32(pageNode.Attributes["prize_gold"].Value);
			prize.AddParam(CommonPrize.ParamType.count, goldPrize);

			List<CommonPrize> prizeInfo = new List<CommonPrize>();
			prizeInfo.Add(prize);

			Pj1._popupPrizeAcquire.SetPopupType(prize.Type);
			Pj1._popupPrizeAcquire.Active(prizeInfo, null);
		}
	}

	/// <summary>
	/// 사진정보 리퀘스트
	/// </summary>
	/// /// <param name="obj">옵젝</param>
	private void RequestPictureInfo(GameObject obj)
	{
		// dict에 없으면,
		if (_btnHeroPicInfoDic.ContainsKey(obj) == false)
		{
			return;
		}

		// Old tooltips are cleared only when a PictureInfo tooltip exists; the new one opens at
		// the book's left position.
		if (_bookPage.GetUIObject().transform.Find("Anchor/Tooltips/PictureInfo") != null)
		{
			CommonUi.TooltipClear();
		}
		
		Vector3 offset = CommonUi._bookLeftPos;

		CommonTooltip tooltip = new CommonTooltip();
		tooltip.Init(_bookPage.GetUIObject().transform.Find("Anchor/Tooltips").gameObject, offset, true, true);
		tooltip.SetFramePictureInfo(new CommonPictureInfo(), null, _btnHeroPicInfoDic[obj]);
	}

	/// <summary>
	/// 사진정보 받기
	/// </summary>
	/// <param name="outputDoc">출력xml문서</param>
	private void ReceivePictureInfo(XmlDocument outputDoc)
	{
		XmlNode outputNode	= outputDoc.DocumentElement;
		string result		= outputNode["result"].FirstChild.Value;
		if (result == "success")
		{
			XmlNode heroNode		= outputNode["hero"];

			// The tooltip opens at the book's left position, as in RequestPictureInfo.
			Vector3 offset = CommonUi._bookLeftPos;

			CommonTooltip tooltip = new CommonTooltip();
			tooltip.Init(_bookPage.GetUIObject().transform.Find("Anchor/Tooltips").gameObject, offset, true, true);
		}
	}

	/// <summary>
	/// 메세지박스 핸들러
	/// </summary>
	/// <param name="btn">버튼</param>
	/// <param name="data1">데이터1</param>
	/// <param name="data2">데이터2</param>
	private void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
	{
	}
}
