/*
 * Shows the player's messages as a scroll of cells built from GameData._messageData and lets the
 * player accept a message's prize. Activate builds the list at once, or leaves that to the
 * MessageListOutput event handler, which runs the same steps. MessageLoad marks as New every
 * message whose id was not in the list MessageSave stored on the previous Deactivate. A click goes
 * from ClickMessage to RequestAcquire and a "message_acquire" request, then through
 * MessageAcquireOutput and RecieveAcquire to the prize popup, whose callback DeleteMessage removes
 * the accepted message. Scroll positions, data positions and each cell's Index must stay equal, so
 * every removal renumbers the cells.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// 쪽지 페이지
/// </summary>
public class MessagePage : BasePage
{
	// UI
	private GameObject _pageGo;
	private GameObject _msgSampleGo;
	private GameObject _listParentGo;
	
	// 스크롤
	private VerticalScroll _messageScroll;
	private ScrollViewFeedBackComponent _scrollViewFeedBackCom;
	
	// 선택된 쪽지 인덱스
	private int _selectedIndex = -1;
	
	// 팝업
	private CommonTooltip _itemInfoPopup = null;
	
	/// <summary>
	/// 페이지 메서드
	/// </summary>
	public MessagePage() : base() {}
	
	public override string GetPageName()
	{
		return "MessagePage";
	}

	public override void Init()
	{
		// Init
		base.Init();

        _pageGo = Util.AddUiPage(14, "UiPage/UI_Message", true, true, true, true);
		// Kept hidden until Activate has built its contents.
		_pageGo.SetActive(false);
		
		// 리스트
		// <parent>
		_listParentGo = _pageGo.transform.Find("Anchor/Message/Message_List/ScrollView/scroll_view_item_parent").gameObject;
		_listParentGo.SetActive(true);
		// <sample>
		_msgSampleGo = _pageGo.transform.Find("Anchor/Message/Message_List/ScrollView/Message_Sample").gameObject;
		// The sample is handed to every MessageCell.Init as a template and stays hidden itself.
		_msgSampleGo.SetActive(false);

		// 스크롤
		GameObject scrollBgGo = _pageGo.transform.Find("Anchor/Message/Message_List/ScrollView").gameObject;
		_messageScroll = new VerticalScroll();
		_messageScroll.Init(scrollBgGo);

		// The feedback component is bound to the scroll view and its item parent; UpdatePos is
		// called again after each repositioning of the items.
		if(_scrollViewFeedBackCom == null)
		{
			_scrollViewFeedBackCom = scrollBgGo.AddComponent<ScrollViewFeedBackComponent>();
			_scrollViewFeedBackCom.Init(scrollBgGo.GetComponent<UIScrollView>(), scrollBgGo.transform.FindChild("scroll_view_item_parent").gameObject);
		}
	}
	
	public override void Uninit()
	{
		if (!_isInit) return;
		base.Uninit();
		
		// 스크롤
		_scrollViewFeedBackCom = null;
		_messageScroll.Uninit();
		_messageScroll = null;
				
		GameObject.Destroy(_pageGo);
		_pageGo = null;
		_msgSampleGo = null;
		_listParentGo = null;
	}

	public override void Activate()
	{
		// Deactivate ends in Uninit, which destroys the page object, so Init runs again here to
		// recreate it whenever _isInit is false.
		if (!_isInit) this.Init();
		base.Activate();

		// When CanRequestMsgList returns false, the list is built from the data already held;
		// otherwise nothing is built here. MessageLoad runs after the cells exist and before
		// DrawScroll, so the New flags are set before any cell is drawn.
		if (!GameData._messageData.CanRequestMsgList(this.GetPageName()))
		{
			// 리스트 세팅
			SetScroll();
			MessageLoad();
			DrawScroll();
		}
		_pageGo.SetActive(true);

		// CommonUI
		// 좌
		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_쪽지);
		_scrollViewFeedBackCom.UpdatePos();
	}

	public override void Deactivate()
	{
		base.Deactivate();

		// 정보 팝업
		if (_itemInfoPopup != null)
		{
			_itemInfoPopup.Uninit();
			_itemInfoPopup = null;
		}

		// Stores the ids of all messages still listed, so the next MessageLoad marks only messages
		// not in this list as New.
		MessageSave();
		
		// 스크롤
		_messageScroll.ClearItem(true);

		_pageGo.SetActive(false);

        CommonUi._topUiOfCampPage.Deactive();
		CommonUi._basicMsgBox.Deactivate();

        CommonUi.TooltipClear();
        Uninit();
	}

	public override void Update()
	{
		base.Update();
	}

	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!IsActive()) return false;

		switch (gameEvent)
		{
			case Pj1.GameEvent.AnimationTimeSecPass:
			{
				bool isDeleteMessage = false;

				// Walks backwards so that removing the item at index does not shift the items
				// still to be visited; the same index is removed from the data and the scroll to
				// keep them aligned.
				for (int index = _messageScroll.GetScrollDataCount() - 1; index >= 0 ; --index)
				{
					MessageCell msgCell = _messageScroll.GetScrollData(index) as MessageCell;
					if (msgCell != null)
					{
						// A true result from UpdateTime means the cell counts as deleted, and it
						// is removed here.
						bool isDeleted = msgCell.UpdateTime();

						if (isDeleted == true)
						{
							isDeleteMessage = true;
							GameData._messageData.Delete(index);
							_messageScroll.DeleteItem(index);
						}
					}
				}

				if (isDeleteMessage)
				{
					_messageScroll.Repositioning();

					// Removal shifts later positions down, so each cell's Index is rewritten to
					// its new position; e.g. with three cells and cell 1 removed, the old cell 2
					// becomes Index 1.
					for (int i = 0; i < _messageScroll.GetScrollDataCount(); ++i)
					{
						MessageCell cell = _messageScroll.GetScrollData(i) as MessageCell;
						if (cell != null) cell.Index = i;
					}
				}

				return true;
			}
				
			case Pj1.GameEvent.MessageListOutput:
			{
				SetScroll();
				MessageLoad();
				DrawScroll();

				return true;
			}
			
			case Pj1.GameEvent.MessageAcquireOutput:
			{
				RecieveAcquire(eventData as System.Xml.XmlDocument);
				return true;
			}

			default:
				return false;
		}
	}

	public override void OnClick(GameObject uiObj)
	{
		if (!IsActive()) return;

		switch (uiObj.name)
		{
			case "Bn_Close":
			{
				Close();
			}
			break;
			
			case "Bn_Help":
			{
				CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.쪽지);
			}
			break;
		}

		// Every click, Bn_Close included, is also passed on to each cell. _messageScroll can be
		// null here once Close has led through Deactivate to Uninit.
		if (_messageScroll != null)
		{
			for (int index = 0; index < _messageScroll.GetScrollDataCount(); ++index)
			{
				MessageCell msgCell = _messageScroll.GetScrollData(index) as MessageCell;
				if (msgCell != null)
				{
					msgCell.OnClick(uiObj);
				}
			}		
		}
	}

	public override void Close()
	{
		base.Close();
		
		// Deactivate runs only when a previous page exists; the next page is set in both cases.
		if (UiUtil.PreviousPage != null)
		{
			Deactivate();			
		}
		
		SetNextPage("CampMainPage");
	}

	/// <summary>
	/// 아이템 정보 팝업 콜백
	/// </summary>
	private void SelectCallBack(CommonTooltip select)
	{
		_itemInfoPopup.Uninit();
		_itemInfoPopup = null;
	}
	
	/// <summary>
	/// 스크롤 세팅
	/// </summary>
	private void SetScroll()
	{
		// Clears the scroll and creates one cell per message in data order, so each cell's index
		// equals its message index; every cell gets the ClickMessage and DeleteMessage callbacks.
		_messageScroll.ClearItem(true);
		for (int index = 0; index < GameData._messageData.GetCount(); ++index)
		{
			// 쪽지 셀
			MessageCell messageCell = new MessageCell();
			messageCell.Init(index, _msgSampleGo, _listParentGo, ClickMessage, DeleteMessage);
			messageCell.Active();
			
			// 스크롤 추가
			_messageScroll.AddItem(messageCell);
		}

		// 정렬
		if (GameData._messageData.GetCount() > 0)
		{
			// Repositioning runs only when there is at least one cell.
			_messageScroll.DirectRepositioning(0f, 0f);
			_scrollViewFeedBackCom.UpdatePos();
		}

		// Label_Notice is shown only when the list is empty.
		_pageGo.transform.Find("Anchor/Label_Notice").gameObject.SetActive(GameData._messageData.GetCount() == 0);
	}

	/// <summary>
	/// 스크롤 갱신
	/// </summary>
	private void DrawScroll()
	{
		for (int index = 0; index < _messageScroll.GetScrollDataCount(); ++index)
		{
			MessageCell messageCell = _messageScroll.GetScrollData(index) as MessageCell;
			messageCell.Draw();
		}
	}

	#region < 쪽지 >

	/// <summary>
	/// 쪽지를 선택했을때
	/// </summary>
	private void ClickMessage(int index)
	{
		// Only MessageNormal messages respond to a click; for any other type the cast gives null
		// and the click is ignored.
		MessageNormal msg = GameData._messageData.GetMsg(index) as MessageNormal;
		if (msg != null)
        {
			// 슬롯이 꽉찬 경우 (이벤트 쪽)
			if ( msg.Prize.IsItem && GameData.GetStockItemCount() >= GameData._itemData._eqItemStockSlotCount )
			{
				// An item prize while item stock is at or above _eqItemStockSlotCount opens a
				// message box instead of sending a request; its "StockPage" data lets MsgBoxResult
				// move to the stock page.
				CommonUi._basicMsgBox.Activate( MsgBoxResult, 14, null, null, "StockPage" );
				return;
			}

			_selectedIndex = index;
            RequestAcquire();
		}
	}

	/// <summary>
	/// 쪽지 삭제
	/// </summary>
	private void DeleteMessage()
	{
		// Runs as the prize popup's callback after an acquire, so _selectedIndex still names the
		// accepted message. The data and the scroll lose the same position, and the remaining
		// cells are renumbered as in OnGameEvent.
		GameData._messageData.Delete(_selectedIndex);
		
		_messageScroll.DeleteItem(_selectedIndex);
		_messageScroll.Repositioning();
		_scrollViewFeedBackCom.UpdatePos();
		
		for (int index = 0; index < _messageScroll.GetScrollDataCount(); ++index)
		{
			MessageCell messageCell = _messageScroll.GetScrollData(index) as MessageCell;
			messageCell.Index = index;
		}
		
		_pageGo.transform.Find("Anchor/Label_Notice").gameObject.SetActive(GameData._messageData.GetCount() == 0);
	}

	/// <summary>
	/// 쪽지 수락
	/// </summary>
	private void RequestAcquire()
	{
		// The cell check only confirms that the index exists in the scroll; the message comes from
		// the data at the same index, and its id is the request input. The popup type is set from
		// the prize before the request is sent.
		MessageCell messageCell = _messageScroll.GetScrollData(_selectedIndex)as MessageCell;
		if(messageCell != null)
        {
			Message msg = GameData._messageData.GetMsg(_selectedIndex);
			
			//서버 요청
   			Pj1._popupPrizeAcquire.SetPopupType(msg.Prize.Type);
			Pj1.RequestWww("message_acquire", Protocol.MessageAcquire.MakeInput(msg.Id), true );
		}
	}
	
	/// <summary>
	/// 쪽지 수락 수신
	/// </summary>
	private void RecieveAcquire(System.Xml.XmlDocument outputDoc)
	{
		// output
		System.Xml.XmlNode node = outputDoc.DocumentElement;
		// Reads the prize nodes under message_acquire in the reply; Util.GetCommonPrizeList turns
		// them into the list the popup shows, and DeleteMessage is passed as the popup's callback.
		System.Xml.XmlNode msgAcquireNode = node.SelectSingleNode("message_acquire/prize");

		// add prize
		List<CommonPrize> prizeList = Util.GetCommonPrizeList(msgAcquireNode);
		Pj1._popupPrizeAcquire.Active(prizeList, DeleteMessage);
	}

	#endregion < 쪽지 >

	#region < 공용 메시지 박스 >
	
	/// <summary>
	/// 메시지 박스 결과
	/// </summary>
	private void MsgBoxResult(BasicMsgBox.Button btn, object data1, object data2)
    {
		// The left button cancels; any other button acts on the string in data2.
		if( btn == BasicMsgBox.Button.Left )
        {
            return;
        }
		
		string str = data2 as string;
		if( str == "StockPage" )
		{
			SetNextPage("StockPage2");
		}
	}

	#endregion < 공용 메시지 박스 >

	// 쪽지 저장소
	private void MessageSave()
	{
		try
		{
			// Builds one "[id]" entry per message, each after a newline, e.g. ids 5 and 7 give
			// "\n[5]\n[7]". The brackets keep MessageLoad's Contains check from finding id 5
			// inside "[15]".
			string msglist = string.Empty;
	        for (int i = 0; i < GameData._messageData.GetCount(); ++i)
	        {
				Message msg = GameData._messageData.GetMsg(i);
				if( msg != null )
				{
					string NoticeStr = string.Format("[{0}]", msg.Id);
					msglist = string.Format("{0}\n{1}", msglist, NoticeStr);
				}
	        }

			// 리스트 data
			MemoryStream outputStream = new MemoryStream();
			// The text goes through a StreamWriter into memory and is flushed so that ToArray
			// returns every written byte.
			StreamWriter streamWriter = new StreamWriter(outputStream);
			streamWriter.WriteLine(msglist);

			streamWriter.Flush();
			outputStream.Position = 0;

			// 보관
			byte[] array = outputStream.ToArray();

			// 리스트 data 크기 보관
			PlayerPrefs.SetInt(string.Format("Message_{0}A", GameData._userData._userNid), array.Length);

			// 리스트 data
			string log = string.Empty;
			// The bytes are stored as decimal numbers joined by 'x', e.g. bytes 1, 2, 3 become
			// "1x2x3". The byte count goes under "Message_{nid}A" and this string under
			// "Message_{nid}B", both keyed by user.
			for (int i = 0; i < array.Length; ++i)
			{
				if (log == string.Empty) log = string.Format("{0}", array[i].ToString());
				else log = string.Format("{0}x{1}", log, array[i].ToString());
			}

			// 보관
			PlayerPrefs.SetString(string.Format("Message_{0}B", GameData._userData._userNid), log);
			PlayerPrefs.Save();

			streamWriter.Close();
			outputStream.Close();
		}
		catch
		{
			// Any exception while saving is reported with a message box and not rethrown.
			CommonUi._basicMsgBox.Activate(null, 701, null, null, null);
		}
	}

	private void MessageLoad()
    {
		// Runs only when both keys exist; without a saved list the New flags are left unchanged.
		if (PlayerPrefs.HasKey(string.Format("Message_{0}A", GameData._userData._userNid)) &&
			PlayerPrefs.HasKey(string.Format("Message_{0}B", GameData._userData._userNid))  )
		{
			int length = PlayerPrefs.GetInt(string.Format("Message_{0}A", GameData._userData._userNid));
			string story = PlayerPrefs.GetString(string.Format("Message_{0}B", GameData._userData._userNid));
			// Reverses MessageSave: splits on 'x', turns the first length pieces back into bytes
			// and reads them as text.
			string[] split = story.Split('x');

			byte[] array = new byte[length];
			for (int i = 0; i < length; ++i)
			{
				array[i] = Convert.ToByte(split[i]);
			}

			// 보관
			MemoryStream inputStream = new MemoryStream(array);
			StreamReader streamReader = new StreamReader(inputStream);

			//읽기
			string list = null;
			list = streamReader.ReadToEnd();

			// 읽은 내용과 받은 것들을 비교
			for (int i = 0; i < GameData._messageData.GetCount(); ++i)
			{
				Message msg = GameData._messageData.GetMsg(i);
				if (msg != null)
				{
					// A message is New when its bracketed id does not appear in the saved text.
					string NoticeStr = string.Format("[{0}]", msg.Id);
					//boolean값 설정
					msg.New = !list.Contains(NoticeStr);
				}
			}

			streamReader.Close();
			inputStream.Close();
		}
	}
}
