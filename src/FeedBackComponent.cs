using UnityEngine;

/// <summary>
/// Added by SpineFeedBack to each Spine animation of a page or effect: a Spine event whose text
/// names a sound (sfx_...) plays that sound while _bActive is set and the object is shown.
/// </summary>
public class FeedBackComponent : MonoBehaviour
{
	public bool _bActive = true;

	public void EventCallBack(object sender, Spine.EventTriggeredArgs e)
	{
		string eventString = e.Event.Data.String;
		if (_bActive && gameObject.activeInHierarchy && !string.IsNullOrEmpty(eventString) && eventString.StartsWith("sfx_"))
		{
			Pj1._soundMgr.AddSound(eventString, false);
		}
	}
}
