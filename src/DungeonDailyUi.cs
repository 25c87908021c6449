/*
 * Sets up the daily dungeon's top bar so that only the daily cherry counter shows, and refreshes
 * that counter from the dungeon's acquire totals.
 */
using UnityEngine;

public class DungeonDailyUi : DungeonUiBase
{	
	public override void Init()
	{
		base.Init();
		
		Transform tr = _pageUi.GetComponent<Transform>().FindChild("Anchor");
		
		_itemGo = tr.FindChild("UpsideUI_NodeItem/UpsideUI/Food").gameObject;
		_itemGo.SetActive(false);

		_silverGo = tr.FindChild("UpsideUI_NodeItem/UpsideUI/Silber").gameObject;
		_silverGo.SetActive(false);
		
		_heroPicGo = tr.FindChild("UpsideUI_NodeItem/UpsideUI/HeroPic").gameObject;
		_heroPicGo.SetActive(false);

		_cherryGo = tr.FindChild("UpsideUI_NodeItem/UpsideUI/Cherry").gameObject;
		_cherryGo.SetActive(false);

		// _cherryGo is reassigned from the plain cherry icon, now hidden, to the daily cherry
		// icon, so the field ends up holding the daily one.
		_cherryGo = tr.FindChild("UpsideUI_NodeItem/UpsideUI/DailyCherry").gameObject;
		_cherryGo.SetActive(true);
		_cherryCountGo = tr.FindChild("UpsideUI_NodeItem/UpsideUI/DailyCherry/Label_Count").gameObject;
	}
	
	public override void Uninit()
	{
		base.Uninit();
	}

	public override void UpdateBootyCount()
	{
		// Only the third argument is given, so only the daily cherry count label is refreshed.
		UiUtil.UpdateDungeonTotalAcquireInfo(null, null, _cherryCountGo.GetComponent<UILabel>(), null);
	}

}
