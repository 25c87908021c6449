using System;
using System.Collections.Generic;

/// <summary>
/// Records final tutorial client step param1 and saves it to the local options, so a restart
/// resumes from it.
/// </summary>
public class TutorialCmdClientStepSave : TutorialCmd
{
	public TutorialCmdClientStepSave(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		TutorialGlobalData._final_Tutorial_Client_Step = Convert.ToInt32(GetParam(1));
		TutorialMgr.TutorialFinalClientStepSave();
	}
}
