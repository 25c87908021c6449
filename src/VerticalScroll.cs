/*
 * Lays out a list of VerticalScrollCell items inside an NGUI scroll view, either as one column of
 * varying heights or as a grid of maxPerLine columns. Init captures the UIPanel, the UIScrollView
 * and a baseline panel position and clip center, which layout and scroll resets measure from.
 * Cells are kept in display order in one list, and adding or removing cells moves nothing until
 * Repositioning or DirectRepositioning recomputes every position from list indexes. Update and
 * LateUpdate forward to each cell, and the removal methods call each removed cell's Uninit, except
 * PopItem and DeleteCell.
 */
using System.Collections.Generic;
using UnityEngine;

//리스트 뷰 생성기
public class VerticalScroll
{
	/// <summary>
	/// Cells per row in grid mode; 0 or less gives a single column, where leftPos is 0 and row
	/// heights are summed cell by cell.
	/// </summary>
	public int maxPerLine;
	private bool _isActive;
	public UIPanel _panel;
	private UIScrollView _scrollView;
	private GameObject _scrollViewGo;
	
	/// <summary>
	/// Only the x and y of the panel's clip range, which are its center offset, fit in this
	/// Vector2.
	/// </summary>
	private Vector2 defaultPanel;	// 슬롯 사이즈 조절하기 위해 쓰는 임시 변수
	private Vector2 defaultPos;		// 리스트배치 기준점 조절하기 위해 쓰는 임시 변수
	
	/// <summary>
	/// List order is display order, and layout positions come from each cell's index here.
	/// </summary>
	private List<VerticalScrollCell> _scrollViewItemList = new List<VerticalScrollCell>();
	private List<CommonWeekRewardCell> _scrollViewRewardList = new List<CommonWeekRewardCell>();
	
	public VerticalScroll()
	{
		
	}
	
	public void Init(GameObject scrollViewGo)
	{
		_scrollViewGo = scrollViewGo;
		_scrollView = _scrollViewGo.GetComponent<UIScrollView>();
		_panel = _scrollViewGo.GetComponent<UIPanel>();
		// The baseline is captured here; SetScrollDefault restores it and RefreshScrollDefault
		// replaces it.
		defaultPos = _scrollViewGo.transform.localPosition;
		defaultPanel = _panel.clipRange;
	}
	
	/// <summary>
	/// Uninits and drops every cell without touching the scroll position; ClearItem adds the reset.
	/// </summary>
	public void Clear()
	{
		for(int i = 0; i < _scrollViewItemList.Count; i++)
		{
			if(_scrollViewItemList[i] != null)
			{
				_scrollViewItemList[i].Uninit();
			}
		}
		_scrollViewItemList.Clear();
	}
	
	public void Uninit()
	{
		for(int i = 0; i < _scrollViewItemList.Count; i++)
		{
			if (_scrollViewItemList[i] != null)
			{
				_scrollViewItemList[i].Uninit();
			}
		}
		_scrollViewItemList.Clear();
		
		_panel = null;
		_scrollView = null;
		_scrollViewGo = null;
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
	
	public void Update()
	{
		for (int i = 0; i < _scrollViewItemList.Count; i++)
		{
			if (_scrollViewItemList[i] != null)
			{
				_scrollViewItemList[i].Update();
			}
		}
	}
	
	public void LateUpdate()
	{
		for (int i = 0; i < _scrollViewItemList.Count; i++)
		{
			if (_scrollViewItemList[i] != null)
			{
				_scrollViewItemList[i].LateUpdate();
			}
		}
	}
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		return false;
	}
	
	public GameObject GetScrollGo()
	{
		return _scrollViewGo;
	}
	
	/// <summary>
	/// Meant to follow a batch of AddItem calls, which do not lay anything out themselves.
	/// </summary>
	public void AddItems()
	{
		Repositioning();
	}
	
	public void AddItem(VerticalScrollCell addItem)
	{
		if (addItem.GetGameObject() != null)
		{
			// Links the cell's drag component to this scroll view, so dragging a cell scrolls the
			// list; a link that is already set is kept.
			UIDragScrollView dragScrollView = addItem.GetGameObject().GetComponent<UIDragScrollView>();
			if (dragScrollView != null && dragScrollView.scrollView == null)
			{
				dragScrollView.scrollView = _scrollView;
			}
		}
		
		_scrollViewItemList.Add(addItem);
	}
	
