/*
 * Right-hand variant: builds the troop frame from the right template under the tooltip's object
 * and shows it, then lets the base Init draw.
 */
using System.Xml;
using UnityEngine;

public class CommonTroopInfoR : CommonTroopInfo
{
	public CommonTroopInfoR()
	{
	}

	public override void Init(CommonTooltip tooltip, XmlDocument outputDoc, string _userId, string _userName, string _userLevel, bool isCompare)
	{
		_tooltip = tooltip;
		_tooltipGo = tooltip.GetTooltipGo();
		_troopInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameTroopInfoGo_R);
		_tooltipGo.SetActive(true);
		base.Init(tooltip, outputDoc, _userId, _userName, _userLevel, isCompare);
	}
}
