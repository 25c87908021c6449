/*
 * Builds the terms page from the Lobby/Ui_Provision prefab, fills its two scroll panels with the
 * policy and info text assets, and waits for the player to press both OK buttons. Long text is
 * split into a chain of labels: each takes whole lines until it passes 500 characters, and a clone
 * placed below it takes the next chunk. A PolicyModule added to the page passes the buttons'
 * OnClick messages to this class's private OnClick, which records each acceptance and sets IsEnd
 * once both are in; the close button quits. Uninit destroys the page built by Init.
 */
using UnityEngine;
using System;

public class PolicyMgr
{
	#region Field
	GameObject _pageUi;
	/// <summary>
	/// Pressed-state objects (the _on buttons) shown in place of each OK button once it has been
	/// clicked.
	/// </summary>
	GameObject _disableButtonGo1;
	GameObject _disableButtonGo2;
	bool _activeButton1 = false;
	bool _activeButton2 = false;
	PolicyModule _policyModule = null;
	/// <summary>
	/// Becomes true when both buttons are accepted, or early when laying out the policy labels
	/// throws.
	/// </summary>
	bool _isEnd = false;
	
	#endregion
	#region Property
	
	#endregion
	#region Method
	public bool IsEnd()
	{
		return _isEnd;
	}
	
