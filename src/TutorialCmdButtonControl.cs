using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// tutorial_button_enable / _disable: shows or hides the object of key param1, and keeps doing so
/// on later pages; param2 "1" also plays its icon animation.
/// </summary>
public class TutorialCmdButtonControl : TutorialCmd
{
	public TutorialCmdButtonControl(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		_tutorialEventPlayer.ObjectActive(GetParam(1), GetCmd() == "tutorial_button_enable", Vector2.zero, GetParam(2) == "1");
	}
}
