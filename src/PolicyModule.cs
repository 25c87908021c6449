/*
 * Receives OnClick messages sent to its GameObject and passes the clicked object to the callback
 * stored in _clickFeedBackFunc.
 */
using UnityEngine;

public class PolicyModule : MonoBehaviour {
	#region Various
	public delegate void ClickFeedBackFunc(GameObject uiObj);
	#endregion
	
	#region Field
	public ClickFeedBackFunc _clickFeedBackFunc = null;
	#endregion
	
	#region Property
	
	#endregion
	
	#region Method
	public void OnClick(GameObject uiObj)
	{
		_clickFeedBackFunc(uiObj);
	}
	#endregion
}
