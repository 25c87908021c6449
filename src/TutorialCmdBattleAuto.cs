using System.Collections.Generic;

/// <summary>
/// tutorial_battle_auto / tutorial_battle_auto_disable: allows or hides the dungeon's auto play
/// buttons (read when the dungeon UI is built).
/// </summary>
public class TutorialCmdBattleAuto : TutorialCmd
{
	public TutorialCmdBattleAuto(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		TutorialGlobalData._dungeonAutoBtnDisable = GetCmd() == "tutorial_battle_auto_disable";
	}
}
