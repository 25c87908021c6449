/*
 * Sets up the dungeon top bar for temple dungeons. After the base Init, it hides the food, silver,
 * hero picture and regular cherry widgets, points _cherryGo at the daily cherry widget and shows
 * it, and keeps that widget's count label and loss animation. UpdateBootyCount refreshes only the
 * count label.
 */
using UnityEngine;
public class DungeonTempleUi : DungeonUiBase
{
	public DungeonTempleUi()
	{
	}
    #region INHERIT
    public override void Init()
	{
        base.Init();

        Transform anchorTsfm = _pageUi.GetComponent<Transform>().FindChild("Anchor");
        _itemGo = anchorTsfm.FindChild("UpsideUI_NodeItem/UpsideUI/Food").gameObject;
        _itemGo.SetActive(false);

        _silverGo = anchorTsfm.FindChild("UpsideUI_NodeItem/UpsideUI/Silber").gameObject;
        _silverGo.SetActive(false);

        _heroPicGo = anchorTsfm.FindChild("UpsideUI_NodeItem/UpsideUI/HeroPic").gameObject;
        _heroPicGo.SetActive(false);

		_cherryGo = anchorTsfm.FindChild("UpsideUI_NodeItem/UpsideUI/Cherry").gameObject;
		_cherryGo.SetActive(false);

        // The field is reassigned here, so from now on _cherryGo refers to the daily cherry widget
        // rather than the regular one hidden above.
        _cherryGo = anchorTsfm.FindChild("UpsideUI_NodeItem/UpsideUI/DailyCherry").gameObject;
		_cherryGo.SetActive(true);

        _cherryCountGo = anchorTsfm.FindChild("UpsideUI_NodeItem/UpsideUI/DailyCherry/Label_Count").gameObject;
        _cherryDownGo = anchorTsfm.FindChild("UpsideUI_NodeItem/UpsideUI/DailyCherry/CherryLossAnimation").gameObject;
	}

    public override void Uninit()
    {
        base.Uninit();
    }

    public override void UpdateBootyCount()
	{
		UiUtil.UpdateDungeonTotalAcquireInfo(null, null, _cherryCountGo.GetComponent<UILabel>(), null);
	}
    #endregion
}
