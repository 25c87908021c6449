/*
 * Standard dungeon HUD. It reuses the base page setup, then binds the food, silver, cherry and
 * hero-picture counters on the top bar and hides the daily cherry counter. UpdateBootyCount passes
 * those four labels to UiUtil, which fills them with the dungeon's acquired totals.
 */
using UnityEngine;

public class DungeonNormalUi : DungeonUiBase
{
    public DungeonNormalUi()
    {
    }

    public override void Init()
    {
        // Must run first, because the lookups below need the _pageUi that the base creates.
        base.Init();

        Transform anchor = _pageUi.GetComponent<Transform>().FindChild("Anchor");
        _itemGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/Food").gameObject;
        _silverGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/Silber").gameObject;
        _cherryGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/Cherry").gameObject;
        _heroPicGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/HeroPic").gameObject;
        _itemCountGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/Food/Label_Count").gameObject;
        _silverCountGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/Silber/Label_Count").gameObject;
        _cherryCountGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/Cherry/Label_Count").gameObject;
        _heroPicCountGo = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/HeroPic/Label_Count").gameObject;

        var dailyCherryUi = anchor.FindChild("UpsideUI_NodeItem/UpsideUI/DailyCherry").gameObject;
        dailyCherryUi.SetActive(false);
    }

    public override void Uninit()
    {
        base.Uninit();
    }

    public override void UpdateBootyCount()
    {
        UiUtil.UpdateDungeonTotalAcquireInfo(
            _itemCountGo.GetComponent<UILabel>(),
            _silverCountGo.GetComponent<UILabel>(),
            _cherryCountGo.GetComponent<UILabel>(),
            _heroPicCountGo.GetComponent<UILabel>()
            );
    }
}
