using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the emphasis effect param2 (Focus_in when empty) on the object of key param1; the effect
/// goes when that button is pressed.
/// </summary>
public class TutorialCmdButtonEmphasis : TutorialCmd
{
	public const string kDefaultFx = "Effect/Tutorial/Focus_in";

	public TutorialCmdButtonEmphasis(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		string btnName;
		GameObject target = _tutorialEventPlayer.GetObjectType(GetParam(1), out btnName);
		if (target != null)
		{
			TutorialGlobalData.SetEmphasisFx(string.IsNullOrEmpty(GetParam(2)) ? kDefaultFx : GetParam(2), target);
		}
	}
}