	public void Init()
	{	
		TextAsset policyTxt = ResourcesBundle.Load("Lobby/policy_text", typeof(TextAsset)) as TextAsset;
		
		TextAsset infoTxt = ResourcesBundle.Load("Lobby/info_text", typeof(TextAsset)) as TextAsset;
		
		_pageUi = titleMain.AddUiPage("Lobby/Ui_Provision", true);
		UiUtil.SetUiLayer(_pageUi.transform,9);
		_pageUi.SetActive(true);
		
		_policyModule = _pageUi.AddComponent<PolicyModule>();
		// UIButtonMessage sends OnClick by name to _pageUi; this component receives that message
		// and hands it to OnClick here.
		_policyModule._clickFeedBackFunc = new PolicyModule.ClickFeedBackFunc(OnClick);
		
		Transform mainTransform = _pageUi.transform;
		
		UILabel pagePanelDesLabel1 = mainTransform.FindChild("Anchor/PagePanel/text_001/TextScroll/scroll_view_item_parent/description").GetComponent<UILabel>();
		Transform pagePanelDesLabelTransform1 = pagePanelDesLabel1.transform;
		// The template label starts empty; it takes the first chunk, and each clone becomes the
		// next label to fill.
		pagePanelDesLabel1.text = string.Empty;
		
		UILabel pagePanelDesLabel2 = mainTransform.FindChild("Anchor/PagePanel/text_002/TextScroll/scroll_view_item_parent/description").GetComponent<UILabel>();
		Transform pagePanelDesLabelTransform2 = pagePanelDesLabel2.transform;
		pagePanelDesLabel2.text = string.Empty;
		
		GameObject pagePanelDesLabelScrollView1 = mainTransform.FindChild("Anchor/PagePanel/text_001/TextScroll").gameObject;
		GameObject pagePanelDesLabelScrollView2 = mainTransform.FindChild("Anchor/PagePanel/text_002/TextScroll").gameObject;
		
		_disableButtonGo1 = mainTransform.FindChild("Anchor/button/OkButton_001_on").gameObject;
		_disableButtonGo2 = mainTransform.FindChild("Anchor/button/OkButton_002_on").gameObject;
		
		UIButtonMessage cancelMsg = mainTransform.FindChild("Anchor/button/Bn_MsgBox_Close").GetComponent<UIButtonMessage>();
		cancelMsg.target = _pageUi;
		cancelMsg.functionName = "OnClick";
		
		UIButtonMessage okMsg1 = mainTransform.FindChild("Anchor/button/OkButton_001").GetComponent<UIButtonMessage>();
		okMsg1.target = _pageUi;
		okMsg1.functionName = "OnClick";
		
		UIButtonMessage okMsg2 = mainTransform.FindChild("Anchor/button/OkButton_002").GetComponent<UIButtonMessage>();
		okMsg2.target = _pageUi;
		okMsg2.functionName = "OnClick";
		
		string[] splitLine = policyTxt.text.Split('\n');
		// Only the split lines are needed from here on, so the text asset is released at once.
		ResourcesBundle.UnloadAsset(policyTxt); policyTxt = null;
		
		string strResult = string.Empty;
		for(int ii = 0; ii < splitLine.Length; ii++)
		{
			// Split removed the newlines, so each line gets its newline back before being
			// appended.
			splitLine[ii] += '\n';
			strResult += splitLine[ii];
			// A chunk is flushed once it passes 500 characters or at the last line, so a long line
			// can push it well past 500: three 300-character lines flush after line two at 602
			// characters, and line three forms the last chunk.
			if(strResult.Length > 500 || ii + 1 == splitLine.Length)
			{
				try
				{
					// The clone is made before the current label gets its text, so it copies an
					// empty label with the same parent and local transform, ready for the next
					// chunk.
					GameObject go = Util.CreateGameObject(pagePanelDesLabel1.gameObject, Vector3.zero, Quaternion.identity);
					Transform t = go.transform;
					go.name = pagePanelDesLabel1.gameObject.name;
					t.parent = pagePanelDesLabelTransform1.parent;
					t.localPosition = pagePanelDesLabelTransform1.localPosition;
					t.localRotation = pagePanelDesLabelTransform1.localRotation;
					t.localScale = pagePanelDesLabelTransform1.localScale;
					
					pagePanelDesLabel1.text = strResult;
					strResult = string.Empty;
					
					pagePanelDesLabel1.ResizeCollider();
	
					BoxCollider collider = pagePanelDesLabel1.GetComponent<BoxCollider>();
					
					Vector3 size = collider.size;
					
					// The clone goes below the filled label: its y is the filled label's y minus
					// the collider height minus a 10-unit gap, so y 0 and height 240 give -250.
					float fYOffsetY = (pagePanelDesLabel1.transform.localPosition.y - size.y) - 10;
					
					Vector3 offset = go.transform.localPosition;
					go.transform.localPosition = new Vector3(offset.x, fYOffsetY, offset.z);
					
					// The clone becomes the current label, so after the final chunk one empty
					// clone is left at the bottom.
					pagePanelDesLabelTransform1 = go.transform;
					pagePanelDesLabel1 = go.GetComponent<UILabel>();
				}
				catch
				{
					// Any exception while laying out the policy text marks the page finished and
					// skips the info panel and all scroll setup.
					_isEnd = true;
					return;
				}
			}
		}
		
		// Scroll handling for the first panel is added only after all its labels are placed.
		ScrollViewFeedBackComponent desScrollComponent = pagePanelDesLabelScrollView1.AddComponent<ScrollViewFeedBackComponent>();
		if(desScrollComponent != null)
		{
			desScrollComponent.DefaultOffset = 5;
			desScrollComponent.Init(pagePanelDesLabelScrollView1.GetComponent<UIScrollView>(), pagePanelDesLabelScrollView1.transform.FindChild("scroll_view_item_parent").gameObject);
		}
			
		desScrollComponent.UpdatePos();
		
		
		// The info text goes through the same chunking, but with no try block, so an exception
		// here leaves Init.
		splitLine = infoTxt.text.Split('\n');
		ResourcesBundle.UnloadAsset(infoTxt); infoTxt = null;
		
		strResult = string.Empty;
		for(int ii = 0; ii < splitLine.Length; ii++)
		{
			splitLine[ii] += '\n';
			strResult += splitLine[ii];
			if(strResult.Length > 500 || ii + 1 == splitLine.Length)
			{
				GameObject go = Util.CreateGameObject(pagePanelDesLabel2.gameObject, Vector3.zero, Quaternion.identity);
				Transform t = go.transform;
				go.name = pagePanelDesLabel2.gameObject.name;
				t.parent = pagePanelDesLabelTransform2.parent;
				t.localPosition = pagePanelDesLabelTransform2.localPosition;
				t.localRotation = pagePanelDesLabelTransform2.localRotation;
				t.localScale = pagePanelDesLabelTransform2.localScale;
				
				pagePanelDesLabel2.text = strResult;
				strResult = string.Empty;
				
				pagePanelDesLabel2.ResizeCollider();

				BoxCollider collider = pagePanelDesLabel2.GetComponent<BoxCollider>();
				
				Vector3 size = collider.size;
				
				float fYOffsetY = (pagePanelDesLabel2.transform.localPosition.y - size.y) - 10;
				
				Vector3 offset = go.transform.localPosition;
				go.transform.localPosition = new Vector3(offset.x, fYOffsetY, offset.z);
				
				pagePanelDesLabelTransform2 = go.transform;
				pagePanelDesLabel2 = go.GetComponent<UILabel>();
			}
		}
		
		UiUtil.ProcessScrollViewComponent(_pageUi.transform, GameObject.Find("Intro"));
		
		desScrollComponent = pagePanelDesLabelScrollView2.AddComponent<ScrollViewFeedBackComponent>();
		if(desScrollComponent != null)
		{
			desScrollComponent.DefaultOffset = 5;
			desScrollComponent.Init(pagePanelDesLabelScrollView2.GetComponent<UIScrollView>(), pagePanelDesLabelScrollView2.transform.FindChild("scroll_view_item_parent").gameObject);
		}
			
		desScrollComponent.UpdatePos();
	}
	
	public void Uninit()
	{
		// Destroying the page also removes the PolicyModule and every cloned label; _isEnd and the
		// button flags are not reset.
		GameObject.Destroy(_pageUi);
		_pageUi = null;
	}
	
	
	void OnClick(GameObject uiObj)
	{
		// Buttons are told apart by object name, so the prefab names must stay OkButton_001,
		// OkButton_002 and Bn_MsgBox_Close.
		switch(uiObj.name)
		{
		case "OkButton_001":
			_activeButton1 = true;
			// The pressed button is swapped for its _on counterpart; the two flags let the presses
			// come in either order.
			uiObj.SetActive(false);
			_disableButtonGo1.SetActive(true);
			
			if(_activeButton2)
			{
				_isEnd = true;
			}
			break;
		case "OkButton_002":
			_activeButton2 = true;
			uiObj.SetActive(false);
			_disableButtonGo2.SetActive(true);
			
			if(_activeButton1)
			{
				_isEnd = true;
			}
			break;
		case "Bn_MsgBox_Close":
			Util.ApplicationQuit();
			break;
		}
	}
	#endregion
}
