/*
 * Shows and hides the user chat tab by toggling its transform's active state; Update and
 * LateUpdate do nothing.
 */
using UnityEngine;

public class ChatMainUserMsgTab
{
	private Transform _chatTabTr;

	public void Init(Transform chatTabTr)
	{
		_chatTabTr = chatTabTr;
		_chatTabTr.gameObject.SetActive(false);
	}

	public void Uninit()
	{
		_chatTabTr = null;
	}

	public void Show()
	{
		_chatTabTr.gameObject.SetActive(true);
	}

	public void Hide()
	{
		_chatTabTr.gameObject.SetActive(false);
	}

	public void Update()
	{
	}

	public void LateUpdate()
	{
	}
}
