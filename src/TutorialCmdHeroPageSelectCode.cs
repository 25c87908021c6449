using System;
using System.Collections.Generic;

/// <summary>
/// Makes the next HeroPage open on hero code param1.
/// </summary>
public class TutorialCmdHeroPageSelectCode : TutorialCmd
{
	public TutorialCmdHeroPageSelectCode(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		TutorialGlobalData._heroPageFirstHeroCode = Convert.ToUInt32(GetParam(1));
	}
}
