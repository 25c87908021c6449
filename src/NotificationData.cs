/*
 * Holds a list of notices identified by integer id, with no two sharing an id. UpdateData makes
 * this list match another NotificationData by id. The lookup and delete helpers work by id or by
 * index and assert on a bad index. lastUpdateTime is stored for callers and not used here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


//------------------------------------------------
// 폰 Notification Data
// 폰에서 요청 날리기.
//------------------------------------------------
public class NotificationData {

	public class Notice
	{
		int id;
		string note;
		
		public Notice( string _id , string _note )
		{
			// Convert.ToInt32 throws on non-numeric text and returns 0 for null.
			id = Convert.ToInt32( _id );
			note = _note;
		}
		public Notice( int _id , string _note )
		{
			id = _id;
			note = _note;
		}
		
		public int Id
		{
			get {return id;}	
		}
		public string Note
		{
			get {return note;}	
		}		
	}

	long 	_lastUpdateTime;
	List< Notice > _noticeList = new List<Notice>();
	
	public long lastUpdateTime{
		get{ return _lastUpdateTime;}
		set{ _lastUpdateTime = value;}
	}
	
	public int Count{get{return _noticeList.Count;}}
	// --------------------------------------------
	// function
	// --------------------------------------------
	
	public void Clear()
	{
		_noticeList.Clear();
	}
	
	public Boolean IsNotice( int id )
	{
		Boolean isNotice = false;
		for(int i = 0 ; i < _noticeList.Count ; i ++)
		{
			if( _noticeList[i].Id == id )
			{
				isNotice = true;
				break;
			}
		}
		return isNotice;
	}
	
	public void UpdateData( NotificationData noticeData )
	{
		// Walks backward so RemoveAt does not shift entries still to be visited. Example: this
		// {1,2,3}, other {2,4}: 3 and 1 are removed, then 4 is added, giving {2,4}. Notice 2 keeps
		// this list's note, because only ids are compared.
		for(int i = ( _noticeList.Count -1 ) ; i >= 0 ; i --)
		{
			if(noticeData.IsNotice( _noticeList[i].Id )==false)
			{
				DelNoticeFromId( _noticeList[i].Id );
			}
		}
		
		for(int j = 0 ; j < noticeData.Count ; j ++)
		{
			Notice notice = noticeData.GetNoticeFromIndex( j );
			if(IsNotice( notice.Id )==false)
			{
				AddNotice( notice );
			}
		}
	}
	
	public void AddNotice( Notice notice )
	{
		// Duplicate ids are ignored, which keeps ids unique in the list.
		if( IsNotice( notice.Id ) == false )
		{
			_noticeList.Add( notice );	
		}
	}
	
	public void DelNoticeFromId( int id )
	{
		// Removes only the first match; an absent id does nothing.
		for(int i = 0; i < _noticeList.Count; i ++)
		{
			if(_noticeList[i].Id == id)
			{
				_noticeList.RemoveAt( i );
				break;
			}
		}	
	}
	
	public void DelNoticeFromIndex( int index )
	{
		if( index >= 0 && index < _noticeList.Count )
		{
			_noticeList.RemoveAt( index );
		}
		else
		{
			Util.Assert(false, string.Format("Error out of range [ index : {0} ] [ notice count {1} ]", index, _noticeList.Count ) );
		}
	}
	
	public Notice GetNoticeFromId( int id )
	{
		Notice notice = null;
		for(int i = 0; i < _noticeList.Count; i ++)
		{
			if(_noticeList[i].Id == id)
			{
				notice =  _noticeList[i];
				break;
			}
		}	
		
		return  notice;
	}
	
	public Notice GetNoticeFromIndex( int index )
	{
		Notice notice = null;
		
		// When the index is out of range, this asserts and then returns null.
		if( index >= 0 && index < _noticeList.Count )
		{
	    	notice = _noticeList[index];
		}
		else
		{
			Util.Assert(false , string.Format("Error out of range [ index : {0} ] [ notice count {1} ]" , index , _noticeList.Count ) );
		}
		return notice;
	}
}