	/// <summary>
	/// Inserts at the front by duplicating the last cell and shifting the rest right: [A,B,C]
	/// becomes [A,B,C,C], then [A,A,B,C], then [X,A,B,C]. No relayout happens.
	/// </summary>
	public void AddItemAtIndex0AndOldShift(VerticalScrollCell addItem)
	{
		if (_scrollViewItemList.Count > 0)
		{
			int index = _scrollViewItemList.Count-1;
			_scrollViewItemList.Add(_scrollViewItemList[index]);
			
			for (; index > 0; index--)
			{
				_scrollViewItemList[index] = _scrollViewItemList[index-1];
			}
			
			_scrollViewItemList[0] = addItem;
		}
		else
		{
			_scrollViewItemList.Add(addItem);
		}
	}

	public void AddItem(CommonRankInfoCell addedItem)
	{
		_scrollViewItemList.Add(addedItem);
	}
	
	public void AddItem(CommonWeekRewardCell addedItem)
	{
		_scrollViewItemList.Add(addedItem);
	}
	
	/// <summary>
	/// Removes the cell without Uninit and hands it to the caller; an out-of-range index returns
	/// null.
	/// </summary>
	public VerticalScrollCell PopItem(int index)
	{
		if (index >= 0 && index < _scrollViewItemList.Count)
		{
			VerticalScrollCell topItem = _scrollViewItemList[index];
			_scrollViewItemList.RemoveAt(index);
			return topItem;
		}

		return null;
	}
	
	/// <summary>
	/// Uninits and removes the cell; an out-of-range index is ignored, and nothing is relaid.
	/// </summary>
	public void DeleteItem(int index)
	{
		if (index >= 0 && index < _scrollViewItemList.Count)
		{
			_scrollViewItemList[index].Uninit();
			_scrollViewItemList.RemoveAt(index);
		}
	}
	
	public void DeleteItem(VerticalScrollCell delItem)
	{
		delItem.Uninit();
		_scrollViewItemList.Remove(delItem);
	}
	
	/// <summary>
	/// Removes the cell without Uninit and relays the rest. Each remaining cell then gets the index
	/// of its friend data in the FRIEND list, else in FRIEND_REQ, else in FRIEND_FIND, else -1;
	/// Sort later looks data up by this index.
	/// </summary>
	public void DeleteCell(VerticalScrollCell delCell)
	{
		_scrollViewItemList.Remove(delCell);
		Repositioning();

		for (int i = 0; i < _scrollViewItemList.Count; i++)
		{
			int index = Friend.GetFriendIndex((Friend.FriendData)_scrollViewItemList[i].Data, Friend.FRIEND_TYPE.FRIEND);

			if (index == -1)
			{
				index = Friend.GetFriendIndex((Friend.FriendData)_scrollViewItemList[i].Data, Friend.FRIEND_TYPE.FRIEND_REQ);
			}

			if (index == -1)
			{
				index = Friend.GetFriendIndex((Friend.FriendData)_scrollViewItemList[i].Data, Friend.FRIEND_TYPE.FRIEND_FIND);
			}

			_scrollViewItemList[i].Index = index;
		}
	}
	
	/// <summary>
	/// Uninits and removes every cell flagged _isDelete, without relayout.
	/// </summary>
	public void AutoDelete()
	{
		for (int i = 0; i < _scrollViewItemList.Count; i++)
		{
			if (_scrollViewItemList[i]._isDelete == true)
			{
				_scrollViewItemList[i].Uninit();
				_scrollViewItemList.RemoveAt(i);
				// Stepping back keeps the loop from skipping the cell that slides into slot i
				// after RemoveAt.
				i--;
			}
		}
	}
	
	/// <summary>
	/// With isScrollViewReset the scroll returns to the baseline, and the baseline clip center is
	/// read again.
	/// </summary>
	public void ClearItem(bool isScrollViewReset = true) // 이 방식은 완전히 씬이 풀리거나, 페이지 넘어갈 때 쓰면 될거임
	{
		Clear();
		if(isScrollViewReset == true) // 스크롤 위치 초기화 해줌
		{
			SetScrollDefault();
			defaultPanel = _panel.clipRange;	
		}
	}
	
	/// <summary>
	/// Restores only the clip center and the panel position, so the clip size stays. DisableSpring
	/// stops the scroll view's running spring.
	/// </summary>
	public void SetScrollDefault()
	{
		Vector4 tempRect = _scrollViewGo.GetComponent<UIPanel>().clipRange; // 이 방식을 쓰면 스프린 적용 안됨 주의
		tempRect.x = defaultPanel.x;
		tempRect.y = defaultPanel.y;
		_scrollViewGo.GetComponent<UIPanel>().clipRange = tempRect;
		_scrollViewGo.transform.localPosition = defaultPos;
		_scrollView.DisableSpring();
	}
	
	public void RefreshScrollDefault()
	{
		defaultPos = _scrollViewGo.transform.localPosition;
		defaultPanel = _panel.clipRange;
	}

