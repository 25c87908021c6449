/*
 * Downloads one text file from url+name in a coroutine and keeps its text for a poller to read
 * through GetCRC. On a request error it shows an Ok popup, and clicking it hides the popup and
 * runs the same download again.
 */
using UnityEngine;
using System.Collections;

public class CRCDownload : MonoBehaviour 
{
	public string GetCRC()
	{
		return crcText;
	}
	public bool GetReconnect()
	{
		return _reconnect;
	}

	/// <summary>
	/// The text is cleared first, so GetCRC returns empty until this download succeeds; DownloadMgr
	/// reads empty as not finished yet.
	/// </summary>
	public void StartCRCLoad(string url, string name)
	{
		_url = url;
		_name = name;
		crcText = string.Empty;
		StartCoroutine(DownCRC(_url, _name));
	}

	IEnumerator DownCRC(string url, string name)
	{
		WWW www = new WWW(url+name);

		yield return www;
		if(www.error != null)
		{
			Pj1._titleMain._titlePopup.Active(TitlePopup.Select.Ok, Pj1._languageCode, OnClick);
			yield return null;
		}
		else
		{
			while(!www.isDone)
			{
				yield return null;
			}
			if(www.error != null)
			{
				Pj1._titleMain._titlePopup.Active(TitlePopup.Select.Ok, Pj1._languageCode, OnClick);
				yield return null;
			}
			else
			{
				crcText = string.Empty;
				crcText = www.text;
				crcText.Trim();
				www.Dispose();
			}
		}
	}

	/// <summary>
	/// Popup callback; the stored _url and _name let the retry repeat the request without
	/// arguments.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		StartCoroutine(DownCRC(_url, _name));
		Pj1._titleMain._titlePopup.Deactive();
	}
	
	string crcText	= string.Empty;
	string _url		= string.Empty;
	string _name	= string.Empty;
	bool _reconnect	= false;
}
