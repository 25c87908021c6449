using System;
using System.Collections.Generic;

/// <summary>
/// Queues scene param1 to play after this one ends, once stage param2 shows page param3.
/// </summary>
public class TutorialCmdChangeEventScene : TutorialCmd
{
	public TutorialCmdChangeEventScene(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		TutorialGlobalData._autoChangeEventScene = Convert.ToInt32(GetParam(1));
		TutorialGlobalData._autoChangeEventSceneStage = ParseStage(GetParam(2));
		TutorialGlobalData._autoChangeEventSceneStagePageName = GetParam(3) ?? string.Empty;
	}
}
