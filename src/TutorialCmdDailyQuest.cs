using System.Collections.Generic;

/// <summary>
/// tutorial_daily_quest_enable / _disable: turns the daily quest button on or off for the
/// tutorial.
/// </summary>
public class TutorialCmdDailyQuest : TutorialCmd
{
	public TutorialCmdDailyQuest(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		TutorialGlobalData._dailyQuestBtnDisable = GetCmd() == "tutorial_daily_quest_disable";
	}
}