	public VerticalScrollCell GetScrollData(int index)
	{
		if (index >= _scrollViewItemList.Count)
		{
			return null;
		}
		
		return _scrollViewItemList[index];
	}

	public int GetScrollDataCount()
	{
		return _scrollViewItemList.Count;
	}

	/// <summary>
	/// Positions every cell from its list index. With clip height 400, scale 1, baseline clip y 0,
	/// first cell height 60 and gap 0, topPos is 200 - 30 = 170; with clip width 600 and width 566,
	/// leftPos is -300 + 283 = -17. A cell without a GameObject is skipped but still takes its
	/// slot.
	/// </summary>
	public void Repositioning()
	{
		if (_scrollViewItemList.Count == 0)
		{
			return;
		}

		int lineIndex = 0;
		int listIndex = 0;
		//패널의 시작 Y 오프셋 + 첫번재 아이템 반 높이 + 디폴트포지션_Y
		float topPos = (_panel.clipRange.w / 2) * _panel.transform.localScale.y + (defaultPanel.y - _scrollViewItemList[0].height / 2) - _scrollViewItemList[0].Gap.y;
		//패널의 시작 X 오프셋 + 첫번재 아이템 반 폭 + 디폴트포지션_X
		float leftPos = -(_panel.clipRange.z / 2) * _panel.transform.localScale.x + (defaultPanel.x) + (_scrollViewItemList[0].width / 2) + _scrollViewItemList[0].Gap.x;
		
		if (maxPerLine == 0)
		{
			leftPos = 0;
		}
		
		Vector3 basePos = new Vector3(leftPos, topPos, 0);
		
		Vector4 range = Vector4.zero;
		float tcy = 0;
		
		if (_scrollView.panel != null)
		{
			range = _scrollView.panel.clipRange;
			tcy = range.w * 0.5f;
		}
		
		for (int i = 0; i < _scrollViewItemList.Count; i++)
		{
			if(_scrollViewItemList[i].GetGameObject() != null)
			{
				float z = _scrollViewItemList[i].GetGameObject().transform.localPosition.z;
				
				float x = (_scrollViewItemList[i].width + _scrollViewItemList[i].Gap.x) * listIndex;
				// In grid mode y depends only on the row; in single-column mode it accumulates the
				// heights of earlier cells.
				float y = i == 0 ? 0 : CalculationHeight(i);
				Vector3 pos = new Vector3(x, y, z);
				pos += basePos;
				
				_scrollViewItemList[i].Pos = pos;
				
				// At run time a cell whose new y lies outside the visible band, clip center y plus
				// or minus half the clip height, jumps there. A cell inside it slides with
				// SpringPosition at strength 15. Without a clip range every cell slides, and
				// outside play mode every cell jumps.
				if (Application.isPlaying == true)
				{
					if (range != Vector4.zero)
					{
						if ((range.y - tcy) > pos.y || (range.y + tcy) < pos.y)
						{
							_scrollViewItemList[i].GetGameObject().transform.localPosition = pos;
						}
						else
						{
							SpringPosition.Begin(_scrollViewItemList[i].GetGameObject(), pos, 15f);
						}
					}
					else
					{
						SpringPosition.Begin(_scrollViewItemList[i].GetGameObject(), pos, 15f);
					}
				}
				else
				{
					_scrollViewItemList[i].GetGameObject().transform.localPosition = pos;
				}
			}
			
			// listIndex gives the column and cycles from 0 to maxPerLine-1, so with maxPerLine 3,
			// cells 0-5 get columns 0,1,2,0,1,2; with maxPerLine 0 it stays 0.
			if (maxPerLine > 0)
			{
				listIndex++;
				
				if (listIndex >= maxPerLine)
				{
					listIndex = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Same layout as Repositioning, shifted by offsetx and offsety, but every cell jumps straight
	/// to its place.
	/// </summary>
	public void DirectRepositioning(float offsetx = 0.0f, float offsety = 0.0f)
	{
		if (_scrollViewItemList.Count == 0)
		{
			return;
		}
		
		int lineIndex = 0;
		int listIndex = 0;
		float topPos = (_panel.clipRange.w / 2) * _panel.transform.localScale.y + (defaultPanel.y - _scrollViewItemList[0].height / 2) - _scrollViewItemList[0].Gap.y + offsety;
		float leftPos = -(_panel.clipRange.z / 2) * _panel.transform.localScale.x + (defaultPanel.x) + (_scrollViewItemList[0].width / 2) + _scrollViewItemList[0].Gap.x + offsetx;
		
		if (maxPerLine == 0)
		{
			leftPos = 0;
		}
		
		Vector3 basePos = new Vector3(leftPos, topPos, 0);
		
		for(int i=0; i < _scrollViewItemList.Count; i++)
		{
			if (_scrollViewItemList[i].GetGameObject() != null)
			{
				float z = _scrollViewItemList[i].GetGameObject().transform.localPosition.z;
				
				float x = (_scrollViewItemList[i].width + _scrollViewItemList[i].Gap.x) * listIndex;
				float y = i == 0 ? 0 : CalculationHeight(i);
				Vector3 pos = new Vector3(x, y, z);
				pos += basePos;
				
				//이동하는 스프링으로 바로 갈 수 있도록
				SpringPosition sp = _scrollViewItemList[i].GetGameObject().GetComponent<SpringPosition>();
				if (sp != null)
				{
					GameObject.Destroy(sp);
				}
				
				_scrollViewItemList[i].Pos = pos;
				
				_scrollViewItemList[i].GetGameObject().transform.localPosition = pos;
			}
			
			if (maxPerLine > 0)
			{
				listIndex++;
				
				if (listIndex >= maxPerLine)
				{
					listIndex = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the clip center by dx, dy and moves the panel transform by the opposite amount, so the
	/// two shifts cancel.
	/// </summary>
	public void AdjustClipCenter(float dx, float dy)
	{
		Vector4 clip = _panel.clipRange;
		clip.x += dx;
		clip.y += dy;
		_panel.clipRange = clip;
		
		Vector3 pos = _panel.gameObject.transform.localPosition;
		pos.x -= dx;
		pos.y -= dy;
		_panel.gameObject.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Returns a cell's y offset from the first row as a negative number. In grid mode it is the
	/// rows above times this cell's height plus gap, so index 4 with maxPerLine 3, height 60 and
	/// gap 10 gives -70. In a single column it adds half of each neighbouring pair's heights plus
	/// this cell's gap, so heights 60, 80 and 40 with gap 5 give -140 at index 2.
	/// </summary>
	private float CalculationHeight(int curIndex)
	{
		float height = 0f;
		if (maxPerLine > 0)
		{
			height = (_scrollViewItemList[curIndex].height + _scrollViewItemList[curIndex].Gap.y) * (curIndex/maxPerLine);
			
			return -height;
		}
			
		for(int i = 1; i <= curIndex; i++)
		{
			 height += _scrollViewItemList[i-1].height / 2 + _scrollViewItemList[i].height / 2 + _scrollViewItemList[curIndex].Gap.y;
		}
		return -height;
	}
	
	public enum SortOption
	{
		Invalid = 0,
		이름순,
		최근접속,
	}
	
	/// <summary>
	/// Does nothing for an empty list or for Invalid. Otherwise it sorts by friend data and snaps
	/// the cells to their new places with DirectRepositioning.
	/// </summary>
	public void Sort(Friend.FRIEND_TYPE friendType, SortOption sortOption = SortOption.Invalid)
	{
		if (_scrollViewItemList.Count == 0)
		{
			return;
		}
		
		if (sortOption == SortOption.Invalid)
		{
			return;
		}
		
		_scrollViewItemList.Sort(new ListSort(sortOption, friendType));
		
		DirectRepositioning();
	}
	
	private class ListSort : IComparer<VerticalScrollCell>
	{
		SortOption option;
		Friend.FRIEND_TYPE friendType;
		
		public ListSort(SortOption _option, Friend.FRIEND_TYPE _friendType)
		{
			option = _option;
			friendType = _friendType;
		}
		
		/// <summary>
		/// Looks up both cells' friend data by Index in friendType's list. 이름순 orders by _sid, then
		/// by _level ascending. 최근접속 puts the newest _last_login_date first, then orders by _level
		/// ascending. A null cell, or Invalid, compares equal.
		/// </summary>
		int IComparer<VerticalScrollCell>.Compare(VerticalScrollCell c1, VerticalScrollCell c2)
		{
			int ret = 0;
			
			if (c1 == null || c2 == null)
			{
				return ret;
			}
			
			Friend.FriendData f1 = Friend.GetFriendData(c1.Index, friendType);
			Friend.FriendData f2 = Friend.GetFriendData(c2.Index, friendType);
			
			if (option == SortOption.이름순)
			{
				ret = f1._sid.CompareTo(f2._sid);
				
				if (ret == 0)
				{
					ret = f1._level.CompareTo(f2._level);
				}
			}
			else if (option == SortOption.최근접속)
			{
				ret = -(f1._last_login_date.CompareTo(f2._last_login_date));
				
				if (ret == 0)
				{
					ret = f1._level.CompareTo(f2._level);
				}
			}
			
			return ret;
		}
	}
}
