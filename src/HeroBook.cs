/*
 * Shows a hero collection book: a contents list of episodes built from the "db_book" table and a
 * grid of hero thumbnails for the selected episode. Init must run first, since it wires both
 * scroll lists and the scroll feedback component that the later calls use. Activating the page
 * rebuilds the contents through HeroBookInfo, which selects the "all" entry and fills the grid
 * through SelectContent. The grid keeps one CellData per row but creates at most 25 thumbnail
 * cells, and FeedBackFunc moves one cell between the ends of that window as the view scrolls.
 * Clicking a thumbnail opens a tooltip keyed by hero code and grade.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class HeroBook
{
	private bool _isActive;
	BookPage _bookPage;
	GameObject _pageGo;

	VerticalScroll _contentScroll;

	VerticalScroll _collectScroll;
	BookContentsCell _selectContent;
	/// <summary>
	/// Grid layout: a cell at data index i sits in column i % maxPerLine and row i / maxPerLine,
	/// with a pitch of itemSize + gapSize (121) from startPos.
	/// </summary>
	private int maxPerLine = 5;
	private Vector3 gapSize = new Vector3(21f, 21f, 0);
	private Vector3 itemSize = new Vector3(100f, 100f, 1);
	private Vector3 startPos = new Vector3(-240f, 155f, 0);

	private Table _heroBookTable = new Table();

	/// <summary>
	/// Inclusive range of _cellDataList indices that currently own a thumbnail cell; SelectContent
	/// resets it to 0..-1 and raises the bottom by one per cell it creates.
	/// </summary>
	int _scrollViewTopItemDataIdx = -1;
	int _scrollViewBottomItemDataIdx = -1;

	/// <summary>
	/// Data for one table row; itemCell is non-null only while the row lies inside the top/bottom
	/// window.
	/// </summary>
	public class CellData
	{
		public BookThumbCell itemCell;
		public bool Collected = false;
		public string PersonCode = string.Empty;
		public string Grade = string.Empty;

	}

	List<CellData> _cellDataList = new List<CellData>();

	ScrollViewFeedBackReMakeComponent _scrollViewFeedBackCom;
	/// <summary>
	/// Called by the feedback component while scrolling: DOWN shifts the window one index toward
	/// the start, UP one index toward the end, reusing the cell that leaves the opposite edge.
	/// </summary>
	void FeedBackFunc(Transform moveObjectTr, ScrollViewFeedBackReMakeComponent.MOVESIDE moveSide)
	{
		if (moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.DOWN)
		{
			// Nothing lies before index 0, so downward adding is switched off.
			if (0 >= _scrollViewTopItemDataIdx)
			{
				_scrollViewFeedBackCom.StopAddDownside();
				return;
			}

			var tempItemCell = _cellDataList[_scrollViewBottomItemDataIdx].itemCell;
			// Clearing the old slot keeps each cell owned by exactly one CellData.
			_cellDataList[_scrollViewBottomItemDataIdx].itemCell = null;
			--_scrollViewTopItemDataIdx;
			--_scrollViewBottomItemDataIdx;

			var topData = _cellDataList[_scrollViewTopItemDataIdx];
			topData.itemCell = tempItemCell;
			// The reused cell still shows its old hero, so the new row's code, grade and collected
			// flag are copied in before redrawing.
			topData.itemCell.PersonCode = _cellDataList[_scrollViewTopItemDataIdx].PersonCode;
			topData.itemCell.Grade = _cellDataList[_scrollViewTopItemDataIdx].Grade;
			topData.itemCell.Collected = _cellDataList[_scrollViewTopItemDataIdx].Collected;
			topData.itemCell.DrawTexture();

			var pos = Vector3.zero;
			// Example: index 7 gives column 2 and row 1, so x = 242 - 240 = 2 and y = -121 + 155 =
			// 34.
			pos.x = (itemSize.x + gapSize.x) * (_scrollViewTopItemDataIdx % maxPerLine);
			pos.y = (itemSize.y + gapSize.y) * -(_scrollViewTopItemDataIdx / maxPerLine);
			pos += startPos;
			topData.itemCell.GetGameObject().transform.localPosition = pos;


			// Once the window has reached the first row, the component is told not to request more
			// downward shifts.
			if (0 >= _scrollViewTopItemDataIdx)
			{
				_scrollViewFeedBackCom.StopAddDownside();
				return;
			}
		}
		else if (moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.UP)
		{
			int lastIndex = _cellDataList.Count - 1;
			// The last row is already shown, so there is nothing further to bring in.
			if (_scrollViewBottomItemDataIdx >= lastIndex)
			{
				_scrollViewFeedBackCom.StopAddUpside();
				return;
			}

			var tempItemCell = _cellDataList[_scrollViewTopItemDataIdx].itemCell;
			_cellDataList[_scrollViewTopItemDataIdx].itemCell = null;
			++_scrollViewTopItemDataIdx;
			++_scrollViewBottomItemDataIdx;

			var bottomData = _cellDataList[_scrollViewBottomItemDataIdx];
			bottomData.itemCell = tempItemCell;
			bottomData.itemCell.PersonCode = _cellDataList[_scrollViewBottomItemDataIdx].PersonCode;
			bottomData.itemCell.Grade = _cellDataList[_scrollViewBottomItemDataIdx].Grade;
            bottomData.itemCell.Collected = _cellDataList[_scrollViewBottomItemDataIdx].Collected;
            bottomData.itemCell.DrawTexture();

			var pos = Vector3.zero;
			pos.x = (itemSize.x + gapSize.x) * (_scrollViewBottomItemDataIdx % maxPerLine);
			pos.y = (itemSize.y + gapSize.y) * -(_scrollViewBottomItemDataIdx / maxPerLine);
			pos += startPos;
			bottomData.itemCell.GetGameObject().transform.localPosition = pos;

			// Reaching the last row after this shift stops further upward requests right away
			// instead of on the next call.
			if (_scrollViewBottomItemDataIdx == lastIndex)
			{
				_scrollViewFeedBackCom.StopAddUpside();
				return;
			}
		}
	}

	public void Init(BookPage bookPage, GameObject pageGo)
	{
		_bookPage = bookPage;
		_pageGo = pageGo;

		_pageGo.SetActive(true);

		var CollectionListScrollViewGo = _pageGo.transform.Find("CollectionList/ScrollView").gameObject;

		// Rows are read by column name through _colNames, so "id", "episode", "hero_code" and
		// "hero_grade" must exist in this table.
		_heroBookTable = TableData.GetTable("db_book");

		_contentScroll = new VerticalScroll();
		_contentScroll.Init(_pageGo.transform.Find("ContentsList/ScrollView").gameObject);

		_collectScroll = new VerticalScroll();
		_collectScroll.Init(CollectionListScrollViewGo);
		_collectScroll.maxPerLine = 5;

		// The component is added to the collection scroll view only once, with FeedBackFunc as its
		// scroll callback.
		if (null == _scrollViewFeedBackCom)
		{
			_scrollViewFeedBackCom = CollectionListScrollViewGo.AddComponent<ScrollViewFeedBackReMakeComponent>();
			_scrollViewFeedBackCom.Init(CollectionListScrollViewGo.GetComponent<UIScrollView>(),
			CollectionListScrollViewGo.transform.FindChild("scroll_view_item_parent").gameObject,
			FeedBackFunc,
			122f, 122f, 5, 1);
		}
	}

	/// <summary>
	/// Drops all references; Init must run again before Active, which needs _pageGo and the scroll
	/// lists.
	/// </summary>
	public void Uninit()
	{
		_scrollViewFeedBackCom = null;
		_cellDataList.Clear();

		_contentScroll.Uninit();
		_collectScroll.Uninit();
		_selectContent = null;
		_contentScroll = null;
		_collectScroll = null;
		_bookPage = null;
		_heroBookTable = null;
		_pageGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	/// <summary>
	/// Active and Deactive also set the flag themselves, so they can be called directly.
	/// </summary>
	public void SetActive(bool active)
	{
		_isActive = active;
		if (active) {
			Active();
		} else {
			Deactive();
		}
	}

	public void Active()
	{
		_isActive = true;

		HeroBookInfo();

		_pageGo.SetActive(true);
	}

	public void Deactive()
	{
		_isActive = false;
		_selectContent = null;

		_pageGo.SetActive(false);
	}

	public void Update()
	{
		if (!IsActive())
		{
			return;
		}
	}

	/// <summary>
	/// Returns true only for the hero info event, whose payload is read as an XmlDocument.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch (gameEvent)
		{
		case Pj1.GameEvent.HeroBasicInfoOutput:
			ReceivePictureInfo(eventData as XmlDocument);
			return true;
        default:
            break;
		}

		return false;
	}

	public void OnClick(GameObject uiObj)
	{
		if (!IsActive())
		{
			return;
		}

		// The two tab buttons are ignored; any other object is matched against the GameObjects of
		// content cells and thumbnail cells.
		switch (uiObj.name)
		{
		case "Bn_Collection_Off" :
		case "Bn_Achievement_Off" :
			break;
		default :
			for(int i = 0; i < _contentScroll.GetScrollDataCount(); ++i)
			{
				var contentData = _contentScroll.GetScrollData(i) as BookContentsCell;
				if (_contentScroll.GetScrollData(i).GetGameObject() == uiObj && contentData != null)
				{
					SelectContent(contentData);
				}
			}

			for(int i = 0; i < _collectScroll.GetScrollDataCount(); ++i)
			{
				if (_collectScroll.GetScrollData(i).GetGameObject() == uiObj)
				{
					var thumbData = _collectScroll.GetScrollData(i) as BookThumbCell;
					if (thumbData != null)
					{
						SelectThumb(thumbData);
					}
				}
			}
			
			break;
		}
	}

	/// <summary>
	/// Rebuilds the contents list: first an "all" entry with a null PageId, then one entry per
	/// distinct episode id.
	/// </summary>
	void HeroBookInfo()
	{
		_contentScroll.ClearItem(true);
	
		var SampleListSampleGo = _contentScroll.GetScrollGo().transform.Find("Sample").gameObject;
		var ContentsList = _contentScroll.GetScrollGo().transform.Find("scroll_view_item_parent").gameObject;
		var cell = new BookContentsCell();
		cell.Init(SampleListSampleGo, ContentsList);
		cell.Name = TableData.GetStr("db_text_ui","text_filter_all","text");
		// "{0:00}" pads to two digits, so 3 collected out of 12 rows shows as "03/12".
		cell.Count = string.Format("{0:00}/{1:00}",GameData._bookData.CollectedCount,_heroBookTable._rows.Count);
		cell.PageId = null;
		cell.Select = true;
		cell.Active();
		_contentScroll.AddItem(cell);

		// Selecting "all" here fills the grid before the episode entries are added below.
		SelectContent(cell);


		foreach (KeyValuePair<string, List<string>> _row in _heroBookTable._rows)
		{
			string pageId = _row.Value[_heroBookTable._colNames.IndexOf("id")];
			var findResult = false;
			// Skips ids already listed; the "all" cell's null PageId never matches a row id.
			for(int i = 0; i < _contentScroll.GetScrollDataCount(); ++i)
			{
				var source = _contentScroll.GetScrollData(i) as BookContentsCell;
				if (pageId == source.PageId)
				{
					findResult = true;
					break;
				}
			}
			

			if (false != findResult) continue;

			string name = _row.Value[_heroBookTable._colNames.IndexOf("episode")];
	
			List<int> heroCodeList = new List<int>();

			// Scans every row again to gather all hero codes sharing this id, so the work grows
			// with the square of the row count.
			foreach (KeyValuePair<string, List<string>> _cell in _heroBookTable._rows)
			{
				List<string> cellRow = _cell.Value;
	
				if(pageId == cellRow[_heroBookTable._colNames.IndexOf("id")])
				{
					heroCodeList.Add(System.Convert.ToInt32(cellRow[_heroBookTable._colNames.IndexOf("hero_code")]));
				}
			}

			int collectNum = CollectedCount(heroCodeList);
			string countText  = string.Format("{0:00}/{1:00}",collectNum, heroCodeList.Count);

			cell = new BookContentsCell();
			cell.Init(SampleListSampleGo, ContentsList);
			cell.Name = name;
			cell.Count = countText;
			cell.PageId = pageId;
			cell.Select = false;
			cell.Active();
			_contentScroll.AddItem(cell);

		}
		_contentScroll.DirectRepositioning(0f,0f);

	}
	#region 각 페이지 별로 수집량 구하기
	/// <summary>
	/// Counts the codes marked collected in GameData._bookData; a code listed twice is counted
	/// twice.
	/// </summary>
	int CollectedCount(List<int> heroCodeList)
	{
		int collectedCount = 0;

		foreach(int code in heroCodeList)
		{
			if(true == CheckCollected(code))
				collectedCount++;
	
		}
		return collectedCount;
	}
	#endregion
	/// <summary>
	/// Moves the highlight to the given entry, then rebuilds the grid data and resets the scroll
	/// window to start at index 0 with upward adding enabled.
	/// </summary>
	void SelectContent(BookContentsCell selectContent)
	{
		if (null != _selectContent)
		{
			_selectContent.Select = false;
			_selectContent.Draw();
		}

		selectContent.Select = true;
		selectContent.Draw();
		_selectContent = selectContent;

		_collectScroll.ClearItem(true);
		_cellDataList.Clear();

		_scrollViewFeedBackCom.StopAddDownside();
		_scrollViewFeedBackCom.EnableAddUpside();
		_scrollViewFeedBackCom.RefreshPos();

		_scrollViewTopItemDataIdx = 0;
		_scrollViewBottomItemDataIdx = -1;

		// An episode entry lists its matching rows in table order; the "all" entry lists every
		// row.
		if(selectContent.PageId != null)
		{
			foreach (KeyValuePair<string, List<string>> _cell in _heroBookTable._rows)
			{
				List<string> cellRow = _cell.Value;

				if(selectContent.PageId == cellRow[_heroBookTable._colNames.IndexOf("id")])
				{
					var cellData = new CellData();
					var cellStr = cellRow[_heroBookTable._colNames.IndexOf("hero_code")];
					var cellGrade = cellRow[_heroBookTable._colNames.IndexOf("hero_grade")];
					var bCollected = CheckCollected(System.Convert.ToInt32(cellStr));

					// Only the first 25 rows get a live cell; later rows keep only their data
					// until FeedBackFunc brings them into view.
					if (_cellDataList.Count < 25)
					{
						var cell = new BookThumbCell();
						cell.Init(_collectScroll.GetScrollGo().transform.Find("Sample").gameObject, _collectScroll.GetScrollGo().transform.Find("scroll_view_item_parent").gameObject);
                        cell.PersonCode = cellStr;
						cell.Grade = cellGrade;
						cell.Collected = bCollected;
						cell.Active();
                        cell.DrawTexture();
						_collectScroll.AddItem(cell);

						cellData.itemCell = cell;
						++_scrollViewBottomItemDataIdx;
					}

					cellData.PersonCode = cellStr;
					cellData.Grade = cellGrade;
					cellData.Collected = bCollected;
					_cellDataList.Add(cellData);
				}
			}
		}
		else
		{
			foreach (KeyValuePair<string, List<string>> _cell in _heroBookTable._rows)
			{
				var cellRow = _cell.Value;
				var cellStr = cellRow[_heroBookTable._colNames.IndexOf("hero_code")];
				var cellGrade = cellRow[_heroBookTable._colNames.IndexOf("hero_grade")];
				var bCollected = CheckCollected(System.Convert.ToInt32(cellStr));

				var findResult = false;
				// In the "all" list a hero code that appears in several episodes is shown once,
				// found by a linear search of the rows already added.
				for(var i = 0; i < _cellDataList.Count; ++i)
				{
					if(_cellDataList[i].PersonCode == cellStr)
					{
						findResult = true;
						break;
					}
				}

				if(true == findResult) continue;

				var cellData = new CellData();
				if (_cellDataList.Count < 25)
				{
					var cell = new BookThumbCell();
					cell.Init(_collectScroll.GetScrollGo().transform.Find("Sample").gameObject, _collectScroll.GetScrollGo().transform.Find("scroll_view_item_parent").gameObject);
                    cell.PersonCode = cellStr;
					cell.Grade = cellRow[_heroBookTable._colNames.IndexOf("hero_grade")];
					cell.Collected = CheckCollected(System.Convert.ToInt32(cellStr));
					cell.Active();
                    cell.DrawTexture();
					_collectScroll.AddItem(cell);

					cellData.itemCell = cell;
					++_scrollViewBottomItemDataIdx;
				}

				cellData.PersonCode = cellStr;
				cellData.Grade = cellGrade;
				cellData.Collected = bCollected;
				_cellDataList.Add(cellData);
			}
		}

		_collectScroll.SetScrollDefault();
		_collectScroll.DirectRepositioning(5f,0f);
		// The collection title shows the selected entry's name, the filter text for "all".
		_pageGo.transform.Find("CollectionList/Label_Title").GetComponent<UILabel>().text = selectContent.Name;
	}

	bool CheckCollected(int code)
	{
		bool collected = GameData._bookData.IsCollected(code);
		return collected;
	}

	/// <summary>
	/// Grades E to SS map to 1 to 7; any other grade leaves 0.
	/// </summary>
	void SelectThumb(BookThumbCell selectThumb)
	{
		var grade = 0;
		switch(selectThumb.Grade)
		{
		case "E": grade = 1; break;	
		case "D": grade = 2; break;	
		case "C": grade = 3; break;	
		case "B": grade = 4; break;	
		case "A": grade = 5; break;	
		case "S": grade = 6; break;	
		case "SS": grade = 7; break;	
		}
		// Example: PersonCode "1203" with grade "B" gives "120304".
		string code = string.Format("{0}0{1}", selectThumb.PersonCode, grade);
		
		
		
		// Any open tooltip is cleared before the new one is built.
		CommonUi.TooltipClear();
		var tt = new CommonTooltip();
		tt.Init(_bookPage.GetUIObject().transform.Find("Anchor/Tooltips").gameObject, Vector3.zero, true, true);

		tt.SetFramePictureInfo(new CommonPictureInfo(), null, code);
	}

	void ReceivePictureInfo(XmlDocument outputDoc)
	{
		XmlNode rootNode = outputDoc.DocumentElement;

		// Only a "success" result opens a tooltip, placed at CommonUi._bookLeftPos; any other
		// result does nothing.
		string result =  rootNode["result"].FirstChild.Value;

		if(result == "success")
		{
			XmlNode heroInfo = rootNode["hero"];

			var tooltipPos = CommonUi._bookLeftPos;

			var tt = new CommonTooltip();
			tt.Init(_bookPage.GetUIObject().transform.Find("Anchor/Tooltips").gameObject, tooltipPos, true, true);
		}
	}
}
