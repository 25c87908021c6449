/*
 * Parses the actor id as a tip type. Two commands create a tip view or a tip button right away.
 * The two end variants only store the type in TutorialGlobalData. Any other command does nothing.
 * The command ends as soon as it is activated.
 */
using System;
using System.Collections.Generic;

public class CnCmdStoryEndTip : CnCmd
{
	public CnCmdStoryEndTip(List<string> cmdNode, CinemaPlayer cinemaPlayer) : base(cmdNode, cinemaPlayer)
	{
	}

	public override void Activate()
	{
		string actorId = base.GetActorId();
		int tipType = Convert.ToInt32(actorId);
		string cmd = base.GetCmd();
		switch (cmd)
		{
		case "tutorial_story_tip":
			Pj1._tutorialTipViewUi.CreateTipView((TutorialTipViewUi.TipType)tipType);
			break;
		case "tutorial_story_tip_button":
			Pj1._tutorialMgr.CreateTip((TutorialTipViewUi.TipType)tipType);
			break;
		case "tutorial_story_end_tip":
			TutorialGlobalData._createStroyTipView = tipType;
			break;
		case "tutorial_story_end_tip_button":
			TutorialGlobalData._createStoryTipButton.Add(tipType);
			break;
		}
	}

	public override void Deactivate()
	{
	}

	public override bool IsEnd()
	{
		return true;
	}
}
