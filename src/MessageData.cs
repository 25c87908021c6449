/*
 * Keeps the client's list of messages, using Type plus Id as a message's identity for adding,
 * deleting and duplicate checks. Adding a new message makes the camp main page recheck its
 * new-message state when that page is current. CanRequestMsgList throttles message_list requests
 * by comparing the current time with LastRecieveTime, which this class never updates itself.
 */
using System;
using System.Collections.Generic;

//-----------------------------
// Message Data
//-----------------------------
public class MessageData
{
	double lastMsgRecieveTime = 0;
	int msgRequestIntervalToCamp = 300;
	int msgRequestIntervalToPage = 300;
	
	List<Message> _messageList = new List<Message>();
	
	public void Add(Message msg)
	{
		 // Duplicates by Type and Id are dropped silently, so the page check runs only for
		 // messages not already held.
		 if(IsMessage(msg) == false)
		{
			_messageList.Add(msg);
		 	//check new message
		 	if(Pj1._gameMgr._stageMgr._curStage._curPage?.GetPageName() == "CampMainPage")
		 	{
		 		// The as cast returns null for a page whose name matches but whose type is not
		 		// CampMainPage.
		 		CampMainPage campMainPage = Pj1._gameMgr._stageMgr._curStage._curPage as CampMainPage;
		 		if(campMainPage != null)
		 		{
		 			campMainPage.CheckNewMessage();
		 		}
		 	}		 	
		}
	}
	
	public void Delete(int index)
	{
		// The index is not checked; an out-of-range index throws.
		_messageList.RemoveAt(index);
	}
	
	public void Delete(Message msg)
	{
		for(int i=0; i<_messageList.Count; i++)
		{
			if(_messageList[i].Type == msg.Type && _messageList[i].Id == msg.Id)
			{
				_messageList.RemoveAt(i);
				return;
			}
		}
	}
	
	//--------------------------------------------------
	public Boolean IsMessage(Message msg)
	{
		for(int i=0; i<_messageList.Count; i++)
		{
			if(_messageList[i].Type == msg.Type && _messageList[i].Id == msg.Id)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public Message GetMsg(int index)
	{
		if(index < _messageList.Count)
		{
			return _messageList[index];
		}
		
		return null;
	}	
	
	
	//--------------------------------------------------
	public int GetCount()
	{
		return _messageList.Count;	
	}
	
	public void Clear()
	{
		_messageList.Clear();
	}

	//--------------------------------------------------	 
	public double LastRecieveTime
	{
		get{ return lastMsgRecieveTime; }
		set{ lastMsgRecieveTime = value; }
	}
	public int MsgReqIntervalToCamp
	{
		get{ return msgRequestIntervalToCamp; }
		set{ msgRequestIntervalToCamp = value; }
	}	
	public int MsgReqIntervalToPage
	{
		get{ return msgRequestIntervalToPage; }
		set{ msgRequestIntervalToPage = value; }
	}

	public Boolean CanRequestMsgList(string pageName)
	{
		bool canRequestMsgList = false;
		
		int msgRequestInterval = 0; 
		// Only CampMainPage gets an interval. Every other page uses 0, so any elapsed time passes.
		// Example: last receive 1000, now 1301, camp page: 301 > 300, so a request goes out and
		// true is returned.
		if( pageName == "CampMainPage" )
		{
			msgRequestInterval = msgRequestIntervalToCamp;
		}
		
		if( Util.GetUnixTimestampUtcNow( true ) - lastMsgRecieveTime > msgRequestInterval )
		{
			canRequestMsgList = true;
			// The request is sent here as a side effect. lastMsgRecieveTime is unchanged, so
			// repeated calls keep sending until a caller updates it.
			Pj1.RequestWww("message_list", Protocol.MessageList.MakeInput(), /* withCoroutine */ true);
		}
		
		return canRequestMsgList;
	}
}
