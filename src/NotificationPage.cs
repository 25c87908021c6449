/*
 * Runs a scrolling notice banner. NotificationPage builds the UI page and one Notice, whose label
 * slides across a clipped view through SlideNotice. Each finished slide moves to the next notice
 * in GameData._notificationData and wraps to the first. Update shows the banner once notices exist
 * and, after login, asks the server for notices again once the stored update time is over 120
 * seconds past. SetNoticeData builds notices from server XML, choosing one message per notice by
 * language, and stamps the update time.
 */
using System;
using System.Xml;

using UnityEngine;

public class Notice
{
	private bool				_isActive;
	
	private GameObject			_go;
	private UILabel				lbl_notice;
	private SlideNotice			_slidePos;
	private int					_index = -1;
	private Vector4				_clipRange = Vector4.zero;

	/// <summary>
	/// The clip range is kept for Draw. The finish callback is placed on the SlideNotice component.
	/// </summary>
	public void Init(GameObject go, Vector4 clipRange, SlideNotice.OnFinishEvent onFinishEvent)
	{
		_go = go;
		_go.SetActive(true);
		
		lbl_notice = _go.GetComponent<UILabel>();
		_slidePos = _go.GetComponent<SlideNotice>();
		_slidePos.onFinishEvent = onFinishEvent;
		
		_clipRange = clipRange;
	}

	public void Uninit()
	{
		lbl_notice = null;
		_slidePos = null;
		
		GameObject.Destroy(_go);
		_go = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Active()
	{
		_isActive = true;
		_go.SetActive(_isActive);
	}

	public void Deactive()
	{
		_isActive = false;
		_go.SetActive(_isActive);
	}

	public void SetTweenPos(Vector3 from, Vector3 to)
	{
		_slidePos.from = from;
		_slidePos.to = to;
	}
	
	public void Draw(int index)
	{
		_index = index;
		lbl_notice.text = GameData._notificationData.GetNoticeFromIndex(index).Note;
		lbl_notice.MakePixelPerfect();
		
		float width = lbl_notice.width;
		
		// With a clip width of 800 and a label width of 300, the slide runs from x=400 to x=-700.
		float halfWidth = _clipRange.z /2;
		Vector3 from = new Vector3(halfWidth, 0f, 0f);
		Vector3 to = new Vector3(-halfWidth-width, 0f, 0f);
		SetTweenPos(from, to);
	}

	public void	OnTweenFinish()
	{
		// Past the last notice, the index wraps to 0.
		_index++;
		if(_index >= GameData._notificationData.Count)
			_index = 0;
		
		Draw(_index);
	}
}

public class NotificationPage
{
	private bool		_isActive = false;
	private int			_index = 0;
	private GameObject 	_go;
	private Notice		_notice;
	
	private Vector4		_clipRange = Vector4.zero;

	public void Init()
	{
		_go = Util.AddUiPage(30, "UiPage/UI_Notice", true, true, true, true);
		_go.SetActive(false);
		
		UIPanel panel = _go.transform.Find("Notice_popup/ViewRange").GetComponent<UIPanel>();
		_clipRange = panel.clipRange;
		
		_notice = new Notice();
		// The clip range is read first because Notice.Draw uses its width.
		_notice.Init(_go.transform.Find("Notice_popup/ViewRange/Notice").gameObject, _clipRange, new SlideNotice.OnFinishEvent(OnTweenFinish));

		// 높이값이 720 으로 고정이므로, Clipping Size 를 더 넓혀준다.
		GameObject rootGo = Util.GetRoot();
		Transform rootTr = rootGo.transform;
		// The net effect sets the panel's y and z scale to the root's x scale. For example, a root
		// scale of 0.5 gives (1, 0.5, 0.5).
		float adjustScale = 1f / rootTr.localScale.x;
		panel.transform.localScale = new Vector3(1f, 1f/adjustScale, 1f/adjustScale);
	}

	public void Uninit()
	{
		_notice.Uninit();
		_notice = null;
		
		GameObject.Destroy(_go);
		_go = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}
	
	/// <summary>
	/// Activation always restarts from the first notice.
	/// </summary>
	public void Active()
	{
		_isActive = true;
		_index = 0;
		
		_go.SetActive(_isActive);
		
		_notice.Draw(_index);
	}

	public void Deactive()
	{
		_isActive = false;
		_index = 0;
		
		_go.SetActive(_isActive);
	}

	public void Update()
	{
		if(CommonUi._waitingPopup.activeSelf == true)
		{
			return;
		}
		
		// 통신 실패 처리.
		if(GameData._wwwError != string.Empty)
		{
			return;
		}
		
		if(GameData._notificationData.Count > 0 && IsActive() == false)
		{
			Active();
		}
		
		if(GameData._userData._userSid != string.Empty)
		{
			if(GameData._notificationData.lastUpdateTime != 0)
			{
				// Below -120, more than two minutes have passed. The time is stamped before the
				// request so later frames do not send it again.
				long remainingSeconds = (int)Util.GetRemainingTimeSpan (GameData._notificationData.lastUpdateTime).TotalSeconds;
				if(remainingSeconds < -120)
				{
					GameData._notificationData.lastUpdateTime = Util.GetUnixTimestampUtcNow(true);
					Pj1.RequestWww("event_notice_info", Protocol.EventNoticeInfo.MakeInput(), true);
				}
			}
		}
	}
	
	public void SetNoticeData(XmlNode noticesNode)
	{
		XmlNodeList noticeNodeList = noticesNode.SelectNodes("notice");
		if(noticeNodeList.Count > 0)
		{	
			NotificationData noticeData = new NotificationData();
			foreach(XmlNode noticeNode in noticeNodeList)
			{
				int id = Convert.ToInt32(noticeNode.Attributes["id"].Value);
				XmlNodeList messages = noticeNode.SelectNodes("message");
				
				XmlNode useMessage = null;
				XmlNode englishMessage = null;
				int curLanguageIndex = Pj1._languageIndex;
				foreach(XmlNode message in messages)
				{
					// The language attribute is 1-based, so 1 is subtracted before comparing with
					// Pj1._languageIndex.
					int language = Convert.ToInt32(message.Attributes["language"].Value)-1;
					if(language == curLanguageIndex)
					{
						useMessage = message;
					}
					
					if(language == 3)
					{
						englishMessage = message;
					}
				}
				
				// 해당 언어로 설정된 공지가 없을 경우 영어 공지.
				if(useMessage == null)
				{
					useMessage = englishMessage;
				}
				
				// 영어 공지도 없을 경우 첫번째 공지.
				if(useMessage == null && messages.Count > 0)
					useMessage = messages[0];
				// A notice with no messages is skipped.
				if(useMessage == null)
					continue;
				
				string note = useMessage.Attributes["message"].Value;
				noticeData.AddNotice(new NotificationData.Notice(id, note));
			}
			
			GameData._notificationData.UpdateData(noticeData);
		}
		else
		{
			// An empty list clears the stored notices.
			GameData._notificationData.Clear();
		}
		
		GameData._notificationData.lastUpdateTime = Util.GetUnixTimestampUtcNow(true);
	}
	
	private void OnTweenFinish()
	{
		// When no notices remain, the banner hides. Update reopens it once notices exist again.
		if(GameData._notificationData.Count > 0)
		{
			_index++;
			if(_index >= GameData._notificationData.Count)
				_index = 0;
			
			_notice.Draw(_index);
		}
		else
		{
			Deactive();
		}
	}
}
