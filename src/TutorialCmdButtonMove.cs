using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the object of key param1 at local position (param2, param3), and keeps it there on later
/// pages.
/// </summary>
public class TutorialCmdButtonMove : TutorialCmd
{
	public TutorialCmdButtonMove(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		Vector2 position = new Vector2((float)Convert.ToDouble(GetParam(2), System.Globalization.CultureInfo.InvariantCulture), (float)Convert.ToDouble(GetParam(3), System.Globalization.CultureInfo.InvariantCulture));
		_tutorialEventPlayer.ObjectActive(GetParam(1), true, position);
	}
}
