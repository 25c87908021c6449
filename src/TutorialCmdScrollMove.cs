using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Springs the scroll view panel at path param1 to local position (param2, param3), so the item
/// the next rows point at is in view.
/// </summary>
public class TutorialCmdScrollMove : TutorialCmd
{
	public TutorialCmdScrollMove(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		GameObject panelGo = GameObject.Find(GetParam(1));
		if (panelGo != null)
		{
			SpringPanel.Begin(panelGo, new Vector3((float)Convert.ToDouble(GetParam(2), System.Globalization.CultureInfo.InvariantCulture), (float)Convert.ToDouble(GetParam(3), System.Globalization.CultureInfo.InvariantCulture), 0f), 13f);
		}
	}
}
