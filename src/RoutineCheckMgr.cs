/*
 * Shows a maintenance notice before play. RoutineCheckMgr adds a RoutineCheckModule to the object
 * given to Init, and the module downloads roitinecheck.xml from the content address and looks for
 * a type entry matching the current language code. A match shows a popup with its main and sub
 * text whose click opens the community page and quits; no match, a failed download or a parse
 * error ends the check. Update polls the module and destroys it once it reports done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class RoutineCheckMgr
{
	//자동점검 관련
	GameObject _monoAttachObject = null;
	RoutineCheckModule _routineCheckModule = null;

	bool _isEnd = false;

	public bool IsEnd()
	{
		return _isEnd;
	}

	public void Init(GameObject attachObject)
	{
		_monoAttachObject = attachObject;
	}

	public void Activate ()
	{
		// On a development phone no module is created, and the early _isEnd keeps Update from
		// touching the null module.
		if(Util.IsDevelopPhone())
		{
			_isEnd = true;
			return;
		}
		
		_routineCheckModule = _monoAttachObject.AddComponent<RoutineCheckModule>();
		_routineCheckModule.StartRoutineCheck();
	}

	public void Update ()
	{
		if(_isEnd)
			return;
		
		// On other phones Update must not run before Activate, since the module only exists after
		// it.
		if(_routineCheckModule.IsEnd())
		{
			GameObject.Destroy(_routineCheckModule);
			_routineCheckModule = null;
			
			_isEnd = true;
		}
	}
}

public class RoutineCheckModule : MonoBehaviour
{
	#region Flag & State

	bool _isEnd = false;

	#endregion
	
	#region Method
	public bool IsEnd()
	{
		return _isEnd;
	}
	
	public void StartRoutineCheck()
	{
		StartCoroutine(RoutineCheckCorutine());
	}
	
	IEnumerator RoutineCheckCorutine()
	{
		string sendUrl = string.Format("{0}/roitinecheck.xml",ServerIP._cdnAddress);
		
		WWW www = new WWW(sendUrl);
		yield return www;
		
		if(www.error != null)
		{
			_isEnd = true;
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
				_isEnd = true;
				yield return null;
			}
			else
			{
				try
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(www.text.Trim());
					www.Dispose();
					
					XmlNode baseNode = xmlDoc.DocumentElement;
					
					XmlNodeList typeList = baseNode.SelectNodes("type");
					
					string dataValue = string.Empty;
					bool isFound = false;
					
					for(int ii = 0; ii < typeList.Count; ii++)
					{
						string language = typeList[ii].Attributes["language"].Value;
						
						if(language == Pj1._languageCode)
						{
							string mainData = typeList[ii].Attributes["maindata"].Value;
							// The attributes hold literal backslash-n sequences, which become real
							// line breaks for the popup.
							mainData = mainData.Replace("\\n","\n");
							
							string subData = typeList[ii].Attributes["subdata"].Value;
							subData = subData.Replace("\\n","\n");
							
							Pj1._titleMain._titlePopup.Active(mainData, subData, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnRouineClick));
							isFound = true;
							break;
						}
					}
					
					// A matched notice leaves _isEnd false, so startup stays on the popup until
					// the player clicks.
					if(!isFound)
						_isEnd = true;
				}
				catch
				{
					_isEnd = true;
				}
			}
		}
	}
	
	public void OnRouineClick(GameObject uiObj)
	{
		// ko opens the Korean community address and every other language code opens the global
		// one.
		switch(Pj1._languageCode)
		{
		case "ko":
			Application.OpenURL(ServerIP._communityAddress);
			break;
		default:
			Application.OpenURL(ServerIP._communityAddressGlobal);
			break;
		}

		Util.ApplicationQuit();
	}
	#endregion

}
